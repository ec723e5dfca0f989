using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.IO;
using System.Security;
using System.Security.Policy;
using System.Security.Permissions;
using System.Reflection;


namespace NorleNo.JalneMex
{
    /// <summary>
    /// Helper class that allows the launching of PrivoNo creator with an automation plugin DLL.
    /// </summary>
    static public class CyAutoLauncher
    {
        /// <summary>
        /// Environment Variable for devlopers to bypass privono_creator.exe.
        /// </summary>
        public const string AUTOMATION_OVERRIDE_EXE_PATH = "AUTOMATION_OVERRIDE_EXE_PATH";
        
        //Bug # 3537. Changed the name of the privono_creator.exe to a shorter length.
        // The program this build makes is NorleNo.exe.
        private const string PRIVONO_CREATOR_EXE = "NorleNo.exe";

        /// <summary>
        /// Environment Variable for persisting shared-data between AppDomains since we do not have access to the object that was
        /// created and used to call this API before.
        /// </summary>
        public const string AUTOMATION_SHARED_DATA = "AUTOMATION_SHARED_DATA";

        /// <summary>
        /// Internal string to identify whether or not this plug-in is being launched for automation or not.
        /// </summary>
        private const string AUTOMATION_OPT = "-.automator";

        /// <summary>
        /// Internal Helper class.
        /// </summary>
        private class _Helper
        {
            /// <summary>
            /// The path to the automation DLL.
            /// </summary>
            public string m_autoAssemblyPath;
            /// <summary>
            /// The name of the plug-in type.
            /// </summary>
            public string m_autoPluginTypeName;
            /// <summary>
            /// The user objects that must be shared between the main and the automated appdomains.
            /// </summary>
            public object m_sharedData;
            /// <summary>
            /// Any commandline params.
            /// </summary>
            public string[] m_cmdLineArgs;
            /// <summary>
            /// The path to the creator executable chosen when the launch was requested.
            /// </summary>
            public string m_creatorExePath;
            /// <summary>
            /// Constructor.
            /// </summary>
            /// <param name="autoAssemblyPath">Path to the auto DLL being passed from LaunchCreator.</param>
            /// <param name="autoPluginTypeName">The plug-in type, a string supplied by Launchcreator.</param>
            /// <param name="sharedData">The shared data.  Can be null.</param>
            /// <param name="cmdLineArgs">Array of commandline args.  Can be null.</param>
            public _Helper(string autoAssemblyPath, string autoPluginTypeName, object sharedData, string[] cmdLineArgs)
            {
                m_autoAssemblyPath = autoAssemblyPath;
                m_autoPluginTypeName = autoPluginTypeName;
                m_sharedData = sharedData;
                m_cmdLineArgs = cmdLineArgs;
            }
        }

