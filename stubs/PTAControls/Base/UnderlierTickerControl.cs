// Stand-in for the control library's underlying ticker: one grid row per underlying with its indicator values, clicks and menu actions.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Xml.Linq;
using AnalyzerInterface;
using DevExpress.LookAndFeel;
using DevExpress.Utils;
using DevExpress.Utils.Menu;
using MarketDataEngine;
using OXDoc;

namespace PTAControls.Controls.UnderlierControl
{
    public class UnderlierTickerControl : UserControl
    {
        private const string SymbolColumn = "Symbol", PositionColumn = "Position";

        private readonly DataGridView _grid = new DataGridView();
        private readonly ToolTip _toolTip = new ToolTip();
        private readonly List<ISpread> _spreads = new List<ISpread>();
        private MarketDataSpreadCalculator _calculator;
        private IInstrumentsDataSet _instruments;
        private string _selectedSymbol;
        private Point _hoverCell = new Point(-1, -1);
        private int _nextSpreadId = 1;

        public UnderlierTickerControl()
        {
            _grid.Dock = DockStyle.Fill;
            _grid.ReadOnly = true;
            _grid.AllowUserToAddRows = false;
            _grid.AllowUserToDeleteRows = false;
            _grid.AllowUserToResizeRows = false;
            _grid.AllowUserToOrderColumns = true;
            _grid.RowHeadersVisible = false;
            _grid.MultiSelect = false;
            _grid.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            _grid.ShowCellToolTips = false;
            _grid.BorderStyle = BorderStyle.None;
            _grid.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            _grid.CellMouseClick += Grid_CellMouseClick;
            _grid.CellMouseEnter += (s, e) => { _hoverCell = new Point(e.ColumnIndex, e.RowIndex); UpdateToolTip(false); };
            _grid.MouseLeave += (s, e) => { _hoverCell = new Point(-1, -1); _toolTip.Hide(_grid); };
            Controls.Add(_grid);
            RestoreDefaultLayout();
            ApplySkin(this, EventArgs.Empty);
            UserLookAndFeel.Default.StyleChanged += ApplySkin;
            Disposed += (s, e) => UserLookAndFeel.Default.StyleChanged -= ApplySkin;
        }

        /// <summary>A click on a value asks to analyze the underlying (plain click with the Analyze action).</summary>
        public event SpreadClickEventHandler SpreadClick;

        /// <summary>Ctrl-click, the Send to Order Bar click action or the menu's order items.</summary>
        public event SpreadClickEventHandler SendOrder;

        /// <summary>A click on the position or the menu's close item.</summary>
        public event RealPositionEventHandler ClosePosition;

        /// <summary>The selected underlying changed (SetSymbols, SetSelectedSymbol or a click).</summary>
        public event EventHandler CurrentSymbolChanged;

        /// <summary>The user clicked another underlying.</summary>
        public event SymbolEventHandler SwitchToSymbol;

        public MarketDataSpreadCalculator DataCalculator
        {
            get { return _calculator; }
            set
            {
                if (_calculator != null)
                {
                    _calculator.SpreadTick -= Calculator_SpreadTick;
                    _calculator.RemoveAllSpreads();
                }
                _calculator = value;
                if (_calculator != null)
                {
                    _calculator.SpreadTick += Calculator_SpreadTick;
                    foreach (ISpread s in _spreads.Where(s => s.Legs.Count > 0))
                    {
                        _calculator.AddSpread(s);
                    }
                }
                RestoreDefaultLayout();
                RefreshValues();
            }
        }

        public IActionTextProvider ActionTextProvider { get; set; }

        /// <summary>What a plain left click on a value does.</summary>
        public ClickAction LeftClickAction { get; set; }

        /// <summary>Shows the menus (the main window's ribbon); the global one when unset.</summary>
        public IDXMenuManager MenuManager { get; set; }

        public IntPtr AppWindowHandle { get; set; }

        /// <summary>The positions shown, with the account filters.</summary>
        public PositionsProvider PositionsProvider { get; } = new PositionsProvider(null);

        public void Initialize(IInstrumentsDataSet instruments, IPositionInfoProvider positions)
        {
            _instruments = instruments;
            PositionsProvider.PositionsChanged -= Positions_Changed;
            PositionsProvider.Source = positions;
            PositionsProvider.PositionsChanged += Positions_Changed;
        }

