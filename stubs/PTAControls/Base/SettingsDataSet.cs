// Stand-in for the control library's settings data set: a typed DataSet whose single Settings row holds every setting of the program.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;

namespace PTAControls.Controls.SettingsControl
{
    /// <summary>How the fixed and the automatic interest rate are chosen (the InterestRateType setting).</summary>
    public enum InterestRateType
    {
        [Description("Fixed")] Fixed = 0,
        [Description("Automatic")] Automatic = 1,
    }

    /// <summary>Which expiration ends the graph's date range (the DateRangeType setting).</summary>
    public enum DateRangeType
    {
        [Description("Earliest expiration")] EarliestExpiration = 0,
        [Description("Latest expiration")] LatestExpiration = 1,
    }

    /// <summary>One setting: its column, default, and how the settings panel shows it (no caption: not shown).</summary>
    public class SettingInfo
    {
        public SettingInfo(string name, Type type, object defaultValue, string category = null, string caption = null, string choices = null)
        {
            Name = name;
            Type = type;
            DefaultValue = defaultValue;
            Category = category;
            Caption = caption;
            Choices = choices;
        }

        public string Name { get; }
        public Type Type { get; }
        public object DefaultValue { get; }
        public string Category { get; }
        public string Caption { get; }

        /// <summary>Name of the enum whose values the setting takes (looked up in the stand-ins' assembly), or "Accounts".</summary>
        public string Choices { get; }
    }

    public class SettingsDataSet : DataSet
    {
        private const string General = "General", Trading = "Trading", Data = "Market Data", Graph = "Graph";

