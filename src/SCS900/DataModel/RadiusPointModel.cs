using System.Collections.Generic;
using System.Drawing;
using Brimeto.SCS900.Framework.Data;
using Brimeto.Notelib;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.UI;
using Brimeto.SCS900.Framework.Map;

namespace Brimeto.SCS900.DataModel
{
    public class RadiusPointModel : BaseCogoModel
    {
        #region Variables
        private IGCArcSegment m_arcSegment = null; // last entered segment
        #endregion

        #region Properties
        public NLLocation RadiusLoc
        {
            get
            {
                if (m_arcSegment == null) { return null; }
                else { return m_arcSegment.RadiusPoint; }
            }
        }

        public double Radius
        {
            get
            {
                // Sentinel returned when no arc has been entered; callers should check
                // IsIntialState before using the radius.
                if (m_arcSegment == null) { return NLConstants.NL_MISSING_DOUBLE; }
                return m_arcSegment.Radius;
            }
        }

        public override bool IsIntialState
        {
            get
            {
                return (m_arcSegment == null);
            }
        }

        public override bool IsReadyToSave
        {
            get { return (m_arcSegment != null); }
        }
        #endregion

        #region Constructor(s)

        public RadiusPointModel()
            : base()
        {
            m_arcSegment = null;
        }

        #endregion

        #region Public Methods
        /// <summary>
        /// Insert a new arc segment (defines the radius curve)
        /// between the previously entered points
        /// </summary>
        /// <param name="segment">IGCSegment - generic segment type to be cast to IGCArcSegment</param>
        /// <param name="errorMsg">smart string which is formatted for display in the UI if error encountered</param>
        /// <returns>true if successful</returns>
        public override bool AddNewSegment(IGCSegment segment, out NLSmartString errorMsg)
        {
            errorMsg = null;

            // Only arc segments are accepted; any other segment type returns false with errorMsg
            // left null and keeps the current arc.
            IGCArcSegment arcSegment = segment as IGCArcSegment;
            if (arcSegment == null)
            {
                return false;
            }

            // A new arc replaces the previous one rather than adding to it, so the model holds one
            // curve at most.
            m_arcSegment = arcSegment;

            return true;
        }

        public override void Reset()
        {
            m_arcSegment = null;
        }

        public override void Undo()
        {
            // With only one segment held, undoing it is the same as clearing the model.
            this.Reset();
        }

        public override IEnumerable<IMapObject> GetPlanMapObjects(IGCUIFactory UI)
        {
            List<IMapObject> MapObjs = new List<IMapObject>();
            IGCArcSegment arcSeg = m_arcSegment; // it may or may not be there

            // The loop runs at most once: it starts from the single stored segment and clears
            // arcSeg at the end, so an empty model yields an empty list.
            while(arcSeg != null)
            {
                // add a map point for the radius point
                MapObjs.Add(CreateSelectedPlanMapPointObject(new LocationPoint(m_arcSegment.RadiusPoint), Color.Red, UI));

                MapObjs.Add(CreateMapArcToObject(arcSeg.Point1.Location, arcSeg.RadiusPoint,
                    arcSeg.Point2.Location, arcSeg.Left, false, Color.Blue, true));
                arcSeg = null; // there can only be one curve
            }
            return MapObjs;
        }
        
        public override Report GenerateReport()
        {
            // No report is produced for this step; callers receive null.
            return null;
        }


       #endregion
    }
}
