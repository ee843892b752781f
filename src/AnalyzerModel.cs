using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using AnalyzerInterface;
using MarketDataEngine;
using OptionsCache;
using OXDoc;
using PTAControls;
using PTAControls.Controls.SettingsControl;

namespace PTAnalyzer
{
    /// <summary>
    /// The model every control is given: it creates and hands out the engine, the order manager, the
    /// instruments set, the symbol search provider and the price monitor, loads chains in the background
    /// (LoadCompleted on the UI thread), and runs the graph and slice calculations through the engine.
    /// </summary>
    public class AnalyzerModel : IUnderlyingProbabilityProvider, IDisposable
    {
        public class LoadCompletedEventArgs : EventArgs
        {
            public LoadCompletedEventArgs(string symbol, string error)
            {
                Symbol = symbol;
                Error = error;
            }

            public string Symbol { get; private set; }
            /// <summary>
            /// Null when loaded; "Disconnected!" when the feed has no data.
            /// </summary>
            public string Error { get; private set; }
            /// <summary>
            /// A newer LoadChain started before this one finished.
            /// </summary>
            public bool Cancelled { get; set; }
        }

        public class GraphCompletedEventArgs : EventArgs
        {
            public GraphCompletedEventArgs(GraphData data, double startTime, double endTime)
            {
                Data = data;
                StartTime = startTime;
                EndTime = endTime;
            }

            /// <summary>
            /// Null when nothing could be computed (no underlying price).
            /// </summary>
            public GraphData Data { get; private set; }
            public double StartTime { get; private set; }
            public double EndTime { get; private set; }
        }

        public delegate void LoadCompletedEventHandler(LoadCompletedEventArgs e);
        public delegate void GraphCompletedEventHandler(GraphCompletedEventArgs e);
        public delegate void SelectedSymbolChangedEventHandler(object sender, string symbol);

        private SettingsDataSet _settings;
        private SynchronizationContext _context;
        private int _loadId;
        private string _selectedSymbol;
        private bool _useMidPrice;
        private readonly List<MarketDataSpreadCalculator> _calculators = new List<MarketDataSpreadCalculator>();

        public OptionsEngine Engine { get; private set; }
        public OXOrderManager OrderManager { get; private set; }
        public IInstrumentsDataSet InstrumentsSet { get; private set; }
        /// <summary>
        /// The symbol lookup's search provider.
        /// </summary>
        public MarketDataProvider MarketDataProvider { get; private set; }
        public SymbolPriceMonitor PriceMonitor { get; private set; }
        public string PTAFolder { get; set; }

        /// <summary>
        /// The account of equity and option orders, from the settings.
        /// </summary>
        public string CurrentEquitiesAccount
        {
            get { return _settings.Settings[0].OrderEntryAccount; }
        }

        /// <summary>
        /// The account of futures orders, from the settings.
        /// </summary>
        public string CurrentFuturesAccount
        {
            get { return _settings.Settings[0].FuturesOrderEntryAccount; }
        }

        public event LoadCompletedEventHandler LoadCompleted;
        public event GraphCompletedEventHandler GraphCompleted2D;
        public event GraphCompletedEventHandler GraphCompleted3D;
        public event SelectedSymbolChangedEventHandler SelectedSymbolChanged;

        /// <summary>
        /// Creates the instruments set, the engine (with its quote feed), the order manager, the symbol
        /// search provider and the price monitor; call on the UI thread.
        /// </summary>
        public void Initialize(SettingsDataSet settings)
        {
            _settings = settings;
            _context = SynchronizationContext.Current;
            InstrumentsSet = new InstrumentsDataSet();
            Engine = new OptionsEngine(InstrumentsSet);
            OrderManager = new OXOrderManager(InstrumentsSet);
            // The held positions' instruments come from the feed, so that positions of any underlying show their values.
            Engine.LoadInstruments(OrderManager.DataSet.RealPositions.Select(r => r.RP_Symbol));
            MarketDataProvider = new MarketDataProvider(Engine.Feed);
            PriceMonitor = new SymbolPriceMonitor(InstrumentsSet);
            var table = _settings.Settings;
            Engine.VolatilityStrategy.StockVolStrategy.Adjustment = table[0].StockVolatilityAdjustment;
            table.ColumnChanged += (s, e) =>
            {
                if (e.Column == table.StockVolatilityAdjustmentColumn)
                    Engine.VolatilityStrategy.StockVolStrategy.Adjustment = table[0].StockVolatilityAdjustment;
            };
        }

        public SettingsDataSet GetSettings()
        {
            return _settings;
        }

        #region Loading

        public string CurrentLoadedSymbol { get; private set; }

        public bool IsLoaded
        {
            get { return !string.IsNullOrEmpty(CurrentLoadedSymbol); }
        }

