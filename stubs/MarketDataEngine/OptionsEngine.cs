// Stand-in for the maker's calculation engine: chain loading from the quote feed, pricing settings, rate, volatility and beta.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using AnalyzerInterface;

namespace MarketDataEngine
{
    /// <summary>The automatic interest rate: the last (else close) of the rate index in the feed, quoted as an annual
    /// yield in percent. Without it Rate is double.MinValue and Status says why.</summary>
    public class RateCalculator
    {
        private readonly MarketDataFeed _feed;

        public RateCalculator(MarketDataFeed feed)
        {
            _feed = feed;
            RateSymbol = "$IRX";
            Update();
        }

        public string RateSymbol { get; set; }
        public double Rate { get; private set; }
        public string Status { get; private set; }

        public void Update()
        {
            FeedRow row = _feed.Find(RateSymbol);
            double? yield = row == null ? null : row.Last ?? row.Close;
            if (yield == null)
            {
                Rate = double.MinValue;
                Status = _feed.HasData ? "No quote for the rate index " + RateSymbol : "No market data";
            }
            else
            {
                Rate = yield.Value / 100.0;
                Status = "";
            }
        }
    }

    /// <summary>The stock volatility adjustment: volatility points added to every implied volatility for what-if
    /// theoretical values.</summary>
    public class StockVolatilityStrategy
    {
        private double _adjustment;

        public double Adjustment
        {
            get { return _adjustment; }
            set
            {
                if (_adjustment == value)
                    return;
                _adjustment = value;
                var handler = DataChanged;
                if (handler != null)
                    handler(this);
            }
        }

        public event DataChangedEventHandler DataChanged;
    }

    /// <summary>The volatilities that theoretical values use; DataChanged when quotes (and so implied volatilities)
    /// change.</summary>
    public class VolatilityStrategy
    {
        public VolatilityStrategy()
        {
            StockVolStrategy = new StockVolatilityStrategy();
        }

        public StockVolatilityStrategy StockVolStrategy { get; private set; }

        public event DataChangedEventHandler DataChanged;

        public void RaiseDataChanged()
        {
            var handler = DataChanged;
            if (handler != null)
                handler(this);
        }
    }

    /// <summary>Beta weighting against BetaSymbol: beta is the ratio of the 30-day average implied volatilities of the
    /// underlying and the beta symbol (correlation taken as 1), or 1 when either has none.</summary>
    public class BetaWeightCalculator : IBetaWeightingProvider
    {
        private readonly OptionsEngine _engine;
        private string _betaSymbol;

        public BetaWeightCalculator(OptionsEngine engine)
        {
            _engine = engine;
        }

        /// <summary>Null or empty turns weighting off; a symbol is loaded from the feed (with its chain) when missing.</summary>
        public string BetaSymbol
        {
            get { return _betaSymbol; }
            set
            {
                string symbol = string.IsNullOrWhiteSpace(value) ? null : value.Trim().ToUpperInvariant();
                if (symbol == _betaSymbol)
                    return;
                _betaSymbol = symbol;
                if (symbol != null && !_engine.IsChainLoaded(symbol))
                    _engine.LoadChain(symbol);
                var handler = BetaSymbolChanged;
                if (handler != null)
                    handler(this, symbol);
            }
        }

        public event BetaSymbolChangedEventHandler BetaSymbolChanged;

        public double GetBeta(IInstrument underlying)
        {
            if (underlying == null || _betaSymbol == null)
                return 1;
            DateTime at = _engine.CoreCalculator.Clock().AddDays(30);
            double a = _engine.CoreCalculator.GetAverage(underlying.Symbol.Value, at);
            double b = _engine.CoreCalculator.GetAverage(_betaSymbol, at);
            return a > 0 && b > 0 ? a / b : 1;
        }

        public bool TryGetWeight(IInstrument underlying, out double factor)
        {
            factor = 1;
            if (_betaSymbol == null || underlying == null)
                return false;
            double p = _engine.CoreCalculator.UnderlyingPrice(underlying);
            double pb = _engine.CoreCalculator.UnderlyingPrice(_engine.InstrumentsSet.Instruments.BySymbol(_betaSymbol));
            if (double.IsNaN(p) || double.IsNaN(pb) || pb <= 0)
                return false;
            factor = GetBeta(underlying) * p / pb;
            return true;
        }
    }

