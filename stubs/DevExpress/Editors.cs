// Stand-in for the UI suite's editors: skinned forms and user controls, labels, buttons, text, button, combo, date, spin and check editors.
using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using DevExpress.LookAndFeel;
using DevExpress.Skins;
using DevExpress.Utils;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;

namespace DevExpress.XtraEditors
{
    public enum ImageLocation { TopLeft, MiddleCenter }

    public static class XtraMessageBox
    {
        /// <summary>
        /// Shows the standard Windows message box, unlike the library's XtraMessageBox, which draws
        /// its own skinned dialog.
        /// </summary>
        public static DialogResult Show(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon) => MessageBox.Show(text, caption, buttons, icon);

        public static DialogResult Show(IWin32Window owner, string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon) => MessageBox.Show(owner, text, caption, buttons, icon);
    }

    public class XtraForm : Form
    {
        public XtraForm()
        {
            Font = AppearanceObject.DefaultFont;
            new Skinner(this, Appearance, LookAndFeel, true, false);
        }

        public AppearanceObject Appearance { get; } = new AppearanceObject();
        public UserLookAndFeel LookAndFeel { get; } = new UserLookAndFeel();
    }

    public class XtraUserControl : UserControl
    {
        public XtraUserControl()
        {
            new Skinner(this, Appearance, LookAndFeel, false, false);
        }

        public AppearanceObject Appearance { get; } = new AppearanceObject();
        public UserLookAndFeel LookAndFeel { get; } = new UserLookAndFeel();
    }

    internal static class Tips
    {
        private static readonly ToolTip _tip = new ToolTip();

        internal static void Set(Control control, string text)
        {
            _tip.SetToolTip(control, text);
            foreach (Control child in control.Controls)
            {
                _tip.SetToolTip(child, text);
            }
        }
    }

    public class BaseControl : Control
    {
        private string _toolTip;

        public BaseControl()
        {
            new Skinner(this, Appearance, LookAndFeel, false, IsEditor);
        }

        public AppearanceObject Appearance { get; } = new AppearanceObject();
        public UserLookAndFeel LookAndFeel { get; } = new UserLookAndFeel();
        public object StyleController { get; set; }

        public string ToolTip
        {
            get => _toolTip;
            set { _toolTip = value; Tips.Set(this, value); }
        }

        public override Color BackColor { get => base.BackColor; set => Appearance.BackColor = value; }

        public override Color ForeColor { get => base.ForeColor; set => Appearance.ForeColor = value; }

        internal virtual bool IsEditor => false;

        internal void SetSkinColors(Color back, Color fore)
        {
            base.BackColor = back;
            base.ForeColor = fore;
        }
    }

    public class LabelControl : BaseControl
    {
        public LabelControl()
        {
            SetStyle(ControlStyles.SupportsTransparentBackColor | ControlStyles.UserPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw, true);
            TabStop = false;
            Appearance.Changed += (s, e) => FitText();
        }

        public bool AutoEllipsis { get; set; }
        public BorderStyles BorderStyle { get; set; }
        public bool UseMnemonic { get; set; } = true;

        protected override void OnTextChanged(EventArgs e)
        {
            base.OnTextChanged(e);
            FitText();
            Invalidate();
        }

        protected override void OnFontChanged(EventArgs e)
        {
            base.OnFontChanged(e);
            FitText();
        }

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            FitText();
        }

        private void FitText()
        {
            if (IsHandleCreated && !(Parent is XtraLayout.LayoutControl) && Appearance.TextOptions.WordWrap != WordWrap.Wrap)
            {
                Size size = TextRenderer.MeasureText(Text ?? "", Font);
                Size = new Size(Math.Max(MinimumSize.Width, size.Width), Math.Max(MinimumSize.Height, size.Height));
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            TextFormatFlags flags = TextFormatFlags.VerticalCenter
                | (Appearance.TextOptions.WordWrap == WordWrap.Wrap ? TextFormatFlags.WordBreak : TextFormatFlags.SingleLine)
                | (AutoEllipsis ? TextFormatFlags.EndEllipsis : 0) | (UseMnemonic ? 0 : TextFormatFlags.NoPrefix);
            TextRenderer.DrawText(e.Graphics, Text, Font, ClientRectangle, ForeColor, flags);
        }
    }

