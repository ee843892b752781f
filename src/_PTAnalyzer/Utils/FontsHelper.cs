/*
 * Static helpers that round-trip fonts through strings with the framework's Font type converter,
 * and that read or replace the DevExpress default appearance font.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using DevExpress.Utils;

namespace _PTAnalyzer.Utils
{
	public class FontsHelper
	{
		public static String FontToString(Font font)
		{
			return TypeDescriptor.GetConverter(typeof(Font)).ConvertToString(font);
		}
		/// <summary>
		/// Any conversion failure, such as malformed text, returns null instead of throwing, so
		/// callers must handle null.
		/// </summary>
		public static Font FontFromString(String fontString)
		{
			try
			{
				return (Font)TypeDescriptor.GetConverter(typeof(Font)).ConvertFromString(fontString);
			}
			catch (Exception)
			{
				return null;
			}
		}
		
		public static String FontToDisplayString(Font font)
		{
			// Example: 8-point Arial gives "Arial, 8".
			return String.Format("{0}, {1}", font.Name, font.Size);
		}
		
		public static Font GetCurrentFont()
		{
			return AppearanceObject.DefaultFont;
		}
		
		public static void SetCurrentFont(Font font)
		{
			AppearanceObject.DefaultFont = font;
		}
		
		public static void ResetCurrentFont()
		{
			AppearanceObject.DefaultFont = new System.Drawing.Font("Arial", 8F);
		}
		
		public static Font DefaultFont
		{
			get
			{
				return AppearanceObject.EmptyAppearance.Font;
			}
		}
	}
}
