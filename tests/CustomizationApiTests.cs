using System.Drawing;
using System.Linq;
using AnalyzerInterface;
using Xunit;

namespace PTAnalyzer.Tests
{
    public class CustomizationApiTests
    {
        private static readonly string[] Settings =
        {
            "TradeManagerPositivePosition=0,128,255",
            "TradeManagerNegativePosition=red",
            "EquitiesDurations=DAY,Day;GTC;GTD,Good till date",
            "OptionsDurations=DAY,Day",
            "OptionsSpreadDurations=DAY,Day",
            "FuturesDurations=DAY,Day",
            "FuturesSpreadDurations=DAY,Day",
            "EquitiesOrderTypes=MKT,Market;LMT,Limit",
            "OptionsOrderTypes=LMT,Limit",
            "OptionsSpreadOrderTypes=LMT,Limit",
            "FuturesOrderTypes=LMT,Limit",
            "FuturesSpreadOrderTypes=LMT,Limit",
            "OrderBarAvailableCountries=US",
            "Country.US=United States",
            "AdvanceOptionEnabledEquities=true",
            "AdvanceOptionEnabledOptions=false",
            "OrderInfoShowRoute=true",
            "OrderBarOpIsSpreadEnable=false",
            "ExerciseOptionEnabled=true",
        };

        private static void ClearConstants()
        {
            Constants.EquityDurations.Clear();
            Constants.EquityOrderTypes.Clear();
            Constants.Countries.Clear();
        }

        [Fact]
        public void ReadSettingsFillsConstants()
        {
            using (var data = new TestData())
            {
                ClearConstants();
                data.Write("Customization.ini", Settings);

                Assert.True(new CustomizationApi().ReadSettings());

                Assert.Equal(Color.FromArgb(0, 128, 255), Constants.BuyColor);
                Assert.Equal(Color.Empty, Constants.SellColor);
                Assert.Equal(new[] { "DAY", "GTD" }, Constants.EquityDurations.Select(d => d.Tag));
                Assert.Equal(new[] { "MKT", "LMT" }, Constants.EquityOrderTypes.Select(d => d.Tag));
                Assert.Equal("United States", Constants.Countries.Single().Name);
                Assert.True(Constants.DisableSpreadsTrading);
                Assert.False(Constants.AdvanceOptionEnabledOptions);
            }
        }

        [Fact]
        public void ReadSettingsReturnsFalseWhenACallThrows()
        {
            using (var data = new TestData())
            {
                ClearConstants();
                data.Write("Customization.ini", Settings.Where(s => !s.StartsWith("OrderBarAvailableCountries")).ToArray());

                Assert.False(new CustomizationApi().ReadSettings());

                // Settings read before the failing call stay set.
                Assert.Equal(2, Constants.EquityOrderTypes.Count);
                Assert.Empty(Constants.Countries);
            }
        }
    }
}
