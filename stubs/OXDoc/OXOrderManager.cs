// Stand-in for the trading server's order manager: a small working order book over the OXDataSet, connected as the user in Accounts.csv.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using AnalyzerInterface;
using OrderEntryControls.ViewModel;
using Stubs;
using TradeStation.Domain.OX.Managed;

namespace OXDoc
{
    /// <summary>
    /// Simulates an order desk over an in-memory data set, with no server behind it. The
    /// constructor loads preferences and routes, then reads accounts and starting positions from
    /// CSV files; it is connected only when one of those accounts names a user. InitOrder must come
    /// first, because SendOrder, IsOrderForNextSesson and ValidateUserSettings all read the order
    /// it stores. SendOrder checks that order and writes order and leg rows, then tries to fill it
    /// from the loaded instruments' quotes into the positions table. ReplaceOrder edits a working
    /// order and tries the fill again, cancelling only marks rows closed, and the session rules
    /// read the replaceable Clock.
    /// </summary>
    public enum TradingConnectionState
    {
        Disconnected = 0,
        Connected,
    }

    /// <summary>Orders sent are recorded in DataSet.Orders/OrderLegs. Market orders, and limit orders at or through the
    /// quote, fill at once at the current quotes of the loaded instruments (bought legs at the ask, sold legs at the bid)
    /// into DataSet.RealPositions; other orders (stops, exercises, limits away from the market, legs without a quote)
    /// stay working until cancelled or replaced.</summary>
    public class OXOrderManager : IPositionOpenCloseProvider
    {
        private static readonly string[] GoodTillDurations = { "GTC", "GTD", "GCP", "GDP", "GTC+", "GTD+" };
        private readonly IInstrumentsDataSet _instruments;
        private readonly Dictionary<string, Preferences> _preferences;
        private readonly Dictionary<string, List<string>> _routes;
        private Dictionary<string, Dictionary<string, string>> _symbolFile;
        private IOrderInfo _order;
        private int _lastOrderId;

        /// <param name="instruments">The loaded instruments, whose quotes fill the orders.</param>
        public OXOrderManager(IInstrumentsDataSet instruments)
        {
            _instruments = instruments;
            DataSet = new OXDataSet();
            LastMessage = new ManagedValue<string>();
            ConnectionState = new ManagedValue<TradingConnectionState>(TradingConnectionState.Disconnected);
            PositionInfoProvider = new PositionInfoProvider(DataSet);
            Clock = EasternNow;
            _preferences = Preferences.Load();
            _routes = Preferences.LoadRoutes();
            DataSet.Accounts.ColumnChanged += (s, e) =>
            {
                if (e.Column == DataSet.Accounts.AC_ShowAliasColumn || e.Column == DataSet.Accounts.AC_AliasColumn)
                {
                    EventHandler handler = OnAliasSettingChanged;
                    if (handler != null)
                    {
                        handler(this, EventArgs.Empty);
                    }
                }
            };
            Connect();
        }

        #region Properties

        public OXDataSet DataSet { get; private set; }
        /// <summary>The last thing the server said (order filled, working, cancelled, rejected...).</summary>
        public ManagedValue<string> LastMessage { get; private set; }
        public ManagedValue<TradingConnectionState> ConnectionState { get; private set; }
        public string CurrentUser { get; private set; }
        public IPositionInfoProvider PositionInfoProvider { get; private set; }
        /// <summary>Exchange (US Eastern) time, for the session rules.</summary>
        public Func<DateTime> Clock { get; set; }

        public IEnumerable<AccountData> Accounts
        {
            get
            {
                var list = new List<AccountData>();
                foreach (var row in DataSet.Accounts)
                {
                    InstrumentType type;
                    if (!Enum.TryParse(row.AC_Type, true, out type))
                    {
                        type = InstrumentType.EquityOption;
                    }
                    list.Add(new AccountData(row.AC_Account, type) { Alias = row.AC_ShowAlias ? row.AC_Alias : null });
                }
                return list;
            }
        }

        public IList<string> EquityRoutes { get { return _routes["Equity"]; } }
        public IList<string> OptionRoutes { get { return _routes["Option"]; } }
        public IList<string> SpreadRoutes { get { return _routes["Spread"]; } }
        public IList<string> FutureRoutes { get { return _routes["Future"]; } }

