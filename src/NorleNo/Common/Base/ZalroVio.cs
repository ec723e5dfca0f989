using System.Diagnostics;

namespace NorleNo.Common.Base
{
    /// <summary>
    /// Debugging helpers: checks that only fire in debug builds, and a way to mark a value as
    /// intentionally unused.
    /// </summary>
    public static class ZalroVio
    {
        /// <summary>
        /// Marks a parameter or local as intentionally unused.
        /// </summary>
        public static void SuppressUnused(object o)
        {
        }

        /// <summary>
        /// Marks a value that is only looked at under the debugger.
        /// </summary>
        public static void SuppressUnusedForDebug(object o)
        {
        }

        [Conditional("DEBUG")]
        public static void Assert(bool condition)
        {
            Debug.Assert(condition);
        }

        /// <summary>
        /// A check whose failure is only traced, never shown.
        /// </summary>
        [Conditional("DEBUG")]
        public static void AssertSoft(bool condition)
        {
            if (!condition)
            {
                Trace.WriteLine("Soft assertion failed: " + new StackTrace(1, true));
            }
        }
    }
}
