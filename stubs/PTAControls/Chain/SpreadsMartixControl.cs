// Stand-in for the control library's spread matrix: the chain's spreads by expiration and strike with their indicator values, clicks and menus.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;
using AnalyzerInterface;
using MarketDataEngine;
using OXDoc;

namespace PTAControls
{
    /// <summary>
    /// A grid of the spreads handed to SetSpreads: one title row per expiration (date, days left, average volatility and
    /// the one standard deviation range), then one row per key strike. Spreads of calls sit left of the strike column,
    /// spreads of puts right of it; spreads mixing both (or with the underlying) sit right of it. Each side has one
    /// column per indicator of the data calculator, filled from its SpreadTick. A left click on a bid cell sells the
    /// spread, on an ask cell buys it, elsewhere gives Side.Undefined; the click action and Ctrl pick what the click does.
    /// </summary>
    public class SpreadsMartixControl : UserControl
    {
        private class RowInfo
        {
            public bool IsTitle;
            public DateTime Expiration;
            public double Strike;
            public string StrikeText;
            public ISpread Left;
            public ISpread Right;
        }

        private class ColInfo
        {
            public string Field;
            public bool Right;
        }

        private class ColLayout
        {
            public bool Visible = true;
            public int Width;
        }

        private readonly DataGridView _grid = new DataGridView();
        private readonly List<RowInfo> _rows = new List<RowInfo>();
        private readonly Dictionary<ISpread, int> _rowOf = new Dictionary<ISpread, int>();
        private readonly Dictionary<ISpread, Dictionary<string, NVP>> _values = new Dictionary<ISpread, Dictionary<string, NVP>>();
        private readonly Dictionary<string, ColLayout> _layout = new Dictionary<string, ColLayout>(StringComparer.OrdinalIgnoreCase);
        private readonly HashSet<string> _held = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        private List<ISpread> _spreads = new List<ISpread>();
        private MarketDataSpreadCalculator _calculator;
        private IInstrumentsDataSet _instruments;
        private IVolatilityAverageProvider _volatility;
        private IUnderlyingProbabilityProvider _probability;
        private string _emptyText = "";
        private bool _twoSided;
        private DateTime _titlesUpdated;

        public SpreadsMartixControl()
        {
            PositionsProvider = new PositionsProvider(null);
            PositionsProvider.PositionsChanged += (s, e) => RunOnUi(UpdateHeld);
            _grid.Dock = DockStyle.Fill;
            _grid.ReadOnly = true;
            _grid.AllowUserToAddRows = _grid.AllowUserToDeleteRows = _grid.AllowUserToResizeRows = false;
            _grid.AllowUserToOrderColumns = true;
            _grid.RowHeadersVisible = false;
            _grid.SelectionMode = DataGridViewSelectionMode.CellSelect;
            _grid.MultiSelect = false;
            _grid.BackgroundColor = SystemColors.Window;
            _grid.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            _grid.CellMouseClick += Grid_CellMouseClick;
            _grid.CellFormatting += Grid_CellFormatting;
            _grid.RowPostPaint += Grid_RowPostPaint;
            _grid.Paint += Grid_Paint;
            _grid.ColumnWidthChanged += (s, e) => KeepLayout(e.Column);
            Controls.Add(_grid);
            OptionsEngine.PricingChanged += OptionsEngine_PricingChanged;
        }

        public event SpreadClickEventHandler SpreadClick;
        public event SpreadClickEventHandler SendOrder;
        public event RealPositionEventHandler ClosePosition;
        public event RollPositionEventHandler RollPosition;
        public event EventHandler ShowTitleRowProperties;

        /// <summary>What a plain left click does; Ctrl-click does the other one (reported as ModifierKeys Control for
        /// sending to the order bar, None for analyzing).</summary>
        public ClickAction LeftClickAction { get; set; }

        /// <summary>The spread type shown (the Name of the spreads set).</summary>
        public string SpreadName { get; set; }

        /// <summary>The held positions, limited to the accounts set on it; held spreads are highlighted.</summary>
        public PositionsProvider PositionsProvider { get; private set; }

