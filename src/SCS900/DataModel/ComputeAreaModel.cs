/*
 * Builds a closed polygon from an ordered list of points and reports its area, perimeter and, with
 * a thickness, a volume. Single points from AddNewPoint and polyline vertices from AddNewLine both
 * go through AddAreaPoint. AddAreaPoint rejects a repeat of either of the last two points and any
 * segment that crosses an earlier edge. A point that reaches the first point closes the shape: it
 * computes area and perimeter and sets the completed flag, and the next added point starts a new
 * shape. Undo, Reset, the map objects and the report all read the same point list and flag.
 */
using System.Collections.Generic;
using System.Diagnostics;
using Brimeto.Notelib;
using Brimeto.SCS900.Framework.Converter;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.Map;
using Brimeto.SCS900.Resources;
using System.Linq;
using Brimeto.SCS900.Framework.Model;
using Brimeto.SCS900.UI;

namespace Brimeto.SCS900.DataModel
{
	public class ComputeAreaModel : BaseCogoModel
	{
		#region Fields

		private readonly List<IGCPoint> _pts;
		private bool _isCompleted;
		private double _area;
		private double _perim;
		private double _thickness;
        
        private readonly ISearchRadius _searchRadius;

		#endregion Fields

		#region Properties

		public override bool IsIntialState
		{
			get { return _pts.Count == 0; }
		}

		public override bool IsReadyToSave
		{
			get { return _isCompleted; }
		}

		public bool IsReadyToCloseArea
		{
			get { return _pts.Count >= 3 && !_isCompleted; }
		}

		public double Thickness
		{
			get { return _thickness; }
			set { _thickness = value; }
		}

		#endregion Properties

		#region Initial a new instance of the class

		public ComputeAreaModel(ISearchRadius searchRadiusGetter)
		{
			_pts = new List<IGCPoint>();
			
            _searchRadius = searchRadiusGetter;
            _thickness = 0.0;
            ResetTemp();
		}

#endregion Initial a new instance of the class

		#region Defined methods

		/// <summary>
		/// Returns false with a null message for a repeated point, and false with a message when
		/// the new segment would cross an earlier edge. The closing point is never stored, so the
		/// list holds each vertex once.
		/// </summary>
		private bool AddAreaPoint(IGCPoint point, out NLSmartString errorMsg, bool isSinglePoint)
		{
            Debug.Assert(point != null);
            errorMsg = null;

			if (_isCompleted)
			{
                Reset();
			}

            // Repeating the last point would add a zero-length edge.
            if (_pts.Count > 0 && _pts[_pts.Count - 1].Location.IsEqual2d(point.Location))
            {
                return false;
            }

            // Going back to the second-to-last point would fold the new edge back onto the
            // previous one.
            if (_pts.Count > 1 && _pts[_pts.Count - 2].Location.IsEqual2d(point.Location))
            {
                return false;
            }

            // With fewer than two stored points there are no earlier edges that the new segment
            // could cross.
            if (_pts.Count < 2)
            {
                _pts.Add(point);
                return true;
            }

            // A single point closes the shape only on an exact 2D match with the first point. A
            // polyline vertex also closes it when it lies within the search radius of the first
            // point.
            bool blIsLocToFirstPtOrCanCloseArea = point.Location.IsEqual2d(_pts[0].Location)
                   || (isSinglePoint == false
                       && point.Location.Inverse(_pts[0].Location) < _searchRadius.SearchRadius);
            bool blContadictionLinesExisted = false;

            // Each pass tests edge (i-1, i) against the new segment from the last point. The loop
            // stops before the last edge, which shares an endpoint with the new segment. When
            // closing, it also skips edge (0, 1), which touches the first point. For example, with
            // 4 points and a closing point, only edge (1, 2) is tested.
            int nStartIndex = (blIsLocToFirstPtOrCanCloseArea ? 2 : 1);
            for (int i = nStartIndex; i < _pts.Count - 1; i++)
            {
                NLLocation _;
                if (NLMath.LineXLine(_pts[i - 1].Location, _pts[i].Location,
                                     _pts[_pts.Count - 1].Location, point.Location, out _, true))
                {
                    blContadictionLinesExisted = true;
                }

                if (blContadictionLinesExisted)
                {
                    break;
                }
            }
            if (blContadictionLinesExisted)
            {
                errorMsg = SCS900Strings.Err_AreaLineCannotCrossItself;
                return false;
            }

            // The closing edge from the last point back to the first is implied, so the point is
            // not appended.
            if (blIsLocToFirstPtOrCanCloseArea)
            {
                RecalculateAreaAndPerim();
                return true;
            }

            _pts.Add(point);
            return true;
		}

		public override bool AddNewPoint(IGCPoint point, out NLSmartString errorMsg)
		{
			return AddAreaPoint(point, out errorMsg, true);
		}

