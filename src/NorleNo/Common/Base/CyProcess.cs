using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;

namespace NorleNo.Common.Base
{
    /// <summary>
    /// Command lines and short runs of outside programs.
    /// </summary>
    public static class CyProcess
    {
        /// <summary>
        /// arg quoted for a Windows command line (the rules CommandLineToArgvW reads back): left
        /// as it is when it has no space, tab or quote; otherwise put in quotes, with quotes and
        /// the backslashes before them escaped.
        /// </summary>
        public static string EscapeArgument(string arg)
        {
            if (arg == null)
            {
                return "\"\"";
            }
            if (arg.Length > 0 && arg.IndexOfAny(new[] { ' ', '\t', '\n', '\v', '"' }) < 0)
            {
                return arg;
            }
            StringBuilder sb = new StringBuilder("\"");
            int backslashes = 0;
            foreach (char c in arg)
            {
                if (c == '\\')
                {
                    backslashes++;
                    continue;
                }
                if (c == '"')
                {
                    sb.Append('\\', backslashes * 2 + 1);
                }
                else
                {
                    sb.Append('\\', backslashes);
                }
                backslashes = 0;
                sb.Append(c);
            }
            // Backslashes before the closing quote are doubled so they don't escape it.
            sb.Append('\\', backslashes * 2);
            sb.Append('"');
            return sb.ToString();
        }

        /// <summary>The arguments escaped and joined by spaces.</summary>
        public static string MakeCommandLine(IEnumerable<string> args)
        {
            if (args == null)
            {
                return string.Empty;
            }
            List<string> parts = new List<string>();
            foreach (string a in args)
            {
                parts.Add(EscapeArgument(a));
            }
            return string.Join(" ", parts.ToArray());
        }

        /// <summary>
        /// Runs exe with the arguments, waits for it, and gives back what it wrote. A non-zero
        /// exit code gives an error whose ErrorId is that code; a program that can't be started
        /// gives an error with the reason.
        /// </summary>
        public static CyErr RunProcess(string exe, string arguments, out string stdout, out string stderr)
        {
            stdout = string.Empty;
            stderr = string.Empty;
            ProcessStartInfo psi = new ProcessStartInfo(exe, arguments ?? string.Empty)
            {
                UseShellExecute = false,
                CreateNoWindow = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            };
            StringBuilder output = new StringBuilder();
            StringBuilder error = new StringBuilder();
            try
            {
                using (Process p = new Process { StartInfo = psi })
                {
                    p.OutputDataReceived += (s, e) => { if (e.Data != null) lock (output) output.AppendLine(e.Data); };
                    p.ErrorDataReceived += (s, e) => { if (e.Data != null) lock (error) error.AppendLine(e.Data); };
                    p.Start();
                    p.BeginOutputReadLine();
                    p.BeginErrorReadLine();
                    p.WaitForExit();
                    lock (output) stdout = output.ToString();
                    lock (error) stderr = error.ToString();
                    if (p.ExitCode != 0)
                    {
                        return new CyErr(p.ExitCode, "{0} exited with code {1}", exe, p.ExitCode);
                    }
                }
            }
            catch (Exception e)
            {
                return new CyErr(e, "Unable to run {0}: {1}", exe, e.Message);
            }
            return CyErr.Ok;
        }
    }
}
