namespace NorleNo.Framework
{
    /// <summary>
    /// State of the debug session carried by ZalroVioStateEventArgs. The debugger raises the
    /// first five; its windows name the same states in their own words, which are aliases of
    /// them. Disposed and CONNECTED are states of their own that nothing raises.
    /// </summary>
    public enum ZalroVioState
    {
        SESSION_STARTED = 0,
        RUNNING = 1,
        STEP_STARTED = 2,
        HALTED = 3,
        SESSION_ENDED = 4,
        Disposed = 5,
        CONNECTED = 6,

        Started = SESSION_STARTED,
        Prepared = SESSION_STARTED,
        Loaded = SESSION_STARTED,
        ACTIVE = SESSION_STARTED,
        READY = SESSION_STARTED,
        Waiting = SESSION_STARTED,

        Running = RUNNING,
        TargetRunning = RUNNING,
        HitProgramBreakpoint = RUNNING,

        Interrupted = STEP_STARTED,
        Error = STEP_STARTED,

        Halted = HALTED,
        IN_DEBUG = HALTED,
        Paused = HALTED,
        UPDATED = HALTED,
        FORCED_STOP = HALTED,

        Stopped = SESSION_ENDED,
        ENDED = SESSION_ENDED,
        TERMINATED = SESSION_ENDED,
        Terminated = SESSION_ENDED,
        DebugStopped = SESSION_ENDED,
        NotDebugging = SESSION_ENDED,
        INACTIVE = SESSION_ENDED,
        DISABLED = SESSION_ENDED,
        Reset = SESSION_ENDED,
    }
}