        /// <summary>The order bar's spread; its cells are shown in bold.</summary>
        public ISpreadProvider SelectedSpreadProvider { get; set; }

        public IntPtr AppWindowHandle { get; set; }

        /// <summary>The grid that shows the matrix.</summary>
        public DataGridView Grid
        {
            get { return _grid; }
        }

        /// <summary>The spreads shown (in SetSpreads order).</summary>
        public IList<ISpread> Spreads
        {
            get { return _spreads.AsReadOnly(); }
        }

        /// <summary>The calculator whose handlers give the columns and whose SpreadTick fills the cells.</summary>
        public MarketDataSpreadCalculator DataCalculator
        {
            get { return _calculator; }
            set
            {
                if (_calculator != null)
                {
                    _calculator.SpreadTick -= Calculator_SpreadTick;
                }
                _calculator = value;
                if (_calculator != null)
                {
                    _calculator.SpreadTick += Calculator_SpreadTick;
                }
                Rebuild();
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                OptionsEngine.PricingChanged -= OptionsEngine_PricingChanged;
                if (_calculator != null)
                {
                    _calculator.SpreadTick -= Calculator_SpreadTick;
                }
            }
            base.Dispose(disposing);
        }

        public void Initialize(IInstrumentsDataSet instruments, IVolatilityAverageProvider volatility,
            IUnderlyingProbabilityProvider probability, IPositionInfoProvider positions)
        {
            _instruments = instruments;
            _volatility = volatility;
            _probability = probability;
            PositionsProvider.Source = positions;
            UpdateHeld();
        }

        /// <summary>Shows the spreads (and hands them to the calculator instead of the ones before).</summary>
        public void SetSpreads(IEnumerable<ISpread> spreads)
        {
            var list = spreads.ToList();
            DetachSpreads();
            _spreads = list;
            _emptyText = "";
            SpreadName = list.Select(s => s.Name).FirstOrDefault();
            if (_calculator != null)
            {
                foreach (var s in list)
                {
                    _calculator.AddSpread(s);
                }
            }
            UpdateHeld();
            Rebuild();
            if (_calculator != null)
            {
                _calculator.Refresh(false);
            }
        }

        /// <summary>Removes every spread (from the calculator too).</summary>
        public void Clear()
        {
            DetachSpreads();
            _spreads = new List<ISpread>();
            Rebuild();
        }

        /// <summary>The text shown while the matrix is empty (e.g. why no spread was built).</summary>
        public void SetEmptyText(string text)
        {
            _emptyText = text ?? "";
            _grid.Invalidate();
        }

        private void DetachSpreads()
        {
            if (_calculator != null)
            {
                _calculator.RemoveAllSpreads();
            }
            _values.Clear();
        }

        // ---------------------------------------------------------------------------------------------------------
        #region Grid building

        private IEnumerable<HandlerBase> Handlers
        {
            get { return _calculator == null || _calculator.Handlers == null ? Enumerable.Empty<HandlerBase>() : _calculator.Handlers; }
        }

        private static DateTime ExpirationOf(ISpread s)
        {
            var cs = s as ChainSpread;
            if (cs != null)
            {
                return cs.Expiration;
            }
            var opts = s.Legs.Where(l => InstrumentHelper.IsOption(l.DataRow)).ToList();
            return opts.Count == 0 ? DateTime.MinValue : opts.Min(l => l.DataRow.Expiration.Value.Date);
        }

        private static double StrikeOf(ISpread s)
        {
            var cs = s as ChainSpread;
            if (cs != null)
            {
                return cs.KeyStrike;
            }
            var opt = s.Legs.FirstOrDefault(l => InstrumentHelper.IsOption(l.DataRow));
            return opt == null ? 0 : opt.DataRow.Strike.Value;
        }

        private static OptionType SideOf(ISpread s)
        {
            var cs = s as ChainSpread;
            if (cs != null)
            {
                return cs.OptionSide;
            }
            var types = s.Legs.Select(l => InstrumentHelper.IsOption(l.DataRow) ? l.DataRow.OptType.Value : OptionType.None).Distinct().ToList();
            return types.Count == 1 ? types[0] : OptionType.None;
        }

