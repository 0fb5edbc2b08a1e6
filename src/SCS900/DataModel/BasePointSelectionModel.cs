/*
 * Holds one picked point for a coordinate-geometry step. AddNewPoint stores the point exactly as
 * given and builds a separate working LocationPoint from its location. SetElevation and
 * RestoreToOriginalPoint each rebuild that working copy from scratch. Reset and Undo clear only
 * the working point, so IsIntialState turns true and IsReadyToSave false while the stored original
 * stays. The plan map shows the working point in blue, and no report is produced.
 */
using System.Collections.Generic;
using System.Drawing;
using Brimeto.Notelib;
using Brimeto.SCS900.Framework;
using Brimeto.SCS900.Framework.Converter;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.Map;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.UI;

namespace Brimeto.SCS900.DataModel
{
    public class BasePointSelectionModel : BaseCogoModel
    {
        private IGCPoint _OriginalOriginPoint;
        private IGCPoint _OriginalPoint;
        private IGCPoint _Point;

        public IGCPoint OriginalOriginPoint
        {
            get { return _OriginalOriginPoint; }
        }

        public IGCPoint OriginalPoint
        {
            get { return _OriginalPoint; }
        }

        public IGCPoint Point
        {
            get { return _Point; }
        }

        public NLSmartString PointInfo
        {
            get
            {
                // The text is empty when nothing has been picked, the point's name when it has
                // one, and otherwise its formatted coordinates.
                if (_OriginalPoint == null)
                {
                    return NLSmartString.Empty;
                }
                if (_OriginalPoint.Name != null)
                {
                    return NLSmartString.FromFixedText(_OriginalPoint.Name);
                }
                // y is formatted and passed first and x second into the label format.
                NLSmartString y = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.CoordinatesSEE).ToString(_OriginalPoint.Location.y, false, false);
                NLSmartString x = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.CoordinatesNEE).ToString(_OriginalPoint.Location.x, false, false);
                return SCS900Strings.Lbl_NE_ValueFormat(y, x);
            }
        }

        public override bool IsIntialState
        {
            get
            {
                return _Point == null;
            }
        }

        public override bool IsReadyToSave
        {
            get
            {
                return _Point != null;
            }
        }

        public BasePointSelectionModel()
        {
            _Point = null;
            _OriginalPoint = null;
            _OriginalOriginPoint = null;
        }

        public bool AddNewPoint(IGCPoint point, out NLSmartString errorMsg, bool bOriginalOriginPoint)
        {
            errorMsg = null;
            _OriginalPoint = point;
            // A new object is built from the location alone, so later edits to the working point
            // never change the point that was passed in.
            _Point = new LocationPoint(point.Location);
            if (bOriginalOriginPoint)
            {
                // At this moment both fields refer to the same object. SetElevation later assigns
                // a new object to _Point, so this field keeps the location as it was when picked.
                _OriginalOriginPoint = _Point;
            }
            return true;
        }

        public override bool AddNewPoint(IGCPoint point, out NLSmartString errorMsg)
        {
            // The single-argument form always records the point as the origin point.
            return AddNewPoint(point, out errorMsg, true);
        }

        public void RestoreToOriginalPoint()
        {
            // AddNewPoint must have run first; if OriginalPoint is null, this line throws.
            _Point = new LocationPoint(OriginalPoint.Location);
        }

        public void SetElevation(double dElevation)
        {
            // x and y are kept and only z is replaced. _Point must be set, or this throws.
            _Point = new LocationPoint(new NLLocation(_Point.Location.x, _Point.Location.y, dElevation));
        }

        public override void Reset()
        {
            // OriginalPoint is kept, so RestoreToOriginalPoint still works after a reset.
            _Point = null;
        }

        public override void Undo()
        {
            Reset();
        }

        public override IEnumerable<IMapObject> GetPlanMapObjects(IGCUIFactory UI)
        {
            List<IMapObject> objList = new List<IMapObject>();
            // The list is empty when no working point exists.
            if (_Point != null)
            {
                objList.Add(CreateSelectedPlanMapPointObject(_Point, Color.Blue, UI));
            }
            return objList;
        }

        public override Report GenerateReport()
        {
            // Callers receive null here and must handle it.
            return null;
        }
    }
}
