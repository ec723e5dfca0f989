/*
 * Adapts a debug channel to the automation interface. Every member resolves the weakly held
 * channel and runs inside SafeCall or SafeCallCustom, so errors surface as CyAutoErr values or are
 * handled there. Targets re-enumerates the devices on every read and wraps each supported target
 * in an automation proxy. PortAcquire requires at least one design project in the current
 * workspace before it hands the channel and the active debugger's port-acquire settings to the
 * hardware manager. AcquireChannel and UnAcquireChannel pass straight through to the channel and
 * convert its CyErr.
 */
using System;
using System.Collections.Generic;
using NorleNo.Framework;
using NorleNo.Common.Debugger;
using NorleNo.Common.Debugger.Extensions.Debugger;
using NorleNo.Common.Base;
using NorleNo.Common.Transport;
using NorleNo.Common;
using NorleNo.JalneMex;

namespace NorleNo.Common.Debugger
{
    public class CyAutoDbgChannel : CyAutoFwkBase, ICyAutoDbgChannel
    {
        public CyAutoDbgChannel(WellaTo fwk, IBrinoVexChannel channel)
            : base(fwk)
        {

            // Held weakly so this wrapper does not keep the channel alive; GetChannel resolves it
            // on each use.
            m_channel = new WeakReference(channel);
        }

        #region Properties
        private GarneZaPlugin DebugerPlugin { get { return GarneZaPlugin.GetAppPlugin(); } }
        #endregion

        private WeakReference m_channel;

        //Gets strong reference to weak cchannel
        internal IBrinoVexChannel GetChannel()
        {
            return Strong<IBrinoVexChannel>(m_channel, "Internal Error -- accessing PrivoNo Creator internals after application tear down");
        }

        public IEnumerable<ICyAutoDbgTarget> Targets
        {
            get {
                // A new list on each read: nothing is cached, so every access to Targets queries
                // the devices again.
                List<ICyAutoDbgTarget> _targets = new List<ICyAutoDbgTarget>();
                return SafeCallCustom<IEnumerable<ICyAutoDbgTarget>>(() =>
                {
                        IBrinoVexChannel c = GetChannel();
                        bool flag = false;
                        // Refreshes the channel's device list before c.Targets is read below.
                        c.EnumerateDevices(true, out flag);
                        foreach (IBrinoVexTarget t in c.Targets)
                        {
                            // Targets that do not implement ICySupportedTarget are left out, so
                            // the result can be shorter than c.Targets, or empty.
                            if (t is ICySupportedTarget)
                            {
                                _targets.Add((t as ICySupportedTarget).CreateAutomationProxy());
                            }
                        }
                    return _targets;
                }
                );
            }
        }

        public string Name
        {
            get
            {
                return SafeCallCustom<String>(() =>
                {
                    IBrinoVexChannel c = GetChannel();
                    return c.Name;
                }
                );
            }
        }

        public string SerializeName
        {
            get
            {
                return SafeCallCustom<String>(() =>
                {
                    IBrinoVexChannel c = GetChannel();
                    // Returns the channel's Serialize string rather than its display Name.
                    return c.Serialize;
                }
                );
            }
        }

        public CyAutoErr PortAcquire()
        {
            return SafeCall(() =>
                {
                    CyAutoErr err;
                    IBrinoVexChannel c = GetChannel();
                    ICyAutoPmPrjMgr mgr = GetFramework().AutomationHost.AutomationApp.ProjectManager;
                    IEnumerable<ICyAutoPmDsnPrj> prjs = null;
                    // Without a current workspace prjs stays null, and the check below reports
                    // that no design project is loaded.
                    if (mgr.CurrentWks != null)
                    {
                        err = mgr.CurrentWks.GetSubItems(out prjs);
                        // A failure while listing the workspace's projects is returned as is,
                        // before any hardware is touched.
                        if (err.IsNotOk)
                        {
                            return err;
                        }
                    }
                    bool isanyprjLoaded = false;
                    if (prjs != null)
                    {
                        // The loop only tests whether the sequence has at least one element; any
                        // project counts.
                        foreach (ICyAutoPmDsnPrj temp in prjs)
                        {
                            isanyprjLoaded = true;
                        }
                    }
                    if (!isanyprjLoaded)
                    {
                        return new CyAutoErr("No design projects loaded. Unable to PortAcquire without a project.");
                    }
             
                   // The port-acquire settings come from the active debugger's backend hardware,
                   // not from this channel.
                   CyPortAcquireData data = DebugerPlugin.ActiveDebugger.Backend.DeviceHardware.PortAcquireData;
                        CyErr e = DebugerPlugin.HardwareManager.PerformPortAcquire(c, data);
                        return CyAutoHost.CreateAutoErr(e);
               
                });
        }

        public CyAutoErr AcquireChannel()
        {
            return SafeCall(() =>
            {
                IBrinoVexChannel c = GetChannel();
                CyErr e;
                e = c.AcquireChannel();

                return CyAutoHost.CreateAutoErr(e);
            }
            );
        }

        public CyAutoErr UnAcquireChannel()
        {
            return SafeCall(() =>
            {
                IBrinoVexChannel c = GetChannel();

                CyErr e;
                e = c.UnacquireChannel();

                return CyAutoHost.CreateAutoErr(e);
            }
            );
        }

    }//CyAutoDbgChannel

}//namespace NorleNo.Common.Debugger
