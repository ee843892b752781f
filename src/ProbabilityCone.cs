/*
 * Adds a probability cone to a ProEssentials scatter chart as its own subset on a second Y axis,
 * and annotates it with horizontal date lines and vertical connectors. Attach must be called
 * first, because every other member works on the stored chart. AddProbabilitySubset splits the
 * chart so that the earlier subsets share axis 0 and the cone gets axis 1. AddAnnotationDateLines
 * then draws one horizontal line per data set and, through getProbabilityCrossingPoints and
 * drawVerticalConnectingLine, links each crossing to the price curve. RemoveAnnotationDateLines
 * clears the same annotation slots, using the same index numbering.
 */
using System;
using System.Drawing;
using Gigasoft.ProEssentials;
using Gigasoft.ProEssentials.Enums;
using MarketDataEngine;

namespace PTAnalyzer
{
    public class ProbabilityCone
    {
        private Pesgo Pesgo1;

        /// <summary>
        /// Alpha out of 255 for the date lines and connector segments, so they stay see-through
        /// over the data; the value labels use 255 instead.
        /// </summary>
        private const int DefaultDateLineAlpha = 80;

        /// <summary>
        /// Picks a contrasting cone color from the chart background: a light background (brightness
        /// above 0.5) gets DarkGoldenrod and a dark one gets Yellow.
        /// </summary>
        public Color GraphColor { get { return Pesgo1.PeColor.GraphBackground.GetBrightness() > 0.5 ? Color.DarkGoldenrod : Color.Yellow; } }

        public void Attach(Pesgo pesgo)
        {
            Pesgo1 = pesgo;
        }

        public void AddProbabilitySubset(GraphData gd, string displayName)
        {
            // The post-increment returns the old count, which is the zero-based index of the
            // subset just added; with 3 subsets, for example, the cone becomes subset 3.
            int newSubset = Pesgo1.PeData.Subsets++;
            // Axis 0 takes the first newSubset subsets, which are all the earlier ones, and axis 1
            // takes only the cone; the axes get 60% and 40% of the height.
            Pesgo1.PeGrid.MultiAxesSubsets[0] = newSubset;
            Pesgo1.PeGrid.MultiAxesSubsets[1] = 1;
            Pesgo1.PeGrid.MultiAxesProportions[0] = 0.6f;
            Pesgo1.PeGrid.MultiAxesProportions[1] = 0.4f;
            Pesgo1.PeGrid.Option.MultiAxisStyle = MultiAxisStyle.SeparateAxes;
            Pesgo1.PeGrid.Option.MultiAxesSeparators = MultiAxesSeparators.Thin;

            Pesgo1.PeLegend.SubsetLineTypes[newSubset]      = LineType.Dots_Small;
            Pesgo1.PeColor.SubsetColors[newSubset]          = GraphColor;

            // YAxisLabel applies to whichever axis is working, so the code switches to axis 1 for
            // the label and then back to 0 for later calls.
            Pesgo1.PeGrid.WorkingAxis = 1;
            Pesgo1.PeString.YAxisLabel = Properties.Resources.DaysAhead;
            Pesgo1.PeGrid.WorkingAxis = 0;

            // Copies gd.Points pairs into the new subset, narrowing each value to float.
            for (int i = 0; i < gd.Points; i++)
            {
                Pesgo1.PeData.X[newSubset, i] = (float)gd.XData[i];
                Pesgo1.PeData.Y[newSubset, i] = (float)gd.YData[i];
            }
        }

        public void AddAnnotationDateLines(GraphData gdata, GraphData conedata, double dStartTime, double dEndTime)
        {
            // Resets the chart before any annotations are written.
            Pesgo1.PeFunction.Reinitialize();

            int n = 0;
            for (int subset = 0; subset < gdata.Sets; subset++)
            {
                var date = subset + 1;
                // ZData is read as one flat array with Points entries per set, so this is the
                // index of the first point of set number subset.
                int i = subset * gdata.Points;
                double dt = gdata.ZData[i] - dStartTime;
                // A time offset strictly between -1 and 1 truncates to 0 and becomes exactly 0,
                // which also makes getProbabilityCrossingPoints return a single X.
                if ((int)dt == 0)
                    dt = 0;

                //for now just use the primary chart colors.
                Color clr = Pesgo1.PeColor.SubsetColors[subset];
                string subSetLabel = Pesgo1.PeString.SubsetLabels[subset];
                // Horizontal line annotations use slots 1, 2, 3 and so on (subset + 1), which
                // RemoveAnnotationDateLines later clears.
                drawHorizontalDateLine(date, dt, Color.FromArgb(DefaultDateLineAlpha, clr), subSetLabel);

                // Draw vertical lines showing where the date line intersects the probability cone
                double[] dXs = getProbabilityCrossingPoints(conedata, dt);

                // getProbabilityCrossingPoints always returns at least one value, so index 0 is
                // always valid; the price curve's Y at that X becomes the top end of the
                // connector.
                double dTopX = (float)dXs[0];
                double dTopY = gdata.FindY((float)dTopX, subset);
                n = drawVerticalConnectingLine(n, clr, dTopY, dt, dTopX, subSetLabel);

                // Draws a second connector only when there are two distinct crossings; each
                // connector uses six graph annotation slots, and n carries the next free slot.
                if (dXs.Length > 1)
                {
                    double dBottomX = (float)dXs[1];
                    double dBottomY = gdata.FindY((float)dBottomX, subset);
                    n = drawVerticalConnectingLine(n, clr, dBottomY, dt, dBottomX, subSetLabel);
                }
            }
        }

