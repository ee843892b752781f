// Stand-in for the UI suite's splash screen manager, wait forms and vertical grid.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraVerticalGrid.Events;
using DevExpress.XtraVerticalGrid.Rows;

namespace DevExpress.XtraSplashScreen
{
    public class SplashScreenManager : Component
    {
        private readonly Form _parent;
        private readonly Type _waitFormType;
        private Form _form;

        public SplashScreenManager(Form parentForm, Type splashFormType, bool useFadeIn, bool useFadeOut)
        {
            _parent = parentForm;
            _waitFormType = splashFormType;
        }

        public bool IsSplashFormVisible => _form != null && !_form.IsDisposed && _form.Visible;

        public void ShowWaitForm()
        {
            if (IsSplashFormVisible)
            {
                return;
            }
            _form = (Form)Activator.CreateInstance(_waitFormType);
            _form.StartPosition = FormStartPosition.Manual;
            _form.ShowInTaskbar = false;
            Rectangle area = _parent != null && _parent.Width > 0 ? _parent.Bounds : Screen.PrimaryScreen.WorkingArea;
            _form.Location = new Point(area.X + (area.Width - _form.Width) / 2, area.Y + (area.Height - _form.Height) / 2);
            if (_parent != null && _parent.IsHandleCreated)
            {
                _form.Show(_parent);
            }
            else
            {
                _form.Show();
            }
            _form.Refresh();
        }

        public void CloseWaitForm()
        {
            _form?.Close();
            _form?.Dispose();
            _form = null;
        }
    }

    public class SplashScreen : XtraForm
    {
        public SplashScreen()
        {
            FormBorderStyle = FormBorderStyle.None;
            StartPosition = FormStartPosition.CenterScreen;
            ShowInTaskbar = false;
        }
    }
}

namespace DevExpress.XtraWaitForm
{
    // A small form without a control box showing a caption and a description.
    public class WaitForm : XtraForm
    {
        private string _caption = "Please Wait", _description = "Loading ...";

        public WaitForm()
        {
            FormBorderStyle = FormBorderStyle.FixedSingle;
            ControlBox = false;
            ShowInTaskbar = false;
            Text = "";
            ClientSize = new Size(240, 60);
            SetStyle(ControlStyles.ResizeRedraw, true);
        }

        public virtual void SetCaption(string caption)
        {
            _caption = caption;
            Invalidate();
        }

        public virtual void SetDescription(string description)
        {
            _description = description;
            Invalidate();
        }

        public virtual void ProcessCommand(Enum cmd, object arg)
        {
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            int half = ClientSize.Height / 2;
            using (Font bold = new Font(Font, FontStyle.Bold))
            {
                TextRenderer.DrawText(e.Graphics, _caption, bold, new Rectangle(16, 0, ClientSize.Width - 16, half), ForeColor, TextFormatFlags.Bottom);
            }
            TextRenderer.DrawText(e.Graphics, _description, Font, new Rectangle(16, half, ClientSize.Width - 16, half), ForeColor, TextFormatFlags.Top);
        }
    }
}

namespace DevExpress.XtraVerticalGrid
{
    public enum LayoutViewStyle { BandsView, SingleRecordView, MultiRecordView }
    public enum MultiSelectMode { None, RowSelect, CellSelect }
    public enum ScrollVisibility { Never, Always, Auto }

    public class VGridAppearanceCollection
    {
        public AppearanceObject RecordValue { get; } = new AppearanceObject();
    }

    public class VGridOptions
    {
        public bool AllowAnimatedScrolling { get; set; }
        public bool AutoSelectAllInEditor { get; set; }
        public bool CopyToClipboardWithRowHeaders { get; set; }
        public bool Editable { get; set; }
        public bool ResizeHeaderPanel { get; set; }
        public bool ResizeRowHeaders { get; set; }
        public bool ResizeRowValues { get; set; }
        public bool SmartExpand { get; set; }
        public bool UseTabKey { get; set; }
        public bool EnableAppearanceFocusedRow { get; set; }
        public MultiSelectMode MultiSelectMode { get; set; }
        public int LevelIndent { get; set; }
        public int MinRowAutoHeight { get; set; } = 16;
        public bool ShowButtons { get; set; }
        public bool ShowFocusedFrame { get; set; }
        public bool ShowHorzLines { get; set; }
        public bool ShowRootCategories { get; set; }
        public bool ShowVertLines { get; set; }
    }

    public class VGridControl : Control, ISupportInitialize
    {
        private object _dataSource;

        public VGridControl()
        {
            SetStyle(ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw, true);
        }

