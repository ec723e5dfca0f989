/*
 * Handles explorer and menu commands that add component items and export components to .cycomp zip
 * archives, and validates archive paths and extracted archive folders. For adds, the click
 * handlers work out a starting container and, from the context menu, catalog context taken from
 * the selected folder's names. CallComponentDialog shows the item dialog and passes its result to
 * AddItem, which picks the matching template, runs ValidateAddCompItem and hands creation to the
 * app plugin's SharedComponentCreation. For exports, the handlers ask for a target file and
 * optionally gather third-party components used by the component's schematics. ExportComponent
 * then writes one temporary manifest per component, merges the source-to-archive path mappings,
 * rejects colliding archive paths, and creates or updates the zip. Failures travel as CyErr values
 * and are shown through the message manager.
 */
using ICSharpCode.SharpZipLib.Zip;
using NorleNo.JalneMex;
using NorleNo.Common.Base;
using NorleNo.Common.ProjMgmt.Common;
using NorleNo.Common.ProjMgmt.GUI;
using NorleNo.Common.ProjMgmt.GUI.Properties;
using NorleNo.Common.ProjMgmt.Model;
using NorleNo.Common.Db.DeviceDb.Catalog;
using NorleNo.Framework;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Diagnostics.CodeAnalysis;

namespace NorleNo.Common.ProjMgmt
{
    public partial class CyPrjMgr :
        ICyPlugin,
        ICyCommandTarget,
        Base.ICyRfrReceivingClient,
        ICyAutoArchiverTester,
        ICyPdlDocumentationPathProvider
    {
        #region Explorer Window
        /// <summary>
        /// Context-menu handler for adding a component item; with no selection it does nothing.
        /// Catalog context comes only from display names. For example, if the "API" folder under a
        /// device folder is selected, destination moves up to the device folder. The family lookup
        /// by that folder's name then fails, so the parent's name is tried as the family, the
        /// folder's name is tried as a device, and the device's series fills series.
        /// </summary>
        void AddComponentItemContextClicked(object sender, CyCommandClickedEventArgs e)
        {
            if (ExplorerWindow.SelectedItem != null)
            {
                ICyDcMarketingFamily family = null;
                ICyDcMarketingSeries series = null;
                ICyDcDevice device = null;
                CyPrjMgmtItem startSearchParent = null;
                CyPrjMgmtItem destination = ExplorerWindow.SelectedItem;
                // Catalog lookup runs only for physical folders that are not component nodes; any
                // other selection leaves family, series and device null and only the destination
                // search below runs.
                if (!(destination is CyPrjMgmtComponent) && destination is CyPrjMgmtPhyFolder)
                {
                    // OK, at the project's "device" level, we should be able to
                    // add NEW, valid, components "API"s.  Therefore, look "up"
                    // an item for the next family, series, or device
                    if (destination.DisplayName.Equals(CyPrjMgmtResource.Api, StringComparison.OrdinalIgnoreCase)) // Project.Device.API
                    {
                        destination = (CyPrjMgmtItem)destination.Parent;
                    }
                    CyDcPlugin catalog = CyDcPlugin.GetAppPlugin();
                    // If the folder's own name is a marketing family, series and device stay null;
                    // otherwise the parent is treated as the family and this folder as a device or
                    // series inside it.
                    family = catalog.DeviceCatalog.GetMarketingFamily(destination.DisplayName);
                    if (family == null)
                    {
                        family = catalog.DeviceCatalog.GetMarketingFamily(destination.Parent.DisplayName);
                        if (family != null)
                        {
                            device = family.GetDevice(destination.DisplayName);
                            if (device != null)
                            {
                                // A device match also gives its series, so both are set; the
                                // series lookup by name is tried only when no device has this
                                // name.
                                series = device.MarketingSeries;
                            }
                            else 
                            {
                                // If neither a device nor a series matches, family is still passed
                                // on with series and device null.
                                series = family.GetMarketingSeries(destination.DisplayName);
                            }
                        }
                    }
                }
                // This empty-body loop walks up from the possibly moved-up destination to the
                // nearest project or component node; it ends at null if neither exists, and the
                // dialog then gets no starting destination.
                for (startSearchParent = destination;
                    startSearchParent != null &&
                    !(startSearchParent is CyPrjMgmtProject) &&
                    !(startSearchParent is CyPrjMgmtComponent);
                    startSearchParent = (CyPrjMgmtItem)startSearchParent.Parent)
                {
                }
                // Passes false for allowDestinationSet, whereas the main-menu handler passes true
                // and no catalog context.
                CallComponentDialog(family, series, device, startSearchParent, false);
            }
        }

        /// <summary>
        /// Shows the modal new-item dialog with the five group captions in this order and the
        /// stored templates. On OK, the item is added to the selected component, or to the selected
        /// project when no component is chosen. A cancelled dialog or a null info object adds
        /// nothing, and an add failure is reported rather than thrown.
        /// </summary>
        void CallComponentDialog(ICyDcMarketingFamily family, ICyDcMarketingSeries series, ICyDcDevice device, CyPrjMgmtItem destination, bool allowDestinationSet)
        {
            using (CyNewComponentItemDialog compDialog =
                new CyNewComponentItemDialog(DesignerFramework,
                    new[]
                    {
                        GetGroupText(CyComponentItemGroup.Symbol),
                        GetGroupText(CyComponentItemGroup.Implementation),
                        GetGroupText(CyComponentItemGroup.Api),
                        GetGroupText(CyComponentItemGroup.Library),
                        GetGroupText(CyComponentItemGroup.Misc),
                    }))
            {
                // The shared text file and every template must be set before ShowDialog, since the
                // dialog is modal and is read only after it closes.
                compDialog.TextFile = m_textFile;
                foreach (ICyComponentItemListViewItem template in m_componentItemTemplates)
                {
                    compDialog.AddTemplate(template);
                }
                DialogResult dlgResult = compDialog.ShowDialog(family, series, device, destination, allowDestinationSet);
                if (dlgResult == DialogResult.OK)
                {
                    CyAutoPmNewComponentItemInfo info = compDialog.CreateComponentItemInfo();
                    CyPrjMgmtBaseContainer cont = compDialog.SelectedComponent;
                    if (cont == null)
                    {
                        cont = compDialog.SelectedProject;
                    }
                    if (info != null)
                    {
                        CyPrjMgmtItem it;
                        // The template list passed on is the dialog's Templates, which AddItem
                        // searches for the type chosen in info.
                        CyErr err = AddItem(cont, info, compDialog.Templates, compDialog.IsAddExisting, out it);
                        if (err.IsNotOk)
                        {
                            prj.FailedAddingItem(CyApp.CurrentMsgMgr, info.ItemName, info.ComponentName, err.Message);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Precondition: the selected item must be a CyPrjMgmtFile, since the direct cast throws
        /// for any other item. Open errors come back through err and are shown as a message, not
        /// thrown.
        /// </summary>
        void OpenFileClicked(object sender, CyCommandClickedEventArgs e)
        {
            CyPrjMgmtFile file = (CyPrjMgmtFile)ExplorerWindow.SelectedItem;
            CyErr err;
            DesignerFramework.DocumentManager.OpenFile(file.VirtualName, out err);
            if (err.IsNotOk)
            {
                fmk.ErrorOpeningFile(CyApp.CurrentMsgMgr, file.VirtualName, err.Message);
            }
        }

        void OpenFileWithClicked(object sender, CyCommandClickedEventArgs e)
        {
            // Throws on every call; the message is built from the running application's product
            // name.
            throw new Exception(String.Format("Functionality not a part of {0} 1.0", Application.ProductName));
        }

        void DebugProjectClicked(object sender, CyCommandClickedEventArgs e)
        {
            CyPrjMgmtProjectPrivoNoExe project = ExplorerWindow.SelectedItem as CyPrjMgmtProjectPrivoNoExe;
            // The debugger debugs the active project: the selected one becomes active, then the
            // Debug menu's start command runs.
            if (project != null && SetAsActivePrj(project).IsOk)
            {
                // The command is looked up by its menu name and command text and raised only after
                // SetAsActivePrj succeeded.
                DesignerFramework.RaiseCommand(CyCommandID.ObtainID("Debug", "Start Debugging"));
            }
        }

        /// <summary>
        /// Exports into an archive the user picks; the save dialog offers to create the file if it
        /// does not exist.
        /// </summary>
        void ExportComponentToExistingClicked(object sender, CyCommandClickedEventArgs e)
        {
            CyPrjMgmtComponent comp = ExplorerWindow.SelectedItem as CyPrjMgmtComponent;
            if (comp != null)
            {
                ExportComponentClickHandler(comp, false);
            }
        }

        /// <summary>
        /// Exports into a new archive; a default file name is proposed and an existing file is
        /// replaced after the overwrite prompt.
        /// </summary>
        void ExportComponentToNewClicked(object sender, CyCommandClickedEventArgs e)
        {
            CyPrjMgmtComponent comp = ExplorerWindow.SelectedItem as CyPrjMgmtComponent;
            if (comp != null)
            {
                ExportComponentClickHandler(comp, true);
            }
        }

        /// <summary>
        /// Shows the save dialog, asks whether to include third-party components, then calls the
        /// matching ExportComponent overload. A cancelled dialog exports nothing, and an export
        /// error is reported through the message manager with the component and file names.
        /// </summary>
        void ExportComponentClickHandler(CyPrjMgmtComponent componentToExport, bool createNewArchive)
        {
            using (SaveFileDialog saveDialog = new SaveFileDialog())
            {
                string proposedFilename = String.Empty;
                CyNewProjectDialogSettings settings = CyApp.AquireSettings<CyNewProjectDialogSettings>();
                string newProjLocation = settings.DefaultLocation;

                if (createNewArchive)
                {
                    // Finds the first unused name in the default project location from the archive
                    // base name and .cycomp, with the search index starting at 1; if that fails
                    // the dialog opens with an empty name.
                    CyErr err = CyPathUtil.FindFirstAvailable(newProjLocation,
                        CyPrjMgmtResource.CompArchiveDefaultName,
                        ".cycomp",
                        1,
                        out proposedFilename
                        );
                    if (err.IsNotOk)
                    {
                        proposedFilename = String.Empty;
                    }
                }

                // the user tried to execute the export component item when no archive exists
                // we they will be prompted for a new location
                saveDialog.FileName = proposedFilename;
                saveDialog.DefaultExt = ".cycomp";
                saveDialog.Filter = String.Format(
                    CyPrjMgmtResource.CompArchiveFilesFilter,
                    ".cycomp",
                    ".cycomp");
                saveDialog.CheckPathExists = true;
                saveDialog.InitialDirectory = newProjLocation;
                saveDialog.RestoreDirectory = true;
                // With an existing archive, the dialog asks before creating a missing file; with a
                // new one, it asks before overwriting an existing file.
                saveDialog.CreatePrompt = !createNewArchive;
                saveDialog.OverwritePrompt = createNewArchive;

                bool includeThirdPartyComps = false;
                // The list is built once and used both for the count test and for the export, so
                // the schematics are scanned only once.
                var thirdPartyComps = new List<CyPrjMgmtComponent>(GetThirdPartyCompsForManifest(componentToExport));
                if (thirdPartyComps.Count > 0)
                {
                    // Only a Yes answer adds the third-party components; any other response
                    // exports the single component.
                    CyAutoStsMsgResponse msgResponse = prj.ExportThirdPartyComps(CyApp.GetCurrentApp().MessageManager).StsMsgResponse;
                    if (msgResponse == CyAutoStsMsgResponse.Yes)
                    {
                        includeThirdPartyComps = true;
                    }
                }

                // Dropping onto the main form is turned off while the save dialog is open and set
                // back to its earlier value afterward.
                bool oldAllowDrop = DesignerFramework.Form.AllowDrop;
                DesignerFramework.Form.AllowDrop = false;
                if (saveDialog.ShowDialog() == DialogResult.OK)
                {
                    CyErr err;
                    if (includeThirdPartyComps)
                    {
                         err = ExportComponent(componentToExport, thirdPartyComps, saveDialog.FileName, createNewArchive);
                    }
                    else
                    {
                        err = ExportComponent(componentToExport, saveDialog.FileName, createNewArchive);
                    }
                    if (err.IsNotOk)
                    {
                        prj.ComponentArchiveExportFailed(CyApp.GetCurrentApp().MessageManager, componentToExport.DisplayName, saveDialog.FileName, err.Message);
                    }
                }
                DesignerFramework.Form.AllowDrop = oldAllowDrop;
            }
        }
        /// <summary>
        /// Collects components used by the exported component's schematic files that can be
        /// resolved to component nodes. Every file under the component is searched, only .cysch
        /// files are read, and each used name is resolved at most once because results are keyed by
        /// name. A name that fails to resolve is not stored, so a later schematic tries it again.
        /// If the project is not a component manager, the result is empty.
        /// </summary>
        IEnumerable<CyPrjMgmtComponent> GetThirdPartyCompsForManifest(CyPrjMgmtComponent componentToExport)
        {
            var result = new Dictionary<string, CyPrjMgmtComponent>();

            ICyComponentManager compMgr = componentToExport.Project as ICyComponentManager;
            if (compMgr != null)
            {
                IEnumerable<CyPrjMgmtFile> schFiles = componentToExport.AllItems<CyPrjMgmtFile>(SearchOption.AllDirectories, false);
                foreach (CyPrjMgmtFile file in schFiles)
                {
                    string ext = Path.GetExtension(file.VirtualName);
                    if (CyBasic.StringEqual(ext, ".cysch"))
                    {
                        IEnumerable<string> componentNames = m_usedComponentNamesProvider.UsedComponents(file.VirtualName);
                        foreach (string compName in componentNames)
                        {
                            // The dictionary uses the default comparer, so names that differ only
                            // in case are looked up separately.
                            if (!result.ContainsKey(compName))
                            {
                                CyPrjMgmtComponent comp = GetCompFromMgr(compMgr, compName);
                                if (comp != null)
                                {
                                    result[compName] = comp;
                                }
                            }
                        }
                    }
                }
            }
            return result.Values;
        }

        /// <summary>
        /// Looks for the component by display name in the project's own manager first. If it is not
        /// found there, it tries each user dependency that does not start with the install location
        /// and returns the first match. Dependencies that fail to load are skipped, and null means
        /// no project had it.
        /// </summary>
        CyPrjMgmtComponent GetCompFromMgr(ICyComponentManager compMgr, string componentName)
        {
            CyPrjMgmtComponent result = compMgr.FindItemByDisplayName<CyPrjMgmtComponent>(componentName, SearchOption.AllDirectories, false);
            if (result == null)
            {   //need to parse through all 
                CyPrjMgmtPrjFactory prjFactory = CyPrjMgmtPrjFactory.GetAppPlugin();
                IEnumerable<string> depsSet = compMgr.GetComponentDependencies(CyPrjMgmtDependencySetFlags.User);
                string installLocation = CyApp.GetCurrentApp().InstallLocation;
                foreach (string d in depsSet)
                {
                    // Dependencies under the install location are skipped, so only components from
                    // outside the install tree can be found this way.
                    if (!d.StartsWith(installLocation))
                    {
                        CyRsltOrErr<CyPrjMgmtProject> depProj = prjFactory.GetProjectInstance(d, false);
                        if (depProj.IsOk)
                        {
                            var curCompMgr = depProj.Value as ICyComponentManager;
                            result = curCompMgr.FindItemByDisplayName<CyPrjMgmtComponent>(componentName, SearchOption.AllDirectories, false);
                            if (result != null)
                            {
                                break;
                            }
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Returns true if any zip entry name contains the component name or its manifest name,
        /// compared without case. Because this is a substring test, an entry such as "UartEx/a.c"
        /// also counts for component "Uart". Any exception, such as a missing file or a file that
        /// is not a zip, gives false.
        /// </summary>
        bool ExportComponentCheckAlreadyExisting(string canonicalExportFileName, string componentName)
        {
            bool compAlreadyExists = false;
            string manifestFilename = componentName + ".manifest";

            ZipFile zf = null;
            try
            {
                FileStream fs = File.OpenRead(canonicalExportFileName);
                zf = new ZipFile(fs);
                foreach (ZipEntry zipEntry in zf)
                {
                    if (CyBasic.StringContainsCaseInsensitive(zipEntry.Name, componentName)
                        || CyBasic.StringContainsCaseInsensitive(zipEntry.Name, manifestFilename))
                    {
                        compAlreadyExists = true;
                        break;
                    }
                }
            }
            catch (Exception)
            {
                compAlreadyExists = false;
            }
            finally
            {
                if (zf != null)
                {
                    zf.IsStreamOwner = true; // Makes close also shut the underlying stream
                    zf.Close(); // Ensure we release resources
                }
            }
            return compAlreadyExists;
        }

        /// <summary>
        /// Public entry point that exports only the given component, with an empty third-party
        /// list.
        /// </summary>
        public CyErr ExportComponent(CyPrjMgmtComponent component, string canonicalExportFileName, bool createNew)
        {
            return ExportComponent(component, new List<CyPrjMgmtComponent>(), canonicalExportFileName, createNew);
        }

        /// <summary>
        /// Exports the component and any third-party components into the archive. The path is
        /// checked first, then the file is cleared or an overwrite is confirmed. Each component
        /// adds a temp manifest and its files to one mapping from source path to archive-relative
        /// path. Colliding targets abort before anything is written, and then the archive is
        /// created or updated. Exceptions become a returned CyErr, and the finally block removes
        /// every temp manifest.
        /// </summary>
        CyErr ExportComponent(CyPrjMgmtComponent component, IEnumerable<CyPrjMgmtComponent> thirdPartyComps, string canonicalExportFileName, bool createNew)
        {
            var relToOrigPathMapping = new Dictionary<string, string>();
            CyErr err;
            string manifestXmlFile = string.Empty;
            var manifestXmlFiles = new List<string>();
            try
            {
                err = ComponentArchivePathValidator(canonicalExportFileName);
                if (err.IsNotOk)
                {
                    return err;
                }

                string wkspLoc = Path.GetDirectoryName(canonicalExportFileName);
                // A new archive replaces any existing file. With an existing archive, the user is
                // asked only when the component already seems to be inside it; answering Cancel or
                // No returns Ok and writes nothing.
                if (createNew)
                {
                    // delete, if it already exists
                    err = CyFile.DeleteIfExists(canonicalExportFileName);
                }
                else if (ExportComponentCheckAlreadyExisting(canonicalExportFileName, component.DisplayName))
                {
                    CyStsMsgDisp.CyDialogResult dlgResult =
                        prj.ComponentArchiveOverwriteComponent(CyApp.CurrentMsgMgr, component.DisplayName, canonicalExportFileName);
                    if (dlgResult.StsMsgResponse == CyAutoStsMsgResponse.Cancel || dlgResult.StsMsgResponse == CyAutoStsMsgResponse.No)
                    {
                        err = CyErr.Ok;
                        return err;
                    }
                }
                // On the update path err still holds the validator's Ok result, so this check only
                // stops a failed delete.
                if (err.IsNotOk)
                {
                    return err;
                }
                // The exported component comes first, followed by the third-party components in
                // the order they were found.
                var comps = new List<CyPrjMgmtComponent>();
                comps.Add(component);
                comps.AddRange(thirdPartyComps);
                foreach (CyPrjMgmtComponent comp in comps)
                {
                    // The anchor folder is resolved against the archive's folder; its parent is
                    // the base against which the manifest's archive-relative path is computed.
                    string componentPath = comp.GetExportAnchorDir(wkspLoc);
                    string compPathBase = Path.GetDirectoryName(componentPath);

                    // Manifest file information:
                    manifestXmlFile = Path.Combine(Path.GetTempPath(), comp.DisplayName + ".manifest");
                    manifestXmlFiles.Add(manifestXmlFile);
                    var model = new CyComponentManifestSerialize(comp);
                    err = CyXmlSerializer.Serialize(manifestXmlFile, model);
                    if (err.IsNotOk)
                    {
                        return err;
                    }
                    // The mapping is passed by ref and builds up across components, so all
                    // components end up in one archive.
                    err = comp.GetArchivingPathsForExport(componentPath, ref relToOrigPathMapping);
                    if (err.IsNotOk)
                    {
                        return err;
                    }

                    // determine the relative path so it can be added to the archive
                    string manifestRelToArchivePath;
                    // Keys of the mapping are source paths and values are archive-relative paths;
                    // the temp manifest is added the same way. Dictionary.Add throws if that temp
                    // path is already a key, and the catch turns this into the returned error.
                    CyPrjMgmtItem.GenerateNewCanonicalName(manifestXmlFile, Path.GetDirectoryName(manifestXmlFile), compPathBase, out manifestRelToArchivePath);
                    relToOrigPathMapping.Add(manifestXmlFile, manifestRelToArchivePath);
                }
                string filenameRelToWksp;
                string relToWkspOrig;
                {
                    string collisionsDesc = string.Empty;
                    var tempRelToOrigPathMapping = new Dictionary<string, string>();
                    // Reverses the mapping to find archive paths claimed by more than one source.
                    // For example, if "x/a.c" and "y/a.c" both map to "Comp/a.c", one line names
                    // both sources and the shared target, and nothing is written.
                    foreach (var relToOrigPath in relToOrigPathMapping)
                    {
                        filenameRelToWksp = relToOrigPath.Key;
                        relToWkspOrig = relToOrigPath.Value;
                        if (tempRelToOrigPathMapping.ContainsKey(relToWkspOrig))
                        {
                            collisionsDesc += string.Format("'{0}' and '{1}' both mapped to '{2}'.{3}", tempRelToOrigPathMapping[relToWkspOrig], filenameRelToWksp, relToWkspOrig, Environment.NewLine);
                        }
                        else
                        {
                            tempRelToOrigPathMapping[relToWkspOrig] = filenameRelToWksp;
                        }
                    }
                    if (!string.IsNullOrEmpty(collisionsDesc))
                    {
                        err = new CyErr(CyPrjMgmtResource.WkspBundler_CollisionsOccurred, Environment.NewLine + collisionsDesc.TrimEnd());
                        return err;
                    }

                    List<string> filesThatFailed;
                    // Creation writes a fresh zip from the mapping, and the other branch merges
                    // the mapping into the existing zip; both pass an empty container map.
                    if (createNew)
                    {
                        err = CyPrjMgmtArchivingCommon.CreateCompressedArchive(
                                canonicalExportFileName,
                                wkspLoc,
                                relToOrigPathMapping,
                                new Dictionary<string, CyPrjMgmtBaseContainer>(),
                                false,
                                out filesThatFailed);
                    }
                    else
                    {
                        err = CyPrjMgmtArchivingCommon.UpdateExistingZipArchive(
                                canonicalExportFileName,
                                wkspLoc,
                                relToOrigPathMapping,
                                new Dictionary<string, CyPrjMgmtBaseContainer>(),
                                out filesThatFailed);
                    }

                    if (err.IsNotOk)
                    {
                        // The underlying message is wrapped in the bundler's failure text, so
                        // callers see a single error.
                        err = new CyErr(string.Format(CyPrjMgmtResource.WkspBundler_FailureCreatingCompressedFile, err.Message));
                    }

                    // delete temp file
                    CyFile.Delete(manifestXmlFile);
                }
            }
            catch (Exception ex)
            {
                // Any exception, including one from Dictionary.Add or the archive calls, is
                // returned as a CyErr rather than thrown.
                err = new CyErr(ex);
            }
            finally
            {
                // The temp manifests are removed even after an early return or an exception.
                // DeleteIfExists covers the case where it was already deleted above or never
                // created.
                foreach (string tempManifest in manifestXmlFiles)
                {
                    CyFile.DeleteIfExists(tempManifest);
                }
            }
            return err;
        }

        /// <summary>
        /// Checks a folder holding an extracted component archive. It needs at least one top-level
        /// *.manifest file and a one-to-one match, ignoring case, between manifest names and
        /// subfolder names. For example, manifests A and B with folders A and C give the error list
        /// "B, C". An error from listing the folders is returned as it is.
        /// </summary>
        internal static CyErr ComponentArchiveValidator(string extractedComponentArchivePathCanonical, out string[] manifestFiles)
        {
            CyErr err = CyErr.Ok;
            err = CyDirectory.GetFiles(extractedComponentArchivePathCanonical, String.Format("*{0}", ".manifest"), SearchOption.TopDirectoryOnly, out manifestFiles);
            if (err.IsNotOk)
            {
                return err;
            }
            if (manifestFiles.Length == 0)
            {
                err = new CyErr(CyPrjMgmtResource.ComponentArchiveInvalid);
                return err;
            }

            string[] compDirs;
            err = CyDirectory.GetDirectories(extractedComponentArchivePathCanonical, out compDirs);
            if (err.IsOk)
            {
                // Starts with every subfolder name; each name matched by a manifest is removed, so
                // only folders without a manifest remain for the loop below.
                var compDictMap = new HashSet<string>(CyStringComparer.InvariantCultureIgnoreCase);
                foreach (string compDir in compDirs)
                {
                    string key = Path.GetFileName(compDir);
                    compDictMap.Add(key);
                }
                var missingComps = new List<string>();
                foreach (string manifestFile in manifestFiles)
                {
                    string compName = Path.GetFileNameWithoutExtension(manifestFile);
                    if (!compDictMap.Contains(compName))
                    {
                        missingComps.Add(compName);
                    }
                    else
                    {
                        compDictMap.Remove(compName);
                    }
                }
                foreach(string extraComp in compDictMap)
                {
                    missingComps.Add(extraComp);
                }

                // An empty list means every manifest had a folder and every folder had a manifest,
                // so err stays Ok.
                string missingCompInfo = string.Join(", ", missingComps.ToArray());
                if (!string.IsNullOrEmpty(missingCompInfo))
                {
                    err = new CyErr(CyPrjMgmtResource.ComponentArchiveCorruptComponents, missingCompInfo);
                }
            }
            return err;
        }

        /// <summary>
        /// Accepts a path only if CyDirectory considers it valid and its extension is .cycomp,
        /// ignoring case. "lib.CYCOMP" passes, while "lib.zip" fails with a message naming both
        /// extensions.
        /// </summary>
        internal static CyErr ComponentArchivePathValidator(string componentArchiveNameCanonical)
        {
            CyErr err = CyDirectory.IsValidPath(componentArchiveNameCanonical);
            if (err.IsOk)
            {
                string compExt = Path.GetExtension(componentArchiveNameCanonical);
                if (String.Compare(compExt, ".cycomp", StringComparison.InvariantCultureIgnoreCase) != 0)
                {
                    err = new CyErr(CyPrjMgmtResource.ComponentArchiveExtensionInvalid, ".cycomp", compExt);
                }
            }
            return err;
        }

        /// <summary>
        /// Main-menu version of the add-item command. With the explorer focused, the start is the
        /// nearest component manager or component above the selection; otherwise it is the first
        /// focused project, or null if there is none. Catalog context is null, and the dialog is
        /// allowed to change the destination.
        /// </summary>
        private void AddComponentItemMenuClicked(object sender, CyCommandClickedEventArgs e)
        {
            CyPrjMgmtItem startSearchParent = null;
            if (ExplorerWindow.Focused)
            {
                //setup parent for CallComponentDialog as current project if applicable
                startSearchParent = ExplorerWindow.SelectedItem;
                for (;
                    startSearchParent != null &&
                    !(startSearchParent is ICyComponentManager) &&
                    !(startSearchParent is CyPrjMgmtComponent);
                    startSearchParent = (CyPrjMgmtItem)startSearchParent.Parent)
                {
                }
            }
            else
            {
                List<CyPrjMgmtProject> focusedProjects = GetFocusedProjects();
                if (focusedProjects.Count > 0)
                {
                    startSearchParent = focusedProjects[0];
                }
            }
            CallComponentDialog(null, null, null, startSearchParent, true);
        }
        #region Common 
        /// <summary>
        /// Selects the first template whose type equals the requested one and records that type in
        /// the static ItemTemplateType. The choice is validated and creation is delegated to the
        /// app plugin's SharedComponentCreation. item stays null on any validation failure, and a
        /// missing template is left for ValidateAddCompItem to reject.
        /// </summary>
        internal static CyErr AddItem(CyPrjMgmtBaseContainer container, CyAutoPmNewComponentItemInfo info, IEnumerable<ICyComponentItemListViewItem> templates,
            bool isAddExisting, out CyPrjMgmtItem item)
        {
            item = null;

            ICyComponentItemListViewItem selectedTpl = null;
            foreach (ICyComponentItemListViewItem template in templates)
            {
                if (template.TemplateType == info.TemplateType)
                {
                    selectedTpl = template;
                    // This static value is set before validation runs, so it changes even when the
                    // add is later rejected.
                    ItemTemplateType = template.TemplateType;
                    break;
                }
            }
            #region aggregration and error stuffs
            CyErr err = ValidateAddCompItem(info, selectedTpl, isAddExisting);
            if (err.IsNotOk)
            {
                return err;
            }
            #endregion
            CyPrjMgr plugin = GetAppPlugin();
            err = plugin.SharedComponentCreation(isAddExisting, container, info, selectedTpl, out item);
            return err;
        }

        /// <summary>
        /// Checks run in a fixed order: item name, component name as an identifier, the
        /// add-existing rules, template presence, then the architecture rule. Each failure except a
        /// missing template is also shown through the message manager. The add-existing rules are
        /// skipped when no template was found, so that case ends at the template check.
        /// </summary>
        internal static CyErr ValidateAddCompItem(CyAutoPmNewComponentItemInfo info, ICyComponentItemListViewItem selectedTpl, bool isAddExisting)
        {
            CyErr err = CyPrjMgmtItem.IsValidName(info.ItemName);
            if (err.IsNotOk)
            {
                prj.InvalidComponentItemName(CyApp.CurrentMsgMgr, info.ItemName, err.Message);
                return err;
            }

            err = CyBasic.IsValidIdentifierName(info.ComponentName);
            if (err.IsNotOk)
            {
                bse.InvalidIdentifierName(CyApp.CurrentMsgMgr, CyPrjMgmtResource.ComponentName, info.ComponentName, err.Message);
                return err;
            }

            if (isAddExisting && selectedTpl != null)
            {
                if (!selectedTpl.SupportsAddExisting())
                {
                    prj.FailedAddingItem(CyApp.CurrentMsgMgr, info.ItemName, info.ComponentName, "The selected template does not support the 'Add Existing' feature.");
                    return new CyErr("The selected template does not support the 'Add Existing' feature.");
                }

                // Only the err output is used; a missing or unreadable source file stops the add
                // with a path error.
                CyFile.Exists(info.SourceLocation, out err);
                if (err.IsNotOk)
                {
                    prj.InvalidExistingItemPath(CyApp.CurrentMsgMgr, info.SourceLocation, err.Message);
                    return err;
                }

                // *.tpl tells what file extensions are valid 
                // if no include is specified, then the file ext does not matter 
                // otherwise, the file extensions must be in the include list
                bool validInclude = false;
                string srcFileExt = Path.GetExtension(info.SourceLocation);
                foreach (string include in selectedTpl.NameTemplates)
                {
                    string tplFileExt = Path.GetExtension(include);
                    // An include without an extension accepts any file; otherwise the extensions
                    // must be equal under ordinal, case-sensitive string equality. For example,
                    // templates "*.c" and "*.h" accept "x.h" but not "x.H".
                    if (string.IsNullOrEmpty(tplFileExt) || tplFileExt == srcFileExt)
                    {
                        validInclude = true;
                        break;
                    }
                }

                if (!validInclude)
                {
                    // Builds the list of allowed extensions for the message, such as ".c | .h"; a
                    // source with no extension is shown as "No Extension".
                    var builder = new System.Text.StringBuilder();
                    bool first = true;
                    foreach (string include in selectedTpl.NameTemplates)
                    {
                        if (!first)
                        {
                            builder.Append(" | ");
                        }
                        builder.Append(Path.GetExtension(include));
                        first = false;
                    }
                    string displaySrcFileExt = String.IsNullOrEmpty(srcFileExt) ? "No Extension" : srcFileExt;
                    prj.IncompatibleFileType(CyApp.CurrentMsgMgr, displaySrcFileExt, selectedTpl.DisplayName, builder.ToString());
                    return new CyErr("Invalid extension '{0}' for item type '{1}'.", srcFileExt, info.TemplateType);
                }
            }

            if (selectedTpl == null)
            {
                return new CyErr("Invalid or unsupported component item template type '{0}'", info.TemplateType);
            }

            // Templates marked MustNotTargetGeneric need a non-empty architecture in info; an
            // empty one is refused with a message.
            if (selectedTpl.MustNotTargetGeneric && String.IsNullOrEmpty(info.Architecture))
            {
                prj.FailedAddingItem(CyApp.CurrentMsgMgr, info.ItemName, info.ComponentName, "Item cannot be generic. Choose an architecture and/or family and/or device to place this file.");
                return new CyErr("Item cannot be generic. Choose an architecture and/or family and/or device to place this file.");
            }

            return CyErr.Ok;
        }

        /// <summary>
        /// Checks a single-segment name and returns false after reporting the first failure. The
        /// name must not be empty, must contain no directory separator, and must pass file-name and
        /// item-name checks. Last, it is actually created and deleted as a file in the temp folder,
        /// so any name the file system rejects is also refused.
        /// </summary>
        private static bool IsValidName(CyApp app, string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                prj.EmptyName(CyApp.CurrentMsgMgr);
                return false;
            }

            string slashesForm = CyPathUtil.MakeSlashesUniform(path);
            // Slashes are made uniform first, so a separator in either form, as in "a/b" or "a\b",
            // is refused.
            if (0 <= slashesForm.IndexOf(CyPathUtil.PathDirSeperator))
            {
                prj.InvalidName(app.MessageManager, path, CyPrjMgmtResource.BlockPathContainsSep);
                return false;
            }

            CyErr err = CyFile.IsValidName(path);
            if (err.IsNotOk)
            {
                prj.InvalidName(app.MessageManager, path, err.Message);
                return false;
            }

            err = CyPrjMgmtItem.IsValidName(path);
            if (err.IsNotOk)
            {
                prj.InvalidName(app.MessageManager, path, err.Message);
                return false;
            }

            try
            {
                // File.Create truncates any existing temp file of that name before the file is
                // deleted; any I/O exception is reported as an invalid name.
                string tempFile = Path.Combine(Path.GetTempPath(), path);
                using (File.Create(tempFile))
                {
                }
                File.Delete(tempFile);
            }
            catch (Exception ex)
            {
                prj.InvalidName(app.MessageManager, path, ex.Message);
                return false;
            }
            return true;
        }
        #endregion
        #endregion
    }
}