    public class SimpleButton : Button
    {
        private string _toolTip;

        public SimpleButton()
        {
            new Skinner(this, Appearance, null, true, false);
        }

        public AppearanceObject Appearance { get; } = new AppearanceObject();
        /// <summary>
        /// Stored but never read, so the button's image is placed wherever the base Button puts it;
        /// in the library this property sets where the image is drawn relative to the text.
        /// </summary>
        public ImageLocation ImageLocation { get; set; }
        public object StyleController { get; set; }

        public string ToolTip
        {
            get => _toolTip;
            set { _toolTip = value; Tips.Set(this, value); }
        }
    }

    public class BaseEdit : BaseControl
    {
        private object _editValue;

        public BaseEdit()
        {
            Properties = CreateRepositoryItem();
            Properties.Changed += OnPropertiesChanged;
            Disposed += (s, e) => Properties.Changed -= OnPropertiesChanged;
            Size = new Size(100, 20);
        }

        public RepositoryItem Properties { get; private set; }

        // Makes the editor use a shared repository item (its settings and events) instead of its own.
        internal BaseEdit Attach(RepositoryItem properties)
        {
            Properties.Changed -= OnPropertiesChanged;
            Properties = properties;
            Properties.Changed += OnPropertiesChanged;
            OnPropertiesChanged(this, EventArgs.Empty);
            return this;
        }

        public event EventHandler EditValueChanged
        {
            add => Properties.EditValueChanged += value;
            remove => Properties.EditValueChanged -= value;
        }

        public virtual object EditValue
        {
            get => _editValue;
            set
            {
                value = ConvertValue(value);
                if (!Equals(_editValue, value))
                {
                    _editValue = value;
                    OnEditValueChanged();
                }
            }
        }

        public override string Text
        {
            get => GetDisplayText(EditValue);
            set => EditValue = value;
        }

        internal override bool IsEditor => true;

        protected virtual RepositoryItem CreateRepositoryItem() => new RepositoryItemTextEdit();

        internal virtual object ConvertValue(object value) => value;

        internal virtual string GetDisplayText(object value) => Properties.DisplayFormat.GetDisplayText(value);

        protected virtual void OnEditValueChanged()
        {
            UpdateDisplay();
            Properties.RaiseEditValueChanged(this);
        }

        internal virtual void UpdateDisplay() => Invalidate();

