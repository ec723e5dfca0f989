/*
 * Ordered stages of a debugger backend, from no interface to stopped.
 */
namespace NorleNo.Common.Debugger.GDB
{
    enum BackendState
    {
        NoInterface = 0,
        InterfaceInitialized,
        TargetTypeSet,
        TargetLoaded,
        Running,
        Stopped
    }
}
