/*
 * Builds the cross-section view objects for a road template being edited. The base class draws the
 * section's objects. One slope object is then added for each slope in the working section whose
 * type matches DESIGN_AND_TIE.
 */
using System.Collections.Generic;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.Map;
using Brimeto.Notelib;
using Brimeto.SCS900.Data.DataManagement;
using Brimeto.SCS900.Data.ProData;
using Brimeto.SCS900.UI;

namespace Brimeto.SCS900.DataModel
{
    /// <summary>
    /// XSectionTemplateObjModel is used to show custom an feature to be created in cogo road lib 
    /// </summary>
    internal class XSectionTemplateObjModel : DesignRoadStakeFeatureObjModel
    {
        #region Constructor and destructor
        public XSectionTemplateObjModel(IGCXSection xsection)
            : base(xsection)
        {
            // Node labels in this view are shown without the subgrade offset.
            this.ShouldShowSubgradeOffsetOnNodeName = false;
        }
        #endregion Constructor and destructor

        #region Map objects
        public List<IMapObject> GetXSectionTemplateMapObjects(IGCUIFactory UI)
        {
            List<IMapObject> mapObjs = base.CreateXSecObjects(NLLocation.GetInvalidLoc(), UI, true);

            // Slope objects go on after the base objects, in the order that GetSlopes returns
            // them, and are added to the same list through ref.
            foreach (IXSectionSlope xSecSlope in this.WorkingXSection.GetSlopes((uint)SlopeType.DESIGN_AND_TIE))
            {
                AddSlopeXSectionMapObject(xSecSlope, UI, false, ref mapObjs);
            }

            return mapObjs;
        }
        #endregion Map objects
    }
}
