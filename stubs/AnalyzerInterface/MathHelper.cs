// Stand-in for the maker's math helpers: rounding to a price increment and truncating decimals.
using System;

namespace AnalyzerInterface
{
    public static class MathHelper
    {
        /// <summary>The price rounded to the nearest multiple of the increment (no rounding for an increment of 0 or less).</summary>
        public static double AdjustPriceToIncrement(double price, double increment)
        {
            if (increment <= 0 || double.IsNaN(increment) || double.IsNaN(price))
                return price;
            double steps = Math.Round(price / increment, MidpointRounding.AwayFromZero);
            // Rounded again so that 0.1 steps give 0.3 and not 0.30000000000000004.
            return Math.Round(steps * increment, 10);
        }

        /// <summary>The value cut (toward zero) to the given number of decimals: 2.39 to 1 decimal gives 2.3.</summary>
        public static double Truncate(double value, int decimals)
        {
            double factor = Math.Pow(10, decimals);
            return Math.Truncate(Math.Round(value * factor, 8)) / factor;
        }
    }
}
