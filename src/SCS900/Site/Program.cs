/*
 * Main opens the job file named by its single argument in the shared shape-object database. It
 * then hands that database and standard output to a CommandShell, which reads commands from
 * standard input. It returns 2 for wrong usage, 1 when the job file cannot be opened, and 0 after
 * the shell's Run returns.
 */
using System;
using System.IO;
using System.Text;
using Brimeto.SCS900.Data.DataManagement;

namespace Brimeto.SCS900.Site
{
    /// <summary>
    /// The start: Site.exe JOBFILE opens the job and reads commands from standard input.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            // UTF-8 without a byte-order mark, so the output starts with no extra bytes.
            Console.OutputEncoding = new UTF8Encoding(false);
            if (args.Length != 1)
            {
                Console.Error.WriteLine("usage: Site.exe JOBFILE < COMMANDS");
                return 2;
            }
            try
            {
                // Only format and I/O errors are turned into exit code 1; any other exception
                // propagates out of Main.
                SCS900ShapeObjectDB.Instance.Open(args[0]);
            }
            catch (Exception e) when (e is FormatException || e is IOException)
            {
                Console.Error.WriteLine("error: " + e.Message);
                return 1;
            }
            CommandShell shell = new CommandShell(SCS900ShapeObjectDB.Instance, Console.Out);
            // Echo is on only when standard input comes from a file or pipe rather than the
            // console.
            shell.Echo = Console.IsInputRedirected;
            shell.Run(Console.In);
            return 0;
        }
    }
}
