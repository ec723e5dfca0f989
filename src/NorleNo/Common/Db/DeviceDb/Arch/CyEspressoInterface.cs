/*
 * Performs boolean operations on CyEqn values (inversion, optimization and substitution of one
 * signal). Constant and trivially solvable cases are answered locally, and the rest go to an
 * espresso server process. That server is created lazily by StartConnection and kept in m_espServ
 * for reuse until EndConnection or Dispose. Each Run first sends a ".mem" probe, then one CyEspIO
 * exchange, and returns its equation or null on failure. Substitute builds on InvertEqn to handle
 * negated occurrences of the substituted signal.
 */
using System;
using System.Collections.Generic;
using System.IO;
using NorleNo.Common.Base;

namespace NorleNo.Common.Db.DeviceDb.Arch
{
    public class CyEspressoInterface : IDisposable 
    {
    	/// <summary>
    	/// Default timeout in milliseconds for the two-argument CyEspressoServer constructor;
    	/// StartConnection here passes 0 instead.
    	/// </summary>
    	public const int ESPTIMEOUT = 20000;
    	
        public CyEspressoInterface(string cypBinDir) 
        {
            m_espExec = Path.Combine(cypBinDir, CyEspressoServer.Executable);
            m_espArgs = null;
            m_espServ = null;
        }

        public CyEspressoServer StartConnection() 
        {
            if (m_espServ == null)
            {
                // Passes timeout 0 and tracing off; this constructor delays the start, so the
                // process is launched by the first Run through EnsureConnection.
                m_espServ = new CyEspressoServer(m_espExec, m_espArgs, 0, false);
            }
            return m_espServ;
        }

        public void EndConnection() 
        {
            if (m_espServ != null)
            {
                m_espServ.Dispose();
                m_espServ = null;
            }
        }

        public CyEqn Run(CyEqn eqn, string args) 
        {
            StartConnection();

            // First, a quick status check
            CyEspMemCheck memCheck = new CyEspMemCheck();
            // The probe's status is ignored. A failed probe stops the process inside server.Run,
            // and the exchange below then starts it again through EnsureConnection when the
            // wrapper is not running.
            m_espServ.Run(memCheck);

            // The using block disposes the handler's trace writer once the exchange is over,
            // including on the return path.
            using (CyEspIO ioHandler = new CyEspIO(this, args, eqn))
            {
                CyEspStatus resp = m_espServ.Run(ioHandler);
                // ReturnEqn is used only on SUCCESS; any failed status yields null.
                CyEqn ret = (resp == CyEspStatus.SUCCESS) ? ioHandler.ReturnEqn : null;
                return ret;
            }
        }

        public CyEqn InvertEqn(CyEqn eqn) 
        {
            CyEqnMgr mgr = eqn.EqnMgr;
            if (eqn.IsZero)
            {
                return mgr.One;
            }
            if (eqn.IsOne)
            {
                return mgr.Zero;
            }
            // TrivialInvert returns null when it cannot invert locally; only then is espresso run,
            // and a null result from Run means the exchange failed.
            CyEqn ret = eqn.TrivialInvert();
            if (ret == null)
            {
                ret = Run(eqn, "-Decho -or -eskip_gasp");
            }
            return ret;
        }

        public CyEqn OptimizeEqn(CyEqn eqn)
        {
            CyEqnMgr mgr = eqn.EqnMgr;
            if (eqn.IsZero)
            {
                return mgr.Zero;
            }
            if (eqn.IsOne)
            {
                return mgr.One;
            }
            CyPolarity pol;
            // When CanBeSinglePt reports true, the result of mgr.Create(eqn) is returned without
            // running espresso, and the reported polarity is not used.
            if (eqn.CanBeSinglePt(out pol))
            {
                return mgr.Create(eqn);
            }
            return Run(eqn, "-Dso -eonset -eskip_gasp");
        }

