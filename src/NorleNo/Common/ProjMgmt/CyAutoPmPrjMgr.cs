/*
 * Gives automation clients access to the application's project manager: toolchains, build
 * configurations, workspaces, project creation, builds and datasheet generation. The project
 * manager plugin is held through a weak reference and reached through GetPrjMgr. The toolchain
 * manager and device catalog are fetched from their plugins on demand. Most public members put
 * their work in a lambda run by SafeCall or SafeCallCustom, collect any out values in captured
 * locals, and copy them to the out parameters afterwards. New design, library and workspace
 * creation fills a CyNewPrjWizardData, asks it for creation data, then calls
 * PerformNewProjCreationAndOpenInCreator. Build-style operations are started by the Start methods
 * and waited on by polling loops that pump window messages.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using NorleNo.Common.Base;
using NorleNo.Common.Db.DeviceDb.Catalog;
using NorleNo.Common.ProjMgmt.GUI;
using NorleNo.Common.ProjMgmt.Model;
using NorleNo.Common.ProjMgmt.Toolchains;
using NorleNo.JalneMex;
using NorleNo.Framework;
using System.Windows.Forms;
using System.Threading;
using System.Diagnostics.CodeAnalysis;

namespace NorleNo.Common.ProjMgmt
{
    public class CyAutoPmPrjMgr : CyAutoFwkBase, ICyAutoPmPrjMgr
    {
        /// <summary>
        /// Resource key looked up on the chosen device in CreateNewDsnPrj. A missing, non-string or
        /// empty resource under this key means the device is treated as having no pre-populated
        /// template.
        /// </summary>
        private const CyDevCatRsc PrePopulatedTemplateRsc = (CyDevCatRsc)88;

        /// <summary>
        /// Weak, so this automation object does not by itself keep the project manager alive; only
        /// GetPrjMgr reads this field, while CurrentWks and CreateNewEmptyWks ask the plugin
        /// directly.
        /// </summary>
        private readonly WeakReference m_prjMgr;
        /// <summary>
        /// These three child objects are built once in the constructor, and their getters hand back
        /// the same instances on every read.
        /// </summary>
        private ICyAutoPmDevCat m_devCatalog;
        private ICyAutoPmExPrjBrowser m_exPrjBrowser;
        private ICyAutoPmKitBrowser m_kitBrowser;

        /// <summary>
        /// Calls GetAppPlugin on every access instead of caching the result, so each toolchain
        /// query goes to whatever plugin instance the application returns at that moment.
        /// </summary>
        private CyToolchainMgr ToolchainMgr { get { return CyToolchainMgr.GetAppPlugin(); } }

        /// <summary>
        /// Requires fwk.AutomationApp.ApplicationSettings to be a CyAutoAppSettings, since the
        /// as-cast below yields null for any other type and the Register call would then throw.
        /// Order matters: the project manager reference and settings are set up before the child
        /// automation objects and WcdMgr are built.
        /// </summary>
        public CyAutoPmPrjMgr(WellaTo fwk)
            : base(fwk)
        {
            CyPrjMgr prjMgr = CyPrjMgr.GetAppPlugin();

            m_prjMgr = new WeakReference(prjMgr);
            
            CyAutoAppSettings appSettings = fwk.AutomationApp.ApplicationSettings as CyAutoAppSettings;
            appSettings.RegisterPrjMgrSettings(new CyAutoPmSettings(fwk));
            
            m_devCatalog = new NorleNo.Common.ProjMgmt.DeviceSelector.CyAutoPmDevCat(fwk);
            m_exPrjBrowser = new CyAutoPmExPrjBrowser(fwk);
            m_kitBrowser = new CyAutoPmKitBrowser(fwk);            

            WcdMgr = new CyAutoPmWcdMgr(fwk);
        }

        /// <summary>
        /// Hands Strong the weak reference together with a message about access after application
        /// tear down; every member that needs the project manager through the weak reference comes
        /// here.
        /// </summary>
        private CyPrjMgr GetPrjMgr()
        {
            return Strong<CyPrjMgr>(m_prjMgr, "Internal Error -- accessing PrivoNo Creator internals after application tear down");
        }

        /// <summary>
        /// Reads the catalog from the device-database plugin on each access; GetDevice below goes
        /// through the same plugin path inline instead of using this property.
        /// </summary>
        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        private NorleNo.Common.Db.DeviceDb.Catalog.ICyDcCatalog DevCatalog
        {
            get { return NorleNo.Common.Db.DeviceDb.Catalog.CyDcPlugin.GetAppPlugin().DeviceCatalog; }
        }

        #region ICyAutoPrjMgmt 

        /// <summary>
        /// Assigned once in the constructor; the private setter keeps outside code from replacing
        /// it.
        /// </summary>
        public ICyAutoPmWcdMgr WcdMgr { get; private set; }

        /// <summary>
        /// Creates a new CyMyTemplatesMgr on each read, so the names reflect the templates present
        /// at the time of the call, and only PrjName is copied out of each item.
        /// </summary>
        public IEnumerable<string> MyTemplates
        {
            get
            {
                List<string> retList = new List<string>();
                CyMyTemplatesMgr myTemplatesMgr = new CyMyTemplatesMgr();

                foreach (CyNewPrjItem item in myTemplatesMgr.Projects)
                {
                    retList.Add(item.PrjName);
                }

                return retList;
            }
        }

        public ICyAutoPmExPrjBrowser ExampleProjectBrowser
        {
            get { return m_exPrjBrowser; }
        }

        public ICyAutoPmKitBrowser KitBrowser
        {
            get { return m_kitBrowser; }
        }

        /// <summary>
        /// Both this property and ToolchainIDs iterate GetSupportedToolchains separately. A caller
        /// that pairs names with IDs by position relies on that method yielding the toolchains in
        /// the same order on both reads.
        /// </summary>
        public IEnumerable<string> ToolchainNames
        {
            get
            {
                return SafeCallCustom(() =>
                {
                    List<string> toolchainNames = new List<string>();
                    foreach (ICyToolChain tool in ToolchainMgr.GetSupportedToolchains())
                    {
                        string name = tool.Name;
                        toolchainNames.Add(name);
                    }
                    return toolchainNames;
                });
            }
        }

        /// <summary>
        /// Each GUID is converted with Guid.ToString(), the hyphenated 8-4-4-4-12 hex form, which
        /// GetToolchainName and SetDefaultToolchain parse back with new Guid.
        /// </summary>
        public IEnumerable<string> ToolchainIDs
        {
            get
            {
                return SafeCallCustom(() =>
                {
                    List<string> guids = new List<string>();
                    foreach (ICyToolChain tool in ToolchainMgr.GetSupportedToolchains())
                    {
                        guids.Add(tool.Guid.ToString());
                    }
                    return guids;
                });
            }
        }

        /// <summary>
        /// Resolves the name in three hops: the active project, its ToolchainID GUID, then the
        /// toolchain manager's entry for that GUID.
        /// </summary>
        public string ActiveToolchainName
        {
            get
            {
                return SafeCallCustom(() =>
                {
                    CyPrjMgr prjMgr = GetPrjMgr();
                    CyPrjMgmtProject project = prjMgr.GetActiveProject();
                    Guid id = project.ToolchainID;
                    ICyToolChain toolchain = ToolchainMgr.GetToolchain(id);

                    return toolchain.Name;
                });
            }
        }

        /// <summary>
        /// Returns the workspace's CurrentConfig string as the project manager holds it, with no
        /// lookup against WorkspaceConfigurations.
        /// </summary>
        public string ActiveConfigurationName
        {
            get
            {
                return SafeCallCustom(() =>
                {
                    CyPrjMgr prjMgr = GetPrjMgr();
                    return prjMgr.CurrentWrkspc.CurrentConfig;
                });
            }
        }

        /// <summary>
        /// Only a name listed in WorkspaceConfigurations is accepted, compared with
        /// CyBasic.StringEqual; on a match the caller's string is the one written to CurrentConfig,
        /// not the list entry.
        /// </summary>
        public CyAutoErr SetConfiguration(string config)
        {
            return SafeCall(() =>
            {
                CyPrjMgr prjMgr = GetPrjMgr();
                // Check that the configuration is in the list of configs
                foreach (string buildConfig in prjMgr.CurrentWrkspc.WorkspaceConfigurations)
                {
                    if (CyBasic.StringEqual(buildConfig, config))
                    {
                        // Found a match, so change it and get out
                        prjMgr.CurrentWrkspc.CurrentConfig = config;
                        return CyAutoErr.Ok;                        
                    }
                }
                // Reached when nothing matched, including when the configuration list is empty;
                // CurrentConfig is left unchanged in that case.
                return new CyAutoErr("Unknown build configuration '{0}'", config);
            });
        }

        /// <summary>
        /// toolchainID must be a GUID string that the Guid constructor accepts; a malformed string
        /// makes new Guid throw FormatException inside the lambda before the name is assigned.
        /// </summary>
        public CyAutoErr GetToolchainName(string toolchainID, out string toolchainName)
        {
            // C# does not allow an out parameter to be captured by a lambda. The name is therefore
            // written to this local inside SafeCall and copied out afterwards, and it stays null
            // if the lambda never reaches the assignment.
            string _toolchainName = null;
            CyAutoErr error = SafeCall(() => 
            {
                Guid guid = new Guid(toolchainID);
                _toolchainName = ToolchainMgr.GetToolchain(guid).Name;
                return CyAutoErr.OK;
            });

            toolchainName = _toolchainName;
            return error;
        }
        /// <summary>
        /// The lookup is by name through ToolchainMgr. A false return from GetToolChainGuidFromName
        /// becomes an error naming the toolchain and leaves toolchainID null.
        /// </summary>
        public CyAutoErr GetToolchainID(string toolchainName, out string toolchainID)
        {
            string _toolchainID = null;
            CyAutoErr error = SafeCall(() =>
            {
                Guid result;
                bool success = ToolchainMgr.GetToolChainGuidFromName(toolchainName, out result);
                if(!success)
                {
                    return new CyAutoErr("Failed to retrieve the GUID for the given toolchain, " + toolchainName);
                }
                _toolchainID = result.ToString();
                return CyAutoErr.OK;
            });

            toolchainID = _toolchainID;
            return error;
        }


        /// <summary>
        /// Keeps example projects flagged StarterProject whose PrjPrimaryContainers contains
        /// familyDisplayName. starterPrjNames is never null: it is the list created up front, empty
        /// when nothing matches or the body ends early.
        /// </summary>
        public CyAutoErr GetStarterPrjNamesForFamily(string familyDisplayName, out IEnumerable<string> starterPrjNames)
        {
            List<string> _starterPrjNames = new List<string>();
            CyAutoErr error = SafeCall(() =>
            {
                CyPrjMgr mgr = GetPrjMgr();
                foreach (CyExampleProject info in mgr.ExamplePrjMgr.ExampleProjects.Where(info =>
                    info.StarterProject && info.PrjPrimaryContainers.Contains(familyDisplayName)))
                {
                    _starterPrjNames.Add(info.PrjName);
                }
                return CyAutoErr.Ok;
            });
            starterPrjNames = _starterPrjNames;
            return error;
        }

        /// <summary>
        /// Lists the name of every CyDcProcessorType enum member through Enum.GetValues, without
        /// consulting the device catalog or toolchains and outside SafeCallCustom.
        /// </summary>
        public IEnumerable<string> Processors
        {
            get
            {
                List<string> values = new List<string>();
                foreach (CyDcProcessorType item in Enum.GetValues(typeof(CyDcProcessorType)))
                {
                    values.Add(item.ToString());
                }
                return values;
            }
        }

        /// <summary>
        /// SafeCallCustom's return value is discarded, and the titles are gathered into templates
        /// as a side effect. Each object from GetTemplates is handed back to the same helper to get
        /// its title.
        /// </summary>
        public IEnumerable<string> SheetTemplates
        {
            get
            { 
                List<string> templates = new List<string>();
                SafeCallCustom(() =>
                {
                    CyPrjMgr mgr = GetPrjMgr();
                    foreach (object template in mgr.SheetTemplateHelper.GetTemplates())
                    {
                        templates.Add(mgr.SheetTemplateHelper.GetTitleForSheetTemplate(template));
                    }
                    return CyAutoErr.Ok;
                });
                // Whatever the loop added before the lambda ended is returned, so an early stop
                // yields a shorter list rather than null.
                return templates;
            }
        }

        /// <summary>
        /// Returns the instance built in the constructor, passed through SafeCallCustom like the
        /// other getters.
        /// </summary>
        public ICyAutoPmDevCat DeviceCatalog
        {
            get
            {
                return SafeCallCustom(() => m_devCatalog);
            }
        }

        /// <summary>
        /// Builds a new CyAutoPmWks wrapper on every read, so two reads give distinct wrapper
        /// objects for the same workspace, or null when no workspace is open.
        /// </summary>
        public ICyAutoPmWks CurrentWks
        {
            get
            {
                return SafeCallCustom(() =>
                    {
                        CyPrjMgr prjMgr = CyPrjMgr.GetAppPlugin();
                        if (prjMgr.CurrentWrkspc != null)
                        {
                            return new CyAutoPmWks(GetFramework(), prjMgr.CurrentWrkspc);
                        }
                        else
                        {
                            return null;
                        }
                    });
            }
        }

        /// <summary>
        /// On success the wrapper is built around whatever workspace is current after OpenItem, and
        /// wks is null when OpenItem returns false.
        /// </summary>
        public CyAutoErr OpenWks(string canonicalWksName, out ICyAutoPmWks wks)
        {
            ICyAutoPmWks _wks = null;
            CyAutoErr err = SafeCall(() =>
            {
                CyPrjMgr mgr = GetPrjMgr();

                bool success = mgr.OpenItem(canonicalWksName);
                if (!success)
                {
                    return new CyAutoErr("Failed to open workspace: " + canonicalWksName);
                }
                else
                {
                    _wks = new CyAutoPmWks(GetFramework(), mgr.CurrentWrkspc);
                    return CyAutoErr.OK;
                }
            });

            wks = _wks;
            return err;
        }

        /// <summary>
        /// After OpenItem succeeds, the project is located in the now-current workspace by its
        /// canonical name converted to an absolute path, and the wrapper class is chosen from
        /// ProjType.
        /// </summary>
        public CyAutoErr OpenPrj(string canonicalPrjName, out ICyAutoPmPrj prj)
        {
            ICyAutoPmPrj _prj = null;
            CyAutoErr err = SafeCall(() =>
            {
                CyPrjMgr mgr = GetPrjMgr();

                bool success = mgr.OpenItem(canonicalPrjName);
                if (!success)
                {
                    return new CyAutoErr("Failed to open workspace: " + canonicalPrjName);
                }
                else
                {
                    CyPrjMgmtProject realPrj = mgr.CurrentWrkspc.FindItemByCanonicalName<CyPrjMgmtProject>(CyAbsPath.Convert(canonicalPrjName).Value, false);

                    // Only DESIGN and LIBRARY projects get a wrapper; for any other ProjType prj
                    // stays null while CyAutoErr.OK is still returned.
                    if(realPrj.ProjType == CyPrjType.DESIGN)
                    {
                        _prj = new CyAutoPmDsnPrj(GetFramework(), realPrj as CyPrjMgmtProjectPrivoNoExe);
                    }
                    else if(realPrj.ProjType == CyPrjType.LIBRARY)
                    {
                        _prj = new CyAutoPmLibPrj(GetFramework(), realPrj as CyPrjMgmtProjectPrivoNoLib);
                    }
                    return CyAutoErr.OK;
                }
            });

            prj = _prj;
            return err;
        }

        /// <summary>
        /// Suspends the RfrMgr handshake and waits until that request has been processed before
        /// touching the workspace, then resumes it. Having no open workspace is not an error and
        /// just suspends and resumes.
        /// </summary>
        public CyAutoErr CloseWks()
        {
            return SafeCall(() =>
            {
                CyAutoErr err = CyAutoErr.OK;
                CyPrjMgr mgr = GetPrjMgr();

                CyRfrMgr rfrMgr = CyApp.GetCurrentApp().RfrMgr;
                rfrMgr.HandShake.RequestSuspend(this);
                rfrMgr.HandShake.WaitUntilSuspendRequestProcessed();

                if (mgr.CurrentWrkspc != null)
                {
                    if (!mgr.CloseWorkspace())
                    {
                        err = new CyAutoErr("Failed to close workspace");
                    }
                }

                // Issued after both a successful and a failed close, so every suspend requested
                // above is matched by this resume on the normal path.
                rfrMgr.HandShake.RequestResume(this);
                return err;
            });
        }

        #region New Design Project Methods
        /// <summary>
        /// Entry point for automation clients: passes the live project manager and a null container
        /// to the static overload, which does all the work.
        /// </summary>
        public CyAutoErr CreateNewDsnPrj(CyAutoPmNewDsnPrjInfo prjInfo, out ICyAutoPmDsnPrj prj)
        {
            ICyAutoPmDsnPrj _prj = null;
            CyAutoErr err = SafeCall(() =>
            {
                return CreateNewDsnPrj(GetPrjMgr(), prjInfo, null, out _prj);
            });

            prj = _prj;
            return err;
        }

        /// <summary>
        /// Checks run in a fixed order: workspace presence, device lookup, template support for the
        /// device, then the MyTemplate name. The first failure returns an error and nothing is
        /// created. prjContainer is only handed to the wizard data.
        /// </summary>
        internal static CyAutoErr CreateNewDsnPrj(CyPrjMgr mgr, CyAutoPmNewDsnPrjInfo prjInfo, ICyProjectContainer prjContainer, out ICyAutoPmDsnPrj prj)
        {
            prj = null;
            //check we have a wks to add to
            if (prjInfo.AddToCurrentWks && mgr.CurrentWrkspc == null)
            {
                return new CyAutoErr("No workspace available, cannot add to current workspace.");
            }

            CyNewPrjWizardData wizardData = new CyNewPrjWizardData(prjContainer, null, null, null);
            // The device is resolved from part number, kit or module using the wizard's own kit
            // and module lists, so the wizard must exist before this call.
            var devResult = GetDevice(prjInfo.PartNumber, prjInfo.KitHw, prjInfo.ModuleHw, wizardData);

            if (devResult.IsNotOk)
            {
                return CyAutoHost.CreateAutoErr(devResult.Error);
            }
            else
            {
                // A device without a usable string under PrePopulatedTemplateRsc rejects only a
                // Prepopulated request; Empty and MyTemplate requests pass this check.
                var resource = devResult.Value.GetResource(PrePopulatedTemplateRsc);
                if (resource == null || !resource.IsString || String.IsNullOrEmpty(resource.StringValue))
                {
                    if (prjInfo.TemplateEmptyOrPrePopulated == CyAutoPmNewPrjProjectTemplate.Prepopulated)
                    {
                        string errStr = string.Format("Device '{0}' does not support pre-populated templates.",
                            devResult.Value.PartNumber);
                        return new CyAutoErr(errStr);
                    }
                }

                // Independently of the resource check, a marketing series whose
                // AllowUserCustomization is false rejects an Empty template request.
                if (!devResult.Value.MarketingSeries.AllowUserCustomization &&
                    prjInfo.TemplateEmptyOrPrePopulated == CyAutoPmNewPrjProjectTemplate.Empty)
                {
                    string errStr = string.Format("Device '{0}' does not support empty templates.",
                        devResult.Value.PartNumber);
                    return new CyAutoErr(errStr);
                }
            }
            // A MyTemplateName is valid only with the MyTemplate template type. Names are matched
            // case-insensitively under the invariant culture, and if several templates share a
            // name the loop keeps the last match as NewPrjItem.
            if (prjInfo.MyTemplateName != null)
            {
                if (prjInfo.TemplateEmptyOrPrePopulated != CyAutoPmNewPrjProjectTemplate.MyTemplate)
                {
                    return new CyAutoErr("Expected a MyTemplate Project Type");
                }
                CyMyTemplatesMgr myTemplatesMgr = new CyMyTemplatesMgr();
                bool foundTemplate = false;
                foreach (CyMyTemplateProject project in myTemplatesMgr.Projects)
                {
                    if (string.Equals(project.PrjName, prjInfo.MyTemplateName, StringComparison.InvariantCultureIgnoreCase))
                    {
                        foundTemplate = true;
                        wizardData.OutputData.NewPrjItem = project;
                    }
                }
                if (!foundTemplate)
                {
                    return new CyAutoErr("Unable to find MyTemplateProject");
                }
            }
            // The same TargetKitList and TargetModuleList that GetDevice searched are passed in,
            // so the wizard output sees the same hardware lists as the device check.
            wizardData.OutputData.LoadFromAutomation(prjInfo, wizardData.InputData.TargetKitList,
                wizardData.InputData.TargetModuleList);
            // GetData turns the filled wizard output into creation data. When it fails nothing is
            // created, and its error is what the method returns.
            CyRsltOrErr<CyNewPrjCreationData> theData = wizardData.GetData();
            if (theData.IsOk)
            {
                CyPrjMgmtProject tmpPrj;
                CyPrjMgr.PerformNewProjCreationAndOpenInCreator(theData.Value, out tmpPrj);
                if (tmpPrj != null)
                {
                    // The proxy is cast with as, so a created project whose proxy is not an
                    // ICyAutoPmDsnPrj leaves prj null.
                    prj = tmpPrj.CreateAutomationPrjMgmtItemProxy() as ICyAutoPmDsnPrj;
                }
                else
                {
                    return new CyAutoErr(
                        "Unable to create design project. Errors should have been reported via a status message.");
                }
            }
            // Reached both after a successful creation and when GetData failed; in both cases the
            // returned error is built from theData.Error.
            return CyAutoHost.CreateAutoErr(theData.Error);
        }

        #endregion //New Design Project Methods

        #region New Library Project Methods
        /// <summary>
        /// Like CreateNewDsnPrj, passes the live project manager and a null container to the static
        /// overload.
        /// </summary>
        public CyAutoErr CreateNewLibPrj(CyAutoPmNewLibPrjInfo prjInfo, out ICyAutoPmLibPrj prj)
        {
            ICyAutoPmLibPrj _prj = null;
            CyAutoErr err = SafeCall(() =>
            {
                return CreateNewLibPrj(GetPrjMgr(), prjInfo, null, out _prj);
            });

            prj = _prj;
            return err;
        }

        /// <summary>
        /// Follows the design-project path without any device or template checks. Processor names
        /// are turned into CyDcProcessor objects before the rest of the automation info is loaded.
        /// </summary>
        internal static CyAutoErr CreateNewLibPrj(CyPrjMgr mgr, CyAutoPmNewLibPrjInfo prjInfo, ICyProjectContainer prjContainer, out ICyAutoPmLibPrj prj)
        {
            prj = null;
            //check we have a wks to add to
            if (prjInfo.AddToCurrentWks && mgr.CurrentWrkspc == null)
            {
                return new CyAutoErr("No workspace available, cannot add to current workspace.");
            }

            CyNewPrjWizardData wizardData = new CyNewPrjWizardData(prjContainer, null, null, null);
            
            //handle the processors
            IList<CyDcProcessor> procs = new List<CyDcProcessor>();
            // Names that CreateFromName cannot resolve are skipped rather than failing the call.
            // For example, a list holding only unknown names gives an empty LibraryProcessors list
            // and creation still goes ahead.
            foreach (string str in prjInfo.Processors)
            {
                var procResult = CyDcProcessor.CreateFromName(str);
                if(procResult.IsOk)
                {
                    procs.Add(procResult.Value);
                }
            }
            wizardData.OutputData.LibraryProcessors = procs;

            wizardData.OutputData.LoadFromAutomation(prjInfo);
            CyRsltOrErr<CyNewPrjCreationData> theData = wizardData.GetData();
            if (theData.IsOk)
            {
                CyPrjMgmtProject tmpPrj;
                CyPrjMgr.PerformNewProjCreationAndOpenInCreator(theData.Value, out tmpPrj);
                if (tmpPrj != null)
                {
                    // As in the design path, an as-cast that does not yield an ICyAutoPmLibPrj
                    // leaves prj null.
                    prj = tmpPrj.CreateAutomationPrjMgmtItemProxy() as ICyAutoPmLibPrj;
                }
                else
                {
                    return new CyAutoErr("Unable to create library project. Errors should have been reported via a status message.");
                }
            }
            return CyAutoHost.CreateAutoErr(theData.Error);
        }
        #endregion //New Library Project Methods

        #region New Starter/Code Example Project Methods
        /// <summary>
        /// Unlike the design path, no template checks apply here. The device is only looked up, and
        /// its preferred marketing category name becomes the primary category passed with the
        /// example. The project is created by CyExamplePrjMgr rather than through the wizard.
        /// </summary>
        public CyAutoErr CreateNewStarterPrj(CyAutoPmNewStarterPrjInfo prjInfo, out ICyAutoPmPrj prj)
        {
            ICyAutoPmPrj _prj = null;
            CyAutoErr err = SafeCall(() =>
            {
                CyPrjMgr mgr = GetPrjMgr();

                //check we have a wks to add to
                if (prjInfo.AddToCurrentWks && mgr.CurrentWrkspc == null)
                {
                    return new CyAutoErr("No workspace available, cannot add to current workspace.");
                }
                
                CyNewPrjWizardData wizardData = new CyNewPrjWizardData(null, null, null, null);
                // The wizard data is created only so GetDevice can search its kit and module
                // lists; it takes no other part in creating the example.
                var devResult = GetDevice(prjInfo.PartNumber, prjInfo.KitHw, prjInfo.ModuleHw, wizardData);
                if (devResult.IsNotOk)
                {
                    return CyAutoHost.CreateAutoErr(devResult.Error);
                }

                // The example is looked up by the code example's name in the project manager's
                // example list; null means no match.
                CyExamplePrjItem exampleProj = CyAutoPmExPrjBrowser.GetExampleProjectItem(mgr.ExamplePrjMgr, prjInfo.CodeExample.Name);
                if (exampleProj == null)
                {
                    return new CyAutoErr("Unable to find code example '{0}'.", prjInfo.CodeExample.Name);
                }

                string primaryCat = CyDcUtils.GetPreferredMarketingCategory(devResult.Value).Name;
                // AddToCurrentWks picks between adding to the open workspace and creating a new
                // one, and the earlier check guarantees a workspace exists in the first case.
                CyExamplePrjInfo info = new CyExamplePrjInfo(exampleProj,
                    prjInfo.WksOrPrjDir, (prjInfo.AddToCurrentWks ? CyWkspAction.AddToCurrentWksp : CyWkspAction.AddToNewWksp),
                    primaryCat, null);

                CyPrjMgmtProject tmpPrj = CyExamplePrjMgr.CreateExampleProject(info, prjInfo.PrjName,
                    prjInfo.WksName, null, null);
                if (tmpPrj != null)
                {
                    _prj = tmpPrj.CreateAutomationPrjMgmtItemProxy() as ICyAutoPmPrj;
                }
                else
                {
                    return new CyAutoErr("Unable to create code example. Errors should have been reported via a status message.");
                }

                return CyAutoErr.Ok;
            });

            prj = _prj;
            return err;
        }
        #endregion //New Starter/Code Example Project Methods

        /// <summary>
        /// prj must be a CyAutoPmPrj produced by this automation layer, since the underlying
        /// project comes from its GetProject. ExcludeItem's CyErr is converted to the returned
        /// CyAutoErr.
        /// </summary>
        public CyAutoErr ExcludePrj(ICyAutoPmPrj prj)
        {
            CyAutoErr err = SafeCall(() =>
            {
                CyPrjMgmtProject realPrj = (prj as CyAutoPmPrj).GetProject();
                CyPrjMgr mgr = GetPrjMgr();
                CyErr theErr = mgr.ExcludeItem(realPrj, false);
                return CyAutoHost.CreateAutoErr(theErr);
            });

            return err;
        }

        /// <summary>
        /// Chooses the source by precedence. A non-null partNumber wins even if kitHw is also set,
        /// then kitHw, and otherwise moduleHw. For example, partNumber null and kitHw set takes the
        /// kit branch and never looks at moduleHw.
        /// </summary>
        internal static CyRsltOrErr<ICyDcDevice> GetDevice(string partNumber, string kitHw, string moduleHw, CyNewPrjWizardData data)
        {
            if(partNumber != null)
            {
                // Catalog lookup by part number; a null result becomes an error quoting the part
                // number rather than a null device.
                ICyDcDevice dev = Db.DeviceDb.Catalog.CyDcPlugin.GetAppPlugin().DeviceCatalog.GetDevice(partNumber);
                if(dev != null)
                {
                    return new CyRsltOrErr<ICyDcDevice>(dev);
                }
                else
                {
                    return new CyRsltOrErr<ICyDcDevice>(new CyErr("Unable to find part number '{0}'.", partNumber));
                }
            }
            else if(kitHw != null)
            {
                // Kits are matched by exact, case-sensitive equality between each kit's ToString
                // text and kitHw, taking the first match, and the kit's Part is the device
                // returned.
                CyTargetKit kit = data.InputData.TargetKitList.Find(i => { return (i.ToString() == kitHw); });
                if(kit != null)
                {
                    return new CyRsltOrErr<ICyDcDevice>(kit.Part);
                }
                else
                {
                    return new CyRsltOrErr<ICyDcDevice>(new CyErr("Unable to find kit/hardware '{0}'.", kitHw));
                }
            }
            else
            {
                // Also runs when all three identifiers are null, in which case the search compares
                // each module's ToString text against null.
                CyTargetModule module = data.InputData.TargetModuleList.Find(i => { return (i.ToString() == moduleHw); });
                if (module != null)
                {
                    return new CyRsltOrErr<ICyDcDevice>(module.Part);
                }
                else
                {
                    return new CyRsltOrErr<ICyDcDevice>(new CyErr("Unable to find module/hardware '{0}'.", moduleHw));
                }
            }
        }

        /// <summary>
        /// Uses the same wizard path as project creation. Afterwards it wraps whatever workspace is
        /// current, and the project returned by PerformNewProjCreationAndOpenInCreator is not used.
        /// </summary>
        public CyAutoErr CreateNewEmptyWks(CyAutoPmNewWksInfo info, out ICyAutoPmWks wks)
        {
            ICyAutoPmWks _wks = null;
            CyAutoErr err = SafeCall(() =>
            {
                _wks = null;
                CyNewPrjWizardData wizardData = new CyNewPrjWizardData(null, null, null, null);
                wizardData.OutputData.LoadFromAutomation(info);
                CyRsltOrErr<CyNewPrjCreationData> theData = wizardData.GetData();
                if (theData.IsOk)
                {
                    CyPrjMgmtProject tmpPrj;
                    CyPrjMgr.PerformNewProjCreationAndOpenInCreator(theData.Value, out tmpPrj);
                   
                    // Reads CurrentWrkspc from the plugin directly. The as-cast leaves _wks null
                    // if the proxy is not an ICyAutoPmWks, and that case is returned as an error.
                    _wks = (CyPrjMgr.GetAppPlugin().CurrentWrkspc.CreateAutomationPrjMgmtItemProxy()) as ICyAutoPmWks;
                    if (_wks == null)
                    {
                        return new CyAutoErr("Unable to create library project. Errors should have been reported via a status message.");
                    }
                }
                return CyAutoHost.CreateAutoErr(theData.Error);
            });

            wks = _wks;
            return err;
        }

        /// <summary>
        /// wks must be a CyAutoPmWks; the underlying workspace is renamed with PROMPT_USER as the
        /// file behaviour option and Rename's CyErr is converted.
        /// </summary>
        public CyAutoErr RenameWks(ICyAutoPmWks wks, string newName)
        {
            CyAutoErr err = SafeCall(() =>
            {
                CyAutoPmWks acwynWks = wks as CyAutoPmWks;
                CyErr theErr = acwynWks.GetWorkspace().Rename(newName, 
                    CyPrjMgmtItem.CyRenameOptionFilesBehavior.PROMPT_USER);
                return CyAutoHost.CreateAutoErr(theErr);
            });

            return err;
        }

        /// <summary>
        /// The CyErr from the project manager is rebuilt into a CyAutoErr field by field: id, stack
        /// trace, wrapped exception and message. The same conversion recurs in the Start methods
        /// below.
        /// </summary>
        public CyAutoErr StartBuildWks()
        {
            CyAutoErr err = SafeCall(() =>
                {
                    CyPrjMgr mgr = GetPrjMgr();
                    CyErr rtn = mgr.BuildWorkspace();
                    return CyAutoErr.CreateFromCyErr(rtn.ErrorId, rtn.StackTrace, rtn.WrappedException, rtn.Message);
                });
            return err;
        }

        /// <summary>
        /// Same shape as StartBuildWks but calls CleanWorkspace; callers that need the clean
        /// finished call WaitForBuild afterwards.
        /// </summary>
        public CyAutoErr StartCleanWks()
        {
            CyAutoErr err = SafeCall(() =>
            {
                CyPrjMgr mgr = GetPrjMgr();
                CyErr rtn = mgr.CleanWorkspace();
                return CyAutoErr.CreateFromCyErr(rtn.ErrorId, rtn.StackTrace, rtn.WrappedException, rtn.Message);
            });
            return err;
        }

        public CyAutoErr StartRebuildWks()
        {
            CyAutoErr err = SafeCall(() =>
            {
                CyPrjMgr mgr = GetPrjMgr();
                CyErr rtn = mgr.RebuildWorkspace();
                return CyAutoErr.CreateFromCyErr(rtn.ErrorId, rtn.StackTrace, rtn.WrappedException, rtn.Message);
            });
            return err;
        }

        /// <summary>
        /// prj must be a CyAutoPmPrj; the underlying project is passed to BuildProject. Pair with
        /// WaitForBuild to block until the build manager is no longer busy.
        /// </summary>
        public CyAutoErr StartBuildPrj(ICyAutoPmPrj prj)
        {
            CyAutoErr err = SafeCall(() =>
            {
                CyAutoPmPrj autoProj = prj as CyAutoPmPrj;
                CyPrjMgmtProject realPrj = autoProj.GetProject();
                CyPrjMgr mgr = GetPrjMgr();
                CyErr rtn = mgr.BuildProject(realPrj);
                return CyAutoErr.CreateFromCyErr(rtn.ErrorId, rtn.StackTrace, rtn.WrappedException, rtn.Message);
            });
            return err;
        }

        public CyAutoErr StartCleanPrj(ICyAutoPmPrj prj)
        {
            CyAutoErr err = SafeCall(() =>
            {
                CyAutoPmPrj autoProj = prj as CyAutoPmPrj;
                CyPrjMgmtProject realPrj = autoProj.GetProject();
                CyPrjMgr mgr = GetPrjMgr();
                CyErr rtn = mgr.CleanProject(realPrj);
                return CyAutoErr.CreateFromCyErr(rtn.ErrorId, rtn.StackTrace, rtn.WrappedException, rtn.Message);
            });
            return err;
        }

        /// <summary>
        /// Rebuild counterpart of StartBuildPrj, with the same CyAutoPmPrj requirement and the same
        /// error conversion.
        /// </summary>
        public CyAutoErr StartRebuild(ICyAutoPmPrj prj)
        {
            CyAutoErr err = SafeCall(() =>
            {
                CyAutoPmPrj autoProj = prj as CyAutoPmPrj;
                CyPrjMgmtProject realPrj = autoProj.GetProject();
                CyPrjMgr mgr = GetPrjMgr();
                CyErr rtn = mgr.RebuildProject(realPrj);
                return CyAutoErr.CreateFromCyErr(rtn.ErrorId, rtn.StackTrace, rtn.WrappedException, rtn.Message);
            });
            return err;
        }

        /// <summary>
        /// Requests cancellation, then blocks in WaitForBuild, so it returns only after
        /// BuildMgr.IsBusy has gone false; WaitForBuild's result becomes the result of this call.
        /// </summary>
        public CyAutoErr CancelBuild()
        {
            CyAutoErr err = SafeCall(() =>
            {
                CyPrjMgr mgr = GetPrjMgr();
                mgr.CancelBuild();
                return WaitForBuild();
            });
            return err;
        }

        /// <summary>
        /// Polls IsBusy every 50 ms and calls Application.DoEvents between checks, so window
        /// messages keep being processed while waiting. There is no timeout, so the call returns
        /// only once IsBusy reads false.
        /// </summary>
        public CyAutoErr WaitForBuild()
        {
            CyAutoErr err = SafeCall(() =>
            {
                CyPrjMgr mgr = GetPrjMgr();
                CyBuildManager buildMgr = mgr.BuildMgr;
                while (buildMgr.IsBusy)
                {
                    Application.DoEvents();
                    Thread.Sleep(50);
                }
                return CyAutoErr.OK;
            });
            return err;
        }

        /// <summary>
        /// prj must be a CyAutoPmPrj even though the parameter is typed ICyAutoPmDsnPrj, since
        /// GetProject is reached through that class.
        /// </summary>
        public CyAutoErr StartGenerateApplication(ICyAutoPmDsnPrj prj)
        {
            CyAutoErr err = SafeCall(() =>
            {
                CyAutoPmPrj autoProj = prj as CyAutoPmPrj;
                CyPrjMgmtProject realPrj = autoProj.GetProject();
                CyPrjMgr mgr = GetPrjMgr();
                CyErr rtn = mgr.GenerateApplication(realPrj);
                return CyAutoErr.CreateFromCyErr(rtn.ErrorId, rtn.StackTrace, rtn.WrappedException, rtn.Message);
            });
            return err;
        }

        /// <summary>
        /// Refuses to start while BuildMgr is busy, so callers run WaitForBuild first and then use
        /// WaitForProjectDatasheetGeneration to wait for the result.
        /// </summary>
        public CyAutoErr StartGenerateProjectDatasheet(ICyAutoPmDsnPrj prj)
        {
            CyAutoErr err = SafeCall(() =>
            {
                CyAutoPmPrj autoProj = prj as CyAutoPmPrj;
                CyPrjMgmtProject realPrj = autoProj.GetProject();
                CyPrjMgr mgr = GetPrjMgr();
                if(mgr.BuildMgr.IsBusy)
                {
                    return new CyAutoErr("Trying to execute datasheet generation while build operation is still running.");
                }
                CyErr rtn = mgr.pvt_StartGenerateProjectDatasheet(realPrj);
                return CyAutoErr.CreateFromCyErr(rtn.ErrorId, rtn.StackTrace, rtn.WrappedException, rtn.Message);
            });
            return err;
        }

        /// <summary>
        /// Waits in two phases: first until no build is busy, then, after a fixed 100 ms pause,
        /// until IsGeneratingDatasheet clears. Both polling loops use the same 50 ms DoEvents
        /// pattern as WaitForBuild and have no timeout.
        /// </summary>
        public CyAutoErr WaitForProjectDatasheetGeneration()
        {
            CyAutoErr err = SafeCall(() =>
            {
                CyPrjMgr mgr = GetPrjMgr();
                CyBuildManager buildMgr = mgr.BuildMgr;
                while (buildMgr.IsBusy) 
                {
                    Application.DoEvents();
                    Thread.Sleep(50);
                }
                Thread.Sleep(100); // Intentionally sleep for 100 msec so that the datasheet generation thread starts running by now.
                // If generation has not set IsGeneratingDatasheet by the end of the pause, this
                // loop exits at once and the method returns OK before generation has run.
                while (mgr.IsGeneratingDatasheet)
                {
                    Application.DoEvents();
                    Thread.Sleep(50);
                }
                return CyAutoErr.OK;
            });
            return err;
        }

        /// <summary>
        /// file must be a CyAutoPmPrjFile, since the underlying CyPrjMgmtFile is obtained through
        /// GetPrjFile.
        /// </summary>
        public CyAutoErr StartCompileFile(ICyAutoPmPrjFile file)
        {
            CyAutoErr err = SafeCall(() =>
            {
                CyAutoPmPrjFile autoFile = file as CyAutoPmPrjFile;
                CyPrjMgmtFile realFile = autoFile.GetPrjFile();
                CyPrjMgr mgr = GetPrjMgr();
                CyErr rtn = mgr.CompileFile(realFile);
                return CyAutoErr.CreateFromCyErr(rtn.ErrorId, rtn.StackTrace, rtn.WrappedException, rtn.Message);
            });
            return err;
        }

        public CyAutoErr ClearRecentOpenedPrjs()
        {
            CyAutoErr err = SafeCall(() =>
            {
                CyPrjMgr mgr = GetPrjMgr();
                CyErr rtn = mgr.ClearRecentPrjList();
                return CyAutoErr.CreateFromCyErr(rtn.ErrorId, rtn.StackTrace, rtn.WrappedException, rtn.Message);
            });

            return err;
        }

        /// <summary>
        /// prjNames is null if the lambda stops before GetRecentPrjList runs; otherwise it holds
        /// what that call wrote to its out parameter.
        /// </summary>
        public CyAutoErr GetRecentOpenedPrjs(out IEnumerable<string> prjNames)
        {
            IEnumerable<string> _prjNames = null;
            CyAutoErr err = SafeCall(() =>
            {
                CyPrjMgr mgr = GetPrjMgr();
                CyErr rtn = mgr.GetRecentPrjList(out _prjNames);
                return CyAutoErr.CreateFromCyErr(rtn.ErrorId, rtn.StackTrace, rtn.WrappedException, rtn.Message);
            });
            prjNames = _prjNames;
            return err;
        }

        /// <summary>
        /// Parses processorFamily with Enum.TryParse, which in this overload is case-sensitive and
        /// also accepts numeric strings. For example, "ARM" selects the Arm default, while any
        /// other valid family name selects the DP8051 default. Runs without SafeCall.
        /// </summary>
        public CyAutoErr GetDefaultToolchain(string processorFamily, out string defaultToolchainId)
        {
            CyAutoErr err = CyAutoErr.Ok;
            CyProcessorFamilyType processorFamilyEnum;
            if (Enum.TryParse(processorFamily, out processorFamilyEnum))
            {
                //The ARM family maps to the ARM processor, every other family to the 8051
                CyDcProcessorType processorType = processorFamilyEnum == CyProcessorFamilyType.ARM
                    ? CyDcProcessorType.Arm
                    : CyDcProcessorType.DP8051;
                //return the default toolchain for the given processor type
                defaultToolchainId = ToolchainMgr.GetDefaultToolchainForProcessor(processorType).Guid.ToString();
            }
            else
            {
                // C# requires the out parameter to be assigned on every path, so it is set here
                // before the unsupported-family error is returned.
                defaultToolchainId = Guid.Empty.ToString();
                err = new CyAutoErr("Unsupported family '{0}'", processorFamily);
            }

            return err;
        }

        /// <summary>
        /// The family is matched by the exact ToString text of each ProcessorFamily. The toolchain
        /// for defaultToolchainId must then be in that family's SupportedToolchains. A malformed
        /// GUID string makes new Guid throw FormatException, and the method runs without SafeCall.
        /// </summary>
        public CyAutoErr SetDefaultToolchain(string processorFamily, string defaultToolchainId)
        {
            //look for the processor family match
            foreach (CyProcessorFamily procFam in ToolchainMgr.ProcessorFamilies)
            {
                if (procFam.ProcessorFamily.ToString() == processorFamily)
                {
                    //get the tool chain for the given guid
                    ICyToolChain tools = ToolchainMgr.GetToolchain(new Guid(defaultToolchainId));
                    //does the list of supported toolchains for this processor family contain the one they are passing in?
                    List<ICyToolChain> supportedToolchains = new List<ICyToolChain>(procFam.SupportedToolchains);

                    // Contains relies on the toolchains' equality, so the object GetToolchain
                    // returns must compare equal to an entry of SupportedToolchains for the
                    // default to change.
                    if(supportedToolchains.Contains(tools))
                    {
                        procFam.DefaultToolChain = tools;
                        return CyAutoErr.Ok;
                    }
                    else
                    {
                        return new CyAutoErr(string.Format("The GUID provided is not supported for the provided processor family. GUID: '{0}', Toolchain: '{1}', Processor Family '{2}'", defaultToolchainId, tools.Name, processorFamily));
                    }
                }
            }

            // Reached when no family's text equals processorFamily, including when
            // ProcessorFamilies is empty; no default is changed.
            return new CyAutoErr(string.Format("No processor family type for {0}", processorFamily));
        }

        #endregion


    }
}
