using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;

using Brimeto.SCS900.DataModel;
using Brimeto.SCS900.UI;
using Brimeto.SCS900.Framework.WorkflowArgs;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Map;
using Brimeto.SCS900.Framework.Map;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.Data.JobData;
using Brimeto.SCS900.Data.DataManagement;

using SCS900SurfaceUnmanaged;
using Brimeto.Notelib;
using Brimeto.Notelib.Units;

namespace Brimeto.SCS900.DataModel
{
    public class GenerateContoursModel : BaseCogoModel, IContourGenerator
    {
        #region [GenerateContoursModel]

        /* Implementation details:
         * Current behaviour: generates the TTM file into a temporary folder, reads back the
         * triangles from the file.
         */

        public double DistInterval
        {
            get { return m_dDistInterval; }
            set { m_dDistInterval = value; }
        }

        public double MinDistInterval
        {
            get { return m_dMinDistInterval;}
        }

        public override bool IsIntialState
        {
            get { return !m_bContoursGenerated; }
        }

        public override bool IsReadyToSave
        {
            get { return false; }
        }

        public GenerateContoursModel()
        {
            DistInterval = NLConstants.NL_MISSING_DOUBLE;
            m_dMinDistInterval = NLConstants.NL_MISSING_DOUBLE;
            m_contourGenerator = new SCS900NativeTTMContourGen();
            m_bContoursGenerated = false;
        }
        #region[IContourGenerator]
        public override void Reset()
        {
            m_contourGenerator.Reset();
            m_dMinDistInterval = NLConstants.NL_MISSING_DOUBLE;
            m_bContoursGenerated = false;
        }
        #endregion[IContourGenerator]

        #region [Plan & Data]

        /* Undo */
        public override void Undo()
        {
            Reset();
        }

        public override IEnumerable<IMapObject> GetPlanMapObjects(IGCUIFactory UI)
        {
            return null;
        }

        public override Report GenerateReport()
        {
            return null;
        }
        #endregion [Plan & Data]

        #region [Main Contour Data]