        public CyEqn Substitute(CyEqn into, CyEqn srcEqn, CySignal srcSig) 
        {
            CyEqnMgr mgr = into.EqnMgr;
            if (into.IsZero) 
            {
                return mgr.Zero;
            }
            if (into.IsOne) 
            {
                return mgr.One;
            }

            // The inverse of srcEqn is computed at most once, only when a negated occurrence of
            // srcSig is met; it is shared by all such terms and destroyed before returning.
            CyEqn inSubst = null;
            int ptermCount = into.PtermCount;
            CyEqn ret = mgr.Create();
            // Example: into = a·x + y, srcSig = a, srcEqn = b + c·d gives b·x + c·d·x for the
            // first term, and y is copied unchanged.
            for (int i = 0; i < ptermCount; i++)
            {
                CyPterm origPterm = into.GetPterm(i);
                CyPolarity pol = CyPolarity.POSITIVE;
                // Exists reports through pol the polarity in which srcSig appears in the term.
                if (origPterm.Exists(srcSig, ref pol))
                {
                    // don't invert into if only to eventually do nothing
                    CyEqn subst = srcEqn;
                    if (CyArchBasic.IsNegativePol(pol))
                    {
                        if (inSubst == null)
                        {
                            inSubst = InvertEqn(srcEqn);
                            if (inSubst == null)
                            {
                                // If the inversion fails, the partly built result is released and
                                // null is returned.
                                mgr.Destroy(ret);
                                return null;
                            }
                        }
                        subst = inSubst;
                    }
                    Substitute(origPterm, srcSig, pol, subst, ret);
                }
                else
                {
                    ret.Insert(origPterm);
                }
            }

            if (inSubst != null) 
            {
                // Only the inverse created here is destroyed; into and srcEqn remain the caller's.
                mgr.Destroy(inSubst);
            }
            
            return ret;
        }
        
        /// <summary>
        /// Expands one product term containing srcSig into ret. Here subst is srcEqn for a positive
        /// occurrence, or the inverse chosen by the caller for a negative one.
        /// </summary>
        protected void Substitute(CyPterm pterm, CySignal srcSig, CyPolarity pol, CyEqn subst, CyEqn ret) 
        {
            // Ignore this pterm in these cases
            if ((subst.IsZero && CyArchBasic.IsPositivePol(pol)) ||
                (subst.IsOne && CyArchBasic.IsNegativePol(pol))) 
            {
                return;
            }
            // Take out the given signal
            CyPtermMgr ptermMgr = pterm.PtermMgr;
            // A new term is made from pterm, the srcSig literal is removed, and Freeze gives the
            // remainder that is inserted or ANDed below.
            CyPterm tmp1 = ptermMgr.Create(pterm);
            tmp1.Remove(srcSig, pol);
            CyPterm tmp2 = tmp1.Freeze();
            if ((subst.IsOne && CyArchBasic.IsPositivePol(pol)) ||
                (subst.IsZero && CyArchBasic.IsNegativePol(pol))) 
            {
                // Substitute(pterm t) is t
                ret.Insert(tmp2);
                return;
            }
            // Substitute(ax, a=>b+cd) = ax(b+cd), etc...
            int terms = subst.PtermCount;
            for (int i = 0; i < terms; i++) 
            {
                CyPterm nextTerm = subst.GetPterm(i);
                // Each product term of subst is ANDed with the remainder; with remainder x and
                // subst b + c·d this inserts b·x and c·d·x.
                CyPterm newTerm = CyPterm.And(nextTerm, tmp2);
                ret.Insert(newTerm.Freeze());
            }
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
	            // Only an explicit Dispose ends the connection; the finalizer path leaves the
	            // server object to its own finalizer.
	            EndConnection();
	        }
	    }
	
	    ~CyEspressoInterface()
	    {
	        Dispose(false);
	    }
	
	    private CyEspressoServer m_espServ;
        private string m_espExec;
        private string m_espArgs;
    }

}
