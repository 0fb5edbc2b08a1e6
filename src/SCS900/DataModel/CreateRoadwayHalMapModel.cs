/*
 * Builds a horizontal alignment from lines the user adds and appends them to a polyline that is
 * seeded from the road builder's existing alignment. It then converts the added lines into Hal and
 * Val elements. The constructor seeds m_Polyline and m_TangentPoints and records how many tangent
 * points came from that seed. AddNewLine appends each accepted line with a connector and records
 * the station of each of its vertices, while Undo and Reset trim entries from the end.
 * ConvertNewLinesToElements reads m_alignments for the Hal elements and the tangent points past
 * the seeded ones for the Val elements, so the polyline, the tangent points and m_alignments must
 * stay in step.
 */
using System.Collections.Generic;

using Brimeto.SCS900.Data.DataManagement.Workflows;
using Brimeto.SCS900.Framework;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.Map;
using Brimeto.SCS900.UI;
using Brimeto.Notelib;
using Brimeto.SCS900.Data;
using System.Collections;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.Data.DataManagement;

namespace Brimeto.SCS900.DataModel
{
	public class CreateRoadwayHalMapModel : BaseLineCogoModel
	{
		/// <summary>
		/// Missing-double sentinel, compared against azimuths from Inverse and against tangent
		/// point elevations.
		/// </summary>
		private const double NullValue = NLConstants.NL_MISSING_DOUBLE;

		private IKeyInRoadBuilder m_KeyInRoadBuilder;
		private SCS900Polyline m_Polyline;
		/// <summary>
		/// Station of each vertex, keyed by point; the first m_iFixedStationCount entries in
		/// enumeration order are seeded, and the rest come from added lines.
		/// </summary>
		private Dictionary<StationPoint, AlignmentPointType> m_TangentPoints;
		/// <summary>
		/// Index of the first tangent point from an added line; Val output starts here, and the
		/// segment style chains from the entry just before it.
		/// </summary>
		private int m_iFixedStationCount;
		/// <summary>
		/// Optional start location; it joins the first added line to an empty polyline and changes
		/// how the first Hal and Val elements are typed.
		/// </summary>
		private NLLocation m_POB = null;

		public SCS900Polyline Polyline
		{
			get { return m_Polyline; }
		}

		public Dictionary<StationPoint, AlignmentPointType> TangentPoints
		{
			get { return m_TangentPoints; }
		}

		public CreateRoadwayHalMapModel(IKeyInRoadBuilder keyInRoadBuilder, NLLocation pobLocation)
		{
			m_KeyInRoadBuilder = keyInRoadBuilder;
			//added PI/PC as fixed stations
			if ((m_KeyInRoadBuilder != null) && m_KeyInRoadBuilder.ConvertHalToPolyline(ref m_Polyline, ref m_TangentPoints))
			{
				// Every tangent point the builder returns counts as fixed.
				m_iFixedStationCount = m_TangentPoints.Count;
			}
			else
			{
				m_iFixedStationCount = 0;
			}

			// Without a builder or a converted polyline, start from empty containers so later
			// calls never meet null.
			if (m_Polyline == null)
			{
				m_Polyline = new SCS900Polyline();
				m_TangentPoints = new Dictionary<StationPoint, AlignmentPointType>();
				m_iFixedStationCount = 0;
			}
			m_POB = pobLocation;
		}

		/// <summary>
		/// Drops iCount trailing segments and iCount trailing tangent points; segment removal stops
		/// once no index is left.
		/// </summary>
		private void RemoveLastSegments(int iCount)
		{
			List<StationPoint> pointKeys = new List<StationPoint>(m_TangentPoints.Keys);
			int iInitialPointCount = m_TangentPoints.Count;
			int iInitialSegmentCount = m_Polyline.SegmentCount;
			for (int i = 0; i < iCount; ++i)
			{
				if (iInitialSegmentCount - 1 - i >= 0)
					m_Polyline.RemoveSegmentAt(iInitialSegmentCount - 1 - i);
				// The keys are read from the copy taken before the loop, so each removal from
				// m_TangentPoints takes the next entry back from the end.
				m_TangentPoints.Remove(pointKeys[iInitialPointCount - 1 - i]);
			}
		}

		public override void Reset()
		{
			int nPoints = 0;
			// Counts every point of all added alignments, the same measure Undo uses for one
			// alignment.
			foreach (SCS900PolyAlignment alignment in m_alignments)
				nPoints += alignment.PolyLine.PointCount;
			RemoveLastSegments(nPoints);

			base.Reset();
		}

		public override void Undo()
        {
            if (m_alignments.Count > 0)
            {
                // The last alignment is read before base.Undo runs, since its point count sets how
                // many trailing entries to drop.
                SCS900PolyAlignment alignment = m_alignments[m_alignments.Count - 1];

                RemoveLastSegments(alignment.PolyLine.PointCount);
            }

			base.Undo();
		}

