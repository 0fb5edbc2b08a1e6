using System.Collections.Generic;
using System.Drawing;

using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.Map;
using Brimeto.SCS900.UI;



using Brimeto.Notelib;

using Brimeto.SCS900.Resources;

namespace Brimeto.SCS900.DataModel
{
    /// <summary>
    /// Description of intersection points of Lines.
    /// </summary>
	public class IntersectionOfLinesModel : BaseCogoModel
	{
		/// <summary>
		/// Possible inputs: Segments, or Points
		/// </summary>
		public enum Mode{

			/// <summary>
			/// The two lines are entered as pairs of points.
			/// </summary>
			PointMode,

			/// <summary>
			/// The two lines are entered as segments.
			/// </summary>
			SegmentMode
		}

		/// <summary>
		/// Elevation value used when no elevation could be computed.
		/// </summary>
		private const double BadElevation = NLConstants.NL_MISSING_DOUBLE;

		/// <summary>
		/// Indicates the mode of the intersection.
		/// </summary>
		private Mode m_rMode;

		/// <summary>
		/// The current point index.
		/// </summary>
		private int m_iCurrentPointIndex;

		/// <summary>
		/// The points.
		/// </summary>
		private IGCPoint[] m_aPoints;

		/// <summary>
		/// The current segment index.
		/// </summary>
        private int m_iSegmentIndex;

		/// <summary>
		/// The segments.
		/// </summary>
		private IGCStationedSegment[] m_aSegments;

		/// <summary>
		///  List of intersections, usually count = 1, but could be two. 
		/// </summary>
		List<IGCPoint> m_lIntersections;

		/// <summary>
		/// Elevations on Line1 of the intersections.
		/// </summary>
		List<double> m_lElOnLine1;

		/// <summary>
		/// Elevations of Line2 of intersections.
		/// </summary>
        List<double> m_lElOnLine2;

		#region PROPERTIES



		/// <summary>
		/// The current mode for data entry
		/// </summary>
		public Mode CurrentMode
		{
			get { return m_rMode; }
			set
			{
				// The other mode's input and the results are cleared only when the mode actually
				// changes, so setting the same mode again keeps what was entered.
				if( value != m_rMode)
				{
					m_rMode = value; 
					this.ClearAll();
					if( m_rMode == Mode.PointMode)
					{
						this.ClearSegments();
					}
					else
					{
						this.ClearPoints();
					}
				}
			}
		}

		/// <summary>
		/// The current point index (COGO 0 .. 3)
		/// </summary>
		public int CurrentPointIndex
		{
			get { return m_iCurrentPointIndex; }
		}


		/// <summary>
		/// Returns the count of valid Points in this COGO.
		/// </summary>
		public int PointCount
		{
			get
			{
				int count = 0; 
				foreach(IGCPoint g in m_aPoints)
					if( g!= null)
						count++;
				return count;
			}
		}


		/// <summary>
		/// Sets the current point index (COGO 0 .. 3)
		/// </summary>
		public bool SetCurrentPointIndex(int iIndex)
		{
			if( m_rMode != Mode.PointMode)
				return false;
			// Rejects indices outside the four point slots. The index is not changed when false is
			// returned.
			if( iIndex >= m_aPoints.Length || iIndex < 0)
				return false;

			m_iCurrentPointIndex = iIndex;
			return true;
		}

		/// <summary>
		/// Clear out all the point in the array, and set the index to 0 (first COGO value)
		/// </summary>
		public void ClearPoints()
		{
			for( int i = 0; i < m_aPoints.Length; i++)
				m_aPoints[i] = null;
			m_iCurrentPointIndex = 0;
		}


		/// <summary>
		/// Returns the current segment index
		/// </summary>
		public int CurrentSegmentIndex
		{
			get { return m_iSegmentIndex; }
		}
		/// <summary>
		/// Returns the count of valid Segments in this Model.
		/// </summary>
		public int SegmentCount
		{
			get
			{
				int count = 0; 
				foreach(IGCStationedSegment g in m_aSegments)
					if( g!= null)
						count++;
				return count;
			}
		}

