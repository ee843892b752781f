// Stand-in for the maker's indicator handlers: one computed column of a spread (prices, greeks, P/L, max gain/loss).
using System;
using System.Collections.Generic;
using System.Linq;
using AnalyzerInterface;

namespace MarketDataEngine
{
    /// <summary>One indicator: computes a value of a spread as an NVP named FieldName; Caption is its column header
    /// (the one-argument constructors take one name for both).
    /// Price values are per unit of the spread (ratios divided by their common divisor) and per share of its largest
    /// contract. Greeks are per unit and per share with PerUnit, else totals of the position (ratio x contract size).</summary>
    public abstract class HandlerBase
    {
        private CoreCalculator _core;

        protected HandlerBase(string fieldName, string caption)
        {
            FieldName = fieldName;
            Caption = caption;
        }

        public string FieldName { get; protected set; }
        public string Caption { get; set; }
        /// <summary>Value positions at the mid price instead of the bid/ask that closes or opens them.</summary>
        public bool UseMidPoint { get; set; }
        public bool PerUnit { get; set; }

        /// <summary>The pricing core (the engine's unless set).</summary>
        public CoreCalculator Core
        {
            get { return _core ?? CoreCalculator.Default; }
            set { _core = value; }
        }

        public abstract NVP Process(ISpreadWithValues sw);

        /// <summary>The value with its text (NaN gives an empty value).</summary>
        public virtual NVP FormatValue(double value)
        {
            if (double.IsNaN(value))
                return new NVP(FieldName, null);
            var nvp = new NVP(FieldName, value, FormatText(value));
            if (ColorBySign && value != 0)
            {
                nvp.UseForeColor = true;
                nvp.ForeColor = value > 0 ? Constants.UpColor : Constants.DownColor;
            }
            return nvp;
        }

        protected virtual bool ColorBySign { get { return false; } }

        protected virtual string FormatText(double value)
        {
            return value.ToString("N2", Constants.CurrentCulture);
        }

        protected static int Units(ISpread spread)
        {
            return Math.Max(1, SpreadHelper.Qty(spread));
        }

        protected static bool Complete(ISpread spread)
        {
            return spread != null && spread.Legs.Count > 0 && spread.Legs.All(l => l.DataRow != null);
        }

        public override string ToString()
        {
            return Caption;
        }
    }

    /// <summary>A net price of the spread per unit, formatted by its first leg's base code.</summary>
    public abstract class PriceHandlerBase : HandlerBase
    {
        private readonly Func<ISpread, double?> _price;

        protected PriceHandlerBase(string fieldName, string caption, Func<ISpread, double?> price) : base(fieldName, caption)
        {
            _price = price;
        }

        public override NVP Process(ISpreadWithValues sw)
        {
            if (!Complete(sw.Spread))
                return new NVP(FieldName, null);
            double? p = _price(sw.Spread);
            if (p == null)
                return new NVP(FieldName, null);
            double v = p.Value / Units(sw.Spread);
            return new NVP(FieldName, v, FormattersFactory.GetPriceFormatterCR(sw.Spread).FormatPrice(v));
        }

        protected static double? Sum(ISpread spread, Func<IInstrument, Synchronized<double>> field)
        {
            return SpreadHelper.PerShare(spread, leg =>
            {
                var f = field(leg.DataRow);
                return f.Empty ? (double?)null : f.Value;
            });
        }
    }

    public class BidHandler : PriceHandlerBase
    {
        public BidHandler(string caption) : this(caption, caption) { }
        public BidHandler(string fieldName, string caption) : base(fieldName, caption, SpreadHelper.GetBid) { }
    }

    public class AskHandler : PriceHandlerBase
    {
        public AskHandler(string caption) : this(caption, caption) { }
        public AskHandler(string fieldName, string caption) : base(fieldName, caption, SpreadHelper.GetAsk) { }
    }

