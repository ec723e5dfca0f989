/*
 * Reads a plugins list file, loads each listed assembly and class from the install's bin folder,
 * and returns a CyPluginDirectory of the plugins whose Init succeeded. Loading runs in stages: the
 * file is parsed into assembly/class pairs, each plugin is created, registered in the app's
 * DataRepository under its Guid string and initialized with the framework, types are then forced
 * to load from the gathered assemblies, and finally PostPluginsLoadedInit runs on each plugin in
 * the directory. Failures are reported through fmk and the message manager, and the loop moves on
 * to the next entry. Load, InitializePlugins and ClosePlugins share the same DataRepository keyed
 * by Guid strings, so a plugin registered by one path can be found by Load.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Forms;
using System.IO;
using System.Xml;
using System.Xml.Schema;
using System.Diagnostics;

using NorleNo.Common.Base;

namespace NorleNo.Framework
{
    /// <summary>
    /// Utility class for finding plugins
    /// </summary>
    public static class CyPlugin
    {
        /// <summary>
        /// Command line flag used to start IAR mode
        /// </summary>
        public const string IAR_CMDLINE_FLAG = "-.iar";

        /// <summary>
        /// Command line flag whose following argument replaces the default plugins file path in
        /// LoadGraphicPlugins.
        /// </summary>
        private const string m_pluginFileFlag = "-f";
        /// <summary>
        /// Target namespace that the plugins file must match for the schema at m_validationPath to
        /// validate it.
        /// </summary>
        private const string m_namespace = "http://galdenia.com/xsd/cyplugins";
        /// <summary>
        /// Resolved once, when the class is first used, as &lt;install&gt;/dtd/cyplugins.xsd, so
        /// CyApp must already have a current app at that point.
        /// </summary>
        private static readonly string m_validationPath = Path.Combine(CyApp.GetCurrentApp().InstallLocation, Path.Combine("dtd", "cyplugins.xsd"));

        /// <summary>
        /// Utility function for loading a plugin
        /// </summary>
        /// <typeparam name="T">Type of the plugin to create, must derive from <see cref="ICyPlugin"/></typeparam>
        /// <returns>Loaded <see cref="ICyPlugin"/></returns>
        public static T Load<T>() where T : class, ICyPlugin, new()
        {
            // Any exception from construction, Init or registration makes this method return null
            // instead of throwing.
            try
            {
                T plugin = new T();
                // Init is called with null rather than a framework, unlike plugins loaded from the
                // plugins file.
                plugin.Init(null);
                string guid = plugin.PluginInfo.Guid.ToString();
                IDictionary<string, object> dataRepository = CyApp.Current.DataRepository;
                object plguinKeyEntity;
                // If a plugin with the same Guid is already registered, that existing instance is
                // returned and the instance just created and initialized is dropped.
                if (dataRepository.TryGetValue(guid, out plguinKeyEntity))
                {
                    return (T) plguinKeyEntity;
                }
                CyApp.GetCurrentApp().DataRepository.Add(guid, plugin);
                return plugin;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Initializes a sequence of <see cref="ICyPlugin"/>
        /// </summary>
        /// <param name="plugins">The plugins to initialize</param>
        public static void InitializePlugins(IEnumerable<ICyPlugin> plugins)
        {
            // Every plugin gets Init and is registered by Guid before any PostPluginsLoadedInit
            // runs, so the second pass can rely on all plugins being registered.
            IDictionary<string, object> dataRepository = CyApp.Current.DataRepository;
            foreach (ICyPlugin plugin in plugins)
            {
                plugin.Init(null);
                dataRepository.Add(plugin.PluginInfo.Guid.ToString(), plugin);
            }
            foreach (ICyPlugin plugin in plugins)
            {
                plugin.PostPluginsLoadedInit();
            }
        }

        /// <summary>
        /// Closes a sequence of <see cref="ICyPlugin"/>
        /// </summary>
        /// <param name="plugins">The plugins to close</param>
        public static void ClosePlugins(IList<ICyPlugin> plugins)
        {
            IDictionary<string,object> dataRepository = CyApp.Current.DataRepository;
            // Walks the list backwards, so plugins close in reverse of their list order.
            for (int index = plugins.Count - 1; index >= 0; --index)
            {
                try
                {
                   // The Guid is removed only after Closed returns, so a plugin whose Closed
                   // throws stays in the DataRepository; the error is reported and the loop goes
                   // on with the next plugin.
                   plugins[index].Closed();
                   dataRepository.Remove(plugins[index].PluginInfo.Guid.ToString());
                }
                catch (Exception e)
                {   
                    fmk.PluginClosedException(
                        CyApp.GetCurrentApp().MessageManager,
                        plugins[index].PluginInfo.Name,
                        plugins[index].PluginInfo.Guid.ToString(),
                        e.Message
                        );
                    CyApp.CurrentMsgMgr.WriteLine(e.ToString());
                }
            }
        }

        /// <summary>
        /// Loads all the graphic plugins
        /// </summary>
        public static CyPluginDirectory LoadGraphicPlugins(WellaTo framework)
        {
            CyApp app = CyApp.GetCurrentApp();
            string confDir = Path.Combine(app.InstallLocation, "conf");
            // GetFileName keeps the extension, so an executable "app.exe" gives "app.exe.plugins"
            // under the conf folder.
            string plguinFileName = Path.GetFileName(app.ExecutableName) + ".plugins";

            // Example: arguments ["-f", "my.plugins"] give index 0 and Count 2 > 1, so
            // "my.plugins" is used; if "-f" is the last argument, the default path is used
            // instead.
            int indexOfPluginFileFlag = app.CommandLineArgs.IndexOf(m_pluginFileFlag);
            string pluginFilename = (indexOfPluginFileFlag != -1) && (app.CommandLineArgs.Count > (indexOfPluginFileFlag + 1)) ? app.CommandLineArgs[indexOfPluginFileFlag + 1] : Path.Combine(confDir, plguinFileName);
            // Timing output is on in debug builds or when plugin-load logging is set, and always
            // off under unit tests.
            bool printTimes = (CyBasic.IsDebugBuild || app.LogPluginLoad) && !app.IsUnitTest;
            CyPluginDirectory directory = LoadPluginsFromFile(pluginFilename, printTimes, framework);
            return directory;
        }

        private static CyPluginDirectory LoadPluginsFromFile(string filename, bool printPluginLoadTimes, WellaTo framework)
        {
            CyPluginDirectory directory;

            // Holds the file names this call has seen; it is created empty here, so the check
            // below compares against that new list.
            List<string> history = new List<string>();
            Stopwatch s = Stopwatch.StartNew();
            CyApp currentApp = CyApp.GetCurrentApp();
            if (history.Contains(filename))
            {
                directory = null;
                fmk.MultipleAttemptsToLoadFromSamePluginFile(currentApp.MessageManager, Application.ProductName, filename);
                return directory;
            }
            history.Add(filename);

            List<CyPair<string, string>> pluginInfo = new List<CyPair<string, string>>();
            try
            {
                // The file is opened read-only and shared for reading, and the reader validates
                // against the schema while the document loads.
                using (FileStream stream = new FileStream(filename, FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    XmlSchemaSet schemas = new XmlSchemaSet();
                    schemas.Add(m_namespace, m_validationPath);
                    XmlReaderSettings s1 = new XmlReaderSettings
                    {
                        ValidationType = ValidationType.Schema,
                        Schemas = schemas
                    };
                    using (XmlReader reader = XmlReader.Create(stream, s1))
                    {
                        XmlDocument doc = new XmlDocument();
                        doc.Load(reader);

                        // Only "plugin" children of a top-level "plugins" element that carry both
                        // "assembly" and "classname" attributes are kept; other nodes are ignored
                        // without a report.
                        foreach (XmlNode node in doc)
                        {
                            if (node.Name.Equals("plugins"))
                            {
                                foreach (XmlNode child in node.ChildNodes)
                                {
                                    if (child.Name.Equals("plugin") && (child.Attributes.GetNamedItem("assembly") != null) && (child.Attributes.GetNamedItem("classname") != null))
                                    {
                                        pluginInfo.Add(new CyPair<string, string>(child.Attributes["assembly"].Value, child.Attributes["classname"].Value));
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // A missing, unreadable or invalid file is reported, and loading goes on with
                // whatever pairs were gathered before the failure.
                fmk.MalformedPluginsFile(
                    currentApp.MessageManager,
                    filename,
                    e.Message,
                    Application.ProductName
                    );
            }

            IDictionary<string, int> pluginLoadTimes = new Dictionary<string, int>();
            // The directory comes back through the out parameter and holds only plugins whose Init
            // succeeded; the returned assemblies include every assembly that loaded, even when
            // creating its plugin failed.
            IEnumerable<Assembly> assemblies = LoadPlugins(pluginInfo, printPluginLoadTimes, pluginLoadTimes, framework, out directory);
            {
                Stopwatch watch = Stopwatch.StartNew();
                CySplashScreen.SetMessage("Loading types...");
                // Runs after every assembly has loaded and before any PostPluginsLoadedInit call.
                NorleNo.Common.Base.CyTypeMapper.ForceTypeLoadFromAssemblies(assemblies);
                watch.Stop();
                if (printPluginLoadTimes)
                {
                    currentApp.MessageManager.WriteLine("ForceTypeLoadFromAssemblies: " + watch.Elapsed);
                }
                watch.Reset();
                watch.Start();
                CySplashScreen.SetMessage("Initializing...");
                CallPostPluginsLoadedInits(directory, printPluginLoadTimes, pluginLoadTimes);
                watch.Stop();
                {
                    if (printPluginLoadTimes)
                    {
                        currentApp.MessageManager.WriteLine("CallPostPluginLoadedInits: " + watch.Elapsed);
                        currentApp.MessageManager.WriteLine("=======================");
                        currentApp.MessageManager.WriteLine("Total plugin load times");
                        currentApp.MessageManager.WriteLine("=======================");
                        // The totals are sorted in ascending order, so the slowest plugin is
                        // printed last.
                        var times = new List<KeyValuePair<string, int>>(pluginLoadTimes);
                        times.Sort((a, b) => a.Value.CompareTo(b.Value));

                        foreach (var pair in times)
                        {
                            currentApp.MessageManager.WriteLine("{0,5}ms : {1}", pair.Value, pair.Key);
                        }
                        // s has run since the start of this method, so FullPluginLoad covers
                        // parsing, loading, type loading and post-load inits.
                        s.Stop();
                        currentApp.MessageManager.WriteLine("FullPluginLoad: " + s.Elapsed);
                    }
                }
            }

            return directory;
        }

        private static IEnumerable<Assembly> LoadPlugins(IEnumerable<CyPair<string, string>> pluginInfo, bool printPluginLoadTimes, IDictionary<string, int> pluginLoadTimes, WellaTo framework, out CyPluginDirectory pluginDirectory)
        {
            pluginDirectory = new CyPluginDirectory();
            List<Assembly> assemblies = new List<Assembly>();

            // Sum in milliseconds of the per-plugin times recorded below; it is printed as the
            // total.
            long fullLoadTime = 0;
            CyApp currentApp = CyApp.GetCurrentApp();
            CyStsMsgMgr messageManager = currentApp.MessageManager;
            if (printPluginLoadTimes)
            {
                currentApp.MessageManager.WriteLine("=================");
                currentApp.MessageManager.WriteLine("Plugin Load Times");
                currentApp.MessageManager.WriteLine("=================");
            }

            if (pluginInfo != null)
            {
                foreach (var pair in pluginInfo)
                {
                    string filename = pair.First;
                    string pluginType = pair.Second;
                    DateTime time = DateTime.UtcNow;
                    CySplashScreen.SetMessage("Loading... " + pluginType);
                    try
                    {
                        // The assembly is loaded by simple name with its code base set to the bin
                        // folder, and the instance is then created from the full bin path of the
                        // listed file.
                        string assembly = Path.GetFileNameWithoutExtension(filename);
                        AssemblyName name = new AssemblyName(assembly);

                        name.CodeBase = Path.Combine(currentApp.InstallLocation, "bin");
                        assemblies.Add(Assembly.Load(name));

                        try
                        {
                            string path = Path.Combine(currentApp.InstallLocation, Path.Combine("bin", filename));
                            System.Runtime.Remoting.ObjectHandle handle = Activator.CreateInstanceFrom(path, pluginType);

                            object o = handle.Unwrap();

                            // An object that is not an ICyPlugin is dropped without a report, but
                            // its time is still recorded.
                            ICyPlugin plugin = o as ICyPlugin;

                            if (plugin != null)
                            {
                                // Registration happens before Init, so a plugin whose Init throws
                                // stays in the DataRepository while being left out of the
                                // directory.
                                currentApp.DataRepository.Add(plugin.PluginInfo.Guid.ToString(), plugin);
                                try
                                {
                                    plugin.Init(framework);
                                }
                                catch (Exception e)
                                {
                                    string message;
                                    string trace;
                                    ProcessException(e, out message, out trace);
                                    fmk.PluginInitExceptionEx(
                                        messageManager,
                                        plugin.PluginInfo.Name,
                                        plugin.PluginInfo.Guid.ToString(),
                                        message,
                                        trace
                                        );
                                    CyApp.CurrentMsgMgr.WriteLine(e.ToString());
                                    // continue skips adding to the directory and also skips the
                                    // timing below, so failed entries get no load time.
                                    continue;
                                }
                                // pvt_Add ignores a plugin whose type or Guid is already in the
                                // directory.
                                pluginDirectory.pvt_Add(plugin);
                            }
                        }
                        catch (Exception e)
                        {
                            string message;
                            string trace;
                            ProcessException(e, out message, out trace);
                            fmk.PluginCreationFailureEx(
                                messageManager,
                                pluginType,
                                message,
                                trace,
                                Application.ProductName
                                );
                            CyApp.CurrentMsgMgr.WriteLine(e.ToString());
                            continue;
                        }
                    }
                    catch (Exception e)
                    {
                        string message;
                        string trace;
                        ProcessException(e, out message, out trace);
                        fmk.AssemblyLoadFailed(
                            messageManager,
                            filename,
                            message
                            );
                        continue;
                    }
                    TimeSpan ts = DateTime.UtcNow - time;
                    long diff = (long)ts.TotalMilliseconds;
                    fullLoadTime += diff;
                    // Times are keyed by the class name from the plugins file; the same name
                    // listed twice has its times added together.
                    if (pluginLoadTimes.ContainsKey(pluginType))
                        pluginLoadTimes[pluginType] += (int)diff;
                    else
                        pluginLoadTimes.Add(pluginType, (int)diff);
                    if (printPluginLoadTimes)
                    {
                        string msg = string.Format("{0,5}ms : Plugin {1}", diff, pluginType);
                        currentApp.MessageManager.WriteLine(msg);
                    }
                }
                // Clears the splash message only when there was a pair list to walk.
                CySplashScreen.SetMessage(string.Empty);
            }
            if (printPluginLoadTimes)
            {
                currentApp.MessageManager.WriteLine("=================");
                currentApp.MessageManager.WriteLine("{0,5}ms : Total", fullLoadTime);
            }
            return assemblies;
        }

        /// <summary>
        /// The message goes into the short report, while ToString gives the full text with type and
        /// stack trace.
        /// </summary>
        private static void ProcessException(Exception e, out string message, out string stackTrace)
        {
            message = e.Message;
            stackTrace = e.ToString();
        }
        
        private static void CallPostPluginsLoadedInits(IEnumerable<ICyPlugin> directory, bool printPluginLoadTimes, IDictionary<string, int> pluginLoadTimes)
        {
            CyApp currentApp = CyApp.GetCurrentApp();
            Stopwatch watch = new Stopwatch();
            if (printPluginLoadTimes)
            {
                currentApp.MessageManager.WriteLine("==========================");
                currentApp.MessageManager.WriteLine("CallPostPluginsLoadedInits");
                currentApp.MessageManager.WriteLine("==========================");
            }
            // Runs in directory order, which is the order in which plugins were successfully
            // added.
            foreach (ICyPlugin plugin in directory)
            {
                // Type.FullName is used as the timing key here, so it merges with the load time
                // from LoadPlugins only when it equals the class name given in the plugins file.
                string pluginTypeName = plugin.PluginInfo.Type.FullName;
                try
                {
                    CySplashScreen.SetMessage("Initializing... " + pluginTypeName);
                    // The watch is reset for each plugin so each time covers only that plugin's
                    // PostPluginsLoadedInit.
                    watch.Reset();
                    watch.Start();
                    plugin.PostPluginsLoadedInit();
                }
                catch (Exception e)
                {
                    string message;
                    string stackTrace;
                    ProcessException(e, out message, out stackTrace);
                    fmk.PluginPostPluginLoadedInitException(
                        CyApp.CurrentMsgMgr,
                        pluginTypeName,
                        plugin.PluginInfo.Guid.ToString(),
                        message,
                        Application.ProductName
                        );
                    CyApp.CurrentMsgMgr.WriteLine(e.ToString());
                }
                finally
                {
                    // The finally block records the elapsed time even when PostPluginsLoadedInit
                    // throws.
                    watch.Stop();
                    long totalMs = watch.ElapsedMilliseconds;
                    if (printPluginLoadTimes)
                    {
                        currentApp.MessageManager.WriteLine("{0,5}ms : {1}", totalMs, pluginTypeName);
                    }
                    if (pluginLoadTimes.ContainsKey(pluginTypeName))
                        pluginLoadTimes[pluginTypeName] += (int)totalMs;
                    else
                        pluginLoadTimes.Add(pluginTypeName, (int)totalMs);
                }
            }
            CySplashScreen.SetMessage(string.Empty);

        }
    }
}
