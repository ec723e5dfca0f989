/*
 * Loads the assemblies that hold component customizers and creates the customizer object by
 * reflection. It has two paths. In the DLL-based path, the component master names a prebuilt
 * library and the customizer type is picked by an attribute. In the source-based path, the
 * project's built assembly is loaded and a class named CyCustomizer is matched by the last segment
 * of its namespace, first case-sensitively and then ignoring case. The plugin instance registered
 * in the app's data repository owns the shared caches: loaded assemblies by path, type maps per
 * assembly, and assembly file per component manager. The static methods reach that instance
 * through GetAppPlugin, so they need it registered first.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;

using NorleNo.Common.Base;
using NorleNo.Common.ProjMgmt.Library;
using NorleNo.Common.ProjMgmt.Model;
using NorleNo.Framework;

namespace NorleNo.Common.ProjMgmt.Customizer
{
    [DebuggerDisplay("ProjectName={ProjectName}, AssemblyName={AssemblyName}")]
    public class CyCustomizerLoader : ICyPlugin
    {
        /// <summary>
        /// Guards m_loadedAssemblies, m_loadedAssembliesCount, m_customizers and
        /// m_ignoreCaseCustomizers, which the static helpers reach through the registered instance.
        /// </summary>
        private readonly object m_lock = new object();

        public CyCustomizerLoader()
        {
            // The info reports this type's assembly version and m_guid, the same guid GetAppPlugin
            // uses as the repository key.
            m_info = new CyPluginInfo(GetType(), m_guid, CyPluginInfo.GetAssemblyVersion(Assembly.GetAssembly(GetType())), CyCustomizerLoader.m_name, "Galdenia Semiconductor", "Loads component customizers.");
        }

        /// <summary>
        /// Returns null when there is no current app, when nothing is stored under m_guid's string,
        /// or when the stored object is not a CyCustomizerLoader.
        /// </summary>
        public static CyCustomizerLoader GetAppPlugin()
        {
            CyApp app = CyApp.GetCurrentApp();
            if (app != null)
            {
                object pluginObj;
                if (app.DataRepository.TryGetValue(m_guid.ToString(), out pluginObj))
                {
                    return pluginObj as CyCustomizerLoader;
                }
            }
            return null;
        }

        #region ICyPlugin Members

        CyPluginInfo ICyPlugin.PluginInfo
        {
            get { return m_info; }
        }

        void ICyPlugin.Init(WellaTo framework)
        {
        }

        void ICyPlugin.PostPluginsLoadedInit()
        {
        }

        CyClosingResult ICyPlugin.Closing()
        {
            return CyClosingResult.CanClose;
        }

        void ICyPlugin.Closed()
        {
            // Setting the count back to 0 makes the next GetLoadedAssemblies call see a mismatch
            // and rebuild the path map.
            lock (m_lock)
            {
                m_loadedAssemblies.Clear();
                m_loadedAssembliesCount = 0;
                m_customizers.Clear();
                m_ignoreCaseCustomizers.Clear();
            }
        }

        #endregion

        /// <summary>
        /// Loads without project settings, so no loaded-assembly lookup or reference loading is
        /// done. A failed load is dropped silently. Calling the ignore-case builder also fills the
        /// case-sensitive map, because that builder reads it first.
        /// </summary>
        internal static void PopulateCustomizerTypes(string assemblyPath)
        {
            var rslt = LoadCustomizerAssembly(assemblyPath);
            if (rslt.IsOk)
            {
                GetCustomizerTypesIgnoreCase(rslt.Value);
            }
        }

        /// <summary>
        /// Only fills the per-assembly cache for this component and attribute. Load and scan errors
        /// are discarded.
        /// </summary>
        internal static void PopulateDllBasedCustomizerTypes(string compName, string assemblyPath, Type attType)
        {
            var rslt = LoadCustomizerAssembly(assemblyPath);
            if (rslt.IsOk)
            {
                GetDllBasedCustomizerTypes(new CyCompName(compName), rslt.Value, attType);
            }
        }

        /// <summary>
        /// Succeeds with a null object when the master names no customizer DLL or the library has
        /// no type under this component's name. It returns an error for a missing file, a failed
        /// load, a failed type scan, or a constructor that throws.
        /// </summary>
        public static CyRsltOrErr<object> GetDllBasedCustomizer(CyComponentMaster mst, Type attributeType)
        {
            object custObj = null;
            var asmPath = mst.GetFileName(CyComponentRepTypeEnums.CUSTOMIZER_DLL);
            if (asmPath != null)
            {
                CyErr err;
                if (!CyFile.Exists(asmPath, out err))
                {
                    // The error returned by CyFile.Exists is replaced with a message that names
                    // the path.
                    err = new CyErr("Unable to find customizer library '{0}'.", asmPath);
                    return new CyRsltOrErr<object>(err);
                }
                var asmRslt = LoadCustomizerAssembly(asmPath);
                if (asmRslt.IsNotOk)
                {
                    return new CyRsltOrErr<object>(asmRslt.Error);
                }
                var assembly = asmRslt.Value;
                if (assembly != null)
                {
                    var compName = new CyCompName(mst.StorageName);
                    var rslt = GetDllBasedCustomizerTypes(compName, assembly, attributeType);
                    if (rslt.IsNotOk)
                    {
                        return new CyRsltOrErr<object>(rslt.Error);
                    }
                    Type custType;
                    // The map is cached per assembly on its first scan, keyed by the component
                    // name passed in then.
                    if (rslt.Value.TryGetValue(compName.ComponentName, out custType))
                    {
                        try
                        {
                            custObj = Activator.CreateInstance(custType);
                        }
                        catch (Exception ex)
                        {
                            return new CyRsltOrErr<object>(new CyErr(ex, "Failed to instantiate customizer {0}: {1}", custType, ex));
                        }
                    }
                }
            }
            return new CyRsltOrErr<object>(custObj);
        }

        // Computing the assembly is relatively expensive so we cache it per project
        public string GetComponentCustomizerAssemblyFile(ICyComponentManager componentMgr)
        {
            string assembly;
            // A manager whose project is open in the current workspace always gets a freshly
            // computed file and has any cached entry evicted. Only managers for other projects are
            // served from the cache.
            if (CyPrjMgr.GetAppPlugin().CurrentWrkspc != null && CyPrjMgr.GetAppPlugin().CurrentWrkspc.AllProjects.Contains(componentMgr.Project))
            {
                assembly = CyCustomizerBuilder.GetCustomizerAssemblyFile(componentMgr);
                m_projectCustomizerCache.Remove(componentMgr);
            }
            else if (!m_projectCustomizerCache.TryGetValue(componentMgr, out assembly))
            {
                assembly = CyCustomizerBuilder.GetCustomizerAssemblyFile(componentMgr);
                m_projectCustomizerCache[componentMgr] = assembly;
            }
            return assembly;
        }

        public void ClearComponentCustomizerAssemblyCache()
        {
            m_projectCustomizerCache.Clear();
        }

        /// <summary>
        /// Any exception from resolving the file, loading it or constructing the customizer becomes
        /// an error naming the manager's display name. Passing the project's settings turns on the
        /// loaded-assembly lookup and the loading of reference assemblies.
        /// </summary>
        public static CyRsltOrErr<object> GetSrcBasedCustomizer(ICyComponentManager componentMgr, string componentName)
        {
            string assembly;
            CyErr loadErr = null;
            try
            {
                assembly = GetAppPlugin().GetComponentCustomizerAssemblyFile(componentMgr);
                var rsltOfAsm = LoadCustomizerAssembly(componentMgr, componentMgr.Project.ReadonlyGlobalSettings, assembly);
                if (rsltOfAsm.IsOk)
                {
                    return FindCustomizerInAssembly(rsltOfAsm.Value, componentName);
                }
                loadErr = rsltOfAsm.Error;
            }
            catch (Exception ex)
            {
                return new CyRsltOrErr<object>(new CyErr(ex, String.Format(CyPrjMgmtResource.UnableToLoadCustomizer, componentMgr.DisplayName)));
            }
            // Reached only when the load failed. The fallback message covers an error result that
            // carries no error.
            return new CyRsltOrErr<object>(loadErr ?? new CyErr(String.Format("Failed to load assembly, '{0}'", assembly)));
        }

        /// <summary>
        /// This overload has no manager or settings, so it skips both the already-loaded lookup and
        /// reference loading and goes straight to LoadFrom.
        /// </summary>
        public static CyRsltOrErr<Assembly> LoadCustomizerAssembly(string assemblyPath)
        {
            return LoadCustomizerAssembly(null, null, assemblyPath);
        }

        static CyRsltOrErr<Assembly> LoadCustomizerAssembly(ICyComponentManager componentMgr, ICyReadonlyGlobalProjectSettings settings, string assemblyPath)
        {
            // The lookup compares paths case-insensitively. A customizer already loaded from the
            // same path is reused without loading its references again.
            if (settings != null)
            {
                var loadedAssembly = GetLoadedAssembly(assemblyPath);
                if (loadedAssembly != null)
                {
                    return new CyRsltOrErr<Assembly>(loadedAssembly);
                }
            }
            try
            {
                if (settings != null)
                {
                    CyErr err;
                    // References are loaded before the customizer so its dependencies are in the
                    // AppDomain when it loads.
                    err = LoadUserReferenceAssemblies(componentMgr, settings);
                    if (err.IsNotOk)
                    {
                        return new CyRsltOrErr<Assembly>(err);
                    }
                }

                var assembly = Assembly.LoadFrom(assemblyPath);
                // LoadFrom can return an assembly with the same identity that was already loaded
                // from another file. Comparing Location detects that case and reports both the
                // name and the path that actually loaded.
                return CyBasic.StringEqual(assembly.Location, assemblyPath) ? new CyRsltOrErr<Assembly>(assembly) 
                    : new CyRsltOrErr<Assembly>(new CyErr(@"Customizer assembly ""{0}"" cannot be loaded because an assembly with the same name (""{1}"") is already loaded: ""{2}"".", assemblyPath, assembly.GetName().Name, assembly.Location));
            }
            catch (ReflectionTypeLoadException ex)
            {
                // The message is the quoted path followed by one line per loader exception
                // message.
                var msg = new StringBuilder();
                msg.AppendFormat(@"""{0}"":", assemblyPath).AppendLine();
                foreach (var loaderEx in ex.LoaderExceptions)
                {
                    msg.AppendLine(loaderEx.Message);
                }
                return new CyRsltOrErr<Assembly>(new CyErr(ex, msg.ToString()));
            }
            catch (Exception ex)
            {
                return new CyRsltOrErr<Assembly>(new CyErr(ex, @"""{0}"": {1}", assemblyPath, ex));
            }
        }

        /// <summary>
        /// Rebuilds the path map only when the AppDomain's assembly count differs from the last
        /// rebuild. For example, at 120 assemblies the map is built and the count saved. Another
        /// call at 120 reuses it, and after a LoadFrom brings it to 121 it is rebuilt.
        /// </summary>
        static Dictionary<string, Assembly> GetLoadedAssemblies()
        {
            var plugin = GetAppPlugin();
            lock (plugin.m_lock)
            {
                var assemblies = AppDomain.CurrentDomain.GetAssemblies();
                if (plugin.m_loadedAssembliesCount != assemblies.Length)
                {
                    plugin.m_loadedAssembliesCount = assemblies.Length;
                    plugin.m_loadedAssemblies.Clear();

                    // Dynamic assemblies are skipped. Any exception while reading Location is
                    // swallowed, and the first assembly seen for a path wins.
                    foreach (var assembly in assemblies.Where(x => !x.IsDynamic))
                    {
                        try
                        {
                            var assemblyPath = assembly.Location;
                            if (!plugin.m_loadedAssemblies.ContainsKey(assemblyPath))
                            {
                                plugin.m_loadedAssemblies.Add(assemblyPath, assembly);
                            }
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
                // Returns a case-insensitive copy so callers read it after the lock is released.
                return new Dictionary<string, Assembly>(plugin.m_loadedAssemblies, StringComparer.OrdinalIgnoreCase);
            }
        }

        static Assembly GetLoadedAssembly(string assemblyPath)
        {
            var assemblies = GetLoadedAssemblies();
            Assembly assembly;
            if (!assemblies.TryGetValue(assemblyPath, out assembly))
            {
                assembly = null;
            }
            return assembly;
        }

        /// <summary>
        /// Returns the first load error and stops there. It returns Ok when every reference loads
        /// or there are none. The nested call uses the settings-less overload, so a reference's own
        /// references are not loaded here.
        /// </summary>
        static CyErr LoadUserReferenceAssemblies(ICyComponentManager componentMgr, ICyReadonlyGlobalProjectSettings settings)
        {
            var rslt = CyErr.Ok;
            IEnumerable<string> assemblyReferences;
            CyCustomizerBuilder.GetAssemblyReferenceOptions(componentMgr, settings, out assemblyReferences);
            foreach (var assemblyReference in assemblyReferences)
            {
                if (!IsNorleNoAssembly(assemblyReference))
                {
                    var rsltOfAsm = LoadCustomizerAssembly(assemblyReference);
                    if (rsltOfAsm.IsNotOk)
                    {
                        rslt = rsltOfAsm.Error;
                        break;
                    }
                }
            }
            return rslt;
        }

        static bool IsNorleNoAssembly(string assembly)
        {
            // A reference counts as shipped with the application when its directory starts with
            // the install location, compared case-insensitively. Such references are not loaded.
            var dir = Path.GetDirectoryName(assembly);
            var app = CyApp.GetCurrentApp();
            return dir.StartsWith(app.InstallLocation, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Scans an assembly once and caches the result. Every type carrying the attribute is
        /// stored under the one component-name key, so a second match means more than one
        /// customizer and fails. Error results are not cached, so a later call scans again.
        /// </summary>
        static CyRsltOrErr<Dictionary<string, Type>> GetDllBasedCustomizerTypes(CyCompName compName, Assembly assembly, Type attributeType)
        {
            Dictionary<string, Type> customizers;
            var plugin = GetAppPlugin();
            lock (plugin.m_lock)
            {
                if (!plugin.m_customizers.TryGetValue(assembly, out customizers))
                {
                    Type[] types;
                    try
                    {
                        types = assembly.GetTypes();
                    }
                    catch (ReflectionTypeLoadException ex)
                    {
                        // The full exception goes only to the log. The caller gets a message
                        // advising a re-import of the component.
                        var errMsg = string.Format("Error in customizer for component '{0}'. The pre-built dll file in the imported version of this component is out of date. The component may be re-imported from the 'Components' tab in the Workspace Explorer.", compName.ComponentName);
                        CyApp.CurrentLogFileMsgMgr.WriteLine(errMsg + " " + ex.ToString());
                        return new CyRsltOrErr<Dictionary<string, Type>>(new CyErr(errMsg));
                    }
                    customizers = new Dictionary<string, Type>();
                    foreach (var t in types)
                    {
                        if (Attribute.IsDefined(t, attributeType))
                        {
                            if (customizers.ContainsKey(compName.ComponentName))
                            {
                                var err = new CyErr("Too many customizers with attribute '{0}' found in library.", attributeType.Name);
                                return new CyRsltOrErr<Dictionary<string, Type>>(err);
                            }

                            // GetConstructors returns public instance constructors only, so a
                            // private parameterless constructor does not count.
                            var constructors = t.GetConstructors();
                            var hasDefaultConstructor = false;
                            foreach (var c in constructors)
                            {
                                if (c.GetParameters().Length == 0)
                                {
                                    hasDefaultConstructor = true;
                                    break;
                                }
                            }
                            if (!hasDefaultConstructor)
                            {
                                var err = new CyErr("Malformed or illegal customizer in class '{0}'.  Missing public default constructor.", t.Name);
                                return new CyRsltOrErr<Dictionary<string, Type>>(err);
                            }
                            customizers[compName.ComponentName] = t;
                        }
                    }
                    plugin.m_customizers[assembly] = customizers;
                }
            }
            return new CyRsltOrErr<Dictionary<string, Type>>(customizers);
        }

        /// <summary>
        /// Keys each CyCustomizer class by the text after the last '.' of its namespace. For
        /// namespace "Lib.Comps.MyComp", LastIndexOf gives the last dot and Substring yields
        /// "MyComp". With no dot, LastIndexOf returns -1, so the whole namespace is used. The first
        /// type found per key wins. GetTypes exceptions are not caught here and propagate to the
        /// caller.
        /// </summary>
        static Dictionary<string, Type> GetSrcBasedCustomizerTypes(Assembly assembly)
        {
            Dictionary<string, Type> customizers;
            var plugin = GetAppPlugin();
            lock (plugin.m_lock)
            {
                if (!plugin.m_customizers.TryGetValue(assembly, out customizers))
                {
                    var types = assembly.GetTypes();
                    customizers = new Dictionary<string, Type>();
                    foreach (var t in types)
                    {
                        if (t.Name == CUSTOMIZER_CLASS_NAME && t.Namespace != null)
                        {
                            var idx = t.Namespace.LastIndexOf('.');
                            var compName = t.Namespace.Substring(idx + 1);
                            if (!customizers.ContainsKey(compName))
                            {
                                customizers[compName] = t;
                            }
                        }
                    }
                    plugin.m_customizers[assembly] = customizers;
                }
            }
            return customizers;
        }

        static Dictionary<string, Type> GetCustomizerTypesIgnoreCase(Assembly assembly)
        {
            Dictionary<string, Type> customizers;
            var plugin = GetAppPlugin();
            // The nested call to GetSrcBasedCustomizerTypes locks the same object again on the
            // same thread, which Monitor allows.
            lock (plugin.m_lock)
            {
                if (!plugin.m_ignoreCaseCustomizers.TryGetValue(assembly, out customizers))
                {
                    customizers = new Dictionary<string, Type>(StringComparer.OrdinalIgnoreCase);
                    var typesCs = GetSrcBasedCustomizerTypes(assembly);
                    foreach (var kvp in typesCs)
                    {
                        // When keys differ only by case, such as "MyComp" and "mycomp", the first
                        // from the case-sensitive map is kept.
                        if (!customizers.ContainsKey(kvp.Key))
                        {
                            customizers[kvp.Key] = kvp.Value;
                        }
                    }
                    plugin.m_ignoreCaseCustomizers[assembly] = customizers;
                }
            }
            return customizers;
        }

        /// <summary>
        /// An exact-case match is tried before the case-insensitive map. Constructor exceptions are
        /// not caught here; GetSrcBasedCustomizer catches them.
        /// </summary>
        static CyRsltOrErr<object> FindCustomizerInAssembly(Assembly assembly, string componentName)
        {
            var custTypesCs = GetSrcBasedCustomizerTypes(assembly);
            Type custType;
            if (custTypesCs.TryGetValue(componentName, out custType))
            {
                var custObj = Activator.CreateInstance(custType);
                return new CyRsltOrErr<object>(custObj);
            }
            else
            {
                var custTypes = GetCustomizerTypesIgnoreCase(assembly);
                if (custTypes.TryGetValue(componentName, out custType))
                {
                    var custObj = Activator.CreateInstance(custType);
                    return new CyRsltOrErr<object>(custObj);
                }
                else
                {
                    return new CyRsltOrErr<object>(new CyErr("Customizer for {0} not found in {1}. Check that the namespace name matches the component name and that it contains a class with the name CyCustomizer.", componentName, assembly.FullName));
                }
            }
        }

        /// <summary>
        /// Identifies the plugin and is the key the instance is stored under in the app's data
        /// repository.
        /// </summary>
        private static readonly Guid m_guid = new Guid("{465354E1-26CB-470a-9D31-77F1C2A7DB19}");
        private const string CUSTOMIZER_CLASS_NAME = "CyCustomizer";
        private const string m_name = "Customizer Loader";
        /// <summary>
        /// Holds the AppDomain assembly count at the last rebuild of m_loadedAssemblies. It is 0
        /// before the first rebuild and after Closed.
        /// </summary>
        private int m_loadedAssembliesCount;
        private readonly CyPluginInfo m_info;
        /// <summary>
        /// Maps assembly file path to loaded assembly, with case-insensitive keys.
        /// </summary>
        private Dictionary<string, Assembly> m_loadedAssemblies = new Dictionary<string, Assembly>(StringComparer.OrdinalIgnoreCase);
        /// <summary>
        /// Maps a component manager to its computed customizer assembly file. It is only used for
        /// projects outside the current workspace.
        /// </summary>
        private Dictionary<ICyComponentManager, string> m_projectCustomizerCache = new Dictionary<ICyComponentManager, string>();
        /// <summary>
        /// Per-assembly map of component name to customizer type. Both the DLL-based and the
        /// source-based scans fill it.
        /// </summary>
        private Dictionary<Assembly, Dictionary<string, Type>> m_customizers = new Dictionary<Assembly, Dictionary<string, Type>>();
        /// <summary>
        /// Per-assembly case-insensitive copy of the source-based map, used when an exact-case
        /// lookup fails.
        /// </summary>
        private Dictionary<Assembly, Dictionary<string, Type>> m_ignoreCaseCustomizers = new Dictionary<Assembly, Dictionary<string, Type>>();
    }
}
