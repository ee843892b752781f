// Stand-in for the UI suite's skins and look-and-feel: a registry of named colour schemes that skinned controls paint with.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using DevExpress.LookAndFeel;
using DevExpress.Utils;

namespace DevExpress.Skins
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class SkinDefinitionAttribute : Attribute
    {
        public SkinDefinitionAttribute(string name, int control, int controlText, int window, int windowText, int highlight)
        {
            Name = name;
            Colors = new[] { control, controlText, window, windowText, highlight };
        }

        public string Name { get; }
        public int[] Colors { get; }
    }

    public class SkinContainer
    {
        internal SkinContainer(string name, int[] colors, bool isTheme)
        {
            SkinName = name;
            IsTheme = isTheme;
            Skin = new Skin(colors);
        }

        public string SkinName { get; }

        public bool IsEmbedded { get; internal set; }

        internal bool IsTheme { get; }
        internal Skin Skin { get; }
    }

    public class Skin
    {
        private readonly Dictionary<string, SkinElement> _elements = new Dictionary<string, SkinElement>();

        internal Skin(int[] colors)
        {
            string[] names = { "Control", "ControlText", "Window", "WindowText", "Highlight" };
            for (int i = 0; i < names.Length; i++)
            {
                Colors[names[i]] = Color.FromArgb(255, Color.FromArgb(colors[i]));
            }
            Colors["HighlightText"] = Colors["Highlight"].GetBrightness() > 0.6f ? Color.Black : Color.White;
        }

        public SkinColors Colors { get; } = new SkinColors();

        public SkinElement this[string elementName]
        {
            get
            {
                if (!_elements.TryGetValue(elementName, out SkinElement element))
                {
                    element = new SkinElement(Colors["Window"], Colors["WindowText"]);
                    _elements.Add(elementName, element);
                }
                return element;
            }
        }

        internal static Color Blend(Color a, Color b, float t)
        {
            return Color.FromArgb((int)(a.R + (b.R - a.R) * t), (int)(a.G + (b.G - a.G) * t), (int)(a.B + (b.B - a.B) * t));
        }
    }

    public class SkinColors
    {
        private readonly Dictionary<string, Color> _colors = new Dictionary<string, Color>();

        public Color this[string name]
        {
            get => _colors.TryGetValue(name, out Color c) ? c : Color.Empty;
            set => _colors[name] = value;
        }
    }

    public enum SkinImageStretch { Stretch }

    public class SkinElement
    {
        internal SkinElement(Color back, Color fore)
        {
            Color = new SkinColor { BackColor = back, ForeColor = fore };
        }

        public SkinColor Color { get; }
        public SkinSize Size { get; } = new SkinSize();
        public SkinImage Image { get; } = new SkinImage();
    }

    public class SkinColor
    {
        public Color BackColor { get; set; }
        public Color ForeColor { get; set; }
    }

    public class SkinSize
    {
        public Size MinSize { get; set; }
    }

    public class SkinImage
    {
        public SkinImageStretch Stretch { get; set; }
    }

    public class SkinContainerCollection : IEnumerable<SkinContainer>
    {
        private readonly List<SkinContainer> _list = new List<SkinContainer>();

        public SkinContainer this[string name] => _list.Find(s => s.SkinName == name);

        internal void Add(SkinContainer skin)
        {
            if (this[skin.SkinName] == null)
            {
                _list.Add(skin);
            }
        }

        public IEnumerator<SkinContainer> GetEnumerator() => _list.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class SkinManager
    {
        /// <summary>
        /// Each skin here is only five flat colours plus a derived highlight text colour, and
        /// SkinImage holds no picture, whereas the suite's skins carry images for their elements.
        /// </summary>
        private SkinManager()
        {
            // name, control, control text, window, window text, highlight; then the theme (holiday) skins
            Add(false, "DevExpress Style", 0xF0F0F0, 0x202020, 0xFFFFFF, 0x202020, 0x5B9BD5);
            Add(false, "DevExpress Dark Style", 0x3C3C3C, 0xE8E8E8, 0x2E2E2E, 0xF0F0F0, 0x4A8AD1);
            Add(false, "Office 2010 Blue", 0xCFDDEE, 0x1E395B, 0xFFFFFF, 0x000000, 0xFFD55A);
            Add(false, "Office 2010 Black", 0x4A4A4A, 0xF0F0F0, 0x333333, 0xEEEEEE, 0xFFD55A);
            Add(false, "Office 2010 Silver", 0xE5E9EE, 0x3B3B3B, 0xFFFFFF, 0x000000, 0xFFD55A);
            Add(false, "Office 2013", 0xFFFFFF, 0x444444, 0xFFFFFF, 0x262626, 0x217346);
            Add(false, "Metropolis", 0xFFFFFF, 0x333333, 0xFFFFFF, 0x222222, 0x0072C6);
            Add(false, "Metropolis Dark", 0x2A2A2A, 0xE0E0E0, 0x1F1F1F, 0xF5F5F5, 0x0072C6);
            Add(false, "Darkroom", 0x303030, 0xD8D8D8, 0x252525, 0xE6E6E6, 0x8BB942);
            Add(false, "VS2010", 0xBCC7D8, 0x1B293E, 0xFFFFFF, 0x000000, 0xFFE8A6);
            Add(false, "Visual Studio 2013 Dark", 0x2D2D30, 0xF1F1F1, 0x252526, 0xF1F1F1, 0x007ACC);
            Add(false, "Black", 0x505050, 0xF2F2F2, 0x3A3A3A, 0xF2F2F2, 0xA0A0A0);
            Add(false, "Blue", 0xDCE8F5, 0x15428B, 0xFFFFFF, 0x000000, 0x7DA2CE);
            Add(false, "Seven Classic", 0xE9EEF4, 0x1E1E1E, 0xFFFFFF, 0x000000, 0x3399FF);
            Add(true, "Pumpkin", 0x262626, 0xF7A335, 0x1A1A1A, 0xF0E0C8, 0xF47B20);
            Add(true, "Xmas 2008 Blue", 0xC6DCF5, 0x102A52, 0xFFFFFF, 0x102A52, 0xC8102E);
            Add(true, "Summer 2008", 0xFFF4C9, 0x5A4000, 0xFFFFFF, 0x3A2A00, 0xF2B90C);
            Add(true, "Springtime", 0xE6F4DA, 0x2B4B12, 0xFFFFFF, 0x1F3A0A, 0x77B52E);
            Add(true, "Valentine", 0xFBE3EB, 0x6B1A3A, 0xFFFFFF, 0x4A1028, 0xD8407A);
            Add(true, "Coffee", 0xE8DCCB, 0x4A3520, 0xFFFDF8, 0x3A2A18, 0xA0522D);
        }

        public static SkinManager Default { get; } = new SkinManager();
        public SkinContainerCollection Skins { get; } = new SkinContainerCollection();

        /// <summary>
        /// Skins come only from SkinDefinition attributes on exported types here, and a name
        /// already present is skipped; the suite's method loads the skin data packaged in the
        /// assembly instead.
        /// </summary>
        public void RegisterAssembly(Assembly assembly)
        {
            foreach (Type type in assembly.GetExportedTypes())
            {
                foreach (SkinDefinitionAttribute a in type.GetCustomAttributes(typeof(SkinDefinitionAttribute), false))
                {
                    Skins.Add(new SkinContainer(a.Name, a.Colors, false));
                }
            }
        }

        internal Skin GetSkin(string name) => (Skins[name ?? ""] ?? Skins["DevExpress Style"]).Skin;

        private void Add(bool theme, string name, params int[] colors) => Skins.Add(new SkinContainer(name, colors, theme));
    }

    public static class GridSkins
    {
        public const string SkinGridRow = "GridRow";
        public const string SkinPlusMinus = "PlusMinus";
        public const string SkinPlusMinusEx = "PlusMinusEx";

        public static Skin GetSkin(UserLookAndFeel lookAndFeel) => lookAndFeel == null ? null : SkinManager.Default.GetSkin(lookAndFeel.SkinName);
    }

    public static class EditorsSkins
    {
        public const string SkinCheckBox = "CheckBox";
        public const string SkinRadioButton = "RadioButton";

        public static Skin GetSkin(UserLookAndFeel lookAndFeel) => GridSkins.GetSkin(lookAndFeel);
    }

    public enum SkinIconsSize { Small, Large }

    public static class SkinCollectionHelper
    {
        private static readonly Dictionary<string, Image> _icons = new Dictionary<string, Image>();

        public static ImageCollection SkinIconsLarge { get; } = new ImageCollection { ImageSize = new Size(48, 48) };

        public static bool IsThemeSkin(string skinName) => SkinManager.Default.Skins[skinName ?? ""]?.IsTheme == true;

        /// <summary>
        /// The icon is drawn here from the skin's Control, Window, Highlight and ControlText
        /// colours and cached per name and size, and an unknown name gives null; the suite returns
        /// each skin's own ready-made picture.
        /// </summary>
        public static Image GetSkinIcon(string skinName, SkinIconsSize size)
        {
            SkinContainer container = SkinManager.Default.Skins[skinName ?? ""];
            string key = skinName + size;
            if (container != null && !_icons.ContainsKey(key))
            {
                int side = size == SkinIconsSize.Small ? 16 : 48;
                SkinColors c = container.Skin.Colors;
                Bitmap bmp = new Bitmap(side, side);
                using (Graphics g = Graphics.FromImage(bmp))
                using (SolidBrush window = new SolidBrush(c["Window"]), accent = new SolidBrush(c["Highlight"]))
                using (Pen border = new Pen(c["ControlText"]))
                {
                    g.Clear(c["Control"]);
                    g.FillRectangle(window, side / 4, side / 3, side * 3 / 4, side * 2 / 3);
                    g.FillRectangle(accent, 0, 0, side, side / 4);
                    g.DrawRectangle(border, 0, 0, side - 1, side - 1);
                }
                _icons[key] = bmp;
            }
            return container == null ? null : _icons[key];
        }
    }

    internal sealed class Skinner
    {
        private readonly Control _control;
        private readonly AppearanceObject _appearance;
        private readonly UserLookAndFeel _lookAndFeel;
        private readonly string _kind;

        internal Skinner(Control control, AppearanceObject appearance, UserLookAndFeel lookAndFeel, bool root, bool editor)
        {
            _control = control;
            _appearance = appearance;
            _lookAndFeel = lookAndFeel ?? UserLookAndFeel.Default;
            _kind = editor ? "Window" : root ? "Control" : null;
            appearance.Changed += Apply;
            UserLookAndFeel.AnyStyleChanged += Apply;
            control.Disposed += (s, e) => UserLookAndFeel.AnyStyleChanged -= Apply;
            Apply(null, EventArgs.Empty);
        }

        internal void Apply(object sender, EventArgs e)
        {
            SkinColors c = SkinManager.Default.GetSkin(_lookAndFeel.ActiveSkinName).Colors;
            Color back = _appearance.Options.UseBackColor ? _appearance.BackColor : _kind == null ? Color.Empty : c[_kind];
            Color fore = _appearance.Options.UseForeColor ? _appearance.ForeColor : _kind == null ? Color.Empty : c[_kind + "Text"];
            if (_control is XtraEditors.BaseControl b)
            {
                b.SetSkinColors(back, fore);
            }
            else if (_control is ToolStrip strip)
            {
                // Tool strips hide the colour properties on some runtimes, so they are set through their own type.
                strip.BackColor = back;
                strip.ForeColor = fore;
            }
            else
            {
                _control.BackColor = back;
                _control.ForeColor = fore;
            }
            if (_appearance.Options.UseFont)
            {
                _control.Font = _appearance.Font;
            }
            _control.Invalidate(true);
        }
    }
}

