/*
 * Loads a user-named automation assembly and runs one type from it as a plugin in a separate
 * AppDomain, on a background thread, against the host's CyAutoApp. ProcessAutomationArgument
 * parses and checks the argument, loads the assembly once in this domain to read its full name,
 * and hands a four-slot string array to LoadAutomationPlugin. That method starts the thread, which
 * creates the domain and instantiates the type there. If the type implements ICyAutoPlugin, the
 * thread initializes it, copies data into the domain, runs Execute and Cleanup, and unloads the
 * domain. Failures are written to the message manager instead of being thrown.
 */
using System;
using System.Threading;
using System.Windows.Forms;
using System.IO;
using System.Collections.Generic;
using System.Reflection;
using System.Security;
using System.Security.Permissions;
using System.Security.Policy;
using NorleNo.JalneMex;
using NorleNo.Common.Base;
using NorleNo.Common.Base.Controls;


using Action = System.Action;

namespace NorleNo.Framework
{
	public class CyAutoHost
	{
		#region Member Variables

		#region Constants

		/// <summary>
		/// Slots of the four-element array that ProcessAutomationArgument fills and
		/// AutomationThreadStart reads: file path, type name, domain-data key and assembly full
		/// name.
		/// </summary>
		const int FILE_IDX = 0;
		const int TYPE_IDX = 1;
		const int TEST_DOMAIN_DATA_IDX = 2;
		const int ASSEMBLY_IDX = 3;

		public const string m_autoArg = "-.automator";

		#endregion

		#region Private Fields

		Thread m_autoThread;
		CyAutomation.ICyAutoPlugin m_autoPlugin;
		CyAutoApp m_autoApp;
		/// <summary>
		/// Stored in the automation domain under "CY_AUTOMATION_HIDDEN" so plugin code can look up
		/// APIs registered here by name.
		/// </summary>
		internal readonly CyAutoHiddenApis Hidden = new CyAutoHiddenApis();

		#endregion

		#endregion


		#region Public Constructors

		public CyAutoHost(WellaTo fwk)
		{
			m_autoApp = new CyAutoApp(fwk);
		}

		#endregion

		#region Public Members

		public CyAutoApp AutomationApp
		{
			get
			{
				return m_autoApp;
			}
		}

		public bool AutomationActive { get; private set; }

		#endregion

		#region Private Methods

		/// <summary>
		/// Runs on the automation thread and expects o to be the array built by
		/// ProcessAutomationArgument. If o is not a string array, the resulting exception is caught
		/// and logged by the general handler.
		/// </summary>
		private void AutomationThreadStart(object o)
		{
			AppDomain auto_domain = null;
			try
			{
				string[] args = o as string[];

				string dir = Path.GetDirectoryName(args[FILE_IDX]);
				AppDomainSetup ads = new AppDomainSetup();
				ads.ApplicationBase = dir;
				ads.ShadowCopyFiles = "false"; //can't use true because temp dir isn't deleted after automation runs

				// The new domain reuses this domain's evidence and gets an unrestricted permission
				// set, with its base directory set to the plugin's folder.
				Evidence evidence = AppDomain.CurrentDomain.Evidence;
				PermissionSet perms = new PermissionSet(PermissionState.Unrestricted);

				auto_domain = AppDomain.CreateDomain(
					"Automator Domain", evidence, ads, perms);

				// Loading by full name resolves against ApplicationBase. If GetType returns null,
				// reading type.FullName throws and the general catch logs it.
				Assembly asm = auto_domain.Load(args[ASSEMBLY_IDX]);
				Type type = asm.GetType(args[TYPE_IDX]);
				object automator = auto_domain.CreateInstanceAndUnwrap(args[ASSEMBLY_IDX], type.FullName);
				m_autoPlugin = automator as CyAutomation.ICyAutoPlugin;

				// If the instance does not implement ICyAutoPlugin, nothing runs, and the finally
				// block unloads the domain.
				if (m_autoPlugin != null)
				{
					CyAutomation.ICyAutoAppInit autoAppInit = new CyAutoAppInit(WellaTo.MainFramework);
					m_autoPlugin.Initialize(autoAppInit);
					// Copies the value held under the domain-data key from this domain into the
					// automation domain before Execute, so the plugin can read it there.
					object appdata = AppDomain.CurrentDomain.GetData(args[TEST_DOMAIN_DATA_IDX]);
					auto_domain.SetData(args[TEST_DOMAIN_DATA_IDX], appdata);
					auto_domain.SetData("CY_AUTOMATION_HIDDEN", Hidden);
					// Execute blocks this thread until the plugin finishes. Clearing auto_domain
					// after the unload keeps the finally block from unloading it a second time.
					m_autoPlugin.Execute(m_autoApp);
					m_autoPlugin.Cleanup();
					AppDomain.Unload(auto_domain);
					auto_domain = null;
				}
			}
			catch (AppDomainUnloadedException)
			{
				// The domain is already gone, so nothing is left to unload, and the automation app
				// is told to exit.
				auto_domain = null;
				m_autoApp.Exit();
			}
			catch (ThreadAbortException e)
			{
				// Swallows the abort without logging; the runtime raises a ThreadAbortException
				// again when the catch block ends.
				object.ReferenceEquals(e, e);
			}
			catch (Exception e)
			{
				CyApp.CurrentMsgMgr.Write(String.Format("Automation ERROR: Exception while loading AppDomain: {0}", e));
			}
			finally
			{
				// Covers every path that leaves the domain alive, including non-plugin types and
				// exceptions thrown partway through.
				if (auto_domain != null)
				{
					try
					{
						AppDomain.Unload(auto_domain);
					}
					catch (Exception e)
					{
						CyApp.CurrentMsgMgr.Write(String.Format("Automation ERROR: Exception while unloading AppDomain: {0}", e));
					}
				}
			}
		}

