using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using NorleNo.Common.Base;

namespace NorleNo.Common.ProjMgmt.Model
{
    /// <summary>
    /// Runs a list of build commands one after the other as a single process: the commands are
    /// written to the command file (a batch file on Windows, a shell script elsewhere) which the
    /// system shell then runs. The first failing command ends the run with its exit code, unless
    /// it carries IGNORE_ERR. Besides programs the list knows the commands "echo" (optionally
    /// redirected into a file), "move", "pushd" and "popd". Arguments pass through the macros
    /// set with SetMacro when a command is added.
    /// </summary>
    public class CyCmdSpawner : CySpawner
    {
        private readonly List<CySpawnCommand> m_commands = new List<CySpawnCommand>();
        private readonly Dictionary<string, string> m_macros = new Dictionary<string, string>();
        private readonly List<KeyValuePair<string, string>> m_env = new List<KeyValuePair<string, string>>();
        private readonly List<string> m_paths = new List<string>();

        public CyCmdSpawner(string cmdFile, string name)
            : base(ShellProgram, ShellArguments(cmdFile), name)
        {
            CommandFile = cmdFile;
        }

        /// <summary>
        /// The file the commands are written to when the spawner starts.
        /// </summary>
        public string CommandFile { get; private set; }

        public IEnumerable<CySpawnCommand> Commands
        {
            get { return m_commands; }
        }

        protected static bool IsWindows
        {
            get { return Environment.OSVersion.Platform != PlatformID.Unix && Environment.OSVersion.Platform != PlatformID.MacOSX; }
        }

        private static string ShellProgram
        {
            get { return IsWindows ? "cmd.exe" : "/bin/bash"; }
        }

        private static string ShellArguments(string cmdFile)
        {
            return IsWindows ? "/c \"" + cmdFile + "\"" : "\"" + cmdFile + "\"";
        }

        #region Setup
        /// <summary>
        /// Sets a macro; "${name}" in later commands is replaced with value.
        /// </summary>
        public void SetMacro(string name, string value)
        {
            m_macros[name] = value ?? string.Empty;
        }

        public void SetMacros(IEnumerable<KeyValuePair<string, string>> macros)
        {
            foreach (KeyValuePair<string, string> macro in macros)
            {
                SetMacro(macro.Key, macro.Value);
            }
        }

        /// <summary>
        /// An environment variable set before the first command runs.
        /// </summary>
        public void AddEnvironmentVariable(string name, string value)
        {
            m_env.Add(new KeyValuePair<string, string>(name, value));
        }

        /// <summary>
        /// A folder searched for the programs ahead of the PATH.
        /// </summary>
        public void AddSearchPath(string dir)
        {
            if (!string.IsNullOrEmpty(dir) && !m_paths.Contains(dir))
            {
                m_paths.Add(dir);
            }
        }

        public IEnumerable<string> ProcessArgsThruMacros(IEnumerable<string> args)
        {
            return args.Select(ProcessThruMacros).ToList();
        }

        public string ProcessThruMacros(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return text;
            }
            return CyMacro.ReplaceMacros(m_macros, text);
        }
        #endregion

        #region AddCommand
        public void AddCommand(string command, IEnumerable<string> args)
        {
            AddCommand(command, CyCmdModifier.NONE, string.Empty, string.Empty, string.Empty, args.ToArray());
        }

        public void AddCommand(string command, params string[] args)
        {
            AddCommand(command, CyCmdModifier.NONE, string.Empty, string.Empty, string.Empty, args);
        }

        public void AddCommand(string command, CyCmdModifier modifier, params string[] args)
        {
            AddCommand(command, modifier, string.Empty, string.Empty, string.Empty, args);
        }

        public void AddCommand(string command, string stdinFile, string stdoutFile, string stderrFile, params string[] args)
        {
            AddCommand(command, CyCmdModifier.NONE, stdinFile, stdoutFile, stderrFile, args);
        }

