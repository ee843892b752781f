// Stand-in for the control library's theoretical positions list: spreads with their legs and calculator values, selection, hiding, quantity edits and an XML file.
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

namespace PTAControls.Controls
{
    /// <summary>
    /// The theoretical positions: one row per spread (show check, name, side, quantity, the spread calculator's
    /// values) followed by its legs (the leg calculator's values, the quantity held in the real positions).
    /// The rows' state is kept in the Positions table (Id, Underlying, Description, Quantity, Visible, Selected);
    /// its column changes and row removals raise PositionListDataChanged.
    /// </summary>
    public class PositionListControl : UserControl
    {
        private class Entry
        {
            public int Id;
            public ISpread Spread;
            public int[] UnitRatios;
            public DataRow Row;
            public bool Expanded = true;
            public List<ISpread> LegSpreads = new List<ISpread>();
            /// <summary>Legs read from a file whose instruments are not loaded yet (symbol, ratio).</summary>
            public List<KeyValuePair<string, int>> Pending;
            public XElement Saved;
        }

        private readonly DataTable _table = new DataTable("Positions");
        private readonly List<Entry> _entries = new List<Entry>();
        private readonly DataGridView _grid;
        private readonly ContextMenuStrip _menu;
        private readonly GridLayout _layout;
        private readonly CalculatorColumns _spreadValues;
        private readonly CalculatorColumns _legValues;
        private readonly Dictionary<ISpread, DataGridViewRow> _rowOf = new Dictionary<ISpread, DataGridViewRow>();
        private ToolStripMenuItem _miSend, _miClose, _miRoll;
        private IInstrumentsDataSet _instruments;
        private OXDataSet _oxSet;
        private ShowPositionsType _showPositions = ShowPositionsType.All;
        private string _underlier;
        private int _nextId = 1;
        private bool _building;
        private bool _suspendEvents;
        private bool _connected;
        private Font _bold;

