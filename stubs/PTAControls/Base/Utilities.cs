// Stand-in for the control library's utilities: filling combo boxes and menus with an enum's values and descriptions.
using System;
using AnalyzerInterface;
using DevExpress.Utils.Menu;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;

namespace PTAControls.Utils
{
    public static class Utilities
    {
        /// <summary>One item per enum value: its description shown, its number (int) as the value, so it
        /// matches the int settings columns that the combos are bound to.</summary>
        public static void FillComboWithEnum<T>(ImageComboBoxEdit combo)
        {
            combo.Properties.Items.Clear();
            foreach (T val in Enums.EnumToList<T>())
            {
                combo.Properties.Items.Add(new ImageComboBoxItem(Enums.GetDescription(val as Enum), Convert.ToInt32(val)));
            }
        }

        /// <summary>One menu item per enum value: its description as the caption, the value in Tag.</summary>
        public static void FillMenuWithEnum<T>(DXSubMenuItem menu, EventHandler click)
        {
            foreach (T val in Enums.EnumToList<T>())
            {
                menu.Items.Add(new DXMenuItem(Enums.GetDescription(val as Enum), click) { Tag = val });
            }
        }
    }
}
