using Brimeto.Notelib;

namespace Brimeto.SCS900.Framework.Data
{
    /// <summary>
    /// A line stationed along its length, that points are set out from by station and offset
    /// (right positive).
    /// </summary>
    public interface IGCAlignment
    {
        IGCPolyline PolyLine { get; }

        StationPoint StartStationPoint { get; }

        StationPoint EndStationPoint { get; }

        /// <summary>The location at the station and offset from the line itself.</summary>
        NLLocation GetOffsetLocToOriginal(double station, double offset);

        /// <summary>
        /// The station point abreast of the location, and its offset; with pastEnds, a location
        /// before the start or past the end is stationed along the line's extension.
        /// </summary>
        bool GetStationOffsetOfPoint(NLLocation location, out StationPoint stationPoint, out double offset, bool pastEnds);

        /// <summary>True when the station point is at a point of the line.</summary>
        bool IsTangentPointStation(StationPoint stationPoint);

        /// <summary>Turns the alignment to run from its end to its start.</summary>
        void ReversePolyline();

        /// <summary>The next station on by the station interval or at a point of the line; null at the end.</summary>
        StationPoint GetNextStation(StationPoint stationPoint, bool pastEnds);

        /// <summary>The station before by the station interval or at a point of the line; null at the start.</summary>
        StationPoint GetPreviousStation(StationPoint stationPoint, bool pastEnds);

        /// <summary>The elevation of the design surface abreast of the location, plus the subgrade offset (negative below it).</summary>
        double GetSurfaceGradeFromXSection(NLLocation location, double subgrade, ShapeOffsetType offsetType);

        /// <summary>True when the alignment has elevations (a road: a VAL).</summary>
        bool IsElevationDefined { get; }

        /// <summary>True when the alignment has design sections (a road: template stations).</summary>
        bool IsXSectionDefined { get; }

        /// <summary>The design section at the station, with its tie slopes when withTies; null when there is none.</summary>
        IGCXSection GetXSection(StationPoint stationPoint, bool withTies);

        /// <summary>The design section at the station, with its tie slopes; null when there is none.</summary>
        IGCXSection GetXSection(StationPoint stationPoint);

        /// <summary>The name of the alignment's line (a road's name).</summary>
        string FullName { get; }

        /// <summary>The first station that a template is applied at, and the template; false when there is none.</summary>
        bool GetFirstTemplateStation(ref StationPoint stationPoint, ref string templateName);

        /// <summary>The template station after the given one, and its template; false when there is none.</summary>
        bool GetNextTemplateStation(StationPoint current, ref StationPoint stationPoint, ref string templateName);
    }
}
