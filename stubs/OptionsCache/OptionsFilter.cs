// Stand-in for the maker's option filters: which option categories (size, expiry kind, standard or not) pass.
using AnalyzerInterface;

namespace OptionsCache
{
    public class OptionCategoryFilter
    {
        public OptionCategoryFilter(ShowOptionCategory category)
        {
            Category = category;
        }

        public ShowOptionCategory Category { get; set; }

        /// <summary>The option's categories (a standard monthly 100-share option is Big).</summary>
        public static ShowOptionCategory CategoryOf(IInstrument option)
        {
            ShowOptionCategory category = ShowOptionCategory.None;
            if (InstrumentHelper.IsNonStandardOption(option))
                category |= ShowOptionCategory.NonStandard;
            else if (option.ContractSize.Value == InstrumentHelper.MiniContractSize)
                category |= ShowOptionCategory.Mini;
            else
                category |= ShowOptionCategory.Big;
            if (option.ExpirType.Value == ExpiryType.Weekly)
                category |= ShowOptionCategory.Weekly;
            else if (option.ExpirType.Value == ExpiryType.Quarterly)
                category |= ShowOptionCategory.Quarterly;
            return category;
        }

        /// <summary>True when the instrument is no option, or when the filter shows its size (Big, Mini, NonStandard) and
        /// its expiry kind (Weekly, Quarterly; monthly and other expiries always pass). A filter without any size flag
        /// shows every size, one without any expiry flag every expiry.</summary>
        public virtual bool Accepts(IInstrument instrument)
        {
            if (!InstrumentHelper.IsOption(instrument))
                return true;
            ShowOptionCategory categories = CategoryOf(instrument);
            const ShowOptionCategory sizes = ShowOptionCategory.Big | ShowOptionCategory.Mini | ShowOptionCategory.NonStandard;
            const ShowOptionCategory expiries = ShowOptionCategory.Weekly | ShowOptionCategory.Quarterly;
            if ((Category & sizes) != 0 && (categories & sizes & Category) == 0)
                return false;
            if ((Category & expiries) != 0 && (categories & expiries) != 0 && (categories & expiries & Category) == 0)
                return false;
            return true;
        }
    }

    /// <summary>The chain's filter: the option categories to show.</summary>
    public class OptionsFilter : OptionCategoryFilter
    {
        public OptionsFilter(ShowOptionCategory category) : base(category)
        {
        }
    }
}
