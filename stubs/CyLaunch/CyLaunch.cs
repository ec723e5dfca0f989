// Stands for the program's launcher cylaunch.exe: starts NorleNo.exe, found beside the launcher or
// in the folder NORLENO_BIN names, with the arguments it was given (the project to open).
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;

namespace CyLaunch
{
    internal static class Program
    {
        private static int Main(string[] args)
        {
            string here = Path.GetDirectoryName(typeof(Program).Assembly.Location);
            string program = new[] { here, Environment.GetEnvironmentVariable("NORLENO_BIN") }
                .Where(d => !string.IsNullOrEmpty(d))
                .Select(d => Path.Combine(d, "NorleNo.exe"))
                .FirstOrDefault(File.Exists);
            if (program == null)
            {
                Console.Error.WriteLine("cylaunch: NorleNo.exe was not found beside the launcher or in NORLENO_BIN.");
                return 1;
            }
            string arguments = string.Join(" ", args.Select(a => "\"" + a + "\""));
            bool mono = Type.GetType("Mono.Runtime") != null;
            var start = new ProcessStartInfo(mono ? "mono" : program, mono ? "\"" + program + "\" " + arguments : arguments)
            {
                UseShellExecute = false,
                WorkingDirectory = Environment.CurrentDirectory,
            };
            Process.Start(start);
            return 0;
        }
    }
}
