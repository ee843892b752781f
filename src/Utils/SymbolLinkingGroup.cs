/*
 * Holds a group's name, color and integer type, with no behavior.
 */
using System.Drawing;

namespace PTAnalyzer.Utils
{
    class SymbolLinkingGroup
    {
        public string GroupName { get; set; }
        public Color GroupColor { get; set; }
        public int GroupType { get; set; }
    }
}