        /// <summary>Every setting with its default; a new row starts with these (null ones stay unset).</summary>
        public static readonly SettingInfo[] Infos =
        {
            new SettingInfo("WorkspaceSaveOnExit", typeof(bool), true, General, "Save workspace on exit"),
            new SettingInfo("ShowDelayedDataWarning", typeof(bool), true, General, "Show the delayed data warning"),
            new SettingInfo("LongTips", typeof(bool), true, General, "Detailed tooltips (quantity and price)"),
            new SettingInfo("SymbolSelectorMruSize", typeof(int), 10, General, "Recent symbols kept"),
            new SettingInfo("FractionsAsDecimals", typeof(int), 1, General, "Fractional prices shown as", "AnalyzerInterface.PriceFormatType"),
            new SettingInfo("GreeksDecimals", typeof(int), 2, General, "Greeks decimals"),
            new SettingInfo("ProbDecimals", typeof(int), 1, General, "Probability decimals"),
            new SettingInfo("QuickTradingMode", typeof(bool), false, Trading, "Quick trading mode (Ctrl-click sends)"),
            new SettingInfo("ClickAction", typeof(int), 0, Trading, "Left click on a spread", "AnalyzerInterface.ClickAction"),
            new SettingInfo("UseMidAsPrice", typeof(bool), false, Trading, "Use mid price"),
            new SettingInfo("ShowPositionsForAllAccounts", typeof(bool), true, Trading, "Show positions of all accounts"),
            new SettingInfo("OrderEntryAccount", typeof(string), "", Trading, "Equities account", "Accounts"),
            new SettingInfo("FuturesOrderEntryAccount", typeof(string), "", Trading, "Futures account", "Accounts"),
            new SettingInfo("SingleSymbolRealPositions", typeof(bool), false, Trading, "Portfolio shows the selected symbol only"),
            new SettingInfo("UpdateRate", typeof(int), 1000, Data, "Update rate (ms)"),
            new SettingInfo("ProximityOnFutures", typeof(int), 4, Data, "Futures contracts loaded"),
            new SettingInfo("ProximityOnStrikesBelow", typeof(int), 8, Data, "Strikes below the money"),
            new SettingInfo("ProximityOnStrikesAbove", typeof(int), 8, Data, "Strikes above the money"),
            new SettingInfo("ProximityOnExpirations", typeof(int), 4, Data, "Expirations shown"),
            new SettingInfo("ShowOptionCategory", typeof(int), 13, Data, "Option categories (flags)"),
            new SettingInfo("BarsBack", typeof(int), 100, Data, "Bars back (historical volatility)"),
            new SettingInfo("PricingModel", typeof(int), 0, Data, "Pricing model", "MarketDataEngine.PricingModelId"),
            new SettingInfo("InterestRateType", typeof(int), 0, Data, "Interest rate", "PTAControls.Controls.SettingsControl.InterestRateType"),
            new SettingInfo("InterestRateFixedValue", typeof(double), 5.0, Data, "Fixed interest rate (%)"),
            new SettingInfo("InterestRateAutoValue", typeof(string), "", Data, "Automatic interest rate"),
            new SettingInfo("InterestRateAllowTrim", typeof(bool), false),
            new SettingInfo("InterestRateSliderPos", typeof(int), 0),
            new SettingInfo("InterestRateTrimValue", typeof(double), 0.0),
            new SettingInfo("InterestRateFrom", typeof(double), 0.0),
            new SettingInfo("InterestRateTo", typeof(double), 10.0),
            new SettingInfo("StockVolatilityAdjustment", typeof(double), 0.0, Data, "Stock volatility adjustment (%)"),
            new SettingInfo("ExcludeOptionsWithZeroBidPrices", typeof(bool), true, Data, "Volatility average: exclude zero bids"),
            new SettingInfo("ExcludeOptionsWithZeroOpenInterest", typeof(bool), false, Data, "Volatility average: exclude zero open interest"),
            new SettingInfo("ExcludeOptionsOutsideOfStrikeProximity", typeof(bool), false, Data, "Volatility average: strikes shown only"),
            new SettingInfo("GraphType", typeof(int), 0, Graph, "Graph type", "MarketDataEngine.ChartTypeId"),
            new SettingInfo("NumPlots", typeof(int), 3, Graph, "Plots", "PTAControls.Controls.SettingsControl.NumPlotsType"),
            new SettingInfo("Plot1Date", typeof(int), 0),
            new SettingInfo("Plot2Date", typeof(int), 100),
            new SettingInfo("Plot3Date", typeof(int), 50),
            new SettingInfo("Plot4Date", typeof(int), 66),
            new SettingInfo("Plot1Color", typeof(int), Color.DimGray.ToArgb(), Graph, "Plot 1 colour", "Color"),
            new SettingInfo("Plot2Color", typeof(int), Color.Blue.ToArgb(), Graph, "Plot 2 colour", "Color"),
            new SettingInfo("Plot3Color", typeof(int), Color.Green.ToArgb(), Graph, "Plot 3 colour", "Color"),
            new SettingInfo("Plot4Color", typeof(int), Color.Red.ToArgb(), Graph, "Plot 4 colour", "Color"),
            new SettingInfo("PlotsDateSliderSteps", typeof(int), 100),
            new SettingInfo("DateRangeType", typeof(int), 0, Graph, "Date range ends at", "PTAControls.Controls.SettingsControl.DateRangeType"),
            new SettingInfo("ShowProbabilityCone", typeof(bool), true, Graph, "Show the probability cone"),
            new SettingInfo("StandardDeviations", typeof(double), 1.0, Graph, "Standard deviations"),
            new SettingInfo("GraphProbabilityType", typeof(int), 0, Graph, "Probability shading", "PTAControls.Controls.SettingsControl.GraphProbabilityType"),
            new SettingInfo("CurrentSpreadType", typeof(string), ""),
            new SettingInfo("SpreadWidth", typeof(int), 1),
            new SettingInfo("ExpirationWidth", typeof(int), 1),
            new SettingInfo("BetaWeighted", typeof(bool), false),
            new SettingInfo("BetaSymbol", typeof(string), "SPY"),
            new SettingInfo("LastLoadedSymbol", typeof(string), ""),
            new SettingInfo("WindowPosition", typeof(string), ""),
            new SettingInfo("SymbolSelectorState", typeof(string), null),
            new SettingInfo("Skin", typeof(string), null),
            new SettingInfo("Font", typeof(string), null),
            new SettingInfo("OptionSearchFilter", typeof(byte[]), null),
        };

        public SettingsDataSet()
        {
            DataSetName = "SettingsDataSet";
            Settings = new SettingsDataTable();
            Tables.Add(Settings);
        }

        public SettingsDataTable Settings { get; }

        public class SettingsDataTable : DataTable
        {
            public SettingsDataTable() : base("Settings")
            {
                foreach (SettingInfo info in Infos)
                {
                    DataColumn col = Columns.Add(info.Name, info.Type);
                    if (info.DefaultValue != null)
                    {
                        col.DefaultValue = info.DefaultValue;
                    }
                }
            }

