/*
 * Defines the operators, table values and input-to-output relations used by Verilog expressions;
 * only the table input values are bit flags.
 */
namespace NorleNo.Device.FitLib.Tools.TimingAnalyzer.Verilog
{
    using System;
    using NorleNo.Common.Base;
    using NorleNo.Common.Db;

    public enum CyVerilogBinaryOperator
    {
        BITWISE_AND,
        BITWISE_OR,
    }

    public enum CyVerilogUnaryOperator
    {
        NOT
    }

    /// <summary>
    /// Each value is its own bit, so values combine: ZERO|ONE is 3 and ANY is 7, and HasFlag(ONE)
    /// is true for both.
    /// </summary>
    [Flags]
    public enum CyVerilogTableInputValues
    {
        ZERO = 1,
        ONE = 2,
        DONTCARE = 4,
        ANY = ZERO | ONE | DONTCARE
    }

    public enum CyVerilogTableOutputValue
    {
        ZERO,
        ONE,
        UNKNOWN,
        UNCHANGED,
    }

    public enum CyVerilogIORelation
    {
        UNKNOWN,
        POSITIVE_UNATE,
        NEGATIVE_UNATE,
        RISING_EDGE,
        FALLING_EDGE,
        RISING_AND_FALLING_EDGE,
        /// <summary>The output follows the input both ways.</summary>
        NONUNATE
    }
}