        public Preferences EquityPreferences
        {
            get
            {
                Preferences p = _preferences["Equity"];
                p.IsRegularSession = IsRegularSession(Clock(), false);
                return p;
            }
        }

        public Preferences OptionPreferences { get { return _preferences["Option"]; } }
        public Preferences FuturePreferences { get { return _preferences["Future"]; } }

        /// <summary>Raised when an account's alias or its show-alias flag changes.</summary>
        public event EventHandler OnAliasSettingChanged;

        #endregion

        #region Connection

        /// <summary>Signs in as the user of Accounts.csv and loads its accounts and the positions of Positions.csv.</summary>
        private void Connect()
        {
            DataSet.DataEvents.SetDataReady(false);
            DataSet.RealPositions.Clear();
            DataSet.Accounts.Clear();
            foreach (var row in StubData.ReadCsv("Accounts.csv"))
            {
                string account = Cell(row, "Account");
                if (account.Length == 0 || DataSet.Accounts.FindByAC_Account(account) != null)
                {
                    continue;
                }
                var ac = DataSet.Accounts.NewRow();
                ac.AC_Account = account;
                ac.AC_Type = Cell(row, "Type").Length > 0 ? Cell(row, "Type") : "EquityOption";
                ac.AC_User = Cell(row, "User");
                ac.AC_Alias = Cell(row, "Alias");
                ac.AC_ShowAlias = ac.AC_Alias.Length > 0;
                DataSet.Accounts.Rows.Add(ac);
                if (string.IsNullOrEmpty(CurrentUser) && ac.AC_User.Length > 0)
                {
                    CurrentUser = ac.AC_User;
                }
            }
            foreach (var row in StubData.ReadCsv("Positions.csv"))
            {
                int quantity;
                double price;
                int.TryParse(Cell(row, "Quantity"), NumberStyles.Integer, CultureInfo.InvariantCulture, out quantity);
                double.TryParse(Cell(row, "AvgPrice"), NumberStyles.Float, CultureInfo.InvariantCulture, out price);
                if (Cell(row, "Symbol").Length > 0 && quantity != 0)
                {
                    AddToPosition(Cell(row, "Account"), Cell(row, "Symbol"), quantity, price, null);
                }
            }
            DataSet.AcceptChanges();
            bool connected = !string.IsNullOrEmpty(CurrentUser);
            ConnectionState.Value = connected ? TradingConnectionState.Connected : TradingConnectionState.Disconnected;
            SetMessage(connected ? "Connected as " + CurrentUser : "Not connected: no user in Accounts.csv");
            DataSet.DataEvents.SetDataReady(true);
        }

        public void GetTradingConnectionState(out bool isConnected, out string currentUser, out bool isMock)
        {
            isConnected = ConnectionState.Value == TradingConnectionState.Connected;
            currentUser = CurrentUser;
            isMock = false;
        }

        private static string Cell(Dictionary<string, string> row, string column)
        {
            string value;
            return row.TryGetValue(column, out value) ? value : "";
        }

        private void SetMessage(string text)
        {
            LogHelper.For(this).Info(text);
            LastMessage.Value = text;
        }

        #endregion

        #region Open / close

        /// <summary>Close when the side reduces the account's position, else Open; message tells when the quantity is
        /// more than the position holds (the order may be rejected), otherwise it is left as it was.</summary>
        public PositionOpenClose GetInstrumentOpenClose(string symbol, string account, int quantity, Side side, ref string message)
        {
            if (string.IsNullOrEmpty(symbol))
            {
                return PositionOpenClose.None;
            }
            int held = PositionInfoProvider.GetQuantity(symbol, account);
            bool buying = side == Side.Buy || side == Side.Cover;
            bool selling = side == Side.Sell || side == Side.Short;
            quantity = Math.Abs(quantity);
            if ((buying && held < 0) || (selling && held > 0))
            {
                if (quantity > Math.Abs(held))
                {
                    message = string.Format("{0} {1} {2} is more than the {3} held in account {4}", side, quantity, symbol, Math.Abs(held), account);
                }
                return PositionOpenClose.Close;
            }
            return PositionOpenClose.Open;
        }

