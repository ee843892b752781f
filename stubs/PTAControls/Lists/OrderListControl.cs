// Stand-in for the control library's order list: the order manager's orders with their status, and the cancel, replace, duplicate and opposite actions.
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using AnalyzerInterface;
using OXDoc;

namespace PTAControls.Controls
{
    /// <summary>
    /// One row per order of the data set (newest first); the row menu cancels one order, cancels all orders (of
    /// the row's symbol or of every symbol, with or without good-till orders), cancels an exercise, and hands an
    /// order out to be customized (also with its limit a tick away or its quantity an increment away), duplicated
    /// or reversed. Replacing asks OnCanReplace; the one-tick and one-increment changes also ask OnIsMarketOpen,
    /// OnGetPriceIncrement and OnGetQuantityIncrement.
    /// </summary>
    public class OrderListControl : UserControl
    {
        public delegate bool CanReplaceDelegate(object sender, string orderId);
        public delegate bool IsMarketOpenDelegate(object sender, string symbol);
        public delegate double GetPriceIncrementDelegate(object sender, InstrumentType type, string symbol, string orderId);
        public delegate int GetQuantityIncrementDelegate(object sender, InstrumentType type);

        private readonly DataGridView _grid;
        private readonly CheckBox _openOnly;
        private readonly ContextMenuStrip _menu;
        private readonly GridLayout _layout;
        private readonly Dictionary<ToolStripItem, Func<OXDataSet.OrdersRow, bool>> _enabledWhen = new Dictionary<ToolStripItem, Func<OXDataSet.OrdersRow, bool>>();
        private IInstrumentsDataSet _instruments;
        private OXDataSet _oxSet;
        private readonly CoalescedAction _reload;

        public OrderListControl()
        {
            _grid = ListsUi.NewGrid();
            _grid.ReadOnly = true;
            _grid.MultiSelect = false;
            ListsUi.AddText(_grid, "Time", "Time", 65);
            ListsUi.AddText(_grid, "OrderId", "Order #", 60);
            ListsUi.AddText(_grid, "Account", "Account", 75);
            ListsUi.AddText(_grid, "Symbol", "Symbol", 60);
            ListsUi.AddText(_grid, "Description", "Order", 260);
            ListsUi.AddText(_grid, "Side", "Side", 45);
            foreach (var name in new[] { "Qty", "Filled", "Limit", "Stop", "FillPrice" })
                ListsUi.AddText(_grid, name, name == "FillPrice" ? "Fill Price" : name, 55).DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
            ListsUi.AddText(_grid, "Type", "Type", 50);
            ListsUi.AddText(_grid, "Duration", "Duration", 60);
            ListsUi.AddText(_grid, "Status", "Status", 75);

            _menu = new ContextMenuStrip();
            Item("Cancel Order", o => o.OR_IsOpen && !o.OR_IsExercise, o => RaiseCancel(OnCancelOrder, o.OR_OrderId, null, false));
            Item("Cancel Exercise", o => o.OR_IsOpen && o.OR_IsExercise, o => RaiseCancel(OnCancelExercise, o.OR_OrderId, null, false));
            _menu.Items.Add(new ToolStripSeparator());
            Item("Cancel All Orders for Symbol (excluding GTC)", o => true, o => RaiseCancel(OnCancelOrder, null, SymbolOf(o), false));
            Item("Cancel All Orders for Symbol (including GTC)", o => true, o => RaiseCancel(OnCancelOrder, null, SymbolOf(o), true));
            Item("Cancel All Orders (excluding GTC)", null, o => RaiseCancel(OnCancelOrder, null, null, false));
            Item("Cancel All Orders (including GTC)", null, o => RaiseCancel(OnCancelOrder, null, null, true));
            _menu.Items.Add(new ToolStripSeparator());
            Item("Customize Order...", o => CanReplace(o) && SpreadOf(o, 0) != null, o => Raise(OnCustomizeOrder, o, 0, 0));
            Item("Raise Limit One Tick", o => CanNudge(o) && o.OR_LimitPrice.HasValue, o => Raise(OnCustomizeOrder, o, PriceIncrement(o), 0));
            Item("Lower Limit One Tick", o => CanNudge(o) && o.OR_LimitPrice.HasValue, o => Raise(OnCustomizeOrder, o, -PriceIncrement(o), 0));
            Item("Increase Quantity", o => CanNudge(o), o => Raise(OnCustomizeOrder, o, 0, QuantityIncrement(o)));
            Item("Decrease Quantity", o => CanNudge(o) && o.OR_Quantity - QuantityIncrement(o) > o.OR_FilledQuantity, o => Raise(OnCustomizeOrder, o, 0, -QuantityIncrement(o)));
            _menu.Items.Add(new ToolStripSeparator());
            Item("Duplicate Order", o => !o.OR_IsExercise && SpreadOf(o, 0) != null, o => Raise(OnCreateDuplicateOrder, o, 0, 0));
            Item("Opposite Order", o => !o.OR_IsExercise && SpreadOf(o, 0) != null, o => Raise(OnCreateOppositeOrder, o, 0, 0));
            _menu.Opening += (s, e) =>
            {
                var order = SelectedOrder;
                foreach (var pair in _enabledWhen)
                    pair.Key.Enabled = pair.Value == null || (order != null && pair.Value(order));
            };
            _grid.ContextMenuStrip = _menu;
            ListsUi.SelectRowOnRightClick(_grid);

            _openOnly = new CheckBox { Text = "Open orders only", Dock = DockStyle.Left, Width = 140 };
            _openOnly.CheckedChanged += (s, e) => Reload();
            var top = new Panel { Dock = DockStyle.Top, Height = 22 };
            top.Controls.Add(_openOnly);
            Controls.Add(_grid);
            Controls.Add(top);
            _layout = new GridLayout(_grid);
            _layout.CaptureDefault();
            _reload = new CoalescedAction(this, Reload);
        }

