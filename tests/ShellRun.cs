using System.IO;
using Brimeto.SCS900.Data.DataManagement;
using Brimeto.SCS900.Framework.Converter;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Site;
using Xunit;

// The job database is one instance for the program, so the tests take turns with it.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// Runs commands through the program's shell on a job file written for the test.
    /// </summary>
    internal static class ShellRun
    {
        public static string Run(string job, string commands)
        {
            return Run(job, commands, false);
        }

        /// <param name="echo">True to have each command printed before its output.</param>
        public static string Run(string job, string commands, bool echo)
        {
            string file = Path.GetTempFileName();
            File.WriteAllText(file, job);
            SCS900ShapeObjectDB.Instance.Open(file);
            // The formatters' settings are the program's own, so each run starts from a new job's.
            Formatters.Instance.SlopeAsPercent = true;
            GlobalData.ReferenceAlignment = null;
            StringWriter output = new StringWriter();
            new CommandShell(SCS900ShapeObjectDB.Instance, output) { Echo = echo }.Run(new StringReader(commands));
            return output.ToString();
        }
    }
}
