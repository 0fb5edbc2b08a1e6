/*
 * Builds a plane design surface as a square with a fixed 4000-unit side, centred on the data
 * extents, then triangulates it through the native surface library and writes it to a TTM file. A
 * subclass supplies GenerateSurface, which must fill m_boundaryPoints with the four corners at
 * their design elevations and may set m_breakline to two points. SaveSurfaceToTTM runs it first,
 * then feeds the corners, the optional breakline and the closed boundary edges into an
 * SCS900TMSurfaceLayer. The centre must be known before saving, either from valid extents or from
 * SetCenterCoordinate, because every corner is computed from it.
 */
namespace Brimeto.SCS900.DataModel
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using SCS900SurfaceUnmanaged;
    using Brimeto.Notelib;
    using Brimeto.SCS900.Data.DataManagement;
    using Brimeto.SCS900.Framework.Data;
    using Brimeto.SCS900.Resources;

    /// <summary>
    /// The base class of plane surface generation tools.
    /// </summary>
    public abstract class BasePlaneSurfaceGenerator : IPlaneSurfaceGenerator
    {
        /// <summary>
        /// The border length of generated surface.
        /// </summary>
        public const double SURFACE_BORDER_LENGTH = 4000.0;

        /// <summary>
        /// The center coordinate of generated surface.
        /// </summary>
        private NLLocation center;

        /// <summary>
        /// The boundary points.
        /// </summary>
        protected List<NLLocation> m_boundaryPoints;

        /// <summary>
        /// The breaklines.
        /// </summary>
        protected List<NLLocation> m_breakline;

        /// <summary>
        /// Gets a value indicating whether whether the center coordinate is valid or not.
        /// </summary>
        public bool IsCenterLocValid
        {
            // This is false when the constructor's extents were invalid or still held
            // MinValue/MaxValue sentinels and SetCenterCoordinate has not been called since; in
            // that state, enumerating the corners throws NullReferenceException.
            get { return null != this.center; }
        }

        /// <summary>
        /// Gets the boundary points.
        /// </summary>
        public IEnumerable<NLLocation> BoundaryPoints
        {
            // Returns the live list from the last GenerateSurface run, so it is null until
            // SaveSurfaceToTTM has been called.
            get { return this.m_boundaryPoints; }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="BasePlaneSurfaceGenerator"/> class.
        /// </summary>
        /// <param name="extents">The extents.</param>
        public BasePlaneSurfaceGenerator(NLExtents extents)
        {
            // Any edge still at its sentinel limit, or an invalid location, leaves the centre
            // unset instead of averaging extreme values.
            if (!extents.Location().IsValid() || extents.Top == double.MinValue ||
                extents.Left == double.MinValue || extents.Right == double.MaxValue || extents.Bottom == double.MaxValue)
            {
                this.center = null;
            }
            else
            {
                // Takes the midpoint of the extents: Left 100, Right 300, Top 500, Bottom 100
                // gives x 200, y 300.
                this.center = new NLLocation((extents.Left + extents.Right) / 2, (extents.Top + extents.Bottom) / 2);
            }

            this.m_boundaryPoints = null;
            this.m_breakline = null;
        }

        /// <summary>
        /// Generates surface.
        /// </summary>
        protected abstract void GenerateSurface();

        /// <summary>
        /// Gets rectangle boundary locations.
        /// </summary>
        /// <returns>The locations of rectangle boundary points.</returns>
        protected IEnumerable<NLLocation> GetBoundaryLocations()
        {
            // Yields the corners at z 0 in the order (+x,+y), (+x,-y), (-x,-y), (-x,+y); for
            // centre (200, 300) they are (2200, 2300), (2200, -1700), (-1800, -1700), (-1800,
            // 2300). The iterator is lazy, so a null centre throws only when it is enumerated.
            yield return new NLLocation(this.center.x + SURFACE_BORDER_LENGTH / 2, this.center.y + SURFACE_BORDER_LENGTH / 2, 0);
            yield return new NLLocation(this.center.x + SURFACE_BORDER_LENGTH / 2, this.center.y - SURFACE_BORDER_LENGTH / 2, 0);
            yield return new NLLocation(this.center.x - SURFACE_BORDER_LENGTH / 2, this.center.y - SURFACE_BORDER_LENGTH / 2, 0);
            yield return new NLLocation(this.center.x - SURFACE_BORDER_LENGTH / 2, this.center.y + SURFACE_BORDER_LENGTH / 2, 0);
        }

        /// <summary>
        /// Sets the center coordinate of generated surface.
        /// </summary>
        /// <param name="northing">
        /// The northing component of the center coordinate.
        /// </param>
        /// <param name="easting">
        /// The easting component of the center coordinate.
        /// </param>
        public void SetCenterCoordinate(double northing, double easting)
        {
            // Northing goes to y and easting to x, matching the extents midpoint; this also makes
            // IsCenterLocValid true.
            center = new NLLocation(easting, northing);
        }

        public bool SaveSurfaceToTTM(string sTTMFilePath, IPlaneSurfaceGenerationCancelEvent cancelEvent, out NLSmartString errorMsg)
        {
            // This call runs before the try, so an exception from the subclass, such as one caused
            // by a null centre, propagates instead of becoming Err_FailedToSaveToFile.
            GenerateSurface();
            errorMsg = null;
            bool failed = false;
            try
            {
                using (NativeToolPakCOM tool = new NativeToolPakCOM())
                {
                    SCS900TMSurfaceLayer surface = null;
                    try
                    {
                        // With four corners, count is 5 and the tool is initialised with 25;
                        // roadID stays -1 when no road document is open.
                        int count = m_boundaryPoints.Count + 1;
                        int roadID = -1;
                        if (null != SCS900ShapeObjectDB.Instance.GetRoadDoc())
                        {
                            roadID = SCS900ShapeObjectDB.Instance.GetRoadDoc().ContextId;
                        }
                        tool.Initialize(count * 5, roadID);

                        surface = new SCS900TMSurfaceLayer("TMSurface", 28, 17);
                        NLLocation lastlocation;

                        List<NLLocation> boundarys = new List<NLLocation>();
                        foreach (NLLocation loc in m_boundaryPoints)
                        {
                            boundarys.Add(loc);
                        }
                        // Closes the ring when the first and last points are more than 0.0001
                        // apart by Inverse, so four corners become five points ending at the
                        // first; an empty list throws here and lands in the catch below.
                        if (boundarys[0].Inverse(boundarys.Last()) > 0.0001)
                        {
                            boundarys.Add(boundarys[0]);
                        }
                        surface.SetBoundary(boundarys, true);

                        // Vertices come from the unclosed list, so the closing point is not added
                        // twice; cancellation is checked after each vertex and exits with errorMsg
                        // still null.
                        foreach (NLLocation loc in m_boundaryPoints)
                        {
                            surface.AddVertex(loc.x, loc.y, loc.z);
                            if (cancelEvent.IsCancelled)
                            {
                                return false;
                            }
                        }
                        // The extra breakline is used only when exactly two points exist and they
                        // are at least 0.0001 apart; a null list skips this step.
                        if (null != m_breakline && 2 == m_breakline.Count)
                        {
                            NLLocation breaklineStart = m_breakline[0];
                            lastlocation = m_breakline[1];
                            if (lastlocation.Inverse(breaklineStart) >= 0.0001)
                            {
                                surface.AddBreakLine(breaklineStart.x, breaklineStart.y, breaklineStart.z, lastlocation.x, lastlocation.y, lastlocation.z);

                                if (cancelEvent.IsCancelled)
                                {
                                    return false;
                                }
                            }
                        }
                        // Adds each boundary edge as a breakline. A point within 0.0001 of the
                        // last kept point is skipped without advancing lastlocation, so the next
                        // edge starts from the last kept point; five closed corners yield four
                        // edges.
                        if (boundarys.Count > 1)
                        {
                            lastlocation = boundarys[0];
                            for (int i = 1; i < boundarys.Count; i++)
                            {
                                NLLocation loc = boundarys[i];
                                if (lastlocation.Inverse(loc) < 0.0001)
                                {
                                    continue;
                                }
                                surface.AddBreakLine(lastlocation.x, lastlocation.y, lastlocation.z, loc.x, loc.y, loc.z);

                                if (cancelEvent.IsCancelled)
                                {
                                    return false;
                                }
                                lastlocation = loc;
                            }
                        }

                        if (!surface.TriangulateSurface(true))
                        {
                            failed = true;
                            errorMsg = SCS900Strings.Err_FailedToCreateSurface;
                            return false;
                        }
                        if (cancelEvent.IsCancelled)
                        {
                            return false;
                        }

                        CStringWrapper temFolderNative = SCS900SurfaceUnmanaged.SCS900SurfaceUnmanagedLib.GetWindowTempFolder();
                        string tempfolder = temFolderNative.GetText();
                        if (string.IsNullOrEmpty(tempfolder))
                        {
                            // An empty temp folder path falls back to a relative Temp directory.
                            tempfolder = "Temp";
                        }

                        string outputfilepath = Path.Combine(tempfolder, SCS900Strings.DefSurfaceFileName);
                        if (!surface.ExportToTTM(outputfilepath))
                        {
                            failed = true;
                            errorMsg = SCS900Strings.Err_FailedToSaveToFile;
                            return false;
                        }

                        // File.Move throws when the target exists, so the target is deleted first;
                        // deleting the temp file afterwards is harmless after a successful move
                        // because File.Delete ignores a missing file.
                        try
                        {
                            File.Delete(sTTMFilePath);
                            File.Move(outputfilepath, sTTMFilePath);
                        }
                        finally
                        {
                            File.Delete(outputfilepath);
                        }
                    }
                    finally
                    {
                        if (null != surface)
                        {
                            surface.Dispose();
                        }
                    }
                }
                return true;
            }
            catch
            {
                // Any exception from the native tool, the file operations or an empty boundary
                // list is reported here as a save failure.
                failed = true;
                errorMsg = SCS900Strings.Err_FailedToSaveToFile;
                return false;
            }
            finally
            {
                // This runs on every exit path; on cancellation or failure, any file at
                // sTTMFilePath is removed, including one that existed before this call.
                if (cancelEvent.IsCancelled || failed)
                {
                    if (File.Exists(sTTMFilePath))
                    {
                        File.Delete(sTTMFilePath);
                    }
                }
            }
        }
    }
}