        public void RemoveAnnotationDateLines(GraphData gdata)
        {
            int n = 0;
            for (int subset = 0; subset < 4; subset++)
            {
                var dateLine = subset + 1;
                removeHorizontalDateLine(dateLine);
                n = removeVerticalConnectingLine(n);
                n = removeVerticalConnectingLine(n);
            }
        }

        #region HELPER FUNCTIONS

        /// <summary>
        /// Returns the X values of the first and second probability cone lines when they cross the passed in Y value.  
        /// This is used to draw vertical lines indicating which point of the probability cone the corresponding date  
        /// line intersects.
        /// </summary>
        private double[] getProbabilityCrossingPoints(GraphData gd, double lineY)
        {
            // An empty cone returns X = 0, so the caller still has an element at index 0.
            if (gd.Points == 0)
                return new[] { 0d };

            // Top of cone
            int iTopIndex = 0;
            // The first half of the points (plus the middle one) is treated as the top edge of the
            // cone; with 10 points, indexes 0 to 5 are searched for the Y nearest lineY.
            for (int i = 0; i < gd.Points / 2 + 1; i++)
            {
                if (Math.Abs(gd.YData[i] - lineY) < Math.Abs(gd.YData[iTopIndex] - lineY))
                    iTopIndex = i;
            }
            double topX = gd.XData[iTopIndex];
            
            // Bottom of cone
            int iBottomIndex = gd.Points / 2; // Use the value in the middle of the cone as the bottom - connecting lines will be drawn from there
            // The bottom edge is searched from the middle to the end, indexes 5 to 9 for 10
            // points; on equal distances the earlier index wins, because the comparison is strict.
            for (int i = gd.Points / 2; i < gd.Points; i++)
            {
                if (Math.Abs(gd.YData[i] - lineY) < Math.Abs(gd.YData[iBottomIndex] - lineY))
                    iBottomIndex = i;
            }
            double bottomX = gd.XData[iBottomIndex];

            // Returns one X when both searches land on the same point or the same X, or when the
            // line is at Y = 0.
            if (iTopIndex == iBottomIndex || topX == bottomX || lineY == 0)
                return new[] { topX };
            else
                return new[] { topX, bottomX };
        }

