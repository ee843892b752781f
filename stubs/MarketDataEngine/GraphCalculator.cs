// Stand-in for the maker's graph calculator: 2D and 3D position graphs, Y values and price slices of spreads.
using System;
using System.Collections.Generic;
using System.Linq;
using AnalyzerInterface;

namespace MarketDataEngine
{
    /// <summary>Graph points set by set: point j of set i is at index i * Points + j. In position graphs X is the
    /// underlying price, Y the value shown, Z the set's date (an OLE Automation date).</summary>
    public class GraphData
    {
        public GraphData(int sets, int points)
        {
            Sets = sets;
            Points = points;
            XData = new double[sets * points];
            YData = new double[sets * points];
            ZData = new double[sets * points];
        }

        public int Sets { get; private set; }
        public int Points { get; private set; }
        public double[] XData { get; private set; }
        public double[] YData { get; private set; }
        public double[] ZData { get; private set; }

        /// <summary>Y of the set at x, interpolated between its points (its end values outside them).</summary>
        public double FindY(double x, int set)
        {
            if (Points == 0 || set < 0 || set >= Sets)
                return 0;
            int b = set * Points;
            if (x <= XData[b])
                return YData[b];
            for (int j = 1; j < Points; j++)
            {
                double x0 = XData[b + j - 1], x1 = XData[b + j];
                if (x <= x1)
                    return x1 == x0 ? YData[b + j] : YData[b + j - 1] + (YData[b + j] - YData[b + j - 1]) * (x - x0) / (x1 - x0);
            }
            return YData[b + Points - 1];
        }
    }

    /// <summary>Value, P/L and greeks of spreads at one underlying price and moment.</summary>
    public class SliceValues
    {
        public Greeks Totals;
        public double PL;
        public double UnderlyingLast;
        /// <summary>False when a leg had no implied volatility or quote, so the figures may not be reliable.</summary>
        public bool Exact;
    }

    /// <summary>Computes what the position graphs show for a set of spreads: P/L, value or a greek (GraphType) over a
    /// range of the underlying's price around its last price, which XZoomPercent narrows (negative widens) and
    /// XShiftPercent moves by a percentage of its width.</summary>
    public class GraphCalculator
    {
        private readonly CoreCalculator _core;

        public GraphCalculator(CoreCalculator core)
        {
            _core = core;
            Points2D = 101;
            Points3D = 41;
            Dates3D = 21;
        }

        public bool UseMidPrice { get; set; }
        public ChartTypeId GraphType { get; set; }
        public double XZoomPercent { get; set; }
        public double XShiftPercent { get; set; }
        public int Points2D { get; set; }
        public int Points3D { get; set; }
        public int Dates3D { get; set; }

        /// <summary>The value GraphType picks, summed over the spreads; P/L is the value less the cost (bought at the
        /// ask and sold at the bid, or at the mid with UseMidPrice; a real position's trade cost).</summary>
        public double YValue(ISpread[] spreads, double price, DateTime at, out bool exact)
        {
            var slice = Slice(spreads, price, at);
            exact = slice.Exact;
            switch (GraphType)
            {
                case ChartTypeId.Value: return slice.Totals.Value;
                case ChartTypeId.Delta: return slice.Totals.Delta;
                case ChartTypeId.Gamma: return slice.Totals.Gamma;
                case ChartTypeId.Theta: return slice.Totals.Theta;
                case ChartTypeId.Vega: return slice.Totals.Vega;
                case ChartTypeId.Rho: return slice.Totals.Rho;
                default: return slice.PL;
            }
        }

        public SliceValues Slice(ISpread[] spreads, double price, DateTime at)
        {
            var result = new SliceValues { Exact = true };
            IInstrument main = MainUnderlying(spreads);
            result.UnderlyingLast = main == null || main.Last.Empty ? double.NaN : main.Last.Value;
            foreach (var spread in spreads)
            {
                bool exact;
                Greeks g = _core.SpreadGreeks(spread, price, at, out exact);
                double cost = _core.SpreadCost(spread, UseMidPrice);
                result.Exact &= exact && !double.IsNaN(cost);
                result.Totals = result.Totals + g;
                result.PL += g.Value - (double.IsNaN(cost) ? 0 : cost);
            }
            return result;
        }

        public static IInstrument MainUnderlying(ISpread[] spreads)
        {
            return spreads.Select(s => s.GetUnderlying()).FirstOrDefault(u => u != null);
        }

        /// <summary>The price range of the graphs: 2.5 standard deviations of the average volatility up to the end
        /// (between 5% and 80% of the price) on each side of the last price, widened to hold every strike, then
        /// zoomed and shifted. False without an underlying price.</summary>
        public bool GetPriceRange(ISpread[] spreads, DateTime end, out double low, out double high)
        {
            low = high = 0;
            IInstrument main = MainUnderlying(spreads);
            double last = _core.UnderlyingPrice(main);
            if (main == null || double.IsNaN(last) || last <= 0)
                return false;
            double sigma = _core.GetAverage(main.Symbol.Value, end);
            if (sigma <= 0)
                sigma = 0.3;
            double years = Math.Max(7 / OptionPricing.DaysPerYear, CoreCalculator.YearsBetween(_core.Clock(), end));
            double half = last * Math.Min(0.8, Math.Max(0.05, 2.5 * sigma * Math.Sqrt(years)));
            foreach (var leg in spreads.SelectMany(s => s.Legs).Where(l => InstrumentHelper.IsOption(l.DataRow)))
                half = Math.Max(half, Math.Abs(leg.DataRow.Strike.Value - last) * 1.2);
            half *= Math.Min(10, Math.Max(0.05, 1 - XZoomPercent / 100));
            double center = last + XShiftPercent / 100 * 2 * half;
            low = Math.Max(0, center - half);
            high = Math.Max(low + 0.01, center + half);
            return true;
        }

        /// <summary>One curve per date (OLE Automation dates) over the price range; null without an underlying price.</summary>
        public GraphData Calculate2D(ISpread[] spreads, double[] dates)
        {
            double low, high;
            if (spreads.Length == 0 || dates.Length == 0 || !GetPriceRange(spreads, DateTime.FromOADate(dates.Max()), out low, out high))
                return null;
            return Fill(spreads, dates, low, high, Points2D);
        }

        /// <summary>The surface over the price range and Dates3D dates from start to end.</summary>
        public GraphData Calculate3D(ISpread[] spreads, double startTime, double endTime)
        {
            double low, high;
            if (spreads.Length == 0 || !GetPriceRange(spreads, DateTime.FromOADate(endTime), out low, out high))
                return null;
            int n = Math.Max(2, Dates3D);
            var dates = Enumerable.Range(0, n).Select(i => startTime + (endTime - startTime) * i / (n - 1)).ToArray();
            return Fill(spreads, dates, low, high, Points3D);
        }

        private GraphData Fill(ISpread[] spreads, double[] dates, double low, double high, int points)
        {
            var data = new GraphData(dates.Length, points);
            for (int i = 0; i < dates.Length; i++)
            {
                DateTime at = DateTime.FromOADate(dates[i]);
                for (int j = 0; j < points; j++)
                {
                    int k = i * points + j;
                    double price = low + (high - low) * j / (points - 1);
                    bool exact;
                    data.XData[k] = price;
                    data.YData[k] = YValue(spreads, price, at, out exact);
                    data.ZData[k] = dates[i];
                }
            }
            return data;
        }
    }
}
