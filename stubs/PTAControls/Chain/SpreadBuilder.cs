// Stand-in for the control library's spread builder: the spread types it supports and the spreads of a type built from the loaded chain.
using System;
using System.Collections.Generic;
using System.Linq;
using AnalyzerInterface;
using OptionsCache;

namespace PTAControls
{
    /// <summary>One entry of the spread type menu.</summary>
    public interface ISpreadMenuLink
    {
        /// <summary>The spread type that QuerySpreads builds (e.g. "Vertical").</summary>
        string SpreadName { get; }
        /// <summary>The entry's unique name, the one that the settings keep.</summary>
        string LinkName { get; }
        /// <summary>The text of the entry.</summary>
        string Caption { get; }
        /// <summary>The submenu that holds the entry (null or empty for the top level).</summary>
        string Group { get; }
    }

    /// <summary>Builds spreads of a type from the loaded chain.</summary>
    public interface ISpreadBuilder
    {
        IEnumerable<ISpreadMenuLink> GetSupportedSpreads();

        /// <summary>
        /// The spreads of a type on a symbol's options (deferred: built when enumerated). Key strikes are the
        /// strikesBelow strikes under the underlying's price and the strikesAbove ones at or over it (500: all),
        /// every increment-th one; expirations are the first ones (99: all) that pass the filter; width is the
        /// distance between legs in strikes. Buy builds the bought spreads, else the sold ones. An empty
        /// result leaves its reason in GetLastError.
        /// </summary>
        IEnumerable<ISpread> QuerySpreads(bool buy, int width, string spreadName, string symbol, OptionCategoryFilter filter,
            int increment, int strikesBelow, int strikesAbove, int expirations);

        /// <summary>Why the last query gave no spread ("" when it gave some).</summary>
        string GetLastError();
    }

    public class SpreadMenuLink : ISpreadMenuLink
    {
        public SpreadMenuLink(string spreadName, string linkName, string caption, string group)
        {
            SpreadName = spreadName;
            LinkName = linkName;
            Caption = caption;
            Group = group;
        }

        public string SpreadName { get; private set; }
        public string LinkName { get; private set; }
        public string Caption { get; private set; }
        public string Group { get; private set; }

        public override string ToString()
        {
            return Caption;
        }
    }

    /// <summary>A spread built from the chain, with where it sits in the chain matrix.</summary>
    public class ChainSpread : Spread
    {
        /// <summary>The expiration of its row group (the nearest one of its legs).</summary>
        public DateTime Expiration { get; set; }
        /// <summary>The strike of its row.</summary>
        public double KeyStrike { get; set; }
        /// <summary>Call or Put when all its options are of one type (the matrix shows them on that side), else None.</summary>
        public OptionType OptionSide { get; set; }
        /// <summary>Its strikes, e.g. "450/455".</summary>
        public string Strikes { get; set; }
    }

    /// <summary>Builds spreads from the options of an instruments set.</summary>
    public class SpreadBuilder : ISpreadBuilder
    {
        /// <summary>A leg of a spread type: option type (None: the underlying, one contract's worth), strike offset in
        /// widths from the key strike, expiration offset (0 near, 1 next) and ratio.</summary>
        private class LegDef
        {
            public OptionType Type;
            public int Strike;
            public int Exp;
            public int Ratio;
        }

        private class SpreadDef
        {
            public string Name;
            public string Group;
            public LegDef[][] Variants;
        }

        private const OptionType C = OptionType.Call;
        private const OptionType P = OptionType.Put;
        private const OptionType S = OptionType.None;

        private static LegDef L(OptionType type, int strike, int exp, int ratio)
        {
            return new LegDef { Type = type, Strike = strike, Exp = exp, Ratio = ratio };
        }

        private static LegDef[] V(params LegDef[] legs)
        {
            return legs;
        }

        private static SpreadDef D(string name, string group, params LegDef[][] variants)
        {
            return new SpreadDef { Name = name, Group = group, Variants = variants };
        }

