/*
 * Draws and reports an angle defined by three points. The plan view takes the base class's map
 * objects and adds a blue line from the first point to the second once two points exist, and from
 * the second to the third once exactly three exist. The report computes the included angle of the
 * three locations and formats it as an angle. A detailed report lists the angle and each point's
 * name or coordinates; any other report type gives a single labelled value.
 */
using System.Collections.Generic;
using System.Drawing;
using Brimeto.Notelib;
using Brimeto.SCS900;
using Brimeto.SCS900.Data.DataManagement;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.Map;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.UI;
using Brimeto.SCS900.Framework.Converter;
using Brimeto.SCS900.Framework.Model;

namespace Brimeto.SCS900.DataModel
{
	public class ComputeAngleModel : BaseThreePointsCogoModel
	{
		public ComputeAngleModel()
		{
        }

        #region BaseModel Members
        public override IEnumerable<IMapObject> GetPlanMapObjects(IGCUIFactory UI)
        {
            List<IMapObject> mapObjects = new List<IMapObject>();

            mapObjects.AddRange(base.GetPlanMapObjects(UI));
        
            // With two points only the first leg is drawn. The second leg needs a count of exactly
            // three, so a list holding more than three points draws only the first leg.
            if (this.m_points.Count > 1)
            {
                mapObjects.Add(this.CreateMapLineObject(m_points[0].Location,
                                                        m_points[1].Location,
                                                        Color.Blue,
                                                        true, 2));
            }
            
            if (this.m_points.Count == 3)
            {
                mapObjects.Add(this.CreateMapLineObject(m_points[1].Location,
                                                        m_points[2].Location,
                                                        Color.Blue,
                                                        true, 2));
            }
            return mapObjects;
        }

        public override Report GenerateReport()
        {
            Report report  = new Report(SCS900Strings.Lbl_ComputeAngle);

            double rAngle;
            // Indices 0 to 2 are read directly, so the model must hold at least three points
            // before a report is generated; with fewer, the list index is out of range.
            NLMath.IncludedAngle(m_points[0].Location,
                                 m_points[1].Location,
                                 m_points[2].Location,
                                 out rAngle);
            NLSmartString angleValue = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.Angle).ToString(rAngle, false, false);

            // Detailed reports get two groups: the angle alone, then one row per point. Any other
            // report type gets one group holding a single label-and-value line.
            if (ReportType == ReportType.Detailed)
            {
                ReportGroupItem angleGroup = new ReportGroupItem();
                ReportItem reportAngle = new ReportItem(SCS900Strings.Lbl_Angle, angleValue);
                angleGroup.AddItem(reportAngle);
                report.AddGroupItem(angleGroup);

                ReportGroupItem pointsGroup = new ReportGroupItem();
                IDoubleFormatter eastingF  = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.Easting);
                IDoubleFormatter northingF = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.Northing);

                for (int i = 0; i < m_points.Count; ++i)
                {
                    IGCPoint point = m_points[i];

                    NLSmartString pointValue;
                    // An unnamed point is shown by its coordinates, with northing taken from the
                    // location's y first and easting from x second.
                    if (string.IsNullOrEmpty(point.Name))
                    {
                        NLLocation location = point.Location;
                        pointValue = SCS900Strings.Lbl_NE_ValueFormat(northingF.ToString(location.y), eastingF.ToString(location.x, false, true));
                    }
                    else
                    {
                        pointValue = NLSmartString.FromFixedText(point.Name);
                    }

                    NLSmartString pointLabel;
                    // Labels follow the index, so every index from 2 upward gets the third-point
                    // label.
                    if (i == 0)
                    {
                        pointLabel = SCS900Strings.Lbl_First_Point;
                    }
                    else if (i == 1)
                    {
                        pointLabel = SCS900Strings.Lbl_Second_Point;
                    }
                    else
                    {
                        pointLabel = SCS900Strings.Lbl_Third_Point;
                    }

                    pointsGroup.AddItem(new ReportItem(pointLabel, pointValue));
                }
                report.AddGroupItem(pointsGroup);
            }
            else
            {
                NLSmartString angleSummary = SCS900Strings.ValueLabelWithValueFormat(SCS900Strings.Lbl_Angle, angleValue);
                ReportGroupItem summaryGroup = new ReportGroupItem(0u, angleSummary, null);
                report.AddGroupItem(summaryGroup);
            }
            
            return report;
        }

        #endregion
    }
}
