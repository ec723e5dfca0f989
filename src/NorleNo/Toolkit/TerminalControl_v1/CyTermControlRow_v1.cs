using System.Collections.Generic;

namespace NorleNo.Toolkit.TerminalControl_v1
{
    /// <summary>
    /// One terminal shown by CyTerminalControl_v1: its name, the text shown for it, the modes the
    /// user may choose and the parameter that stores the chosen mode.
    /// </summary>
    public class CyTermControlRow_v1
    {
        public CyTermControlRow_v1(string termName, string displayName, string description, IEnumerable<CyTermMode_v1> validModes)
        {
            TermName = termName;
            DisplayName = displayName;
            Description = description;
            ValidModes = new List<CyTermMode_v1>(validModes);
            ParamName = GetParamName(termName);
        }

        public string TermName { get; private set; }
        public string DisplayName { get; private set; }
        public string Description { get; private set; }
        public IEnumerable<CyTermMode_v1> ValidModes { get; private set; }

        /// <summary>The instance parameter holding the terminal's mode.</summary>
        public string ParamName { get; private set; }

        /// <summary>The name of the parameter that holds the mode of the named terminal.</summary>
        public static string GetParamName(string termName)
        {
            return "TermMode_" + termName;
        }
    }
}