namespace DevExpress.LookAndFeel
{
    public class UserLookAndFeel
    {
        private string _skinName;

        public static UserLookAndFeel Default { get; } = new UserLookAndFeel { _skinName = "DevExpress Style", UseDefaultLookAndFeel = false };

        internal static event EventHandler AnyStyleChanged;

        public event EventHandler StyleChanged;
        public bool UseDefaultLookAndFeel { get; set; } = true;
        public UserLookAndFeel ActiveLookAndFeel => UseDefaultLookAndFeel ? Default : this;
        public string ActiveSkinName => ActiveLookAndFeel.SkinName;

        public string SkinName
        {
            get => _skinName ?? Default._skinName;
            set
            {
                _skinName = value;
                UseDefaultLookAndFeel = false;
                StyleChanged?.Invoke(this, EventArgs.Empty);
                AnyStyleChanged?.Invoke(this, EventArgs.Empty);
            }
        }
    }

    public class DefaultLookAndFeel : Component
    {
        public UserLookAndFeel LookAndFeel => UserLookAndFeel.Default;
    }
}

namespace DevExpress.UserSkins
{
    [DevExpress.Skins.SkinDefinition("OptionStation Pro", 0x2B2B2B, 0xE6E6E6, 0x1E1E1E, 0xF0F0F0, 0xF39C1F)]
    public class SkinProject1
    {
    }
}