        private void Rebuild()
        {
            _rows.Clear();
            _rowOf.Clear();
            _twoSided = _spreads.Any(s => SideOf(s) != OptionType.None) && _spreads.All(s => SideOf(s) != OptionType.None);
            foreach (var exp in _spreads.GroupBy(ExpirationOf).OrderBy(g => g.Key))
            {
                _rows.Add(new RowInfo { IsTitle = true, Expiration = exp.Key });
                foreach (var strike in exp.GroupBy(StrikeOf).OrderBy(g => g.Key))
                {
                    var row = new RowInfo { Expiration = exp.Key, Strike = strike.Key };
                    foreach (var s in strike)
                    {
                        bool left = _twoSided && SideOf(s) == OptionType.Call;
                        if (left ? row.Left != null : row.Right != null)
                        {
                            _rows.Add(row);
                            row = new RowInfo { Expiration = exp.Key, Strike = strike.Key };
                        }
                        if (left)
                        {
                            row.Left = s;
                        }
                        else
                        {
                            row.Right = s;
                        }
                    }
                    _rows.Add(row);
                }
            }
            for (int i = 0; i < _rows.Count; i++)
            {
                var r = _rows[i];
                foreach (var s in new[] { r.Left, r.Right }.Where(s => s != null))
                {
                    _rowOf[s] = i;
                }
                if (!r.IsTitle)
                {
                    var cs = (r.Right ?? r.Left) as ChainSpread;
                    r.StrikeText = !_twoSided && cs != null && !string.IsNullOrEmpty(cs.Strikes)
                        ? cs.Strikes : r.Strike.ToString("0.##", Constants.CurrentCulture);
                }
            }

            _grid.SuspendLayout();
            _grid.Rows.Clear();
            _grid.Columns.Clear();
            if (_twoSided)
            {
                AddColumns(false);
            }
            var strikeCol = new DataGridViewTextBoxColumn { Name = "Strike", HeaderText = _twoSided ? "Calls | Strike | Puts" : "Strike", SortMode = DataGridViewColumnSortMode.NotSortable };
            strikeCol.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
            strikeCol.DefaultCellStyle.BackColor = SystemColors.Control;
            strikeCol.DefaultCellStyle.Font = new Font(Font, FontStyle.Bold);
            strikeCol.Width = _twoSided ? 110 : 90;
            _grid.Columns.Add(strikeCol);
            AddColumns(true);
            if (_rows.Count > 0)
            {
                _grid.Rows.Add(_rows.Count);
            }
            for (int i = 0; i < _rows.Count; i++)
            {
                FillRow(i);
            }
            _grid.ResumeLayout();
            UpdateTitles();
            _grid.Invalidate();
        }

        private void AddColumns(bool right)
        {
            foreach (var h in Handlers)
            {
                var col = new DataGridViewTextBoxColumn
                {
                    Name = (right ? "R:" : "L:") + h.FieldName,
                    HeaderText = h.Caption ?? h.FieldName,
                    Tag = new ColInfo { Field = h.FieldName, Right = right },
                    SortMode = DataGridViewColumnSortMode.NotSortable,
                    Width = 62,
                };
                col.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
                ColLayout lay;
                if (_layout.TryGetValue(h.FieldName, out lay))
                {
                    col.Visible = lay.Visible;
                    if (lay.Width > 0)
                    {
                        col.Width = lay.Width;
                    }
                }
                _grid.Columns.Add(col);
            }
        }

