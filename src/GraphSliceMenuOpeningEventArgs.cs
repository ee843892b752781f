/*
 * Event data for opening a slice context menu: it carries the menu items and the slice index, both
 * set once by the constructor and exposed read-only.
 */
using System;
using System.Windows.Forms;

namespace PTAnalyzer
{
    public class GraphSliceMenuOpeningEventArgs : EventArgs
    {
        ToolStripItem[] items;
        int sliceIndex;

        /// <summary>
        /// When no slice is given, sliceIdx defaults to -1.
        /// </summary>
        public GraphSliceMenuOpeningEventArgs(ToolStripItem[] menuItems, int sliceIdx = -1)
        {
            items = menuItems;
            sliceIndex = sliceIdx;
        }

        public ToolStripItem[] MenuItems
        {
            get { return items; }
        }

        public int SliceIndex
        {
            get { return sliceIndex; }
        }
    } //end GraphSliceMenuOpeningEventArgs
}
