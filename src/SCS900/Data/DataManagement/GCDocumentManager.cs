using Brimeto.SCS900.Framework.WorkflowArgs;
using Brimeto.SCS900.UI;

namespace Brimeto.SCS900.Data.DataManagement
{
    /// <summary>
    /// The open documents' measuring set-up.
    /// </summary>
    public class GCDocumentManager
    {
        private static readonly GCDocumentManager instance = new GCDocumentManager();

        public static GCDocumentManager Instance
        {
            get { return instance; }
        }

        /// <summary>The running program, set by the program at its start.</summary>
        public IGCApplication Application { get; set; }

        /// <summary>The height of the receiver's pole for the measure mode: the job's pole height.</summary>
        public double GetCurrentPoleHeight(MEASUREMODE measureMode)
        {
            return OpenWOWorkflowArgs.PoleHeight.DoubleValue;
        }
    }
}