        public bool GenerateContours(out NLSmartString errorMsg)
        {
            bool bResult = true;
            errorMsg = null;
            Reset();
            // Generate TTM by first creating a TIN file and converting it into a TTM file.
            // This means that we have to write points and breaklines in the DB into the 
            // TIN file and generate a TTM file from it.
            try
            {
                var unmanagedToolPak = new SCS900SurfaceUnmanaged.NativeToolPakCOM();
                SCS900TMSurfaceLayer tinObj = null;
                String lTempPath = null;
                try
                {
                    GCJobPolyline boundaryPolyline = null; // Handle boundary polyline

                    // Find the boundary polyline.
                    foreach (IGCPolyline l in SCS900ShapeObjectDB.Instance.GetPolylines(new NLExtents(), StaticObjectType.Alignment))
                    {
                        if (l is GCJobPolyline)
                        {
                            boundaryPolyline = l as GCJobPolyline;
                            break;
                        }
                    }

                    // Determine total number of vertices first.
                    int lPoints = 0;
                    lPoints += SCS900ShapeObjectDB.Instance.GetAllPoints(new NLExtents(), 
                        StaticObjectType.Anything).Count();

                    foreach ( IGCPolyline polyline in SCS900ShapeObjectDB.Instance.GetPolylines(new NLExtents(), 
                        StaticObjectType.SurfaceInterpolationLines | 
                        StaticObjectType.SurfaceBreaklines 
                        ))
                    {
                        lPoints += polyline.PointCount;
                    }

                    int contextId = -1;
                    if (SCS900ShapeObjectDB.Instance.GetRoadDoc() != null)
                    {
                        contextId = SCS900ShapeObjectDB.Instance.GetRoadDoc().ContextId;
                    }

                    //We need to create the TIN file with a specific size...
                    unmanagedToolPak.Initialize(lPoints * 5, contextId);

                    // Create the two objects - the surface object is used to create the TIN file,
                    // and the fill object is used to load the TIN file back in so that we're
                    // able to access the triangles needed to generate the contours.
                    tinObj = new SCS900TMSurfaceLayer("", 28, 17);

                    List<NLLocation> lBoundaryPoints = new List<NLLocation>();

                    if (boundaryPolyline != null)
                    {
                        for (int l = 0; l < boundaryPolyline.PointCount; l++)
                        {
                            lBoundaryPoints.Add(boundaryPolyline.GetPoint(l).Location);
                        }

                        // Close the polyline if it isn't closed.
                        if (lBoundaryPoints[0].Inverse(lBoundaryPoints.Last()) > 0.0001)
                        {
                            lBoundaryPoints.Add(lBoundaryPoints[0]);
                        }
                        
                        tinObj.SetBoundary(lBoundaryPoints, true);
                    }

                    // Add in all points now.
                    foreach (IGCPoint lPoint in
                        SCS900ShapeObjectDB.Instance.GetAllPoints(new NLExtents(), StaticObjectType.Anything))
                    {
                        tinObj.AddVertex(lPoint.Location.x, lPoint.Location.y, lPoint.Location.z);
                    }

                    // Add in surface interpolation polylines and breaklines. Same treatment as point - no need to split
                    // polylines up.
                    foreach (IGCPolyline polyline in SCS900ShapeObjectDB.Instance.GetPolylines(new NLExtents(), StaticObjectType.SurfaceInterpolationLines | StaticObjectType.SurfaceBreaklines))
                    {
                        if (polyline.PointCount < 2)// Skip invalid polylines
                        {
                            continue;
                        }

                        IGCPoint lstPoint = polyline.GetPoint(0);

                        // We skip the first point initially, because we have taken it into account
                        // as lstPoint.
                        for (int l = 1; l < polyline.PointCount; l++)
                        {
                            IGCPoint currentPoint = polyline.GetPoint(l);

                            // Since we insert everything into a TIN file, we need to remove duplicates; they would have
                            // generated zero-length segments and can be safely ignored.
                            if (currentPoint.Location.Inverse(lstPoint.Location) < 0.0001)
                            {
                                continue;
                            }

                            tinObj.AddBreakLine(lstPoint.Location.x, lstPoint.Location.y,
                                lstPoint.Location.z, currentPoint.Location.x,
                                currentPoint.Location.y, currentPoint.Location.z);

                            lstPoint = currentPoint;
                        }
                    }

                    // Define boundary.
                    if (lBoundaryPoints.Count > 1)
                    {
                        NLLocation lPrev = lBoundaryPoints[0];

                        for (int l = 1; l < lBoundaryPoints.Count; ++l)
                        {
                            NLLocation lCurrentLoc = lBoundaryPoints[l];

                            if ( lPrev.Inverse( lCurrentLoc ) < 0.0001 )
                            {
                                continue;
                            }

                            tinObj.AddBreakLine(lPrev.x, lPrev.y, lPrev.z, lCurrentLoc.x,
                                lCurrentLoc.y, lCurrentLoc.z);

                            lPrev = lCurrentLoc;
                        }
                    }

                    // Triangulate surface.
                    if (!tinObj.TriangulateSurface(boundaryPolyline != null))
                    {
                        bResult = false;
                        errorMsg = SCS900Strings.Err_FailedToCreateSurface;
                        return false;
                    }
                    
                    /* save the results to a file */
                    unmanagedToolPak.OutputPRO( "temp_triangles.pro");

                    String rootPath;

                    CStringWrapper pathToTempFolder = SCS900SurfaceUnmanagedLib.GetWindowTempFolder();
                    rootPath = pathToTempFolder.GetText();

                    if (String.IsNullOrEmpty(rootPath))
                    {
                        rootPath = "c:\\";
                    }

                    lTempPath = Path.Combine(rootPath, "temp_triangles.ttm"); // "TTM" added to this filename to satisfy ToolPak's OpenTTM() function.

                    if (!tinObj.ExportToTTM(lTempPath))
                    {
                        bResult = false;
                        errorMsg = SCS900Strings.Err_FailedToSaveToFile;
                        return false;
                    }

                    // Everything written out into the TTM.

                    SCS900TTMCutFill ttm = new SCS900TTMCutFill();

                    if (!ttm.OpenTTM(lTempPath))
                    {
                        ttm.Close();
                        ttm = null;
                        bResult = false;
                        errorMsg = SCS900Strings.Err_FailedToCreateSurface;
                        return false;
                    }

                    m_contourGenerator.OpenTTM(ttm.TinFile());

                    m_dMinDistInterval = DetermineMinInterval(m_contourGenerator);

                    m_bContoursGenerated = true;
                }
                finally
                {
                    if (tinObj != null)
                    {
                        tinObj.Dispose();
                    }
                    unmanagedToolPak.Dispose();
                    if (lTempPath != null)
                    {
                        File.Delete(lTempPath);
                    }
                }
            }
            catch
            {
                bResult = false;
                errorMsg = SCS900Strings.Err_FailedToSaveToFile;
                return false;
            }
            return bResult;
        }
        #endregion [Main Contour Data]