    public class MIdHandler : PriceHandlerBase
    {
        public MIdHandler(string caption) : this(caption, caption) { }
        public MIdHandler(string fieldName, string caption) : base(fieldName, caption, SpreadHelper.GetMid) { }
    }

    public class LastHandler : PriceHandlerBase
    {
        public LastHandler(string caption) : this(caption, caption) { }
        public LastHandler(string fieldName, string caption) : base(fieldName, caption, s => Sum(s, i => i.Last)) { }
    }

    /// <summary>Last less previous close, per unit.</summary>
    public class NetChangeHandler : PriceHandlerBase
    {
        public NetChangeHandler(string fieldName, string caption)
            : base(fieldName, caption, s => Sum(s, i => i.Last) - Sum(s, i => i.Close)) { }

        public override NVP Process(ISpreadWithValues sw)
        {
            NVP nvp = base.Process(sw);
            if (nvp.Value is double && (double)nvp.Value != 0)
            {
                nvp.UseForeColor = true;
                nvp.ForeColor = (double)nvp.Value > 0 ? Constants.UpColor : Constants.DownColor;
            }
            return nvp;
        }
    }

    /// <summary>Volume of a single-leg spread (the smallest of the legs' otherwise).</summary>
    public class VolumeHandler : HandlerBase
    {
        public VolumeHandler(string fieldName, string caption) : base(fieldName, caption) { }

        public override NVP Process(ISpreadWithValues sw)
        {
            if (!Complete(sw.Spread))
                return new NVP(FieldName, null);
            double v = sw.Spread.Legs.Min(l => (double)l.DataRow.Volume.Value);
            return new NVP(FieldName, v, v.ToString("N0", Constants.CurrentCulture));
        }
    }

    /// <summary>Implied volatility: an option's own (from its mid price), the average of the legs' weighted by their
    /// ratios for a spread, the average 30 days out for a stock or index.</summary>
    public class ImpliedVolatilityHandler : HandlerBase
    {
        public ImpliedVolatilityHandler(string fieldName, string caption) : base(fieldName, caption) { }

        public override NVP Process(ISpreadWithValues sw)
        {
            if (!Complete(sw.Spread))
                return new NVP(FieldName, null);
            var options = sw.Spread.Legs.Where(l => InstrumentHelper.IsOption(l.DataRow)).ToList();
            double v;
            if (options.Count == 0)
            {
                IInstrument und = sw.Spread.Legs[0].DataRow;
                v = Core.GetAverage(und.Symbol.Value, Core.Clock().AddDays(30));
                if (v <= 0)
                    v = double.NaN;
            }
            else
            {
                var ivs = options.Select(l => new { w = (double)Math.Abs(l.Ratio), iv = Core.ImpliedVolatility(l.DataRow) }).ToList();
                v = ivs.Any(x => double.IsNaN(x.iv)) ? double.NaN : ivs.Sum(x => x.w * x.iv) / ivs.Sum(x => x.w);
            }
            return FormatValue(v);
        }

        protected override string FormatText(double value)
        {
            return (value * 100).ToString("0.0", Constants.CurrentCulture) + "%";
        }
    }

    /// <summary>Theoretical value per unit (in price units) at the current underlying price, with each option's own
    /// implied volatility plus the volatility adjustment.</summary>
    public class ValueHandler : HandlerBase
    {
        public ValueHandler(string fieldName, string caption) : base(fieldName, caption) { }

        public override NVP Process(ISpreadWithValues sw)
        {
            if (!Complete(sw.Spread))
                return new NVP(FieldName, null);
            bool exact;
            IInstrument main = sw.Spread.GetUnderlying();
            double? perShare = SpreadHelper.PerShare(sw.Spread, leg =>
            {
                double s = Core.LegUnderlyingPrice(leg.DataRow, main, null);
                return double.IsNaN(s) ? (double?)null : Core.LegGreeks(leg.DataRow, s, Core.Clock(), out exact).Value;
            });
            if (perShare == null)
                return new NVP(FieldName, null);
            double value = perShare.Value / Units(sw.Spread);
            return new NVP(FieldName, value, FormattersFactory.GetPriceFormatterCR(sw.Spread).FormatPrice(value));
        }
    }