        public PositionListControl()
        {
            _table.Columns.Add("Id", typeof(int));
            _table.Columns.Add("Underlying", typeof(string));
            _table.Columns.Add("Description", typeof(string));
            _table.Columns.Add("Quantity", typeof(int));
            _table.Columns.Add("Visible", typeof(bool));
            _table.Columns.Add("Selected", typeof(bool));
            _table.PrimaryKey = new[] { _table.Columns["Id"] };
            _table.ColumnChanged += (s, e) => RaiseDataChanged(e);

            _grid = ListsUi.NewGrid();
            ListsUi.AddText(_grid, "Expand", "", 18);
            _grid.Columns.Add(new DataGridViewCheckBoxColumn { Name = "Show", HeaderText = "Show", Width = 40, ReadOnly = true, SortMode = DataGridViewColumnSortMode.NotSortable });
            ListsUi.AddText(_grid, "Position", "Position", 260);
            ListsUi.AddText(_grid, "Side", "Side", 45);
            ListsUi.AddText(_grid, "Qty", "Qty", 45, false).DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
            ListsUi.AddText(_grid, "Held", "Held", 45).DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
            _grid.CellContentClick += (s, e) =>
            {
                var entry = e.RowIndex >= 0 && e.ColumnIndex == _grid.Columns["Show"].Index ? _grid.Rows[e.RowIndex].Tag as Entry : null;
                if (entry != null)
                    BeginInvokeSafe(() => SetVisible(new[] { entry }, !(bool)entry.Row["Visible"]));
            };
            _grid.CellValueChanged += Grid_CellValueChanged;
            _grid.CellPainting += (s, e) =>
            {
                // Leg rows have no show check box.
                if (e.RowIndex >= 0 && e.ColumnIndex == _grid.Columns["Show"].Index && !(_grid.Rows[e.RowIndex].Tag is Entry))
                {
                    e.PaintBackground(e.CellBounds, false);
                    e.Handled = true;
                }
            };
            _grid.CellClick += (s, e) =>
            {
                if (e.RowIndex >= 0 && e.ColumnIndex == _grid.Columns["Expand"].Index)
                {
                    var entry = _grid.Rows[e.RowIndex].Tag as Entry;
                    if (entry != null)
                    {
                        entry.Expanded = !entry.Expanded;
                        Rebuild();
                    }
                }
            };
            _grid.SelectionChanged += (s, e) => SyncSelectionFromGrid();
            _grid.KeyDown += (s, e) =>
            {
                if (e.KeyCode == Keys.Delete && !_grid.IsCurrentCellInEditMode)
                    RemoveSpreads(SelectedEntries().Select(x => x.Spread).ToList());
            };

            _menu = new ContextMenuStrip();
            _miSend = ListsUi.AddItem(_menu, "Send Order", () => RaiseForCurrent(() => OnSendOrder, (h, s) => h(this, new SpreadClickEventArgs(s, ModifierKeys, false))));
            _miClose = ListsUi.AddItem(_menu, "Close Position", () => RaiseForCurrent(() => OnClosePosition, (h, s) => h(this, new RealPositionEventArgs(s, ModifierKeys))));
            _miRoll = ListsUi.AddItem(_menu, "Roll Position", () => RaiseForCurrent(() => OnRollPosition, (h, s) => h(this, new RollPositionEventArgs(s, null, ModifierKeys))));
            _menu.Items.Add(new ToolStripSeparator());
            ListsUi.AddItem(_menu, "Show", () => SetVisible(SelectedEntries(), true));
            ListsUi.AddItem(_menu, "Hide", () => SetVisible(SelectedEntries(), false));
            ListsUi.AddItem(_menu, "Show All", () => SetVisible(FilteredEntries(), true));
            ListsUi.AddItem(_menu, "Hide All", () => SetVisible(FilteredEntries(), false));
            _menu.Items.Add(new ToolStripSeparator());
            ListsUi.AddItem(_menu, "Expand All", () => Expand(true));
            ListsUi.AddItem(_menu, "Collapse All", () => Expand(false));
            _menu.Items.Add(new ToolStripSeparator());
            ListsUi.AddItem(_menu, "Remove", () => RemoveSpreads(SelectedEntries().Select(x => x.Spread).ToList()));
            ListsUi.AddItem(_menu, "Remove All", () => RemoveSpreads(FilteredEntries().Select(x => x.Spread).ToList()));
            _menu.Opening += (s, e) =>
            {
                bool one = CurrentEntry() != null;
                _miSend.Enabled = _miClose.Enabled = _miRoll.Enabled = one && _connected;
            };
            _grid.ContextMenuStrip = _menu;
            ListsUi.SelectRowOnRightClick(_grid);
            Controls.Add(_grid);

            _layout = new GridLayout(_grid);
            _layout.CaptureDefault();
            _spreadValues = new CalculatorColumns(this);
            _legValues = new CalculatorColumns(this);
            _spreadValues.ValuesChanged += ShowValues;
            _legValues.ValuesChanged += ShowValues;
        }

        #region Events and properties

        /// <summary>A column of the Positions table changed (quantity, visibility, selection) or a row was removed
        /// (then Column is null).</summary>
        public event DataColumnChangeEventHandler PositionListDataChanged;
        public event SpreadClickEventHandler OnSendOrder;
        public event RealPositionEventHandler OnClosePosition;
        public event RollPositionEventHandler OnRollPosition;

        /// <summary>The spread builder of the loaded chain (created by Initialize).</summary>
        public ISpreadBuilder SpreadBuilder { get; private set; }

        public MarketDataSpreadCalculator SpreadDataCalculator
        {
            get { return _spreadValues.Calculator; }
            set { SetCalculator(_spreadValues, value, e => new[] { e.Spread }); }
        }

        public MarketDataSpreadCalculator LegDataCalculator
        {
            get { return _legValues.Calculator; }
            set { SetCalculator(_legValues, value, e => e.LegSpreads); }
        }

        public IntPtr AppWindowHandle { get; set; }

        /// <summary>Loads the instrument of a symbol read from a positions file that the instruments set lacks (null:
        /// such positions wait until their instruments are loaded).</summary>
        public Func<string, IInstrument> InstrumentResolver { get; set; }

        /// <summary>All the spreads or only those on the underlier (SetUnderlier).</summary>
        public ShowPositionsType ShowPositions
        {
            get { return _showPositions; }
            set
            {
                if (_showPositions == value)
                    return;
                _showPositions = value;
                Rebuild();
            }
        }

        public bool UseMidPrice { get; private set; }

        #endregion

        #region Public methods

