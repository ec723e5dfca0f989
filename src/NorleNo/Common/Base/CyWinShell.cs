using System;
using System.ComponentModel;
using System.Text;
using System.Diagnostics;
using System.IO;

namespace NorleNo.Common.Base
{
    /// <summary>
    /// Open a file by executing this process since for some types (e.g.foo.txt)
    /// shell will open the default editor, but for most other types, it will not.
    /// This seems to be the reliable way to go.
    /// 
    /// Errors will come back as exceptions and can be passed back as CyErr.
    /// 
    ///- Warning! -
    /// File types have arguments which are particular to how it can be handled
    /// in the process. For instance, notepad.exe foo will not open
    /// foo in notepad since shell expects more semantics. Open-with the -R
    /// registry chooser option will work, but won't be scripted.
    /// 
    /// Windows 7 UAC Elevation should be seamless due to default behavior of CreateProcess,
    /// but if it returns win32 error 740 (requires elevation) use the 'runas' verb like this:
    ///     Foo.exe(ErrorCode = 740)
    ///     Resulting exception call stack:
    ///     at System.Diagnostics.Process.StartWithCreateProcess(ProcessStartInfo startInfo)
    ///     at System.Diagnostics.Process.Start()
    ///     at System.Diagnostics.Process.Start(ProcessStartInfo startInfo) 
    ///     at System.Diagnostics.Process.Start(String fileName, String arguments) 
    ///     RealProgram.exe(740):
    ///     ************** Win32 Error Detail **************
    ///     740(0x2e4)
    ///     
    ///     FormatMessage(740) IBM_8_CCSID=The requested operation requires elevation. Could not format error code 740.
    /// </summary>
    public static class CyWinShell
    {
        public static CyErr OpenAs(String file)
        {
            return OpenWithVerb(file, "openas");
        }

        public static CyErr OpenWithVerb(String file, String verb)
        {
            CyErr err;
            // Disposing the Process object releases only its handle; the started program keeps
            // running.
            using (Process proc = new Process())
            {
                // The verb is honoured only with shell execute. ErrorDialog lets Windows show its
                // own dialog when the start fails.
                proc.StartInfo.UseShellExecute = true;
                proc.StartInfo.ErrorDialog = true;
                proc.StartInfo.Verb = verb;
                proc.StartInfo.FileName = file;
                try
                {
                    proc.Start();
                    err = CyErr.Ok;
                }
                catch (InvalidOperationException e)
                {
                    // Only these three exception types become a CyErr prefixed with the file name.
                    // Any other exception propagates to the caller.
                    err = new CyErr(e, @"{0}: {1}", file, e.Message);
                }
                catch (Win32Exception e)
                {
                    err = new CyErr(e, @"{0}: {1}", file, e.Message);
                }
                catch (FileNotFoundException e)
                {
                    err = new CyErr(e, @"{0}: {1}", file, e.Message);
                }
            }

            return err;
        }

        public static CyErr Open(String file)
        {
            try
            {
                // Process.Start(string) uses shell execute, so a document opens in its associated
                // program. It may return null when no new process is started, which a using
                // statement accepts.
                using (Process sd = Process.Start(file))
                {
                }
                return CyErr.Ok;
            }
            catch (InvalidOperationException e)
            {
                return new CyErr(e, @"{0}: {1}", file, e.Message);
            }
            catch (Win32Exception e)
            {
                return new CyErr(e, @"{0}: {1}", file, e.Message);
            }
            catch (FileNotFoundException e)
            {
                return new CyErr(e, @"{0}: {1}", file, e.Message);
            }
        }

        public static CyErr Open(String file, String commandLine)
        {
            try
            {
                // commandLine is passed to file as its argument string.
                using (Process sd = Process.Start(file, commandLine))
                {
                }
                return CyErr.Ok;
            }
            catch (InvalidOperationException e)
            {
                return new CyErr(e, @"{0}: {1}", file, e.Message);
            }
            catch (Win32Exception e)
            {
                return new CyErr(e, @"{0}: {1}", file, e.Message);
            }
            catch (FileNotFoundException e)
            {
                return new CyErr(e, @"{0}: {1}", file, e.Message);
            }
        }

