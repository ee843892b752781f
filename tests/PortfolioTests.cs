using System;
using System.Collections.Generic;
using System.Linq;
using AnalyzerInterface;
using DevExpress.XtraEditors;
using MarketDataEngine;
using Xunit;
using static PTAnalyzer.Tests.AnalyzerModelTests;

namespace PTAnalyzer.Tests
{
    public class PortfolioTests
    {
        [Fact]
        public void TotalPLIsTheClosingCostLessTheTradeCost()
        {
            using (var rig = new Rig())
            {
                rig.Load("XYZ");
                var pl = new TotalPLIndicator("OpenPL", "Open P/L");
                Func<ISpread, object> value = s => pl.Process(new SpreadWithValues(s, null)).Value;
                var held = new RealPositionSpread { TradeCost = 9500, Legs = { new RealPositionLeg(rig["XYZ"], 100) } };

                Assert.Equal(490.0, value(held));
                pl.UseMidPoint = true;
                Assert.Equal(500.0, value(held));
                held.TradeCost = double.MinValue;
                Assert.Equal("Err", value(held));
                Assert.Null(value(new Spread { Legs = { new Spread.Leg(rig["XYZ"], 100) } }));
            }
        }

        [Fact]
        public void PortfolioTotalsFollowTheRealPositionsAndTheAccount()
        {
            using (var rig = new Rig())
            {
                rig.Load("XYZ");
                var positions = rig.Model.OrderManager.DataSet.RealPositions;
                var totals = new PortfolioTotalsProvider(rig.Model.Engine.BetaWeightCalculator, rig.Model.OrderManager.DataSet, rig.Model.InstrumentsSet.Instruments);
                Dictionary<string, object> last = null;
                totals.TotalChanged += (s, e) => last = e.Values.ToDictionary(v => v.Field, v => v.Value);

                totals.Recalculate();
                // Closing 99.90 x 100 + 3.90 x 200 - 100.10 x 50 = 5765 less the trade cost 9500 + 600 - 5100.
                Assert.Equal(765.0, (double)last["OpenPL"], 6);
                totals.Account = "A1";
                Assert.Equal(670.0, (double)last["OpenPL"], 6);
                Assert.InRange((double)last["Delta"], 150, 250);
                Assert.True((double)last["Theta"] < 0);

                positions.FindByAccountSymbol("A1", "XYZ").RP_Quantity = 200;
                positions.Rows.Remove(positions.FindByAccountSymbol("A1", "XYZ030C100"));
                rig["XYZ"].Bid.Value = 100.90;
                // 100.90 x 200 less 95 x 200.
                Assert.Equal(1180.0, (double)last["OpenPL"], 6);
                Assert.Equal(200.0, (double)last["Delta"], 6);
            }
        }

        [Fact]
        public void ThePortfolioGroupsRealPositionsByUnderlyingAndWeightsByTheBetaSymbol()
        {
            using (var w = new Win())
            {
                var panel = w.F<Controls.CtlPortfolio>("_ctlPortfolio");
                var list = panel.realPositionsListControl1;
                Ui.PumpUntil(() => list.Groups.Any(g => g.Spread.Legs.Count > 0));
                Assert.Equal(new[] { "SIM1001 AAPL: AAPL035C190 AAPL035C200", "SIM1002 AAPL: AAPL", "SIM1001 SPY: SPY SPY035C510 SPY063P480", "SIM1002 SPY: SPY007P495" },
                    list.Groups.Select(g => g.Account + " " + g.Underlying + ": " + string.Join(" ", g.Legs.Select(l => l.Symbol))));

                // The user opens the Manage panel, checks Beta and types a symbol.
                w.F<DevExpress.XtraBars.Docking.DockManager>("dockManager1").ActivePanel = w.F<DevExpress.XtraBars.Docking.DockPanel>("panelManage");
                Ui.PumpUntil(() => panel.Visible);
                var beta = w.Model.Engine.BetaWeightCalculator;
                var check = Ui.Field<CheckEdit>(panel, "checkEditBeta");
                var settings = w.Model.GetSettings().Settings[0];
                Assert.Null(beta.BetaSymbol);
                check.Checked = true;
                Assert.Equal("SPY", beta.BetaSymbol);
                Ui.Call(panel.symbolLookupControl2, "Commit", "AAPL");
                Assert.Equal("AAPL", beta.BetaSymbol);
                Assert.Equal("AAPL", list.BetaWeightingSymbol);
                Assert.Equal("True AAPL", settings.BetaWeighted + " " + settings.BetaSymbol);
                check.Checked = false;
                Assert.Null(beta.BetaSymbol);
                Assert.Null(list.BetaWeightingSymbol);
            }
        }
    }
}
