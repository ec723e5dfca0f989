/*
 * Lets a debuggable target report whether it is currently sleeping.
 */
using NorleNo.Common.Transport;

namespace NorleNo.Common.Debugger.Extensions.Debugger
{
    public interface ICySleepModeDebuggableTarget
    {
        bool IsSleeping { get; }
    }
}
