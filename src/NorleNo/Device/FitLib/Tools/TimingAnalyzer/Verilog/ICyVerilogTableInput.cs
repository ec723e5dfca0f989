namespace NorleNo.Device.FitLib.Tools.TimingAnalyzer.Verilog
{
    /// <summary>An input column of a row of a Verilog primitive's table: a level or an edge.</summary>
    public interface ICyVerilogTableInput
    {
    }
}