        public void AddCommand(string command, CyCmdModifier modifier, string stdinFile, string stdoutFile, string stderrFile, params string[] args)
        {
            m_commands.Add(new CySpawnCommand(ProcessThruMacros(command), modifier, ProcessThruMacros(stdinFile),
                ProcessThruMacros(stdoutFile), ProcessThruMacros(stderrFile), ProcessArgsThruMacros(args)));
        }
        #endregion

        /// <summary>
        /// Writes the commands that are shown (all but SILENT and NoDebug ones) to the build output.
        /// </summary>
        public void Print()
        {
            foreach (CySpawnCommand cmd in m_commands)
            {
                if ((cmd.Modifier & (CyCmdModifier.SILENT | CyCmdModifier.NoDebug)) == 0 && cmd.Command != "echo")
                {
                    CyPrjMgr.BuildStsMsgWriter.WriteLine(GetDisplayLine(cmd));
                }
            }
        }

        protected static string GetDisplayLine(CySpawnCommand cmd)
        {
            List<string> all = new List<string> { cmd.Command };
            all.AddRange(cmd.Arguments);
            return CyProcess.MakeCommandLine(all);
        }

        /// <summary>
        /// Writes the command file and starts the shell on it.
        /// </summary>
        public new CyErr Start(string logFile)
        {
            try
            {
                string dir = Path.GetDirectoryName(CommandFile);
                if (!string.IsNullOrEmpty(dir))
                {
                    Directory.CreateDirectory(dir);
                }
                File.WriteAllText(CommandFile, CreateScript(), IsWindows ? Encoding.Default : new UTF8Encoding(false));
            }
            catch (Exception e)
            {
                return new CyErr(e, string.Format("Unable to write the command file {0}", CommandFile));
            }
            return base.Start(logFile);
        }

        #region Script
        private string CreateScript()
        {
            StringBuilder sb = new StringBuilder();
            if (IsWindows)
            {
                sb.AppendLine("@echo off");
                foreach (KeyValuePair<string, string> env in m_env)
                    sb.AppendLine(string.Format("set \"{0}={1}\"", env.Key, env.Value));
                if (m_paths.Count > 0)
                    sb.AppendLine(string.Format("set \"PATH={0};%PATH%\"", string.Join(";", m_paths)));
            }
            else
            {
                foreach (KeyValuePair<string, string> env in m_env)
                    sb.AppendLine(string.Format("export {0}={1}", env.Key, QuoteSh(env.Value)));
                if (m_paths.Count > 0)
                    sb.AppendLine(string.Format("export PATH={0}:\"$PATH\"", string.Join(":", m_paths.Select(QuoteSh))));
            }

            foreach (CySpawnCommand cmd in m_commands)
            {
                sb.AppendLine(CreateCommandLine(cmd));
                // A cascading command is tied to the one before it (which succeeded, or the run
                // would have ended): its own failure does not end the run.
                if ((cmd.Modifier & (CyCmdModifier.IGNORE_ERR | CyCmdModifier.CASCADING_COMMAND)) == 0)
                {
                    sb.AppendLine(CreateExitCheck(cmd));
                }
            }
            sb.AppendLine(IsWindows ? "exit /b 0" : "exit 0");
            return sb.ToString();
        }

        /// <summary>
        /// The lowest exit code of cmd that counts as a failure.
        /// </summary>
        protected virtual int GetFailureExitCode(CySpawnCommand cmd)
        {
            return 1;
        }

        /// <summary>
        /// The line that ends the script, with a message the build reads as an error (see
        /// EXIT_CODE_ERROR of the toolchains), when the command just run failed.
        /// </summary>
        private string CreateExitCheck(CySpawnCommand cmd)
        {
            int failure = GetFailureExitCode(cmd);
            string name = cmd.Command.Replace("'", string.Empty).Replace("%", string.Empty).Replace("\"", string.Empty);
            if (IsWindows)
            {
                return string.Format("if %errorlevel% geq {0} (echo The command '{1}' failed with exit code '%errorlevel%'. & exit /b %errorlevel%)",
                    failure, name.Replace("&", "^&").Replace("(", "^(").Replace(")", "^)"));
            }
            return string.Format("rc=$?; if [ $rc -ge {0} ]; then echo {1}\"$rc\"\"'.\" >&2; exit $rc; fi",
                failure, QuoteSh("The command '" + name + "' failed with exit code '"));
        }

