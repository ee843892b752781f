// Stand-in for the UI suite's utilities: appearances, formats, image collections, tooltips and popup menus.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace DevExpress.Utils
{
    public enum DefaultBoolean { Default, True, False }
    public enum WordWrap { Default, Wrap, NoWrap }
    public enum Locations { Right }
    public enum FormatType { None, Numeric }
    public enum ToolTipIconType { None, Warning }

    public class AppearanceObject
    {
        private static Font _defaultFont = new Font("Tahoma", 8.25f);
        private Color _back, _fore;
        private Font _font;

        public AppearanceObject()
        {
            Options = new AppearanceOptions(this);
            TextOptions = new TextOptions(this);
        }

        public static Font DefaultFont
        {
            get => _defaultFont;
            set => _defaultFont = value ?? new Font("Tahoma", 8.25f);
        }

        public static AppearanceObject EmptyAppearance { get; } = new AppearanceObject();
        public event EventHandler Changed;
        public AppearanceOptions Options { get; }
        public TextOptions TextOptions { get; }
        public LinearGradientMode GradientMode { get; set; }

        public Color BackColor
        {
            get => _back;
            set { _back = value; Options.UseBackColor = !value.IsEmpty; }
        }

        public Color ForeColor
        {
            get => _fore;
            set { _fore = value; Options.UseForeColor = !value.IsEmpty; }
        }

        public Font Font
        {
            get => _font ?? DefaultFont;
            set { _font = value; Options.UseFont = value != null; }
        }

        internal void RaiseChanged() => Changed?.Invoke(this, EventArgs.Empty);
    }

    public class AppearanceOptions
    {
        private readonly AppearanceObject _owner;
        private bool _back, _fore, _font, _text;

        internal AppearanceOptions(AppearanceObject owner)
        {
            _owner = owner;
        }

        public bool UseBackColor { get => _back; set { _back = value; _owner.RaiseChanged(); } }
        public bool UseForeColor { get => _fore; set { _fore = value; _owner.RaiseChanged(); } }
        public bool UseFont { get => _font; set { _font = value; _owner.RaiseChanged(); } }
        public bool UseTextOptions { get => _text; set { _text = value; _owner.RaiseChanged(); } }
    }

    public class TextOptions
    {
        private readonly AppearanceObject _owner;
        private WordWrap _wordWrap;

        internal TextOptions(AppearanceObject owner)
        {
            _owner = owner;
        }

        public WordWrap WordWrap { get => _wordWrap; set { _wordWrap = value; _owner.RaiseChanged(); } }
    }

    public class SerializableAppearanceObject : AppearanceObject
    {
    }

    public class FormatInfo
    {
        public string FormatString { get; set; } = "";
        public FormatType FormatType { get; set; }

        public string GetDisplayText(object value)
        {
            if (value == null || value is DBNull)
            {
                return "";
            }
            IFormattable f = value as IFormattable;
            return FormatType != FormatType.None && FormatString.Length > 0 && f != null ? f.ToString(FormatString, null) : value.ToString();
        }
    }

    public class KeyShortcut
    {
        public KeyShortcut(Keys key)
        {
            Key = key;
        }

        public Keys Key { get; }
    }

    public delegate void LayoutAllowEventHandler(object sender, LayoutAllowEventArgs e);

    public class LayoutAllowEventArgs : EventArgs
    {
        public LayoutAllowEventArgs(string previousVersion)
        {
            PreviousVersion = previousVersion;
        }

        public string PreviousVersion { get; }
        public bool Allow { get; set; } = true;
    }

    public class ToolTipControlInfo
    {
        public ToolTipControlInfo(object obj, string text)
        {
            Object = obj;
            Text = text;
        }

        public object Object { get; set; }
        public string Text { get; set; }
        public ToolTipIconType IconType { get; set; }
    }

    public class ImageCollectionStreamer
    {
        public ImageCollectionStreamer(Stream stream)
        {
            Strip = new Bitmap(stream);
        }

        public Bitmap Strip { get; }
    }

    public class ImageCollection : Component, ISupportInitialize
    {
        public Images Images { get; } = new Images();
        public Size ImageSize { get; set; } = new Size(16, 16);
        public Color TransparentColor { get; set; } = Color.Transparent;

        public ImageCollectionStreamer ImageStream
        {
            // Reading ImageStream always gives null here, unlike the suite, which returns a
            // streamer holding the current images.
            get => null;
            set
            {
                // The stream is read here as one bitmap strip cut into squares as tall as the
                // strip, so a strip 16 high and 40 wide yields two 16x16 images and drops the last
                // 8 columns; the suite reads its own serialized image data instead.
                Images.Clear();
                Bitmap strip = value?.Strip;
                int side = strip?.Height ?? 0;
                for (int x = 0; side > 0 && x + side <= strip.Width; x += side)
                {
                    Images.Add(strip.Clone(new Rectangle(x, 0, side, side), strip.PixelFormat));
                }
                ImageSize = side > 0 ? new Size(side, side) : ImageSize;
            }
        }

        public void BeginInit()
        {
        }

        public void EndInit()
        {
            if (TransparentColor.A == 255)
            {
                Images.OfType<Bitmap>().ToList().ForEach(b => b.MakeTransparent(TransparentColor));
            }
        }
    }

    public class Images : List<Image>
    {
        private readonly Dictionary<string, int> _keys = new Dictionary<string, int>();

        public void SetKeyName(int index, string name) => _keys[name] = index;

        public Image this[string key] => key != null && _keys.TryGetValue(key, out int i) && i < Count ? this[i] : null;
    }
}

