/*
 * Lays a regular grid of cells over a vertical profile plane that runs through a scan boundary's
 * left and right points and faces the observer, and tracks, for each cell, whether it is filled,
 * selected, disabled, disqualified or out of boundary. BuildTable must run first: it sets up the
 * plane, sizes the builder, creates one MapGridRow per row and records the grid origin, and every
 * later position lookup depends on those. Cells are addressed either by (row, column) or by a flat
 * position, and m_eRowType decides whether rows run along X or along Y. Per-cell flags live in the
 * rows; the table keeps a running total per flag and an object per shot cell. GetNextPos and
 * GetNextPosArray walk the grid to pick the next cells to shoot, and DrawMapGridTable paints the
 * state through a map transformer.
 */
using System;
using System.Collections.Generic;

using System.Drawing;

using Brimeto.SCS900.Framework.Map;

using Brimeto.Notelib;

namespace Brimeto.SCS900.DataModel.Scanning
{
   /// <summary>
   /// Cell state is kept in rows; each row reports its flagged columns as start/end sections, and
   /// the table adds the totals, the flat position mapping and the geometry. Most members lock on
   /// the instance, and since Monitor locks are re-entrant, the locked methods can call one another
   /// freely.
   /// </summary>
   public class MapGridTable
   {
      public MapGridTable()
      {
      }

      /// <summary>
      /// Becomes true only after CreateTableFromBuilder has added at least one row, so a table that
      /// was never built, or whose builder was invalid, reports false.
      /// </summary>
      public bool IsValid()
      {
         return m_gridRows.Count > 0;
      }
      
      /// <summary>
      /// Returns the table to its empty state so that it can be rebuilt: rows, all five counters,
      /// the highlight, the origin and the stored shot data are cleared together, so the counters
      /// never describe rows that no longer exist.
      /// </summary>
      protected void Reset()
      {
         lock ( this )
         {
            m_gridRows.Clear();
            m_lTotalFilledGrids = 0;
            m_lTotalSelectedGrids = 0;
            m_lTotalDisabledGrids = 0;
            m_lTotalDisqualifiedGrids = 0;
            m_lTotalOutOfBoundaryGrids = 0;
            m_lHighlightPos = -1;
            m_startLoc = new NLLocation( 0, 0, 0 );
            m_gridDataMap.Clear();
            m_bSelectedGridsEnabled = false;
         }
      }
      
      /// <summary>
      /// Checks whether a scan boundary can be projected before it is built. A plane is set up
      /// through the left and right boundary points and the observer, and the lines from the
      /// observer to the top point and to the bottom point must both intersect that plane. It fails
      /// at once on an invalid observer location. The intersection point is only tested for success
      /// and is not kept.
      /// </summary>
      public bool VerifySetup( LocationRect boundaryPoints, 
                               NLLocation observerLoc )
      {         
         if ( !observerLoc.IsValid() )
         {
            return false;
         }
         
         // This plane is local and is thrown away; BuildTable sets up its own plane the same way
         // and keeps it.
         VProfilePlane profilePlane = new VProfilePlane();

         profilePlane.Init( boundaryPoints.GetLeftPoint().GetLocation(),
                            boundaryPoints.GetRightPoint().GetLocation(),
                            observerLoc );
         
         NLLocation intersectPt;
         if ( !profilePlane.GetLineIntersection( observerLoc, 
                                                 boundaryPoints.GetTopPoint().GetLocation(), 
                                                 out intersectPt ) )
         {
            return false;
         }
         if ( !profilePlane.GetLineIntersection( observerLoc, 
                                                 boundaryPoints.GetBottomPoint().GetLocation(), 
                                                 out intersectPt ) )
         {
            return false;
         }
         return true;
      }
      
      /// <summary>
      /// Sets the profile-space corner from which every cell location and extent is offset by whole
      /// intervals.
      /// </summary>
      protected void SetStartLoc( NLLocation startLoc )
      {
         m_startLoc = startLoc;
      }
          
      /// <summary>
      /// Converts (row, column) to a flat position, row-major. With 10 columns, row 2, column 3
      /// gives 3 + 2 * 10 = 23.
      /// </summary>
      protected int GetPos( int lRowPos, int lColPos )
      {
         return lColPos + ( lRowPos * GetColNum() );
      }

      /// <summary>
      /// Inverse of GetPos for the row: with 10 columns, position 23 gives 23 / 10 = 2 by integer
      /// division. Division by zero if the builder reports no columns.
      /// </summary>
      protected int GetRowPos( int lPos )
      {
         return lPos / GetColNum();
      }
      
      /// <summary>
      /// Inverse of GetPos for the column: with 10 columns, position 23 gives 23 % 10 = 3.
      /// </summary>
      protected int GetColPos( int lPos )
      {
         return lPos % GetColNum();
      }
      
      /// <summary>
      /// For a vertical row type each row is one X step, so the row count is the X size; otherwise
      /// rows are stacked in Y and the row count is the Y size.
      /// </summary>
      protected int GetRowNum()
      {
         if ( MAPGRIDROWTYPE.VERTICALROWTYPE == m_eRowType )
         {  
            return GetXSize();
         }
         else
         {
            return GetYSize();
         }    
      }
      
      /// <summary>
      /// The reverse of GetRowNum: vertical rows run along Y, so the column count is the Y size;
      /// otherwise it is the X size.
      /// </summary>
      protected int GetColNum()
      {
         if ( MAPGRIDROWTYPE.VERTICALROWTYPE == m_eRowType )
         {  
            return GetYSize();
         }
         else
         {
            return GetXSize();
         }    
      }

      /// <summary>
      /// An empty hook in the base table that derived tables may override.
      /// </summary>
      public virtual void SetFirstPassFinished()
      {
      }

      /// <summary>
      /// The base table starts at position 0; derived tables may return another start.
      /// </summary>
      public virtual int GetFirstCellPos()
      {
         return 0;
      }

      //Use this to store the starting and ending station for the table.
      public virtual void GetStartEndStations( ref string sStartStation, ref string sEndStation )
      {
      }
      
