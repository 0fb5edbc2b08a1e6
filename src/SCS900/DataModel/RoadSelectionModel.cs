namespace Brimeto.SCS900.DataModel
{
    using Framework.Data;
    using Framework.Map;
    using Notelib;
    using Data.ProData;
    using Resources;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using UI;

    /// <summary>
    /// Represents the currently selected road worker by the asset selection control
    /// </summary>
    public class RoadSelectionModel : AlignmentSelectionModel
    {

        #region Member vars

        private IGCPolyline m_workingRoadExportPolyline;
        private IShapeObjectDB m_shapeObjectDB;
        private bool m_ShouldAllowHALOnly;
        private string m_TemplateName;

        #endregion

        #region Properties

        /// <summary>
        /// Gets/Sets the shape object db.
        /// </summary>
        public IShapeObjectDB ShapeObjectDB
        {
            get
            {
                return this.m_shapeObjectDB;
            }
            set
            {
                this.m_shapeObjectDB = value;
            }
        }

        /// <summary>
        /// Gets/Sets whether to allow Horizontal alignment only.
        /// </summary>
        protected bool ShouldAllowHALOnly
        {
            get
            {
                return this.m_ShouldAllowHALOnly;
            }
            set
            {
                this.m_ShouldAllowHALOnly = value;
            }
        }

        /// <summary>
        /// Gets/Sets the template used to draw xsection.  If <see cref="m_alignment"/> has xsection
        /// defined, then <see cref="m_TemplateName"/> is not used.
        /// </summary>
        public string TemplateName
        {
            get
            {
                return this.m_TemplateName;
            }

            protected set
            {
                this.m_TemplateName = value;
            }
        }
        #endregion
        #region Constructors

        /// <summary>
        /// Creates a new instance of this type.
        /// </summary>
        public RoadSelectionModel()
        {
            // Horizontal-only alignments are accepted unless a derived model turns this off.
            this.ShouldAllowHALOnly = true;
        }

        #endregion

        #region Overrides from alignment selection model

        /// <summary>
        /// Sets the created polyline to work with the model.
        /// </summary>
        /// <param name="polyline">The polyline created by the user</param>
        /// <param name="errorMsg">Error message would be returned to the caller on validation failures</param>
        /// <returns>Returns true if polyline is valid</returns>
        public override bool AddNewLine(IGCPolyline polyline, out NLSmartString errorMsg)
        {
            errorMsg = null;

            var planAlignment = this.ShapeObjectDB.SelectWorkingAlignment(polyline);
            // The elevation check runs only when horizontal-only alignments are disallowed, and on
            // failure the model keeps its previous alignment and station.
            if (!this.ShouldAllowHALOnly)
            {
                if (!planAlignment.IsElevationDefined)
                {
                    errorMsg = SCS900Strings.Err_SelectRoadWithVAL;
                    return false;
                }
            }

            // The station resets to the start of the new alignment, so any earlier station choice
            // is dropped.
            this.m_alignment = planAlignment;

            this.m_stationPoint = this.Alignment.StartStationPoint;

            // Kept so ReloadRoad can select the same alignment again later.
            this.m_workingRoadExportPolyline = polyline;
            return true;
        }

        /// <summary>
        /// Sets the newly created road for use.
        /// </summary>
        public void ReloadRoad()
        {
            // Does nothing until AddNewLine has succeeded, since only that stores the export
            // polyline.
            if ((this.m_workingRoadExportPolyline != null))
            {
                // Select a null polyline first so the alignment is fetched fresh from the stored
                // export polyline instead of reusing the current working selection.
                this.ShapeObjectDB.SelectWorkingAlignment(null);
                this.m_alignment = this.ShapeObjectDB.SelectWorkingAlignment(this.m_workingRoadExportPolyline);
            }
        }

        /// <summary>
        /// Returns the plan drawable objects from the alignment
        /// </summary>
        /// <param name="UI">Reference to UI Factory to create polyline to be returned to the caller</param>
        /// <returns>A collection of the <see cref="IMapObject"/> drawable to achieve this</returns>
        public override IEnumerable<IMapObject> GetPlanMapObjects(IGCUIFactory UI)
        {
            // Returns null rather than an empty list when stations are hidden, so callers must
            // handle null.
            if (!this.ShouldShowStation)
            {
                return null;
            }

            List<IMapObject> objects = new List<IMapObject>();
            this.AddStationPointMapObject(objects, UI);
            // The station marker is always added; section surfaces are added only when an
            // alignment with a cross-section and a station point are both present.
            if ((this.m_alignment != null) && (this.m_alignment.IsXSectionDefined) && this.StationPoint != null)
            {
                // The plan view asks for the section with false, while GetXSection asks with true.
                IGCXSection section = this.m_alignment.GetXSection(this.StationPoint, false);
                if ((section != null))
                {
                    // uint.MaxValue is passed so that no surface of the section is filtered out.
                    foreach (IGCPolyline surface in section.GetPolylines(uint.MaxValue))
                    {
                        NLLocation previousPoint = default(NLLocation);
                        NLLocation currentPoint = default(NLLocation);
                        for (int i = 1; (i < surface.PointCount); i++)
                        {
                            previousPoint = surface.GetPoint((i - 1)).Location;
                            currentPoint = surface.GetPoint(i).Location;
                            // A segment is drawn only when both of its ends are visible, so hidden
                            // points break the surface line into separate runs.
                            if ((surface.GetPoint((i - 1)).IsVisible() && surface.GetPoint(i).IsVisible()))
                            {
                                objects.Add(this.CreateMapLineObject(previousPoint, currentPoint, System.Drawing.Color.DarkMagenta, true, 2));
                            }

                            // The first point of each surface has no earlier segment, so it gets
                            // its own marker here; every later point is marked as the current end
                            // of a segment. A surface with fewer than two points adds nothing.
                            if (i == 1)
                            {
                                if (surface.GetPoint((i - 1)).IsVisible())
                                {
                                    objects.Add(this.CreatePlanMapPointObject(previousPoint, System.Drawing.Color.DarkMagenta, false, UI));
                                }
                            }

                            if (surface.GetPoint(i).IsVisible())
                            {
                                objects.Add(this.CreatePlanMapPointObject(currentPoint, System.Drawing.Color.DarkMagenta, false, UI));
                            }
                        }
                    }
                }
            }

            return objects;
        }

        /// <summary>
        /// Returns the XSection Displayable Elements
        /// </summary>
        /// <param name="UI">Reference to UI factory to create elements to be returned</param>
        /// <returns>Drawable elements for the xsection</returns>
        public override IEnumerable<IMapObject> GetXSectionMapObjects(IGCUIFactory UI)
        {
            IGCXSection section = this.GetXSection();
            // No section, whether from a missing alignment or station, yields null rather than an
            // empty set.
            if (section == null)
            {
                return null;
            }

            XSectionMapObjectRenderer mapObjectsRenderer = new XSectionMapObjectRenderer(section);
            return mapObjectsRenderer.GenerateMapObjects(UI);
        }
        #endregion

        #region Public helper

        /// <summary>
        /// Returns the xsection at the station selected.
        /// </summary>
        /// <returns></returns>
        public IGCXSection GetXSection()
        {
            // Null when no alignment has been chosen yet.
            return (this.m_alignment == null) ? null : this.m_alignment.GetXSection(this.StationPoint, true);
        }

        #endregion
    }
}