        #region [Private Methods]

        /// <summary>
        /// Determines the minimum contour interval that can be generated from a TTM file.
        /// </summary>
        /// <returns>Minimum contour interval, in meters, value can be used as the real contour interval distance.</returns>
        double DetermineMinInterval(ISCS900ContourGen g)
        {
            double nDist = 0.0;

            double nSurfaceMax = g.GetMaxElev(); // [metres]
            double nSurfaceMin = g.GetMinElev(); // [metres]

            if (Math.Abs(nSurfaceMax - nSurfaceMin) > 2e-05)
            {
                nDist = calculateIntervals(nSurfaceMax, nSurfaceMin);
            }

            return nDist;
        }

        double TruncateValueToUserUnits(double nValue, double nStep)
        {
            if (nStep == 0.0)
            {
                return 0.0;
            }
            return Math.Round(nValue*(1.0/nStep))*nStep;
        }

        double calculateIntervals(double surfaceMax, double surfaceMin)
        {
            SurveyUnits suHzUnit;
            double nCalculatedIntervalDist; // Interval, converted from MasterDist in the user's units.
            double nCalculatedInterval; // Interval, in metres.

            // Gets the interval to use, in metres.
            nCalculatedInterval = (surfaceMax - surfaceMin)/kContour;

            // Interval default calculation.
            suHzUnit =
                (SurveyUnits) Framework.WorkflowArgs.OpenWOWorkflowArgs.SurveyUnit.IntValue;

            switch (suHzUnit)
            {
                case SurveyUnits.Meters:
                {
                    nCalculatedIntervalDist = kDefaultMetricStep;
                }
                    break;
                default:
                {
                    nCalculatedIntervalDist = kDefaultFeetStep;
                }
                    break;
            }

            nCalculatedInterval = NLConvert.UserUnitsToMeters(
                TruncateValueToUserUnits(NLConvert.MetersToUserUnits(nCalculatedInterval, suHzUnit),
                    nCalculatedIntervalDist), suHzUnit);
            // Truncates the interval calculated to be a multiple of nCalculatedIntervalDist in this unit.

            // Check to see if we may have a zero interval, if so fall back to nCalculatedIntervalDist.
            if (nCalculatedInterval == 0.0)
            {
                nCalculatedInterval = NLConvert.UserUnitsToMeters(nCalculatedIntervalDist, suHzUnit);
            }
            return nCalculatedInterval;
        }
        #endregion [Private Methods]

        #region [IContourGenerator]
        /*
        * Generate surface contour map from evaluated surface.
        * Note that this is a screen draw call; doesn't actually put actual polyline segments or points into the drawing.
        */
        public void GenerateSurfaceInPlanView(List<IMapPolyLine> contours)
        {
            if (IsIntialState) return;

            m_contourGenerator.GenerateContoursByDistance(DistInterval, 3);

            m_contourGenerator.GetEdgeLines(contours);
            m_contourGenerator.GetContours(contours);
        }
        #endregion[IContourGenerator]

        #region [Private Methods]
        /*
         * Fields
         */
        private const int kCounter = 2;
        private const int kContour = 20;
        private const double kDefaultMetricStep = 0.05;
        private const double kDefaultFeetStep = 0.1;
        ISCS900ContourGen m_contourGenerator;
        bool m_bContoursGenerated;
        double m_dMinDistInterval; // Min distance interval in meters, stored here after DetermineMinInterval() is called by GenerateContours method.
        double m_dDistInterval; // Amount currently chosen by the user in meters.
        #endregion
    }
    #endregion [GenerateContoursModel]
}
