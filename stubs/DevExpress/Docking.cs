// Stand-in for the UI suite's docking: dock panels with captions, tabs, auto-hide strips, floating, and layouts saved as XML.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;
using DevExpress.Skins;
using DevExpress.Utils;

namespace DevExpress.XtraBars.Docking
{
    public enum DockVisibility { Visible, Hidden, AutoHide }
    public enum DockingStyle { Float, Top, Bottom, Left, Right, Fill }

    public delegate void SizingEventHandler(object sender, SizingEventArgs e);

    public class SizingEventArgs : EventArgs
    {
        public SizingEventArgs(DockPanel panel, Size newSize)
        {
            Panel = panel;
            NewSize = newSize;
        }

        public DockPanel Panel { get; }
        public Size NewSize { get; }
    }

    public class DockPanelOptions
    {
        public bool AllowFloating { get; set; } = true;
        /// <summary>
        /// AllowDockAsTabbedDocument, the AllowDock flags and ShowMaximizeButton are never read in
        /// this stub, which has no dragging to dock and no maximize button, so changing them has no
        /// effect here; in the library they limit where a user may drag the panel and whether the
        /// caption shows a maximize button.
        /// </summary>
        public bool AllowDockAsTabbedDocument { get; set; } = true;
        public bool AllowDockFill { get; set; } = true;
        public bool AllowDockLeft { get; set; } = true;
        public bool AllowDockRight { get; set; } = true;
        public bool AllowDockTop { get; set; } = true;
        public bool AllowDockBottom { get; set; } = true;
        public bool FloatOnDblClick { get; set; } = true;
        public bool ShowAutoHideButton { get; set; } = true;
        public bool ShowCloseButton { get; set; } = true;
        public bool ShowMaximizeButton { get; set; } = true;
    }

    public class DockManagerSerializationOptions
    {
        public bool RestoreDockPanelsText { get; set; } = true;
    }

    public class ControlContainer : Panel
    {
    }

    public class AutoHideContainer : Panel
    {
        internal readonly List<DockPanel> Panels = new List<DockPanel>();
        private readonly List<Rectangle> _buttons = new List<Rectangle>();

        internal DockManager Manager { get; set; }
        private bool Vertical => Dock == DockStyle.Left || Dock == DockStyle.Right;

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            _buttons.Clear();
            int pos = 4;
            foreach (DockPanel panel in Panels)
            {
                int length = TextRenderer.MeasureText(panel.Text, Font).Width + 12;
                Rectangle r = Vertical ? new Rectangle(0, pos, Width - 1, length) : new Rectangle(pos, 0, length, Height - 1);
                _buttons.Add(r);
                pos += length + 4;
                e.Graphics.DrawRectangle(SystemPens.ControlDark, r);
                var state = e.Graphics.Save();
                e.Graphics.TranslateTransform(Vertical ? r.Right : r.X + 6, Vertical ? r.Y + 6 : r.Y);
                e.Graphics.RotateTransform(Vertical ? 90 : 0);
                using (SolidBrush brush = new SolidBrush(ForeColor))
                {
                    e.Graphics.DrawString(panel.Text, Font, brush, 0, 1);
                }
                e.Graphics.Restore(state);
            }
        }

