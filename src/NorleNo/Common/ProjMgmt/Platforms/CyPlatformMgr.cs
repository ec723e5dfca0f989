/*
 * Keeps the registry of toolchain platforms keyed by GUID and answers lookups by GUID, processor
 * type or name. GetPlatform hands out what each registered platform's Clone returns, while
 * GetPlatformQuery returns the registered instance itself. A GUID with no registered platform is
 * reported once: by its legacy toolchain name when the GUID is in the old name map, and as invalid
 * otherwise. Later misses for the same GUID return null silently, and Closed empties every
 * collection.
 */
#region Using Statements

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows.Forms;
using System.Reflection;
using System.Security.Cryptography;
using System.IO;

using NorleNo.Common.Base;
using NorleNo.Common.Db.DeviceDb.Catalog;
using NorleNo.Framework;
using NorleNo.Common.ProjMgmt.Model;

#endregion

namespace NorleNo.Common.ProjMgmt.Platforms
{
    public class CyPlatformMgr : ICyPlugin
    {
        #region Statics and Consts

        /// <summary>
        /// Key under which GetAppPlugin finds this manager in the app's DataRepository.
        /// </summary>
        private static readonly System.Guid m_guid = new Guid("3D5F31D7-5017-447e-86E4-D4514279F205");

        public const string InsensitiveAssemblerToolName = "Assembly"; //The name of the 'Tool' used in properties
        public const string InsensitiveLinkerToolName = "Linker";
        public const string InsensitiveLibGenToolName = "Library Generation";
        public const string InsensitiveCompilerToolName = "C/C++";
        public const string InsensitiveDebuggingName = "Debugging";

        public const string InsensitiveGeneralPageName = "General";
        public const string InsensitiveAddIncDirsName = "Additional Include Directories";
        public const string InsensitiveCodeGenPageName = "Code Generation";
        public const string InsensitiveCustomizerPageName = "Customizer";
        public const string InsensitiveAdvancedPageName = "Advanced";
        public const string InsensitiveCmdLinePageName = "Command Line";
        public const string InsensitiveOutputFilesPageName = "Output Files";
        public const string InsensitiveLanguagePageName = "Language";
        public const string InsensitiveOptimizationPageName = "Optimization";
        public const string InsensitivePreprocessorPageName = "Preprocessor";

        public const string InsensitiveOutputDirName = "Output Directory";
        public const string InsensitivePreprocessorDefsName = "Preprocessor Definitions";
        public const string InsensitiveAddLibsName = "Additional Libraries";
        public const string InsensitiveAddLibDirsName = "Additional Library Directories";
        public const string InsensitiveAddLinkFilesName = "Additional Link Files";
        public const string InsensitiveCustomLinkerScriptName = "Custom Linker Script"; 
        public const string InsensitiveDebugPageName = "Debug Page";
        public const string InsensitiveOptimizationLevelPropName = "Optimization Level";
        #endregion

        public CyPlatformMgr()
        {           
            m_platforms = new CyDictionary<System.Guid, CyPlatform>();
            
            // The version comes from the assembly that contains the runtime type of this instance.
            m_info = new CyPluginInfo(GetType(), m_guid, CyPluginInfo.GetAssemblyVersion(Assembly.GetAssembly(this.GetType())), "Platform Manager", "Galdenia Semiconductor",
                Application.ProductName + " Platform Manager");
            
            m_oldPlatNameGuidDict = new Dictionary<string, Guid>();
            
            //Initialize dictionaries for classic project support
            m_oldPlatNameGuidDict.Add("DP8051 Keil 8.16", new Guid("4BD5669A-0E4E-4e1c-9625-E982DD945372"));
            m_oldPlatNameGuidDict.Add("DP8051 Keil Generic", new Guid("C659702B-5F69-4783-8160-EB7977F1C97A"));
            m_oldPlatNameGuidDict.Add("ARM CM3-GCC 4.2.1", new Guid("C9323D49-D323-40b8-9B59-CC008D68A989"));
            m_oldPlatNameGuidDict.Add("ARM CM3-GCC 4.4.1", new Guid("BA5CFE02-1BA7-4f45-AAF3-14E3BC94D370"));
            
            // This GUID matches the GuidAttribute on CyARMGCCGenericPlatform, so that toolchain's
            // name resolves through this map even when no registered platform reports that
            // localized name.
            m_oldPlatNameGuidDict.Add("ARM GCC Generic", new Guid("B98F980C-3BD1-4fc7-A887-C56A20A46FDD"));
            m_oldPlatNameGuidDict.Add("ARM RVDS Generic", new Guid("5BCA58CD-5542-421c-B08D-9513DBB687FD"));
            m_oldPlatNameGuidDict.Add("ARM MDK Generic", new Guid("FDB8E1AE-F83A-46cf-9446-1D703716F38A"));


            m_oldPlatNameGuidDict.Add("8051 SDCC 2.6", new Guid("DA6D032B-F3BC-48b7-BF94-4AFCE3BAB741"));
            m_oldPlatNameGuidDict.Add("8051 SDCC Generic", new Guid("991E42F1-4722-4882-B230-6EBCC51139A5"));


            // Seeded with Guid.Empty so a request for the empty GUID returns null without any
            // message.
            m_failedPlatRequests = new List<System.Guid>();
            m_failedPlatRequests.Add(System.Guid.Empty);
        }