        private void FillRow(int index)
        {
            var r = _rows[index];
            var gridRow = _grid.Rows[index];
            if (r.IsTitle)
            {
                gridRow.DefaultCellStyle.BackColor = SystemColors.ControlDark;
                gridRow.DefaultCellStyle.ForeColor = SystemColors.ControlLightLight;
                gridRow.DefaultCellStyle.SelectionBackColor = SystemColors.ControlDark;
                return;
            }
            gridRow.Cells["Strike"].Value = r.StrikeText;
            foreach (DataGridViewColumn col in _grid.Columns)
            {
                var ci = col.Tag as ColInfo;
                if (ci != null)
                {
                    SetCell(gridRow.Cells[col.Index], ci.Right ? r.Right : r.Left, ci.Field);
                }
            }
        }

        private void SetCell(DataGridViewCell cell, ISpread spread, string field)
        {
            Dictionary<string, NVP> vals;
            NVP v;
            if (spread == null || !_values.TryGetValue(spread, out vals) || !vals.TryGetValue(field, out v) || v == null)
            {
                cell.Value = null;
                return;
            }
            cell.Value = v.ToString();
            cell.Style.ForeColor = v.UseForeColor ? v.ForeColor : Color.Empty;
        }

        private void Calculator_SpreadTick(DataTickEventArgs e)
        {
            if (e == null || e.Spread == null)
            {
                return;
            }
            var spread = e.Spread;
            var values = e.Values == null ? new List<NVP>() : e.Values.Where(v => v != null).ToList();
            RunOnUi(() => ApplyTick(spread, values));
        }

        private void ApplyTick(ISpread spread, List<NVP> values)
        {
            int index;
            if (!_rowOf.TryGetValue(spread, out index))
            {
                return;
            }
            Dictionary<string, NVP> vals;
            if (!_values.TryGetValue(spread, out vals))
            {
                vals = new Dictionary<string, NVP>(StringComparer.OrdinalIgnoreCase);
                _values[spread] = vals;
            }
            foreach (var v in values)
            {
                vals[v.Field ?? ""] = v;
            }
            if (index < _grid.Rows.Count)
            {
                FillRow(index);
            }
            if ((DateTime.Now - _titlesUpdated).TotalSeconds >= 2)
            {
                UpdateTitles();
            }
        }

        private void RunOnUi(Action action)
        {
            if (IsDisposed)
            {
                return;
            }
            if (InvokeRequired)
            {
                if (IsHandleCreated)
                {
                    BeginInvoke(action);
                }
                return;
            }
            action();
        }

        #endregion

        // ---------------------------------------------------------------------------------------------------------
        #region Title rows, highlights, empty text

        /// <summary>The title of an expiration's row: date, days left, average volatility and the 1 SD price range.</summary>
        public string GetTitleText(DateTime expiration)
        {
            int days = (int)Math.Ceiling((expiration.Date - DateTime.Today).TotalDays);
            string text = string.Format(CultureInfo.CurrentCulture, "{0:ddd MMM d yyyy}  ({1} days)", expiration, days);
            double endTime = expiration.Date.AddHours(16).ToOADate();
            double vol = double.NaN;
            if (_volatility != null)
            {
                try
                {
                    vol = _volatility.GetAverage(endTime);
                }
                catch (Exception ex)
                {
                    LogHelper.For(this).Error("Average volatility", ex);
                }
            }
            if (double.IsNaN(vol) || vol <= 0)
            {
                return text;
            }
            text += string.Format(CultureInfo.CurrentCulture, "   IV {0:0.0}%", vol * 100);
            double price = UnderlyingPrice(expiration);
            if (_probability != null && price > 0)
            {
                double min, max;
                _probability.GetStockProbabilityPoints(price, endTime, vol, 1, out min, out max);
                if (max > min)
                {
                    text += string.Format(CultureInfo.CurrentCulture, "   1 SD {0:0.00} - {1:0.00}", min, max);
                }
            }
            return text;
        }

        private double UnderlyingPrice(DateTime expiration)
        {
            var u = _spreads.Where(s => ExpirationOf(s) == expiration).Select(s => s.GetUnderlying()).FirstOrDefault(x => x != null);
            if (u == null)
            {
                return 0;
            }
            return u.Last.Value > 0 ? u.Last.Value : (u.Bid.Value > 0 && u.Ask.Value > 0 ? (u.Bid.Value + u.Ask.Value) / 2 : u.Close.Value);
        }

