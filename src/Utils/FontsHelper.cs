/*
 * Static helpers that turn fonts into strings and back, and read or replace the DevExpress default
 * appearance font.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraBars;
using DevExpress.LookAndFeel;

namespace PTAnalyzer.Utils
{
    public class FontsHelper
    {
        public static string FontToString(Font font)
        {
            // Uses the standard Font type converter, so FontFromString can turn the result back
            // into a Font.
            return TypeDescriptor.GetConverter(typeof(Font)).ConvertToString(font);
        }

        public static Font FontFromString(string fontString)
        {
            return (Font)TypeDescriptor.GetConverter(typeof(Font)).ConvertFromString(fontString);
        }

        public static string FontToDisplayString(Font font)
        {
            // Gives a short label such as "Arial, 9".
            return String.Format("{0}, {1}", font.Name, font.Size);
        }

        public static Font GetCurrentFont()
        {
#pragma warning disable 618
            return AppearanceObject.DefaultFont;
#pragma warning restore 618
        }

        public static void SetCurrentFont(Font font)
        {
#pragma warning disable 618
            AppearanceObject.DefaultFont = font;
#pragma warning restore 618
        }

        public static void ResetCurrentFont()
        {
#pragma warning disable 618
            AppearanceObject.DefaultFont = new Font("Arial", 9);
#pragma warning restore 618
        }

        /// <summary>
        /// Reads the empty appearance's font, which can differ from the Arial 9 that
        /// ResetCurrentFont sets.
        /// </summary>
        public static Font DefaultFont { get { return AppearanceObject.EmptyAppearance.Font; } }
    }
}
