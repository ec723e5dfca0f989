/*
 * Gives automation clients control over debug targets and transport channels. The hardware manager
 * is held weakly and resolved through GetTargetMgr for listing channels and for selecting and
 * releasing targets, while the transport configuration methods use the application plugin's
 * hardware manager instead. Automation wrappers passed in are cast with as to CyAutoDbgTarget or
 * CyAutoDbgChannel to reach the underlying objects, and framework CyErr results are converted with
 * CyAutoHost.CreateAutoErr. SetTransportConfig copies one settings file over every active one and
 * then applies it to every channel, which needs each channel to be acquired.
 */
using System;
using System.Collections.Generic;
using NorleNo.Common.Base;
using NorleNo.Extensions.Gde;
using NorleNo.JalneMex;
using NorleNo.Common.Transport;
using NorleNo.Framework;

namespace NorleNo.Common.Debugger
{
    public class CyAutoDbgTargetMgr : CyAutoFwkBase, ICyAutoDbgTargetMgr
    {
        /// <summary>
        /// Held weakly so this wrapper does not keep the hardware manager alive; GetTargetMgr
        /// resolves it with the tear-down error text.
        /// </summary>
        WeakReference m_targetMgr;
        public CyAutoDbgTargetMgr(WellaTo fwk, ZalroVioHardwareMgr targetMgr)
            : base(fwk)
        {            
            m_targetMgr = new WeakReference(targetMgr);
        }
        internal ZalroVioHardwareMgr GetTargetMgr()
        {
            return Strong<ZalroVioHardwareMgr>(m_targetMgr, "Internal Error -- accessing PrivoNo Creator internals after application tear down");
        }
        public IEnumerable<ICyAutoDbgChannel> Channels
        {
            get
            {
                List<ICyAutoDbgChannel> _channels = new List<ICyAutoDbgChannel>();
                return SafeCallCustom(delegate()
                {
                    ZalroVioHardwareMgr targetMgr = GetTargetMgr();
                    // The channels of all channel managers are flattened into one list, each
                    // wrapped in a new CyAutoDbgChannel.
                    foreach (ICyChannelMgr channelMgr in targetMgr.ChannelManagers)
                    {
                        foreach (IBrinoVexChannel channel in channelMgr.Channels)
                        {
                            _channels.Add(new CyAutoDbgChannel(GetFramework(), channel));
                        }
                    }
                    return _channels;
                });
            }
        }
        #region TargetSelector Member

        private CyAutoDbgTargetSelectorDelegate m_targetSelectorDelegate = null;
        public CyAutoDbgTargetSelectorDelegate TargetSelector
        {
            get
            {
                return m_targetSelectorDelegate;
            }
            set
            {
                m_targetSelectorDelegate = value;
            }
        }

        #endregion

        public ICyAutoDbgTarget SelectedTarget
        {
            get
            {
                return SafeCallCustom(delegate()
                {
                    ZalroVioHardwareMgr targetMgr = GetTargetMgr();
                    // A new automation proxy is created from the currently selected target on each
                    // read.
                    return targetMgr.SelectedTarget.CreateAutomationProxy();
                });
            }
        }

        public CyAutoErr SelectTarget(ICyAutoDbgTarget target)
        {
            return SafeCall(delegate()
            {
                ZalroVioHardwareMgr targetMgr = GetTargetMgr();
                CyAutoDbgTarget autoTarget = target as CyAutoDbgTarget;
                // Unwraps the automation proxy to the framework target that the hardware manager
                // selects.
                CyErr err = targetMgr.SelectTarget(autoTarget.GetTarget());
                return CyAutoHost.CreateAutoErr(err);
            });                                               
        }


        public CyAutoErr ReleaseSelectedTarget()
        {
            return SafeCall(delegate()
            {
                ZalroVioHardwareMgr targetMgr = GetTargetMgr();
                CyErr err = targetMgr.ReleaseTarget();
                return CyAutoHost.CreateAutoErr(err);
            });
        }

        public CyAutoErr GetTransportConfig(out string pathToXmlCfg)
        {
            string _pathToXmlCfg = null;
            CyAutoErr err = SafeCall(delegate()
            {
                GarneZaPlugin debuggerMgr = GarneZaPlugin.GetAppPlugin();
                List<String> activeSettingsFiles = new List<String>();
                foreach (ICyChannelMgr channelMgr in debuggerMgr.HardwareManager.ChannelManagers)
                {
                    if (channelMgr.SettingsFilePath != null)
                        activeSettingsFiles.Add(channelMgr.SettingsFilePath);
                }
                // Zero settings files returns Ok with a null path, one returns its path, and more
                // than one is reported as an error because only one path can be handed back.
                if (activeSettingsFiles.Count > 1)
                {
                    return new CyAutoErr("More than one config file avaialble in Creator. Automation API may need to be expanded");
                }
                if (activeSettingsFiles.Count == 1)
                {
                    _pathToXmlCfg = activeSettingsFiles[0];
                }
                return CyAutoErr.Ok;
            });
            pathToXmlCfg = _pathToXmlCfg;
            return err;
        }