    /// <summary>A greek of the spread: per unit and per share with PerUnit, else the position's total.</summary>
    public abstract class GreekHandlerBase : HandlerBase
    {
        protected GreekHandlerBase(string fieldName, string caption, bool perUnit) : base(fieldName, caption)
        {
            PerUnit = perUnit;
        }

        protected abstract double Pick(Greeks g);

        protected virtual double Weight(ISpread spread)
        {
            return 1;
        }

        public override NVP Process(ISpreadWithValues sw)
        {
            if (!Complete(sw.Spread))
                return new NVP(FieldName, null);
            bool exact;
            Greeks g = Core.SpreadGreeks(sw.Spread, null, Core.Clock(), out exact);
            double v = Pick(g) * Weight(sw.Spread);
            if (PerUnit)
            {
                int size = sw.Spread.Legs.Max(l => SpreadHelper.ContractSizeOf(l.DataRow));
                v /= Units(sw.Spread) * (double)size;
            }
            return FormatValue(v);
        }

        protected override string FormatText(double value)
        {
            return value.ToString(FormattersFactory.GreeksFormatProvider.Format, Constants.CurrentCulture);
        }
    }

    /// <summary>Delta; a total is weighted to the beta symbol when the provider has one (beta x underlying price /
    /// beta symbol price).</summary>
    public class DeltaHandler : GreekHandlerBase
    {
        private readonly IBetaWeightingProvider _bw;

        public DeltaHandler(string fieldName, string caption, IBetaWeightingProvider bwProvider, bool perUnit)
            : base(fieldName, caption, perUnit)
        {
            _bw = bwProvider;
        }

        protected override double Pick(Greeks g) { return g.Delta; }

        protected override double Weight(ISpread spread)
        {
            double factor;
            if (PerUnit || _bw == null || string.IsNullOrEmpty(_bw.BetaSymbol))
                return 1;
            return _bw.TryGetWeight(spread.GetUnderlying(), out factor) ? factor : double.NaN;
        }
    }

    public class GammaHandler : GreekHandlerBase
    {
        public GammaHandler(string fieldName, string caption, bool perUnit) : base(fieldName, caption, perUnit) { }
        protected override double Pick(Greeks g) { return g.Gamma; }
    }

    public class ThetaHandler : GreekHandlerBase
    {
        public ThetaHandler(string fieldName, string caption, bool perUnit) : base(fieldName, caption, perUnit) { }
        protected override double Pick(Greeks g) { return g.Theta; }
    }

    public class VegaHandler : GreekHandlerBase
    {
        public VegaHandler(string fieldName, string caption, bool perUnit) : base(fieldName, caption, perUnit) { }
        protected override double Pick(Greeks g) { return g.Vega; }
    }

    public class RhoHandler : GreekHandlerBase
    {
        public RhoHandler(string fieldName, string caption, bool perUnit) : base(fieldName, caption, perUnit) { }
        protected override double Pick(Greeks g) { return g.Rho; }
    }

    /// <summary>Largest gain (MaxGainHandler) or loss (MaxLossHandler, negative) at the first expiration against the
    /// spread's cost, in money; infinite and "Unlimited" when the payoff is unbounded.</summary>
    public abstract class MaxGainLossHandlerBase : HandlerBase
    {
        private readonly bool _gain;

        protected MaxGainLossHandlerBase(string fieldName, string caption, bool gain) : base(fieldName, caption)
        {
            _gain = gain;
        }

        protected override bool ColorBySign { get { return true; } }

