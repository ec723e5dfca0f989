/*
 * Keeps the registry of toolchain plugins, keyed by plugin GUID, and answers queries about them:
 * which toolchains support a processor, which GUID belongs to a name, and which toolchain is a
 * processor's default. A fixed table maps known toolchain names, including older template names,
 * to GUIDs, so a name can be resolved even when no registered plugin carries it. Missing GUIDs are
 * reported once each through a failure list that always holds the empty GUID. Processor families
 * are built from the registered plugins on first access and cached, and each CyProcessorFamily
 * keeps its default toolchain GUID in the project-management settings. Generic toolchains store
 * their bin directory in those settings under a per-toolchain key.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using NorleNo.Common.Base;
using NorleNo.Common.ProjMgmt.Common;
using NorleNo.Common.ProjMgmt.Model;
using NorleNo.Framework;
using NorleNo.Common.Db.DeviceDb.Catalog;

namespace NorleNo.Common.ProjMgmt.Toolchains
{
	/// <summary>
	/// Plugin that keeps track of the registered toolchains and maps toolchain names to their GUIDs.
	/// </summary>
	/// <threadsafety static="false" instance="false"/>
	[SuppressMessage("Microsoft.Design", "CA1063:ImplementIDisposableCorrectly")]
	public class CyToolchainMgr : ICyPlugin
	{
		/// <summary>
		/// Fixed plugin GUIDs for the shipped and generic toolchains; the name table and the
		/// bin-directory key lookup compare against these.
		/// </summary>
		public static readonly Guid TOOLCHAIN_GUID_ARM_GCC_SHIPPED = new Guid("C9323D49-D323-40b8-9B59-CC008D68A989");
		public static readonly Guid TOOLCHAIN_GUID_8051_PK51_SHIPPED = new Guid("4BD5669A-0E4E-4e1c-9625-E982DD945372");
		public static readonly Guid TOOLCHAIN_GUID_ARM_GCC_GENERIC = new Guid("B98F980C-3BD1-4fc7-A887-C56A20A46FDD");
		public static readonly Guid TOOLCHAIN_GUID_ARM_IAR_GENERIC = new Guid("E9305A93-D091-4da5-BDC7-2813049DCDBF");
		public static readonly Guid TOOLCHAIN_GUID_ARM_MDK_GENERIC = new Guid("FDB8E1AE-F83A-46cf-9446-1D703716F38A");
		public static readonly Guid TOOLCHAIN_GUID_8051_PK51_GENERIC = new Guid("C659702B-5F69-4783-8160-EB7977F1C97A");

		/// <summary>
		/// Each generic toolchain's GUID paired with the same name the constructor enters for it in
		/// the name table.
		/// </summary>
		public static readonly Tuple<Guid, string>[] ALL_GENERIC_TOOLCHAINS =
			{
				new Tuple<Guid, string>(TOOLCHAIN_GUID_8051_PK51_GENERIC, "DP8051 Keil Generic"),
				new Tuple<Guid, string>(TOOLCHAIN_GUID_ARM_GCC_GENERIC, "ARM GCC Generic"),
				new Tuple<Guid, string>(TOOLCHAIN_GUID_ARM_MDK_GENERIC, "ARM MDK Generic"),
				new Tuple<Guid, string>(TOOLCHAIN_GUID_ARM_IAR_GENERIC, "ARM IAR Generic"),
			};

		// multi-processor family support
		internal const string Intel8051ProcessorFamilyDisplayName = "8051";
		/// <summary>
		/// Display names given to the two CyProcessorFamily objects built in ProcessorFamilies.
		/// </summary>
		internal const string ARMProcessorFamilyDisplayName = "ARM";

		/// <summary>
		/// GUIDs already reported as missing, so GetToolchain reports each unknown GUID at most
		/// once; the empty GUID is seeded so it is never reported.
		/// </summary>
		private readonly List<Guid> m_failedToolRequests;
		private readonly CyPluginInfo m_info;

		/// <summary>
		/// Null until ProcessorFamilies is first read, then reused on every later read.
		/// </summary>
		private IDictionary<CyProcessorFamilyType, CyProcessorFamily> m_processorFamily;
		/// <summary>
		/// Registered plugins keyed by their plugin GUID, filled only through AddToolchain.
		/// </summary>
		private readonly Dictionary<Guid, CyToolChainPlugin> m_toolchains = new Dictionary<Guid, CyToolChainPlugin>();
		/// <summary>
		/// Known toolchain names to GUIDs; several names can share one GUID.
		/// </summary>
		private readonly Dictionary<string, Guid> m_toolNameGuidDict;
        // The guid for this plugin
        private static readonly Guid m_guid = new Guid("3D5F31D7-5017-447e-86E4-D4514279F205");

		/// <summary>
		/// Creates the toolchain manager and the table of known toolchain names.
		/// </summary>
		public CyToolchainMgr()
		{
			// The plugin metadata uses this class's fixed GUID, whose string form is also the key
			// GetAppPlugin looks up in the app's data repository.
			m_info = new CyPluginInfo(GetType(), m_guid, CyPluginInfo.GetAssemblyVersion(Assembly.GetAssembly(GetType())), "Toolchain Manager", "Galdenia Semiconductor", Application.ProductName + " Toolchain Manager");
			
			#region initialize hardcoded support
			// old DWR template names
			m_toolNameGuidDict = new Dictionary<string, Guid>();
            // Several names map to the same shipped GUID, so GetToolGuidFromName returns that one
            // GUID for any of them.
            m_toolNameGuidDict.Add("DP8051 Keil 9.51", TOOLCHAIN_GUID_8051_PK51_SHIPPED);
            m_toolNameGuidDict.Add("DP8051 Keil 9.03", TOOLCHAIN_GUID_8051_PK51_SHIPPED);
            m_toolNameGuidDict.Add("DP8051 Keil 8.16", TOOLCHAIN_GUID_8051_PK51_SHIPPED);
            m_toolNameGuidDict.Add("DP8051 Keil Generic", TOOLCHAIN_GUID_8051_PK51_GENERIC);

            m_toolNameGuidDict.Add("ARM GCC 5.4-2016-q2-update", TOOLCHAIN_GUID_ARM_GCC_SHIPPED);
			m_toolNameGuidDict.Add("ARM GCC 4.9-2015-q1-update", TOOLCHAIN_GUID_ARM_GCC_SHIPPED);
			m_toolNameGuidDict.Add("ARM GCC 4.8.4", TOOLCHAIN_GUID_ARM_GCC_SHIPPED);
			m_toolNameGuidDict.Add("ARM GCC 4.7.3", TOOLCHAIN_GUID_ARM_GCC_SHIPPED);
			m_toolNameGuidDict.Add("ARM GCC 4.4.1", TOOLCHAIN_GUID_ARM_GCC_SHIPPED);
			m_toolNameGuidDict.Add("ARM CM3-GCC 4.4.1", new Guid("BA5CFE02-1BA7-4f45-AAF3-14E3BC94D370"));
            m_toolNameGuidDict.Add("ARM CM3-GCC 4.2.1", TOOLCHAIN_GUID_ARM_GCC_SHIPPED);
            m_toolNameGuidDict.Add("ARM GCC Generic", TOOLCHAIN_GUID_ARM_GCC_GENERIC);

			m_toolNameGuidDict.Add("ARM RVDS Generic", new Guid("5BCA58CD-5542-421c-B08D-9513DBB687FD"));

			m_toolNameGuidDict.Add("ARM IAR Generic", TOOLCHAIN_GUID_ARM_IAR_GENERIC);

			m_toolNameGuidDict.Add("ARM MDK Generic", TOOLCHAIN_GUID_ARM_MDK_GENERIC);

			m_toolNameGuidDict.Add("8051 SDCC 2.6", new Guid("DA6D032B-F3BC-48b7-BF94-4AFCE3BAB741"));
			m_toolNameGuidDict.Add("8051 SDCC Generic", new Guid("991E42F1-4722-4882-B230-6EBCC51139A5"));
			#endregion

			// always have an empty GUID as a failure
			m_failedToolRequests = new List<Guid>();
			m_failedToolRequests.Add(Guid.Empty);
			
		}

		#region generic toolchain support

		/// <summary>
		/// Reads a generic toolchain's bin directory from the project-management settings; a GUID
		/// with no setting key yields null.
		/// </summary>
		internal static string GetGenericToolchainBinDir(Guid toolchain)
		{
			string result = null;
			var res = GetGenericToolchainBinDirSettingKey(toolchain);
			if(res.IsOk)
			{
				var settings = CyApp.AquireSettings<CyPrjMgmtSettings>();
				result = (string)settings[res.Value];
			}
			return result;
		}
		/// <summary>
		/// Stores the directory under the toolchain's setting key and returns the key lookup's
		/// error, so a GUID without a key stores nothing and gets an error.
		/// </summary>
		internal static CyErr SetGenericToolchainBinDir(Guid toolchain, string dir)
		{
			var res = GetGenericToolchainBinDirSettingKey(toolchain);
			if(res.IsOk)
			{
				var settings = CyApp.AquireSettings<CyPrjMgmtSettings>();
				settings[res.Value] = dir;
			}
			return res.Error;
		}

		/// <summary>
		/// Only the four generic toolchain GUIDs have a setting key; every other GUID, shipped ones
		/// included, yields an error naming the GUID.
		/// </summary>
		private static CyRsltOrErr<string> GetGenericToolchainBinDirSettingKey(Guid toolchain)
		{
			if (toolchain == TOOLCHAIN_GUID_ARM_MDK_GENERIC)
			{
				return new CyRsltOrErr<string>("KeilMDKArmGenericPlatLoc");
			}
			else if (toolchain == TOOLCHAIN_GUID_ARM_GCC_GENERIC)
			{
				return new CyRsltOrErr<string>("GnuArmGenericPlatLoc");
			}
            else if (toolchain == TOOLCHAIN_GUID_ARM_IAR_GENERIC)
            {
                return new CyRsltOrErr<string>("IarArmGenericPlatLoc");
            }
            else if (toolchain == TOOLCHAIN_GUID_8051_PK51_GENERIC)
            {
                return new CyRsltOrErr<string>("DP8051KeilGenericPlatLoc");
            }
            else
            {
                return new CyRsltOrErr<string>(new CyErr("Unhandled toolchain: " + toolchain.ToString()));
            }
		}

		#endregion generic toolchain support

		/// <summary>
		/// Every registered toolchain, whatever its processor or visibility.
		/// </summary>
		internal IEnumerable<ICyToolChain> GetSupportedToolchains()
		{
			foreach (var plugin in m_toolchains.Values)
			{
				yield return plugin.ToolChain;
			}
		}

		internal IEnumerable<Guid> GetSupportedToolchainGuids(CyDcProcessorType processor)
		{
			foreach (var plugin in GetSupportedToolchainPlugins(processor))
			{
				yield return plugin.PluginInfo.Guid;
			}
		}

		/// <summary>
		/// Only toolchains marked user-visible; GetAllSupportedToolchains also includes hidden
		/// ones.
		/// </summary>
		internal IEnumerable<ICyToolChain> GetSupportedToolchains(CyDcProcessorType processor)
		{
			return GetAll(processor, false);
		}

		internal IEnumerable<ICyToolChain> GetAllSupportedToolchains(CyDcProcessorType processor)
		{
			return GetAll(processor, true);
		}

		/// <summary>
		/// Passing true for All skips the IsUserVisible filter.
		/// </summary>
		private IEnumerable<ICyToolChain> GetAll(CyDcProcessorType processor, bool All)
		{
			foreach (var plugin in GetSupportedToolchainPlugins(processor))
			{
				if (plugin.ToolChain.IsUserVisible || All)
				{
					yield return plugin.ToolChain;
				}
			}
		}

		/// <summary>
		/// Filters lazily by SupportsProcessorType, so the result reflects the registry at the time
		/// it is enumerated.
		/// </summary>
		internal IEnumerable<CyToolChainPlugin> GetSupportedToolchainPlugins(CyDcProcessorType processor)
		{
			foreach (var plugin in m_toolchains.Values)
			{
				if (plugin.ToolChain.SupportsProcessorType(processor))
				{
					yield return plugin;
				}
			}
		}

		internal void AddToolchain(CyToolChainPlugin toolchain)
		{
			// Dictionary.Add throws if a plugin with the same GUID is already registered.
			m_toolchains.Add(toolchain.PluginInfo.Guid, toolchain);
		}
		
        /// <summary>
        /// Lists the processor types of a family, and yields nothing for any other family;
        /// CyProcessorFamily.SupportedProcessors uses this when the default toolchain is looked up.
        /// </summary>
        internal static IEnumerable<CyDcProcessorType> GetSupportedProcessors(CyProcessorFamilyType family)
		{
			switch (family)
			{
				case CyProcessorFamilyType.DP8051:
					yield return CyDcProcessorType.DP8051;
					break;
				case CyProcessorFamilyType.ARM:
					yield return CyDcProcessorType.CortexM3;
					yield return CyDcProcessorType.CortexM4;
					yield return CyDcProcessorType.CortexM0;
					yield return CyDcProcessorType.CortexM3;
					yield return CyDcProcessorType.CortexM0p;
					break;
			}
		}

		#region toolchain lookup

		/// <summary>
		/// Returns the toolchain with the given guid.  Null if the toolchain isn't registered; an error
		/// is reported the first time an unknown guid is requested.
		/// </summary>
		/// <param name="toolchainGuid">toolchain's guid</param>
		/// <returns>toolchain with the given guid or null if not registered</returns>
		public ICyToolChain GetToolchain(Guid toolchainGuid)
		{
			ICyToolChain toolchain;
			// Reports only when the lookup fails and this GUID has not been reported before; the
			// empty GUID is in the list from the start, so it returns null without a message.
			if(!TryGetToolchain(toolchainGuid, out toolchain) && !m_failedToolRequests.Contains(toolchainGuid))
			{
				m_failedToolRequests.Add(toolchainGuid);
				
				// try to find name
				var name = String.Empty;
				// Reverse lookup over the name table; when several names share the GUID, the last
				// match found is kept.
				foreach (var pair in m_toolNameGuidDict)
				{
					if (pair.Value.Equals(toolchainGuid))
					{
						name = pair.Key;
					}
				}

				// show error
				if(String.IsNullOrEmpty(name))
				{
					// With no known name only the GUID can be shown; the else branch reports the
					// toolchain by name instead.
					prj.InvalidToolchainGUID(CyApp.CurrentMsgMgr, toolchainGuid.ToString());
				}
				else
				{
					prj.FailedToFindToolchain(CyApp.CurrentMsgMgr, name);
				}
			}

			// Null when nothing is registered for the GUID, whether or not a message was shown on
			// this call.
			return toolchain;
		}

		/// <summary>
		/// Unlike GetToolchain this reports nothing; the out value is null and the result false
		/// when the GUID is not registered.
		/// </summary>
		internal bool TryGetToolchain(Guid toolchainGuid, out ICyToolChain toolchain)
		{
			CyToolChainPlugin plugin;
			m_toolchains.TryGetValue(toolchainGuid, out plugin);
			toolchain = (plugin == null) ? null : plugin.ToolChain;

			return (null != toolchain);
		}

		/// <summary>
		/// Consults only the fixed name table, not the names of registered plugins.
		/// </summary>
		internal bool GetToolGuidFromName(string name, out Guid toolGuid)
		{
			return m_toolNameGuidDict.TryGetValue(name, out toolGuid);
		}

		/// <summary>
		/// Null when the toolchain is not registered or does not implement the editor info
		/// interface; a missing GUID is reported through GetToolchain.
		/// </summary>
		public ICyCodeEditorToolchainInfo GetToolChainInfoForEditor(Guid toolchainGuid)
		{
			return GetToolchain(toolchainGuid) as ICyCodeEditorToolchainInfo;
		}

		/// <summary>
		/// Given a name, this function will return its GUID.
		/// </summary>
		/// <returns>true if the name was found; false if it's not in the list</returns>
		public bool GetToolChainGuidFromName(string toolchainName, out System.Guid toolChainGuid)
		{
			// Registered plugin names are checked first with CyBasic.StringEqual; only when none
			// match does the fixed name table decide, and TryGetValue leaves the empty GUID when
			// the name is absent there too.
			toolChainGuid = System.Guid.Empty;

			foreach (var kvp in m_toolchains)
			{
				if (CyBasic.StringEqual(kvp.Value.ToolChain.Name, toolchainName))
				{
					toolChainGuid = kvp.Key;
					return true;
				}
			}

			return m_toolNameGuidDict.TryGetValue(toolchainName, out toolChainGuid);
		}
		#endregion

		/// <summary>
		/// Built once on first read and cached afterwards. Each plugin is grouped by the processor
		/// types it supports: DP8051 goes to the 8051 family and CortexM0 to ARM, while other types
		/// are skipped. A plugin listing both DP8051 and CortexM0 appears in both families.
		/// </summary>
		internal IEnumerable<CyProcessorFamily> ProcessorFamilies
		{
			get
			{
				if(m_processorFamily == null)
				{
					//organize toolchains into families
					var toolchains = new Dictionary<CyProcessorFamilyType, List<CyToolChainPlugin>>();
					foreach (var tool in m_toolchains.Values)
					{
						foreach (var proc in tool.ToolChain.SupportedProcessorTypes)
						{
							CyProcessorFamilyType f;
							switch (proc)
							{
								case CyDcProcessorType.DP8051:
									f = CyProcessorFamilyType.DP8051;
									break;
								case CyDcProcessorType.CortexM0:
									f = CyProcessorFamilyType.ARM;
									break;
								case CyDcProcessorType.CortexM3:
									continue;
								case CyDcProcessorType.CortexM0p:
									continue;
								default:
									continue;
							}
							List<CyToolChainPlugin> list;
							if(!toolchains.TryGetValue(f, out list))
							{
								// Creates a family's list when the first plugin maps to it.
								toolchains[f] = list = new List<CyToolChainPlugin>();
							}
							toolchains[f].Add(tool);
						}
					}
					// Both families are created, each reading its default toolchain from its own
					// settings key.
					m_processorFamily = new Dictionary<CyProcessorFamilyType, CyProcessorFamily>();
					m_processorFamily[CyProcessorFamilyType.DP8051] = new CyProcessorFamily(Intel8051ProcessorFamilyDisplayName,
						"DP8051DefaultToolchain", CyProcessorFamilyType.DP8051, toolchains[CyProcessorFamilyType.DP8051]);
					m_processorFamily[CyProcessorFamilyType.ARM] = new CyProcessorFamily(ARMProcessorFamilyDisplayName,
						"ARMDefaultToolchain", CyProcessorFamilyType.ARM, toolchains[CyProcessorFamilyType.ARM]);
				}
				return m_processorFamily.Values;
			}
		}

		/// <summary>
		/// Returns the default of the first family whose processor list contains the processor, or
		/// null if no family lists it.
		/// </summary>
		public ICyToolChain GetDefaultToolchainForProcessor(CyDcProcessorType processor)
		{
			foreach (var family in ProcessorFamilies)
			{
				foreach (var p in family.SupportedProcessors)
				{
					if(p == processor) return family.DefaultToolChain;
				}
			}
			return null;
		}

		/// <summary>
		/// Information about this plugin.
		/// </summary>
		public CyPluginInfo PluginInfo
		{
			get { return m_info; }
		}

		#region ICyExtension Members

		/// <summary>
		/// Nothing to initialize.
		/// </summary>
		public void Init(WellaTo framework)
		{
		}

		/// <summary>
		/// Called after all plugins are loaded.
		/// </summary>
		public void PostPluginsLoadedInit()
		{
		}

		/// <summary>
		/// Method that is invoked when the design is being closed.  This plugin never objects to closing.
		/// </summary>
		/// <returns>the result of closing</returns>
		public CyClosingResult Closing()
		{
			return CyClosingResult.CLOSE_OK;
		}
	   
		/// <summary>
		/// Method that is invoked when the design is closed.  This method is called after Closing is called.  Of course, for this to be called,
		/// the design must close.
		/// </summary>
		public void Closed()
		{
			// clear memory
			m_toolchains.Clear();
			// Re-adds the empty GUID so it stays suppressed after the list is cleared.
			m_failedToolRequests.Clear();
			m_failedToolRequests.Add(Guid.Empty);
		}
		#endregion

		/// <summary>
		/// Looks the plugin up in the current app's data repository under this plugin's GUID
		/// string; null if there is no app, no entry, or the entry is not a CyToolchainMgr.
		/// </summary>
		public static CyToolchainMgr GetAppPlugin()
		{
			CyApp app = CyApp.GetCurrentApp();
			if (app != null)
			{
				object data_out;
				if (app.DataRepository.TryGetValue(m_guid.ToString(), out data_out))
				{
					return data_out as CyToolchainMgr;
				}
			}
			return null;
		}
	}

	/// <summary>
	/// A group of toolchain plugins for one processor family, with a default toolchain kept in the
	/// project-management settings under the given setting name.
	/// </summary>
	public class CyProcessorFamily
	{
		internal readonly CyProcessorFamilyType ProcessorFamily;
		public readonly string Name;

		private readonly CyPrjMgmtSettings Settings;
		private readonly string DefaultToolchainSettingName;
		private readonly IEnumerable<CyToolChainPlugin> ToolchainPlugins;

		internal CyProcessorFamily(string name, string defaultToolchainSettingName, CyProcessorFamilyType family,
			IEnumerable<CyToolChainPlugin> toolchains)
		{
			Name = name;
			DefaultToolchainSettingName = defaultToolchainSettingName;
			ProcessorFamily = family;
			ToolchainPlugins = toolchains;
			// Settings are acquired once here and used by every read and write of the default.
			Settings = CyApp.AquireSettings<CyPrjMgmtSettings>();
		}

		public IEnumerable<ICyToolChain> SupportedToolchains
		{
			get
			{
				foreach (var plugin in ToolchainPlugins)
				{
					yield return plugin.ToolChain;
				}
			}
		}

		public IEnumerable<CyDcProcessorType> SupportedProcessors
		{
			get
			{
				return CyToolchainMgr.GetSupportedProcessors(ProcessorFamily);
			}
		}

		public ICyToolChain DefaultToolChain
		{
			get
			{
				// The stored setting is cast directly to a Guid and matched against each plugin's
				// GUID.
				var guid = (Guid)Settings[DefaultToolchainSettingName];
				foreach (var plugin in ToolchainPlugins)
				{
					if(plugin.PluginInfo.Guid == guid)
					{
						return plugin.ToolChain;
					}
				}

				// The stored default is not a known toolchain: use the first non-generic toolchain,
				// or the first toolchain if all of them are generic.
				CyToolChainPlugin firstPlugin = null;
				// With plugins [generic A, shipped B, generic C] this picks B; with [generic A,
				// generic C] it keeps A, since later generic plugins never replace one already
				// chosen.
				foreach (var plugin in ToolchainPlugins)
				{
					if (firstPlugin == null || !plugin.ToolChain.IsGeneric)
					{
						firstPlugin = plugin;
						if (!firstPlugin.ToolChain.IsGeneric)
						{
							break;
						}
					}
				}

				return firstPlugin.ToolChain;
			}
			set
			{
				// Matches by reference to the toolchain object and stores that plugin's GUID; a
				// value not among this family's toolchains leaves the stored default unchanged.
				foreach (var plugin in ToolchainPlugins)
				{
					if (plugin.ToolChain == value)
					{
						Settings[DefaultToolchainSettingName] = plugin.PluginInfo.Guid;
					}
				}
			}
		}
	}
}
