// Stand-in for the maker's strategy search: spreads for a market outlook built from the loaded chain, and the symbol search.
using System;
using System.Collections.Generic;
using System.Linq;
using AnalyzerInterface;
using OptionsCache;

namespace MarketDataEngine
{
    /// <summary>One strategy found for the search panel, with what it costs and can gain or lose at its first
    /// expiration (money, loss negative; infinite when unbounded).</summary>
    public class SearchResult
    {
        public ISpread Spread { get; set; }
        public string Strategy { get; set; }
        public MarketOutlook Outlook { get; set; }
        public DateTime Expiration { get; set; }
        public double Cost { get; set; }
        public double MaxGain { get; set; }
        public double MaxLoss { get; set; }
        /// <summary>Max gain over max loss (infinite for an unlimited gain, 0 for an unlimited loss).</summary>
        public double ReturnOnRisk { get; set; }

        /// <summary>The result's figures as values for the search panel (Strategy, Expiration, Cost, MaxGain,
        /// MaxLoss, ReturnOnRisk).</summary>
        public List<NVP> ToValues()
        {
            Func<double, string> money = v => double.IsInfinity(v) ? "Unlimited" : v.ToString("N2", Constants.CurrentCulture);
            return new List<NVP>
            {
                new NVP("Strategy", Strategy),
                new NVP("Expiration", Expiration, Expiration.ToString(Constants.ExpirationFormat, Constants.CurrentCulture)),
                new NVP("Cost", Cost, money(Cost)),
                new NVP("MaxGain", MaxGain, money(MaxGain)),
                new NVP("MaxLoss", MaxLoss, money(MaxLoss)),
                new NVP("ReturnOnRisk", ReturnOnRisk, double.IsInfinity(ReturnOnRisk) ? "Unlimited" : ReturnOnRisk.ToString("P0", Constants.CurrentCulture)),
            };
        }

        public override string ToString()
        {
            return Strategy + ": " + Spread;
        }
    }

    /// <summary>The strategies of each market outlook, built around the money of one expiration (calendars: two), from
    /// the options that ShowOptions lets through.</summary>
    public class MarketOutlookCategoryBuilder
    {
        private delegate List<ISpreadLeg> Build(Func<int, OptionType, int, ISpreadLeg> leg, IInstrument underlying);

        private static readonly Dictionary<MarketOutlook, List<KeyValuePair<string, Build>>> Strategies = new Dictionary<MarketOutlook, List<KeyValuePair<string, Build>>>
        {
            { MarketOutlook.Bullish, new List<KeyValuePair<string, Build>>
            {
                S("Long Call", (l, u) => Legs(l(0, OptionType.Call, 1))),
                S("Bull Call Spread", (l, u) => Legs(l(0, OptionType.Call, 1), l(1, OptionType.Call, -1))),
                S("Bull Put Spread", (l, u) => Legs(l(0, OptionType.Put, -1), l(-1, OptionType.Put, 1))),
                S("Covered Call", (l, u) => Legs(new Spread.Leg(u, InstrumentHelper.StandardContractSize), l(1, OptionType.Call, -1))),
            } },
            { MarketOutlook.Bearish, new List<KeyValuePair<string, Build>>
            {
                S("Long Put", (l, u) => Legs(l(0, OptionType.Put, 1))),
                S("Bear Put Spread", (l, u) => Legs(l(0, OptionType.Put, 1), l(-1, OptionType.Put, -1))),
                S("Bear Call Spread", (l, u) => Legs(l(0, OptionType.Call, -1), l(1, OptionType.Call, 1))),
            } },
            { MarketOutlook.Neutral, new List<KeyValuePair<string, Build>>
            {
                S("Iron Condor", (l, u) => Legs(l(-2, OptionType.Put, 1), l(-1, OptionType.Put, -1), l(1, OptionType.Call, -1), l(2, OptionType.Call, 1))),
                S("Long Butterfly", (l, u) => Legs(l(-1, OptionType.Call, 1), l(0, OptionType.Call, -2), l(1, OptionType.Call, 1))),
                S("Short Straddle", (l, u) => Legs(l(0, OptionType.Call, -1), l(0, OptionType.Put, -1))),
            } },
            { MarketOutlook.Volatile, new List<KeyValuePair<string, Build>>
            {
                S("Long Straddle", (l, u) => Legs(l(0, OptionType.Call, 1), l(0, OptionType.Put, 1))),
                S("Long Strangle", (l, u) => Legs(l(-1, OptionType.Put, 1), l(1, OptionType.Call, 1))),
            } },
        };

