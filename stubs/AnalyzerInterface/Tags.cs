// Stand-in for the maker's order bar tags: a duration or an order type, its code and its display text.
namespace AnalyzerInterface
{
    public class DurationTag
    {
        public DurationTag(string tag, string display)
        {
            Tag = tag;
            Display = display;
        }

        public string Tag { get; private set; }
        public string Display { get; private set; }

        public override string ToString()
        {
            return Display;
        }
    }

    public class OrderTypeTag
    {
        public OrderTypeTag(string tag, string display)
        {
            Tag = tag;
            Display = display;
        }

        public OrderTypeTag(string tag) : this(tag, GetDisplay(tag))
        {
        }

        /// <summary>The display text of an order type code: from the order types that the customization gave, else the
        /// usual name (MKT Market, LMT Limit, STP Stop, STL Stop Limit), else the code itself.</summary>
        public static string GetDisplay(string tag)
        {
            if (string.IsNullOrEmpty(tag))
                return "";
            foreach (var list in new[] { Constants.EquityOrderTypes, Constants.OptionOrderTypes, Constants.SpreadOrderTypes,
                                         Constants.FuturesOrderTypes, Constants.FuturesSpreadOrderTypes })
            {
                foreach (var t in list)
                {
                    if (t.Tag == tag && !string.IsNullOrEmpty(t.Display))
                        return t.Display;
                }
            }
            switch (tag)
            {
                case "MKT":
                    return "Market";
                case "LMT":
                    return "Limit";
                case "STP":
                    return "Stop";
                case "STL":
                    return "Stop Limit";
                default:
                    return tag;
            }
        }

        public override bool Equals(object obj)
        {
            var other = obj as OrderTypeTag;
            return other != null && other.Tag == Tag;
        }

        public override int GetHashCode()
        {
            return Tag == null ? 0 : Tag.GetHashCode();
        }

        public string Tag { get; private set; }
        public string Display { get; private set; }

        public override string ToString()
        {
            return Display;
        }
    }
}
