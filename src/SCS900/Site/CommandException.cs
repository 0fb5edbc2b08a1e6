using System;

namespace Brimeto.SCS900.Site
{
    /// <summary>
    /// A command that cannot be carried out: the shell prints its message as one error line.
    /// </summary>
    public class CommandException : Exception
    {
        public CommandException(string message)
            : base(message)
        {
        }
    }
}