        private static KeyValuePair<string, Build> S(string name, Build build)
        {
            return new KeyValuePair<string, Build>(name, build);
        }

        private static List<ISpreadLeg> Legs(params ISpreadLeg[] legs)
        {
            return legs.Any(l => l == null || l.DataRow == null) ? null : legs.ToList();
        }

        public MarketOutlookCategoryBuilder()
        {
            ShowOptions = ShowOptionCategory.All;
        }

        /// <summary>Option categories the strategies may use.</summary>
        public ShowOptionCategory ShowOptions { get; set; }

        public IList<MarketOutlook> Categories
        {
            get { return Strategies.Keys.ToList(); }
        }

        /// <summary>The outlook's strategies for each of the first expirations of the underlying's options.</summary>
        public List<KeyValuePair<string, ISpread>> BuildSpreads(MarketOutlook outlook, IInstrument underlying, IEnumerable<IInstrument> options, double price, int expirations)
        {
            var filter = new OptionCategoryFilter(ShowOptions);
            var groups = options.Where(filter.Accepts).GroupBy(o => o.Expiration.Value.Date).OrderBy(g => g.Key).Take(expirations).ToList();
            var result = new List<KeyValuePair<string, ISpread>>();
            foreach (var group in groups)
            {
                var strikes = group.Select(o => o.Strike.Value).Distinct().OrderBy(k => k).ToList();
                int atm = strikes.IndexOf(strikes.OrderBy(k => Math.Abs(k - price)).First());
                Func<int, OptionType, int, ISpreadLeg> leg = (offset, type, ratio) =>
                {
                    int i = atm + offset;
                    var o = i < 0 || i >= strikes.Count ? null
                        : group.FirstOrDefault(x => x.Strike.Value == strikes[i] && x.OptType.Value == type);
                    return o == null ? null : new Spread.Leg(o, ratio);
                };
                foreach (var strategy in Strategies[outlook])
                {
                    var legs = strategy.Value(leg, underlying);
                    if (legs != null)
                        result.Add(new KeyValuePair<string, ISpread>(strategy.Key, MakeSpread(legs)));
                }
            }
            if (outlook == MarketOutlook.Neutral && groups.Count > 1)
            {
                var near = groups[0].Where(o => o.OptType.Value == OptionType.Call).OrderBy(o => Math.Abs(o.Strike.Value - price)).FirstOrDefault();
                var far = near == null ? null : groups[1].FirstOrDefault(o => o.OptType.Value == OptionType.Call && o.Strike.Value == near.Strike.Value);
                if (far != null)
                    result.Add(new KeyValuePair<string, ISpread>("Calendar", MakeSpread(new List<ISpreadLeg> { new Spread.Leg(near, -1), new Spread.Leg(far, 1) })));
            }
            return result;
        }

        private static ISpread MakeSpread(List<ISpreadLeg> legs)
        {
            var spread = new Spread(legs);
            spread.Name = SpreadHelper.GetSpreadName(spread);
            spread.Side = SpreadHelper.GetSpreadSide(spread);
            spread.Description = SpreadHelper.GetDescription(spread);
            return spread;
        }
    }

    /// <summary>The search panel's engine: the strategies of Outlook on Symbol's loaded chain, best return on risk first.</summary>
    public class SpreadSearch
    {
        private readonly OptionsEngine _engine;
        private MarketOutlook _outlook;

        public SpreadSearch(OptionsEngine engine)
        {
            _engine = engine;
            MktOutlookCatBuilder = new MarketOutlookCategoryBuilder();
            Results = new List<SearchResult>();
            MaxExpirations = 3;
        }

        public MarketOutlookCategoryBuilder MktOutlookCatBuilder { get; private set; }
        public string Symbol { get; private set; }
        public int MaxExpirations { get; set; }
        public List<SearchResult> Results { get; private set; }

        /// <summary>Raised after Run with the new Results.</summary>
        public event EventHandler ResultsChanged;