		public override bool AddNewLine(IGCPolyline polyline, out NLSmartString errorMsg)
		{
			errorMsg = null;

			// Stops at the first rejected vertex. Vertices accepted before it stay in the list.
			for (var i = 0; i < polyline.PointCount; i++)
			{
				if (!AddAreaPoint(polyline.GetPoint(i), out errorMsg, false))
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Shoelace formula plus the sum of edge lengths. For (0,0),(1,0),(1,1),(0,1) the cross
		/// terms are 0+1+1+0=2, which gives area 1 and perimeter 3+1=4.
		/// </summary>
		private void RecalculateAreaAndPerim()
		{
			var area = 0.0;
			var peri = 0.0;

			_isCompleted = true;
			for(var i = 1; i < _pts.Count; i++)
			{
				var p1 = _pts[i - 1].Location;
				var p2 = _pts[i].Location;
				area += (p1.x * p2.y) - (p2.x * p1.y);
				peri += p1.Inverse(p2);
			}

			if (_pts.Count > 1)
			{
				var p1 = _pts[_pts.Count - 1].Location;
				var p2 = _pts[0].Location;
				area += (p1.x * p2.y) - (p2.x * p1.y);
                var nDiff = p1.Inverse(p2);

                Debug.Assert(nDiff > 0);

				// The closing edge adds to the perimeter only when there are at least three
				// points.
				if (_pts.Count > 2)
				{
					peri += nDiff;
				}
    		}

			area /= 2;

			// Counter-clockwise order gives a positive sum and clockwise a negative one, so the
			// sign is dropped.
			area = System.Math.Abs(area);

			_area = area;
			_perim = peri;
		}

		/// <summary>
		/// Thickness is cleared here too, so Reset and every Undo set it back to zero.
		/// </summary>
		private void ResetTemp()
		{
			_isCompleted = false;
			_area = _perim = NLConstants.NL_MISSING_DOUBLE;
            _thickness = 0.0;
		}

		public bool CloseArea(out NLSmartString errorMsg)
		{
			if (IsReadyToCloseArea)
			{
				// Passing the first point itself gives an exact match, which closes the shape.
				return AddNewPoint(_pts[0], out errorMsg);
			}
			errorMsg = null;
			return false;
		}

		public override void Reset()
		{
			_pts.Clear();
			ResetTemp();
		}

		public override void Undo()
		{
			if (_pts.Count > 0)
			{
				// A completed shape only reopens, because the closing point was never stored. A
				// later Undo removes vertices.
				if (_isCompleted)
				{
					ResetTemp();
				}
				else
				{
					ResetTemp();
					_pts.RemoveAt(_pts.Count - 1);
				}
			}
		}

		public override IEnumerable<IMapObject> GetPlanMapObjects(IGCUIFactory UI)
		{
			var ls = new List<IMapObject>();
			// Draws each point and an edge from the previous point. The edge from the last point
			// back to the first is drawn only once the shape is completed.
			for (var i = 0; i < _pts.Count; i++)
			{
				ls.Add(CreateSelectedPlanMapPointObject(_pts[i], System.Drawing.Color.Blue, UI));
				
				if (i == 0)
				{
					if (_isCompleted)
					{
						ls.Add(CreateMapLineObject(_pts[_pts.Count - 1].Location, _pts[i].Location, System.Drawing.Color.Blue, true, 2));
					}
				}
				else
				{
					ls.Add(CreateMapLineObject(_pts[i - 1].Location, _pts[i].Location, System.Drawing.Color.Blue, true, 2));
				}
			}

			return ls;
		}

		public override Report GenerateReport()
		{
			var areaValue = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.Area).ToString(_area, false, true);
			var perimeterValue = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.Distance).ToString(_perim, false, true);
			var thicknessValue = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.Height).ToString(_thickness, false, true);

			// Abs keeps the volume positive for a negative thickness.
			var vol = System.Math.Abs(_area * _thickness);
			var volValue = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.Volume).ToString(vol, false, true);

			var report = new Report(SCS900Strings.Lbl_VolumeOfAreaAndThickness);
			// Only the simple report shows thickness and volume. Any other type lists area and
			// perimeter alone.
			if (ReportType == ReportType.Simple)
			{
				var areaAndPeriGItem = new ReportGroupItem();
				var areaValueRItem = new ReportItem(SCS900Strings.Lbl_Area, areaValue);
				var perimeterValueRItem = new ReportItem(SCS900Strings.Lbl_Perimeter, perimeterValue);
				var thicknessValueRItem = new ReportItem(SCS900Strings.Lbl_Thickness, thicknessValue);
				var volValueRItem = new ReportItem(SCS900Strings.Lbl_Volume, volValue);

				areaAndPeriGItem.AddItem(areaValueRItem);
				areaAndPeriGItem.AddItem(perimeterValueRItem);
				areaAndPeriGItem.AddItem(thicknessValueRItem);
				areaAndPeriGItem.AddItem(volValueRItem);

				report.AddGroupItem(areaAndPeriGItem);
			}
			else
			{
				var areaValue2 = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.Area).ToString(_area, false, true);
				var periValue = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.Distance).ToString(_perim, false, true);

				var areaAndPeriG = SCS900Strings.ValueLabelWithValueFormat(SCS900Strings.Lbl_Area, areaValue2);
				var areaAndPeriGItem = new ReportGroupItem(0, areaAndPeriG, null);
				report.AddGroupItem(areaAndPeriGItem);

				var periG = SCS900Strings.ValueLabelWithValueFormat(SCS900Strings.Lbl_Perimeter, periValue);
				var periGItem = new ReportGroupItem(0, periG, null);
				report.AddGroupItem(periGItem);
			}

			return report;
		}

		#endregion
	}
}
