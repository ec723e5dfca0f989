/*
 * Parses a command-line argument array into build settings and derives output file paths from the
 * chosen top-level design file. The public constructor stores the arguments and runs Initialize,
 * which walks them once. Entries starting with "-." go to StoreInternalArgument and all others go
 * to StoreArgument. A "-i" options file appends more entries, which the same walk then parses.
 * Plain names are collected as source files, and the top-level name (from "-b" or the first
 * source) feeds BaseFileName, from which the file-name accessors build paths under WorkingDir.
 * Custom "-.f" module options are not stored separately; GetModuleArg searches the raw array for
 * them each time it is asked.
 */
#region Using Directives

using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;

using NorleNo.Common.Base;

#endregion

namespace NorleNo.Common.Db.DeviceDb.Arch
{
    [CyTypeMapper]
    [CySerializable(Version = 1)]
    [System.Runtime.InteropServices.Guid("9321D5FA-F4F4-48ce-8915-F42791935997")]
    public class CyOptions : IEnumerable<String>
    {
        #region Constants

        /// <summary>
        /// Device name used when the constructor is given none and no -d switch overrides it.
        /// </summary>
        private const string UNKNOWN_DEV = "unknown";

        #endregion

        #region Data Members

        private int m_argc;
        private string[] m_argv;
        private string m_device;
        /// <summary>
        /// Stays at the enum's zero value unless a -yga or -ygs switch sets it.
        /// </summary>
        private CyOptimizeGoal m_eDefGoal;
        /// <summary>
        /// Default optimization level; -o0 and -o1 lower it, and any other -o form resets it to
        /// LEVEL_2.
        /// </summary>
        private CyOptimizeLevel m_eDefOptLevel = CyOptimizeLevel.LEVEL_2;
        /// <summary>
        /// Set by -yvN; a failed parse leaves it at 0, because Int32.TryParse writes 0 on failure.
        /// </summary>
        private int m_verboseLevel;
        private bool m_wantHelp;
        private bool m_printDebug;
        private bool m_quiet;
        private bool m_clearReportFile;
        // Multiple source files can be supplied as well as just one TopLevel schematic.
        private string m_topLevel;
        private string m_timingConstraintsFile;

        /// <summary>
        /// Source files in command-line order, without duplicates; a file named by -b is added here
        /// too.
        /// </summary>
        private CyVector<string> m_srcFileNames = new CyVector<string>();

        /// <summary>
        /// Directory that GetPath puts in front of every derived output file name; null or empty
        /// leaves the names relative.
        /// </summary>
        public readonly string WorkingDir;

        #endregion

        #region Support Classes

        /// <summary>
        /// Describes one module-specific "-.f" option for help text and lookup; the constructor is
        /// protected, so instances come from derived classes.
        /// </summary>
        public class CustomOption
        {
            #region Properties

            public readonly string Module;
            public readonly string Argument;
            public readonly string Description;
            public readonly bool ExpectExtraArg;
            public readonly string ExtraArgName;

            #endregion

            protected CustomOption(string module, string arg, string desc, string extraArgName)
            {
                Module = module;
                Argument = arg;
                Description = desc;
                // An option takes a value only when it has a non-empty extra-argument name.
                ExpectExtraArg = !string.IsNullOrEmpty(extraArgName);
                ExtraArgName = extraArgName;
            }
        }

        #endregion

        #region Class Methods

        /// <summary>
        /// Check whether a custom option is set
        /// </summary>
        /// <param name="option">Custom option to check</param>
        /// <returns>true if the option has been set, false otherwise</returns>
        /// <remarks>Must be called after Options have been processed</remarks>
        public bool IsCustomArgSet(CustomOption option)
        {
            // GetModuleArg yields an empty string, not null, for a matched option with no
            // "=value", so a bare flag such as "-.fplopt" still counts as set.
            return (GetCustomArgValue(option) != null);
        }

        /// <summary>
        /// Get the value of a custom argument
        /// </summary>
        /// <param name="option">Custom option to get</param>
        /// <returns>Value of the argument, or null if it is not set</returns>
        /// <remarks>Must be called after Options have been processed</remarks>
        public string GetCustomArgValue(CustomOption option)
        {
            return GetModuleArg(option.Module, option.Argument);
        }