      //This is the function that people will use to actually construct a Table based on a builder object.
      protected bool CreateTableFromBuilder(MapGridTableBuilder builder)
      {
         // Clears the old state first, so a failed build still leaves an empty table that IsValid
         // reports as not valid.
         Reset();

         if (builder.IsValid() == false)
            return false;

         // Row and column counts come from m_gridBuilder through GetXSize and GetYSize, not from
         // the builder argument, so the argument must be the table's own builder, as in
         // BuildTable.
         int rows = GetRowNum();
         int j;
         //For each row, create a MapGridRow and add it to the list.
         for (j = 0; j < rows; j++)
         {
            int size = GetColNum();
            // Every row gets the full column count, so any (row, column) inside GetRowNum by
            // GetColNum maps to an existing row.
            m_gridRows.Add(new MapGridRow(size));
         }


         return true;
      }
      
      
      /// <summary>
      /// Builds the grid for a boundary. The left and right points and the points where the
      /// observer's lines to the top and bottom points meet the plane are mapped into profile
      /// coordinates, ordered, and turned into extents. The extents are widened by one interval at
      /// the top and right, passed to the builder with the two intervals, and rows are created. The
      /// builder's left/bottom corner and the plane's Z then become the grid origin. The plane is
      /// kept in m_profilePlanePtr for the map conversions.
      /// </summary>
      public virtual bool BuildTable( LocationRect boundaryPoints,
                                      NLLocation observerLoc,
				                          double dHDInterval, double dVDInterval )
      {         
         VProfilePlane profilePlane = new VProfilePlane();
         m_profilePlanePtr = profilePlane;

         profilePlane.Init( boundaryPoints.GetLeftPoint().GetLocation(),
                            boundaryPoints.GetRightPoint().GetLocation(),
                            observerLoc );

         NLLocation pt1;
         profilePlane.MapPointOntoProfile( boundaryPoints.GetLeftPoint().GetLocation(), out pt1 );
         
         NLLocation pt2;
         profilePlane.MapPointOntoProfile( boundaryPoints.GetRightPoint().GetLocation(), out pt2 );
         
         NLLocation top;
         profilePlane.GetLineIntersection( observerLoc, boundaryPoints.GetTopPoint().GetLocation(), out top );
         NLLocation pt3;
         profilePlane.MapPointOntoProfile( top, out pt3 );
         
         NLLocation bottom;
         profilePlane.GetLineIntersection( observerLoc, boundaryPoints.GetBottomPoint().GetLocation(), out bottom );
         NLLocation pt4;
         profilePlane.MapPointOntoProfile( bottom, out pt4 );
         
         // Orders the horizontal ends so that pt1 holds the smaller profile X whichever way the
         // boundary was picked.
         if ( pt1.x > pt2.x )
         {
            NLMath.Swap( ref pt1, ref pt2 );        
         }
         
         // Orders the vertical ends so that pt3 holds the larger profile Y and pt4 the smaller.
         if ( pt4.y > pt3.y )
         {
						NLMath.Swap( ref pt4, ref pt3 );
         }
                  
         NLExtents tempExtents = new NLExtents( pt3.y, pt4.y, pt1.x, pt2.x );     
		
		 // The scan rectangle stores the original left and right points, but the top and bottom
		 // corners are the points projected onto the plane, not the picked top and bottom points.
		 m_scanRect.SetRect(boundaryPoints.GetLeftPoint(),boundaryPoints.GetRightPoint(), new PointLocation(top, "", ""), new PointLocation(bottom, "", ""));
		
         NLLocation frameOrigin;
         double dSpaceZ;
         double dLeft;
         double dBottom;

         // Adds one vertical interval above the top and one horizontal interval to the right of
         // the projected extents before the builder is set up.
         tempExtents.Top += dVDInterval;
         tempExtents.Right += dHDInterval;
         m_gridBuilder.Init( tempExtents, dHDInterval, dVDInterval );
         if ( !CreateTableFromBuilder( m_gridBuilder ) )
         {
            return false;
         }
         
	      // The origin comes from the builder's extents after Init, not from tempExtents, so
	      // whatever adjustment the builder makes to the extents also moves every cell location.
	      dLeft = m_gridBuilder.GetExtents().Left;				
      	dBottom = m_gridBuilder.GetExtents().Bottom;
      	dSpaceZ = profilePlane.GetPlaneProfileZ();
      	frameOrigin = new NLLocation( dLeft, dBottom, dSpaceZ );
		SetStartLoc( frameOrigin ); 
	    
         return true;
      }


      /// <summary>
      /// The interval may be negative; GetGridAreaFromExtents mirrors indices in that case, and
      /// GetGridExtents swaps reversed edges.
      /// </summary>
      public virtual double GetXInterval()
      {
         return m_gridBuilder.GetXInterval();
      }
      
      public virtual double GetYInterval()
      {
         return m_gridBuilder.GetYInterval();
      }
      
      /// <summary>
      /// Returns the profile-space rectangle that covers a block of cells, with either corner given
      /// first. (row, column) pairs are first turned into X and Y indices by the row type and
      /// ordered. The far edge uses index + 1 so that the last cell is covered in full: with origin
      /// X 100, interval 2 and X indices 3 to 5, Left = 106 and Right = 112. With a negative
      /// interval the edges come out reversed and are swapped. It always returns true, and indices
      /// are not checked against the grid size.
      /// </summary>
      public virtual bool GetGridExtents( int lRowPos1, int lColPos1, 
                                          int lRowPos2, int lColPos2, 
                                          out NLExtents extents )
      {
         int lX1;
         int lX2;
         int lY1;
         int lY2;
         if ( MAPGRIDROWTYPE.VERTICALROWTYPE != m_eRowType )
         {
            lX1 = Math.Min( lColPos1, lColPos2 );
            lX2 = Math.Max( lColPos1, lColPos2 );
            lY1 = Math.Min( lRowPos1, lRowPos2 );
            lY2 = Math.Max( lRowPos1, lRowPos2 );
         }
         else
         {
            lY1 = Math.Min( lColPos1, lColPos2 );
            lY2 = Math.Max( lColPos1, lColPos2 );
            lX1 = Math.Min( lRowPos1, lRowPos2 );
            lX2 = Math.Max( lRowPos1, lRowPos2 );
         }
         
         extents = new NLExtents();
         
         extents.Left = m_startLoc.x + GetXInterval() * lX1;
         extents.Right = m_startLoc.x + GetXInterval() * ( lX2 + 1 );
         if ( extents.Left > extents.Right )
         {
            NLMath.Swap( ref extents.m_dLeft, ref extents.m_dRight );
         }
               
         extents.Bottom = m_startLoc.y + GetYInterval() * lY1;
         extents.Top = m_startLoc.y + GetYInterval() * ( lY2 + 1 );
         if ( extents.Bottom > extents.Top )
         {
            NLMath.Swap( ref extents.m_dBottom, ref extents.m_dTop );
         }
         
         return true;       
      }


      /// <summary>
      /// Extents of a single cell: the block overload with both corners the same.
      /// </summary>
      public bool GetGridExtents( int lRowPos, int lColPos, out NLExtents extents )
      {
         return GetGridExtents( lRowPos, lColPos, lRowPos, lColPos, out extents );   
      }


      /// <summary>
      /// Flat-position form. The position is split with GetRowPos and GetColPos but not checked
      /// against the grid, so callers should test it with IsPosValid first.
      /// </summary>
      public bool GetGridExtents( int lPos, out NLExtents extents )
      {
         return GetGridExtents( GetRowPos( lPos ), GetColPos( lPos ), out extents );
      }


      public virtual NLExtents GetExtents()
      {
         return m_gridBuilder.GetExtents();
      }


      /// <summary>
      /// Returns the cell's origin-side corner in profile space: origin plus index times interval
      /// on each axis, with the origin's Z. With origin (100, 50), intervals 2 and 1, X index 4 and
      /// Y index 3, it gives (108, 53). The loop body runs exactly once. It always returns true.
      /// </summary>
      public virtual bool GetGridLoc( int lRow, int lCol, out NLLocation loc )
      {
         int lX = ( MAPGRIDROWTYPE.VERTICALROWTYPE == m_eRowType ) ? lRow : lCol;
         int lY = ( MAPGRIDROWTYPE.VERTICALROWTYPE == m_eRowType ) ? lCol : lRow;
         
         loc = new NLLocation();
         for ( ; ; )
         {
            loc.x = m_startLoc.x + GetXInterval() * lX;
            loc.y = m_startLoc.y + GetYInterval() * lY;
            loc.z = m_startLoc.z;
            break;
         }
         
         return true;
      }
      
