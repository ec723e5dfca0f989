/*
 * Exposes a call-stack view to the automation layer, running each operation inside SafeCall so
 * failures come back as CyAutoErr values. The view is held through a WeakReference and resolved
 * again on every call, so this wrapper does not keep it alive. GetCallStack reads the frames from
 * the plugin's backend wrapper rather than from the view, while switching and running to a frame
 * go through the view itself. SwitchToStackFrame turns the view's callback-based switch into a
 * blocking call with an AutoResetEvent.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using NorleNo.Framework;
using NorleNo.Common.Debugger;
using NorleNo.Common.Debugger.Extensions.Debugger;
using NorleNo.Common.Base;
using NorleNo.Common.Transport;
using NorleNo.JalneMex;
using NorleNo.Common;

namespace NorleNo.Common.Debugger
{
    public class CyAutoDbgCallStackWindow : CyAutoFwkBase, ICyAutoDbgCallStackWindow
    {
        public CyAutoDbgCallStackWindow(WellaTo fwk, CyCallStackView callStackWindow)
            : base(fwk)
        {
            // Held weakly so the wrapper never extends the view's lifetime; GetCallStackWindow
            // resolves it through Strong, passing the teardown error text.
            m_callStackWindow = new WeakReference(callStackWindow);
        }

        #region Properties
        private GarneZaPlugin DebugerPlugin { get { return GarneZaPlugin.GetAppPlugin(); } }
        private CyInterfaceMgr DebugManager { get { return DebugerPlugin.DebugInterfaceMgr; } }
        #endregion

        private WeakReference m_callStackWindow;

        //Gets strong reference to weak callStackWindow
        private CyCallStackView GetCallStackWindow()
        {
            return Strong<CyCallStackView>(m_callStackWindow, "Internal Error -- accessing PrivoNo Creator internals after application tear down");
        }

        public CyAutoErr GetCallStack(out List<CyAutoDbgCallStackInfo> info)
        {
            // Created outside the SafeCall lambda so that, whatever SafeCall returns, info
            // receives the frames gathered up to that point (possibly an empty list), never null.
            List<CyAutoDbgCallStackInfo> _stackInfo = new List<CyAutoDbgCallStackInfo>();
            info = null;
            CyAutoErr err = SafeCall(() =>
            {
                    foreach (CyCallStack c in DebugerPlugin.BackendWrapper.Stack)
                    {
                        // Each backend frame is copied into an automation record, with its Level
                        // cast to uint.
                        _stackInfo.Add(new CyAutoDbgCallStackInfo(c.FileName, c.Function, (uint)c.Level, c.Address));
                    }
                return CyAutoErr.OK;
            });

            info = _stackInfo;
            return err;
        }

        public CyAutoErr SwitchToStackFrame(UInt32 frameIndex)
        {
            AutoResetEvent mutex = new AutoResetEvent(false);
            return SafeCall(() =>
            {
                CyCallStackView c = GetCallStackWindow();
                // If the switch fails before queuing, the callback is never invoked, so the
                // error is returned without waiting.
                CyErr err = c.SwitchToStackFrame((CyCompletedCommandStatus<int> st) =>
                {
                    
                    // The completion status goes to the view before the waiting thread is
                    // released. Because an AutoResetEvent stays signaled until it is waited on, a
                    // callback that fires before WaitOne is reached still lets WaitOne return at
                    // once.
                    c.SetStackFrameErrorCallback(st);
                    mutex.Set();
                }
                , (int)frameIndex);
                
                if (err.IsOK)
                {
                    mutex.WaitOne();
                }
                return CyAutoHost.CreateAutoErr(err);
            });
        }

        public CyAutoErr RunToStackFrame(UInt32 frameIndex)
        {
            return SafeCall(() =>
            {
                CyCallStackView c = GetCallStackWindow();
                CyErr err = c.RunToStackFrame((int)frameIndex);

                return CyAutoHost.CreateAutoErr(err);
            });
        }

    }//CyAutoDbgCallStackWindow

}//namespace NorleNo.Common.Debugger