namespace DevExpress.Utils.Drawing
{
    public enum ImageLayoutMode { ForceScaledAndCrop }
}

namespace DevExpress.Utils.Frames
{
    /// <summary>
    /// This class has no members here, unlike the suite's helper class of the same name.
    /// </summary>
    public static class FrameHelper
    {
    }
}

namespace DevExpress.Data
{
    /// <summary>
    /// This class has no members here, unlike the suite's helper class of the same name.
    /// </summary>
    public static class DataHelper
    {
    }
}

namespace DevExpress.Utils.Menu
{
    public interface IDXMenuManager
    {
        void ShowPopupMenu(DXPopupMenu menu, Control control, Point position);
    }

    public interface IDXDropDownControl
    {
        void Show(IDXMenuManager manager, Control control, Point position);
    }

    public class DXMenuItem
    {
        public DXMenuItem(string caption, EventHandler click = null, Image image = null)
        {
            Caption = caption;
            Image = image;
            Click += click;
        }

        public event EventHandler Click;
        public string Caption { get; set; }
        public Image Image { get; set; }
        public object Tag { get; set; }
        public bool BeginGroup { get; set; }

        internal virtual ToolStripMenuItem CreateView()
        {
            return new ToolStripMenuItem(Caption, Image, (s, e) => OnClick());
        }

        internal virtual void OnClick() => Click?.Invoke(this, EventArgs.Empty);
    }

    public class DXMenuCheckItem : DXMenuItem
    {
        public DXMenuCheckItem(string caption, bool check, Image image = null, EventHandler checkedChanged = null) : base(caption, null, image)
        {
            Checked = check;
            CheckedChanged += checkedChanged;
        }

        public event EventHandler CheckedChanged;
        public bool Checked { get; set; }

        internal override ToolStripMenuItem CreateView()
        {
            ToolStripMenuItem view = base.CreateView();
            view.Checked = Checked;
            return view;
        }

        internal override void OnClick()
        {
            Checked = !Checked;
            CheckedChanged?.Invoke(this, EventArgs.Empty);
            base.OnClick();
        }
    }

    public class DXSubMenuItem : DXMenuItem
    {
        public DXSubMenuItem(string caption = null) : base(caption)
        {
        }

        public Collection<DXMenuItem> Items { get; } = new Collection<DXMenuItem>();

        internal override ToolStripMenuItem CreateView()
        {
            ToolStripMenuItem view = base.CreateView();
            AddViews(view.DropDownItems);
            return view;
        }

        internal void AddViews(ToolStripItemCollection target)
        {
            foreach (DXMenuItem item in Items)
            {
                if (item.BeginGroup && target.Count > 0)
                {
                    target.Add(new ToolStripSeparator());
                }
                target.Add(item.CreateView());
            }
        }
    }

    public class DXPopupMenu : DXSubMenuItem, IDXDropDownControl
    {
        public void Show(IDXMenuManager manager, Control control, Point position)
        {
            if (manager != null)
            {
                manager.ShowPopupMenu(this, control, position);
            }
            else
            {
                ShowAt(control, position);
            }
        }

        internal void ShowAt(Control control, Point position)
        {
            ContextMenuStrip strip = new ContextMenuStrip();
            AddViews(strip.Items);
            strip.Closed += (s, e) => control.BeginInvoke(new MethodInvoker(strip.Dispose));
            strip.Show(control, position);
        }
    }
}
