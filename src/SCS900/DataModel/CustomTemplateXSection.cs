/*
 * Keeps an editable template cross-section on top of a wrapped IGCXSection and records each edit
 * as a new snapshot in an undo history. The constructor takes the first polyline and the design
 * and tie slopes of the wrapped section as the first snapshot; with a null template name it starts
 * empty at the centre line. InsertNode, DeleteNode, SetCutFillSlopes and the two copy methods each
 * build new data and push it through CreateOneXSection, while Undo pops the latest entry. Node
 * edits map points into the wrapped section's 2D plane, shift them, and map them back, so nodes
 * outward of the edit and the outer slopes on that side move by the same step. The IGCXSection
 * members read polylines, slopes and extents from the current snapshot and forward station, plane
 * and centre line queries to the wrapped section.
 */
using System;
using System.Collections.Generic;
using Brimeto.Notelib;
using Brimeto.SCS900.Framework.Data;

namespace Brimeto.SCS900.DataModel
{
    /// <summary>
    /// XSection class for create template
    /// </summary>
    public class CustomTemplateXSection : IGCXSection
    {
        /// <summary>
        /// Section the template was taken from. Every node edit uses its XSectionPlane to map
        /// between map and section coordinates, and its centre line location to decide which side a
        /// node is on.
        /// </summary>
        private readonly IGCXSection m_originalXSection;
        /// <summary>
        /// Current snapshot. CreateOneXSection and Undo keep it equal to the last entry of
        /// m_arXSectionList, and most public methods dereference it, so at least one snapshot must
        /// exist before they are called.
        /// </summary>
        private XSection thisXSection;
        /// <summary>
        /// Edit history in creation order; entry 0 is the imported template and Undo never removes
        /// it.
        /// </summary>
        private List<XSection> m_arXSectionList;
        /// <summary>
        /// Node chosen at import, kept for the life of the object so GetXSectionExtent can keep it
        /// in view.
        /// </summary>
        private readonly NLLocation m_selectedLoc;

        /// <summary>
        /// node location selected when the x-section was created
        /// </summary>
        public NLLocation InitialSelectedLoc
        {
            get { return m_selectedLoc; }
        }

        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="originalXSection">original x-section</param>
        /// <param name="sTemplateName">template name</param>
        public CustomTemplateXSection(IGCXSection originalXSection, string sTemplateName)
        {
            NLLocation newNodeLoc;

            // The list must exist before the import, because the import appends the first snapshot
            // to it.
            m_arXSectionList = new List<XSection>();
            m_originalXSection = originalXSection;
            // With a null template name only the centre line node is used; with any other name the
            // wrapped section's first polyline and slopes are copied.
            ImportTemplateXSection(m_originalXSection, out newNodeLoc, sTemplateName);

            m_selectedLoc = newNodeLoc;
        }

        /// <summary>
        /// import template x-section 
        /// </summary>
        /// <param name="newXSection">new xsection</param>
        /// <param name="selectedNodeLoc">selsected node location</param>
        /// <param name="sTemplateName">template name</param>
        public void ImportTemplateXSection(IGCXSection newXSection, out NLLocation selectedNodeLoc, String sTemplateName)
        {
            // A null section adds no snapshot and leaves the selected node null. Otherwise one
            // snapshot is appended per call, so calling this again later adds a step that Undo can
            // remove.
            if (newXSection == null)
                selectedNodeLoc = null;
            else
            {
                SCS900Polyline plineFront = new SCS900Polyline();
                List<CutFillXSectionSlope> slopeFront = new List<CutFillXSectionSlope>();

                // Without a name the template starts with no segments and no slopes, and the
                // selected node is the centre line of the given section.
                if (sTemplateName == null)
                {
                    selectedNodeLoc = newXSection.GetCenterLineLocation();
                    CreateOneXSection(plineFront, slopeFront, selectedNodeLoc);
                    return;
                }

                //points, taken from the first polyline only
                int polylineIndex = 0;
                // Only the first polyline returned for uint.MaxValue is copied; the loop stops
                // once the counter reaches 1. Segments are rebuilt as new line segments with the
                // same locations and names.
                foreach (IGCPolyline poly in newXSection.GetPolylines(uint.MaxValue))
                {
                    if (polylineIndex == 1)
                        break;

                    //polyline
                    for (int segIndex = 0; segIndex < poly.SegmentCount; segIndex++)
                    {
                        //segment
                        IGCSegment seg = poly.GetSegment(segIndex);

                        NLLineSegment newSeg = new NLLineSegment(seg.Point1.Location, seg.Point1.Name, seg.Point2.Location, seg.Point2.Name, false, 0, 0);
                        plineFront.AddSegment(newSeg);
                    }

                    polylineIndex++;
                }
                //slopes
                foreach (IXSectionSlope slope in newXSection.GetSlopes((uint)SlopeType.DESIGN_AND_TIE))
                {
                    // A single node slope is wrapped into a pair: it goes in the second
                    // constructor argument when IsCut is true and in the first otherwise, matching
                    // the fill, cut order used in GenerateNewCutFillSlopes. The pair keeps the
                    // slope's name, hinge and direction. Slopes that are already pairs are kept as
                    // they are, and any other slope type is dropped.
                    SingleNodeXSectionSlope cutSlope = slope as SingleNodeXSectionSlope;
                    if (cutSlope != null)
                    {
                        if (cutSlope.IsCut())
                        {
                            CutFillXSectionSlope cutFillSlope = new CutFillXSectionSlope(null, cutSlope, cutSlope.Name, cutSlope.HingePoint, cutSlope.SlopeDirection);
                            slopeFront.Add(cutFillSlope);
                        }
                        else
                        {
                            CutFillXSectionSlope cutFillSlope = new CutFillXSectionSlope(cutSlope, null, cutSlope.Name, cutSlope.HingePoint, cutSlope.SlopeDirection);
                            slopeFront.Add(cutFillSlope);
                        }
                    }
                    else
                    {
                        CutFillXSectionSlope cutfillSlope = slope as CutFillXSectionSlope;
                        if (cutfillSlope != null)
                            slopeFront.Add(cutfillSlope);
                    }

                }

                // The selected node is the polyline's last point when there is more than one
                // point; otherwise POB is used.
                if (plineFront.PointCount > 1)
                    selectedNodeLoc = plineFront.GetPoint(plineFront.PointCount - 1).Location;
                else
                    selectedNodeLoc = plineFront.POB;

                //use template cross-section not orignal
                CreateOneXSection(plineFront, slopeFront, selectedNodeLoc);
            }
        }

        /// <summary>
        /// Pushes a new snapshot and makes it current. The polyline and slope list are stored by
        /// reference, so changing them after this call would change the stored snapshot.
        /// </summary>
        private void CreateOneXSection(SCS900Polyline plineFront, List<CutFillXSectionSlope> slopeFront, NLLocation newNodeLoc)
        {
            thisXSection = new XSection(plineFront, slopeFront, newNodeLoc);
            m_arXSectionList.Add(thisXSection);
        }

