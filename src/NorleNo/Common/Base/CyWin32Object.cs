/*
 * Base for classes that call kernel32 directly. It declares the P/Invoke signatures and structures
 * for file handles, overlapped I/O and message formatting. Helpers test returned handles and turn
 * Win32 error codes into CyErr values. Derived classes use the protected imports and constants,
 * while the public helpers can be called on their own.
 */
using System;
using System.Runtime.InteropServices;
using System.ComponentModel;

namespace NorleNo.Common.Base
{
    public class CyWin32Object
    {       
        #region Constants
        /// <summary>
        /// These are the Win32 codes for a pipe client that was already connected and for
        /// overlapped I/O still in progress.
        /// </summary>
        protected const int ERROR_PIPE_CONNECTED = 535;
        protected const int ERROR_IO_PENDING = 997;
        #endregion
        
        #region Win32 imports

        // Win32 structures
        [StructLayout(LayoutKind.Sequential)]
        protected struct OVERLAPPED
        {
            /// <summary>
            /// With sequential layout, field order and types must match the native OVERLAPPED.
            /// IntPtr fields keep the size right in both 32-bit and 64-bit processes.
            /// </summary>
            public IntPtr Internal;
            public IntPtr InternalHigh;
            public uint Offset;
            public uint OffsetHigh;
            public IntPtr hEvent;
        }	

        // Represents the security attributes struct in the Win32 API.  See 
        // Microsoft Platform SDK documentation.
        [StructLayout(LayoutKind.Sequential)]
        protected struct SECURITY_ATTRIBUTES
        {
            /// <summary>
            /// Win32 expects nLength to be set to the structure's size before it is passed to
            /// CreateFile.
            /// </summary>
            public uint nLength; 
            public IntPtr lpSecurityDescriptor; 
            public bool bInheritHandle; 
        }

        [DllImport("kernel32.dll", SetLastError=true, CharSet=CharSet.Unicode)] 
        protected static extern IntPtr CreateFile(string lpFileName, 
            uint  dwDesiredAccess, uint dwShareMode, 
            ref SECURITY_ATTRIBUTES lpSecurityAttributes, 
            uint  dwCreationDisposition, uint  dwFlagsAndAttributes,
            IntPtr hTemplate);

        // Win32 imports
        [DllImport("kernel32.dll", SetLastError=true)]
        protected static extern bool CloseHandle(IntPtr hObject);

        [DllImport("kernel32.dll", SetLastError=true, CharSet=CharSet.Unicode)]
        static extern uint FormatMessage(uint dwFlags,IntPtr lpSource,
            uint dwMessageId, uint dwLanguageId, [Out] byte[] buffer,
            uint nSize, IntPtr args);

        [DllImport("kernel32.dll", SetLastError=true, CharSet=CharSet.Unicode)]
        protected static extern bool GetOverlappedResult(IntPtr handle,
            ref OVERLAPPED lpOverlapped, out uint lpNumberOfBytesTransferred,
            bool bWait );
        #endregion
        
        #region Misc
        protected static bool IsBadHandle(IntPtr h)
        {
            // Marshal.SizeOf of an IntPtr is the pointer size, 4 in a 32-bit process. Both
            // branches treat 0 and -1 as bad, because Win32 calls report a failed handle with
            // either value.
            if (Marshal.SizeOf(h) == 4)
            {
                // 32-bit / PTR==4 bytes
                var h32 = h.ToInt32();
                return h32 == -1 || h32 == 0;
            }
            else
            {
                // 64-bit / PTR==8 bytes
                var h64 = h.ToInt64();
                return h64 == -1 || h64 == 0;
            }
        }
        
        protected static CyErr ErrorFromWin32Code(string prefix, int code)
        {
            if (code == ERROR_IO_PENDING)
            {
                // An I/O-pending code reaching this point triggers a debugger break before the
                // message is built.
                System.Diagnostics.Debugger.Break();
            }
            var errMsg = new byte[1024];
            // The flags are FORMAT_MESSAGE_FROM_SYSTEM and FORMAT_MESSAGE_IGNORE_INSERTS, and
            // language 0 lets the system choose. nSize counts UTF-16 characters, so the 1024-byte
            // buffer is passed as 512, and the returned character count is doubled for decoding.
            // If FormatMessage fails it returns 0, leaving only the prefix.
            var size = (int)FormatMessage(0x00001000 | 0x00000200, IntPtr.Zero, 
                (uint)code, 0, errMsg, (uint)(errMsg.GetLength(0) / 2), IntPtr.Zero);
            var errorString = System.Text.Encoding.Unicode.GetString(errMsg, 0, size * 2); 
            return new CyErr(prefix + errorString);
        }
        /// <summary>
        /// Same conversion, with no text placed before the system message.
        /// </summary>
        public static CyErr ErrorFromWin32Code(int code)
        {
            return ErrorFromWin32Code(string.Empty, code);
        }
        
        public static bool CloseHandle(IntPtr handle, out CyErr err)
        {
            var result = CloseHandle(handle);
            // SetLastError on the import keeps the failure code available through
            // Marshal.GetLastWin32Error right after the call.
            err = result ? CyErr.OK 
                : new CyErr(new Win32Exception(Marshal.GetLastWin32Error(), "Error closing handle"));
            return result;
        }
        #endregion
    }
}