        // legacy XP does not elevate, but checks for manifest in newer OS
        // legacy XP can use manifest to start without elevation in newer OS
        // do not use in newWin7 when co-resident with legacy XP
        public static CyErr RunAndElevateIfUACEnabled(Process proc, ProcessStartInfo info)
        {
            CyErr err;
            try
            {
                // StartInfo receives the caller's object itself, so the UseShellExecute and Verb
                // settings below also change the caller's info.
                proc.StartInfo = info;
                proc.EnableRaisingEvents = true;
                proc.StartInfo.UseShellExecute = true;

                // UAC does not exist in Win XP. Elevate if it does
                bool useElevation = (Environment.OSVersion.Platform == PlatformID.Win32NT &&
                    Environment.OSVersion.Version.Major > 5);
                // Windows XP reports major version 5. NT platforms from major version 6 up get the
                // runas verb, which asks for elevation through UAC.
                if (useElevation)
                {
                    proc.StartInfo.Verb = "runas";
                }

                // If the user declines the elevation prompt, the start fails with a
                // Win32Exception, which is returned as a CyErr.
                proc.Start();
                err = CyErr.Ok;
            }
            catch (InvalidOperationException e)
            {
                err = new CyErr(e, @"{0}: {1}", info.FileName, e.Message);
            }
            catch (Win32Exception e)
            {
                err = new CyErr(e, @"{0}: {1}", info.FileName, e.Message);
            }
            catch (FileNotFoundException e)
            {
                err = new CyErr(e, @"{0}: {1}", info.FileName, e.Message);
            }

            return err;
        }

        public static Process RunAndElevateIfUACEnabled(ProcessStartInfo info)
        {
            Process proc = new Process();

            CyErr err = RunAndElevateIfUACEnabled(proc, info);
            // On failure the process is disposed and null is returned. On success the caller owns
            // the returned Process and must dispose it.
            if (err.IsNotOk)
            {
                proc.Dispose();
                proc = null;
            }

            return proc;
        }

        // UAC elevation logic for windows 7.
        // runs in different varying ways:
        // Visual Studio 2008 connot debug if the hosted process is executed by OpenWithVerb, ProcessStartInfo,
        // or spawning command.com /C start stub. Some but not all, return a process object.
        //
        // The win7 event counter is incremented for emulator as a special grouped win7 process.
        // Since UAC elevation was determined unnecessary and the product is using ShellExecute(),
        // perhaps it was a workaround to the .Net series of issues caused by EnableRaisingEvents = true.
        // 
        // Workaround is to use 'runas' but disable EnableRaisingEvents on the process returned if
        // it has been assigned EnableRaisingEvents = true. Disabling EnableRaisingEvents within
        // VS2008 allow resumption of debugging.
        public static CyErr RunAndElevateIfUACEnabled(String filename)
        {
            // This goes through shell execute with runas, so no Process object reaches the caller.
            return OpenWithVerb(filename, "runas");
        }

