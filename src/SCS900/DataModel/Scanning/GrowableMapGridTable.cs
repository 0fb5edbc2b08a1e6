using System;
using System.Collections.Generic;
using Brimeto.Notelib;
using System.Drawing;

using Brimeto.SCS900.Framework.Map;

namespace Brimeto.SCS900.DataModel.Scanning
{
    public class GrowableMapGridTable : MapGridTable
    {
        /// <summary>
        /// Use this member to manage the disabling of grids to prioritize the enabling of these same
        /// grids. The first pass of the grids area is completed once the system travels to the end of
        /// the map and thus, all of the disabled grids should be enabled.
        /// </summary>
        protected bool m_bFirstPassFinished;

        /// <summary>
        /// Set once a qualified grid has been filled.
        /// </summary>
        protected bool m_bFirstQualifiedGridHit;

        public GrowableMapGridTable()
        {
        }

        /// <summary>
        /// Sets the flag true when the first pass of the grids is complete.
        /// </summary>
        public override void SetFirstPassFinished()
        {
            m_bFirstPassFinished = true;
        }

        public override bool BuildTable(LocationRect boundaryPoints, NLLocation observerLoc, 
            double dHDInterval, double dVDInterval)
        {
            bool bResult = base.BuildTable(boundaryPoints, observerLoc, dHDInterval, dVDInterval);
           
            // Row 0 is skipped, so only the first row is open when scanning starts and every other
            // row waits to be opened by a measurement or by reaching the end of the row above.
            for (int row=1; row < GetRowNum(); row++)
            {
                DisableGrids(0, GetColNum() - 1, row);
            }
            // If the flag is true, the first state of the map grids has been achieved. Use this state
            // from this point forward, unless the user chooses to rebuild.
            m_bFirstPassFinished = false;
            m_bFirstQualifiedGridHit = false;
            return bResult;
        }

        /// <summary>
        /// Gets the next position; starts again from the beginning when the end is reached while grids are disabled.
        /// </summary>
        public override int GetNextPos(int lCurrentPos)
        {
            // Locking on this instance keeps position lookups from overlapping fills and drawing,
            // which lock the same object.
            lock (this)
            {
                int lPos = base.GetNextPos(lCurrentPos);

                // if already at the end of the table and there are still disabled grids
                if (!m_bSelectedGridsEnabled && lPos == -1)
                {
                    // then start from beginning
                    lPos = base.GetNextPos(-1);
                }

                return lPos;
            }
        }

        public override int GetRemainingGrids(int lCurrentPos)
        {
            lock (this)
            {
                int lTotalUndesiredGrids = 0;
                int lRemainingGrids;

                // Without disabled grids, or with selected grids on, no restart happens and the
                // base count applies.
                if (m_bSelectedGridsEnabled || GetTotalDisabledGrids() == 0)
                {
                    lRemainingGrids = base.GetRemainingGrids(lCurrentPos);
                }
                else
                {
                    int lCurrentRow = GetRowPos(lCurrentPos);

                    for (int lIndex = 0; lIndex <= lCurrentRow; lIndex++)
                    {
                        lTotalUndesiredGrids += m_gridRows[lIndex].GetDisabledGridSize();
                    }

                    // Each row up to and including the current one adds its disabled count back,
                    // since disabled grids still ahead in those rows will be reached again on a
                    // later pass. Example: 100 grids, position 30 in row 2, rows 0 to 2 holding 5
                    // disabled grids, gives 100 - 30 + 5 = 75.
                    lRemainingGrids = GetTotalGrids() - lCurrentPos + lTotalUndesiredGrids;
                }

                return lRemainingGrids;
            }
        }

