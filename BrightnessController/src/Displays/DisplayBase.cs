/*
 * Holds the device-independent state of a HID-attached display: cached brightness and
 * auto-brightness, connection state and an error message, each announced through
 * INotifyPropertyChanged. Subclasses supply the range and four hardware hooks, and the setters
 * clamp, cache, notify and call those hooks to write to the device. Initialize reads the current
 * values from the device and retries on failure. Incoming device reports run under the same lock
 * as the setters with a flag set, so reported values update the cache and notify without being
 * sent back.
 */
using System;
using System.ComponentModel;
using System.Windows.Threading;
using HidLib;

namespace BrightnessController.Displays
{
    public abstract class DisplayBase : HidDevice, INotifyPropertyChanged, IDisposable
    {
        /// <summary>
        /// Guards the cached values and the hardware calls; C# locks are re-entrant, so code
        /// running under it during a report can still call the setters.
        /// </summary>
        private readonly object hardwareLock = new object();

        private bool autoBrightness;
        private int brightness;
        private bool connected;
        private string errorMessage;
        /// <summary>
        /// True only while a device report is being processed; the setters then skip writing to the
        /// hardware.
        /// </summary>
        private bool handlingInterrupt;

        protected DisplayBase(HidPathInfo hidPathInfo) : base(hidPathInfo)
        {
        }

        public abstract int MinimumBrightnessValue { get; }

        public abstract int MaximumBrightnessValue { get; }

        public abstract bool AutoBrightnessSupported { get; }

        public string ErrorMessage
        {
            get { return errorMessage; }
            set
            {
                if (errorMessage != value)
                {
                    errorMessage = value;
                    OnPropertyChanged("ErrorMessage");
                    // HasErrorMessage is derived from ErrorMessage, so both changes are announced
                    // together.
                    OnPropertyChanged("HasErrorMessage");
                }
            }
        }

        public bool HasErrorMessage
        {
            get { return !string.IsNullOrWhiteSpace(ErrorMessage); }
        }

        public bool Connected
        {
            get { return connected; }
            private set
            {
                if (connected != value)
                {
                    connected = value;
                    OnPropertyChanged("Connected");
                }
            }
        }

        public int Brightness
        {
            // Read and written under the lock, so a device report cannot interleave with a change.
            get { lock (hardwareLock) { return brightness; } }
            set
            {
                lock (hardwareLock)
                {
                    if (brightness != value)
                    {
                        // Out-of-range values are clamped, not rejected: on a 0–1023 display, 1500
                        // stores 1023 and -5 stores 0.
                        if (value < MinimumBrightnessValue)
                        {
                            brightness = MinimumBrightnessValue;
                        }
                        else if (value > MaximumBrightnessValue)
                        {
                            brightness = MaximumBrightnessValue;
                        }
                        else
                        {
                            brightness = value;
                        }

                        // Skipped while handling a device report, since the value came from the
                        // device.
                        if (!handlingInterrupt)
                        {
                            SetDisplayBrightness(brightness);
                        }

                        OnPropertyChanged("Brightness");
                    }
                }
            }
        }

        public bool AutoBrightness
        {
            get { lock (hardwareLock) { return autoBrightness; } }
            set
            {
                lock (hardwareLock)
                {
                    if (autoBrightness != value)
                    {
                        autoBrightness = value;

                        if (!handlingInterrupt)
                        {
                            SetAutoBrightness(value);
                        }

                        OnPropertyChanged("AutoBrightness");
                    }
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public override void Initialize()
        {
            try
            {
                // If opening throws HidDeviceException, nothing below runs and the catch schedules
                // another attempt.
                base.Initialize();

                Connected = true;
                ErrorMessage = "";
                // Fields are set directly rather than through the setters so the values just read
                // are not written back to the device; the notifications are raised by hand.
                brightness = GetDisplayBrightness();
                OnPropertyChanged("Brightness");
                autoBrightness = GetAutoBrightness();
                OnPropertyChanged("AutoBrightness");
            }
            catch (HidDeviceException)
            {
                ErrorMessage =
                    "Unable to open Cinema Display USB HID Device. \nPlease make sure any other program using the device are closed.";
                // Passes DelayInvoke a 1000 ms delay and a callback to Initialize, so each failed
                // attempt schedules another one.
                DispatcherHelper.DelayInvoke(Dispatcher.CurrentDispatcher, TimeSpan.FromMilliseconds(1000),
                    () => Initialize());
            }
        }

        private void OnPropertyChanged(string name)
        {
            // Copied to a local so a handler removed on another thread between the check and the
            // call cannot cause a null call.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }

        /// <summary>
        /// Sealed so that every report, and every handler it raises, runs with the echo guard set,
        /// under the lock that the setters take.
        /// The finally clears the guard even if a handler throws.
        /// </summary>
        protected sealed override void OnDataRecived(byte[] buffer)
        {
            lock (hardwareLock)
            {
                try
                {
                    handlingInterrupt = true;

                    // Any Brightness or AutoBrightness set reached from this call sees the guard
                    // set and only updates the cache and notifies.
                    base.OnDataRecived(buffer);
                }
                finally
                {
                    handlingInterrupt = false;
                }
            }
        }

        protected abstract int GetDisplayBrightness();

        protected abstract void SetDisplayBrightness(int newValue);

        protected abstract bool GetAutoBrightness();

        protected abstract void SetAutoBrightness(bool status);
    }
}
