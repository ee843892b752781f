// Stand-in for the UI suite's bars and ribbon: pages, groups, bar items shown as tool strip items, the status bar and the gallery.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Skins;
using DevExpress.Utils;
using DevExpress.Utils.Menu;
using DevExpress.XtraBars.Ribbon;
using DevExpress.XtraBars.Ribbon.Gallery;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Repository;

namespace DevExpress.XtraBars
{
    public enum BarItemVisibility { Always, Never, OnlyInRuntime }
    public enum BarStaticItemSize { None, Content, Spring }
    public enum BarItemLinkAlignment { Right }

    public delegate void ItemClickEventHandler(object sender, ItemClickEventArgs e);

    public class ItemClickEventArgs : EventArgs
    {
        public ItemClickEventArgs(BarItem item, BarItemLink link)
        {
            Item = item;
            Link = link;
        }

        public BarItem Item { get; }
        public BarItemLink Link { get; }
    }

    public class BarItemImageOptions
    {
        public int ImageIndex { get; set; } = -1;
        /// <summary>
        /// LargeImageIndex is never read in this stub, and views take their image only from Image
        /// or ImageIndex, unlike the suite, which uses it to pick a large glyph for large ribbon
        /// buttons.
        /// </summary>
        public int LargeImageIndex { get; set; } = -1;
        public Image Image { get; set; }
    }

    public class BarItem : Component
    {
        private readonly List<ToolStripItem> _views = new List<ToolStripItem>();
        private string _caption = "";
        private BarItemVisibility _visibility;
        private bool _enabled = true;

        public BarItem()
        {
            Appearance.Changed += (s, e) => UpdateViews();
        }

        public event ItemClickEventHandler ItemClick;
        public int Id { get; set; }
        public string Name { get; set; }
        public string Hint { get; set; }
        public string Description { get; set; }
        public object Tag { get; set; }
        /// <summary>
        /// Alignment is stored but never read in this stub, so a status bar link set to Right still
        /// sits with the other links, unlike the suite, which moves it to the right end of the bar;
        /// only page header links end up right-aligned, because Build sets that itself.
        /// </summary>
        public BarItemLinkAlignment Alignment { get; set; }
        public AppearanceObject Appearance { get; } = new AppearanceObject();
        public BarItemImageOptions ImageOptions { get; } = new BarItemImageOptions();
        public string Caption { get => _caption; set { _caption = value ?? ""; UpdateViews(); } }
        public BarItemVisibility Visibility { get => _visibility; set { _visibility = value; UpdateViews(); } }
        public bool Enabled { get => _enabled; set { _enabled = value; UpdateViews(); } }
        internal RibbonControl Ribbon { get; set; }

        public void PerformClick() => OnClick(null);

        internal virtual void OnClick(BarItemLink link)
        {
            Ribbon?.ClosePopup();
            ItemClick?.Invoke(this, new ItemClickEventArgs(this, link));
        }

        internal virtual ToolStripItem CreateView(BarItemLink link, bool inMenu)
        {
            ToolStripItem view = inMenu ? (ToolStripItem)new ToolStripMenuItem() : new ToolStripButton { TextImageRelation = TextImageRelation.ImageAboveText };
            view.Click += (s, e) => OnClick(link);
            return view;
        }

        internal ToolStripItem AddView(BarItemLink link, bool inMenu)
        {
            ToolStripItem view = CreateView(link, inMenu);
            _views.Add(view);
            view.Disposed += (s, e) => _views.Remove(view);
            UpdateView(view);
            return view;
        }

        internal void UpdateViews() => _views.ToList().ForEach(UpdateView);

        internal virtual void UpdateView(ToolStripItem view)
        {
            view.Text = Caption;
            view.ToolTipText = Hint ?? Description;
            view.Enabled = Enabled;
            view.Available = Visibility == BarItemVisibility.Always || Visibility == BarItemVisibility.OnlyInRuntime;
            view.ForeColor = Appearance.Options.UseForeColor ? Appearance.ForeColor : Color.Empty;
            int index = ImageOptions.ImageIndex;
            view.Image = ImageOptions.Image ?? (index >= 0 && index < (Ribbon?.Images?.Images.Count ?? 0) ? Ribbon.Images.Images[index] : view.Image);
        }
    }

    public class BarButtonItem : BarItem
    {
    }

