// Stand-in for the control library's chain filter: the filter values, the popup that edits them and the editor that opens it.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using AnalyzerInterface;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;

namespace PTAControls.ChainsFilter
{
    public delegate void FilterChangedEventHandler(object sender, FilterResult result);

    /// <summary>The chain filter: option categories, strikes below and above the money, expirations, spread width.</summary>
    public class FilterResult
    {
        /// <summary>allStrikes is the strikes value that stands for all strikes.</summary>
        public FilterResult(int allStrikes)
        {
            AllStrikes = allStrikes;
            Category = ShowOptionCategory.Big | ShowOptionCategory.Weekly | ShowOptionCategory.Quarterly;
            StrikesAbove = 8;
            StrikesBelow = 8;
            NumExpirations = NumExpirations.Expirations4;
            SpreadWidth = 1;
        }

        public FilterResult(FilterResult other) : this(other.AllStrikes)
        {
            Category = other.Category;
            StrikesAbove = other.StrikesAbove;
            StrikesBelow = other.StrikesBelow;
            NumExpirations = other.NumExpirations;
            SpreadWidth = other.SpreadWidth;
        }

        public int AllStrikes { get; private set; }
        public ShowOptionCategory Category { get; set; }
        public int StrikesAbove { get; set; }
        public int StrikesBelow { get; set; }
        public NumExpirations NumExpirations { get; set; }
        public int SpreadWidth { get; set; }

        public override bool Equals(object obj)
        {
            var o = obj as FilterResult;
            return o != null && o.AllStrikes == AllStrikes && o.Category == Category && o.StrikesAbove == StrikesAbove
                && o.StrikesBelow == StrikesBelow && o.NumExpirations == NumExpirations && o.SpreadWidth == SpreadWidth;
        }

        public override int GetHashCode()
        {
            return ((int)Category * 31 + StrikesAbove * 7 + StrikesBelow) * 31 + (int)NumExpirations * 3 + SpreadWidth;
        }

        /// <summary>Short text for the editor: the categories' initials and the expirations, e.g. "SWQ 4".</summary>
        public override string ToString()
        {
            string cats = string.Concat(new[] { ShowOptionCategory.Big, ShowOptionCategory.Mini, ShowOptionCategory.Weekly,
                ShowOptionCategory.Quarterly, ShowOptionCategory.NonStandard }
                .Where(c => (Category & c) != 0).Select(c => c.GetDescription().Substring(0, 1)));
            return (cats.Length == 0 ? "-" : cats) + " " + NumExpirations.GetDescription();
        }
    }

    /// <summary>The popup's content: check boxes for the categories, strikes below and above, expirations and width.</summary>
    public class PopupFilterControl : UserControl
    {
        private static readonly ShowOptionCategory[] Categories =
        {
            ShowOptionCategory.Big, ShowOptionCategory.Mini, ShowOptionCategory.Weekly, ShowOptionCategory.Quarterly, ShowOptionCategory.NonStandard,
        };

        private readonly List<CheckBox> _checks = new List<CheckBox>();
        private readonly NumericUpDown _below = new NumericUpDown();
        private readonly NumericUpDown _above = new NumericUpDown();
        private readonly ComboBox _expirations = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList };
        private readonly NumericUpDown _width = new NumericUpDown { Minimum = 1, Maximum = 50 };
        private FilterResult _result = new FilterResult(21);

        private readonly TableLayoutPanel _table = new TableLayoutPanel { ColumnCount = 2, AutoSize = true, AutoSizeMode = AutoSizeMode.GrowAndShrink, Padding = new Padding(4) };