    /// <summary>The engine: loads chains from the quote feed into the instruments set and prices them.</summary>
    public class OptionsEngine : IChainLoader, IVolatilityAverageProvider, OrderEntryControls.ViewModel.IInstrumentProvider, IDisposable
    {
        private readonly Dictionary<string, List<string>> _loaded = new Dictionary<string, List<string>>(StringComparer.OrdinalIgnoreCase);
        private EngineConnectionStatus _status;
        private int _timerInterval;

        public OptionsEngine(IInstrumentsDataSet instruments)
        {
            InstrumentsSet = instruments;
            Feed = new MarketDataFeed(instruments.Instruments) { Context = SynchronizationContext.Current };
            CoreCalculator = new CoreCalculator(instruments.Instruments);
            CoreCalculator.Default = CoreCalculator;
            CoreCalculator.AverageParameters.PropertyChanged += (s, e) => RaisePricingChanged();
            GraphCalculator = new GraphCalculator(CoreCalculator);
            RateCalculator = new RateCalculator(Feed);
            VolatilityStrategy = new VolatilityStrategy();
            VolatilityStrategy.StockVolStrategy.DataChanged += s =>
            {
                CoreCalculator.VolatilityShift = VolatilityStrategy.StockVolStrategy.Adjustment / 100.0;
                VolatilityStrategy.RaiseDataChanged();
                RaisePricingChanged();
            };
            BetaWeightCalculator = new BetaWeightCalculator(this);
            Search = new SpreadSearch(this);
            SymbolSearchProvider = new InstrumentSearchProvider(this);
            NumExpirations = 99;
            ProximityOnStrikes = 500;
            MaxFuturesLoad = 4;
            BarsBack = 100;
            _status = Feed.HasData ? EngineConnectionStatus.Connected : EngineConnectionStatus.Offline;
            Feed.DataRead += (s, e) => UpdateStatus();
            Feed.QuotesChanged += (s, e) =>
            {
                RateCalculator.Update();
                VolatilityStrategy.RaiseDataChanged();
            };
        }

        public IInstrumentsDataSet InstrumentsSet { get; private set; }
        public MarketDataFeed Feed { get; private set; }
        public CoreCalculator CoreCalculator { get; private set; }
        public GraphCalculator GraphCalculator { get; private set; }
        public RateCalculator RateCalculator { get; private set; }
        public VolatilityStrategy VolatilityStrategy { get; private set; }
        public BetaWeightCalculator BetaWeightCalculator { get; private set; }
        public SpreadSearch Search { get; private set; }
        /// <summary>The order bar's symbol search over the loaded instruments.</summary>
        public PTAControls.Controls.SymbolSearchControl.ISymbolSearchProvider SymbolSearchProvider { get; private set; }

        /// <summary>Expirations loaded per underlying (99 or more: all).</summary>
        public int NumExpirations { get; set; }
        /// <summary>Strikes loaded on each side of the at-the-money strike (500 or more: all).</summary>
        public int ProximityOnStrikes { get; set; }
        /// <summary>Contracts loaded for a future root.</summary>
        public int MaxFuturesLoad { get; set; }
        /// <summary>Bars of history for historical volatility (the feed has no history).</summary>
        public int BarsBack { get; set; }

        public PricingModelId Model
        {
            get { return CoreCalculator.Model; }
            set
            {
                if (CoreCalculator.Model == value)
                    return;
                CoreCalculator.Model = value;
                RaisePricingChanged();
            }
        }

        /// <summary>Annual rate (a fraction) used in pricing.</summary>
        public double InterestRate
        {
            get { return CoreCalculator.InterestRate; }
            set
            {
                if (CoreCalculator.InterestRate == value)
                    return;
                CoreCalculator.InterestRate = value;
                RaisePricingChanged();
            }
        }

        /// <summary>Raised when an engine's pricing model, rate, volatility adjustment or average volatility parameters
        /// change: the spread calculators that follow quotes recompute at once, as on a quote, and the chain's title rows
        /// show the new average.</summary>
        public static event EventHandler PricingChanged;

        private void RaisePricingChanged()
        {
            var handler = PricingChanged;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }

