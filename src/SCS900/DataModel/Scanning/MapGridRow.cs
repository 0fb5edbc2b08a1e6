/*
 * Tracks one row of a fixed number of cells and records five independent cell states (filled,
 * selected, disabled, disqualified, out of boundary) as lists of inclusive start-to-end runs
 * instead of one flag per cell. Every public setter goes through one pair of private helpers: Fill
 * adds a cell to a run list and Unfill removes it. A per-state counter changes only when the
 * helper reports that the list really changed. Each run list is kept sorted by start, and touching
 * runs are merged, so adding or removing a cell extends, shrinks, splits or joins runs.
 */
using System.Collections.Generic;

namespace Brimeto.SCS900.DataModel.Scanning
{
    public class MapGridRow
    {
        /// <summary>
        /// Valid positions are 0 to lSize - 1, and every helper rejects anything outside that
        /// range; with lSize zero or less no position is valid.
        /// </summary>
        public MapGridRow(int lSize)
        {
            m_lSize = lSize;
        }

        /// <summary>
        /// Adds one cell to a sorted run list and returns true only if the cell was newly covered;
        /// returns false for an out-of-range cell or one already inside a run.
        /// </summary>
        private bool Fill(int lPos, List<MapGridRowSection> rowSections)
        {
            bool blInSections = false;
            int i = 0;
            // These hold the indices of a run that ends just before lPos and a run that starts
            // just after it, with -1 meaning none was found.
            int lLatestPreceding = -1;
            int lEarliestFollowing = -1;
            if (lPos < 0 || lPos >= m_lSize)
                return false;
            //scan through all of the row sections and check if the point is inside.
            //a section that starts right after the point or ends right before it
            //is extended to cover the point.
            for (i = 0; i < rowSections.Count; i++)
            {
                // Runs next to lPos are grown in place during the scan. So when only one neighbour
                // exists, the cell is already covered after the loop and the list needs no further
                // change.
                if (lPos == rowSections[i].start - 1)
                {
                    rowSections[i].start = lPos;
                    lEarliestFollowing = i;
                }
                else if (lPos == rowSections[i].end + 1)
                {
                    rowSections[i].end = lPos;
                    lLatestPreceding = i;
                }
                else if (lPos >= rowSections[i].start && lPos <= rowSections[i].end)
                {
                    blInSections = true;
                    break;
                }
            }
            //exit if already in a section.
            if (blInSections == true)
                return false;
            // With no neighbour, a one-cell run goes before the first run that starts after lPos,
            // which keeps the list sorted; e.g. with runs [2,4] and [8,9], filling 6 inserts [6,6]
            // at index 1.
            if (lLatestPreceding == -1 && lEarliestFollowing == -1)
            {
                int j = 0;
                MapGridRowSection newRowSection = new MapGridRowSection();
                newRowSection.start = lPos;
                newRowSection.end = lPos;
                for (j = 0; j < rowSections.Count; j++)
                {
                    if (newRowSection.start < rowSections[j].start)
                        break;
                }
                rowSections.Insert(j, newRowSection);
            }
            else if (lLatestPreceding != -1 && lEarliestFollowing != -1)
            {
                //merge the preceding and the following sections together.
                MapGridRowSection mergedRowSection = new MapGridRowSection();
                // Both neighbours were already stretched to include lPos, so they meet at that
                // cell; e.g. with runs [2,4] and [6,8], filling 5 makes them [2,5] and [5,8], and
                // the merged run is [2,8].
                mergedRowSection.start = rowSections[lLatestPreceding].start;
                mergedRowSection.end = rowSections[lEarliestFollowing].end;
                int lInsertPos = lLatestPreceding;
                // The higher index is removed first so the lower index still points at the right
                // run. The merged run goes back at the lower index, which keeps the order by
                // start.
                if (lLatestPreceding < lEarliestFollowing)
                {
                    rowSections.RemoveAt(lEarliestFollowing);
                    rowSections.RemoveAt(lLatestPreceding);
                }
                else if (lLatestPreceding > lEarliestFollowing)
                {
                    lInsertPos = lEarliestFollowing;
                    rowSections.RemoveAt(lLatestPreceding);
                    rowSections.RemoveAt(lEarliestFollowing);
                }
                else
                {
                    rowSections.RemoveAt(lLatestPreceding);
                }
                rowSections.Insert(lInsertPos, mergedRowSection);
            }
            return true;
        }

        /// <summary>
        /// fill the grid cells from lStartPos to lEndPos.
        /// </summary>
        /// <returns>number of newly filled grid cells.</returns>
        private int Fill(int lStartPos, int lEndPos, List<MapGridRowSection> rowSections)
        {
            int lFilled = 0;
            int n = lStartPos;

            // An inverted or out-of-range span fills nothing, because the whole span must lie
            // inside the row.
            if (lStartPos > lEndPos || lStartPos < 0 || lEndPos >= m_lSize)
                return 0;

            while (n <= lEndPos)
            {
                // For an empty list the whole span becomes one run and every cell counts as new;
                // after the first pass the list is never empty again.
                if (rowSections.Count == 0)
                {
                    MapGridRowSection oMapGridRowSection = new MapGridRowSection();
                    oMapGridRowSection.start = lStartPos;
                    oMapGridRowSection.end = lEndPos;
                    rowSections.Add(oMapGridRowSection);
                    lFilled = lEndPos - lStartPos + 1;
                    break;
                }
                // Otherwise cells are added one at a time and only newly covered ones are counted;
                // e.g. with run [3,5], filling 1 to 6 adds 1, 2 and 6, joins them into [1,6] and
                // returns 3.
                if (Fill(n, rowSections) == true)
                    lFilled++;
                n++;
            }

            return lFilled;
        }