        public event CancelOrderEventHandler OnCancelOrder;
        public event CancelOrderEventHandler OnCancelExercise;
        public event CanReplaceDelegate OnCanReplace;
        public event IsMarketOpenDelegate OnIsMarketOpen;
        public event GetPriceIncrementDelegate OnGetPriceIncrement;
        public event GetQuantityIncrementDelegate OnGetQuantityIncrement;
        public event CancelReplaceEventHandler OnCustomizeOrder;
        public event CancelReplaceEventHandler OnCreateDuplicateOrder;
        public event CancelReplaceEventHandler OnCreateOppositeOrder;

        public IntPtr AppWindowHandle { get; set; }

        /// <summary>Only working orders are listed.</summary>
        public bool OpenOrdersOnly
        {
            get { return _openOnly.Checked; }
            set { _openOnly.Checked = value; }
        }

        public OXDataSet.OrdersRow SelectedOrder
        {
            get { return _grid.CurrentRow == null ? null : _grid.CurrentRow.Tag as OXDataSet.OrdersRow; }
        }

        /// <summary>The orders listed, in the order shown.</summary>
        public IList<OXDataSet.OrdersRow> ShownOrders
        {
            get { return _grid.Rows.Cast<DataGridViewRow>().Select(r => (OXDataSet.OrdersRow)r.Tag).ToList(); }
        }

        public void Initialize(IInstrumentsDataSet instruments, OXDataSet oxDataSet)
        {
            _instruments = instruments;
            _oxSet = oxDataSet;
            if (_oxSet != null)
            {
                _oxSet.Orders.RowChanged += (s, e) => _reload.Schedule();
                _oxSet.Orders.RowDeleted += (s, e) => _reload.Schedule();
                _oxSet.Orders.TableCleared += (s, e) => _reload.Schedule();
                _oxSet.OrderLegs.RowChanged += (s, e) => _reload.Schedule();
            }
            Reload();
        }

        public void SaveLayout(string file)
        {
            _layout.Save(file);
        }

        public void RestoreLayout(string file)
        {
            _layout.Restore(file);
        }

        public void RestoreDefaultLayout()
        {
            _layout.RestoreDefault();
        }

        /// <summary>The order as a spread: its legs' total quantities (plus delta units of the order) on the loaded
        /// instruments; null when an instrument is not loaded.</summary>
        public ISpread SpreadOf(OXDataSet.OrdersRow order, int deltaQuantity)
        {
            var legs = order.GetLegs();
            if (legs.Length == 0 || _instruments == null || _instruments.Instruments == null)
                return null;
            var spread = new Spread { Name = order.OR_SpreadName, Description = deltaQuantity == 0 ? order.OR_Description : null };
            Side side;
            if (Enum.TryParse(order.OR_Side, out side))
                spread.Side = side;
            int units = Math.Max(1, order.OR_Quantity);
            foreach (var leg in legs)
            {
                var inst = _instruments.Instruments.BySymbol(leg.OL_Symbol);
                if (inst == null)
                    return null;
                int ratio = deltaQuantity == 0 ? leg.OL_Quantity : leg.OL_Quantity / units * (units + deltaQuantity);
                spread.Legs.Add(new Spread.Leg(inst, ratio));
            }
            return spread;
        }

        /// <summary>The arguments that describe the order (limit moved by deltaPrice, quantity by deltaQuantity).</summary>
        public CancelReplaceEventArg ArgsOf(OXDataSet.OrdersRow o, double deltaPrice, int deltaQuantity)
        {
            return new CancelReplaceEventArg(o.OR_OrderId, SpreadOf(o, deltaQuantity))
            {
                OrderType = o.OR_OrderType,
                Account = o.OR_Account,
                Limit = o.OR_LimitPrice.HasValue ? o.OR_LimitPrice + deltaPrice : null,
                Stop = o.OR_StopPrice,
                Route = o.OR_Route,
                Duration = o.OR_Duration,
                ActivationTime = o.OR_ActivationTime,
                ActivationEndTime = o.OR_ActivationEndTime,
                ActivationCondition = o.OR_ActivationCondition,
            };
        }

        private void Item(string text, Func<OXDataSet.OrdersRow, bool> enabled, Action<OXDataSet.OrdersRow> action)
        {
            var item = ListsUi.AddItem(_menu, text, () =>
            {
                var order = SelectedOrder;
                if (order != null || enabled == null)
                    action(order);
            });
            _enabledWhen[item] = enabled;
        }

