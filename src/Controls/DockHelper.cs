using DevExpress.LookAndFeel;
using DevExpress.XtraBars.Docking;
using PTAControls;

namespace PTAnalyzer.Controls
{
    /// <summary>
    /// Tracks the main window's dock panels and gives them the colours of the active skin.
    /// </summary>
    public class DockHelper
    {
        private readonly DockPanel[] _panels;

        public DockHelper(DockManager dockManager, DockPanel[] panels)
        {
            _panels = panels;
        }

        /// <summary>
        /// Each tracked panel takes the grid row colours of the active skin.
        /// </summary>
        public void SkinChange()
        {
            foreach (DockPanel panel in _panels)
            {
                panel.Appearance.BackColor = SkinsHelper.GetGridRowBackColor(UserLookAndFeel.Default);
                panel.Appearance.ForeColor = SkinsHelper.GetGridRowForeColor(UserLookAndFeel.Default);
            }
        }
    }
}