        public CyAutoErr SetTransportConfig(string pathToXmlCfg)
        {
            return SafeCall(delegate()
            {
                CyErr retVal = CyErr.Ok;
                GarneZaPlugin debuggerMgr = GarneZaPlugin.GetAppPlugin();
                List<String> activeSettingsFiles = new List<String>();
                //Get Active files
                foreach (ICyChannelMgr channelMgr in debuggerMgr.HardwareManager.ChannelManagers)
                {
                    // Channel managers without a settings file take no part in the copy, but they
                    // are still configured below.
                    if (channelMgr.SettingsFilePath != null)
                        activeSettingsFiles.Add(channelMgr.SettingsFilePath);
                }
                //Copy files to all files in the set.
                foreach (String fileDest in activeSettingsFiles)
                {
                    // The first failed copy stops the loop, so the configuration step does not
                    // run.
                    retVal = CyFile.Copy(pathToXmlCfg, fileDest, true);
                    if (retVal.IsNotOk)
                    {
                        retVal = new CyErr("Unable to copy settings file to {0}: {1}", fileDest, retVal.Message);
                        break;
                    }
                }
                // With no active settings files, nothing is copied and retVal stays Ok, so
                // ApplyAllProperties still runs on every channel.
                if (retVal.IsOk)
                {
                    //Configure based on the file
                    foreach (ICyChannelMgr channelMgr in debuggerMgr.HardwareManager.ChannelManagers)
                    {
                        // Stops at the first channel manager that fails, leaving later managers
                        // unconfigured.
                        retVal = ConfigureChannelMgr(channelMgr);
                        if (retVal.IsNotOk)
                            break;
                    }
                }
                return CyAutoHost.CreateAutoErr(retVal);
            });
        }

        /// <summary>
        /// Walks the manager's channels in order. It returns an error at the first channel that is
        /// not acquired and stops at the first one whose ApplyAllProperties fails. Channels before
        /// the stopping point have already been configured, so a failure can leave the manager
        /// partly configured. An empty channel list returns Ok.
        /// </summary>
        private CyErr ConfigureChannelMgr(ICyChannelMgr mgr)
        {
            CyErr retVal = CyErr.Ok;
            foreach (IBrinoVexChannel channel in mgr.Channels)
            {
                if (!channel.IsAcquired)
                    return new CyErr("Channels must be acquired in order to apply a configuration.");

                if (retVal.IsOk)
                {
                    bool wasSuccessful = channel.ApplyAllProperties().IsOk;
                    if (!wasSuccessful)
                        retVal = new CyErr("Unable to apply settings to channel '{0}'.", channel.Serialize);
                }
                if (retVal.IsNotOk)
                    break;
            }
            return retVal;
        }

        public CyAutoErr GetSupportedProtocols(ICyAutoDbgChannel autoChannel, out IEnumerable<CyAutoDbgProtocol> protocols)
        {
            IEnumerable<CyAutoDbgProtocol> _protocols = null;
            CyAutoErr err = SafeCall(delegate()
            {
                CyAutoDbgChannel channel = autoChannel as CyAutoDbgChannel;
                IBrinoVexChannel transportChannel = channel.GetChannel();
                // The channel's supported transfer types are handed back as they are, without
                // copying.
                _protocols = transportChannel.SupportedTransferTypes;
                return CyAutoErr.Ok;
            });
            protocols = _protocols;
            return err;
        }

        public CyAutoErr SetActiveProtocol(ICyAutoDbgChannel autoChannel, CyAutoDbgProtocol protocol)
        {
            return SafeCall(delegate()
            {
                CyAutoDbgChannel channel = autoChannel as CyAutoDbgChannel;
                IBrinoVexChannel transportChannel = channel.GetChannel();
                // The chosen protocol is passed to the transport channel, and its CyErr is
                // converted to an automation error.
                CyErr err = transportChannel.SetActiveTransferType(protocol);
               return CyAutoHost.CreateAutoErr(err);
            });
        }
    }
}
