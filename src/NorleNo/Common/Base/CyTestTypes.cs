using System;

namespace NorleNo.Common.Base
{
    /// <summary>
    /// This enumerates the various test harnesses requiring meta-data.
    /// </summary>
    [Flags]
    public enum CyTestTypes
    {
        None = 0x0,
        ShortTests = 0x01,
        LongTests = 0x02,
        HarnessNegativeTests = 0x04,
        DebuggerLongTests = 0x08,
        DataToolManualTests = 0x10,
        GraphicalTests = 0x20,
    }
}
