/*
 * Drives one display model's brightness over USB HID feature reports for DisplayBase: report 0x10
 * holds brightness as a single byte at index 1, so the range is 0 to 255, and automatic brightness
 * is reported as unsupported with a no-op setter.
 */
using System;
using HidLib;

namespace BrightnessController.Displays
{
    public class CinemaDisplay24 : DisplayBase
    {
        public CinemaDisplay24(HidPathInfo hidPathInfo) : base(hidPathInfo)
        {
        }

        public override int MinimumBrightnessValue
        {
            get { return 0; }
        }

        public override int MaximumBrightnessValue
        {
            get { return 255; }
        }

        public override bool AutoBrightnessSupported
        {
            get { return false; }
        }

        protected override int GetDisplayBrightness()
        {
            var buffer = new byte[129];
            buffer[0] = 0x10;
            bool result = GetHidFeature(buffer);

            // A failed feature read yields 0 rather than an error.
            return result ? buffer[1] : 0;
        }

        protected override void SetDisplayBrightness(int newValue)
        {
            var buffer = new byte[129];
            buffer[0] = 0x10;
            byte[] valueBytes = BitConverter.GetBytes(newValue);
            // Only the lowest byte is sent; DisplayBase clamps to 0–255 before calling, so no bits
            // are lost.
            buffer[1] = valueBytes[0];
            SetHidFeature(buffer);
        }

        protected override bool GetAutoBrightness()
        {
            return false;
        }

        protected override void SetAutoBrightness(bool status)
        {
        }
    }
}
