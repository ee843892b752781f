/*
 * Carries the date of a clicked legend row to RowClicked handlers; it is fixed at construction and
 * read back through ExpDate.
 */
using System;

namespace PTAnalyzer.CustomLegend
{
    public class LegendClickedEventArgs : EventArgs
    {
        private DateTime dateTime;
        public LegendClickedEventArgs(DateTime dt) 
        {
            dateTime = dt;
        }

        public DateTime ExpDate
        {
            get
            {
                return dateTime;
            }
        }
    }
}
