// Stand-in for the HID library: a HidDevice opens one of the simulated devices of SimulatedDevice.cs.
using System;

namespace HidLib
{
    public delegate void DataRecivedEventHandler(HidDevice sender, byte[] buffer);

    public class HidDevice : IDisposable
    {
        SimulatedDevice device;

        public HidDevice(HidPathInfo hidPathInfo)
        {
            HidDeviceInfo = new HidDeviceInfo
            {
                Path = hidPathInfo.Path,
                VendorId = hidPathInfo.VendorId,
                ProductId = hidPathInfo.ProductId
            };
        }

        public HidDeviceInfo HidDeviceInfo { get; private set; }

        public event EventHandler DeviceRemoved;

        public event DataRecivedEventHandler DataRecived;

        /// <summary>
        /// Opens the device; throws HidDeviceException when it is gone or in use.
        /// </summary>
        public virtual void Initialize()
        {
            device = SimulatedDevice.Open(this, HidDeviceInfo.Path);
        }

        protected virtual void OnDataRecived(byte[] buffer)
        {
            DataRecivedEventHandler handler = DataRecived;
            if (handler != null)
            {
                handler(this, buffer);
            }
        }

        /// <summary>
        /// Fills the buffer with the feature report whose id is buffer[0].
        /// </summary>
        protected bool GetHidFeature(byte[] buffer)
        {
            byte[] report = device == null ? null : device.GetFeature(buffer[0]);
            if (report == null)
            {
                return false;
            }
            Array.Copy(report, buffer, Math.Min(report.Length, buffer.Length));
            return true;
        }

        /// <summary>
        /// Sends the feature report whose id is buffer[0].
        /// </summary>
        protected bool SetHidFeature(byte[] buffer)
        {
            if (device == null)
            {
                return false;
            }
            device.SetFeature(buffer);
            return true;
        }

        public void Dispose()
        {
            if (device != null)
            {
                device.Close(this);
                device = null;
            }
        }

        internal void OnReportReceived(byte[] buffer)
        {
            OnDataRecived(buffer);
        }

        internal void OnDeviceRemoved()
        {
            EventHandler handler = DeviceRemoved;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }
    }
}
