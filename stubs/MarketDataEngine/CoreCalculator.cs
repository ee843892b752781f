// Stand-in for the maker's core calculator: implied volatilities, greeks, spread values and average volatility from the loaded quotes.
using System;
using System.Collections.Generic;
using System.Linq;
using AnalyzerInterface;

namespace MarketDataEngine
{
    /// <summary>Which options the average implied volatility takes; PropertyChanged is raised when one takes another
    /// value.</summary>
    public class VolatilityAverageParameters : NotifyingObject
    {
        private bool _excludeZeroBids, _excludeZeroOpenInterest, _excludeOutsideStrikeProximity;
        private int _strikeProximity = 500;

        public bool ExcludeZeroBids { get { return _excludeZeroBids; } set { Set(ref _excludeZeroBids, value); } }
        public bool ExcludeZeroOpenInterest { get { return _excludeZeroOpenInterest; } set { Set(ref _excludeZeroOpenInterest, value); } }
        /// <summary>Leave out strikes more than StrikeProximity strikes away from the at-the-money strike.</summary>
        public bool ExcludeOutsideStrikeProximity { get { return _excludeOutsideStrikeProximity; } set { Set(ref _excludeOutsideStrikeProximity, value); } }
        public int StrikeProximity { get { return _strikeProximity; } set { Set(ref _strikeProximity, value); } }
    }

    /// <summary>The pricing core: each option's implied volatility from its mid price, values and greeks by the chosen
    /// model at any underlying price and date, spread totals, costs, maximum gain and loss, average volatility.</summary>
    public class CoreCalculator
    {
        private static CoreCalculator _default;
        private readonly Dictionary<IInstrument, KeyValuePair<string, double>> _ivCache = new Dictionary<IInstrument, KeyValuePair<string, double>>();
        private readonly VolatilityAverageParameters _averageParameters = new VolatilityAverageParameters();

        public CoreCalculator(IInstrumentsCache instruments)
        {
            Instruments = instruments;
            InterestRate = 0.05;
            Clock = () => DateTime.Now;
        }

        /// <summary>The core that handlers use: the last engine's (a core without instruments until one exists).</summary>
        public static CoreCalculator Default
        {
            get { return _default ?? (_default = new CoreCalculator(null)); }
            set { _default = value; }
        }

        public IInstrumentsCache Instruments { get; set; }
        /// <summary>Annual rate as a fraction (0.05 for 5%).</summary>
        public double InterestRate { get; set; }
        public PricingModelId Model { get; set; }
        /// <summary>Prices of stocks and the value of a position at the mid instead of the last / natural price.</summary>
        public bool UseMidPrice { get; set; }
        /// <summary>Volatility added to every implied volatility for theoretical values (a fraction; the stock
        /// volatility adjustment).</summary>
        public double VolatilityShift { get; set; }
        /// <summary>The current time (tests may fix it).</summary>
        public Func<DateTime> Clock { get; set; }

        /// <summary>The parameters in force; setting copies the values into them (one object, so that its PropertyChanged
        /// follows every change).</summary>
        public VolatilityAverageParameters AverageParameters
        {
            get { return _averageParameters; }
            set
            {
                var p = value ?? new VolatilityAverageParameters();
                _averageParameters.ExcludeZeroBids = p.ExcludeZeroBids;
                _averageParameters.ExcludeZeroOpenInterest = p.ExcludeZeroOpenInterest;
                _averageParameters.ExcludeOutsideStrikeProximity = p.ExcludeOutsideStrikeProximity;
                _averageParameters.StrikeProximity = p.StrikeProximity;
            }
        }

        /// <summary>Forgets the cached implied volatilities.</summary>
        public void Reset()
        {
            lock (_ivCache)
            {
                _ivCache.Clear();
            }
        }

        #region Prices

        private static double? ValueOrNull(Synchronized<double> f)
        {
            return f.Empty || double.IsNaN(f.Value) ? (double?)null : f.Value;
        }