        /// <summary>
        /// Loads the chain on a worker thread; LoadCompleted follows on the UI thread (Cancelled when a newer
        /// load started meanwhile). On success the symbol becomes CurrentLoadedSymbol and its first underlying the
        /// SelectedSymbol.
        /// </summary>
        public void LoadChain(string symbol)
        {
            int id = Interlocked.Increment(ref _loadId);
            var context = _context ?? SynchronizationContext.Current;
            ThreadPool.QueueUserWorkItem(_ =>
            {
                string error;
                try
                {
                    error = Engine.LoadChain(symbol);
                }
                catch (Exception ex)
                {
                    LogHelper.For(this).Error("Loading " + symbol + " failed", ex);
                    error = ex.Message;
                }
                SendOrPostCallback complete = state =>
                {
                    var e = new LoadCompletedEventArgs(symbol, error);
                    if (id != _loadId)
                    {
                        e.Cancelled = true;
                    }
                    else if (error == null)
                    {
                        CurrentLoadedSymbol = symbol;
                        var first = GetUnderlyings(symbol).FirstOrDefault();
                        SelectedSymbol = first != null ? first.Symbol.Value : symbol;
                    }
                    var handler = LoadCompleted;
                    if (handler != null)
                        handler(e);
                };
                if (context != null)
                    context.Post(complete, null);
                else
                    complete(null);
            });
        }

        public IEnumerable<IInstrument> GetUnderlyings(string symbol)
        {
            return Engine.GetUnderlyings(symbol);
        }

        /// <summary>
        /// The underlying chosen in the ticker: the price monitor follows it and the engine averages its
        /// volatility.
        /// </summary>
        public string SelectedSymbol
        {
            get { return _selectedSymbol; }
            set
            {
                _selectedSymbol = value;
                PriceMonitor.Symbol = value;
                Engine.CurrentSymbol = value;
                var handler = SelectedSymbolChanged;
                if (handler != null)
                    handler(this, value);
            }
        }

        #endregion

        #region Calculators

        /// <summary>
        /// Value positions at the mid price in every calculator the model created.
        /// </summary>
        public bool UseMidPrice
        {
            get { return _useMidPrice; }
            set
            {
                _useMidPrice = value;
                foreach (var c in _calculators)
                {
                    c.UseMidPoint = value;
                    c.Refresh(false);
                }
            }
        }

        private MarketDataSpreadCalculator CreateCalculator(string path, bool perUnit, IBetaWeightingProvider bw, params string[] defaults)
        {
            var calc = new MarketDataSpreadCalculator(true, path);
            calc.InitHandlers(HandlerCatalog.CreateAll(bw, perUnit), defaults);
            calc.UseMidPoint = _useMidPrice;
            _calculators.Add(calc);
            return calc;
        }

        public MarketDataSpreadCalculator CreateStockControlCalculator(string path)
        {
            return CreateCalculator(path, true, null, "Last", "NetChange", "Bid", "Ask", "Volume", "IV");
        }

        public MarketDataSpreadCalculator CreateChainsControlCalculator(string path)
        {
            return CreateCalculator(path, true, null, "Bid", "Ask", "Mid", "IV", "Delta", "Theta", "Value");
        }

        public MarketDataSpreadCalculator CreateTheoPositionsControlSpreadsCalculator(string path)
        {
            return CreateCalculator(path, false, null, "Mid", "PL", "Delta", "Gamma", "Theta", "Vega", "MaxGain", "MaxLoss");
        }

        public MarketDataSpreadCalculator CreateTheoPositionsControlLegsCalculator(string path)
        {
            return CreateCalculator(path, false, null, "Bid", "Ask", "Mid", "IV", "Delta", "Theta");
        }

        public MarketDataSpreadCalculator CreateRealPositionsControlCalculator(string path)
        {
            return CreateCalculator(path, false, Engine.BetaWeightCalculator, "Last", "OpenPL", "Delta", "Gamma", "Theta", "Vega");
        }

        public MarketDataSpreadCalculator CreateRealPositionsControlLegsCalculator(string path)
        {
            return CreateCalculator(path, false, Engine.BetaWeightCalculator, "Bid", "Ask", "Last", "OpenPL", "IV", "Delta", "Theta");
        }

        #endregion

        #region Search

        /// <summary>
        /// Feeds the search panel: the market outlooks as its categories, the engine's results for the
        /// outlook picked (rerun on the panel's Search and when the ticker's symbol changes).
        /// </summary>
        public void InitSearch(ISearchControlDataModel dataModel, ISpreadBuilder spreadBuilder)
        {
            var search = Engine.Search;
            var outlooks = search.MktOutlookCatBuilder.Categories;
            dataModel.SetCategories(outlooks.Select(o => o.GetDescription()), search.Outlook.GetDescription());
            dataModel.CategoryChanged += (s, e) =>
            {
                var picked = outlooks.FirstOrDefault(o => o.GetDescription() == dataModel.SelectedCategory);
                search.Outlook = picked;
            };
            dataModel.SearchRequested += (s, e) => search.Run();
            search.ResultsChanged += (s, e) => dataModel.SetResults(search.Symbol,
                search.Results.Select(r => new SpreadSearchResult(r.Spread, r.ToValues())).ToList());
        }

        #endregion

        #region Graphs

