using System.Collections.Generic;
using Brimeto.Notelib;
using Brimeto.SCS900.Data.ProData;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.UI;

namespace Brimeto.SCS900.DataModel
{
	/// <summary>
	/// A custom <see cref="RoadTemplateSelectionModel"/>  which use the <see cref="IKeyInRoadTemplateEditor"/> and <see cref="IShapeObjectDB"/> service.
	/// </summary>
	public class RoadTemplateSelectionModel : RoadSelectionModel
	{
		#region Private Members
		private readonly List<TemplateStation> _templateStations;
		private IKeyInRoadTemplateEditor _templateEditor;
		private IShapeObjectDB _shapeObjectDB;
		private NLSmartString _templateInfo;
		private bool _hasNextTemplate;
		private bool _hasPrevTemplate;
		private IGCPanelMapControl _mapControl;
		#endregion

		#region Public Properties
		/// <summary>
		/// Template info of current station location
		/// </summary>
		public NLSmartString TemplateInfo { get { return _templateInfo; } private set { _templateInfo = value; } }

		/// <summary>
		/// Indicate whether current location has next templating point 
		/// </summary>
		public bool HasNextTemplate { get { return _hasNextTemplate; } private set { _hasNextTemplate = value; } }

		/// <summary>
		/// Indicate whether current location has previous template point
		/// </summary>
		public bool HasPrevTemplate { get { return _hasPrevTemplate; } private set { _hasPrevTemplate = value; } }

      public IGCPanelMapControl CurrentMapControl { get { return _mapControl; } set { _mapControl = value; } }
		#endregion

		#region Constructors
		/// <summary>
		/// Constructor of <see cref="RoadTemplateSelectionModel"/>
		/// </summary>
		/// <param name="templateEditor">The <see cref="IKeyInRoadTemplateEditor"/> service.</param>
		/// <param name="shapeObjectDB">The <see cref="IShapeObjectDB"/> service.</param>
		public RoadTemplateSelectionModel(IKeyInRoadTemplateEditor templateEditor, IShapeObjectDB shapeObjectDB)
		{
			_templateStations = new List<TemplateStation>();
			_templateEditor = templateEditor;
			ShouldAllowHALOnly = false;
			_shapeObjectDB = ShapeObjectDB = shapeObjectDB;
		}
		#endregion

		#region Element Config
		/// <summary>
		/// This functions configure the <see cref="RoadTemplateSelectionModel.HasPrevTemplate"/> and <see cref="RoadTemplateSelectionModel.HasNextTemplate"/>
		/// to <b>true</b> or <b>false</b> according to the next or previous templates points are exists . 
		/// It also configure the <see cref="RoadTemplateSelectionModel.TemplateInfo"/> property with information of the current station.
		/// </summary>
		/// <param name="stationPoint">Current <see cref="StationPoint"/> to process</param>
		public void UpdateTemplateInfo(StationPoint stationPoint)
		{
			StationPoint = stationPoint;
			bool hasNextTemplate = false;
			bool hasPrevTemplate = false; 
			string templateName;
			StationPoint templateStationPoint;
			
		   if (IsTemplateStation(stationPoint.Station, out templateName, out templateStationPoint))
		   {
			   stationPoint = templateStationPoint;

				if (_templateStations.Count > 1)
				{
					if (_templateStations[0].StationPoint == stationPoint)
					 hasNextTemplate = true;
					else if (_templateStations[_templateStations.Count - 1].StationPoint == stationPoint)
					 hasPrevTemplate = true;
					else
					{
						hasNextTemplate = true;
						hasPrevTemplate = true;
					}
				}
		   }
			
		   TemplateName = templateName;

		   string templateInfo = templateName;
		   if (templateInfo == null && _templateStations.Count > 0)
		   {
			   if (stationPoint.Station < _templateStations[0].StationPoint.Station)
			   {
				   templateInfo = Strings.I_BeforeStartStationCode + _templateStations[0].TemplateName;
                   hasNextTemplate = true;
			   }
			   else if (stationPoint.Station > _templateStations[_templateStations.Count - 1].StationPoint.Station)
			   {
				   templateInfo = _templateStations[_templateStations.Count - 1].TemplateName + Strings.I_AfterEndStationCode;
				   hasPrevTemplate = true;
			   }
			   else
			   {
				   for (int i = 0; i < _templateStations.Count - 1; i++)
				   {
					   TemplateStation startStation = _templateStations[i];
					   if (stationPoint.Station >= startStation.StationPoint.Station)
					   {
						   TemplateStation endStation = _templateStations[i + 1];
						   if (stationPoint.Station <= endStation.StationPoint.Station)
						   {
							   templateInfo = startStation.TemplateName + Strings.I_BetweenStationsCode + endStation.TemplateName;
							   hasPrevTemplate = true;
							   hasNextTemplate = true;
							   break;
						   }
					   }
				   }
			   }
		   }
		   
			if (templateInfo != null)
			{
				TemplateInfo = NLSmartString.FromFixedText(templateInfo);
			}
			else if (_templateStations.Count > 0)
			{
				TemplateInfo = NLSmartString.Empty;
			}
			else
			{
				TemplateInfo = SCS900Strings.Lbl_NoTemplates;
			}

		   HasNextTemplate = hasNextTemplate;
		   HasPrevTemplate = hasPrevTemplate;
		}

