/*
 * Turns the choices collected by the new-project wizard into a CyNewPrjCreationData request.
 * CyNewPrjWizardData pairs the wizard's input with the output object that each page fills in.
 * PopulateNewProjectData works in three stages. First it settles the parent container. Then it
 * checks the workspace file name, the project file name and the location, in that order, and stops
 * at the first failure. Last, it builds the creation data from the chosen target type and project
 * content. The result is written back to OutputData.ProjectCreationData before it is returned,
 * except when a validation error ends the method early. GetSheetTemplatName supplies the sheet
 * template title, and the performance-test helper supplies an alternative zip for the default
 * schematic.
 */
using System;
using System.Collections.Generic;
using NorleNo.Common.ProjMgmt.Model;
using NorleNo.Common.Base;
using System.IO;
using NorleNo.Common.ProjMgmt.Templates;
using NorleNo.Common.Db.DeviceDb.Catalog;

namespace NorleNo.Common.ProjMgmt.GUI
{
    /// <summary>
    /// Shared by all pages of the new-project wizard: each panel writes its selection into
    /// OutputData, and PopulateNewProjectData reads those selections back.
    /// </summary>
    public class CyNewPrjWizardData
    {
        /// <summary>
        /// Holds the required parent container given at construction; PopulateNewProjectData uses
        /// it as its first choice of parent, and a template panel takes its templates manager from
        /// here.
        /// </summary>
        public readonly CyNewPrjWizardInputData InputData;
        /// <summary>
        /// Receives every page's selections (target type, content, names, location, device, chosen
        /// item) and finally the ProjectCreationData built from them.
        /// </summary>
        public readonly CyNewPrjWizardOutputData OutputData;

        /// <summary>
        /// requiredParentContainer may be null; the parent is then decided later from the workspace
        /// action chosen in the wizard.
        /// </summary>
        public CyNewPrjWizardData( ICyProjectContainer requiredParentContainer,
                                   CyExamplePrjInfo examplePrjInfo,
                                   string examplePrjWksp,
                                   string keywordFilterText )
        {
            // InputData must be created before OutputData, because the output object is
            // constructed from it.
            this.InputData = new CyNewPrjWizardInputData( requiredParentContainer );
            this.OutputData = new CyNewPrjWizardOutputData( this.InputData,
                                                            examplePrjInfo,
                                                            examplePrjWksp,
                                                            keywordFilterText );
        }

        /// <summary>
        /// Builds the creation data from the current selections by running PopulateNewProjectData
        /// on this instance.
        /// </summary>
        public CyRsltOrErr<CyNewPrjCreationData> GetData()
        {
            return PopulateNewProjectData(this);
        }

