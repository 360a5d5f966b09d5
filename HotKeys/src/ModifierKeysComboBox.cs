/*
 * Combo box preloaded with five fixed modifier combinations, each shown by its label.
 */
using System.Windows.Controls;
using System.Windows.Input;

namespace HotKeys
{
    public class ModifierKeysComboBox : ComboBox
    {
        public ModifierKeysComboBox()
        {
            Items.Add(new ValuesListItem("Alt", ModifierKeys.Alt));
            // Apart from plain Alt, each entry combines flags with a bitwise or.
            Items.Add(new ValuesListItem("Ctrl + Alt", ModifierKeys.Alt | ModifierKeys.Control));
            Items.Add(new ValuesListItem("Ctrl + Shift", ModifierKeys.Control | ModifierKeys.Shift));
            Items.Add(new ValuesListItem("Alt + Shift", ModifierKeys.Alt | ModifierKeys.Shift));
            Items.Add(new ValuesListItem("Ctrl + Alt + Shift", ModifierKeys.Alt | ModifierKeys.Control | ModifierKeys.Shift));
            // SelectedValue reads each item's Value, so binding it yields the combined
            // ModifierKeys flags.
            SelectedValuePath = "Value";
            DisplayMemberPath = "DisplayName";
        }
    }
}