        /// <summary>Mid of bid and ask (a missing or zero bid counts as 0 when there is an ask); null without an ask.</summary>
        public static double? Mid(IInstrument inst)
        {
            double? bid = ValueOrNull(inst.Bid), ask = ValueOrNull(inst.Ask);
            if (ask == null || ask.Value <= 0)
                return bid;
            return ((bid ?? 0) + ask.Value) / 2;
        }

        /// <summary>Price of a stock, index or future: the last (the mid with UseMidPrice), else the other, else the close.</summary>
        public double UnderlyingPrice(IInstrument inst)
        {
            if (inst == null)
                return double.NaN;
            double? last = ValueOrNull(inst.Last), mid = Mid(inst);
            double? p = UseMidPrice ? mid ?? last : last ?? mid;
            p = p ?? ValueOrNull(inst.Close);
            return p ?? double.NaN;
        }

        /// <summary>What one unit of the instrument costs now: the mid, or the side that opens a holding of that sign
        /// (the ask to buy, the bid to sell); the last when the quote is missing.</summary>
        public double MarketPrice(IInstrument inst, int sign, bool mid)
        {
            double? p = mid ? Mid(inst) : sign >= 0 ? ValueOrNull(inst.Ask) : ValueOrNull(inst.Bid);
            return p ?? ValueOrNull(inst.Last) ?? ValueOrNull(inst.Close) ?? double.NaN;
        }

        /// <summary>What the spread cost (in money): a real position's trade cost, a user-priced spread's price, else the
        /// legs bought at the ask and sold at the bid (all at the mid with mid), times ratio and contract size.</summary>
        public double SpreadCost(ISpread spread, bool mid)
        {
            var real = spread as RealPositionSpread;
            if (real != null && real.TradeCost != double.MinValue)
                return real.TradeCost;
            var user = spread as UserPricedSpread;
            if (user != null && spread.Legs.Count > 0)
                return user.UserPrice * Math.Max(1, SpreadHelper.Qty(spread)) * spread.Legs.Max(l => l.DataRow == null ? 1 : SpreadHelper.ContractSizeOf(l.DataRow));
            double sum = 0;
            foreach (var leg in spread.Legs)
            {
                if (leg.DataRow == null)
                    return double.NaN;
                sum += leg.Ratio * SpreadHelper.ContractSizeOf(leg.DataRow) * MarketPrice(leg.DataRow, leg.Ratio, mid);
            }
            return sum;
        }

        #endregion

        #region Options

        /// <summary>Expiration moment of an option or future: its end of trading, else its expiration date at 16:00.</summary>
        public static DateTime ExpirationOf(IInstrument inst)
        {
            if (!inst.EndTradingTime.Empty && inst.EndTradingTime.Value != default(DateTime))
                return inst.EndTradingTime.Value;
            return inst.Expiration.Value.Date.AddHours(16);
        }

        public static double YearsBetween(DateTime from, DateTime to)
        {
            return (to - from).TotalDays / OptionPricing.DaysPerYear;
        }

        public bool IsBlack(IInstrument option)
        {
            return option.Type.Value == InstrumentType.FutureOption || Model == PricingModelId.Black;
        }

        /// <summary>Implied volatility of the option's mid price now, NaN when it has none.</summary>
        public double ImpliedVolatility(IInstrument option)
        {
            if (!InstrumentHelper.IsOption(option))
                return double.NaN;
            double s = UnderlyingPrice(option.Underlying);
            double? price = Mid(option) ?? ValueOrNull(option.Last);
            DateTime now = Clock();
            double t = YearsBetween(now, ExpirationOf(option));
            if (price == null || double.IsNaN(s) || t <= 0)
                return double.NaN;
            string key = string.Join("|", price.Value, s, t.ToString("0.00000"), InterestRate, IsBlack(option));
            lock (_ivCache)
            {
                KeyValuePair<string, double> cached;
                if (_ivCache.TryGetValue(option, out cached) && cached.Key == key)
                    return cached.Value;
            }
            double iv = OptionPricing.ImpliedVolatility(option.OptType.Value == OptionType.Call, price.Value, s,
                option.Strike.Value, t, InterestRate, IsBlack(option));
            lock (_ivCache)
            {
                _ivCache[option] = new KeyValuePair<string, double>(key, iv);
            }
            return iv;
        }