            public SettingsRow this[int index] => (SettingsRow)Rows[index];
            public int Count => Rows.Count;

            public SettingsRow NewSettingsRow() => (SettingsRow)NewRow();
            public void AddSettingsRow(SettingsRow row) => Rows.Add(row);

            protected override DataTable CreateInstance() => new SettingsDataTable();
            protected override Type GetRowType() => typeof(SettingsRow);
            protected override DataRow NewRowFromBuilder(DataRowBuilder builder) => new SettingsRow(builder);

            public DataColumn SymbolSelectorMruSizeColumn => Columns["SymbolSelectorMruSize"];
            public DataColumn FractionsAsDecimalsColumn => Columns["FractionsAsDecimals"];
            public DataColumn GreeksDecimalsColumn => Columns["GreeksDecimals"];
            public DataColumn ProbDecimalsColumn => Columns["ProbDecimals"];
            public DataColumn QuickTradingModeColumn => Columns["QuickTradingMode"];
            public DataColumn ClickActionColumn => Columns["ClickAction"];
            public DataColumn UseMidAsPriceColumn => Columns["UseMidAsPrice"];
            public DataColumn ShowPositionsForAllAccountsColumn => Columns["ShowPositionsForAllAccounts"];
            public DataColumn OrderEntryAccountColumn => Columns["OrderEntryAccount"];
            public DataColumn FuturesOrderEntryAccountColumn => Columns["FuturesOrderEntryAccount"];
            public DataColumn SingleSymbolRealPositionsColumn => Columns["SingleSymbolRealPositions"];
            public DataColumn UpdateRateColumn => Columns["UpdateRate"];
            public DataColumn ProximityOnFuturesColumn => Columns["ProximityOnFutures"];
            public DataColumn ProximityOnStrikesBelowColumn => Columns["ProximityOnStrikesBelow"];
            public DataColumn ProximityOnStrikesAboveColumn => Columns["ProximityOnStrikesAbove"];
            public DataColumn ProximityOnExpirationsColumn => Columns["ProximityOnExpirations"];
            public DataColumn ShowOptionCategoryColumn => Columns["ShowOptionCategory"];
            public DataColumn BarsBackColumn => Columns["BarsBack"];
            public DataColumn PricingModelColumn => Columns["PricingModel"];
            public DataColumn InterestRateTypeColumn => Columns["InterestRateType"];
            public DataColumn InterestRateFixedValueColumn => Columns["InterestRateFixedValue"];
            public DataColumn InterestRateAllowTrimColumn => Columns["InterestRateAllowTrim"];
            public DataColumn InterestRateSliderPosColumn => Columns["InterestRateSliderPos"];
            public DataColumn InterestRateTrimValueColumn => Columns["InterestRateTrimValue"];
            public DataColumn InterestRateFromColumn => Columns["InterestRateFrom"];
            public DataColumn InterestRateToColumn => Columns["InterestRateTo"];
            public DataColumn StockVolatilityAdjustmentColumn => Columns["StockVolatilityAdjustment"];
            public DataColumn GraphTypeColumn => Columns["GraphType"];
            public DataColumn NumPlotsColumn => Columns["NumPlots"];
            public DataColumn Plot1ColorColumn => Columns["Plot1Color"];
            public DataColumn Plot2ColorColumn => Columns["Plot2Color"];
            public DataColumn Plot3ColorColumn => Columns["Plot3Color"];
            public DataColumn Plot4ColorColumn => Columns["Plot4Color"];
            public DataColumn ShowProbabilityConeColumn => Columns["ShowProbabilityCone"];
        }

        /// <summary>The settings row; a value left unset reads as the type's default (null for text).</summary>
        public class SettingsRow : DataRow, INotifyPropertyChanged
        {
            internal SettingsRow(DataRowBuilder builder) : base(builder)
            {
            }

            private readonly Dictionary<string, EventHandler> _changed = new Dictionary<string, EventHandler>();

            public event PropertyChangedEventHandler PropertyChanged;