        #endregion

        #region Orders

        /// <summary>Takes the order that the next SendOrder, IsOrderForNextSesson and ValidateUserSettings use.</summary>
        public void InitOrder(IOrderInfo order)
        {
            _order = order;
        }

        /// <summary>Places the order given to InitOrder; err is null when placed, else why it was rejected.</summary>
        public void SendOrder(out string err)
        {
            err = CheckOrder(_order);
            if (err != null)
            {
                SetMessage("Order rejected: " + err);
                return;
            }
            IOrderInfo oi = _order;
            var row = DataSet.Orders.NewRow();
            row.OR_OrderId = (++_lastOrderId).ToString(CultureInfo.InvariantCulture);
            row.OR_Account = oi.Account;
            row.OR_Underlying = oi.UnderlyingSymbol ?? oi.Legs[0].UnderlyingSymbol;
            row.OR_SpreadName = oi.SpreadName;
            row.OR_Description = string.IsNullOrEmpty(oi.SpreadDescription) ? string.Join(", ", oi.Legs.Select(l => l.Symbol)) : oi.SpreadDescription;
            row.OR_Side = oi.SpreadSide.ToString();
            row.OR_Action = oi.PositionAction.ToString();
            row.OR_Quantity = oi.Quantity;
            row.OR_OrderType = oi.OrderType;
            row.OR_LimitPrice = oi.OrderType == "LMT" || oi.OrderType == "STL" ? oi.LimitPrice : null;
            row.OR_StopPrice = oi.OrderType == "STP" || oi.OrderType == "STL" ? oi.StopPrice : null;
            row.OR_Duration = oi.Duration;
            row.OR_Route = oi.Route;
            row.OR_AdvancedOptions = oi.AdvancedOptions;
            row.OR_IsExercise = (oi.AdvancedOptions ?? "").Contains("EXO=1");
            row.OR_Status = "Working";
            row.OR_IsOpen = true;
            row.OR_EnteredTime = row.OR_UpdatedTime = DateTime.Now;
            row.OR_MinMove = oi.MinMove;
            row.OR_BaseCode = (short)oi.BaseCode;
            row.OR_Last = oi.Last;
            row.OR_BigPoint = oi.BigPoint;
            row.OR_ActivationCondition = oi.ActivationCondition;
            row.OR_ActivationTime = oi.ActivationTime;
            row.OR_ActivationEndTime = oi.ActivationEndTime;
            DataSet.Orders.Rows.Add(row);
            int units = Units(oi);
            for (int i = 0; i < oi.Legs.Count; i++)
            {
                IOrderLegInfo leg = oi.Legs[i];
                var lr = DataSet.OrderLegs.NewRow();
                lr.OL_OrderId = row.OR_OrderId;
                lr.OL_LegIndex = i;
                lr.OL_Symbol = leg.Symbol;
                lr.OL_Underlying = leg.UnderlyingSymbol;
                lr.OL_Type = leg.InstrType.ToString();
                lr.OL_Quantity = SignedQuantity(leg) / units * oi.Quantity;
                lr.OL_Side = leg.Side.ToString();
                lr.OL_OpenClose = leg.OpenClose.ToString();
                lr.OL_CNTRSIZE = leg.ContractSize > 0 ? leg.ContractSize : 1;
                lr.OL_Expiration = leg.IsOption ? leg.ExpirationDate : null;
                lr.OL_Strike = leg.IsOption ? leg.StrikePrice : null;
                lr.OL_OptionType = leg.IsOption && leg.OptionType.HasValue ? leg.OptionType.Value.ToString() : null;
                DataSet.OrderLegs.Rows.Add(lr);
            }
            oi.OrderId = row.OR_OrderId;
            TryFill(row, "placed");
        }