		/// <summary>
		/// Sets the current segment index (0 .. 1)
		/// </summary>
		public bool SetCurrentSegmentIndex(int iIndex)
		{
			if( m_rMode != Mode.SegmentMode)
				return false;
			// Only 0 and 1 are valid, matching the two segment slots.
			if( iIndex >= m_aSegments.Length || iIndex < 0)
				return false;

			m_iSegmentIndex = iIndex;
			return true;
		}

		/// <summary>
		/// Clear out all the segments in the array, and set the index to 0, (first COGO value)
		/// </summary>
		public void ClearSegments()
		{
			for( int i = 0; i < m_aSegments.Length; i++)
				m_aSegments[i] = null;
			m_iSegmentIndex = 0;

		}
		#endregion

		/// <summary>
		/// Result of intersect: point locations, elevations on each input
		/// line of the point.
		/// </summary>
		public List<IGCPoint> IntersectionPoints
		{
			get { return m_lIntersections; }
		}

		/// <summary>
		/// Return the list of elevations on Line1 for the intersection points.
		/// </summary>
		public List<double> Line1Elevations
		{
			get { return m_lElOnLine1; }
		}

		/// <summary>
		/// Return the list of elevations on Line2 for the intersection points.
		/// </summary>
        public List<double> Line2Elevations
		{
			get { return m_lElOnLine2; }
		}



		#region ABSTRACT_IMPLIMENTATION
		/// <summary>
		/// Returns true of the object is just starting, and is ready
		/// to have a first point input.
		/// </summary>
		public override bool IsIntialState 
		{
			get 
			{
				// True only when nothing has been entered in either mode. Computed results are not
				// considered.
				return this.PointCount <= 0 && ! (this.SegmentCount > 0);
			}
		}

		/// <summary>
		/// Indicates the COGO is ready to save, it has enough valid input.
		/// </summary>
		public override  bool IsReadyToSave 
		{
			get 
			{
				// Results exist only after a successful intersection, and any new input clears
				// them again.
				return this.IntersectionPoints.Count > 0;
			}
		}

		/// <summary>
		/// Creates the Intersection Model initialized default state.
		/// </summary>
		public IntersectionOfLinesModel()
		{
			m_aPoints = new IGCPoint[4];
			m_aSegments = new IGCStationedSegment[2];
			m_lIntersections = new List<IGCPoint>();
			m_lElOnLine1 = new List<double>();
			m_lElOnLine2 = new List<double>();
			m_iCurrentPointIndex = 0;
			// The arrays are fixed at four points and two segments. The indices and counts in this
			// class depend on these lengths.
			this.m_iSegmentIndex = 0;

			ClearAll();
		}


		/// <summary>
		/// Adds the specified IGCPoint to this model at the current point index.
		/// </summary>
		/// <param name="point">The IGCPoint value to grab</param>
		/// <param name="errorMsg">First error found when sending message.  
		/// The derived class that implements these rules should send
		/// back an error description when input is not valid.  Return null when
		/// valid.</param>
		/// <returns>True if the point was accepted; when all points are in,
		/// the result of the intersection.</returns>
		public override bool AddNewPoint(IGCPoint point, out NLSmartString errorMsg)
		{
			errorMsg = null;
			// Every new input throws away earlier results. Intersection then adds to empty lists,
			// so repeated calls never pile up stale points or elevations.
			this.ClearAll();
			m_aPoints[m_iCurrentPointIndex] = point;
			// Points 0 and 1 form the first line and points 2 and 3 the second. The intersection
			// runs only once all four slots are filled, in whatever order they were entered.
			if( this.PointCount == 4)
				return Intersection(out errorMsg);
			return true;
		}

		/// <summary>
		/// Adds the specified segment to this object at the current segment index.
		/// </summary>
		/// <param name="segment">The segment to pass along</param>
		/// <param name="errorMsg">First error message found when sending message.  
		/// The derived class that implements these rules should send
		/// back an error description when input is not valid.  Return null when
		/// valid.</param>
		/// <returns>True if the segment was accepted; when both segments are in,
		/// the result of the intersection.</returns>
		public override bool AddNewSegment(IGCSegment segment, out NLSmartString errorMsg)
		{
			errorMsg = null;
			IGCStationedSegment seg = segment as IGCStationedSegment;
			// A segment that is not stationed is rebuilt as a straight line through its two end
			// points, so any arc geometry of such a segment is lost.
			if( seg == null)
				seg = new NLLineSegment( segment.Point1.Location, segment.Point2.Location, false, 0.0, 0.0);
			// Clears results before storing, for the same reason as AddNewPoint.
			this.ClearAll();
			m_aSegments[m_iSegmentIndex] = seg;
			if( this.SegmentCount == 2)
				return this.Intersection( out errorMsg);
			return true;
		}
		#endregion
		#region METHODS

