// Stand-in for the control library's real positions list: the order manager's positions grouped by account and underlying, with calculator values and position actions.
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;
using AnalyzerInterface;
using MarketDataEngine;
using OXDoc;

namespace PTAControls.Controls.RealPositionsControl
{
    /// <summary>
    /// One row per account and underlying (a RealPositionSpread of the held legs, its trade cost the sum of
    /// average price x contract size x quantity) followed by its positions; the data calculator fills the group
    /// rows, the leg calculator the position rows. An account box filters; SingleSymbolMode shows only the
    /// underlier's positions.
    /// </summary>
    public class RealPositionsListControl : UserControl
    {
        public const string AllAccounts = "All Accounts";

        /// <summary>A group of positions (Legs empty) or one position (Symbol set).</summary>
        public class PositionItem
        {
            public string Account { get; internal set; }
            public string Underlying { get; internal set; }
            public string Symbol { get; internal set; }
            public int Quantity { get; internal set; }
            public double AvgPrice { get; internal set; }
            /// <summary>The position(s) as a spread: the held legs whose instruments are loaded.</summary>
            public RealPositionSpread Spread { get; internal set; }
            public List<PositionItem> Legs { get; internal set; }
        }

        private readonly DataGridView _grid;
        private readonly ComboBox _accounts;
        private readonly Label _status;
        private readonly ContextMenuStrip _menu;
        private readonly GridLayout _layout;
        private readonly CalculatorColumns _groupValues;
        private readonly CalculatorColumns _legValues;
        private readonly Dictionary<ISpread, DataGridViewRow> _rowOf = new Dictionary<ISpread, DataGridViewRow>();
        private readonly HashSet<string> _collapsed = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        private readonly List<PositionItem> _groups = new List<PositionItem>();
        private ToolStripMenuItem _miClose, _miRoll, _miExercise, _miLoad, _miAnalyze;
        private IInstrumentsDataSet _instruments;
        private OXDataSet _oxSet;
        private string _underlier;
        private string _betaSymbol;
        private bool _singleSymbol;
        private bool _connected = true;
        private readonly CoalescedAction _reload;
        private Font _bold;

        public RealPositionsListControl()
        {
            _grid = ListsUi.NewGrid();
            _grid.ReadOnly = true;
            _grid.MultiSelect = false;
            ListsUi.AddText(_grid, "Expand", "", 18);
            ListsUi.AddText(_grid, "Position", "Position", 240);
            ListsUi.AddText(_grid, "Account", "Account", 80);
            ListsUi.AddText(_grid, "Qty", "Qty", 50).DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
            ListsUi.AddText(_grid, "AvgPrice", "Avg Price", 70).DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
            ListsUi.AddText(_grid, "Cost", "Cost", 80).DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
            _grid.CellClick += (s, e) =>
            {
                var item = e.RowIndex >= 0 && e.ColumnIndex == 0 ? _grid.Rows[e.RowIndex].Tag as PositionItem : null;
                if (item != null && item.Legs != null)
                {
                    string key = GroupKey(item);
                    if (!_collapsed.Remove(key))
                        _collapsed.Add(key);
                    ShowRows();
                }
            };
            _grid.CellDoubleClick += (s, e) =>
            {
                if (e.RowIndex >= 0 && e.ColumnIndex > 0)
                    RaiseSpreadClick(AnalyzeSpread, SelectedItem);
            };

            _menu = new ContextMenuStrip();
            FillMenu(_menu);
            _grid.ContextMenuStrip = _menu;
            ListsUi.SelectRowOnRightClick(_grid);

            _accounts = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Dock = DockStyle.Left, Width = 140 };
            _accounts.Items.Add(AllAccounts);
            _accounts.SelectedIndex = 0;
            _accounts.SelectedIndexChanged += (s, e) => ShowRows();
            _status = new Label { Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleLeft };
            var top = new Panel { Dock = DockStyle.Top, Height = 24 };
            top.Controls.Add(_status);
            top.Controls.Add(_accounts);
            Controls.Add(_grid);
            Controls.Add(top);