        internal virtual void OnPropertiesChanged(object sender, EventArgs e) => UpdateDisplay();

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (Properties.BorderStyle != BorderStyles.NoBorder)
            {
                ControlPaint.DrawBorder(e.Graphics, ClientRectangle, SystemColors.ControlDark, ButtonBorderStyle.Solid);
            }
        }
    }

    public class TextEdit : BaseEdit
    {
        internal readonly TextBox Box = new TextBox { BorderStyle = System.Windows.Forms.BorderStyle.None };

        public TextEdit()
        {
            Controls.Add(Box);
            Box.KeyDown += (s, e) =>
            {
                if (e.KeyCode == Keys.Enter)
                {
                    CommitText();
                }
                OnKeyDown(e);
            };
            Box.Leave += (s, e) => CommitText();
            Box.MouseDown += (s, e) =>
            {
                if (Box.ReadOnly)
                {
                    OnTextAreaClick();
                }
            };
            OnPropertiesChanged(this, EventArgs.Empty);
        }

        public new RepositoryItemTextEdit Properties => (RepositoryItemTextEdit)base.Properties;

        internal void CommitText()
        {
            if (!Box.ReadOnly && Box.Text != GetDisplayText(EditValue))
            {
                EditValue = ParseText(Box.Text);
            }
        }

        internal virtual object ParseText(string text) => text;

        internal virtual void OnTextAreaClick()
        {
        }

        internal override void UpdateDisplay()
        {
            Box.Text = GetDisplayText(EditValue);
            base.UpdateDisplay();
        }

        internal override void OnPropertiesChanged(object sender, EventArgs e)
        {
            Box.ReadOnly = (base.Properties as RepositoryItemButtonEdit)?.TextEditStyle > TextEditStyles.Standard;
            Box.Cursor = Box.ReadOnly ? Cursors.Arrow : Cursors.IBeam;
            Box.ContextMenu = base.Properties.ContextMenu;
            base.OnPropertiesChanged(sender, e);
        }

        protected override void OnBackColorChanged(EventArgs e)
        {
            base.OnBackColorChanged(e);
            Box.BackColor = BackColor;
        }

        protected override void OnForeColorChanged(EventArgs e)
        {
            base.OnForeColorChanged(e);
            Box.ForeColor = ForeColor;
        }

        protected override void OnLayout(LayoutEventArgs e)
        {
            base.OnLayout(e);
            int right = Width - 1;
            foreach (Control c in Controls.Cast<Control>().Where(c => c != Box).Reverse())
            {
                c.Bounds = new Rectangle(right - c.Width, 1, c.Width, Height - 2);
                right -= c.Width;
            }
            Box.Bounds = new Rectangle(3, Math.Max(0, (Height - Box.Height) / 2), Math.Max(0, right - 4), Box.Height);
        }

        protected override void OnGotFocus(EventArgs e)
        {
            base.OnGotFocus(e);
            Box.Focus();
        }
    }

    public class ButtonEdit : TextEdit
    {

        public new RepositoryItemButtonEdit Properties => (RepositoryItemButtonEdit)base.Properties;

        public event ButtonPressedEventHandler ButtonClick
        {
            add => Properties.ButtonClick += value;
            remove => Properties.ButtonClick -= value;
        }

        protected override RepositoryItem CreateRepositoryItem() => new RepositoryItemButtonEdit();

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            if (Properties.Buttons.Count == 0)
            {
                Properties.Buttons.Add(new EditorButton(Properties.DefaultButtonKind));
            }
        }

        internal override void OnPropertiesChanged(object sender, EventArgs e)
        {
            foreach (Control c in Controls.Cast<Control>().Where(c => c != Box).ToArray())
            {
                c.Dispose();
            }
            foreach (EditorButton button in Properties.Buttons.Where(b => b.Visible))
            {
                Controls.Add(CreateButtonControl(button));
            }
            base.OnPropertiesChanged(sender, e);
            PerformLayout();
        }

        internal virtual Control CreateButtonControl(EditorButton button)
        {
            EditorButtonControl b = new EditorButtonControl(button);
            b.MouseDown += (s, e) => PerformButtonClick(button);
            return b;
        }

        public void PerformButtonClick(EditorButton button) => OnButtonClick(button);

        internal virtual void OnButtonClick(EditorButton button) => Properties.RaiseButtonClick(this, new ButtonPressedEventArgs(button));
    }

    internal sealed class EditorButtonControl : Control
    {
        private readonly EditorButton _button;

        internal EditorButtonControl(EditorButton button)
        {
            _button = button;
            Width = button.Width > 0 ? button.Width : 17;
            Enabled = button.Enabled;
            Cursor = Cursors.Hand;
            SetStyle(ControlStyles.Selectable, false);
            SetStyle(ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw, true);
        }

        internal bool Spin { get; set; }

        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            int x = Width / 2, y = Height / 2;
            g.Clear(Skin.Blend(BackColor, ForeColor, 0.1f));
            using (SolidBrush glyph = new SolidBrush(ForeColor))
            {
                if (Spin)
                {
                    g.FillPolygon(glyph, new[] { new Point(x - 4, y - 2), new Point(x + 4, y - 2), new Point(x, y - 6) });
                    g.FillPolygon(glyph, new[] { new Point(x - 4, y + 2), new Point(x + 4, y + 2), new Point(x, y + 6) });
                }
                else if (_button.Image != null)
                {
                    g.DrawImage(_button.Image, x - _button.Image.Width / 2, y - _button.Image.Height / 2);
                }
                else if (_button.Kind == ButtonPredefines.Combo || _button.Kind == ButtonPredefines.DropDown)
                {
                    g.FillPolygon(glyph, new[] { new Point(x - 4, y - 2), new Point(x + 4, y - 2), new Point(x, y + 2) });
                }
                else if (_button.Kind == ButtonPredefines.Ellipsis)
                {
                    for (int i = -1; i <= 1; i++)
                    {
                        g.FillRectangle(glyph, x + i * 4 - 1, y + 2, 2, 2);
                    }
                }
                else
                {
                    TextRenderer.DrawText(g, _button.Caption, Font, ClientRectangle, ForeColor, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
                }
            }
        }
    }

    public class PopupBaseEdit : ButtonEdit
    {

        public event EventHandler Closed;

        internal ToolStripDropDown DropDown { get; private set; }

        internal override void OnButtonClick(EditorButton button)
        {
            base.OnButtonClick(button);
            if (button.Index == 0)
            {
                ShowPopup();
            }
        }

        internal override void OnTextAreaClick() => ShowPopup();

        public virtual void ShowPopup()
        {
        }

        public void ClosePopup() => DropDown?.Close();

        internal void ShowDropDown(ToolStripDropDown dropDown)
        {
            ClosePopup();
            DropDown = dropDown;
            dropDown.Closed += (s, e) =>
            {
                DropDown = null;
                Closed?.Invoke(this, EventArgs.Empty);
            };
            dropDown.Show(this, new Point(0, Height));
        }

        internal static ToolStripDropDown Host(Control content)
        {
            ToolStripDropDown dropDown = new ToolStripDropDown { Padding = Padding.Empty };
            dropDown.Items.Add(new ToolStripControlHost(content) { Margin = Padding.Empty, Padding = Padding.Empty, AutoSize = false, Size = content.Size });
            return dropDown;
        }
    }

    public class ComboBoxEdit : PopupBaseEdit
    {
        private int _lastIndex = -1;

        public new RepositoryItemComboBox Properties => (RepositoryItemComboBox)base.Properties;

        public event EventHandler SelectedIndexChanged
        {
            add => Properties.SelectedIndexChanged += value;
            remove => Properties.SelectedIndexChanged -= value;
        }

        public event EventHandler SelectedValueChanged
        {
            add => Properties.SelectedValueChanged += value;
            remove => Properties.SelectedValueChanged -= value;
        }

        public int SelectedIndex
        {
            get => Properties.Items.Select(ItemValue).ToList().FindIndex(v => Equals(v, EditValue));
            set => EditValue = value >= 0 && value < Properties.Items.Count ? ItemValue(Properties.Items[value]) : null;
        }

        protected override RepositoryItem CreateRepositoryItem() => new RepositoryItemComboBox();

        internal static object ItemValue(object item) => item is ImageComboBoxItem i ? i.Value : item;

        internal override string GetDisplayText(object value)
        {
            object item = Properties.Items.FirstOrDefault(i => Equals(ItemValue(i), value));
            return item != null ? item.ToString() : this is ImageComboBoxEdit ? "" : base.GetDisplayText(value);
        }

        protected override void OnEditValueChanged()
        {
            int index = SelectedIndex;
            if (index != _lastIndex)
            {
                _lastIndex = index;
                Properties.RaiseSelected(this);
            }
            base.OnEditValueChanged();
        }

        public override void ShowPopup()
        {
            ToolStripDropDownMenu menu = new ToolStripDropDownMenu { MinimumSize = new Size(Width, 0), ShowImageMargin = false, ShowCheckMargin = true };
            for (int i = 0; i < Properties.Items.Count; i++)
            {
                int index = i;
                menu.Items.Add(new ToolStripMenuItem(Properties.Items[i].ToString(), null, (s, e) => SelectedIndex = index) { Checked = i == SelectedIndex });
            }
            ShowDropDown(menu);
        }
    }

    public class ImageComboBoxEdit : ComboBoxEdit
    {
    }

    public class DateEdit : PopupBaseEdit
    {

        public new RepositoryItemDateEdit Properties => (RepositoryItemDateEdit)base.Properties;

        protected override RepositoryItem CreateRepositoryItem() => new RepositoryItemDateEdit();

        internal override string GetDisplayText(object value) => value is DateTime d ? d.ToString("d", CultureInfo.CurrentCulture) : base.GetDisplayText(value);

        internal override object ParseText(string text) => DateTime.TryParse(text, out DateTime d) ? d : EditValue;

        public override void ShowPopup()
        {
            MonthCalendar calendar = new MonthCalendar { MaxSelectionCount = 1 };
            if (EditValue is DateTime d)
            {
                calendar.SetDate(d);
            }
            ToolStripDropDown dropDown = Host(calendar);
            calendar.DateSelected += (s, e) =>
            {
                EditValue = e.Start.Date;
                dropDown.Close();
            };
            ShowDropDown(dropDown);
        }
    }

    public class SpinEdit : ButtonEdit
    {

        public SpinEdit()
        {
            EditValue = 0m;
            Box.KeyDown += (s, e) =>
            {
                if (e.KeyCode == Keys.Up || e.KeyCode == Keys.Down)
                {
                    Spin(e.KeyCode == Keys.Up ? 1 : -1);
                    e.Handled = true;
                }
            };
            Box.MouseWheel += (s, e) => Spin(Math.Sign(e.Delta));
        }

        public new RepositoryItemSpinEdit Properties => (RepositoryItemSpinEdit)base.Properties;

        public decimal Value
        {
            get => EditValue is decimal d ? d : 0m;
            set => EditValue = value;
        }

        protected override RepositoryItem CreateRepositoryItem() => new RepositoryItemSpinEdit();

        internal override object ConvertValue(object value)
        {
            if (value == null || value is DBNull)
            {
                return value;
            }
            decimal d = Convert.ToDecimal(value, CultureInfo.CurrentCulture);
            RepositoryItemSpinEdit p = Properties;
            return p.MinValue != 0m || p.MaxValue != 0m ? Math.Max(p.MinValue, Math.Min(p.MaxValue, d)) : d;
        }

        internal override object ParseText(string text) => decimal.TryParse(text, NumberStyles.Number, CultureInfo.CurrentCulture, out decimal d) ? d : EditValue;

        public void Spin(int direction) => Value += direction * Properties.Increment;

        internal override Control CreateButtonControl(EditorButton button)
        {
            if (button.Index != 0)
            {
                return base.CreateButtonControl(button);
            }
            EditorButtonControl spin = new EditorButtonControl(button) { Spin = true };
            spin.MouseDown += (s, e) =>
            {
                Spin(e.Y < spin.Height / 2 ? 1 : -1);
                OnButtonClick(button);
            };
            return spin;
        }
    }

    public class CheckEdit : BaseEdit
    {
        private readonly CheckBox _box = new CheckBox { Dock = DockStyle.Fill };

        public CheckEdit()
        {
            EditValue = false;
            Controls.Add(_box);
            _box.CheckedChanged += (s, e) => EditValue = _box.Checked;
            UpdateDisplay();
        }

        public new RepositoryItemCheckEdit Properties => (RepositoryItemCheckEdit)base.Properties;

        public event EventHandler CheckedChanged
        {
            add => Properties.CheckedChanged += value;
            remove => Properties.CheckedChanged -= value;
        }

        public bool Checked
        {
            get => EditValue is bool b && b;
            set => EditValue = value;
        }

        public override string Text { get => Properties.Caption; set => Properties.Caption = value; }

        internal override bool IsEditor => false;

        protected override RepositoryItem CreateRepositoryItem() => new RepositoryItemCheckEdit();

        internal override object ConvertValue(object value) => value is bool ? value : value != null && !(value is DBNull) && Convert.ToBoolean(value, CultureInfo.InvariantCulture);

        protected override void OnEditValueChanged()
        {
            base.OnEditValueChanged();
            Properties.RaiseCheckedChanged(this);
        }

        internal override void UpdateDisplay()
        {
            _box.Checked = Checked;
            _box.Text = Properties.Caption;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
        }
    }

    public class PopupContainerControl : Panel
    {
    }

    public class PopupContainerEdit : PopupBaseEdit
    {

        public new RepositoryItemPopupContainerEdit Properties => (RepositoryItemPopupContainerEdit)base.Properties;

        public event CancelEventHandler QueryPopUp
        {
            add => Properties.QueryPopUp += value;
            remove => Properties.QueryPopUp -= value;
        }

        protected override RepositoryItem CreateRepositoryItem() => new RepositoryItemPopupContainerEdit();

        public override void ShowPopup()
        {
            CancelEventArgs e = new CancelEventArgs();
            Properties.RaiseQueryPopUp(this, e);
            if (!e.Cancel && Properties.PopupControl != null)
            {
                ShowDropDown(Host(Properties.PopupControl));
            }
        }
    }

    public class SplitContainerControl : Panel, ISupportInitialize
    {
        private readonly Splitter _splitter = new Splitter { Width = 5, Height = 5 };
        private bool _horizontal;

        public SplitContainerControl()
        {
            new Skinner(this, new AppearanceObject(), null, true, false);
            Controls.Add(Panel2);
            Controls.Add(_splitter);
            Controls.Add(Panel1);
            Horizontal = true;
        }

        public SplitGroupPanel Panel1 { get; } = new SplitGroupPanel();
        public SplitGroupPanel Panel2 { get; } = new SplitGroupPanel { Dock = DockStyle.Fill };

        public bool Horizontal
        {
            get => _horizontal;
            set
            {
                int position = SplitterPosition;
                _horizontal = value;
                Panel1.Dock = _splitter.Dock = value ? DockStyle.Left : DockStyle.Top;
                SplitterPosition = position;
            }
        }

        public int SplitterPosition
        {
            get => _horizontal ? Panel1.Width : Panel1.Height;
            set
            {
                if (_horizontal)
                {
                    Panel1.Width = value;
                }
                else
                {
                    Panel1.Height = value;
                }
            }
        }

        public void BeginInit()
        {
            Panel1.SuspendLayout();
        }

        public void EndInit()
        {
            // The first panel takes its docked extent before its children's anchors are measured, as designed.
            Panel1.Size = _horizontal ? new Size(Panel1.Width, ClientSize.Height) : new Size(ClientSize.Width, Panel1.Height);
            Panel1.ResumeLayout(false);
        }
    }

    public class SplitGroupPanel : Panel
    {
        public SplitGroupPanel()
        {
            new Skinner(this, Appearance, null, true, false);
        }

        public AppearanceObject Appearance { get; } = new AppearanceObject();
        public new BorderStyles BorderStyle { get; set; }
    }
}