		/// <summary>
		/// Auto Advances to the next input item.
		/// </summary>
		/// <returns>True if advanced, false if all input is complete.</returns>
		public bool AutoAdvanceToNextItem()
		{
			switch( m_rMode)
			{
				case Mode.PointMode:
					if( m_aPoints[m_iCurrentPointIndex] != null)
					{{ // advance to next point
							if( m_iCurrentPointIndex < m_aPoints.Length - 1)
							{
								// Advances only into an empty slot. If the next point was already
								// entered, input counts as complete, even if a later slot is still
								// empty.
								if( m_aPoints[m_iCurrentPointIndex + 1] == null)
								{
									m_iCurrentPointIndex++;
									return true;
								}
							}
							return false; // all points have been input.
						}}
					return false;
				case Mode.SegmentMode:
					if( m_aSegments[m_iSegmentIndex] != null)
					{
						// advance to next segment
						if( m_iSegmentIndex == 0)
						{
							// The second segment slot is used only when it is empty, the same rule
							// as for points.
							if( m_aSegments[m_iSegmentIndex + 1] == null)
							{
								m_iSegmentIndex++;
								return true;
							}
						}

						return false; // all segments have been input.
					}

					break;
			}
			return false;
		}
		/// <summary>
		/// Resets all points to initial state with all points undefined
		/// </summary>
		public override void Reset()
		{
			// Both input arrays are emptied and both indices return to 0, so the model is back in
			// its initial state.
			ClearPoints();  // removes start and end points
			ClearSegments();  // removes start and end passed values
			ClearAll();
		}
		/// <summary>
		/// Does not Undo anything with this Model.
		/// </summary>
		public override void Undo()
		{
		}