        public event GetCustomRowCellStyleEventHandler RecordCellStyle;
        public event CustomDrawRowHeaderCellEventHandler CustomDrawRowHeaderCell;
        public VGridAppearanceCollection Appearance { get; } = new VGridAppearanceCollection();
        public BorderStyles BorderStyle { get; set; }
        public LayoutViewStyle LayoutStyle { get; set; }
        public VGridOptions OptionsBehavior { get; } = new VGridOptions();
        public VGridOptions OptionsSelectionAndFocus { get; } = new VGridOptions();
        public VGridOptions OptionsView { get; } = new VGridOptions();
        public int RecordWidth { get; set; } = 100;
        public int RowHeaderWidth { get; set; } = 100;
        public List<BaseRow> Rows { get; } = new List<BaseRow>();
        public ScrollVisibility ScrollVisibility { get; set; }

        public object DataSource
        {
            get => _dataSource;
            set
            {
                if (_dataSource is IBindingList old)
                {
                    old.ListChanged -= OnListChanged;
                }
                _dataSource = value;
                if (value is IBindingList list)
                {
                    list.ListChanged += OnListChanged;
                }
                Invalidate();
            }
        }

        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }

        private void OnListChanged(object sender, ListChangedEventArgs e)
        {
            if (IsHandleCreated)
            {
                BeginInvoke(new MethodInvoker(Invalidate));
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            IList list = (_dataSource as IListSource)?.GetList() ?? _dataSource as IList;
            object record = list == null ? _dataSource : list.Count > 0 ? list[0] : null;
            int height = Math.Max(OptionsView.MinRowAutoHeight, Font.Height + 4), index = 0;
            HorzAlignment align = Appearance.RecordValue.TextOptions.HAlignment;
            foreach (BaseRow row in Rows.FindAll(r => r.Visible))
            {
                row.VisibleIndex = index;
                Rectangle header = new Rectangle(0, index * height, RowHeaderWidth, height);
                CustomDrawRowHeaderCellEventArgs h = new CustomDrawRowHeaderCellEventArgs(row, header);
                GetCustomRowCellStyleEventArgs c = new GetCustomRowCellStyleEventArgs(row, 0);
                h.Appearance.BackColor = c.Appearance.BackColor = BackColor;
                h.Appearance.ForeColor = c.Appearance.ForeColor = ForeColor;
                CustomDrawRowHeaderCell?.Invoke(this, h);
                RecordCellStyle?.Invoke(this, c);
                PropertyDescriptor property = record == null ? null : TypeDescriptor.GetProperties(record).Find(row.Properties.FieldName ?? "", true);
                DrawCell(e.Graphics, header, row.Properties.Caption, h.Appearance, TextFormatFlags.Left);
                DrawCell(e.Graphics, new Rectangle(RowHeaderWidth, header.Y, Math.Max(RecordWidth, Width - RowHeaderWidth), height), row.Properties.Format.GetDisplayText(property?.GetValue(record)), c.Appearance,
                    align == HorzAlignment.Far ? TextFormatFlags.Right : align == HorzAlignment.Center ? TextFormatFlags.HorizontalCenter : TextFormatFlags.Left);
                index++;
            }
        }

        private void DrawCell(Graphics g, Rectangle r, string text, AppearanceObject a, TextFormatFlags align)
        {
            using (SolidBrush back = new SolidBrush(a.BackColor))
            {
                g.FillRectangle(back, r);
            }
            TextRenderer.DrawText(g, text, Font, new Rectangle(r.X + 3, r.Y, r.Width - 6, r.Height), a.ForeColor, align | TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis);
        }
    }
}

namespace DevExpress.XtraVerticalGrid.Rows
{
    public class RowProperties
    {
        public string Caption { get; set; }
        public string FieldName { get; set; }
        public FormatInfo Format { get; } = new FormatInfo();
    }

    public class BaseRow
    {
        public string Name { get; set; }
        public bool Visible { get; set; } = true;
        public RowProperties Properties { get; } = new RowProperties();

        public int VisibleIndex { get; internal set; } = -1;
    }

    public class EditorRow : BaseRow
    {
    }
}

namespace DevExpress.XtraVerticalGrid.Events
{
    public delegate void GetCustomRowCellStyleEventHandler(object sender, GetCustomRowCellStyleEventArgs e);
    public delegate void CustomDrawRowHeaderCellEventHandler(object sender, CustomDrawRowHeaderCellEventArgs e);

    public class GetCustomRowCellStyleEventArgs : EventArgs
    {
        public GetCustomRowCellStyleEventArgs(BaseRow row, int recordIndex)
        {
            Row = row;
            RecordIndex = recordIndex;
        }

        public BaseRow Row { get; }
        public int RecordIndex { get; }
        public AppearanceObject Appearance { get; } = new AppearanceObject();
    }

    public class CustomDrawRowHeaderCellEventArgs : EventArgs
    {
        public CustomDrawRowHeaderCellEventArgs(BaseRow row, Rectangle bounds)
        {
            Row = row;
            Bounds = bounds;
        }

        public BaseRow Row { get; }
        public Rectangle Bounds { get; }
        public AppearanceObject Appearance { get; } = new AppearanceObject();
    }
}