        /// <summary>
        /// get last x-section node location
        /// </summary>
        /// <returns>null for if no any x section exists (should be always some sections)</returns>
        private NLLocation GetLastXSectionNodeLoc()
        {
            // An empty history gives null. Otherwise this returns the node stored with the latest
            // snapshot, which SetCutFillSlopes reuses so that a slope edit keeps the current
            // selection.
            if (m_arXSectionList.Count == 0)
                return null;
            else
                return m_arXSectionList[m_arXSectionList.Count - 1].m_newNodeLoc;
        }

        /// <summary>
        /// find out x-section contains only node
        /// </summary>
        /// <returns>true x-section contains ony node</returns>
        public bool IsCenterLineNodeOnly()
        {
            // A template with no segments holds only the centre line node.
            return (thisXSection.m_plineFront.SegmentCount == 0);
        }

        /// <summary>
        /// find out x-section contains nothing
        /// </summary>
        /// <returns>true empty x-section</returns>
        public bool IsEmptyXSection()
        {
            // Empty means no segments and no pair carrying a cut or a fill slope; a pair with both
            // parts null does not count as a slope.
            bool bHasSlope = false;

            //front slope
            foreach (CutFillXSectionSlope slope in thisXSection.m_slopeFront)
            {
                IXSectionSlope cutSlope = slope.CutSlope;
                IXSectionSlope fillSlope = slope.FillSlope;
                if (cutSlope != null || fillSlope != null)
                {
                    bHasSlope = true;
                    break;
                }
            }

            return (IsCenterLineNodeOnly()
                && !bHasSlope);
        }

        /// <summary>
        /// Shifts both ends of a segment by dc on the section's x and de on its y. Each end is
        /// mapped into section coordinates, gets dc added to x and de to y with z kept, and is
        /// mapped back to map coordinates. Names stay on their points. Example: an end at section
        /// (5, 100) with dc = 2 and de = -0.5 becomes (7, 99.5).
        /// </summary>
        private NLLineSegment MapOffsetSeg(IGCPoint segOldFront, IGCPoint segOldBack, double dc, double de, IXSectionPlane plane)
        {
            NLLocation oldloc1;
            plane.MapPointOntoXSection(segOldFront.Location, out oldloc1);
            //get 2d location on old plane back

            NLLocation oldloc2;
            plane.MapPointOntoXSection(segOldBack.Location, out oldloc2);
            //get 2d location based on old plane front

            NLLocation newloc1 = new NLLocation(oldloc1.x + dc, oldloc1.y + de, oldloc1.z);
            NLLocation newloc2 = new NLLocation(oldloc2.x + dc, oldloc2.y + de, oldloc2.z);
            //add horz and vert location into it


            NLLocation norloc1;
            plane.MapXSectionPtOntoMap(newloc1, out norloc1);
            //convert 2D location to 3d location

            NLLocation norloc2;
            plane.MapXSectionPtOntoMap(newloc2, out norloc2);
            //convert 2D location to 3d location

            return new NLLineSegment(norloc1, segOldFront.Name, norloc2, segOldBack.Name, false, 0, 0);
        }

        /// <summary>
        /// Builds a segment between an existing point, which stays where it is, and a new point
        /// named sNameNew placed at that point's section position plus (dc, de). With bFront set,
        /// the new point is the segment's first point, so the segment runs from the new node to the
        /// existing one; otherwise the existing point comes first.
        /// </summary>
        private NLLineSegment MapOffsetSeg(IGCPoint segOldFront, String sNameNew, double dc, double de, IXSectionPlane plane, bool bFront)
        {
            NLLocation oldloc1;
            plane.MapPointOntoXSection(segOldFront.Location, out oldloc1);
            //get 2d location on old plane back

            NLLocation newloc1 = new NLLocation(oldloc1.x + dc, oldloc1.y + de, oldloc1.z);
            //add horz and vert location into it


            NLLocation norloc1;
            plane.MapXSectionPtOntoMap(newloc1, out norloc1);
            //convert 2D location to 3d location

            if (bFront)
                return new NLLineSegment(norloc1, sNameNew, segOldFront.Location, segOldFront.Name, false, 0, 0);
            else
                return new NLLineSegment(segOldFront.Location, segOldFront.Name, norloc1, sNameNew, false, 0, 0);
        }

        /// <summary>
        /// Copies the slope list and moves some hinges by (dc, de) through ComputeNewXSectionSlope.
        /// With bRight set, slopes hinged at or left of dCenterX that point left are moved. With
        /// bRight clear, slopes hinged at or right of dCenterX that point right are moved. Every
        /// other slope is added as the same object.
        /// </summary>
        private void MapOffsetSlope(List<CutFillXSectionSlope> arXSlopeOld, List<CutFillXSectionSlope> arXSlopeNew,
            double dc, double de, double dCenterX, bool bRight)
        {
            for (int index = 0; index < arXSlopeOld.Count; index++)
            {
                // Example: with dCenterX = 0 and bRight clear, a right-pointing slope hinged at x
                // = 6 moves to 6 + dc, while one hinged at x = -4 is copied unchanged.
                if (bRight && arXSlopeOld[index].HingePoint.xHingeLoc.x <= dCenterX && arXSlopeOld[index].IsLeftDirection()
                    || !bRight && arXSlopeOld[index].HingePoint.xHingeLoc.x >= dCenterX && arXSlopeOld[index].IsRightDirection())
                {
                    NLLocation tempLoc = arXSlopeOld[index].HingePoint.xHingeLoc;
                    NLLocation loc = new NLLocation(tempLoc.x + dc, tempLoc.y + de, tempLoc.z);

                    // The result is cast with as, so a computed slope of another type is added as
                    // null.
                    arXSlopeNew.Add(arXSlopeOld[index].ComputeNewXSectionSlope(new HingePoint(loc)) as CutFillXSectionSlope);
                }
                else
                {
                    arXSlopeNew.Add(arXSlopeOld[index]);
                }
            }
        }

        /// <summary>
        /// flag to see if modified
        /// </summary>
        /// <returns>true, when there are changes to undo</returns>
        public bool IsModified()
        {
            // The first snapshot is the import, so any count above one means at least one edit
            // that Undo can remove.
            return (m_arXSectionList.Count > 1);
        }

        /// <summary>
        /// Returns number of nodes
        /// </summary>
        /// <returns>number of nodes</returns>
        public int GetNodeCount()
        {
            // Counts the points of the current polyline only.
            return thisXSection.m_plineFront.PointCount;
        }

