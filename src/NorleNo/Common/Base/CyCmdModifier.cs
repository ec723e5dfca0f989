using System.Linq;

namespace NorleNo.Common.Base
{
    /// <summary>
    /// These are flags that are used to modify the way that commands act.
    /// </summary>
    public enum CyCmdModifier
    {
        NONE = 0x00,
        /// <summary>
        /// A silent modifier that keeps the command from displaying any messages.
        /// </summary>
        SILENT = 0x01,
        IGNORE_ERR = 0x02,
        /// <summary>
        /// This is the union of all modifiers.
        /// </summary>
        ALL = SILENT | IGNORE_ERR,
        // Other names in use.
        None = NONE, EchoOff = SILENT,
        NoDebug = 0x4,
        Overwrite = 0x8,
        Delimiter = 0x10,
        CASCADING_COMMAND = 0x20,
    }
}
