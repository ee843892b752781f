// Stand-in for the order bar's view model: the order being edited, its choices, its live prices and the events the bar raises.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using AnalyzerInterface;
using MarketData;
using PTAControls.Controls.SymbolSearchControl;

namespace OrderEntryControls.ViewModel
{
    public delegate void OrderEventHandler(object sender, IOrderInfo orderInfo);
    public delegate void ValidateOrderEventHandler(object sender, OnValidateEventArgs eventArgs);
    public delegate void AnalyzeOrderEventHandler(object sender, ISpread spread);

    /// <summary>Asked before an order is placed; a handler sets Cancel to stop it.</summary>
    public class OnValidateEventArgs : CancelEventArgs
    {
        public OnValidateEventArgs(IOrderInfo orderInfo)
        {
            OrderInfo = orderInfo;
        }

        public IOrderInfo OrderInfo { get; private set; }
    }

    /// <summary>Finds a loaded instrument by its symbol (the engine).</summary>
    public interface IInstrumentProvider
    {
        IInstrument GetInstrument(string symbol);
    }

    /// <summary>Tells whether trading a quantity of a symbol in an account opens or closes a position (the order manager).</summary>
    public interface IPositionOpenCloseProvider
    {
        PositionOpenClose GetInstrumentOpenClose(string symbol, string account, int quantity, Side side, ref string message);
    }

    public class SpreadOrderViewModel
    {
        public SpreadOrderViewModel()
        {
            DataModel = new OrderDataModel();
        }

        public OrderDataModel DataModel { get; private set; }
    }

    /// <summary>The order on the bar and what the user does with it: every edit keeps the legs, the quantity and the
    /// prices consistent (leg quantity = unit ratio x order quantity; limit and stop per unit, signed for spreads).</summary>
    public class OrderDataModel
    {
        private IOrderInfo _orderInfo;
        private SymbolSearchControl _symbolSearchControl;

        public OrderDataModel()
        {
            OrderSettings = new OrderSettings();
            GeneratedInfo = new GeneratedOrderInfo(this);
        }

        public IOrderSettings OrderSettings { get; private set; }

        public GeneratedOrderInfo GeneratedInfo { get; private set; }

        public SymbolSearchControl SymbolSearchControl
        {
            get { return _symbolSearchControl; }
            set { _symbolSearchControl = value; }
        }