        /// <summary>A pricing change (the average's parameters among them) changes the titles' average at once.</summary>
        private void OptionsEngine_PricingChanged(object sender, EventArgs e)
        {
            RunOnUi(UpdateTitles);
        }

        private void UpdateTitles()
        {
            _titlesUpdated = DateTime.Now;
            foreach (var r in _rows.Where(r => r.IsTitle))
            {
                r.StrikeText = GetTitleText(r.Expiration);
            }
            _grid.Invalidate();
        }

        /// <summary>The rows' texts: a title row's title, else the strike and each cell's text, tab separated.</summary>
        public IList<string> GetRowTexts()
        {
            var list = new List<string>();
            for (int i = 0; i < _rows.Count && i < _grid.Rows.Count; i++)
            {
                list.Add(_rows[i].IsTitle ? _rows[i].StrikeText
                    : string.Join("\t", _grid.Rows[i].Cells.Cast<DataGridViewCell>().Where(c => c.OwningColumn.Visible).Select(c => c.Value as string ?? "")));
            }
            return list;
        }

        private void UpdateHeld()
        {
            _held.Clear();
            foreach (var sym in _spreads.SelectMany(s => s.Legs).Select(l => l.DataRow.Symbol.Value).Distinct(StringComparer.OrdinalIgnoreCase))
            {
                int qty = PositionsProvider.GetQuantity(sym);
                if (qty != 0)
                {
                    _held.Add(sym + (qty > 0 ? "+" : "-"));
                }
            }
            _grid.Invalidate();
        }

        /// <summary>True when every leg of the spread is held in its direction.</summary>
        public bool IsHeld(ISpread s)
        {
            return s != null && s.Legs.Count > 0 && s.Legs.All(l => _held.Contains(l.DataRow.Symbol.Value + (l.Ratio > 0 ? "+" : "-")));
        }

        private static bool SameLegs(ISpread a, ISpread b)
        {
            if (a == null || b == null || a.Legs.Count != b.Legs.Count || a.Legs.Count == 0)
            {
                return false;
            }
            var ua = a.AsSingle();
            var ub = b.AsSingle();
            Func<ISpread, int, string> key = (s, sign) => string.Join(",", s.Legs.Select(l => l.DataRow.Symbol.Value + ":" + l.Ratio * sign).OrderBy(x => x));
            return key(ua, 1) == key(ub, 1) || key(ua, 1) == key(ub, -1);
        }

        private void Grid_CellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
        {
            if (e.RowIndex < 0 || e.RowIndex >= _rows.Count || _rows[e.RowIndex].IsTitle)
            {
                return;
            }
            var ci = _grid.Columns[e.ColumnIndex].Tag as ColInfo;
            if (ci == null)
            {
                return;
            }
            var s = ci.Right ? _rows[e.RowIndex].Right : _rows[e.RowIndex].Left;
            if (IsHeld(s))
            {
                e.CellStyle.BackColor = Color.LightGoldenrodYellow;
            }
            var selected = SelectedSpreadProvider == null ? null : SelectedSpreadProvider.Spread;
            if (selected != null && SameLegs(s, selected))
            {
                e.CellStyle.Font = new Font(_grid.Font, FontStyle.Bold);
            }
        }

        private void Grid_RowPostPaint(object sender, DataGridViewRowPostPaintEventArgs e)
        {
            if (e.RowIndex >= _rows.Count || !_rows[e.RowIndex].IsTitle)
            {
                return;
            }
            int width = Math.Min(_grid.DisplayRectangle.Width, _grid.Columns.Cast<DataGridViewColumn>().Where(c => c.Visible).Sum(c => c.Width) - _grid.HorizontalScrollingOffset);
            var bounds = new Rectangle(e.RowBounds.Left + 1, e.RowBounds.Top, width - 1, e.RowBounds.Height - 1);
            using (var back = new SolidBrush(SystemColors.ControlDark))
            {
                e.Graphics.FillRectangle(back, bounds);
            }
            using (var fore = new SolidBrush(SystemColors.ControlLightLight))
            using (var format = new StringFormat { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center, Trimming = StringTrimming.EllipsisCharacter, FormatFlags = StringFormatFlags.NoWrap })
            {
                e.Graphics.DrawString(_rows[e.RowIndex].StrikeText ?? "", _grid.Font, fore, bounds, format);
                if (_twoSided)
                {
                    format.Alignment = StringAlignment.Near;
                    e.Graphics.DrawString("Calls", _grid.Font, fore, bounds, format);
                    format.Alignment = StringAlignment.Far;
                    e.Graphics.DrawString("Puts", _grid.Font, fore, bounds, format);
                }
            }
        }

