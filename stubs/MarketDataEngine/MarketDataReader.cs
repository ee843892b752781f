// Stand-in for the maker's market data reader: follows chosen fields of chosen symbols in the instruments cache.
using System;
using System.Collections.Generic;
using System.Linq;
using AnalyzerInterface;

namespace MarketDataEngine
{
    /// <summary>Raises DataTick with the chosen fields' values when one of them changes on a chosen symbol (and once
    /// when a symbol is added or its instrument arrives in the cache).</summary>
    public class MarketDataReader : IDisposable
    {
        private readonly IInstrumentsCache _cache;
        private readonly List<string> _fields = new List<string>();
        private readonly HashSet<string> _symbols = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

        public MarketDataReader(IInstrumentsCache cache)
        {
            _cache = cache;
            _cache.InstrumentFieldChanged += Cache_InstrumentFieldChanged;
            _cache.InstrumentAdded += Cache_InstrumentAdded;
        }

        public event DataTickEventHandler DataTick;

        public void AddField(string fieldName)
        {
            if (!_fields.Contains(fieldName))
                _fields.Add(fieldName);
        }

        public void AddSymbol(string symbol)
        {
            if (string.IsNullOrEmpty(symbol))
                return;
            lock (_symbols)
            {
                if (!_symbols.Add(symbol.Trim()))
                    return;
            }
            IInstrument inst = _cache.BySymbol(symbol);
            if (inst != null)
                Raise(inst);
        }

        public void RemoveAllSymbols()
        {
            lock (_symbols)
                _symbols.Clear();
        }

        private bool Follows(IInstrument inst)
        {
            lock (_symbols)
                return inst != null && _symbols.Contains(inst.Symbol.Value ?? "");
        }

        private void Cache_InstrumentAdded(object sender, InstrumentFieldChangedEventArgs e)
        {
            if (Follows(e.Instrument))
                Raise(e.Instrument);
        }

        private void Cache_InstrumentFieldChanged(object sender, InstrumentFieldChangedEventArgs e)
        {
            if (Follows(e.Instrument) && (_fields.Count == 0 || _fields.Contains(e.FieldName)))
                Raise(e.Instrument);
        }

        private void Raise(IInstrument inst)
        {
            var handler = DataTick;
            if (handler == null)
                return;
            var values = _fields.Select(f => new NVP(f, inst.GetValue(f))).ToList();
            handler(new DataTickEventArgs(inst, null, values, inst.Symbol.Value));
        }

        public void Dispose()
        {
            _cache.InstrumentFieldChanged -= Cache_InstrumentFieldChanged;
            _cache.InstrumentAdded -= Cache_InstrumentAdded;
        }
    }
}