        /// <summary>
        /// insert node
        /// </summary>
        /// <param name="currentNodeLoc">current selected node location</param>
        /// <param name="dxHorzDistance">new node horizontal distance</param>
        /// <param name="dxVertDistance">new node vertical distance</param>
        /// <param name="newNodeName">new node name</param>
        /// <param name="bAddToCenterLineRightSide">true, add new node to right side of center line</param>
        /// <param name="newNodeLoc">[out] new node location</param>
        /// <returns>false, when no node is at currentNodeLoc on that side</returns>
        public bool InsertNode(NLLocation currentNodeLoc, double dxHorzDistance, double dxVertDistance, string newNodeName,
            bool bAddToCenterLineRightSide, out NLLocation newNodeLoc)
        {
            // Stays null when nothing is inserted.
            newNodeLoc = null;

            NLLocation currentNode;
            // Side decisions use x in section coordinates, while matching against existing nodes
            // below uses the map location currentNodeLoc itself with IsEqual.
            m_originalXSection.XSectionPlane.MapPointOntoXSection(currentNodeLoc, out currentNode);

            NLLocation centerlineLoc;
            m_originalXSection.XSectionPlane.MapPointOntoXSection(m_originalXSection.GetCenterLineLocation(), out centerlineLoc);

            IGCPoint lastNode;
            SCS900Polyline plineFront = new SCS900Polyline();
            List<CutFillXSectionSlope> slopeFront = new List<CutFillXSectionSlope>();

            // Set once the new node is placed; every later segment on the outward side is then
            // shifted by the same step, and only then are the right-pointing slopes hinged at or
            // right of the centre line moved. Example: nodes CL(0,0), A(3,-0.06) and B(6,-0.2) in
            // section coordinates, insert at A with step (2, 0.1). CL-A is copied, A-N with N at
            // (5,0.04) is added, and A-B becomes N-B' with B' at (8,-0.1).
            bool inserted = false;

            //right side of center line, built from begin to end
            if (currentNode.x > centerlineLoc.x
                || NLMath.IsSameDistance(currentNode.x, centerlineLoc.x) && bAddToCenterLineRightSide)
            {
                //node
                if (thisXSection.m_plineFront.SegmentCount == 0)
                {
                    // With no segments, the new node hangs off the centre line: the segment runs
                    // from the centre line to the new node, and newNodeLoc is its second point.
                    lastNode = new LocationPoint(m_originalXSection.GetCenterLineLocation());

                    NLLineSegment newSeg = MapOffsetSeg(lastNode, newNodeName, dxHorzDistance, dxVertDistance, m_originalXSection.XSectionPlane, false);

                    newNodeLoc = newSeg.Point2.Location;
                    plineFront.AddSegment(newSeg);

                    inserted = true;
                }
                else
                {
                    //find segment
                    for (int segIndex = 0; segIndex < thisXSection.m_plineFront.SegmentCount; segIndex++)
                    {
                        //segment
                        IGCSegment seg = thisXSection.m_plineFront.GetSegment(segIndex);

                        // The segment that starts at the selected node is split in two. The first
                        // part runs from the selected node to the new node. The second is the rest
                        // of the old segment, shifted so that it starts at the new node and
                        // carries newNodeName.
                        if (seg.Point1.Location.IsEqual(currentNodeLoc) && !inserted)
                        {
                            NLLineSegment newSeg = MapOffsetSeg(seg.Point1, newNodeName, dxHorzDistance, dxVertDistance, m_originalXSection.XSectionPlane, false);

                            newNodeLoc = newSeg.Point2.Location; //changed to 2nd point
                            plineFront.AddSegment(newSeg);

                            //old segment now starts at the new node
                            plineFront.AddSegment(MapOffsetSeg(new LocationPoint(seg.Point1.Location, newNodeName), seg.Point2,
                                dxHorzDistance, dxVertDistance, m_originalXSection.XSectionPlane));

                            inserted = true;
                            // continue skips the copy below, because this segment's shifted form
                            // has already been added.
                            continue;
                        }

                        // Segments after the insertion point move outward by the step; segments
                        // before it are copied unchanged.
                        if (inserted)
                        {
                            plineFront.AddSegment(MapOffsetSeg(seg.Point1, seg.Point2,
                                dxHorzDistance, dxVertDistance, m_originalXSection.XSectionPlane));
                        }
                        else
                        {
                            plineFront.AddSegment(new NLLineSegment(seg.Point1.Location, seg.Point1.Name, seg.Point2.Location, seg.Point2.Name, false,0,0));
                        }

                        //after last seg
                        if (seg.Point2.Location.IsEqual(currentNodeLoc) && segIndex == thisXSection.m_plineFront.SegmentCount - 1)
                        {
                            NLLineSegment newSeg = MapOffsetSeg(seg.Point2, newNodeName, dxHorzDistance, dxVertDistance, m_originalXSection.XSectionPlane, false);

                            newNodeLoc = newSeg.Point2.Location;
                            plineFront.AddSegment(newSeg);

                            inserted = true;
                        }
                    }
                }

                //slope
                if (inserted)
                    MapOffsetSlope(thisXSection.m_slopeFront, slopeFront, dxHorzDistance, dxVertDistance,
                          centerlineLoc.x, false);
            }
                //left side of center line, built from end to begin
            else
            {
                //node
                if (thisXSection.m_plineFront.SegmentCount == 0)
                {
                    // On the left side the horizontal step is negated, so a positive
                    // dxHorzDistance moves toward smaller x, away from the centre line. The new
                    // node is the first point of a segment that ends at the existing node. After
                    // an insert, left-pointing slopes hinged at or left of the centre line move by
                    // the same negated step.
                    lastNode = new LocationPoint(m_originalXSection.GetCenterLineLocation());

                    NLLineSegment newSeg = MapOffsetSeg(lastNode, newNodeName, -dxHorzDistance, dxVertDistance, m_originalXSection.XSectionPlane, true);

                    newNodeLoc = newSeg.Point1.Location;
                    plineFront.AddSegment(newSeg);

                    inserted = true;
                }
                else
                {
                    //end setting of segnode
                    NLLineSegment lastSeg = null;

                    // Segments are visited from the end back to the start and collected in
                    // seglist. It is added to the polyline in reverse below, so the polyline keeps
                    // its begin-to-end order.
                    List<NLLineSegment> seglist = new List<NLLineSegment>();
                    for (int segIndex = thisXSection.m_plineFront.SegmentCount - 1; segIndex >= 0; segIndex--)
                    {
                        //segment
                        IGCSegment seg = thisXSection.m_plineFront.GetSegment(segIndex);

                        //at the centre line of a template with no right side, the last point
                        if (seg.Point2.Location.IsEqual(currentNodeLoc) && segIndex == thisXSection.m_plineFront.SegmentCount - 1)
                        {
                            // The polyline's end point is selected: the new node is placed left of
                            // it, with a segment ending at it. inserted is set before the check
                            // below, so this visited segment is then added shifted as well.
                            lastSeg = MapOffsetSeg(seg.Point2, newNodeName, -dxHorzDistance, dxVertDistance, m_originalXSection.XSectionPlane, true);
                            seglist.Add(lastSeg);
                            newNodeLoc = lastSeg.Point1.Location;
                            inserted = true;
                        }

                        // Before the insertion point, segments right of the selected node are
                        // copied unchanged; after it, segments further left move by
                        // (-dxHorzDistance, dxVertDistance).
                        if (inserted)
                        {
                            seglist.Add(MapOffsetSeg(seg.Point1, seg.Point2, -dxHorzDistance, dxVertDistance, m_originalXSection.XSectionPlane));
                        }
                        else
                        {
                            seglist.Add(new NLLineSegment(seg.Point1.Location, seg.Point1.Name, seg.Point2.Location, seg.Point2.Name, false, 0, 0));
                        }

                        // The segment starting at the selected node has already been copied
                        // unchanged above. The segment from the new node to the selected node
                        // follows it, and later segments to the left are shifted.
                        if (seg.Point1.Location.IsEqual(currentNodeLoc) && !inserted)
                        {
                            lastSeg = MapOffsetSeg(seg.Point1, newNodeName, -dxHorzDistance, dxVertDistance, m_originalXSection.XSectionPlane, true);

                            seglist.Add(lastSeg);

                            newNodeLoc = lastSeg.Point1.Location;

                            inserted = true;
                        }

                    }

                    for (int segIndex = seglist.Count - 1; segIndex >= 0; segIndex--)
                    {
                        plineFront.AddSegment(seglist[segIndex]);
                    }
                }

                //slope
                if (inserted)
                    MapOffsetSlope(thisXSection.m_slopeFront, slopeFront, -dxHorzDistance, dxVertDistance,
                          centerlineLoc.x, true);
            }

            //no node there: nothing inserted, the section stays as it is
            if (!inserted)
                return false;

            // Only a successful insert adds a snapshot, and it stores the new node as its selected
            // location.
            CreateOneXSection(plineFront, slopeFront, newNodeLoc);
            return true;
        }