        private void Grid_Paint(object sender, PaintEventArgs e)
        {
            if (_rows.Count == 0 && !string.IsNullOrEmpty(_emptyText))
            {
                var r = _grid.ClientRectangle;
                r.Inflate(-10, -10);
                r.Y += _grid.ColumnHeadersHeight;
                TextRenderer.DrawText(e.Graphics, _emptyText, _grid.Font, r, SystemColors.GrayText,
                    TextFormatFlags.HorizontalCenter | TextFormatFlags.Top | TextFormatFlags.WordBreak);
            }
        }

        #endregion

        // ---------------------------------------------------------------------------------------------------------
        #region Clicks and menus

        /// <summary>The spread of a cell and the side its column gives (bid: Sell, ask: Buy, others: Undefined).</summary>
        public ISpread GetCellSpread(int rowIndex, int columnIndex, out Side side)
        {
            side = Side.Undefined;
            if (rowIndex < 0 || rowIndex >= _rows.Count || _rows[rowIndex].IsTitle || columnIndex < 0 || columnIndex >= _grid.Columns.Count)
            {
                return null;
            }
            var ci = _grid.Columns[columnIndex].Tag as ColInfo;
            if (ci == null)
            {
                return null;
            }
            string f = ci.Field ?? "";
            if (f.IndexOf("Bid", StringComparison.OrdinalIgnoreCase) >= 0)
            {
                side = Side.Sell;
            }
            else if (f.IndexOf("Ask", StringComparison.OrdinalIgnoreCase) >= 0)
            {
                side = Side.Buy;
            }
            return ci.Right ? _rows[rowIndex].Right : _rows[rowIndex].Left;
        }

        /// <summary>A copy of the spread bought (Buy), sold (Sell: legs inverted) or as built with Side.Undefined.</summary>
        public static ISpread MakeSided(ISpread spread, Side side)
        {
            var copy = new Spread(spread);
            bool bought = spread.Side != Side.Sell;
            if (side == Side.Undefined)
            {
                copy.Side = Side.Undefined;
                return copy;
            }
            if ((side == Side.Sell) == bought)
            {
                SpreadHelper.Invert(copy);
            }
            copy.Side = side;
            return copy;
        }

        /// <summary>Raises SpreadClick for a cell as a left click with these modifier keys does.</summary>
        public void PerformCellClick(int rowIndex, int columnIndex, Keys modifiers)
        {
            Side side;
            var spread = GetCellSpread(rowIndex, columnIndex, out side);
            if (spread == null)
            {
                return;
            }
            Keys keys = modifiers;
            if (LeftClickAction == ClickAction.SendToOrderBar && side != Side.Undefined)
            {
                keys ^= Keys.Control;
            }
            SpreadClick?.Invoke(this, new SpreadClickEventArgs(MakeSided(spread, side), keys, useDefaultQuantity: true));
        }

        private void Grid_CellMouseClick(object sender, DataGridViewCellMouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                PerformCellClick(e.RowIndex, e.ColumnIndex, Control.ModifierKeys);
                return;
            }
            if (e.Button != MouseButtons.Right || e.RowIndex < 0)
            {
                return;
            }
            if (e.ColumnIndex >= 0)
            {
                _grid.CurrentCell = _grid.Rows[e.RowIndex].Cells[e.ColumnIndex];
            }
            var rect = e.ColumnIndex >= 0 ? _grid.GetCellDisplayRectangle(e.ColumnIndex, e.RowIndex, false) : _grid.GetRowDisplayRectangle(e.RowIndex, false);
            CreateCellMenu(e.RowIndex, e.ColumnIndex).Show(_grid, new Point(rect.X + e.X, rect.Y + e.Y));
        }

