// Stand-in for the maker's order market data interface: live prices of the order on the order bar.
using AnalyzerInterface;

namespace MarketData
{
    /// <summary>A field of the current order changed (Bid, Ask, Mid, Last: a double; MaxReward, MaxRisk: the value).</summary>
    public delegate void OrderMarketDataEventHandler(string field, object value);

    /// <summary>Streams prices of the order that the order bar shows.</summary>
    public interface IOrderMarketDataProvider
    {
        event OrderMarketDataEventHandler PriceTick;
        /// <summary>Follows this order from now on (and stops following the previous one).</summary>
        void Subscribe(IOrderInfo orderInfo);
        /// <summary>Stops following any order.</summary>
        void Clear();
    }
}