        /// <summary>
        /// unfill an grid cell of grid row.
        /// </summary>
        /// <returns>true if successfully unfilled.</returns>
        private bool Unfill(int lPos, List<MapGridRowSection> rowSections)
        {
            int lNeedUnfillPos = -1;
            int i = 0;
            if (lPos < 0 || lPos >= m_lSize)
                return false;
            //check if the grid need to be unfilled, if it is true
            //the code below will find out the pos of corresponding in array. and
            //remove it or update start and end.
            for (i = 0; i < rowSections.Count; i++)
            {
                // Only the first run that contains lPos is changed, which is enough as long as
                // runs do not overlap.
                if (lPos < rowSections[i].start || lPos > rowSections[i].end)
                    continue;
                else
                {
                    lNeedUnfillPos = i;
                    break;
                }
            }

            if (lNeedUnfillPos == -1)
                return false;//did not find in fill position.

            // Each case below drops only lPos and leaves the run's other cells covered.
            if (rowSections[lNeedUnfillPos].start == rowSections[lNeedUnfillPos].end)
            { //only a unit inside of these range. remove it!
                rowSections.RemoveAt(lNeedUnfillPos);
            }
            else if (rowSections[lNeedUnfillPos].start == lPos)
            {//if it is the start, update the start
                rowSections[lNeedUnfillPos].start++;
            }
            else if (rowSections[lNeedUnfillPos].end == lPos)
            {//if it is the end, update the end
                rowSections[lNeedUnfillPos].end--;
            }
            else
            {//it is in the middle, split it into to sepearted rows.
                // To split, the left part becomes a new run inserted before the original, and the
                // original keeps [lPos+1, end]; e.g. removing 5 from [2,8] gives [2,4] and then
                // [6,8].
                MapGridRowSection oNewAddedRowSection = new MapGridRowSection();
                oNewAddedRowSection.start = rowSections[lNeedUnfillPos].start;
                oNewAddedRowSection.end = lPos - 1;
                //update the original one.
                rowSections[lNeedUnfillPos].start = lPos + 1;
                rowSections.Insert(lNeedUnfillPos, oNewAddedRowSection);
            }
            return true;//successfully unfill.
        }

        /// <summary>
        /// if a position is grid row.
        /// </summary>
        private bool IsFill(int lPos, List<MapGridRowSection> rowSections)
        {
            int i = 0;
            if (lPos < 0 || lPos >= m_lSize)
                return false;
            //scan throught to see if the position is fill.
            for (i = 0; i < rowSections.Count; i++)
            {
                // This is a linear scan, and a cell counts as covered when start <= lPos <= end,
                // with both ends inclusive.
                if (lPos >= rowSections[i].start && lPos <= rowSections[i].end)
                {
                    return true;
                }
            }

            return false;
        }

        public int GetSize()
        {
            return m_lSize;
        }

        /// <summary>
        /// The counter goes up only when Fill reports a newly covered cell, so filling the same
        /// cell twice leaves the count unchanged.
        /// </summary>
        public bool FillGrid(int lPos)
        {
            if (Fill(lPos, m_filledRowSections) == false)
                return false;
            m_lFilledGridSize++;
            return true;
        }

        /// <summary>
        /// The counter goes down only when Unfill actually removed the cell from a run.
        /// </summary>
        public bool UnfillGrid(int lPos)
        {
            if (Unfill(lPos, m_filledRowSections) == false)
                return false;
            m_lFilledGridSize--;
            return true;
        }

        public bool IsGridFilled(int lPos)
        {
            return IsFill(lPos, m_filledRowSections);
        }

        public int GetFilledGridSize()
        {
            return m_lFilledGridSize;
        }

        /// <summary>
        /// This returns the live list object, not a copy, so changing it directly bypasses the
        /// matching counter.
        /// </summary>
        public List<MapGridRowSection> GetFilledSections()
        {
            return m_filledRowSections;
        }

        public bool SelectGrid(int lPos)
        {
            if (Fill(lPos, m_selectedRowSections) == false)
                return false;
            m_lSelectedGridSize++;
            return true;
        }

        public bool UnselectGrid(int lPos)
        {
            if (Unfill(lPos, m_selectedRowSections) == false)
                return false;
            m_lSelectedGridSize--;
            return true;
        }

        /// <summary>
        /// The runs are cleared and the counter reset together so they stay in step.
        /// </summary>
        public void UnselectAllGrids()
        {
            m_selectedRowSections.Clear();
            m_lSelectedGridSize = 0;
        }