        /// <summary>
        /// The script line that runs one command.
        /// </summary>
        protected virtual string CreateCommandLine(CySpawnCommand cmd)
        {
            List<string> args = cmd.Arguments.ToList();
            switch (cmd.Command)
            {
                case "echo":
                    return CreateEcho(string.Join(" ", args), cmd.StdoutFile);
                case "move":
                    return IsWindows
                        ? "move /Y " + QuoteCmd(args[0]) + " " + QuoteCmd(args[1]) + " >nul"
                        : "mv -f " + QuoteSh(args[0]) + " " + QuoteSh(args[1]);
                case "pushd":
                    return IsWindows ? "pushd " + QuoteCmd(args[0]) : "pushd " + QuoteSh(args[0]) + " >/dev/null";
                case "popd":
                    return IsWindows ? "popd" : "popd >/dev/null";
                default:
                    return CreateProgramLine(cmd.Command, args, cmd);
            }
        }

        protected string CreateProgramLine(string program, IEnumerable<string> args, CySpawnCommand cmd)
        {
            StringBuilder sb = new StringBuilder();
            if (IsWindows)
            {
                sb.Append(QuoteCmd(program));
                foreach (string arg in args)
                    sb.Append(' ').Append(QuoteCmd(arg));
                if (!string.IsNullOrEmpty(cmd.StdinFile))
                    sb.Append(" <").Append(QuoteCmd(cmd.StdinFile));
                if (!string.IsNullOrEmpty(cmd.StdoutFile))
                    sb.Append(" >").Append(QuoteCmd(cmd.StdoutFile));
                if (!string.IsNullOrEmpty(cmd.StderrFile))
                    sb.Append(" 2>").Append(QuoteCmd(cmd.StderrFile));
            }
            else
            {
                // The tools are named as on Windows; elsewhere they have no ".exe".
                if (program.EndsWith(".exe", StringComparison.OrdinalIgnoreCase))
                    program = program.Substring(0, program.Length - 4);
                sb.Append(QuoteSh(program));
                foreach (string arg in args)
                    sb.Append(' ').Append(QuoteSh(arg));
                if (!string.IsNullOrEmpty(cmd.StdinFile))
                    sb.Append(" <").Append(QuoteSh(cmd.StdinFile));
                if (!string.IsNullOrEmpty(cmd.StdoutFile))
                    sb.Append(" >").Append(QuoteSh(cmd.StdoutFile));
                if (!string.IsNullOrEmpty(cmd.StderrFile))
                    sb.Append(" 2>").Append(QuoteSh(cmd.StderrFile));
            }
            return sb.ToString();
        }

        private static string CreateEcho(string text, string stdoutFile)
        {
            if (IsWindows)
            {
                StringBuilder escaped = new StringBuilder();
                foreach (char c in text)
                {
                    if ("&|<>^()".IndexOf(c) >= 0)
                        escaped.Append('^');
                    escaped.Append(c == '%' ? "%%" : c.ToString());
                }
                string line = escaped.Length == 0 ? "echo." : "echo " + escaped;
                return string.IsNullOrEmpty(stdoutFile) ? line : line + ">" + QuoteCmd(stdoutFile);
            }
            string shLine = "printf '%s\\n' " + QuoteSh(text);
            return string.IsNullOrEmpty(stdoutFile) ? shLine : shLine + " >" + QuoteSh(stdoutFile);
        }

        protected static string QuoteCmd(string arg)
        {
            if (string.IsNullOrEmpty(arg))
                return "\"\"";
            if (arg.IndexOfAny(new[] { ' ', '\t', '&', '(', ')', '^', '|', '<', '>', ',', ';', '=' }) < 0 || arg.StartsWith("\""))
                return arg;
            return "\"" + arg + "\"";
        }

        protected static string QuoteSh(string arg)
        {
            return "'" + (arg ?? string.Empty).Replace("'", "'\\''") + "'";
        }
        #endregion
    }
}