        private string CheckOrder(IOrderInfo oi)
        {
            if (oi == null)
                return "No order to send.";
            if (ConnectionState.Value != TradingConnectionState.Connected)
                return "Not connected to the trading server.";
            if (oi.Legs.Count == 0)
                return "The order has no legs.";
            if (string.IsNullOrEmpty(oi.Account))
                return "Choose an account.";
            if (DataSet.Accounts.FindByAC_Account(oi.Account) == null)
                return "Unknown account " + oi.Account + ".";
            if (oi.Quantity <= 0)
                return "The quantity must be greater than zero.";
            if (oi.Legs.Any(l => string.IsNullOrEmpty(l.Symbol)))
                return "A leg of the order has no symbol.";
            var unknown = oi.Legs.FirstOrDefault(l => SymbolLine(l.Symbol) == null);
            if (unknown != null)
                return "Unknown symbol " + unknown.Symbol + ".";
            if ((oi.OrderType == "LMT" || oi.OrderType == "STL") && !oi.LimitPrice.HasValue)
                return "A limit order needs a limit price.";
            if ((oi.OrderType == "STP" || oi.OrderType == "STL") && !oi.StopPrice.HasValue)
                return "A stop order needs a stop price.";
            if (oi.OrderType != "MKT" && oi.OrderType != "LMT" && oi.OrderType != "STP" && oi.OrderType != "STL")
                return "Unknown order type " + oi.OrderType + ".";
            int units = Units(oi);
            foreach (var leg in oi.Legs.Where(l => l.OpenClose == PositionOpenClose.Close))
            {
                int quantity = SignedQuantity(leg) / units * oi.Quantity;
                int held = PositionInfoProvider.GetQuantity(leg.Symbol, oi.Account);
                if (Math.Sign(held) != -Math.Sign(quantity) || Math.Abs(quantity) > Math.Abs(held))
                    return string.Format("Cannot close {0} {1}: account {2} holds {3}.", quantity, leg.Symbol, oi.Account, held);
            }
            return null;
        }

        /// <summary>A leg's signed quantity: the side gives the sign when it is set.</summary>
        private static int SignedQuantity(IOrderLegInfo leg)
        {
            int quantity = Math.Abs(leg.Quantity);
            if (leg.Side == Side.Buy || leg.Side == Side.Cover)
                return quantity;
            if (leg.Side == Side.Sell || leg.Side == Side.Short)
                return -quantity;
            return leg.Quantity;
        }

        /// <summary>Common divisor of the legs' quantities: the legs divided by it are the ratios of one spread unit.</summary>
        private static int Units(IOrderInfo oi)
        {
            int gcd = 0;
            foreach (var leg in oi.Legs)
            {
                int a = gcd, b = Math.Abs(leg.Quantity);
                while (b != 0)
                {
                    int t = a % b;
                    a = b;
                    b = t;
                }
                gcd = a;
            }
            return gcd == 0 ? 1 : gcd;
        }

        /// <summary>Fills a working market or marketable limit order at the current quotes; otherwise it stays working.</summary>
        private void TryFill(OXDataSet.OrdersRow row, string action)
        {
            var legs = row.GetLegs();
            string text = string.Format("{0} {1} {2}", row.OR_Side, row.OR_Quantity, row.OR_Description);
            if (row.OR_IsExercise)
            {
                SetMessage(string.Format("Order {0} {1}: exercise {2}, pending", row.OR_OrderId, action, text));
                return;
            }
            if (row.OR_OrderType != "MKT" && row.OR_OrderType != "LMT")
            {
                SetMessage(string.Format("Order {0} {1}: {2} {3} {4}, working", row.OR_OrderId, action, text, row.OR_OrderType, row.OR_StopPrice));
                return;
            }
            int units = Math.Max(1, row.OR_Quantity);
            // Per share of the largest contract, as spread prices are (a stock leg of 100 shares and one option contract add up).
            int size = legs.Max(l => l.OL_CNTRSIZE);
            var prices = new double[legs.Length];
            double cost = 0;
            for (int i = 0; i < legs.Length; i++)
            {
                IInstrument inst = _instruments == null || _instruments.Instruments == null ? null : _instruments.Instruments.BySymbol(legs[i].OL_Symbol);
                var quote = inst == null ? null : (legs[i].OL_Quantity > 0 ? inst.Ask : inst.Bid);
                if (quote == null || quote.Empty || double.IsNaN(quote.Value) || quote.Value <= 0)
                {
                    SetMessage(string.Format("Order {0} {1}: {2}, working (no quote for {3})", row.OR_OrderId, action, text, legs[i].OL_Symbol));
                    return;
                }
                prices[i] = quote.Value;
                cost += (double)legs[i].OL_Quantity / units * legs[i].OL_CNTRSIZE / size * quote.Value;
            }
            if (row.OR_OrderType == "LMT")
            {
                double limit = row.OR_LimitPrice ?? 0;
                bool credit = row.OR_Side == "Sell" || row.OR_Side == "Short";
                double maxCost = credit && limit > 0 ? -limit : limit;
                if (cost > maxCost + 1e-9)
                {
                    SetMessage(string.Format("Order {0} {1}: {2} LMT {3}, working", row.OR_OrderId, action, text, limit));
                    return;
                }
            }
            for (int i = 0; i < legs.Length; i++)
            {
                legs[i].OL_FillPrice = prices[i];
                AddToPosition(row.OR_Account, legs[i].OL_Symbol, legs[i].OL_Quantity, prices[i], legs[i]);
            }
            row.OR_FillPrice = legs.Length == 1 ? prices[0] : Math.Round(cost, 6);
            row.OR_FilledQuantity = row.OR_Quantity;
            row.OR_Status = "Filled";
            row.OR_IsOpen = false;
            row.OR_UpdatedTime = DateTime.Now;
            SetMessage(string.Format("Order {0} filled: {1} @ {2}", row.OR_OrderId, text, row.OR_FillPrice.Value.ToString(CultureInfo.InvariantCulture)));
        }