        public override bool FillGrid(int lPos, object pGridData, bool bQualified)
        {
            // The base fill happens before enabling, so the new grid already counts as filled when
            // its neighbours are checked.
            lock (this)
            {
                bool gridFilled = base.FillGrid(lPos, pGridData, bQualified);
                
                //This following code is only necessary when the scanning need to have enabled, disabled and selected grids.
                if (m_bSelectedGridsEnabled == false)
                {
                    int lCurrRow = GetRowPos(lPos);
                    int lCurrCol = GetColPos(lPos);

                    //If the grid is qualified, then we will enable the disabled surrounding grids
                    if (bQualified)
                    {
                        // From here on the next row is no longer opened at the end of each row;
                        // growth follows only the cells around accepted grids.
                        m_bFirstQualifiedGridHit = true;
                        //Enable the surrounding EightGrids from the current cell
                        int lLeft = Math.Max(lCurrCol - 1, 0);
                        int lRight = Math.Min(lCurrCol + 1, GetColNum()  - 1);
                        int lTop = Math.Max(lCurrRow  - 1, 0);
                        int lBottom = Math.Min(lCurrRow + 1, GetRowNum() - 1);

                        for (int nRow = lTop; nRow <= lBottom; nRow++)
                        {
                            for (int nCol = lLeft; nCol <= lRight; nCol++)
                            {
                                int lPosition = GetPos(nRow, nCol);
                                // The grid just filled is skipped, and neighbours already filled
                                // are left as they are.
                                if (IsPosValid(lPosition) && lPosition != lPos)
                                {
                                    if (IsGridFilled(lPosition) == false)
                                    {
                                        if (IsGridDisabled(lPosition))
                                        {
                                            EnableGrid(lPosition);
                                        }
                                    }
                                }
                            }
                        }
                    }
                    else if (lCurrCol + 1 == GetColNum() && lCurrRow + 1 < GetRowNum())
                    {
                        //Until the first qualified grid is hit, enable the disabled grids of the next row
                        //once the end of the current row is reached.
                        if (m_bFirstQualifiedGridHit == false)
                        {
                            int lRow = lCurrRow + 1;
                            for (int lCol = 0; lCol < GetColNum(); lCol++)
                            {
                                int lPosition = GetPos(lRow, lCol);
                                if (IsPosValid(lPosition))
                                {
                                    if (IsGridFilled(lPosition) == false)
                                    {
                                        if (IsGridDisabled(lPosition))
                                        {
                                            EnableGrid(lPosition);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                return gridFilled;
            }
        }

        public override void SelectGridsByBoundingExtents(NLExtents boundingExtents)
        {
            lock (this)
            {
                int startRow, startColumn, endRow, endColumn;

                // Nothing is selected when the extents give no grid area; otherwise every grid in
                // the inclusive row and column range is added.
                if (GetGridAreaFromExtents(boundingExtents, out startRow, out startColumn, out endRow, out endColumn) == true)
                {
                    for (int i = startRow; i <= endRow; i++)
                    {
                        for (int j = startColumn; j <= endColumn; j++)
                        {
                            AddSelectedGrid(i, j);
                        }//for
                    }//for
                }//if
            }
        }

        public override void EnableSelectedGrids(bool bEnabled)
        {
            lock (this)
            {
                // The base call runs first; afterwards any disabled grid inside a selected section
                // is enabled so the selection can be scanned in full.
                base.EnableSelectedGrids(bEnabled);

                // Nothing is enabled when no grids are selected.
                if (m_lTotalSelectedGrids > 0)
                {
                    for (int i = 0; i < GetRowNum(); i++)
                    {
                        if (m_gridRows[i].GetSelectedGridSize() > 0)
                        {
                            List<MapGridRowSection> selectedSections = m_gridRows[i].GetSelectedSections();

                            for (int j = 0; j < selectedSections.Count; ++j)
                            {
                                for (int nCol = selectedSections[j].start; nCol <= selectedSections[j].end; ++nCol)
                                {
                                    int lPosition = GetPos(i, nCol);

                                    if (IsGridDisabled(lPosition))
                                    {
                                        EnableGrid(lPosition);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Draws the set of grids, including drawing the filled, current position and selected grid sections with the respective colors.
        /// </summary>
        public override void DrawMapGridTable(Graphics g, IGCMapTransformer transformer, NLExtents tempBoundingExtents, 
            Color rgbFilledGridColor, Color rgbCurrentGridColor, Color rgbSelectedGridColor, Color rgbDisqualifiedGridColor, 
            Color rgbDisabledGridColor, Color rgbGridLineColor)
        {
            lock (this)
            {
                Pen gridPen = new Pen(rgbGridLineColor);

                int lHighlightPos = GetHighlightPos();

                int currentRow;
                int currentCol;

                //Determine the current row and column from the highlighted position
                if (IsPosValid(lHighlightPos))
                {
                    currentRow = GetRowPos(lHighlightPos);
                    currentCol = GetColPos(lHighlightPos);
                }
                else
                {
                    currentRow = -1;
                    currentCol = -1;
                }

                long rowCount;

                //If the FirstPassFinished flag has been tripped, then draw the whole table
                if (m_bFirstPassFinished)
                {
                    rowCount = m_gridRows.Count;
                }
                else
                {
                    //Draw only to the row that is now being filled
                    rowCount = currentRow;
                }
                //Draw the disabled sections
                for (int lRow = 0; lRow < rowCount; lRow++)
                {
                    if (m_gridRows[lRow].GetDisabledGridSize() > 0)
                    {
                        List<MapGridRowSection> disabledSections = m_gridRows[lRow].GetDisabledSections();
                        DrawRowSections(g, transformer, lRow, disabledSections, rgbDisabledGridColor, gridPen, false, null);
                    }
                }

                //If the FirstPassFinished flag has not been tripped and the row of the currently filling grid position has disabled grids
                if (m_bFirstPassFinished == false && currentRow >= 0 && m_gridRows[currentRow].GetDisabledGridSize() > 0)
                {
                    // Only columns before the highlighted one are drawn, as the rest of the row
                    // has not been passed yet.
                    for (int currentRowCol = 0; currentRowCol < currentCol; currentRowCol++)
                    {
                        if (IsGridDisabled(currentRow, currentRowCol) == true)
                        {
                            NLExtents gridExents;
                            if (GetGridExtents(GetPos(currentRow, currentRowCol), out gridExents) == true)
                            {
                                Rectangle rect;
                                transformer.ViewToDevice(gridExents, out rect);

                                SolidBrush gridBrush = new SolidBrush(rgbDisabledGridColor);

                                g.FillRectangle(gridBrush, rect);
                                gridBrush.Dispose();
                            }
                        }
                    }
                }
                // The pen is disposed before the base call, which gets only the color and not this
                // pen.
                gridPen.Dispose();

                // The base table is drawn after the disabled sections, so its filled, current and
                // selected grids appear over them.
                base.DrawMapGridTable(g, transformer, tempBoundingExtents, rgbFilledGridColor, 
                    rgbCurrentGridColor, rgbSelectedGridColor, rgbDisqualifiedGridColor, rgbDisabledGridColor, rgbGridLineColor);
            } //lock
        }//public

    }
}
