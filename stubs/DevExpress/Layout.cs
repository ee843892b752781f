// Stand-in for the UI suite's layout control: groups that place their items' controls as designed, stretching the flexible ones.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraLayout.Utils;
using LPadding = DevExpress.XtraLayout.Utils.Padding;

namespace DevExpress.XtraLayout.Utils
{
    public enum LayoutVisibility { Always, Never, OnlyInCustomization, OnlyInRuntime }

    public struct Padding
    {
        public Padding(int all) : this(all, all, all, all)
        {
        }

        public Padding(int left, int right, int top, int bottom)
        {
            Left = left;
            Right = right;
            Top = top;
            Bottom = bottom;
        }

        public int Left { get; set; }
        public int Right { get; set; }
        public int Top { get; set; }
        public int Bottom { get; set; }

        internal Rectangle Deflate(Rectangle r) => new Rectangle(r.X + Left, r.Y + Top, Math.Max(0, r.Width - Left - Right), Math.Max(0, r.Height - Top - Bottom));
    }
}

namespace DevExpress.XtraLayout
{
    /// <summary>
    /// Custom is the only member here, so a new item's SizeConstraintsType is Custom; the library's
    /// enum also has Default, which is the value an item starts with there.
    /// </summary>
    public enum SizeConstraintsType { Custom }
    public enum TextAlignMode { AlignInLayoutControl, AutoSize }

    /// <summary>
    /// This one class stands in for the separate options classes that the library's layout control
    /// exposes for customization form, item text and view, each of which has many more settings.
    /// </summary>
    public class LayoutControlOptions
    {
        public Rectangle DesignTimeCustomizationFormPositionAndSize { get; set; }
        public TextAlignMode TextAlignMode { get; set; }
        public bool UseDefaultDragAndDropRendering { get; set; }
    }

    public abstract class BaseLayoutItem : Component, ISupportInitialize
    {
        // Design is the item's rectangle as designed (then moved by splitters and X); layouts place it at _bounds.
        private Rectangle _design;
        private Rectangle? _bounds;
        private LayoutVisibility _visibility;

        public string Name { get; set; }
        public string Text { get; set; }
        public string CustomizationFormText { get; set; }
        public LPadding Padding { get; set; } = new LPadding(2);
        public LPadding Spacing { get; set; }
        public Size TextSize { get; set; }
        public bool TextVisible { get; set; } = true;
        public Size MaxSize { get; set; }
        public Size MinSize { get; set; }
        public SizeConstraintsType SizeConstraintsType { get; set; }
        /// <summary>
        /// This stub stores AllowHotTrack and never reads it, so no item is highlighted under the
        /// mouse, unlike the library, where hot-tracked items are highlighted on hover.
        /// </summary>
        public bool AllowHotTrack { get; set; }
        public LayoutControlGroup Parent { get; internal set; }
        public LayoutVisibility Visibility { get => _visibility; set { _visibility = value; Owner?.PerformLayout(); } }
        public Point Location { get => Current.Location; set => _design.Location = value; }
        public Size Size { get => Current.Size; set => _design.Size = value; }
        public int Width { get => Current.Width; set => _design.Width = value; }
        public int Height { get => Current.Height; set => _design.Height = value; }

        public int X
        {
            get => Current.X;
            set
            {
                if (Parent == null)
                {
                    _design.X = value;
                    return;
                }
                Parent.Shift(this, value - Current.X);
                Owner?.PerformLayout();
            }
        }

        internal Rectangle Design => _design;
        internal Rectangle Current => _bounds ?? _design;
        internal virtual LayoutControl Owner => Parent?.Owner;
        internal bool IsShown => _visibility == LayoutVisibility.Always || _visibility == LayoutVisibility.OnlyInRuntime;

        internal Rectangle ScreenBounds
        {
            get
            {
                Point o = Parent?.ClientOrigin ?? Point.Empty;
                return new Rectangle(o.X + Current.X, o.Y + Current.Y, Current.Width, Current.Height);
            }
        }

        internal virtual bool Flexible(bool vertical)
        {
            int max = vertical ? MaxSize.Height : MaxSize.Width;
            return !(max > 0 && max == (vertical ? MinSize.Height : MinSize.Width));
        }

