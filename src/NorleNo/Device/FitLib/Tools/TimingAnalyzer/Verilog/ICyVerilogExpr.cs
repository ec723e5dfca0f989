/*
 * Declares a Verilog expression with a bit width, name substitution from a map, and bit slicing.
 */
namespace NorleNo.Device.FitLib.Tools.TimingAnalyzer.Verilog
{
    using System.Collections.Generic;
    using NorleNo.Common.Base;
    using NorleNo.Common.Db;
    
    public interface ICyVerilogExpr
    {
        ICyVerilogExpr Substitute(IDictionary<string, ICyVerilogExpr> exprValues);
        ICyVerilogExpr TakeSlice(uint first, uint second);
        uint Width { get; }
    }
}
