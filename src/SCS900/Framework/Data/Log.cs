using System;
using System.Linq;

namespace Brimeto.SCS900.Framework.Data
{
    /// <summary>
    /// The program's log of unexpected events: one line each on standard error.
    /// </summary>
    public class Log
    {
        private static readonly Log instance = new Log();

        public static Log Instance
        {
            get { return instance; }
        }

        public void LogMessage(string message, object[] items)
        {
            Console.Error.WriteLine("log: " + message + string.Concat(items.Select(item => "; " + item)));
        }
    }
}
