/*
 * Settings holder for one hot key: modifiers, key, and an Enabled flag that defaults to true.
 */
using System.Windows.Input;

namespace HotKeys
{
    public class HotKeyDescription
    {
        private bool enabled = true;
        public bool Enabled
        {
            get { return enabled; }
            set { enabled = value; }
        }
        public ModifierKeys ModifierKeys { get; set; }
        public Key Key { get; set; }
    }
}
