// Stand-in for the control library's skin helper: the skins offered to the user and the grid row colours of a look-and-feel.
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using DevExpress.LookAndFeel;
using DevExpress.Skins;

namespace PTAControls
{
    public static class SkinsHelper
    {
        /// <summary>Skins never offered in the skin gallery.</summary>
        public static readonly List<string> ExcludeSkins = new List<string> { "Coffee", "Valentine", "Springtime" };

        /// <summary>The registered skins, less the excluded ones.</summary>
        public static List<string> GetAvailableSkins()
        {
            return SkinManager.Default.Skins.Select(s => s.SkinName).Where(n => !ExcludeSkins.Contains(n)).ToList();
        }

        /// <summary>Background of a grid row in the skin: light for light skins, dark for dark ones.</summary>
        public static Color GetGridRowBackColor(UserLookAndFeel lookAndFeel)
        {
            Color c = GetRow(lookAndFeel).BackColor;
            return c.IsEmpty ? SystemColors.Window : c;
        }

        /// <summary>Text colour of a grid row in the skin.</summary>
        public static Color GetGridRowForeColor(UserLookAndFeel lookAndFeel)
        {
            Color c = GetRow(lookAndFeel).ForeColor;
            return c.IsEmpty ? SystemColors.WindowText : c;
        }

        private static SkinColor GetRow(UserLookAndFeel lookAndFeel)
        {
            Skin skin = GridSkins.GetSkin((lookAndFeel ?? UserLookAndFeel.Default).ActiveLookAndFeel);
            return skin == null ? new SkinColor() : skin[GridSkins.SkinGridRow].Color;
        }
    }
}
