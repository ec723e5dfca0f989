/*
 * Measures the flash use of a built target. It runs the external elf tool with a size option,
 * optionally excluding loader metadata sections, and the base parser feeds each output line to
 * ParseLine.
 */
using NorleNo.Common.Base;
using System;
using System.Text.RegularExpressions;

namespace NorleNo.Common.ProjMgmt.Model
{
    public class CySizeARMParser : CySizeParser
    {
        private bool m_exludeMetaData;
        private Regex m_dataMatcher = new Regex("^code:(?<flash>[0-9]+)\\ssram:(?<sram>[0-9]+)", RegexOptions.Compiled);

        public CySizeARMParser(bool exludeMetaData)
        {
            m_exludeMetaData = exludeMetaData;
        }

        public override CyErr RunSize(string targetPath, out uint flashUsage)
        {
            // The path is quoted so that spaces in it stay within one argument.
            var arg = "-S \"" + targetPath + "\"";

            if (m_exludeMetaData)
            {
                arg += string.Format(" --exclude_from_size {0}", ".cyloadermeta"); // cyloadermeta sections take up flash but not normally reported
            }

            return RunSize(CyExternalExecutables.EXEPATH_CYELFTOOL, arg, this.ParseLine, out flashUsage);
        }

        private uint ParseLine(string line)
        {
            // A line that fails the regex returns UInt32.MaxValue. For "code:1024 sram:256" the
            // result is 1024. Digits too large for a uint make TryParse leave flash at 0.
            uint flashUsage = UInt32.MaxValue;
            var m = m_dataMatcher.Match(line);
            if (m.Success)
            {
                uint flash;
                UInt32.TryParse(m.Groups["flash"].Value, out flash);
                uint sram;
                UInt32.TryParse(m.Groups["sram"].Value, out sram);
                flashUsage = flash;
            }
            return flashUsage;
        }
    }
}