    public class BarCheckItem : BarItem
    {
        private bool _checked;

        public event ItemClickEventHandler CheckedChanged;
        public bool BindableChecked { get => Checked; set => Checked = value; }

        public bool Checked
        {
            get => _checked;
            set
            {
                if (_checked != value)
                {
                    _checked = value;
                    UpdateViews();
                    CheckedChanged?.Invoke(this, new ItemClickEventArgs(this, null));
                }
            }
        }

        internal override void OnClick(BarItemLink link)
        {
            Checked = !Checked;
            base.OnClick(link);
        }

        internal override void UpdateView(ToolStripItem view)
        {
            base.UpdateView(view);
            if (view is ToolStripButton button)
            {
                button.Checked = Checked;
            }
            else if (view is ToolStripMenuItem menuItem)
            {
                menuItem.Checked = Checked;
            }
        }
    }

    public class BarStaticItem : BarItem
    {
        public BarStaticItemSize AutoSize { get; set; } = BarStaticItemSize.Content;
        public StringAlignment TextAlignment { get; set; } = StringAlignment.Center;
        public int Width { get; set; }

        internal override ToolStripItem CreateView(BarItemLink link, bool inMenu)
        {
            ToolStripStatusLabel label = new ToolStripStatusLabel
            {
                Spring = AutoSize == BarStaticItemSize.Spring,
                AutoSize = AutoSize != BarStaticItemSize.None || Width <= 0,
                TextAlign = TextAlignment == StringAlignment.Near ? ContentAlignment.MiddleLeft : TextAlignment == StringAlignment.Far ? ContentAlignment.MiddleRight : ContentAlignment.MiddleCenter
            };
            label.Width = label.AutoSize ? label.Width : Width;
            label.Click += (s, e) => OnClick(link);
            return label;
        }
    }

    public class BarSubItem : BarItem
    {
        public List<LinkPersistInfo> LinksPersistInfo { get; } = new List<LinkPersistInfo>();

        internal override ToolStripItem CreateView(BarItemLink link, bool inMenu)
        {
            ToolStripDropDownItem view = inMenu ? (ToolStripDropDownItem)new ToolStripMenuItem() : new ToolStripDropDownButton();
            foreach (LinkPersistInfo info in LinksPersistInfo)
            {
                if (info.BeginGroup && view.DropDownItems.Count > 0)
                {
                    view.DropDownItems.Add(new ToolStripSeparator());
                }
                info.Item.Ribbon = info.Item.Ribbon ?? Ribbon;
                view.DropDownItems.Add(info.Item.AddView(new BarItemLink(info.Item, info.BeginGroup), true));
            }
            return view;
        }
    }

    public class BarEditItem : BarItem
    {
        private readonly List<BaseEdit> _editors = new List<BaseEdit>();
        private object _editValue;

        public RepositoryItem Edit { get; set; }
        public int EditWidth { get; set; } = 100;

        public object EditValue
        {
            get => _editValue;
            set
            {
                _editValue = value;
                _editors.ForEach(e => e.EditValue = value);
            }
        }

        internal override ToolStripItem CreateView(BarItemLink link, bool inMenu)
        {
            BaseEdit editor = (Edit ?? new RepositoryItemTextEdit()).CreateEditor();
            editor.Width = EditWidth;
            editor.Dock = DockStyle.Fill;
            editor.EditValue = _editValue;
            editor.EditValueChanged += (s, e) =>
            {
                if (!Equals(_editValue, editor.EditValue))
                {
                    EditValue = editor.EditValue;
                }
            };
            _editors.Add(editor);
            editor.Disposed += (s, e) => _editors.Remove(editor);
            Panel panel = new Panel { Height = 22 };
            panel.Controls.Add(editor);
            panel.Controls.Add(new Label { AutoSize = true, Dock = DockStyle.Left, Padding = new Padding(0, 4, 4, 0) });
            return new ToolStripControlHost(panel) { AutoSize = false };
        }

        internal override void UpdateView(ToolStripItem view)
        {
            base.UpdateView(view);
            Control panel = ((ToolStripControlHost)view).Control, label = panel.Controls[1];
            label.Text = Caption;
            // The size is pinned because some tool strips size hosted controls by their preferred size.
            panel.MinimumSize = panel.MaximumSize = view.Size = new Size(label.PreferredSize.Width + EditWidth + 6, 22);
        }
    }