		/// <summary>
		/// Search for a template station by the given station.
		/// </summary>
		/// <param name="station">The station location.</param>
		/// <param name="templateName">The template name at the given station.</param>
		/// <param name="stationPoint">The <see cref="StationPoint"/> of the template station.</param>
		/// <returns>False if there is no template station</returns>
		private bool IsTemplateStation(double station, out string templateName, out StationPoint stationPoint)
		{
			templateName = null;
			stationPoint = null;

			foreach (TemplateStation templateStation in _templateStations)
			{
				if (NLMath.IsSameDistance(station, templateStation.StationPoint.Station))
				{
					templateName = templateStation.TemplateName;
					stationPoint = templateStation.StationPoint;
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Search for a template station at the current station.
		/// </summary>
		/// <param name="templateName">The template name at the current station.</param>
		/// <param name="stationPoint">The <see cref="StationPoint"/> of the template station.</param>
		/// <returns>False if there is no template station</returns>
		public bool IsTemplateStation(out string templateName, out StationPoint stationPoint)
		{
			return IsTemplateStation(StationPoint.Station, out templateName, out stationPoint);
		}

		/// <summary>
		/// Remove <see cref="TemplateStation"/> from the current <see cref="IGCAlignment"/>. The XLines of the <see cref="TemplateStation"/> will also be removed.
		/// If the given station is not a <see cref="TemplateStation"/> the operation will fail.
		/// </summary>
		/// <returns>True if the operation succeed, otherwise return false.</returns>
		public bool RemoveTemplateStation()
		{
			string templateName;
			StationPoint stationPoint;
			
			if (!IsTemplateStation(out templateName, out stationPoint))
				return false;
	
			IGCPolyline polyline = Alignment.PolyLine;
			ProRoadingAlignment proRoadingAlignment = Alignment as ProRoadingAlignment;
			
			if (proRoadingAlignment == null || proRoadingAlignment.IsOpen == false)
				return false;

			_templateEditor.Activate(proRoadingAlignment.RoadID,proRoadingAlignment.HalID,stationPoint.Station);

			//remove all xlines of the station and the template station
			_templateEditor.DeleteTemplate();
			_templateEditor.Deactivate();

			for (int i = 0 ; i < _templateStations.Count ; i++)
			{
				if (_templateStations[i].StationPoint == stationPoint)
				{
					_templateStations.RemoveAt(i);
					break;
				}
			}

			_templateEditor.DeleteXLinesAtStation();
			
			_shapeObjectDB.GetRoadDoc().SaveRoadFile();
			_shapeObjectDB.GetRoadDoc().ResetCrossSectionCache();

			ReloadRoad();

			polyline.UpdateStationOrigin();

			RefreshTemplateStations();
			UpdateTemplateInfo(stationPoint);

			return true;
		}

		/// <summary>
		/// Refresh the <see cref="TemplateStation"/> internal list at the currecnt <see cref="IGCAlignment"/>
		/// </summary>
		public void RefreshTemplateStations()
		{
			string templateName = null;
			_templateStations.Clear();

			if (Alignment != null)
			{
				StationPoint stationPoint = null;
				if (Alignment.GetFirstTemplateStation(ref stationPoint, ref templateName))
				{
					_templateStations.Add(new TemplateStation(stationPoint, templateName));
				}

				string newTemplateName = null;
				while (Alignment.GetNextTemplateStation(stationPoint, ref stationPoint, ref newTemplateName))
				{
					_templateStations.Add(new TemplateStation(stationPoint, newTemplateName));
				}
			}

			TemplateName = templateName;

			if (_templateStations.Count > 0)
			{
				StationPoint = _templateStations[0].StationPoint;
			}
			else if (Alignment != null)
			{
				StationPoint = Alignment.StartStationPoint;
			}
		}
		#endregion

		#region Active Alignment components
		/// <summary>
		/// (Inherited) Add a new line to the active alignment.
		/// </summary>
		/// <param name="polyline">The <see cref="IGCPolyline"/> to add.</param>
		/// <param name="errorMsg">Error string to be set if the add opertaion failed.</param>
		/// <returns>True if the adding operation succeed otherwise return false.</returns>
		public override bool AddNewLine(IGCPolyline polyline, out NLSmartString errorMsg)
		{
			if (!base.AddNewLine(polyline, out errorMsg))
				return false;

         RefreshTemplateStations();

         if (StationPoint != null)
         {
            UpdateTemplateInfo(StationPoint);
         }


			return true;
		}

		/// <summary>
		/// (Inherited) Add a new point to the active alignment
		/// </summary>
		/// <param name="point">The <see cref="IGCPoint"/> to add.</param>
		/// <param name="errorMsg">Error string to be set if the add opertaion failed.</param>
		/// <returns>True if the adding operation succeed otherwise return false.</returns>
      public override bool AddNewPoint(IGCPoint point, out NLSmartString errorMsg)
      {
         errorMsg = null;

			if (Alignment == null)
				return false;

			StationPoint stationPoint = null;
			double offset;

			if (!Alignment.GetStationOffsetOfPoint(point.Location, out stationPoint, out offset, true))
				return false;

			foreach (TemplateStation templateStation in _templateStations)
			{
				if (System.Math.Abs(stationPoint.Station - templateStation.StationPoint.Station) <= CurrentMapControl.DeviceDistanceToView(5))
				{
					stationPoint = templateStation.StationPoint;
					break;
				}
			}

			UpdateTemplateInfo(stationPoint);

		   return true;
      }
      #endregion

      #region GoToPreviousTemplateStation

      /// <summary>
		/// Move to the point of the previous template station
		/// </summary>
		/// <returns>true if the operation succeeded, otherwise return false</returns>
		public bool GoToPreviousTemplateStation()
		{
			if (_templateStations.Count == 0) return false;

			double currentStaion = StationPoint.Station;
			double startStation = _templateStations[0].StationPoint.Station;
			if (currentStaion <= startStation) return false;

			StationPoint newStationPoint = null;
			for (int i = _templateStations.Count - 1; i >= 0; i--)
			{
				double stationToCompare = StationPoint.Station;
				double templateStationStationToCompare = _templateStations[i].StationPoint.Station;
				if (stationToCompare > templateStationStationToCompare)
				{
					newStationPoint = _templateStations[i].StationPoint;
					break;
				}
			}
			if(newStationPoint == null) return false;
			
			UpdateTemplateInfo(newStationPoint);
			return true;
		}

		#endregion

		#region GoToNextTemplateStation
		/// <summary>
		/// Move to the point of the next template station
		/// </summary>
		/// <returns>true if the operation succeeded, otherwise return false</returns>
		public bool GoToNextTemplateStation()
		{
			if (_templateStations.Count == 0) return false;

			double currentStaion = StationPoint.Station;
			double endStaion = _templateStations[_templateStations.Count-1].StationPoint.Station;
			if (currentStaion >= endStaion) return false;

			StationPoint newStationPoint = null;
			for (int i = 0; i < _templateStations.Count; i++)
			{
				double stationToCompare = StationPoint.Station;
				double templateStationStationToCompare = _templateStations[i].StationPoint.Station;
				if (stationToCompare < templateStationStationToCompare)
				{
					newStationPoint = _templateStations[i].StationPoint;
					break;
				}
			}

			if(newStationPoint == null) return false;
			
			UpdateTemplateInfo(newStationPoint);
			return true;
		}
		#endregion


		#region UI Model Methods
		/// <summary>
		/// Overriete the <see cref="RoadSelectionModel.GoToNextStation"/>  by also call the <see cref="UpdateTemplateInfo"/> method.
		/// </summary>
		/// <returns></returns>
		public override bool GoToNextStation()
		{
			if (!base.GoToNextStation())
				return false;

			UpdateTemplateInfo(StationPoint);
			return true;
		}

		/// <summary>
		/// Overriete the <see cref="RoadSelectionModel.GoToPreviousStation"/>  by also call the <see cref="UpdateTemplateInfo"/> method.
		/// </summary>
		/// <returns></returns>
		public override bool GoToPreviousStation()
		{
			if (!base.GoToPreviousStation())
				return false;

			UpdateTemplateInfo(StationPoint);
			return true;
		}
		#endregion
	}
}
