using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;
using System.Diagnostics.CodeAnalysis;

//
// Description: 
//              Wrapper class which wraps SHFileOperation API from shell32.dll
//                   
//----------------------------------------------------------------------------
namespace NorleNo.Common.Base.Dialogs
{
    [System.Diagnostics.CodeAnalysis.SuppressMessage("ReSharper", "UnusedMember.Local")]
    public class CyWindowsFileOperation
    {
        /// <summary>
        /// Constructor for CyWindowsFileOperation
        /// </summary>
        public CyWindowsFileOperation()
        {
        }

        /// <summary>
        /// Property to control the title for the dialog which pops up during a File Operation
        /// </summary>
        public string ProgressDialogTitle { get; set; }

        /// <summary>
        /// OPeration to perform
        /// </summary>
        public CyOperation FileOperation { get; set; }

        /// <summary>
        /// Tells us how the file operation should be carries out
        /// </summary>
        public CyOperationFlags OpertationFlags { get; set; }

        /// <summary>
        /// A collection of files / folders on which operation is to be performed
        /// </summary>
        public IEnumerable<string> Sources { get; set; }

        /// <summary>
        /// In case of copy and move operation destination tells the folders to which to copy/move
        /// </summary>
        public IEnumerable<string> Destinations { get; set; }

        /// <summary>
        /// Helper function, converts a list of string into double null terminated string as 
        /// required by the API
        /// </summary>
        /// <param name="pathes">list of path</param>
        /// <param name="numPaths">number of paths in the collection</param>
        /// <returns></returns>
        private string ConvertToDoubleNullTerminatedString(IEnumerable<string> pathes, out int numPaths)
        {
            numPaths = 0;
            StringBuilder b = new StringBuilder();

            // Null yields null, which StringToHGlobalUni turns into a zero pointer, so pTo stays
            // empty for operations without a destination. numPaths is already 0 here.
            if (pathes == null)
            {
                return null;
            }
            
            foreach (string p in pathes)
            {
                b.Append(p);
                // asd\0aas\0ww\0\0
                b.Append('\0');
                numPaths++;
            }

            // Only the per-path terminators are added here; StringToHGlobalUni appends one more
            // null, which ends the list. For {"a", "b"} the buffer is a\0b\0\0. An empty path puts
            // two nulls in a row and ends the list early, so the shell never sees the paths after
            // it.
            return b.ToString();
        }

        /// <summary>
        /// Method which performs the file operation
        /// </summary>
        /// <returns>tells if the file operation succeded or not</returns>
        public bool PerformFileOperation()
        {
            NativeMethods.SHFILEOPSTRUCT shFileOps;
            shFileOps = new NativeMethods.SHFILEOPSTRUCT();
            // There is no owner window, so any progress, confirmation or error dialog is unowned.
            shFileOps.hwnd = IntPtr.Zero;
            shFileOps.wFunc = (uint) FileOperation;

            int numSources;
            string sources = ConvertToDoubleNullTerminatedString(Sources, out numSources);

            int numDests;
            string dests = ConvertToDoubleNullTerminatedString(Destinations, out numDests);

            // These are unmanaged copies that must stay alive until SHFileOperation returns. They
            // are freed below, and FreeHGlobal does nothing for a zero pointer.
            shFileOps.pFrom = Marshal.StringToHGlobalUni(sources);
            shFileOps.pTo = Marshal.StringToHGlobalUni(dests);
            // CyOperationFlags uses the shell's FOF_ bit values on a ushort base, so a combined
            // value casts directly into the WORD flags field.
            shFileOps.fFlags = (ushort)OpertationFlags;
            shFileOps.lpszProgressTitle = ProgressDialogTitle;
            shFileOps.fAnyOperationsAborted = 0;
            shFileOps.hNameMappings = IntPtr.Zero;
            
            // The struct is passed by ref so the shell's write of fAnyOperationsAborted can be
            // read back below. The shell is notified before the result is checked, so listings
            // refresh even after a failed or cancelled operation.
            int returnvalue;
            if (IntPtr.Size == 4)
            {
                NativeMethods.SHFILEOPSTRUCT32 shFileOps32 = new NativeMethods.SHFILEOPSTRUCT32();
                shFileOps32.hwnd = shFileOps.hwnd;
                shFileOps32.wFunc = shFileOps.wFunc;
                shFileOps32.pFrom = shFileOps.pFrom;
                shFileOps32.pTo = shFileOps.pTo;
                shFileOps32.fFlags = shFileOps.fFlags;
                shFileOps32.fAnyOperationsAborted = 0;
                shFileOps32.hNameMappings = IntPtr.Zero;
                shFileOps32.lpszProgressTitle = shFileOps.lpszProgressTitle;
                returnvalue = NativeMethods.SHFileOperation(ref shFileOps32);
                shFileOps.fAnyOperationsAborted = shFileOps32.fAnyOperationsAborted;
            }
            else
            {
                returnvalue = NativeMethods.SHFileOperation(ref shFileOps);
            }

            // refresh the shell
            NativeMethods.SHChangeNotify(unchecked(NativeMethods.SHCNE_ALLEVENTS), NativeMethods.SHCNF_DWORD, IntPtr.Zero, IntPtr.Zero);

            Marshal.FreeHGlobal(shFileOps.pFrom);
            Marshal.FreeHGlobal(shFileOps.pTo);

            // if this returns non-zero, something wrong happened
            if (returnvalue != 0 || shFileOps.fAnyOperationsAborted != 0 /* any user cancellation */)
            {
                // A user cancel can leave a zero return, so the aborted flag is checked too. A
                // partly completed operation therefore reports false.
                return false;
            }
            
            return true;
        }

