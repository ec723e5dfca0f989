/*
 * Declares Win32 calls for reading a combo box's parts, finding the program registered for a file
 * type and freeing icon handles, plus an HRESULT success test.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace NorleNo.Common.Base
{
    internal static class NativeMethods
    {
        /// <summary>
        /// Asks a combo box to fill a COMBOBOXINFO. cbSize must hold the struct's size before
        /// sending.
        /// </summary>
        internal const int CB_GETCOMBOBOXINFO = 0x0164;

        [StructLayout(LayoutKind.Sequential)]
        internal struct RECT
        {
            public int Left;
            public int Top;
            public int Right;
            public int Bottom;
        }

        [StructLayout(LayoutKind.Sequential)]
        internal struct COMBOBOXINFO
        {
            public int cbSize;
            public RECT rcItem;
            public RECT rcButton;
            public int stateButton;
            public IntPtr hwndCombo;
            public IntPtr hwndItem;
            public IntPtr hwndList;
        }

        /// <summary>
        /// Maps this name to SendMessage, so the reply can be marshalled into an out struct.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "SendMessage", CharSet = CharSet.Auto)]
        internal static extern IntPtr SendMessageCb(IntPtr hWnd, int msg, IntPtr wParam, out COMBOBOXINFO lParam);

        [Flags]
        internal enum AssocF
        {
            NOTRUNCATE = 0x20,
        }

        internal enum AssocStr
        {
            EXECUTABLE = 2,
        }

        /// <summary>
        /// pcchOut passes in the buffer size in characters and receives the length needed or
        /// written.
        /// </summary>
        [DllImport("shlwapi.dll", CharSet = CharSet.Unicode)]
        internal static extern uint AssocQueryString(AssocF flags, AssocStr str, string pszAssoc, string pszExtra,
            [Out] StringBuilder pszOut, ref uint pcchOut);

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        [return: MarshalAs(UnmanagedType.Bool)]
        internal static extern bool DestroyIcon(IntPtr handle);

        internal static bool SUCCEEDED(uint hr)
        {
            // Negative HRESULTs are failures. Example: 0x80004005 cast to int is negative, so the
            // result is false.
            return (int)hr >= 0;
        }
    }
}
