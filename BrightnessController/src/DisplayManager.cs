/*
 * Keeps a live collection of the connected supported displays found over HID, plus a status
 * message that follows it. Displays are enumerated at construction, on each new-device arrival and
 * on resume. They leave the collection when they raise DeviceRemoved, on suspend and on Dispose,
 * and each time they are unsubscribed, removed and disposed in that order. Session lock or logoff
 * and system suspend put the manager in standby, which empties the list and blocks enumeration
 * until unlock, logon or resume. Each of these paths ends in UpdateErrorMessage, whose result is
 * published through PropertyChanged.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Xml.Serialization;
using BrightnessController.Displays;
using BrightnessController.Interop;
using Hardcodet.Wpf.TaskbarNotification;
using Microsoft.Win32;
using BrightnessController.Properties;
using HidLib;

namespace BrightnessController
{
    /// <summary>
    /// Manages a list of Displays
    /// </summary>
    public class DisplayManager : INotifyPropertyChanged, IDisposable
    {

        #region Declarations
        /// <summary>
        /// The backing list is owned here; outside code sees it only through the read-only wrapper,
        /// so every add and remove goes through this class.
        /// </summary>
        readonly ObservableCollection<DisplayBase> displays;
        readonly ReadOnlyObservableCollection<DisplayBase> readOnlyDisplayCollection;

        /// <summary>
        /// Created by the field initializer, before the constructor body subscribes to its arrival
        /// event.
        /// </summary>
        HidDeviceManager hidDeviceManager = new HidDeviceManager();

        string errorMessage;

        /// <summary>
        /// True between Suspend and Resume; while it is set, UpdateDisplayList skips enumeration
        /// and the status reads as standby.
        /// </summary>
        bool standby;

        #endregion

        #region Dispose
        /// <summary>
        /// Dispose
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Destructor
        /// </summary>
        ~DisplayManager()
        {
            Dispose(false);
        }

        /// <summary>
        /// Dispose
        /// </summary>
        /// <param name="disposing"></param>
        protected virtual void Dispose(bool disposing)
        {
            // Only the explicit Dispose path releases anything; the finalizer call does no work.
            if (disposing)
            {
                // System events are detached first, so a session or power change cannot
                // re-enumerate displays while they are being torn down.
                SystemEvents.SessionSwitch -= SystemEventsSessionSwitch;
                SystemEvents.PowerModeChanged -= SystemEvents_PowerModeChanged;

                // Takes the first item repeatedly instead of using foreach, because removing items
                // while enumerating the collection would throw.
                while (displays.Count > 0)
                {
                    DisplayBase d = displays[0];
                    d.DeviceRemoved -= DeviceRemoved;
                    displays.Remove(d);
                    d.Dispose();
                }

                if (hidDeviceManager != null)
                {
                    hidDeviceManager.Dispose();
                    hidDeviceManager = null;
                }
            }
        }
        #endregion

        public DisplayManager()
        {
            displays = new ObservableCollection<DisplayBase>();
            readOnlyDisplayCollection = new ReadOnlyObservableCollection<DisplayBase>(displays);

            hidDeviceManager.NewDeviceArrived += HandleNewDeviceArrived;

            // SystemEvents are static, so these subscriptions keep this instance reachable until
            // Dispose detaches them.
            SystemEvents.SessionSwitch += SystemEventsSessionSwitch;
            SystemEvents.PowerModeChanged += SystemEvents_PowerModeChanged;

            // Runs the first enumeration, so the collection and status are filled before the
            // constructor returns.
            UpdateDisplayList();
        }

        private void HandleNewDeviceArrived(object sender, EventArgs e)
        {
            UpdateDisplayList();
        }

        public ReadOnlyObservableCollection<DisplayBase> CinemaDisplays
        {
            get { return readOnlyDisplayCollection; }
        }

        public string ErrorMessage
        {
            get { return errorMessage; }
            set
            {
                if (errorMessage != value)
                {
                    errorMessage = value;
                    OnPropertyChanged("ErrorMessage");
                    // HasErrorMessage is derived from ErrorMessage, so both notifications go out
                    // on each real change; assigning the same value raises nothing.
                    OnPropertyChanged("HasErrorMessage");
                }
            }
        }

        public bool HasErrorMessage
        {
            get { return !string.IsNullOrWhiteSpace(ErrorMessage); }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        #region System Suspend/Resume
        private void SystemEventsSessionSwitch(object sender, SessionSwitchEventArgs e)
        {
            // Disconnect, lock and logoff suspend, and connect, unlock and logon resume; any other
            // reason is ignored.
            if(e.Reason == SessionSwitchReason.ConsoleDisconnect ||
               e.Reason == SessionSwitchReason.RemoteDisconnect ||
               e.Reason == SessionSwitchReason.SessionLock ||
               e.Reason == SessionSwitchReason.SessionLogoff)
            {
                Suspend();
            }

            if (e.Reason == SessionSwitchReason.ConsoleConnect ||
                e.Reason == SessionSwitchReason.RemoteConnect ||
                e.Reason == SessionSwitchReason.SessionUnlock ||
                e.Reason == SessionSwitchReason.SessionLogon)
            {
                Resume();
            }
        }

        private void SystemEvents_PowerModeChanged(object sender, PowerModeChangedEventArgs e)
        {
            if (e.Mode == PowerModes.Suspend)
            {
                Suspend();
            }

            if (e.Mode == PowerModes.Resume)
            {
                Resume();
            }
        }

        /// <summary>
        /// Calling this again while in standby finds an empty list and only rewrites the standby
        /// message.
        /// </summary>
        public void Suspend()
        {
            standby = true;

            while (displays.Count > 0)
            {
                DisplayBase d = displays[0];
                // Unhooking before removal keeps a later DeviceRemoved from this instance from
                // reaching the handler, which would remove and dispose it a second time.
                d.DeviceRemoved -= DeviceRemoved;
                displays.Remove(d);
                d.Dispose();
            }

            UpdateErrorMessage();
        }

        public void Resume()
        {
            standby = false;
            UpdateDisplayList();
        }
        #endregion

        #region Utility
        private void UpdateDisplayList()
        {
            if (!standby)
            {
                int[] productIds = new int[] { 
                        0x9236,
                        0x9227,
                        0x9226,
                        0x9223,
                        0x9222,
                        0x921e,
                        0x921c,
                        0x9221,
                        0x9219,
                        0x9218,
                        0x9217,
                        0x9216
                    };

                //Get any device that resembles a Apple cinema display
                var devicePathInfos = hidDeviceManager.EnumerateHidDevices(0x05ac, productIds);

                foreach (var pathInfo in devicePathInfos)
                {
                    // Displays that are already tracked are matched by path and skipped, so
                    // re-enumerating after each arrival adds only new ones; devices missing from
                    // the result are not removed here.
                    if (!displays.Any(i => i.HidDeviceInfo.Path == pathInfo.Path))
                    {
                        // The type comes from the product ID: 0x9227 gives ThunderboltDisplay27,
                        // 0x9226 gives CinemaDisplay27, and any other listed ID, such as 0x9236,
                        // gives CinemaDisplay24.
                        DisplayBase d = pathInfo.ProductId == 0x9227 ? new ThunderboltDisplay27(pathInfo)
                            : pathInfo.ProductId == 0x9226 ? (DisplayBase)new CinemaDisplay27(pathInfo)
                            : new CinemaDisplay24(pathInfo);
                        if (d != null)
                        {
                            // Initialize runs before the display is subscribed and added; if it
                            // throws, the display is never added and the exception leaves this
                            // method.
                            d.Initialize();
                            d.DeviceRemoved += DeviceRemoved;
                            displays.Add(d);
                        }
                    }
                }
            }

            // This runs even in standby, so every call refreshes the status text.
            UpdateErrorMessage();
        }

        private void DeviceRemoved(object sender, EventArgs e)
        {
            // Only DisplayBase instances subscribe to this handler, so the cast holds.
            DisplayBase d = (DisplayBase)sender;
            d.DeviceRemoved -= DeviceRemoved;
            displays.Remove(d);
            d.Dispose();

            UpdateErrorMessage();
        }

        /// <summary>
        /// Standby takes precedence over an empty list; with at least one display the message is
        /// the empty string, which HasErrorMessage reports as false.
        /// </summary>
        private void UpdateErrorMessage()
        {
            if (standby)
            {
                ErrorMessage = "Brightness Controller in standby.";
            }
            else if (displays.Count == 0)
            {
                ErrorMessage = "Unable to detect any Apple Display \nPlease make sure the USB cable is connected.";
            }
            else
            {
                ErrorMessage = "";
            }
        }
        #endregion

        protected void OnPropertyChanged(string name)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }
    }
}
