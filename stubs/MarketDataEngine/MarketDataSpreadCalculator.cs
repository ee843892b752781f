// Stand-in for the maker's spread calculator: spreads and indicator handlers, recomputed when their quotes change.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using AnalyzerInterface;

namespace MarketDataEngine
{
    /// <summary>A set of spreads and a list of indicator handlers. Refresh (and, when live and subscribed, every quote
    /// change of a leg or its underlying, the engine's pricing changes and a change of the greeks' decimals) computes
    /// each handler for each spread and raises SpreadTick with the spread, its values (named by the handlers'
    /// FieldName) and its SpreadID as Tag. The column choice (the handlers' field names) is read from FilePath.</summary>
    public class MarketDataSpreadCalculator : IDisposable
    {
        private readonly List<ISpread> _spreads = new List<ISpread>();
        private readonly HashSet<ISpread> _dirty = new HashSet<ISpread>();
        private readonly Dictionary<IInstrument, int> _watched = new Dictionary<IInstrument, int>();
        private bool _subscribed;
        private bool _useMidPoint;

        public MarketDataSpreadCalculator(bool live) : this(live, null)
        {
        }

        /// <param name="live">Follow the legs' quotes (else values change only on Refresh).</param>
        /// <param name="filePath">Where the column choice is read from (null: none).</param>
        public MarketDataSpreadCalculator(bool live, string filePath)
        {
            Live = live;
            FilePath = filePath;
            Handlers = new List<HandlerBase>();
            AvailableHandlers = new List<HandlerBase>();
            _subscribed = live;
            QuoteBatch.Completed += QuoteBatch_Completed;
            OptionsEngine.PricingChanged += OptionsEngine_PricingChanged;
            FormattersFactory.GreeksFormatProvider.PropertyChanged += OptionsEngine_PricingChanged;
        }

        public bool Live { get; private set; }
        public string FilePath { get; private set; }
        /// <summary>The handlers computed (the columns shown), in order.</summary>
        public List<HandlerBase> Handlers { get; private set; }
        /// <summary>The handlers that may be chosen as columns.</summary>
        public List<HandlerBase> AvailableHandlers { get; private set; }

        public event DataTickEventHandler SpreadTick;

        /// <summary>Values positions at the mid price (every handler's UseMidPoint).</summary>
        public bool UseMidPoint
        {
            get { return _useMidPoint; }
            set
            {
                _useMidPoint = value;
                foreach (var h in Handlers.Concat(AvailableHandlers))
                    h.UseMidPoint = value;
            }
        }

        #region Handlers

        public void AddHandler(HandlerBase handler)
        {
            AddHandler(handler, false);
        }

        /// <summary>Adds a handler (replacing one with the same field name); refresh recomputes every spread.</summary>
        public void AddHandler(HandlerBase handler, bool refresh)
        {
            Handlers.RemoveAll(h => h.FieldName == handler.FieldName);
            handler.UseMidPoint = handler.UseMidPoint || _useMidPoint;
            Handlers.Add(handler);
            if (refresh)
                Refresh(false);
        }

        /// <summary>Offers the available handlers and shows the ones saved in FilePath, else the defaults.</summary>
        public void InitHandlers(IEnumerable<HandlerBase> available, IEnumerable<string> defaults)
        {
            AvailableHandlers.Clear();
            AvailableHandlers.AddRange(available);
            UseMidPoint = _useMidPoint;
            List<string> names = null;
            if (!string.IsNullOrEmpty(FilePath) && File.Exists(FilePath))
            {
                try
                {
                    names = File.ReadAllLines(FilePath).Select(l => l.Trim()).Where(l => l.Length > 0).ToList();
                }
                catch (IOException)
                {
                }
            }
            Handlers.Clear();
            foreach (string name in names ?? defaults.ToList())
            {
                var h = AvailableHandlers.FirstOrDefault(a => a.FieldName == name);
                if (h != null && !Handlers.Contains(h))
                    Handlers.Add(h);
            }
        }

        #endregion

        #region Spreads

        public void AddSpread(ISpread spread)
        {
            if (spread == null || _spreads.Contains(spread))
                return;
            _spreads.Add(spread);
            if (_subscribed)
                Watch(spread, 1);
        }