        /// <summary>Milliseconds between polls of the feed's file for new quotes (0: none).</summary>
        public int TimerInterval
        {
            get { return _timerInterval; }
            set
            {
                _timerInterval = value;
                Feed.SetPolling(value);
            }
        }

        /// <summary>The underlying whose options GetAverage takes (the model sets the selected symbol).</summary>
        public string CurrentSymbol { get; set; }

        public EngineConnectionStatus CurrentConnectionStatus { get { return _status; } }

        public event ConnectionStatusEventHandler ConnectionStatus;

        private void UpdateStatus()
        {
            var status = Feed.HasData ? EngineConnectionStatus.Connected : EngineConnectionStatus.Offline;
            if (status == _status)
                return;
            _status = status;
            RateCalculator.Update();
            var handler = ConnectionStatus;
            if (handler != null)
                handler(this, status);
        }

        #region Loading

        /// <summary>Loads the symbol's chain into the instruments set: the underlying (for a future root "@ROOT" its
        /// first MaxFuturesLoad contracts) and its options of the first NumExpirations expirations, ProximityOnStrikes
        /// strikes on each side of the money. Returns the error, or null when loaded; "Disconnected!" when the feed has
        /// no data. Safe on any thread: instruments are added on the feed's context.</summary>
        public string LoadChain(string symbol)
        {
            symbol = (symbol ?? "").Trim().ToUpperInvariant();
            if (symbol.Length == 0)
                return "No symbol.";
            Feed.Read();
            Feed.OnContext(UpdateStatus);
            if (!Feed.HasData)
                return "Disconnected!";
            var rows = Feed.Rows;
            List<FeedRow> underlyings;
            if (symbol.IsInternalFutureRoot())
            {
                string root = InstrumentHelper.GetFutureRootFromInternal(symbol);
                underlyings = rows.Where(r => r.Type == InstrumentType.Future && r.Expiration >= DateTime.Today
                        && (r.Underlying == symbol || r.Underlying == root))
                    .OrderBy(r => r.Expiration).Take(Math.Max(1, MaxFuturesLoad)).ToList();
                if (underlyings.Count == 0)
                    return "No futures found for " + root + ".";
            }
            else
            {
                FeedRow row = rows.FirstOrDefault(r => r.Symbol == symbol);
                if (row == null)
                    return "Symbol " + symbol + " not found.";
                if (row.IsOption)
                    return symbol + " is an option; enter its underlying symbol.";
                underlyings = new List<FeedRow> { row };
            }
            var load = new List<FeedRow>(underlyings);
            foreach (var und in underlyings)
                load.AddRange(SelectOptions(rows, und));
            Feed.AddToCache(load);
            lock (_loaded)
                _loaded[symbol] = underlyings.Select(u => u.Symbol).ToList();
            return null;
        }

        private IEnumerable<FeedRow> SelectOptions(List<FeedRow> rows, FeedRow und)
        {
            double price = und.Last ?? (und.Bid.HasValue && und.Ask.HasValue ? (und.Bid.Value + und.Ask.Value) / 2 : und.Close ?? 0);
            var expirations = rows.Where(r => r.IsOption && r.Underlying == und.Symbol && r.Expiration >= DateTime.Today)
                .GroupBy(r => r.Expiration.Date).OrderBy(g => g.Key);
            foreach (var group in expirations.Take(NumExpirations >= 99 ? int.MaxValue : Math.Max(1, NumExpirations)))
            {
                var strikes = group.Select(r => r.Strike).Distinct().OrderBy(k => k).ToList();
                int atm = strikes.IndexOf(strikes.OrderBy(k => Math.Abs(k - price)).First());
                int n = ProximityOnStrikes >= 500 ? int.MaxValue / 2 : Math.Max(1, ProximityOnStrikes);
                foreach (var r in group.Where(r => Math.Abs(strikes.IndexOf(r.Strike) - atm) <= n))
                    yield return r;
            }
        }

        /// <summary>Adds the feed's instruments of these symbols (e.g. positions' legs) to the set; returns how many
        /// the feed knows.</summary>
        public int LoadInstruments(IEnumerable<string> symbols)
        {
            Feed.Read();
            return symbols.Count(s => Feed.EnsureInstrument(s) != null);
        }

