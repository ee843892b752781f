// Stand-in for the chart library's 3D graph: keeps every value and the data set through Api.PEvsetW, and draws only its title.
using System.Drawing;
using Gigasoft.ProEssentials.Enums;
using Gigasoft.ProEssentials.EventArg;

namespace Gigasoft.ProEssentials
{
    public class Pe3do : PeChartBase
    {
        public delegate void CustomGridNumberEventHandler(object sender, CustomGridNumberEventArgs e);

        /// <summary>Asks for the text of an axis grid number. Nothing is drawn on the axes here, so it is never raised.</summary>
        public event CustomGridNumberEventHandler PeCustomGridNumber;

        public PlotItems<ThreeDGraphPlottingMethod> PePlot { get; private set; }

        internal override void ResetItems()
        {
            PePlot = new PlotItems<ThreeDGraphPlottingMethod>();
            base.ResetItems();
        }

        internal override void PaintChart(Graphics g, Size size)
        {
            PaintBackgroundAndTitles(g, size);
        }
    }
}