      /// <summary>
      /// Unlike the (row, column) form this checks the position and returns false with the invalid
      /// location when it is out of range.
      /// </summary>
      public bool GetGridLoc( int lPos, out NLLocation loc )
      {
         bool bRetVal = IsPosValid( lPos );
         if ( !bRetVal )
         {
            loc = NLLocation.GetInvalidLoc();
            return false;
         }
      
         return GetGridLoc( GetRowPos( lPos ), GetColPos( lPos ), out loc );
      }

      /// <summary>
      /// Maps a cell's profile corner back to map coordinates through the plane kept by BuildTable;
      /// an invalid position returns false with the invalid location.
      /// </summary>
      public virtual bool GetMapLoc( int lPos, out NLLocation loc )
      {
         NLLocation profileLoc;
         bool bRetVal = GetGridLoc( lPos, out profileLoc );
         if ( bRetVal )
         {
            m_profilePlanePtr.MapProfilePtOntoMap( profileLoc, out loc );
         }
         else
         {
            loc = NLLocation.GetInvalidLoc();
         }
         
         return bRetVal;
      }

      /// <summary>
      /// Like GetMapLoc, except that the profile point takes its Z from projectedMapLoc mapped onto
      /// the profile. The cell keeps its X and Y on the plane, but its depth off the plane follows
      /// the given map point before it is converted back to map coordinates.
      /// </summary>
      public virtual bool GetProjectedMapLoc(int lPos, NLLocation projectedMapLoc, out NLLocation loc)
      {
         NLLocation profileLoc;
         bool bRetVal = GetGridLoc(lPos, out profileLoc);
         if (!bRetVal)
         {
            loc = NLLocation.GetInvalidLoc();
            return false;
         }

         NLLocation projectedProfileLoc;

         m_profilePlanePtr.MapPointOntoProfile(projectedMapLoc, out projectedProfileLoc);
         profileLoc = new NLLocation(profileLoc.x, profileLoc.y, projectedProfileLoc.z);
         m_profilePlanePtr.MapProfilePtOntoMap(profileLoc, out loc);


         return bRetVal;
      }

      /// <summary>
      /// Finds the next cell to shoot after lCurrentPos, or -1 if there is none; pass -1 to start
      /// from position 0. With selection enabled it returns the first selected cell at or after
      /// lCurrentPos + 1, and -1 when nothing is selected. Otherwise it steps forward one position
      /// at a time past cells that are disabled, filled, disqualified, out of boundary or have a
      /// stored data entry.
      /// </summary>
      public virtual int GetNextPos( int lCurrentPos )
      {
         lock ( this )
         {
            int lPos = -1;
            if ( m_bSelectedGridsEnabled )
            {                          
               if ( m_lTotalSelectedGrids > 0 )
               {
                  // Searching starts one past the current position; the row loop starts at that
                  // position's row, and positions in that row that come before it are skipped.
                  ++lCurrentPos;
                  bool bFound = false;
                  int lRow = GetRowPos( lCurrentPos );
                  // Rows with no selected cells are skipped. The loop stops on the first hit, so
                  // later rows are never read once a position is found.
                  for ( ; lRow < GetRowNum() && !bFound; ++lRow )
                  {
                     if ( m_gridRows[ lRow ].GetSelectedGridSize() > 0 )
                     { 
                        List < MapGridRowSection > selectedSections = 
                                            m_gridRows[ lRow ].GetSelectedSections();

						int i = 0;
						while( !bFound  && i < selectedSections.Count )
						{						  
						  int nEnd = selectedSections[i].end;
						  for( int col = selectedSections[i].start; col <= nEnd; col++ )
						  {
						   int nPos = GetPos( lRow, col );
						    
							// Selected sections cover the whole row, so columns before the start
							// position in the first searched row have to be skipped here.
							if (nPos < lCurrentPos)
							{
								continue;
							}
						    lPos = nPos;
						    bFound  = true;
						    if ( bFound )
						    {
						     break;
						    }
						   }
						   // The next section is moved to only when this one gave no position;
						   // when one is found, the while condition ends the loop.
						   if (bFound == false)
						   {
						    i++;
						   }
					    }  //End of while loop						   
						}
                  }	//End of for loop
               }
            }
            else
            {
               object dummy;
               while ( true )
               {
                  ++lCurrentPos;     
                  // Running past the last position ends the walk. The check after the loop then
                  // leaves lPos at -1, since the position is no longer below GetTotalGrids.
                  if ( !IsPosValid( lCurrentPos ) )
                  {
                     break;
                  }

                  // A stored data entry blocks a cell even when it is not marked filled; FillGrid
                  // stores an entry even for null data, so only UnfillGrid makes such a cell
                  // available again.
                  if ( !IsGridDisabled( lCurrentPos ) &&                                                    
                       !IsGridFilled( lCurrentPos ) &&
                       !IsGridDisqualified( lCurrentPos ) &&
                       !IsGridOutOfBoundary( lCurrentPos ) &&
                       !m_gridDataMap.TryGetValue( lCurrentPos, out dummy ) )
                  {
                     break;
                  }
               }
               
               if ( lCurrentPos < GetTotalGrids() )
               {
                  lPos = lCurrentPos;
               }
            }
                     
            return lPos;
         }
      }


      /// <summary>
      /// Appends lCurrentPos and then up to lPosCount - 1 following cells from GetNextPos, all in
      /// lCurrentPos's row. A negative start clears the list and returns false. The list is not
      /// cleared otherwise, so the new positions are added after whatever it already holds.
      /// </summary>
      public virtual bool GetNextPosArray( int lCurrentPos, int lPosCount, ref List < int > shotPosArray )
      {
         lock ( this )
         {
            if ( lCurrentPos < 0 )
            {
               shotPosArray.Clear();
               return false;
            }
            
            int lStartPos = lCurrentPos;
            // Last position in the start row: with 10 columns and start 23, row 2 ends at position
            // 29.
            int lLastPosInRow = GetPos( GetRowPos( lCurrentPos ), GetColNum() - 1 );
            shotPosArray.Add( lCurrentPos );

            for ( int i = 1; i < lPosCount; ++i )
            {
               int lCurPos = GetNextPos( lCurrentPos );

               //stop when the next position wraps back or leaves the current row
               if ( lCurPos <= lStartPos || lCurPos > lLastPosInRow )
               {
                  break;
               }

               shotPosArray.Add( lCurPos );
               lCurrentPos = lCurPos;
            }
            
            // True whenever the list holds anything, including entries that were in it before the
            // call.
            return ( shotPosArray.Count > 0) ? true : false;
         }
      }
      
      /// <summary>
      /// Grid size along X, taken from the builder; the row type decides whether this is the row
      /// count or the column count.
      /// </summary>
      public virtual int GetXSize()
      {
         return m_gridBuilder.GetXSize();
      }
      
      public virtual int GetYSize()
      {
         return ( m_gridBuilder.GetYSize() );
      }
      
