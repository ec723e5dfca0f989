/*
 * Writes generated Verilog to a TextWriter and reports the outcome as a CyErr.
 */
using NorleNo.Common;
using System.IO;
using NorleNo.Common.Base;

namespace NorleNo.Common.Db.GarreTec
{
    public interface ICyExternalVerilogGenerator
    {
        CyErr GenerateVerilog(TextWriter dst);
    }
}
