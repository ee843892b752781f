// Stand-in for the order bar's live order data: the order's spread, its quotes and reward/risk from the order market data provider, and the prices it fills in.
using System;
using System.ComponentModel;
using System.Linq;
using AnalyzerInterface;
using MarketData;

namespace OrderEntryControls.ViewModel
{
    /// <summary>Follows the bar's order: subscribes it to the OrderMarketDataProvider, keeps the bid, ask, mid, last, max
    /// reward and max risk it ticks, and fills the limit (and a missing stop) with the natural price (ask, or mid when
    /// UseMidPrice) until StopDataUpdate or a pinned price. Serves the order's spread to the chain.</summary>
    public class GeneratedOrderInfo : ISpreadProvider, INotifyPropertyChanged
    {
        private readonly OrderDataModel _owner;
        private IOrderMarketDataProvider _marketData;
        private IOrderInfo _order;
        private bool _followQuotes;

        internal GeneratedOrderInfo(OrderDataModel owner)
        {
            _owner = owner;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public IInstrumentProvider InstrumentProvider { get; set; }

        public IPositionOpenCloseProvider PositionOpenCloseProvider { get; set; }

        public bool UseMidPrice { get; set; }

        public IOrderMarketDataProvider OrderMarketDataProvider
        {
            get { return _marketData; }
            set
            {
                if (_marketData != null)
                {
                    _marketData.PriceTick -= OnPriceTick;
                    _marketData.Clear();
                }
                _marketData = value;
                if (_marketData != null)
                {
                    _marketData.PriceTick += OnPriceTick;
                    if (_order != null)
                        _marketData.Subscribe(_order);
                }
            }
        }

        public double? Bid { get; private set; }
        public double? Ask { get; private set; }
        public double? Mid { get; private set; }
        public double? Last { get; private set; }
        public object MaxReward { get; private set; }
        public object MaxRisk { get; private set; }

        /// <summary>From now on quotes no longer replace the prices on the bar (they are still shown).</summary>
        public void StopDataUpdate()
        {
            _followQuotes = false;
        }

        /// <summary>The order's legs as a spread (ratio = leg quantity) on the loaded instruments, without the order's
        /// description (a spread made from it is described from its own legs); null without an order.</summary>
        public ISpread Spread
        {
            get
            {
                var oi = _order;
                if (oi == null)
                    return null;
                var spread = new Spread { Name = oi.SpreadName, Side = oi.SpreadSide };
                foreach (var leg in oi.Legs)
                {
                    IInstrument inst = InstrumentProvider == null || string.IsNullOrEmpty(leg.Symbol) ? null : InstrumentProvider.GetInstrument(leg.Symbol);
                    if (inst != null && leg.Quantity != 0)
                        spread.Legs.Add(new Spread.Leg(inst, leg.Quantity));
                }
                return spread;
            }
        }

        internal void Attach(IOrderInfo oi)
        {
            _order = oi;
            _followQuotes = oi != null && !oi.PricePinned;
            Bid = Ask = Mid = null;
            Last = oi != null && oi.IsSingleLeg && oi.Last != 0 ? oi.Last : (double?)null;
            MaxReward = MaxRisk = null;
            if (oi != null && !oi.PricePinned)
                FillPrices();
            Resubscribe();
            OnPropertyChanged(null);
        }

        /// <summary>Follows the order's current legs.</summary>
        internal void Resubscribe()
        {
            if (_marketData == null)
                return;
            if (_order == null)
                _marketData.Clear();
            else
                _marketData.Subscribe(_order);
        }

        /// <summary>After a leg edit: a new natural price unless pinned, and quotes of the new legs.</summary>
        internal void LegsEdited()
        {
            if (_order != null && !_order.PricePinned)
                FillPrices();
            Resubscribe();
        }

        /// <summary>The natural price of one unit from the instruments' quotes (unsigned for a single leg).</summary>
        private void FillPrices()
        {
            ISpread spread = Spread;
            if (spread == null || spread.Legs.Count == 0 || spread.Legs.Count != _order.Legs.Count)
                return;
            ISpread unit = spread.AsSingle();
            double? price = UseMidPrice ? SpreadHelper.GetMid(unit) : SpreadHelper.GetAsk(unit);
            if (price.HasValue && _order.IsSingleLeg)
                price = Math.Abs(price.Value);
            SetPrice(price);
        }

        /// <summary>Sets the limit (and a missing stop of a stop order) to the price rounded to the price increment; not
        /// while a leg has no symbol (the price would be part of the order's).</summary>
        private void SetPrice(double? price)
        {
            var oi = _order;
            if (oi == null || !price.HasValue || double.IsNaN(price.Value) || double.IsInfinity(price.Value)
                || oi.Legs.Any(l => string.IsNullOrEmpty(l.Symbol)))
                return;
            double inc = _owner.OrderSettings.PriceInc;
            double p = inc > 0 ? Math.Round(Math.Round(price.Value / inc) * inc, 6) : price.Value;
            oi.LimitPrice = p;
            if (oi.StopPrice == null && (oi.OrderType == "STP" || oi.OrderType == "STL"))
                oi.StopPrice = p;
        }

        private void OnPriceTick(string field, object value)
        {
            if (_order == null)
                return;
            double? d = value is double ? (double?)(double)value : null;
            switch (field)
            {
                case "Bid":
                    Bid = d;
                    break;
                case "Ask":
                    Ask = d;
                    if (_followQuotes && !UseMidPrice && !_order.PricePinned)
                        SetPrice(d);
                    break;
                case "Mid":
                    Mid = d;
                    if (_followQuotes && UseMidPrice && !_order.PricePinned)
                        SetPrice(d);
                    break;
                case "Last":
                    Last = d;
                    break;
                case "MaxReward":
                    MaxReward = value;
                    break;
                case "MaxRisk":
                    MaxRisk = value;
                    break;
                default:
                    return;
            }
            OnPropertyChanged(field);
        }

        private void OnPropertyChanged(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
