/*
 * Imports user32's SendMessage so managed code can send a window message to a window handle.
 */
using System;
using System.Runtime.InteropServices;

namespace BrightnessController.Interop
{
    internal static class NativeMethods
    {
        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        internal static extern IntPtr SendMessage(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam);
    }
}