            _layout = new GridLayout(_grid);
            _layout.CaptureDefault();
            _groupValues = new CalculatorColumns(this);
            _legValues = new CalculatorColumns(this);
            _groupValues.ValuesChanged += ShowValues;
            _reload = new CoalescedAction(this, Reload);
            _legValues.ValuesChanged += ShowValues;
        }

        #region Events and properties

        public event RealPositionEventHandler OnClosePosition;
        public event RollPositionEventHandler OnRollPosition;
        public event SpreadClickEventHandler OnExercisePosition;
        public event SpreadClickEventHandler OnLoadChain;
        public event SpreadClickEventHandler AnalyzeSpread;

        public MarketDataSpreadCalculator DataCalculator
        {
            get { return _groupValues.Calculator; }
            set { _groupValues.Calculator = value; Reload(); }
        }

        public MarketDataSpreadCalculator LegCalculator
        {
            get { return _legValues.Calculator; }
            set { _legValues.Calculator = value; Reload(); }
        }

        /// <summary>The symbol that deltas are weighted by (null: not weighted); shown above the list.</summary>
        public string BetaWeightingSymbol
        {
            get { return _betaSymbol; }
            set
            {
                _betaSymbol = value;
                ShowStatus();
                _groupValues.Refresh();
                _legValues.Refresh();
            }
        }

        /// <summary>Only the underlier's positions (SetUnderlier) are listed.</summary>
        public bool SingleSymbolMode
        {
            get { return _singleSymbol; }
            set
            {
                _singleSymbol = value;
                ShowRows();
            }
        }

        public IntPtr AppWindowHandle { get; set; }

        /// <summary>Loads the instrument of a held symbol that the instruments set lacks (null: positions wait until
        /// their instruments are loaded).</summary>
        public Func<string, IInstrument> InstrumentResolver { get; set; }

        public bool UseMidPrice { get; private set; }

        /// <summary>The account filter (null: all accounts).</summary>
        public string Account
        {
            get { return _accounts.SelectedIndex <= 0 ? null : (string)_accounts.SelectedItem; }
            set
            {
                int i = string.IsNullOrEmpty(value) ? 0 : _accounts.Items.IndexOf(value);
                if (i < 0)
                    i = _accounts.Items.Add(value);
                _accounts.SelectedIndex = i;
            }
        }

        /// <summary>The groups (account and underlying) of the held positions, with their positions.</summary>
        public IList<PositionItem> Groups
        {
            get { return _groups.AsReadOnly(); }
        }

        /// <summary>The groups that the filters let through, in the order shown.</summary>
        public IList<PositionItem> ShownGroups
        {
            get
            {
                string account = Account;
                return _groups.Where(g => (account == null || string.Equals(g.Account, account, StringComparison.OrdinalIgnoreCase))
                    && (!_singleSymbol || string.IsNullOrEmpty(_underlier) || string.Equals(g.Underlying, _underlier, StringComparison.OrdinalIgnoreCase)))
                    .ToList();
            }
        }

        public PositionItem SelectedItem
        {
            get { return _grid.CurrentRow == null ? null : _grid.CurrentRow.Tag as PositionItem; }
        }

        #endregion

        #region Public methods

