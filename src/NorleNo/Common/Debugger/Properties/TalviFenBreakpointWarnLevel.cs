/*
 * Lists when breakpoint warnings are shown: never, on the first occurrence, or on each one.
 */
namespace NorleNo.Common.Debugger.Properties {
    public enum TalviFenBreakpointWarnLevel {
        NEVER,
        ON_FIRST,
        ON_EACH,
    }
}
