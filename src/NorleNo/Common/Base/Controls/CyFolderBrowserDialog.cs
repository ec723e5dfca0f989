/*
 * Lets the user pick a folder. It uses the shell's IFileOpenDialog in folder mode on Windows NT
 * version 6 and later, and the WinForms FolderBrowserDialog otherwise. SelectedPath is both the
 * starting folder and, after OK, the chosen file-system path. Description is passed only to the
 * older dialog.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace NorleNo.Common.Base.Controls
{
    public class CyFolderBrowserDialog
    {
        public string SelectedPath { get; set; }
        public string Description { get; set; }

        public DialogResult ShowDialog(IWin32Window owner)
        {
            // The newer folder picker is available from Windows Vista on
            bool isVistaFolderBrowserAvailable =
                Environment.OSVersion.Platform == PlatformID.Win32NT &&
                Environment.OSVersion.Version.Major > 5;

            if (!isVistaFolderBrowserAvailable)
            {
                using (var dialog = new FolderBrowserDialog())
                {
                    dialog.SelectedPath = SelectedPath;
                    dialog.Description = Description;
                    DialogResult dialogResult = dialog.ShowDialog(owner);
                    if (dialogResult == DialogResult.OK)
                        SelectedPath = dialog.SelectedPath;
                    return dialogResult;
                }
            }

            // The COM dialog object is released in finally, whichever return leaves the method.
            NativeMethods.IFileOpenDialog dialog2 = null;
            try
            {
                dialog2 = (NativeMethods.IFileOpenDialog)new NativeMethods.FileOpenDialog();
                if (!string.IsNullOrEmpty(SelectedPath))
                {
                    IntPtr nativePath;
                    NativeMethods.IShellItem nativeSelectedPath;
                    uint unusedOut = 0;

                    // If the start path cannot be turned into a shell item, the dialog opens at
                    // its default folder instead of failing.
                    if (NativeMethods.SHILCreateFromPath(SelectedPath, out nativePath, ref unusedOut) == 0 &&
                        NativeMethods.SHCreateShellItem(IntPtr.Zero, IntPtr.Zero, nativePath, out nativeSelectedPath) == 0)
                    {
                        dialog2.SetFolder(nativeSelectedPath);
                    }

                }

                // Limits picking to folders with a file-system path, so the SIGDN_FILESYSPATH
                // request below yields a usable path.
                dialog2.SetOptions(NativeMethods.FOS.FOS_FORCEFILESYSTEM
                                 | NativeMethods.FOS.FOS_PICKFOLDERS);

                uint returnCode = dialog2.Show(owner != null ? owner.Handle : IntPtr.Zero);
                // Cancelling arrives as this HRESULT, and every other failure code becomes Abort.
                // In both cases SelectedPath keeps its previous value.
                if (returnCode == 0x800704C7)
                {
                    return DialogResult.Cancel; // User canceled
                }
                if (returnCode != 0)
                {
                    return DialogResult.Abort; // Some other error
                }

                NativeMethods.IShellItem result;
                dialog2.GetResult(out result);

                string path;
                result.GetDisplayName(NativeMethods.SIGDN.SIGDN_FILESYSPATH, out path);
                SelectedPath = path;
                return DialogResult.OK;
            }
            finally
            {
                if (dialog2 != null)
                    Marshal.ReleaseComObject(dialog2);
            }
        }
    }
}