namespace DevExpress.XtraEditors.Controls
{
    public enum BorderStyles { Default, NoBorder }
    public enum ButtonPredefines { Glyph, Ellipsis, Combo, DropDown }
    public enum TextEditStyles { Standard, DisableTextEditor, HideTextEditor }
    public enum EditValueChangedFiringMode { Default }

    public delegate void ButtonPressedEventHandler(object sender, ButtonPressedEventArgs e);

    public class ButtonPressedEventArgs : EventArgs
    {
        public ButtonPressedEventArgs(EditorButton button)
        {
            Button = button;
        }

        public EditorButton Button { get; }
    }

    public class EditorButton
    {
        public EditorButton(ButtonPredefines kind = ButtonPredefines.Ellipsis)
        {
            Kind = kind;
        }

        /// <summary>
        /// Only kind, caption, width, enabled, visible and image are kept; isLeft, imageLocation,
        /// shortcut, appearance, toolTip, tag, superTip and enableImageTransparency are ignored,
        /// unlike the library, whose button keeps them, for example showing the tooltip or placing
        /// the button at the left edge.
        /// </summary>
        public EditorButton(ButtonPredefines kind, string caption, int width, bool enabled, bool visible, bool isLeft, ImageLocation imageLocation, Image image, KeyShortcut shortcut, AppearanceObject appearance, string toolTip, object tag, object superTip, bool enableImageTransparency)
        {
            Kind = kind;
            Caption = caption;
            Width = width;
            Enabled = enabled;
            Visible = visible;
            Image = image;
        }

