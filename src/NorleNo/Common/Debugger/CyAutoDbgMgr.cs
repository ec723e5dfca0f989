/*
 * Implements the debugger's top-level automation interface, passing programming, debug-session,
 * stepping and run-control commands to the plugin's debug interface manager and converting each
 * CyErr into a CyAutoErr inside SafeCall. The breakpoint, window and target managers are created
 * lazily and then reused. Several calls block: WaitForProgram and ResumeExecution poll while
 * pumping Windows Forms messages, and StartDebug and RebuildAndRun wait on an AutoResetEvent for
 * the program-done callback. Cursor-based commands need the selected document to implement
 * IGarneZaClient, and the function lookups scan the program's disassembly data by name.
 */
using System;
using System.Threading;
using NorleNo.Framework;
using NorleNo.Common.Debugger;
using NorleNo.Common.Debugger.Extensions.Debugger;
using NorleNo.Common.Base;
using NorleNo.Common.Transport;
using NorleNo.Common.ProjMgmt;
using NorleNo.Common.ProjMgmt.Model;
using NorleNo.JalneMex;

namespace NorleNo.Common.Debugger
{
    public class CyAutoDbgMgr : CyAutoFwkBase, ICyAutoDbgMgr
    {

        /// <summary>
        /// These start null and are created on the first read of their property, then reused for
        /// the life of this object.
        /// </summary>
        private ICyAutoDbgBrkPtMgr m_brkPtMgr;
        private ICyAutoDbgTargetMgr m_targetMgr;
        private ICyAutoDbgWindowMgr m_windowMgr;

        public CyAutoDbgMgr(WellaTo fwk) 
            : base(fwk)
        {
            m_brkPtMgr = null;
            m_targetMgr = null;
            m_windowMgr = null;
        }

        #region Properties
        private GarneZaPlugin DebugerPlugin { get { return GarneZaPlugin.GetAppPlugin(); } }
        private CyInterfaceMgr DebugManager { get { return DebugerPlugin.DebugInterfaceMgr; } }
        #endregion

        #region ICyAutoDbgMgr Members

        public ICyAutoDbgBrkPtMgr BreakpointManager
        {
            get
            {
                if (m_brkPtMgr == null)
                {
                    m_brkPtMgr = new CyAutoDbgBrkPtMgr(GetFramework());
                }
                return m_brkPtMgr;
            }
        }

        public ICyAutoDbgWindowMgr WindowManager
        {
            get
            {
                if (m_windowMgr == null)
                {
                    m_windowMgr = new CyAutoDbgWindowMgr(GetFramework());
                }
                return m_windowMgr;
            }
        }

        public ICyAutoDbgTargetMgr TargetManager
        {
            get
            {
                // Unlike the other two managers, the target manager proxy is created inside
                // SafeCallCustom, so a failure while creating it goes through that call's
                // handling.
                return SafeCallCustom<ICyAutoDbgTargetMgr>(() =>
                {
                    if (m_targetMgr == null)
                    {
                        m_targetMgr = DebugerPlugin.HardwareManager.CreateAutomationProxy();
                    }
                    return m_targetMgr;
                }
                );
            }
        }

        public CyAutoDbgRunState RunState
        {
            get
            {
                return SafeCallCustom<CyAutoDbgRunState>(() => 
                    {
                        return DebugerPlugin.BackendWrapper.RunStatus;  
                    } 
                    );
            }
        }

        //for entire hex
        public CyAutoErr Program()
        {
            return SafeCall(() =>
                {
                    // Called unconditionally; CancelProgram guards the same method with
                    // IsProgramming.
                    CyErr err = DebugManager.StartOrCancelProgram();

                    return CyAutoHost.CreateAutoErr(err);
                }
                
                );
        }

        public CyAutoErr WaitForProgram()
        {
            return SafeCall(() =>
            {
                // Polls every 500 ms and pumps Windows Forms messages between checks, with no
                // timeout, so it returns only once IsProgramming is false.
                while (DebugManager.IsProgramming)
                {
                    System.Threading.Thread.Sleep(500);
                    System.Windows.Forms.Application.DoEvents();
                }
                return CyAutoErr.OK;
            });
        }

        public CyAutoErr CancelProgram()
        {
            return SafeCall(() =>
                {
                    CyErr err = CyErr.OK;
                    // When nothing is programming this returns OK without calling
                    // StartOrCancelProgram, which is the same call Program makes.
                    if (DebugManager.IsProgramming)
                    {
                        err = DebugManager.StartOrCancelProgram();
                    }
                    return CyAutoHost.CreateAutoErr(err);
                }
                );
        }

