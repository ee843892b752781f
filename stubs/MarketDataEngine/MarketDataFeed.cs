// Stand-in for the maker's quote feed: instruments and quotes read from MarketData.csv in the stand-ins' data folder.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using AnalyzerInterface;
using OptionsCache;
using Stubs;

namespace MarketDataEngine
{
    /// <summary>One line of MarketData.csv.</summary>
    public class FeedRow
    {
        public string Symbol;
        public InstrumentType Type;
        public string Underlying;
        public DateTime Expiration;
        public bool RelativeExpiration;
        public double Strike;
        public OptionType OptionType;
        public double? Bid, Ask, Last, Close;
        public long Volume, OpenInterest;
        public int ContractSize;
        public double MinMove;
        public short BaseCode;
        public int MinutesDelayed;
        public string Description;

        public bool IsOption { get { return InstrumentHelper.IsOption(Type); } }
    }

    /// <summary>Groups quote changes: calculators recompute once at the end of a batch instead of at every field.</summary>
    public static class QuoteBatch
    {
        [ThreadStatic] private static int _depth;

        /// <summary>True while a batch of quote changes is being applied on this thread.</summary>
        public static bool Active { get { return _depth > 0; } }

        /// <summary>Raised on the applying thread when the outermost batch ends.</summary>
        public static event EventHandler Completed;

        public static void Run(Action apply)
        {
            _depth++;
            try
            {
                apply();
            }
            finally
            {
                _depth--;
            }
            if (_depth == 0)
            {
                var handler = Completed;
                if (handler != null)
                    handler(null, EventArgs.Empty);
            }
        }
    }

    /// <summary>Reads MarketData.csv, creates instruments from its rows into the instruments cache, and on Refresh
    /// (or its timer) sets the changed quotes of the instruments already in the cache.</summary>
    public class MarketDataFeed : IDisposable
    {
        public const string FileName = "MarketData.csv";

        private readonly IInstrumentsCache _cache;
        private readonly object _lock = new object();
        private List<FeedRow> _rows = new List<FeedRow>();
        private DateTime _fileTime;
        private Timer _timer;

        public MarketDataFeed(IInstrumentsCache cache)
        {
            _cache = cache;
            Read();
        }

        /// <summary>The thread (UI) on which instruments are added and quotes applied; null applies at once.</summary>
        public SynchronizationContext Context { get; set; }

        public bool HasData
        {
            get
            {
                lock (_lock)
                {
                    return _rows.Count > 0;
                }
            }
        }

        public List<FeedRow> Rows
        {
            get
            {
                lock (_lock)
                {
                    return _rows.ToList();
                }
            }
        }

        /// <summary>Raised (on Context) after a Read or Refresh, with whether the feed has data.</summary>
        public event EventHandler DataRead;

        /// <summary>Raised (on Context) after Refresh changed quotes of loaded instruments.</summary>
        public event EventHandler QuotesChanged;