        public MarketOutlook Outlook
        {
            get { return _outlook; }
            set
            {
                _outlook = value;
                Run();
            }
        }

        public void SetSymbol(string symbol)
        {
            Symbol = symbol;
            Run();
        }

        /// <summary>Builds and evaluates the strategies (none without a symbol or its options in the instruments set).</summary>
        public List<SearchResult> Run()
        {
            var results = new List<SearchResult>();
            var core = _engine.CoreCalculator;
            IInstrument und = string.IsNullOrEmpty(Symbol) ? null : _engine.InstrumentsSet.Instruments.BySymbol(Symbol);
            double price = core.UnderlyingPrice(und);
            if (und != null && !double.IsNaN(price))
            {
                var options = _engine.InstrumentsSet.Instruments.Where(i => InstrumentHelper.IsOption(i)
                    && string.Equals(i.UnderlyingSymbol.Value, und.Symbol.Value, StringComparison.OrdinalIgnoreCase)
                    && CoreCalculator.ExpirationOf(i) > core.Clock()).ToList();
                foreach (var found in MktOutlookCatBuilder.BuildSpreads(_outlook, und, options, price, MaxExpirations))
                {
                    double gain, loss;
                    if (!core.MaxGainLoss(found.Value, core.UseMidPrice, out gain, out loss))
                        continue;
                    results.Add(new SearchResult
                    {
                        Spread = found.Value,
                        Strategy = found.Key,
                        Outlook = _outlook,
                        Expiration = CoreCalculator.FirstExpiration(found.Value) ?? DateTime.MinValue,
                        Cost = core.SpreadCost(found.Value, core.UseMidPrice),
                        MaxGain = gain,
                        MaxLoss = loss,
                        ReturnOnRisk = double.IsInfinity(loss) ? 0 : double.IsInfinity(gain) ? double.PositiveInfinity
                            : loss < 0 ? gain / -loss : double.PositiveInfinity,
                    });
                }
            }
            Results = results.OrderByDescending(r => r.ReturnOnRisk).ThenBy(r => r.Expiration).ToList();
            var handler = ResultsChanged;
            if (handler != null)
                handler(this, EventArgs.Empty);
            return Results;
        }
    }

    /// <summary>The symbol lookup's provider: the underlyings that the quote feed knows.</summary>
    public class MarketDataProvider : SymbolLookup.IMarketDataProvider
    {
        private readonly MarketDataFeed _feed;

        public MarketDataProvider(MarketDataFeed feed)
        {
            _feed = feed;
        }

        private IEnumerable<SymbolInfo> All()
        {
            var rows = _feed.Rows.Where(r => !r.IsOption).ToList();
            foreach (var r in rows)
                yield return new SymbolInfo { Symbol = r.Symbol, Description = r.Description, Type = r.Type };
            foreach (var root in rows.Where(r => r.Type == InstrumentType.Future && r.Underlying.Length > 0)
                .Select(r => InstrumentHelper.MakeInternalFutureRoot(r.Underlying)).Distinct())
                yield return new SymbolInfo { Symbol = root, Description = "Futures " + InstrumentHelper.GetFutureRootFromInternal(root), Type = InstrumentType.FutureRoot };
        }

        /// <summary>The symbol (options too), or null when the feed does not know it.</summary>
        public SymbolInfo Lookup(string symbol)
        {
            symbol = (symbol ?? "").Trim();
            FeedRow row = _feed.Find(symbol);
            if (row != null)
                return new SymbolInfo { Symbol = row.Symbol, Description = row.Description, Type = row.Type };
            return All().FirstOrDefault(s => string.Equals(s.Symbol, symbol, StringComparison.OrdinalIgnoreCase)
                || (symbol.Length > 0 && s.Type == InstrumentType.FutureRoot && s.Symbol == InstrumentHelper.MakeInternalFutureRoot(symbol)));
        }

        /// <summary>The symbol's instrument type (a future root typed with or without "@" is FutureRoot); Unknown when
        /// the feed does not know it.</summary>
        public InstrumentType GetInstrumentType(string symbol)
        {
            SymbolInfo info = Lookup(symbol);
            return info == null ? InstrumentType.Unknown : info.Type;
        }
    }
}
