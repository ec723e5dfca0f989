using System;
using System.Runtime.InteropServices;

namespace NorleNo.Common.Transport.Win32DeviceIO.Serial
{
    /// <summary>
    /// advapi32 call that lets the serial manager wait for changes of the port list in the
    /// registry.
    /// </summary>
    internal static class NativeMethods
    {
        [Flags]
        internal enum REG_NOTIFY_CHANGE : uint
        {
            NAME = 0x1,
            ATTRIBUTES = 0x2,
            LAST_SET = 0x4,
            SECURITY = 0x8
        }

        [DllImport("advapi32.dll", SetLastError = true)]
        internal static extern int RegNotifyChangeKeyValue(IntPtr hKey, bool watchSubtree, REG_NOTIFY_CHANGE notifyFilter,
            IntPtr hEvent, bool asynchronous);
    }
}