        /// <summary>The volatility that theoretical values use: the implied one plus VolatilityShift; when the option
        /// has none, the average of its underlying at its expiration (exact is then false).</summary>
        public double VolatilityFor(IInstrument option, out bool exact)
        {
            double iv = ImpliedVolatility(option);
            exact = !double.IsNaN(iv);
            if (!exact)
                iv = GetAverage(option.UnderlyingSymbol.Value, ExpirationOf(option));
            return Math.Max(0.001, iv + VolatilityShift);
        }

        /// <summary>Value and greeks of one unit (share) of the instrument when its underlying is at s, at a moment.</summary>
        public Greeks LegGreeks(IInstrument inst, double s, DateTime at, out bool exact)
        {
            exact = true;
            if (!InstrumentHelper.IsOption(inst))
                return new Greeks { Value = s, Delta = 1 };
            double sigma = VolatilityFor(inst, out exact);
            double t = Math.Max(0, YearsBetween(at, ExpirationOf(inst)));
            return OptionPricing.Compute(inst.OptType.Value == OptionType.Call, s, inst.Strike.Value, t, InterestRate, sigma, IsBlack(inst));
        }

        /// <summary>Underlying price of a leg when the spread's main underlying is at mainPrice (null: now): legs on
        /// another underlying (e.g. another future month) move in proportion.</summary>
        public double LegUnderlyingPrice(IInstrument inst, IInstrument main, double? mainPrice)
        {
            IInstrument und = InstrumentHelper.IsOption(inst) ? inst.Underlying : inst;
            double now = UnderlyingPrice(und);
            if (mainPrice == null)
                return now;
            if (und == null || main == null || und == main)
                return mainPrice.Value;
            double mainNow = UnderlyingPrice(main);
            return mainNow > 0 && !double.IsNaN(now) ? now * mainPrice.Value / mainNow : mainPrice.Value;
        }

        /// <summary>Totals of the spread (ratio x contract size x unit greeks) at the main underlying's price (null:
        /// now) and moment; exact is false when a leg had no implied volatility or no quote.</summary>
        public Greeks SpreadGreeks(ISpread spread, double? mainPrice, DateTime at, out bool exact)
        {
            exact = true;
            var total = new Greeks();
            IInstrument main = spread.GetUnderlying();
            foreach (var leg in spread.Legs)
            {
                if (leg.DataRow == null)
                    continue;
                double s = LegUnderlyingPrice(leg.DataRow, main, mainPrice);
                if (double.IsNaN(s))
                {
                    exact = false;
                    continue;
                }
                bool legExact;
                total = total + LegGreeks(leg.DataRow, s, at, out legExact) * (leg.Ratio * SpreadHelper.ContractSizeOf(leg.DataRow));
                exact &= legExact;
            }
            return total;
        }

        /// <summary>The earliest expiration among the spread's option and future legs, null without any.</summary>
        public static DateTime? FirstExpiration(ISpread spread)
        {
            var dates = spread.Legs.Where(l => l.DataRow != null && (InstrumentHelper.IsOption(l.DataRow) || InstrumentHelper.IsFuture(l.DataRow)))
                .Select(l => ExpirationOf(l.DataRow)).ToList();
            return dates.Count == 0 ? (DateTime?)null : dates.Min();
        }

