// Stand-in for the maker's options cache instrument: a plain instrument whose fields are set by whoever loads quotes.
using System;
using System.Collections.Generic;
using AnalyzerInterface;

namespace OptionsCache
{
    public class Instrument : IInstrument
    {
        /// <summary>A field's name, as the quote readers subscribe to it.</summary>
        public sealed class FieldDef
        {
            public FieldDef(string fieldName)
            {
                FieldName = fieldName;
            }

            public string FieldName { get; private set; }

            public override string ToString()
            {
                return FieldName;
            }
        }

        /// <summary>The names of the instrument fields.</summary>
        public static class Names
        {
            public static readonly FieldDef Symbol = new FieldDef("Symbol");
            public static readonly FieldDef Type = new FieldDef("Type");
            public static readonly FieldDef UnderlyingSymbol = new FieldDef("UnderlyingSymbol");
            public static readonly FieldDef Description = new FieldDef("Description");
            public static readonly FieldDef Expiration = new FieldDef("Expiration");
            public static readonly FieldDef ExpirType = new FieldDef("ExpirType");
            public static readonly FieldDef Strike = new FieldDef("Strike");
            public static readonly FieldDef OptType = new FieldDef("OptType");
            public static readonly FieldDef Bid = new FieldDef("Bid");
            public static readonly FieldDef Ask = new FieldDef("Ask");
            public static readonly FieldDef Last = new FieldDef("Last");
            public static readonly FieldDef Close = new FieldDef("Close");
            public static readonly FieldDef Volume = new FieldDef("Volume");
            public static readonly FieldDef OpenInterest = new FieldDef("OpenInterest");
            public static readonly FieldDef ContractSize = new FieldDef("ContractSize");
            public static readonly FieldDef MinMove = new FieldDef("MinMove");
            public static readonly FieldDef BaseCode = new FieldDef("BaseCode");
            public static readonly FieldDef MinutesDelayed = new FieldDef("MinutesDelayed");
            public static readonly FieldDef EndTradingTime = new FieldDef("EndTradingTime");
            public static readonly FieldDef Session1Close = new FieldDef("Session1Close");
        }

        private readonly Dictionary<string, Func<object>> _getters = new Dictionary<string, Func<object>>(StringComparer.OrdinalIgnoreCase);

        public Instrument()
        {
            Symbol = Field<string>(Names.Symbol);
            Type = Field<InstrumentType>(Names.Type);
            UnderlyingSymbol = Field<string>(Names.UnderlyingSymbol);
            Description = Field<string>(Names.Description);
            Expiration = Field<DateTime>(Names.Expiration);
            ExpirType = Field<ExpiryType>(Names.ExpirType);
            Strike = Field<double>(Names.Strike);
            OptType = Field<OptionType>(Names.OptType);
            Bid = Field<double>(Names.Bid);
            Ask = Field<double>(Names.Ask);
            Last = Field<double>(Names.Last);
            Close = Field<double>(Names.Close);
            Volume = Field<long>(Names.Volume);
            OpenInterest = Field<long>(Names.OpenInterest);
            ContractSize = Field<int>(Names.ContractSize);
            MinMove = Field<double>(Names.MinMove);
            BaseCode = Field<short>(Names.BaseCode);
            MinutesDelayed = Field<int>(Names.MinutesDelayed);
            EndTradingTime = Field<DateTime>(Names.EndTradingTime);
            Session1Close = Field<DateTime>(Names.Session1Close);
        }

        public Instrument(string symbol, InstrumentType type) : this()
        {
            Symbol.Value = symbol;
            Type.Value = type;
        }

        private Synchronized<T> Field<T>(FieldDef def)
        {
            var field = new Synchronized<T>(def.FieldName);
            field.Changed += (s, e) => OnFieldChanged(def.FieldName);
            _getters[def.FieldName] = () => field.Empty ? null : (object)field.Value;
            return field;
        }

        public Synchronized<string> Symbol { get; private set; }
        public Synchronized<InstrumentType> Type { get; private set; }
        public Synchronized<string> UnderlyingSymbol { get; private set; }
        public Synchronized<string> Description { get; private set; }
        public Synchronized<DateTime> Expiration { get; private set; }
        public Synchronized<ExpiryType> ExpirType { get; private set; }
        public Synchronized<double> Strike { get; private set; }
        public Synchronized<OptionType> OptType { get; private set; }
        public Synchronized<double> Bid { get; private set; }
        public Synchronized<double> Ask { get; private set; }
        public Synchronized<double> Last { get; private set; }
        public Synchronized<double> Close { get; private set; }
        public Synchronized<long> Volume { get; private set; }
        public Synchronized<long> OpenInterest { get; private set; }
        public Synchronized<int> ContractSize { get; private set; }
        public Synchronized<double> MinMove { get; private set; }
        public Synchronized<short> BaseCode { get; private set; }
        public Synchronized<int> MinutesDelayed { get; private set; }
        public Synchronized<DateTime> EndTradingTime { get; private set; }
        public Synchronized<DateTime> Session1Close { get; private set; }

        private IInstrument _underlying;

        /// <summary>An option's underlying, set by the instruments cache when both are loaded (null until then); any other
        /// instrument is its own underlying.</summary>
        public IInstrument Underlying
        {
            get { return InstrumentHelper.IsOption(this) ? _underlying : this; }
            set { _underlying = value; }
        }

        public object GetValue(string fieldName)
        {
            Func<object> getter;
            return fieldName != null && _getters.TryGetValue(fieldName, out getter) ? getter() : null;
        }

        public event EventHandler<InstrumentFieldChangedEventArgs> FieldChanged;

        protected virtual void OnFieldChanged(string fieldName)
        {
            var handler = FieldChanged;
            if (handler != null)
                handler(this, new InstrumentFieldChangedEventArgs(this, fieldName));
        }

        public override string ToString()
        {
            return Symbol.Value ?? "";
        }
    }
}