        private static string SymbolOf(OXDataSet.OrdersRow o)
        {
            if (!string.IsNullOrEmpty(o.OR_Underlying))
                return o.OR_Underlying;
            var leg = o.GetLegs().FirstOrDefault();
            return leg == null ? null : leg.OL_Symbol;
        }

        private bool CanReplace(OXDataSet.OrdersRow o)
        {
            var handler = OnCanReplace;
            return o.OR_IsOpen && !o.OR_IsExercise && handler != null && handler(this, o.OR_OrderId);
        }

        private bool CanNudge(OXDataSet.OrdersRow o)
        {
            var handler = OnIsMarketOpen;
            return CanReplace(o) && SpreadOf(o, 0) != null && handler != null && handler(this, SymbolOf(o));
        }

        private static InstrumentType TypeOf(OXDataSet.OrderLegsRow leg)
        {
            InstrumentType type;
            return leg != null && Enum.TryParse(leg.OL_Type, out type) ? type : InstrumentType.EquityOption;
        }

        private double PriceIncrement(OXDataSet.OrdersRow o)
        {
            var leg = o.GetLegs().FirstOrDefault();
            var handler = OnGetPriceIncrement;
            return handler == null || leg == null ? 0.01 : handler(this, TypeOf(leg), leg.OL_Symbol, o.OR_OrderId);
        }

        private int QuantityIncrement(OXDataSet.OrdersRow o)
        {
            var handler = OnGetQuantityIncrement;
            return handler == null ? 1 : Math.Max(1, handler(this, TypeOf(o.GetLegs().FirstOrDefault())));
        }

        private void RaiseCancel(CancelOrderEventHandler handler, string orderId, string symbol, bool includeGTC)
        {
            if (handler != null)
                handler(this, new CancelOrderEventArg(orderId, symbol, includeGTC));
        }

        private void Raise(CancelReplaceEventHandler handler, OXDataSet.OrdersRow o, double deltaPrice, int deltaQuantity)
        {
            var args = ArgsOf(o, deltaPrice, deltaQuantity);
            if (handler != null && args.Spread != null)
                handler(this, args);
        }


        /// <summary>Lists the data set's orders again.</summary>
        public void Reload()
        {
            var selected = SelectedOrder;
            string selectedId = selected != null && selected.RowState != DataRowState.Deleted && selected.RowState != DataRowState.Detached ? selected.OR_OrderId : null;
            _grid.Rows.Clear();
            if (_oxSet == null)
                return;
            var c = CultureInfo.CurrentCulture;
            var orders = _oxSet.Orders.Where(o => o.RowState != DataRowState.Deleted && o.RowState != DataRowState.Detached && (!OpenOrdersOnly || o.OR_IsOpen))
                .OrderByDescending(o => o.OR_EnteredTime ?? DateTime.MinValue).ThenByDescending(o => o.OR_OrderId);
            foreach (var o in orders)
            {
                var row = _grid.Rows[_grid.Rows.Add()];
                row.Tag = o;
                var f = FormattersFactory.GetPriceFormatterCR(o.OR_BaseCode);
                row.Cells["Time"].Value = o.OR_EnteredTime.HasValue ? o.OR_EnteredTime.Value.ToString("T", c) : "";
                row.Cells["OrderId"].Value = o.OR_OrderId;
                row.Cells["Account"].Value = o.OR_Account;
                row.Cells["Symbol"].Value = SymbolOf(o);
                string text = string.IsNullOrEmpty(o.OR_Description) ? o.OR_SpreadName : o.OR_Description;
                row.Cells["Description"].Value = o.OR_IsExercise && (text ?? "").IndexOf("Exercise", StringComparison.OrdinalIgnoreCase) < 0 ? "Exercise " + text : text;
                row.Cells["Side"].Value = o.OR_Side;
                row.Cells["Qty"].Value = o.OR_Quantity.ToString(c);
                row.Cells["Filled"].Value = o.OR_FilledQuantity.ToString(c);
                row.Cells["Limit"].Value = o.OR_LimitPrice.HasValue ? f.FormatPrice(o.OR_LimitPrice.Value) : "";
                row.Cells["Stop"].Value = o.OR_StopPrice.HasValue ? f.FormatPrice(o.OR_StopPrice.Value) : "";
                row.Cells["FillPrice"].Value = o.OR_FillPrice.HasValue ? f.FormatPrice(o.OR_FillPrice.Value) : "";
                row.Cells["Type"].Value = o.OR_OrderType;
                row.Cells["Duration"].Value = o.OR_Duration;
                row.Cells["Status"].Value = o.OR_Status;
                row.DefaultCellStyle.ForeColor = o.OR_IsOpen ? Color.RoyalBlue
                    : string.Equals(o.OR_Status, "Filled", StringComparison.OrdinalIgnoreCase) ? Constants.UpColor : Color.Gray;
                if (o.OR_OrderId == selectedId)
                    _grid.CurrentCell = row.Cells["Description"];
            }
        }
    }
}