        internal virtual int FixedWidth => 0;

        internal virtual void Place(Rectangle local) => _bounds = local;

        internal void Adjust(int dx, int dy, int dw, int dh) => _design = new Rectangle(_design.X + dx, _design.Y + dy, _design.Width + dw, _design.Height + dh);

        internal virtual void Paint(Graphics g, Font font, Color fore)
        {
        }

        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }
    }

    public class LayoutControlItem : BaseLayoutItem
    {
        private Rectangle _textBounds;

        public Control Control { get; set; }
        public ContentAlignment ControlAlignment { get; set; }

        private int TextWidth => TextVisible && !string.IsNullOrEmpty(Text) ? TextExtent.Width + 3 : 0;

        private Size TextExtent => TextSize.Width == 0 || Owner?.OptionsItemText.TextAlignMode == TextAlignMode.AutoSize ? TextRenderer.MeasureText(Text, Owner?.Font ?? Control.DefaultFont) : TextSize;

        internal override int FixedWidth
        {
            get
            {
                // Labels and check boxes take the width of their text, as do controls whose width is pinned.
                Size max = Control?.MaximumSize ?? Size.Empty;
                int text = Control is LabelControl || Control is CheckEdit ? TextRenderer.MeasureText(Control.Text, Control.Font).Width + (Control is CheckEdit ? 24 : 2) : 0;
                int width = max.Width > 0 && max.Width == Control.MinimumSize.Width ? max.Width : text;
                return width > 0 ? width + TextWidth + Padding.Left + Padding.Right + Spacing.Left + Spacing.Right : 0;
            }
        }

        internal override bool Flexible(bool vertical)
        {
            if (Control == null || !base.Flexible(vertical))
            {
                return false;
            }
            Size max = Control.MaximumSize, min = Control.MinimumSize;
            if (vertical)
            {
                // Single-line editors, buttons and labels keep their height, as do rows designed short.
                return !(Control is BaseEdit || Control is SimpleButton || Control is LabelControl) && Design.Height > 30 && !(max.Height > 0 && max.Height == min.Height);
            }
            return !(Control is LabelControl || Control is CheckEdit) && !(max.Width > 0 && max.Width == min.Width);
        }

        internal override void Place(Rectangle local)
        {
            base.Place(local);
            Rectangle r = Padding.Deflate(Spacing.Deflate(ScreenBounds));
            _textBounds = Rectangle.Empty;
            if (TextVisible && !string.IsNullOrEmpty(Text))
            {
                Size text = TextExtent;
                _textBounds = new Rectangle(r.X, r.Y, text.Width, r.Height);
                r = new Rectangle(r.X + text.Width + 3, r.Y, Math.Max(0, r.Width - text.Width - 3), r.Height);
            }
            if (Control != null)
            {
                Control.Bounds = r;
            }
        }

        internal override void Paint(Graphics g, Font font, Color fore)
        {
            if (!_textBounds.IsEmpty)
            {
                TextRenderer.DrawText(g, Text, font, _textBounds, fore, TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis);
            }
        }
    }

    public class EmptySpaceItem : BaseLayoutItem
    {
        public EmptySpaceItem()
        {
            Padding = new LPadding(0);
        }

        internal override bool Flexible(bool vertical) => !vertical && base.Flexible(false);
    }

    public class SplitterItem : BaseLayoutItem
    {
        internal bool IsHorizontalBar => Width >= Height;

        internal override bool Flexible(bool vertical) => vertical != IsHorizontalBar;

        internal override void Paint(Graphics g, Font font, Color fore)
        {
            Rectangle r = ScreenBounds;
            int x = r.X + r.Width / 2, y = r.Y + r.Height / 2, dx = IsHorizontalBar ? 15 : 0, dy = 15 - dx;
            using (Pen pen = new Pen(Color.FromArgb(90, fore)))
            {
                g.DrawLine(pen, x - dx, y - dy, x + dx, y + dy);
            }
        }
    }

    public class LayoutGroupItemCollection : List<BaseLayoutItem>
    {
        private readonly LayoutControlGroup _owner;

        internal LayoutGroupItemCollection(LayoutControlGroup owner)
        {
            _owner = owner;
        }

        public new void AddRange(IEnumerable<BaseLayoutItem> items) => items.ToList().ForEach(Add);

        public new void Add(BaseLayoutItem item)
        {
            item.Parent = _owner;
            base.Add(item);
        }
    }

    public class LayoutControlGroup : BaseLayoutItem
    {
        private const int CaptionHeight = 20;
        private bool _expanded = true;

        public LayoutControlGroup()
        {
            Items = new LayoutGroupItemCollection(this);
            Padding = new LPadding(5);
        }

        public LayoutGroupItemCollection Items { get; }
        public bool GroupBordersVisible { get; set; } = true;
        /// <summary>
        /// This stub stores EnableIndentsWithoutBorders and never reads it, so ClientBounds applies
        /// Padding and Spacing whether or not borders are shown; the library consults this setting
        /// to decide whether those indents apply to a group whose borders are hidden.
        /// </summary>
        public DefaultBoolean EnableIndentsWithoutBorders { get; set; }
        /// <summary>
        /// This stub stores ExpandButtonVisible and never reads it, so no expand button is painted
        /// or clicked and a group only collapses when Expanded is set in code, unlike the library,
        /// which draws a clickable expand/collapse button in the caption.
        /// </summary>
        public bool ExpandButtonVisible { get; set; }
        public bool Expanded { get => _expanded; set { _expanded = value; Owner?.PerformLayout(); } }
        internal LayoutControl OwnerControl { get; set; }
        internal override LayoutControl Owner => OwnerControl ?? base.Owner;
        private bool HasCaption => GroupBordersVisible && TextVisible;
        internal IEnumerable<BaseLayoutItem> ShownItems => _expanded ? Items.Where(i => i.IsShown) : Enumerable.Empty<BaseLayoutItem>();

        internal Point ClientOrigin => ClientBounds.Location;

        private Rectangle ClientBounds
        {
            get
            {
                Rectangle r = ScreenBounds;
                int top = HasCaption ? CaptionHeight : 1;
                r = GroupBordersVisible ? new Rectangle(r.X + 1, r.Y + top, Math.Max(0, r.Width - 2), Math.Max(0, r.Height - top - 1)) : r;
                return Padding.Deflate(Spacing.Deflate(r));
            }
        }

        internal override bool Flexible(bool vertical) => base.Flexible(vertical) && ShownItems.Any(i => i.Flexible(vertical));

        internal override void Place(Rectangle local)
        {
            base.Place(local);
            Rectangle client = ClientBounds;
            Arrange(ShownItems.ToList(), new Rectangle(0, 0, client.Width, client.Height));
        }

        private static void Arrange(List<BaseLayoutItem> items, Rectangle r)
        {
            if (items.Count == 1)
            {
                items[0].Place(r);
            }
            else if (items.Count > 1 && !Distribute(items, r, true) && !Distribute(items, r, false))
            {
                items.ForEach(i => i.Place(i.Design));
            }
        }

        private static bool Distribute(List<BaseLayoutItem> items, Rectangle r, bool vertical)
        {
            List<List<BaseLayoutItem>> bands = new List<List<BaseLayoutItem>>();
            int end = int.MinValue;
            foreach (BaseLayoutItem item in items.OrderBy(i => vertical ? i.Design.Y : i.Design.X))
            {
                if (bands.Count == 0 || (vertical ? item.Design.Y : item.Design.X) >= end)
                {
                    bands.Add(new List<BaseLayoutItem>());
                }
                bands[bands.Count - 1].Add(item);
                end = Math.Max(end, vertical ? item.Design.Bottom : item.Design.Right);
            }
            if (bands.Count < 2)
            {
                return false;
            }
            int n = bands.Count;
            int[] size = new int[n];
            List<int> flexible = new List<int>();
            for (int i = 0; i < n; i++)
            {
                List<BaseLayoutItem> band = bands[i];
                size[i] = vertical ? band.Max(x => x.Design.Bottom) - band.Min(x => x.Design.Y) : band.Max(x => x.Design.Right) - band.Min(x => x.Design.X);
                int fixedWidth = !vertical && band.Count == 1 ? band[0].FixedWidth : 0;
                size[i] = fixedWidth > 0 ? fixedWidth : size[i];
                if (fixedWidth == 0 && band.Any(x => x.Flexible(vertical)))
                {
                    flexible.Add(i);
                }
            }
            if (flexible.Count == 0)
            {
                flexible.Add(n - 1);
            }
            int delta = (vertical ? r.Height : r.Width) - size.Sum(), flexSum = flexible.Sum(i => size[i]), given = 0;
            for (int k = 0; k < flexible.Count; k++)
            {
                int i = flexible[k];
                int d = k == flexible.Count - 1 ? delta - given : flexSum > 0 ? (int)((long)delta * size[i] / flexSum) : delta / flexible.Count;
                given += d;
                size[i] = Math.Max(0, size[i] + d);
            }
            int pos = vertical ? r.Y : r.X;
            for (int i = 0; i < n; i++)
            {
                Arrange(bands[i], vertical ? new Rectangle(r.X, pos, r.Width, size[i]) : new Rectangle(pos, r.Y, size[i], r.Height));
                pos += size[i];
            }
            return true;
        }

        // Moves an item along its row by dx (on screen), taking the space from the nearest stretchable neighbours.
        internal void Shift(BaseLayoutItem item, int dx)
        {
            Rectangle d = item.Design;
            List<BaseLayoutItem> row = Items.Where(i => i != item && i.IsShown && i.Design.Y < d.Bottom && i.Design.Bottom > d.Y).ToList();
            BaseLayoutItem left = row.Where(i => i.Design.Right <= d.X && i.Flexible(false)).OrderByDescending(i => i.Design.Right).FirstOrDefault();
            BaseLayoutItem right = row.Where(i => i.Design.X >= d.Right && i.Flexible(false)).OrderBy(i => i.Design.X).FirstOrDefault();
            if (left == null || right == null)
            {
                return;
            }
            // Both neighbours stretch by the same factor, so the designed move is the screen move divided by it.
            float stretch = (float)(left.Current.Width + right.Current.Width) / Math.Max(1, left.Design.Width + right.Design.Width);
            int move = Math.Max(-left.Design.Width, Math.Min(right.Design.Width, (int)Math.Round(dx / Math.Max(0.01f, stretch))));
            // Hidden items between them move too, so they still fit when shown again.
            foreach (BaseLayoutItem between in Items.Where(i => i != left && i != right && i.Design.Y < d.Bottom && i.Design.Bottom > d.Y && i.Design.X >= left.Design.Right && i.Design.Right <= right.Design.X).ToList())
            {
                between.Adjust(move, 0, 0, 0);
            }
            left.Adjust(0, 0, move, 0);
            right.Adjust(move, 0, -move, 0);
        }

        // Moves a splitter by d (on screen), growing the items on one side and shrinking those on the other.
        internal void MoveSplitter(SplitterItem s, int d)
        {
            bool bar = s.IsHorizontalBar;
            Rectangle r = s.Design;
            List<BaseLayoutItem> across = Items.Where(i => i.IsShown && (bar ? i.Design.X < r.Right && i.Design.Right > r.X : i.Design.Y < r.Bottom && i.Design.Bottom > r.Y)).ToList();
            List<BaseLayoutItem> before = across.Where(i => bar ? i.Design.Bottom == r.Y : i.Design.Right == r.X).ToList();
            List<BaseLayoutItem> after = across.Where(i => bar ? i.Design.Y == r.Bottom : i.Design.X == r.Right).ToList();
            Func<BaseLayoutItem, int> extent = i => bar ? i.Design.Height : i.Design.Width;
            // The items stretch on screen, so the designed move is the screen move scaled back.
            int shown = before.Concat(after).Sum(i => bar ? i.Current.Height : i.Current.Width);
            d = (int)Math.Round(d * (float)before.Concat(after).Sum(extent) / Math.Max(1, shown));
            before.ForEach(i => d = Math.Max(d, 20 - extent(i)));
            after.ForEach(i => d = Math.Min(d, extent(i) - 20));
            int dx = bar ? 0 : d, dy = bar ? d : 0;
            before.ForEach(i => i.Adjust(0, 0, dx, dy));
            after.ForEach(i => i.Adjust(dx, dy, -dx, -dy));
            s.Adjust(dx, dy, 0, 0);
        }

        internal override void Paint(Graphics g, Font font, Color fore)
        {
            if (GroupBordersVisible)
            {
                Rectangle r = ScreenBounds;
                using (Pen pen = new Pen(Color.FromArgb(80, fore)))
                {
                    g.DrawRectangle(pen, r.X, r.Y, r.Width - 1, r.Height - 1);
                }
                if (HasCaption)
                {
                    TextRenderer.DrawText(g, Text, font, new Rectangle(r.X + 4, r.Y, r.Width - 8, CaptionHeight), fore, TextFormatFlags.VerticalCenter);
                }
            }
            foreach (BaseLayoutItem item in ShownItems)
            {
                item.Paint(g, font, fore);
            }
        }

        internal IEnumerable<BaseLayoutItem> AllItems() => Items.SelectMany(i => new[] { i }.Concat((i as LayoutControlGroup)?.AllItems() ?? Enumerable.Empty<BaseLayoutItem>()));

        internal IEnumerable<LayoutControlItem> ShownControlItems() => ShownItems.SelectMany(i => (i as LayoutControlGroup)?.ShownControlItems() ?? new[] { i as LayoutControlItem }.Where(c => c != null));
    }

    public class LayoutControl : Control, ISupportInitialize
    {
        private LayoutControlGroup _root;
        private SplitterItem _dragging;
        private Point _dragFrom;
        private int _initCount;

        public LayoutControl()
        {
            SetStyle(ControlStyles.ResizeRedraw | ControlStyles.OptimizedDoubleBuffer | ControlStyles.SupportsTransparentBackColor, true);
        }

        /// <summary>
        /// This stub stores AllowCustomization and never reads it, so no customization mode or form
        /// is offered, unlike the library, which lets the user rearrange items at runtime when it
        /// is true; splitters here drag whatever its value.
        /// </summary>
        public bool AllowCustomization { get; set; }
        public LayoutControlOptions OptionsCustomizationForm { get; } = new LayoutControlOptions();
        public LayoutControlOptions OptionsItemText { get; } = new LayoutControlOptions();
        public LayoutControlOptions OptionsView { get; } = new LayoutControlOptions();

        public LayoutControlGroup Root
        {
            get => _root;
            set
            {
                _root = value;
                if (value != null)
                {
                    value.OwnerControl = this;
                }
                PerformLayout();
            }
        }

        public void BeginInit() => _initCount++;

        public void EndInit()
        {
            _initCount = Math.Max(0, _initCount - 1);
            PerformLayout();
        }

        public override void Refresh()
        {
            PerformLayout();
            base.Refresh();
        }

        protected override void OnLayout(LayoutEventArgs e)
        {
            base.OnLayout(e);
            if (_root == null || _initCount > 0)
            {
                return;
            }
            _root.Place(ClientRectangle);
            HashSet<Control> shown = new HashSet<Control>(_root.ShownControlItems().Select(i => i.Control));
            foreach (LayoutControlItem item in _root.AllItems().OfType<LayoutControlItem>().Where(i => i.Control != null))
            {
                item.Control.Visible = shown.Contains(item.Control);
            }
            Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            _root?.Paint(e.Graphics, Font, ForeColor);
        }

        private SplitterItem SplitterAt(Point p) => _root?.AllItems().OfType<SplitterItem>().FirstOrDefault(s => s.Parent.ShownItems.Contains(s) && s.ScreenBounds.Contains(p));

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            _dragging = SplitterAt(e.Location);
            _dragFrom = e.Location;
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            SplitterItem s = _dragging ?? SplitterAt(e.Location);
            Cursor = s == null ? Cursors.Default : s.IsHorizontalBar ? Cursors.HSplit : Cursors.VSplit;
            if (_dragging != null)
            {
                _dragging.Parent.MoveSplitter(_dragging, _dragging.IsHorizontalBar ? e.Y - _dragFrom.Y : e.X - _dragFrom.X);
                _dragFrom = e.Location;
                PerformLayout();
            }
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            _dragging = null;
        }
    }
}
