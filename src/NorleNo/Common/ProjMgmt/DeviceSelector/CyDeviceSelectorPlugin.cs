/*
 * Wraps one device selector dialog behind a plugin and remembers what the user last picked. All
 * the public ShowDevSel overloads lead into one private method, which creates the dialog if
 * needed, loads either a filtered device list or the full catalog, restores any saved state and
 * shows the dialog modally. When the dialog closes, that method copies the title and selected
 * device back into the plugin's fields. Those fields outlive the dialog, which Closed disposes,
 * and CreateDevSel pushes them into the next dialog it creates. Separately, the last chosen part
 * number for each series, die and family name is kept in two parallel string arrays in
 * project-management settings.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using NorleNo.Common.Base;
using NorleNo.Common.Db.DeviceDb.Catalog;
using NorleNo.Framework;

namespace NorleNo.Common.ProjMgmt.DeviceSelector
{
	public class CyDeviceSelectorPlugin : ICyPlugin
	{
		#region Constants

		private const string m_defaultText = "Select Device";
		private const string m_name = "Device Selector";

		#endregion

		#region Fields

		private readonly CyPluginInfo m_info;

		private static readonly Guid m_guid = new Guid("{193299F0-899A-41a6-81B8-B2F2E70D603A}");

		#endregion

		#region Constructor

		public CyDeviceSelectorPlugin ()
		{
			m_info = new CyPluginInfo (typeof (CyDeviceSelectorPlugin), m_guid,
				CyPluginInfo.GetAssemblyVersion (System.Reflection.Assembly.GetAssembly (GetType ())),
				m_name, "Galdenia Semiconductor", "Adds a dialog that allows the user to select a device.");
		}

		#endregion

		#region Public Instance Methods

		#region ICyPlugin Members

		public CyPluginInfo PluginInfo
		{
			get { return m_info; }
		}

		/// <summary>
		/// Initializes this plugin.  This is called after the plugin assembly has
		/// been loaded and successfully instanced.
		/// </summary>
		/// <param name="framework">Provides services for the plugin.</param>
		public void Init (WellaTo framework)
		{
		}

		public void PostPluginsLoadedInit ()
		{
		}

		public CyClosingResult Closing()
		{
			return CyClosingResult.Allow;
		}

		public void Closed ()
		{
			// A later ShowDevSel builds a new dialog and seeds it from m_deviceSelectorTitleText
			// and m_selectedDevice.
			if (m_devsel != null)
			{
				m_devsel.Dispose ();
				m_devsel = null;
			}
		}
		#endregion

		#region Properties

		public string DefaultTitleText
		{
			get { return m_defaultText; }
		}

		public string DeviceSelectorTitleText
		{
			get { return m_deviceSelectorTitleText; }
			set
			{
				// If no dialog exists, the value is only stored here and CreateDevSel applies it
				// when the dialog is created.
				if (value != m_deviceSelectorTitleText)
				{
					m_deviceSelectorTitleText = value;
					if (m_devsel != null)
					{
						m_devsel.Text = value;
					}
				}
			}
		}

		#endregion

		#endregion

		#region Methods

		private CyPrjMgmtSettings PrjMgmtSettings
		{
			// Fetched again on every access, so each use reads through CyApp.AquireSettings.
			get { return CyApp.AquireSettings<CyPrjMgmtSettings>(); }
		}

		public CyDeviceSelectorState GetDevSelState ()
		{
			// Returns null before the first ShowDevSel or after Closed.
			return m_devsel == null ? null : m_devsel.State;
		}

		public ICyDcDevice SelectedDevice
		{
			get { return m_selectedDevice; }
			set
			{
				if (value != m_selectedDevice)
				{
					m_selectedDevice = value;
					if (m_devsel != null)
					{
						m_devsel.SelectedDevice = value;
					}
				}
			}
		}

		public void StoreLastSelectedDevice(ICyDcDevice device)
		{
			// The part number at values[i] belongs to the container named at keys[i]. Editable
			// copies are changed and then written back as whole arrays, and a null setting starts
			// as an empty list.
			List<string> deviceNamesKeys = PrjMgmtSettings.LastSelectedDeviceNamesKeys != null ? new List<string> (PrjMgmtSettings.LastSelectedDeviceNamesKeys) : new List<string> ();
			List<string> deviceNamesValues = PrjMgmtSettings.LastSelectedDeviceNamesValues != null ? new List<string>(PrjMgmtSettings.LastSelectedDeviceNamesValues) : new List<string>();

			// One device is recorded under three names: with series "S1", die "D1" and family
			// "F1", all three map to "P1", and a later pick from S1 overwrites only the S1 entry.
			StorePartNumberForContainer (deviceNamesKeys, deviceNamesValues, device.MarketingSeries.Name, device.PartNumber);
			StorePartNumberForContainer (deviceNamesKeys, deviceNamesValues, device.HardwareDie.Name, device.PartNumber);
			StorePartNumberForContainer (deviceNamesKeys, deviceNamesValues, device.MarketingSeries.MarketingFamily.Name, device.PartNumber);

			PrjMgmtSettings.LastSelectedDeviceNamesKeys = deviceNamesKeys.ToArray ();
			PrjMgmtSettings.LastSelectedDeviceNamesValues = deviceNamesValues.ToArray ();

			PrjMgmtSettings.LastSelectedDevice = device.PartNumber;
		}

		private static void StorePartNumberForContainer(List<string> keys, List<string> values, string container, string part)
		{
			// Replacing in place, or appending to both lists together, keeps keys and values the
			// same length and aligned.
			int index = keys.IndexOf (container);
			if (index != -1)
			{
				values [index] = part;
			}
			else
			{
				keys.Add (container);
				values.Add (part);
			}		
		}

	    public string GetLastSelectedDevice()
	    {
            return PrjMgmtSettings.LastSelectedDevice;
	    }

		public ICyDcDevice GetLastSelectedDevice (ICyDcContainer container)
		{
			string[] deviceNames = PrjMgmtSettings.LastSelectedDeviceNamesKeys;
            string[] deviceNamesValues = PrjMgmtSettings.LastSelectedDeviceNamesValues;
			// Returns null if either array was never stored or the container's name has no entry;
			// otherwise the stored part number is resolved through the container.
			if (deviceNames != null && deviceNamesValues != null)
			{
				int index = Array.IndexOf(deviceNames, container.Name);
				if (index != -1)
				{
					ICyDcDevice device = container.GetDevice (deviceNamesValues[index]);
					return device;
				}
			}
			return null;
		}

		public DialogResult ShowDevSel (IWin32Window owner, CyDeviceSelector.CyDevicePreFilterDelegate preFilterDelegate)
		{
			return ShowDevSel (owner, null, null, false, preFilterDelegate, null);
		}

		public DialogResult ShowDevSel (CyDeviceSelectorState state)
		{
			return ShowDevSel (null, null, null, false, null, state);
		}

		public DialogResult ShowDevSel (IWin32Window owner, FormClosingEventHandler handler, string prjFileName,
			bool enableAutoDevSel, CyDeviceSelectorState state)
		{
			return ShowDevSel (owner, handler, prjFileName, enableAutoDevSel, null, state);
		}

		private DialogResult ShowDevSel (IWin32Window owner, FormClosingEventHandler handler, string prjFileName, 
            bool enableAutoDevSel, CyDeviceSelector.CyDevicePreFilterDelegate preFilterDelegate, CyDeviceSelectorState state)
		{
			// The matching Finished call is made in the Activated handler, so the logged span runs
			// until the dialog first activates.
			CyApp.Current.LogMgr.Starting (CyLogAction.DeviceSelectorOpen);

			CreateDevSel ();
			// The handler removes itself on first activation, so subscribing on every call does
			// not stack handlers on the reused dialog.
			m_devsel.Activated += m_devsel_Activated;

			if (handler != null)
			{
				// The caller's handler is attached only for this showing and removed after
				// ShowDialog returns.
				m_devsel.FormClosingAndNotCanceled += handler;
			}

			m_devsel.ProjectFileName = prjFileName;
            enableAutoDevSel = false;
			m_devsel.EnableAutoDevSel = enableAutoDevSel;

			// Bounds updates stay suspended while devices load and state is restored, and resume
			// before the dialog is shown.
			m_devsel.SuspendBoundsUpdates ();
			if (preFilterDelegate != null)
			{
				m_devsel.LoadDevices (preFilterDelegate);
			}
			else
			{
				m_devsel.LoadCatalog ();
			}
			m_devsel.RestoreState (state);
			m_devsel.ResumeBoundsUpdates ();

			// Modal, so the code below runs only after the dialog closes.
			DialogResult result = owner != null ? m_devsel.ShowDialog (owner) : m_devsel.ShowDialog ();

			if (handler != null)
			{
				m_devsel.FormClosingAndNotCanceled -= handler;
			}

			DeviceSelectorTitleText = m_devsel.Text;
			SelectedDevice = m_devsel.SelectedDevice;

		    return result;
		}

		private void m_devsel_Activated(object sender, EventArgs e)
		{
			m_devsel.Activated -= m_devsel_Activated;
			CyApp.Current.LogMgr.Finished (CyLogAction.DeviceSelectorOpen);
		}

		private void CreateDevSel()
		{
			if (m_devsel == null)
			{
				m_devsel = new CyDeviceSelector ();
				// An empty title leaves the dialog's own text in place.
				if (!string.IsNullOrEmpty (DeviceSelectorTitleText))
				{
					m_devsel.Text = DeviceSelectorTitleText;
				}
				if (SelectedDevice != null)
				{
					m_devsel.SelectedDevice = SelectedDevice;
				}
			}
		}

		public static CyDeviceSelectorPlugin GetAppPlugin()
		{
		    object res;
	        CyApp app = CyApp.GetCurrentApp();
	        if (app != null)
	        {
	            // The plugin instance is looked up in the app's data repository under its GUID
	            // string; the result is null if there is no app, no entry, or an entry of another
	            // type.
	            if (app.DataRepository.TryGetValue(m_guid.ToString(), out res))
	            {
	                return res as CyDeviceSelectorPlugin;
	            }
	        }
	        return null;
		}

		#endregion

		private CyDeviceSelector m_devsel;

		private ICyDcDevice m_selectedDevice;

		private string m_deviceSelectorTitleText = "";
	}
}