        /// <summary>Adds a signed quantity bought or sold at price to the account's position in the symbol: the average
        /// price follows additions, stays on reductions, restarts when the position turns; a flat position is removed.</summary>
        private void AddToPosition(string account, string symbol, int quantity, double price, OXDataSet.OrderLegsRow leg)
        {
            var table = DataSet.RealPositions;
            var row = table.FindByAccountSymbol(account, symbol);
            if (row == null)
            {
                row = table.NewRow();
                row.RP_Account = account;
                row.RP_Symbol = symbol;
                FillSymbolInfo(row, leg);
                row.RP_Quantity = quantity;
                row.RP_AvgPrice = price;
                row.RP_OpenTime = DateTime.Now;
                table.Rows.Add(row);
                return;
            }
            int old = row.RP_Quantity;
            int now = old + quantity;
            if (now == 0)
            {
                table.Rows.Remove(row);
                return;
            }
            if (old == 0 || Math.Sign(old) == Math.Sign(quantity))
            {
                row.RP_AvgPrice = (Math.Abs(old) * row.RP_AvgPrice + Math.Abs(quantity) * price) / Math.Abs(now);
            }
            else if (Math.Sign(now) != Math.Sign(old))
            {
                row.RP_AvgPrice = price;
                row.RP_OpenTime = DateTime.Now;
            }
            row.RP_Quantity = now;
        }

        /// <summary>Underlying, type and contract size of a new position: from the order leg, else the loaded instrument,
        /// else the symbol's line in MarketData.csv, else a stock of its own.</summary>
        private void FillSymbolInfo(OXDataSet.RealPositionsRow row, OXDataSet.OrderLegsRow leg)
        {
            string symbol = row.RP_Symbol;
            IInstrument inst = _instruments == null || _instruments.Instruments == null ? null : _instruments.Instruments.BySymbol(symbol);
            string type, underlying;
            int size;
            if (leg != null)
            {
                type = leg.OL_Type;
                underlying = leg.OL_Underlying;
                size = leg.OL_CNTRSIZE;
            }
            else if (inst != null)
            {
                type = inst.Type.Value.ToString();
                underlying = inst.UnderlyingSymbol.Value;
                size = inst.ContractSize.Empty ? 1 : inst.ContractSize.Value;
            }
            else
            {
                var line = SymbolLine(symbol) ?? new Dictionary<string, string>();
                type = Cell(line, "Type").Length > 0 ? Cell(line, "Type") : InstrumentType.Stock.ToString();
                underlying = Cell(line, "Underlying");
                int.TryParse(Cell(line, "ContractSize"), out size);
            }
            InstrumentType parsed;
            Enum.TryParse(type, true, out parsed);
            row.RP_Type = parsed.ToString();
            row.RP_Underlying = string.IsNullOrEmpty(underlying) ? symbol : underlying;
            row.RP_CNTRSIZE = size > 0 ? size : (InstrumentHelper.IsOption(parsed) ? InstrumentHelper.StandardContractSize : 1);
        }

