// Stand-in for the maker's order description: the order, its legs and its price data, with change notifications for binding.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;

namespace AnalyzerInterface
{
    public interface IOrderLegInfo : INotifyPropertyChanged
    {
        /// <summary>The order that holds the leg.</summary>
        IOrderInfo OrderInfo { get; set; }
        string Symbol { get; set; }
        string UnderlyingSymbol { get; set; }
        InstrumentType InstrType { get; set; }
        bool IsOption { get; }
        /// <summary>Signed quantity: positive bought, negative sold.</summary>
        int Quantity { get; set; }
        Side Side { get; set; }
        PositionOpenClose OpenClose { get; set; }
        /// <summary>The open/close that the account's positions call for (OpenClose may be changed by the user).</summary>
        PositionOpenClose CorrectOpenClose { get; set; }
        DateTime? ExpirationDate { get; set; }
        DateTime? EndTradingLocalTime { get; set; }
        double? StrikePrice { get; set; }
        OptionType? OptionType { get; set; }
        ExpiryType ExpiryType { get; set; }
        int ContractSize { get; set; }
        /// <summary>A leg that a roll opens (or may open).</summary>
        bool IsRollTarget { get; set; }
        /// <summary>For a roll target, the closing leg that it replaces.</summary>
        IOrderLegInfo RollSource { get; set; }
        /// <summary>A copy of the leg (same order, no notification handlers).</summary>
        IOrderLegInfo Clone();
    }

    public interface IOrderInfo : INotifyPropertyChanged
    {
        BindingList<IOrderLegInfo> Legs { get; }
        bool IsSingleLeg { get; }
        /// <summary>Options that a roll may open (the targets the user can pick from).</summary>
        IEnumerable<IOrderLegInfo> AllTargetOptions { get; set; }

        string OrderId { get; set; }
        PositionActionType PositionAction { get; set; }
        string Account { get; set; }
        string UnderlyingSymbol { get; set; }
        string SpreadName { get; set; }
        string SpreadDescription { get; set; }
        Side SpreadSide { get; set; }
        /// <summary>Number of spread units.</summary>
        int Quantity { get; set; }
        /// <summary>Order type code (MKT, LMT, STP, STL).</summary>
        string OrderType { get; set; }
        string Duration { get; set; }
        string Route { get; set; }
        string AdvancedOptions { get; set; }
        double? LimitPrice { get; set; }
        double? StopPrice { get; set; }
        /// <summary>When set, quotes do not replace the limit and stop prices.</summary>
        bool PricePinned { get; set; }
        /// <summary>Value of one point of price (an option's contract size; 1 without option legs).</summary>
        double BigPoint { get; set; }
        double MinMove { get; set; }
        int BaseCode { get; set; }
        double Last { get; set; }
        string ActivationCondition { get; set; }
        DateTime? ActivationTime { get; set; }
        DateTime? ActivationEndTime { get; set; }
    }

    /// <summary>Base of the order classes: raises PropertyChanged, on the Synchronize object's thread when one is set.</summary>
    public abstract class NotifyingObject : INotifyPropertyChanged
    {
        /// <summary>When set (e.g. to a control), change notifications are marshalled to its thread.</summary>
        [Browsable(false)]
        public ISynchronizeInvoke Synchronize { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;

        protected bool Set<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(field, value))
                return false;
            field = value;
            OnPropertyChanged(propertyName);
            return true;
        }

