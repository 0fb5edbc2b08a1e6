namespace Brimeto.SCS900.Framework.Workflow
{
    /// <summary>
    /// The command a workflow runs for: models that work long report their progress to it.
    /// </summary>
    public class WorkflowCommand
    {
        public WorkflowCommand(string name)
        {
            Name = name;
        }

        /// <summary>The command's name, as the user typed it.</summary>
        public string Name { get; private set; }
    }
}