        /// <summary>
        /// Make a string suitable for a help message including all the registered
        /// custom options
        /// </summary>
        /// <param name="allOptions">List of all registered custom options</param>
        /// <returns>A string describing the options suitable for a help message</returns>
        public static string AllCustomOptionsHelp(IEnumerable<CustomOption> allOptions)
        {
            var helpString = new StringBuilder();
            helpString.AppendLine("Internal Usage:");
            foreach (CustomOption option in allOptions)
            {
                var sb = new StringBuilder();
                // Each line shows the switch as typed; for example, module "pl", argument "opt"
                // and extra name "n" give "\t-.fplopt=<n>".
                sb.Append("\t-.f").Append(option.Module).Append(option.Argument);

                if (option.ExpectExtraArg)
                {
                    sb.Append("=<").Append(option.ExtraArgName).Append(">");
                }

                // A fixed run of 35 spaces separates the switch from its description; it does not
                // pad switches to a common column.
                helpString.Append(sb.ToString()).Append(string.Empty.PadRight(35));
                helpString.AppendLine(option.Description);
            }
            return helpString.ToString();
        }

        #endregion

        /// <summary>
        /// Builds no state from ar; every field keeps its declared initial value, so WorkingDir
        /// stays null and the argument array stays unset.
        /// </summary>
        protected CyOptions(CyArchiver ar)
        {
            ZalroVio.SuppressUnused(ar);
        }

        /// <summary>
        /// Parsing runs here, so the object is fully populated on return; args must not be null
        /// because its Length is read first.
        /// </summary>
        public CyOptions(string[] args, string defaultDev = UNKNOWN_DEV, string workingDir = null)
        {
            m_argc = args.Length;
            m_argv = args;
            m_device = defaultDev;
            WorkingDir = workingDir;

            Initialize();
        }

        protected void Initialize()
        {
            // The bound is re-read on each pass because HandleOptionsFile can grow m_argv and
            // m_argc during the walk. Both handlers advance i by at least one entry, which
            // guarantees the loop ends.
            for (int i = 0; i < m_argc;)
            {
                // Entries starting with "-." are internal switches; an empty string goes to
                // StoreArgument, which consumes it without effect.
                if (!m_argv[i].StartsWith("-."))
                {
                    StoreArgument(m_argv, ref i);
                }
                else
                {
                    StoreInternalArgument(m_argv, ref i);
                }
            }

            // Make sure the first source file is the top level file, if it didn't
            // have a -b switch in its name
            if (BaseFileName == null && SourceFiles.Count > 0)
            {
                m_topLevel = SourceFiles[0];
            }
        }