        public bool IsGridSelected(int lPos)
        {
            return IsFill(lPos, m_selectedRowSections);
        }

        public int GetSelectedGridSize()
        {
            return m_lSelectedGridSize;
        }

        public List<MapGridRowSection> GetSelectedSections()
        {
            return m_selectedRowSections;
        }

        /// <summary>
        /// Disabled cells are the ones stored in the run list, so enabling removes a cell from it
        /// and disabling adds it.
        /// </summary>
        public bool EnableGrid(int lPos)
        {
            if (Unfill(lPos, m_disabledRowSections) == false)
                return false;
            m_lDisabledGridSize--;
            return true;
        }

        public bool DisableGrid(int lPos)
        {
            if (Fill(lPos, m_disabledRowSections) == false)
                return false;
            m_lDisabledGridSize++;
            return true;
        }

        /// <summary>
        /// Only cells that were not already disabled are added to the counter, so overlapping calls
        /// do not count a cell twice.
        /// </summary>
        public int DisableGrids(int lStartPos, int lEndPos)
        {
            int lDisabled = Fill(lStartPos, lEndPos, m_disabledRowSections);
            m_lDisabledGridSize += lDisabled;
            return lDisabled;
        }

        public void RemoveAllDisabledGrids()
        {
            m_disabledRowSections.Clear();
            m_lDisabledGridSize = 0;
        }

        public bool IsGridDisabled(int lPos)
        {
            return IsFill(lPos, m_disabledRowSections);
        }

        public int GetDisabledGridSize()
        {
            return m_lDisabledGridSize;
        }

        public List<MapGridRowSection> GetDisabledSections()
        {
            return m_disabledRowSections;
        }

        /// <summary>
        /// Qualifying removes the cell from the disqualified runs, which is the inverse of
        /// DisqualifyGrid.
        /// </summary>
        public bool QualifyGrid(int lPos)
        {
            if (Unfill(lPos, m_disqualifiedRowSections) == false)
                return false;
            m_lDisqualifiedGridSize--;
            return true;
        }

        public bool DisqualifyGrid(int lPos)
        {
            if (Fill(lPos, m_disqualifiedRowSections) == false)
                return false;
            m_lDisqualifiedGridSize++;
            return true;
        }

        public void RemoveAllDisqualifiedGrids()
        {
            m_disqualifiedRowSections.Clear();
            m_lDisqualifiedGridSize = 0;
        }

        public bool IsGridDisqualified(int lPos)
        {
            return IsFill(lPos, m_disqualifiedRowSections);
        }

        public int GetDisqualifiedGridSize()
        {
            return m_lDisqualifiedGridSize;
        }

        public List<MapGridRowSection> GetDisqualifiedSections()
        {
            return m_disqualifiedRowSections;
        }

        /// <summary>
        /// Out-of-boundary cells use the same add and remove helpers as the other states, with
        /// their own runs and counter.
        /// </summary>
        public bool SetGridOutOfBoundary(int lPos)
        {
            if (Fill(lPos, m_outOfBoundaryRowSections) == false)
                return false;
            m_lOutOfBoundaryGridSize++;
            return true;
        }

        public bool UnsetGridOutOfBoundary(int lPos)
        {
            if (Unfill(lPos, m_outOfBoundaryRowSections) == false)
                return false;
            m_lOutOfBoundaryGridSize--;
            return true;
        }

        public void RemoveAllOutOfBoundaryGrids()
        {
            m_outOfBoundaryRowSections.Clear();
            m_lOutOfBoundaryGridSize = 0;
        }

        public bool IsGridOutOfBoundary(int lPos)
        {
            return IsFill(lPos, m_outOfBoundaryRowSections);
        }

        public int GetOutOfBoundaryGridSize()
        {
            return m_lOutOfBoundaryGridSize;
        }

        public List<MapGridRowSection> GetOutOfBoundarySections()
        {
            return m_outOfBoundaryRowSections;
        }

        /// <summary>
        /// This is the number of cells in the row, fixed at construction, so positions run from 0
        /// to m_lSize - 1.
        /// </summary>
        protected int m_lSize;
        /// <summary>
        /// Each counter equals the number of cells covered by the matching run list below, and the
        /// public methods keep the two in step.
        /// </summary>
        protected int m_lFilledGridSize;
        protected int m_lSelectedGridSize;
        protected int m_lDisabledGridSize;
        protected int m_lDisqualifiedGridSize;
        protected int m_lOutOfBoundaryGridSize;

        /// <summary>
        /// Each list holds inclusive runs sorted by start. The five lists are independent, so one
        /// cell can be in several states at once.
        /// </summary>
        protected List<MapGridRowSection> m_filledRowSections = new List<MapGridRowSection>();
        protected List<MapGridRowSection> m_selectedRowSections = new List<MapGridRowSection>();
        protected List<MapGridRowSection> m_disabledRowSections = new List<MapGridRowSection>();
        protected List<MapGridRowSection> m_disqualifiedRowSections = new List<MapGridRowSection>();
        protected List<MapGridRowSection> m_outOfBoundaryRowSections = new List<MapGridRowSection>();
    }
}
