using DevExpress.XtraBars.Docking;

namespace PTAnalyzer.Controls
{
    /// <summary>
    /// The main window's dock manager: the Options, Analysis, Manage, Search, Settings and Trade
    /// panels are CustomDockPanels docked by it.
    /// </summary>
    public class CustomDockManager : DockManager
    {
    }

    /// <summary>
    /// A dock panel of the main window.
    /// </summary>
    public class CustomDockPanel : DockPanel
    {
    }
}
