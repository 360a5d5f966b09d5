// Stand-in for the HID library: thrown when a device of SimulatedDevice.cs can't be opened.
using System;

namespace HidLib
{
    public class HidDeviceException : Exception
    {
        public HidDeviceException(string message) : base(message)
        {
        }
    }
}
