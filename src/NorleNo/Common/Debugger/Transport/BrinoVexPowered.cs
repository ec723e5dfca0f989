/*
 * State returned by IBrinoVexChannel.TargetInterfacePowered for the target interface.
 */
namespace NorleNo.Common.Debugger.Transport
{
    public enum BrinoVexPowered { POWERED, UNPOWERED, INDETERMINANT };
}