        public FeedRow Find(string symbol)
        {
            if (string.IsNullOrEmpty(symbol))
                return null;
            return Rows.FirstOrDefault(r => string.Equals(r.Symbol, symbol.Trim(), StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>Reads the file again when it changed (or always with force); false when nothing changed.</summary>
        public bool Read(bool force = true)
        {
            string path = StubData.PathOf(FileName);
            DateTime time = File.Exists(path) ? File.GetLastWriteTimeUtc(path) : DateTime.MinValue;
            if (!force && time == _fileTime)
                return false;
            var rows = new List<FeedRow>();
            foreach (var cells in StubData.ReadCsv(FileName))
            {
                var row = Parse(cells);
                if (row != null)
                    rows.Add(row);
            }
            lock (_lock)
            {
                _rows = rows;
                _fileTime = time;
            }
            return true;
        }

        private static FeedRow Parse(Dictionary<string, string> c)
        {
            Func<string, string> get = n => { string v; return c.TryGetValue(n, out v) ? v : ""; };
            var row = new FeedRow { Symbol = get("Symbol").ToUpperInvariant() };
            if (row.Symbol.Length == 0 || !Enum.TryParse(get("Type"), true, out row.Type))
                return null;
            row.Underlying = get("Underlying").ToUpperInvariant();
            string exp = get("Expiration");
            int days;
            DateTime date;
            if (exp.StartsWith("+") && int.TryParse(exp.Substring(1), NumberStyles.Integer, CultureInfo.InvariantCulture, out days))
            {
                row.Expiration = DateTime.Today.AddDays(days);
                row.RelativeExpiration = true;
            }
            else if (DateTime.TryParseExact(exp, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out date))
            {
                row.Expiration = date;
            }
            row.Strike = Num(get("Strike")) ?? 0;
            OptionType ot;
            row.OptionType = Enum.TryParse(get("OptionType"), true, out ot) ? ot
                : get("OptionType").StartsWith("C", StringComparison.OrdinalIgnoreCase) ? OptionType.Call
                : get("OptionType").StartsWith("P", StringComparison.OrdinalIgnoreCase) ? OptionType.Put : OptionType.None;
            row.Bid = Num(get("Bid"));
            row.Ask = Num(get("Ask"));
            row.Last = Num(get("Last"));
            row.Close = Num(get("Close"));
            row.Volume = (long)(Num(get("Volume")) ?? 0);
            row.OpenInterest = (long)(Num(get("OpenInterest")) ?? 0);
            row.ContractSize = (int)(Num(get("ContractSize")) ?? (row.IsOption ? InstrumentHelper.StandardContractSize : 1));
            row.MinMove = Num(get("MinMove")) ?? 1;
            row.BaseCode = (short)(Num(get("BaseCode")) ?? 102);
            row.MinutesDelayed = (int)(Num(get("MinutesDelayed")) ?? 0);
            row.Description = get("Description");
            return row;
        }

        private static double? Num(string s)
        {
            double d;
            return double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out d) ? d : (double?)null;
        }

        /// <summary>Kind of an expiration: a fixed date on the third Friday is Monthly, another Friday Weekly, the last
        /// weekday of March, June, September or December Quarterly; relative (+N) dates are Monthly.</summary>
        public static ExpiryType ExpiryTypeOf(FeedRow row)
        {
            DateTime d = row.Expiration.Date;
            if (row.RelativeExpiration || d == DateTime.MinValue)
                return ExpiryType.Monthly;
            if (d.DayOfWeek == DayOfWeek.Friday)
                return d.Day >= 15 && d.Day <= 21 ? ExpiryType.Monthly : ExpiryType.Weekly;
            DateTime last = new DateTime(d.Year, d.Month, DateTime.DaysInMonth(d.Year, d.Month));
            while (last.DayOfWeek == DayOfWeek.Saturday || last.DayOfWeek == DayOfWeek.Sunday)
                last = last.AddDays(-1);
            return d == last && d.Month % 3 == 0 ? ExpiryType.Quarterly : ExpiryType.Monthly;
        }

        /// <summary>A new instrument with the row's fields.</summary>
        public Instrument CreateInstrument(FeedRow row)
        {
            var inst = new Instrument(row.Symbol, row.Type);
            inst.UnderlyingSymbol.Value = row.IsOption || row.Type == InstrumentType.Future ? row.Underlying : row.Symbol;
            inst.Description.Value = row.Description;
            if (row.IsOption || row.Type == InstrumentType.Future)
            {
                inst.Expiration.Value = row.Expiration;
                inst.EndTradingTime.Value = row.Expiration.Date.AddHours(16);
                inst.ExpirType.Value = ExpiryTypeOf(row);
            }
            if (row.IsOption)
            {
                inst.Strike.Value = row.Strike;
                inst.OptType.Value = row.OptionType;
            }
            inst.ContractSize.Value = row.ContractSize;
            inst.MinMove.Value = row.MinMove;
            inst.BaseCode.Value = row.BaseCode;
            inst.MinutesDelayed.Value = row.MinutesDelayed;
            inst.Session1Close.Value = DateTime.Today.AddHours(16);
            ApplyQuotes(inst, row);
            return inst;
        }

        private static void ApplyQuotes(IInstrument inst, FeedRow row)
        {
            SetOrClear(inst.Bid, row.Bid);
            SetOrClear(inst.Ask, row.Ask);
            SetOrClear(inst.Last, row.Last);
            SetOrClear(inst.Close, row.Close);
            inst.Volume.Value = row.Volume;
            inst.OpenInterest.Value = row.OpenInterest;
        }

        private static void SetOrClear(Synchronized<double> field, double? value)
        {
            if (value.HasValue)
                field.Value = value.Value;
            else
                field.Clear();
        }

        /// <summary>Runs the action on Context (waiting for it), or at once when there is none or we are on it.</summary>
        public void OnContext(Action action)
        {
            var context = Context;
            if (context == null || context == SynchronizationContext.Current)
                action();
            else
                context.Send(_ => action(), null);
        }

        /// <summary>Adds the instruments of these rows that the cache lacks (on Context); returns the cache's instruments.</summary>
        public List<IInstrument> AddToCache(IEnumerable<FeedRow> rows)
        {
            var list = rows.ToList();
            var result = new List<IInstrument>();
            OnContext(() => QuoteBatch.Run(() =>
            {
                foreach (var row in list)
                {
                    IInstrument inst = _cache.BySymbol(row.Symbol);
                    if (inst == null)
                    {
                        inst = CreateInstrument(row);
                        _cache.Add(inst);
                    }
                    else
                    {
                        ApplyQuotes(inst, row);
                    }
                    result.Add(inst);
                }
            }));
            return result;
        }

        /// <summary>The row's instrument in the cache, added (with its underlying) when missing; null for an unknown symbol.</summary>
        public IInstrument EnsureInstrument(string symbol)
        {
            IInstrument inst = _cache.BySymbol(symbol);
            if (inst != null)
                return inst;
            FeedRow row = Find(symbol);
            if (row == null)
                return null;
            var rows = new List<FeedRow>();
            FeedRow und = row.IsOption ? Find(row.Underlying) : null;
            if (und != null)
                rows.Add(und);
            rows.Add(row);
            return AddToCache(rows).Last();
        }

        private int _refreshing;

        /// <summary>Reads the file when it changed and sets the quotes of the cache's instruments from it (posted to
        /// Context, at once without one), then raises DataRead and, when a quote changed, QuotesChanged; false when
        /// the file did not change.</summary>
        public bool Refresh()
        {
            if (Interlocked.Exchange(ref _refreshing, 1) == 1)
                return false;
            try
            {
                if (!Read(false))
                    return false;
                var rows = Rows;
                Action apply = () =>
                {
                    bool changed = false;
                    EventHandler<InstrumentFieldChangedEventArgs> mark = (s, e) => changed = true;
                    _cache.InstrumentFieldChanged += mark;
                    try
                    {
                        QuoteBatch.Run(() =>
                        {
                            foreach (var row in rows)
                            {
                                IInstrument inst = _cache.BySymbol(row.Symbol);
                                if (inst != null)
                                    ApplyQuotes(inst, row);
                            }
                        });
                    }
                    finally
                    {
                        _cache.InstrumentFieldChanged -= mark;
                    }
                    Raise(DataRead);
                    if (changed)
                        Raise(QuotesChanged);
                };
                var context = Context;
                if (context == null || context == SynchronizationContext.Current)
                    apply();
                else
                    context.Post(_ => apply(), null);
                return true;
            }
            catch (Exception ex)
            {
                LogHelper.For(this).Error("Reading market data failed", ex);
                return false;
            }
            finally
            {
                Interlocked.Exchange(ref _refreshing, 0);
            }
        }

        private void Raise(EventHandler handler)
        {
            if (handler != null)
                handler(this, EventArgs.Empty);
        }

        /// <summary>Polls the file every interval milliseconds (0 stops polling).</summary>
        public void SetPolling(int interval)
        {
            if (_timer != null)
            {
                _timer.Dispose();
                _timer = null;
            }
            if (interval > 0)
            {
                interval = Math.Max(250, interval);
                _timer = new Timer(_ => Refresh(), null, interval, interval);
            }
        }

        public void Dispose()
        {
            SetPolling(0);
        }
    }
}
