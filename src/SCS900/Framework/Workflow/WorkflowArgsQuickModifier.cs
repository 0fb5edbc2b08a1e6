/*
 * Writes single values into settings that belong to one settings class, whose type it keeps.
 */
using System;
using System.Globalization;
using Brimeto.SCS900.Framework.WorkflowArgs;

namespace Brimeto.SCS900.Framework.Workflow
{
    /// <summary>
    /// Changes settings of one settings class.
    /// </summary>
    public class WorkflowArgsQuickModifier
    {
        public WorkflowArgsQuickModifier(Type workflowArgs)
        {
            WorkflowArgs = workflowArgs;
        }

        /// <summary>The settings class.</summary>
        public Type WorkflowArgs { get; private set; }

        public void SetBoolValue(SettingValue setting, bool value)
        {
            // The invariant culture always writes the value as "True" or "False", whatever the
            // device's language.
            setting.Set(value.ToString(CultureInfo.InvariantCulture));
        }
    }
}
