/*
 * Places percentage labels on a ProEssentials Pesgo chart, one for each region between
 * neighbouring vertical slice lines, showing the probability of the price ending in that region.
 * Labels are annotation slots starting at LabelOffset, and slot n is the n-th region counted from
 * the left. UpdateProbabilities handles the region left of the leftmost line first, then the
 * region right of each line in X order. The rightmost region takes the remainder, 1 minus the
 * stored probabilities. Label height comes from pixel/graph coordinate conversions, and a label
 * between two lines is blanked when its text is wider than the gap.
 */
using Gigasoft.ProEssentials;
using PTAnalyzer.Utils;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using NVP = System.Collections.Generic.KeyValuePair<int, PTAnalyzer.SliceLine>;

namespace PTAnalyzer
{
    public class GraphSliceProbabilityLabelHandler
    {
        Pesgo graph;
        SliceLines sliceLines;
        /// <summary>
        /// Holds the most recent remainder probability computed for the region right of the
        /// rightmost line.
        /// </summary>
        double rightValue;
        public bool hasValidPlot { get; set; }

        /// <summary>
        /// Label n is stored in annotation slot LabelOffset + n.
        /// </summary>
        const int LabelOffset = 200; //offset from epo_anno_lab_start
        
        public GraphSliceProbabilityLabelHandler(Pesgo grph, SliceLines lines)
        {
            graph = grph;
            sliceLines = lines;
        }

        Color foreColor;
        public Color ForeColor
        {
            get { return foreColor; }
            // Setting the color also recolors the existing label slots.
            set
            {
                foreColor = value;
                UpdateTextColor(foreColor);
            }
        }

        /// <summary>
        /// The counter makes slot 0 the left region and slot k the region right of the k-th line by
        /// XPos. The leftmost line's Probability stores the left-region value, which is 0 when days
        /// &lt;= 0.
        /// </summary>
        public void UpdateProbabilities(double histVol, double last, double days, bool hasValidPlot)
        {
            int counter = 0;
            var zeroSlice = sliceLines.GetLeftMost();
            CommonFunctions.CalcProbability(histVol, last, zeroSlice.Price, 0, days, out double prob, out double sigma);
            if (days <= 0)
                prob = 0;
            zeroSlice.Probability = prob;
            AddSingleProbability(counter++, zeroSlice, null, prob, sigma, LeftRight.Left, hasValidPlot);

            // Ordering by XPos makes the slot order follow screen order instead of collection
            // keys. The remainder step relies on lines to the left being updated first.
            foreach (var pair in sliceLines.OrderBy(x => x.Value.XPos).ToList())
                UpdateProbability(counter++, pair.Key, histVol, last, days, hasValidPlot);
        }

        /// <summary>
        /// The region between the line at index and its right neighbour is computed from this
        /// line's Price and the neighbour's XPos. The result is stored on the neighbour, so each
        /// line's Probability describes the region to its left. With no right neighbour, the label
        /// shows the remainder: stored values 0.20, 0.30 and 0.25 give 1 − 0.75 = 0.25.
        /// </summary>
        public void UpdateProbability(int labelCounter, int index, double histVol, double last, double days, bool hasValidPlot)
        {
            SliceLine left, right;
            sliceLines.GetLeftRightSliceLines(index, out left, out right);

            double xpos = 0, sigma = 0, prob = 0;
            if (right != null)
            {
                double start = sliceLines[index].Price;
                xpos = right.XPos;
                CommonFunctions.CalcProbability(histVol, last, start, xpos, days, out prob, out sigma);

                right.Probability = prob;
            }
            else
            {
                prob =  1 - sliceLines.Sum(x => x.Value.Probability);
                rightValue = prob;
            }

            if (days <= 0)
                prob = 0;

            AddSingleProbability(labelCounter, sliceLines[index], right, prob, sigma, LeftRight.Right, hasValidPlot);
        }

        /// <summary>
        /// Blanks slots 0 through Count, which is one per region for Count lines, while the line is
        /// still counted. The line is removed only afterwards, and the next UpdateProbabilities
        /// call refills the slots.
        /// </summary>
        public void RemoveProbability(int index)
        {
            lock (sliceLines)
            {
                //NOTE: this presumes the line hasn't been removed from the sliceLines collection
                for (int i = 0; i <= sliceLines.Count; i++)
                {
                    // MinValue coordinates move the annotation out of the plotted range.
                    graph.PeAnnotation.Graph.X[LabelOffset + i] = double.MinValue;
                    graph.PeAnnotation.Graph.Y[LabelOffset + i] = double.MinValue;
                    graph.PeAnnotation.Graph.Text[LabelOffset + i] = "";
                }
                sliceLines.RemoveLine(index);
            }

            //this is to force the chart to redraw all the shapes
            graph.PeFunction.ReinitializeResetImage();
        }

        private void UpdateTextColor(Color clr)
        {
            for (int i = 0; i < sliceLines.Count; i++)
                graph.PeAnnotation.Graph.Color[LabelOffset + i] = ForeColor;
        }

