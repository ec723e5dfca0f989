using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;

namespace NorleNo.Common.Base
{
    /// <summary>
    /// Runs an outside program (a compiler, the fitter, GDB ...) with its standard streams
    /// redirected. The streams are read either directly (StandardOutput ...) or line by line
    /// through OutputDataReceived/ErrorDataReceived after BeginOutputReadLine/BeginErrorReadLine.
    /// When Start is given a log file, the command line, the start time and the exit code are
    /// written to it.
    /// </summary>
    public class CySpawner : IDisposable
    {
        private const int SIGINT = 2;
        private const int TERMINATE_WAIT_MS = 1000;

        private readonly Process m_process = new Process();
        private StreamWriter m_log;

        public CySpawner(string targetApp, string targetCommandLine, string name)
        {
            TargetApp = targetApp;
            TargetCommandLine = targetCommandLine;
            Name = name;
        }

        public string TargetApp { get; private set; }

        public string TargetCommandLine { get; private set; }

        /// <summary>
        /// Short name of the tool, written to the log.
        /// </summary>
        public string Name { get; private set; }

        public string CommandToExecute
        {
            get { return TargetApp + " " + TargetCommandLine; }
        }

        /// <summary>
        /// Working directory of the program; the current directory when not set.
        /// </summary>
        public string CurrentDirectory { get; set; }

        public bool HasStarted { get; private set; }

        public bool HasExited
        {
            get { return HasStarted && m_process.HasExited; }
        }

        public int ExitCode
        {
            get { return m_process.ExitCode; }
        }

        public Stream StandardInput
        {
            get { return m_process.StandardInput.BaseStream; }
        }

        public Stream StandardOutput
        {
            get { return m_process.StandardOutput.BaseStream; }
        }

        public Stream StandardError
        {
            get { return m_process.StandardError.BaseStream; }
        }

        public event DataReceivedEventHandler OutputDataReceived
        {
            add { m_process.OutputDataReceived += value; }
            remove { m_process.OutputDataReceived -= value; }
        }

        public event DataReceivedEventHandler ErrorDataReceived
        {
            add { m_process.ErrorDataReceived += value; }
            remove { m_process.ErrorDataReceived -= value; }
        }

        /// <summary>
        /// Starts the program. logFile may be empty (no log).
        /// </summary>
        public CyErr Start(string logFile)
        {
            try
            {
                ProcessStartInfo info = m_process.StartInfo;
                info.FileName = TargetApp;
                info.Arguments = TargetCommandLine;
                info.WorkingDirectory = CurrentDirectory ?? string.Empty;
                info.UseShellExecute = false;
                info.CreateNoWindow = true;
                info.RedirectStandardInput = true;
                info.RedirectStandardOutput = true;
                info.RedirectStandardError = true;

                if (!string.IsNullOrEmpty(logFile))
                {
                    m_log = new StreamWriter(logFile, false);
                    m_log.WriteLine("{0} {1}: {2}", DateTime.Now.ToString("o"), Name, CommandToExecute);
                    m_log.Flush();
                    m_process.EnableRaisingEvents = true;
                    m_process.Exited += LogExit;
                }

                m_process.Start();
                HasStarted = true;
                return CyErr.Ok;
            }
            catch (Exception e)
            {
                return new CyErr(e, string.Format("Unable to start {0}", CommandToExecute));
            }
        }

        private void LogExit(object sender, EventArgs e)
        {
            lock (m_process)
            {
                if (m_log != null)
                {
                    m_log.WriteLine("{0} {1} exited with {2}", DateTime.Now.ToString("o"), Name, m_process.ExitCode);
                    m_log.Dispose();
                    m_log = null;
                }
            }
        }

        public void BeginOutputReadLine()
        {
            m_process.BeginOutputReadLine();
        }

        public void BeginErrorReadLine()
        {
            m_process.BeginErrorReadLine();
        }

        /// <summary>
        /// Waits at most milliseconds for the program to end; true when it has ended.
        /// </summary>
        public bool WaitOnProcess(int milliseconds)
        {
            return m_process.WaitForExit(milliseconds);
        }

        /// <summary>
        /// Waits until the program has ended and its redirected output is read.
        /// </summary>
        public void WaitOnProcess()
        {
            m_process.WaitForExit();
        }

        /// <summary>
        /// Interrupts the program as Ctrl-C on its console would (SIGINT where there are signals).
        /// </summary>
        public void SendCtrlC()
        {
            if (!HasStarted || m_process.HasExited)
            {
                return;
            }
            if (Environment.OSVersion.Platform == PlatformID.Unix || Environment.OSVersion.Platform == PlatformID.MacOSX)
            {
                NativeMethods.kill(m_process.Id, SIGINT);
            }
            else if (NativeMethods.AttachConsole((uint)m_process.Id))
            {
                // Ignore the event in this process while it is sent to the shared console.
                NativeMethods.SetConsoleCtrlHandler(IntPtr.Zero, true);
                NativeMethods.GenerateConsoleCtrlEvent(0, 0);
                NativeMethods.FreeConsole();
                NativeMethods.SetConsoleCtrlHandler(IntPtr.Zero, false);
            }
        }

        public void Kill()
        {
            if (HasStarted && !m_process.HasExited)
            {
                m_process.Kill();
            }
        }

        /// <summary>
        /// Ends the program and waits a short time for it to go.
        /// </summary>
        public void Terminate()
        {
            Kill();
            if (HasStarted)
            {
                m_process.WaitForExit(TERMINATE_WAIT_MS);
            }
        }

        public void Dispose()
        {
            m_process.Dispose();
            lock (m_process)
            {
                if (m_log != null)
                {
                    m_log.Dispose();
                    m_log = null;
                }
            }
        }

        private static class NativeMethods
        {
            [DllImport("libc", SetLastError = true)]
            internal static extern int kill(int pid, int sig);

            [DllImport("kernel32.dll", SetLastError = true)]
            internal static extern bool AttachConsole(uint processId);

            [DllImport("kernel32.dll", SetLastError = true)]
            internal static extern bool FreeConsole();

            [DllImport("kernel32.dll", SetLastError = true)]
            internal static extern bool SetConsoleCtrlHandler(IntPtr handler, bool add);

            [DllImport("kernel32.dll", SetLastError = true)]
            internal static extern bool GenerateConsoleCtrlEvent(uint ctrlEvent, uint processGroupId);
        }
    }
}
