/*
 * Checks the portfolio panel of the analyzer window. Real positions are grouped by account and
 * underlying, and a group's price is shown per share. Beta weighting is driven by the Manage
 * panel's check box and symbol lookup. At each step the engine's beta calculator, the list control
 * and the saved settings must agree.
 */
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using Xunit;
using static PTAnalyzer.Tests.AnalyzerModelTests;

namespace PTAnalyzer.Tests
{
    public class PortfolioTests
    {
        [Fact]
        public void ThePortfolioGroupsRealPositionsByUnderlyingAndWeightsByTheBetaSymbol()
        {
            using (var w = new Win())
            {
                var panel = w.F<Controls.CtlPortfolio>("_ctlPortfolio");
                var list = panel.realPositionsListControl1;
                Ui.PumpUntil(() => list.Groups.Any(g => g.Spread.Legs.Count > 0));
                // Groups are sorted by underlying and then by account, and each lists its legs.
                Assert.Equal(new[] { "SIM1001 AAPL: AAPL035C190 AAPL035C200", "SIM1002 AAPL: AAPL", "SIM1001 SPY: SPY SPY035C510 SPY063P480", "SIM1002 SPY: SPY007P495" },
                    list.Groups.Select(g => g.Account + " " + g.Underlying + ": " + string.Join(" ", g.Legs.Select(l => l.Symbol))));
                // Stock and options together are priced per share: last 500.00 - 5.85 + 2 x 4.09.
                Ui.PumpUntil(() => Find<DataGridView>(list).Rows.Cast<DataGridViewRow>().Any(r => r.Tag == list.Groups[2]
                    && r.Cells.Cast<DataGridViewCell>().Any(c => "502.33".Equals(c.Value))));

                // The user opens the Manage panel, checks Beta and types a symbol.
                w.F<DevExpress.XtraBars.Docking.DockManager>("dockManager1").ActivePanel = w.F<DevExpress.XtraBars.Docking.DockPanel>("panelManage");
                // Activating the dock panel makes the portfolio panel visible before its controls
                // are used.
                Ui.PumpUntil(() => panel.Visible);
                var beta = w.Model.Engine.BetaWeightCalculator;
                var check = Ui.Field<CheckEdit>(panel, "checkEditBeta");
                var settings = w.Model.GetSettings().Settings[0];
                Assert.Null(beta.BetaSymbol);
                // Checking Beta before any symbol has been chosen sets SPY.
                check.Checked = true;
                Assert.Equal("SPY", beta.BetaSymbol);
                // Committing AAPL in the lookup changes the beta symbol in the calculator, the
                // list and the saved settings.
                Ui.Call(panel.symbolLookupControl2, "Commit", "AAPL");
                Assert.Equal("AAPL", beta.BetaSymbol);
                Assert.Equal("AAPL", list.BetaWeightingSymbol);
                Assert.Equal("True AAPL", settings.BetaWeighted + " " + settings.BetaSymbol);
                // Unchecking clears the symbol in both the calculator and the list.
                check.Checked = false;
                Assert.Null(beta.BetaSymbol);
                Assert.Null(list.BetaWeightingSymbol);
            }
        }
    }
}