        /// <summary>
        /// delete nominated node
        /// </summary>
        /// <param name="currentNodeLoc">current selected node</param>
        /// <param name="nextNodeLoc">[out] next valid node loc, when CenterLineHingePoint selected, then return null</param>
        /// <returns>false, when the center line node is selected or no node is at currentNodeLoc on that side</returns>
        public bool DeleteNode(NLLocation currentNodeLoc, out NLLocation nextNodeLoc)
        {
            // Stays null when nothing is deleted or the centre line node is selected.
            nextNodeLoc = null;

            NLLocation currentNode;
            m_originalXSection.XSectionPlane.MapPointOntoXSection(currentNodeLoc, out currentNode);

            NLLocation centerlineLoc;
            m_originalXSection.XSectionPlane.MapPointOntoXSection(m_originalXSection.GetCenterLineLocation(), out centerlineLoc);


            // The centre line node cannot be deleted. A node whose section x NLMath.IsSameDistance
            // reports equal to the centre line's x counts as the centre line.
            if (NLMath.IsSameDistance(currentNode.x, centerlineLoc.x))
                //cannot continue when center line point is selected
                return false;

            //new
            SCS900Polyline plineFront = new SCS900Polyline();

            //right side of center line, built from begin to end
            if (currentNode.x > centerlineLoc.x)
            {
                // On the right side, the deleted node is found as the end of the segment leading
                // to it. That segment is dropped, and every segment further out moves back by the
                // step from the deleted node to its inner neighbour, which closes the gap.
                // Example: A(3,-0.06), B(5,0.04) and C(8,-0.1); deleting B gives a step of
                // (-2,-0.1), A-B is dropped, and B-C becomes A-C' with C' at (6,-0.2).
                List<CutFillXSectionSlope> slopeFront = new List<CutFillXSectionSlope>();

                //end setting of segnode
                double dxHorzDistance = NLConstants.NL_MISSING_DOUBLE;
                // Both steps are read only after bIsDeleted is set, so the missing-value start is
                // never used as an offset.
                double dxVertDistance = NLConstants.NL_MISSING_DOUBLE;

                IGCSegment lastSegRunOut = null;

                bool bIsDeleted = false;

                //find segment
                for (int segIndex = 0; segIndex < thisXSection.m_plineFront.SegmentCount; segIndex++)
                {
                    //segment
                    IGCSegment seg = thisXSection.m_plineFront.GetSegment(segIndex);

                    //delete
                    if (seg.Point2.Location.IsEqual(currentNodeLoc) && !bIsDeleted)
                    {
                        NLLocation loc1;
                        NLLocation loc2;
                        m_originalXSection.XSectionPlane.MapPointOntoXSection(seg.Point1.Location, out loc1);
                        m_originalXSection.XSectionPlane.MapPointOntoXSection(seg.Point2.Location, out loc2);

                        // Step from the deleted node back to its inner neighbour, in section
                        // coordinates.
                        dxHorzDistance = loc1.x - loc2.x;
                        dxVertDistance = loc1.y - loc2.y;

                        lastSegRunOut = seg;

                        // The inner neighbour becomes the selected node after the delete.
                        nextNodeLoc = lastSegRunOut.Point1.Location;  //next valid location

                        bIsDeleted = true;

                        // continue drops the segment that ended at the deleted node.
                        continue;
                    }

                    if (bIsDeleted)
                    {
                        // The first segment after the deletion started at the deleted node. Its
                        // start is moved onto the inner neighbour's location and given that
                        // neighbour's name. lastSegRunOut is then cleared so that later segments
                        // are only shifted.
                        if (null != lastSegRunOut)
                        {
                            //pick from running if there is delete before
                            plineFront.AddSegment(MapOffsetSeg(new LocationPoint(seg.Point1.Location, lastSegRunOut.Point1.Name), seg.Point2,
                                dxHorzDistance, dxVertDistance, m_originalXSection.XSectionPlane));

                            lastSegRunOut = null;
                        }
                        else
                        {
                            plineFront.AddSegment(MapOffsetSeg(seg.Point1, seg.Point2,
                                dxHorzDistance, dxVertDistance, m_originalXSection.XSectionPlane));
                        }
                    }
                    else
                    {
                        // Segments before the deleted node are copied unchanged.
                        plineFront.AddSegment(new NLLineSegment(seg.Point1.Location, seg.Point1.Name, seg.Point2.Location, seg.Point2.Name, false, 0, 0));
                    }
                }

                //slope
                if (!bIsDeleted)
                    //no node there: nothing deleted, the section stays as it is
                    return false;
                // Right-pointing slopes hinged at or right of the centre line move by the same
                // step as the outer nodes.
                MapOffsetSlope(thisXSection.m_slopeFront, slopeFront, dxHorzDistance, dxVertDistance,
                          centerlineLoc.x, false);

                CreateOneXSection(plineFront, slopeFront, nextNodeLoc);
                return true;
            }
            //left side of center line, built from end to begin
            else
            {
                // The left side mirrors the right. Segments are visited from the end, and the
                // deleted node is the start of the segment leading from it toward the centre line.
                // The step points from the deleted node to its inner neighbour, and segments
                // further left move by that step before seglist is reversed into the polyline.
                List<CutFillXSectionSlope> slopeFront = new List<CutFillXSectionSlope>();

                //find segment
                double dxHorzDistance = NLConstants.NL_MISSING_DOUBLE;
                double dxVertDistance = NLConstants.NL_MISSING_DOUBLE;

                IGCSegment lastSegRunOut = null;

                bool bIsDeleted = false;

                List<NLLineSegment> seglist = new List<NLLineSegment>();
                for (int segIndex = thisXSection.m_plineFront.SegmentCount - 1; segIndex >= 0; segIndex--)
                {
                    //segment
                    IGCSegment seg = thisXSection.m_plineFront.GetSegment(segIndex);

                    if (seg.Point1.Location.IsEqual(currentNodeLoc) && !bIsDeleted)
                    {
                        NLLocation loc1;
                        m_originalXSection.XSectionPlane.MapPointOntoXSection(seg.Point1.Location, out loc1);
                        NLLocation loc2;
                        m_originalXSection.XSectionPlane.MapPointOntoXSection(seg.Point2.Location, out loc2);

                        // Example: a deleted node at section x -5 with its inner neighbour at -3
                        // gives a step of +2, so every node further left moves 2 toward the centre
                        // line.
                        dxHorzDistance = loc2.x - loc1.x;
                        dxVertDistance = loc2.y - loc1.y;

                        lastSegRunOut = seg;

                        nextNodeLoc = lastSegRunOut.Point2.Location;  //next valid location

                        bIsDeleted = true;
                        continue;
                    }

                    //pick all segments under deleted
                    if (bIsDeleted)
                    {
                        // The segment that ended at the deleted node has its end moved onto the
                        // inner neighbour's location and takes that neighbour's name.
                        if (null != lastSegRunOut)
                        {
                            //pick from running if there is delete before
                            seglist.Add(MapOffsetSeg(seg.Point1, new LocationPoint(seg.Point2.Location, lastSegRunOut.Point2.Name),
                                dxHorzDistance, dxVertDistance, m_originalXSection.XSectionPlane));

                            lastSegRunOut = null;
                        }
                        else
                        {
                            seglist.Add(MapOffsetSeg(seg.Point1, seg.Point2, dxHorzDistance, dxVertDistance, m_originalXSection.XSectionPlane));
                        }
                    }
                    else
                        seglist.Add(new NLLineSegment(seg.Point1.Location, seg.Point1.Name, seg.Point2.Location, seg.Point2.Name, false, 0, 0));
                }

                for (int segIndex = seglist.Count - 1; segIndex >= 0; segIndex--)
                {
                    plineFront.AddSegment(seglist[segIndex]);
                }

                //slope
                if (!bIsDeleted)
                    //no node there: nothing deleted, the section stays as it is
                    return false;
                // Left-pointing slopes hinged at or left of the centre line move by the same step.
                MapOffsetSlope(thisXSection.m_slopeFront, slopeFront, dxHorzDistance, dxVertDistance,
                          centerlineLoc.x, true);

                CreateOneXSection(plineFront, slopeFront, nextNodeLoc);
                return true;
            }
        }

