// Stand-in for the order bar: shows the order of its view model (legs, quantity, type, prices, account, duration, route, live quotes) and sends, clears or analyzes it.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using AnalyzerInterface;
using DevExpress.Utils;
using OrderEntryControls.ViewModel;
using PTAControls.Controls.SymbolSearchControl;

namespace OrderEntryControls
{
    public class SpreadOrderControl : UserControl
    {
        private const int ColSide = 0, ColQty = 1, ColSymbol = 2, ColOpenClose = 3, ColDescription = 4;

        private readonly Label _action = new Label { AutoSize = true, Font = new Font(SystemFonts.DefaultFont, FontStyle.Bold), Margin = new Padding(3, 6, 6, 0) };
        private readonly NumericUpDown _quantity = new NumericUpDown { Minimum = 1, Maximum = 1000000, Width = 65 };
        private readonly ComboBox _orderType = NewCombo(90);
        private readonly PriceSpinEdit _limit = new PriceSpinEdit { Width = 80 };
        private readonly PriceSpinEdit _stop = new PriceSpinEdit { Width = 80 };
        private readonly ComboBox _account = NewCombo(110);
        private readonly ComboBox _duration = NewCombo(80);
        private readonly ComboBox _route = NewCombo(100);
        private readonly Button _send = new Button { Text = "Send", AutoSize = true };
        private readonly Button _analyze = new Button { Text = "Analyze", AutoSize = true };
        private readonly Button _clear = new Button { Text = "Clear", AutoSize = true };
        private readonly Dictionary<string, Label> _quotes = new Dictionary<string, Label>();
        private readonly FlowLayoutPanel _top = new FlowLayoutPanel { Dock = DockStyle.Top, AutoSize = true, WrapContents = true };
        private readonly FlowLayoutPanel _prices = new FlowLayoutPanel { Dock = DockStyle.Top, AutoSize = true };
        private readonly DataGridView _legs = new DataGridView();
        private IOrderInfo _shown;
        private bool _updating;

        public SpreadOrderControl()
        {
            ViewModel = new SpreadOrderViewModel();
            Appearance = new AppearanceObject();

            AddField("Qty", _quantity);
            AddField("Type", _orderType);
            AddField("Limit", _limit);
            AddField("Stop", _stop);
            AddField("Account", _account);
            AddField("Duration", _duration);
            if (Constants.ShowRoute)
                AddField("Route", _route);
            _prices.Controls.Add(_send);
            _prices.Controls.Add(_analyze);
            _prices.Controls.Add(_clear);
            foreach (string field in new[] { "Bid", "Ask", "Mid", "Last", "MaxReward", "MaxRisk" })
            {
                var label = new Label { AutoSize = true, Margin = new Padding(3, 3, 12, 3), Tag = field };
                _quotes[field] = label;
                _prices.Controls.Add(label);
                if (field == "Bid" || field == "Ask" || field == "Mid" || field == "Last")
                {
                    label.Cursor = Cursors.Hand;
                    label.Click += (s, e) => UseQuoteAsLimit((string)((Label)s).Tag);
                }
            }
            InitGrid();
            Controls.Add(_legs);
            Controls.Add(_prices);
            Controls.Add(_top);

            _send.Click += (s, e) => ViewModel.DataModel.Send();
            _clear.Click += (s, e) => ViewModel.DataModel.RaiseClearOrder();
            _analyze.Click += (s, e) => ViewModel.DataModel.RaiseAnalyzeOrder();
            _quantity.ValueChanged += (s, e) => Edit(() => ViewModel.DataModel.SetQuantity((int)_quantity.Value));
            _orderType.SelectedIndexChanged += (s, e) => Edit(() =>
            {
                var tag = _orderType.SelectedItem as OrderTypeTag;
                if (tag != null)
                    ViewModel.DataModel.SetOrderType(tag.Tag);
            });
            _limit.ValueChanged += (s, e) => Edit(() =>
            {
                ViewModel.DataModel.GeneratedInfo.StopDataUpdate();
                Order.LimitPrice = (double)_limit.Value;
            });
            _stop.ValueChanged += (s, e) => Edit(() => Order.StopPrice = (double)_stop.Value);
            _account.SelectedIndexChanged += (s, e) => Edit(() =>
            {
                var ad = _account.SelectedItem as AccountData;
                if (ad != null)
                    ViewModel.DataModel.SetAccount(ad.Account);
            });
            _account.Format += (s, e) =>
            {
                var ad = e.ListItem as AccountData;
                if (ad != null)
                    e.Value = Settings.ShowAlias ? ad.ToString() : ad.Account;
            };
            _duration.SelectedIndexChanged += (s, e) => Edit(() =>
            {
                var tag = _duration.SelectedItem as DurationTag;
                if (tag != null)
                    Order.Duration = tag.Tag;
            });
            _route.SelectedIndexChanged += (s, e) => Edit(() => Order.Route = _route.SelectedItem as string);

            ViewModel.DataModel.OrderInfoChanged += (s, e) => OnUi(ShowOrder);
            ViewModel.DataModel.GeneratedInfo.PropertyChanged += (s, e) => OnUi(ShowQuotes);
            Settings.PropertyChanged += (s, e) => OnUi(() =>
            {
                if (e.PropertyName == "ShowAlias")
                    _account.Items.Clear();
                ShowOrder();
            });
            ShowOrder();
        }

