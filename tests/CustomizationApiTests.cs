/*
 * Checks that the Customization.ini entries are read at start into the static Constants and that
 * order entry obeys them: colours, durations, order types, countries, routes, spread orders and
 * exercise. The first test starts a window on the file and drives the order bar, portfolio menu
 * and exercise dialog, with message boxes answered through Boxes. The second removes one entry and
 * checks that ReadSettings returns false while the entries read before the failure remain set.
 * Both start with ClearConstants, because the lists are static and shared between tests.
 */
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using AnalyzerInterface;
using OrderEntryControls;
using PTAControls;
using Xunit;
using static PTAnalyzer.Tests.AnalyzerModelTests;

namespace PTAnalyzer.Tests
{
    public class CustomizationApiTests
    {
        /// <summary>
        /// Colours are three numbers or a name; duration and order-type lists are ";"-separated
        /// "tag,name" pairs. The test expects an entry without a name, such as GTC, to be left out,
        /// and a named colour to leave SellColor empty.
        /// </summary>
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
            "OrderInfoShowRoute=false",
            "OrderBarOpIsSpreadEnable=false",
            "ExerciseOptionEnabled=false",
        };

        /// <summary>
        /// These static lists keep entries across tests; clearing them lets each test count only
        /// what its own read added.
        /// </summary>
        private static void ClearConstants()
        {
            Constants.EquityDurations.Clear();
            Constants.EquityOrderTypes.Clear();
            Constants.Countries.Clear();
        }

        [Fact]
        public void TheStartReadsTheSettingsThatTheOrderEntryFollows()
        {
            ClearConstants();
            // The lambda writes Customization.ini into the test data the window is started with.
            using (var w = new Win(data => data.Write("Customization.ini", Settings)))
            {
                Assert.Equal(Color.FromArgb(0, 128, 255), Constants.BuyColor);
                Assert.Equal(Color.Empty, Constants.SellColor);
                Assert.Equal(new[] { "DAY", "GTD" }, Constants.EquityDurations.Select(d => d.Tag));
                Assert.Equal(new[] { "MKT", "LMT" }, Constants.EquityOrderTypes.Select(d => d.Tag));
                Assert.Equal("United States", Constants.Countries.Single().Name);
                Assert.False(Constants.AdvanceOptionEnabledOptions);

                // No route shown, no spread orders, no exercise.
                Assert.Null(Find<Label>(w.F<SpreadOrderControl>("spreadOrderControl1"), l => l.Text == "Route"));
                // A two-leg SPY spread is sent to the order bar, which has spread orders disabled.
                w.Helper.OnSendOrder(w, new SpreadClickEventArgs(w.Spread("SPY035C500", 1, "SPY035C505", -1), Keys.None, false));
                // Each message box is answered OK and its caption recorded; sending must fail with
                // exactly one box.
                using (var boxes = new Boxes("OK"))
                {
                    Assert.False(w.Bar.Send());
                    Assert.Equal("Order: Spread trading is disabled.", boxes.Captions.Single());
                }
                // Cancel answers the confirmation the menu opens, so nothing is exercised.
                using (new Boxes("Cancel"))
                    Menu(OrderTests.Portfolio(w), OrderTests.Held("SPY063P480"), "Exercise Options");
                Assert.False(Find<Button>(Ui.Field<ExerciseConfirmDialog>(w.Helper, "_exerciseConfirmDialog"), b => b.Text == "Exercise").Enabled);
                // None of the steps above may have created an order.
                Assert.Empty(w.Model.OrderManager.DataSet.Orders);
            }
        }

        [Fact]
        public void ReadSettingsReturnsFalseWhenACallThrows()
        {
            using (var data = new TestData())
            {
                ClearConstants();
                // Dropping the country list entry makes a later call inside ReadSettings throw,
                // which it reports as false.
                data.Write("Customization.ini", Settings.Where(s => !s.StartsWith("OrderBarAvailableCountries")).ToArray());

                Assert.False(new CustomizationApi().ReadSettings());

                // Settings read before the failing call stay set.
                Assert.Equal(2, Constants.EquityOrderTypes.Count);
                Assert.Empty(Constants.Countries);
            }
        }
    }
}