      /// <summary>
      /// The builder's position count bounds every flat position through IsPosValid.
      /// </summary>
      public virtual int GetTotalGrids()
      {
         return ( m_gridBuilder.GetTotalPos() );
      }


      /// <summary>
      /// A position is valid in the range 0 to GetTotalGrids() - 1; this check is what guards the
      /// row list in the flat-position methods.
      /// </summary>
      public bool IsPosValid( int lPos )
      {
         return ( lPos >= 0 && lPos < GetTotalGrids() );
      }


      /// <summary>
      /// Returns true for any valid position, even when the row reports no change; the disabled
      /// total grows only when the row's DisableGrid returns true, so disabling a cell twice is
      /// counted once.
      /// </summary>
      public bool DisableGrid( int lPos )
      {
         lock ( this )
         {
            if ( !IsPosValid( lPos ) )
            {
               return false;
            }

            if ( m_gridRows[ GetRowPos( lPos ) ].DisableGrid( GetColPos( lPos ) ) )
            {
               ++m_lTotalDisabledGrids;
            }
            
            return true;
         }
      }

      /// <summary>
      /// Disables columns lStartCol to lEndCol of one row and adds the row's reported count to the
      /// total. lRow is not range-checked, so it must be a valid row index or the list indexer
      /// throws. Returns true only if the row reports at least one cell.
      /// </summary>
      public bool DisableGrids( int lStartCol, int lEndCol, int lRow )
      {
         lock ( this )
         {
            int disabledCells = m_gridRows[ lRow ].DisableGrids( lStartCol, lEndCol );

            m_lTotalDisabledGrids += disabledCells;

            return disabledCells > 0;
         }
      }
      
      
      /// <summary>
      /// The disabled total is lowered only when the row's EnableGrid returns true, so enabling a
      /// cell that was not disabled leaves the count alone.
      /// </summary>
      public bool EnableGrid( int lPos )
      {
         lock ( this )
         {
            if ( !IsPosValid( lPos ) )
            {
               return false;
            }
            
            if ( m_gridRows[ GetRowPos( lPos ) ].EnableGrid( GetColPos( lPos ) ) )
            {
               --m_lTotalDisabledGrids;
            }
            
            return true;
         }
      }


      /// <summary>
      /// Clears the disabled flag in every row that has any, then sets the total to zero to match.
      /// </summary>
      public void RemoveAllDisabledGrids()
      {
         lock ( this )
         {
            for ( int row = 0; row < GetRowNum(); ++row )
            {
               if ( m_gridRows[ row ].GetDisabledGridSize() > 0 )
               {
                  m_gridRows[ row ].RemoveAllDisabledGrids();
               }
            }
                        
            m_lTotalDisabledGrids = 0;
         }
      }



      /// <summary>
      /// Indexes the row list directly, so the row must exist; the flat-position overload guards
      /// this with IsPosValid.
      /// </summary>
      public bool IsGridDisabled( int lRow, int lCol )
      {
         lock ( this )
         {
            return m_gridRows[ lRow ].IsGridDisabled( lCol );
         }
      }


      /// <summary>
      /// An out-of-range position reads as not disabled, so GetNextPos's walk goes on to its own
      /// range check.
      /// </summary>
      public bool IsGridDisabled( int lPos )
      {
         lock ( this )
         {
            if ( !IsPosValid( lPos ) )
            {
               return false;
            }
            
            return IsGridDisabled( GetRowPos( lPos ), GetColPos( lPos ) );
         }
      }

      /// <summary>
      /// Sets or clears one cell's out-of-boundary flag, changing the total only when the row call
      /// returns true, which keeps the count equal to the flagged cells. Returns false only for an
      /// invalid position.
      /// </summary>
      public bool SetGridOutOfBoundary( int lPos, bool bOutOfBoundary )
      {
         lock ( this )
         {
            if ( !IsPosValid( lPos ) )
            {
               return false;
            }
            
            if ( bOutOfBoundary )
            {
               if ( m_gridRows[ GetRowPos( lPos ) ].SetGridOutOfBoundary( GetColPos( lPos ) ) )
               {
                  ++m_lTotalOutOfBoundaryGrids;
               }
            }
            else
            {
               if ( m_gridRows[ GetRowPos( lPos ) ].UnsetGridOutOfBoundary( GetColPos( lPos ) ) )
               {
                  --m_lTotalOutOfBoundaryGrids;
               }
            }
            
            return true;
         }
      }


      /// <summary>
      /// Clears the flag in every row that has any, then resets the total to zero.
      /// </summary>
      public void RemoveAllOutOfBoundaryGrids()
      {
         lock ( this )
         {
            for ( int row = 0; row < GetRowNum(); ++row )
            {
               if ( m_gridRows[ row ].GetOutOfBoundaryGridSize() > 0 )
               {
                  m_gridRows[ row ].RemoveAllOutOfBoundaryGrids();
               }
            }
                        
            m_lTotalOutOfBoundaryGrids = 0;
         }
      }


      /// <summary>
      /// The range test here is the same as IsPosValid; out-of-range positions read as not out of
      /// boundary.
      /// </summary>
      public bool IsGridOutOfBoundary( int lPos )
      {
         lock ( this )
         {
            if ( lPos < 0 || lPos >= GetTotalGrids() )
            {
               return false;
            }
            
            return m_gridRows[ GetRowPos( lPos ) ].IsGridOutOfBoundary( GetColPos( lPos ) );
         }
      }


      //Call this when a shot is taken.
      public virtual bool FillGrid( int lPos, object pGridData, bool bQualified )
      {
         // Records a shot at lPos. Non-null data marks the cell filled and clears its
         // out-of-boundary flag. Null data unfills the cell and sets the out-of-boundary flag from
         // bQualified. Either way the data is stored under the position and the qualified flag is
         // set from bQualified. Only an invalid position returns false.
         bool bStat = false;
         
         lock ( this )
         {
            if ( !IsPosValid( lPos ) )
            {
               return false;
            }
            
            if ( pGridData == null )
            {
               if ( m_gridRows[ GetRowPos( lPos ) ].UnfillGrid( GetColPos( lPos ) ) )
               {
                  --m_lTotalFilledGrids;
               }
            
               SetGridOutOfBoundary( lPos, bQualified );
            }
            else
            {
               if ( m_gridRows[ GetRowPos( lPos ) ].FillGrid( GetColPos( lPos ) ) )
               {
                  ++m_lTotalFilledGrids;
               }

               SetGridOutOfBoundary( lPos, false );
            }

            // The entry is stored even when pGridData is null, so GetGridData then reports true
            // with null data and GetNextPos treats the cell as taken.
            m_gridDataMap[ lPos ] = pGridData;

            // Called after the fill state is set, so the disqualified total follows bQualified for
            // both null and non-null data.
            SetGridQualified( lPos, bQualified );
            bStat = true;
         }
         
         return bStat;
      }

      /// <summary>
      /// Clears the filled flag and also removes the stored data entry, which is what lets
      /// GetNextPos offer the cell again. The disqualified and out-of-boundary flags are left as
      /// they are.
      /// </summary>
      public bool UnfillGrid( int lPos )
      {
         lock ( this )
         {
            if ( !IsPosValid( lPos ) )
            {
               return false;
            }
            
            if ( m_gridRows[ GetRowPos( lPos ) ].UnfillGrid( GetColPos( lPos ) ) )
            {
               --m_lTotalFilledGrids;
            }
            
            m_gridDataMap.Remove( lPos );
            
            return true;
         }
      }