        /// <summary>
        /// Builds a new slope list without changing the current snapshot. Pairs on the chosen side,
        /// meaning those pointing right when bUseRightSlope is set and left otherwise, are rebuilt
        /// with the given values. Pairs on the other side are reused as they are.
        /// </summary>
        private List<CutFillXSectionSlope> GenerateNewCutFillSlopes(bool bUseRightSlope, double dCutSlope, double dFillSlope)
        {
            NLLocation minlineLocMap2D;
            NLLocation maxlineLocMap2D;
            SingleNodeXSectionSlope cutSlope = null;
            SingleNodeXSectionSlope fillSlope = null;

            // Stays false when the chosen side has no pair, which leads to a new pair at the outer
            // end below.
            bool bFoundCutFillSlope = false;

            List<CutFillXSectionSlope> tempSlope = new List<CutFillXSectionSlope>();

            NLLocation minXLoc;
            NLLocation maxXLoc;
            // The two end locations are the polyline's first and last points, not the result of an
            // x search; an empty template uses the centre line for both.
            if (thisXSection.m_plineFront.SegmentCount == 0)
            {
                minXLoc = m_originalXSection.GetCenterLineLocation();
                maxXLoc = m_originalXSection.GetCenterLineLocation();
            }
            else
            {
                minXLoc = this.thisXSection.m_plineFront.GetPoint(0).Location;
                maxXLoc = this.thisXSection.m_plineFront.GetPoint(this.thisXSection.m_plineFront.PointCount - 1).Location;
            }

            //get to the local 2d plane
            m_originalXSection.XSectionPlane.MapPointOntoXSection(minXLoc, out minlineLocMap2D);
            m_originalXSection.XSectionPlane.MapPointOntoXSection(maxXLoc, out maxlineLocMap2D);

            foreach (CutFillXSectionSlope cutfillSlope in thisXSection.m_slopeFront)
            {
                //slopes of the other side
                if (!(bUseRightSlope && cutfillSlope.IsRightDirection()
                    || !bUseRightSlope && cutfillSlope.IsLeftDirection()))
                {
                    tempSlope.Add(cutfillSlope);  //leave it alone
                    continue;
                }

                SingleNodeXSectionSlope oldCutSlope = cutfillSlope.CutSlope as SingleNodeXSectionSlope;
                // The cut and fill locals are assigned only when a value is given, so
                // NL_MISSING_DOUBLE leaves that part null in the rebuilt pair. A given value keeps
                // the old slope's name, type, direction and Enable, or creates an unnamed slope at
                // the pair's hinge when the pair had no such part.
                if (dCutSlope != NLConstants.NL_MISSING_DOUBLE)
                {
                    if (oldCutSlope != null)
                        cutSlope = new SingleNodeXSectionSlope(oldCutSlope.Name, oldCutSlope.HingePoint, dCutSlope, oldCutSlope.SlopeType, oldCutSlope.SlopeDirection, oldCutSlope.Enable);
                    //no name
                    else
                        cutSlope = new SingleNodeXSectionSlope(NLSmartString.Empty, cutfillSlope.HingePoint, dCutSlope, SlopeType.CutSlope, cutfillSlope.SlopeDirection);
                }

                SingleNodeXSectionSlope oldFillSlope = cutfillSlope.FillSlope as SingleNodeXSectionSlope;
                if (dFillSlope != NLConstants.NL_MISSING_DOUBLE)
                {
                    if (oldFillSlope != null)
                        fillSlope = new SingleNodeXSectionSlope(oldFillSlope.Name, oldFillSlope.HingePoint, dFillSlope, oldFillSlope.SlopeType, oldFillSlope.SlopeDirection, oldFillSlope.Enable);
                    else //no name
                        fillSlope = new SingleNodeXSectionSlope(NLSmartString.Empty, cutfillSlope.HingePoint, dFillSlope, SlopeType.FillSlope, cutfillSlope.SlopeDirection);
                }

                // The rebuilt pair keeps its name, hinge and direction; only the slope values
                // change.
                CutFillXSectionSlope sl = new CutFillXSectionSlope(fillSlope, cutSlope, cutfillSlope.Name, cutfillSlope.HingePoint
                        , cutfillSlope.SlopeDirection);
                tempSlope.Add(sl);

                bFoundCutFillSlope = true;
            }

            //no slope on this side yet, create one at the outer node
            if (!bFoundCutFillSlope)
            {
                // The new pair is hinged at the last point for the right side or at the first
                // point for the left side, in section coordinates. It is added even when both
                // values are missing, in which case neither part is set.
                HingePoint hingePoint = new HingePoint(bUseRightSlope ? maxlineLocMap2D : minlineLocMap2D);
                SlopeDirectionType slopeDirection = bUseRightSlope ? SlopeDirectionType.Right : SlopeDirectionType.Left;

                if (dCutSlope != NLConstants.NL_MISSING_DOUBLE)
                {
                    cutSlope = new SingleNodeXSectionSlope(NLSmartString.Empty, hingePoint
                        , dCutSlope, SlopeType.CutSlope, slopeDirection);
                }

                if (dFillSlope != NLConstants.NL_MISSING_DOUBLE)
                {
                    fillSlope = new SingleNodeXSectionSlope(NLSmartString.Empty, hingePoint
                        , dFillSlope, SlopeType.FillSlope, slopeDirection);
                }

                CutFillXSectionSlope sl = new CutFillXSectionSlope(fillSlope, cutSlope, NLSmartString.Empty, hingePoint
                        , slopeDirection);
                tempSlope.Add(sl);
            }

            return tempSlope;
        }

