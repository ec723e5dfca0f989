using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;

namespace NorleNo.Common.Base
{
    /// <summary>
    /// The running application: its install layout, command line, message managers, shared
    /// services (refresh manager, path utility, log manager, data repository) and the UI thread
    /// that graphical work is marshalled to. The start creates exactly one; every part reaches it
    /// through GetCurrentApp() or Current.
    /// </summary>
    public class CyApp : ISynchronizeInvoke
    {
        private static CyApp s_current;

        private readonly List<string> m_args;
        private readonly bool m_isGraphical;
        private readonly Control m_marshaller;
        private readonly CyStsMsgMgr m_msgMgr;
        private readonly CyStsMsgMgr m_logFileMsgMgr;
        private readonly CyRfrMgr m_rfrMgr = new CyRfrMgr();
        private readonly CyPathUtil m_pathUtil;
        private readonly CyLogMgr m_logMgr = new CyLogMgr();
        private readonly CyDataRepository m_dataRepository = new CyDataRepository();
        private readonly string m_installLocation;
        private readonly string m_executableName;

        /// <summary>
        /// Creates the application and makes it the current one. A graphical application
        /// marshals to the thread it is created on, which must be the UI thread.
        /// </summary>
        /// <param name="args">the command line</param>
        /// <param name="isGraphical">whether there is a user interface</param>
        public CyApp(string[] args, bool isGraphical)
        {
            m_args = new List<string>(args ?? new string[0]);
            m_isGraphical = isGraphical;

            Assembly exe = typeof(CyApp).Assembly;
            string exePath = exe.Location;
            m_executableName = Path.GetFileName(exePath);
            string binDir = Path.GetDirectoryName(exePath);
            m_installLocation = Path.GetDirectoryName(binDir) ?? binDir;

            m_msgMgr = new CyStsMsgMgr(CyStsMsgLevel.LEVEL_9, CyStsMsgType.ALL);
            m_logFileMsgMgr = new CyStsMsgMgr(CyStsMsgLevel.LEVEL_9, CyStsMsgType.ALL);
            if (isGraphical)
            {
                m_msgMgr.SetAttendedDisplay(new CyStsMsgDispGui());
            }
            else
            {
                m_msgMgr.AddUnattenedDisplay(new CyStsMsgDispCon());
            }
            m_pathUtil = new CyPathUtil(m_installLocation);

            if (isGraphical)
            {
                m_marshaller = new Control();
                m_marshaller.CreateControl();
                IntPtr handle = m_marshaller.Handle;
                ZalroVio.SuppressUnused(handle);
            }

            s_current = this;
        }

        #region the current application
        public static CyApp GetCurrentApp()
        {
            return s_current;
        }

        public static CyApp Current
        {
            get { return s_current; }
        }

        public static CyStsMsgMgr CurrentMsgMgr
        {
            get { return s_current == null ? null : s_current.MessageManager; }
        }

        public static CyStsMsgMgr CurrentLogFileMsgMgr
        {
            get { return s_current == null ? null : s_current.LogFileMsgMgr; }
        }
        #endregion

        #region services
        /// <summary>
        /// Messages for the user (output window, notices, message boxes).
        /// </summary>
        public CyStsMsgMgr MessageManager { get { return m_msgMgr; } }

        /// <summary>
        /// Messages only meant for the log.
        /// </summary>
        public CyStsMsgMgr LogFileMsgMgr { get { return m_logFileMsgMgr; } }

        public CyRfrMgr RfrMgr { get { return m_rfrMgr; } }
        public CyPathUtil PathUtil { get { return m_pathUtil; } }
        public CyLogMgr LogMgr { get { return m_logMgr; } }

        /// <summary>
        /// Objects shared by the parts under a key (plugins, caches, shared menus).
        /// </summary>
        public CyDataRepository DataRepository { get { return m_dataRepository; } }