      /// <summary>
      /// Direct row access with no range check; the row must exist.
      /// </summary>
      public bool IsGridFilled( int lRow, int lCol )
      {
         lock ( this )
         {
            return m_gridRows[ lRow ].IsGridFilled( lCol );
         }
      }
      
      public bool IsGridFilled( int lPos )
      {
         lock ( this )
         {
            if ( !IsPosValid( lPos ) )
            {
               return false;
            }
            
            return IsGridFilled( GetRowPos( lPos ), GetColPos( lPos ) );
         }
      }


      /// <summary>
      /// Expands the row's filled sections into flat positions, from the first section to the last
      /// and, within each section, from start to end inclusive. The row index is not checked.
      /// </summary>
      public void GetFilledPosArrayByRow( int lRow, out List < int > posArray )
      {
         posArray = new List < int >();
         for ( int i = 0; i < m_gridRows[ lRow ].GetFilledSections().Count; ++i )
         {
            MapGridRowSection section = m_gridRows[ lRow ].GetFilledSections()[ i ];
            for ( int lCol = section.start; lCol <= section.end; ++lCol )
            {
               posArray.Add( GetPos( lRow, lCol ) );
            }
         }         
      }


      /// <summary>
      /// Tests column lCol in each row, from row 0 upward, and collects the positions that are
      /// filled; the column is not checked against the row width.
      /// </summary>
      public void GetFilledPosArrayByCol( int lCol, out List < int > posArray )
      {
         posArray = new List < int >();       
         for ( int lRow = 0; lRow < GetRowNum(); ++lRow )
         {
            if ( IsGridFilled( lRow, lCol ) )            
            {
               posArray.Add( GetPos( lRow, lCol ) );
            }
         }
      }
      
      /// <summary>
      /// Chooses between row and column scans by orientation: for horizontal rows an X index is a
      /// column, for vertical rows it is a row.
      /// </summary>
      public void GetFilledPosArrayByX( int xPos, out List < int > posArray )
      {
         lock ( this )
         {
            if ( MAPGRIDROWTYPE.VERTICALROWTYPE != m_eRowType )
            {
               GetFilledPosArrayByCol( xPos, out posArray );
            }
            else
            {
               GetFilledPosArrayByRow( xPos, out posArray );
            }
         }
      }
      
      /// <summary>
      /// The Y counterpart: for horizontal rows a Y index is a row, for vertical rows it is a
      /// column.
      /// </summary>
      public void GetFilledPosArrayByY( int yPos, out List < int > posArray )
      {
         lock ( this )
         {
            if ( MAPGRIDROWTYPE.VERTICALROWTYPE != m_eRowType )
            {
               GetFilledPosArrayByRow( yPos, out posArray );
            }
            else
            {
               GetFilledPosArrayByCol( yPos, out posArray );
            }
         }
      }


      /// <summary>
      /// Adds to the selected total only when the row accepts the selection, so selecting an
      /// already selected cell leaves the total unchanged and returns false.
      /// </summary>
      public bool AddSelectedGrid( int lRow, int lCol )
      {
         lock ( this )
         {
            if ( !m_gridRows[ lRow ].SelectGrid( lCol ) )
            {
               return false;
            }
            
            m_lTotalSelectedGrids++;
            return true;
         }
      }


      /// <summary>
      /// Returns true for every valid position, even when the cell was already selected and the
      /// count did not change.
      /// </summary>
      public bool AddSelectedGrid( int lPos )
      {
         lock ( this )
         {
            if ( !IsPosValid( lPos  ) )
            {
               return false;
            }

            AddSelectedGrid( GetRowPos( lPos ), GetColPos( lPos ) );
            return true;
         }
      }
      
      /// <summary>
      /// The selected total drops only when the row's UnselectGrid returns true, so repeated
      /// removals do not push the count down.
      /// </summary>
      public bool RemoveSelectedGrid( int lPos )
      {
         lock ( this )
         {
            if ( !IsPosValid( lPos ) )
            {
               return false;
            }

            if ( m_gridRows[ GetRowPos( lPos ) ].UnselectGrid( GetColPos( lPos ) ) )
            {
               --m_lTotalSelectedGrids;
            }
            
            return true;
         }
      }


      /// <summary>
      /// Unselects every row that has selected cells and then zeroes the total.
      /// </summary>
      public void RemoveAllSelectedGrids()
      {
         lock ( this )
         {
            for ( int row = 0; row < GetRowNum(); ++row )
            {
               if ( m_gridRows[ row ].GetSelectedGridSize() > 0 )
               {
                  m_gridRows[ row ].UnselectAllGrids( );
               }
            }
                        
            m_lTotalSelectedGrids = 0;
         }
      }


      public bool IsGridSelected( int lPos )
      {
         lock ( this )
         {
            if ( !IsPosValid( lPos ) )
            {
               return false;
            }
            
            return m_gridRows[ GetRowPos( lPos ) ].IsGridSelected( GetColPos( lPos ) );
         }
      }


      /// <summary>
      /// Qualifying lowers the disqualified total and disqualifying raises it, each only when the
      /// row reports a change. Returns true for any valid position.
      /// </summary>
      public bool SetGridQualified( int lPos, bool bQualified )
      {
         lock ( this )
         {
            if ( !IsPosValid( lPos ) )
            {
               return false;
            }

            if ( bQualified )
            {
               if ( m_gridRows[ GetRowPos( lPos ) ].QualifyGrid( GetColPos( lPos ) ) )
               {
                  --m_lTotalDisqualifiedGrids;
               }
            }
            else
            {
               if ( m_gridRows[ GetRowPos( lPos ) ].DisqualifyGrid( GetColPos( lPos ) ) )
               {
                  ++m_lTotalDisqualifiedGrids;
               }
            }
            
            return true;
         }
      }


      /// <summary>
      /// Clears the disqualified flag in every row that has any, then resets the total to zero.
      /// </summary>
      public void RemoveAllDisqualifiedGrids()
      {
         lock ( this )
         {
            for ( int row = 0; row < GetRowNum(); ++row )
            {
               if ( m_gridRows[ row ].GetDisqualifiedGridSize() > 0 )
               {
                  m_gridRows[ row ].RemoveAllDisqualifiedGrids();
               }
            }
                        
            m_lTotalDisqualifiedGrids = 0;
         }
      }


      /// <summary>
      /// Out-of-range positions read as not disqualified.
      /// </summary>
      public bool IsGridDisqualified( int lPos )
      {
         lock ( this )
         {
            if ( !IsPosValid( lPos ) )
            {
               return false;
            }
            
            return m_gridRows[ GetRowPos( lPos ) ].IsGridDisqualified( GetColPos( lPos ) );
         }
      }


      /// <summary>
      /// Returns false when the cell has no stored entry; a cell filled with null data returns true
      /// with null.
      /// </summary>
      public bool GetGridData( int lPos, out object pGridData )
      {
         lock ( this )
         {
            return m_gridDataMap.TryGetValue( lPos, out pGridData );
         }
      }


