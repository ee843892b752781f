// Stand-in for the maker's price formatter: base codes 100 to 110 are decimal places, others a fraction's denominator.
using System;
using System.Globalization;

namespace AnalyzerInterface
{
    /// <summary>Formats and parses prices of one base code. Base codes 100 to 110 show (code - 100) decimals; any
    /// other positive code is the denominator of the price's fractions (e.g. 8 for eighths, 32 for 32nds), shown as
    /// "12 3/8", or as decimals when FormattersFactory.FormatType is Decimals.</summary>
    public class PriceFormatter : IFormatProvider, ICustomFormatter
    {
        /// <summary>The value of one unit of the last digit that the base code shows (102 gives 0.01).</summary>
        public static double GetBaseCodeDecimalFactor(short baseCode)
        {
            if (baseCode >= 100 && baseCode <= 110)
                return Math.Pow(10, -(baseCode - 100));
            return baseCode > 0 ? 1.0 / baseCode : 0.01;
        }

        public static bool IsDecimalBaseCode(short baseCode)
        {
            return baseCode >= 100 && baseCode <= 110;
        }

        /// <summary>Decimals that show one increment of the base code exactly (102 gives 2, eighths give 3).</summary>
        public static int GetDecimalPlaces(short baseCode)
        {
            if (IsDecimalBaseCode(baseCode))
                return baseCode - 100;
            decimal step = GetIncrement(baseCode);
            int places = 0;
            while (places < 8 && decimal.Truncate(step) != step)
            {
                step *= 10;
                places++;
            }
            return places;
        }

        /// <summary>The smallest price step of the base code (102 gives 0.01, 32 gives 1/32).</summary>
        public static decimal GetIncrement(short baseCode)
        {
            if (IsDecimalBaseCode(baseCode))
                return 1m / (decimal)Math.Pow(10, baseCode - 100);
            return baseCode > 0 ? 1m / baseCode : 0.01m;
        }

        public PriceFormatter(short baseCode)
        {
            BaseCode = baseCode;
            MinValue = double.MinValue;
            MaxValue = double.MaxValue;
        }

        public short BaseCode { get; private set; }

        /// <summary>The smallest price step.</summary>
        public decimal Increment
        {
            get { return GetIncrement(BaseCode); }
        }

        public int DecimalPlaces
        {
            get { return GetDecimalPlaces(BaseCode); }
        }

        /// <summary>Lowest and highest price an editor using this formatter accepts.</summary>
        public double MinValue { get; set; }
        public double MaxValue { get; set; }

        /// <summary>True when prices are shown as whole number and fraction.</summary>
        public bool ShowsFractions
        {
            get { return !IsDecimalBaseCode(BaseCode) && BaseCode > 1 && FormattersFactory.FormatType == PriceFormatType.Fractions; }
        }

        public virtual string FormatPrice(double price)
        {
            if (double.IsNaN(price) || double.IsInfinity(price))
                return "";
            var culture = Constants.CurrentCulture;
            if (!ShowsFractions)
                return price.ToString("F" + DecimalPlaces, culture);
            string sign = price < 0 ? "-" : "";
            double abs = Math.Abs(price);
            long whole = (long)Math.Floor(abs);
            long numerator = (long)Math.Round((abs - whole) * BaseCode);
            if (numerator >= BaseCode)
            {
                whole++;
                numerator -= BaseCode;
            }
            if (numerator == 0)
                return sign + whole.ToString(culture);
            long gcd = Gcd(numerator, BaseCode);
            return string.Format(culture, "{0}{1} {2}/{3}", sign, whole, numerator / gcd, BaseCode / gcd);
        }

        /// <summary>Reads a price as FormatPrice writes it (decimals, or "12 3/8"); false when the text is no price.</summary>
        public virtual bool TryParsePrice(string text, out double price)
        {
            price = 0;
            if (string.IsNullOrWhiteSpace(text))
                return false;
            var culture = Constants.CurrentCulture;
            string s = text.Trim();
            bool negative = s.StartsWith("-");
            if (negative)
                s = s.Substring(1).Trim();
            string[] parts = s.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            double value = 0;
            foreach (string part in parts)
            {
                int slash = part.IndexOf('/');
                if (slash > 0)
                {
                    double num, den;
                    if (!double.TryParse(part.Substring(0, slash), NumberStyles.Float, culture, out num)
                        || !double.TryParse(part.Substring(slash + 1), NumberStyles.Float, culture, out den) || den == 0)
                        return false;
                    value += num / den;
                }
                else
                {
                    double d;
                    if (!double.TryParse(part, NumberStyles.Float, culture, out d))
                        return false;
                    value += d;
                }
            }
            price = negative ? -value : value;
            return true;
        }

        private static long Gcd(long a, long b)
        {
            while (b != 0)
            {
                long t = a % b;
                a = b;
                b = t;
            }
            return a;
        }

        object IFormatProvider.GetFormat(Type formatType)
        {
            return formatType == typeof(ICustomFormatter) ? this : null;
        }

        string ICustomFormatter.Format(string format, object arg, IFormatProvider formatProvider)
        {
            if (arg == null)
                return "";
            if (arg is double || arg is decimal || arg is float || arg is int || arg is long || arg is short)
                return FormatPrice(Convert.ToDouble(arg, CultureInfo.InvariantCulture));
            var formattable = arg as IFormattable;
            return formattable != null ? formattable.ToString(format, Constants.CurrentCulture) : arg.ToString();
        }
    }

    /// <summary>The price formatter that the factory hands out for a base code.</summary>
    public class PriceFormatterCR : PriceFormatter
    {
        public PriceFormatterCR(short baseCode) : base(baseCode)
        {
        }
    }
}
