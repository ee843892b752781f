// Stand-in for the maker's plug-in interface: the analyzer window that the host drives.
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
}
