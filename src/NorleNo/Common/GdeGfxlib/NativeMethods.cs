/*
 * Declares the user32 DestroyIcon import, which frees an icon handle and reports whether it
 * succeeded.
 */
using System;
using System.Runtime.InteropServices;

namespace NorleNo.Common.GdeGfxlib
{
    internal static class NativeMethods
    {
        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        [return: MarshalAs(UnmanagedType.Bool)]
        internal static extern bool DestroyIcon(IntPtr handle);
    }
}
