/*
 * Follows the CinemaDisplay27 protocol, with report 0x10 for a two-byte brightness and report 0x66
 * for auto-brightness where 0x02 is on and 0x01 off, but treats brightness as unsigned, giving a 0
 * to 65535 range. Device reports with ID 0x10 reach the Brightness setter through the handler
 * attached in the constructor.
 */
using System;
using HidLib;

namespace BrightnessController.Displays
{
    public class ThunderboltDisplay27 : DisplayBase
    {
        public ThunderboltDisplay27(HidPathInfo hidPathInfo) : base(hidPathInfo)
        {
            DataRecived += HandleDataRecived;
        }

        public override int MinimumBrightnessValue
        {
            get { return 0; }
        }

        public override int MaximumBrightnessValue
        {
            get { return 65535; }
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

            // Read unsigned so the full range survives: bytes 0xFF, 0xFF give 65535, where a
            // signed read would give -1.
            return result ? BitConverter.ToUInt16(buffer, 1) : 0;
        }

        protected override void SetDisplayBrightness(int newValue)
        {
            var buffer = new byte[9];
            buffer[0] = 0x10;
            byte[] valueBytes = BitConverter.GetBytes(newValue);
            buffer[1] = valueBytes[0];
            // The two low bytes of the int carry the value; DisplayBase's clamp keeps newValue
            // within 0–65535, so the higher bytes are zero.
            buffer[2] = valueBytes[1];
            SetHidFeature(buffer);
        }

        protected override bool GetAutoBrightness()
        {
            var buffer = new byte[9];
            buffer[0] = 0x66;
            bool result = GetHidFeature(buffer);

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
                Brightness = BitConverter.ToUInt16(buffer, 1);
            }
        }
    }
}