		public static CyAutoErr CheckCommandValid(ICyCommandTarget target, CyCommandID commandId)
		{
			return target.IsValid(commandId) ? CyAutoErr.OK : new CyAutoErr("Command " + commandId.Name + " is not valid.");
		}

		private void LoadAutomationPlugin(string[] automatorArgs)
		{
			try
			{
				// The flag is set before the thread starts and is not reset if starting fails. A
				// background thread does not keep the process alive.
				AutomationActive = true;
				m_autoThread = new Thread(AutomationThreadStart);
				m_autoThread.IsBackground = true;
				m_autoThread.Name = "Automation Thread";
				m_autoThread.Start(automatorArgs);
			}
			catch (Exception e)
			{
				// After a launch failure, AutomationApp returns null.
				m_autoApp = null;
				m_autoThread = null;

				CyApp.CurrentMsgMgr.Write(String.Format("Automation ERROR: Exception when launching automation thread: {0}", e));
			}
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// Checks run in order: empty argument, no comma, comma first, fewer than two non-empty
		/// fields, then file existence. For example, "a.dll,My.Auto,key" gives file "a.dll", type
		/// "My.Auto" and data key "key". Any fields after the third are ignored, and "a.dll," is
		/// rejected because RemoveEmptyEntries leaves only one field.
		/// </summary>
		internal void ProcessAutomationArgument(string automatorArg)
		{
			string[] automatorArgs = new string[4];

			int commaPos = automatorArg.IndexOf(',');
			if (string.IsNullOrEmpty(automatorArg))
			{
				CyApp.CurrentMsgMgr.Write(string.Format("Automation ERROR: The {0} argument is missing the assembly and type name.", m_autoArg));
				return;
			}

			if (commaPos < 0)
			{
				CyApp.CurrentMsgMgr.Write(string.Format("Automation ERROR: The {0} argument is missing the type name.", m_autoArg));
				return;
			}

			if (commaPos == 0)
			{
				CyApp.CurrentMsgMgr.Write(string.Format("Automation ERROR: The {0} argument is missing the assembly name.", m_autoArg));
				return;
			}

			string[] splitArg = automatorArg.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
			if (splitArg.Length < 2)
			{
				CyApp.CurrentMsgMgr.Write(string.Format("Automation ERROR: The {0} argument is missing the type name.", m_autoArg));
				return;
			}

			automatorArgs[FILE_IDX] = splitArg[0];
			automatorArgs[TYPE_IDX] = splitArg[1];
			automatorArgs[TEST_DOMAIN_DATA_IDX] = string.Empty;
			if (splitArg.Length > 2)
			{
				automatorArgs[TEST_DOMAIN_DATA_IDX] = splitArg[2];
			}

			if (!File.Exists(automatorArgs[FILE_IDX]))
			{
				CyApp.CurrentMsgMgr.Write(String.Format("Automation ERROR: Unable to find file '{0}'.", automatorArgs[FILE_IDX]));
				return;
			}

			try
			{
				// The assembly is loaded here only to get its full name for the ASSEMBLY_IDX slot,
				// which the automation domain then loads by name.
				automatorArgs[FILE_IDX] = Path.GetFullPath(automatorArgs[FILE_IDX]);
				Assembly asm = Assembly.LoadFile(automatorArgs[FILE_IDX]);
				automatorArgs[ASSEMBLY_IDX] = asm.FullName;
			}
			catch (Exception e)
			{
				CyApp.CurrentMsgMgr.Write(String.Format("Automation ERROR: loading '{0}': {1}", automatorArgs[FILE_IDX], e));
				return;
			}

			LoadAutomationPlugin(automatorArgs);
		}

		/// <summary>
		/// Copies the error id, stack trace, wrapped exception and message of a CyErr into a new
		/// CyAutoErr.
		/// </summary>
		public static NorleNo.JalneMex.CyAutoErr CreateAutoErr(NorleNo.Common.Base.CyErr err)
		{
			return CyAutoErr.CreateFromCyErr(err.ErrorId, err.StackTrace, err.WrappedException, err.Message);
		}

		#endregion
	}

	/// <summary>
	/// Name-to-object registry passed to the automation domain. Register keeps the first object
	/// given for a name and ignores later ones, and the getter returns null when the name is absent
	/// or the object is not a T.
	/// </summary>
	internal class CyAutoHiddenApis : CyAutoMarshalByRefObject
	{
		private Dictionary<string, MarshalByRefObject> m_hiddenApis = new Dictionary<string, MarshalByRefObject>();

		public void Register(string name, MarshalByRefObject api)
		{
			if (!m_hiddenApis.ContainsKey(name))
				m_hiddenApis[name] = api;
		}

		public T GetHiddenAutomationApi<T>(string name) where T : MarshalByRefObject
		{
			MarshalByRefObject api;
			m_hiddenApis.TryGetValue(name, out api);
			return api as T;
		}
	}
}