        public SpreadOrderViewModel ViewModel { get; private set; }

        public AppearanceObject Appearance { get; private set; }

        private IOrderInfo Order
        {
            get { return ViewModel.DataModel.OrderInfo; }
        }

        private IOrderSettings Settings
        {
            get { return ViewModel.DataModel.OrderSettings; }
        }

        /// <summary>The height that shows the order fields, the quotes and this many legs.</summary>
        public int GetPreferredHeight(int legCount)
        {
            int width = Math.Max(Width, 200);
            return _top.GetPreferredSize(new Size(width, 0)).Height + _prices.GetPreferredSize(new Size(width, 0)).Height
                + _legs.ColumnHeadersHeight + Math.Max(1, legCount) * _legs.RowTemplate.Height + 6;
        }

        /// <summary>The height that shows the current order's legs.</summary>
        public int PreferredHeight
        {
            get { return GetPreferredHeight(Order == null ? 1 : Order.Legs.Count); }
        }

        private static ComboBox NewCombo(int width)
        {
            return new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = width };
        }

        private void AddField(string caption, Control control)
        {
            if (_top.Controls.Count == 0)
                _top.Controls.Add(_action);
            _top.Controls.Add(new Label { Text = caption, AutoSize = true, Margin = new Padding(6, 6, 0, 0) });
            _top.Controls.Add(control);
        }

        private void InitGrid()
        {
            _legs.Dock = DockStyle.Fill;
            _legs.AllowUserToAddRows = false;
            _legs.AllowUserToDeleteRows = false;
            _legs.AllowUserToResizeRows = false;
            _legs.RowHeadersVisible = false;
            _legs.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            _legs.MultiSelect = false;
            _legs.EditMode = DataGridViewEditMode.EditOnEnter;
            _legs.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            _legs.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            var side = new DataGridViewComboBoxColumn { HeaderText = "Action", FillWeight = 15, FlatStyle = FlatStyle.Flat };
            side.Items.AddRange("Buy", "Sell");
            var openClose = new DataGridViewComboBoxColumn { HeaderText = "Open/Close", FillWeight = 15, FlatStyle = FlatStyle.Flat };
            openClose.Items.AddRange("Open", "Close");
            _legs.Columns.Add(side);
            _legs.Columns.Add(new DataGridViewTextBoxColumn { HeaderText = "Qty", FillWeight = 10, ValueType = typeof(int) });
            _legs.Columns.Add(new DataGridViewTextBoxColumn { HeaderText = "Symbol", FillWeight = 25 });
            _legs.Columns.Add(openClose);
            _legs.Columns.Add(new DataGridViewTextBoxColumn { HeaderText = "Description", FillWeight = 35, ReadOnly = true });
            _legs.CurrentCellDirtyStateChanged += (s, e) =>
            {
                if (_legs.IsCurrentCellDirty && _legs.CurrentCell is DataGridViewComboBoxCell)
                    _legs.CommitEdit(DataGridViewDataErrorContexts.Commit);
            };
            _legs.CellValueChanged += (s, e) => Edit(() => LegCellEdited(e.RowIndex, e.ColumnIndex));
            _legs.DataError += (s, e) => e.ThrowException = false;

            var menu = new ContextMenuStrip();
            menu.Items.Add("Find Symbol for Leg...", null, (s, e) => FindSymbol(false));
            menu.Items.Add("Add Leg...", null, (s, e) => FindSymbol(true));
            menu.Items.Add("Remove Leg", null, (s, e) => Edit(() =>
            {
                var leg = CurrentLeg;
                if (leg != null)
                    ViewModel.DataModel.RemoveLeg(leg);
            }));
            menu.Opening += (s, e) => e.Cancel = Order == null;
            _legs.ContextMenuStrip = menu;
        }

