using System.Collections.Generic;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.Model;
using Brimeto.SCS900.Framework.Map;
using Brimeto.SCS900.UI;
using Brimeto.Notelib;

namespace Brimeto.SCS900.DataModel
{
    /// <summary>
    /// The editable map model
    /// </summary>
    public abstract class BaseCogoModel : BaseMapModel, IMapModel, ICogoModel 
    {
        #region Public/Internal Members

        /// <summary>
        /// Returns true  if generation can be cancelled.
        /// </summary>
        public virtual bool IsCancellableReportGeneration
        {
            // The default is non-cancellable. A model that overrides this to true should also
            // override CancelReportGeneration, which does nothing here.
            get
            {
                return false;
            }
        }

        public virtual NLSmartString ProgressMsg 
        {
            // No progress message by default; callers must allow for null.
            get { return null; }
        } 

        // Summary:
        //    Implements any functionality necessary for a cancellable 
        //    report generation.
        public virtual void CancelReportGeneration()
        {

        }

        // Summary:
        //    Returns true if the model is in its initial state.
        public abstract bool IsIntialState { get; }

        // Summary:
        //    Returns true if the model is ready to be saved.
        public abstract bool IsReadyToSave { get; } 

        /// <summary>
        /// Add a new point if it is allowed by current map model.
        /// Map model will need deal with all potential things behind scene.
        /// </summary>
        /// <returns>true is successful, otherwise false</returns>
        public virtual bool AddNewPoint(IGCPoint point, out NLSmartString errorMsg)
        {
            // errorMsg must be assigned because it is an out parameter. A false result with a null
            // message means the model does not support adding points, rather than a validation
            // failure.
            errorMsg = null;
            return false;
        }

        /// <summary>
        /// Add a new polyline if it is allowed by current map model.
        /// Map model will need deal with all potential things behind scene.
        /// </summary>
        public virtual bool AddNewLine(IGCPolyline polyline, out NLSmartString errorMsg)
        {
            // The default rejects polylines with no message; models that accept lines override
            // this.
            errorMsg = null;
            return false;
        }

        /// <summary>
        /// Add a new line segment if it is allowed by current map model.
        /// Map model will need deal with all potential things behind scene.
        /// </summary>
        public virtual bool AddNewSegment(IGCSegment segment, out NLSmartString errorMsg)
        {
            // The default rejects segments with no message.
            errorMsg = null;
            return false;
        }

        // Summary:
        //      Verify that the current data meets the criteria for report
        //      generation.
        //
        // Parameters:
        //     errorMsg:
        //          Called when the data does not.
        //
        // Returns:
        //     Returns true if this model has sufficient data to generate a 
        //     report.
        // 

        public virtual bool VerifyReportData(out NLSmartString errorMsg)
        {
            // By default any data counts as sufficient, so report generation goes ahead unless a
            // model overrides this check.
            errorMsg = null;
            return true;
        }

        // Summary:
        //    Reset the model.
        public abstract void Reset();

        // Summary:
        //    Undo the current operator.
        public abstract void Undo();

        // Summary:
        //    Get the details of the last error that occured during report
        //    generation.
        //
        //  Returns:
        //    Returns a localized error message if available, or null.
        public virtual NLSmartString GetLastReportErrorMsg()
        {
            // Null means no localized error message is available.
            return null;
        }

        /// <summary>
        ///  Default to null
        /// </summary>
        public override IEnumerable<IMapObject> GetXSectionMapObjects(IGCUIFactory UI)
        {
            // Editable models have no cross-section view by default. Callers get null, not an
            // empty sequence, so they must check before enumerating.
            return null;
        }

        #endregion
    }

}