        public ButtonPredefines Kind { get; set; }
        public string Caption { get; set; } = "";
        public int Width { get; set; } = -1;
        public bool Enabled { get; set; } = true;
        public bool Visible { get; set; } = true;
        public Image Image { get; set; }

        public int Index { get; internal set; } = -1;
    }

    public class NotifyingCollection<T> : Collection<T>
    {
        internal Action Changed;

        protected override void InsertItem(int index, T item)
        {
            base.InsertItem(index, item);
            OnChanged();
        }

        protected override void RemoveItem(int index)
        {
            base.RemoveItem(index);
            OnChanged();
        }

        protected override void ClearItems()
        {
            base.ClearItems();
            OnChanged();
        }

        internal virtual void OnChanged() => Changed?.Invoke();

        public void AddRange(IEnumerable items)
        {
            foreach (T item in items)
            {
                Add(item);
            }
        }
    }

    public class EditorButtonCollection : NotifyingCollection<EditorButton>
    {
        internal override void OnChanged()
        {
            for (int i = 0; i < Count; i++)
            {
                this[i].Index = i;
            }
            base.OnChanged();
        }
    }

    public class ComboBoxItemCollection : NotifyingCollection<object>
    {
    }

    public class ImageComboBoxItem
    {
        public ImageComboBoxItem(string description, object value, int imageIndex = -1)
        {
            Description = description;
            Value = value;
            ImageIndex = imageIndex;
        }