        public PopupFilterControl()
        {
            var cats = new FlowLayoutPanel { AutoSize = true, AutoSizeMode = AutoSizeMode.GrowAndShrink, MaximumSize = new Size(260, 0), Margin = new Padding(8, 0, 0, 4) };
            foreach (var c in Categories)
            {
                var cb = new CheckBox { Text = c.GetDescription(), Tag = c, AutoSize = true, MinimumSize = new Size(110, 0) };
                _checks.Add(cb);
                cats.Controls.Add(cb);
            }
            _table.Controls.Add(new Label { Text = "Show options:", AutoSize = true }, 0, 0);
            _table.SetColumnSpan(_table.Controls[0], 2);
            _table.Controls.Add(cats, 0, 1);
            _table.SetColumnSpan(cats, 2);
            AddRow("Strikes below (max: all):", _below);
            AddRow("Strikes above (max: all):", _above);
            AddRow("Expirations:", _expirations);
            AddRow("Spread width:", _width);
            foreach (NumExpirations n in Enums.EnumToList<NumExpirations>())
            {
                _expirations.Items.Add(n.GetDescription());
            }
            Controls.Add(_table);
            Result = _result;
            FitToContent();
        }

        private void AddRow(string caption, Control editor)
        {
            int row = _table.Controls.Count / 2 + 1;
            _table.Controls.Add(new Label { Text = caption, AutoSize = true, Anchor = AnchorStyles.Left }, 0, row);
            editor.Width = 60;
            _table.Controls.Add(editor, 1, row);
        }

        /// <summary>Sizes the control (and the popup panel holding it) to its content in the current font.</summary>
        public void FitToContent()
        {
            _table.PerformLayout();
            Size = _table.GetPreferredSize(Size.Empty);
            if (Parent != null)
            {
                Parent.Size = Size;
            }
        }

        /// <summary>The values shown; reading it gives a new FilterResult from the editors.</summary>
        public FilterResult Result
        {
            get
            {
                var r = new FilterResult(_result.AllStrikes);
                r.Category = _checks.Where(c => c.Checked).Aggregate(ShowOptionCategory.None, (a, c) => a | (ShowOptionCategory)c.Tag);
                r.StrikesBelow = (int)_below.Value;
                r.StrikesAbove = (int)_above.Value;
                var list = Enums.EnumToList<NumExpirations>();
                r.NumExpirations = _expirations.SelectedIndex >= 0 ? list[_expirations.SelectedIndex] : _result.NumExpirations;
                r.SpreadWidth = (int)_width.Value;
                return r;
            }
            set
            {
                _result = new FilterResult(value ?? new FilterResult(21));
                foreach (var cb in _checks)
                {
                    cb.Checked = (_result.Category & (ShowOptionCategory)cb.Tag) != 0;
                }
                foreach (var ud in new[] { _below, _above })
                {
                    ud.Minimum = 0;
                    ud.Maximum = _result.AllStrikes;
                }
                _below.Value = Math.Max(0, Math.Min(_result.AllStrikes, _result.StrikesBelow));
                _above.Value = Math.Max(0, Math.Min(_result.AllStrikes, _result.StrikesAbove));
                _expirations.SelectedIndex = Enums.EnumToList<NumExpirations>().IndexOf(_result.NumExpirations);
                _width.Value = Math.Max(_width.Minimum, Math.Min(_width.Maximum, _result.SpreadWidth));
            }
        }
    }

    /// <summary>The filter editor: shows the FilterResult in EditValue, opens the filter popup, and raises FilterChanged
    /// with the new values when the popup closes changed.</summary>
    public class PopupFilterContainerEdit : PopupContainerEdit
    {
        private readonly PopupFilterControl _filterControl = new PopupFilterControl();

        public PopupFilterContainerEdit()
        {
            var container = new PopupContainerControl { Size = _filterControl.Size };
            container.Controls.Add(_filterControl);
            Properties.PopupControl = container;
            Properties.TextEditStyle = TextEditStyles.DisableTextEditor;
            Closed += OnPopupClosed;
        }

        public event FilterChangedEventHandler FilterChanged;

        public override void ShowPopup()
        {
            if (EditValue is FilterResult)
            {
                _filterControl.Result = (FilterResult)EditValue;
            }
            _filterControl.Font = Font;
            _filterControl.FitToContent();
            base.ShowPopup();
        }

        private void OnPopupClosed(object sender, EventArgs e)
        {
            FilterResult r = _filterControl.Result;
            if (!r.Equals(EditValue))
            {
                FilterChanged?.Invoke(this, r);
            }
        }
    }
}