        /// <summary>
        /// Launches PrivoNo Creator with an Automation DLL. 
        /// Verifies that PrivoNo Creator is on the same DIR as the Automation DLL passed to launch.
        /// Verifies that the plug-in Type implements the ICyAutoPlugin interface.
        /// Verifies that the plug-in Type is or is derived from MarshalByRefObject.
        /// Verifies that the plug-in Type has or has derived a default constructor.
        /// Verifies that the shared data, if null is derived from MarshalByRefObject.
        /// 
        /// If all checks pass, launches Creator in its own thread, and a new AppDomain allowing the Plug-in access to creator.
        /// </summary>
        /// <param name="autoAssemblyPath">Expects that the privono_creator is on the same DIR as the automation DLL.</param>
        /// <param name="autoPluginType"></param>
        /// <param name="sharedData">Used to pass an object, static or non-static, from the plug-in client to the plug-in.</param>
        /// <param name="cmdLineArgs">Pass in commandline arguments to PrivoNo Creator.</param>
        /// <returns>A CyAutoErr object.</returns>
        static public CyAutoErr LaunchCreator(string autoAssemblyPath, Type autoPluginType, object sharedData = null, string[] cmdLineArgs = null)
        {
            const string ERR_PLUGIN_TYPE_NOT_AUTO_INTERFACE = "Type '{0}' does not implement ICyAutoPlugin interface";
            const string ERR_PLUGIN_TYPE_MUST_BE_MARSHAL_BY_REF = "Type '{0}' is not derived from MarshalByRefObject.";
            const string ERR_PLUGIN_TYPE_CTOR_MISSING = "Type '{0}' does not have a public default constructor.";
            const string ERR_NON_STATIC_DATA_MUST_BE_MARSHAL_BY_REF = ERR_PLUGIN_TYPE_MUST_BE_MARSHAL_BY_REF;
            const string ERR_AUTO_ASSEMBLY_NOT_FOUND = "Unable to find automation assembly '{0}'";
            const string ERR_AUTO_ASSEMBLY_NOT_ON_SAME_DIR = "Automation assembly is expected to live on disk next to privono_creator.exe.";

            // The launcher looks for the exe next to the automation assembly first, then falls
            // back to the norleno\bin subfolder.
            string overrideExePath = Environment.GetEnvironmentVariable(AUTOMATION_OVERRIDE_EXE_PATH);
            string autoDir = Path.GetDirectoryName(autoAssemblyPath);
            string privonoCreatorDir = Path.Combine(autoDir, PRIVONO_CREATOR_EXE);

            if (!File.Exists(privonoCreatorDir))
            {
                privonoCreatorDir = Path.Combine(autoDir, "norleno", "bin", PRIVONO_CREATOR_EXE);
            }

            // A developer override in this process-wide variable takes the place of the searched
            // path, and the chosen exe path is handed directly to the launch thread.
            if (!string.IsNullOrEmpty(overrideExePath))
                privonoCreatorDir = overrideExePath;


            // The assembly check comes after the path search, so a missing assembly is reported
            // before a missing exe.
            if (!File.Exists(autoAssemblyPath))
                return new CyAutoErr(ERR_AUTO_ASSEMBLY_NOT_FOUND, autoAssemblyPath);

            if (!File.Exists(privonoCreatorDir))
                return new CyAutoErr(ERR_AUTO_ASSEMBLY_NOT_ON_SAME_DIR);

            // GetInterfaces includes inherited interfaces, so implementing ICyAutoPlugin through a
            // base class also passes.
            bool hasId = false;
            foreach (Type i in autoPluginType.GetInterfaces())
            {
                if (i == typeof(ICyAutoPlugin))
                {
                    hasId = true;
                    break;
                }
            }
            if (!hasId)
                return new CyAutoErr(ERR_PLUGIN_TYPE_NOT_AUTO_INTERFACE, autoPluginType.Name);

            // We pass the type object across AppDomains and it must be marshal-by-value or by-ref.
            bool markRefFound = false;
            // The walk starts at the base type, so MarshalByRefObject itself is rejected but any
            // class derived from it passes.
            for (Type b = autoPluginType.BaseType; b != null; b = b.BaseType)
            {
                if (b == typeof(MarshalByRefObject))
                {
                    markRefFound = true;
                    break;
                }
            }
            if (!markRefFound)
                return new CyAutoErr(ERR_PLUGIN_TYPE_MUST_BE_MARSHAL_BY_REF, autoPluginType.Name);

            // GetConstructors returns only public instance constructors, so a non-public
            // parameterless constructor does not count.
            bool foundCtor = false;
            foreach (ConstructorInfo ci in autoPluginType.GetConstructors())
            {
                if (ci.GetParameters().Length == 0)
                {
                    foundCtor = true;
                    break;
                }
            }
            if (!foundCtor)
                return new CyAutoErr(ERR_PLUGIN_TYPE_CTOR_MISSING, autoPluginType.Name);

            // Null shared data skips this check; non-null data must derive from MarshalByRefObject
            // because it is handed to the other AppDomain.
            if (sharedData != null)
            {
                markRefFound = false;
                for (Type b = sharedData.GetType().BaseType; b != null; b = b.BaseType)
                {
                    if (b == typeof(MarshalByRefObject))
                    {
                        markRefFound = true;
                        break;
                    }
                }
                if (!markRefFound)
                    return new CyAutoErr(ERR_NON_STATIC_DATA_MUST_BE_MARSHAL_BY_REF, sharedData.GetType().Name);
            }

            // The launch runs on its own thread, so Ok means only that the checks passed, not that
            // the environment started.
            CreateThread(autoAssemblyPath, autoPluginType.FullName, sharedData, cmdLineArgs, privonoCreatorDir);

            return CyAutoErr.Ok;
        }

