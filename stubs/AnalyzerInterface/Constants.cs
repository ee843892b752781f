// Stand-in for the maker's shared constants: colours, formats and the order bar's lists.
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;

namespace AnalyzerInterface
{
    public static class Constants
    {
        public class CountryDef
        {
            public string Code { get; set; }
            public string Name { get; set; }
        }

        public static Color BuyColor = Color.Green;
        public static Color SellColor = Color.Red;
        public static Color UpBaseColor = Color.Green;
        public static Color DownBaseColor = Color.Red;
        public static Color BidBackShadeColor = Color.FromArgb(220, 235, 255);
        public static Color AskBackShadeColor = Color.FromArgb(255, 225, 225);
        public static string ExpirationFormat = "MMM dd yy";

        /// <summary>Colours of rising and falling values (the base colours adjusted to the skin).</summary>
        public static Color UpColor = Color.Green;
        public static Color DownColor = Color.Red;
        /// <summary>Colour of error texts in the status bar and the symbol label.</summary>
        public static Color ErrorForeColor = Color.Red;

        /// <summary>The culture that the program formats with (set at start from the host's locale).</summary>
        public static CultureInfo CurrentCulture = CultureInfo.CurrentCulture;

        public static readonly List<DurationTag> EquityDurations = new List<DurationTag>();
        public static readonly List<DurationTag> OptionDurations = new List<DurationTag>();
        public static readonly List<DurationTag> SpreadDurations = new List<DurationTag>();
        public static readonly List<DurationTag> FuturesDurations = new List<DurationTag>();
        public static readonly List<DurationTag> FuturesSpreadDurations = new List<DurationTag>();

        public static readonly List<OrderTypeTag> EquityOrderTypes = new List<OrderTypeTag>();
        public static readonly List<OrderTypeTag> OptionOrderTypes = new List<OrderTypeTag>();
        public static readonly List<OrderTypeTag> SpreadOrderTypes = new List<OrderTypeTag>();
        public static readonly List<OrderTypeTag> FuturesOrderTypes = new List<OrderTypeTag>();
        public static readonly List<OrderTypeTag> FuturesSpreadOrderTypes = new List<OrderTypeTag>();

        public static readonly List<CountryDef> Countries = new List<CountryDef>();

        public static bool AdvanceOptionEnabledEquities;
        public static bool AdvanceOptionEnabledOptions;
        public static bool ShowRoute;
        public static bool DisableSpreadsTrading;
        public static bool IsExerciseOptionEnabled;
    }
}
