// Stand-in for the maker's spread helpers: invert, aggregate, unit ratios, net bid/ask, closing cost, name, side and description.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace AnalyzerInterface
{
    public static class SpreadHelper
    {
        #region Legs

        /// <summary>The spread's underlying: the first leg's underlying that is loaded (a stock leg is its own), or null.</summary>
        public static IInstrument GetUnderlying(this ISpread spread)
        {
            if (spread == null)
                return null;
            return spread.Legs
                .Where(l => l.DataRow != null)
                .Select(l => l.DataRow.Underlying)
                .FirstOrDefault(u => u != null);
        }

        /// <summary>Flips every leg (bought becomes sold) and the side.</summary>
        public static void Invert(ISpread spread)
        {
            foreach (var leg in spread.Legs)
                leg.Ratio = -leg.Ratio;
            spread.Side = spread.Side.OppositeSide();
        }

        /// <summary>Merges the legs on one instrument into one leg with the summed ratio, in the order of their first
        /// appearance; legs that sum to zero go. Merged legs are new leg objects, so other spreads sharing the old legs
        /// keep their ratios.</summary>
        public static void AggregateCommonLegs(ISpread spread)
        {
            var result = new List<ISpreadLeg>();
            foreach (var group in spread.Legs.GroupBy(LegKey))
            {
                var legs = group.ToList();
                if (legs.Count == 1)
                {
                    if (legs[0].Ratio != 0)
                        result.Add(legs[0]);
                    continue;
                }
                int ratio = legs.Sum(l => l.Ratio);
                if (ratio == 0)
                    continue;
                ISpreadLeg merged = legs[0].Clone();
                merged.Ratio = ratio;
                result.Add(merged);
            }
            spread.Legs.Clear();
            spread.Legs.AddRange(result);
        }

        private static string LegKey(ISpreadLeg leg)
        {
            return leg.DataRow == null ? "" : (leg.DataRow.Symbol.Value ?? "").ToUpperInvariant();
        }

        /// <summary>Greatest common divisor of the legs' absolute ratios: how many units of the spread the ratios hold
        /// (0 without legs).</summary>
        public static int Qty(ISpread spread)
        {
            int gcd = 0;
            foreach (var leg in spread.Legs)
                gcd = Gcd(gcd, Math.Abs(leg.Ratio));
            return gcd;
        }

        /// <summary>Divides the ratios by their common divisor, so that the spread is one unit (5:-10 becomes 1:-2).</summary>
        public static void AdjustQuantityToUnit(ISpread spread)
        {
            int gcd = Qty(spread);
            if (gcd <= 1)
                return;
            foreach (var leg in spread.Legs)
                leg.Ratio /= gcd;
        }

        /// <summary>A copy of the spread reduced to one unit.</summary>
        public static ISpread AsSingle(this ISpread spread)
        {
            var copy = new Spread(spread);
            AdjustQuantityToUnit(copy);
            return copy;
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

        public static bool HasOptionLeg(ISpread spread)
        {
            return spread.Legs.Any(l => InstrumentHelper.IsOption(l.DataRow));
        }

        public static bool HasStockLeg(ISpread spread)
        {
            return spread.Legs.Any(l => InstrumentHelper.IsStock(l.DataRow));
        }

        public static bool HasIndexLeg(ISpread spread)
        {
            return spread.Legs.Any(l => InstrumentHelper.IsIndex(l.DataRow));
        }

        public static bool IsSingleStock(ISpread spread)
        {
            return spread.Legs.Count == 1 && InstrumentHelper.IsStock(spread.Legs[0].DataRow);
        }

        public static bool IsSingleFuture(ISpread spread)
        {
            return spread.Legs.Count == 1 && InstrumentHelper.IsFuture(spread.Legs[0].DataRow);
        }

        /// <summary>Whether a leg is a non-standard option (see InstrumentHelper.IsNonStandardOption).</summary>
        public static bool HasNonStandardOptionLeg(this ISpread spread)
        {
            return spread.Legs.Any(l => InstrumentHelper.IsNonStandardOption(l.DataRow));
        }

        #endregion

        #region Prices

        /// <summary>Net price at which the spread can be sold, per share: bought legs at their bid, sold legs at
        /// their ask. Null when a leg lacks that quote.</summary>
        public static double? GetBid(ISpread spread)
        {
            return NetPrice(spread, false);
        }

        /// <summary>Net price at which the spread can be bought, per share: bought legs at their ask, sold legs at
        /// their bid. Null when a leg lacks that quote.</summary>
        public static double? GetAsk(ISpread spread)
        {
            return NetPrice(spread, true);
        }

        /// <summary>Middle of the net bid and ask, null when either is missing.</summary>
        public static double? GetMid(ISpread spread)
        {
            double? bid = GetBid(spread), ask = GetAsk(spread);
            if (bid == null || ask == null)
                return null;
            return (bid.Value + ask.Value) / 2;
        }

        private static double? NetPrice(ISpread spread, bool buying)
        {
            if (spread == null || spread.Legs.Count == 0)
                return null;
            return PerShare(spread, leg =>
            {
                if (leg.DataRow == null)
                    return null;
                bool useAsk = (leg.Ratio > 0) == buying;
                var quote = useAsk ? leg.DataRow.Ask : leg.DataRow.Bid;
                return quote.Empty || double.IsNaN(quote.Value) ? (double?)null : quote.Value;
            });
        }

        /// <summary>The legs' prices counted in shares (ratio x contract size), so that a stock leg of 100 shares and an
        /// option leg of one contract add up, and given per share of the largest contract; null when a leg has no price
        /// (a leg without an instrument must have none).</summary>
        internal static double? PerShare(ISpread spread, Func<ISpreadLeg, double?> price)
        {
            double sum = 0;
            foreach (var leg in spread.Legs)
            {
                double? p = price(leg);
                if (p == null)
                    return null;
                sum += leg.Ratio * ContractSizeOf(leg.DataRow) * p.Value;
            }
            return sum / spread.Legs.Max(l => ContractSizeOf(l.DataRow));
        }

        /// <summary>What the position is worth when closed now, in the units and sign of RealPositionSpread.TradeCost
        /// (price x contract size x signed quantity): held legs at the bid, short legs at the ask, or both at the mid.
        /// A leg missing its quote is valued at its last price, and NaN makes the whole cost unknown.</summary>
        public static double GetClosingCost(RealPositionSpread spread, bool useMidPoint)
        {
            double sum = 0;
            foreach (var leg in spread.Legs)
            {
                IInstrument inst = leg.DataRow;
                if (inst == null)
                    return double.NaN;
                double price;
                if (useMidPoint)
                {
                    price = !inst.Bid.Empty && !inst.Ask.Empty ? (inst.Bid.Value + inst.Ask.Value) / 2 : double.NaN;
                }
                else
                {
                    var quote = leg.Ratio > 0 ? inst.Bid : inst.Ask;
                    price = quote.Empty ? double.NaN : quote.Value;
                }
                if (double.IsNaN(price))
                    price = inst.Last.Empty ? double.NaN : inst.Last.Value;
                if (double.IsNaN(price))
                    return double.NaN;
                sum += price * ContractSizeOf(inst) * leg.Ratio;
            }
            return sum;
        }

        internal static int ContractSizeOf(IInstrument inst)
        {
            return inst.ContractSize.Empty || inst.ContractSize.Value <= 0 ? 1 : inst.ContractSize.Value;
        }

        #endregion

        #region Name, side and description

        /// <summary>Buy for a spread that costs money (a debit), Sell for one that brings money in (a credit); a single
        /// leg or legs all one way follow their sign, mixed legs without quotes the first leg. Undefined without legs.</summary>
        public static Side GetSpreadSide(ISpread spread)
        {
            if (spread.Legs.Count == 0)
                return Side.Undefined;
            if (spread.Legs.All(l => l.Ratio > 0))
                return Side.Buy;
            if (spread.Legs.All(l => l.Ratio < 0))
                return Side.Sell;
            double? mid = GetMid(spread);
            if (mid != null && mid.Value != 0)
                return mid.Value > 0 ? Side.Buy : Side.Sell;
            return spread.Legs[0].Ratio > 0 ? Side.Buy : Side.Sell;
        }

        /// <summary>The strategy's usual name, from the kinds, types, strikes, expirations and ratios of the legs.</summary>
        public static string GetSpreadName(ISpread spread)
        {
            var legs = spread.Legs.Where(l => l.DataRow != null).ToList();
            if (legs.Count == 0)
                return "";
            var options = legs.Where(l => InstrumentHelper.IsOption(l.DataRow)).ToList();
            var others = legs.Where(l => !InstrumentHelper.IsOption(l.DataRow)).ToList();

            if (legs.Count == 1)
                return SingleName(legs[0]);

            if (others.Count == 1 && options.Count == 1)
            {
                var stock = others[0];
                var opt = options[0];
                bool call = opt.DataRow.OptType.Value == OptionType.Call;
                if (call && stock.Ratio > 0 && opt.Ratio < 0)
                    return "Covered Call";
                if (!call && stock.Ratio > 0 && opt.Ratio > 0)
                    return "Protective Put";
                if (!call && stock.Ratio < 0 && opt.Ratio < 0)
                    return "Covered Put";
                return "Custom";
            }
            if (others.Count > 0)
                return "Custom";

            var types = options.Select(l => l.DataRow.OptType.Value).Distinct().Count();
            var expirations = options.Select(l => l.DataRow.Expiration.Value.Date).Distinct().Count();
            var strikes = options.Select(l => l.DataRow.Strike.Value).Distinct().Count();
            var byStrike = options.OrderBy(l => l.DataRow.Strike.Value).ToList();

            if (options.Count == 2)
            {
                var a = byStrike[0];
                var b = byStrike[1];
                if (types == 1)
                {
                    if (expirations == 1)
                    {
                        if (Math.Sign(a.Ratio) == Math.Sign(b.Ratio))
                            return "Custom";
                        return Math.Abs(a.Ratio) == Math.Abs(b.Ratio) ? "Vertical" : "Ratio";
                    }
                    if (Math.Sign(a.Ratio) == Math.Sign(b.Ratio))
                        return "Custom";
                    return strikes == 1 ? "Calendar" : "Diagonal";
                }
                if (expirations == 1)
                {
                    if (Math.Sign(a.Ratio) == Math.Sign(b.Ratio))
                        return strikes == 1 ? "Straddle" : "Strangle";
                    return strikes == 1 ? "Synthetic" : "Combo";
                }
                return "Custom";
            }
            if (options.Count == 3 && types == 1 && expirations == 1 && strikes == 3)
            {
                int r0 = byStrike[0].Ratio, r1 = byStrike[1].Ratio, r2 = byStrike[2].Ratio;
                if (r0 == r2 && r1 == -2 * r0)
                    return "Butterfly";
                return "Custom";
            }
            if (options.Count == 4 && expirations == 1)
            {
                int r0 = byStrike[0].Ratio, r1 = byStrike[1].Ratio, r2 = byStrike[2].Ratio, r3 = byStrike[3].Ratio;
                bool condorRatios = r0 == r3 && r1 == r2 && r1 == -r0;
                if (types == 1 && strikes == 4 && condorRatios)
                    return "Condor";
                if (types == 2 && condorRatios)
                    return strikes == 3 ? "Iron Butterfly" : "Iron Condor";
            }
            return "Custom";
        }

        private static string SingleName(ISpreadLeg leg)
        {
            switch (leg.DataRow.Type.Value)
            {
                case InstrumentType.Stock:
                    return "Stock";
                case InstrumentType.Index:
                    return "Index";
                case InstrumentType.Future:
                    return "Future";
                default:
                    if (InstrumentHelper.IsOption(leg.DataRow))
                        return leg.DataRow.OptType.Value == OptionType.Put ? "Put" : "Call";
                    return "Custom";
            }
        }

        /// <summary>The legs as text, e.g. "+1 SPY Jun 21 24 450 Call, -1 SPY Jun 21 24 460 Call".</summary>
        public static string GetDescription(ISpread spread)
        {
            return string.Join(", ", spread.Legs.Where(l => l.DataRow != null).Select(GetLegDescription));
        }

        public static string GetLegDescription(ISpreadLeg leg)
        {
            IInstrument inst = leg.DataRow;
            string ratio = (leg.Ratio > 0 ? "+" : "") + leg.Ratio.ToString(CultureInfo.InvariantCulture);
            if (!InstrumentHelper.IsOption(inst))
                return ratio + " " + inst.Symbol.Value;
            string underlying = string.IsNullOrEmpty(inst.UnderlyingSymbol.Value) ? inst.Symbol.Value : inst.UnderlyingSymbol.Value;
            return string.Format(Constants.CurrentCulture, "{0} {1} {2} {3} {4}",
                ratio,
                underlying,
                inst.Expiration.Value.ToString(Constants.ExpirationFormat, Constants.CurrentCulture),
                inst.Strike.Value.ToString("0.####", Constants.CurrentCulture),
                inst.OptType.Value == OptionType.Put ? "Put" : "Call");
        }

        #endregion
    }
}
