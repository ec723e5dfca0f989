/*
 * Models a project bound to one selected device and manages its device, processor, toolchain and
 * PDL (peripheral driver library) settings. It also reads build metadata (bootloader, bootloadable
 * and variation sections) from the project's .cyfit file. A project comes from either the public
 * constructor (new project) or Restore (deserialized data). Both set the device first and then run
 * InitProjectPrivoNoExe, which creates the component manager, the DWR manager and the global tool
 * pages that the settings properties read through GlobalSettings. Restored projects then get
 * DeserializationCleanup and, later, PerformGlobalUpdates. Most setters raise OnModified so
 * listeners see the change.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text;
using NorleNo.Common.Base;
using NorleNo.Common.ProjMgmt.Toolchains;
using NorleNo.Common.ProjMgmt.Toolchains.GlobalSettings;
using NorleNo.Common.ProjMgmt.DWR;
using NorleNo.Common.ProjMgmt.PDL;
using NorleNo.Common.ProjMgmt.IDE.CmsisPack;
using NorleNo.Common.ProjMgmt.DatasheetGen;
using System.Xml;
using System.Xml.Serialization;
using System.Diagnostics;
using NorleNo.Common.ProjMgmt.Customizer;
using ICSharpCode.SharpZipLib.Zip;
using System.Security.Cryptography;
using NorleNo.Common.ProjMgmt.Model;
using NorleNo.Common.ProjMgmt.Templates;
using NorleNo.Common.Db.DeviceDb.Catalog;
using NorleNo.Common.ProjMgmt.Library;
using System.Collections;

namespace NorleNo.Common.ProjMgmt.Model
{
    public partial class CyPrjMgmtProjectPrivoNoExe : CyPrjMgmtProjectExe, ICyComponentManager
    {
        #region Constants
        /// <summary>
        /// The `new` modifier hides the base class constant of the same name, giving this project
        /// type its own build-property key for the temporary build directory.
        /// </summary>
        public new const String BP_BuildTempDir = "CyPrjMgmtProjectPrivoNoExe__BuildTempDir";
        public const String DYNAMIC_ECC_OFFSET = "CYAPP_ECC_OFFSET";

        public const String BootloaderProjType = "CYDEV_PROJ_TYPE";
        /// <summary>
        /// Section names passed to CyMultiArchiver.GetFileSection to pull typed sections out of the
        /// .cyfit file, as done by the GetBootloaderData, GetBootloadableData and
        /// GetVariationFromFitFile family below.
        /// </summary>
        public const String BootloaderSectionName = "BOOTLOADER_INFO";
        public const String BootloadableSectionName = "BOOTLOADABLE_INFO";
        public const String ProjectVariationSectionName = "PROJECT_VARIATION_INFO";
        public const string EccConfigDataFileName = "config.hex";
        public const string FlashProtectionFileName = "protect.hex";
        public const string EepromDataFileName = "eeprom.hex";
        private const UInt32 ACDMetaDataSize = 64;

        public const string CodeGenGenResultFile = "generated_files.txt";
        public const string CodeGenRefResultFile = "referenced_files.txt";

        public const String WarpResultsDepFile = "warp_dependencies.txt";
        public const String ElabResultsDepFile = "elab_dependencies.txt";

        internal const string CodeGenTemp = "codegentemp";
        public const string PdlFolderName = "pdl";
        #endregion Constants

        #region Members
        /// <summary>
        /// Backing field for SelectedDevice. Both constructors assign it before
        /// InitProjectPrivoNoExe runs, because that method reads it to decide which global tool
        /// pages to add.
        /// </summary>
        private ICyDcDevice m_selectedDevice;

        /// <summary>
        /// Resolved by display name in DeserializationCleanup. InitProjectPrivoNoExe sets it to
        /// null.
        /// </summary>
        private CyPrjMgmtComponent m_topComponent;

        /// <summary>
        /// InitProjectPrivoNoExe resets this to 0, so the deserializing constructor restores the
        /// saved value only after that call. PerformGlobalUpdates later hands it to
        /// ProjectComponentMgr.SetGeneration.
        /// </summary>
        private int m_curCompGeneration;

        /// <summary>
        /// When non-empty, PdlPath returns this value and ignores both the default and custom PDL
        /// settings.
        /// </summary>
        private String m_forcedPdlPath;

        /// <summary>
        /// Delegate wrapping UpdateProject, created once in InitProjectPrivoNoExe.
        /// </summary>
        private UpdateProjDel m_updateDel;
        #endregion Members

        #region Properties

        /// <summary>
        /// Created in InitProjectPrivoNoExe and disposed and set to null in Dispose. The device
        /// setter, BootComponent and the ECC and metadata queries all dereference it.
        /// </summary>
        public CyDWRMgr DWRMgr { get; private set; }

        public ICyDcDevice SelectedDevice
        {
            get { return m_selectedDevice; }
            set
            {
                ICyDcDevice dev = value;
                // True only when the processor count crosses between exactly one and more than
                // one. For example, 1 to 2 is true, 2 to 1 is true, 2 to 3 is false and 1 to 1 is
                // false. Only such a change alters the per-core folder layout.
                if (((dev.UsableProcessors.Count > 1 && m_selectedDevice.UsableProcessors.Count == 1) ||
                    (dev.UsableProcessors.Count == 1 && m_selectedDevice.UsableProcessors.Count > 1)))
                {
                    // Receives the new device while m_selectedDevice still holds the old one, so
                    // the method can compare both layouts.
                    UpdateCoreSpecificFolders(dev);
                }

                // execution order: UpdateCoreSpecificFolders then this
                m_selectedDevice = dev;

                // SelectedProcessors reads from the device just stored, so this checks whether the
                // current toolchain can still build for the new device's processors.
                ICyToolChain toolchain = GetToolchain(this.ToolchainID);
                if (toolchain != null)
                {
                    var procs = this.SelectedProcessors;
                    // A single unsupported processor type is enough to switch to the toolchain
                    // matched to the selected processor.
                    if (procs.Any(p => !toolchain.SupportedProcessorTypes.Contains(p.Type)))
                    {
                        // the toolchain doesn't support the processor; so, use the recommended one
                        SetToolchainToMatchSelectedProcessor();
                    }
                }
                
                // execution order: UpdateCoreSpecific then UpdateSelectedDevice (must be after PSOCIP-331 change)
                DWRMgr.UpdateSelectedDevice(m_selectedDevice);

                // This notify is needed for changes to the device which don't alter the description.
                OnModified(EventArgs.Empty);
                // Broadcast through the application-wide RfrMgr after the project has marked
                // itself modified, so other listeners learn of the device change.
                CyApp.GetCurrentApp().RfrMgr.RaiseEvent( CyRfrMgrAction.projDeviceChanged, this );
            }
        }

        public CyPackName PackExportSettings
        {
            get
            {
                // The TargetIdes tool is added in InitProjectPrivoNoExe only for MxS40 devices.
                // For any other device the cast yields null, and the getter falls back to a
                // default pack name built from the project file name.
                var settings = GlobalSettings.GetTool(CyPropertyPagesEnums.TargetIdes) as CyGlobalTargetIdesSettings;
                if (settings != null)
                {
                    return settings.PackExportSettings;
                }
                else
                {
                    return CyPackUtils.GetDefaultPackName(CanonicalName.FileNameWithoutExtension);
                }
            }
            // When the TargetIdes tool is absent, the assigned value is dropped and OnModified is
            // not raised.
            set
            {
                var settings = GlobalSettings.GetTool(CyPropertyPagesEnums.TargetIdes) as CyGlobalTargetIdesSettings;
                if (settings != null)
                {
                    settings.PackExportSettings = value;
                    OnModified(EventArgs.Empty);
                }
            }
        }

        public CyAutomation.CyAutoPmInternalExport.ISettings ExportSettings
        {
            get
            {
                var settings = GlobalSettings.GetTool(CyPropertyPagesEnums.TargetIdes) as CyGlobalTargetIdesSettings;
                if (settings != null)
                {
                    return settings.ExportSettings;
                }
                else
                {
                    // Same fallback rule as PackExportSettings: without the TargetIdes tool, an
                    // empty settings object is returned.
                    return GetEmptyExportSettings();
                }
            }
            set
            {
                var settings = GlobalSettings.GetTool(CyPropertyPagesEnums.TargetIdes) as CyGlobalTargetIdesSettings;
                if (settings != null)
                {
                    settings.ExportSettings = value;
                    OnModified(EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Hide from Intellisense because we do not want users using this one.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void SetUseDefaultPdl(Boolean useDefaultPdl)
        {
            // Stored as the Boolean.ToString text ("True" or "False"), which UseDefaultPdl parses
            // back with Boolean.TryParse.
            GlobalSettings.SetProperty(CyPropertyPagesEnums.PDL, CyToolChainSettings.ConvertCategory(CyToolChainSetting.Group.GENERAL), "Use Default PDL", useDefaultPdl.ToString());
            OnModified(EventArgs.Empty);
        }

        /// <summary>
        /// Hide from Intellisense because we do not want users using this one.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void SetCustomPdlPath(String value)
        {
            // Stored as given. CustomPdlPath maps an empty stored value to String.Empty, and
            // PdlPath then falls back to the default location.
            GlobalSettings.SetProperty(CyPropertyPagesEnums.PDL, CyToolChainSettings.ConvertCategory(CyToolChainSetting.Group.GENERAL), "Custom PDL", value);
            OnModified(EventArgs.Empty);
        }

        /// <summary>
        /// Hide from Intellisense because we do not want users using this one.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void SetForcedTemporaryPdlPath(String value)
        {
            // Held only in this field, not in GlobalSettings, and raises no OnModified. Passing
            // null or an empty string restores the normal PdlPath rules.
            m_forcedPdlPath = value;
        }

        public static CyAutomation.CyAutoPmInternalExport.ISettings GetEmptyExportSettings()
        {
            return CyGlobalTargetIdesSettings.GetEmptyExportSettings();
        }

        internal Boolean UseDefaultPdl
        {
            get
            {
                // A missing or unparsable "Use Default PDL" property triggers a debug assertion
                // and yields true, so PdlPath then uses the default location.
                CyRsltOrErr<String> result = GlobalSettings.GetPropertyAsString(CyPropertyPagesEnums.PDL, "Use Default PDL");
                if (result.IsOk)
                {
                    var str = result.Value;
                    Boolean rslt;
                    if (Boolean.TryParse(str, out rslt))
                    {
                        return rslt;
                    }
                }

                System.Diagnostics.Debug.Fail("couldn't get a value for the 'Use Default PDL' property. Assuming default is true");
                return true;
            }
        }

        public String PdlPath
        {
            get
            {
                // Precedence is: forced path first, then the custom path, then the
                // settings-supplied location for the device's PdlType. The custom path wins only
                // when Use Default PDL is false and the path is non-empty. For example, Use
                // Default PDL false with an empty custom path still returns the default location.
                if (String.IsNullOrEmpty(m_forcedPdlPath))
                {
                    var customPdlPath = CustomPdlPath;
                    if (!UseDefaultPdl && !String.IsNullOrEmpty(customPdlPath))
                    {
                        return customPdlPath;
                    }
                    else
                    {
                        return CyApp.AquireSettings<CyPrjMgmtSettings>().GetPdlLocation(SelectedDevice.PdlType);
                    }
                }
                else
                {
                    return m_forcedPdlPath;
                }
            }
        }

        internal String CustomPdlPath
        {
            get
            {
                // Returns String.Empty both when the property is missing and when it holds an
                // empty string. Callers cannot tell the two cases apart.
                CyRsltOrErr<String> result = GlobalSettings.GetPropertyAsString(CyPropertyPagesEnums.PDL, "Custom PDL");
                if (result.IsOk)
                {
                    var str = result.Value;
                    if (!String.IsNullOrEmpty(str))
                    {
                        return str;
                    }
                }
               
                // ok to fail to find the 'Custom PDL' setting, in which case the default value will be returned.
                return String.Empty; ;
            }
        }

        public ISet<CyPdlSwPackage> PdlSwPackages
        {
            get
            {
                // The PDL tool exists only for devices using driver-style APIs. Otherwise each
                // call returns a new empty set, so changes made to it are not kept.
                var settings = GlobalSettings.GetTool(CyPropertyPagesEnums.PDL) as CyGlobalPdlSettings;
                if (settings != null)
                {
                    return settings.SelectedPdlSwPackages;
                }
                else
                {
                    return new HashSet<CyPdlSwPackage>();
                }
            }
        }

        /// <summary>
        /// Every assignment, including the ones in both constructors, goes through the private
        /// setter and raises OnModified.
        /// </summary>
        public ICollection<Tuple<String, CyBuildType>> PdlIncludePaths 
        {
            get
            {
                return m_pdlIncludePaths;
            }
            private set
            {
                m_pdlIncludePaths = value;
                OnModified(EventArgs.Empty);
            }
        }
        private ICollection<Tuple<String, CyBuildType>> m_pdlIncludePaths;
        
        public ICollection<String> PdlDefines
        {
            get
            {
                return m_pdlDefines;
            }
            private set
            {
                m_pdlDefines = value;
                OnModified(EventArgs.Empty);
            }
        }
        private ICollection<String> m_pdlDefines;

        /// <summary>
        /// The PdlPath used during the last time codegen finished successfully
        /// </summary>
        internal String PdlPathForLastCodeGen
        {
            // Assigned in this file only by the deserializing constructor, from the saved project
            // data.
            get;
            private set;
        }

        /// <summary>
        /// The RelVersion used during the last time codegen finished successfully
        /// </summary>
        internal String PdlRelVersionForLastCodeGen
        {
            get;
            private set;
        }

        public override IEnumerable<CyDcProcessor> SupportedProcessors
        {
            get 
            {
                // Returns null when no device is set, and SelectedProcessors passes that null on.
                var device = SelectedDevice;
                if (device == null)
                    return null;
                return device.UsableProcessors;
            }
        }

        public override IEnumerable<CyDcProcessor> SelectedProcessors
        {
            get { return SupportedProcessors; }
            // Processors follow the device, so they cannot be set directly and the setter always
            // throws.
            set { throw new NotSupportedException(); }
        }

        /// <summary>
        /// This property is used only during deserialization, where the
        /// Boot-component cannot be immediately serialized because it
        /// may not have been restored by the time this project gets
        /// deserialized.  This value just stores the serialized value.
        /// 
        /// After the ProjectComponetMgr gets deserialized, the Boot-component
        /// in this project gets resolved based on what is stored in this property
        /// </summary>
        public String DeserializedBootCompVersion { get; private set; }

        public CyCompName BootComponent
        {
            get
            {
                // Asks the DWR component resource model for the selected boot version. This needs
                // DWRMgr, which is null after Dispose.
                var compsModel = this.DWRMgr.GetResourceModel<IDralaZaModel>(CyResourceType.Component);
                
                var boot = compsModel.GetSelectedBootVersion();
                return boot;
            }
        }

        public CyAbsPath GenArchitectureDir
        {
            get
            {
                // Builds the project directory, then GenFilesDirName, then the device family's
                // legacy name. The Value of each path result is taken without checking it.
                String legacyName = SelectedDevice.MarketingSeries.MarketingFamily.LegacyName;

                var absPath = GenFilesDir.Append(legacyName);
                return absPath.Value;
            }
        }
        public CySysPath GenArchitectureDirRelative
        {
            get
            {
                // Gives GenArchitectureDir relative to the project directory. The result's Value
                // is read directly.
                var rslt = CySysPath.TryMakeRelative(GenArchitectureDir, DirectoryName);
                return rslt.Value;
            }
        }

        public CyAbsPath GenFilesDir
        {
            get
            {
                CyAbsPath absPath = DirectoryName;
                var rslt = absPath.Append(GenFilesDirName);
                return rslt.Value;
            }
        }

        public CyErr GetBootloaderData(out CyBootloaderBuildData data)
        {
            // Reads from the .cyfit file that GetFitFilePath places in the project's virtual
            // directory, named after DisplayName.
            return GetBootloaderDataFromFitFile(GetFitFilePath(), out data);
        }

        public static CyErr GetBootloaderDataFromFitFile(string fitFile, out CyBootloaderBuildData data)
        {
            return CyMultiArchiver.GetFileSection(fitFile, BootloaderSectionName, out data);
        }

        public CyErr GetBootloadableData(out CyBootloadableBuildData data)
        {
            return GetBootloadableDataFromFitFile(GetFitFilePath(), out data);
        }

        public static CyErr GetBootloadableDataFromFitFile(string fitFile, out CyBootloadableBuildData data)
        {
            return CyMultiArchiver.GetFileSection(fitFile, BootloadableSectionName, out data);
        }

        public static CyErr GetVariationFromFitFile(string fitFile, out DralaLixProjectVariation variation)
        {
            var err = CyMultiArchiver.GetFileSection(fitFile, ProjectVariationSectionName, out variation);
            return err;
        }

        private DralaLixProjectVariation m_buildVariation;
        public DralaLixProjectVariation BuildVariation
        {
            get
            {
                return m_buildVariation;
            }
        }

        /// <summary>
        /// Overwrites m_buildVariation only on a successful read. A missing or unreadable .cyfit
        /// file leaves the previous value, which on first load is the enum default.
        /// </summary>
        private void UpdateBuildVariation()
        {
            DralaLixProjectVariation variation;
            var err = GetVariationFromFitFile(GetFitFilePath(), out variation);
            if (err.IsOk)
            {
                m_buildVariation = variation;
            }
        }

        /// <summary>
        /// Any exception from Path.Combine yields null, and the GetFileSection callers receive that
        /// null as the file name.
        /// </summary>
        private string GetFitFilePath()
        {
            try
            {
                // This is a hack, but right now until we change where the bootloader matadata is stored, this is the
                // only way to know the build type.
                return Path.Combine(VirtualDirectoryName, DisplayName + ".cyfit");
            }
            catch (Exception)
            {
                return null;
            }
        }

        public const int DEFAULT_APPLICATION_IMAGES = 1;
        public const int MULTI_APPLICATION_IMAGES = 2;
        /// <summary>
        /// For example, a Loadable build whose bootloader data reports ApplicationImages = 2
        /// returns 2. A Bootloader variation returns 1 without reading the file.
        /// </summary>
        public int GetBuildApplicationImageCount()
        {
            int ai = DEFAULT_APPLICATION_IMAGES;
            // Only loadable variations read the image count from the bootloader data; all others
            // report one image. A failed read of the bootloadable data also reports one image.
            if (this.BuildVariation == DralaLixProjectVariation.LoadableAndBootloader ||
                this.BuildVariation == DralaLixProjectVariation.Loadable)
            {
                CyBootloadableBuildData boot;
                var err = this.GetBootloadableData(out boot);
                if (err.IsOk)
                {
                    // The bootloadable section refers to bootloader data, which is resolved
                    // relative to the project's virtual directory.
                    var data = boot.GetBootloaderData(this.VirtualDirectoryName);
                    ai = data.ApplicationImages;
                }
            }
            return ai;
        }

        public String DebugTargetString
        {
            get
            {
                // The property result's Value is returned without checking IsOk.
                var rslt = GlobalSettings.GetPropertyAsString(CyPropertyPagesEnums.Debug, "Debug Target");
                return rslt.Value;
            }
        }
        public DralaLixProjectDebugTarget DebugTarget
        {
            get
            {
                String tar = DebugTargetString;
                // Defaults to ACD. Only the exact text "Bootloader" selects BOOTLOADER, so every
                // other string also ends as ACD.
                DralaLixProjectDebugTarget debugTarget = DralaLixProjectDebugTarget.ACD;
                if (tar == "Bootloader")
                {
                    debugTarget = DralaLixProjectDebugTarget.BOOTLOADER;
                }
                else if (tar.StartsWith("Application Code and Data"))
                {
                    debugTarget = DralaLixProjectDebugTarget.ACD;
                }
                return debugTarget;
            }
        }

        /// <summary>
        /// True only for Loadable or LoadableAndBootloader variations, when the system model
        /// answers boot queries and reports ECC supported, ECC disabled and configuration stored in
        /// ECC. For example, Loadable with EccSupported = true, EccEnabled = false and
        /// StoreConfigInEcc = true gives true. Setting EccEnabled = true gives false.
        /// </summary>
        public Boolean UseDynamicFlashOffset(DralaLixProjectVariation variation)
        {
            ICyResourceModel resModel = DWRMgr.GetResourceModel(CyResourceType.System);
            ICyBootConfigurationQuery bootQuery = resModel as ICyBootConfigurationQuery;
            if (bootQuery != null)
            {
                if (variation == DralaLixProjectVariation.Loadable ||
                    variation == DralaLixProjectVariation.LoadableAndBootloader)
                {
                    return bootQuery.EccSupported && !bootQuery.EccEnabled && bootQuery.StoreConfigInEcc;
                }
            }
            return false;
        }

        /// <summary>
        /// These three members forward to ProjectComponentMgr, which must be non-null; Dispose sets
        /// it to null.
        /// </summary>
        public Boolean AreCustomizersAllowed()
        {
            return ProjectComponentMgr.AreCustomizersAllowed();
        }
        public Boolean AskUserForPermissionToLoadCustomizer()
        {
            return ProjectComponentMgr.AskUserForPermissionToLoadCustomizer();
        }
        public Boolean HasCustomizer()
        {
            return ProjectComponentMgr.HasCustomizer();
        }

        #endregion Properties

        #region Support for MiscFeatures

        public CyAdditionalToolChainFlags AdditionalToochainFlags
        {
            get 
            {
                // Both constructors assign the Lazy wrapper, so GetAdditionalToolFlags runs on
                // first access and its result is reused afterwards.
                if (m_additionalToolchainFlags == null)
                    return null;
                return m_additionalToolchainFlags.Value;
            }
        }
        private Lazy<CyAdditionalToolChainFlags> m_additionalToolchainFlags;

        #endregion

        public CyLibrary Library
        {
            get 
            {
                // Returns null once Dispose has cleared the component manager.
                if (ProjectComponentMgr != null)
                {
                    return ProjectComponentMgr.Library;
                }
                return null;
            }
        }

        private CyRfrMgr RfrMgr
        {
            // Looked up from the current application on every access rather than cached.
            get { return CyApp.GetCurrentApp().RfrMgr; }
        }

        #region Initialization operations
        /// <summary>
        /// Creates fresh managers and registers global tool pages. The debug and customizer pages
        /// are always added. The fitter page is added only when a fitter exists for the device, PDL
        /// only for driver-style API devices, and target IDE export only for MxS40. The decisions
        /// read m_selectedDevice, which must already be set.
        /// </summary>
        private void InitProjectPrivoNoExe()
        {
            ProjectComponentMgr = new CyPrjMgmtComponentMgr();
            m_topComponent = null;
            DWRMgr = new CyDWRMgr(this);
            m_updateDel = new UpdateProjDel(UpdateProject);

            // set up the global tools that should appear on the Build Settings tabs
            var fitSettingsTool = TryGetFitter();
            if (fitSettingsTool != null)
            {
                GlobalSettings.AddGlobalTools(fitSettingsTool.CreateSettings());
            }
            GlobalSettings.AddGlobalTools(CyGlobalDebugSettings.Create());
            GlobalSettings.AddGlobalTools(CyGlobalCustomizerSettings.Create());
            if (CyDcUtils.UsesDriverStyleApis(m_selectedDevice))
            {
                GlobalSettings.AddGlobalTools(CyGlobalPdlSettings.Create(SelectedDevice, GetMiddlewareSet));
            }
            if (CyDcUtils.IsMxS40(m_selectedDevice))
            {
                GlobalSettings.AddGlobalTools(CyGlobalTargetIdesSettings.Create());
            }

            // The deserializing constructor overwrites this reset with the saved generation after
            // this method returns.
            m_curCompGeneration = 0;
        }

        /// <summary>
        /// First the protected constructor builds the object, then this class's
        /// DeserializationCleanup runs (it calls the base version first). On failure the half-built
        /// project is disposed and only the error is returned. On success the component manager is
        /// fixed up, and IsModified is set from WasFixedUp so that a project changed during loading
        /// shows as modified.
        /// </summary>
        public static CyRsltOrErr<CyPrjMgmtProjectPrivoNoExe> Restore(ICyBaseContainer parent, CyPrjMgmtProjectPrivoNoExeSerialize serializedData)
        {
            var proj = new CyPrjMgmtProjectPrivoNoExe(serializedData);

            CyErr err = proj.DeserializationCleanup(parent, serializedData);
            if (err.IsNotOk)
            {
                proj.Dispose();
                return new CyRsltOrErr<CyPrjMgmtProjectPrivoNoExe>(err);
            }

            proj.ProjectComponentMgr.DeserializationCleanup(proj, serializedData.ComponentManager);

            // Any call from this point on to set the IsModified flag to false must instead call
            // our super class's IsModified since otherwise the modified flag will be stuck at true.
            proj.IsModified = serializedData.WasFixedUp;

            return new CyRsltOrErr<CyPrjMgmtProjectPrivoNoExe>(proj);
        }

        protected CyPrjMgmtProjectPrivoNoExe(CyPrjMgmtProjectPrivoNoExeSerialize serializedData) : base(serializedData)
        {
            // Set before InitProjectPrivoNoExe, whose global tool choices depend on the device.
            m_selectedDevice = CreateDevice(serializedData.SelectedDevice);

            m_additionalToolchainFlags = new Lazy<CyAdditionalToolChainFlags>(GetAdditionalToolFlags);

            PdlIncludePaths = (serializedData.PdlIncludePaths != null) ? serializedData.PdlIncludePaths : new SortedSet<Tuple<String, CyBuildType>>();
            PdlDefines = (serializedData.PdlDefines != null) ? serializedData.PdlDefines : new SortedSet<String>();
            PdlPathForLastCodeGen = serializedData.PdlPathForLastCodeGen;
            PdlRelVersionForLastCodeGen = serializedData.PdlRelVersionForLastCodeGen;
            DeserializedBootCompVersion = serializedData.BootComponent;

            InitProjectPrivoNoExe();

            // Must follow InitProjectPrivoNoExe, which resets the generation to 0.
            m_curCompGeneration = serializedData.CurCompGeneration;
            
            // Replaces the empty component manager that InitProjectPrivoNoExe created with one
            // rebuilt from the serialized data.
            this.ProjectComponentMgr = new CyPrjMgmtComponentMgr(serializedData.ComponentManager);

            // Reads the build variation from the .cyfit file on disk. If the file cannot be read,
            // the default value is kept.
            this.UpdateBuildVariation();
        }

        public CyPrjMgmtProjectPrivoNoExe(CyAbsPath canonicalName, ICyDcDevice device) : base(canonicalName)
        {
            m_selectedDevice = device;

            m_additionalToolchainFlags = new Lazy<CyAdditionalToolChainFlags>(GetAdditionalToolFlags);

            CyToolchainMgr mgr = CyToolchainMgr.GetAppPlugin();
            if (mgr != null)
            {
                // Chooses the plugin's default toolchain for the first usable processor type of
                // the device. The toolchain stays unset if the plugin is unavailable.
                var defaultToolchain = mgr.GetDefaultToolchainForProcessor(this.SelectedProcessors.First().Type);
                this.ToolchainID = defaultToolchain.Guid;
            }

            PdlIncludePaths = new SortedSet<Tuple<String, CyBuildType>>();
            PdlDefines = new SortedSet<String>();
            InitProjectPrivoNoExe();
            // A new project is complete once constructed, so it tells DWRMgr immediately. Restored
            // projects do this later in PerformGlobalUpdates.
            ProjectComponentMgr.SetParent(this, true);

            DWRMgr.ProjectFullyLoaded(this);
        }

        protected override void Dispose(Boolean isDisposing)
        {
            if (isDisposing)
            {
                // Ticket distribution for this project is suspended while the managers are torn
                // down and resumes when the using block disposes. The component manager closes
                // before the DWR manager, and both are set to null so a repeated Dispose skips
                // them.
                using (RfrMgr.SuspendDistributeTkts(this.DisplayName))
                {
                    if (ProjectComponentMgr != null)
                    {
                        ProjectComponentMgr.Close();
                        ProjectComponentMgr = null;
                    }

                    if (DWRMgr != null)
                    {
                        DWRMgr.Dispose();
                        DWRMgr = null;
                    }
                }
            }

            base.Dispose(isDisposing);
        }

        #endregion Initialization operations

        #region Section overrides

        protected override void OnNamesChanged(CyAbsPath oldCanonicalName, CyAbsPath newCanonicalName)
        {
            base.OnNamesChanged(oldCanonicalName, newCanonicalName);

            // After the base class updates names, the component manager is given the old and new
            // canonical names as strings.
            this.ProjectComponentMgr.Rename(oldCanonicalName.ToString(), newCanonicalName.ToString());
            
        }

        protected override CyErr CreateAdditionalRenameActions(String newDisplayName, CyAbsPath newCanonicalName,
                            List<CyPrjMgmtItem.ICyRenameAction> actions, HashSet<CyPrjMgmtItem> alreadyProcessedItems,
                            HashSet<CyAbsPath> alreadyProcessedFiles, CyPrjMgmtItem.CyRenameOptionFilesBehavior renameOptionalFiles)
        {
            // Any datasheet should be renamed as well.
            String outputFn = NordaVexGenGenerator.GetOutputDatasheetName(this.CanonicalName.FileNameWithoutExtension, true);
            // The datasheet name is derived from the project file name and looked up in the
            // project directory. If no such file exists, only the base rename actions are created.
            String fullFn = Path.Combine(this.CanonicalName.DirectoryName.ToString(), outputFn);
            CyErr err;
            if (CyFile.Exists(fullFn, out err))
            {
                String newOutput = NordaVexGenGenerator.GetOutputDatasheetName(newCanonicalName.FileNameWithoutExtension, true);
                var existingFn = CyAbsPath.Convert(fullFn).Value;
                // The rename action moves the datasheet to the name derived from the new project
                // name and directory. A creation error returns early, before the base class adds
                // its actions.
                var renameFn = CyPrjMgmtItem.CyRenameAction.Create(existingFn, newOutput, this.CanonicalName.DirectoryName, newCanonicalName.DirectoryName, null);
                if (renameFn.IsNotOk)
                {
                    return renameFn.Error;
                }

                actions.Add(renameFn.Value);

                // Marked as processed so the base class does not create a second action for the
                // same file.
                alreadyProcessedFiles.Add(existingFn);
            }

            return base.CreateAdditionalRenameActions(newDisplayName, newCanonicalName, actions, alreadyProcessedItems,
                alreadyProcessedFiles, renameOptionalFiles);
        }

        internal override System.Xml.Serialization.IXmlSerializable CreateSerializationObject()
        {
            // The serialization object captures this project's state.
            return new CyPrjMgmtProjectPrivoNoExeSerialize(this);
        }

        protected CyErr DeserializationCleanup(ICyBaseContainer parent, CyPrjMgmtProjectPrivoNoExeSerialize serializedData)
        {
            var err = base.DeserializationCleanup(parent, serializedData);

            if (err.IsOk)
            {
                // An empty saved name clears the top component. Otherwise every directory is
                // searched by display name. A missing component is recorded as an error, but the
                // remaining steps still run.
                if (String.IsNullOrEmpty(serializedData.TopComponentName))
                {
                    TopComponent = null;
                }
                else
                {
                    m_topComponent = this.FindItemByDisplayName<CyPrjMgmtComponent>(serializedData.TopComponentName,
                                                                                    SearchOption.AllDirectories, false);
                    if (TopComponent == null)
                    {
                        err = new CyErr(CyPrjMgmtResource.NoSuchTopComponentFound, this.DisplayName, serializedData.TopComponentName);
                    }
                }

                // A saved PDL path that differs from the current default location for the device's
                // PdlType becomes a custom path. For example, saved path X with default Y gives
                // Use Default PDL = false and Custom PDL = X. An empty path, or one equal to the
                // default, leaves the settings untouched.
                if (CyDcUtils.UsesDriverStyleApis(m_selectedDevice) &&
                    !String.IsNullOrEmpty(serializedData.PdlPath) && serializedData.PdlPath != CyApp.AquireSettings<CyPrjMgmtSettings>().GetPdlLocation(m_selectedDevice.PdlType))
                {
                    this.SetUseDefaultPdl(false);
                    this.SetCustomPdlPath(serializedData.PdlPath);
                }

                if (CyDcUtils.UsesDriverStyleApis(m_selectedDevice) && this.SelectedDevice.UsableProcessors.Count() > 1)
                {
                    // Each processor of a multi-core device expects a folder named by
                    // GenCoreFolderName for its index. If that folder is missing, the name with
                    // the swapped index is tried (index 0 tries 1, any other index tries 0), and a
                    // match is renamed to the expected name. A rename error stops the loop and
                    // becomes the returned error.
                    int i = 0;
                    foreach (var p in SelectedDevice.UsableProcessors)
                    {
                        String cur = CyPrjTemplates.GenCoreFolderName(p, i); // i.e. CyCortexM4_0
                        CyPrjMgmtFolder curFolder = this.FindItemByDisplayName<CyPrjMgmtFolder>(cur, SearchOption.TopDirectoryOnly, true);
                        if (curFolder == null)
                        {
                            // folder with this name does not exist; is this possibly a PrivoNo 6 project from before 5.1 SP1?
                            String old = cur;
                            cur = CyPrjTemplates.GenCoreFolderName(p, 0 == i ? 1 : 0);
                            curFolder = this.FindItemByDisplayName<CyPrjMgmtFolder>(cur, SearchOption.TopDirectoryOnly, true);
                            if (curFolder != null)
                            {
                                // yep, the folder name on disk doesn't match what we expect; so, rename
                                err = curFolder.Rename(old, CyPrjMgmtItem.CyRenameOptionFilesBehavior.PROMPT_USER);
                                if (err.IsNotOk) break;
                            }
                        }
                        ++i;
                    }
                }
            }

            return err;
        }

        public override void PerformGlobalUpdates()
        {
            // Event registration and cache refresh come first, so the customizer check below sees
            // current component data.
            ProjectComponentMgr.RegisterForEvents();

            ProjectComponentMgr.UpdateCaches();

            var projMgr = CyPrjMgr.GetAppPlugin();

            if (projMgr.EnableCustomizerBuild)
            {
                // A customizer build runs only when the project manager enables it, a customizer
                // exists and the user grants permission.
                if (ProjectComponentMgr.HasCustomizer() && ProjectComponentMgr.AskUserForPermissionToLoadCustomizer())
                {
                    String err;
                    CyCustomizerBuilder.BuildIfNeeded(this, out err);
                }
            }

            // DWRMgr is told the project is fully loaded only after any customizer build. The
            // saved component generation is applied last.
            DWRMgr.ProjectFullyLoaded(this);

            ProjectComponentMgr.SetGeneration(m_curCompGeneration);
        }
        #endregion Section overrides

        #region Private engine operations

        internal IEvreRen TryGetFitter()
        {
            var projMgr = CyPrjMgr.GetAppPlugin();
            // The fitter is looked up per selected device and may be null, which
            // InitProjectPrivoNoExe checks before adding its settings page.
            var fitter = projMgr.GetFitter(SelectedDevice);
            return fitter;
        }

        #endregion Private engine operations

        public static byte[] GetBootloaderMetaData(CyPrjMgmtProjectPrivoNoExe btldrProject, CyBootloaderBuildData btldr)
        {
            // Uses 2 images for a multi-application bootloader and 1 otherwise. The count is
            // passed to the layout as a byte.
            int buildCount = (btldr.IsMultiApp) ? CyPrjMgmtProjectPrivoNoExe.MULTI_APPLICATION_IMAGES : CyPrjMgmtProjectPrivoNoExe.DEFAULT_APPLICATION_IMAGES;
            var resModel = btldrProject.DWRMgr.GetResourceModel(CyResourceType.System);
            var bootQuery = resModel as ICyBootConfigurationQuery;
            // True only when the system model answers boot queries and reports ECC as supported
            // but not enabled.
            var legacyEccEnabled = (bootQuery != null) && bootQuery.EccSupported && !bootQuery.EccEnabled;

            // The flag passed to LayoutBtldrData is true only when the device is not PrivoNo 3,
            // despite the variable name; a PrivoNo 3 device yields false.
            var isPrivono3 = !CyDcUtils.IsPrivoNo3(btldrProject.SelectedDevice);
            byte[] configData = TelteTiaHexFile.BootloaderMetaData.LayoutBtldrData(isPrivono3, btldr.Version,
                                 btldr.CommunicationChecksum, (byte)buildCount, legacyEccEnabled,
                                 btldr.HasCopierFunctionAvailable, btldr.IsLauncher);
            return configData;
        }
    }
}