        private static readonly SpreadDef[] Defs =
        {
            D("Single", "", V(L(C, 0, 0, 1)), V(L(P, 0, 0, 1))),
            D("Vertical", "", V(L(C, 0, 0, 1), L(C, 1, 0, -1)), V(L(P, 0, 0, 1), L(P, -1, 0, -1))),
            D("Straddle", "", V(L(P, 0, 0, 1), L(C, 0, 0, 1))),
            D("Strangle", "", V(L(P, 0, 0, 1), L(C, 1, 0, 1))),
            D("Butterfly", "Wings", V(L(C, -1, 0, 1), L(C, 0, 0, -2), L(C, 1, 0, 1)), V(L(P, -1, 0, 1), L(P, 0, 0, -2), L(P, 1, 0, 1))),
            D("Condor", "Wings", V(L(C, 0, 0, 1), L(C, 1, 0, -1), L(C, 2, 0, -1), L(C, 3, 0, 1)),
                V(L(P, 0, 0, 1), L(P, -1, 0, -1), L(P, -2, 0, -1), L(P, -3, 0, 1))),
            D("Iron Butterfly", "Wings", V(L(P, -1, 0, 1), L(P, 0, 0, -1), L(C, 0, 0, -1), L(C, 1, 0, 1))),
            D("Iron Condor", "Wings", V(L(P, -1, 0, 1), L(P, 0, 0, -1), L(C, 1, 0, -1), L(C, 2, 0, 1))),
            D("Ratio/Back", "Ratio", V(L(C, 0, 0, 1), L(C, 1, 0, -2)), V(L(P, 0, 0, 1), L(P, -1, 0, -2))),
            D("Combo", "Ratio", V(L(P, 0, 0, -1), L(C, 1, 0, 1))),
            D("Calendar", "Time", V(L(C, 0, 0, -1), L(C, 0, 1, 1)), V(L(P, 0, 0, -1), L(P, 0, 1, 1))),
            D("Diagonal", "Time", V(L(C, 1, 0, -1), L(C, 0, 1, 1)), V(L(P, -1, 0, -1), L(P, 0, 1, 1))),
            D("Covered/Married Stock", "Stock", V(L(S, 0, 0, 1), L(C, 0, 0, -1)), V(L(S, 0, 0, 1), L(P, 0, 0, 1))),
            D("Collar", "Stock", V(L(S, 0, 0, 1), L(P, 0, 0, 1), L(C, 1, 0, -1))),
        };

        private readonly IInstrumentsDataSet _instruments;
        private string _lastError = "";
        private int _nextId;

        public SpreadBuilder(IInstrumentsDataSet instruments)
        {
            _instruments = instruments;
        }

        public IEnumerable<ISpreadMenuLink> GetSupportedSpreads()
        {
            return Defs.Select(d => new SpreadMenuLink(d.Name, d.Name, d.Name, d.Group)).ToList();
        }

        public string GetLastError()
        {
            return _lastError;
        }

        public IEnumerable<ISpread> QuerySpreads(bool buy, int width, string spreadName, string symbol, OptionCategoryFilter filter,
            int increment, int strikesBelow, int strikesAbove, int expirations)
        {
            int count = 0;
            foreach (var spread in Build(buy, width, spreadName, symbol, filter, increment, strikesBelow, strikesAbove, expirations))
            {
                if (count++ == 0)
                {
                    _lastError = "";
                }
                yield return spread;
            }
        }

        private IEnumerable<ISpread> Build(bool buy, int width, string spreadName, string symbol, OptionCategoryFilter filter,
            int increment, int strikesBelow, int strikesAbove, int expirations)
        {
            var def = Defs.FirstOrDefault(d => string.Equals(d.Name, spreadName, StringComparison.OrdinalIgnoreCase));
            if (def == null)
            {
                _lastError = string.Format("The spread type '{0}' is not supported.", spreadName);
                return Enumerable.Empty<ISpread>();
            }
            var groups = QueryGroups(symbol, filter);
            if (groups.Count == 0)
            {
                _lastError = string.Format("No options of {0} are loaded that pass the filter.", symbol);
                return Enumerable.Empty<ISpread>();
            }
            width = Math.Max(1, width);
            increment = Math.Max(1, increment);
            int expCount = expirations <= 0 ? 1 : expirations;
            bool needsNext = def.Variants.Any(v => v.Any(l => l.Exp > 0));
            if (needsNext && groups.Count < 2)
            {
                _lastError = string.Format("{0} spreads need two expirations; {1} has one that passes the filter.", def.Name, symbol);
                return Enumerable.Empty<ISpread>();
            }

            var result = new List<ISpread>();
            bool anyKeyStrike = false;
            for (int g = 0; g < groups.Count && g < expCount; g++)
            {
                if (needsNext && g + 1 >= groups.Count)
                {
                    break;
                }
                var group = groups[g];
                var strikes = group.Select(i => i.Strike.Value).Distinct().OrderBy(s => s).ToList();
                var keys = KeyStrikes(strikes, UnderlyingPrice(group, symbol), strikesBelow, strikesAbove, increment);
                anyKeyStrike |= keys.Count > 0;
                foreach (int k in keys)
                {
                    foreach (var variant in def.Variants)
                    {
                        var spread = MakeSpread(def, variant, groups, g, strikes, k, width, symbol);
                        if (spread == null)
                        {
                            continue;
                        }
                        if (!buy)
                        {
                            SpreadHelper.Invert(spread);
                        }
                        result.Add(spread);
                    }
                }
            }
            if (result.Count == 0)
            {
                _lastError = anyKeyStrike
                    ? string.Format("No {0} spread of {1} fits a width of {2} strike(s) in the loaded chain.", def.Name, symbol, width)
                    : string.Format("No strikes of {0} lie within the strikes asked.", symbol);
            }
            return result;
        }

