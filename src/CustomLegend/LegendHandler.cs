/*
 * Replaces a ProEssentials graph's own legend with two custom legend controls placed on the graph:
 * a GraphLegend at the top left and a ConeLegend placed lower. The constructor hides the built-in
 * legend, hooks the graph's resize events so both legends are repositioned, and creates both
 * legends hidden and sharing one settings data set. Callers address a legend by LegendType:
 * UpdateRow, Show and Hide route to the matching control, while AdjustRows and UpdateAllRowColors
 * reach only the top legend. Row clicks from either legend are passed on through this class's
 * RowClicked event.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Gigasoft.ProEssentials;
using PTAControls.Controls.SettingsControl;

namespace PTAnalyzer.CustomLegend
{
    public class LegendHandler
    {
        GraphLegend topLegend;         //LegendType.Graph
        ConeLegend bottomLegend;       //LegendType.Cone
        Gigasoft.ProEssentials.Pesgo graph;
        /// <summary>
        /// Horizontal offset from the graph area's left edge, also reused as the vertical gap below
        /// the axis maximum for the bottom legend.
        /// </summary>
        const int LEFT_MARGIN = 10;
        SettingsDataSet settings;

        public event RowClickedHandler RowClicked;

        public LegendHandler(Pesgo grph, SettingsDataSet ds)
        {
            settings = ds;
            graph = grph;
            // The built-in legend is turned off so only the custom legends are drawn.
            graph.PeLegend.Show = false;
            graph.Resize += graph_Resize;
            graph.SizeChanged += graph_SizeChanged;
            InitLegends();
        }

        private void BottomLegend_VisibleChanged(object sender, EventArgs e)
        {
            // Repositions only when the legend turns visible; hiding it does nothing here.
            if (bottomLegend.Visible)
            {
                PositionBottom();
            }
        }

        private void graph_SizeChanged(object sender, EventArgs e)
        {
            PositionLegends();
        }

        private void graph_Resize(object sender, EventArgs e)
        {
            PositionLegends();
        }

        public Pesgo Graph 
        {
            get 
            {
                return graph;
            }
        }

        private void InitLegends()
        {
            // Both legends start hidden until Show is called, and each gets the same settings data
            // set so they read the same values.
            topLegend = new GraphLegend();
            bottomLegend = new ConeLegend();
            graph.Controls.Add(topLegend);
            graph.Controls.Add(bottomLegend);
            topLegend.RowClicked += topLegend_RowClicked;
            bottomLegend.RowClicked += bottomLegend_RowClicked;
            bottomLegend.VisibleChanged += BottomLegend_VisibleChanged;
            topLegend.SettingsDS = settings;
            bottomLegend.SettingsDS = settings;
            topLegend.Visible = false;
            bottomLegend.Visible = false;
        }

        /// <summary>
        /// Bubble up the event to the listeners of this legend handler
        /// </summary>
        private void bottomLegend_RowClicked(LegendClickedEventArgs e)
        {
            // The null check skips raising the event when nothing has subscribed.
            if (RowClicked != null)
            {
                RowClicked.Invoke(e);
            }
        }

        private void topLegend_RowClicked(LegendClickedEventArgs e)
        {
            if (RowClicked != null)
            {
                RowClicked.Invoke(e);
            }
        }

        public void PositionLegends()
        {
            PositionLegend(GraphLegend.LegendType.Graph);
            PositionLegend(GraphLegend.LegendType.Cone);
        }

        public void PositionLegend(GraphLegend.LegendType type)
        {
            switch (type)
            {
                case (GraphLegend.LegendType.Graph):
                    PositionTop();
                    break;
                case (GraphLegend.LegendType.Cone):
                    PositionBottom();
                    break;
            }
        }

        public void PositionBottom()
        {
            // GetRectGraph gives the plotting area; the legend starts 50 px below its top and 10
            // px in from its left, then AdjustTopOfBottomLegendIfNeeded replaces that Top.
            Rectangle rect = graph.PeFunction.GetRectGraph();
            bottomLegend.Top = rect.Y + 50;
            bottomLegend.Left = rect.Left + LEFT_MARGIN;
            // Anchoring top and left keeps the offset from the graph's top-left corner between
            // repositions.
            bottomLegend.Anchor = (AnchorStyles.Top | AnchorStyles.Left);
            AdjustTopOfBottomLegendIfNeeded();
        }

        /// <summary>
        /// Position at top left of graph
        /// </summary>
        private void PositionTop()
        {
            Rectangle rect = graph.PeFunction.GetRectGraph();
            topLegend.Top = rect.Y + 50;
            topLegend.Left = rect.Left + LEFT_MARGIN;
            topLegend.Anchor = (AnchorStyles.Top | AnchorStyles.Left);
        }

        private void AdjustTopOfBottomLegendIfNeeded()
        {
            // Saves the working axis and switches to axis 1 so ManualMaxY and the conversion refer
            // to that axis, then restores the saved axis afterwards so later code still sees the
            // axis it had set.
            int workingAxis = Graph.PeGrid.WorkingAxis;
            Graph.PeGrid.WorkingAxis = 1;
            int axis = 1, pixelX = 0, pixelY = 0;
            double graphX = 0;
            double fUpper = Graph.PeGrid.Configure.ManualMaxY;
            Graph.PeFunction.ConvPixelToGraph(ref axis, ref pixelX, ref pixelY, ref graphX, ref fUpper, false, false, true);
            // The legend sits LEFT_MARGIN (10) px below the pixelY returned for axis 1's ManualMaxY.
            // For example, pixelY 120 gives Top 130.
            bottomLegend.Top = pixelY + LEFT_MARGIN;
            if (Graph.PeGrid.WorkingAxis != workingAxis)
            {
                Graph.PeGrid.WorkingAxis = workingAxis;
            }
        }

        internal void UpdateRow(GraphLegend.LegendType legendType, int set, Color color, string labelString, DateTime dt)
        {
            switch (legendType)
            {
                // Any type other than Graph goes to the bottom legend, whose UpdateRow call here
                // takes no date, so dt is dropped for it.
                case (GraphLegend.LegendType.Graph):
                    topLegend.UpdateRow(set, color, labelString, dt);
                    break;
                default:
                    bottomLegend.UpdateRow(set, color, labelString);
                    break;
            }
        }

        internal void UpdateRow(GraphLegend.LegendType legendType, int set, Color color, string labelString)
        {
            // The short form passes DateTime.MinValue as the date.
            UpdateRow(legendType, set, color, labelString, DateTime.MinValue);
        }

        internal void Show(GraphLegend.LegendType legendType)
        {
            switch (legendType)
            {
                case (GraphLegend.LegendType.Graph):
                    // Show and Hide act only when visibility would change, so repeated calls do no
                    // work.
                    if (!topLegend.Visible)
                    {
                        topLegend.Show();
                    }
                    break;
                case (GraphLegend.LegendType.Cone):
                    if (!bottomLegend.Visible)
                    {
                        // The legend is positioned before showing so it appears in place; showing
                        // also raises VisibleChanged, which positions it once more.
                        PositionBottom();
                        bottomLegend.Show();
                    }
                    break;
            }
        }

        internal void Hide(GraphLegend.LegendType legendType)
        {
            switch (legendType)
            {
                case (GraphLegend.LegendType.Graph):
                    if (topLegend.Visible)
                    {
                        topLegend.Hide();
                    }
                    break;
                case (GraphLegend.LegendType.Cone):
                    if (bottomLegend.Visible)
                    {
                        bottomLegend.Hide();
                    }
                    break;
            }
        }

        internal void Hide()
        {
            // Hides both legends without checking their current state.
            topLegend.Hide();
            bottomLegend.Hide();
        }

        internal void AdjustToSkin(Color backColor, Color foreColor)
        {
            topLegend.ApplySkin(backColor, foreColor);
            bottomLegend.ApplySkin(backColor, foreColor);
        }

        internal void AdjustRows()
        {
            // Only the top legend follows the plot count in settings.
            topLegend.AdjustRows();
        }

        /// <summary>
        /// When typing colors we want to update the colors right away, before an analysis rerun
        /// </summary>
        public void UpdateAllRowColors()
        {
            topLegend.UpdateAllRowColors();
        }

        /// <summary>
        /// Holds the controls and date for one row of a GraphLegend; the label, line panel and row
        /// number are fixed at construction, while UpdateRow can replace the date.
        /// </summary>
        public class LegendRow
        {
            Label label;
            DateTime dateTime;
            Panel panel;
            int rowNum;

            public LegendRow(int row, Label lbl, Panel panl, DateTime dt)
            {
                rowNum = row;
                dateTime = dt;
                label = lbl;
                panel = panl;
            }

            public Label Label
            {
                get { return label; }
            }

            public Panel Panel
            {
                get { return panel; }
            }

            public DateTime DateTime
            {
                get { return dateTime; }
                set { dateTime = value; }
            }

            public int RowNum
            {
                get { return rowNum; }
            }
        }
    }
}
