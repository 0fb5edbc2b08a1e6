using System.Collections.Generic;
using Brimeto.Notelib;

namespace Brimeto.SCS900.Framework.Data
{
    /// <summary>
    /// The design section of a road at a station: its surfaces (polylines of plan locations with
    /// elevations, from left to right) and side slopes, and the plane that maps them onto the
    /// section.
    /// </summary>
    public interface IGCXSection
    {
        double Station { get; }

        /// <summary>The centre line's location at the station.</summary>
        NLLocation StationLoc { get; }

        /// <summary>The plan direction of the section's +x, to the right of the centre line.</summary>
        double PlanAzimuth { get; }

        IXSectionPlane XSectionPlane { get; }

        /// <summary>The section's surfaces; the type mask is not used to filter.</summary>
        IEnumerable<IGCPolyline> GetPolylines(uint segType = uint.MaxValue);

        /// <summary>The section's side slopes of the sources in the mask (SlopeType bits); a road's are all DESIGN_AND_TIE.</summary>
        IEnumerable<IXSectionSlope> GetSlopes(uint segType);

        /// <summary>The surfaces the section is built from, before any offset; the type mask is not used to filter.</summary>
        IEnumerable<IGCPolyline> GetBasePolylines(uint segType = uint.MaxValue);

        /// <summary>The centre line's point of the section, with its elevation.</summary>
        NLLocation GetCenterLineLocation();

        /// <summary>
        /// The grade (rise over run) of the segment going out from the centre line, at the distance
        /// along it, and at its end; the "no value" marker for a vertical segment or none.
        /// </summary>
        double GetSegmentSlope(IGCSegment segment, double distance, out double endGrade);

        /// <summary>The grade going out from the centre line between the two locations, as for a segment.</summary>
        double GetSegmentSlope(NLLocation location1, NLLocation location2, double distance, out double endGrade);

        /// <summary>The segment moved down by the offset, straight down or square to it; null for no segment.</summary>
        IGCSegment OffsetXSectionSegment(IGCSegment segment, double offset, ShapeOffsetType offsetType);

        /// <summary>The segment between the points, moved down by the offset; null when a point is missing.</summary>
        IGCSegment OffsetXSectionSegment(IGCPoint point1, IGCPoint point2, double offset, ShapeOffsetType offsetType);

        /// <summary>This section's node that matches the node of the other section (same name and side), or null.</summary>
        IGCPoint GetSimilarPoint(IGCPoint point, IGCXSection xsection);

        /// <summary>This section's segment between the nodes that match the other section's segment's, or null.</summary>
        IGCSegment GetSimilarSegment(IGCSegment segment, IGCXSection xsection);

        /// <summary>The section with its surfaces moved up by the offset (down for a subgrade, which is negative), vertically or square to them.</summary>
        IGCXSection CreateGradeOffsetXSection(double offset, ShapeOffsetType offsetType);

        /// <summary>The plan location (with the surface's elevation) at the offset along the section.</summary>
        NLLocation GetOffsetLoc(double dOffset);

        /// <summary>The ends (in section coordinates) of the surface's segment across the offset; false when none is.</summary>
        bool GetXSectionSegmentLoc(double dOffset, out NLLocation loc1, out NLLocation loc2);

        /// <summary>The box (in section coordinates) that holds the section's nodes.</summary>
        NLExtents GetXSectionExtent();

        /// <summary>The box (in section coordinates) that holds the base surfaces' nodes.</summary>
        NLExtents GetBaseXSectionExtent();

        /// <summary>The box (in section coordinates) that holds all the section holds.</summary>
        NLExtents GetFullXSectionExtents();

        /// <summary>This section's node that matches the node of the section itself.</summary>
        IGCPoint GetSimilarPoint(IGCPoint ptQuery);

        /// <summary>This section's node that matches the other section's, among the base surfaces' or the surfaces' nodes.</summary>
        IGCPoint GetSimilarPoint(IGCPoint ptQuery, IGCXSection xsecQuery, bool bUseBasePolylines);

        /// <summary>This section's slope on the same side as the other section's slope, or null.</summary>
        IXSectionSlope GetSimilarSlope(IXSectionSlope slopeQuery, IGCXSection xsecQuery);

        /// <summary>The section's lowest node; null when the section has none with an elevation.</summary>
        XSectionMinPoint XSMin { get; }
    }
}