        public string Description { get; set; }
        public object Value { get; set; }
        public int ImageIndex { get; set; }

        public override string ToString() => Description;
    }

    public class MaskProperties
    {
        public bool UseMaskAsDisplayFormat { get; set; }
    }
}

namespace DevExpress.XtraEditors.Repository
{
    public class RepositoryItem : Component, ISupportInitialize
    {
        private ContextMenu _contextMenu;
        private BorderStyles _borderStyle;

        public event EventHandler EditValueChanged;
        internal event EventHandler Changed;

        public string Name { get; set; }
        /// <summary>
        /// Never read in this stub: BaseEdit starts at a fixed 100 by 20 size, unlike the library,
        /// where this flag makes the editor's height follow its font.
        /// </summary>
        public bool AutoHeight { get; set; } = true;
        public DefaultBoolean AllowHtmlDraw { get; set; }
        public DefaultBoolean AllowNullInput { get; set; }
        public FormatInfo DisplayFormat { get; } = new FormatInfo();
        public FormatInfo EditFormat { get; } = new FormatInfo();
        /// <summary>
        /// Never read: this stub raises EditValueChanged as soon as the value changes, so no firing
        /// mode is applied, unlike the library, which can also buffer the event.
        /// </summary>
        public EditValueChangedFiringMode EditValueChangedFiringMode { get; set; }
        public AppearanceObject Appearance { get; } = new AppearanceObject();
        public BorderStyles BorderStyle { get => _borderStyle; set { _borderStyle = value; OnChanged(); } }
        public ContextMenu ContextMenu { get => _contextMenu; set { _contextMenu = value; OnChanged(); } }

