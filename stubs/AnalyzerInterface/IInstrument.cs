// Stand-in for the maker's instrument model: an instrument's synchronized fields and the sets that hold loaded instruments.
using System;
using System.Collections.Generic;
using System.Linq;
using OptionsCache;

namespace AnalyzerInterface
{
    public class InstrumentFieldChangedEventArgs : EventArgs
    {
        public InstrumentFieldChangedEventArgs(IInstrument instrument, string fieldName)
        {
            Instrument = instrument;
            FieldName = fieldName;
        }

        public IInstrument Instrument { get; private set; }
        public string FieldName { get; private set; }
    }

    /// <summary>One loaded instrument (stock, index, option, future...). Every field is a synchronized value.</summary>
    public interface IInstrument
    {
        Synchronized<string> Symbol { get; }
        Synchronized<InstrumentType> Type { get; }
        Synchronized<string> UnderlyingSymbol { get; }
        Synchronized<string> Description { get; }
        Synchronized<DateTime> Expiration { get; }
        Synchronized<ExpiryType> ExpirType { get; }
        Synchronized<double> Strike { get; }
        Synchronized<OptionType> OptType { get; }
        Synchronized<double> Bid { get; }
        Synchronized<double> Ask { get; }
        Synchronized<double> Last { get; }
        Synchronized<double> Close { get; }
        Synchronized<long> Volume { get; }
        Synchronized<long> OpenInterest { get; }
        Synchronized<int> ContractSize { get; }
        Synchronized<double> MinMove { get; }
        Synchronized<short> BaseCode { get; }
        Synchronized<int> MinutesDelayed { get; }
        /// <summary>Last trading moment of an option or future (local time).</summary>
        Synchronized<DateTime> EndTradingTime { get; }
        /// <summary>Close of the regular session (only the time of day is used).</summary>
        Synchronized<DateTime> Session1Close { get; }

        /// <summary>The instrument an option or future is written on (null when not loaded); a stock or index is its own underlying.</summary>
        IInstrument Underlying { get; }

        /// <summary>A field's value by its name (see OptionsCache.Instrument.Names), null when empty or unknown.</summary>
        object GetValue(string fieldName);

        /// <summary>Raised after any field changed value.</summary>
        event EventHandler<InstrumentFieldChangedEventArgs> FieldChanged;
    }

    /// <summary>The loaded instruments.</summary>
    public interface IInstrumentsCache : IEnumerable<IInstrument>
    {
        /// <summary>The instrument with this symbol (case-insensitive), or null.</summary>
        IInstrument BySymbol(string symbol);

        /// <summary>Adds an instrument, or replaces the one with the same symbol.</summary>
        void Add(IInstrument instrument);

        /// <summary>The options on an underlying that pass the filter, grouped by expiration date, earliest first.</summary>
        IEnumerable<IGrouping<DateTime, IInstrument>> QueryOptionsInExpirationsGroups(string underlyingSymbol, OptionCategoryFilter filter);

        /// <summary>Raised when an instrument is added or replaced.</summary>
        event EventHandler<InstrumentFieldChangedEventArgs> InstrumentAdded;

        /// <summary>Raised when a field of any held instrument changes.</summary>
        event EventHandler<InstrumentFieldChangedEventArgs> InstrumentFieldChanged;
    }

    /// <summary>The data set that hands out the loaded instruments.</summary>
    public interface IInstrumentsDataSet
    {
        IInstrumentsCache Instruments { get; }
    }
}
