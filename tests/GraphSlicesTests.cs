/*
 * Tests the price slices of the 2D chart. They are shown in a table annotation of the Gigasoft
 * ProEssentials chart, with each slice's line in graph annotation slot 100 + 4 × slice and the
 * probability labels in slots 200 to 209. CallWindow starts the window with SPY, drops a long SPY
 * 500 call onto the theoretical view, and drives the chart by invoking Control's protected mouse
 * handlers through reflection. It finds table cells through the chart's hot spots. The tests cover
 * adding and removing slices, dragging a line, probability labels, the preset menu and saving
 * slices per symbol in slices.dat.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using AnalyzerInterface;
using Gigasoft.ProEssentials;
using Gigasoft.ProEssentials.Enums;
using Gigasoft.ProEssentials.Structs;
using PTAControls;
using PTAnalyzer.Utils;
using Xunit;

namespace PTAnalyzer.Tests
{
    /// <summary>The started window with SPY loaded and a long SPY 500 call analyzed, and mouse input on its 2D chart.</summary>
    sealed class CallWindow : IDisposable
    {
        public readonly GraphAnalyzer Analyzer;
        public readonly AnalyzerView View;
        public readonly Pesgo P;
        public readonly GraphSlicesHandler Gsh;

        public CallWindow(TestData data)
        {
            Analyzer = Ui.Start(data);
            View = Analyzer.Form;
            Ui.PumpUntil(() => View.m_GAModel.CurrentLoadedSymbol == "SPY");
            // A one-leg spread buying one call is dropped through the private DropToTheoretical.
            // DoEvents lets the redraw it queues run before the chart and slice handler are read.
            var call = View.m_GAModel.InstrumentsSet.Instruments.BySymbol("SPY007C500");
            var spread = new Spread(new[] { new Spread.Leg(call, 1) }) { Side = Side.Buy };
            Ui.Call(View, "DropToTheoretical", new SpreadClickEventArgs(spread, Keys.None, false));
            Application.DoEvents();
            P = View._ctlGraphs.Pesgo1;
            Gsh = Ui.Field<GraphSlicesHandler>(View._ctlGraphs, "gsh");
        }

        /// <summary>
        /// The spreads the view currently graphs, from its private getSpreadsToGraph.
        /// </summary>
        public ISpread[] Spreads { get { return (ISpread[])Ui.Call(View, "getSpreadsToGraph"); } }

        public void Mouse(string name, MouseButtons b, int x, int y)
        {
            // The protected handler (OnMouseMove, OnMouseDown and so on) is invoked directly on
            // the chart with a click count of 1 and no wheel delta, without real input.
            typeof(Control).GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(P, new object[] { new MouseEventArgs(b, 1, x, y, 0) });
        }

        /// <summary>
        /// Hover, press, move dx pixels to the right and release there; the drag stays on one row
        /// of pixels.
        /// </summary>
        public void Drag(Point from, int dx)
        {
            Mouse("OnMouseMove", MouseButtons.None, from.X, from.Y);
            Mouse("OnMouseDown", MouseButtons.Left, from.X, from.Y);
            Mouse("OnMouseMove", MouseButtons.Left, from.X + dx, from.Y);
            Mouse("OnMouseUp", MouseButtons.Left, from.X + dx, from.Y);
        }

        HotSpotData Hot(int x, int y)
        {
            // GetHotSpot tests the pixel and GetHotSpotData reads what it found.
            P.PeFunction.GetHotSpot(x, y);
            return P.PeFunction.GetHotSpotData();
        }

        /// <summary>Clicks a table cell: the first table hot spot found gives the row's height and position.</summary>
        public void ClickCell(int row, int col)
        {
            // The table is scanned every 10 pixels across and every pixel down until any table hot
            // spot is hit. Equal row heights give the target row's centre: a hit on row 2 with top
            // 40 and height 16 gives 40 + (0 − 2) × 16 + 8 = 16 for row 0.
            int y = -1;
            for (int x = 0; y < 0 && x < P.Width; x += 10)
                for (int i = 0; y < 0 && i < P.Height; i++)
                {
                    var h = Hot(x, i);
                    if (h.Type == HotSpotType.hsTableAnnotation)
                        y = h.RectHotSpot.Top + (row - h.Data1) * h.RectHotSpot.Height + h.RectHotSpot.Height / 2;
                }
            // Along that row, every 2 pixels are tried until the hot spot names both the row and
            // the column. Without a match nothing is clicked.
            for (int x = 0; x < P.Width; x += 2)
            {
                var h = Hot(x, y);
                if (h.Type == HotSpotType.hsTableAnnotation && h.Data1 == row && h.Data2 == col)
                {
                    Mouse("OnMouseDown", MouseButtons.Left, x, y);
                    Mouse("OnMouseUp", MouseButtons.Left, x, y);
                    return;
                }
            }
        }

        /// <summary>The pixel in the middle of a slice's line.</summary>
        public Point LinePixel(int slice)
        {
            int axis = 0, px = 0, py = 0;
            // The line's x comes from its annotation slot, and y is the middle of the manual y
            // range; the call returns that point in pixels through px and py.
            double gx = P.PeAnnotation.Graph.X[100 + 4 * slice], gy = (P.PeGrid.Configure.ManualMinY + P.PeGrid.Configure.ManualMaxY) / 2;
            P.PeFunction.ConvPixelToGraph(ref axis, ref px, ref py, ref gx, ref gy, false, false, true);
            return new Point(px, py);
        }

        /// <summary>
        /// Row 0 is the table's header row; slices start at row 1.
        /// </summary>
        public string Cell(int row, int col) { return P.PeAnnotation.Table.Text[row, col]; }

        public Control GraphLegend { get { return Ui.Field<CustomLegend.GraphLegend>(Ui.Field<CustomLegend.LegendHandler>(View._ctlGraphs, "graphLegend"), "topLegend"); } }

        public static double Num(string text)
        {
            // The % and * marks are stripped and the text is parsed invariantly with an optional
            // sign, so "+5%" reads as 5.
            return double.Parse(text.Replace("%", "").Replace("*", "").Trim(), NumberStyles.Number | NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Column 1 of rows 1 to NumSlices holds each slice's price.
        /// </summary>
        public double[] Prices { get { return Enumerable.Range(1, Gsh.NumSlices).Select(r => Num(Cell(r, 1))).ToArray(); } }

        public void Dispose()
        {
            if (!View.IsDisposed)
                Analyzer.Close();
        }
    }

    public class GraphSlicesTests
    {
        /// <summary>
        /// Column indexes of the slices table; Add and Pinned are clicked in the header row, the
        /// others in a slice's row.
        /// </summary>
        const int Add = 0, Price = 1, Pinned = 2, PL = 6, Value = 7, Delta = 8, Remove = 13;

        [Fact]
        public void AddCellAddsTheNextOffsetUpToSevenAndRemoveShiftsTheRows()
        {
            using (var data = new TestData())
            using (var w = new CallWindow(data))
            {
                // First load: the default preset -5%, Last, +5% around SPY's last 500.
                Assert.Equal(new[] { 475.0, 500, 525 }, w.Prices);
                // Four clicks add −10%, +10%, −15% and +15% and reach seven slices; the fifth
                // finds the Add hot spot off and changes nothing.
                for (int i = 0; i < 5; i++)
                    w.ClickCell(0, Add);

                Assert.Equal(7, w.Gsh.NumSlices);
                // One header row plus seven slice rows.
                Assert.Equal(8, w.P.PeAnnotation.Table.Rows);
                Assert.Equal(new[] { 475.0, 500, 525, 450, 550, 425, 575 }, w.Prices);
                Assert.False(w.P.PeAnnotation.Table.HotSpot[0, Add]);
                // The graph legend moves down with the plot area, off the table's lower rows.
                Assert.True(w.GraphLegend.Top > w.P.PeFunction.GetRectGraph().Top);

                // Row 2 holds the second slice, the one at the last price.
                w.ClickCell(2, Remove);

                Assert.Equal(new[] { 475.0, 525, 450, 550, 425, 575 }, w.Prices);
                // The line freed by the removal is parked at double.MinValue.
                Assert.Equal(new[] { 475.0, 525, 450, 550, 425, 575, double.MinValue }, Enumerable.Range(0, 7).Select(i => w.P.PeAnnotation.Graph.X[100 + 4 * i]));
                // After the shift, handler 1 is the former +5% slice.
                Assert.Equal(5.0, w.Gsh.GetPriceHandler(1).Offset);
                Assert.True(w.P.PeAnnotation.Table.HotSpot[0, Add]);
            }
        }

        [Fact]
        public void DraggingALineRaisesTheMoveAndTheRowShowsTheSliceAtItsPrice()
        {
            using (var data = new TestData())
            using (var w = new CallWindow(data))
            {
                var moves = new System.Collections.Generic.List<GraphSlicesHandler.OnSliceXMovedEventArgs>();
                w.Gsh.OnSliceXMoved += (s, e) => moves.Add(e);

                // Slice 1, at the last price 500, is dragged 60 pixels to the right.
                w.Drag(w.LinePixel(1), 60);

                var move = Assert.Single(moves);
                Assert.Equal(1, move.Index);
                Assert.InRange(move.XGraph, 500.5, 520);
                Assert.Equal(move.XGraph, w.P.PeAnnotation.Graph.X[104]);
                // The price cell shows the moved price with two decimals, invariant.
                Assert.Equal(move.XGraph.ToString("0.00", CultureInfo.InvariantCulture), w.Cell(2, Price));

                var sd = new SliceData { uprice = move.XGraph, PlotID = move.PlotID };
                // The model recomputes the slice at the moved price and the plot's date; the row's
                // value, profit/loss and delta must agree within 0.02.
                w.View.m_GAModel.CalculatePriceSlice(w.Spreads, sd, w.View._ctlGraphs.GetDateBasedOnPlot(w.Spreads, move.PlotID));
                Assert.Equal(sd.tv, CallWindow.Num(w.Cell(2, Value)), 0.02);
                Assert.Equal(sd.pnl, CallWindow.Num(w.Cell(2, PL)), 0.02);
                Assert.Equal(sd.delta, CallWindow.Num(w.Cell(2, Delta)), 0.02);

                // The moved slice is pinned: a redraw at the last price leaves it where it was dropped.
                w.View._ctlGraphs.GraphPosition(w.Spreads);
                Assert.Equal(GraphSlicesHandler.PriceHandler.PriceMode.FixedPrice, w.Gsh.GetPriceHandler(1).Mode);
                Assert.Equal(move.XGraph, w.P.PeAnnotation.Graph.X[104], 1e-9);
                Assert.Equal(new[] { 475.0, 525 }, new[] { w.Prices[0], w.Prices[2] });
            }
        }

        [Fact]
        public void ProbabilityLabelsGiveEachRangeBetweenLinesAndSumToOne()
        {
            using (var data = new TestData())
            using (var w = new CallWindow(data))
            {
                w.ClickCell(0, Add);            // a fourth slice at -10%, left of the others
                w.Drag(w.LinePixel(0), 200);    // the -5% line moves right, still below 500

                // Label slots with text are keyed by their x position; their percentages are
                // turned into fractions.
                var labels = Enumerable.Range(200, 10).Where(i => w.P.PeAnnotation.Graph.Text[i].Length > 0)
                    .ToDictionary(i => w.P.PeAnnotation.Graph.X[i], i => CallWindow.Num(w.P.PeAnnotation.Graph.Text[i]) / 100);
                // Four lines make five ranges: below the lowest, three between lines, and above
                // the highest.
                Assert.Equal(5, labels.Count);
                Assert.Equal(1, labels.Values.Sum(), 0.001);

                DateTime date = w.Gsh.ProbabilityDate;
                double vol = w.View.m_GAModel.Engine.GetAverage(date.ToOADate());
                // Days are counted from now, a little later than when the labels were drawn,
                // within the 0.0001 tolerance.
                double days = date.ToOADate() - DateTime.Now.ToOADate();
                double[] lines = Enumerable.Range(0, 4).Select(i => w.P.PeAnnotation.Graph.X[100 + 4 * i]).OrderBy(x => x).ToArray();
                for (int i = 0; i + 1 < lines.Length; i++)
                {
                    double prob, sigma;
                    CommonFunctions.CalcProbability(vol, 500, lines[i], lines[i + 1], days, out prob, out sigma);
                    // Each inner range's label sits at the midpoint between its two lines.
                    double shown = labels.Single(l => Math.Abs(l.Key - (lines[i] + lines[i + 1]) / 2) < 1e-6).Value;
                    Assert.Equal(prob, shown, 0.0001);
                }
            }
        }

        [Fact]
        public void PresetMenuBuildsItsNumberOfSlices()
        {
            using (var data = new TestData())
            using (var w = new CallWindow(data))
            {
                var menu = Ui.Field<ContextMenuStrip>(Ui.Field<GraphSlicesMenuHandler>(w.Gsh, "m_mnuHandler"), "_pinnedMainMnu");
                // Clicking the header row's Pinned cell opens the preset menu; the item is chosen
                // by its index.
                Action<int> pick = item =>
                {
                    w.ClickCell(0, Pinned);
                    Assert.True(menu.Visible);
                    menu.Items[item].PerformClick();
                    menu.Close();
                };

                pick(4);
                // Item 4 builds seven slices from −15% to +15% in 5% steps.
                Assert.Equal(new[] { 425.0, 450, 475, 500, 525, 550, 575 }, w.Prices);
                pick(7);
                double[] sd = w.Gsh.SDPoints;
                // Item 7 places slices at the standard deviation points around 500, rounded to two
                // decimals as the table shows them; sd[2] is not used.
                Assert.Equal(new[] { sd[1], sd[0], 500, sd[3], sd[4] }.Select(x => Math.Round(x, 2)), w.Prices);
                Assert.True(sd[1] < sd[0] && sd[0] < 500 && 500 < sd[3] && sd[3] < sd[4]);
                Assert.Equal("-1σ", w.Cell(2, Pinned));
                pick(0);
                // Item 0 leaves a single slice at the last price.
                Assert.Equal(new[] { 500.0 }, w.Prices);

                // The price field's name ("Last") labels the base slice and the offsets.
                Assert.Equal("Last", w.Cell(1, Pinned));
                Assert.Equal("-5%, Last, +5%", menu.Items[2].Text);
            }
        }

        [Fact]
        public void SlicesAreKeptPerSymbolInSlicesDat()
        {
            using (var data = new TestData())
            {
                string file = Path.Combine(data.Folder, "OSPro", "PriceSlices", "slices.dat");
                using (var w = new CallWindow(data))
                {
                    // The added fourth slice is written to slices.dat when the workspace is saved.
                    w.ClickCell(0, Add);
                    w.View.SaveWorkspace();
                    Assert.True(File.Exists(file));
                }
                using (var w = new CallWindow(data))
                {
                    Assert.Equal(new[] { 475.0, 500, 525, 450 }, w.Prices);
                    Assert.Equal(-10.0, w.Gsh.GetPriceHandler(3).Offset);

                    // AAPL has no saved slices, so it gets the default three; the wait needs both
                    // the new symbol and the new slice count.
                    w.View.OnSymbolContextChange("AAPL");
                    Ui.PumpUntil(() => w.View.m_GAModel.CurrentLoadedSymbol == "AAPL" && w.Gsh.NumSlices == 3);
                    Assert.Equal(new[] { -5.0, 5 }, new[] { w.Gsh.GetPriceHandler(0).Offset, w.Gsh.GetPriceHandler(2).Offset });
                    Assert.Equal(GraphSlicesHandler.PriceHandler.PriceMode.BasePrice, w.Gsh.GetPriceHandler(1).Mode);

                    // Going back to SPY restores its four slices, including the −10% one.
                    w.View.OnSymbolContextChange("SPY");
                    Ui.PumpUntil(() => w.View.m_GAModel.CurrentLoadedSymbol == "SPY" && w.Gsh.NumSlices == 4);
                    Assert.Equal(-10.0, w.Gsh.GetPriceHandler(3).Offset);
                    // The legends follow the restored table too.
                    Assert.True(w.GraphLegend.Top > w.P.PeFunction.GetRectGraph().Top);
                }

                // A file holding anything but the map is refused: SPY starts with the default preset.
                File.WriteAllText(file, "not a map");
                using (var w = new CallWindow(data))
                    Assert.Equal(new[] { 475.0, 500, 525 }, w.Prices);
            }
        }
    }
}
