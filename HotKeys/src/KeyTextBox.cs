/*
 * Text box that captures a single key instead of typed text. Key presses other than Tab and Enter
 * are swallowed, allowed ones are stored in the two-way bindable Key property, and that property's
 * change callback writes the key's name into Text.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace HotKeys
{
    public class KeyTextBox : TextBox
    {
        private static readonly KeyConverter converter = new KeyConverter();
        public static DependencyProperty KeyProperty = DependencyProperty.Register("Key", typeof(Key), typeof(KeyTextBox), new FrameworkPropertyMetadata(Key.None, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, HotKeyPropertyChangedCallback));
        public KeyTextBox()
        {
            this.CharacterCasing = CharacterCasing.Upper;
        }
        public Key Key
        {
            get { return (Key)GetValue(KeyProperty); }
            set { SetValue(KeyProperty, value); }
        }
        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            // Tab and Enter are left unhandled so they keep their normal behaviour.
            if (e.Key != Key.Tab && e.Key != Key.Return) //Ignore Enter and Tab
            {
                e.Handled = true;
                if (KeyIsAllowed(e.Key))
                    Key = e.Key;
            }
            base.OnPreviewKeyDown(e);
        }
        private static bool KeyIsAllowed(Key key)
        {
            // Accepted keys are digits, letters, numpad digits, arrows, Add and Subtract; any
            // other key is swallowed without changing Key.
            if ((key >= Key.D0 && key <= Key.Z) || (key >= Key.NumPad0 && key <= Key.NumPad9)
                || (key >= Key.Left && key <= Key.Down)
                || key == Key.Add || key == Key.Subtract)
                return true;
            return false;
        }
        private static void HotKeyPropertyChangedCallback(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            // Runs on every change of Key, including changes arriving through a binding, so Text
            // always follows Key.
            obj.SetValue(TextBox.TextProperty, converter.ConvertToString(e.NewValue));
        }
    }
}
