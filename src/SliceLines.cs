/*
 * Keeps slice lines in a dictionary keyed by a plot index whose keys are kept contiguous on
 * removal: deleting a line moves every higher key down by one and renumbers that line's PlotId.
 * The indexer returns null for an absent key, while GetLeftRightSliceLines and UpdateLinePosition
 * throw on one. Neighbour and leftmost queries order lines by XPos, not by key.
 */
using System.Collections.Generic;
using System.Linq;
using PTAControls;

namespace PTAnalyzer
{
    public class SliceLines : IEnumerable<KeyValuePair<int, SliceLine>>
    {
        private Dictionary<int, SliceLine> sliceLines;

        public SliceLines()
        {
            sliceLines = new Dictionary<int, SliceLine>();
        }

        public SliceLine this[int plotId]
        {
            get { return (sliceLines.ContainsKey(plotId) ? sliceLines[plotId] : null); }
        }

        public int Count
        {
            get { return sliceLines.Count; }
        }

        public void AddLine(int index, int plotId, double price, double daysTillExpiry, double xPos)
        {
            // Lines added this way get a historical volatility of zero.
            AddLine(index, new SliceLine(price, xPos, daysTillExpiry, plotId, 0));
        }

        public void AddLine(int index, SliceLine sliceLine)
        {
            // For an index already in use, the stored line keeps its other values and takes only
            // the new XPos, and the passed line is discarded.
            SliceLine line = this[index];

            if (line != null)
            {
                line.XPos = sliceLine.XPos;
                return;
            }

            sliceLines.Add(index, sliceLine);
        }

        public void RemoveLine(int index)
        {
            if (sliceLines.ContainsKey(index))
            {
                sliceLines.Remove(index);

                // ToArray snapshots the entries before the dictionary is changed, and ascending
                // order frees each target key before it is reused, e.g. keys 0,1,2,3 with 1
                // removed: 2 moves to 1, then 3 moves to 2.
                var linesToModify = sliceLines.Where(x => x.Key > index).ToArray().OrderBy(x => x.Key);
                foreach (var lineToModify in linesToModify)
                {
                    sliceLines.Remove(lineToModify.Key);
                    lineToModify.Value.PlotId = lineToModify.Key - 1;
                    AddLine(lineToModify.Key - 1, lineToModify.Value);
                }
            }
        }

        public void Clear()
        {
            sliceLines.Clear();
        }

        public SliceLine GetLeftMost()
        {
            // Returns null when empty; lines with equal XPos keep their dictionary order, since
            // OrderBy is stable.
            return (from x in sliceLines.ToArray().OrderBy(x => x.Value.XPos) select x.Value).FirstOrDefault();
        }

        public void GetLeftRightSliceLines(int plotId, out SliceLine left, out SliceLine right)
        {
            // Unused apart from throwing KeyNotFoundException when plotId is absent.
            var sliceLine = sliceLines[plotId];

            left = null;
            right = null;

            var orderedLines = sliceLines.OrderBy(x => x.Value.XPos).ToArray();

            for (int iCpt = 0; iCpt < orderedLines.Length; iCpt++)
            {
                if (orderedLines[iCpt].Key == plotId)
                {
                    if (iCpt > 0)
                    {
                        left = orderedLines[iCpt - 1].Value;
                    }

                    // The rightmost line has no right neighbour, and the leftmost one has no left
                    // neighbour.
                    if (iCpt >= (orderedLines.Length - 1))
                    {
                        break;
                    }

                    right = orderedLines[iCpt + 1].Value;
                    break;
                }
            }
        }

        public bool GetHasMultiplePlots()
        {
            if (sliceLines.Count == 0)
                return false;

            // Compares PlotId values, not keys: true once any line's PlotId differs from the first
            // one's.
            int plot = sliceLines.Values.First().PlotId;
            return sliceLines.Values.Any(x => x.PlotId != plot);
        }

        public void UpdateLinePosition(int plotId, double pX)
        {
            // Throws KeyNotFoundException for an unknown plotId.
            sliceLines[plotId].XPos = pX;
        }

        public IEnumerator<KeyValuePair<int, SliceLine>> GetEnumerator()
        {
            return sliceLines.GetEnumerator();
        }

        #region IEnumerable Members

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        #endregion
    }
}