        public void RemoveSpread(ISpread spread)
        {
            if (_spreads.Remove(spread) && _subscribed)
                Watch(spread, -1);
            _dirty.Remove(spread);
        }

        public void RemoveAllSpreads()
        {
            foreach (var spread in _spreads.ToList())
                RemoveSpread(spread);
        }

        /// <summary>Computes every spread and raises SpreadTick for each; resubscribe also follows the legs again.</summary>
        public void Refresh(bool resubscribe)
        {
            if (resubscribe && Live)
            {
                UnsubscribeSymbols();
                _subscribed = true;
                foreach (var spread in _spreads)
                    Watch(spread, 1);
            }
            foreach (var spread in _spreads.ToList())
                Tick(spread);
        }

        /// <summary>The handlers' values of one spread, in handler order ("Err" for a handler that failed).</summary>
        public List<NVP> Calculate(ISpread spread)
        {
            var sw = new SpreadWithValues(spread, spread.SpreadID);
            foreach (var handler in Handlers.ToList())
            {
                NVP nvp;
                try
                {
                    nvp = handler.Process(sw) ?? new NVP(handler.FieldName, null);
                }
                catch (Exception ex)
                {
                    LogHelper.For(this).Error("Indicator " + handler.FieldName + " failed", ex);
                    nvp = new NVP(handler.FieldName, "Err");
                }
                sw.Values.Add(nvp);
            }
            return sw.Values;
        }

        private void Tick(ISpread spread)
        {
            var values = Calculate(spread);
            var handler = SpreadTick;
            if (handler != null)
                handler(new DataTickEventArgs(null, spread, values, spread.SpreadID));
        }

        #endregion

        #region Quote following

        /// <summary>Stops following quotes (values change only on Refresh).</summary>
        public void UnsubscribeSymbols()
        {
            foreach (var inst in _watched.Keys.ToList())
                inst.FieldChanged -= Instrument_FieldChanged;
            _watched.Clear();
            _subscribed = false;
        }

        /// <summary>Follows the spreads' quotes again (when live) and recomputes them.</summary>
        public void SubscribeSymbols()
        {
            Refresh(true);
        }

        private void Watch(ISpread spread, int delta)
        {
            foreach (var leg in spread.Legs.Where(l => l.DataRow != null))
            {
                foreach (var inst in new[] { leg.DataRow, leg.DataRow.Underlying }.Where(i => i != null).Distinct())
                {
                    int count;
                    _watched.TryGetValue(inst, out count);
                    if (count == 0 && delta > 0)
                        inst.FieldChanged += Instrument_FieldChanged;
                    count += delta;
                    if (count <= 0)
                    {
                        if (_watched.Remove(inst))
                            inst.FieldChanged -= Instrument_FieldChanged;
                    }
                    else
                    {
                        _watched[inst] = count;
                    }
                }
            }
        }

        private static readonly HashSet<string> QuoteFields = new HashSet<string> { "Bid", "Ask", "Last", "Close", "Volume", "OpenInterest" };

        private void Instrument_FieldChanged(object sender, InstrumentFieldChangedEventArgs e)
        {
            if (!QuoteFields.Contains(e.FieldName ?? ""))
                return;
            foreach (var spread in _spreads.Where(s => s.Legs.Any(l => l.DataRow == e.Instrument || (l.DataRow != null && l.DataRow.Underlying == e.Instrument))))
                _dirty.Add(spread);
            if (!QuoteBatch.Active)
                Flush();
        }

        private void QuoteBatch_Completed(object sender, EventArgs e)
        {
            Flush();
        }

        private void OptionsEngine_PricingChanged(object sender, EventArgs e)
        {
            if (_subscribed)
                Refresh(false);
        }

        private void Flush()
        {
            if (_dirty.Count == 0)
                return;
            var spreads = _spreads.Where(_dirty.Contains).ToList();
            _dirty.Clear();
            foreach (var spread in spreads)
                Tick(spread);
        }

        #endregion

        public void Dispose()
        {
            UnsubscribeSymbols();
            QuoteBatch.Completed -= QuoteBatch_Completed;
            OptionsEngine.PricingChanged -= OptionsEngine_PricingChanged;
            FormattersFactory.GreeksFormatProvider.PropertyChanged -= OptionsEngine_PricingChanged;
        }
    }
}
