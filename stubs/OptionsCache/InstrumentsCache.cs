// Stand-in for the maker's options cache: the loaded instruments by symbol, options grouped by expiration.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using AnalyzerInterface;

namespace OptionsCache
{
    public class InstrumentsCache : IInstrumentsCache
    {
        private readonly object _lock = new object();
        private readonly Dictionary<string, IInstrument> _bySymbol = new Dictionary<string, IInstrument>(StringComparer.OrdinalIgnoreCase);
        private readonly List<IInstrument> _list = new List<IInstrument>();

        public IInstrument BySymbol(string symbol)
        {
            if (string.IsNullOrEmpty(symbol))
                return null;
            lock (_lock)
            {
                IInstrument instrument;
                return _bySymbol.TryGetValue(symbol.Trim(), out instrument) ? instrument : null;
            }
        }

        public void Add(IInstrument instrument)
        {
            string symbol = instrument.Symbol.Value;
            if (string.IsNullOrEmpty(symbol))
                throw new ArgumentException("An instrument needs a symbol.");
            lock (_lock)
            {
                IInstrument old;
                if (_bySymbol.TryGetValue(symbol, out old))
                {
                    old.FieldChanged -= Instrument_FieldChanged;
                    _list[_list.IndexOf(old)] = instrument;
                }
                else
                {
                    _list.Add(instrument);
                }
                _bySymbol[symbol] = instrument;
                instrument.FieldChanged += Instrument_FieldChanged;
                LinkUnderlying(instrument);
            }
            var handler = InstrumentAdded;
            if (handler != null)
                handler(this, new InstrumentFieldChangedEventArgs(instrument, null));
        }

        /// <summary>Ties options to their underlying, whichever of the two comes first.</summary>
        private void LinkUnderlying(IInstrument instrument)
        {
            var option = instrument as Instrument;
            if (option != null && InstrumentHelper.IsOption(option))
            {
                IInstrument underlying;
                if (!string.IsNullOrEmpty(option.UnderlyingSymbol.Value)
                    && _bySymbol.TryGetValue(option.UnderlyingSymbol.Value, out underlying))
                    option.Underlying = underlying;
            }
            if (!InstrumentHelper.IsOption(instrument))
            {
                string symbol = instrument.Symbol.Value;
                foreach (var o in _list.OfType<Instrument>())
                {
                    if (InstrumentHelper.IsOption(o) && string.Equals(o.UnderlyingSymbol.Value, symbol, StringComparison.OrdinalIgnoreCase))
                        o.Underlying = instrument;
                }
            }
        }

        public IEnumerable<IGrouping<DateTime, IInstrument>> QueryOptionsInExpirationsGroups(string underlyingSymbol, OptionCategoryFilter filter)
        {
            List<IInstrument> snapshot;
            lock (_lock)
            {
                snapshot = _list.ToList();
            }
            return snapshot
                .Where(i => InstrumentHelper.IsOption(i)
                    && string.Equals(i.UnderlyingSymbol.Value, underlyingSymbol, StringComparison.OrdinalIgnoreCase)
                    && (filter == null || filter.Accepts(i)))
                .OrderBy(i => i.Expiration.Value)
                .ThenBy(i => i.Strike.Value)
                .ThenBy(i => i.OptType.Value)
                .GroupBy(i => i.Expiration.Value.Date)
                .ToList();
        }

        public event EventHandler<InstrumentFieldChangedEventArgs> InstrumentAdded;
        public event EventHandler<InstrumentFieldChangedEventArgs> InstrumentFieldChanged;

        private void Instrument_FieldChanged(object sender, InstrumentFieldChangedEventArgs e)
        {
            var handler = InstrumentFieldChanged;
            if (handler != null)
                handler(this, e);
        }

        public IEnumerator<IInstrument> GetEnumerator()
        {
            lock (_lock)
            {
                return _list.ToList().GetEnumerator();
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    /// <summary>The instruments data set: the cache of loaded instruments.</summary>
    public class InstrumentsDataSet : IInstrumentsDataSet
    {
        public InstrumentsDataSet() : this(new InstrumentsCache())
        {
        }

        public InstrumentsDataSet(IInstrumentsCache instruments)
        {
            Instruments = instruments;
        }

        public IInstrumentsCache Instruments { get; private set; }
    }
}