        /// <summary>
        /// The returned value depends on the path taken. An invalid name or location gives an error
        /// result. A target type or content that matches no case gives null. Every other path
        /// returns what CyNewPrjCreationData.Create produced, with the example-project case
        /// rewrapped.
        /// </summary>
        public static CyRsltOrErr<CyNewPrjCreationData> PopulateNewProjectData(CyNewPrjWizardData data)
        {
            CyRsltOrErr<CyNewPrjCreationData> rslt = null;

            ICyProjectContainer parentContainer = data.InputData.RequiredParentContainer;
            // A null required container combined with AddToCurrentWksp falls back to the
            // application's current workspace; with any other action it stays null. The cases
            // below pass WorkspaceFileName to Create only while parentContainer is null.
            if ((parentContainer == null) &&
                (data.OutputData.WkspAction == CyWkspAction.AddToCurrentWksp))
            {
                parentContainer = CyPrjMgr.GetAppPlugin().CurrentWrkspc;
            }

            // err starts as Ok, so each check below runs only while every earlier check has
            // passed.
            CyErr err = CyErr.Ok;
            // The workspace file name is only used when a new workspace is made, so it is checked
            // only when the project is not added to the current workspace.
            if (data.OutputData.WkspAction != CyWkspAction.AddToCurrentWksp)
            {
                CyProjectNameTextBox.IsValidPrjMgmtItemAndFileName(data.OutputData.WorkspaceFileName, out err);
            }

            bool projectTypeIsWorkspace = (data.OutputData.TargetTypeChosen == CyNewPrjWizardOutputData.TargetType.WORKSPACE);
            bool projectContentChoosenIsExampleProject = (data.OutputData.ProjectContentChosen == CyNewPrjWizardOutputData.ProjectContent.EXAMPLE_PROJECT);
            // An example counts as "large" when its selected item is a CyExampleWkspItem, which
            // the code example panel creates when a whole example workspace is picked.
            bool projectContentChoosenIsLargeExampleProject = projectContentChoosenIsExampleProject &&
                                                              (data.OutputData.NewPrjItem is CyExampleWkspItem);
            // A workspace target has no project file name, so that check is skipped for it.
            if (err.IsOk && !projectTypeIsWorkspace)
            {
                // A large example is always an example, so this test reduces to "not a large
                // example". A single-project example still has its project name checked; a
                // workspace example does not.
                if (!projectContentChoosenIsExampleProject || !projectContentChoosenIsLargeExampleProject)
                {
                    CyProjectNameTextBox.IsValidPrjMgmtItemAndFileName(data.OutputData.ProjectFileName, out err);
                }
            }
            if (err.IsOk)
            {
                // The location is checked last and only after both names have passed.
                err = CyLocationTextBox.IsTextValid(data.OutputData.Location);
            }
            // Returning here leaves OutputData.ProjectCreationData untouched.
            if (err.IsNotOk)
            {
                return new CyRsltOrErr<CyNewPrjCreationData>(err);
            }

            switch (data.OutputData.TargetTypeChosen)
            {
                // A workspace target gets only a location and a workspace file name, with project
                // type CyPrjType.ZZZ and no device, template, parent, processors or build
                // settings.
                case CyNewPrjWizardOutputData.TargetType.WORKSPACE:
                    {
                        rslt = CyNewPrjCreationData.Create(data.OutputData.Location,
                                                           data.OutputData.WorkspaceFileName,
                                                           null, //Project File Name
                                                           CyPrjType.ZZZ, //project
                                                           null, //Device
                                                           false, //mandatory devicew ?
                                                           null, //HardwareCheckinDocNameOrNull,
                                                           null, //ArchivedPrjTemplatePath, when template is a zip
                                                           null, //CydsnFolderTemplateDirName,            //default template string, when template is a folder
                                                           null, //parContainer
                                                           null, //Processors
                                                           null //BuildSettings
                                                          );
                        break;
                    }
                case CyNewPrjWizardOutputData.TargetType.LIBRARY:
                    {
                        // The library uses a folder template only when an item with both a name
                        // and a canonical directory is selected. In that case the folder
                        // containing its ProjectCanonicalName becomes the template; otherwise the
                        // library is created without one.
                        CyCydsnFolderArchivedPrjPath archivedPath = null;
                        if (data.OutputData.NewPrjItem != null
                            && data.OutputData.NewPrjItem.PrjName != null
                            && data.OutputData.NewPrjItem.PrjCanDir != null)
                        {
                            string zipFileFolder = System.IO.Path.GetDirectoryName(data.OutputData.NewPrjItem.ProjectCanonicalName);
                            archivedPath = new CyCydsnFolderArchivedPrjPath(zipFileFolder);
                        }
                        // These are the processors chosen on the library processor page; no device
                        // or build settings are given for a library.
                        IEnumerable<CyDcProcessor> procs = data.OutputData.LibraryProcessors;
                        rslt = CyNewPrjCreationData.Create(data.OutputData.Location,
                                                           parentContainer == null ? data.OutputData.WorkspaceFileName : null,
                                                           data.OutputData.ProjectFileName, //Project File Name
                                                           CyPrjType.LIBRARY, //project
                                                           null, //Device
                                                           false, //mandatory devicew ?
                                                           null, //HardwareCheckinDocNameOrNull,
                                                           archivedPath, //ArchivedPrjTemplatePath, when template is a zip
                                                           null, //CydsnFolderTemplateDirName,            //default template string, when template is a folder
                                                           parentContainer,
                                                           procs, //Processors
                                                           null //BuildSettings
                                                          );
                        break;
                    }
                // The kit, module and device targets share one path; they differ only in the
                // Device that the earlier pages stored.
                case CyNewPrjWizardOutputData.TargetType.TARGET_KIT:
                case CyNewPrjWizardOutputData.TargetType.TARGET_MODULE:
                case CyNewPrjWizardOutputData.TargetType.TARGET_DEVICE:
                    {
                        // The default sheet template's title is passed in the
                        // HardwareCheckinDocNameOrNull slot for every content type below.
                        string templateName = GetSheetTemplatName();

                        ICyDcDevice device = data.OutputData.Device;
                        switch (data.OutputData.ProjectContentChosen)
                        {
                            // Empty schematic: a DESIGN project with a mandatory device and no
                            // archived template.
                            case CyNewPrjWizardOutputData.ProjectContent.EMPTY_SCHEMATIC:
                                {
                                    rslt = CyNewPrjCreationData.Create(
                                                                        data.OutputData.Location,
                                                                        parentContainer == null ? data.OutputData.WorkspaceFileName : null,
                                                                        data.OutputData.ProjectFileName,
                                                                        CyPrjType.DESIGN, //project
                                                                        device, //Device
                                                                        true, //mandatory device ?
                                                                        templateName, //HardwareCheckinDocNameOrNull,
                                                                        null, //ArchivedPrjTemplatePath, when template is a zip
                                                                        null, //CydsnFolderTemplateDirName,            //default template string, when template is a folder
                                                                        parentContainer,
                                                                        null, //Processors
                                                                        data.OutputData.TargetIDEs //BuildSettings
                                                                      );

                                    break;
                                }
                            case CyNewPrjWizardOutputData.ProjectContent.DEFAULT_SCHEMATIC:
                                {
                                    ICyArchivedPrjPath archivedPath = null;
                                    // When the application was started with the -.useperfdesigns
                                    // argument, a zip named after the device's part number
                                    // replaces the device's own template. The helper returns null
                                    // when that zip is absent.
                                    if(CyApp.Current.ContainsCommandLineArg("-.useperfdesigns"))
                                    {
                                        string zipPath = GetPrePopulatedDesignPathForPerformanceTests(device);
                                        archivedPath = new CyZippedArchivedPrjPath(zipPath);
                                    }
                                    else 
                                    {
                                        // Otherwise the device's PROJECT_TEMPLATE resource names a
                                        // zip file inside the project template directory.
                                        CyDcResource zipResource = device.GetResource(CyDevCatRsc.PROJECT_TEMPLATE);

                                        // Handle device with no template
                                        if (zipResource != null && zipResource.IsString && !String.IsNullOrEmpty(zipResource.StringValue))
                                        {
                                            // A resource string value of "t.zip", for example,
                                            // resolves to ProjTemplateDir combined with "t.zip".
                                            // If the resource is missing, not a string or empty,
                                            // archivedPath stays null and the design is created
                                            // without a template.
                                            string zipPath = Path.Combine(CyPrjTemplates.ProjTemplateDir, zipResource.StringValue);
                                            archivedPath = new CyZippedArchivedPrjPath(zipPath);
                                        }
                                    }

                                    rslt = CyNewPrjCreationData.Create(
                                                                        data.OutputData.Location,
                                                                        parentContainer == null ? data.OutputData.WorkspaceFileName : null,
                                                                        data.OutputData.ProjectFileName,
                                                                        CyPrjType.DESIGN, //project
                                                                        device, //Device
                                                                        true, //mandatory device ?
                                                                        templateName, //HardwareCheckinDocNameOrNull,
                                                                        archivedPath, //ArchivedPrjTemplatePath, when template is a zip
                                                                        null, //CydsnFolderTemplateDirName,            //default template string, when template is a folder
                                                                        parentContainer,
                                                                        null, //Processors
                                                                        data.OutputData.TargetIDEs //BuildSettings
                                                                      );
                                    break;
                                }
                            // Example project: the project type comes from the selected item, and
                            // a device is mandatory only when that type is DESIGN.
                            case CyNewPrjWizardOutputData.ProjectContent.EXAMPLE_PROJECT:
                                {
                                    rslt = CyNewPrjCreationData.Create(
                                                                        data.OutputData.Location,
                                                                        parentContainer == null ? data.OutputData.WorkspaceFileName : null,
                                                                        data.OutputData.ProjectFileName,
                                                                        data.OutputData.NewPrjItem.PrjType,
                                                                        device, //Device
                                                                        data.OutputData.NewPrjItem.PrjType == CyPrjType.DESIGN ? true : false, //mandatory device ?
                                                                        templateName, //HardwareCheckinDocNameOrNull,
                                                                        null, //ArchivedPrjTemplatePath, when template is a zip
                                                                        null, //CydsnFolderTemplateDirName,            //default template string, when template is a folder
                                                                        parentContainer,
                                                                        null, //Processors
                                                                        data.OutputData.TargetIDEs //BuildSettings
                                                                      );
                                    // The result is rebuilt from the Create call's Error alone, so
                                    // what is stored and returned for an example carries that
                                    // error status rather than the created data.
                                    rslt = new CyRsltOrErr<CyNewPrjCreationData>(rslt.Error);
                                    break;                                    
                                }
                            // My template: the project type comes from the selected template item,
                            // and the item's canonical folder is passed as a folder-based archived
                            // template.
                            case CyNewPrjWizardOutputData.ProjectContent.MY_TEMPLATE:
                                {
                                    rslt = CyNewPrjCreationData.Create(
                                                                        data.OutputData.Location,
                                                                        parentContainer == null ? data.OutputData.WorkspaceFileName : null,
                                                                        data.OutputData.ProjectFileName,
                                                                        data.OutputData.NewPrjItem.PrjType,
                                                                        device, //Device
                                                                        true, //mandatory device ?
                                                                        templateName, //HardwareCheckinDocNameOrNull,
                                                                        new CyCydsnFolderArchivedPrjPath(data.OutputData.NewPrjItem.PrjCanDir), //ArchivedPrjTemplatePath, when template is a zip
                                                                        null, //CydsnFolderTemplateDirName,            //default template string, when template is a folder
                                                                        parentContainer,
                                                                        null, //Processors
                                                                        data.OutputData.TargetIDEs //BuildSettings
                                                                      );
                                    break;
                                }
                        }
                        break;
                    }
                // Target types not listed above, like content values missing from the inner
                // switch, leave rslt null, and that null is stored and returned.
                default:
                    {
                        break;
                    }
            }
            // Whatever was built is stored, whether it is an error, data or null, so the output
            // always holds the latest attempt.
            data.OutputData.ProjectCreationData = rslt;


            return rslt;
        }