        /// <summary>
        /// File Operations available
        /// </summary>
        public enum CyOperation : int
        {
            /// <summary>
            /// INVALID matches no FO_ code and is the value of an unset FileOperation.
            /// </summary>
            INVALID = 0,
            Copy = (int)NativeMethods.FO_COPY,
            Delete = (int)NativeMethods.FO_DELETE,
            Move = (int)NativeMethods.FO_MOVE,
            Rename = (int)NativeMethods.FO_RENAME
        }

        /// <summary>
        /// Flags which affect the File Operations
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1028:EnumStorageShouldBeInt32")]
        [Flags]
        public enum CyOperationFlags : ushort
        {
            MultiDestFiles = NativeMethods.FOF_MULTIDESTFILES,
            Silent = NativeMethods.FOF_SILENT,
            RenameOnCollision = NativeMethods.FOF_RENAMEONCOLLISION,
            NoConfirmation = NativeMethods.FOF_NOCONFIRMATION,
            AllowUndo = NativeMethods.FOF_ALLOWUNDO,
            FilesOnly = NativeMethods.FOF_FILESONLY,
            SimpleProgress = NativeMethods.FOF_SIMPLEPROGRESS,
            NoConfirmMKDIR = NativeMethods.FOF_NOCONFIRMMKDIR,
            NoErrorUI = NativeMethods.FOF_NOERRORUI,
            NoRecursion = NativeMethods.FOF_NORECURSION
        }

        /// <summary>
        /// nativemethod implementations of the API
        /// </summary>
        internal static class NativeMethods
        {
            internal const uint FO_MOVE = 0x0001;
            internal const uint FO_COPY = 0x0002;
            internal const uint FO_DELETE = 0x0003;
            internal const uint FO_RENAME = 0x0004;

            internal const ushort FOF_MULTIDESTFILES = 0x0001;
            internal const ushort FOF_CONFIRMMOUSE = 0x0002;
            internal const ushort FOF_SILENT = 0x0004;
            internal const ushort FOF_RENAMEONCOLLISION = 0x0008;
            internal const ushort FOF_NOCONFIRMATION = 0x0010;
            internal const ushort FOF_WANTMAPPINGHANDLE = 0x0020;
            internal const ushort FOF_ALLOWUNDO = 0x0040;
            internal const ushort FOF_FILESONLY = 0x0080;

            internal const ushort FOF_SIMPLEPROGRESS = 0x0100;
            internal const ushort FOF_NOCONFIRMMKDIR = 0x0200;
            internal const ushort FOF_NOERRORUI = 0x0400;
            internal const ushort FOF_NOCOPYSECURITYATTRIBS = 0x0800;
            internal const ushort FOF_NORECURSION = 0x1000;

            internal const ushort FOF_NO_CONNECTED_ELEMENTS = 0x2000;
            internal const ushort FOF_WANTNUKEWARNING = 0x4000;
            internal const ushort FOF_NORECURSEREPARSE = 0x8000;

            internal const int SHCNE_ALLEVENTS = unchecked(0x7FFFFFFF);

            internal const uint SHCNF_DWORD = 0x0003;

            /// <summary>
            /// The layout is sequential with Unicode strings, to match the wide-character
            /// SHFileOperation the import binds to, so the title marshals as UTF-16.
            /// </summary>
            [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
            internal struct SHFILEOPSTRUCT : IDisposable
            {
                public IntPtr hwnd; // window handle
                public uint wFunc; // operation
                public IntPtr pFrom; // input pointer
                public IntPtr pTo; // output pointer
                public ushort fFlags; // flags
                /// <summary>
                /// The shell writes this BOOL when the user cancels any part of the operation.
                /// </summary>
                public int fAnyOperationsAborted;
                public IntPtr hNameMappings;
                [MarshalAs(UnmanagedType.LPWStr)] public string lpszProgressTitle; // only used if FOF_SIMPLEPROGRESS

                public void Dispose()
                {
                    Marshal.Release(hwnd);
                    Marshal.Release(pFrom);
                    Marshal.Release(pTo);
                    Marshal.Release(hNameMappings);
                }
            }

            /// <summary>
            /// SHFileOpertion API which performs file operation 
            /// </summary>
            /// <param name="lpFileOp">structured containing operation to perform</param>
            /// <returns>zero if successeful, non zero otherwise</returns>
            [DllImport("shell32.dll", CharSet = CharSet.Unicode)]
            internal static extern int SHFileOperation(ref SHFILEOPSTRUCT lpFileOp);

            /// <summary>
            /// Byte-packed layout used by the shell in 32-bit processes.
            /// </summary>
            [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode, Pack = 1)]
            internal struct SHFILEOPSTRUCT32
            {
                public IntPtr hwnd;
                public uint wFunc;
                public IntPtr pFrom;
                public IntPtr pTo;
                public ushort fFlags;
                public int fAnyOperationsAborted;
                public IntPtr hNameMappings;
                [MarshalAs(UnmanagedType.LPWStr)] public string lpszProgressTitle;
            }

            [DllImport("shell32.dll", CharSet = CharSet.Unicode)]
            internal static extern int SHFileOperation(ref SHFILEOPSTRUCT32 lpFileOp);

            /// <summary>
            /// SHChangeNotify API which refreshes the shell after a shell operation
            /// </summary>
            /// <param name="wEventId">type of event</param>
            /// <param name="uFlags">flags defining the event</param>
            /// <param name="dwItem1">arg 1</param>
            /// <param name="dwItem2">arg 2</param>
            [DllImport("shell32.dll")]
            internal static extern void SHChangeNotify(int wEventId, uint uFlags, IntPtr dwItem1, IntPtr dwItem2);
        }
    }
}