        /// <summary>
        /// The object stored under key, first storing the one create makes when there is none.
        /// </summary>
        public T GetFromDataRepository<T>(string key, Func<T> create)
        {
            lock (m_dataRepository)
            {
                object o;
                if (!m_dataRepository.TryGetValue(key, out o))
                {
                    o = create();
                    m_dataRepository[key] = o;
                }
                return (T)o;
            }
        }

        /// <summary>
        /// The macro that stands for the install location.
        /// </summary>
        public CyMacro RootMacro
        {
            get { return new CyMacro(CyMacro.ROOT_MACRO_NAME, InstallLocation); }
        }

        /// <summary>
        /// The main window, set by the start once the framework has made it.
        /// </summary>
        public Form AppForm { get; set; }

        /// <summary>
        /// Raised once when the application shuts down.
        /// </summary>
        public event EventHandler AppExit;

        /// <summary>
        /// Raises AppExit; the start calls it when the main loop ends.
        /// </summary>
        public void OnAppExit()
        {
            CyBasic.RaiseEvent(AppExit, this, EventArgs.Empty);
        }
        #endregion

        #region install and command line
        /// <summary>
        /// The folder that holds bin/ (the parent of the executable's folder).
        /// </summary>
        public string InstallLocation { get { return m_installLocation; } }

        public string ExecutableName { get { return m_executableName; } }

        /// <summary>
        /// The log file of this run, in the user's application data folder.
        /// </summary>
        public string LogPath
        {
            get { return Path.Combine(Path.Combine(AppDataPath, "logs"), Path.GetFileNameWithoutExtension(m_executableName) + ".log"); }
        }

        public bool IsGraphical { get { return m_isGraphical; } }

        /// <summary>
        /// Whether the code runs under a test runner rather than from the program's own start.
        /// </summary>
        public bool IsUnitTest
        {
            get { return Assembly.GetEntryAssembly() != typeof(CyApp).Assembly; }
        }

        public IList<string> CommandLineArgs { get { return m_args; } }