        private IOrderLegInfo CurrentLeg
        {
            get { return _legs.CurrentRow == null ? null : _legs.CurrentRow.Tag as IOrderLegInfo; }
        }

        /// <summary>Runs a user edit on the order, then shows the order as it now is.</summary>
        private void Edit(Action edit)
        {
            if (_updating || Order == null)
                return;
            _updating = true;
            try
            {
                edit();
            }
            finally
            {
                _updating = false;
            }
            ShowOrder();
        }

        private void OnUi(Action action)
        {
            if (IsDisposed)
                return;
            if (InvokeRequired)
                BeginInvoke(action);
            else
                action();
        }

        private void LegCellEdited(int row, int column)
        {
            if (row < 0)
                return;
            var leg = _legs.Rows[row].Tag as IOrderLegInfo;
            object value = _legs.Rows[row].Cells[column].Value;
            if (leg == null || value == null)
                return;
            var model = ViewModel.DataModel;
            switch (column)
            {
                case ColSide:
                    model.SetLegSide(leg, (Side)Enum.Parse(typeof(Side), value.ToString()));
                    break;
                case ColQty:
                    int qty;
                    if (int.TryParse(value.ToString(), out qty))
                        model.SetLegQuantity(leg, Math.Abs(qty));
                    break;
                case ColSymbol:
                    model.SetLegSymbol(leg, value.ToString());
                    break;
                case ColOpenClose:
                    model.SetLegOpenClose(leg, (PositionOpenClose)Enum.Parse(typeof(PositionOpenClose), value.ToString()));
                    break;
            }
        }

        private void FindSymbol(bool addLeg)
        {
            var search = ViewModel.DataModel.SymbolSearchControl;
            IOrderLegInfo leg = CurrentLeg;
            if (search == null || Order == null || (!addLeg && leg == null))
                return;
            using (var form = new Form { Text = "Find Symbol", StartPosition = FormStartPosition.CenterParent, Size = new Size(600, 300) })
            {
                string chosen = null;
                SymbolSelectedEventHandler picked = (s, symbol) =>
                {
                    chosen = symbol;
                    form.DialogResult = DialogResult.OK;
                };
                search.Dock = DockStyle.Fill;
                form.Controls.Add(search);
                search.SymbolSelected += picked;
                if (leg != null && !addLeg)
                    search.Search(leg.UnderlyingSymbol ?? leg.Symbol);
                form.ShowDialog(FindForm());
                search.SymbolSelected -= picked;
                form.Controls.Remove(search);
                if (chosen != null)
                {
                    Edit(() =>
                    {
                        if (addLeg)
                            ViewModel.DataModel.AddLeg(chosen);
                        else
                            ViewModel.DataModel.SetLegSymbol(leg, chosen);
                    });
                }
            }
        }

