/*
 * Drives the order workflow in the analyzer window. A spread goes from the order helper or a
 * context menu to the order bar, which prices it and sends it to the order manager. The tests then
 * check the manager's data set of orders and real positions. Helpers at the end find the order and
 * portfolio lists, match portfolio rows by symbol and place an order in one call. The last test
 * closes the analyzer and starts it again on the same data folder to check that a saved filter
 * comes back.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using AnalyzerInterface;
using OXDoc;
using PTAControls;
using PTAControls.Controls;
using PTAControls.Controls.RealPositionsControl;
using Xunit;
using static PTAnalyzer.Tests.AnalyzerModelTests;

namespace PTAnalyzer.Tests
{
    public class OrderTests
    {
        [Fact]
        public void AnOrderSentFromTheHelperIsListedAndAMarketOrderBecomesARealPosition()
        {
            using (var w = new Win())
            {
                // A market order for one bought SPY035C500. Place returns the newest order row
                // once it shows in the order list.
                var order = Place(w, w.Spread("SPY035C500", 1), "MKT");

                // After a successful send the bar drops its order, so OrderInfo is null.
                Assert.Null(w.Bar.OrderInfo);
                Assert.Equal("SIM1001 Open Filled", order.OR_Account + " " + order.OR_Action + " " + order.OR_Status);
                Assert.Equal("Open", order.GetLegs().Single().OL_OpenClose);
                var held = w.Model.OrderManager.DataSet.RealPositions.FindByAccountSymbol("SIM1001", "SPY035C500");
                Assert.Equal(1, held.RP_Quantity);
                // The average price of 10.52 is the price the market order filled at.
                Assert.Equal(10.52, held.RP_AvgPrice);
                // The new position must also reach the portfolio list, as a SIM1001 group that
                // holds the call.
                Ui.PumpUntil(() => Portfolio(w).Groups.Any(g => g.Account == "SIM1001" && g.Legs.Any(l => l.Symbol == "SPY035C500")));
            }
        }

        [Fact]
        public void ClosingAPositionBuildsTheOppositeClosingOrder()
        {
            using (var w = new Win())
            {
                // The held call has to be in the portfolio grid before its row's context menu can
                // be used.
                Ui.PumpUntil(() => Rows(Portfolio(w)).Any(Held("SPY035C510")));
                Menu(Portfolio(w), Held("SPY035C510"), "Close Position");

                var oi = w.Bar.OrderInfo;
                Assert.Equal(PositionActionType.Close, oi.PositionAction);
                Assert.Equal("SIM1001 Buy", oi.Account + " " + oi.SpreadSide);
                // The close order buys 1, so the held SPY035C510 is a short of one contract:
                // closing takes the side opposite to the holding.
                Assert.Equal("Buy 1 SPY035C510 Close", Legs(oi));
                // The bar's prices tick for a closing order, its reward and risk do not.
                Assert.Equal(5.94, w.Bar.GeneratedInfo.Ask);
                Assert.Null(w.Bar.GeneratedInfo.MaxRisk);

                // As a market order the close fills at once, and the position row goes away, so
                // the lookup returns null.
                w.Bar.SetOrderType("MKT");
                Assert.True(w.Bar.Send());
                Assert.Null(w.Model.OrderManager.DataSet.RealPositions.FindByAccountSymbol("SIM1001", "SPY035C510"));

                // Analyzed, then closed from the theoretical positions: still in the account that holds it.
                Menu(Portfolio(w), Held("SPY007P495"), "Analyze");
                // Analyze puts the position into the theoretical list, and the selected row there
                // is the one closed.
                Menu(w.Theoretical, r => r.Selected, "Close Position");
                // Buying 3 to close means SIM1002 is short 3 of the put.
                Assert.Equal("SIM1002: Buy 3 SPY007P495 Close", w.Bar.OrderInfo.Account + ": " + Legs(w.Bar.OrderInfo));
            }
        }

        [Fact]
        public void TheOrderBarTicksPricesRewardAndRiskOfTheOrder()
        {
            using (var w = new Win())
            {
                // Buys SPY035C500 and sells SPY035C505 as one spread.
                w.Helper.OnSendOrder(w, new SpreadClickEventArgs(w.Spread("SPY035C500", 1, "SPY035C505", -1), Keys.None, false));
                var bar = w.Bar.GeneratedInfo;
                // The prices are rounded to 6 places because each one is a difference of leg
                // prices and can carry floating-point error.
                Assert.Equal(new double?[] { 2.19, 2.75, 2.47 }, new[] { bar.Bid, bar.Ask, bar.Last }.Select(p => (double?)Math.Round(p.Value, 6)));
                Assert.Equal(225.0, (double)bar.MaxReward, 6);
                // The risk is the spread's ask times 100 shares, 2.75 × 100 = 275, and it is shown
                // negative.
                Assert.Equal(-275.0, (double)bar.MaxRisk, 6);

                // The spread's ask is the bought leg's ask minus the sold leg's bid: 10.52 − 7.50
                // = 3.02, so the risk becomes −302. The local bar still sees the change, so
                // GeneratedInfo updates in place.
                w["SPY035C505"].Bid.Value = 7.50;
                Assert.Equal(3.02, bar.Ask.Value, 6);
                Assert.Equal(-302.0, (double)bar.MaxRisk, 6);

                // A single sold leg is shown unsigned.
                w.Helper.OnSendOrder(w, new SpreadClickEventArgs(w.Spread("SPY035C500", -1), Keys.None, false));
                Assert.Equal(10.20, bar.Ask);
            }
        }

        [Fact]
        public void NonStandardIndexAndFutureOptionSpreadsAreRefusedWithAMessage()
        {
            using (var w = new Win())
            {
                // Appends three instruments to this window's market data file before they are
                // loaded.
                File.AppendAllLines(Path.Combine(w.Data.Folder, "MarketData.csv"), new[]
                {
                    "SPY035C500A,EquityOption,SPY,+35,500,Call,10.20,10.52,10.36,9.95,0,0,118,0.01,102,0,SPY adjusted call",
                    "ESH7,Future,@ES,+90,,,5000,5001,5000.5,4990,100,0,50,0.25,102,0,E-mini",
                    "ESH7C5000,FutureOption,ESH7,+60,5000,Call,100,101,100.5,99,10,10,50,0.25,102,0,E-mini call",
                });
                w.Model.Engine.LoadInstruments(new[] { "SPY035C500A", "$IRX", "ESH7C5000" });
                // Pairs of a symbol and the message expected when it is sent; the loop reads them
                // two at a time.
                var refused = new[]
                {
                    "SPY035C500A", "Non-standard spreads are not tradable.",
                    "$IRX", "Symbol $IRX is not tradable.",
                    "ESH7C5000", "Trading of Future Options is not yet supported",
                };
                for (int i = 0; i < refused.Length; i += 2)
                {
                    w.Theoretical.SetSpread(w.Spread(refused[i], 1));
                    // Each refusal shows exactly one error box, puts the same text in the status
                    // bar and leaves the bar without an order.
                    using (var boxes = new Boxes("OK"))
                    {
                        Menu(w.Theoretical, r => r.Selected, "Send Order");
                        Assert.Equal("Error: " + refused[i + 1], boxes.Captions.Single());
                    }
                    Assert.Equal(refused[i + 1], w.F<DevExpress.XtraBars.BarStaticItem>("barStaticItemMessage").Caption);
                    Assert.Null(w.Bar.OrderInfo);
                }

                // A leg typed as a symbol that does not exist: the order book rejects the order.
                w.Helper.OnSendOrder(w, new SpreadClickEventArgs(w.Spread("SPY035C500", 1), Keys.None, false));
                // Typing a leg symbol in the bar lets an unknown symbol reach the order book's
                // validation, which shows the message box.
                w.Bar.SetLegSymbol(w.Bar.OrderInfo.Legs[0], "XYZ999");
                using (var boxes = new Boxes("OK"))
                {
                    w.Bar.Send();
                    Assert.Equal(Properties.Resources.Validation + ": Unknown symbol XYZ999.", boxes.Captions.Single());
                }
                // The validation error leaves no order row behind.
                Assert.Empty(w.Model.OrderManager.DataSet.Orders);

                // A good-till order after the close, not to be carried into the next session: nothing is sent.
                w.Model.OrderManager.Clock = () => new DateTime(2024, 1, 3, 20, 0, 0);
                w.Helper.OnSendOrder(w, new SpreadClickEventArgs(w.Spread("SPY035C500", 1), Keys.None, false));
                w.Bar.OrderInfo.Duration = "GTC";
                // Answering No to the GTC/GTD confirmation makes Send return false and sends
                // nothing.
                using (var boxes = new Boxes("No"))
                {
                    Assert.False(w.Bar.Send());
                    Assert.StartsWith("Confirm: You are placing a GTC/GTD order", boxes.Captions.Single());
                }
                Assert.Empty(w.Model.OrderManager.DataSet.Orders);
            }
        }

        [Fact]
        public void InQuickTradingModeACtrlClickInTheChainSendsAtOnce()
        {
            using (var w = new Win())
            {
                var settings = w.Model.GetSettings().Settings[0];
                // Turning quick trading on asks for confirmation first, and answering Yes keeps
                // the setting on.
                using (var boxes = new Boxes("Yes"))
                {
                    settings.QuickTradingMode = true;
                    Assert.StartsWith("Warning: ", boxes.Captions.Single());
                }
                Assert.True(settings.QuickTradingMode);

                // In this mode a Ctrl-click on the L:Ask cell of row 1 sends an order at once,
                // without going through the order bar.
                w.Matrix.PerformCellClick(1, w.Matrix.Grid.Columns["L:Ask"].Index, Keys.Control);

                Assert.Equal("Filled", w.Model.OrderManager.DataSet.Orders.Single().OR_Status);
                Assert.Equal(1, w.Model.OrderManager.DataSet.RealPositions.FindByAccountSymbol("SIM1001", "SPY007C480").RP_Quantity);
                // Nothing is left in the bar or in the theoretical spreads after the direct send.
                Assert.Null(w.Bar.OrderInfo);
                Assert.Empty(w.Theoretical.GetSpreads());
            }
        }

        [Fact]
        public void RollingLoadsAnUnloadedChainFirstAndExerciseSendsAnExerciseOrder()
        {
            using (var w = new Win())
            {
                var engine = w.Model.Engine;
                // Loading only the option leaves the AAPL chain unloaded, and Roll has to load the
                // chain first.
                engine.LoadInstruments(new[] { "AAPL035C190" });
                Ui.PumpUntil(() => Rows(Portfolio(w)).Any(Held("AAPL035C190")));
                Assert.False(engine.IsChainLoaded("AAPL"));
                using (var boxes = new Boxes("OK"))
                {
                    Menu(Portfolio(w), Held("AAPL035C190"), "Roll Position");
                    // The roll fills the bar only after the chain has loaded, so the test waits
                    // for OrderInfo.
                    Ui.PumpUntil(() => w.Bar.OrderInfo != null);
                    // AAPL quotes are delayed: an option order only warns.
                    Assert.StartsWith("Warning: ", boxes.Captions.Single());
                }
                Assert.True(engine.IsChainLoaded("AAPL"));
                var roll = w.Bar.OrderInfo;
                Assert.Equal(PositionActionType.Roll, roll.PositionAction);
                // The roll closes the held long of 2 AAPL035C190 and opens 2 AAPL063C190.
                Assert.Equal("Sell -2 AAPL035C190 Close, Buy 2 AAPL063C190 Open", Legs(roll));
                // Reward and risk are those of the legs that open: a bought call.
                Assert.Equal(double.PositiveInfinity, w.Bar.GeneratedInfo.MaxReward);
                // −936 is the cost of the two bought calls: 4.68 a share × 2 × 100.
                Assert.Equal(-936.0, (double)w.Bar.GeneratedInfo.MaxRisk, 6);

                using (var boxes = new Boxes("Exercise"))
                {
                    // The confirmation box is answered with its Exercise button, and the order
                    // goes straight to the manager without the bar.
                    Menu(Portfolio(w), Held("SPY063P480"), "Exercise Options");
                    Assert.StartsWith("Exercise Confirmation", boxes.Captions.Single());
                }
                var exercise = w.Model.OrderManager.DataSet.Orders.Single();
                Assert.True(exercise.OR_IsExercise && exercise.OR_IsOpen);
                Assert.Equal("Close MKT SIM1001", exercise.OR_Action + " " + exercise.OR_OrderType + " " + exercise.OR_Account);
                Assert.Equal(-2, exercise.GetLegs().Single(l => l.OL_Symbol == "SPY063P480").OL_Quantity);
                // The dialog is done: the window is usable again.
                Assert.True(w.View.Enabled);
            }
        }

        [Fact]
        public void CancelInTheOrderListCancelsTheOrderAndCancelAllForASymbolKeepsGoodTillOrdersWhenAsked()
        {
            using (var w = new Win())
            {
                // Two limit buys at 1.00, one DAY and one GTC, that both stay working.
                var day = Place(w, w.Spread("SPY035C500", 1), "LMT", 1.00);
                var gtc = Place(w, w.Spread("SPY035C500", 1), "LMT", 1.00, "GTC");
                Assert.Equal("Working", day.OR_Status);
                using (var boxes = new Boxes("No"))
                {
                    // Answering No to the confirmation cancels nothing.
                    Menu(Orders(w), r => r.Tag == day, "Cancel All Orders for Symbol (excluding GTC)");
                    Assert.Contains("for SPY", boxes.Captions.Single());
                }
                Assert.True(day.OR_IsOpen && gtc.OR_IsOpen);

                // Answering Yes cancels the DAY order only; the GTC order is kept as the menu text
                // says.
                using (new Boxes("Yes"))
                    Menu(Orders(w), r => r.Tag == day, "Cancel All Orders for Symbol (excluding GTC)");

                Assert.Equal("Cancelled", day.OR_Status);
                Assert.True(gtc.OR_IsOpen);

                // Cancel Order on the GTC row asks for no confirmation.
                Menu(Orders(w), r => r.Tag == gtc, "Cancel Order");
                Assert.Equal("Cancelled", gtc.OR_Status);
                Assert.False(gtc.OR_IsOpen);
            }
        }

        [Fact]
        public void ReplaceDuplicateAndOppositeStartFromTheListedOrder()
        {
            using (var w = new Win())
            {
                // Steps of 0.01 up to 3.00 and of 0.05 above: the call at 10.36 steps by 0.05.
                w["SPY035C500"].MinMove.Value = -3.0105;
                var order = Place(w, w.Spread("SPY035C500", 1), "LMT", 1.00, "GTC");

                // Customize reopens the listed order in the bar as a Replace that carries its id,
                // limit and duration.
                Menu(Orders(w), r => r.Tag == order, "Customize Order...");
                var oi = w.Bar.OrderInfo;
                Assert.Equal(PositionActionType.Replace, oi.PositionAction);
                Assert.Equal(order.OR_OrderId + " 1 GTC", oi.OrderId + " " + oi.LimitPrice + " " + oi.Duration);
                // 10.36 lies above 3.00, so the price step is 0.05.
                Assert.Equal(0.05, w.Bar.OrderSettings.PriceInc, 10);
                // A limit of 11 is above the 10.52 ask, so the replaced order fills. Replace
                // changes the existing row, so there is still only one order.
                oi.LimitPrice = 11;
                Assert.True(w.Bar.Send());
                Assert.Equal("Filled", order.OR_Status);
                Assert.Single(w.Model.OrderManager.DataSet.Orders);

                Menu(Orders(w), r => r.Tag == order, "Duplicate Order");
                oi = w.Bar.OrderInfo;
                Assert.Equal(PositionActionType.Duplicate, oi.PositionAction);
                // Duplicate copies the order as it now stands, including the new limit of 11.
                Assert.Equal("11 GTC Buy 1 SPY035C500 Open", oi.LimitPrice + " " + oi.Duration + " " + Legs(oi));

                Menu(Orders(w), r => r.Tag == order, "Opposite Order");
                oi = w.Bar.OrderInfo;
                Assert.Equal(PositionActionType.Opposite, oi.PositionAction);
                // Opposite flips the order to a closing sell, and sending it closes the position
                // the fill opened.
                Assert.Equal("Sell: Sell -1 SPY035C500 Close", oi.SpreadSide + ": " + Legs(oi));
                Assert.True(w.Bar.Send());
                Assert.Null(w.Model.OrderManager.DataSet.RealPositions.FindByAccountSymbol("SIM1001", "SPY035C500"));
            }
        }

        private static OrderListControl Orders(Win w) => w.F<Controls.CtlOrders>("_ctlOrders").orderListControl;

        internal static RealPositionsListControl Portfolio(Win w) => w.F<Controls.CtlPortfolio>("_ctlPortfolio").realPositionsListControl1;

        /// <summary>
        /// The rows of the DataGridView inside the list control, as an array.
        /// </summary>
        private static DataGridViewRow[] Rows(Control list) => Find<DataGridView>(list).Rows.Cast<DataGridViewRow>().ToArray();

        /// <summary>
        /// A row whose Tag is not a PositionItem gives null and never matches.
        /// </summary>
        internal static Func<DataGridViewRow, bool> Held(string symbol) => r => (r.Tag as RealPositionsListControl.PositionItem)?.Symbol == symbol;

        /// <summary>Sends the spread from the order helper to the order bar, sets the order there and presses Send.</summary>
        private static OXDataSet.OrdersRow Place(Win w, ISpread spread, string type, double? limit = null, string duration = "DAY")
        {
            w.Helper.OnSendOrder(w, new SpreadClickEventArgs(spread, Keys.None, false));
            w.Bar.SetOrderType(type);
            // A null limit keeps the limit price the bar already has.
            w.Bar.OrderInfo.LimitPrice = limit ?? w.Bar.OrderInfo.LimitPrice;
            w.Bar.OrderInfo.Duration = duration;
            Assert.True(w.Bar.Send());
            // The order just sent is the last row in Orders.
            var order = w.Model.OrderManager.DataSet.Orders.Last();
            // Returns only once the order list shows the row, so callers can use its context menu
            // straight away.
            Ui.PumpUntil(() => Orders(w).ShownOrders.Contains(order));
            return order;
        }

        [Fact]
        public void TheOrderBarsDefaultOptionFilterIsKeptForTheNextStart()
        {
            // Win is not in a using block because the analyzer is closed by hand and restarted on
            // the same data; the finally block disposes the data folder.
            var w = new Win();
            var filter = w.Bar.SymbolSearchControl.OptionsFilterSettings;
            // SetAsDefault makes the filter saved to the settings when the order bar is used.
            filter.SetAsDefault = true;
            filter.ShowPuts = false;
            filter.MaxDaysToExpiration = 40;
            w.Helper.OnAddToOrderBar(new SpreadClickEventArgs(w.Spread("SPY035C500", 1), Keys.None, false));
            Assert.False(w.Model.GetSettings().Settings[0].IsOptionSearchFilterNull());
            w.Analyzer.Close();

            // The restarted analyzer reads the same data folder, so it must bring back the saved
            // filter.
            GraphAnalyzer again = Ui.Start(w.Data);
            try
            {
                var restored = Ui.Field<OrderEntryControls.SpreadOrderControl>(again.Form, "spreadOrderControl1").ViewModel.DataModel.SymbolSearchControl.OptionsFilterSettings;
                Assert.True(restored.SetAsDefault);
                Assert.False(restored.ShowPuts);
                Assert.Equal(40, restored.MaxDaysToExpiration);
            }
            finally
            {
                again.Close();
                w.Data.Dispose();
            }
        }
    }
}
