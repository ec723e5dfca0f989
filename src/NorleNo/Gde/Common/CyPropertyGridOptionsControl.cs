using System;
using System.Collections.Generic;
using System.Windows.Forms;
using NorleNo.Common.Base;
using NorleNo.Framework;

namespace NorleNo.Gde.Common
{
    /// <summary>
    /// An options page that shows settings in a property grid. Each property is a descriptor tied
    /// to a setting (an object and the name of its property): OK writes the values back and saves,
    /// Reset puts the settings' defaults back.
    /// </summary>
    public class CyPropertyGridOptionsControl : UserControl, ICyOptionsControl
    {
        private readonly PropertyGrid m_grid;
        private readonly CyPropBag m_bag = new CyPropBag();
        private readonly List<KeyValuePair<CyPropDescriptor, KeyValuePair<object, string>>> m_bindings =
            new List<KeyValuePair<CyPropDescriptor, KeyValuePair<object, string>>>();

        public event EventHandler Dirty;

        public CyPropertyGridOptionsControl()
        {
            m_grid = new PropertyGrid { Dock = DockStyle.Fill, ToolbarVisible = false };
            m_grid.PropertyValueChanged += (s, e) => CyBasic.RaiseEvent(Dirty, this, EventArgs.Empty);
            Controls.Add(m_grid);
        }

        public Control Control
        {
            get { return this; }
        }

        /// <summary>
        /// Shows pd, whose value is written to the property propertyName of settings on OK.
        /// </summary>
        public void AddProperty(CyPropDescriptor pd, object settings, string propertyName)
        {
            m_bag.AddProp(pd);
            m_bindings.Add(new KeyValuePair<CyPropDescriptor, KeyValuePair<object, string>>(
                pd, new KeyValuePair<object, string>(settings, propertyName)));
            m_grid.SelectedObject = m_bag;
        }

        public void OnApplyOk()
        {
            var saved = new HashSet<object>();
            foreach (var binding in m_bindings)
            {
                object settings = binding.Value.Key;
                settings.GetType().GetProperty(binding.Value.Value).SetValue(settings, binding.Key.GetValue(m_bag), null);
                saved.Add(settings);
            }
            foreach (object settings in saved)
            {
                var appSettings = settings as System.Configuration.ApplicationSettingsBase;
                if (appSettings != null) appSettings.Save();
            }
        }

        public void ResetToDefaults()
        {
            foreach (var binding in m_bindings)
            {
                object settings = binding.Value.Key;
                var appSettings = settings as CyApplicationSettingsBase;
                if (appSettings == null) continue;
                appSettings.ResetSetting(binding.Value.Value);
                binding.Key.SetValue(m_bag, settings.GetType().GetProperty(binding.Value.Value).GetValue(settings, null));
            }
            m_grid.Refresh();
        }
    }
}