        public virtual BaseEdit CreateEditor() => new TextEdit().Attach(this);

        public void BeginInit()
        {
        }

        public void EndInit() => OnChanged();

        internal void OnChanged() => Changed?.Invoke(this, EventArgs.Empty);

        internal void RaiseEditValueChanged(object editor) => EditValueChanged?.Invoke(editor, EventArgs.Empty);
    }

    public class RepositoryItemTextEdit : RepositoryItem
    {
        /// <summary>
        /// Holds only UseMaskAsDisplayFormat and is never read, so no input mask is applied to the
        /// text box, unlike the library, where a mask restricts what may be typed.
        /// </summary>
        public MaskProperties Mask { get; } = new MaskProperties();
    }

    public class RepositoryItemButtonEdit : RepositoryItemTextEdit
    {
        private TextEditStyles _textEditStyle;

        public RepositoryItemButtonEdit()
        {
            Buttons.Changed = OnChanged;
        }

        public event ButtonPressedEventHandler ButtonClick;
        public EditorButtonCollection Buttons { get; } = new EditorButtonCollection();
        public TextEditStyles TextEditStyle { get => _textEditStyle; set { _textEditStyle = value; OnChanged(); } }

        internal virtual ButtonPredefines DefaultButtonKind => ButtonPredefines.Ellipsis;

