/*
 * Asks GDB for the full definition of a type by running the console "ptype" command through
 * -interpreter-exec, then rebuilds the answer from the quoted console lines in cliOutput. The text
 * after "type = " goes to the client. If that prefix is missing, the client gets an error along
 * with the type name it asked about.
 */
using NorleNo.Common.Debugger.GDB.Stub.PipeInterface;
using NorleNo.Common.Base;
using System;
using System.Collections.Generic;
using System.Text;

namespace NorleNo.Common.Debugger.GDB.MI
{
    class CyGdbPtypeCommand<Tclient> : CyGdbCommand<ReturnedDataReply<String, Tclient>, Tclient>
    {
        /// <summary>
        /// The type name is placed between this opening quote and a closing quote without escaping.
        /// </summary>
        const string CMD_PREFIX = "-interpreter-exec console \"";

        /// <summary>
        /// Returned unchanged when GDB's answer lacks the "type = " prefix.
        /// </summary>
        private readonly String m_orig;
        
        public CyGdbPtypeCommand
                (String type,
                ReturnedDataReply<String, Tclient> cb,
                Tclient client) :
            base(CMD_PREFIX + "ptype " + type + "\"", cb, client)
        {
            m_orig = type;
        }

        public override CyGdbCommandType CommandType
        {
            get
            {
                return CyGdbCommandType.DATA_READ;
            }
        }

        public override bool ParseResult(string result, IList<string> cliOutput)
        {
            CyErr err;
            string nativeType = m_orig;

            StringBuilder typeInfo = new StringBuilder();

            // Lines not wrapped in double quotes are skipped. The rest are joined with no
            // separator, after their escapes are turned into real characters.
            foreach (string line in cliOutput)
            {
                // Look for quotes around the whole thing; we don't parse these 
                if (line.Length >= 2 && line[0] == '"' && line[line.Length - 1] == '"')
                {
                    // The backslash pair is set aside first so an escaped backslash followed by n is
                    // not turned into a newline.
                    typeInfo.Append(line.Substring(1, line.Length - 2)
                        .Replace("\\\\", "\0")
                        .Replace("\\r", "\r")
                        .Replace("\\n", "\n")
                        .Replace("\\t", "\t")
                        .Replace("\0", "\\"));
                }
            }

            string s = typeInfo.ToString();
            // Example: joined text of "type = int" followed by a newline yields "int" and the
            // newline, because the prefix is 7 characters long.
            if (s.StartsWith("type = "))
            {
                nativeType = s.Substring(7);
                err = CyErr.Ok;
            }
            else
            {
                err = new CyErr("Expected \"type = ...\" from ptype");
            }

            Callback(err, Client, nativeType);

            return err.IsOk;
        }
        
        /// <summary>
        /// On this path the client receives null rather than the requested type name.
        /// </summary>
        public override void ReportError (CyErr error)
        {
            Callback(error, Client, null);
        }
    }
}