        public void Initialize(IInstrumentsDataSet instruments, OXDataSet oxDataSet)
        {
            if (_instruments != null && _instruments.Instruments != null)
                _instruments.Instruments.InstrumentAdded -= Instruments_InstrumentAdded;
            _instruments = instruments;
            if (_instruments != null && _instruments.Instruments != null)
                _instruments.Instruments.InstrumentAdded += Instruments_InstrumentAdded;
            SpreadBuilder = new SpreadBuilder(instruments);
            _oxSet = oxDataSet;
            if (_oxSet != null)
            {
                _oxSet.RealPositions.RowChanged += (s, e) => ListsUi.OnUi(this, ShowHeld);
                _oxSet.RealPositions.RowDeleted += (s, e) => ListsUi.OnUi(this, ShowHeld);
            }
        }

        /// <summary>Limits the list to the spreads on this underlying while ShowPositions is SymbolOnly.</summary>
        public void SetUnderlier(string symbol)
        {
            _underlier = symbol;
            Rebuild();
        }

        public void SetUseMidPrice(bool useMid)
        {
            UseMidPrice = useMid;
            _spreadValues.SetUseMidPoint(useMid);
            _legValues.SetUseMidPoint(useMid);
        }

        public void SetConnected(bool connected, string user, bool isMock)
        {
            _connected = connected;
        }

        /// <summary>Adds a copy of the spread as a new row, which becomes the only selected one.</summary>
        public void SetSpread(ISpread spread)
        {
            if (spread == null || spread.Legs.Count == 0)
                return;
            var copy = CopyOf(spread);
            if (string.IsNullOrEmpty(copy.Name))
                copy.Name = SpreadHelper.GetSpreadName(copy);
            _suspendEvents = true;
            try
            {
                foreach (var e in _entries.Where(x => x.Row != null))
                    e.Row["Selected"] = false;
                AddEntry(copy, true, true, true);
            }
            finally
            {
                _suspendEvents = false;
            }
            Rebuild();
            _spreadValues.Refresh();
            _legValues.Refresh();
        }

        /// <summary>The spreads of the rows that are shown (filter), not hidden, and selected.</summary>
        public ISpread[] GetSelectedVisibleSpreads()
        {
            return FilteredEntries().Where(e => (bool)e.Row["Visible"] && (bool)e.Row["Selected"]).Select(e => e.Spread).ToArray();
        }

        /// <summary>Every spread in the list (also those the filter leaves out).</summary>
        public ISpread[] GetSpreads()
        {
            return _entries.Where(e => e.Spread != null).Select(e => e.Spread).ToArray();
        }

        /// <summary>Sets the number of units of the spread (its unit ratios times quantity).</summary>
        public void SetQuantity(ISpread spread, int quantity)
        {
            var entry = _entries.FirstOrDefault(e => e.Spread == spread);
            if (entry == null || quantity <= 0)
                return;
            for (int i = 0; i < entry.Spread.Legs.Count; i++)
                entry.Spread.Legs[i].Ratio = entry.UnitRatios[i] * quantity;
            entry.Row["Description"] = SpreadHelper.GetDescription(entry.Spread);
            entry.Row["Quantity"] = quantity;
            _spreadValues.Refresh();
            _legValues.Refresh();
            Rebuild();
        }

        public void RemoveSpreads(IList<ISpread> spreads)
        {
            var gone = _entries.Where(e => e.Spread != null && spreads.Contains(e.Spread)).ToList();
            if (gone.Count == 0)
                return;
            foreach (var e in gone)
            {
                _entries.Remove(e);
                _spreadValues.Remove(e.Spread);
                foreach (var ls in e.LegSpreads)
                    _legValues.Remove(ls);
                var row = e.Row;
                _table.Rows.Remove(row);
                RaiseDataChanged(new DataColumnChangeEventArgs(row, null, null));
            }
            Rebuild();
        }

        /// <summary>Writes every position (also those whose instruments are not loaded) to an XML file.</summary>
        public void SavePositions(string file)
        {
            var root = new XElement("TheoreticalPositions", new XAttribute("ShowPositions", _showPositions));
            foreach (var e in _entries)
            {
                if (e.Spread == null)
                {
                    root.Add(new XElement(e.Saved));
                    continue;
                }
                root.Add(new XElement("Position",
                    new XAttribute("Name", e.Spread.Name ?? ""),
                    new XAttribute("Side", e.Spread.Side),
                    new XAttribute("Visible", e.Row["Visible"]),
                    new XAttribute("Selected", e.Row["Selected"]),
                    new XAttribute("Expanded", e.Expanded),
                    e.Spread.Legs.Select(l => new XElement("Leg", new XAttribute("Symbol", l.DataRow.Symbol.Value),
                        new XAttribute("Ratio", l.Ratio.ToString(CultureInfo.InvariantCulture))))));
            }
            string dir = Path.GetDirectoryName(file);
            if (!string.IsNullOrEmpty(dir))
                Directory.CreateDirectory(dir);
            root.Save(file);
        }