        public void Initialize(IInstrumentsDataSet instruments, OXDataSet oxDataSet, string positionsFile)
        {
            _instruments = instruments;
            _oxSet = oxDataSet;
            if (_instruments != null && _instruments.Instruments != null)
            {
                _instruments.Instruments.InstrumentAdded += (s, e) =>
                {
                    string symbol = e.Instrument == null ? null : e.Instrument.Symbol.Value;
                    if (_groups.Any(g => g.Legs.Any(l => l.Spread.Legs.Count == 0 && string.Equals(l.Symbol, symbol, StringComparison.OrdinalIgnoreCase))))
                        _reload.Schedule();
                };
            }
            if (_oxSet != null)
            {
                _oxSet.RealPositions.RowChanged += (s, e) => _reload.Schedule();
                _oxSet.RealPositions.RowDeleted += (s, e) => _reload.Schedule();
                _oxSet.RealPositions.TableCleared += (s, e) => _reload.Schedule();
                _oxSet.Accounts.RowChanged += (s, e) => _reload.Schedule();
                _oxSet.DataEvents.OnDataReady += (s, ready) => _reload.Schedule();
            }
            if (!string.IsNullOrEmpty(positionsFile) && File.Exists(positionsFile))
            {
                try
                {
                    var root = XElement.Load(positionsFile);
                    _collapsed.UnionWith(root.Elements("Collapsed").Select(e => e.Value));
                    Account = ListsXml.Str(root, "Account");
                }
                catch (Exception ex)
                {
                    LogHelper.For(this).Error("Exception reading real positions file", ex);
                }
            }
            Reload();
        }

        /// <summary>Keeps the account filter and the collapsed groups.</summary>
        public void SavePositions(string file)
        {
            string dir = Path.GetDirectoryName(file);
            if (!string.IsNullOrEmpty(dir))
                Directory.CreateDirectory(dir);
            new XElement("RealPositions", new XAttribute("Account", Account ?? ""),
                _collapsed.Select(c => new XElement("Collapsed", c))).Save(file);
        }

        public void SetUnderlier(string symbol)
        {
            _underlier = symbol;
            if (_singleSymbol)
                ShowRows();
        }

        public void SetUseMidPrice(bool useMid)
        {
            UseMidPrice = useMid;
            _groupValues.SetUseMidPoint(useMid);
            _legValues.SetUseMidPoint(useMid);
        }

        public void SetConnected(bool connected, string user, bool isMock)
        {
            _connected = connected;
            _status.Tag = connected ? (string.IsNullOrEmpty(user) ? "Connected" : user) : "Not connected";
            ShowStatus();
        }