        protected override void OnMouseClick(MouseEventArgs e)
        {
            base.OnMouseClick(e);
            int index = _buttons.FindIndex(r => r.Contains(e.Location));
            if (index >= 0 && index < Panels.Count)
            {
                Manager?.ToggleSlide(Panels[index]);
            }
        }
    }

    public class DockPanel : Panel
    {
        private readonly ToolStrip _bar = new ToolStrip { Dock = DockStyle.Top, GripStyle = ToolStripGripStyle.Hidden, Renderer = Ribbon.StripRenderer.Instance, CanOverflow = false };
        private DockingStyle _dock = DockingStyle.Left;
        private DockVisibility _visibility;
        private DockPanel _activeChild;
        private bool _tabbed;

        public DockPanel()
        {
            Controls.Add(_bar);
            new Skinner(this, Appearance, null, true, false);
        }

        public AppearanceObject Appearance { get; } = new AppearanceObject();
        public DockPanelOptions Options { get; } = new DockPanelOptions();
        public DockManager DockManager { get; internal set; }
        public int DockTabIndex { get; set; }
        public int SavedIndex { get; set; }
        public DockingStyle SavedDock { get; set; } = DockingStyle.Left;
        public Size FloatSize { get; set; } = new Size(200, 200);
        public Size OriginalSize { get; set; }
        public bool FloatVertical { get; set; }
        public Guid ID { get; set; } = Guid.NewGuid();
        public DockVisibility Visibility { get => _visibility; set { _visibility = value; Changed(); } }
        public bool Tabbed { get => _tabbed; set { _tabbed = value; UpdateBar(); } }

        // Where the panel docks; Float shows it in its own window.
        public new DockingStyle Dock
        {
            get => _dock;
            set
            {
                SavedDock = value == DockingStyle.Float && _dock != DockingStyle.Float ? _dock : SavedDock;
                _dock = value;
                Changed();
            }
        }

        // The shown tab of a tabbed panel: the chosen child, or the first shown one.
        public DockPanel ActiveChild
        {
            get => ShownChildren.Contains(_activeChild) ? _activeChild : ShownChildren.FirstOrDefault();
            set { _activeChild = value; UpdateBar(); }
        }

        internal DockPanel ParentPanel { get; private set; }
        internal IEnumerable<DockPanel> ChildPanels => Controls.OfType<DockPanel>().OrderBy(p => p.DockTabIndex);
        private IEnumerable<DockPanel> ShownChildren => ChildPanels.Where(p => p.Visibility != DockVisibility.Hidden);

        public new void Show() => Visibility = DockVisibility.Visible;

        // Closes the panel's slide-out at once if it is auto-hidden and shown.
        public void HideImmediately() => DockManager?.Collapse(this);

        internal void SetControlDock(DockStyle style) => base.Dock = style;

        private void Changed()
        {
            if (ParentPanel == null)
            {
                DockManager?.Arrange();
            }
            (ParentPanel ?? this).UpdateBar();
        }

        // Shows the active child, and the bar: tabs of a tabbed panel, or the caption with the auto-hide and close buttons.
        internal void UpdateBar()
        {
            DockPanel active = ActiveChild;
            foreach (DockPanel child in ChildPanels)
            {
                child.SetControlDock(DockStyle.Fill);
                child.Visible = child == active;
            }
            _bar.Items.Clear();
            if (_tabbed)
            {
                foreach (DockPanel child in ShownChildren)
                {
                    _bar.Items.Add(new ToolStripButton(child.Text, null, (s, e) => ActiveChild = child) { Checked = child == active });
                }
            }
            else if (ParentPanel == null && !(_dock == DockingStyle.Float && _visibility == DockVisibility.Visible))
            {
                ToolStripLabel caption = new ToolStripLabel(Text) { DoubleClickEnabled = true };
                caption.DoubleClick += (s, e) => Dock = Options.AllowFloating && Options.FloatOnDblClick ? DockingStyle.Float : Dock;
                _bar.Items.Add(caption);
                if (Options.ShowCloseButton)
                {
                    _bar.Items.Add(new ToolStripButton("x", null, (s, e) => Visibility = DockVisibility.Hidden) { Alignment = ToolStripItemAlignment.Right, ToolTipText = "Close" });
                }
                if (Options.ShowAutoHideButton)
                {
                    bool hidden = _visibility == DockVisibility.AutoHide;
                    _bar.Items.Add(new ToolStripButton(hidden ? "+" : "-", null, (s, e) => Visibility = hidden ? DockVisibility.Visible : DockVisibility.AutoHide) { Alignment = ToolStripItemAlignment.Right, ToolTipText = hidden ? "Dock" : "Auto Hide" });
                }
            }
            _bar.Visible = _bar.Items.Count > 0;
            _bar.BackColor = Skin.Blend(BackColor, ForeColor, _tabbed ? 0f : 0.15f);
            _bar.ForeColor = ForeColor;
            _bar.SendToBack();
        }

        protected override void OnControlAdded(ControlEventArgs e)
        {
            base.OnControlAdded(e);
            if (e.Control is DockPanel child)
            {
                child.ParentPanel = this;
                child.UpdateBar();
                UpdateBar();
            }
            else if (e.Control is ControlContainer)
            {
                e.Control.Dock = DockStyle.Fill;
                e.Control.BringToFront();
            }
        }

        protected override void OnControlRemoved(ControlEventArgs e)
        {
            base.OnControlRemoved(e);
            if (e.Control is DockPanel child && child.ParentPanel == this)
            {
                child.ParentPanel = null;
                UpdateBar();
            }
        }

        protected override void OnTextChanged(EventArgs e)
        {
            base.OnTextChanged(e);
            (ParentPanel ?? this).UpdateBar();
            DockManager?.AutoHideContainers.ForEach(c => c.Invalidate());
            if (Parent is Form && _dock == DockingStyle.Float)
            {
                Parent.Text = Text;
            }
        }

        protected override void OnBackColorChanged(EventArgs e)
        {
            base.OnBackColorChanged(e);
            UpdateBar();
        }

        protected override void OnForeColorChanged(EventArgs e)
        {
            base.OnForeColorChanged(e);
            UpdateBar();
        }
    }

    public class DockManager : Component, ISupportInitialize
    {
        private readonly List<DockPanel> _panels = new List<DockPanel>();
        private readonly Dictionary<DockPanel, Form> _floatForms = new Dictionary<DockPanel, Form>();
        private readonly Dictionary<DockPanel, Splitter> _splitters = new Dictionary<DockPanel, Splitter>();
        private bool _initialized;
        private int _updateCount;
        private DockPanel _active;
        private DockPanel _slid;

        public event LayoutAllowEventHandler BeforeLoadLayout;
        public event SizingEventHandler Sizing;
        public ContainerControl Form { get; set; }
        public List<AutoHideContainer> AutoHideContainers { get; } = new List<AutoHideContainer>();
        public List<DockPanel> RootPanels { get; } = new List<DockPanel>();
        /// <summary>
        /// Stored but never read: this stub moves the slid-out panel into place at once in Arrange,
        /// unlike the library, which animates the auto-hide slide at this speed.
        /// </summary>
        public int AutoHideSpeed { get; set; }
        public BarAndDockingController Controller { get; set; }
        public string LayoutVersion { get; set; } = "";
        public DockManagerSerializationOptions SerializationOptions { get; } = new DockManagerSerializationOptions();
        public bool ShowTabCaption { get; set; }
        public List<string> TopZIndexControls { get; } = new List<string>();
        public IList<DockPanel> Panels => _panels.AsReadOnly();

        public DockPanel ActivePanel
        {
            get => _active;
            set
            {
                _active = value;
                if (value?.ParentPanel != null)
                {
                    value.ParentPanel.ActiveChild = value;
                }
                else if (value?.Visibility == DockVisibility.AutoHide && _slid != value)
                {
                    ToggleSlide(value);
                }
            }
        }

        public void BeginInit()
        {
        }

        public void EndInit() => Initialize();

        public void ForceInitialize()
        {
            if (!_initialized)
            {
                Initialize();
            }
        }

        public void BeginUpdate() => _updateCount++;

        public void EndUpdate()
        {
            _updateCount = Math.Max(0, _updateCount - 1);
            Arrange();
        }

        public void SaveLayoutToXml(string path)
        {
            using (FileStream stream = File.Create(path))
            {
                SaveLayoutToStream(stream);
            }
        }

        public void RestoreLayoutFromXml(string path)
        {
            using (FileStream stream = File.OpenRead(path))
            {
                RestoreLayoutFromStream(stream);
            }
        }

        /// <summary>
        /// The XML written here has this stub's own shape (a DockLayout root with one Panel element
        /// of attributes per panel), not the library's layout format, so layout files saved by one
        /// cannot be restored by the other.
        /// </summary>
        public void SaveLayoutToStream(Stream stream)
        {
            ForceInitialize();
            new XElement("DockLayout", new XAttribute("LayoutVersion", LayoutVersion ?? ""), _panels.Select(p => new XElement("Panel",
                new XAttribute("ID", p.ID), new XAttribute("Name", p.Name ?? ""), new XAttribute("Text", p.Text ?? ""), new XAttribute("Dock", p.Dock),
                new XAttribute("SavedDock", p.SavedDock), new XAttribute("Visibility", p.Visibility), new XAttribute("Width", p.Width), new XAttribute("Height", p.Height),
                new XAttribute("FloatWidth", p.FloatSize.Width), new XAttribute("FloatHeight", p.FloatSize.Height), new XAttribute("TabIndex", p.DockTabIndex),
                new XAttribute("ActiveChild", p.ActiveChild?.ID.ToString() ?? "")))).Save(stream);
        }

        // Reads a saved layout; BeforeLoadLayout gets its version and may refuse it.
        public void RestoreLayoutFromStream(Stream stream)
        {
            XElement root = XElement.Load(stream);
            LayoutAllowEventArgs e = new LayoutAllowEventArgs((string)root.Attribute("LayoutVersion") ?? "");
            BeforeLoadLayout?.Invoke(this, e);
            if (!e.Allow)
            {
                return;
            }
            ForceInitialize();
            BeginUpdate();
            try
            {
                Apply(root.Elements("Panel").ToList());
            }
            finally
            {
                EndUpdate();
            }
        }

        private void Apply(List<XElement> panels)
        {
            foreach (XElement el in panels)
            {
                DockPanel p = Find((string)el.Attribute("ID")) ?? _panels.FirstOrDefault(x => x.Name == (string)el.Attribute("Name"));
                if (p != null)
                {
                    p.Size = new Size((int)el.Attribute("Width"), (int)el.Attribute("Height"));
                    p.FloatSize = new Size((int)el.Attribute("FloatWidth"), (int)el.Attribute("FloatHeight"));
                    p.DockTabIndex = (int)el.Attribute("TabIndex");
                    p.SavedDock = (DockingStyle)Enum.Parse(typeof(DockingStyle), (string)el.Attribute("SavedDock"));
                    p.Dock = (DockingStyle)Enum.Parse(typeof(DockingStyle), (string)el.Attribute("Dock"));
                    p.Visibility = (DockVisibility)Enum.Parse(typeof(DockVisibility), (string)el.Attribute("Visibility"));
                    p.Text = SerializationOptions.RestoreDockPanelsText ? (string)el.Attribute("Text") : p.Text;
                }
            }
            foreach (XElement el in panels)
            {
                DockPanel p = Find((string)el.Attribute("ID")), child = Find((string)el.Attribute("ActiveChild"));
                if (p != null && child != null)
                {
                    p.ActiveChild = child;
                }
            }
        }

        internal void ToggleSlide(DockPanel panel)
        {
            _slid = _slid == panel ? null : panel;
            Arrange();
            _slid?.SelectNextControl(_slid, true, true, true, true);
        }

        internal void Collapse(DockPanel panel)
        {
            if (_slid == panel)
            {
                ToggleSlide(panel);
            }
        }

        private void Initialize()
        {
            _initialized = true;
            _panels.Clear();
            RootPanels.ForEach(Collect);
            foreach (AutoHideContainer c in AutoHideContainers)
            {
                c.Manager = this;
                c.Controls.OfType<DockPanel>().ToList().ForEach(Collect);
            }
            Form?.Controls.OfType<DockPanel>().ToList().ForEach(Collect);
            Arrange();
        }

        private void Collect(DockPanel panel)
        {
            if (!_panels.Contains(panel))
            {
                panel.DockManager = this;
                _panels.Add(panel);
                panel.Leave += (s, e) => Collapse(panel);
                panel.ChildPanels.ToList().ForEach(Collect);
            }
        }

        private AutoHideContainer ContainerFor(DockingStyle side)
        {
            // The docking styles have the numbers of the matching dock styles; floating and filling panels hide to the right.
            DockStyle dock = side == DockingStyle.Float || side == DockingStyle.Fill ? DockStyle.Right : (DockStyle)side;
            AutoHideContainer c = AutoHideContainers.FirstOrDefault(x => x.Dock == dock);
            if (c == null)
            {
                c = new AutoHideContainer { Dock = dock, Width = 17, Height = 17, Manager = this };
                AutoHideContainers.Add(c);
            }
            if (c.Parent != Form)
            {
                Form.Controls.Add(c);
            }
            return c;
        }

        internal void Arrange()
        {
            if (!_initialized || _updateCount > 0 || Form == null)
            {
                return;
            }
            Form.SuspendLayout();
            AutoHideContainers.ForEach(c => c.Panels.Clear());
            List<DockPanel> fills = new List<DockPanel>();
            foreach (DockPanel p in _panels.Where(x => x.ParentPanel == null))
            {
                bool floating = p.Visibility == DockVisibility.Visible && p.Dock == DockingStyle.Float;
                _slid = _slid == p && p.Visibility != DockVisibility.AutoHide ? null : _slid;
                if (!floating)
                {
                    CloseFloat(p);
                }
                if (p.Visibility == DockVisibility.Hidden)
                {
                    p.Visible = false;
                }
                else if (floating)
                {
                    ShowFloat(p);
                }
                else
                {
                    if (p.Parent != Form)
                    {
                        Form.Controls.Add(p);
                    }
                    bool hidden = p.Visibility == DockVisibility.AutoHide;
                    DockingStyle d = p.Dock;
                    p.SetControlDock(hidden ? DockStyle.None : (DockStyle)d);
                    p.Visible = !hidden || p == _slid;
                    if (hidden)
                    {
                        ContainerFor(d).Panels.Add(p);
                    }
                    else if (d == DockingStyle.Fill)
                    {
                        fills.Add(p);
                    }
                    else
                    {
                        // A splitter docked just inside the panel lets the user resize it.
                        Splitter splitter = SplitterFor(p);
                        splitter.Dock = p.Parent == Form ? ((Control)p).Dock : DockStyle.None;
                        splitter.SendToBack();
                        p.SendToBack();
                    }
                }
                if (_splitters.TryGetValue(p, out Splitter old))
                {
                    old.Visible = p.Visible && p.Parent == Form && ((Control)p).Dock != DockStyle.Fill && ((Control)p).Dock != DockStyle.None;
                }
                p.UpdateBar();
            }
            for (int i = AutoHideContainers.Count - 1; i >= 0; i--)
            {
                AutoHideContainers[i].Visible = AutoHideContainers[i].Panels.Count > 0;
                AutoHideContainers[i].SendToBack();
                AutoHideContainers[i].Invalidate();
            }
            fills.ForEach(p => p.BringToFront());
            Form.ResumeLayout(true);
            if (_slid != null)
            {
                AutoHideContainer c = ContainerFor(_slid.Dock);
                Size s = _slid.Size;
                _slid.Bounds = _slid.Dock == DockingStyle.Left ? new Rectangle(c.Right, c.Top, s.Width, c.Height)
                    : _slid.Dock == DockingStyle.Top ? new Rectangle(c.Left, c.Bottom, c.Width, s.Height)
                    : _slid.Dock == DockingStyle.Bottom ? new Rectangle(c.Left, c.Top - s.Height, c.Width, s.Height)
                    : new Rectangle(c.Left - s.Width, c.Top, s.Width, c.Height);
                _slid.BringToFront();
            }
        }

        private Splitter SplitterFor(DockPanel p)
        {
            if (!_splitters.TryGetValue(p, out Splitter splitter))
            {
                splitter = new Splitter();
                splitter.SplitterMoved += (s, e) => Sizing?.Invoke(this, new SizingEventArgs(p, p.Size));
                _splitters[p] = splitter;
            }
            if (splitter.Parent != Form)
            {
                Form.Controls.Add(splitter);
            }
            return splitter;
        }

        private void ShowFloat(DockPanel p)
        {
            if (_floatForms.ContainsKey(p))
            {
                return;
            }
            Form form = new Form { Text = p.Text, FormBorderStyle = FormBorderStyle.SizableToolWindow, ShowInTaskbar = false, StartPosition = FormStartPosition.CenterParent, ClientSize = p.FloatSize };
            form.FormClosing += (s, e) =>
            {
                if (e.CloseReason == CloseReason.UserClosing)
                {
                    e.Cancel = true;
                    p.Visibility = DockVisibility.Hidden;
                }
            };
            form.Resize += (s, e) => p.FloatSize = form.ClientSize;
            _floatForms[p] = form;
            form.Controls.Add(p);
            p.SetControlDock(DockStyle.Fill);
            p.Visible = true;
            form.Show(Form.FindForm());
        }

        private void CloseFloat(DockPanel p)
        {
            if (_floatForms.TryGetValue(p, out Form form))
            {
                _floatForms.Remove(p);
                Form.Controls.Add(p);
                form.Dispose();
            }
        }

        private DockPanel Find(string id) => Guid.TryParse(id, out Guid guid) ? _panels.FirstOrDefault(p => p.ID == guid) : null;
    }
}