        public CyAutoErr AttachToRunningTarget(CyAutoDbgAttachToTargetInfo info)
        {
            return SafeCall(() =>
            {
                CyErr e = DebugManager.AttachToRunningTarget(info); 
                return CyAutoHost.CreateAutoErr(e);
            }
            );
        }

        /// <summary>
        /// Waits until the program-done callback has run. If SafeCall fails, the error is returned
        /// without waiting.
        /// </summary>
        public CyAutoErr StartDebug()
        {
            AutoResetEvent mutex = new AutoResetEvent(false);
            CyAutoErr err = SafeCall(() =>
                {

                    // The callback passes the outcome to ProgramDoneCb and only then, after the
                    // pause, signals the event the caller waits on.
                    DebugManager.StartDebugSync( (bool _run, CyErr _err) => 
                        {
                            DebugManager.ProgramDoneCb(_run, _err);
                            System.Threading.Thread.Sleep(7000);
                            /*ridiculous amount of sleep
                             *  important for this to be
                             *  here, automation hangs
                             *  otherwise*/

                            mutex.Set();

                        } 
                        );
                    // OK here means only that StartDebugSync was called; the programming outcome
                    // goes to ProgramDoneCb, not into the returned error.
                    return CyAutoErr.OK;
                }
                
                );
            if (err.IsOK)
            {
                mutex.WaitOne();
                mutex.Close();
            }
            return err;
        }

        public CyAutoErr StopDebug()
        {
            return SafeCall(() =>
                {
                    CyErr err = DebugManager.StopDebug();

                    return CyAutoHost.CreateAutoErr(err);
                }
                );
        }

        public CyAutoErr StartDebugWithoutProgram()
        {
            return SafeCall(() =>
                {
                    DebugManager.StartDebugWithoutProgram();
                    return CyAutoErr.OK;
                }
                );
        }

        public CyAutoErr ShowCurrentLine(out string canonicalFileName, out int line)
        {
            // These defaults, a null file name and line -1, are what the caller gets if SafeCall
            // does not reach GetCurrentLine.
            string _canonicalFileName = null;
            int _line = -1;
            CyAutoErr err = SafeCall(() =>
                {;
                    // The current line is shown first, then the indicator's file and line are read
                    // back.
                    DebugManager.ShowCurrentLine();
                    CyCurrentLineIndicator.GetCurrentLine(out _canonicalFileName, out _line);
                    return CyAutoErr.OK;
                }
                );
            canonicalFileName = _canonicalFileName;
            line = _line;
            return err;
        }

        public CyAutoErr RunToCursor()
        {
            return SafeCall(() =>
                {
                    WellaTo fwk = GetFramework();
                    // Debug-client operations need the selected document to implement
                    // IGarneZaClient. If no document is selected, SelectedDocument is null and
                    // the else branch throws inside SafeCall.
                    if (fwk.SelectedDocument is IGarneZaClient)
                    {
                        ICyAutoDbgClient c = (fwk.SelectedDocument as IGarneZaClient).CreateAutomationDbgClientProxy();
                        CyAutoErr err = c.RunToCursor();
                        // Pauses one second after RunToCursor before returning its result.
                        System.Threading.Thread.Sleep(1000);
                        return err;
                    }
                    else
                    {
                        return new CyAutoErr("The current active document, " + fwk.SelectedDocument.CanonicalName + ", does not support debugging");
                    }
                }
                );
        }

        public CyAutoErr SetNextInstruction()
        {
            return SafeCall(() =>
                {
                    WellaTo fwk = GetFramework();
                    // Same check as RunToCursor but with no pause; a null SelectedDocument also
                    // ends in the else branch.
                    if (fwk.SelectedDocument is IGarneZaClient)
                    {
                        ICyAutoDbgClient c = (fwk.SelectedDocument as IGarneZaClient).CreateAutomationDbgClientProxy();
                        CyAutoErr err = c.SetNextInstruction();
                        return err;
                    }
                    else
                    {
                        return new CyAutoErr("The current active document, " + fwk.SelectedDocument.CanonicalName + ", does not support debugging");
                    }
                }
                );
        }

        public CyAutoErr HaltExecution()
        {
            return SafeCall(() =>
                {
                    CyErr err = DebugManager.HaltDebug();
                    return CyAutoHost.CreateAutoErr(err);
                }
                );
        }