        /// <summary>Shows these underlyings (one row each), keeps the selection when it is still among them, else selects
        /// the first, and reports the current symbol.</summary>
        public void SetSymbols(string[] symbols)
        {
            if (_calculator != null)
            {
                _calculator.RemoveAllSpreads();
            }
            _spreads.Clear();
            _grid.Rows.Clear();
            foreach (string symbol in symbols.Where(s => !string.IsNullOrEmpty(s)).Distinct())
            {
                ISpread spread = MakeSpread(symbol, 1);
                _spreads.Add(spread);
                if (_calculator != null && spread.Legs.Count > 0)
                {
                    _calculator.AddSpread(spread);
                }
                int index = _grid.Rows.Add();
                _grid.Rows[index].Tag = spread;
                _grid.Rows[index].Cells[SymbolColumn].Value = symbol;
            }
            string selected = symbols.Contains(_selectedSymbol) ? _selectedSymbol : symbols.FirstOrDefault();
            _selectedSymbol = null;
            Select(selected);
            RefreshPositions();
            RefreshValues();
            CurrentSymbolChanged?.Invoke(this, EventArgs.Empty);
        }

        public string GetSelectedSymbol()
        {
            return _selectedSymbol;
        }

        /// <summary>Selects the underlying when it is shown; reports it when it changed.</summary>
        public void SetSelectedSymbol(string symbol)
        {
            if (symbol == _selectedSymbol || RowOf(symbol) == null)
            {
                return;
            }
            Select(symbol);
            CurrentSymbolChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>Height that shows the header and every row.</summary>
        public int GetPreferredHeight()
        {
            int rows = _grid.Rows.Cast<DataGridViewRow>().Sum(r => r.Height);
            return _grid.ColumnHeadersHeight + Math.Max(rows, _grid.RowTemplate.Height) + 2;
        }

        /// <summary>Keys the main window forwards: Ctrl changes what a click does, so the tooltip follows it; Escape hides it.</summary>
        public void ApplicationKeyEvent(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.ControlKey)
            {
                UpdateToolTip(true);
            }
            else if (e.KeyCode == Keys.Escape)
            {
                _toolTip.Hide(_grid);
            }
        }

        /// <summary>Writes the columns' order, widths and visibility.</summary>
        public void SaveLayout(string fileName)
        {
            var doc = new XElement("UnderlierLayout", _grid.Columns.Cast<DataGridViewColumn>().Select(c => new XElement("Column",
                new XAttribute("Name", c.Name), new XAttribute("Width", c.Width),
                new XAttribute("DisplayIndex", c.DisplayIndex), new XAttribute("Visible", c.Visible))));
            doc.Save(fileName);
        }

        /// <summary>Columns back to their first order and widths: symbol, position, then one per indicator.</summary>
        public void RestoreDefaultLayout()
        {
            // Clearing the columns drops the rows too: keep each row's spread and values by column name.
            var rows = _grid.Rows.Cast<DataGridViewRow>().Select(r => new
            {
                Spread = r.Tag,
                Selected = r.Selected,
                Values = r.Cells.Cast<DataGridViewCell>().ToDictionary(c => _grid.Columns[c.ColumnIndex].Name, c => c.Value),
            }).ToList();
            _grid.Columns.Clear();
            _grid.Columns.Add(new DataGridViewTextBoxColumn { Name = SymbolColumn, HeaderText = "Symbol", Width = 70, SortMode = DataGridViewColumnSortMode.NotSortable });
            _grid.Columns.Add(new DataGridViewTextBoxColumn { Name = PositionColumn, HeaderText = "Pos", Width = 50, SortMode = DataGridViewColumnSortMode.NotSortable });
            if (_calculator != null)
            {
                foreach (HandlerBase h in _calculator.Handlers.Where(h => !_grid.Columns.Contains(h.FieldName)))
                {
                    _grid.Columns.Add(new DataGridViewTextBoxColumn { Name = h.FieldName, HeaderText = h.Caption ?? h.FieldName, Width = 64, SortMode = DataGridViewColumnSortMode.NotSortable });
                }
            }
            foreach (var r in rows)
            {
                DataGridViewRow row = _grid.Rows[_grid.Rows.Add()];
                row.Tag = r.Spread;
                foreach (var v in r.Values.Where(v => _grid.Columns.Contains(v.Key)))
                {
                    row.Cells[v.Key].Value = v.Value;
                }
                row.Selected = r.Selected;
            }
        }

        // ---- values ----

        private void RefreshValues()
        {
            if (_calculator != null && _spreads.Count > 0)
            {
                _calculator.Refresh(true);
            }
        }

        private void Calculator_SpreadTick(DataTickEventArgs e)
        {
            if (InvokeRequired)
            {
                if (IsHandleCreated)
                {
                    BeginInvoke(new Action(() => ShowValues(e)));
                }
                return;
            }
            ShowValues(e);
        }