        private void UseQuoteAsLimit(string field)
        {
            var g = ViewModel.DataModel.GeneratedInfo;
            double? price = field == "Bid" ? g.Bid : field == "Ask" ? g.Ask : field == "Mid" ? g.Mid : g.Last;
            if (price.HasValue)
            {
                Edit(() =>
                {
                    g.StopDataUpdate();
                    Order.LimitPrice = price.Value;
                });
            }
        }

        private void OrderChanged(object sender, PropertyChangedEventArgs e)
        {
            if (!_updating)
                OnUi(ShowOrder);
        }

        /// <summary>Fills every field from the order and the settings.</summary>
        private void ShowOrder()
        {
            if (_updating)
                return;
            IOrderInfo oi = Order;
            if (!ReferenceEquals(oi, _shown))
            {
                if (_shown != null)
                    _shown.PropertyChanged -= OrderChanged;
                _shown = oi;
                if (oi != null)
                    oi.PropertyChanged += OrderChanged;
            }
            _updating = true;
            try
            {
                foreach (Control c in _top.Controls)
                    c.Enabled = oi != null || c is Label;
                _send.Enabled = _analyze.Enabled = oi != null;
                _action.Text = oi == null ? "No order" : ActionText(oi);
                if (oi != null)
                {
                    _quantity.Increment = Math.Max(1, Settings.QuantityIncrement);
                    _quantity.Value = Math.Max(_quantity.Minimum, Math.Min(_quantity.Maximum, oi.Quantity));
                    Select(_orderType, Settings.OrderTypes, o => ((OrderTypeTag)o).Tag, oi.OrderType);
                    Select(_account, Settings.Accounts, o => ((AccountData)o).Account, oi.Account);
                    Select(_duration, Settings.Durations, o => ((DurationTag)o).Tag, oi.Duration);
                    Select(_route, Settings.Routes, o => (string)o, oi.Route);
                    ShowPrice(_limit, oi.LimitPrice, oi);
                    ShowPrice(_stop, oi.StopPrice, oi);
                    _limit.Enabled = oi.OrderType == "LMT" || oi.OrderType == "STL";
                    _stop.Enabled = oi.OrderType == "STP" || oi.OrderType == "STL";
                }
                ShowLegs(oi);
            }
            finally
            {
                _updating = false;
            }
            ShowQuotes();
        }

        private static string ActionText(IOrderInfo oi)
        {
            string side = oi.SpreadSide == Side.Sell || oi.SpreadSide == Side.Short ? "SELL"
                : oi.SpreadSide == Side.Buy || oi.SpreadSide == Side.Cover ? "BUY" : "";
            string action = oi.PositionAction == PositionActionType.Open ? side : (oi.PositionAction.ToString().ToUpperInvariant() + " " + side).Trim();
            return (action + " " + oi.SpreadName).Trim();
        }

        /// <summary>Fills a combo box with the list and selects the item with the code.</summary>
        private static void Select(ComboBox combo, IEnumerable<object> items, Func<object, string> code, string wanted)
        {
            var list = items.ToList();
            if (!combo.Items.Cast<object>().SequenceEqual(list))
            {
                combo.Items.Clear();
                combo.Items.AddRange(list.ToArray());
            }
            combo.SelectedIndex = list.FindIndex(o => string.Equals(code(o), wanted, StringComparison.OrdinalIgnoreCase));
        }

        private void ShowPrice(PriceSpinEdit edit, double? price, IOrderInfo oi)
        {
            var formatter = FormattersFactory.GetPriceFormatterCR((short)oi.BaseCode);
            if (edit.Properties.Formatter == null || edit.Properties.Formatter.BaseCode != formatter.BaseCode)
                edit.Properties.Formatter = formatter;
            if (Settings.PriceInc > 0)
                edit.Increment = (decimal)Settings.PriceInc;
            edit.Value = (decimal)(price ?? 0);
        }