        /// <summary>The options of a symbol (of each of its futures for a future root) grouped by expiration, earliest first.</summary>
        private List<List<IInstrument>> QueryGroups(string symbol, OptionCategoryFilter filter)
        {
            var cache = _instruments == null ? null : _instruments.Instruments;
            if (cache == null || string.IsNullOrEmpty(symbol))
            {
                return new List<List<IInstrument>>();
            }
            var underlyings = new List<string> { symbol };
            if (symbol.IsInternalFutureRoot())
            {
                string root = InstrumentHelper.GetFutureRootFromInternal(symbol);
                underlyings.AddRange(cache.Where(i => InstrumentHelper.IsFuture(i) && (i.Symbol.Value ?? "").StartsWith(root, StringComparison.OrdinalIgnoreCase))
                    .Select(i => i.Symbol.Value));
            }
            return underlyings.SelectMany(u => cache.QueryOptionsInExpirationsGroups(u, filter).SelectMany(grp => grp))
                .GroupBy(i => i.Expiration.Value.Date)
                .OrderBy(grp => grp.Key)
                .Select(grp => grp.ToList())
                .ToList();
        }

        /// <summary>The price of the group's underlying: last, else the bid/ask middle, else the close (NaN when none).</summary>
        private double UnderlyingPrice(List<IInstrument> group, string symbol)
        {
            var u = group.Select(i => i.Underlying).FirstOrDefault(x => x != null) ?? _instruments.Instruments.BySymbol(symbol);
            if (u == null)
            {
                return double.NaN;
            }
            if (u.Last.Value > 0)
            {
                return u.Last.Value;
            }
            if (u.Bid.Value > 0 && u.Ask.Value > 0)
            {
                return (u.Bid.Value + u.Ask.Value) / 2;
            }
            return u.Close.Value > 0 ? u.Close.Value : double.NaN;
        }

        /// <summary>Indexes of the key strikes: below under the price, above at or over it, every increment-th.</summary>
        private static List<int> KeyStrikes(List<double> strikes, double price, int below, int above, int increment)
        {
            int atm = double.IsNaN(price) ? strikes.Count / 2 : strikes.Count(s => s < price);
            int first = below >= 500 ? 0 : Math.Max(0, atm - below);
            int last = above >= 500 ? strikes.Count - 1 : Math.Min(strikes.Count - 1, atm + above - 1);
            var keys = new List<int>();
            for (int i = first; i <= last; i++)
            {
                if ((i - atm) % increment == 0)
                {
                    keys.Add(i);
                }
            }
            return keys;
        }

        private ChainSpread MakeSpread(SpreadDef def, LegDef[] variant, List<List<IInstrument>> groups, int g, List<double> strikes,
            int key, int width, string symbol)
        {
            var spread = new ChainSpread
            {
                SpreadID = ++_nextId,
                Name = def.Name,
                Side = Side.Buy,
                Expiration = groups[g][0].Expiration.Value.Date,
                KeyStrike = strikes[key],
            };
            var types = variant.Where(l => l.Type != S).Select(l => l.Type).Distinct().ToList();
            spread.OptionSide = types.Count == 1 ? types[0] : OptionType.None;
            int contractSize = 0;
            foreach (var ld in variant.Where(l => l.Type != S))
            {
                int si = key + ld.Strike * width;
                if (si < 0 || si >= strikes.Count)
                {
                    return null;
                }
                double strike = strikes[si];
                var option = groups[g + ld.Exp].FirstOrDefault(i => i.OptType.Value == ld.Type && Math.Abs(i.Strike.Value - strike) < 1e-9);
                if (option == null)
                {
                    return null;
                }
                contractSize = option.ContractSize.Value;
                spread.Legs.Add(new Spread.Leg(option, ld.Ratio));
            }
            foreach (var ld in variant.Where(l => l.Type == S))
            {
                var underlying = spread.Legs.Select(l => l.DataRow.Underlying).FirstOrDefault(u => u != null)
                    ?? _instruments.Instruments.BySymbol(symbol);
                if (underlying == null || InstrumentHelper.IsOption(underlying))
                {
                    return null;
                }
                int shares = InstrumentHelper.IsFuture(underlying) ? 1 : (contractSize > 0 ? contractSize : InstrumentHelper.StandardContractSize);
                spread.Legs.Insert(0, new Spread.Leg(underlying, ld.Ratio * shares));
            }
            spread.Strikes = string.Join("/", spread.Legs.Where(l => InstrumentHelper.IsOption(l.DataRow))
                .Select(l => l.DataRow.Strike.Value).Distinct().OrderBy(s => s).Select(s => s.ToString("0.##", Constants.CurrentCulture)));
            return spread;
        }
    }
}
