/*
 * Exposes the running application to automation clients through two wrappers over the framework
 * object. CyAutoAppSettings holds three settings objects that other components hand in through its
 * Register methods. CyAutoApp builds its document manager, settings holder, data tool and user
 * registration in its constructor, while the project manager, GDE manager, output window, resource
 * meter, component NPS and notice window arrive later through Register calls. Exit, Log and
 * SetStatusBarHandler run their framework work inside SafeCall, which turns the work into a
 * CyAutoErr result.
 */
namespace NorleNo.Framework
{
    using NorleNo.JalneMex;
    using System;
    using System.Windows.Forms;
    using NorleNo.JalneMex.Dsa;
    using NorleNo.Common.Base;

    /// <summary>
    /// Each settings property returns null until its Register method is called. A later Register
    /// call replaces the stored value, and passing null clears it.
    /// </summary>
    public class CyAutoAppSettings : CyAutoFwkBase, ICyAutoAppSettings
    {
        #region Constructors
        public CyAutoAppSettings(WellaTo fwk)
            : base(fwk)
        {
        }
        #endregion

        private ICyAutoPmSettings m_prjMgmtSettings;

        public ICyAutoPmSettings ProjectManagerSettings
        {
            get { return m_prjMgmtSettings; }
        }

        public void RegisterPrjMgrSettings(ICyAutoPmSettings settings)
        {
            m_prjMgmtSettings = settings;
        }

        private ICyAutoFwkSettings m_fwkSettings;

        public ICyAutoFwkSettings FrameworkSettings
        {
            get { return m_fwkSettings; }
        }

        public void RegisterFwkSettings(ICyAutoFwkSettings settings)
        {
            m_fwkSettings = settings;
        }

        private ICyAutoGdeSettings m_gdeSettings;

        public ICyAutoGdeSettings DesignEntrySettings
        {
            get { return m_gdeSettings; }
        }

        public void RegisterGdeMgrSettings(ICyAutoGdeSettings settings)
        {
            m_gdeSettings = settings;
        }
    }

    /// <summary>
    /// Services created in the constructor are never null, but the registered ones read as null
    /// until a component registers them.
    /// </summary>
    public class CyAutoApp : CyAutoFwkBase, ICyAutoApp
    {
        #region Members
        private ICyAutoFwkComponentNps m_compNps;
        private ICyAutoFwkDocMgr m_docMgr;
        private ICyAutoPmPrjMgr m_prjMgr;
        private ICyAutoGdeMgr m_gdeMgr;
        private ICyAutoFwkOutputWindow m_outputWindow;
        private ICyAutoDwrResourceMeter m_resourceMeter;

        private ICyAutoAppSettings m_settings;
        private ICyAutoFwkNoticeWindow m_noticeWindow;
        private DateTime m_start;
        #endregion
        #region Constructors
        public CyAutoApp(WellaTo fwk)
            : base(fwk)
        {
            // The document manager wraps the framework's own document manager, so document lookups
            // go through one shared source.
            m_docMgr = new CyAutoFwkDocMgr(fwk, fwk.DocumentManager);
            m_settings = new CyAutoAppSettings(fwk);
            m_dataTool = new CyAutoDataTool(fwk);
            m_userRegistration = new CyAutoUserRegistration(fwk);
        }
        #endregion
        #region Implementation

        public void CreatorReadyForAutomation()
        {
            // Each call overwrites the recorded start with the current UTC time.
            m_start = DateTime.UtcNow;
        }

        public void Exit()
        {
            // The CyAutoErr returned by SafeCall is discarded here, so a failed close gives the
            // caller no error code.
            SafeCall(() =>
            {
                GetFramework().Form.Close();
                return CyAutoErr.Ok;
            });
        }

        public void Log(string fmt, params object[] args)
        {
            SafeCall(() =>
            {
                // The format string and arguments are passed unchanged to the current message
                // manager, which does the formatting.
                CyApp.CurrentMsgMgr.Write(fmt, args);
                return CyAutoErr.Ok;
            });
        }
        public void RegisterProjectManager(ICyAutoPmPrjMgr prjMgr)
        {
            // The first non-null registration wins and later calls are ignored. Registering null
            // leaves the slot open for a later registration, and the same rule holds for each
            // Register method below.
            if (m_prjMgr == null)
            {
                m_prjMgr = prjMgr;
            }
        }

        public void RegisterGdeManager(ICyAutoGdeMgr gdeMgr)
        {
            if (m_gdeMgr == null)
            {
                m_gdeMgr = gdeMgr;
            }
        }

        public void RegisterOutputWindow(ICyAutoFwkOutputWindow outputWindow)
        {
            if (m_outputWindow == null)
            {
                m_outputWindow = outputWindow;
            }
        }

        public void RegisterResourceMeter(ICyAutoDwrResourceMeter resourceMeter)
        {
            if (m_resourceMeter == null)
            {
                m_resourceMeter = resourceMeter;
            }
        }

        public void RegisterComponentNps(ICyAutoFwkComponentNps compNps)
        {
            if (m_compNps == null)
            {
                m_compNps = compNps;
            }
        }

        public void RegisterNoticeWindow(ICyAutoFwkNoticeWindow noticeWindow)
        {
            if (m_noticeWindow == null)
            {
                m_noticeWindow = noticeWindow;
            }
        }
        #endregion

        private ICyAutoUserRegistration m_userRegistration;
        private ICyAutoDataTool m_dataTool;

        public ICyAutoDataTool DataTool
        {
            get { return m_dataTool; }
        }

        public ICyAutoFwkDocMgr DocumentManager
        {
            get { return m_docMgr; }
        }

        public ICyAutoAppSettings ApplicationSettings
        {
            get { return m_settings; }
        }
        /// <summary>
        /// Returns null until RegisterProjectManager has been called with a non-null manager.
        /// </summary>
        public ICyAutoPmPrjMgr ProjectManager
        {
            get { return m_prjMgr; }
        }


        public ICyAutoFwkComponentNps ComponentNps
        {
            get { return m_compNps; }
        }

        public ICyAutoGdeMgr GdeManager
        {
            get { return m_gdeMgr; }
        }

        public ICyAutoFwkOutputWindow OutputWindow
        {
            get { return m_outputWindow; }
        }

        public ICyAutoDwrResourceMeter ResourceMeter
        {
            get { return m_resourceMeter; }
        }

        public ICyAutoFwkNoticeWindow NoticeWindow
        {
            get { return m_noticeWindow; }
        }

        public ICyAutoUserRegistration UserRegistration
        {
            get { return m_userRegistration; }
        }

        public CyAutoErr SetStatusBarHandler(CyAutoStsBarHandler handler, object clientObj)
        {
            // Unlike Exit and Log, this method returns the SafeCall result to the caller.
            return SafeCall(() =>
            {
                var fwk = GetFramework();
                // The handler and its client object are stored together on the framework's status
                // bar helper. A second call replaces both values.
                fwk.AutoStsBarHelper.Handler = handler;
                fwk.AutoStsBarHelper.ClientObject = clientObj;
                return CyAutoErr.OK;
            });
        }
    }
}