        protected void OnPropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler == null)
                return;
            var args = new PropertyChangedEventArgs(propertyName);
            var sync = Synchronize;
            if (sync != null && sync.InvokeRequired)
                sync.BeginInvoke(handler, new object[] { this, args });
            else
                handler(this, args);
        }
    }

    public class OrderLegInfo : NotifyingObject, IOrderLegInfo
    {
        private IOrderInfo _orderInfo;
        private string _symbol;
        private string _underlyingSymbol;
        private InstrumentType _instrType;
        private int _quantity;
        private Side _side;
        private PositionOpenClose _openClose;
        private PositionOpenClose _correctOpenClose;
        private DateTime? _expirationDate;
        private DateTime? _endTradingLocalTime;
        private double? _strikePrice;
        private OptionType? _optionType;
        private ExpiryType _expiryType;
        private int _contractSize;
        private bool _isRollTarget;
        private IOrderLegInfo _rollSource;

        [Browsable(false)]
        public IOrderInfo OrderInfo { get { return _orderInfo; } set { _orderInfo = value; } }
        public string Symbol { get { return _symbol; } set { Set(ref _symbol, value); } }
        public string UnderlyingSymbol { get { return _underlyingSymbol; } set { Set(ref _underlyingSymbol, value); } }
        public InstrumentType InstrType
        {
            get { return _instrType; }
            set
            {
                if (Set(ref _instrType, value))
                    OnPropertyChanged("IsOption");
            }
        }
        public bool IsOption { get { return InstrumentHelper.IsOption(_instrType); } }
        public int Quantity { get { return _quantity; } set { Set(ref _quantity, value); } }
        public Side Side { get { return _side; } set { Set(ref _side, value); } }
        public PositionOpenClose OpenClose { get { return _openClose; } set { Set(ref _openClose, value); } }
        public PositionOpenClose CorrectOpenClose { get { return _correctOpenClose; } set { Set(ref _correctOpenClose, value); } }
        public DateTime? ExpirationDate { get { return _expirationDate; } set { Set(ref _expirationDate, value); } }
        public DateTime? EndTradingLocalTime { get { return _endTradingLocalTime; } set { Set(ref _endTradingLocalTime, value); } }
        public double? StrikePrice { get { return _strikePrice; } set { Set(ref _strikePrice, value); } }
        public OptionType? OptionType { get { return _optionType; } set { Set(ref _optionType, value); } }
        public ExpiryType ExpiryType { get { return _expiryType; } set { Set(ref _expiryType, value); } }
        public int ContractSize { get { return _contractSize; } set { Set(ref _contractSize, value); } }
        public bool IsRollTarget { get { return _isRollTarget; } set { Set(ref _isRollTarget, value); } }
        [Browsable(false)]
        public IOrderLegInfo RollSource { get { return _rollSource; } set { Set(ref _rollSource, value); } }

        public IOrderLegInfo Clone()
        {
            return new OrderLegInfo
            {
                Synchronize = Synchronize,
                _orderInfo = _orderInfo,
                _symbol = _symbol,
                _underlyingSymbol = _underlyingSymbol,
                _instrType = _instrType,
                _quantity = _quantity,
                _side = _side,
                _openClose = _openClose,
                _correctOpenClose = _correctOpenClose,
                _expirationDate = _expirationDate,
                _endTradingLocalTime = _endTradingLocalTime,
                _strikePrice = _strikePrice,
                _optionType = _optionType,
                _expiryType = _expiryType,
                _contractSize = _contractSize,
                _isRollTarget = _isRollTarget,
                _rollSource = _rollSource,
            };
        }

        public override string ToString()
        {
            var sb = new StringBuilder();
            sb.AppendFormat("{0} {1} {2}", Side, Math.Abs(Quantity), Symbol);
            if (IsOption && ExpirationDate.HasValue)
                sb.AppendFormat(" {0:yyyy-MM-dd} {1} {2}", ExpirationDate.Value, StrikePrice, OptionType);
            if (OpenClose != PositionOpenClose.None)
                sb.Append(" to ").Append(OpenClose);
            return sb.ToString();
        }
    }

    public class OrderInfo : NotifyingObject, IOrderInfo
    {
        private readonly BindingList<IOrderLegInfo> _legs = new BindingList<IOrderLegInfo>();
        private IEnumerable<IOrderLegInfo> _allTargetOptions = new List<IOrderLegInfo>();
        private string _orderId;
        private PositionActionType _positionAction;
        private string _account;
        private string _underlyingSymbol;
        private string _spreadName;
        private string _spreadDescription;
        private Side _spreadSide;
        private int _quantity;
        private string _orderType;
        private string _duration;
        private string _route;
        private string _advancedOptions;
        private double? _limitPrice;
        private double? _stopPrice;
        private bool _pricePinned;
        private double _bigPoint = 1;
        private double _realPositionCost;
        private double _minMove;
        private int _baseCode;
        private double _last;
        private string _activationCondition;
        private DateTime? _activationTime;
        private DateTime? _activationEndTime;

        public OrderInfo()
        {
            _legs.ListChanged += (s, e) =>
            {
                OnPropertyChanged("Legs");
                OnPropertyChanged("IsSingleLeg");
            };
        }

        public BindingList<IOrderLegInfo> Legs { get { return _legs; } }
        public bool IsSingleLeg { get { return _legs.Count == 1; } }
        public IEnumerable<IOrderLegInfo> AllTargetOptions { get { return _allTargetOptions; } set { Set(ref _allTargetOptions, value ?? new List<IOrderLegInfo>()); } }
        public string OrderId { get { return _orderId; } set { Set(ref _orderId, value); } }
        public PositionActionType PositionAction { get { return _positionAction; } set { Set(ref _positionAction, value); } }
        public string Account { get { return _account; } set { Set(ref _account, value); } }
        public string UnderlyingSymbol { get { return _underlyingSymbol; } set { Set(ref _underlyingSymbol, value); } }
        public string SpreadName { get { return _spreadName; } set { Set(ref _spreadName, value); } }
        public string SpreadDescription { get { return _spreadDescription; } set { Set(ref _spreadDescription, value); } }
        public Side SpreadSide { get { return _spreadSide; } set { Set(ref _spreadSide, value); } }
        public int Quantity { get { return _quantity; } set { Set(ref _quantity, value); } }
        public string OrderType { get { return _orderType; } set { Set(ref _orderType, value); } }
        public string Duration { get { return _duration; } set { Set(ref _duration, value); } }
        public string Route { get { return _route; } set { Set(ref _route, value); } }
        public string AdvancedOptions { get { return _advancedOptions; } set { Set(ref _advancedOptions, value); } }
        public double? LimitPrice { get { return _limitPrice; } set { Set(ref _limitPrice, value); } }
        public double? StopPrice { get { return _stopPrice; } set { Set(ref _stopPrice, value); } }
        public bool PricePinned { get { return _pricePinned; } set { Set(ref _pricePinned, value); } }
        public double BigPoint { get { return _bigPoint; } set { Set(ref _bigPoint, value); } }
        public double RealPositionCost { get { return _realPositionCost; } set { Set(ref _realPositionCost, value); } }
        public double MinMove { get { return _minMove; } set { Set(ref _minMove, value); } }
        public int BaseCode { get { return _baseCode; } set { Set(ref _baseCode, value); } }
        public double Last { get { return _last; } set { Set(ref _last, value); } }
        public string ActivationCondition { get { return _activationCondition; } set { Set(ref _activationCondition, value); } }
        public DateTime? ActivationTime { get { return _activationTime; } set { Set(ref _activationTime, value); } }
        public DateTime? ActivationEndTime { get { return _activationEndTime; } set { Set(ref _activationEndTime, value); } }

        /// <summary>The order as text for the log: action, side, quantity, name, type, prices, account, and the legs.</summary>
        public override string ToString()
        {
            var sb = new StringBuilder();
            sb.AppendFormat("{0} {1} {2} {3} {4}", PositionAction, SpreadSide, Quantity, SpreadName, OrderType);
            if (LimitPrice.HasValue)
                sb.AppendFormat(" Limit {0}", LimitPrice.Value);
            if (StopPrice.HasValue)
                sb.AppendFormat(" Stop {0}", StopPrice.Value);
            sb.AppendFormat(" {0} {1} {2}", Duration, Route, Account);
            if (!string.IsNullOrEmpty(OrderId))
                sb.AppendFormat(" Order {0}", OrderId);
            if (!string.IsNullOrEmpty(AdvancedOptions))
                sb.AppendFormat(" [{0}]", AdvancedOptions);
            foreach (var leg in Legs)
                sb.Append(Environment.NewLine).Append("  ").Append(leg);
            return sb.ToString();
        }
    }

    /// <summary>A trading account: its name, the alias shown for it, and the instruments it trades
    /// (EquityOption for a stock and option account, Future for a futures account).</summary>
    public class AccountData
    {
        public AccountData(string account, InstrumentType type)
        {
            Account = account;
            Type = type;
        }

        public string Account { get; set; }
        public string Alias { get; set; }
        public InstrumentType Type { get; set; }

        public override string ToString()
        {
            return string.IsNullOrEmpty(Alias) ? Account : Alias;
        }

        public override bool Equals(object obj)
        {
            var other = obj as AccountData;
            return other != null && other.Account == Account;
        }

        public override int GetHashCode()
        {
            return Account == null ? 0 : Account.GetHashCode();
        }
    }

    /// <summary>The order bar's choices for the current kind of order.</summary>
    public interface IOrderSettings : INotifyPropertyChanged
    {
        BindingList<AccountData> Accounts { get; set; }
        BindingList<DurationTag> Durations { get; set; }
        BindingList<OrderTypeTag> OrderTypes { get; set; }
        IList<string> Routes { get; set; }
        int QuantityIncrement { get; set; }
        double PriceInc { get; set; }
        bool ShowConfirmation { get; set; }
        bool ShowAlias { get; set; }
    }

    public class OrderSettings : NotifyingObject, IOrderSettings
    {
        private BindingList<AccountData> _accounts = new BindingList<AccountData>();
        private BindingList<DurationTag> _durations = new BindingList<DurationTag>();
        private BindingList<OrderTypeTag> _orderTypes = new BindingList<OrderTypeTag>();
        private IList<string> _routes = new List<string>();
        private int _quantityIncrement = 1;
        private double _priceInc = 0.01;
        private bool _showConfirmation;
        private bool _showAlias;

        public BindingList<AccountData> Accounts { get { return _accounts; } set { Set(ref _accounts, value); } }
        public BindingList<DurationTag> Durations { get { return _durations; } set { Set(ref _durations, value); } }
        public BindingList<OrderTypeTag> OrderTypes { get { return _orderTypes; } set { Set(ref _orderTypes, value); } }
        public IList<string> Routes { get { return _routes; } set { Set(ref _routes, value); } }
        public int QuantityIncrement { get { return _quantityIncrement; } set { Set(ref _quantityIncrement, value); } }
        public double PriceInc { get { return _priceInc; } set { Set(ref _priceInc, value); } }
        public bool ShowConfirmation { get { return _showConfirmation; } set { Set(ref _showConfirmation, value); } }
        public bool ShowAlias { get { return _showAlias; } set { Set(ref _showAlias, value); } }
    }
}