            // Controls bound to the row follow its changes through these (Windows Forms bindings listen to
            // <Property>Changed events, and also to PropertyChanged where the runtime supports it).
            public event EventHandler GraphTypeChanged { add => On("GraphType", value, true); remove => On("GraphType", value, false); }
            public event EventHandler StandardDeviationsChanged { add => On("StandardDeviations", value, true); remove => On("StandardDeviations", value, false); }
            public event EventHandler GraphProbabilityTypeChanged { add => On("GraphProbabilityType", value, true); remove => On("GraphProbabilityType", value, false); }
            public event EventHandler NumPlotsChanged { add => On("NumPlots", value, true); remove => On("NumPlots", value, false); }
            public event EventHandler ClickActionChanged { add => On("ClickAction", value, true); remove => On("ClickAction", value, false); }
            public event EventHandler BetaSymbolChanged { add => On("BetaSymbol", value, true); remove => On("BetaSymbol", value, false); }
            public event EventHandler BetaWeightedChanged { add => On("BetaWeighted", value, true); remove => On("BetaWeighted", value, false); }

            private void On(string name, EventHandler handler, bool add)
            {
                EventHandler current;
                _changed.TryGetValue(name, out current);
                _changed[name] = add ? current + handler : current - handler;
            }

            internal void RaisePropertyChanged(string name)
            {
                EventHandler handler;
                if (_changed.TryGetValue(name, out handler) && handler != null)
                {
                    handler(this, EventArgs.Empty);
                }
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
            }

            private T Get<T>(string name)
            {
                object v = this[name];
                return v == DBNull.Value || v == null ? default(T) : (T)v;
            }

            private void Set(string name, object value)
            {
                this[name] = value ?? DBNull.Value;
            }