        public override BaseEdit CreateEditor() => new ButtonEdit().Attach(this);

        internal void RaiseButtonClick(object editor, ButtonPressedEventArgs e) => ButtonClick?.Invoke(editor, e);
    }

    public class RepositoryItemComboBox : RepositoryItemButtonEdit
    {
        public RepositoryItemComboBox()
        {
            Items.Changed = OnChanged;
        }

        public event EventHandler SelectedIndexChanged;
        public event EventHandler SelectedValueChanged;
        public ComboBoxItemCollection Items { get; } = new ComboBoxItemCollection();
        internal override ButtonPredefines DefaultButtonKind => ButtonPredefines.Combo;

        public override BaseEdit CreateEditor() => new ComboBoxEdit().Attach(this);

        internal void RaiseSelected(object editor)
        {
            SelectedIndexChanged?.Invoke(editor, EventArgs.Empty);
            SelectedValueChanged?.Invoke(editor, EventArgs.Empty);
        }
    }

    /// <summary>
    /// Adds nothing to the combo box, so its item list starts empty, unlike the library's font
    /// editor, which lists the installed fonts.
    /// </summary>
    public class RepositoryItemFontEdit : RepositoryItemComboBox
    {
    }

    /// <summary>
    /// CreateEditor is inherited here and gives a plain ButtonEdit with an ellipsis button, unlike
    /// the library, where this item creates a time editor.
    /// </summary>
    public class RepositoryItemTimeEdit : RepositoryItemButtonEdit
    {
    }

    public class RepositoryItemDateEdit : RepositoryItemButtonEdit
    {
        public RepositoryItemTimeEdit CalendarTimeProperties { get; } = new RepositoryItemTimeEdit();
        internal override ButtonPredefines DefaultButtonKind => ButtonPredefines.Combo;

        public override BaseEdit CreateEditor() => new DateEdit().Attach(this);
    }

    public class RepositoryItemSpinEdit : RepositoryItemButtonEdit
    {
        public decimal Increment { get; set; } = 1m;
        public decimal MinValue { get; set; }
        public decimal MaxValue { get; set; }

        public override BaseEdit CreateEditor() => new SpinEdit().Attach(this);
    }

    public class RepositoryItemCheckEdit : RepositoryItem
    {
        private string _caption = "Check";

        public event EventHandler CheckedChanged;
        public string Caption { get => _caption; set { _caption = value; OnChanged(); } }

        public override BaseEdit CreateEditor() => new CheckEdit().Attach(this);

        internal void RaiseCheckedChanged(object editor) => CheckedChanged?.Invoke(editor, EventArgs.Empty);
    }

    public class RepositoryItemPopupContainerEdit : RepositoryItemButtonEdit
    {
        public event CancelEventHandler QueryPopUp;
        public PopupContainerControl PopupControl { get; set; }
        internal override ButtonPredefines DefaultButtonKind => ButtonPredefines.Combo;

        public override BaseEdit CreateEditor() => new PopupContainerEdit().Attach(this);

        internal void RaiseQueryPopUp(object editor, CancelEventArgs e) => QueryPopUp?.Invoke(editor, e);
    }
}