        private void ShowValues(DataTickEventArgs e)
        {
            DataGridViewRow row = _grid.Rows.Cast<DataGridViewRow>().FirstOrDefault(r => r.Tag == e.Spread)
                ?? _grid.Rows.Cast<DataGridViewRow>().FirstOrDefault(r => e.Spread != null && ((ISpread)r.Tag).SpreadID == e.Spread.SpreadID);
            if (row == null)
            {
                return;
            }
            foreach (NVP nvp in e.Values)
            {
                if (nvp != null && _grid.Columns.Contains(nvp.Field))
                {
                    DataGridViewCell cell = row.Cells[nvp.Field];
                    cell.Value = nvp.ToString();
                    cell.Style.ForeColor = nvp.UseForeColor ? nvp.ForeColor : Color.Empty;
                }
            }
        }

        private void Positions_Changed(object sender, EventArgs e)
        {
            if (InvokeRequired)
            {
                if (IsHandleCreated)
                {
                    BeginInvoke(new MethodInvoker(RefreshPositions));
                }
                return;
            }
            RefreshPositions();
        }

        private void RefreshPositions()
        {
            foreach (DataGridViewRow row in _grid.Rows)
            {
                int qty = PositionsProvider.GetQuantity(((ISpread)row.Tag).Name);
                row.Cells[PositionColumn].Value = qty == 0 ? "" : qty.ToString();
            }
        }

        private void ApplySkin(object sender, EventArgs e)
        {
            Color back = SkinsHelper.GetGridRowBackColor(UserLookAndFeel.Default);
            Color fore = SkinsHelper.GetGridRowForeColor(UserLookAndFeel.Default);
            _grid.BackgroundColor = back;
            _grid.DefaultCellStyle.BackColor = back;
            _grid.DefaultCellStyle.ForeColor = fore;
        }

        // ---- spreads and actions ----

        /// <summary>A one-leg spread on the underlying (ratio +1 buys, -1 sells); no leg when the instrument isn't loaded.</summary>
        private ISpread MakeSpread(string symbol, int ratio)
        {
            var spread = new Spread { Name = symbol, Description = symbol, SpreadID = _nextSpreadId++ };
            IInstrument instrument = _instruments == null ? null : _instruments.Instruments.BySymbol(symbol);
            if (instrument != null)
            {
                spread.Legs.Add(new Spread.Leg(instrument, ratio));
            }
            spread.Side = ratio > 0 ? Side.Buy : Side.Sell;
            return spread;
        }

        private DataGridViewRow RowOf(string symbol)
        {
            return _grid.Rows.Cast<DataGridViewRow>().FirstOrDefault(r => ((ISpread)r.Tag).Name == symbol);
        }

        private void Select(string symbol)
        {
            _selectedSymbol = symbol;
            _grid.ClearSelection();
            DataGridViewRow row = RowOf(symbol);
            if (row != null)
            {
                row.Selected = true;
            }
        }

        /// <summary>The spread a click on the cell acts on: selling at the bid, buying elsewhere.</summary>
        private ISpread ActionSpread(int column, int row)
        {
            string symbol = ((ISpread)_grid.Rows[row].Tag).Name;
            bool bid = _grid.Columns[column].Name.IndexOf("Bid", StringComparison.OrdinalIgnoreCase) >= 0;
            return MakeSpread(symbol, bid ? -1 : 1);
        }

        private RealPositionSpread PositionOf(string symbol)
        {
            return PositionsProvider.GetPositionSpreads(symbol, _instruments == null ? null : _instruments.Instruments).FirstOrDefault();
        }

        /// <summary>What the cell offers: a position to close, a spread to trade, or nothing (the symbol cell).</summary>
        private KeysEventArg ArgsFor(int column, int row, Keys modifiers)
        {
            if (row < 0 || column < 0 || row >= _grid.Rows.Count)
            {
                return null;
            }
            string name = _grid.Columns[column].Name;
            if (name == SymbolColumn)
            {
                return null;
            }
            if (name == PositionColumn)
            {
                RealPositionSpread position = PositionOf(((ISpread)_grid.Rows[row].Tag).Name);
                return position == null ? null : new RealPositionEventArgs(position, modifiers);
            }
            ISpread spread = ActionSpread(column, row);
            return spread.Legs.Count == 0 ? null : new SpreadClickEventArgs(spread, modifiers, true);
        }