        /// <summary>The symbol's line in MarketData.csv, or null.</summary>
        private Dictionary<string, string> SymbolLine(string symbol)
        {
            if (_symbolFile == null)
            {
                _symbolFile = new Dictionary<string, Dictionary<string, string>>(StringComparer.OrdinalIgnoreCase);
                foreach (var entry in StubData.ReadCsv("MarketData.csv"))
                {
                    _symbolFile[Cell(entry, "Symbol")] = entry;
                }
            }
            Dictionary<string, string> line;
            _symbolFile.TryGetValue(symbol, out line);
            return line;
        }

        public bool CanReplaceOrder(string orderId)
        {
            var row = DataSet.Orders.FindByOR_OrderId(orderId);
            return row != null && row.OR_IsOpen && !row.OR_IsExercise;
        }

        /// <summary>Changes a working order (market when isMarketOrder is true, else the prices given) and fills it when
        /// it has become marketable.</summary>
        public bool ReplaceOrder(string orderId, bool? isMarketOrder, int? quantity, double? limitPrice, double? stopPrice,
            string activationCondition, DateTime? activationTime, DateTime? activationEndTime)
        {
            if (!CanReplaceOrder(orderId))
            {
                SetMessage(string.Format("Order {0} cannot be replaced", orderId));
                return false;
            }
            var row = DataSet.Orders.FindByOR_OrderId(orderId);
            if (quantity.HasValue && quantity.Value > 0 && quantity.Value != row.OR_Quantity)
            {
                int oldUnits = Math.Max(1, row.OR_Quantity);
                foreach (var leg in row.GetLegs())
                {
                    leg.OL_Quantity = leg.OL_Quantity / oldUnits * quantity.Value;
                }
                row.OR_Quantity = quantity.Value;
            }
            if (isMarketOrder == true)
            {
                row.OR_OrderType = "MKT";
                row.OR_LimitPrice = row.OR_StopPrice = null;
            }
            else
            {
                if (limitPrice.HasValue)
                    row.OR_LimitPrice = limitPrice;
                if (stopPrice.HasValue)
                    row.OR_StopPrice = stopPrice;
            }
            row.OR_ActivationCondition = activationCondition;
            row.OR_ActivationTime = activationTime;
            row.OR_ActivationEndTime = activationEndTime;
            row.OR_UpdatedTime = DateTime.Now;
            TryFill(row, "replaced");
            return true;
        }

        public bool CancelOrder(string orderId)
        {
            var row = DataSet.Orders.FindByOR_OrderId(orderId);
            if (row == null || !row.OR_IsOpen)
            {
                SetMessage(string.Format("Order {0} is not working, nothing to cancel", orderId));
                return false;
            }
            Cancel(row);
            SetMessage(string.Format("Order {0} cancelled", orderId));
            return true;
        }

        /// <summary>Cancels the working orders on the symbol (its underlying or a leg; all symbols when empty), leaving
        /// good-till orders (GTC, GTD and their + forms) when keepGoodTill is set.</summary>
        public int CancelAllOrderForSymbol(string symbol, bool keepGoodTill)
        {
            bool all = string.IsNullOrEmpty(symbol);
            var rows = DataSet.Orders.Where(r => r.OR_IsOpen
                && (all || string.Equals(r.OR_Underlying, symbol, StringComparison.OrdinalIgnoreCase)
                    || r.GetLegs().Any(l => string.Equals(l.OL_Symbol, symbol, StringComparison.OrdinalIgnoreCase)))
                && !(keepGoodTill && IsGoodTill(r.OR_Duration))).ToList();
            foreach (var row in rows)
            {
                Cancel(row);
            }
            SetMessage(string.Format("{0} order(s) cancelled{1}{2}", rows.Count, all ? "" : " for " + symbol.ToUpperInvariant(),
                keepGoodTill ? ", good-till orders kept" : ""));
            return rows.Count;
        }

        private static void Cancel(OXDataSet.OrdersRow row)
        {
            row.OR_Status = "Cancelled";
            row.OR_IsOpen = false;
            row.OR_UpdatedTime = DateTime.Now;
        }

