/*
 * Receives the result of a programming run started by ICyProgrammer.Start.
 */
using NorleNo.Common.Base;

namespace NorleNo.Common.Debugger.Transport
{
    public delegate void CyProgrammingDoneCallback(CyErr err);
}
