/*
 * Wraps a toolchain as a framework plug-in and registers it with the toolchain manager on Init.
 * For a generic toolchain, Init first scans a folder under the install location for DLLs, loads
 * each one, creates and initialises every type in it that implements ICyPlugin, and keeps those
 * version-specific plug-ins so that PostPluginsLoadedInit and Closed can forward to them.
 * Non-generic toolchains have no such list and skip all forwarding. Loading also hooks an
 * assembly-resolve handler that answers requests with an assembly already loaded in the domain,
 * and Closed removes it.
 */
using System;
using System.Reflection;
using System.Collections.Generic;
using System.IO;

using NorleNo.Framework;
using NorleNo.Common.Base;
using NorleNo.Common.ProjMgmt.Toolchains;

namespace NorleNo.Common.ProjMgmt.Toolchains
{
    public class CyToolChainPlugin : ICyPlugin
    {
        /// <summary>
        /// Null unless the toolchain is generic; every use is behind an IsGeneric check.
        /// </summary>
        private readonly List<ICyPlugin> m_versionSpecificToolchainPluginList;
        private readonly string VersionSpecificPluginRelativePath;

        // WARNING: Do not expose, all toolchain editor should be done via load/store
        // Giving direct access to this will hinder the editor.
        internal readonly ICyToolChain ToolChain;

        protected CyToolChainPlugin(Guid guid, string relToolchainLoc, ICyToolChain toolchain)
        {
            ToolChain = toolchain;
            VersionSpecificPluginRelativePath = relToolchainLoc;
            m_versionSpecificToolchainPluginList = toolchain.IsGeneric ? new List<ICyPlugin>() : null;
            // The plug-in version comes from the assembly of the concrete subclass, found through
            // GetType, and the name and description come from the toolchain.
            PluginInfo = new CyPluginInfo(GetType(), guid, 
                CyPluginInfo.GetAssemblyVersion(Assembly.GetAssembly(GetType())), toolchain.Name, "Galdenia Semiconductor", toolchain.Description);
        }


        #region ICyPlugin Members

        public CyPluginInfo PluginInfo { get; private set; }
        
        public virtual void Init(WellaTo framework)
        {
            // Version-specific plug-ins are loaded and initialised before this plug-in registers
            // itself with the manager.
            if (ToolChain.IsGeneric)
            {
                LoadSpecificTools(framework);
            }
            CyToolchainMgr mgr = CyToolchainMgr.GetAppPlugin();
            mgr.AddToolchain(this);
        }



        public virtual void PostPluginsLoadedInit()
        {
            if (ToolChain.IsGeneric)
            {
                // Each plug-in is called on its own, so one throwing does not skip the later ones.
                foreach (ICyPlugin plugin in m_versionSpecificToolchainPluginList)
                {
                    try
                    {
                        plugin.PostPluginsLoadedInit();
                    }
                    catch (System.Exception ex)
                    {
                        System.Diagnostics.Trace.TraceError(ex.ToString());
                    }
                }
            }
        }


        /// <summary>
        /// Upon closing, the Framework will request to unload any active plugins.
        /// This function is called when the plugin must shutdown.
        /// </summary>
        public virtual CyClosingResult Closing()
        {
            return CyClosingResult.OK_TO_CLOSE;
        }


        public virtual void Closed()
        {
            if (ToolChain.IsGeneric)
            {
                try
                {
                    foreach (ICyPlugin plugin in m_versionSpecificToolchainPluginList)
                    {
                        try
                        {
                            plugin.Closed();
                        }
                        catch (System.Exception ex)
                        {
                            System.Diagnostics.Trace.TraceError(ex.ToString());
                        }
                    }
                }
                finally
                {
                    // The list is emptied even if the iteration itself throws, so a later Closed
                    // call forwards to nothing.
                    m_versionSpecificToolchainPluginList.Clear();
                }
            }
            // Handler is attached at most once, so removing it once detaches it.
            AppDomain.CurrentDomain.AssemblyResolve -= CurrentDomain_AssemblyResolve;
        }

        #endregion

        private void LoadSpecificTools(WellaTo framework)
        {
            string toolDir = GetToolDllDir(VersionSpecificPluginRelativePath);
            // A null or empty directory from path resolution skips loading altogether.
            if (ToolChain.IsGeneric && !string.IsNullOrEmpty(toolDir))
            {
                string[] fileList;
                CyDirectory.GetFiles(toolDir, out fileList);
                foreach (string file in fileList)
                {
                    // Only files whose extension compares equal to .dll through
                    // CyBasic.StringEqual are tried.
                    if (CyBasic.StringEqual(".dll", Path.GetExtension(file)))
                    {
                        List<ICyPlugin> pluginList = LoadExternalToolchainPlugin(file, framework);
                        if (pluginList.Count > 0)
                        {
                            m_versionSpecificToolchainPluginList.AddRange(pluginList);
                        }
                    }
                }
            }
        }

        private static string GetToolDllDir(string relativePath)
        {
            CyErr err;
            CyApp app = CyApp.Current;
            // Resolves the relative folder against the install location.
            string toolDir = app.PathUtil.CreateCanonical(relativePath, app.InstallLocation, out err);
            return toolDir;
        }

        protected List<ICyPlugin> LoadExternalToolchainPlugin(string file, WellaTo framework)
        {
            List<ICyPlugin> list = new List<ICyPlugin>();
            try
            {
                // Loading by name with CodeBase set to the file loads that DLL under its full
                // assembly identity.
                AssemblyName aName = new AssemblyName(AssemblyName.GetAssemblyName(file).FullName);
                aName.CodeBase = file;

                Assembly loadedAssemlby = Assembly.Load(aName);

                Type[] myTypes = loadedAssemlby.GetTypes();
                foreach (Type t in myTypes)
                {
                    Type[] interfaces = t.GetInterfaces();
                    foreach (Type iFace in interfaces)
                    {
                        // A type is created when ICyPlugin turns up among its interfaces, and it
                        // is initialised with the framework before it is added to the list.
                        if (iFace == typeof(ICyPlugin))
                        {
                            // comes with a free exception handler, don't catch!
                            object pluginObject = Activator.CreateInstance(t);
                            ICyPlugin plugin = pluginObject as ICyPlugin;
                            plugin.Init(framework);
                            list.Add(plugin);
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            // Any failure in loading, type scanning, creation or Init ends the scan of this file
            // and returns the plug-ins added so far; removing the handler before adding it keeps
            // at most one subscription across files.
            AppDomain.CurrentDomain.AssemblyResolve -= CurrentDomain_AssemblyResolve;
            AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler (CurrentDomain_AssemblyResolve);
            return list;
        }


        /// <summary>
        /// Answers a resolve request with an already loaded assembly whose full name matches the
        /// requested one, or with null so that normal resolution failure follows.
        /// </summary>
        private static Assembly CurrentDomain_AssemblyResolve(object sender, ResolveEventArgs args)
        {
            Assembly[] loadedAssemblies = AppDomain.CurrentDomain.GetAssemblies();
            foreach (Assembly assembly in loadedAssemblies)
            {
                if (CyBasic.StringEqual(args.Name, assembly.FullName))
                {
                    return assembly;
                }
            }
            return null;
        }
    }
}