        #region ICyPlugin Members

        public List<System.Guid> GetSupportedPlatformGuids()
        {
            // Returns a copy of the keys, so callers can change the list without touching the
            // registry.
            return new List<System.Guid>(m_platforms.Keys);
        }

        /// <summary>
        /// Lazy: the filtered list is built only when enumeration starts.
        /// </summary>
        public IEnumerable<System.Guid> GetSupportedPlatformGuids(CyDcProcessorType processor)
        {
            foreach (ICyPlatformQuery platform in GetSupportedPlatformQueries(processor))
            {
                yield return platform.Guid;
            }
        }

        /// <summary>
        /// Filtering happens at call time into a new list, so platforms added later do not appear
        /// in it.
        /// </summary>
        public IEnumerable<ICyPlatformQuery> GetSupportedPlatformQueries(CyDcProcessorType processor)
        {
            List<ICyPlatformQuery> platforms = new List<ICyPlatformQuery>();
            foreach (CyPlatform platform in m_platforms.Values)
            {
                if (platform.SupportsProcessorType(processor))
                {
                    platforms.Add(platform);
                }
            }
            return platforms;
        }

        /// <summary>
        /// Keyed by the platform's own Guid property.
        /// </summary>
        public void AddPlatform(CyPlatform platform)
        {
            m_platforms.AddOrReplace(platform.Guid, platform);
        }

        /// <summary>
        /// Returns the registered instance without cloning and without the deserialization flag, so
        /// a miss on a legacy GUID is reported.
        /// </summary>
        public ICyPlatformQuery GetPlatformQuery(Guid platformGuid)
        {
            return _getPlatform(platformGuid, false, false);
        }

        public CyPlatform GetPlatform(Guid platformGuid)
        {
            return GetPlatform(platformGuid, false);
        }

        /// <summary>
        /// Returns the result of Clone on the registered platform. Pass true while deserializing to
        /// keep a missing legacy toolchain from being reported.
        /// </summary>
        public CyPlatform GetPlatform(Guid platformGuid, bool isDeseriealization)
        {
            return _getPlatform(platformGuid, isDeseriealization, true);
        }

