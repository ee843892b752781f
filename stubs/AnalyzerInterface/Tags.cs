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

        public OrderTypeTag(string tag) : this(tag, tag)
        {
        }

        public string Tag { get; private set; }
        public string Display { get; private set; }

        public override string ToString()
        {
            return Display;
        }
    }
}