        /// <summary>
        ///The Enhanced "Get O' Parameters"
        /// </summary>
        /// <param name="args"></param>
        /// <param name="idx"></param>
        /// <returns></returns>
        protected virtual bool StoreArgument(string[] args, ref int idx)
        {
            // A non-empty entry not starting with '-' is a source file; repeats are ignored, so
            // the list keeps first-seen order.
            if (args[idx].Length != 0 && args[idx][0] != '-')
            {
                if (!m_srcFileNames.Contains(args[idx]))
                {
                    m_srcFileNames.Add(args[idx]);
                }

                idx++;

                return true;
            }
            else
            {
                // Every switch consumes its own entry here. The result is true for source files
                // and for -b, -d, -o, -q and completed -y forms. It is false for -a, -h, -i, -r,
                // -s, -w and for unknown or one-character switches. Initialize ignores the result.
                string arg = args[idx++];

                if (arg.Length > 1)
                {
                    switch (arg[1])
                    {
                        case 'A':
                        case 'a':
                            // -a consumes every following entry up to the next one that starts
                            // with '-', empty entries included, without storing them.
                            while (idx < args.Length && (args[idx].Length == 0 || args[idx][0] != '-'))
                                ++idx;
                            break;

                        case 'B':
                        case 'b':
                            // -b takes the next entry as the top-level file and also records it as
                            // a source file, so BaseFileName and SourceFiles agree.
                            if (args.Length > idx)
                            {
                                m_topLevel = args[idx];
                                if (!m_srcFileNames.Contains(m_topLevel))
                                {
                                    m_srcFileNames.Add(m_topLevel);
                                }

                                idx++;
                            }
                            else
                            {
                                CyApp app = CyApp.GetCurrentApp();
                                ddb.ArgumentMissingInfo(app.MessageManager, app.ExecutableName, "-b", "top-level .vh2 file.");
                                return false;
                            }

                            return true;

                        case 'D':
                        case 'd':
                            {
                                // The device can be attached or separate: "-dX" gives "X", "-d X"
                                // gives "X" and consumes it, and a trailing bare "-d" keeps the
                                // current device.
                                m_device = (arg.Length > 2) ? arg.Substring(2) : (idx < args.Length ? args[idx++] : m_device);
                            }
                            return true;

                        case 'H':
                        case 'h':
                            {
                                m_wantHelp = true;
                            }
                            break;

                        case 'I':
                        case 'i':
                            {
                                if (idx < args.Length)
                                {
                                    // The file's first line is appended to the end of m_argv, so
                                    // its switches are parsed after all the original arguments,
                                    // not at this position.
                                    HandleOptionsFile(args[idx++]);
                                }
                            }
                            break;

                        case 'O':
                        case 'o':
                            {
                                // Only the character right after the letter matters: "-o0" and
                                // "-o1" pick levels 0 and 1, while "-o", "-o2" or "-o9" all give
                                // LEVEL_2.
                                switch (arg.Length > 2 ? arg[2] : '\0')
                                {
                                    case '0': m_eDefOptLevel = CyOptimizeLevel.LEVEL_0; break;
                                    case '1': m_eDefOptLevel = CyOptimizeLevel.LEVEL_1; break;
                                    default: m_eDefOptLevel = CyOptimizeLevel.LEVEL_2; break;
                                }
                            }
                            return true;

                        case 'Q':
                        case 'q':
                            m_quiet = true;
                            return true;

                        case 'R':
                        case 'r':
                            // -r skips following non-switch entries in the same way as -a.
                            while (idx < args.Length && (args[idx].Length == 0 || args[idx][0] != '-'))
                                ++idx;
                            break;

                        case 'S':
                        case 's':
                            // -s and -w each discard exactly one following entry, whatever it is.
                            ++idx;
                            break;

                        //you are allowed to specify timing constraints from the command line. The form is:
                        //-yt filename      OR     -ytfilename
                        case 'Y':
                        case 'y':
                            if (arg.Length > 2)
                            {
                                // -yg picks the goal by its fourth character: "-yga" gives area
                                // and "-ygs" gives speed. Any other letter leaves the goal
                                // unchanged but still reports the switch as handled, while a bare
                                // "-yg" returns false.
                                switch (arg[2])
                                {
                                    case 'G':
                                    case 'g':
                                        if (arg.Length > 3)
                                        {
                                            switch (arg[3])
                                            {
                                                case 'A':
                                                case 'a':
                                                    m_eDefGoal = CyOptimizeGoal.AREA;
                                                    break;
                                                case 'S':
                                                case 's':
                                                    m_eDefGoal = CyOptimizeGoal.SPEED;
                                                    break;
                                            }
                                            return true;
                                        }
                                        break;
                                    case 'T':
                                    case 't':
                                        if (arg.Length > 3)
                                        {
                                            // The attached form "-ytfile" uses the rest of the
                                            // switch; otherwise the next entry is consumed as the
                                            // file name.
                                            m_timingConstraintsFile = arg.Substring(3);
                                        }
                                        else
                                        {
                                            m_timingConstraintsFile = args[idx++];
                                        }
                                        return true;
                                    case 'V':
                                    case 'v':
                                        // The number must follow "-yv" directly, as in "-yv3";
                                        // "-yv" alone parses an empty string and reports an error.
                                        if (Int32.TryParse(arg.Substring(3), out m_verboseLevel))
                                        {
                                            return true;
                                        }
                                        else
                                        {
                                            var app = CyApp.GetCurrentApp();
                                            ddb.ArgumentMissingInfo(app.MessageManager, app.ExecutableName, "-yv", "requires a parsable unsigned integer.");
                                            return false;
                                        }
                                }
                            }
                            break;

                        case 'W':
                        case 'w':
                            ++idx;
                            break;
                    }
                }
            }
            return false;
        }

        protected void HandleOptionsFile(string optFilename)
        {
            string argsLine = null;

            try
            {
                // Only the first line of the file is read; if reading fails, the file name is
                // reported and the arguments stay unchanged.
                StreamReader stream = new StreamReader(optFilename);
                argsLine = stream.ReadLine();
                stream.Close();
            }
            catch (Exception)
            {
                ddb.InvalidOptionsFile(CyApp.GetCurrentApp().MessageManager, CyApp.GetCurrentApp().ExecutableName,
                                       optFilename);
                argsLine = null;
            }

            if (argsLine != null)
            {
                // Splitting on single spaces means two adjacent spaces produce an empty entry,
                // which StoreArgument consumes without effect.
                var args = argsLine.Split(new[] { ' ' });
                // The new array is the old one followed by the file's entries; updating m_argc
                // lets Initialize's loop reach them.
                var newArgs = new string[args.Length + m_argv.Length];
                m_argv.CopyTo(newArgs, 0);
                args.CopyTo(newArgs, m_argv.Length);
                m_argv = newArgs;
                m_argc = m_argv.Length;
            }
        }