    public class LinkPersistInfo
    {
        public LinkPersistInfo(BarItem item, bool beginGroup = false)
        {
            Item = item;
            BeginGroup = beginGroup;
        }

        public BarItem Item { get; }
        public bool BeginGroup { get; set; }
    }

    public class BarItemLink
    {
        public BarItemLink(BarItem item, bool beginGroup)
        {
            Item = item;
            BeginGroup = beginGroup;
        }

        public BarItem Item { get; }
        public bool BeginGroup { get; set; }
    }

    public class BarItemLinkCollection : Collection<BarItemLink>
    {
        public BarItemLink Add(BarItem item, bool beginGroup = false)
        {
            BarItemLink link = new BarItemLink(item, beginGroup);
            Add(link);
            return link;
        }
    }

    public class BarManager : Component
    {
        public DevExpress.XtraBars.Docking.DockManager DockManager { get; set; }

        /// <summary>
        /// The body is empty, so the base manager closes nothing in this stub, unlike the suite's
        /// BarManager, which closes its open popup menus and forms. RibbonBarManager overrides it
        /// only to fold away the page popup of a minimized ribbon.
        /// </summary>
        public virtual void ClosePopupForms()
        {
        }
    }

    public class BarProperties
    {
        public bool AllowLinkLighting { get; set; }
        public Size DefaultGlyphSize { get; set; }
        public Size DefaultLargeGlyphSize { get; set; }
    }

    public class MenuAppearance
    {
        public AppearanceObject Normal { get; } = new AppearanceObject();
        public AppearanceObject Hovered { get; } = new AppearanceObject();
        public AppearanceObject Pressed { get; } = new AppearanceObject();
        public AppearanceObject Disabled { get; } = new AppearanceObject();
    }

    public class SubMenuAppearance
    {
        public MenuAppearance AppearanceMenu { get; } = new MenuAppearance();
    }

    public class BarAppearances
    {
        public SubMenuAppearance SubMenu { get; } = new SubMenuAppearance();
    }

    public class BarAndDockingController : Component, ISupportInitialize
    {
        public BarProperties PropertiesBar { get; } = new BarProperties();
        public BarAppearances AppearancesBar { get; } = new BarAppearances();

        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }
    }
}

namespace DevExpress.XtraBars.Navigation
{
    public static class NavigationHelper
    {
    }
}

namespace DevExpress.XtraBars.Ribbon
{
    public enum RibbonControlStyle { Office2010 }
    public enum RibbonQuickAccessToolbarLocation { Hidden }
    public enum ItemCheckMode { None, SingleCheck, SingleRadio, Multiple }
    public enum GallerySizeMode { Vertical, Both }
    public enum ShowScrollBar { Show, Hide }

    public class RibbonForm : XtraForm
    {
        public RibbonControl Ribbon { get; set; }
        public RibbonStatusBar StatusBar { get; set; }
    }

    public class RibbonPage : Component
    {
        public List<RibbonPageGroup> Groups { get; } = new List<RibbonPageGroup>();
        public string Name { get; set; }
        public string Text { get; set; }
        public bool Visible { get; set; } = true;
    }

    public class RibbonPageGroup : Component
    {
        public BarItemLinkCollection ItemLinks { get; } = new BarItemLinkCollection();
        public string Name { get; set; }
        public string Text { get; set; }
        public bool Visible { get; set; } = true;
    }

    public class RibbonQuickAccessToolbar
    {
        public bool ShowCustomizeItem { get; set; }
    }

    public class RibbonBarManager : BarManager
    {
        private readonly RibbonControl _ribbon;

        internal RibbonBarManager(RibbonControl ribbon)
        {
            _ribbon = ribbon;
        }

        public override void ClosePopupForms() => _ribbon.ClosePopup();
    }

    internal sealed class StripRenderer : ToolStripSystemRenderer
    {
        internal static readonly StripRenderer Instance = new StripRenderer();

        protected override void OnRenderToolStripBackground(ToolStripRenderEventArgs e)
        {
            if (e.ToolStrip is ToolStripDropDown)
            {
                base.OnRenderToolStripBackground(e);
                return;
            }
            using (SolidBrush b = new SolidBrush(e.ToolStrip.BackColor))
            {
                e.Graphics.FillRectangle(b, e.AffectedBounds);
            }
        }