        /// <summary>The menu of a cell: analyze, send order, close or roll held positions, title row properties.</summary>
        public ContextMenuStrip CreateCellMenu(int rowIndex, int columnIndex)
        {
            var menu = new ContextMenuStrip { Font = Font };
            Side side;
            var spread = GetCellSpread(rowIndex, columnIndex, out side);
            if (spread != null)
            {
                var sided = MakeSided(spread, side == Side.Undefined ? Side.Buy : side);
                string desc = (sided.Side == Side.Sell ? "Sell " : "Buy ") + sided;
                menu.Items.Add("Analyze " + desc, null, (s, e) =>
                    SpreadClick?.Invoke(this, new SpreadClickEventArgs(MakeSided(spread, sided.Side), Keys.None, useDefaultQuantity: true)));
                menu.Items.Add("Send Order: " + desc, null, (s, e) =>
                    SendOrder?.Invoke(this, new SpreadClickEventArgs(MakeSided(spread, sided.Side), Control.ModifierKeys, useDefaultQuantity: true)));
                AddPositionItems(menu, spread);
                menu.Items.Add(new ToolStripSeparator());
            }
            menu.Items.Add("Title Row Properties...", null, (s, e) => ShowTitleRowProperties?.Invoke(this, EventArgs.Empty));
            return menu;
        }

        /// <summary>Close items for the held positions in the spread's legs, roll items (into the spread) for the other
        /// held options on its underlying.</summary>
        private void AddPositionItems(ContextMenuStrip menu, ISpread spread)
        {
            var cache = _instruments == null ? null : _instruments.Instruments;
            var legSymbols = new HashSet<string>(spread.Legs.Select(l => l.DataRow.Symbol.Value), StringComparer.OrdinalIgnoreCase);
            var closes = legSymbols.SelectMany(sym => PositionsProvider.GetPositionSpreads(sym, cache)).ToList();
            if (closes.Count > 0)
            {
                var close = new ToolStripMenuItem("Close Position");
                foreach (var p in closes)
                {
                    close.DropDownItems.Add(p.Account + ": " + p, null, (s, e) =>
                        ClosePosition?.Invoke(this, new RealPositionEventArgs(p, Control.ModifierKeys)));
                }
                menu.Items.Add(close);
            }
            var underlying = spread.GetUnderlying();
            if (underlying == null)
            {
                return;
            }
            var rolls = PositionsProvider.GetUnderlyingPositions(underlying.Symbol.Value)
                .Where(p => !legSymbols.Contains(p.Symbol) && (p.Type == InstrumentType.EquityOption || p.Type == InstrumentType.IndexOption || p.Type == InstrumentType.FutureOption))
                .Select(p => p.Symbol).Distinct(StringComparer.OrdinalIgnoreCase)
                .SelectMany(sym => PositionsProvider.GetPositionSpreads(sym, cache)).ToList();
            if (rolls.Count > 0)
            {
                var roll = new ToolStripMenuItem("Roll Position To " + spread);
                foreach (var p in rolls)
                {
                    roll.DropDownItems.Add(p.Account + ": " + p, null, (s, e) =>
                        RollPosition?.Invoke(this, new RollPositionEventArgs(p, MakeRollTarget(p, spread), Control.ModifierKeys)));
                }
                menu.Items.Add(roll);
            }
        }

        /// <summary>The spread to roll a position into: bought for a long position, sold for a short one, as many units as
        /// the position holds.</summary>
        public static ISpread MakeRollTarget(ISpread position, ISpread spread)
        {
            var target = MakeSided(spread, SpreadHelper.GetSpreadSide(position) == Side.Sell ? Side.Sell : Side.Buy);
            int qty = Math.Max(1, SpreadHelper.Qty(position));
            foreach (var leg in target.Legs)
            {
                leg.Ratio *= qty;
            }
            return target;
        }