        /// <summary>
        /// Open a file in its associated external application, falling back to the
        /// "Open With" chooser if no application is associated, and optionally wait
        /// for the external application to exit
        /// </summary>
        /// <param name="filePath">the file to open</param>
        /// <param name="arguments">the arguments to pass into the open file</param>
        /// <param name="waitForExitMilliseconds">the number of milliseconds to wait for the app to exit, or zero to not wait at all</param>
        /// <param name="isAppWindowHidden">Whether the application window is hidden.</param>
        /// <returns>ok if file found and no error opening</returns>
        public static CyErr OpenFileInExternalApp(String filePath, String arguments = null, int waitForExitMilliseconds = 0, bool isAppWindowHidden = false)
        {
            CyErr err = CyErr.Ok;
            try
            {
                // A missing path is reported without launching anything, so the Open With fallback
                // below applies only to existing files.
                if (!File.Exists(filePath))
                {
                    err = new CyErr(MiroVikResources.FileNotFound, filePath);
                }
                else
                {
                    ProcessStartInfo psi = new ProcessStartInfo();
                    // ProcessStartInfo defaults to shell execute in .NET Framework, so the file
                    // opens in its associated program and the arguments are passed along.
                    psi.FileName = filePath;
                    psi.Arguments = arguments;

                    if (isAppWindowHidden)
                    {
                        psi.WindowStyle = ProcessWindowStyle.Hidden;
                        psi.CreateNoWindow = true;
                    }
                    using (Process proc = Process.Start(psi))
                    {
                        if (proc != null && waitForExitMilliseconds != 0)
                        {
                            bool hasExited = proc.WaitForExit(waitForExitMilliseconds);
                            if (!hasExited)
                            {
                                // On timeout the program is left running; only the returned result
                                // reports the timeout.
                                err = new CyErr("Wait for exit timed out.");
                            }
                        }
                    }
                }
            }
            catch (InvalidOperationException e)
            {
                err = new CyErr(e, @"{0}: {1}", filePath, e.Message);
            }
            catch (Win32Exception)
            {
                // Any Win32Exception falls back to the Open With chooser, and that call's result
                // replaces this error.
                err = CyWinShell.OpenAs(filePath);
            }
            catch (FileNotFoundException e)
            {
                err = new CyErr(e, @"{0}: {1}", filePath, e.Message);
            }
            return err;
        }

        /// <summary>
        /// Open a URL in a default browser, and optionally wait 
        /// for the external application to exit
        /// </summary>
        /// <param name="url">the URL to open</param>
        /// <param name="waitForExitMilliseconds">the number of milliseconds to wait for the app to exit, or zero to not wait at all</param>
        /// <returns>ok if file found and no error opening</returns>
        public static CyErr OpenUrlInDefaultBrowser(string url, int waitForExitMilliseconds = 0)
        {
            CyErr err = CyErr.Ok;
            try
            {
                // Shell execute hands the URL to the default browser. A wait of zero means the
                // method does not wait at all.
                using (Process proc = Process.Start(url))
                {
                    if (proc != null && waitForExitMilliseconds != 0)
                    {
                        bool hasExited = proc.WaitForExit(waitForExitMilliseconds);
                        if (!hasExited)
                        {
                            err = new CyErr("Wait for exit timed out.");
                        }
                    }
                }
            }
            catch (InvalidOperationException e)
            {
                err = new CyErr(e, @"{0}: {1}", url, e.Message);
            }
            catch (Win32Exception e)
            {
                err = new CyErr(e, @"{0}: {1}", url, e.Message);
            }
            catch (FileNotFoundException e)
            {
                err = new CyErr(e, @"{0}: {1}", url, e.Message);
            }
            return err;
        }

        public static void OpenWebPage(String url)
        {
            CyErr err = OpenUrlInDefaultBrowser(url);
            if (err.IsNotOk)
            {
                bse.CannotOpenWebpage(CyApp.CurrentMsgMgr, url, err.Message);
            }
        }

        public static CyErr RevealInWindowsExplorer(string path)
        {
            try
            {
                // /select makes Explorer open the containing folder with the item highlighted.
                using (Process sd = Process.Start("explorer.exe", string.Format(@"/select, {0}", path)))
                {
                }
                return CyErr.Ok;
            }
            catch (InvalidOperationException e)
            {
                return new CyErr(e, @"{0}: {1}", path, e.Message);
            }
            catch (Win32Exception e)
            {
                return new CyErr(e, @"{0}: {1}", path, e.Message);
            }
            catch (FileNotFoundException e)
            {
                return new CyErr(e, @"{0}: {1}", path, e.Message);
            }
        }