        protected override void OnRenderToolStripBorder(ToolStripRenderEventArgs e)
        {
            if (e.ToolStrip is ToolStripDropDown)
            {
                base.OnRenderToolStripBorder(e);
            }
        }

        protected override void OnRenderButtonBackground(ToolStripItemRenderEventArgs e)
        {
            bool on = (e.Item as ToolStripButton)?.Checked == true;
            if (on || e.Item.Pressed || e.Item.Selected)
            {
                using (SolidBrush b = new SolidBrush(Skin.Blend(e.ToolStrip.BackColor, e.ToolStrip.ForeColor, on ? 0.25f : 0.12f)))
                {
                    e.Graphics.FillRectangle(b, new Rectangle(Point.Empty, e.Item.Size));
                }
            }
        }

        protected override void OnRenderDropDownButtonBackground(ToolStripItemRenderEventArgs e) => OnRenderButtonBackground(e);
    }

    public class RibbonControl : Panel, ISupportInitialize, IDXMenuManager
    {
        private readonly ToolStrip _tabs = new ToolStrip { Dock = DockStyle.Top, GripStyle = ToolStripGripStyle.Hidden, CanOverflow = false };
        private readonly Panel _body = new Panel { Dock = DockStyle.Top, Height = 78 };
        private readonly ToolStripButton _collapse = new ToolStripButton { Alignment = ToolStripItemAlignment.Right };
        private RibbonPage _selected;
        private bool _minimized;
        private bool _popupOpen;
        private bool _built;

        public RibbonControl()
        {
            Dock = DockStyle.Top;
            Controls.Add(_body);
            Controls.Add(_tabs);
            Manager = new RibbonBarManager(this);
            _collapse.Click += (s, e) => Minimized = !Minimized;
            new Skinner(this, new AppearanceObject(), null, true, false);
            UpdateHeight();
        }

        /// <summary>
        /// ApplicationButtonText, ApplicationIcon, ShowApplicationButton, QuickToolbarItemLinks,
        /// ToolbarLocation and RibbonStyle are only stored. Build shows no application button and
        /// no quick access toolbar, unlike the suite's ribbon, which draws both.
        /// </summary>
        public string ApplicationButtonText { get; set; }
        public Image ApplicationIcon { get; set; }
        /// <summary>
        /// Controller is only stored, so its PropertiesBar and AppearancesBar values reach no view
        /// in this stub, unlike the suite, where a ribbon takes glyph sizes, link lighting and menu
        /// appearances from its controller.
        /// </summary>
        public BarAndDockingController Controller { get; set; }
        public BarItem ExpandCollapseItem { get; } = new BarButtonItem();
        public ImageCollection Images { get; set; }
        public List<BarItem> Items { get; } = new List<BarItem>();
        public int MaxItemId { get; set; }
        public BarItemLinkCollection PageHeaderItemLinks { get; } = new BarItemLinkCollection();
        public List<RibbonPage> Pages { get; } = new List<RibbonPage>();
        public BarItemLinkCollection QuickToolbarItemLinks { get; } = new BarItemLinkCollection();
        public List<RepositoryItem> RepositoryItems { get; } = new List<RepositoryItem>();
        public RibbonControlStyle RibbonStyle { get; set; }
        public DefaultBoolean ShowApplicationButton { get; set; }
        public DefaultBoolean ShowExpandCollapseButton { get; set; }
        public bool ShowToolbarCustomizeItem { get; set; }
        public RibbonStatusBar StatusBar { get; set; }
        public RibbonQuickAccessToolbar Toolbar { get; } = new RibbonQuickAccessToolbar();
        public RibbonQuickAccessToolbarLocation ToolbarLocation { get; set; }
        public BarManager Manager { get; }

        public RibbonPage SelectedPage
        {
            get => _selected;
            set
            {
                _selected = value;
                foreach (ToolStripButton tab in _tabs.Items.OfType<ToolStripButton>().Where(t => t.Tag is RibbonPage))
                {
                    tab.Checked = tab.Tag == value;
                }
                foreach (Control page in _body.Controls)
                {
                    page.Visible = page.Tag == value;
                }
                Items.ForEach(i => i.UpdateViews());
            }
        }

        public bool Minimized
        {
            get => _minimized;
            set
            {
                _minimized = value;
                _popupOpen = false;
                UpdateHeight();
            }
        }