        enum LeftRight { Left, Right };
        /// <summary>
        /// The left-region label is centred between the manual minimum X and the line. A
        /// right-region label is centred between the line and its right neighbour, or between the
        /// line and the manual maximum X when there is none; for example, lines at 100 and 120 put
        /// the label at 110. Only labels between two lines are checked for width.
        /// </summary>
        void AddSingleProbability(int index, SliceLine line, SliceLine other, double val, double stdDev, LeftRight dir, bool hasValidPlot)
        {
            double graphMinX = this.graph.PeGrid.Configure.ManualMinX;
            double graphMaxX = this.graph.PeGrid.Configure.ManualMaxX;

            double xPos;
            double yPos = CalcYPos();
            // The '%' format multiplies by 100, so 0.1234 becomes "12.34 %".
            string text = val.ToString("0.00 %");

            if (dir == LeftRight.Left)
            {
                if (other != null)
                    xPos = line.XPos - (line.XPos - line.XPos) / 2;
                else
                    xPos = line.XPos - (line.XPos - graphMinX) / 2;

                AddSingleProbability(index, text, xPos, yPos);
            }
            else
            {
                if (other == null)
                {                    
                    xPos = line.XPos + (graphMaxX - line.XPos) / 2;
                    AddSingleProbability(index, text, xPos, yPos);
                    return;
                }

                xPos = line.XPos + (other.XPos - line.XPos) / 2;                  
                // When the text does not fit, only the slot's text is cleared, and its position
                // and color are left unchanged.
                if (IsEnoughRoomToDisplay(other.XPos, line.XPos, yPos, text))
                    AddSingleProbability(index, text, xPos, yPos);
                else
                    HideProbability(index);
            }
        }

        /// <summary>
        /// Redraws the chart, recomputes the label height and moves the slot keyed by each line's
        /// collection key to that height.
        /// </summary>
        private void ResetYPos()
        {
            this.graph.PeFunction.ReinitializeResetImage();
            double yPos = CalcYPos();

            //update all the other annotations
            foreach (var pair in sliceLines)
                graph.PeAnnotation.Graph.Y[LabelOffset + pair.Key] = yPos;
        }

        /// <summary>
        /// Converts the top of the Y range to a pixel row and moves it down by the height of a
        /// sample number in the chart font. It then converts back, giving the graph Y one text line
        /// below the top. Judging by these two calls, the last argument true converts graph to
        /// pixel and false converts pixel to graph.
        /// </summary>
        private double CalcYPos()
        {
            int axis = 0, pixelX = 0, pixelY = 0;
            double yMax = graph.PeGrid.Configure.ManualMaxY, graphX = 0;
            graph.PeFunction.ConvPixelToGraph(ref axis, ref pixelX, ref pixelY, ref graphX, ref yMax, false, false, true);

            //convert to a single pixel above, using a long string of numbers to cover the widest possible range 
            using (Graphics g = graph.CreateGraphics())
                pixelY = (int)g.MeasureString("12345.67890", graph.Font).Height + pixelY;
            graph.PeFunction.ConvPixelToGraph(ref axis, ref pixelX, ref pixelY, ref graphX, ref yMax, false, false, false);

            return yMax;
        }

        /// <summary>
        /// Writes color, text, position and type into one annotation slot.
        /// </summary>
        private void AddSingleProbability(int index, string val, double xpos, double ypos)
        {
            graph.PeAnnotation.Graph.Color[LabelOffset + index] = ForeColor;
            graph.PeAnnotation.Graph.Text[LabelOffset + index] = val;
            graph.PeAnnotation.Graph.X[LabelOffset + index] = xpos;
            graph.PeAnnotation.Graph.Y[LabelOffset + index] = ypos;
            graph.PeAnnotation.Graph.Type[LabelOffset + index] = 0; //Text format=Horizontal
        }

        /// <summary>
        /// Only the text is cleared; the slot's coordinates and color remain.
        /// </summary>
        void HideProbability(int index)
        {
            graph.PeAnnotation.Graph.Text[LabelOffset + index] = "";
        }

        /// <summary>
        /// Both X positions are converted to pixels at the label's Y. If either conversion does not
        /// return 1, no label fits. The text needs its measured width plus 3 pixels, so
        /// 40-pixel-wide text needs a gap of at least 43 pixels.
        /// </summary>
        bool IsEnoughRoomToDisplay(double x1, double x2, double y, string val)
        {
            int axis = 0, pixelX1 = 0, pixelY1 = 0, pixelX2 = 0, pixelY2 = 0;
            int valid1 = graph.PeFunction.ConvPixelToGraph(ref axis, ref pixelX1, ref pixelY1, ref x1, ref y, false, false, true);
            int valid2 = graph.PeFunction.ConvPixelToGraph(ref axis, ref pixelX2, ref pixelY2, ref x2, ref y, false, false, true);

            if (valid1 != 1 || valid2 != 1)
                return false;

            using (Graphics gfx = graph.CreateGraphics())
            {
                SizeF size = gfx.MeasureString(val, graph.Font);
                return (size.Width + 3 <= Math.Abs(pixelX1 - pixelX2)); //return true if the size is less than the distance
            }
        }
    } //end GraphSliceProbabilityLabelHandler
}
