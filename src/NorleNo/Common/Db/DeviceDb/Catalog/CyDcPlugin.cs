using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using NorleNo.Common;
using NorleNo.Common.Base;
using NorleNo.Common.Db.DeviceDb.Catalog;
using NorleNo.Framework;

namespace NorleNo.Common.Db.DeviceDb.Catalog
{
    [Guid("DB5490C3-0458-41e6-90F0-1CDEC4A3BFC9")]
    public class CyDcPlugin : ICyPlugin,  ICyCommandTarget
    {
        /// <summary>
        /// Command line option that msj launcher passes to us to override device ID. Used when we need to 
        /// launch PrivoNo5 Designer but with a specific device overridden from the MSJ source file.
        /// </summary>
        public const string CMD_LINE_DEVICE_ID_OVERRIDE      = "-.device";

        /// <summary>
        /// This option forces PrivoNo Designer to load ALL devices from a specified folder. It may be additional
        /// devices, or even different device data. This is primarily intended for development/testing efforts.
        /// Note that this does not clear any previously loaded devices (unless they are specified again - in 
        /// which case they will be overwritten) and those devices will still show up in the device browser.
        /// </summary>
        public const string CMD_LINE_EXTRA_DEVICES_DIR       = "-.devices";

        public NorleNo.Common.Base.CyAbsPath DeviceDataPath
        {
            get
            {
                // Resolved once and cached; later calls return the same path even if folders
                // change. Stays null if neither location resolves.
                if (this.m_deviceDataPath == null)
                {
                    //We need to cover the case where:
                    //1) The user installed devices newer than the default devices in the installer (and PrivoNo had created %CY_APPDATA%\PrivoNo Creator\4.4\CreatorUserData\Devices)
                    //2) The user updated their PrivoNo Creator installation which overwrote the newer devices with older default devices from the installer.
                    CyErr err = CyErr.Ok;
                    // Error order matters: any failure here or in the pending move skips the user
                    // folder check and falls through to the default devices.
                    var userInstalled = GetInstalledDevicesPath();
                    err = userInstalled.Error;

                    if (err.IsOk)
                    {
                        var installBaseDirResult = CyWcdMgr.InstallBaseDir;
                        err = installBaseDirResult.Error;
                        if (err.IsOk)
                        {
                            var pendingDevicesDir = installBaseDirResult.Value.Append("pendingDevices");
                            err = pendingDevicesDir.Error;
                            if (err.IsOk)
                            {
                                //2b) install pkg has updated devices that we still need to move to the user location.
                                if (pendingDevicesDir.Value.DirectoryExists)
                                {
                                    //the pending directory contents are newer so we will copy all contents over the existing folder
                                    err = CyDirectory.Move(pendingDevicesDir.Value.ToString(), userInstalled.Value.ToString());
                                }
                            }
                        }
                    }

                    if (err.IsOk)
                    {
                        //1b) The Devices folder exists in the user data and is newer than the version file.
                        var isUserDevicesNewer = IsUserInstalledDevicesNewer();
                        // A failed comparison, e.g. a missing version file, is treated as "not
                        // newer" and the default folder is used.
                        if(isUserDevicesNewer.IsOk && isUserDevicesNewer.Value)
                        {
                            this.m_deviceDataPath = userInstalled.Value;
                            return this.m_deviceDataPath;
                        }
                    }

                    //1/2a) pending/devices folder and user folder do not exist or default devices folder is newer.
                    var defaultDevices = GetDefaultDevicesPath();
                    if(defaultDevices.IsOk)
                    {
                        this.m_deviceDataPath = defaultDevices.Value;
                    }

                    // err may still be Ok while defaultDevices failed; only err.Message is logged,
                    // so that failure is written as an Ok message.
                    if(err.IsNotOk || defaultDevices.IsNotOk)
                    {
                        CyApp.Current.LogFileMsgMgr.WriteLine(err.Message);
                    }
                }

                return this.m_deviceDataPath;
            }
        }

        public static CyRsltOrErr<CyAbsPath> GetDefaultDevicesPath()
        {
            return CyAbsPath.Convert(System.IO.Path.Combine(CyApp.Current.InstallLocation, "dev"));
        }

