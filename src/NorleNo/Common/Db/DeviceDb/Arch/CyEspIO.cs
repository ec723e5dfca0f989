/*
 * Carries one equation through a single exchange with an espresso server process. WriteToEspresso
 * sends an optional ".argv" line, then ".start", then the equation as a PLA, and ReadFromEspresso
 * parses the reply back into an equation that ReturnEqn exposes. Both calls pass the same
 * m_aInputs signal set to WritePla and ReadPla, and CyEspressoServer.Run calls the write before
 * the read. An optional trace writer, opened on first use, receives both directions and is closed
 * by Dispose.
 */
using System;
using System.IO;
using NorleNo.Common.Base;

namespace NorleNo.Common.Db.DeviceDb.Arch
{
    public class CyEspIO : ICyEspressoIO, IDisposable
    {
        public CyEspIO(CyEspressoInterface s, string args, CyEqn eqn) 
        {
            m_server = s;
            m_args = args;
            m_eqn = eqn;
            m_ret = null;
            m_aInputs = new CySet<CySignal>();
        }

        public CyEqn ReturnEqn 
        {
            get { return m_ret; }
        }

        private void InitEsplog(CyOptions opts)
        {
            if (m_esplog == null)
            {
                // Tracing is on only when this module argument is present; otherwise m_esplog
                // stays null and each later write or read calls InitEsplog again.
                string modArg = opts.GetModuleArg("mp", "TraceEspresso");
                if (modArg != null)
                {
                    string fname = opts.DebugFileName("esplog");
                    // append to the existing file, create it if necessary
    				m_esplog = File.AppendText(fname);
    				// AutoFlush pushes every traced line to the file at once, so the log is
    				// complete up to the point where an exchange stops.
    				m_esplog.AutoFlush = true;
    			}
            }
        }

        public CyEspStatus WriteToEspresso(TextWriter tw)
        {
            CyEspStatus ret = CyEspStatus.SUCCESS;
            try
            {
                if (m_esplog == null)
                {
                    InitEsplog(m_eqn.EqnMgr.Design.DB.Options);
                }
                if (m_args != null)
                {
                    tw.WriteLine(".argv " + m_args);
                }
                tw.WriteLine(".start");
                m_eqn.WritePla(tw, m_aInputs, m_esplog);
            }
            catch (IOException)
            {
                // Only IOException becomes WRITE_FAILED; any other exception from WritePla or the
                // options lookup reaches the caller.
                ret = CyEspStatus.WRITE_FAILED;
            }
            return ret;
        }

        public CyEspStatus ReadFromEspresso(TextReader tr)
        {
            if (m_esplog == null)
            {
                InitEsplog(m_eqn.EqnMgr.Design.DB.Options);
            }
            // ReadPla yields null when the reply cannot be parsed, which becomes READ_FAILED;
            // ReturnEqn then stays null.
            m_ret = CyEqn.ReadPla(tr, m_aInputs, m_eqn.EqnMgr, m_esplog);
            return (m_ret != null) ? CyEspStatus.SUCCESS : CyEspStatus.READ_FAILED;
        }

        protected virtual void Dispose(bool wasUser) 
        {
            // The trace writer is disposed only on an explicit Dispose; the finalizer path leaves
            // it alone.
            if (wasUser) 
            {
                if (m_esplog != null)
                {
                    m_esplog.Dispose();
                }
            }
        }
        
	    public void Dispose() 
	    {
	        Dispose(true);
	        GC.SuppressFinalize(this);
	    }
	
	    ~CyEspIO()
	    {
	        Dispose(false);
	    }
	    
	    private CyEspressoInterface m_server;
        private string m_args;
        private CyEqn m_eqn;
        private CyEqn m_ret;
        private CySet<CySignal> m_aInputs;
        private StreamWriter m_esplog;
    }
}
