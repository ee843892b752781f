using System.Linq;
using DevExpress.XtraBars.Docking;
using OrderEntryControls;

namespace PTAnalyzer.Controls
{
    /// <summary>
    /// The auto-hidden Trade panel. It holds the order bar and fits its height to the order's legs.
    /// </summary>
    public class PanelOrderEntry : CustomDockPanel
    {
        /// <summary>
        /// The order bar in the panel's container.
        /// </summary>
        public SpreadOrderControl OrderControl
        {
            get { return Controls.OfType<ControlContainer>().SelectMany(c => c.Controls.OfType<SpreadOrderControl>()).FirstOrDefault(); }
        }

        /// <summary>
        /// Back to the designer's height.
        /// </summary>
        public void SetDefaultHeight()
        {
            Height = OriginalSize.Height;
        }

        /// <summary>
        /// Tall enough for the order bar with the legs of its order, never below the default height.
        /// </summary>
        public void SetHeight()
        {
            Height = System.Math.Max(OriginalSize.Height, OrderControl.PreferredHeight + Padding.Vertical);
        }
    }
}