        private void ShowLegs(IOrderInfo oi)
        {
            var legs = oi == null ? new List<IOrderLegInfo>() : oi.Legs.ToList();
            bool same = _legs.Rows.Count == legs.Count && legs.Select((l, i) => _legs.Rows[i].Tag == l).All(b => b);
            if (_legs.IsCurrentCellInEditMode)
                _legs.EndEdit();
            if (!same)
            {
                _legs.CancelEdit();
                _legs.CurrentCell = null;
                while (_legs.Rows.Count > 0)
                    _legs.Rows.RemoveAt(_legs.Rows.Count - 1);
                foreach (var leg in legs)
                {
                    int n = _legs.Rows.Add();
                    _legs.Rows[n].Tag = leg;
                }
            }
            for (int i = 0; i < legs.Count; i++)
            {
                var leg = legs[i];
                var row = _legs.Rows[i];
                var targets = oi.AllTargetOptions.Select(t => t.Symbol).Where(s => !string.IsNullOrEmpty(s)).ToList();
                if (leg.IsRollTarget && oi.PositionAction == PositionActionType.Roll && targets.Count > 0)
                {
                    var cell = row.Cells[ColSymbol] as DataGridViewComboBoxCell;
                    if (cell == null)
                    {
                        cell = new DataGridViewComboBoxCell { FlatStyle = FlatStyle.Flat };
                        row.Cells[ColSymbol] = cell;
                    }
                    if (!string.IsNullOrEmpty(leg.Symbol) && !targets.Contains(leg.Symbol))
                        targets.Insert(0, leg.Symbol);
                    if (!cell.Items.Cast<object>().SequenceEqual(targets))
                    {
                        cell.Items.Clear();
                        cell.Items.AddRange(targets.ToArray());
                    }
                }
                row.Cells[ColSide].Value = leg.Quantity < 0 || leg.Side == Side.Sell || leg.Side == Side.Short ? "Sell" : "Buy";
                row.Cells[ColQty].Value = Math.Abs(leg.Quantity);
                row.Cells[ColSymbol].Value = string.IsNullOrEmpty(leg.Symbol) ? null : leg.Symbol;
                row.Cells[ColOpenClose].Value = leg.OpenClose == PositionOpenClose.None ? null : leg.OpenClose.ToString();
                row.Cells[ColDescription].Value = Describe(leg);
                row.Cells[ColOpenClose].Style.ForeColor = leg.OpenClose != leg.CorrectOpenClose && leg.CorrectOpenClose != PositionOpenClose.None
                    ? Color.Red : Color.Empty;
            }
            if (_legs.IsCurrentCellInEditMode)
                _legs.RefreshEdit();
        }

        private static string Describe(IOrderLegInfo leg)
        {
            if (string.IsNullOrEmpty(leg.Symbol))
                return leg.IsRollTarget ? "Choose a roll target" : "";
            if (!leg.IsOption || !leg.ExpirationDate.HasValue)
                return leg.InstrType + " " + leg.Symbol;
            return string.Format(Constants.CurrentCulture, "{0} {1:dd MMM yy} {2} {3}", leg.UnderlyingSymbol, leg.ExpirationDate.Value,
                leg.StrikePrice, leg.OptionType);
        }

        private void ShowQuotes()
        {
            var g = ViewModel.DataModel.GeneratedInfo;
            var oi = Order;
            var formatter = FormattersFactory.GetPriceFormatterCR(oi == null ? (short)0 : (short)oi.BaseCode);
            Func<double?, string> price = d => d.HasValue ? formatter.FormatPrice(d.Value) : "";
            _quotes["Bid"].Text = "Bid: " + price(g.Bid);
            _quotes["Ask"].Text = "Ask: " + price(g.Ask);
            _quotes["Mid"].Text = "Mid: " + price(g.Mid);
            _quotes["Last"].Text = "Last: " + price(g.Last);
            _quotes["MaxReward"].Text = "Max Reward: " + Amount(g.MaxReward);
            _quotes["MaxRisk"].Text = "Max Risk: " + Amount(g.MaxRisk);
        }

        private static string Amount(object value)
        {
            if (!(value is double))
                return value == null ? "" : value.ToString();
            double d = (double)value;
            if (double.IsNaN(d))
                return "";
            return double.IsInfinity(d) ? "Unlimited" : d.ToString("N2", Constants.CurrentCulture);
        }
    }
}
