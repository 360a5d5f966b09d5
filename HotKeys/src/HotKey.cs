/*
 * Binds a global Windows hot key to a .NET event. The constructor registers the key and modifier
 * combination through user32 against the handle of a hidden HwndSource, then hooks the thread's
 * message preprocessing. When a WM_HOTKEY message carrying this instance's id is pumped on that
 * thread, HotKeyPressed is raised. Dispose reverses the steps: unhook, unregister, then release
 * the window.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;

namespace HotKeys
{
    public sealed class HotKey : IDisposable
    {
        private const int WmHotKey = 0x0312;

        private readonly int id;
        private HwndSource fakeHwndSource = new HwndSource(new HwndSourceParameters());
        private bool isKeyRegistered;

        public HotKey(ModifierKeys modifierKeys, Key key)
        {
            Key = key;
            KeyModifier = modifierKeys;

            // The hash code serves as the id passed when registering and unregistering, and
            // matched against incoming messages.
            id = GetHashCode();
            try
            {
                RegisterHotKey();
            }
            catch
            {
                // The caller gets no reference from a constructor that throws, so the hidden
                // window must be released here.
                fakeHwndSource.Dispose();
                throw;
            }
            ComponentDispatcher.ThreadPreprocessMessage += ThreadPreprocessMessageMethod;
        }

        public Key Key { get; private set; }
        public ModifierKeys KeyModifier { get; private set; }

        public void Dispose()
        {
            ComponentDispatcher.ThreadPreprocessMessage -= ThreadPreprocessMessageMethod;
            UnregisterHotKey();
            fakeHwndSource.Dispose();
        }

        public event EventHandler HotKeyPressed;

        [DllImport("user32.dll", SetLastError = true)]
        static extern bool RegisterHotKey(IntPtr hWnd, int id, ModifierKeys fsModifiers, int vk);

        [DllImport("user32.dll", SetLastError = true)]
        private static extern bool UnregisterHotKey(IntPtr hWnd, int id);
        
        public void RegisterHotKey()
        {
            // With Key.None nothing is registered and no exception is thrown.
            if (Key == Key.None)
                return;

            // Re-registering under the same id first releases the earlier registration.
            if (isKeyRegistered)
                UnregisterHotKey();

            isKeyRegistered = RegisterHotKey(fakeHwndSource.Handle, id, KeyModifier, KeyInterop.VirtualKeyFromKey(Key));
            if (!isKeyRegistered)
                throw new ApplicationException("Hotkey already in use");
        }

        /// <summary>
        /// Unregisters the hot key.
        /// </summary>
        public void UnregisterHotKey()
        {
            // The flag is cleared only when the Win32 call reports success.
            isKeyRegistered = !UnregisterHotKey(fakeHwndSource.Handle, id);
        }

        private void ThreadPreprocessMessageMethod(ref MSG msg, ref bool handled)
        {
            if (!handled)
            {
                // For WM_HOTKEY, wParam holds the registration id, so hot keys registered by other
                // instances are ignored.
                if (msg.message == WmHotKey && (int)msg.wParam == id)
                {
                    OnHotKeyPressed();
                    handled = true;
                }
            }
        }

        private void OnHotKeyPressed()
        {
            if (HotKeyPressed != null)
            {
                HotKeyPressed(this, new EventArgs());
            }
        }
    }
}
