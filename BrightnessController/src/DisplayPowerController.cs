/*
 * Turns the monitors off by sending the system command for monitor power, with the shut-off
 * argument, to a window handle created only for that call.
 */
using System;
using System.Windows.Interop;
using BrightnessController.Interop;

namespace BrightnessController
{
    public class DisplayPowerController
    {
        enum LParamValues
        {
            PoweringOn = -1,
            GoingToLowPower = 1,
            ShutOff = 2
        }

        public static void TurnOffDisplay()
        {
            int WM_SYSCOMMAND = 0x0112;
            IntPtr SC_MONITORPOWER = new System.IntPtr(0xF170);

            // The temporary HwndSource provides a handle for SendMessage and is disposed once the
            // message returns.
            using (HwndSource source = new HwndSource(new HwndSourceParameters()))
            {
                NativeMethods.SendMessage(source.Handle, WM_SYSCOMMAND, SC_MONITORPOWER, new IntPtr((int)LParamValues.ShutOff));
            }
        }
    }
}
