// Stand-in for the maker's data model enums (instrument types, sides, order actions, chain choices) and their descriptions.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace AnalyzerInterface
{
    public enum InstrumentType
    {
        Unknown = 0,
        Stock,
        Index,
        EquityOption,
        IndexOption,
        Future,
        FutureOption,
        FutureRoot,
    }

    public enum OptionType
    {
        None = 0,
        Call,
        Put,
    }

    /// <summary>Kinds of expiration; a roll goes to the same kind or a later one in this order (weeklies only to weeklies).</summary>
    public enum ExpiryType
    {
        None = 0,
        Weekly,
        Monthly,
        Quarterly,
    }

    public enum Side
    {
        /// <summary>Not set yet; a spread's side is then worked out from its legs.</summary>
        None = 0,
        Buy,
        Sell,
        Short,
        Cover,
        /// <summary>No direction (a spread without legs).</summary>
        Undefined,
    }

    public enum PositionActionType
    {
        Open = 0,
        Close,
        Roll,
        Replace,
        Duplicate,
        Opposite,
    }

    public enum PositionOpenClose
    {
        None = 0,
        Open,
        Close,
    }

    /// <summary>The kind of an order, which picks its accounts, durations, order types and routes.</summary>
    public enum AssetType
    {
        Unknown = 0,
        Equity,
        EquityOption,
        EquityOptionSpread,
        Future,
    }

    /// <summary>What a left click on a spread does.</summary>
    public enum ClickAction
    {
        [Description("Analyze (Theoretical Positions)")]
        SendToPosEval = 0,
        [Description("Send to Order Bar")]
        SendToOrderBar = 1,
    }

    /// <summary>Number of strikes around the money shown in the chain; 500 stands for all.</summary>
    public enum NumStrikes
    {
        [Description("2")] Strikes2 = 2,
        [Description("4")] Strikes4 = 4,
        [Description("6")] Strikes6 = 6,
        [Description("8")] Strikes8 = 8,
        [Description("10")] Strikes10 = 10,
        [Description("12")] Strikes12 = 12,
        [Description("16")] Strikes16 = 16,
        [Description("20")] Strikes20 = 20,
        [Description("30")] Strikes30 = 30,
        [Description("40")] Strikes40 = 40,
        [Description("All")] All = 500,
    }

    /// <summary>Number of expirations shown in the chain; 99 stands for all.</summary>
    public enum NumExpirations
    {
        [Description("1")] Expirations1 = 1,
        [Description("2")] Expirations2 = 2,
        [Description("3")] Expirations3 = 3,
        [Description("4")] Expirations4 = 4,
        [Description("6")] Expirations6 = 6,
        [Description("8")] Expirations8 = 8,
        [Description("12")] Expirations12 = 12,
        [Description("All")] All = 99,
    }

    /// <summary>Option categories that a chain or a filter shows; no flag at all shows every category.</summary>
    [Flags]
    public enum ShowOptionCategory
    {
        None = 0,
        /// <summary>Standard size (100) contracts.</summary>
        [Description("Standard")] Big = 1,
        /// <summary>Mini (10) contracts.</summary>
        [Description("Mini")] Mini = 2,
        [Description("Weeklys")] Weekly = 4,
        [Description("Quarterlys")] Quarterly = 8,
        [Description("Non-standard")] NonStandard = 16,
        [Description("All")] All = Big | Mini | Weekly | Quarterly | NonStandard,
    }

    /// <summary>How prices with a fractional base code are shown (the settings' FractionsAsDecimals value).</summary>
    public enum PriceFormatType
    {
        Fractions = 0,
        Decimals = 1,
    }

    public static class SideExtensions
    {
        public static Side OppositeSide(this Side side)
        {
            switch (side)
            {
                case Side.Buy:
                    return Side.Sell;
                case Side.Sell:
                    return Side.Buy;
                case Side.Short:
                    return Side.Cover;
                case Side.Cover:
                    return Side.Short;
                default:
                    return side;
            }
        }
    }

    public static class Enums
    {
        /// <summary>The value's [Description] text, else its name.</summary>
        public static string GetDescription(this Enum value)
        {
            if (value == null)
                return "";
            string name = Enum.GetName(value.GetType(), value);
            if (name == null)
                return value.ToString();
            var field = value.GetType().GetField(name);
            var attr = field == null ? null
                : (DescriptionAttribute)Attribute.GetCustomAttribute(field, typeof(DescriptionAttribute));
            return attr != null ? attr.Description : name;
        }

        /// <summary>The enum's values in declaration order, each distinct value once.</summary>
        public static List<T> EnumToList<T>()
        {
            return Enum.GetValues(typeof(T)).Cast<T>().Distinct().ToList();
        }
    }
}
