using System;

namespace NorleNo.Toolkit.TerminalControl_v1
{
    /// <summary>The terminal whose mode changed and its new mode.</summary>
    public class CyTerminalControlEventArgs_v1 : EventArgs
    {
        public CyTerminalControlEventArgs_v1(string termName, CyTermMode_v1 mode)
        {
            TermName = termName;
            Mode = mode;
        }

        public string TermName { get; private set; }
        public CyTermMode_v1 Mode { get; private set; }
    }
}