        private void Grid_CellMouseClick(object sender, DataGridViewCellMouseEventArgs e)
        {
            if (e.RowIndex < 0 || e.RowIndex >= _grid.Rows.Count)
            {
                return;
            }
            string symbol = ((ISpread)_grid.Rows[e.RowIndex].Tag).Name;
            if (symbol != _selectedSymbol)
            {
                Select(symbol);
                SwitchToSymbol?.Invoke(this, symbol);
                CurrentSymbolChanged?.Invoke(this, EventArgs.Empty);
            }
            else
            {
                Select(symbol);
            }
            if (e.Button == MouseButtons.Right)
            {
                ShowMenu(e.RowIndex, _grid.PointToClient(Cursor.Position));
                return;
            }
            if (e.Button != MouseButtons.Left)
            {
                return;
            }
            KeysEventArg args = ArgsFor(e.ColumnIndex, e.RowIndex, ModifierKeys);
            var spreadArgs = args as SpreadClickEventArgs;
            if (spreadArgs != null)
            {
                if (ModifierKeys == Keys.Control || LeftClickAction == ClickAction.SendToOrderBar)
                {
                    SendOrder?.Invoke(this, spreadArgs);
                }
                else
                {
                    SpreadClick?.Invoke(this, spreadArgs);
                }
            }
            else if (args is RealPositionEventArgs)
            {
                ClosePosition?.Invoke(this, (RealPositionEventArgs)args);
            }
        }

        private string MenuText(ISpread spread, TradingAction action, string fallback)
        {
            string text = ActionTextProvider == null ? null : ActionTextProvider.GetMenuText(spread, action);
            return string.IsNullOrEmpty(text) ? fallback : text;
        }

        /// <summary>Analyze, buy and sell orders of the underlying, and closing of each position held in it.</summary>
        private void ShowMenu(int row, Point at)
        {
            string symbol = ((ISpread)_grid.Rows[row].Tag).Name;
            ISpread buy = MakeSpread(symbol, 1);
            ISpread sell = MakeSpread(symbol, -1);
            var menu = new DXPopupMenu();
            if (buy.Legs.Count > 0)
            {
                menu.Items.Add(new DXMenuItem(MenuText(buy, TradingAction.Analyze, "Analyze " + symbol),
                    (s, e) => SpreadClick?.Invoke(this, new SpreadClickEventArgs(buy, Keys.None, true))));
                menu.Items.Add(new DXMenuItem(MenuText(buy, TradingAction.Order, "Buy " + symbol),
                    (s, e) => SendOrder?.Invoke(this, new SpreadClickEventArgs(buy, Keys.None, true))) { BeginGroup = true });
                menu.Items.Add(new DXMenuItem(MenuText(sell, TradingAction.Order, "Sell " + symbol),
                    (s, e) => SendOrder?.Invoke(this, new SpreadClickEventArgs(sell, Keys.None, true))));
            }
            bool first = true;
            foreach (RealPositionSpread p in PositionsProvider.GetPositionSpreads(symbol, _instruments == null ? null : _instruments.Instruments))
            {
                // The close item reads as the closing order: the position's legs inverted.
                var closing = new Spread(p);
                SpreadHelper.Invert(closing);
                string text = MenuText(closing, TradingAction.ClosingOrder, "Close Position") + (string.IsNullOrEmpty(p.Account) ? "" : " (" + p.Account + ")");
                menu.Items.Add(new DXMenuItem(text, (s, e) => ClosePosition?.Invoke(this, new RealPositionEventArgs(p, Keys.None))) { BeginGroup = first });
                first = false;
            }
            if (menu.Items.Count > 0)
            {
                menu.Show(MenuManager ?? GlobalMenuManager.MenuManager, _grid, at);
            }
        }

        /// <summary>The tooltip of the cell under the mouse, from the action text provider (its HTML tags dropped).</summary>
        private void UpdateToolTip(bool showNow)
        {
            KeysEventArg args = ActionTextProvider == null ? null : ArgsFor(_hoverCell.X, _hoverCell.Y, ModifierKeys);
            var info = new ToolTipControlInfo(_hoverCell, "");
            if (args == null || !ActionTextProvider.ConfigureToolTip(args, info) || string.IsNullOrEmpty(info.Text))
            {
                _toolTip.SetToolTip(_grid, null);
                _toolTip.Hide(_grid);
                return;
            }
            string text = Regex.Replace(info.Text, "<[^>]+>", "");
            _toolTip.ToolTipIcon = info.IconType == ToolTipIconType.Warning ? ToolTipIcon.Warning : ToolTipIcon.None;
            _toolTip.ToolTipTitle = info.IconType == ToolTipIconType.Warning ? "Warning" : "";
            _toolTip.SetToolTip(_grid, text);
            if (showNow)
            {
                _toolTip.Show(text, _grid, _grid.PointToClient(Cursor.Position + new Size(12, 18)), 5000);
            }
        }
    }
}