        public void BeginInit()
        {
        }

        public void EndInit() => Build();

        public void ForceInitialize()
        {
            if (!_built)
            {
                Build();
            }
        }

        public void ShowPopupMenu(DXPopupMenu menu, Control control, Point position) => menu.ShowAt(control, position);

        internal void ClosePopup()
        {
            if (_popupOpen)
            {
                _popupOpen = false;
                UpdateHeight();
            }
        }

        protected override void OnCreateControl()
        {
            base.OnCreateControl();
            ForceInitialize();
        }

        protected override void OnBackColorChanged(EventArgs e)
        {
            base.OnBackColorChanged(e);
            ApplyColors(this);
        }

        protected override void OnForeColorChanged(EventArgs e)
        {
            base.OnForeColorChanged(e);
            ApplyColors(this);
        }

        private void ApplyColors(Control parent)
        {
            foreach (Control c in parent.Controls)
            {
                if (c is ToolStrip strip)
                {
                    strip.BackColor = BackColor;
                    strip.ForeColor = ForeColor;
                    strip.Renderer = StripRenderer.Instance;
                }
                ApplyColors(c);
            }
        }

        private void Build()
        {
            _built = true;
            Items.ForEach(i => i.Ribbon = this);
            _tabs.Items.Clear();
            _body.Controls.Cast<Control>().ToList().ForEach(c => c.Dispose());
            foreach (RibbonPage page in Pages.Where(p => p.Visible))
            {
                ToolStripButton tab = new ToolStripButton(page.Text) { Tag = page, DoubleClickEnabled = true };
                tab.Click += (s, e) => OnTabClick(page);
                tab.DoubleClick += (s, e) => Minimized = !Minimized;
                _tabs.Items.Add(tab);
                FlowLayoutPanel content = new FlowLayoutPanel { Dock = DockStyle.Fill, WrapContents = false, Tag = page, Visible = false };
                content.Controls.AddRange(page.Groups.Where(g => g.Visible).Select(CreateGroup).ToArray());
                _body.Controls.Add(content);
            }
            if (ShowExpandCollapseButton != DefaultBoolean.False)
            {
                _tabs.Items.Add(_collapse);
            }
            foreach (BarItemLink link in PageHeaderItemLinks.Reverse())
            {
                ToolStripItem view = link.Item.AddView(link, false);
                view.Alignment = ToolStripItemAlignment.Right;
                view.TextImageRelation = TextImageRelation.ImageBeforeText;
                _tabs.Items.Add(view);
            }
            SelectedPage = Pages.Contains(_selected) ? _selected : Pages.FirstOrDefault(p => p.Visible);
            StatusBar?.Build();
            ApplyColors(this);
            UpdateHeight();
        }

        private Control CreateGroup(RibbonPageGroup group)
        {
            ToolStrip strip = new ToolStrip { GripStyle = ToolStripGripStyle.Hidden, CanOverflow = false, Dock = DockStyle.None };
            foreach (BarItemLink link in group.ItemLinks)
            {
                if (link.BeginGroup && strip.Items.Count > 0)
                {
                    strip.Items.Add(new ToolStripSeparator());
                }
                link.Item.Ribbon = link.Item.Ribbon ?? this;
                strip.Items.Add(link.Item.AddView(link, false));
            }
            Panel box = new Panel { Height = 72, Margin = new Padding(2, 2, 2, 0) };
            box.Controls.Add(strip);
            box.Controls.Add(new Label { Text = group.Text, Dock = DockStyle.Bottom, Height = 16, TextAlign = ContentAlignment.MiddleCenter });
            int captionWidth = TextRenderer.MeasureText(group.Text ?? "", Font).Width;
            // The box is not laid out here: fit runs inside the strip's own layout, where the strip's resize would not
            // lay its items out again; the strip asks its box for a layout afterwards.
            EventHandler fit = (s, e) =>
            {
                box.SuspendLayout();
                box.Width = Math.Max(strip.PreferredSize.Width, captionWidth) + 8;
                box.ResumeLayout(false);
            };
            strip.LayoutCompleted += fit;
            box.VisibleChanged += fit;
            fit(null, EventArgs.Empty);
            box.Paint += (s, e) => e.Graphics.DrawLine(SystemPens.ControlDark, box.Width - 1, 4, box.Width - 1, box.Height - 4);
            return box;
        }

