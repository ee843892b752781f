// Stand-in for the maker's price formatter: base codes 100 to 110 are decimal places, others a fraction's denominator.
using System;

namespace AnalyzerInterface
{
    public class PriceFormatter
    {
        /// <summary>The value of one unit of the last digit that the base code shows (102 gives 0.01).</summary>
        public static double GetBaseCodeDecimalFactor(short baseCode)
        {
            if (baseCode >= 100 && baseCode <= 110)
                return Math.Pow(10, -(baseCode - 100));
            return baseCode > 0 ? 1.0 / baseCode : 0.01;
        }
    }
}