		// Return true if new Element should be added, else false;
		public override bool AddNewLine(IGCPolyline polyline, out NLSmartString errorMsg)
        {
            // On success the new line is the last entry of m_alignments, which is read next.
            bool res = base.AddNewLine(polyline, out errorMsg);
            if (!res)
                return false;

            IGCPolyline newLine = m_alignments[m_alignments.Count - 1].PolyLine;

            NLLocation startPoint;
            NLLocation endPoint;
            // The connector runs from the polyline's current end to the new line's start; on an
            // empty polyline it starts at the POB if one is set, otherwise there is no connector.
            if (m_Polyline.SegmentCount > 0)
            {
                startPoint = m_Polyline.GetPoint(m_Polyline.PointCount - 1).Location;
                endPoint = newLine.GetPoint(0).Location;
            }
            else
            {
                startPoint = null;
                endPoint = newLine.GetPoint(0).Location;
                if (m_POB != null)
                {
                    startPoint = m_POB;
                }
            }
            if (startPoint != null)
                m_Polyline.AddSegment(new NLLineSegment(startPoint, endPoint, false,0,0));

            for (int i = 0; i < newLine.SegmentCount; i++)
            {
                IGCSegment segment = newLine.GetSegment(i);

                m_Polyline.AddSegment(segment);
            }

            // Stations are recomputed after appending so StationOffsetOfPoint measures along the
            // whole combined polyline.
            m_Polyline.ReStation();
            double dStation;
            double dXOffset;
            NLLocation Location;
            SCS900PLineSegment stationSegment;

            // The first vertex gets a tangent point and the loop adds each segment end, skipping
            // points the polyline can't station; a 2-segment line adds up to 3 entries.
            if (m_Polyline.StationOffsetOfPoint(newLine.GetSegment(0).Point1.Location, out dStation, out dXOffset, out Location, out stationSegment))
                m_TangentPoints.Add(new StationPoint(newLine.GetSegment(0).Point1.Location, dStation), AlignmentPointType.Regular);

            for (int i = 0; i < newLine.SegmentCount; ++i)
            {
                IGCSegment segment = newLine.GetSegment(i);

                if (!m_Polyline.StationOffsetOfPoint(segment.Point2.Location, out dStation, out dXOffset, out Location, out stationSegment))
                    continue;

                m_TangentPoints.Add(new StationPoint(segment.Point2.Location, dStation), AlignmentPointType.Regular);
            }
            return true;
		}

		#region My Region
		

		/// <summary>
		/// True as soon as any added alignment is not 2D; false when none were added.
		/// </summary>
		public bool Contains3DLine()
		{
			foreach (SCS900PolyAlignment alignment in m_alignments)
			{
				if (!alignment.Is2D)
					return true;
			}

			return false;
		}