		/// <summary>
		/// Intersects the input values and returns true when the lines intersect.
		/// </summary>
		/// <param name="errorMsg">An error string if the method returns false.</param>
		/// <returns>True when the Intersection Model has points computed for display.
		/// False if the intersection is not possible with the input values.</returns>
		private bool Intersection(out NLSmartString errorMsg)
		{
			errorMsg = null; 
			int intersectionCount; // can be 0, 1 or 2, for 0, 1 or 2 intersections
			IGCStationedSegment Line0, Line1;
			NLLocation ipt1; // intersection point 1 on Line1
			NLLocation ipt2; // intersection point 2 on Line1
			// Point input takes precedence when four points exist. Because switching modes clears
			// the other input, both inputs are never complete at once.
			if( this.PointCount == 4)
			{
				NLLocation pt1beg, pt1end, pt2beg, pt2end; //the opposing points of the two lines
				pt1beg = m_aPoints[0].Location;
				pt1end = m_aPoints[1].Location;
                pt2beg = m_aPoints[2].Location;
                pt2end = m_aPoints[3].Location;

                Line1 = new NLLineSegment(pt2beg, pt2end, false, 0.0, 0.0);
                Line0 = new NLLineSegment(pt1beg, pt1end, false, 0.0, 0.0);

            }
			else
			{
				if( this.SegmentCount == 2)
				{
					Line1 = m_aSegments[1];
					Line0 = m_aSegments[0];
				}
				else
					return false;
			}
			// Do the intersect.  Get the intersected location
			// using the line or arc extensions what ever kind of segment they 
			// are.
			// Line0 = Line_p1_p2
			// Line1 = Line_p3_p4
			intersectionCount = SCS900PLineSegment.ExtendedSegmentIntersect( Line0, Line1, out ipt1, out ipt2);

			// A successful call returns 1 or 2 intersections
			if (intersectionCount == 1)
			{				
				// A count of 1 or 2 can still come with a null location. Nulls are skipped, so the
				// list may hold fewer points than the count.
				if(ipt1 != null)
					m_lIntersections.Add( new LocationPoint(ipt1));
			}
			else if (intersectionCount == 2)
			{
				if(ipt1 != null)
					m_lIntersections.Add( new LocationPoint(ipt1));
				if(ipt2 != null)
					m_lIntersections.Add( new LocationPoint(ipt2));
			}

			// find out stations on the points, interpolate the elevation on the two lines
			if( intersectionCount > 0)
			{
				double elevOnFirst; 
				// For each intersection point, compute an Elevation this point could be on using
				// the first Line.   A line is defined by its start and end elevations, and the
				// intersection point can be defined as having an elevation on the line by interpolating
				// its elevation from the lines elevations.   Do this for all intersections...a linear interpolation.
				double station;
				double offsign;
				NLLocation locationOnSegment;
				foreach( IGCPoint intersection in m_lIntersections)
				{
					elevOnFirst = BadElevation;					
					if( Line0 is SCS900PLineSegment)
					{
						SCS900PLineSegment seg = Line0 as SCS900PLineSegment;
						// When the station lookup fails or yields BadElevation, the elevation
						// falls back to a linear interpolation between the segment's end points.
						// Any segment that is not an SCS900PLineSegment keeps BadElevation.
						if( (!seg.StationOffsetOfPoint( intersection.Location, 
							out station, out offsign, out locationOnSegment)) || locationOnSegment.z == BadElevation)
							elevOnFirst = InterpolateEl(Line0.Point1.Location,
								Line0.Point2.Location,
								intersection.Location);
						else
							elevOnFirst = locationOnSegment.z;

					}
					// Adds exactly one elevation per intersection, even BadElevation, so
					// Line1Elevations and Line2Elevations stay index-aligned with
					// IntersectionPoints.
					m_lElOnLine1.Add( elevOnFirst);

				
					// For each intersection point, compute an Elevation this point could be on using
					// the second Line.   A line is defined by its start and end elevations, and the
					// intersection point can be defined as having an elevation on the line by interpolating
					// its elevation from the lines elevations.   Do this for all intersections...a linear interpolation.
					double elevOnSecond = BadElevation;
					if( Line1 is SCS900PLineSegment)
					{
						SCS900PLineSegment seg = Line1 as SCS900PLineSegment;
						// Same rule as for the first line, written with the condition the other
						// way round: the station elevation is used only when the lookup succeeds
						// and gives a real value.
						if( (seg.StationOffsetOfPoint( intersection.Location, 
							out station, out offsign, out locationOnSegment)) && locationOnSegment.z != BadElevation)

							elevOnSecond = locationOnSegment.z;
						else

							elevOnSecond = InterpolateEl(Line1.Point1.Location, 
								Line1.Point2.Location, 
								intersection.Location);
					}

					m_lElOnLine2.Add( elevOnSecond);
		
				}	
			}
			// Only a count of zero sets an error message. A positive count returns true even when
			// every location was null.
			if( intersectionCount == 0)
				errorMsg = SCS900Strings.Err_LinesDoNotIntersect;
			return intersectionCount > 0;
		}

		/// <summary>
		/// Interpolates the elevation at ptInt between ptBeg and ptEnd based on the plan locations
		/// of the points.
		/// </summary>
		/// <param name="ptBeg"></param>
		/// <param name="ptEnd"></param>
		/// <param name="ptInt"></param>
		/// <returns></returns>
		private double InterpolateEl(NLLocation ptBeg, NLLocation ptEnd, NLLocation ptInt)
		{
			// profile of the line against y
			NLLocation lineBegY = new NLLocation( ptBeg.y, ptBeg.z, 0.0);
			NLLocation lineEndY = new NLLocation( ptEnd.y, ptEnd.z, 0.0);
			NLLocation lineInvY = new NLLocation( ptInt.y, 0.0, 0.0);
			NLLocation lineInvYTop = new NLLocation( ptInt.y, 1, 0.0);
			// profile of the line against x
			NLLocation lineBegX = new NLLocation( ptBeg.x, ptBeg.z, 0.0);
			NLLocation lineEndX = new NLLocation( ptEnd.x, ptEnd.z, 0.0);
			NLLocation lineInvXBot = new NLLocation( ptInt.x, 0.0, 0.0);
			NLLocation lineInvX = new NLLocation( ptInt.x, 1, 0.0);
			NLLocation pt;
			// Checks the profile in y first and falls back to the profile in x, so a line running
			// along one axis still gets an elevation. Each profile is intersected with a vertical
			// line at the intersection's coordinate, and the crossing's second coordinate is the
			// elevation. For example, with y from 0 to 10, z from 100 to 110 and the intersection
			// at y = 4, the result is 104.
			if( NLMath.LineXLine( lineBegY, lineEndY, lineInvY, lineInvYTop, out pt, false ))
				return pt.y;
			if( NLMath.LineXLine( lineBegX, lineEndX, lineInvXBot, lineInvX, out pt, false))
				return pt.y;

			// Both profiles failed to cross, which happens for example when the begin and end
			// points share plan coordinates. The caller then stores BadElevation for this line.
			return BadElevation;
		}