        private void OnTabClick(RibbonPage page)
        {
            if (_minimized)
            {
                _popupOpen = !(_popupOpen && page == _selected);
                UpdateHeight();
            }
            SelectedPage = page;
        }

        private void UpdateHeight()
        {
            bool open = !_minimized || _popupOpen;
            _body.Visible = open;
            _collapse.Text = _minimized ? "v" : "^";
            _collapse.ToolTipText = _minimized ? "Expand the ribbon" : "Collapse the ribbon";
            Height = _tabs.Height + (open ? _body.Height : 0);
        }
    }

    public class RibbonStatusBar : StatusStrip
    {
        public RibbonStatusBar()
        {
            Dock = DockStyle.Bottom;
            SizingGrip = false;
            Renderer = StripRenderer.Instance;
            new Skinner(this, new AppearanceObject(), null, true, false);
        }

        public BarItemLinkCollection ItemLinks { get; } = new BarItemLinkCollection();
        public RibbonControl Ribbon { get; set; }

        internal void Build()
        {
            Items.Clear();
            foreach (BarItemLink link in ItemLinks)
            {
                link.Item.Ribbon = link.Item.Ribbon ?? Ribbon;
                Items.Add(link.Item.AddView(link, false));
            }
        }

        protected override void OnCreateControl()
        {
            base.OnCreateControl();
            if (Items.Count == 0)
            {
                Build();
            }
        }
    }

    public delegate void GalleryItemClickEventHandler(object sender, GalleryItemClickEventArgs e);

    public class GalleryItemClickEventArgs : EventArgs
    {
        public GalleryItemClickEventArgs(GalleryItem item, BaseGallery gallery)
        {
            Item = item;
            Gallery = gallery;
        }

        public GalleryItem Item { get; }
        public BaseGallery Gallery { get; }
    }

    public delegate void InplaceGalleryEventHandler(object sender, InplaceGalleryEventArgs e);

    public class InplaceGalleryEventArgs : EventArgs
    {
        public InplaceGalleryEventArgs(InDropDownGallery popupGallery, RibbonGalleryBarItem item)
        {
            PopupGallery = popupGallery;
            Item = item;
        }

        public InDropDownGallery PopupGallery { get; }
        public RibbonGalleryBarItem Item { get; }
    }

    public class GalleryItem
    {
        public string Caption { get; set; }
        public string Hint { get; set; }
        public Image Image { get; set; }
        public Image HoverImage { get; set; }
        public bool Checked { get; set; }

        internal GalleryItem Source { get; set; }
    }

    public class GalleryItemGroup
    {
        public string Caption { get; set; }
        public List<GalleryItem> Items { get; } = new List<GalleryItem>();
        public bool Visible { get; set; } = true;
    }

    public class RibbonGalleryBarItem : BarItem
    {
        public RibbonGalleryBarItem()
        {
            Gallery = new InRibbonGallery(this);
        }

        public InRibbonGallery Gallery { get; }

        internal override ToolStripItem CreateView(BarItemLink link, bool inMenu)
        {
            ToolStripDropDownItem view = inMenu ? (ToolStripDropDownItem)new ToolStripMenuItem() : new ToolStripDropDownButton();
            view.DropDownItems.Add(new ToolStripMenuItem());
            view.DropDownOpening += (s, e) => FillDropDown(view.DropDown);
            return view;
        }

        internal override void UpdateView(ToolStripItem view)
        {
            base.UpdateView(view);
            GalleryItem current = Gallery.Groups.SelectMany(g => g.Items).FirstOrDefault(i => i.Checked);
            if (current != null)
            {
                view.Text = Caption + ": " + current.Caption;
                view.Image = current.Image;
            }
        }