		public bool ConvertNewLinesToElements(HalSegmentEntryMethods eHalMethod, bool bNeedsValElements, out List<IHalElement> halElements, out List<IValElement> valElements)
		{
            halElements = null;
            valElements = null;
            // Nothing added: returns false with both lists null.
            if (m_alignments.Count == 0)
                return false;

            halElements = new List<IHalElement>();
            // PI style emits each vertex by location, passing y before x.
            if (eHalMethod == HalSegmentEntryMethods.PI)
            {
			foreach (SCS900PolyAlignment alignment in m_alignments)
			{
				for (int i = 0; i < alignment.PolyLine.SegmentCount; ++i)
				{
					IGCSegment segment = alignment.PolyLine.GetSegment(i);
                    if (i == 0)
                    {
                        // Only the very first vertex overall becomes the start element, and only
                        // without a POB; later alignments start with a PI line.
                        if (m_POB == null && halElements.Count == 0)
                        {
                            halElements.Add(new HalPOBElement(0, segment.Point1.Location.y, segment.Point1.Location.x));
                        }
                        else
                        {
                            halElements.Add(new HalPILine(segment.Point1.Location.y, segment.Point1.Location.x));
                        }
                    }
					
					if (segment is NLArcSegment)
					{
						NLArcSegment arcSegment = segment as NLArcSegment;

						if (arcSegment.IsLarge())
						{
							// Split the large arc at its midpoint and add the PI of each half.
							NLLocation trueT1 = arcSegment.MidPoint();
							// The midpoint tangent takes the mean azimuth, so initial 0 and final
							// 180 give 90, which meets both the start tangent and the end tangent
							// even though those two are parallel.
							double dT1Azimuth = (arcSegment.InitialAzimuth + arcSegment.FinalAzimuth) / 2.0;
							NLLocation firstHalfPI;
							NLMath.LineXLine(arcSegment.Point1.Location, arcSegment.InitialAzimuth, trueT1, dT1Azimuth, out firstHalfPI);
							halElements.Add(new HalPIArc(firstHalfPI.y, firstHalfPI.x, arcSegment.Radius));
							NLLocation PI;
							NLMath.LineXLine(trueT1, dT1Azimuth, arcSegment.Point2.Location, arcSegment.FinalAzimuth, out PI);
							halElements.Add(new HalPIArc(PI.y, PI.x, arcSegment.Radius));
						}
						else
						{
							NLLocation PI;
							NLMath.LineXLine(arcSegment.Point1.Location, arcSegment.InitialAzimuth, arcSegment.Point2.Location, arcSegment.FinalAzimuth, out PI);
							halElements.Add(new HalPIArc(PI.y, PI.x, arcSegment.Radius));
						}

						// Each arc contributes its PI or PIs, followed by its end point as a PI
						// line.
						halElements.Add(new HalPILine(arcSegment.Point2.Location.y, arcSegment.Point2.Location.x));
					}
					else
						halElements.Add(new HalPILine(segment.Point2.Location.y, segment.Point2.Location.x));
				}
			}
            }
            else
            {
                // lastPoint is where the chain ends: the last seeded tangent point, else the POB,
                // else unknown, so the first alignment gets no connector.
                NLLocation lastPoint = null;
                List<StationPoint> tangentKeys = new List<StationPoint>(m_TangentPoints.Keys);
                if (m_iFixedStationCount > 0)
                    lastPoint = tangentKeys[m_iFixedStationCount - 1].Point;
                else if (m_POB != null)
                    lastPoint = m_POB;

                foreach (SCS900PolyAlignment alignment in m_alignments)
                {
                    for (int i = 0; i < alignment.PolyLine.SegmentCount; ++i)
                    {
                        IGCSegment segment = alignment.PolyLine.GetSegment(i);
                        if (i == 0 && lastPoint != null)
                        {
                            double dAzimuth;
                            double dDistance = lastPoint.Inverse(segment.Point1.Location, out dAzimuth);
                            // The connecting line is skipped when the gap has no azimuth or zero
                            // length, so an alignment starting exactly at the previous end adds
                            // nothing.
                            if (dAzimuth != NullValue && dDistance != 0.0)
                                halElements.Add(new HalSegmentLine(dAzimuth, dDistance));
                        }

                        if (segment is IGCArcSegment)
                        {
                            NLArcSegment arcSegment = segment as NLArcSegment;
                            // Arcs are given by initial azimuth, length, radius and side; lines by
                            // the azimuth and distance from Inverse.
                            halElements.Add(new HalSegmentArc(arcSegment.InitialAzimuth, arcSegment.Length, arcSegment.Radius, arcSegment.Left ? CurveDirection.Left : CurveDirection.Right));
                        }
                        else
                        {
                            double dAzimuth;
                            double dDistance = segment.Point1.Location.Inverse(segment.Point2.Location, out dAzimuth);
                            halElements.Add(new HalSegmentLine(dAzimuth, dDistance));
                        }
                    }
                    // The next alignment's connector starts from this alignment's last point.
                    lastPoint = alignment.PolyLine.GetPoint(alignment.PolyLine.PointCount - 1).Location;
                }
            }

			if (!bNeedsValElements)
			{
				valElements = null;
				return true;
			}

            valElements = new List<IValElement>();

            // One Val element per tangent point added after the seeded ones, in enumeration order.
            List<StationPoint> pointKeys = new List<StationPoint>(m_TangentPoints.Keys);
            
			for (int i = m_iFixedStationCount; i < m_TangentPoints.Count; ++i)
			{
				// Unlike other Road Model things, PC and PT are not done separately, they
				// should only return one val element for a tangent value, and their elevation
				// is listed as the grade break.
				StationPoint point = pointKeys[i];

                // A start element appears only at index 0 with no POB, which means nothing was
                // seeded. For example, with no builder and no POB, the first added vertex becomes
                // the start with its raw z, and later vertices become grade breaks with a missing
                // z written as 0.
                if (m_POB != null || i != 0)
                {
                    valElements.Add(new ValPIGradeBreak(point.Station, (point.Point.z == NullValue) ? 0.0 : point.Point.z));
                }
                else
                {
                    valElements.Add(new ValPOBElement(point.Station, point.Point.z));
                }
			}
			return true;
		}

		/// <summary>
		/// Returns null; no points are generated from an alignment.
		/// </summary>
		protected override List<IGCPoint> GeneratePoints(SCS900PolyAlignment alignment)
		{
			return null;
		}
		#endregion
		/// <summary>
		/// Returns null; no plan map objects are produced.
		/// </summary>
		public override IEnumerable<IMapObject> GetPlanMapObjects(IGCUIFactory UI)
		{
			return null;
		}

		/// <summary>
		/// Returns null; no report is produced.
		/// </summary>
		public override Report GenerateReport()
		{
			return null;
		}
	}
}