        /// <summary>
        /// set cut and fill slopes
        /// </summary>
        /// <param name="bUseRightSlope">true, set the slopes on the right side</param>
        /// <param name="dCutSlope">new cut slope</param>
        /// <param name="dFillSlope">new fill slope</param>
        public void SetCutFillSlopes(bool bUseRightSlope, double dCutSlope, double dFillSlope)
        {
            // The polyline object is shared with the previous snapshot and the selected node is
            // carried over, so Undo returns to the old slopes with the same nodes.
            var newSlope = GenerateNewCutFillSlopes(bUseRightSlope, dCutSlope, dFillSlope);
            CreateOneXSection(thisXSection.m_plineFront, newSlope, GetLastXSectionNodeLoc());
        }

        /// <summary>
        /// get cut and fill slope from current x section
        /// </summary>
        /// <param name="bUseRightSlope">true, read the slopes on the right side</param>
        /// <param name="dCutSlope">-9.99e+27 not find cut slope</param>
        /// <param name="dFillSlope">-9.99e+27 not find fill slope</param>
        public void GetCutFillSlopes(bool bUseRightSlope, out double dCutSlope, out double dFillSlope)
        {
            SingleNodeXSectionSlope singleNodeSlope;

            //the first slope found on the side holds both cut and fill
            dCutSlope = NLConstants.NL_MISSING_DOUBLE;
            dFillSlope = NLConstants.NL_MISSING_DOUBLE;
            // Scans the pairs on the chosen side in list order and stops at the first pair with a
            // cut or a fill value; pairs with neither part do not stop the scan. A pair that has
            // only a cut leaves the fill as NL_MISSING_DOUBLE, even if a later pair has one.
            foreach (CutFillXSectionSlope cutfillSlope in thisXSection.m_slopeFront)
            {
                //side slopes
                if (!(bUseRightSlope && cutfillSlope.IsRightDirection()
                    || !bUseRightSlope && cutfillSlope.IsLeftDirection()))
                {
                    continue;
                }

                singleNodeSlope = cutfillSlope.CutSlope as SingleNodeXSectionSlope;

                if (singleNodeSlope != null)
                    dCutSlope = singleNodeSlope.Slope;

                singleNodeSlope = cutfillSlope.FillSlope as SingleNodeXSectionSlope;

                if (singleNodeSlope != null)
                    dFillSlope = singleNodeSlope.Slope;

                if (dCutSlope != NLConstants.NL_MISSING_DOUBLE
                    || dFillSlope != NLConstants.NL_MISSING_DOUBLE)
                    break;
            }
        }

        /// <summary>
        /// undo
        /// </summary>
        /// <param name="selectedNodeLoc">[out] selected node</param>
        /// <returns>return true if changes are cleared</returns>
        public bool Undo(out NLLocation selectedNodeLoc)
        {
            // Null when there is nothing to undo.
            selectedNodeLoc = null;

            // The imported snapshot is never removed, so a history with one entry reports no
            // change.
            if (m_arXSectionList.Count <= 1)
                return false;

            m_arXSectionList.RemoveAt(m_arXSectionList.Count - 1);
            thisXSection = m_arXSectionList[m_arXSectionList.Count - 1];

            // The restored snapshot's stored node becomes the selection, that is, the node
            // selected by the edit that created it.
            selectedNodeLoc = thisXSection.m_newNodeLoc;

            return true;
        }