      /// <summary>
      /// Stores any value with no range check; DrawMapGridTable paints the highlight only when
      /// IsPosValid accepts it, so -1 means no highlight.
      /// </summary>
      public void SetHighlightPos( int lHighlightPos )
      {
         lock ( this )
         {
            m_lHighlightPos = lHighlightPos;
         }
      }


      public int GetHighlightPos()
      {
         lock ( this )
         {
            return m_lHighlightPos;
         }
      }


      public void ResetHighlightPos() 
      {
         lock ( this )
         {
            m_lHighlightPos = -1;
         }
      }


      /// <summary>
      /// Switches GetNextPos and GetRemainingGrids between following the selected cells and walking
      /// the whole grid.
      /// </summary>
      public virtual void EnableSelectedGrids( bool bEnabled )
      {
         m_bSelectedGridsEnabled = bEnabled;
      }
      
      public bool AreSelectedGridsEnabled()
      {
         return m_bSelectedGridsEnabled;
      }


      public int GetTotalFilledGrids()
      {
         lock ( this )
         {
            return m_lTotalFilledGrids;
         }
      }

      public int GetTotalSelectedGrids()
      {
         lock ( this )
         {
            return m_lTotalSelectedGrids;
         }
      }

      public int GetTotalDisabledGrids()
      {
         lock ( this )
         {
            return m_lTotalDisabledGrids;
         }
      }
      
      public int GetTotalDisqualifiedGrids()
      {
         lock ( this )
         {
            return m_lTotalDisqualifiedGrids;
         }
      }
      
      public int GetTotalOutOfBoundaryGrids()
      {
         lock ( this )
         {
            return m_lTotalOutOfBoundaryGrids;
         }
      }
      
      /// <summary>
      /// A table counts as complete when filled plus disabled cells equal the total. This assumes
      /// no cell is counted under both flags; otherwise the sum could pass the total and the test
      /// would fail.
      /// </summary>
      public bool AreAllGridsFilled()
      {
         return ( GetTotalFilledGrids() + GetTotalDisabledGrids() ) == GetTotalGrids();
      }

      /// <summary>
      /// Estimates how many cells are still to shoot. With selection enabled it is the selected
      /// total. Otherwise it is the total minus lCurrentPos, less the disabled cells in rows after
      /// the current row. With 100 cells, current position 40 and 5 disabled cells in later rows,
      /// it gives 100 - 5 - 40 = 55. Disabled cells in the current row or earlier rows are not
      /// subtracted.
      /// </summary>
      public virtual int GetRemainingGrids( int lCurrentPos )
      {
         lock ( this )
         {
            if ( m_bSelectedGridsEnabled )
            {
               return m_lTotalSelectedGrids;               
            }
            else
            {  
               if ( GetTotalDisabledGrids() == 0 )
               {
                  return GetTotalGrids() - lCurrentPos;               
               }
               else
               {
                  int lCount = 0;
                  for ( int i = GetRowPos( lCurrentPos ) + 1; i < GetRowNum(); ++i )
                  {
                     lCount += m_gridRows[ i ].GetDisabledGridSize();
                  }
               
                  return GetTotalGrids() - lCount - lCurrentPos;
               }
            }
         }
      }

      /// <summary>
      /// Returns every selected cell to the unshot state: filled cells are unfilled and their data
      /// removed, disqualified cells are requalified, and out-of-boundary flags are cleared. Each
      /// change goes through the counting methods, so the totals stay consistent. The selection
      /// itself is left in place.
      /// </summary>
      public void UnfillSelectedGrids()
      {
         lock ( this )
         {
            if ( m_lTotalSelectedGrids > 0 )
            {
               int lRow;
			      for ( lRow = 0; lRow < GetRowNum(); ++lRow )
			      {
			         if ( m_gridRows[ lRow ].GetSelectedGridSize() > 0 )
				      {
				         List < MapGridRowSection > selectedSections = m_gridRows[ lRow ].GetSelectedSections();
                     for ( int i = 0; i < selectedSections.Count; ++i )
                     {
                        for ( int lCol = selectedSections[ i ].start; lCol <= selectedSections[ i ].end; ++lCol )
                        {
                           int lPos = GetPos( lRow, lCol );
                           if ( IsGridFilled( lPos ) )
                           {
                              UnfillGrid( lPos );
                           }
                           
                           if ( IsGridDisqualified( lPos ) )
                           {
                              SetGridQualified( lPos, true );
                           }
                           
                           if ( IsGridOutOfBoundary( lPos ) )
                           {
                              SetGridOutOfBoundary( lPos, false );
                           }
                        }
                     }
                  }
               }
            }
         }
      }