        /// <summary>
        /// The drop-down gallery is shown as a plain menu list with one item per row, so
        /// ColumnCount, hover images, AllowFilter and the size modes change nothing here, unlike
        /// the suite, which lays gallery items out in a grid.
        /// </summary>
        private void FillDropDown(ToolStripDropDown dropDown)
        {
            InDropDownGallery popup = new InDropDownGallery(Gallery);
            Gallery.RaiseInitDropDownGallery(new InplaceGalleryEventArgs(popup, this));
            if (popup.Groups.Count == 0)
            {
                popup.CreateFrom(Gallery);
                popup.SynchWithInRibbonGallery = popup.ShowItemText = true;
            }
            dropDown.Items.Clear();
            int side = Math.Min(32, Math.Max(16, popup.ImageSize.Height));
            dropDown.ImageScalingSize = new Size(side, side);
            foreach (GalleryItemGroup group in popup.Groups.Where(g => g.Visible && g.Items.Count > 0))
            {
                if (popup.ShowGroupCaption && !string.IsNullOrEmpty(group.Caption))
                {
                    dropDown.Items.Add(new ToolStripLabel(group.Caption) { Font = new Font(dropDown.Font, FontStyle.Bold) });
                }
                foreach (GalleryItem item in group.Items)
                {
                    dropDown.Items.Add(new ToolStripMenuItem(popup.ShowItemText ? item.Caption : "", item.Image, (s, e) => popup.OnItemClick(item)) { Checked = item.Checked, ToolTipText = item.Hint });
                }
            }
        }
    }
}

namespace DevExpress.XtraBars.Ribbon.Gallery
{
    public class BaseGallery
    {
        public event GalleryItemClickEventHandler ItemClick;
        public List<GalleryItemGroup> Groups { get; } = new List<GalleryItemGroup>();
        public Size ImageSize { get; set; } = new Size(16, 16);
        public bool AllowHoverImages { get; set; }
        public int ColumnCount { get; set; }
        public bool FixedHoverImageSize { get; set; }
        public Locations ItemImageLocation { get; set; }
        public ItemCheckMode ItemCheckMode { get; set; }
        public bool AllowMarqueeSelection { get; set; }

        internal virtual void OnItemClick(GalleryItem item)
        {
            if (ItemCheckMode == ItemCheckMode.SingleCheck || ItemCheckMode == ItemCheckMode.SingleRadio)
            {
                Groups.SelectMany(g => g.Items).ToList().ForEach(i => i.Checked = i == item);
            }
            else if (ItemCheckMode == ItemCheckMode.Multiple)
            {
                item.Checked = !item.Checked;
            }
            ItemClick?.Invoke(this, new GalleryItemClickEventArgs(item, this));
        }
    }

    public class InRibbonGallery : BaseGallery
    {
        private readonly RibbonGalleryBarItem _owner;

        internal InRibbonGallery(RibbonGalleryBarItem owner)
        {
            _owner = owner;
        }

        public event InplaceGalleryEventHandler InitDropDownGallery;

        internal void RaiseInitDropDownGallery(InplaceGalleryEventArgs e) => InitDropDownGallery?.Invoke(this, e);

        internal override void OnItemClick(GalleryItem item)
        {
            base.OnItemClick(item);
            _owner.UpdateViews();
        }
    }

    public class InDropDownGallery : BaseGallery
    {
        private readonly InRibbonGallery _ribbonGallery;

        internal InDropDownGallery(InRibbonGallery ribbonGallery)
        {
            _ribbonGallery = ribbonGallery;
        }

        public bool AllowFilter { get; set; }
        public GallerySizeMode AutoSize { get; set; }
        public GallerySizeMode SizeMode { get; set; }
        public DevExpress.Utils.Drawing.ImageLayoutMode ItemImageLayout { get; set; }
        public bool ShowItemText { get; set; }
        public bool ShowGroupCaption { get; set; } = true;
        public ShowScrollBar ShowScrollBar { get; set; }
        public bool SynchWithInRibbonGallery { get; set; }

        public void CreateFrom(BaseGallery gallery)
        {
            ImageSize = gallery.ImageSize;
            ColumnCount = gallery.ColumnCount;
            ItemCheckMode = gallery.ItemCheckMode;
            Groups.Clear();
            foreach (GalleryItemGroup group in gallery.Groups)
            {
                GalleryItemGroup copy = new GalleryItemGroup { Caption = group.Caption, Visible = group.Visible };
                copy.Items.AddRange(group.Items.Select(i => new GalleryItem { Caption = i.Caption, Hint = i.Hint, Image = i.Image, HoverImage = i.HoverImage, Checked = i.Checked, Source = i.Source ?? i }));
                Groups.Add(copy);
            }
        }

        internal override void OnItemClick(GalleryItem item)
        {
            if (SynchWithInRibbonGallery && item.Source != null)
            {
                _ribbonGallery.OnItemClick(item.Source);
            }
            else
            {
                base.OnItemClick(item);
            }
        }
    }
}
