/*
 * Drives a display model with a 0 to 1023 brightness range and automatic brightness through two
 * HID feature reports in 9-byte buffers. ID 0x10 carries brightness as a 16-bit value in bytes 1
 * and 2, and ID 0x66 carries the auto-brightness mode in byte 1. Reports the device sends with ID
 * 0x10 go through the handler attached in the constructor into the Brightness property, where
 * DisplayBase's guard keeps them from being written back.
 */
using System;
using HidLib;

namespace BrightnessController.Displays
{
    public class CinemaDisplay27 : DisplayBase
    {
        public CinemaDisplay27(HidPathInfo hidPathInfo) : base(hidPathInfo)
        {
            DataRecived += HandleDataRecived;
        }

        public override int MinimumBrightnessValue
        {
            get { return 0; }
        }

        public override int MaximumBrightnessValue
        {
            get { return 1023; }
        }

        public override bool AutoBrightnessSupported
        {
            get { return true; }
        }

        protected override int GetDisplayBrightness()
        {
            var buffer = new byte[9];
            buffer[0] = 0x10;
            bool result = GetHidFeature(buffer);

            // Bytes 1 and 2 are read in the platform's byte order, so on a little-endian machine
            // 0xFF, 0x03 gives 1023; a failed read gives 0.
            return result ? BitConverter.ToInt16(buffer, 1) : 0;
        }

        protected override void SetDisplayBrightness(int newValue)
        {
            var buffer = new byte[9];
            buffer[0] = 0x10;
            byte[] valueBytes = BitConverter.GetBytes(newValue);
            buffer[1] = valueBytes[0];
            buffer[2] = valueBytes[1];
            SetHidFeature(buffer);
        }

        protected override bool GetAutoBrightness()
        {
            var buffer = new byte[9];
            buffer[0] = 0x66;
            bool result = GetHidFeature(buffer);

            // Only 0x02 means on; 0x01, any other byte or a failed read gives false.
            return result && buffer[1] == 0x02 ? true : false;
        }

        protected override void SetAutoBrightness(bool status)
        {
            var buffer = new byte[9];
            buffer[0] = 0x66;
            if (status)
            {
                buffer[1] = 0x02;
            }
            else
            {
                buffer[1] = 0x01;
            }
            SetHidFeature(buffer);
        }

        private void HandleDataRecived(HidDevice sender, byte[] buffer)
        {
            if (buffer[0] == 0x10)
            {
                Brightness = BitConverter.ToInt16(buffer, 1);
            }
        }
    }
}