        public CyAutoErr ResumeExecution()
        {
            return SafeCall(() =>
                {
                    CyPrjMgr mgr = CyPrjMgr.GetAppPlugin();
                    CyBuildManager bdMgr = mgr.BuildMgr;
                    // Waits, pumping messages every 50 ms and with no timeout, until the build
                    // manager is idle and no programming is running; only then is ContinueSync
                    // issued.
                    while (bdMgr.IsBusy || DebugManager.IsProgramming)
                    {
                        System.Windows.Forms.Application.DoEvents();
                        System.Threading.Thread.Sleep(50);
                    }
                    CyErr err = DebugManager.ContinueSync();
                    return CyAutoHost.CreateAutoErr(err);
                }
                );
        }

        public CyAutoErr RebuildAndRun()
        {
            AutoResetEvent mutex = new AutoResetEvent(false);
            CyAutoErr err = SafeCall(() =>
                {

                    // The returned CyErr reflects starting the rebuild and run; the program-done
                    // outcome goes to ProgramDoneCb in the callback.
                    CyErr debugerr = DebugManager.RebuildRunSync(
                        (bool _run, CyErr _err) =>
                        {
                            DebugManager.ProgramDoneCb(_run, _err);
                            /*ridiculous amount of sleep
                             *  important for this to be
                             *  here, automation hangs
                             *  otherwise*/
                            System.Threading.Thread.Sleep(7000);
                            mutex.Set();
                        }
                        );
                    return CyAutoHost.CreateAutoErr(debugerr);
                }

                );

            // Blocks until the callback signals, then releases the event's handle.
            mutex.WaitOne();
            mutex.Close();
            return err;
            
        }

        public CyAutoErr Reset()
        {
            return SafeCall(() =>
                {
                    CyErr err = DebugManager.Restart();
                    return CyAutoHost.CreateAutoErr(err);
                }
                );
        }

        public CyAutoErr StepInto()
        {
            return SafeCall(() =>
                {
                    CyErr err = DebugManager.StepIntoSync();
                    return CyAutoHost.CreateAutoErr(err);
                }
                );
        }

        public CyAutoErr StepOver()
        {
            return SafeCall(() =>
                {
                    CyErr err = DebugManager.StepOverSync();
                    return CyAutoHost.CreateAutoErr(err);
                }
                );
        }

        public CyAutoErr StepOut()
        {
            return SafeCall(() =>
                {
                    CyErr err = DebugManager.StepOutSync();

                    return CyAutoHost.CreateAutoErr(err);
                }
                );
        }

        public CyAutoErr GetStartAddrOfFunc(String funcName, out UInt64 addr)
        {
            // addr is left at UInt64.MaxValue when the program data cannot be read or no entry
            // matches.
            UInt64 _addr = UInt64.MaxValue;
            CyAutoErr err = SafeCall( () =>
                {
                    CyProgramCode data;
                    CyErr e = DebugerPlugin.BackendWrapper.GetProgramData(out data);
                    if (e.IsNotOK)
                    {
                        return CyAutoHost.CreateAutoErr(e);
                    }
                    CyDisassembly disasm = data.Disassembly;
                    // Linear scan of every disassembly entry; the first whose Text equals funcName
                    // exactly (ordinal, case-sensitive) supplies the address, so with duplicate
                    // names the earliest in AllData wins.
                    foreach (CyDisassemblyData d in disasm.AllData)
                    {
                        if (d.Text.Equals(funcName))
                        {
                            _addr = d.Address;
                            return CyAutoErr.OK;
                        }
                    }
                    return new CyAutoErr("Unable to find a function with the name: " + funcName + " in the program code");
                }
                );
            addr = _addr;
            return err;
        }

        public CyAutoErr GetStartLocOfFunc(String funcName, out String fileName, out UInt32 lineNum)
        {
            String _fileName = null;
            // Int32.MaxValue is kept when a lookup fails; after the uint cast below the caller
            // sees 2147483647.
            int _lineNum = Int32.MaxValue;
            UInt64 _addr;
            
            // The address lookup runs first, in its own SafeCall; only if it succeeds is the
            // program data fetched again to map _addr to a source file and line.
            CyAutoErr err = GetStartAddrOfFunc(funcName, out _addr);
            if (err.IsOK)
            {
                CyFunc<CyAutoErr> f = () =>
                {
                    CyProgramCode data;
                    CyErr e = DebugerPlugin.BackendWrapper.GetProgramData(out data);
                    if (e.IsOK)
                    {
                        e = data.GetSourceLoc(_addr, out _fileName, out _lineNum);
                    }
                    return CyAutoHost.CreateAutoErr(e);
                };
                err = SafeCall(f);
            }
            fileName = _fileName;
            lineNum = (UInt32)_lineNum;
            
            return err;
        }

        #endregion

    }//CyAutoDbgMgr

}//namespace NorleNo.Common.Debugger
