using System;
using System.Collections.Generic;
using Brimeto.Notelib;
using Brimeto.SCS900.Data.ProData;

namespace Brimeto.SCS900.Framework.Data
{
    /// <summary>
    /// The job database as the models use it.
    /// </summary>
    public interface IShapeObjectDB
    {
        /// <summary>A point name that no job point has yet.</summary>
        string GetNextAvailablePointName();

        /// <summary>The name if it is free, else the next free name counted on from it.</summary>
        string GetNextAvailablePointName(string name);

        /// <summary>Adds a new point to the job and returns it.</summary>
        IGCPoint CreateJobPoint(NLLocation location, string name);

        /// <summary>A copy of the attributes of a job point or line.</summary>
        IShapeAttributeMap CreateAttributeMap(IGCShapeObject shapeObject);

        /// <summary>Replaces the attributes of a job point or line.</summary>
        void SetAttributeValues(IGCShapeObject shapeObject, IShapeAttributeMap attributes);

        /// <summary>A new line, not in the job until it is added.</summary>
        IGCPolyline CreateJobPolyline();

        void AddJobPolyline(IGCPolyline polyline);

        /// <summary>A straight segment for the line between two points.</summary>
        IGCSegment CreateLineSegment(IGCPolyline polyline, IGCPoint point1, IGCPoint point2, bool linkPoints);

        /// <summary>The job's lines within the extents, of the kinds the type mask names.</summary>
        IEnumerable<IGCPolyline> GetPolylines(NLExtents extents, uint objectTypes);

        /// <summary>True, with the line, when the point is a vertex of a job line.</summary>
        bool IsPointOnLine(IGCPoint point, out IGCPolyline polyline);

        /// <summary>Removes the line, and with deletePoints its points, from the job.</summary>
        void DeletePolyline(IGCPolyline polyline, bool deletePoints, Action<IGCPoint> pointDeleted);

        void DeletePoints(IEnumerable<IGCPoint> points);

        /// <summary>Removes a point from the job and from the lines through it.</summary>
        void DeleteLinePoint(IGCPoint point);

        /// <summary>The alignment of the line (a road's centre line gives the road) as the working alignment; null clears it.</summary>
        IGCAlignment SelectWorkingAlignment(IGCPolyline polyline);

        /// <summary>The job's roads.</summary>
        ProRoadDocument GetRoadDoc();
    }
}