        /// <summary>The loaded instrument, else the feed's (added to the set); null for an unknown symbol.</summary>
        public IInstrument GetInstrument(string symbol)
        {
            if (string.IsNullOrWhiteSpace(symbol))
                return null;
            return InstrumentsSet.Instruments.BySymbol(symbol) ?? Feed.EnsureInstrument(symbol.Trim().ToUpperInvariant());
        }

        public bool IsChainLoaded(string symbol)
        {
            lock (_loaded)
                return symbol != null && _loaded.ContainsKey(symbol.Trim());
        }

        /// <summary>The underlyings of a loaded symbol (a stock or index itself, a future root's contracts).</summary>
        public List<IInstrument> GetUnderlyings(string symbol)
        {
            List<string> list;
            lock (_loaded)
            {
                if (symbol == null || !_loaded.TryGetValue(symbol.Trim(), out list))
                    return new List<IInstrument>();
            }
            return list.Select(s => InstrumentsSet.Instruments.BySymbol(s)).Where(i => i != null).ToList();
        }

        public event EventHandler<LoadCompletedEventArgs> BackLoadChainCompleted;

        public void BackLoadChainAsync(string symbol, object userData)
        {
            var context = SynchronizationContext.Current;
            ThreadPool.QueueUserWorkItem(_ =>
            {
                string error;
                try
                {
                    error = LoadChain(symbol);
                }
                catch (Exception ex)
                {
                    error = ex.Message;
                }
                var args = new LoadCompletedEventArgs(symbol, error, userData);
                SendOrPostCallback raise = a =>
                {
                    var handler = BackLoadChainCompleted;
                    if (handler != null)
                        handler(this, args);
                };
                if (context != null)
                    context.Post(raise, null);
                else
                    raise(null);
            });
        }

        #endregion

        #region Volatility and probability

        /// <summary>Average implied volatility of CurrentSymbol's options at the date (OLE Automation).</summary>
        public double GetAverage(double date)
        {
            return CoreCalculator.GetAverage(CurrentSymbol, DateTime.FromOADate(date));
        }

        /// <summary>The prices sd standard deviations below and above the price at endTime (log-normal, calendar days
        /// from now / 365).</summary>
        public void GetStockProbabilityPoints(double currentPrice, double endTime, double volatility, double sd, out double minPrice, out double maxPrice)
        {
            double days = Math.Max(0, endTime - CoreCalculator.Clock().ToOADate());
            double move = sd * volatility * Math.Sqrt(days / OptionPricing.DaysPerYear);
            if (double.IsNaN(move) || double.IsInfinity(move))
                move = 0;
            minPrice = currentPrice * Math.Exp(-move);
            maxPrice = currentPrice * Math.Exp(move);
        }

        #endregion

        public void Dispose()
        {
            Feed.Dispose();
        }
    }

    /// <summary>Finds loaded instruments whose symbol starts with the text, whose underlying is the text, or whose
    /// description holds it; an underlying that the feed knows but that is not loaded has its chain loaded first.</summary>
    public class InstrumentSearchProvider : PTAControls.Controls.SymbolSearchControl.ISymbolSearchProvider
    {
        private readonly OptionsEngine _engine;

        public InstrumentSearchProvider(OptionsEngine engine)
        {
            _engine = engine;
        }

        public IEnumerable<IInstrument> Search(string text)
        {
            text = (text ?? "").Trim().ToUpperInvariant();
            if (text.Length == 0)
                return new List<IInstrument>();
            if (!_engine.IsChainLoaded(text) && _engine.Feed.Find(text) != null && !_engine.Feed.Find(text).IsOption)
                _engine.LoadChain(text);
            return _engine.InstrumentsSet.Instruments
                .Where(i => (i.Symbol.Value ?? "").StartsWith(text, StringComparison.OrdinalIgnoreCase)
                    || string.Equals(i.UnderlyingSymbol.Value, text, StringComparison.OrdinalIgnoreCase)
                    || (i.Description.Value ?? "").IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0)
                .OrderBy(i => InstrumentHelper.IsOption(i) ? 1 : 0)
                .ThenBy(i => i.Expiration.Value).ThenBy(i => i.Strike.Value).ThenBy(i => i.OptType.Value)
                .ToList();
        }
    }
}
