/*
 * Collects an ordered list of picked points into a temporary polyline, which can be closed by
 * re-picking the start. AddNewPoint handles each pick: it rejects repeats, turns a re-pick of the
 * first location into a close request that subscribers to OnCloseLineRequest approve, and
 * otherwise appends the point. Closing appends the first point again, so IsLineClose, Undo and
 * CreateTempLine all treat a closed line as one whose last entry is its first. GetPlanMapObjects
 * and CreateTempLine both walk the list in order, joining each point to the next.
 */
using System.Collections.Generic;
using System.Drawing;
using Brimeto.Notelib;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.Map;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.UI;

namespace Brimeto.SCS900.DataModel
{
    public class DefineTempLineModel : BaseCogoModel
    {
        List<IGCPoint> _points;
        /// <summary>
        /// Backing delegate for OnCloseLineRequest; when nobody has subscribed it is null, and a
        /// re-pick of the start is then simply refused.
        /// </summary>
        CloseLineRequestHandler CloseLineRequest;

        #region Event Registration

        public delegate bool CloseLineRequestHandler(NLSmartString msg);

        public event CloseLineRequestHandler OnCloseLineRequest
        {
            add
            {
                CloseLineRequest += value;
            }
            remove
            {
                CloseLineRequest -= value;
            }
        }

        #endregion

        public List<IGCPoint> Points => _points;

        #region Override members

        public override bool IsIntialState => _points.Count == 0;

        /// <summary>
        /// Two points make one segment, the least CreateTempLine will build a polyline from.
        /// </summary>
        public override bool IsReadyToSave => _points.Count >= 2;

        #endregion

        #region Public members

        /// <summary>
        /// Three points are needed before closing yields more than a back-and-forth line; CloseLine
        /// checks the same count.
        /// </summary>
        public bool IsReadyToClose => _points.Count >= 3;

        #endregion

        public DefineTempLineModel()
            : base()
        {
            _points = new List<IGCPoint>();
        }

        public override bool AddNewPoint(IGCPoint point, out NLSmartString errorMsg)
        {
            errorMsg = null;
            // first check for duplicate point
            foreach (IGCPoint p in _points)
            {
                // The first point is exempt here so that a re-pick of it reaches the closing
                // branch below instead of being dropped as a repeat.
                if (point == p && point != _points[0])
                {
                    // don't add duplicate point
                    return false;
                }
            }
            // if the point is same as first point, close the polyline
            if (_points.Count > 0 && _points[0].Location.IsEqual2d(point.Location))
            {
                // With only one or two points, or once the line is closed, re-picking the start is
                // refused rather than added, since it would close nothing.
                if (_points.Count > 2 && !IsLineClose())
                {
                    NLSmartString closeLineMsg = SCS900Strings.Msg_CloseAlignment;
                    // The handler's answer decides; if there is no handler or it declines, the
                    // list is left untouched and the pick is refused.
                    if (CloseLineRequest != null &&
                        CloseLineRequest(closeLineMsg))
                    {
                        // close the polyline
                        return CloseLine(out errorMsg);
                    }
                }
                return false;
            }
            // finally add the point to the sequence
            _points.Add(point);
            return true;
        }

        public override void Reset()
        {
            _points.Clear();
        }

        public override void Undo()
        {
            if (_points.Count > 0)
            {
                // After a close this removes the appended copy of the first point, which reopens
                // the line.
                _points.RemoveAt(_points.Count - 1);
            }
        }

        #region Plan drawing

        public override IEnumerable<IMapObject> GetPlanMapObjects(IGCUIFactory UI)
        {
            List<IMapObject> planMapObjects = new List<IMapObject>();
            for (int i = 0; i < _points.Count; i++)
            {
                // point object
                planMapObjects.Add(CreateSelectedPlanMapPointObject(_points[i], Color.Blue, UI));

                // draw a line between start point and current point
                if (i != 0)
                {
                    // Joins each point to the one before it, so n points draw n markers and n - 1
                    // lines.
                    planMapObjects.Add(CreateMapLineObject(_points[i - 1].Location,
                        _points[i].Location, Color.Blue, true, 2));
                }
            }
            return planMapObjects;
        }
        #endregion

        #region Helper methods

        public bool IsLineClose()
        {
            if (_points.Count < 3)
                return false;
            // check the first and last points
            return _points[0] == _points[_points.Count - 1];
        }

        public bool CloseLine(out NLSmartString errorMsg)
        {
            errorMsg = null;
            if (_points.Count < 3)
                return false;
            // The same first point object is appended, and that object is what IsLineClose
            // compares against.
            _points.Add(_points[0]);
            return true;
        }

        public IGCPolyline CreateTempLine()
        {
            if (!IsReadyToSave)
                return null;

            SCS900Polyline line = new SCS900Polyline();

            // Set POB
            line.SetPOB(_points[0].Location);

            // For a closed triangle stored as A, B, C, A there are four entries, giving three
            // segments: A-B, B-C and C-A.
            for (int i = 0; i < _points.Count - 1; i++)
            {
                NLLineSegment newSeg = new NLLineSegment(_points[i].Location, _points[i + 1].Location, false, 0, 0);
                line.AddSegment(newSeg);
            }

            // Stationing is recomputed once, after all segments have been added.
            line.ReStation();
            return line;
        }

        #endregion

        #region Report

        public override Report GenerateReport()
        {
            return null;
        }

        #endregion
    }
}