      /// <summary>
      /// Selects every cell whose area overlaps the given profile extents, skipping disabled cells.
      /// Selections add to what is already selected.
      /// </summary>
      public virtual void SelectGridsByBoundingExtents( NLExtents boundingExtents )
      {
         lock ( this )
         {
            int lRowPos1;
            int lColPos1;
            int lRowPos2;
            int lColPos2;
            if ( GetGridAreaFromExtents( boundingExtents, out lRowPos1, out lColPos1, out lRowPos2, out lColPos2 ) )
            {
               for ( int lRowPos = lRowPos1; lRowPos <= lRowPos2; ++lRowPos )
               {
                  for ( int lColPos = lColPos1; lColPos <= lColPos2; ++lColPos )
                  {
                     if ( !IsGridDisabled( lRowPos, lColPos ) )
                     {
                        AddSelectedGrid( lRowPos, lColPos );
                     }
                  }
               }
            }
         }
      }
      
      
      /// <summary>
      /// Flat-position form of the area lookup: returns the positions of the two corner cells, or
      /// zeros and false when the extents are empty or do not overlap the grid.
      /// </summary>
      public bool GetGridAreaFromExtents( NLExtents extents, out int lPos1, out int lPos2 )
      {
         lock ( this )
         {
            int lRowPos1;
            int lColPos1;
            int lRowPos2;
            int lColPos2;
            if ( !GetGridAreaFromExtents( extents, out lRowPos1, out lColPos1, out lRowPos2, out lColPos2 ) )
            {
               lPos1 = 0;
               lPos2 = 0;
               return false;
            }
            
            lPos1 = GetPos( lRowPos1, lColPos1 );
            lPos2 = GetPos( lRowPos2, lColPos2 );
            return true;
         }
      }
      
      
      /// <summary>
      /// Converts profile-space extents to an inclusive block of cells. Each edge is clamped to the
      /// grid and turned into a boundary index. The near edge is rounded down and the far edge up,
      /// so partly covered cells are included: with grid left 0, interval 2, Left 3.5 and Right 7,
      /// the X indices are floor(1.75) = 1 and ceil(3.5) = 4, giving columns 1 to 3 after the final
      /// minus one. A zero-width result on either axis returns false, but the indices are still
      /// filled in.
      /// </summary>
      public bool GetGridAreaFromExtents( NLExtents extents, 
                                          out int lRowPos1,
                                          out int lColPos1, 
                                          out int lRowPos2,
                                          out int lColPos2 )
      {
         lock ( this )
         {
            lRowPos1 = 0;
            lRowPos2 = 0;
            lColPos1 = 0;
            lColPos2 = 0;
            
            // The loop body runs once; every path inside it returns.
            for ( ; ; )
            {
               if ( extents.IsEmpty() )
               {
                  return false;
               }
               
               bool intersects = true;
               int lXPos1;
               int lXPos2;
               if ( extents.Left <= GetExtents().Left )
               {
                  lXPos1 = 0;
               }
               else if ( extents.Left >= GetExtents().Right )
               {
                  lXPos1 = GetXSize();
               }
               else
               {
                  lXPos1 = (int) Math.Floor( ( extents.Left - GetExtents().Left ) / Math.Abs( GetXInterval() ) );
               }
                  
               if ( extents.Right <= GetExtents().Left )
               {
                  lXPos2 = 0;
               }
               else if ( extents.Right >= GetExtents().Right )
               {
                  lXPos2 = GetXSize();
               }
               else
               {
                  lXPos2 = (int) Math.Ceiling( ( extents.Right - GetExtents().Left ) / Math.Abs( GetXInterval() ) );
               }
                  
               int lYPos1;
               int lYPos2;
               if ( extents.Bottom <= GetExtents().Bottom )
               {
                  lYPos1 = 0;
               }
               else if ( extents.Bottom >= GetExtents().Top )
               {
                  lYPos1 = GetYSize();
               }
               else
               {
                  lYPos1 = (int) Math.Floor( ( extents.Bottom - GetExtents().Bottom ) / Math.Abs( GetYInterval() ) );
               }

               if ( extents.Top <= GetExtents().Bottom )
               {
                  lYPos2 = 0;
               }
               else if ( extents.Top >= GetExtents().Top )
               {
                  lYPos2 = GetYSize();
               }
               else
               {
                  lYPos2 = (int) Math.Ceiling( ( extents.Top - GetExtents().Bottom ) / Math.Abs( GetYInterval() ) );
               }
                                 
               // Extents entirely outside the grid clamp to the same index on both sides, for
               // example both 0, and so they do not intersect.
               if ( lXPos1 == lXPos2 || lYPos1 == lYPos2 )
               {
                  intersects = false;
               }

               // With a negative interval, index 0 lies at the far side of the extents, so the
               // range is mirrored: with X size 10, indices 1 to 4 become 6 to 9.
               if ( GetXInterval() < 0 )
               {       
                  int lTemp = lXPos1;
                  lXPos1 = GetXSize() - lXPos2;
                  lXPos2 = GetXSize() - lTemp;
               }

               if ( GetYInterval() < 0 )
               {       
                  int lTemp = lYPos1;
                  lYPos1 = GetYSize() - lYPos2;
                  lYPos2 = GetYSize() - lTemp;
               }

               // End indices are exclusive up to here, so one is taken off to give the last
               // covered cell. For a non-intersecting result this can be -1, which
               // DrawMapGridTable clamps.
               if ( MAPGRIDROWTYPE.VERTICALROWTYPE != m_eRowType )
               {
                  lRowPos1 = lYPos1;
                  lColPos1 = lXPos1;
                  lRowPos2 = lYPos2 - 1;
                  lColPos2 = lXPos2 - 1;
               }
               else
               {
                  lRowPos1 = lXPos1;
                  lColPos1 = lYPos1;
                  lRowPos2 = lXPos2 - 1;
                  lColPos2 = lYPos2 - 1;
               }
               
               return intersects;
            }
         }
      }


      /// <summary>
      /// Fills one device rectangle across each run of cells in a row in the given color. When
      /// asked, it also draws a diagonal from top-left to bottom-right over every cell in each run.
      /// A non-null diagonal pen takes the place of the passed pen for those lines. The brush is
      /// disposed per section; the pens belong to the caller.
      /// </summary>
      public void DrawRowSections( Graphics g,
                                   IGCMapTransformer transformer,
                                   int lRow,
                                   List < MapGridRowSection > rowSections,
                                   Color rgbColor,
                                   Pen currentPen,
                                   bool bDrawDiagonalLine,
                                   Pen pDiagonalLinePen )
      {
         if ( bDrawDiagonalLine )
         {
            if ( pDiagonalLinePen != null )
            {
               currentPen = pDiagonalLinePen;
            }
         }

         for ( int i = 0; i < rowSections.Count; ++i )
         {
            Rectangle rect;
            int start = rowSections[ i ].start;
            int end = rowSections[ i ].end;
            
            NLExtents gridExtents;
            // One extents call covers the whole run, so a run becomes one rectangle instead of one
            // per cell.
            if ( GetGridExtents( lRow, start, lRow, end, out gridExtents ) )
            {
               transformer.ViewToDevice( gridExtents, out rect );
               using ( SolidBrush sb = new SolidBrush( rgbColor ) )
               {
                  g.FillRectangle( sb, rect );
               }
            }
            
            if ( bDrawDiagonalLine )
            {
               for ( int lCol = start; lCol <= end; ++lCol )
               {
                  if ( !GetGridExtents( lRow, lCol, lRow, lCol, out gridExtents ) )
                  {
                     continue;
                  }
                  
                  transformer.ViewToDevice( gridExtents, out rect );
                  g.DrawLine( currentPen, rect.Left, rect.Top, rect.Right, rect.Bottom );
               }
            }
         }
      }