        /// <summary>Largest gain and loss (negative) of the spread at its first expiration against its cost; infinite
        /// when the payoff keeps rising or falling with the underlying. False when a leg lacks data.</summary>
        public bool MaxGainLoss(ISpread spread, bool mid, out double gain, out double loss)
        {
            gain = loss = double.NaN;
            if (spread.Legs.Count == 0 || spread.Legs.Any(l => l.DataRow == null))
                return false;
            double cost = SpreadCost(spread, mid);
            IInstrument main = spread.GetUnderlying();
            double now = UnderlyingPrice(main);
            if (double.IsNaN(cost) || double.IsNaN(now))
                return false;
            DateTime at = FirstExpiration(spread) ?? Clock();
            var strikes = spread.Legs.Where(l => InstrumentHelper.IsOption(l.DataRow)).Select(l => l.DataRow.Strike.Value).ToList();
            double top = Math.Max(now, strikes.Count > 0 ? strikes.Max() : now) * 3;
            var prices = new List<double> { 1e-6, now, top };
            prices.AddRange(strikes);
            for (int i = 1; i < 150; i++)
                prices.Add(top * i / 150.0);
            double max = double.MinValue, min = double.MaxValue;
            bool exact;
            foreach (double p in prices)
            {
                double v = SpreadGreeks(spread, p, at, out exact).Value;
                max = Math.Max(max, v);
                min = Math.Min(min, v);
            }
            // Above every strike calls, stocks and futures move one for one with the underlying.
            double slope = spread.Legs.Where(l => !InstrumentHelper.IsOption(l.DataRow) || l.DataRow.OptType.Value == OptionType.Call)
                .Sum(l => (double)l.Ratio * SpreadHelper.ContractSizeOf(l.DataRow));
            gain = slope > 0 ? double.PositiveInfinity : max - cost;
            loss = slope < 0 ? double.NegativeInfinity : min - cost;
            return true;
        }

        #endregion

        #region Average volatility

        /// <summary>Average implied volatility of an underlying's loaded options at a moment, by AverageParameters: the
        /// average of each expiration, interpolated in variance between the expirations around the moment (the
        /// nearest one's before the first and after the last); 0 without any.</summary>
        public double GetAverage(string underlying, DateTime at)
        {
            if (Instruments == null || string.IsNullOrEmpty(underlying))
                return 0;
            IInstrument und = Instruments.BySymbol(underlying);
            double s = UnderlyingPrice(und);
            DateTime now = Clock();
            var p = AverageParameters;
            var points = new List<KeyValuePair<double, double>>();
            var groups = Instruments.Where(i => InstrumentHelper.IsOption(i)
                    && string.Equals(i.UnderlyingSymbol.Value, underlying, StringComparison.OrdinalIgnoreCase)
                    && ExpirationOf(i) > now)
                .GroupBy(i => ExpirationOf(i)).OrderBy(g => g.Key);
            foreach (var g in groups)
            {
                var strikes = g.Select(i => i.Strike.Value).Distinct().OrderBy(k => k).ToList();
                int atm = double.IsNaN(s) ? strikes.Count / 2
                    : strikes.IndexOf(strikes.OrderBy(k => Math.Abs(k - s)).First());
                var ivs = g.Where(i => !(p.ExcludeZeroBids && (i.Bid.Empty || i.Bid.Value <= 0))
                        && !(p.ExcludeZeroOpenInterest && i.OpenInterest.Value <= 0)
                        && !(p.ExcludeOutsideStrikeProximity && Math.Abs(strikes.IndexOf(i.Strike.Value) - atm) > p.StrikeProximity))
                    .Select(ImpliedVolatility).Where(v => !double.IsNaN(v)).ToList();
                if (ivs.Count > 0)
                    points.Add(new KeyValuePair<double, double>(YearsBetween(now, g.Key), ivs.Average()));
            }
            if (points.Count == 0)
                return 0;
            double t = YearsBetween(now, at);
            if (t <= points[0].Key)
                return points[0].Value;
            if (t >= points[points.Count - 1].Key)
                return points[points.Count - 1].Value;
            for (int i = 1; i < points.Count; i++)
            {
                if (t <= points[i].Key)
                {
                    var a = points[i - 1];
                    var b = points[i];
                    double wa = a.Value * a.Value * a.Key, wb = b.Value * b.Value * b.Key;
                    double w = wa + (wb - wa) * (t - a.Key) / (b.Key - a.Key);
                    return Math.Sqrt(Math.Max(0, w) / t);
                }
            }
            return points[points.Count - 1].Value;
        }

        #endregion
    }
}