        private static bool IsGoodTill(string duration)
        {
            return GoodTillDurations.Contains((duration ?? "").ToUpperInvariant());
        }

        /// <summary>The order's minimum move, base code and a price for its price step (the first leg's last or mid
        /// when loaded, else the price at entry).</summary>
        public bool GetOrderSymbolInfo(string orderId, ref double minMove, ref short baseCode, ref double price)
        {
            var row = DataSet.Orders.FindByOR_OrderId(orderId);
            if (row == null)
            {
                return false;
            }
            minMove = row.OR_MinMove;
            baseCode = row.OR_BaseCode;
            price = row.OR_Last;
            var legs = row.GetLegs();
            IInstrument inst = legs.Length == 0 || _instruments == null || _instruments.Instruments == null ? null : _instruments.Instruments.BySymbol(legs[0].OL_Symbol);
            if (inst != null)
            {
                price = !inst.Last.Empty && inst.Last.Value > 0 ? inst.Last.Value : (inst.Bid.Value + inst.Ask.Value) / 2;
            }
            return true;
        }

        #endregion

        #region Sessions and validation

        /// <summary>Whether the symbol's regular session is on (stocks and options 9:30-16:00 Eastern on weekdays,
        /// futures from Sunday 18:00 to Friday 17:00 with a daily 17:00-18:00 break).</summary>
        public bool IsMarketOpen(string symbol)
        {
            IInstrument inst = _instruments == null || _instruments.Instruments == null ? null : _instruments.Instruments.BySymbol(symbol);
            bool future = inst != null && (InstrumentHelper.IsFuture(inst) || InstrumentHelper.IsFutureOption(inst));
            return IsRegularSession(Clock(), future);
        }

        private static bool IsRegularSession(DateTime now, bool future)
        {
            TimeSpan t = now.TimeOfDay;
            if (future)
            {
                if (now.DayOfWeek == DayOfWeek.Saturday || (now.DayOfWeek == DayOfWeek.Sunday && t.Hours < 18)
                    || (now.DayOfWeek == DayOfWeek.Friday && t.Hours >= 17))
                    return false;
                return t.Hours != 17;
            }
            if (now.DayOfWeek == DayOfWeek.Saturday || now.DayOfWeek == DayOfWeek.Sunday)
                return false;
            return t >= new TimeSpan(9, 30, 0) && t < new TimeSpan(16, 0, 0);
        }

        private static DateTime EasternNow()
        {
            foreach (string id in new[] { "Eastern Standard Time", "America/New_York" })
            {
                try
                {
                    return TimeZoneInfo.ConvertTimeFromUtc(DateTime.UtcNow, TimeZoneInfo.FindSystemTimeZoneById(id));
                }
                catch (Exception)
                {
                }
            }
            return DateTime.Now;
        }

        /// <summary>A good-till order (of the order given to InitOrder) placed outside its regular session.</summary>
        public bool IsOrderForNextSesson()
        {
            return _order != null && _order.Legs.Count > 0 && IsGoodTill(_order.Duration)
                && !IsMarketOpen(_order.Legs[0].Symbol);
        }

        /// <summary>Questions about the order given to InitOrder, joined by '§': legs sent to open or close against what
        /// the account holds, a day order outside the session. True when there is none.</summary>
        public bool ValidateUserSettings(out string errorMessage)
        {
            var questions = new List<string>();
            if (_order != null)
            {
                foreach (var leg in _order.Legs.Where(l => l.CorrectOpenClose != PositionOpenClose.None && l.OpenClose != l.CorrectOpenClose))
                {
                    questions.Add(string.Format("{0} {1} is sent to {2}, but the position in account {3} calls for {4}. Send the order anyway?",
                        leg.Side, leg.Symbol, leg.OpenClose, _order.Account, leg.CorrectOpenClose));
                }
                if (_order.Legs.Count > 0 && string.Equals(_order.Duration, "DAY", StringComparison.OrdinalIgnoreCase)
                    && !IsMarketOpen(_order.Legs[0].Symbol))
                {
                    questions.Add("The market is closed: this day order will wait for the next regular session. Send the order anyway?");
                }
            }
            errorMessage = string.Join("§", questions);
            return questions.Count == 0;
        }

        #endregion
    }
}
