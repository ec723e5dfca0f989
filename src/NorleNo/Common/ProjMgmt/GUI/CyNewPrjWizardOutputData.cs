/*
 * Works out the starting choices for the new-project wizard: which kind of target (kit, module,
 * device, workspace or library) is picked, which device it stands for, and what initial content
 * the project gets. The constructor derives these from the wizard's input lists, an optional
 * example project and the last-used values kept in project-management settings, falling back step
 * by step to the catalog default device. For an example, the device comes from the example
 * browser's family or series name and from the selected_device entry in the example's project XML
 * file, with catalog replacement names followed. The LoadFromAutomation overloads overwrite the
 * chosen values for scripted library, design and workspace creation, and any property they leave
 * alone keeps what the constructor set.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Xml;

using NorleNo.Common.ProjMgmt.Model;

using NorleNo.Common.Db.DeviceDb.Catalog;

using NorleNo.Common.Base;
using NorleNo.JalneMex;

namespace NorleNo.Common.ProjMgmt.GUI
{
    /// <summary>
    /// Instances hold the wizard's current answers as settable properties; Device and
    /// MarketingSeries are not stored but recomputed from TargetTypeChosen and the matching target
    /// field each time they are read.
    /// </summary>
    public class CyNewPrjWizardOutputData
    {
        /////////////////////////////////////////////  Constants  /////////////////////////////////////////////

        #region enums

        /// <summary>
        /// An enumeration that defines the type of device selected.
        /// This is used to determine what the used selected or doubleclicked on the wizard.
        /// </summary>
        public enum TargetType
        {
            /// <summary>A target kit entry is selected.</summary>
            TARGET_KIT = 0,
            /// <summary>A target module entry is selected.</summary>
            TARGET_MODULE = 1,
            /// <summary>A target device entry is selected.</summary>
            TARGET_DEVICE = 2,
            /// <summary>The workspace entry is selected.</summary>
            WORKSPACE = 3,
            /// <summary> Library </summary>
            LIBRARY = 4,
        }

        /// <summary>
        /// An enumeration that defines the initial content of a new project.
        /// </summary>
        public enum ProjectContent
        {
            /// <summary> The default schematic. </summary>
            DEFAULT_SCHEMATIC = 0,
            /// <summary> An empty schematic. </summary>
            EMPTY_SCHEMATIC = 1,
            /// <summary> An example project. </summary>
            EXAMPLE_PROJECT = 2,
            /// <summary>
            /// Content taken from one of the user's saved templates; legal only while the templates
            /// manager lists at least one project.
            /// </summary>
            MY_TEMPLATE = 3,
        }

        #endregion
        /////////////////////////////////////////////  Constructor  /////////////////////////////////////////////

        public CyNewPrjWizardOutputData(CyNewPrjWizardInputData inputData,
                                        CyExamplePrjInfo examplePrjInfo,
                                        string examplePrjWksp, 
                                        string keywordFilterText)
        {
            // figure out what target type we're setting up as.
            TargetTypeChosen = GetTargetTypeFromInputData(inputData, examplePrjInfo);

            // from the Target type if it is one of the hardware options, we need to know exactly what how to make the device pick:
            if (examplePrjInfo != null)
            {
                // An example's device takes priority over the last-used device;
                // GetDeviceForExample itself ends with the catalog default, so the null check
                // below matters mainly for the last-used path.
                TargetDevice = GetDeviceForExample(examplePrjInfo, examplePrjWksp);
            }
            else
            {
                // Last selected Device
                TargetDevice = GetLastUsedDevice();
            }

            // A last-used part number the catalog does not know gives null here, so the catalog
            // default device is used instead.
            if (TargetDevice == null)
            {

                // If the example project does not have a device, get the default
                TargetDevice = CyDcPlugin.GetAppPlugin().DeviceCatalog.DefaultDevice;
            }
            // Only the first kit and module are preselected; an empty list leaves the field null,
            // and GetDevice then yields null for that target type.
            TargetKit = inputData.TargetKitList.Count > 0 ? inputData.TargetKitList[0] : null;
            TargetModule = inputData.TargetModuleList.Count > 0 ? inputData.TargetModuleList[0] : null;

            // An example always means EXAMPLE_PROJECT content; otherwise legality is judged
            // against the device of the chosen target type, so a kit target is checked against the
            // kit's part rather than TargetDevice.
            ProjectContentChosen = examplePrjInfo != null 
                                 ? CyNewPrjWizardOutputData.ProjectContent.EXAMPLE_PROJECT
                                 : GetLegalProjectContent(inputData, GetDevice(TargetTypeChosen, TargetDevice, TargetKit, TargetModule));

            // if a parameter is sent in, it will take precedence.
            if (!string.IsNullOrEmpty(examplePrjWksp))
            {
                // A workspace path wins over the example's selected project, so NewPrjItem wraps
                // the workspace instead; with neither, NewPrjItem stays null.
                NewPrjItem = new CyExampleWkspItem(examplePrjWksp);
            }
            else if (examplePrjInfo != null)
            {
                NewPrjItem = examplePrjInfo.SelectedProject;
            }

            ExampleFilterText = keywordFilterText;

            // LibraryProcessors are by default no processors...
            LibraryProcessors = new CyDcProcessor[0];
        }

        /// <summary>
        /// Looks up the part number stored as the last selection in the settings; the result is
        /// null when the catalog has no device by that name, which the constructor then replaces
        /// with the default device.
        /// </summary>
        private static ICyDcDevice GetLastUsedDevice()
        {
            CyPrjMgmtSettings prjMgmtSettings = CyApp.AquireSettings<CyPrjMgmtSettings>();

            ICyDcCatalog deviceCatalog = CyDcPlugin.GetAppPlugin().DeviceCatalog;
            ICyDcDevice result = deviceCatalog.GetDevice(prjMgmtSettings.LastSelectedDevice);
            return result;
        }

        /// <summary>
        /// Examples only ever produce LIBRARY or TARGET_DEVICE. Without an example, the first
        /// target type with entries is the baseline and the last-used setting may override it, but
        /// kit and module are accepted only when their list is non-empty. For instance, a stored
        /// "Target kit" with no kits but two modules keeps TARGET_MODULE from
        /// GetFirstLegalTargetType; any unrecognised stored text also keeps the baseline.
        /// </summary>
        private static TargetType GetTargetTypeFromInputData(CyNewPrjWizardInputData inputData, CyExamplePrjInfo exInfo)
        {
            TargetType result;

            if (exInfo != null)    // we're creating from an example.
            {
                if (exInfo.SelectedProject != null && exInfo.SelectedProject.PrjType == CyPrjType.LIBRARY)
                {
                    result = TargetType.LIBRARY;
                }
                else
                {
                    result = TargetType.TARGET_DEVICE;
                }
            }
            else
            {
                result = GetFirstLegalTargetType(inputData);

                // consult the last-used setting
                CyPrjMgmtSettings prjMgmtSettings = CyApp.AquireSettings<CyPrjMgmtSettings>();
                switch (prjMgmtSettings.LastSelectedTarget)
                {
                    case "Target kit":
                        if (inputData.TargetKitList.Count > 0)
                            result = TargetType.TARGET_KIT;
                        break;
                    case "Target module":
                        if (inputData.TargetModuleList.Count > 0)
                            result = TargetType.TARGET_MODULE;
                        break;
                    case "Target device":
                        // Device targets need no list entry, so this stored choice is always
                        // honoured.
                        result = TargetType.TARGET_DEVICE;
                        break;
                }
            }

            return result;
        }

        /// <summary>
        /// Priority is kit, then module, then device; device is the fallback because it needs no
        /// entry in the input lists.
        /// </summary>
        private static TargetType GetFirstLegalTargetType(CyNewPrjWizardInputData inputData)
        {
            TargetType result;
            if (inputData.TargetKitList.Count > 0)
            {
                result = CyNewPrjWizardOutputData.TargetType.TARGET_KIT;
            }
            else if (inputData.TargetModuleList.Count > 0)
            {
                result = CyNewPrjWizardOutputData.TargetType.TARGET_MODULE;
            }
            else
            {
                result = CyNewPrjWizardOutputData.TargetType.TARGET_DEVICE;
            }
            return result;
        }

        /// <summary>
        /// Tries contents in the order default schematic, my template, empty schematic;
        /// EXAMPLE_PROJECT is the last resort because IsLegalProjectContent always accepts it. This
        /// order differs from the enum's numeric order.
        /// </summary>
        private static ProjectContent GetFirstLegalProjectContent(CyNewPrjWizardInputData inputData, ICyDcDevice device)
        {
            ProjectContent result;
            if (IsLegalProjectContent(CyNewPrjWizardOutputData.ProjectContent.DEFAULT_SCHEMATIC, device, inputData.MyTemplatesMgr))
            {
                result = CyNewPrjWizardOutputData.ProjectContent.DEFAULT_SCHEMATIC;
            }
            else if (IsLegalProjectContent(CyNewPrjWizardOutputData.ProjectContent.MY_TEMPLATE, device, inputData.MyTemplatesMgr))
            {
                result = CyNewPrjWizardOutputData.ProjectContent.MY_TEMPLATE;
            }
            else if (IsLegalProjectContent(CyNewPrjWizardOutputData.ProjectContent.EMPTY_SCHEMATIC, device, inputData.MyTemplatesMgr))
            {
                result = CyNewPrjWizardOutputData.ProjectContent.EMPTY_SCHEMATIC;
            }
            else
            {
                result = CyNewPrjWizardOutputData.ProjectContent.EXAMPLE_PROJECT;
            }
            return result;
        }

        /// <summary>
        /// Decides whether a content kind can be offered for a device. The two schematic cases read
        /// from the device, so it must be non-null for them; MY_TEMPLATE only consults the
        /// templates manager and EXAMPLE_PROJECT is accepted unconditionally.
        /// </summary>
        internal static bool IsLegalProjectContent(ProjectContent projectContent, ICyDcDevice device, CyMyTemplatesMgr myTemplatesMgr)
        {
            bool result;
            switch (projectContent)
            {
                case CyNewPrjWizardOutputData.ProjectContent.DEFAULT_SCHEMATIC:
                    // If command line argument -.useperfdesigns is present then check if a pre-populated design is present for the device
                    // otherwise just check if the device contains the resource for default schematic
                    CyDcResource resource = device.GetResource(CyDevCatRsc.PROJECT_TEMPLATE);

                    // Either route is enough: with the performance-test argument a non-empty
                    // pre-populated design path qualifies, otherwise the device's template
                    // resource must be a string with text in it; a non-string resource counts as
                    // missing.
                    result =
                        (CyApp.Current.ContainsCommandLineArg("-.useperfdesigns") && !string.IsNullOrEmpty(CyNewPrjWizardData.GetPrePopulatedDesignPathForPerformanceTests(device))) ||
                        (resource != null && resource.IsString &&
                         !String.IsNullOrEmpty(resource.StringValue));
                    break;
                case CyNewPrjWizardOutputData.ProjectContent.EMPTY_SCHEMATIC:
                    // Empty schematics are gated by the device's marketing series rather than by
                    // the device itself.
                    result = device.MarketingSeries.AllowUserCustomization;
                    break;
                case CyNewPrjWizardOutputData.ProjectContent.EXAMPLE_PROJECT:
                    result = true;
                    break;
                case CyNewPrjWizardOutputData.ProjectContent.MY_TEMPLATE:
                    result = myTemplatesMgr.Projects.Count > 0;
                    break;
                default:
                    result = false;
                    break;
            }
            return result;
        }

        /// <summary>
        /// Starts from the first legal content, then prefers the last-used template type if it is
        /// still legal for this device. Example: last used was EmptySchematic and the series allows
        /// customization, so EMPTY_SCHEMATIC wins although DEFAULT_SCHEMATIC is also legal; without
        /// customization the first legal choice stands. Any other stored value leaves the first
        /// legal choice.
        /// </summary>
        internal static ProjectContent GetLegalProjectContent(CyNewPrjWizardInputData inputData, ICyDcDevice device)
        {
            // assume the known case first!.
            ProjectContent result = CyNewPrjWizardOutputData.GetFirstLegalProjectContent(inputData, device);
            
            CyPrjMgmtSettings settings = CyApp.AquireSettings<CyPrjMgmtSettings>();
            switch (settings.LastUsedNewProjectTemplateType)
            {
                case CyAutoPmNewPrjProjectTemplate.DefaultSchematic:
                    if (CyNewPrjWizardOutputData.IsLegalProjectContent(CyNewPrjWizardOutputData.ProjectContent.DEFAULT_SCHEMATIC, device, inputData.MyTemplatesMgr))
                    {
                        result = CyNewPrjWizardOutputData.ProjectContent.DEFAULT_SCHEMATIC;
                    }
                    break;
                case CyAutoPmNewPrjProjectTemplate.MyTemplate:
                    if (CyNewPrjWizardOutputData.IsLegalProjectContent(CyNewPrjWizardOutputData.ProjectContent.MY_TEMPLATE, device, inputData.MyTemplatesMgr))
                    {
                        result = CyNewPrjWizardOutputData.ProjectContent.MY_TEMPLATE;
                    }
                    break;
                case CyAutoPmNewPrjProjectTemplate.EmptySchematic:
                    if (CyNewPrjWizardOutputData.IsLegalProjectContent(CyNewPrjWizardOutputData.ProjectContent.EMPTY_SCHEMATIC, device, inputData.MyTemplatesMgr))
                    {
                        result = CyNewPrjWizardOutputData.ProjectContent.EMPTY_SCHEMATIC;
                    }
                    break;
                default:
                    break;
            }
            return result;
        }

        /// <summary>
        /// Treats the example browser's display name first as a marketing family and returns that
        /// family's default device. If no family has that name, families are scanned for a series
        /// with it, and the selected project picks its best device in the first such series; a
        /// matching series is passed over while no project is selected, and null comes back when
        /// nothing matches.
        /// </summary>
        private static ICyDcDevice GetDeviceFromExampleBrowserComboBox(CyExamplePrjInfo examplePrjInfo)
        {
            ICyDcDevice result = null;
            
            ICyDcCatalog deviceCatalog = CyDcPlugin.GetAppPlugin().DeviceCatalog;

            ICyDcMarketingFamily family = deviceCatalog.GetMarketingFamily(examplePrjInfo.MarketingDisplayName);
            if (null != family)
            {
                result = family.DefaultDevice;
            }
            else
            {
                foreach (ICyDcMarketingFamily fam in deviceCatalog.MarketingFamilies)
                {
                    ICyDcMarketingSeries series = fam.GetMarketingSeries(examplePrjInfo.MarketingDisplayName);
                    if (series != null && examplePrjInfo.SelectedProject != null)
                    {
                        result = examplePrjInfo.SelectedProject.GetBestDevice(series);
                        break;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Returns null for a null item or a library project, or when its part number can't be read
        /// or resolved; read failures are written to the message manager and an unknown part is
        /// reported as invalid new-project data.
        /// </summary>
        public static ICyDcDevice GetDeviceFromExampleProject(CyExamplePrjItem examplePrjItem)
        {
            ICyDcCatalog deviceCatalog = CyDcPlugin.GetAppPlugin().DeviceCatalog;
            ICyDcDevice result = null;

            if (examplePrjItem != null &&
                examplePrjItem.PrjType != CyPrjType.LIBRARY)
            {
                CyRsltOrErr<string> rsltOrErr = GetPrjDevicePN(examplePrjItem);
                if (rsltOrErr.IsOk)
                {
                    string possibleDev = rsltOrErr.Value;
                    string newDev = String.Empty;

                    // limit of 10 tries 
                    for (int i = 0; !deviceCatalog.DeviceIsValid(possibleDev, out newDev) && !String.IsNullOrEmpty(newDev) && i++ < 10; )
                    {
                        // The catalog may reject a part number and name a replacement; the loop
                        // follows replacements while a non-empty one is given. The counter check
                        // runs last, so at most ten replacements are followed, and the last name
                        // reached is looked up even if it is still not valid.
                        possibleDev = newDev;                    
                    }

                    result = deviceCatalog.GetDevice(possibleDev);

                    if (result == null)
                    {
                        // The message quotes the part number as read from the file, not the last
                        // replacement tried.
                        prj.NewProjDataInvalid(CyApp.CurrentMsgMgr, string.Format("PrivoNo Creator does not recognize the device {0}.", rsltOrErr.Value));
                    }
                }
                else
                {
                    CyApp.CurrentMsgMgr.WriteLine(String.Format("Failed to determine the device for code example: {0}, {1}", examplePrjItem.PrjName, rsltOrErr.Error.Message));
                }
            }

            return result;
        }

        /// <summary>
        /// The project's own device is used when the browser gave nothing or both agree on
        /// marketing series; otherwise the browser's choice wins. Example: the browser resolves a
        /// device in one series while the project file names a part in another, so the browser
        /// device is returned. A null result is then replaced by the first part found beside the
        /// workspace, and after that by the catalog default.
        /// </summary>
        private static ICyDcDevice GetDeviceForExample(CyExamplePrjInfo examplePrjInfo, string wkspcCanonical)
        {
            ICyDcDevice result = null;            
            ICyDcCatalog deviceCatalog = CyDcPlugin.GetAppPlugin().DeviceCatalog;
            
            ICyDcDevice fromBrowser = GetDeviceFromExampleBrowserComboBox(examplePrjInfo);
            ICyDcDevice fromProject = GetDeviceFromExampleProject(examplePrjInfo.SelectedProject);            
            if ((fromBrowser == null) ||
                (fromProject != null && fromProject.MarketingSeries == fromBrowser.MarketingSeries))
            {
                result = fromProject;
            }
            else
            {
                result = fromBrowser;                
            }            

            // Next fall back is a part found in the workspace's folder
            if (wkspcCanonical != null && result == null)
            {
                string wkspcDir;
                // Parts are searched in the directory containing the workspace file, not at the
                // workspace path itself.
                CyBasicPath.GetDirectoryName(wkspcCanonical, out wkspcDir);
                List<ICyDcDevice> wkspcDevs = CyNewPrjWizardInputData.GetAllPossibleParts(wkspcDir);
                if (wkspcDevs.Count > 0)
                {
                    result = wkspcDevs[0];
                }
            }

            // Final fall back is the default device
            if (result == null)
            {
                result = deviceCatalog.DefaultDevice;
            }

            return result;
        }

        /// <summary>
        /// Opens the example's project file read-only, sharing reads with others, and loads it as
        /// XML. The part number is the v attribute of a selected_device element at the third level
        /// below the document node. Open failures and load or lookup failures give different error
        /// messages; a file without such an element yields an OK result holding null.
        /// </summary>
        private static CyRsltOrErr<string> GetPrjDevicePN(CyExamplePrjItem prj)
        {
            string canonicalName = prj.ProjectCanonicalName;
            string result = null;
            try
            {
                using (FileStream stream = new FileStream(canonicalName, FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    try
                    {
                        using (XmlReader reader = XmlReader.Create(stream))
                        {
                            XmlDocument doc = new XmlDocument();
                            doc.Load(reader);

                            foreach (XmlNode cnode1 in doc)
                            {
                                foreach (XmlNode cnode2 in cnode1.ChildNodes)
                                {
                                    foreach (XmlElement element in cnode2.ChildNodes)
                                    {

                                        if (element.Name == "selected_device")
                                        {
                                            // A missing v attribute throws here and is caught
                                            // below as a read failure.
                                            result = element.Attributes["v"].Value;
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        return new CyRsltOrErr<string>(new CyErr(ex,
                                                                 string.Format(
                                                                     "Failed to read '{0}'  - Exception Message: {1}",
                                                                     canonicalName ?? string.Empty,
                                                                     ex.ToString())));
                    }
                }
            }
            catch (Exception ex)
            {
                return new CyRsltOrErr<string>(new CyErr(ex, string.Format(
                                                                         "Failed to open '{0}'  - Exception Message: {1}",
                                                                         canonicalName ?? string.Empty,
                                                                         ex.ToString())));
            }

            return new CyRsltOrErr<string>(result);
        }

        /////////////////////////////////////////////  Properties  /////////////////////////////////////////////

        public TargetType TargetTypeChosen { get; set; }
        /// <summary>
        /// Used directly only for TARGET_DEVICE; kit and module targets take their part from
        /// TargetKit or TargetModule instead.
        /// </summary>
        public ICyDcDevice TargetDevice { get; set; }
        public CyTargetKit TargetKit { get; set; }
        public CyTargetModule TargetModule { get; set; }
        public ProjectContent ProjectContentChosen { get; set; }
        public string ExampleFilterText { get; set; }
        public CyNewPrjItem NewPrjItem { get; set; }

        /// <summary>
        /// This is the name of the Creator Project  (CyPrj) file (not canonicalized)
        /// </summary>
        public string ProjectFileName { get; set; }

        /// <summary>
        /// This is the name of the Creator Workspace (CyWksp) file (not canonicalized)
        /// </summary>
        public string WorkspaceFileName { get; set; }

        /// <summary>
        /// This is the folder location where the file will go.  Possibly relative!
        /// </summary>
        public string Location { get; set; }

        /// <summary>
        /// This tells us if the Creator Project (possibly contained in in a Workspace will be part of an existing workspace, a new workspace or set of brand new projects/workspace.
        /// </summary>
        public CyWkspAction WkspAction { get; set; }

        /// <summary>
        /// Processors for a library project; the constructor and the design and workspace
        /// automation paths set it empty, and only the library automation path fills it.
        /// </summary>
        public IEnumerable<CyDcProcessor> LibraryProcessors { get; set; }

        public CyRsltOrErr<CyNewPrjCreationData> ProjectCreationData { get; set; }

        public IEnumerable<Tuple<CyAutoPmInternalExport.TargetIde, CyAutoPmInternalExport.Setting>> TargetIDEs { get; set; }
                
        /// <summary>
        /// Null whenever Device is null, such as for workspace and library targets or a kit or
        /// module that is not set.
        /// </summary>
        public ICyDcMarketingSeries MarketingSeries
        {
            get
            {
                if (Device != null)
                {
                    return Device.MarketingSeries;
                }
                return null;
            }
        }

        public ICyDcDevice Device
        {
            get
            {
                return GetDevice(TargetTypeChosen, TargetDevice, TargetKit, TargetModule);
            }
        }

        /// <summary>
        /// Workspace and library targets have no device and give null. For a kit or module the part
        /// comes from that object, and is null when that object is not set.
        /// </summary>
        internal static ICyDcDevice GetDevice(TargetType targetType, ICyDcDevice targetDevice, CyTargetKit targetKit, CyTargetModule targetModule)
        {
            ICyDcDevice result = null;
            switch (targetType)
            {
                case CyNewPrjWizardOutputData.TargetType.TARGET_DEVICE:
                    result = targetDevice;
                    break;
                case CyNewPrjWizardOutputData.TargetType.TARGET_KIT:
                    result = targetKit != null ? targetKit.Part : null;
                    break;
                case CyNewPrjWizardOutputData.TargetType.TARGET_MODULE:
                    result = targetModule != null ? targetModule.Part : null;
                    break;
                case CyNewPrjWizardOutputData.TargetType.WORKSPACE:
                    break;
                case CyNewPrjWizardOutputData.TargetType.LIBRARY:
                    // none
                    break;
                default:
                    break;
            }

            return result;
        }

        /// <summary>
        /// Configures a library project from an automation request. When adding to the current
        /// workspace, Location is that workspace's virtual directory and the given directory is
        /// ignored. Processor names that CreateFromName cannot resolve are skipped without notice,
        /// so the list may be shorter than requested.
        /// </summary>
        internal void LoadFromAutomation(CyAutoPmNewLibPrjInfo prjInfo)
        {
            this.TargetTypeChosen = TargetType.LIBRARY;
            this.ProjectFileName = prjInfo.PrjName;
            this.WorkspaceFileName = prjInfo.WksName;
            this.Location = prjInfo.AddToCurrentWks ? CyPrjMgr.GetAppPlugin().CurrentWrkspc.VirtualDirectoryName : prjInfo.WksOrPrjDir;

            // Is the new project is to be added to the current file...
            this.WkspAction = prjInfo.AddToCurrentWks ? CyWkspAction.AddToCurrentWksp : CyWkspAction.AddToNewWksp;

            IList<CyDcProcessor> procs = new List<CyDcProcessor>();
            CyRsltOrErr<CyDcProcessor> proc;
            foreach (string s in prjInfo.Processors)
            { 
                proc = CyDcProcessor.CreateFromName( s );
                if (proc.IsOk)
                {
                    procs.Add( proc.Value );
                }
            }
            this.LibraryProcessors = procs;
        }

        /// <summary>
        /// Part number beats kit, and kit beats module; when neither part number nor kit is given,
        /// a module target is assumed even if ModuleHw is also null. Kits and modules are matched
        /// by their ToString text, and Find leaves the field null when nothing matches. Fields for
        /// the other target kinds keep their constructor values.
        /// </summary>
        internal void LoadFromAutomation(CyAutoPmNewDsnPrjInfo prjInfo, List<CyTargetKit> kitHw, List<CyTargetModule> moduleHw)
        {
            if (prjInfo.PartNumber != null)
            {
                this.TargetTypeChosen = TargetType.TARGET_DEVICE;
                // GetDevice gives null for an unknown part number, and nothing here substitutes a
                // default.
                this.TargetDevice = CyDcPlugin.GetAppPlugin().DeviceCatalog.GetDevice(prjInfo.PartNumber);
            }
            else if (prjInfo.KitHw != null)
            {
                this.TargetTypeChosen = TargetType.TARGET_KIT;
                this.TargetKit = kitHw.Find( x => x.ToString() == prjInfo.KitHw );
            }
            else
            {
                this.TargetTypeChosen = TargetType.TARGET_MODULE;
                this.TargetModule = moduleHw.Find( x => x.ToString() == prjInfo.ModuleHw );
            }

            switch (prjInfo.TemplateEmptyOrPrePopulated)
            {
                case CyAutoPmNewPrjProjectTemplate.EmptySchematic:
                    this.ProjectContentChosen = ProjectContent.EMPTY_SCHEMATIC;
                    break;
                case CyAutoPmNewPrjProjectTemplate.DefaultSchematic:
                    this.ProjectContentChosen = ProjectContent.DEFAULT_SCHEMATIC;
                    break;
                case CyAutoPmNewPrjProjectTemplate.MyTemplate:
                    this.ProjectContentChosen = ProjectContent.MY_TEMPLATE;
                    break;
                default:
                    // Any other template kind falls back to the default schematic without checking
                    // whether it is legal for the device.
                    this.ProjectContentChosen = ProjectContent.DEFAULT_SCHEMATIC;
                    break;
            }

            this.ProjectFileName = prjInfo.PrjName;
            this.WorkspaceFileName = prjInfo.WksName;
            // Here the given directory wins and the current workspace's virtual directory is only
            // the fallback, the reverse of the library path, which prefers the workspace whenever
            // adding to it.
            this.Location = prjInfo.WksOrPrjDir ?? CyPrjMgr.GetAppPlugin().CurrentWrkspc.VirtualDirectoryName;

            // Is the new project is to be added to the current file...
            this.WkspAction = prjInfo.AddToCurrentWks ? CyWkspAction.AddToCurrentWksp : CyWkspAction.AddToNewWksp;
            
            this.LibraryProcessors = new List<CyDcProcessor>();            
        }

        /// <summary>
        /// Sets up an empty workspace; the add-to-current flag is not consulted, and target device,
        /// kit and module keep their constructor values.
        /// </summary>
        internal void LoadFromAutomation(CyAutoPmNewWksInfo wksInfo)
        {
            this.TargetTypeChosen = TargetType.WORKSPACE;                        
            this.ProjectFileName = wksInfo.PrjName;
            this.WorkspaceFileName = wksInfo.WksName;
            this.Location = wksInfo.WksOrPrjDir;

            // Is the new project is to be added to the current file...
            this.WkspAction = CyWkspAction.CreateEmptyWksp;

            this.LibraryProcessors = new List<CyDcProcessor>();
        }
    }
}
