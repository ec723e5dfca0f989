/*
 * Declares internal P/Invoke bindings to kernel32 for moving or renaming files and for converting
 * paths between short and long forms. The two path functions write into a caller-sized
 * StringBuilder, and the length passed must match its capacity. Every import sets SetLastError, so
 * callers can read Marshal.GetLastWin32Error after a failed call.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace NorleNo.Common.Base {
    internal static class Win32
    {
        /// <summary>
        /// CharSet.Unicode binds to the wide-character entry point. A false return means failure.
        /// </summary>
        [DllImport("kernel32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        public static extern bool MoveFileEx(string lpExistingFileName, string lpNewFileName, MoveFileFlags dwFlags);

        /// <summary>
        /// Values match the Win32 constants and may be combined with bitwise OR.
        /// </summary>
        [Flags]
        public enum MoveFileFlags
        {
            MOVEFILE_REPLACE_EXISTING  = 0x00000001,
            MOVEFILE_COPY_ALLOWED  = 0x00000002,
            MOVEFILE_DELAY_UNTIL_REBOOT = 0x00000004,
            MOVEFILE_WRITE_THROUGH = 0x00000008,
            MOVEFILE_CREATE_HARDLINK  = 0x00000010,
            MOVEFILE_FAIL_IF_NOT_TRACKABLE  = 0x00000020,
        }

        /// <summary>
        /// Returns the short path of a filename
        /// </summary>
        [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern uint GetShortPathName(
            string path, StringBuilder shortPath, uint shortPathLength);

        /// <summary>
        /// Returns the long path of a possible short path (logical name)
        /// </summary>
        [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern uint GetLongPathName(
            string shortPath, StringBuilder longPath, uint longPathLength);
    }
}
