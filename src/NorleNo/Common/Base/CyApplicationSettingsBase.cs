using System;
using System.Configuration;
using System.ComponentModel;
using System.Windows.Forms;

namespace NorleNo.Common.Base
{
	/// <summary>
	/// This is an override for the ApplicationSettingsBase.  This implementation
	/// keeps track of if any of the properties change to allow a change
	/// notification on application idle.
	/// </summary>

	public class CyApplicationSettingsBase : ApplicationSettingsBase
	{
		#region members

		private bool pending;
		private readonly object m_lock = new object();

		#endregion

		/// <summary>
		/// Event handler for PreferencesChangedEvent.
		/// </summary>
		public event EventHandler PreferencesChangedEvent;

		/// <summary>
		/// The default protected constructor.  It is registered for
		/// apps AppExit and OnIdle events.
		/// 
		/// Any derived classes should implement a singleton pattern.
		/// </summary>

		protected CyApplicationSettingsBase()
			: base()
		{
            // Without a current app, nothing saves on exit and no change notices are raised; an
            // app without windows (the GDB stub) has no idle passes to raise them on.
            CyApp app = CyApp.GetCurrentApp();
            if (app != null)
            {
                app.AppExit += new EventHandler(app_AppExit);
                if (app.IsGraphical) Application.Idle += new EventHandler(OnIdle);
            }
		}

		// ----------------------------------------------------------------------
		// app_AppExit()
		//
		// INPUTS:
		//        1) sender - object sending the event
		//        2) e      - event args
		//
		// DESCRIPTION:
		//
		// This funcion saves the state of the settings on apps exit.

		private void app_AppExit(object sender, EventArgs e)
		{
			// Saves before unhooking, so changes made up to exit are written.
			Save();

            Application.Idle -= new EventHandler(OnIdle);
            // Unhooks from the app and idle events so the settings object is no longer kept alive
            // by them.
            CyApp.GetCurrentApp().AppExit -= new EventHandler(app_AppExit);
		}

		// ----------------------------------------------------------------------
		// OnPropertyChanged()
		//
		// INPUTS:
		//        1) sender - object sending the event
		//        2) e      - event args
		//
		// DESCRIPTION:
		//
		// Notes that a pending change happens when a property has changed.

		protected override void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
            // Only marks a change; the notice waits for idle so a burst of changes raises one
            // event.
            lock (m_lock)
                pending = true;
            base.OnPropertyChanged(sender, e);
		}

		// ----------------------------------------------------------------------
		// OnIdle()
		//
		// INPUTS:
		//        1) sender - object sending the event
		//        2) e      - event args
		//
		// DESCRIPTION:
		//
		// When the app is idle, if there are pending changes, preferences
		// change events are fired.

		private void OnIdle(object sender, EventArgs e)
		{
            bool localPending;
            // Reads and clears the flag under the lock so a change arriving meanwhile is not lost;
            // it is raised on the next idle.
            lock (m_lock)
            {
                localPending = pending;
                pending = false;
            }

			if (localPending)
			{
				if (null != PreferencesChangedEvent)
					PreferencesChangedEvent(sender, e);
			}
		}

        /// <summary>
        /// Saves first so unsaved values are not lost, resets the named settings in each provider,
        /// then reloads so this object shows the reset values.
        /// </summary>
        public void ResetSetting(params string[] settings)
        {
            Save();
            foreach (SettingsProvider provider in Providers)
            {
                // Every provider must be a CyLocalFileSettingsProvider; any other type throws
                // InvalidCastException here.
                CyLocalFileSettingsProvider localProvider = (CyLocalFileSettingsProvider)provider;
                localProvider.ResetSettings(this.Context, settings);

            }
            Reload();
        }

        /// <summary>
        /// For an options page's Reset: showDefaults shows the named settings reset to their
        /// defaults, then their current values are put back and saved again (resetting drops them
        /// from the file), so nothing changes until the page's OK stores what it shows.
        /// </summary>
        public void ShowDefaults(Action showDefaults, params string[] settings)
        {
            object[] values = Array.ConvertAll(settings, name => this[name]);
            ResetSetting(settings);
            showDefaults();
            for (int i = 0; i < settings.Length; i++)
                this[settings[i]] = values[i];
            Save();
        }
	}
}
