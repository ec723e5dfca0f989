/*
 * Holds per-user document manager options as typed properties over a string-keyed settings store,
 * each one reading and casting the value stored under its name constant. Construction first runs
 * Upgrade when UpgradeRequired is set. It then moves the older array-valued extension list into
 * the comma-separated ExternalFileExtns_v2: old entries are merged in, and .pdf is dropped unless
 * the old list had it. Finally the old setting is reset and everything is saved.
 */
using NorleNo.Common.Base;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;

namespace NorleNo.Framework.Properties
{
    [SettingsProvider(typeof(CyLocalFileSettingsProvider))]
    public sealed class CyDocumentManagerSettings : CyApplicationSettingsBase
    {
        /// <summary>
        /// Each name constant must match the property it backs, because getters and setters index
        /// the store by this string; UpgradeRequired uses a literal key instead.
        /// </summary>
        public  const string ShowStartPageAtStartupName = "ShowStartPageAtStartup";
        public const string ShowAutoPageAtStartupName = "ShowAutoPageAtStartup";

        public const string AutoReloadFilesName = "AutoReloadFiles";
        public const string ReloadFilesName = "ReloadFiles";
 
        public const string NumRecentFilesName = "NumRecentFiles";
        public const string RecentFilesName = "RecentFiles";
        private const string ExternalFileExtensions = "ExternalFileExtns";
               
        public const string ExternalFileExtensions_v2 = "ExternalFileExtns_v2";

        public const string RightClickSelectPageName = "RightClickSelectPage";

        public const string OpenDocsWithCDMName = "OpenDocsWithCDM";

        public CyDocumentManagerSettings()
        {
            // UpgradeRequired defaults to true, so a store with no saved value takes this branch;
            // clearing the flag keeps Upgrade from running again once it is saved.
            if (this.UpgradeRequired)
            {
                this.Upgrade();
                this.UpgradeRequired = false;
            }

            //Upgrade ExternalFileExtns if required.
            if (this.ExternalFileExtns != null)
            {
                // Example: the old list [.htm, .txt] against the v2 default gives
                // .htm,.html,.chm,.xhtml,.txt, since .pdf is removed for being absent from the old
                // list and .txt is appended.
                List<string> oldExtns = new List<string>(this.ExternalFileExtns);
                // Split keeps any spaces around commas, and Contains and Remove compare exact,
                // case-sensitive text.
                List<string> extnsLst = new List<string>(this.ExternalFileExtns_v2.Split(','));

                //Remove PDF if it doesn't exist in an older version
                if (!oldExtns.Contains(".pdf"))
                {
                    extnsLst.Remove(".pdf");
                }

                //Check to see if the old version has any extension that don't exist in the current
                //Add if necessary
                bool isChanged = false;
                foreach (string extn in oldExtns)
                {
                    if (!extnsLst.Contains(extn))
                    {
                        extnsLst.Add(extn);
                        isChanged = true;
                    }
                }

                // Writes back only when an entry was added or .pdf was dropped; otherwise the
                // joined list would equal the stored value.
                if (isChanged || !oldExtns.Contains(".pdf"))
                {
                    this.ExternalFileExtns_v2 = String.Join(",", extnsLst.ToArray());
                }
                
                //Remove the old setting and save to ensure we don't see this setting again.
                ResetSetting(ExternalFileExtensions);
                this.Save();
            }
        }

        [UserScopedSetting]
        [DefaultSettingValue("true")]
        public bool ShowStartPageAtStartup
        {
            get { return (bool)this[ShowStartPageAtStartupName]; }
            set { this[ShowStartPageAtStartupName] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("true")]
        public bool ShowAutoPageAtStartup
        {
            get { return (bool)this[ShowAutoPageAtStartupName]; }
            set { this[ShowAutoPageAtStartupName] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("true")]
        public bool UpgradeRequired
        {
            get { return (bool)this["UpgradeRequired"]; }
            set { this["UpgradeRequired"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("false")]
        public bool AutoReloadFiles
        {
            get { return (bool)this[AutoReloadFilesName]; }
            set { this[AutoReloadFilesName] = value; }
        }
     
        [UserScopedSetting]
        [DefaultSettingValue("true")]
        public bool ReloadFiles
        {
            get { return (bool)this[ReloadFilesName]; }
            set { this[ReloadFilesName] = value; }
        }

        /// <summary>
        /// No range is enforced; zero or negative values are stored as given.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("5")]
        public Int32 NumRecentFiles
        {
            get { return (Int32)this[NumRecentFilesName]; }
            set { this[NumRecentFilesName] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public CyRecentlyUsedList RecentFiles
        {
            // Each read builds a new CyRecentlyUsedList from the stored one, so callers get a
            // separate instance; assign it back through the setter to store changes.
            get
            {
                CyRecentlyUsedList l =  (CyRecentlyUsedList)this[RecentFilesName];
                return new CyRecentlyUsedList(l);
            }
            set
            {
                this[RecentFilesName] = new CyRecentlyUsedList(value);
            }
        }

        [UserScopedSetting]
        [DefaultSettingValue(null)]
        public String[] ExternalFileExtns
        {
            get { return (String[])this[ExternalFileExtensions]; }
            set { this[ExternalFileExtensions] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue(".pdf,.htm,.html,.chm,.xhtml")]
        public String ExternalFileExtns_v2
        {
            get { return (String)this[ExternalFileExtensions_v2]; }
            set { this[ExternalFileExtensions_v2] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("false")]
        public bool RightClickSelectPage
        {
            get { return (bool)this[RightClickSelectPageName]; }
            set { this[RightClickSelectPageName] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("false")]
        public bool OpenDocsWithCDM
        {
            get { return (bool)this[OpenDocsWithCDMName]; }
            set { this[OpenDocsWithCDMName] = value; }
        }
    }
}