            public bool WorkspaceSaveOnExit { get => Get<bool>("WorkspaceSaveOnExit"); set => Set("WorkspaceSaveOnExit", value); }
            public bool ShowDelayedDataWarning { get => Get<bool>("ShowDelayedDataWarning"); set => Set("ShowDelayedDataWarning", value); }
            public bool LongTips { get => Get<bool>("LongTips"); set => Set("LongTips", value); }
            public int SymbolSelectorMruSize { get => Get<int>("SymbolSelectorMruSize"); set => Set("SymbolSelectorMruSize", value); }
            public int FractionsAsDecimals { get => Get<int>("FractionsAsDecimals"); set => Set("FractionsAsDecimals", value); }
            public int GreeksDecimals { get => Get<int>("GreeksDecimals"); set => Set("GreeksDecimals", value); }
            public int ProbDecimals { get => Get<int>("ProbDecimals"); set => Set("ProbDecimals", value); }
            public bool QuickTradingMode { get => Get<bool>("QuickTradingMode"); set => Set("QuickTradingMode", value); }
            public int ClickAction { get => Get<int>("ClickAction"); set => Set("ClickAction", value); }
            public bool UseMidAsPrice { get => Get<bool>("UseMidAsPrice"); set => Set("UseMidAsPrice", value); }
            public bool ShowPositionsForAllAccounts { get => Get<bool>("ShowPositionsForAllAccounts"); set => Set("ShowPositionsForAllAccounts", value); }
            public string OrderEntryAccount { get => Get<string>("OrderEntryAccount"); set => Set("OrderEntryAccount", value); }
            public string FuturesOrderEntryAccount { get => Get<string>("FuturesOrderEntryAccount"); set => Set("FuturesOrderEntryAccount", value); }
            public bool SingleSymbolRealPositions { get => Get<bool>("SingleSymbolRealPositions"); set => Set("SingleSymbolRealPositions", value); }
            public int UpdateRate { get => Get<int>("UpdateRate"); set => Set("UpdateRate", value); }
            public int ProximityOnFutures { get => Get<int>("ProximityOnFutures"); set => Set("ProximityOnFutures", value); }
            public int ProximityOnStrikesBelow { get => Get<int>("ProximityOnStrikesBelow"); set => Set("ProximityOnStrikesBelow", value); }
            public int ProximityOnStrikesAbove { get => Get<int>("ProximityOnStrikesAbove"); set => Set("ProximityOnStrikesAbove", value); }
            public int ProximityOnExpirations { get => Get<int>("ProximityOnExpirations"); set => Set("ProximityOnExpirations", value); }
            public int ShowOptionCategory { get => Get<int>("ShowOptionCategory"); set => Set("ShowOptionCategory", value); }
            public int BarsBack { get => Get<int>("BarsBack"); set => Set("BarsBack", value); }
            public int PricingModel { get => Get<int>("PricingModel"); set => Set("PricingModel", value); }
            public int InterestRateType { get => Get<int>("InterestRateType"); set => Set("InterestRateType", value); }
            public double InterestRateFixedValue { get => Get<double>("InterestRateFixedValue"); set => Set("InterestRateFixedValue", value); }
            public string InterestRateAutoValue { get => Get<string>("InterestRateAutoValue"); set => Set("InterestRateAutoValue", value); }
            public double StockVolatilityAdjustment { get => Get<double>("StockVolatilityAdjustment"); set => Set("StockVolatilityAdjustment", value); }
            public bool ExcludeOptionsWithZeroBidPrices { get => Get<bool>("ExcludeOptionsWithZeroBidPrices"); set => Set("ExcludeOptionsWithZeroBidPrices", value); }
            public bool ExcludeOptionsWithZeroOpenInterest { get => Get<bool>("ExcludeOptionsWithZeroOpenInterest"); set => Set("ExcludeOptionsWithZeroOpenInterest", value); }
            public bool ExcludeOptionsOutsideOfStrikeProximity { get => Get<bool>("ExcludeOptionsOutsideOfStrikeProximity"); set => Set("ExcludeOptionsOutsideOfStrikeProximity", value); }
            public int GraphType { get => Get<int>("GraphType"); set => Set("GraphType", value); }
            public int NumPlots { get => Get<int>("NumPlots"); set => Set("NumPlots", value); }
            public int Plot1Date { get => Get<int>("Plot1Date"); set => Set("Plot1Date", value); }
            public int Plot2Date { get => Get<int>("Plot2Date"); set => Set("Plot2Date", value); }
            public int Plot3Date { get => Get<int>("Plot3Date"); set => Set("Plot3Date", value); }
            public int Plot4Date { get => Get<int>("Plot4Date"); set => Set("Plot4Date", value); }
            public int Plot1Color { get => Get<int>("Plot1Color"); set => Set("Plot1Color", value); }
            public int Plot2Color { get => Get<int>("Plot2Color"); set => Set("Plot2Color", value); }
            public int Plot3Color { get => Get<int>("Plot3Color"); set => Set("Plot3Color", value); }
            public int Plot4Color { get => Get<int>("Plot4Color"); set => Set("Plot4Color", value); }
            public int PlotsDateSliderSteps { get => Get<int>("PlotsDateSliderSteps"); set => Set("PlotsDateSliderSteps", value); }
            public int DateRangeType { get => Get<int>("DateRangeType"); set => Set("DateRangeType", value); }
            public bool ShowProbabilityCone { get => Get<bool>("ShowProbabilityCone"); set => Set("ShowProbabilityCone", value); }
            public double StandardDeviations { get => Get<double>("StandardDeviations"); set => Set("StandardDeviations", value); }
            public int GraphProbabilityType { get => Get<int>("GraphProbabilityType"); set => Set("GraphProbabilityType", value); }
            public string CurrentSpreadType { get => Get<string>("CurrentSpreadType"); set => Set("CurrentSpreadType", value); }
            public int SpreadWidth { get => Get<int>("SpreadWidth"); set => Set("SpreadWidth", value); }
            public int ExpirationWidth { get => Get<int>("ExpirationWidth"); set => Set("ExpirationWidth", value); }
            public bool BetaWeighted { get => Get<bool>("BetaWeighted"); set => Set("BetaWeighted", value); }
            public string BetaSymbol { get => Get<string>("BetaSymbol"); set => Set("BetaSymbol", value); }
            public string LastLoadedSymbol { get => Get<string>("LastLoadedSymbol"); set => Set("LastLoadedSymbol", value); }
            public string WindowPosition { get => Get<string>("WindowPosition"); set => Set("WindowPosition", value); }
            public string SymbolSelectorState { get => Get<string>("SymbolSelectorState"); set => Set("SymbolSelectorState", value); }
            public string Skin { get => Get<string>("Skin"); set => Set("Skin", value); }
            public string Font { get => Get<string>("Font"); set => Set("Font", value); }
            public byte[] OptionSearchFilter { get => Get<byte[]>("OptionSearchFilter"); set => Set("OptionSearchFilter", value); }

            public bool IsGraphTypeNull() => IsNull("GraphType");
            public bool IsSymbolSelectorStateNull() => IsNull("SymbolSelectorState");
            public bool IsSkinNull() => IsNull("Skin");
            public bool IsFontNull() => IsNull("Font");
            public void SetFontNull() => this["Font"] = DBNull.Value;
            public bool IsOptionSearchFilterNull() => IsNull("OptionSearchFilter");
        }
    }
}
