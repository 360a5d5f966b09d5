/*
 * Builds a lookup from display labels to WPF ModifierKeys values: Alt alone plus four
 * combinations.
 */
using System.Collections.Generic;
using System.Windows.Input;

namespace BrightnessController
{
	public static class CollectionData
	{
		public static Dictionary<string, ModifierKeys> GetModifierChoices()
		{
			// Each call builds a new dictionary, so no instance is shared between calls.
			Dictionary<string, ModifierKeys> Data = new Dictionary<string, ModifierKeys>();
			Data.Add("Alt", ModifierKeys.Alt);
			// Combinations are bitwise ORs of ModifierKeys flags, so one value holds several keys.
			Data.Add("Ctrl + Alt", ModifierKeys.Alt | ModifierKeys.Control);
			Data.Add("Ctrl + Shift", ModifierKeys.Control | ModifierKeys.Shift);
			Data.Add("Alt + Shift", ModifierKeys.Alt | ModifierKeys.Shift);
			Data.Add("Ctrl + Alt + Shift", ModifierKeys.Alt | ModifierKeys.Control | ModifierKeys.Shift);
			return Data;
		}
	}
}