        /// <summary>The configuration menu (title row properties, columns, default layout) at a point of a control.</summary>
        public void ShowActionMenu(Point point, Control control)
        {
            CreateActionMenu().Show(control, point);
        }

        public ContextMenuStrip CreateActionMenu()
        {
            var menu = new ContextMenuStrip { Font = Font };
            menu.Items.Add("Title Row Properties...", null, (s, e) => ShowTitleRowProperties?.Invoke(this, EventArgs.Empty));
            var columns = new ToolStripMenuItem("Columns");
            foreach (var h in Handlers)
            {
                string field = h.FieldName;
                var item = new ToolStripMenuItem(h.Caption ?? field) { Checked = !_layout.ContainsKey(field) || _layout[field].Visible, CheckOnClick = true };
                item.CheckedChanged += (s, e) => SetColumnVisible(field, ((ToolStripMenuItem)s).Checked);
                columns.DropDownItems.Add(item);
            }
            columns.Enabled = columns.DropDownItems.Count > 0;
            menu.Items.Add(columns);
            menu.Items.Add("Restore Default Layout", null, (s, e) => RestoreDefaultLayout());
            return menu;
        }

        /// <summary>Keys of the application: Ctrl held shows the other click action's cursor, Escape clears the selection.</summary>
        public void ApplicationKeyEvent(object sender, KeyEventArgs e)
        {
            bool ctrl = (e.Modifiers & Keys.Control) != 0 && !(e.KeyCode == Keys.ControlKey && !e.Control);
            _grid.Cursor = ctrl ? Cursors.Hand : Cursors.Default;
            if (e.KeyCode == Keys.Escape)
            {
                _grid.ClearSelection();
            }
        }

        #endregion

        // ---------------------------------------------------------------------------------------------------------
        #region Layout

        public void SetColumnVisible(string field, bool visible)
        {
            GetLayout(field).Visible = visible;
            foreach (DataGridViewColumn col in _grid.Columns)
            {
                var ci = col.Tag as ColInfo;
                if (ci != null && string.Equals(ci.Field, field, StringComparison.OrdinalIgnoreCase))
                {
                    col.Visible = visible;
                }
            }
        }

        private ColLayout GetLayout(string field)
        {
            ColLayout lay;
            if (!_layout.TryGetValue(field, out lay))
            {
                lay = new ColLayout();
                _layout[field] = lay;
            }
            return lay;
        }

        private void KeepLayout(DataGridViewColumn col)
        {
            var ci = col.Tag as ColInfo;
            if (ci != null)
            {
                GetLayout(ci.Field).Width = col.Width;
            }
        }

        /// <summary>Writes the columns' visibility and widths (by indicator) as XML.</summary>
        public void SaveLayout(string fileName)
        {
            foreach (DataGridViewColumn col in _grid.Columns)
            {
                KeepLayout(col);
            }
            new XElement("SpreadsMatrixLayout",
                _layout.Select(kv => new XElement("Column", new XAttribute("Field", kv.Key), new XAttribute("Visible", kv.Value.Visible),
                    new XAttribute("Width", kv.Value.Width)))).Save(fileName);
        }

        /// <summary>Reads a layout written by SaveLayout (throws on a file that is not one).</summary>
        public void RestoreLayout(string fileName)
        {
            var root = XElement.Load(fileName);
            if (root.Name != "SpreadsMatrixLayout")
            {
                throw new FormatException("Not a spreads matrix layout: " + fileName);
            }
            _layout.Clear();
            foreach (var c in root.Elements("Column"))
            {
                _layout[(string)c.Attribute("Field")] = new ColLayout { Visible = (bool)c.Attribute("Visible"), Width = (int)c.Attribute("Width") };
            }
            Rebuild();
        }

        public void RestoreDefaultLayout()
        {
            _layout.Clear();
            Rebuild();
        }

        #endregion
    }
}
