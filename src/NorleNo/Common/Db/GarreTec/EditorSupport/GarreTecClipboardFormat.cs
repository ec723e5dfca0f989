/*
 * Bit flags for the clipboard formats a copied shape needs, combinable with OR.
 */
using System;

namespace NorleNo.Common.Db.GarreTec.EditorSupport
{
    [Flags]
    public enum GarreTecClipboardFormat
    {
        NONE = 0,
        GDE = 0x1,
        SYMBOL = 0x2,
        SCHEMATIC = 0x4,
    } ;
}
