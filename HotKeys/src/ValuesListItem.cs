/*
 * Immutable pair of a label and a ModifierKeys value, read by the combo box through its display
 * and value member paths.
 */
using System.Windows.Input;

namespace HotKeys
{
    class ValuesListItem
    {
        private readonly string displayName;
        private readonly ModifierKeys value;

        public ValuesListItem(string displayName, ModifierKeys value)
        {
            this.displayName = displayName;
            this.value = value;
        }

        public string DisplayName { get { return displayName; } }
        public ModifierKeys Value { get { return value; } }
    }
}
