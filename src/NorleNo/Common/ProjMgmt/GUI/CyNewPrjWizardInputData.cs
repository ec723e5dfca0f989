/*
 * Builds the choices a new-project wizard shows: target kits, target modules, a default project
 * location, the parent container and a template manager, all computed once in the constructor. Kit
 * entries come from scanning each installed kit's directory for .cyprj files and looking up the
 * device each one selects in the device catalog. Module entries are catalog devices whose module
 * resource is true. Both lists are sorted by name, and when the saved last-selected name matches,
 * an extra entry built with true is put first, so that kit or module also keeps its sorted
 * position. Directories or files that can't be read are skipped instead of raising errors.
 */
using System;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using System.Text.RegularExpressions;

using NorleNo.Common.Base;
using NorleNo.Common.Db.DeviceDb.Catalog;

using NorleNo.Common.ProjMgmt.Model;
using NorleNo.Common.ProjMgmt.GUI.Properties;

namespace NorleNo.Common.ProjMgmt.GUI
{
    public class CyNewPrjWizardInputData
    {
        [CLSCompliant(false)]
        public List<CyTargetKit> TargetKitList { get; private set; }
        [CLSCompliant(false)]
        public List<CyTargetModule> TargetModuleList { get; private set; }
        [CLSCompliant(false)]
        public string DefaultProjectPath { get; private set; }
        [CLSCompliant(false)]
        public ICyProjectContainer RequiredParentContainer { get; private set; }
        [CLSCompliant(false)]
        public ICyProjectContainer AvailableParentContainer
        {
            get
            {
                // With no required parent, the wizard offers the application's current workspace
                // instead.
                return RequiredParentContainer ?? CyPrjMgr.GetAppPlugin().CurrentWrkspc;
            }
        }
        [CLSCompliant(false)]
        public CyMyTemplatesMgr MyTemplatesMgr { get; private set; }

        public CyNewPrjWizardInputData(ICyProjectContainer requiredParentContainer)
        {
            RequiredParentContainer = requiredParentContainer;
            TargetKitList = AllTargetKit();
            TargetModuleList = AllTargetModule();
            DefaultProjectPath = CyApp.AquireSettings<CyNewProjectDialogSettings>().DefaultLocation;
            MyTemplatesMgr = new CyMyTemplatesMgr();
        }

        private static List<CyTargetKit> AllTargetKit()
        {
            CyAddinManager plugin = CyAddinManager.GetAppPlugin();
            List<CyTargetKit> kitList = new List<CyTargetKit>();
            CyTargetKit mruTargetKit = null;
            CyPrjMgmtSettings settings = CyApp.AquireSettings<CyPrjMgmtSettings>();
            string mruKitName = settings.LastSelectedKitName;
            // Each kit is paired with every distinct device found in its project files, so one kit
            // can yield several entries.
            foreach (var kit in plugin.Kits)
            {
                foreach (var part in GetAllPossibleParts(kit.Directory))
                {
                    CyTargetKit tk = new CyTargetKit(kit, part, false);
                    // If several kit and part pairs share the saved name, the last one found
                    // becomes the front entry.
                    if (tk.Name == mruKitName)
                    {
                        mruTargetKit = new CyTargetKit(kit, part, true);
                    }
                    // Duplicates are judged by CyTargetKit's own equality, so the same pair from
                    // two kits may or may not collapse.
                    if (!kitList.Contains(tk))
                    {
                        kitList.Add(tk);
                    }
                }
            }
            List<CyTargetKit> newKitList = new List<CyTargetKit>(kitList);
            // Sorting happens before the last-selected entry is inserted, so that entry stays at
            // index 0 whatever its name.
            newKitList.Sort(delegate(CyTargetKit x, CyTargetKit y)
            {
                return x.Name.CompareTo(y.Name);
            });
            if (mruTargetKit != null)
            {
                newKitList.Insert(0, mruTargetKit);
            }
            return newKitList;
        }

        // use catalog
        private static List<CyTargetModule> AllTargetModule()
        {
            List<CyTargetModule> moduleList = new List<CyTargetModule>();
            CyTargetModule mruTargetModule = null;
            CyPrjMgmtSettings settings = CyApp.AquireSettings<CyPrjMgmtSettings>();
            string mruHardware = settings.LastSelectedModuleName;
            var catalog = CyDcPlugin.GetAppPlugin().DeviceCatalog;
            // Only devices that have the module resource and whose value is true count as modules.
            List<ICyDcDevice> moduleCatalogs = catalog.GetDevices().Where(device => device.HasResource(CyDevCatRsc.MODULE) &&
                device.GetResource(CyDevCatRsc.MODULE).BoolValue).ToList();
            ICyDcDevice matchingDevice = null;
            if (mruTargetModule == null)
            {
                // Find returns the first module whose part number equals the saved name, or null
                // when nothing matches.
                matchingDevice = moduleCatalogs.Find(module => module.PartNumber == mruHardware);
                if (matchingDevice != null)
                    mruTargetModule = new CyTargetModule(matchingDevice, true);
            }
            moduleList.AddRange(moduleCatalogs.Select(module => new CyTargetModule(module, false)));
            List<CyTargetModule> newModuleList = new List<CyTargetModule>(moduleList);
            newModuleList.Sort(delegate(CyTargetModule x, CyTargetModule y)
            {
                return x.Name.CompareTo(y.Name);
            });
            if (mruTargetModule != null)
            {
                newModuleList.Insert(0, mruTargetModule);
            }
            return newModuleList;
        }

        public static List<ICyDcDevice> GetAllPossibleParts(string kitPath)
        {
            // The group captures the first selected_device attribute value up to its closing
            // quote, so a project file with several such tags contributes only its first device.
            Regex reSelectedDevice = new Regex(@"<selected_device v="""
                + @"([^\""]+)",
                RegexOptions.Compiled);
            List<ICyDcDevice> partsList = new List<ICyDcDevice>();
            string[] cyprjFilePaths;

            try
            {
                // The search includes subdirectories, so projects nested anywhere under the kit
                // path are read.
                cyprjFilePaths = Directory.GetFiles(
                    kitPath,
                    @"*.cyprj",
                    SearchOption.AllDirectories);
            }
            catch
            {
                // A missing or inaccessible kit directory gives an empty list, and that kit adds
                // no entries.
                return partsList;
            }

            foreach (var cyprjFilePath in cyprjFilePaths)
            {
                string fileContent;
                try
                {
                    fileContent = File.ReadAllText(cyprjFilePath);
                }
                catch
                {
                    continue;
                }
                var matchDevice = reSelectedDevice.Match(fileContent);
                if (matchDevice.Success)
                {
                    var catalog = CyDcPlugin.GetAppPlugin().DeviceCatalog;
                    var partNumber = matchDevice.Groups[1].Value;
                    // A part number unknown to the catalog is dropped, and Contains keeps each
                    // device once even when many projects select it.
                    var device = catalog.GetDevice(partNumber);

                    if (device != null && !partsList.Contains(device))
                    {
                        partsList.Add(device);
                    }
                }
            }
            return partsList;
        }
    }
}
