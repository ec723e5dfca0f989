using NorleNo.Common.Db.DeviceDb.Arch;

namespace NorleNo.Device.FitLib.Tools.TimingAnalyzer.Verilog
{
    /// <summary>
    /// The component definitions that a netlist uses without declaring them: the Verilog gate
    /// primitives, whose instances have no module name. The output comes first, as in a gate
    /// instance's connection list; inputs not named are matched by position.
    /// </summary>
    internal static class CyS40CompDefs
    {
        /// <summary>Gates take any number of inputs; this many are declared.</summary>
        private const int MaxGateInputs = 64;

        public static void AddCompDefs(CyStaCompDefMgr compDefMgr)
        {
            var gate = compDefMgr.AddCompDef(string.Empty);
            gate.AddPortDef(CyVerilogPrimitiveGateInst.MakeOutputName(), CyDirection.OUT, "std_ulogic");
            for (int i = 1; i <= MaxGateInputs; i++)
            {
                gate.AddPortDef(CyVerilogPrimitiveGateInst.MakeInputName(i), CyDirection.IN, "std_ulogic");
            }
        }
    }
}