        /// <summary>
        /// copy left side to right side for X-section
        /// </summary>
        /// <param name="newNodeLoc">[out] outermost new node location</param>
        public void CopyLeftSideToRightSide(out NLLocation newNodeLoc)
        {
            newNodeLoc = null;

            // An empty template has nothing to copy: newNodeLoc stays null and no snapshot is
            // added.
            if (thisXSection.m_plineFront.SegmentCount == 0)
                return;

            // A polyline that starts at the centre line has no left side, so the copy is skipped.
            bool bCenterLine = thisXSection.m_plineFront.GetSegment(0).Point1.Location.IsEqual(m_originalXSection.GetCenterLineLocation());

            if (bCenterLine)
                return;

            SCS900Polyline plineFront = new SCS900Polyline();
            List<CutFillXSectionSlope> slopeFront = new List<CutFillXSectionSlope>();
            // Each NodeStep holds the section step from a left node to the next node toward the
            // centre line, together with the left node's name.
            List<NodeStep> offsetpoints = new List<NodeStep>();

            // Left segments are kept as they are. The loop stops after the segment ending at the
            // centre line, so the old right side is discarded.
            for (int i = 0; i < thisXSection.m_plineFront.SegmentCount; i++)
            {
                IGCSegment segment = thisXSection.m_plineFront.GetSegment(i);
                NLLocation loc2;

                m_originalXSection.XSectionPlane.MapPointOntoXSection(segment.Point1.Location, out loc2);

                NLLocation loc1;

                m_originalXSection.XSectionPlane.MapPointOntoXSection(segment.Point2.Location, out loc1);

                double dc;
                double de;

                // Here loc2 is the segment's start and loc1 its end, so dc and de run toward the
                // centre line.
                dc = loc1.x - loc2.x;
                de = loc1.y - loc2.y;

                offsetpoints.Add(new NodeStep(dc, de, segment.Point1.Name));

                plineFront.AddSegment(segment);

                if (segment.Point2.Location.IsEqual(m_originalXSection.GetCenterLineLocation()))
                {
                    break;
                }
            }

            NLLocation newloc = m_originalXSection.GetCenterLineLocation();
            string newName = string.Empty;
            // Steps are replayed from the centre line outward with the horizontal part kept and
            // the vertical part negated, which mirrors the left side across the centre line.
            // Example: left nodes L2(-5,-0.1) and L1(-3,0) with the centre at (0,0.06) give steps
            // (2,0.1,L2) and (3,0.06,L1). The new right nodes are L1 at (3,0) and L2 at (5,-0.1),
            // each named after its mirror.
            for (int i = offsetpoints.Count - 1; i >= 0; i--)
            {
                NodeStep st = offsetpoints[i];

                // The first new segment starts at the centre line location with an empty name;
                // each later one starts where the previous one ended.
                NLLineSegment segment = MapOffsetSeg(new LocationPoint(newloc, newName), st.Name, st.X, -st.Y, m_originalXSection.XSectionPlane, false);

                if (i == 0)
                {
                    // i == 0 is the mirror of the outermost left node, which is returned as the
                    // selection.
                    newNodeLoc = segment.Point2.Location;
                }

                plineFront.AddSegment(segment);

                newloc = segment.Point2.Location;
                newName = segment.Point2.Name;
            }

            double leftCut;
            double leftFill;

            // The right side takes the left cut and fill values. GenerateNewCutFillSlopes reads
            // the current snapshot, so at this point the right pairs still have their old hinges.
            GetCutFillSlopes(false, out leftCut, out leftFill);

            List<CutFillXSectionSlope> temprightslope = GenerateNewCutFillSlopes(true, leftCut, leftFill);

            NLLocation oldEndLoc;
            m_originalXSection.XSectionPlane.MapPointOntoXSection(this.thisXSection.m_plineFront.GetPoint(thisXSection.m_plineFront.PointCount - 1).Location, out oldEndLoc);

            NLLocation centerLineLoc;
            m_originalXSection.XSectionPlane.MapPointOntoXSection(m_originalXSection.GetCenterLineLocation(), out centerLineLoc);

            NLLocation newEndLoc;
            m_originalXSection.XSectionPlane.MapPointOntoXSection(plineFront.GetPoint(plineFront.PointCount - 1).Location, out newEndLoc);

            // Right-pointing hinges at or right of the centre line are shifted by how far the
            // right end of the polyline moved.
            double offsetx = newEndLoc.x - oldEndLoc.x;
            double offsety = newEndLoc.y - oldEndLoc.y;

            MapOffsetSlope(temprightslope, slopeFront, offsetx, offsety, centerLineLoc.x, false);

            CreateOneXSection(plineFront, slopeFront, newNodeLoc);
        }

        /// <summary>
        /// copy right side to left side for X-section
        /// </summary>
        /// <param name="newNodeLoc">[out] outermost new node location</param>
        public void CopyRightSideToLeftSide(out NLLocation newNodeLoc)
        {
            newNodeLoc = null;

            if (thisXSection.m_plineFront.SegmentCount == 0)
                return;

            // A polyline that ends at the centre line has no right side, so the copy is skipped.
            bool bCenterLine = thisXSection.m_plineFront.GetSegment(thisXSection.m_plineFront.SegmentCount - 1).Point2.Location.IsEqual(m_originalXSection.GetCenterLineLocation());

            if (bCenterLine)
                return;

            List<IGCSegment> segments = new List<IGCSegment>();

            List<NodeStep> offsetpoints = new List<NodeStep>();

            // Right segments are visited from the end inward until the segment that starts at the
            // centre line. Each step runs from a node toward the outer end and carries the outer
            // node's name.
            for (int i = thisXSection.m_plineFront.SegmentCount - 1; i >= 0; i--)
            {
                IGCSegment segment = thisXSection.m_plineFront.GetSegment(i);

                NLLocation loc1;

                m_originalXSection.XSectionPlane.MapPointOntoXSection(segment.Point1.Location, out loc1);

                NLLocation loc2;

                m_originalXSection.XSectionPlane.MapPointOntoXSection(segment.Point2.Location, out loc2);

                double dc = loc2.x - loc1.x;

                double de = loc2.y - loc1.y;

                offsetpoints.Add(new NodeStep(dc, de, segment.Point2.Name));

                // segments collects the kept right side, outermost first, and then the new left
                // side from the centre line outward. Reversing it below gives begin-to-end order.
                segments.Add(segment);

                if (segment.Point1.Location.IsEqual(m_originalXSection.GetCenterLineLocation()))
                {
                    break;
                }
            }

            NLLocation newloc = m_originalXSection.GetCenterLineLocation();
            string newName = string.Empty;

            for (int i = offsetpoints.Count - 1; i >= 0; i--)
            {
                NodeStep st = offsetpoints[i];

                // The horizontal step is negated and the vertical step kept, and each new node is
                // the first point of its segment, so the left side grows outward from the centre
                // line. Example: a right step (3,-0.06) named R1, from a centre line at (0,0.06),
                // puts R1's mirror at (-3,0).
                NLLineSegment segment = MapOffsetSeg(new LocationPoint(newloc, newName), st.Name, -st.X, st.Y, m_originalXSection.XSectionPlane, true);

                if (i == 0)
                {
                    // i == 0 is the mirror of the outermost right node, which is returned as the
                    // selection.
                    newNodeLoc = segment.Point1.Location;
                }

                segments.Add(segment);

                newloc = segment.Point1.Location;
                newName = segment.Point1.Name;
            }

            SCS900Polyline offsetpline = new SCS900Polyline();

            for (int i = segments.Count - 1; i >= 0; i--)
            {
                offsetpline.AddSegment(segments[i]);
            }

            double rightcut;

            double rightfill;

            // The left side takes the right cut and fill values.
            this.GetCutFillSlopes(true, out rightcut, out rightfill);

            List<CutFillXSectionSlope> templeftslope = GenerateNewCutFillSlopes(false, rightcut, rightfill);

            NLLocation centerLineLoc;
            m_originalXSection.XSectionPlane.MapPointOntoXSection(m_originalXSection.GetCenterLineLocation(), out centerLineLoc);

            NLLocation oldEndLoc;
            m_originalXSection.XSectionPlane.MapPointOntoXSection(this.thisXSection.m_plineFront.GetPoint(0).Location, out oldEndLoc);

            NLLocation newEndLoc;
            m_originalXSection.XSectionPlane.MapPointOntoXSection(offsetpline.GetPoint(0).Location, out newEndLoc);

            // Left-pointing hinges at or left of the centre line are shifted by how far the first
            // point of the polyline moved.
            double offsetx = newEndLoc.x - oldEndLoc.x;

            double offsety = newEndLoc.y - oldEndLoc.y;

            List<CutFillXSectionSlope> newleftslope = new List<CutFillXSectionSlope>();

            MapOffsetSlope(templeftslope, newleftslope, offsetx, offsety, centerLineLoc.x, true);

            CreateOneXSection(offsetpline, newleftslope, newNodeLoc);
        }