        internal static CyRsltOrErr<CyAbsPath> GetInstalledDevicesPath()
        {
            var installBaseDirResult = CyWcdMgr.InstallBaseDir;
            if (!installBaseDirResult.IsOk)
            {
                return installBaseDirResult;
            }
            return installBaseDirResult.Value.Append("Devices");
        }

        /// <summary>
        /// True only when both version files exist and the user date is strictly later; equal dates
        /// give false. Any missing folder, missing file or unparsable date yields an error result
        /// instead of false.
        /// </summary>
        internal static CyRsltOrErr<bool> IsUserInstalledDevicesNewer()
        {
            CyErr err = CyErr.Ok;

            var defaultDevices = GetDefaultDevicesPath();
            var defaultVersionResult = defaultDevices.IsOk ? defaultDevices.Value.Append(DEVICE_DATA_VER_FILE) : defaultDevices;
            err = defaultVersionResult.Error;
            if(err.IsOk)
            {
                try
                {
                    var userInstalled = GetInstalledDevicesPath();
                    err = userInstalled.Error;
                    if (err.IsOk && userInstalled.Value.DirectoryExists)
                    {
                        var userInstalledVersionResult = userInstalled.Value.Append(DEVICE_DATA_VER_FILE);
                        err = userInstalledVersionResult.Error;
                        if(err.IsOk)
                        {
                            // A missing version file on either side means the dates cannot be
                            // compared.
                            if (!userInstalledVersionResult.Value.FileExists || !defaultVersionResult.Value.FileExists)
                            {
                                err = new CyErr("Device data version file does not exist.");
                            }
                            //String format yyyy-MM-dd HH:mm:ss.
                            if (err.IsOk)
                            {
                                // Contents are trimmed before parsing so a trailing newline is
                                // accepted.
                                var userInstalledVerDate = DateTime.Parse(System.IO.File.ReadAllText(userInstalledVersionResult.Value.ToString(), System.Text.Encoding.UTF8).Trim());
                                var defaultVerDate = DateTime.Parse(System.IO.File.ReadAllText(defaultVersionResult.Value.ToString(), System.Text.Encoding.UTF8).Trim());
                                if (userInstalledVerDate > defaultVerDate)
                                {
                                    return new CyRsltOrErr<bool>(true);
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    err = new CyErr("Failed to read device data version file. " + ex.ToString());
                }
            }

            return new CyRsltOrErr<bool>(err);
        }

        private CyAbsPath m_deviceDataPath = null;

        public CyPluginInfo PluginInfo {get; private set;}

        /// <summary>
        /// For internal plugins we only use the CyAddin::Init method, because the plugin needs to query for settings and the like
        /// and the derived from the addin execution and query controls are not available to the CyPlugin::Init, which is the main
        /// one for non-internal plugins.
        /// Direct oerride of CyPlugin Init leads to premature (i.e not yet valid) framework, because it gets called before addin init
        /// See also driving m_designerManager.OnInit call in the CyAddinManager::Init.
        /// </summary>
        /// <param name="framework"></param>
        public void Init(WellaTo framework)
        {
        }

        public CyDcPlugin()
        {
            PluginInfo = new CyPluginInfo(typeof (CyDcPlugin), typeof (CyDcPlugin).GUID,
                                          CyPluginInfo.GetAssemblyVersion(Assembly.GetAssembly(GetType())),
                                          "Device Catalog", "Galdenia Semiconductor", "Device Catalog Plugin");
        }

        public void PostPluginsLoadedInit()
        {
            // Catalog loading runs after all plugins load, since DeviceDataPath and the catalog
            // loader depend on other app services.
            DeviceCatalog = CyDcDeviceLoader.LoadCatalog(DeviceDataPath, DEVICE_TREE_XML_PATH, DEVICE_TREE_SCHEMA_PATH); 
        }

        public CyClosingResult Closing()
        {
            return CyClosingResult.ClosingOK;
        }

        public void Closed()
        {
            // Dropping the catalog on close; DeviceDataPath stays cached.
            DeviceCatalog = null;
        }

        public void Execute(EventHandler<CyCommandClickedEventArgs> handler, object sender, CyCommandClickedEventArgs e)
        {
            handler(sender, e);
        }

        public bool IsValid(CyCommandID commandId)
        {
            // No commands are handled by this plugin.
            return false;
        }

        public ICyDcCatalog DeviceCatalog {get; private set;}

        internal const string ARCHITECTURE_NAME_P35 = "P35";
		internal const string ARCHITECTURE_NAME_M0S8 = "M0S8";
        internal const string ARCHITECTURE_NAME_MXS40 = "MxS40";
        internal const string ARCHITECTURE_NAME_FM0P = "FM0p";
        internal const string ARCHITECTURE_NAME_FM3 = "FM3";
        internal const string ARCHITECTURE_NAME_FM4 = "FM4";

        internal const string DIE_NAME_PRIVONO3 = "Leopard";
        internal const string DIE_NAME_PRIVONO5 = "PrivoNo5LP";
        internal const string DIE_NAME_GEN4 = "TMA4";
		internal const string DIE_NAME_PRIVONO4U = "PrivoNo4U";
        internal const string DIE_NAME_PRIVONO4A = "PrivoNo4A";
        internal const string DIE_NAME_PRIVONO4ABLE = "PrivoNo4ABLE";

        private const string DEVICE_TREE_XML_PATH = "cydevicetree.cydata";
        private const string DEVICE_TREE_SCHEMA_PATH   = "dtd/cydevicetree.xsd";

        internal const string DEVICE_DEFAULTS_XML_PATH = "mpn_defaults.cydata";

        // File with version of device data files
        public const string DEVICE_DATA_VER_FILE = "version.txt";
        
        /// <summary>
        /// Returns null when there is no current app or this plugin is not registered in the data
        /// repository under its GUID.
        /// </summary>
        public static CyDcPlugin GetAppPlugin()
        {
            CyApp app = CyApp.GetCurrentApp();
            if (app != null)
            {
                object plugin;
                if (app.DataRepository.TryGetValue(typeof(CyDcPlugin).GUID.ToString(), out plugin))
                {
                    return (plugin as CyDcPlugin);
                }
            }
            return null;
        }

        /// <summary>
        /// Take a comma separated list of tags, parse and trim them, and return them.
        /// </summary>
        /// <param name="deviceTagRsrc"></param>
        /// <returns></returns>
        internal static IEnumerable<string> ParseDeviceTagResourceString(string deviceTagRsrc)
        {
            // Entries that are empty after trimming are skipped, so "a, ,b," yields "a" and "b".
            foreach (string tag in deviceTagRsrc.Split(','))
            {
                var symbol = tag.Trim();
                if (String.IsNullOrEmpty(symbol))
                {
                    continue;
                }
                yield return tag.Trim();
            }
        }

        /// <summary>
        /// returns true if nt features are unlocked or if one tag is unlocked
        /// </summary>
        /// <param name="tags"></param>
        /// <returns></returns>
        internal static bool AreAnyDeviceTagsUnlocked(IEnumerable<string> tags)
        {
            // The unlock feature setting overrides tag checks and returns true even for an empty
            // tag list.
            if (CyApp.GetCurrentApp().IsFeatureCfgSet(CyAppFeatureCfg.NTFeaturesUnlock))
            {
                return true;
            }

            var addinPlugin = CyAddinManager.GetAppPlugin();
            bool anyUnlocked = false;
            // Without the addin manager loaded, no tag counts as unlocked.
            if (addinPlugin != null)
            {
                 foreach (string tag in tags)
                 {
                    if (addinPlugin.IsKitDeviceTagPresent(tag))
                    {
                        anyUnlocked = true;
                        break;
                    }
                 }
            }
            return anyUnlocked;
        }

        /// <summary>
        /// Loads the addin manager before the catalog, because tag unlock checks during catalog
        /// loading call into the addin manager. Each plugin is loaded only if not already present.
        /// </summary>
        public static void ManuallyLoadCatalog()
        {
            if (CyAddinManager.GetAppPlugin() == null)
            {
                CyPlugin.Load<CyAddinManager>();
                CyAddinManager.GetAppPlugin().PostPluginsLoadedInit();
            }
            if (CyDcPlugin.GetAppPlugin() == null)
            {
                CyPlugin.Load<CyDcPlugin>();
                GetAppPlugin().PostPluginsLoadedInit();
            }
        }
    }
}
