/*
 * User-scoped settings stored by CyLocalFileSettingsProvider, each read and written through the
 * base indexer under a name that must match the property. Through CyApplicationSettingsBase, each
 * assignment marks a pending change, and the settings are saved on app exit when a current app
 * exists.
 */
using System;
using System.Configuration;
using NorleNo.Common.Base;

namespace NorleNo.Common.Base.Controls.Properties
{
    [SettingsProvider(typeof(CyLocalFileSettingsProvider))]
    public sealed class CyErrorControlSettings : CyApplicationSettingsBase
    {

        public CyErrorControlSettings()
        {
            // UpgradeRequired defaults to true, so a construction that finds it true calls Upgrade
            // to bring earlier stored values forward, then clears the flag so later constructions
            // skip the step.
            if (UpgradeRequired)
            {
                Upgrade();
                UpgradeRequired = false;
            }
        }

        #region Console settings

        [UserScopedSetting()]
        [DefaultSettingValue("true")]
        public bool UpgradeRequired
        {
            get
            {
                return ((bool)(this["UpgradeRequired"]));
            }
            set
            {
                this["UpgradeRequired"] = value;
            }
        }
        #endregion

        /// <summary>
        /// The default is an XML-serialized int array that deserializes to five entries: 60, 550,
        /// 100, 100, 100.
        /// </summary>
        [UserScopedSetting()]
        [DefaultSettingValue("<?xml version=\"1.0\" encoding=\"utf-16\"?>\r\n<ArrayOfInt xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\">\r\n  <int>60</int>\r\n <int>550</int>\r\n  <int>100</int>\r\n  <int>100</int>\r\n  <int>100</int>\r\n</ArrayOfInt>")]
        public int[] ColumnSize
        {
            get
            {
                return ((int[])(this["ColumnSize"]));
            }
            set
            {
                this["ColumnSize"] = value;
            }
        }

        [DefaultSettingValue("100")]
        [UserScopedSetting()]
        public int ProjectColumnSize
        {
            get
            {
                return ((int)(this["ProjectColumnSize"]));
            }
            set
            {
                this["ProjectColumnSize"] = value;
            }
        }

        [UserScopedSetting()]
        [DefaultSettingValue("true")]
        public bool ShowAllWorkspace
        {
            get
            {
                return ((bool)(this["ShowAllWorkspace"]));
            }
            set
            {
                this["ShowAllWorkspace"] = value;
            }
        }


    }


}
