using System;
using System.Runtime.InteropServices;
using NorleNo.Common.Base;

namespace NorleNo.Common.Db.GarreTec
{
    /// <summary>
    /// Formats a copy of design items is put on the clipboard in.
    /// </summary>
    [Flags]
    public enum GarreTecClipboardFormats
    {
        NONE = 0,
        GDE = 1,
        SCHEMATIC = 2,
        SYMBOL = 4,
    }
}
