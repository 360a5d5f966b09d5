// Stand-in for the HID library: enumerates the simulated devices of SimulatedDevice.cs.
using System;
using System.Collections.Generic;

namespace HidLib
{
    public class HidDeviceManager : IDisposable
    {
        public HidDeviceManager()
        {
            SimulatedDevice.AddManager(this);
        }

        /// <summary>
        /// Raised when any HID device is plugged in.
        /// </summary>
        public event EventHandler NewDeviceArrived;

        public List<HidPathInfo> EnumerateHidDevices(int vendorId)
        {
            return SimulatedDevice.Enumerate(vendorId, null);
        }

        public List<HidPathInfo> EnumerateHidDevices(int vendorId, int[] productIds)
        {
            return SimulatedDevice.Enumerate(vendorId, productIds);
        }

        public void Dispose()
        {
            SimulatedDevice.RemoveManager(this);
        }

        internal void OnNewDeviceArrived()
        {
            EventHandler handler = NewDeviceArrived;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }
    }
}