        /// <summary>
        /// Worked case: the first request for the ARM RVDS Generic GUID, with no such platform
        /// registered, records the GUID, finds its legacy name and reports FailedToFindToolchain. A
        /// second request returns null with no message. A GUID absent from both collections is
        /// reported as invalid on its first request, whether or not deserializing.
        /// </summary>
        private CyPlatform _getPlatform(System.Guid platformGuid, bool isDeseriealization, bool clone)
        {
            CyPlatform platform;
            m_platforms.TryGetValue(platformGuid, out platform);
            if (null != platform)
            {
                if(clone)
                    return platform.Clone();
                else
                    return platform;
            }
            else
            {
                if (!m_failedPlatRequests.Contains(platformGuid))
                {
                    m_failedPlatRequests.Add(platformGuid);

                    string oldToolchainName = string.Empty;
                    // The map's values are all distinct, so at most one name matches.
                    foreach (KeyValuePair<string, Guid> currPair in m_oldPlatNameGuidDict)
                    {
                        if (currPair.Value.Equals(platformGuid))
                            oldToolchainName = currPair.Key;
                    }

                    if (string.IsNullOrEmpty(oldToolchainName))
                    {
                        prj.InvalidToolchainGUID(CyApp.CurrentMsgMgr, platformGuid.ToString());
                    }
                    else
                    {
                        // The GUID is already recorded as failed, so a miss suppressed during
                        // deserialization stays silent on later requests too.
                        if (!isDeseriealization)
                            prj.FailedToFindToolchain(CyApp.CurrentMsgMgr, oldToolchainName);
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Looks only in the legacy map, using the dictionary's default case-sensitive string
        /// comparison.
        /// </summary>
        internal bool GetPlatGuidFromName(string name, out Guid platGuid)
        {
            return m_oldPlatNameGuidDict.TryGetValue(name, out platGuid);
        }

        /// <summary>
        /// Returns false both for an unregistered platform and for a file whose build type the
        /// platform does not list.
        /// </summary>
        internal bool IsValidBuildFile(Guid platform, CyPrjMgmtFile file)
        {
            CyPlatform plat;
            if (m_platforms.TryGetValue(platform, out plat))
            {
                List<CyBuildType> list = plat.BuildTypes;
                if (list.Contains(file.BuildType))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// If possible, finds the toolchain guid based on name.  This is primarily for supporting projects
        /// written with the old plugin system.  Returns true if successful. False if not.
        /// </summary>
        /// <param name="toolchainName"></param>
        /// <param name="toolChainGuid"></param>
        /// <returns></returns>
        public bool GetToolChainGuidFromName(string toolchainName, out Guid toolChainGuid)
        {
            toolChainGuid = Guid.Empty;
            // Registered platforms' localized names are checked first, and the first match wins.
            // Only then is the legacy map used; on a miss there, TryGetValue leaves toolChainGuid
            // as Guid.Empty.
            foreach (KeyValuePair<Guid, CyPlatform> pair in m_platforms)
            {
                if (CyBasic.StringEqual(pair.Value.LocalizedName, toolchainName))
                {
                    toolChainGuid = pair.Key;
                    return true;
                }
            }

            return m_oldPlatNameGuidDict.TryGetValue(toolchainName, out toolChainGuid);
        }
        #endregion

        #region ICyPluginInterface

        public CyPluginInfo PluginInfo
        {
            get { return m_info; }
        }

        public void Init(WellaTo framework)
        {
        }

        /// <summary>
        /// In debug builds, queries every platform with the processor type of each hardware architecture.
        /// </summary>
        public void PostPluginsLoadedInit()
        {
            if (CyBasic.IsDebugBuild)
            {
                CyDcPlugin devDbPlugin = CyDcPlugin.GetAppPlugin();
                ICyDcCatalog catalog = devDbPlugin.DeviceCatalog;
                foreach (ICyDcHardwareArchitecture arch in catalog.HardwareArchitectures)
                {
                    // The results of SupportsProcessorType are discarded here.
                    foreach (CyPlatform platform in m_platforms.Values)
                    {
                        //debug purpose
                        platform.SupportsProcessorType(arch.ProcessorType);
                    }
                }
            }
        }

        public CyClosingResult Closing()
        {
            return CyClosingResult.CCR_CanClose;
        }

        /// <summary>
        /// Clearing also removes the Guid.Empty seed and the legacy names, so no lookup after this
        /// point finds a legacy name.
        /// </summary>
        public void Closed()
        {
            m_platforms.Clear();
            m_oldPlatNameGuidDict.Clear();
            m_failedPlatRequests.Clear();
        }
        #endregion

        /// <summary>
        /// Returns null when there is no current app, no entry under this manager's GUID string, or
        /// an entry of another type.
        /// </summary>
        public static CyPlatformMgr GetAppPlugin()
        {
            CyApp app = CyApp.GetCurrentApp();
            if (null != app)
            {
                object plugin;
                if (app.DataRepository.TryGetValue(m_guid.ToString(), out plugin))
                {
                    return plugin as CyPlatformMgr;
                }
            }
            return null;
        }
        #region Data Members

        /// <summary>
        /// Registered platforms, keyed by the Guid each one reported when passed to AddPlatform.
        /// </summary>
        private CyDictionary<Guid, CyPlatform>  m_platforms;
        /// <summary>
        /// GUIDs already reported as missing, so each one is reported at most once.
        /// </summary>
        private List<Guid> m_failedPlatRequests;
        private CyPluginInfo m_info;

        //list to store old name -> GUID mapping to support custom tools
        private Dictionary<string, Guid> m_oldPlatNameGuidDict;


        #endregion
    }
}
