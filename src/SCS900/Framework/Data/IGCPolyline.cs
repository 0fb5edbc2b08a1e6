using Brimeto.Notelib;

namespace Brimeto.SCS900.Framework.Data
{
    /// <summary>
    /// A line that segments can be added to.
    /// </summary>
    public interface IGCPolyline : IGCReadonlyPolyline
    {
        void AddSegment(IGCSegment segment);

        /// <summary>What the line is when it is a reference line: a road's centre line is an alignment.</summary>
        PolylineType Type { get; }

        /// <summary>Stations the segments one after the other again, from the line's start station.</summary>
        void UpdateStationOrigin();

        /// <summary>The line as a chain of straight and arc segments.</summary>
        SCS900Polyline ConvertToPolySeg();

        /// <summary>The line's name as a display text.</summary>
        NLSmartString ToSmartString();
    }
}
