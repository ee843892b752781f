// Stand-in for the maker's order description: the order, its legs and its price data.
using System.Collections.Generic;

namespace AnalyzerInterface
{
    public interface IOrderLegInfo
    {
    }

    public interface IOrderInfo
    {
        bool IsSingleLeg { get; }
        IList<IOrderLegInfo> Legs { get; }
        double MinMove { get; set; }
        int BaseCode { get; set; }
        double Last { get; set; }
    }
}
