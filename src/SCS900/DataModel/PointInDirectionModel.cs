/*
 * Computes a point at a given direction and horizontal distance from a base point supplied by a
 * point selection model. The direction and distance come either from the property setters or from
 * AddNewPoint, which derives both from a picked point. Any change discards the computed point, so
 * CreatePointInDirection must be called afterwards to rebuild it. The computed point is what marks
 * the model ready to save and what the plan view draws.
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
    public class PointInDirectionModel : BaseCogoModel
    {
        IGCPoint _point;
        double _deflection;
        double _hOffset;
        double _vOffset;
        /// <summary>
        /// Supplies the base point; its Point must be set before AddNewPoint,
        /// CreatePointInDirection or drawing is used.
        /// </summary>
        BasePointSelectionModel _pointSelectionModel;

        #region override members

        public override bool IsIntialState => _point == null;

        public override bool IsReadyToSave => _point != null;

        #endregion

        public IGCPoint Point => _point;

        public double DeflectionAngle
        {
            get => _deflection;
            set
            {
                // Setting the same value keeps the computed point; only a real change discards it.
                if (_deflection != value)
                {
                    _deflection = value;
                    ClearPoint();
                }
            }
        }

        public double HOffset
        {
            get => _hOffset;
            set
            {
                if (_hOffset != value)
                {
                    _hOffset = value;
                    ClearPoint();
                }
            }
        }

        public double VOffset
        {
            get => _vOffset;
            set
            {
                if (_vOffset != value)
                {
                    _vOffset = value;
                    ClearPoint();
                }
            }
        }

        public BasePointSelectionModel PointSelectionModel => _pointSelectionModel;

        public PointInDirectionModel(BasePointSelectionModel pointSelectionModel)
            : base()
        {
            _pointSelectionModel = pointSelectionModel;
            _deflection = _hOffset = _vOffset = 0;
        }

        // Method called when a new point has been selected by the user
        public override bool AddNewPoint(IGCPoint point, out NLSmartString errorMsg)
        {
            errorMsg = null;

            // Inverse returns the distance from the base to the picked location and writes the
            // direction into _deflection, so one pick replaces both values while the vertical
            // offset is left as it was.
            _hOffset = _pointSelectionModel.Point.Location.Inverse(point.Location, out _deflection);
            // The picked point itself is not kept; the result is rebuilt by
            // CreatePointInDirection.
            ClearPoint();
            return true;
        }

        private void ClearPoint()
        {
            Reset();
        }

        public override void Reset()
        {
            _point = null;
        }

        public override void Undo()
        {
            Reset();
        }

        public void CreatePointInDirection()
        {
            // Travels from the base location along _deflection for _hOffset, in plan only.
            _point = new LocationPoint(_pointSelectionModel.Point.Location.Traverse2D(_deflection, _hOffset));
        }

        #region Plan drawing

        public override IEnumerable<IMapObject> GetPlanMapObjects(IGCUIFactory UI)
        {
            List<IMapObject> planMapObjects = new List<IMapObject>();
            // Nothing is drawn until a point has been computed.
            if (_point != null)
            {
                // line between point 1 and 2
                planMapObjects.Add(CreateMapLineObject(_pointSelectionModel.Point.Location,
                    _point.Location, Color.Red, true, 2, true));

                // points
                planMapObjects.Add(CreateSelectedPlanMapPointObject(_point, Color.LimeGreen, UI));
            }
            return planMapObjects;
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
