// Stand-in for the maker's instrument helpers: instrument kinds and the internal form of a future root symbol.
using System;

namespace AnalyzerInterface
{
    public static class InstrumentHelper
    {
        /// <summary>Prefix that marks a future root (all contracts of one future) in a loaded symbol.</summary>
        public const string InternalFutureRootPrefix = "@";

        public const int StandardContractSize = 100;
        public const int MiniContractSize = 10;

        public static bool IsOption(InstrumentType type)
        {
            return type == InstrumentType.EquityOption || type == InstrumentType.IndexOption || type == InstrumentType.FutureOption;
        }

        public static bool IsOption(IInstrument instrument)
        {
            return instrument != null && IsOption(instrument.Type.Value);
        }

        public static bool IsStock(InstrumentType type)
        {
            return type == InstrumentType.Stock;
        }

        public static bool IsStock(IInstrument instrument)
        {
            return instrument != null && IsStock(instrument.Type.Value);
        }

        public static bool IsIndex(InstrumentType type)
        {
            return type == InstrumentType.Index;
        }

        public static bool IsIndex(IInstrument instrument)
        {
            return instrument != null && IsIndex(instrument.Type.Value);
        }

        public static bool IsStockOrIndex(InstrumentType type)
        {
            return type == InstrumentType.Stock || type == InstrumentType.Index;
        }

        public static bool IsStockOrIndex(IInstrument instrument)
        {
            return instrument != null && IsStockOrIndex(instrument.Type.Value);
        }

        public static bool IsFuture(InstrumentType type)
        {
            return type == InstrumentType.Future;
        }

        public static bool IsFuture(IInstrument instrument)
        {
            return instrument != null && IsFuture(instrument.Type.Value);
        }

        public static bool IsFutureRoot(InstrumentType type)
        {
            return type == InstrumentType.FutureRoot;
        }

        public static bool IsFutureRoot(IInstrument instrument)
        {
            return instrument != null
                && (IsFutureRoot(instrument.Type.Value) || IsInternalFutureRoot(instrument.Symbol.Value));
        }

        public static bool IsFutureOption(IInstrument instrument)
        {
            return instrument != null && instrument.Type.Value == InstrumentType.FutureOption;
        }

        /// <summary>An equity or index option whose contract size is neither the standard (100) nor the mini (10) one,
        /// e.g. an option adjusted after a corporate action.</summary>
        public static bool IsNonStandardOption(IInstrument instrument)
        {
            if (instrument == null)
                return false;
            var type = instrument.Type.Value;
            if (type != InstrumentType.EquityOption && type != InstrumentType.IndexOption)
                return false;
            int size = instrument.ContractSize.Value;
            return size != StandardContractSize && size != MiniContractSize;
        }

        /// <summary>The internal form of a future root as the user typed it ("es" gives "@ES"); an internal root stays as it is.</summary>
        public static string MakeInternalFutureRoot(string root)
        {
            if (root == null)
                return null;
            string s = root.Trim().ToUpperInvariant();
            if (s.Length == 0 || IsInternalFutureRoot(s))
                return s;
            return InternalFutureRootPrefix + s;
        }

        /// <summary>True for a symbol made by MakeInternalFutureRoot.</summary>
        public static bool IsInternalFutureRoot(this string symbol)
        {
            return !string.IsNullOrEmpty(symbol)
                && symbol.Length > InternalFutureRootPrefix.Length
                && symbol.StartsWith(InternalFutureRootPrefix, StringComparison.Ordinal);
        }

        /// <summary>The future root as the user types it ("@ES" gives "ES").</summary>
        public static string GetFutureRootFromInternal(string symbol)
        {
            return IsInternalFutureRoot(symbol) ? symbol.Substring(InternalFutureRootPrefix.Length) : symbol;
        }
    }
}