        //begin - station and offset methods

        //read several properties of the original x-section
        public double Station { get { return m_originalXSection.Station; } }
        /// <summary>
        /// Station, position and azimuth come from the wrapped section, which the template edits
        /// never change.
        /// </summary>
        public NLLocation StationLoc { get { return m_originalXSection.StationLoc; } }
        public double PlanAzimuth { get { return m_originalXSection.PlanAzimuth; } }

        /// <summary>
        /// This is the same plane that every edit in this class uses to map points.
        /// </summary>
        public IXSectionPlane XSectionPlane { get { return m_originalXSection.XSectionPlane; } }


        /// <summary>
        /// segType is not used; every pair of the current snapshot is returned.
        /// </summary>
        public IEnumerable<IXSectionSlope> GetSlopes(uint segType)
        {
            //front
            foreach (CutFillXSectionSlope slope in thisXSection.m_slopeFront)
            {
                yield return slope;
            }
        }

        /// <summary>
        /// segType is not used; the current polyline is the only one returned.
        /// </summary>
        public IEnumerable<IGCPolyline> GetPolylines(uint segType)
        {
            yield return thisXSection.m_plineFront;
        }

        /// <summary>
        /// Delegates to the wrapped section, so the result is built from it rather than from the
        /// edited template.
        /// </summary>
        public IGCXSection CreateGradeOffsetXSection(double dGradeOffset, ShapeOffsetType eType)
        {
            return (m_originalXSection.CreateGradeOffsetXSection(dGradeOffset, eType));
        }

        /// <summary>
        /// Same result as GetPolylines.
        /// </summary>
        public IEnumerable<IGCPolyline> GetBasePolylines(uint segType)
        {
            yield return thisXSection.m_plineFront;
        }

        /// <summary>
        /// The centre line comes from the wrapped section, and the side tests in the edits compare
        /// against it.
        /// </summary>
        public NLLocation GetCenterLineLocation()
        {
            return m_originalXSection.GetCenterLineLocation();
        }

        public NLLocation GetOffsetLoc(double dOffset)
        {
            return m_originalXSection.GetOffsetLoc(dOffset);
        }

        /// <summary>
        /// Extent in section coordinates. It covers the polyline's points, and also the
        /// node selected at creation so that node stays in view even on an empty template.
        /// </summary>
        public NLExtents GetXSectionExtent()
        {
            NLExtents pRet = new NLExtents();

            NLBoundary boundary = thisXSection.m_plineFront.Boundary;

            // When Boundary is null no polyline point is added, so the extent holds at most the
            // initial node.
            if (boundary != null)
            {
                // Every point is mapped: the plan box's corners miss nodes of a section off the grid axes.
                for (int i = 0; i < thisXSection.m_plineFront.PointCount; i++)
                {
                    NLLocation loc;
                    this.XSectionPlane.MapPointOntoXSection(thisXSection.m_plineFront.GetPoint(i).Location, out loc);
                    pRet.AddPoint(loc);
                }
            }

            if (InitialSelectedLoc != null && InitialSelectedLoc.IsValid())
            {
                NLLocation initialLoc;
                this.XSectionPlane.MapPointOntoXSection(InitialSelectedLoc, out initialLoc);
                pRet.AddPoint(initialLoc);
            }

            return pRet;
        }

        /// <summary>
        /// For a template, the base and full extents equal the section extent.
        /// </summary>
        public NLExtents GetBaseXSectionExtent()
        {
            return GetXSectionExtent();
        }

        public NLExtents GetFullXSectionExtents()
        {
            return GetXSectionExtent();
        }

        public XSectionMinPoint XSMin
        {
            get { return XSectionMinPoint.Of(this); }
        }

        public bool GetXSectionSegmentLoc(double dOffset, out NLLocation loc1, out NLLocation loc2)
        {
            // Delegates to the wrapped section.
            return m_originalXSection.GetXSectionSegmentLoc(dOffset, out loc1, out loc2);
        }

        public IGCSegment OffsetXSectionSegment(IGCSegment segment, double dOffset, ShapeOffsetType eType)
        {
            // This and the following similar-item queries return null for any arguments.
            return (null);
        }

        public IGCSegment OffsetXSectionSegment(IGCPoint point1, IGCPoint point2, double dOffset, ShapeOffsetType eType)
        {
            return (null);
        }

        public IGCPoint GetSimilarPoint(IGCPoint ptQuery, IGCXSection xsecQuery)
        {
            return (null);
        }

        public IGCPoint GetSimilarPoint(IGCPoint ptQuery)
        {
            return (null);
        }

        public IGCPoint GetSimilarPoint(IGCPoint ptQuery, IGCXSection xsecQuery, bool bUseBasePolylines)
        {
            return (null);
        }

        public IGCSegment GetSimilarSegment(IGCSegment segQuery, IGCXSection xsecQuery)
        {
            return (null);
        }

        public IXSectionSlope GetSimilarSlope(IXSectionSlope slopeQuery, IGCXSection xsecQuery)
        {
            return (null);
        }

        public double GetSegmentSlope(IGCSegment segment, double dXOrign, out double dSplitRight)
        {
            // Slope queries delegate to the wrapped section.
            return (m_originalXSection.GetSegmentSlope(segment, dXOrign, out dSplitRight));
        }

        public double GetSegmentSlope(NLLocation segLoc1, NLLocation segLoc2, double dXOrign, out double dSplitRight)
        {
            return (m_originalXSection.GetSegmentSlope(segLoc1, segLoc2, dXOrign, out dSplitRight));
        }
        //end - station and offset methods

        private class XSection
        {
            /// <summary>
            /// One history entry: the slope pairs, the polyline and the node selected after the
            /// edit. The constructor stores the references it is given without copying them.
            /// </summary>
            public List<CutFillXSectionSlope> m_slopeFront { get; private set; }
            public SCS900Polyline m_plineFront { get; private set; }
            public NLLocation m_newNodeLoc { get; private set; }

            public XSection(SCS900Polyline plineFront, List<CutFillXSectionSlope> slopeFront, NLLocation newNodeLoc)
            {
                m_slopeFront = slopeFront;
                m_plineFront = plineFront;
                m_newNodeLoc = newNodeLoc;
            }
        }

        /// <summary>
        /// A step in section coordinates between two adjacent nodes, plus the name of the node it
        /// copies; the two copy methods use it to rebuild a mirrored side.
        /// </summary>
        private class NodeStep
        {
            private readonly double m_X;
            private readonly double m_Y;
            private readonly string m_Name;

            public double X
            {
                get { return m_X; }
            }

            public double Y
            {
                get { return m_Y; }
            }

            public string Name
            {
                get { return m_Name; }
            }

            public NodeStep(double x, double y, string name)
            {
                this.m_X = x;
                this.m_Y = y;
                this.m_Name = name;
            }
        }
    }
}