        /// <summary>Opens the row menu at a point of the control.</summary>
        public void ShowActionMenu(Point p, Control control)
        {
            _menu.Show(control ?? this, p);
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

        /// <summary>Rebuilds the groups from the data set's positions.</summary>
        public void Reload()
        {
            _groups.Clear();
            _groupValues.Clear();
            _legValues.Clear();
            if (_oxSet != null)
            {
                var rows = _oxSet.RealPositions.Where(r => r.RowState != DataRowState.Deleted && r.RowState != DataRowState.Detached && r.RP_Quantity != 0).ToList();
                foreach (var g in rows.GroupBy(r => new { Account = r.RP_Account ?? "", Underlying = UnderlyingOf(r) }).OrderBy(g => g.Key.Underlying).ThenBy(g => g.Key.Account))
                {
                    var group = new PositionItem { Account = g.Key.Account, Underlying = g.Key.Underlying, Legs = new List<PositionItem>(), Spread = new RealPositionSpread { Account = g.Key.Account } };
                    foreach (var r in g.OrderBy(r => r.RP_Symbol))
                    {
                        var inst = Instrument(r.RP_Symbol);
                        var leg = new PositionItem { Account = group.Account, Underlying = group.Underlying, Symbol = r.RP_Symbol, Quantity = r.RP_Quantity, AvgPrice = r.RP_AvgPrice };
                        leg.Spread = new RealPositionSpread { Account = group.Account, TradeCost = r.RP_AvgPrice * r.RP_CNTRSIZE * r.RP_Quantity };
                        if (inst != null)
                        {
                            leg.Spread.Legs.Add(new RealPositionLeg(inst, r.RP_Quantity));
                            group.Spread.Legs.Add(new RealPositionLeg(inst, r.RP_Quantity));
                            group.Spread.TradeCost += leg.Spread.TradeCost;
                            leg.Spread.Name = SpreadHelper.GetSpreadName(leg.Spread);
                            leg.Spread.Side = SpreadHelper.GetSpreadSide(leg.Spread);
                        }
                        group.Legs.Add(leg);
                    }
                    group.Quantity = group.Legs.Count;
                    group.Spread.Name = SpreadHelper.GetSpreadName(group.Spread);
                    group.Spread.Side = SpreadHelper.GetSpreadSide(group.Spread);
                    _groups.Add(group);
                    if (group.Spread.Legs.Count > 0)
                        _groupValues.Add(group.Spread);
                    foreach (var leg in group.Legs.Where(l => l.Spread.Legs.Count > 0))
                        _legValues.Add(leg.Spread);
                }
                foreach (var account in _oxSet.Accounts.Where(a => a.RowState != DataRowState.Deleted && a.RowState != DataRowState.Detached).Select(a => a.AC_Account)
                    .Concat(_groups.Select(g => g.Account)))
                {
                    if (!string.IsNullOrEmpty(account) && !_accounts.Items.Contains(account))
                        _accounts.Items.Add(account);
                }
            }
            ShowRows();
            _groupValues.Refresh();
            _legValues.Refresh();
        }

        #endregion

        #region Helpers


        private IInstrument Instrument(string symbol)
        {
            var inst = _instruments == null || _instruments.Instruments == null ? null : _instruments.Instruments.BySymbol(symbol);
            var resolver = InstrumentResolver;
            return inst ?? (resolver == null ? null : resolver(symbol));
        }

        private string UnderlyingOf(OXDataSet.RealPositionsRow r)
        {
            if (!string.IsNullOrEmpty(r.RP_Underlying))
                return r.RP_Underlying;
            var inst = Instrument(r.RP_Symbol);
            if (inst != null && InstrumentHelper.IsOption(inst) && !string.IsNullOrEmpty(inst.UnderlyingSymbol.Value))
                return inst.UnderlyingSymbol.Value;
            return r.RP_Symbol;
        }

        private static string GroupKey(PositionItem group)
        {
            return group.Account + "|" + group.Underlying;
        }

        private void ShowStatus()
        {
            string beta = string.IsNullOrEmpty(_betaSymbol) ? "" : "   Beta weighted by " + _betaSymbol;
            _status.Text = "  " + (_status.Tag as string ?? "") + beta;
        }

        private void FillMenu(ContextMenuStrip menu)
        {
            _miClose = ListsUi.AddItem(menu, "Close Position", () =>
            {
                var item = SelectedItem;
                var handler = OnClosePosition;
                if (item != null && item.Spread.Legs.Count > 0 && handler != null)
                    handler(this, new RealPositionEventArgs(new RealPositionSpread(item.Spread), ModifierKeys));
            });
            _miRoll = ListsUi.AddItem(menu, "Roll Position", () =>
            {
                var item = SelectedItem;
                var handler = OnRollPosition;
                if (item != null && item.Spread.Legs.Count > 0 && handler != null)
                    handler(this, new RollPositionEventArgs(new RealPositionSpread(item.Spread), null, ModifierKeys));
            });
            _miExercise = ListsUi.AddItem(menu, "Exercise Options", () =>
            {
                var item = SelectedItem;
                var handler = OnExercisePosition;
                if (item == null || handler == null)
                    return;
                var spread = ExercisableLegs(item.Spread);
                if (spread.Legs.Count > 0)
                    handler(this, new SpreadClickEventArgs(spread, ModifierKeys, false));
            });
            menu.Items.Add(new ToolStripSeparator());
            _miLoad = ListsUi.AddItem(menu, "Load Chain", () => RaiseSpreadClick(OnLoadChain, SelectedItem));
            _miAnalyze = ListsUi.AddItem(menu, "Analyze", () => RaiseSpreadClick(AnalyzeSpread, SelectedItem));
            menu.Items.Add(new ToolStripSeparator());
            ListsUi.AddItem(menu, "Expand All", () => { _collapsed.Clear(); ShowRows(); });
            ListsUi.AddItem(menu, "Collapse All", () => { _collapsed.UnionWith(_groups.Select(GroupKey)); ShowRows(); });
            menu.Opening += (s, e) =>
            {
                var item = SelectedItem;
                bool has = item != null && item.Spread.Legs.Count > 0;
                _miClose.Enabled = _miRoll.Enabled = has && _connected;
                _miExercise.Enabled = has && _connected && ExercisableLegs(item.Spread).Legs.Count > 0;
                _miLoad.Enabled = _miAnalyze.Enabled = has;
            };
        }

        /// <summary>The long option legs of a position (what can be exercised).</summary>
        private static RealPositionSpread ExercisableLegs(RealPositionSpread spread)
        {
            var copy = new RealPositionSpread(spread);
            copy.Legs.RemoveAll(l => !InstrumentHelper.IsOption(l.DataRow) || l.Ratio <= 0);
            copy.Name = SpreadHelper.GetSpreadName(copy);
            copy.Side = SpreadHelper.GetSpreadSide(copy);
            return copy;
        }

        private void RaiseSpreadClick(SpreadClickEventHandler handler, PositionItem item)
        {
            if (item != null && item.Spread.Legs.Count > 0 && handler != null)
                handler(this, new SpreadClickEventArgs(new RealPositionSpread(item.Spread), ModifierKeys, false));
        }

        private void ShowRows()
        {
            CalculatorColumns.EnsureColumns(_grid, _groupValues, _legValues);
            var selected = SelectedItem;
            string selectedKey = selected == null ? null : GroupKey(selected) + "|" + selected.Symbol;
            _grid.Rows.Clear();
            _rowOf.Clear();
            var c = CultureInfo.CurrentCulture;
            foreach (var g in ShownGroups)
            {
                bool expanded = !_collapsed.Contains(GroupKey(g));
                var row = _grid.Rows[_grid.Rows.Add()];
                row.Tag = g;
                _rowOf[g.Spread] = row;
                row.DefaultCellStyle.Font = _bold ?? (_bold = new Font(_grid.Font, FontStyle.Bold));
                row.Cells["Expand"].Value = expanded ? "\u2212" : "+";
                row.Cells["Position"].Value = (g.Underlying + " " + g.Spread.Name).Trim();
                row.Cells["Account"].Value = g.Account;
                row.Cells["Qty"].Value = "";
                row.Cells["Cost"].Value = g.Spread.TradeCost.ToString("N2", c);
                _groupValues.Fill(row, g.Spread);
                if (!expanded)
                    continue;
                foreach (var leg in g.Legs)
                {
                    var legRow = _grid.Rows[_grid.Rows.Add()];
                    legRow.Tag = leg;
                    _rowOf[leg.Spread] = legRow;
                    legRow.Cells["Position"].Value = "    " + (leg.Spread.Legs.Count > 0 ? SpreadHelper.GetLegDescription(leg.Spread.Legs[0]) : leg.Symbol + " (not loaded)");
                    legRow.Cells["Account"].Value = leg.Account;
                    legRow.Cells["Qty"].Value = leg.Quantity.ToString(c);
                    legRow.Cells["AvgPrice"].Value = leg.AvgPrice.ToString("0.00##", c);
                    legRow.Cells["Cost"].Value = leg.Spread.TradeCost.ToString("N2", c);
                    _legValues.Fill(legRow, leg.Spread);
                }
            }
            if (selectedKey != null)
            {
                foreach (DataGridViewRow row in _grid.Rows)
                {
                    var item = (PositionItem)row.Tag;
                    if (GroupKey(item) + "|" + item.Symbol == selectedKey)
                    {
                        _grid.CurrentCell = row.Cells["Position"];
                        break;
                    }
                }
            }
        }

        private void ShowValues(ISpread spread)
        {
            DataGridViewRow row;
            if (!_rowOf.TryGetValue(spread, out row) || row.DataGridView == null)
                return;
            (((PositionItem)row.Tag).Legs != null ? _groupValues : _legValues).Fill(row, spread);
        }

        #endregion
    }
}