      /// <summary>
      /// Paints the grid in layers, each over the one before: filled, disqualified, out of boundary
      /// (white with red diagonals), selected, then the temporary bounding area in the selected
      /// color, then the highlighted cell, and last an outline around every row and every column.
      /// Together the outlines draw the grid lines on top. The whole paint holds the table lock, so
      /// cell state cannot change partway through.
      /// </summary>
      public virtual void DrawMapGridTable( Graphics g,
                                            IGCMapTransformer transformer,
                                            NLExtents tempBoundingExtents,
                                            Color rgbFilledGridColor,
                                            Color rgbCurrentGridColor,
                                            Color rgbSelectedGridColor,
                                            Color rgbDisqualifiedGridColor,
                                            Color rgbDisabledGridColor,
                                            Color rgbGridLineColor )
      {
         lock ( this )
         {  
            Pen currentPen = new Pen( rgbGridLineColor );
            Pen pDiagonalLinePen = new Pen(Color.Red);

            for ( int lRow = 0; lRow < m_gridRows.Count; ++lRow )
            {
               if ( m_gridRows[ lRow ].GetFilledGridSize() > 0 )
               {
                  List < MapGridRowSection > filledSections = m_gridRows[ lRow ].GetFilledSections();
                  DrawRowSections( g, transformer, lRow, filledSections, rgbFilledGridColor, currentPen, false, null );
               }
               
               if ( m_gridRows[ lRow ].GetDisqualifiedGridSize() > 0 )
               {
                  List < MapGridRowSection > disqualifiedSections  = m_gridRows[ lRow ].GetDisqualifiedSections();
                  DrawRowSections( g, transformer, lRow, disqualifiedSections, rgbDisqualifiedGridColor, currentPen, false, null );
               }
               
               if ( m_gridRows[ lRow ].GetOutOfBoundaryGridSize() > 0 )
               {
                  
                  List < MapGridRowSection > outOfBoundarySections = m_gridRows[ lRow ].GetOutOfBoundarySections();
                  DrawRowSections( g, transformer, lRow, outOfBoundarySections, Color.White, currentPen, true, pDiagonalLinePen );
               }

               if ( m_gridRows[ lRow ].GetSelectedGridSize() > 0 )
               {
                  List < MapGridRowSection > selectedSections = m_gridRows[ lRow ].GetSelectedSections();
                  DrawRowSections( g, transformer, lRow, selectedSections, rgbSelectedGridColor, currentPen, false, null );
               }             
            }
            
            // The bounding area is painted as one block from the cell range it covers, whether or
            // not those cells are selected.
            if ( !tempBoundingExtents.IsEmpty() )
            {
               int lRowPos1;
               int lColPos1;
               int lRowPos2;
               int lColPos2;
               if ( GetGridAreaFromExtents( tempBoundingExtents, out lRowPos1, out lColPos1, out lRowPos2, out lColPos2 ) )
               {
                  // Negative corner indices, which a non-intersecting area can give after the
                  // minus-one step, are raised to 0 before the extents are looked up.
                  if ( lColPos1 < 0 )
                  {
                     lColPos1 = 0;
                  }
                  
                  if ( lRowPos1 < 0 )
                  {
                     lRowPos1 = 0;
                  }                
                  
                  if ( lColPos2 < 0 )
                  {
                     lColPos2 = 0;
                  }                
                  
                  if ( lRowPos2 < 0 )
                  {
                     lRowPos2 = 0;
                  }  
                                                
                  NLExtents gridExtents;
                  if ( GetGridExtents( lRowPos1, lColPos1, lRowPos2, lColPos2, out gridExtents ) )
                  {
                     Rectangle rect;
                     transformer.ViewToDevice( gridExtents, out rect );
                     using ( SolidBrush sb = new SolidBrush( rgbSelectedGridColor ) )
                     {
                        g.FillRectangle( sb, rect );
                     }

                  }
               }
            }
            
               
            // The highlight is drawn only for a valid position, so the -1 from ResetHighlightPos
            // draws nothing.
            if ( IsPosValid( GetHighlightPos() ) )
            {
               NLExtents gridExtents;
               if ( GetGridExtents( GetHighlightPos(), out gridExtents ) )
               {
                  Rectangle rect;
                  transformer.ViewToDevice( gridExtents, out rect );
                  using ( SolidBrush sb = new SolidBrush( rgbCurrentGridColor ) )
                  {
                     g.FillRectangle( sb, rect );
                  }
               }
            }
            
            // Each outline is a closed five-point polyline: the fifth point repeats the first so
            // that DrawLines closes the rectangle.
            Point[] pPtArray = new Point[5];
            for ( int i = 0; i < GetRowNum(); ++i )
            {
               NLExtents gridExtents;
               if ( GetGridExtents( i, 0, i, GetColNum() - 1, out gridExtents ) )
               {
                  Rectangle rect;
                  transformer.ViewToDevice( gridExtents, out rect );

                  pPtArray[ 0 ] = new Point( rect.Left, rect.Bottom );
                  pPtArray[ 1 ] = new Point( rect.Right, rect.Bottom );
                  pPtArray[ 2 ] = new Point( rect.Right, rect.Top );
                  pPtArray[ 3 ] = new Point( rect.Left, rect.Top );
                  pPtArray[ 4 ] = new Point( rect.Left, rect.Bottom );
                     
                  g.DrawLines( currentPen, pPtArray );
               }
            }
            
            // Column strips drawn over the row strips complete the interior grid lines between
            // cells.
            for ( int i = 0; i < GetColNum(); ++i )
            {
               NLExtents gridExtents;
               if ( GetGridExtents( 0, i, GetRowNum() - 1, i, out gridExtents ) )
               {
                  Rectangle rect;
                  transformer.ViewToDevice( gridExtents, out rect );

                  pPtArray[ 0 ] = new Point( rect.Left, rect.Bottom );
                  pPtArray[ 1 ] = new Point( rect.Right, rect.Bottom );
                  pPtArray[ 2 ] = new Point( rect.Right, rect.Top );
                  pPtArray[ 3 ] = new Point( rect.Left, rect.Top );
                  pPtArray[ 4 ] = new Point( rect.Left, rect.Bottom );
                     
                  g.DrawLines( currentPen, pPtArray );
               }
            }
            
            // Both pens are created in this method and disposed here; the brushes are disposed by
            // their using blocks.
            currentPen.Dispose();
            pDiagonalLinePen.Dispose();
         }
      }



      public LocationRect GetScanRect()
      {
         return m_scanRect;
      }

      /// <summary>
      /// Returns the plane set up by BuildTable; before a build it is the default-constructed plane
      /// from the field initializer.
      /// </summary>
      public ScanningProfilePlane GetProfilePlane()
      {
         return m_profilePlanePtr;
      }

      /// <summary>
      /// The profile-space origin of cell (0, 0). It is (0, 0, 0) until BuildTable sets it, and
      /// Reset puts it back to that value.
      /// </summary>
      public NLLocation GetStartLoc()
      {
         return m_startLoc;
      }


      /// <summary>
      /// Returns the same builder instance as GetBuilder.
      /// </summary>
      public virtual MapGridTableBuilder GetMapGridTableBuilder()
      {   
		   return m_gridBuilder;
	 }
	 
      public virtual MapGridTableBuilder GetBuilder()
      {   
         return m_gridBuilder;
      }


      /********************************************
      * Data members
      *******************************************/

      protected MAPGRIDROWTYPE m_eRowType;
      /// <summary>
      /// Holds the grid extents, intervals and sizes; every size and interval getter of the table
      /// reads from it.
      /// </summary>
      protected MapGridTableBuilder m_gridBuilder = new MapGridTableBuilder();
      /// <summary>
      /// One entry per row, in row order; row i is indexed by the row part of a flat position.
      /// </summary>
      protected List < MapGridRow > m_gridRows = new List < MapGridRow >();

      /// <summary>
      /// When true, GetNextPos and GetRemainingGrids work from selected cells only.
      /// </summary>
      protected bool m_bSelectedGridsEnabled;
      /// <summary>
      /// Running totals, each kept in step with the per-row flags by the methods that change those
      /// flags and zeroed by the matching RemoveAll method or by Reset.
      /// </summary>
      protected int m_lTotalFilledGrids;
      protected int m_lTotalSelectedGrids;
      protected int m_lTotalDisabledGrids;
      protected int m_lTotalDisqualifiedGrids;
      protected int m_lTotalOutOfBoundaryGrids;

      /// <summary>
      /// -1 means no highlighted cell.
      /// </summary>
      protected int m_lHighlightPos = -1;
      
		/// <summary>
		/// Offset for all cell geometry, in profile coordinates; BuildTable sets it to the
		/// builder's left/bottom corner at the plane's Z.
		/// </summary>
		protected NLLocation m_startLoc = new NLLocation( 0, 0, 0 );		

      /// <summary>
      /// Shot data by flat position. A key with a null value still counts as taken for GetNextPos.
      /// </summary>
      protected Dictionary < int, object > m_gridDataMap = new Dictionary < int, object >();
      
      //LocationRect of the scan area.
      protected LocationRect m_scanRect = new LocationRect();

      //ProfilePlane used for the scan area.
      protected VProfilePlane m_profilePlanePtr = new VProfilePlane();
   }
   
}
