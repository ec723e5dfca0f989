using System.Diagnostics;
using System.IO;

namespace NorleNo.Common.Base
{
    /// <summary>
    /// Runs an external tool as a server process and gives its standard input and output as text
    /// streams, so a caller can exchange requests and replies with it.
    /// </summary>
    public class CyIOExecWrapper
    {
        private readonly string m_exec;
        private readonly string m_args;
        private Process m_process;

        public CyIOExecWrapper(string exec, string args)
        {
            m_exec = exec;
            m_args = args;
        }

        public bool IsRunning
        {
            get { return m_process != null && !m_process.HasExited; }
        }

        /// <summary>Writer to the process's standard input; null before Start.</summary>
        public TextWriter StdInWriter { get; private set; }

        /// <summary>Reader of the process's standard output; null before Start.</summary>
        public TextReader StdOutReader { get; private set; }

        public void Start()
        {
            var info = new ProcessStartInfo(m_exec, m_args ?? string.Empty)
            {
                UseShellExecute = false,
                CreateNoWindow = true,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
            };
            m_process = Process.Start(info);
            StdInWriter = m_process.StandardInput;
            StdOutReader = m_process.StandardOutput;
        }

        /// <summary>Ends the process if it still runs and drops its streams.</summary>
        public void Stop()
        {
            if (m_process != null)
            {
                try
                {
                    if (!m_process.HasExited)
                    {
                        m_process.Kill();
                        m_process.WaitForExit();
                    }
                }
                catch (System.InvalidOperationException)
                {
                    // Already gone.
                }
                m_process.Dispose();
                m_process = null;
            }
            StdInWriter = null;
            StdOutReader = null;
        }
    }
}