        /// <summary>
        /// Writes six graph annotations from slot n and returns n + 6. BottomY and the axis-1
        /// entries place the date line's end; TopY and the axis-0 entries place the price curve's
        /// end.
        /// </summary>
        private int drawVerticalConnectingLine(int n, Color clr, double TopY, double BottomY, double X, string text)
        {
            // Label showing X with two decimals, for example 123.456 becomes "123.46", opaque and
            // placed at the date line's height on axis 1.
            Pesgo1.PeAnnotation.Graph.X[n] = X;
            Pesgo1.PeAnnotation.Graph.Y[n] = BottomY;
            Pesgo1.PeAnnotation.Graph.Type[n] = (int)AnnotationGraphType.FloatingPointText;
            Pesgo1.PeAnnotation.Graph.Color[n] = Color.FromArgb(255, clr);
            Pesgo1.PeAnnotation.Graph.Text[n] = X.ToString("0.00");
            Pesgo1.PeAnnotation.Graph.Axis[n] = 1;
            Pesgo1.PeAnnotation.Graph.HotSpot[n++] = AnnotationHotSpot.LowerLeft;
            
            // Box and arrow line at the same X, running from the date line up to axis 1's
            // ManualMaxY.
            Pesgo1.PeAnnotation.Graph.X[n] = X;
            Pesgo1.PeAnnotation.Graph.Y[n] = BottomY;
            Pesgo1.PeAnnotation.Graph.Type[n] = (int)AnnotationGraphType.SolidBox;
            Pesgo1.PeAnnotation.Graph.Color[n] = Color.FromArgb(DefaultDateLineAlpha, clr);
            Pesgo1.PeAnnotation.Graph.Axis[n] = 1;
            Pesgo1.PeAnnotation.Graph.HotSpot[n++] = AnnotationHotSpot.LowerLeft;
            
            Pesgo1.PeAnnotation.Graph.X[n] = X;
            Pesgo1.PeAnnotation.Graph.Y[n] = getYTop(1);
            Pesgo1.PeAnnotation.Graph.Type[n] = (int)AnnotationGraphType.LineWithArrowhead;
            Pesgo1.PeAnnotation.Graph.Color[n] = Color.FromArgb(DefaultDateLineAlpha, clr);
            Pesgo1.PeAnnotation.Graph.Axis[n] = 1;
            Pesgo1.PeAnnotation.Graph.HotSpot[n++] = AnnotationHotSpot.LowerLeft;
            
            // Box and arrow line from axis 0's ManualMinY up to TopY on the price curve.
            // getYBottom(0) leaves axis 0 as the working axis.
            Pesgo1.PeAnnotation.Graph.X[n] = X;
            Pesgo1.PeAnnotation.Graph.Y[n] = getYBottom(0);
            Pesgo1.PeAnnotation.Graph.Type[n] = (int)AnnotationGraphType.SolidBox;
            Pesgo1.PeAnnotation.Graph.Color[n] = Color.FromArgb(DefaultDateLineAlpha, clr);
            Pesgo1.PeAnnotation.Graph.Axis[n] = 0;
            Pesgo1.PeAnnotation.Graph.HotSpot[n++] = AnnotationHotSpot.LowerLeft;
            
            Pesgo1.PeAnnotation.Graph.X[n] = X;
            Pesgo1.PeAnnotation.Graph.Y[n] = TopY;
            Pesgo1.PeAnnotation.Graph.Type[n] = (int)AnnotationGraphType.LineWithArrowhead;
            Pesgo1.PeAnnotation.Graph.Color[n] = Color.FromArgb(DefaultDateLineAlpha, clr);
            Pesgo1.PeAnnotation.Graph.Axis[n] = 0;
            Pesgo1.PeAnnotation.Graph.HotSpot[n++] = AnnotationHotSpot.LowerLeft;
            
            // An empty, opaque text entry at TopY ends the six-slot group.
            Pesgo1.PeAnnotation.Graph.X[n] = X;
            Pesgo1.PeAnnotation.Graph.Y[n] = TopY;
            Pesgo1.PeAnnotation.Graph.Type[n] = (int)AnnotationGraphType.FloatingPointText;
            Pesgo1.PeAnnotation.Graph.Color[n] = Color.FromArgb(255, clr);
            Pesgo1.PeAnnotation.Graph.Text[n] = "";
            Pesgo1.PeAnnotation.Graph.Axis[n] = 0;
            Pesgo1.PeAnnotation.Graph.HotSpot[n++] = AnnotationHotSpot.LowerLeft;


            return n;
        }

        private void drawHorizontalDateLine(int n, double lineY, Color color, string text)
        {
            Pesgo1.PeAnnotation.Line.YAxis[n] = lineY;
            // The line is placed against Y axis 1, the cone's days-ahead axis, and drawn behind
            // the data.
            Pesgo1.PeAnnotation.Line.YAxisType[n] = LineAnnotationType.AtMaximum;
            Pesgo1.PeAnnotation.Line.YAxisColor[n] = color;
            Pesgo1.PeAnnotation.Line.YAxisText[n] = text;
            Pesgo1.PeAnnotation.Line.YAxisInFront[n] = AnnotationInFront.Behind;
            Pesgo1.PeAnnotation.Line.YAxisAxis[n] = 1;
        }

        /// <summary>
        /// Clears a horizontal line by overwriting its Y with Double.MinValue.
        /// </summary>
        private void removeHorizontalDateLine(int n)
        {
            Pesgo1.PeAnnotation.Line.YAxis[n] = Double.MinValue;
        }

        /// <summary>
        /// Clears the six slots used by one drawVerticalConnectingLine call by setting each X to
        /// Double.MinValue, and returns n + 6 so that calls can be chained.
        /// </summary>
        private int removeVerticalConnectingLine(int n)
        {
            Pesgo1.PeAnnotation.Graph.X[n++] = Double.MinValue;
            Pesgo1.PeAnnotation.Graph.X[n++] = Double.MinValue;
            Pesgo1.PeAnnotation.Graph.X[n++] = Double.MinValue;
            Pesgo1.PeAnnotation.Graph.X[n++] = Double.MinValue;
            Pesgo1.PeAnnotation.Graph.X[n++] = Double.MinValue;
            Pesgo1.PeAnnotation.Graph.X[n++] = Double.MinValue;

            return n;
        }

        /// <summary>
        /// Side effect: both helpers leave yAxis as the working axis, which decides the axis that
        /// later PeGrid settings apply to.
        /// </summary>
        private double getYBottom(int yAxis)
        {
            Pesgo1.PeGrid.WorkingAxis = yAxis;
            return Pesgo1.PeGrid.Configure.ManualMinY;
        }

        private double getYTop(int yAxis)
        {
            Pesgo1.PeGrid.WorkingAxis = yAxis;
            return Pesgo1.PeGrid.Configure.ManualMaxY;
        }

        #endregion
    }
}
