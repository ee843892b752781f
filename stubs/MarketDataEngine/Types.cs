// Stand-in for the maker's calculation engine: its enums, event arguments, delegates and interfaces.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using AnalyzerInterface;

namespace MarketDataEngine
{
    /// <summary>State of the quote feed.</summary>
    public enum EngineConnectionStatus
    {
        NotConnected = 0,
        Connecting,
        Connected,
        Offline,
        Aborted,
        Reset,
        ExitingApp,
        InsufficientDiskSpace,
    }

    /// <summary>The pricing model (the settings' PricingModel value). Futures options are always priced with Black.</summary>
    public enum PricingModelId
    {
        [Description("Black-Scholes")] BlackScholes = 0,
        /// <summary>Every option priced as an option on a forward (no carry on the underlying).</summary>
        [Description("Black")] Black = 1,
    }

    /// <summary>What the position graphs show on the Y axis (the settings' GraphType value).</summary>
    public enum ChartTypeId
    {
        [Description("Profit/Loss")] ProfitLoss = 0,
        [Description("Theoretical Value")] Value = 1,
        [Description("Delta")] Delta = 2,
        [Description("Gamma")] Gamma = 3,
        [Description("Theta")] Theta = 4,
        [Description("Vega")] Vega = 5,
        [Description("Rho")] Rho = 6,
    }

    /// <summary>The market outlooks that the search panel offers.</summary>
    public enum MarketOutlook
    {
        [Description("Bullish")] Bullish = 0,
        [Description("Bearish")] Bearish,
        [Description("Neutral")] Neutral,
        [Description("Volatile")] Volatile,
    }

    /// <summary>A quote tick: a reader's instrument fields, or a calculator's spread with its indicator values.</summary>
    public class DataTickEventArgs : EventArgs
    {
        public DataTickEventArgs(IInstrument instrument, ISpread spread, List<NVP> values, object tag)
        {
            Instrument = instrument;
            Spread = spread;
            Values = values ?? new List<NVP>();
            Tag = tag;
        }

        /// <summary>The instrument that ticked (reader ticks), null for spread ticks.</summary>
        public IInstrument Instrument { get; private set; }
        /// <summary>The spread whose values were computed (calculator ticks).</summary>
        public ISpread Spread { get; private set; }
        /// <summary>One NVP per field (reader) or per handler, named by the handler's FieldName (calculator).</summary>
        public List<NVP> Values { get; private set; }
        /// <summary>For calculator ticks the spread's SpreadID (an int).</summary>
        public object Tag { get; private set; }
    }

    public delegate void DataTickEventHandler(DataTickEventArgs e);

    public delegate void ConnectionStatusEventHandler(object sender, EngineConnectionStatus status);

    public delegate void DataChangedEventHandler(object sender);

    public delegate void BetaSymbolChangedEventHandler(object sender, string newSymbol);

    public delegate void OnTotalChanged(object sender, DataTickEventArgs e);

    /// <summary>End of a chain load: the error (null when loaded) and what the caller handed in.</summary>
    public class LoadCompletedEventArgs : EventArgs
    {
        public LoadCompletedEventArgs(string symbol, string error, object userData)
        {
            Symbol = symbol;
            Error = error;
            UserData = userData;
        }

        public string Symbol { get; private set; }
        public string Error { get; private set; }
        public object UserData { get; private set; }
    }

    /// <summary>Loads option chains.</summary>
    public interface IChainLoader
    {
        bool IsChainLoaded(string symbol);
        /// <summary>Loads the chain on a worker thread; BackLoadChainCompleted comes on the caller's thread (its
        /// synchronization context) with userData.</summary>
        void BackLoadChainAsync(string symbol, object userData);
        event EventHandler<LoadCompletedEventArgs> BackLoadChainCompleted;
    }

    /// <summary>Average implied volatility of the current underlying at a date (an OLE Automation date), as a
    /// fraction (0.25 for 25%); 0 when no option gives one.</summary>
    public interface IVolatilityAverageProvider
    {
        double GetAverage(double date);
    }

    /// <summary>Log-normal probability bounds of the underlying's price.</summary>
    public interface IUnderlyingProbabilityProvider
    {
        /// <summary>The prices sd standard deviations below and above currentPrice at endTime (OLE Automation date),
        /// for an annual volatility (a fraction) over calendar days / 365.</summary>
        void GetStockProbabilityPoints(double currentPrice, double endTime, double volatility, double sd, out double minPrice, out double maxPrice);
    }

    /// <summary>Beta weighting of deltas against a symbol (null or empty: no weighting).</summary>
    public interface IBetaWeightingProvider
    {
        string BetaSymbol { get; }
        /// <summary>The factor that turns deltas of the underlying into deltas of the beta symbol (beta x underlying
        /// price / beta symbol price); false when not weighting or when a price is missing.</summary>
        bool TryGetWeight(IInstrument underlying, out double factor);
        event BetaSymbolChangedEventHandler BetaSymbolChanged;
    }

    /// <summary>Delta, theta and open P/L totals of the real positions.</summary>
    public interface IPortfolioTotalsProvider
    {
        string Account { get; set; }
        HandlerBase DeltaIndicator { get; }
        HandlerBase ThetaIndicator { get; }
        HandlerBase PLIndicator { get; }
        void Recalculate();
        event OnTotalChanged TotalChanged;
    }

    /// <summary>A spread being computed, with the values of the handlers computed before this one.</summary>
    public interface ISpreadWithValues
    {
        ISpread Spread { get; }
    }

    public class SpreadWithValues : ISpreadWithValues
    {
        public SpreadWithValues(ISpread spread, object tag)
        {
            Spread = spread;
            Tag = tag;
            Values = new List<NVP>();
        }

        public ISpread Spread { get; private set; }
        public List<NVP> Values { get; private set; }
        public object Tag { get; private set; }
    }

    /// <summary>A symbol that the quote feed knows.</summary>
    public class SymbolInfo
    {
        public string Symbol { get; set; }
        public string Description { get; set; }
        public InstrumentType Type { get; set; }

        public override string ToString()
        {
            return Symbol + " " + Description;
        }
    }
}
