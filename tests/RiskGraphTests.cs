/*
 * Checks the risk graph of a window that holds one long SPY call. It covers the 2D chart's curves
 * per plot date, the switch to the 3D chart with its rotation menu, and shifting and zooming the
 * price axis by mouse drags. Each test builds its own TestData and CallWindow, and the nested
 * using statements dispose them in reverse order. Expected curve values come from CallAtExpiration
 * and are compared within half a dollar.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using Gigasoft.ProEssentials;
using Gigasoft.ProEssentials.Enums;
using Xunit;

namespace PTAnalyzer.Tests
{
    public class RiskGraphTests
    {
        // The long SPY 500 call costs its ask, 4.43, times 100 shares.
        static double CallAtExpiration(double price) { return Math.Max(0, price - 500) * 100 - 443; }

        /// <summary>
        /// Shows the chart's context menu at (20, 20) so its items can be clicked, clicks the item
        /// at the given index, then closes the menu.
        /// </summary>
        static void PickMenu(PeChartBase chart, int item)
        {
            chart.ContextMenuStrip.Show(chart, new Point(20, 20));
            chart.ContextMenuStrip.Items[item].PerformClick();
            chart.ContextMenuStrip.Close();
        }

        [Fact]
        public void TwoDGraphHasOneCurvePerPlotDateAndTheExpirationCurveIsIntrinsicLessCost()
        {
            using (var data = new TestData())
            using (var w = new CallWindow(data))
            {
                var d = w.P.PeData;
                Assert.Equal(3, d.Subsets);
                Assert.Equal(101, d.Points);
                // The expiration curve is taken as the subset with the largest Z at point 0.
                int expiration = Enumerable.Range(0, d.Subsets).OrderBy(s => d.Z[s, 0]).Last();
                // Checks every tenth of the 101 points: 0, 10, …, 100.
                for (int j = 0; j < d.Points; j += 10)
                    Assert.Equal(CallAtExpiration(d.X[expiration, j]), d.Y[expiration, j], 0.5);
                // Each of the three curves has its own plot date.
                Assert.Equal(3, Enumerable.Range(0, d.Subsets).Select(s => d.Z[s, 0]).Distinct().Count());

                // Choosing 4 plots and letting the message loop run adds a fourth curve.
                Ui.Field<ImageComboBoxEdit>(w.View._ctlGraphs, "cbNumPlots").EditValue = 4;
                Application.DoEvents();
                Assert.Equal(4, w.P.PeData.Subsets);
            }
        }

        [Fact]
        public void SwitchTo3DFillsThe3DChartAndAnimateTogglesRotation()
        {
            using (var data = new TestData())
            using (var w = new CallWindow(data))
            {
                Pe3do p3 = w.View._ctlGraphs.Pe3do1;
                // Index 1 switches to 3D, which shows the 3D chart and hides the 2D one.
                Ui.Field<ComboBoxEdit>(w.View._ctlGraphs, "cbBtnGraphType").SelectedIndex = 1;
                Application.DoEvents();

                Assert.True(p3.Visible);
                Assert.False(w.P.Visible);
                Assert.Equal(21, p3.PeData.Subsets);
                Assert.Equal(41, p3.PeData.Points);
                // Subset 20, the last of 21, is checked against the expiration value at every
                // eighth of its 41 points.
                for (int j = 0; j < 41; j += 8)
                    Assert.Equal(CallAtExpiration(p3.PeData.X[20, j]), p3.PeData.Y[20, j], 0.5);

                // Item 0 turns auto-rotation on, and its menu entry shows as checked.
                PickMenu(p3, 0);
                Assert.True(p3.PeUserInterface.AutoRotation);
                Assert.Equal(CustomMenuState.Checked, p3.PeUserInterface.Menu.CustomMenuState[0, 0]);
            }
        }

        [Fact]
        public void ShiftAndZoomDragsMoveTheGraphAndResetMenuUndoesThem()
        {
            using (var data = new TestData())
            using (var w = new CallWindow(data))
            {
                var calc = w.View.m_GAModel.Engine.GraphCalculator;
                // The plot area in pixels; low is the first X value before any drag.
                Rectangle r = w.P.PeFunction.GetRectGraph();
                double low = w.P.PeData.X[0, 0];

                // Between the slice lines at 475 and 500: below the plot area, then inside it.
                var axis = new Point(r.Left + r.Width * 3 / 8, r.Bottom + 8);
                w.P.PeFunction.GetHotSpot(axis.X, axis.Y);
                Assert.Equal(HotSpotType.hsXAxis, w.P.PeFunction.GetHotSpotData().Type);
                // A drag of 58 pixels on the axis shifts by 58 / width × 100 percent, for example
                // 10% on a plot 580 pixels wide, so the first X value rises.
                w.Drag(axis, 58);
                Assert.Equal(58.0 / r.Width * 100, calc.XShiftPercent, 1e-9);
                Assert.True(w.P.PeData.X[0, 0] > low);

                var inside = new Point(axis.X, r.Top + r.Height / 2);
                w.P.PeFunction.GetHotSpot(inside.X, inside.Y);
                Assert.Equal(HotSpotType.hsGraphInfo, w.P.PeFunction.GetHotSpotData().Type);
                // A drag inside the plot zooms instead: −29 pixels on a 580-pixel plot gives −5%.
                w.Drag(inside, -29);
                Assert.Equal(-29.0 / r.Width * 100, calc.XZoomPercent, 1e-9);

                // Item 0 of the 2D menu sets shift and zoom back to 0 and restores the first X
                // value within 0.01.
                PickMenu(w.P, 0);
                Assert.Equal(0, calc.XShiftPercent);
                Assert.Equal(0, calc.XZoomPercent);
                Assert.Equal(low, w.P.PeData.X[0, 0], 0.01);
            }
        }
    }
}