        /// <summary>Replaces the list with the positions of the file; positions whose instruments are not loaded
        /// appear when they are.</summary>
        public void ReadPositions(string file)
        {
            var root = XElement.Load(file);
            bool had = _entries.Count > 0;
            _suspendEvents = true;
            try
            {
                RemoveSpreads(GetSpreads());
            }
            finally
            {
                _suspendEvents = false;
            }
            _entries.Clear();
            _table.Rows.Clear();
            ShowPositionsType show;
            if (Enum.TryParse(ListsXml.Str(root, "ShowPositions"), out show))
                _showPositions = show;
            foreach (var p in root.Elements("Position"))
            {
                var entry = new Entry { Saved = p, Pending = new List<KeyValuePair<string, int>>() };
                foreach (var l in p.Elements("Leg"))
                    entry.Pending.Add(new KeyValuePair<string, int>(ListsXml.Str(l, "Symbol"), ListsXml.Int(l, "Ratio", 0)));
                _entries.Add(entry);
            }
            ResolvePending();
            Rebuild();
            var first = _entries.FirstOrDefault(e => e.Row != null);
            if (had || first != null)
                RaiseDataChanged(new DataColumnChangeEventArgs(first == null ? null : first.Row, null, null));
            _spreadValues.Refresh();
            _legValues.Refresh();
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

        #endregion

        #region Entries

        private Entry AddEntry(ISpread spread, bool visible, bool selected, bool expanded, Entry entry = null)
        {
            entry = entry ?? new Entry();
            entry.Id = _nextId++;
            entry.Spread = spread;
            entry.Expanded = expanded;
            int qty = Math.Max(1, SpreadHelper.Qty(spread));
            entry.UnitRatios = spread.Legs.Select(l => l.Ratio / qty).ToArray();
            foreach (var leg in spread.Legs)
            {
                var ls = new Spread { Name = spread.Name };
                ls.Legs.Add(leg);
                entry.LegSpreads.Add(ls);
            }
            entry.Row = _table.Rows.Add(entry.Id, UnderlyingOf(spread), SpreadHelper.GetDescription(spread), qty, visible, selected);
            if (!_entries.Contains(entry))
                _entries.Add(entry);
            _spreadValues.Add(spread);
            foreach (var ls in entry.LegSpreads)
                _legValues.Add(ls);
            return entry;
        }

        private void ResolvePending()
        {
            if (_instruments == null || _instruments.Instruments == null)
                return;
            foreach (var entry in _entries.Where(e => e.Spread == null).ToList())
            {
                var legs = entry.Pending.Select(p => new { Inst = _instruments.Instruments.BySymbol(p.Key) ?? Resolve(p.Key), p.Value }).ToList();
                if (legs.Count == 0 || legs.Any(l => l.Inst == null))
                    continue;
                var spread = new Spread { Name = ListsXml.Str(entry.Saved, "Name") };
                Side side;
                if (Enum.TryParse(ListsXml.Str(entry.Saved, "Side"), out side))
                    spread.Side = side;
                spread.Legs.AddRange(legs.Select(l => new Spread.Leg(l.Inst, l.Value)));
                _suspendEvents = true;
                AddEntry(spread, ListsXml.Bool(entry.Saved, "Visible", true), ListsXml.Bool(entry.Saved, "Selected", false),
                    ListsXml.Bool(entry.Saved, "Expanded", true), entry);
                _suspendEvents = false;
                entry.Pending = null;
            }
        }

        private IInstrument Resolve(string symbol)
        {
            var resolver = InstrumentResolver;
            return resolver == null ? null : resolver(symbol);
        }

        private void Instruments_InstrumentAdded(object sender, InstrumentFieldChangedEventArgs e)
        {
            if (!_entries.Any(x => x.Spread == null))
                return;
            ListsUi.OnUi(this, () =>
            {
                int before = _entries.Count(x => x.Spread != null);
                ResolvePending();
                if (_entries.Count(x => x.Spread != null) != before)
                {
                    Rebuild();
                    _spreadValues.Refresh();
                    _legValues.Refresh();
                    RaiseDataChanged(new DataColumnChangeEventArgs(_entries.Last(x => x.Spread != null).Row, _table.Columns["Visible"], true));
                }
            });
        }

        private static string UnderlyingOf(ISpread spread)
        {
            var u = spread.GetUnderlying();
            if (u != null)
                return u.Symbol.Value;
            var inst = spread.Legs.Select(l => l.DataRow).FirstOrDefault(i => i != null);
            if (inst == null)
                return "";
            return InstrumentHelper.IsOption(inst) && !string.IsNullOrEmpty(inst.UnderlyingSymbol.Value) ? inst.UnderlyingSymbol.Value : inst.Symbol.Value;
        }

        private IEnumerable<Entry> FilteredEntries()
        {
            return _entries.Where(e => e.Spread != null && (_showPositions != ShowPositionsType.SymbolOnly
                || string.IsNullOrEmpty(_underlier)
                || string.Equals((string)e.Row["Underlying"], _underlier, StringComparison.OrdinalIgnoreCase)));
        }

        private List<Entry> SelectedEntries()
        {
            return _grid.SelectedRows.Cast<DataGridViewRow>().Select(EntryOf).Where(e => e != null).Distinct().ToList();
        }

        private Entry EntryOf(DataGridViewRow row)
        {
            var entry = row.Tag as Entry;
            if (entry != null)
                return entry;
            var ls = row.Tag as ISpread;
            return ls == null ? null : _entries.FirstOrDefault(e => e.LegSpreads.Contains(ls));
        }

        private Entry CurrentEntry()
        {
            return _grid.CurrentRow == null ? null : EntryOf(_grid.CurrentRow);
        }

        private void SetVisible(IEnumerable<Entry> entries, bool visible)
        {
            SetRows(entries.ToList(), "Visible", e => visible);
            Rebuild();
        }

        private void Expand(bool expanded)
        {
            foreach (var e in _entries)
                e.Expanded = expanded;
            Rebuild();
        }

        /// <summary>Sets a column of several rows, raising PositionListDataChanged once at the end.</summary>
        private void SetRows(IEnumerable<Entry> entries, string column, Func<Entry, bool> value)
        {
            DataColumnChangeEventArgs last = null;
            _suspendEvents = true;
            try
            {
                foreach (var e in entries.Where(x => x.Row != null))
                {
                    bool v = value(e);
                    if ((bool)e.Row[column] == v)
                        continue;
                    e.Row[column] = v;
                    last = new DataColumnChangeEventArgs(e.Row, _table.Columns[column], v);
                }
            }
            finally
            {
                _suspendEvents = false;
            }
            if (last != null)
                RaiseDataChanged(last);
        }

        private void RaiseDataChanged(DataColumnChangeEventArgs e)
        {
            var handler = PositionListDataChanged;
            if (!_suspendEvents && handler != null)
                handler(this, e);
        }

        /// <summary>Raises a row menu event with a copy of the current row's spread.</summary>
        private void RaiseForCurrent<T>(Func<T> handlerOf, Action<T, ISpread> raise) where T : class
        {
            var entry = CurrentEntry();
            if (entry == null)
                return;
            var handler = handlerOf();
            if (handler != null)
                raise(handler, CopyOf(entry.Spread));
        }

        /// <summary>A copy of the same type: a real position keeps its account and cost.</summary>
        private static Spread CopyOf(ISpread spread)
        {
            return spread is RealPositionSpread ? new RealPositionSpread(spread) : new Spread(spread);
        }

        private void SetCalculator(CalculatorColumns values, MarketDataSpreadCalculator calc, Func<Entry, IEnumerable<ISpread>> spreadsOf)
        {
            values.Calculator = calc;
            foreach (var e in _entries.Where(x => x.Spread != null))
                foreach (var s in spreadsOf(e))
                    values.Add(s);
            Rebuild();
            values.Refresh();
        }

        #endregion

        #region Grid

        private void Rebuild()
        {
            CalculatorColumns.EnsureColumns(_grid, _spreadValues, _legValues);
            _building = true;
            try
            {
                _grid.Rows.Clear();
                _rowOf.Clear();
                foreach (var e in FilteredEntries())
                {
                    var row = _grid.Rows[_grid.Rows.Add()];
                    row.Tag = e;
                    _rowOf[e.Spread] = row;
                    bool visible = (bool)e.Row["Visible"];
                    row.Cells["Expand"].Value = e.Expanded ? "\u2212" : "+";
                    row.Cells["Show"].Value = visible;
                    row.Cells["Position"].Value = string.Format("{0} {1}", e.Row["Underlying"], e.Spread.Name).Trim();
                    row.Cells["Side"].Value = SpreadHelper.GetSpreadSide(e.Spread).ToString();
                    row.Cells["Qty"].Value = e.Row["Quantity"];
                    row.Cells["Held"].ReadOnly = true;
                    row.DefaultCellStyle.Font = _bold ?? (_bold = new Font(_grid.Font, FontStyle.Bold));
                    if (!visible)
                        row.DefaultCellStyle.ForeColor = Color.Gray;
                    _spreadValues.Fill(row, e.Spread);
                    if (e.Expanded)
                    {
                        foreach (var ls in e.LegSpreads)
                        {
                            var legRow = _grid.Rows[_grid.Rows.Add()];
                            legRow.Tag = ls;
                            _rowOf[ls] = legRow;
                            legRow.ReadOnly = true;
                            legRow.Cells["Position"].Value = "    " + SpreadHelper.GetLegDescription(ls.Legs[0]);
                            legRow.Cells["Side"].Value = ls.Legs[0].Ratio > 0 ? "Buy" : "Sell";
                            legRow.Cells["Qty"].Value = ls.Legs[0].Ratio;
                            if (!visible)
                                legRow.DefaultCellStyle.ForeColor = Color.Gray;
                            _legValues.Fill(legRow, ls);
                        }
                    }
                }
                var selected = FilteredEntries().Where(x => (bool)x.Row["Selected"]).Select(x => _rowOf[x.Spread]).ToList();
                if (selected.Count > 0)
                    _grid.CurrentCell = selected[0].Cells["Position"];
                _grid.ClearSelection();
                foreach (var row in selected)
                    row.Selected = true;
                ShowHeld();
            }
            finally
            {
                _building = false;
            }
        }

        private void ShowValues(ISpread spread)
        {
            DataGridViewRow row;
            if (!_rowOf.TryGetValue(spread, out row) || row.DataGridView == null)
                return;
            (row.Tag is Entry ? _spreadValues : _legValues).Fill(row, spread);
        }

        private void ShowHeld()
        {
            foreach (var pair in _rowOf.Where(p => !(p.Value.Tag is Entry)))
            {
                string symbol = pair.Key.Legs[0].DataRow.Symbol.Value;
                int held = _oxSet == null ? 0 : _oxSet.RealPositions
                    .Where(r => r.RowState != DataRowState.Deleted && r.RowState != DataRowState.Detached
                        && string.Equals(r.RP_Symbol, symbol, StringComparison.OrdinalIgnoreCase))
                    .Sum(r => r.RP_Quantity);
                pair.Value.Cells["Held"].Value = held == 0 ? "" : held.ToString(CultureInfo.CurrentCulture);
            }
        }

        private void SyncSelectionFromGrid()
        {
            if (_building)
                return;
            var selected = new HashSet<Entry>(SelectedEntries());
            SetRows(FilteredEntries(), "Selected", e => selected.Contains(e));
        }

        private void Grid_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            if (_building || e.RowIndex < 0)
                return;
            var row = _grid.Rows[e.RowIndex];
            var entry = row.Tag as Entry;
            if (entry == null)
                return;
            if (_grid.Columns[e.ColumnIndex].Name == "Qty")
            {
                int qty;
                if (int.TryParse(Convert.ToString(row.Cells[e.ColumnIndex].Value), NumberStyles.Integer, CultureInfo.CurrentCulture, out qty) && qty > 0)
                    BeginInvokeSafe(() => SetQuantity(entry.Spread, qty));
                else
                    BeginInvokeSafe(Rebuild);
            }
        }

        /// <summary>Rebuilding the rows inside a grid event is not allowed, so it runs right after.</summary>
        private void BeginInvokeSafe(Action action)
        {
            if (IsHandleCreated)
                BeginInvoke(action);
            else
                action();
        }

        #endregion
    }
}