        /// <summary>
        /// Asks the project manager's sheet template helper to pick the default from its template
        /// list and returns that template's title.
        /// </summary>
        private static string GetSheetTemplatName()
        {
            CyPrjMgr prjMgr = CyPrjMgr.GetAppPlugin();
            var helper = prjMgr.SheetTemplateHelper;

            object defaultSheetTemplate = helper.GetDefaultSheetTemplate(helper.GetTemplates());
            string templateName = helper.GetTitleForSheetTemplate(defaultSheetTemplate);
            return templateName;
        }

        /// <summary>
        /// returns the path to a pre-populated design for the device that is used instead of the normal default schematic
        /// in performance tests, or null if there is no such design
        /// </summary>
        internal static string GetPrePopulatedDesignPathForPerformanceTests(ICyDcDevice device)
        {
            // special case for performance tests!: a zip file that holds a pre-populated design can be used.
            // This name is based on the part-number.
            string pathFileName = device.PartNumber + "_Perf.zip";
            // For a part number "ABC", for example, this looks for "ABC_Perf.zip" in the project
            // template directory.
            string zipPath = System.IO.Path.Combine( CyPrjTemplates.ProjTemplateDir, pathFileName);
            CyErr err;
            // The error from CyFile.Exists is not passed on; the caller only sees null.
            if(!CyFile.Exists( zipPath, out err ))
            {
                return null; // err
            }
            return zipPath;
        }
    }
}
