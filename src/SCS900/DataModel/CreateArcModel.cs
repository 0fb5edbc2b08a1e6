/*
 * Models an arc from plan points: a start and an end point, plus either a third point on the arc
 * or a radius, from which a center is computed, drawn on the plan and written to a DXF file. Each
 * point added through AddNewPoint and each accepted radius reruns CalculateArcCenter. That method
 * replaces the center, may overwrite the radius and the direction, and leaves the center null when
 * the inputs give none. The center-choice and direction flags are shared by the calculation, the
 * two toggle methods, the drawing and SaveArc; saving without a center ends in the failure
 * message.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using Brimeto.Notelib;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.Map;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.UI;
using Brimeto.SCS900.Framework.WorkflowArgs;
using SCS900DxfUnmanaged;
using SCS900SurfaceUnmanaged;

namespace Brimeto.SCS900.DataModel
{
    public class CreateArcModel : BaseThreePointsCogoModel
    {
        /// <summary>
        /// Marks the z of the 2D coordinates handed to the three-point circle fit as absent.
        /// </summary>
        private const double NotExistValue = NLConstants.NL_MISSING_DOUBLE;

        /// <summary>
        /// Set only by CalculateArcCenter or UpdateArcElevations; while it is null, IsReadyToSave
        /// is false and the arc is not drawn.
        /// </summary>
        IGCPoint m_centerPoint = null;
        double m_Radius = 0;
        /// <summary>
        /// m_isToCenterLocation selects which of two radius-based centers is used; m_bArcDirection
        /// goes to the drawing and the DXF writer, and is recomputed whenever a top point exists.
        /// </summary>
        bool m_isCalculated = false, m_isToCenterLocation = false, m_bArcDirection = true;

        /// <summary>
        /// This would be the start point of the arc
        /// </summary>
        public IGCPoint ArcStartPoint
        {
            get
            {
                if (m_points.Count < 1)
                    return null;

                return m_points[0];
            }
        }

        /// <summary>
        /// This would be the end point of the arc
        /// </summary>
        public IGCPoint ArcEndPoint
        {
            get
            {
                if (m_points.Count < 2)
                    return null;

                return m_points[1];
            }
        }

        public IGCPoint TopOfArcPoint
        {
            get
            {
                // Requires exactly three points; with three, the arc is fit through all of them
                // and any radius set earlier is replaced.
                if (m_points.Count != 3)
                    return null;

                return m_points[2];
            }
        }

        public IGCPoint CenterPoint
        {
            get
            {
                if (m_centerPoint == null)
                    return null;

                return m_centerPoint;
            }
        }

        public double Radius
        {
            get
            {
                return m_Radius;
            }
        }

        /// <summary>
        /// Return if current is in initial state
        /// </summary>
        public override bool IsIntialState
        {
            get
            {
                return (m_points.Count == 0);
            }
        }

        /// <summary>
        /// Check if the model is ready to saved
        /// </summary>
        public override bool IsReadyToSave
        {
            get
            {
                return m_centerPoint != null;
            }
        }

        /// <summary>
        /// Replaces start, end and center as given, without recomputing anything; m_points must
        /// already hold at least two points.
        /// </summary>
        public void UpdateArcElevations(IGCPoint startPoint, IGCPoint endPoint, IGCPoint centerPoint)
        {
            m_points[0] = startPoint;
            m_points[1] = endPoint;
            m_centerPoint = centerPoint;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public CreateArcModel()
        {
            Reset();
        }

        public override bool AddNewPoint(IGCPoint point, out NLSmartString errorMsg)
        {
            if (!base.AddNewPoint(point, out errorMsg))
                return false;

            // The result of CalculateArcCenter is ignored, so the point stays even when no center
            // results, and IsReadyToSave then stays false.
            CalculateArcCenter();
            return true;
        }

        public bool SetRadius(double dRadius)
        {
            // Zero or negative radii are refused and leave the current radius unchanged.
            if (dRadius <= 0)
                return false;

            m_Radius = dRadius;
            // If a top point exists, this recalculation replaces m_Radius with the radius of the
            // three-point circle.
            CalculateArcCenter();

            return true;
        }

        public override void Reset()
        {
            base.Reset();
            m_centerPoint = null;
            m_isCalculated = false;
            m_Radius = 0;
            m_isToCenterLocation = false;
            m_bArcDirection = true;
        }

        public override void Undo()
        {
            base.Undo();

            // The center is cleared rather than recomputed from the remaining points, so a new
            // point or radius is needed before saving again.
            if (m_centerPoint == null)
                return;

            m_centerPoint = null;
        }

        public override IEnumerable<IMapObject> GetPlanMapObjects(IGCUIFactory UI)
        {
            // create list
            List<IMapObject> lstMapObjects = new List<IMapObject>();
            lstMapObjects.AddRange(base.GetPlanMapObjects(UI));

            // With a center, the center is added in purple plus two red arcs: the first passes the
            // start as both ends, the second runs from start to end in the chosen direction.
            if (IsReadyToSave)
            {
                lstMapObjects.Add(CreateSelectedPlanMapPointObject(m_centerPoint, Color.Purple, UI));
                lstMapObjects.Add(CreateMapArcToObject(ArcStartPoint.Location, CenterPoint.Location, ArcStartPoint.Location, true, true, Color.Red, false));
                lstMapObjects.Add(CreateMapArcToObject(ArcStartPoint.Location, CenterPoint.Location, ArcEndPoint.Location, m_bArcDirection, false, Color.Red, true));
            }

            return lstMapObjects;
        }

        public override Report GenerateReport()
        {
            // No report is built; callers receive null.
            return null;
        }

        public bool InverseCenterPoint()
        {
            // Only the two-point radius case has two possible centers; flipping both flags
            // switches to the other center and reverses the direction with it.
            if (m_points.Count != 2)
                return false;

            m_isToCenterLocation = !m_isToCenterLocation;
            m_bArcDirection = !m_bArcDirection;

            return CalculateArcCenter();
        }

        public bool InverseArcSelection()
        {
            if (m_centerPoint == null)
                return false;

            // Flips only the direction, with no recalculation; when a top point exists, the next
            // recalculation resets it from the geometry.
            m_bArcDirection = !m_bArcDirection;
            return true;
        }

        public bool SaveArc(string sArcName, string strDxfFile, NativeDxfFile dxfFile, out NLSmartString errorMsg)
        {
            errorMsg = null;

            try
            {
                NativeWorkToDXFWriter arcDxfWriter = null;
                NativeDxfWriter arcWriter = null;

                try
                {
                    int iSurveyUnit = OpenWOWorkflowArgs.SurveyUnit.IntValue;

                    arcDxfWriter = new NativeWorkToDXFWriter();
                    // The arc is added to dxfFile first, then dxfFile as a whole is written
                    // through a temporary file into strDxfFile.
                    arcDxfWriter.StartConversion(iSurveyUnit, 3, dxfFile);
                    arcDxfWriter.WriteArcToDxf(sArcName,
                        ArcStartPoint.Location.x, ArcStartPoint.Location.y, ArcStartPoint.Location.z,
                        ArcEndPoint.Location.x, ArcEndPoint.Location.y, ArcEndPoint.Location.z,
                        CenterPoint.Location.x, CenterPoint.Location.y, CenterPoint.Location.z,
                        m_bArcDirection, "");
                    arcDxfWriter.SetLayerColor(1, "");

                    CStringWrapper strCaptureDir = SCS900SurfaceUnmanagedLib.GetWindowTempFolder();

                    string sTempFile = strCaptureDir.GetText();
                    // When no temp folder is returned, the temp file name is combined with an
                    // empty path and so resolves against the current directory.
                    if (string.IsNullOrEmpty(sTempFile))
                        sTempFile = "";

                    sTempFile = Path.Combine(sTempFile, "__tmp_dxf__.dxf");
                    // A leftover temp file from an earlier save is removed before writing.
                    if (File.Exists(sTempFile))
                        File.Delete(sTempFile);

                    arcWriter = new NativeDxfWriter(dxfFile, sTempFile, false, false);
                    arcWriter.WriteToFile();

                    try
                    {
                        // Nulling the writer after disposing it keeps the outer finally from
                        // disposing it a second time.
                        arcWriter.Dispose();
                        arcWriter = null;

                        // An existing target file is overwritten, and the finally below removes
                        // the temp file whether or not the copy succeeds.
                        if (File.Exists(strDxfFile))
                            File.Delete(strDxfFile);

                        File.Copy(sTempFile, strDxfFile);
                    }
                    catch
                    {
                        errorMsg = SCS900Strings.Err_FailedToSaveToFile;
                        return false;
                    }
                    finally
                    {
                        File.Delete(sTempFile);
                    }
                }
                finally
                {
                    if (arcWriter != null)
                        arcWriter.Dispose();

                    if (arcDxfWriter != null)
                        arcDxfWriter.Dispose();
                }
            }
            catch
            {
                // Any other exception, including one from a missing point or center, gives the
                // same message and false.
                errorMsg = SCS900Strings.Err_FailedToSaveToFile;
                return false;
            }

            return true;
        }

        /// <summary>
        /// Returns false for fewer than two points, coincident start and end, three points with no
        /// circle, start and end at the same angle, or a radius shorter than half the chord;
        /// otherwise true, even when no top point and no radius leave the center null.
        /// </summary>
        private bool CalculateArcCenter()
        {
            NLLocation center = null;
            double tmpX = 5000, tmpY = 5000;
            double endX = 0, endY = 0;
            double dis = 0;

            m_centerPoint = null;
            m_isCalculated = false;

            if (m_points.Count < 2)
                return false;

            //Work in local coordinates with the start point moved to (tmpX, tmpY)
            endX = ArcEndPoint.Location.x - ArcStartPoint.Location.x + tmpX;
            endY = ArcEndPoint.Location.y - ArcStartPoint.Location.y + tmpY;

            // The sums give twice the chord midpoint, the differences give its perpendicular
            // (diffY, -diffX), and dis is the squared chord length.
            double diffX = tmpX - endX, sumX = tmpX + endX;
            double diffY = tmpY - endY, sumY = tmpY + endY;

            dis = diffX * diffX + diffY * diffY;
            if (dis <= 0)
                return false;

            if (TopOfArcPoint != null)
            {
                double topX = TopOfArcPoint.Location.x - ArcStartPoint.Location.x + tmpX;
                double topY = TopOfArcPoint.Location.y - ArcStartPoint.Location.y + tmpY;
                double centerX, centerY, dRadius;

                VCOORD pt = new VCOORD(); pt.x = tmpX; pt.y = tmpY; pt.z = NotExistValue;
                VCOORD pt2 = new VCOORD(); pt2.x = endX; pt2.y = endY; pt2.z = NotExistValue;
                VCOORD pt3 = new VCOORD(); pt3.x = topX; pt3.y = topY; pt3.z = NotExistValue;

                if (NLMath.GetCircleFrom3Pts(pt, pt2, pt3, out centerX, out centerY, out dRadius))
                {
                    center = new NLLocation(centerX, centerY);
                    m_Radius = dRadius;
                }
                else
                    return false;

                double angStart, angEnd;
                center.Inverse(new NLLocation(tmpX, tmpY), out angStart);
                center.Inverse(new NLLocation(endX, endY), out angEnd);

                angStart = NLMath.Mod2PI(angStart);
                angEnd = NLMath.Mod2PI(angEnd);

                if (NLMath.IsSameAngle(angStart, angEnd))
                    return false;

                double midAngle;
                NLLocation ptMiddle;

                // When the span wraps past zero, 2π is added to the end angle: start 5.9 and end
                // 0.3 give (0.3 + 6.283 + 5.9) / 2 ≈ 6.24, which lies between start and end rather
                // than opposite them.
                if (angStart < angEnd)
                    midAngle = (angStart + angEnd) / 2.0;
                else
                    midAngle = (angEnd + 2 * Math.PI + angStart) / 2.0;

                ptMiddle = center.Traverse2D(midAngle, m_Radius);

                // Direction becomes true when the top point's Inverse value to this midpoint is
                // smaller than the start point's, so it depends on which side of the circle the
                // top point lies.
                if (new NLLocation(topX, topY).Inverse(ptMiddle) < new NLLocation(tmpX, tmpY).Inverse(ptMiddle))
                    m_bArcDirection = true;
                else
                    m_bArcDirection = false;
            }
            else if (m_Radius > 0)
            {
                // A radius shorter than half the chord cannot reach both points.
                if (m_Radius < Math.Sqrt(dis) / 2)
                    return false;

                double x1, x2, y1, y2;
                // Each center is the chord midpoint moved along the perpendicular: chord
                // (5000,5000) to (5006,5000) with radius 5 gives dis 36 and root term 48, so
                // (5003,5004) here and (5003,4996) for the second.
                x1 = (sumX * dis + diffY * Math.Sqrt((4 * m_Radius * m_Radius - dis) * dis)) / (2 * dis);
                y1 = (sumY * dis - diffX * Math.Sqrt((4 * m_Radius * m_Radius - dis) * dis)) / (2 * dis);

                // At exactly half the chord the root term is zero, and the single center is the
                // chord midpoint.
                if (m_Radius == Math.Sqrt(dis) / 2)
                {
                    center = new NLLocation(x1, y1);
                }
                else
                {
                    m_isCalculated = true;
                    x2 = (sumX * dis - diffY * Math.Sqrt((4 * m_Radius * m_Radius - dis) * dis)) / (2 * dis);
                    y2 = (sumY * dis + diffX * Math.Sqrt((4 * m_Radius * m_Radius - dis) * dis)) / (2 * dis);

                    // Candidates are ordered by x for a vertical chord and by y otherwise, so the
                    // first is the lower one; in the example, (5003,4996) is used unless
                    // m_isToCenterLocation is set.
                    if (tmpX == endX)
                    {
                        if (x1 > x2)
                        {
                            NLMath.Swap(ref x1, ref x2);
                            NLMath.Swap(ref y1, ref y2);
                        }
                    }
                    else
                    {
                        if (y1 > y2)
                        {
                            NLMath.Swap(ref x1, ref x2);
                            NLMath.Swap(ref y1, ref y2);
                        }
                    }

                    if (m_isToCenterLocation)
                        center = new NLLocation(x2, y2);
                    else
                        center = new NLLocation(x1, y1);
                }
            }

            if (center != null)
            {
                // Moves the center back from the local frame to the real coordinates; it is
                // created with x and y only.
                center = new NLLocation(center.x + ArcStartPoint.Location.x - tmpX, center.y + ArcStartPoint.Location.y - tmpY);
                m_centerPoint = new LocationPoint(center);
            }

            return true;
        }
    }
}