        protected virtual void StoreInternalArgument(string[] args, ref int idx)
        {
            // Consumes exactly one entry. "-.c" turns on debug printing and "-.r" turns on report
            // clearing. "-.f" module options are left in the array for GetModuleArg, and other
            // letters are ignored.
            string opt = args[idx++];
            if (opt.Length > 2)
            {
                switch (opt[2])
                {
                    case 'C':
                    case 'c':
                        m_printDebug = true;
                        break;
                    case 'F':
                    case 'f':
                        break;
                    case 'R':
                    case 'r':
                        m_clearReportFile = true;
                        break;
                }
            }
        }


        #region IEnumerable Support

        public IEnumerator<string> GetEnumerator()
        {
            // The iterator walks the array held at this moment; entries appended later by an
            // options file go into a new array, which it does not see.
            return new ArgItor(m_argv);
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        #endregion

        #region Accessor Methods

        /// <summary>
        /// Includes entries appended from an options file, so it can exceed the length of the
        /// constructor's args.
        /// </summary>
        public int ArgCount { get { return m_argc; } }

        /// <summary>
        /// Returns the stored array itself, not a copy.
        /// </summary>
        public string[] ArgArray { get { return m_argv; } }

        public string GetArg(int idx)
        {
            return m_argv[idx];
        }

        public string GetModuleArg(string moduleName, string argPrefix)
        {
            string result = null;

            if (moduleName != null)
            {
                if (argPrefix != null)
                {
                    // Trailing '=' and spaces are removed, so an Argument written as "opt="
                    // matches "-.fplopt=3" as well as a bare "-.fplopt".
                    argPrefix = argPrefix.TrimEnd('=', ' ');
                }

                // The pattern is case-insensitive: "-.f", the module, the prefix, then a word
                // boundary, so "-.fplopt" does not match "-.fplopts".
                var regex = new Regex(string.Format("(?i)-\\.f{0}{1}\\b", moduleName, argPrefix));

                foreach (var arg in ArgArray)
                {
                    if (regex.IsMatch(arg))
                    {
                        // The first matching entry wins; its text after '=' is returned, or an
                        // empty string when there is none.
                        result = GetArgValue(arg);
                        break;
                    }
                }
            }

            return result;
        }

        public string WarpArguments
        {
            get
            {
                // Rebuilds the command line, replacing every entry that starts with "-d" (either
                // case) with one fixed device switch and quoting entries that contain spaces.
                var devSet = false;
                var skipNextArg = false;
                var res = new StringBuilder();

                for (int i = 0; i < m_argv.Length; ++i)
                {
                    if (m_argv[i].StartsWith("-d", StringComparison.OrdinalIgnoreCase))
                    {
                        devSet = true;
                        res.Append("-dcpsoc3");
                        // A bare "-d" carried its device in the next entry, so that entry is
                        // dropped along with it.
                        if (m_argv[i].Length == 2)
                        {
                            skipNextArg = true;
                        }
                    }
                    else
                    {
                        if (skipNextArg)
                        {
                            skipNextArg = false;
                            continue;
                        }
                        var temp = m_argv[i];
                        if (m_argv[i].IndexOf(' ') > -1)
                        {
                            temp = String.Format("\"{0}\"", m_argv[i]);
                        }
                        res.Append(temp);
                    }

                    // Single spaces separate entries; the continue above skips this step for a
                    // dropped device entry.
                    if (i + 1 < m_argv.Length)
                    {
                        res.Append(" ");
                    }
                }

                if (!devSet)
                {
                    // With no device switch in the arguments, the fixed one is added after one
                    // space at the end; for example, ["top.vh2"] becomes "top.vh2" plus that
                    // switch.
                    res.Append(" -dcpsoc3");
                }

                return res.ToString();

            }
        }

        public void PrintAllOptions(TextWriter dst)
        {
            dst.Write("Options:");
            foreach (string s in m_argv)
            {
                dst.Write(" {0}", s);
            }
            dst.WriteLine();
        }

        public string TimingConstraintsFile { get { return m_timingConstraintsFile; }}


        #endregion
        #region File Accessors

        public static string GetPath(string workingDir, string fileName)
        {
            // A null or empty directory leaves the name as given; otherwise Path.Combine joins
            // them, and an absolute fileName takes precedence over the directory.
            if (!string.IsNullOrEmpty(workingDir))
            {
                return Path.Combine(workingDir, fileName);
            }

            return fileName;
        }

        private string GetPath(string fileName)
        {
            return GetPath(WorkingDir, fileName);
        }

        /// <summary>
        /// Returns the live list, so callers' changes affect later lookups; its first entry became
        /// the top level if no -b was given.
        /// </summary>
        public List<string> SourceFiles { get { return m_srcFileNames; } }

        public string BaseFileName
        {
            get
            {
                // Strips the directory and extension, so "designs/top.vh2" gives "top"; the result
                // is null when no top-level file was named.
                if (m_topLevel != null)
                {
                    return Path.GetFileNameWithoutExtension(m_topLevel);
                }
                return m_topLevel;
            }
        }

        /// <summary>
        /// Each output name is BaseFileName plus a fixed suffix, placed under WorkingDir; for
        /// example, base "top" with WorkingDir "out" joins "out" and "top.vh2".
        /// </summary>
        public string Vh2FileName { get { return GetPath(BaseFileName + ".vh2"); } }

        public string FitterDataFileName { get { return GetPath(BaseFileName + ".cyfit"); } }

        public string DebugFileName(string type)
        {
            // Builds "<base>-<type>.dtx"; for example, type "place" for base "top" gives
            // "top-place.dtx".
            StringBuilder tmp = new StringBuilder(BaseFileName);
            tmp.Append("-").Append(type).Append(".dtx");
            return GetPath(tmp.ToString());
        }

        public string ReportFileName { get { return GetPath(BaseFileName + ".rpt"); } }

        public string ControlFileName { get { return GetPath(BaseFileName + ".ctl"); } }

        public string AnalogLTspiceFileName { get { return GetPath(BaseFileName + "_LTspice.lib"); } }

        public string AnalogngspiceFileName { get { return GetPath(BaseFileName + "_ngspice.lib"); } }

        #endregion



        public int VerboseLevel { get { return m_verboseLevel; } }

        public bool WantHelp { get { return m_wantHelp; } }

        public bool ClearReportFile { get { return m_clearReportFile; } }

        public bool PrintDebug { get { return m_printDebug; } }

        public bool Quiet { get { return m_quiet; } }

        public string DeviceName { get { return m_device; } }

        public CyOptimizeLevel DefOptLevel { get { return m_eDefOptLevel; } }

        public CyOptimizeGoal DefGoal { get { return m_eDefGoal; } }

        public static string GetArgValue(string arg)
        {
            string result = String.Empty;

            int equalsPos = arg.IndexOf('=');
            // A value exists only when '=' is present and is not the last character. "-.fxy=3"
            // gives "3", while "-.fxy=" and "-.fxy" give an empty string, never null.
            if (equalsPos != -1 && equalsPos < (arg.Length - 1))
            {
                result = arg.Substring(equalsPos + 1);
            }

            return result;
        }

        [CyTypeMapper]
        [System.Runtime.InteropServices.Guid("082FEC77-FA8C-4883-9474-289BCFCC6E5D")]
        public enum PolMode
        {
            PolOpt,
            PolKeep
        }

        [CyTypeMapper]
        [System.Runtime.InteropServices.Guid("57E44800-1F82-4781-A0C9-ED55805ED3FA")]
        public enum FFMode
        {
            FFOpt,
            FFForceD,
            FFForceT
        }
    }

    #region ItorClasses

    /// <summary>
    /// Forward-only enumerator over a string array, used to foreach over an options object's
    /// arguments.
    /// </summary>
    public class ArgItor : IEnumerator<string>
    {
        /// <summary>
        /// Position in the array; -1 means before the first element, so Current is valid only after
        /// MoveNext returns true.
        /// </summary>
        private int m_cur;
        private string[] m_args;

        public ArgItor(string[] args)
        {
            m_cur = -1;
            m_args = args;
        }

        public string Current { get { return m_args[m_cur]; } }

        object IEnumerator.Current { get { return Current; } }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// No resources are held, so both the explicit and the finalizer dispose paths do nothing.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
        }

        ~ArgItor()
        {
            Dispose(false);
        }

        public bool MoveNext()
        {
            ++m_cur;
            // The index advances before the bound check, so repeated calls past the end keep
            // returning false.
            return (m_cur < m_args.Length);
        }

        public void Reset()
        {
            m_cur = -1;
        }
    }

    #endregion
}