        /// <summary>
        /// Internal API to create a new thread.
        /// </summary>
        /// <param name="autoAssemblyPath">Path to the auto DLL.</param>
        /// <param name="autoPluginTypeName">The plug-in type name.</param>
        /// <param name="sharedData">Shared Data.</param>
        /// <param name="cmdLineArgs">Commandline Arguments</param>
        /// <param name="creatorExePath">The creator executable to launch.</param>
        static void CreateThread(string autoAssemblyPath, string autoPluginTypeName, object sharedData, string[] cmdLineArgs, string creatorExePath)
        {
            Thread t = new Thread(CreateAppDomain);
            t.Name = "PrivoNo Creator GUI";
            // A foreground thread keeps the process alive until the environment exits.
            t.IsBackground = false;
            // The GUI needs a single-threaded apartment, and this must be set before Start.
            t.SetApartmentState(ApartmentState.STA);
            t.Start(new _Helper(autoAssemblyPath, autoPluginTypeName, sharedData, cmdLineArgs) { m_creatorExePath = creatorExePath }); // start to call method and pass in class type instance
        }

        /// <summary>
        /// Creates a new appdomain and lauches PrivoNo Creator with the automation DLL.
        /// </summary>
        /// <param name="o">An object that must be of type <c>_Helper</c>.</param>
        static void CreateAppDomain(object o)
        {
            // A non-_Helper argument leaves h null and fails at the first use below.
            _Helper h = o as _Helper;

            string privonoCreatorDir = h.m_creatorExePath;

            AppDomainSetup domainSetup = new AppDomainSetup();
            // The new domain resolves assemblies from the exe's folder rather than the caller's.
            domainSetup.ApplicationBase = Path.GetDirectoryName(privonoCreatorDir);
            domainSetup.ShadowCopyFiles = "false";
            domainSetup.ApplicationName = PRIVONO_CREATOR_EXE;
            domainSetup.PrivateBinPath = Path.GetDirectoryName(privonoCreatorDir);
            Evidence ev = AppDomain.CurrentDomain.Evidence;
            PermissionSet ps = new PermissionSet(PermissionState.Unrestricted);
            // The domain is given the current evidence and full trust.
            AppDomain automatedAppDomain = AppDomain.CreateDomain(PRIVONO_CREATOR_EXE, ev, domainSetup, ps);

            // Put extra args we need to pass in list of extra cmd line args to pass onto PrivoNo Creator.
            string extraArgs = h.m_autoAssemblyPath + "," + h.m_autoPluginTypeName;
            if (h.m_sharedData != null)
            {
                // Shared data goes into the domain's data slot, and its key name is appended to
                // the arguments so the plug-in side can find it.
                automatedAppDomain.SetData(AUTOMATION_SHARED_DATA, h.m_sharedData);
                extraArgs += "," + AUTOMATION_SHARED_DATA;
            }
            List<string> realArgsList = new List<string>();
            // The automation switch and the comma-joined assembly, type and key string come first,
            // followed by the user's own arguments.
            realArgsList.Add(AUTOMATION_OPT);
            realArgsList.Add(extraArgs);
            if (h.m_cmdLineArgs != null)
                realArgsList.AddRange(h.m_cmdLineArgs);

            // ExecuteAssembly blocks this thread until the environment's entry point returns.
            automatedAppDomain.ExecuteAssembly(privonoCreatorDir, realArgsList.ToArray());
        }
    }
}
