using System;
using System.Collections.Generic;
using System.Text;

namespace NorleNo.Common.Base
{
    /// <summary>
    /// Windows calls the program makes: splitting a command line as CommandLineToArgvW does, and
    /// freeing icon handles.
    /// </summary>
    public static class CyPInvoke
    {
        public static string[] CommandLineToArgvW(string cmdLine, out CyErr err)
        {
            int argc;
            return CommandLineToArgvW(cmdLine, out argc, out err);
        }

        /// <summary>
        /// The arguments of a command line by the Windows rules (the inverse of
        /// CyProcess.EscapeArgument): white space separates arguments outside quotes; 2n
        /// backslashes before a quote give n backslashes and the quote opens or closes quoting;
        /// 2n+1 give n backslashes and a literal quote; other backslashes stay as they are.
        /// </summary>
        public static string[] CommandLineToArgvW(string cmdLine, out int argc, out CyErr err)
        {
            List<string> args = new List<string>();
            string line = cmdLine ?? string.Empty;
            StringBuilder arg = new StringBuilder();
            bool inArg = false;
            bool quoted = false;
            int i = 0;
            while (i < line.Length)
            {
                char c = line[i];
                if (!quoted && (c == ' ' || c == '\t' || c == '\r' || c == '\n'))
                {
                    if (inArg)
                    {
                        args.Add(arg.ToString());
                        arg.Length = 0;
                        inArg = false;
                    }
                    i++;
                    continue;
                }
                inArg = true;
                if (c == '\\')
                {
                    int n = 0;
                    while (i < line.Length && line[i] == '\\')
                    {
                        n++;
                        i++;
                    }
                    if (i < line.Length && line[i] == '"')
                    {
                        arg.Append('\\', n / 2);
                        if (n % 2 == 1)
                        {
                            arg.Append('"');
                            i++;
                        }
                    }
                    else
                    {
                        arg.Append('\\', n);
                    }
                    continue;
                }
                if (c == '"')
                {
                    quoted = !quoted;
                    i++;
                    continue;
                }
                arg.Append(c);
                i++;
            }
            if (inArg)
            {
                args.Add(arg.ToString());
            }
            argc = args.Count;
            err = CyErr.Ok;
            return args.ToArray();
        }

        public static bool DestroyIcon(IntPtr handle)
        {
            return handle != IntPtr.Zero && NativeMethods.DestroyIcon(handle);
        }
    }
}
