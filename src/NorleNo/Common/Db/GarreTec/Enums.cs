/*
 * Enumerations and one sheet event delegate used by the schematic database code; several of the
 * enums give many names to one underlying value.
 */
using System;
using System.Drawing.Drawing2D;
using System.Runtime.InteropServices;
using NorleNo.Common.Base;
using NorleNo.Common.GdeGfxlib;

namespace NorleNo.Common.Db.GarreTec
{
    public delegate void CySheetEventHandler(CySheet sheet);

    #region Enumerations

    public enum CyRubberBandingOffOn
    {
            Off,
            On

    }

    /// <summary>
    /// Normal and NewNames both equal Paste, and External equals Drop, so only two distinct values
    /// exist and a switch can list only one name for each value.
    /// </summary>
    public enum CyPasteType {
        Paste,
        Drop,
        Normal = Paste,
        NewNames = Paste,
        External = Drop
    }

    public enum CySigSegState
    {
        ALL_ISOLATED,
        NONE_ISOLATED,
        MIXED_ISOLATED
    }

    /// <summary>
    /// Only four distinct values exist (0 to 3) and every other name is an alias, so Scalar == PORT
    /// is true and Enum.ToString may return any alias that shares a value.
    /// </summary>
    [Guid("D47AAA6B-6233-4514-BCD7-E6278A32A12F")]
    [CyTypeMapper]
    public enum CyTermType
    {
        ANALOG,
        DIGITAL,
        UNDEFINED,
        ANNOTATION,
        Analog = ANALOG,
        CY_TERM_TYPE_ANALOG = ANALOG,
        Digital = DIGITAL,
        CY_TERM_TYPE_DIGITAL = DIGITAL,
        NORMAL = DIGITAL,
        Scalar = DIGITAL,
        Reg8Bit = DIGITAL,
        PORT = DIGITAL,
        OSC_PORT = DIGITAL,
        Annotation = ANNOTATION,
        CY_TERM_TYPE_ANNOTATION = ANNOTATION,
        TEXT = ANNOTATION,
        Invalid = UNDEFINED
    }

    /// <summary>
    /// The values are powers of two so touch cases combine, for example PT1_ELL | PT2_TEE is 9;
    /// test a case with bitwise AND, since NONE is 0.
    /// </summary>
    [Flags]
    internal enum CyTouchInfo
    {
        NONE = 0,       // 000000
        PT1_ELL = 1,    // 000001
        PT1_TEE = 2,    // 000010
        PT2_ELL = 4,    // 000100
        PT2_TEE = 8,    // 001000
        PT2PT = 16     // 010000
    }

    public enum CyNamespace
    {
        EXPRESS_STATE_VARS,
        HDL,
        SHAPE
    }

    #endregion
}
