// Stand-in for the maker's plug-in interfaces: the analyzer window that the host drives, and a bar chart's data source.
using System;

namespace AnalyzerInterface
{
    /// <summary>What the host platform calls on the analyzer plug-in.</summary>
    public interface IGraphAnalyzer
    {
        /// <summary>Shows the window (owned by hWndParent when not zero); sPath is the program folder.</summary>
        int Show(IntPtr hWndParent, string sPath);
        void Close();
        /// <summary>The host's symbol-link groups ("name-r,g,b-type" entries separated by ';').</summary>
        void SetGroups(string sGroups);
        /// <summary>A symbol sent to a link group.</summary>
        void OnSymbolContextChange(string sGroup, string sSymbol);
    }

    /// <summary>Price bars of one symbol for a bar chart.</summary>
    public interface IBarChartProvider
    {
        /// <summary>Seconds per bar.</summary>
        int ChartResolutionSeconds { get; set; }
        void SubscribeBars(string symbol);
        void UnSubscribeBars();
    }
}
