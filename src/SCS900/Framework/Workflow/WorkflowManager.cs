using System;

namespace Brimeto.SCS900.Framework.Workflow
{
    /// <summary>
    /// Runs the workflows, and hands out their settings for change.
    /// </summary>
    public class WorkflowManager
    {
        private static readonly WorkflowManager instance = new WorkflowManager();

        public static WorkflowManager Instance
        {
            get { return instance; }
        }

        /// <summary>A changer of the settings of the settings class.</summary>
        public WorkflowArgsQuickModifier CreateWorkflowArgsQuickModifier(Type workflowArgs)
        {
            return new WorkflowArgsQuickModifier(workflowArgs);
        }
    }
}
