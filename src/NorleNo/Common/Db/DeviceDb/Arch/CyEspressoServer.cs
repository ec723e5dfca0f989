/*
 * Owns one external espresso process through CyIOExecWrapper and runs request/reply exchanges with
 * it. Run makes sure the process is running and passes its stdin writer to the handler's
 * WriteToEspresso. Only if that succeeds does it pass the stdout reader to ReadFromEspresso. A
 * failed write or read stops the process, so the next Run starts a fresh one. The constructor
 * either starts the process at once or leaves it to the first Run, depending on bDelayStart.
 */
using System;
using System.IO;
using NorleNo.Common.Base;

namespace NorleNo.Common.Db.DeviceDb.Arch
{
    public class CyEspressoServer : IDisposable
    {
        /// <summary>
        /// The shorter constructors chain with defaults: ESPTIMEOUT, tracing off and a delayed
        /// start.
        /// </summary>
        public CyEspressoServer(string espExec, string args) :
            this(espExec, args, CyEspressoInterface.ESPTIMEOUT)
        {
            //empty
        }

        public CyEspressoServer(string espExec, string args, int nTimeout) :
            this(espExec, args, nTimeout, false)
        {
            //empty
        }

        public CyEspressoServer(string espExec, string args, int nTimeout, bool bTrace) :
            this(espExec, args, nTimeout, bTrace, true)
        {
            //empty
        }

        public CyEspressoServer(string espExec, string args, int nTimeout, bool bTrace, bool bDelayStart)
        {
            // 0 means no Timeout; all other values are MILLISECONDS
            Timeout = nTimeout;
            // Turn on a trace of all input/output to espresso IO
            TraceEnabled = bTrace;
            // available for reading but not writing by currrent users
            IsTimedOut = false;
            // Wrapper initialization
            m_execWrapper = new NorleNo.Common.Base.CyIOExecWrapper(espExec, args);
            // Do we delay the connection or do we connect immediately?
            if (!bDelayStart)
            {
                // With bDelayStart false, the process is started here rather than on the first
                // Run.
                EstablishConnection();
            }
        }

        public CyEspStatus Run(ICyEspressoIO ioHandler)
        {
            // IsTimedOut is cleared at the start of every run; nothing in this class sets it to
            // true.
            IsTimedOut = false;
            if (!EnsureConnection())
            {
                return CyEspStatus.WRITE_FAILED;
            }
            // The reader is used only after the handler's write has succeeded.
            CyEspStatus ret = ioHandler.WriteToEspresso(m_ostream);
            if (ret == CyEspStatus.SUCCESS)
            {
                ret = ioHandler.ReadFromEspresso(m_istream);
                if (ret != CyEspStatus.SUCCESS)
                {
                    // First, try to close the connection gracefully
                    m_execWrapper.Stop();
                }
            }
            else
            {
                // First, try to close the connection gracefully
                m_execWrapper.Stop();
            }
            return ret;
        }

        /// <summary>
        /// Returns the timeout value prior to the set
        /// </summary>
        public int SetTimeout(int t)
        {
            // Example: with Timeout 20000, SetTimeout(0) returns 20000 and leaves Timeout at 0.
            int ret = Timeout;
            Timeout = t;
            return ret;
        }

        public int Timeout { get; set; }

        public bool IsTimedOut {get; set; }

        public bool TraceEnabled { get; set; }

        public static string AppBinDir
        {
            get
            {
                // Builds InstallLocation/warp/bin from the current application's install location.
                return Path.Combine(Path.Combine(CyApp.GetCurrentApp().InstallLocation, "warp"), "bin");
            }
        }

        public static string Executable
        {
            get
            {
                return "espserv";
            }
        }

        public static string AppBinDirExe
        {
            get
            {
                return Path.Combine(AppBinDir, Executable);
            }
        }

        protected bool EnsureConnection()
        {
            // A running process is reused; otherwise EstablishConnection restarts it.
            if (m_execWrapper.IsRunning)
            {
                return true;
            }
            return EstablishConnection();
        }

        protected bool EstablishConnection()
        {
            // Stop comes before Start so any previous process is cleared, and both streams are
            // fetched again because the old ones belonged to the stopped process.
            m_execWrapper.Stop();
            m_execWrapper.Start();
            m_istream = m_execWrapper.StdOutReader;
            m_ostream = m_execWrapper.StdInWriter;
            return true;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The process is stopped only on an explicit Dispose, not from the finalizer.
                m_execWrapper.Stop();
            }
        }

        ~CyEspressoServer()
        {
            Dispose(false);
        }
        private NorleNo.Common.Base.CyIOExecWrapper m_execWrapper;
        private TextReader m_istream;
        private TextWriter m_ostream;
    }

}