        /// <summary>The order shown on the bar (null when the bar is empty). Setting it subscribes it to the live prices.</summary>
        public IOrderInfo OrderInfo
        {
            get { return _orderInfo; }
            set
            {
                _orderInfo = value;
                if (value != null)
                {
                    FitToSettings(value);
                    TakeLastFromQuotes(value);
                }
                GeneratedInfo.Attach(value);
                OrderInfoChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public event OrderEventHandler PlaceOrder;
        public event OrderEventHandler ClearOrder;
        public event ValidateOrderEventHandler ValidateOrder;
        public event AnalyzeOrderEventHandler AnalyzeOrder;
        /// <summary>Another order (or none) is on the bar.</summary>
        public event EventHandler OrderInfoChanged;

        /// <summary>An order type, account, duration or route that the settings' lists do not hold becomes the first of
        /// the list (an empty list keeps the order's own; see also the account rule below).</summary>
        private void FitToSettings(IOrderInfo oi)
        {
            var settings = OrderSettings;
            oi.OrderType = Pick(settings.OrderTypes.Select(t => t.Tag), oi.OrderType);
            oi.Duration = Pick(settings.Durations.Select(d => d.Tag), oi.Duration);
            oi.Route = Pick(settings.Routes, oi.Route);
            // A closing, rolling or replacing order keeps the account that holds the position or the order.
            bool ownAccount = !string.IsNullOrEmpty(oi.Account) && (oi.PositionAction == PositionActionType.Close
                || oi.PositionAction == PositionActionType.Roll || oi.PositionAction == PositionActionType.Replace);
            string account = ownAccount ? oi.Account : Pick(settings.Accounts.Select(a => a.Account), oi.Account);
            if (account != oi.Account)
            {
                oi.Account = account;
                foreach (var leg in oi.Legs)
                    UpdateOpenClose(leg);
            }
        }

        /// <summary>A single-leg order handed over without a last price (customize, duplicate, opposite) takes it from
        /// its instrument's quotes (the last, else the mid), as new orders do; its price step was then given for the
        /// lowest price band of a packed minimum move (-threshold.below above, e.g. -3.0105), so it becomes the band's of
        /// that price.</summary>
        private void TakeLastFromQuotes(IOrderInfo oi)
        {
            IInstrument inst = !oi.IsSingleLeg || oi.Last != 0 || GeneratedInfo.InstrumentProvider == null ? null
                : GeneratedInfo.InstrumentProvider.GetInstrument(oi.Legs[0].Symbol);
            if (inst == null)
                return;
            oi.Last = !inst.Last.Empty && inst.Last.Value != 0 ? inst.Last.Value : (inst.Ask.Value + inst.Bid.Value) / 2;
            int packed = (int)(oi.MinMove * -10000.0);
            int below = packed % 10000 / 100, above = packed % 100;
            if (packed > 0 && below > 0 && oi.Last > packed / 10000)
                OrderSettings.PriceInc = OrderSettings.PriceInc / below * above;
        }

        private static string Pick(IEnumerable<string> list, string wanted)
        {
            var items = list.ToList();
            string found = items.FirstOrDefault(x => string.Equals(x, wanted, StringComparison.OrdinalIgnoreCase));
            return found ?? (items.Count > 0 ? items[0] : wanted);
        }

        /// <summary>Empties the bar.</summary>
        public void Clear()
        {
            OrderInfo = null;
        }

        /// <summary>Checks the order, asks ValidateOrder and (when the settings say so) the user, then raises PlaceOrder.
        /// Returns whether PlaceOrder was raised.</summary>
        public bool RaisePlaceOrder(object sender, IOrderInfo orderInfo)
        {
            if (orderInfo == null)
                return false;
            string error = CheckOrder(orderInfo);
            if (error != null)
            {
                MessageBox.Show(error, "Order", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
            var args = new OnValidateEventArgs(orderInfo);
            ValidateOrder?.Invoke(sender, args);
            if (args.Cancel)
                return false;
            if (OrderSettings.ShowConfirmation
                && MessageBox.Show("Send this order?" + Environment.NewLine + Environment.NewLine + orderInfo,
                    "Confirm Order", MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
                return false;
            PlaceOrder?.Invoke(sender, orderInfo);
            return true;
        }

        /// <summary>The Send button.</summary>
        public bool Send()
        {
            return RaisePlaceOrder(this, _orderInfo);
        }

        /// <summary>The Clear button: empties the bar and raises ClearOrder with the order that was on it.</summary>
        public void RaiseClearOrder()
        {
            var oi = _orderInfo;
            Clear();
            ClearOrder?.Invoke(this, oi);
        }

        /// <summary>The Analyze button: raises AnalyzeOrder with the order's spread.</summary>
        public void RaiseAnalyzeOrder()
        {
            ISpread spread = GeneratedInfo.Spread;
            if (spread != null && spread.Legs.Count > 0)
                AnalyzeOrder?.Invoke(this, spread);
        }

        /// <summary>What keeps the order from being sent, or null.</summary>
        public static string CheckOrder(IOrderInfo oi)
        {
            if (oi.Legs.Count == 0)
                return "The order has no legs.";
            if (oi.Legs.Count > 1 && Constants.DisableSpreadsTrading)
                return "Spread trading is disabled.";
            if (oi.Legs.Any(l => string.IsNullOrEmpty(l.Symbol)))
                return "Choose a symbol for every leg.";
            if (oi.Legs.Any(l => l.Quantity == 0) || oi.Quantity <= 0)
                return "The quantity must be greater than zero.";
            if ((oi.OrderType == "LMT" || oi.OrderType == "STL") && oi.LimitPrice == null)
                return "Enter a limit price.";
            if ((oi.OrderType == "STP" || oi.OrderType == "STL") && oi.StopPrice == null)
                return "Enter a stop price.";
            return null;
        }

        #region Edits

        public static int SignOf(Side side)
        {
            return side == Side.Sell || side == Side.Short ? -1 : 1;
        }

        private static int Gcd(int a, int b)
        {
            while (b != 0)
            {
                int t = a % b;
                a = b;
                b = t;
            }
            return a;
        }

        /// <summary>Sets the number of spread units, scaling every leg by it.</summary>
        public static void SetQuantity(IOrderInfo oi, int quantity)
        {
            if (oi == null || quantity <= 0 || quantity == oi.Quantity)
                return;
            int unit = oi.Legs.Aggregate(0, (g, l) => Gcd(g, Math.Abs(l.Quantity)));
            if (unit > 0)
            {
                foreach (var leg in oi.Legs)
                    leg.Quantity = leg.Quantity / unit * quantity;
            }
            oi.Quantity = quantity;
        }

        public void SetQuantity(int quantity)
        {
            SetQuantity(_orderInfo, quantity);
        }

        public void SetAccount(string account)
        {
            if (_orderInfo == null || _orderInfo.Account == account)
                return;
            _orderInfo.Account = account;
            foreach (var leg in _orderInfo.Legs)
                UpdateOpenClose(leg);
        }

        public void SetLegSide(IOrderLegInfo leg, Side side)
        {
            leg.Side = side;
            leg.Quantity = SignOf(side) * Math.Abs(leg.Quantity);
            LegsChanged(leg);
        }

        /// <summary>Sets a leg's size (unsigned; the side gives the sign).</summary>
        public void SetLegQuantity(IOrderLegInfo leg, int quantity)
        {
            if (quantity <= 0)
                return;
            leg.Quantity = SignOf(leg.Side) * quantity;
            LegsChanged(leg);
        }

        /// <summary>Sets the order type; a stop order without a stop price starts from the limit price.</summary>
        public void SetOrderType(string orderType)
        {
            if (_orderInfo == null)
                return;
            _orderInfo.OrderType = orderType;
            if ((orderType == "STP" || orderType == "STL") && _orderInfo.StopPrice == null)
                _orderInfo.StopPrice = _orderInfo.LimitPrice;
        }

        public void SetLegOpenClose(IOrderLegInfo leg, PositionOpenClose openClose)
        {
            leg.OpenClose = openClose;
        }

        /// <summary>Puts another instrument on the leg: a roll target of the order, else a loaded instrument.</summary>
        public void SetLegSymbol(IOrderLegInfo leg, string symbol)
        {
            symbol = (symbol ?? "").Trim().ToUpperInvariant();
            if (symbol.Length == 0 || symbol == leg.Symbol)
                return;
            leg.Symbol = symbol;
            var target = _orderInfo == null ? null
                : _orderInfo.AllTargetOptions.FirstOrDefault(t => string.Equals(t.Symbol, symbol, StringComparison.OrdinalIgnoreCase));
            IInstrument inst = GeneratedInfo.InstrumentProvider == null ? null : GeneratedInfo.InstrumentProvider.GetInstrument(symbol);
            if (target != null)
            {
                leg.InstrType = target.InstrType;
                leg.UnderlyingSymbol = target.UnderlyingSymbol;
                leg.ExpirationDate = target.ExpirationDate;
                leg.EndTradingLocalTime = target.EndTradingLocalTime;
                leg.StrikePrice = target.StrikePrice;
                leg.OptionType = target.OptionType;
                leg.ExpiryType = target.ExpiryType;
                leg.ContractSize = target.ContractSize;
            }
            else if (inst != null)
            {
                leg.InstrType = inst.Type.Value;
                leg.UnderlyingSymbol = inst.UnderlyingSymbol.Value;
                bool option = InstrumentHelper.IsOption(inst);
                leg.ExpirationDate = option ? inst.Expiration.Value : (DateTime?)null;
                leg.EndTradingLocalTime = option ? inst.EndTradingTime.Value : (DateTime?)null;
                leg.StrikePrice = option ? inst.Strike.Value : (double?)null;
                leg.OptionType = option ? inst.OptType.Value : (OptionType?)null;
                leg.ExpiryType = option ? inst.ExpirType.Value : default(ExpiryType);
                leg.ContractSize = option ? inst.ContractSize.Value : 0;
            }
            LegsChanged(leg);
        }

        /// <summary>Adds a bought leg of one order unit on the symbol.</summary>
        public IOrderLegInfo AddLeg(string symbol)
        {
            if (_orderInfo == null)
                return null;
            var leg = new OrderLegInfo { OrderInfo = _orderInfo, Side = Side.Buy, Quantity = Math.Max(1, _orderInfo.Quantity) };
            _orderInfo.Legs.Add(leg);
            SetLegSymbol(leg, symbol);
            return leg;
        }

        public void RemoveLeg(IOrderLegInfo leg)
        {
            if (_orderInfo != null && _orderInfo.Legs.Remove(leg))
                LegsChanged(null);
        }

        private void UpdateOpenClose(IOrderLegInfo leg)
        {
            var provider = GeneratedInfo.PositionOpenCloseProvider;
            if (provider == null || string.IsNullOrEmpty(leg.Symbol) || _orderInfo.PositionAction == PositionActionType.Close
                || (_orderInfo.PositionAction == PositionActionType.Roll && !leg.IsRollTarget))
                return;
            string msg = null;
            leg.OpenClose = leg.CorrectOpenClose = provider.GetInstrumentOpenClose(leg.Symbol, _orderInfo.Account, Math.Abs(leg.Quantity), leg.Side, ref msg);
        }

        /// <summary>After a leg edit: open/close, quantity (common divisor of the legs), side, prices.</summary>
        private void LegsChanged(IOrderLegInfo leg)
        {
            var oi = _orderInfo;
            if (oi == null)
                return;
            if (leg != null)
                UpdateOpenClose(leg);
            int gcd = oi.Legs.Aggregate(0, (g, l) => Gcd(g, Math.Abs(l.Quantity)));
            if (gcd > 0)
                oi.Quantity = gcd;
            ISpread spread = GeneratedInfo.Spread;
            if (spread != null && oi.PositionAction != PositionActionType.Roll && spread.Legs.Count == oi.Legs.Count)
            {
                oi.SpreadSide = SpreadHelper.GetSpreadSide(spread);
                oi.SpreadName = SpreadHelper.GetSpreadName(spread);
                oi.SpreadDescription = SpreadHelper.GetDescription(spread);
            }
            GeneratedInfo.LegsEdited();
        }

        #endregion
    }
}