        // See AdobeOpt for more information on these parameters
        public static string GetPDFArguments(string[] additionalArguments)
        {
            // The arguments always begin with pagemode=bookmarks. Extra flags are joined with '&',
            // so [page=3, zoom=50] gives pagemode=bookmarks&page=3&zoom=50.
            StringBuilder argStr = new StringBuilder("pagemode=bookmarks");
            if (additionalArguments.Length > 0)
            {
                argStr.Append('&').Append(string.Join("&", additionalArguments));
            }

            return argStr.ToString();
        }

        /// <summary>
        /// Opens filename as a PDF in the default PDF viewing application. 
        /// If Adobe Acrobat or Adobe Reader is the default PDF viewing application,
        /// this function passes specific optimization flags to it that speed up the
        /// opening process, then passes the specified filename. 
        /// </summary>
        /// <param name="filename">The filename of the document to open</param>
        /// <param name="additionalArguments">Adobe specific optimization flags as specified at http://www.adobe.com/devnet/acrobat/pdfs/AdobeViewerOpt.pdf</param>
        /// <returns>CyErr.Ok if the filename is openned correctly, non-Ok otherwise</returns>
        public static CyErr OpenPDF(string filename, params string[] additionalArguments)
        {
            //check if filename is empty
            if (string.IsNullOrEmpty(filename))
            {
                return new CyErr(MiroVikResources.PathInvalid, string.Empty);
            }
            
            // The buffer holds 4096 characters, and size carries that capacity into the query.
            StringBuilder exePath = new StringBuilder(4096);
            uint size = (uint)exePath.Capacity;

            // Ask Windows what the default PDF viewer is
            //  NOTRUNCATE is generally recommended by MSDN examples:
            //  http://msdn.microsoft.com/en-us/library/bb762339(VS.85).aspx 
            if (NativeMethods.SUCCEEDED(NativeMethods.AssocQueryString(NativeMethods.AssocF.NOTRUNCATE, NativeMethods.AssocStr.EXECUTABLE,
                                                                       ".pdf", null, exePath, ref size)))
            {
                // Only an Adobe viewer gets the /A flags. Any other viewer, or a failed query,
                // falls through to the associated-program path at the end.
                string viewerPath = exePath.ToString();
                if (IsAdobePath(viewerPath))
                {
                    string converted = GetPDFArguments(additionalArguments);

                    //  Where Windows has an Adobe PDF viewer, open the document
                    //  with the optimization flags for that viewer:
                    string viewerArgs = string.Format(@"/A ""{0}"" ""{1}""", converted, filename);

                    try
                    {
                        // The Process object is disposed as soon as the viewer starts.
                        // InvalidOperationException is not caught here and propagates.
                        using( Process.Start(viewerPath, viewerArgs) )
                        {
                            return CyErr.Ok;
                        }
                    }
                    catch (Win32Exception e)
                    {
                        return new CyErr(e, @"{0}: {1}", viewerPath, e.Message);
                    }
                    catch (FileNotFoundException e)
                    {
                        return new CyErr(e, @"{0}: {1}", viewerPath, e.Message);
                    }
                }
            }

            // If we can't find an Adobe PDF viewer, open the file
            //  in its associated external application:
            return OpenFileInExternalApp(filename);
        }

        private static bool IsAdobePath(string path)
        {
            // Path.GetFileNameWithoutExtension throws ArgumentException for invalid path
            // characters in .NET Framework, and such a path is treated as not Adobe.
            try
            {
                // Assume it is a valid filepath, see if the viewer is Acrobat or Acrord
                string viewerExe = Path.GetFileNameWithoutExtension(path);
                // Only the file name without its extension is compared, so an AcroRd32 or Acrobat
                // executable in any folder matches.
                return (CyBasic.StringEqual(viewerExe, "AcroRd32") || CyBasic.StringEqual(viewerExe, "Acrobat"));
            }
            catch (ArgumentException)
            {
                // Invalid path
                return false;
            }
        }
    }
}