        public override NVP Process(ISpreadWithValues sw)
        {
            double gain, loss;
            if (!Complete(sw.Spread) || !Core.MaxGainLoss(sw.Spread, UseMidPoint, out gain, out loss))
                return new NVP(FieldName, null);
            double v = _gain ? gain : loss;
            if (PerUnit && !double.IsInfinity(v))
                v /= Units(sw.Spread);
            return FormatValue(v);
        }

        protected override string FormatText(double value)
        {
            return double.IsInfinity(value) ? "Unlimited" : base.FormatText(value);
        }
    }

    public class MaxGainHandler : MaxGainLossHandlerBase
    {
        public MaxGainHandler(string fieldName, string caption) : base(fieldName, caption, true) { }
    }

    public class MaxLossHandler : MaxGainLossHandlerBase
    {
        public MaxLossHandler(string fieldName, string caption) : base(fieldName, caption, false) { }
    }

    /// <summary>Theoretical P/L now: the spread's theoretical value less its cost, in money.</summary>
    public class TheoreticalPLHandler : HandlerBase
    {
        public TheoreticalPLHandler(string fieldName, string caption) : base(fieldName, caption) { }

        protected override bool ColorBySign { get { return true; } }

        public override NVP Process(ISpreadWithValues sw)
        {
            if (!Complete(sw.Spread))
                return new NVP(FieldName, null);
            bool exact;
            double value = Core.SpreadGreeks(sw.Spread, null, Core.Clock(), out exact).Value;
            return FormatValue(value - Core.SpreadCost(sw.Spread, UseMidPoint));
        }
    }

    /// <summary>Open P/L of a real position if closed now: its closing cost (held legs at the bid, short legs at the
    /// ask, or all at the mid with UseMidPoint) less its trade cost; "Err" for an unknown trade cost, nothing for
    /// other spreads.</summary>
    public class RealSpreadEstimatedClosingPLHandler : HandlerBase
    {
        public RealSpreadEstimatedClosingPLHandler(string fieldName, string caption) : base(fieldName, caption) { }

        protected override bool ColorBySign { get { return true; } }

        public override NVP Process(ISpreadWithValues sw)
        {
            var rps = sw.Spread as RealPositionSpread;
            if (rps == null)
                return new NVP(FieldName, null);
            if (rps.TradeCost == double.MinValue)
                return new NVP(FieldName, "Err");
            return FormatValue(SpreadHelper.GetClosingCost(rps, UseMidPoint) - rps.TradeCost);
        }
    }

    /// <summary>The handlers a calculator offers as columns.</summary>
    public static class HandlerCatalog
    {
        /// <summary>New instances of every handler: prices, change, volume, IV, value, P/L, open P/L, greeks, max gain
        /// and loss (greeks per share and unit with perUnit; delta beta-weighted through bw otherwise).</summary>
        public static List<HandlerBase> CreateAll(IBetaWeightingProvider bw, bool perUnit)
        {
            return new List<HandlerBase>
            {
                new BidHandler("Bid", "Bid"),
                new AskHandler("Ask", "Ask"),
                new MIdHandler("Mid", "Mid"),
                new LastHandler("Last", "Last"),
                new NetChangeHandler("NetChange", "Net Chg"),
                new VolumeHandler("Volume", "Volume"),
                new ImpliedVolatilityHandler("IV", "Imp Vol"),
                new ValueHandler("Value", "Theo Value"),
                new TheoreticalPLHandler("PL", "P/L"),
                new RealSpreadEstimatedClosingPLHandler("OpenPL", "Open P/L"),
                new DeltaHandler("Delta", "Delta", bw, perUnit),
                new GammaHandler("Gamma", "Gamma", perUnit),
                new ThetaHandler("Theta", "Theta", perUnit),
                new VegaHandler("Vega", "Vega", perUnit),
                new RhoHandler("Rho", "Rho", perUnit),
                new MaxGainHandler("MaxGain", "Max Gain") { PerUnit = perUnit },
                new MaxLossHandler("MaxLoss", "Max Loss") { PerUnit = perUnit },
            };
        }
    }
}