        public bool ContainsCommandLineArg(string arg)
        {
            return m_args.Exists(a => string.Equals(a, arg, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// A feature switch is on when its name is given on the command line as "-.NAME".
        /// </summary>
        public bool IsFeatureCfgSet(CyAppFeatureCfg feature)
        {
            return ContainsCommandLineArg("-." + feature);
        }

        public bool PerformanceLoggingEnabled { get { return ContainsCommandLineArg("-.perflog"); } }
        public bool LogPluginLoad { get { return ContainsCommandLineArg("-.logpluginload"); } }

        /// <summary>
        /// Whether settings must not be written (a run for automation or tests).
        /// </summary>
        public bool AppSettingsReadOnly { get { return ContainsCommandLineArg("-.readonlysettings"); } }

        public bool IsNightlyBuild { get { return false; } }
        public static bool IsDeveloperBuild { get { return false; } }
        #endregion

        #region product and version
        public string ProductName { get { return CyProductInfo.PRIVONO_CREATOR_PRODUCT_NAME; } }
        public string AppProductName { get { return ProductName; } }

        public Version AppVersion
        {
            get { return typeof(CyApp).Assembly.GetName().Version; }
        }

        /// <summary>
        /// The version as shown to people (the informational version of the executable).
        /// </summary>
        public string AppVersionText
        {
            get { return CyBasic.GetAssemblyInformationalVersion(typeof(CyApp).Assembly); }
        }

        /// <summary>
        /// The informational version read as a version number.
        /// </summary>
        public static Version AssemblyInformationalVersionClass
        {
            get
            {
                Assembly a = typeof(CyApp).Assembly;
                Version v;
                string text = CyBasic.GetAssemblyInformationalVersion(a).Trim().Split(' ')[0];
                return Version.TryParse(text, out v) ? v : a.GetName().Version;
            }
        }

        /// <summary>
        /// The text of the main window title.
        /// </summary>
        public string AppText
        {
            get { return string.Format("{0} {1}.{2}", ProductName, AppVersion.Major, AppVersion.Minor); }
        }

        public string AppMarketingProductNameWithVersion
        {
            get { return AppText; }
        }

        /// <summary>
        /// The key the product is registered under.
        /// </summary>
        public static Guid UserRegistrationID
        {
            get { return new Guid("C2A7E3F4-5B61-4E0B-9D7A-3F8E1C6B2D40"); }
        }

        /// <summary>
        /// How much usage data the user agreed to send (0: none).
        /// </summary>
        public static int ReportingLevel
        {
            get { return LanmeFen.CyRegistration.GetReportingLevel(UserRegistrationID); }
        }

        /// <summary>
        /// The registry key under which the update manager keeps its client products.
        /// </summary>
        public const string LiveUpdateClientsRegPath = @"SOFTWARE\NorleNo\UpdateManager\Clients";

        /// <summary>
        /// The update manager executable in the install.
        /// </summary>
        public static CyErr GetLiveUpdateExePath(out string path)
        {
            path = null;
            if (s_current == null)
            {
                return new CyErr("The application is not running.");
            }
            string candidate = Path.Combine(Path.Combine(s_current.InstallLocation, "bin"), "update_manager.exe");
            if (!File.Exists(candidate))
            {
                return new CyErr("The update manager is not installed: {0}", candidate);
            }
            path = candidate;
            return CyErr.Ok;
        }

        /// <summary>
        /// When the product was installed (the time its executable was written).
        /// </summary>
        public static CyRsltOrErr<DateTime> GetInstalledTime()
        {
            try
            {
                string exe = typeof(CyApp).Assembly.Location;
                return new CyRsltOrErr<DateTime>(File.GetCreationTimeUtc(exe));
            }
            catch (Exception e)
            {
                return new CyRsltOrErr<DateTime>(new CyErr(e));
            }
        }
        #endregion

        #region user folders
        /// <summary>
        /// The folder for this user's settings, caches and logs.
        /// </summary>
        public static string AppDataPath
        {
            get
            {
                Version v = typeof(CyApp).Assembly.GetName().Version;
                return Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                    "NorleNo"), string.Format("{0}.{1}", v.Major, v.Minor));
            }
        }

        /// <summary>
        /// Where new workspaces go unless the user picks another place.
        /// </summary>
        public static string DefaultUserDataPath
        {
            get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), CyProductInfo.PRIVONO_CREATOR_PRODUCT_NAME); }
        }
        #endregion

        #region settings
        private static readonly Dictionary<Type, ApplicationSettingsBase> s_settings = new Dictionary<Type, ApplicationSettingsBase>();

        /// <summary>
        /// The one settings object of type T, created on first use.
        /// </summary>
        public static T AquireSettings<T>() where T : ApplicationSettingsBase, new()
        {
            lock (s_settings)
            {
                ApplicationSettingsBase s;
                if (!s_settings.TryGetValue(typeof(T), out s))
                {
                    s = new T();
                    s_settings[typeof(T)] = s;
                }
                return (T)s;
            }
        }
        #endregion

        #region UI thread
        /// <summary>
        /// True on any thread but the UI thread of a graphical application.
        /// </summary>
        public bool InvokeRequired
        {
            get { return m_marshaller != null && m_marshaller.InvokeRequired; }
        }

        public IAsyncResult BeginInvoke(Delegate method, params object[] args)
        {
            if (m_marshaller != null)
            {
                return m_marshaller.BeginInvoke(method, args);
            }
            return new CyCompletedResult(method.DynamicInvoke(args));
        }

        public object EndInvoke(IAsyncResult result)
        {
            CyCompletedResult done = result as CyCompletedResult;
            return done != null ? done.AsyncState : m_marshaller.EndInvoke(result);
        }

        public object Invoke(Delegate method, params object[] args)
        {
            return m_marshaller != null ? m_marshaller.Invoke(method, args) : method.DynamicInvoke(args);
        }

        /// <summary>
        /// The result of a call that ran at once (no UI thread to marshal to).
        /// </summary>
        private sealed class CyCompletedResult : IAsyncResult
        {
            public CyCompletedResult(object result) { AsyncState = result; }
            public object AsyncState { get; private set; }
            public WaitHandle AsyncWaitHandle { get { return new ManualResetEvent(true); } }
            public bool CompletedSynchronously { get { return true; } }
            public bool IsCompleted { get { return true; } }
        }
        #endregion

        #region help
        public static CyHelpProvider CreateHelpProvider(Control control, string topic)
        {
            return CreateHelpProvider(control, topic, null);
        }

        /// <summary>
        /// Help for a control: F1 on the control raises handler (which usually shows the topic).
        /// </summary>
        public static CyHelpProvider CreateHelpProvider(Control control, string topic, HelpEventHandler handler)
        {
            return new CyHelpProvider(control, topic, handler);
        }

        /// <summary>
        /// Shows topics of the product help file for one control.
        /// </summary>
        public sealed class CyHelpProvider : IDisposable
        {
            private Control m_control;
            private HelpEventHandler m_handler;
            private string m_topic;

            internal CyHelpProvider(Control control, string topic, HelpEventHandler handler)
            {
                m_control = control;
                m_topic = topic;
                m_handler = handler;
                if (m_control != null && m_handler != null)
                {
                    m_control.HelpRequested += m_handler;
                }
            }

            public void ChangeHelpTopic(string topic)
            {
                m_topic = topic;
            }

            public bool ShowHelp()
            {
                return ShowHelp(m_control, m_topic);
            }

            public static bool ShowHelp(string topic)
            {
                return ShowHelp(null, topic);
            }

            /// <summary>
            /// Opens the topic in documentation/help/privono_creator.chm of the install; false when
            /// the help file is not there.
            /// </summary>
            private static bool ShowHelp(Control parent, string topic)
            {
                CyApp app = GetCurrentApp();
                if (app == null)
                {
                    return false;
                }
                string helpFile = Path.Combine(app.InstallLocation, Path.Combine("documentation", Path.Combine("help", "privono_creator.chm")));
                if (!File.Exists(helpFile))
                {
                    return false;
                }
                if (string.IsNullOrEmpty(topic))
                {
                    Help.ShowHelp(parent, helpFile);
                }
                else
                {
                    Help.ShowHelp(parent, helpFile, HelpNavigator.Topic, topic);
                }
                return true;
            }

            public void Dispose()
            {
                if (m_control != null && m_handler != null)
                {
                    m_control.HelpRequested -= m_handler;
                }
                m_control = null;
                m_handler = null;
            }
        }
        #endregion
    }

    /// <summary>
    /// Objects shared by the parts, by key.
    /// </summary>
    public class CyDataRepository : Dictionary<string, object>
    {
    }

    /// <summary>
    /// A named value written "$(Name)" in paths and command lines.
    /// </summary>
    public class CyMacro
    {
        /// <summary>
        /// The macro for the install location.
        /// </summary>
        public const string ROOT_MACRO_NAME = "CyRoot";

        public CyMacro(string name, string value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; private set; }
        public string Value { get; private set; }

        public static string GetMacroName(string name)
        {
            return "$(" + name + ")";
        }

        public static string ReplaceMacros(IEnumerable<CyMacro> macros, string text)
        {
            foreach (CyMacro m in macros)
            {
                text = text.Replace(GetMacroName(m.Name), m.Value);
            }
            return text;
        }

        public static string ReplaceMacros(IEnumerable<KeyValuePair<string, string>> macros, string text)
        {
            foreach (KeyValuePair<string, string> m in macros)
            {
                text = text.Replace(GetMacroName(m.Key), m.Value);
            }
            return text;
        }
    }
}
