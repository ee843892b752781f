// Stand-in for the maker's formatters factory: price formatters by base code, greek and probability number formats.
using System;
using System.Globalization;

namespace AnalyzerInterface
{
    /// <summary>A fixed number of decimals, as a .NET format string ("0.00" for 2 places); PropertyChanged is raised
    /// when Places takes another value (texts made with the format before are stale).</summary>
    public class DecimalFormatProvider : NotifyingObject, IFormatProvider, ICustomFormatter
    {
        private int _places;

        public DecimalFormatProvider(int places)
        {
            Places = places;
        }

        public int Places
        {
            get { return _places; }
            set { Set(ref _places, Math.Max(0, Math.Min(10, value))); }
        }

        public string Format
        {
            get { return _places == 0 ? "0" : "0." + new string('0', _places); }
        }

        public string FormatValue(double value)
        {
            return value.ToString(Format, Constants.CurrentCulture);
        }

        object IFormatProvider.GetFormat(Type formatType)
        {
            return formatType == typeof(ICustomFormatter) ? this : null;
        }

        string ICustomFormatter.Format(string format, object arg, IFormatProvider formatProvider)
        {
            if (arg == null)
                return "";
            if (arg is double || arg is decimal || arg is float)
                return FormatValue(Convert.ToDouble(arg, CultureInfo.InvariantCulture));
            var formattable = arg as IFormattable;
            return formattable != null ? formattable.ToString(format, Constants.CurrentCulture) : arg.ToString();
        }
    }

    public static class FormattersFactory
    {
        static FormattersFactory()
        {
            DefaultBaseCode = 102;
            FormatType = PriceFormatType.Fractions;
            GreeksFormatProvider = new DecimalFormatProvider(2);
            ProbabilityFormatProvider = new DecimalFormatProvider(1);
        }

        /// <summary>Base code used where an instrument gives none (0 or negative).</summary>
        public static short DefaultBaseCode { get; set; }

        /// <summary>Whether fractional base codes show fractions or decimals (the FractionsAsDecimals setting).</summary>
        public static PriceFormatType FormatType { get; set; }

        public static DecimalFormatProvider GreeksFormatProvider { get; private set; }
        public static DecimalFormatProvider ProbabilityFormatProvider { get; private set; }

        public static PriceFormatterCR GetPriceFormatterCR(short baseCode)
        {
            return new PriceFormatterCR(baseCode > 0 ? baseCode : DefaultBaseCode);
        }

        /// <summary>The formatter of the spread's first leg's base code.</summary>
        public static PriceFormatterCR GetPriceFormatterCR(ISpread spread)
        {
            short baseCode = 0;
            if (spread != null)
            {
                foreach (var leg in spread.Legs)
                {
                    if (leg.DataRow != null && !leg.DataRow.BaseCode.Empty && leg.DataRow.BaseCode.Value > 0)
                    {
                        baseCode = leg.DataRow.BaseCode.Value;
                        break;
                    }
                }
            }
            return GetPriceFormatterCR(baseCode);
        }
    }
}