        /// <summary>
        /// From now to the latest expiration of the spreads' options and futures (30 days for stocks only);
        /// false without legs.
        /// </summary>
        public bool GetCalculationTimeFrames(ISpread[] arr, ref double startTime, ref double endTime)
        {
            if (arr == null || !arr.Any(s => s.Legs.Any(l => l.DataRow != null)))
                return false;
            DateTime now = Engine.CoreCalculator.Clock();
            startTime = now.ToOADate();
            double latest = GetLatestSettlement(arr);
            endTime = latest > startTime ? latest : now.AddDays(30).ToOADate();
            return true;
        }

        /// <summary>
        /// The plot dates of the settings: NumPlots (1 to 4) dates at PlotNDate / PlotsDateSliderSteps of
        /// the way from start to end.
        /// </summary>
        private double[] PlotDates(double startTime, double endTime)
        {
            var row = _settings.Settings[0];
            int steps = row.PlotsDateSliderSteps > 0 ? row.PlotsDateSliderSteps : 100;
            int[] positions = { row.Plot1Date, row.Plot2Date, row.Plot3Date, row.Plot4Date };
            int n = Math.Max(1, Math.Min(4, row.NumPlots));
            return positions.Take(n).Select(p => startTime + (endTime - startTime) * p / steps).ToArray();
        }

        public bool Calculate2DPositionGraph(ISpread[] arr, double startTime, double endTime)
        {
            GraphData data = Engine.GraphCalculator.Calculate2D(arr, PlotDates(startTime, endTime));
            var handler = GraphCompleted2D;
            if (handler != null)
                handler(new GraphCompletedEventArgs(data, startTime, endTime));
            return data != null;
        }

        public bool Calculate3DPositionGraph(ISpread[] arr, double startTime, double endTime)
        {
            GraphData data = Engine.GraphCalculator.Calculate3D(arr, startTime, endTime);
            var handler = GraphCompleted3D;
            if (handler != null)
                handler(new GraphCompletedEventArgs(data, startTime, endTime));
            return data != null;
        }

        /// <summary>
        /// The graph's Y value at the price on each plot date, as text (results holds one per plot).
        /// </summary>
        public bool Calculate2DYValues(ISpread[] arr, double startTime, double endTime, double price, string[] results)
        {
            var dates = PlotDates(startTime, endTime);
            var greek = Engine.GraphCalculator.GraphType != ChartTypeId.ProfitLoss && Engine.GraphCalculator.GraphType != ChartTypeId.Value;
            for (int i = 0; i < dates.Length && i < results.Length; i++)
            {
                bool exact;
                double y = Engine.GraphCalculator.YValue(arr, price, DateTime.FromOADate(dates[i]), out exact);
                results[i] = greek ? y.ToString(FormattersFactory.GreeksFormatProvider.Format, Constants.CurrentCulture)
                    : y.ToString("N2", Constants.CurrentCulture);
            }
            return dates.Length > 0;
        }

        /// <summary>
        /// Value, P/L and greeks of the spreads at sd.uprice on dt; ne when a figure may not be reliable.
        /// </summary>
        public void CalculatePriceSlice(ISpread[] arr, SliceData sd, DateTime dt)
        {
            if (arr == null || arr.Length == 0)
                return;
            SliceValues v = Engine.GraphCalculator.Slice(arr, sd.uprice, dt);
            sd.tv = v.Totals.Value;
            sd.pnl = v.PL;
            sd.delta = v.Totals.Delta;
            sd.gamma = v.Totals.Gamma;
            sd.theta = v.Totals.Theta;
            sd.vega = v.Totals.Vega;
            sd.rho = v.Totals.Rho;
            sd.last = v.UnderlyingLast;
            sd.ne = !v.Exact;
        }

        private static IEnumerable<DateTime> Settlements(ISpread[] arr)
        {
            return (arr ?? new ISpread[0]).SelectMany(s => s.Legs)
                .Where(l => l.DataRow != null && (InstrumentHelper.IsOption(l.DataRow) || InstrumentHelper.IsFuture(l.DataRow)))
                .Select(l => CoreCalculator.ExpirationOf(l.DataRow));
        }

        /// <summary>
        /// Earliest expiration of the spreads' options and futures (OLE Automation date), 0 without any.
        /// </summary>
        public static double GetEarliestSettlement(ISpread[] arr)
        {
            var dates = Settlements(arr).ToList();
            return dates.Count == 0 ? 0 : dates.Min().ToOADate();
        }

        public static double GetLatestSettlement(ISpread[] arr)
        {
            var dates = Settlements(arr).ToList();
            return dates.Count == 0 ? 0 : dates.Max().ToOADate();
        }

        public void GetStockProbabilityPoints(double currentPrice, double endTime, double volatility, double sd, out double minPrice, out double maxPrice)
        {
            Engine.GetStockProbabilityPoints(currentPrice, endTime, volatility, sd, out minPrice, out maxPrice);
        }

        #endregion

        public void Dispose()
        {
            foreach (var c in _calculators)
                c.Dispose();
            _calculators.Clear();
            if (Engine != null)
                Engine.Dispose();
        }
    }
}