		/// <summary>
		/// Clears all the accummulated intersection and info.
		/// </summary>
		private void ClearAll()
		{
			m_lIntersections.Clear();
			m_lElOnLine1.Clear();
			m_lElOnLine2.Clear();
		}

		/// <summary>
		/// Shows all the points or segments that were entered, and the intersections.
		/// </summary>
		/// <returns></returns>
		public override IEnumerable<IMapObject> GetPlanMapObjects( IGCUIFactory UI)
		{
			List<IMapObject> mapobjs = new List<IMapObject>();
			int count = PointCount;
			// fill the map
			if( count > 0)
			{
				for( int i = 0; i < m_aPoints.Length; i++)
				{
					if (m_aPoints[i] == null)
						continue;
					// the first line is blue, the second line is lime
					Color color = (i > 1) ? Color.Lime : Color.Blue;
					mapobjs.Add(CreateSelectedPlanMapPointObject(m_aPoints[i], color, UI));
					// Each line is drawn from its end slot. The dashed extension to the
					// intersection is drawn only when there is exactly one intersection, because
					// with two there is no single target.
					if (i == 1 || i == 3)
					{
						if (this.m_lIntersections.Count == 1)
							mapobjs.Add(CreateMapLineObject(m_aPoints[i].Location, 
								m_lIntersections[0].Location, color, false, 1, false));
						// draw the line
						if (m_aPoints[i - 1] != null)
						{
							mapobjs.Add(CreateMapLineObject(m_aPoints[i - 1].Location,
								m_aPoints[i].Location, color, true, 2, true));
						}
					}
				}
			}
			else if (SegmentCount > 0) // All active map objects
			{
				for (int index = 0; index < m_aSegments.Length; index++)
				{
					if (m_aSegments[index] == null)
						continue;
					// the first segment is blue, the second segment is lime
					Color color = (index == 0) ? Color.Blue : Color.Lime;
					IGCSegment seg = m_aSegments[index];
					mapobjs.Add(CreateSelectedPlanMapPointObject(seg.Point1, color, UI));
					mapobjs.Add(CreateSelectedPlanMapPointObject(seg.Point2, color, UI));
					// Arcs are drawn as arcs and get no extension line to the intersection.
					if (m_aSegments[index] is IGCArcSegment)
					{
						IGCArcSegment arc = m_aSegments[index] as IGCArcSegment;
						mapobjs.Add(CreateMapArcToObject(arc.Point1.Location, arc.RadiusPoint,
							arc.Point2.Location, arc.Left, false, color, true));
					}
					else
					{
						// As in point mode, the extension runs from Point2 to the intersection
						// only when there is exactly one intersection.
						if (m_lIntersections.Count == 1)
							mapobjs.Add(CreateMapLineObject(seg.Point2.Location, 
								m_lIntersections[0].Location, color, false, 1, false));
						mapobjs.Add(CreateMapLineObject(seg.Point1.Location,
								seg.Point2.Location, color, true, 2, true));
					}
				}
			}
			// show the intersection point with red ink
			foreach( IGCPoint pt in m_lIntersections)
			{
				mapobjs.Add( CreateSelectedPlanMapPointObject(pt, Color.Red, UI));
			}
			return mapobjs;
		}

		/// <summary>
		/// The intersection produces no report.
		/// </summary>
		/// <returns>Always null.</returns>
		public override Report GenerateReport()
		{
			return null;
		}
		#endregion

	}
}
