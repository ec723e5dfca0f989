/*
 * Lists the edges, operators and node kinds of SDF expressions; ICySdfExpr reports its node kind
 * through Type.
 */
namespace NorleNo.Device.FitLib.Tools.TimingAnalyzer.Sdf
{
    using System;
    using NorleNo.Common.Base;
    using NorleNo.Common.Db;

    public enum CySdfEdge
    {
        /// <summary>
        /// NONE is 0, so an unset edge reads as NONE.
        /// </summary>
        NONE,
        POSEDGE,
        NEGEDGE
    }

    public enum CySdfBinaryOp
    {
        AND,
        OR,
        XOR,
        NXOR,
    }

    public enum CySdfUnaryOp
    {
        NOT
    }

    public enum CySdfExprType
    {
        BINARY,
        UNARY,
        LITERAL,
        IDENTIFIER
    }

    public interface ICySdfExpr
    {
        CySdfExprType Type { get; }
    }
}
