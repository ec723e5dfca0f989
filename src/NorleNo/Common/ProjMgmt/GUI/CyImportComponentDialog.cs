/*
 * Imports a component into a target project, either from a project or library in the workspace or
 * from a .cycomp archive file. ImportComponent fills the target list, then the source list, then
 * shows the dialog modally. The import itself runs in OnFormClosing when OK is pressed, and a
 * failed import cancels the close. Both sources end in _importComp, which copies the component
 * folder into the destination, may ask about loading a customizer, and builds the customizer if
 * needed. The static import methods can also be called without showing the dialog.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Text;
using System.Windows.Forms;

using NorleNo.Common.Base;
using NorleNo.Common.Base.Controls;
using NorleNo.Common.ProjMgmt.Common;
using NorleNo.Common.ProjMgmt.Library;
using NorleNo.Common.ProjMgmt.Model;
using NorleNo.Common.ProjMgmt.Toolchains;
using NorleNo.Common.ProjMgmt.Customizer;
using NorleNo.Framework;

#pragma warning disable 1591

namespace NorleNo.Common.ProjMgmt.GUI
{
    /// <summary>
    /// The two radio buttons choose which input group is enabled, and OnFormClosing reads the
    /// archive text box's Enabled state to pick the import path, so both must stay in step.
    /// </summary>
    public class CyImportComponentDialog : CyDialog
    {
        /// <summary>
        /// Replaces the designer's placeholder texts and empty filters with resource strings and
        /// subscribes the browse events. It ends by applying the enabled state for the default
        /// project mode.
        /// </summary>
        public CyImportComponentDialog(WellaTo framework):base()
        {
            InitializeComponent();
            base.AddHelp("understanding_norleno/framework/Import_Component_Item.htm");
            Text = CyPrjMgmtResource.ImportComponent;
            m_framework = framework;
            m_srcPrjRadioButton.Text = CyPrjMgmtResource.ImportFromProjectText;
            m_srcPrjRadioButton.Checked = true;
			m_srcArchiveRadioButton.Text = CyPrjMgmtResource.ImportFromArchiveText;
            m_srcArchiveFileBrowseButton.Filter = string.Format(CyPrjMgmtResource.CompArchiveFilesFilter, ".cycomp", ".cycomp");

            m_srcArchiveFileBrowseButton.Selected += m_srcArchiveFileBrowseButton_Selected;
            m_srcCompLabel.Text = CyPrjMgmtResource.SourceComponentText;
			m_tgtProjLabel.Text = CyPrjMgmtResource.TargetProjectText;
			m_projBrowseButton.Title = CyPrjMgmtResource.SourceProjectBrowseDialogTitle;
            m_projBrowseButton.Filter = string.Format(CyPrjMgmtResource.ProjectFilesFilter, ".cyprj");
            m_projBrowseButton.Selected += m_projBrowseButton_Selected;
            // DropDownList makes the combo boxes read-only, so SelectedItem is either an entry of
            // the bound list or null; OnFormClosing relies on this.
            m_srcCompComboBox.DropDownStyle = ComboBoxStyle.DropDownList;

            m_srcPrjComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            m_tgtProjComboBox.DropDownStyle = ComboBoxStyle.DropDownList;

            // The factory must be set before InitializeSrcPrj or the project browse handler runs,
            // because both open projects through it.
            m_fac = CyPrjMgmtPrjFactory.GetAppPlugin();
            pvt_toggleImportFromSrcProjectOption(m_srcPrjRadioButton.Checked);
        }

        /// <summary>
        /// When enable is true, the project controls are on and the archive controls are off; false
        /// does the opposite. This call re-enables the component combo even when it holds only the
        /// no-components placeholder, so OnFormClosing checks for the placeholder text rather than
        /// for Enabled.
        /// </summary>
        private void pvt_toggleImportFromSrcProjectOption(bool enable)
        {
            m_srcArchiveTextBox.Enabled = !enable;
            m_srcArchiveFileBrowseButton.Enabled = !enable;
            m_srcPrjComboBox.Enabled = enable;
            m_projBrowseButton.Enabled = enable;
            m_srcCompLabel.Enabled = m_srcCompComboBox.Enabled = enable;
        }

        /// <summary>
        /// Only an OK result triggers an import. Setting e.Cancel keeps the dialog open with its
        /// inputs intact, so the user can correct the path or selection and press OK again.
        /// </summary>
        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            if (DialogResult == DialogResult.OK)
            {
                CyErr err = CyErr.Ok;
                // The archive text box is enabled exactly when archive mode is selected, so this
                // test stands in for the radio state.
                if (m_srcArchiveTextBox.Enabled)
                {
                    if(string.IsNullOrEmpty( m_srcArchiveTextBox.Text ))
                    {
                        CyPrjMgmtMsgMgr.EmptyPath(CyApp.CurrentMsgMgr);
                        e.Cancel = true;
                    }
                    else
                    {
                        List<CyPrjMgmtComponent> newComps;
                        // Only success matters here; the list of imported components is not used
                        // by the dialog.
                        e.Cancel = CyImportComponentDialog.ImportFromArchive(m_srcArchiveTextBox.Text, m_tgtProjComboBox.SelectedItem as ICyComponentManager,out newComps).IsNotOk;
                    }
                }
                else
                {
                    // A project must be chosen and the component entry must not be the placeholder
                    // that m_srcPrjComboBox_SelectedIndexChanged inserts for projects with no
                    // components.
                    if (m_srcPrjComboBox.SelectedItem == null ||
                        m_srcCompComboBox.SelectedItem as string == CyPrjMgmtResource.NoComponentsAvailable)
                    {
                        CyPrjMgmtMsgMgr.NoComponentAvailable(CyApp.CurrentMsgMgr);
                        e.Cancel = true;
                    }
                    else
                    {
                        CyPrjMgmtComponent newComp;
                        e.Cancel = CyImportComponentDialog.ImportFromProject(m_srcPrjComboBox.SelectedItem as ICyComponentManager,
                                                m_srcCompComboBox.SelectedItem as string,
                                                m_tgtProjComboBox.SelectedItem as ICyComponentManager,
                                                out newComp).IsNotOk;
                    }
                }
            }

            base.OnFormClosing(e);
        }

        /// <summary>
        /// Resolves compName through the source library's component master to its component
        /// directory, then passes that path to _importFromProject, which looks the component up
        /// again. If no master is found, component is null and an error is returned.
        /// </summary>
        public static CyErr ImportFromProject(ICyComponentManager srcPrj, String compName, ICyComponentManager dstPrj, out CyPrjMgmtComponent component)
        {
            CyComponentMaster compMaster = srcPrj.Library.GetComponentMaster(compName, DralaZaelector.EXIST_SELECTOR);
            if (compMaster != null)
            {
                string compPath = compMaster.ComponentDir;

                CyErr err = _importFromProject(dstPrj, srcPrj, compPath, out component);
                return err;

            }
            component = null;
            return new CyErr("Could not get component master.");
        }
        /// <summary>
        /// Checks run in order: path syntax, the .cycomp extension, then existence. Each failure
        /// posts a message and returns with newComps still null. For example, a path ending in .zip
        /// passes the first check and stops at the extension check. Once _importFromArchive runs,
        /// newComps is a list that may be partly filled on failure.
        /// </summary>
        public static CyErr ImportFromArchive(string canonicalPathToCompArchive, ICyComponentManager dstPrj, out List<CyPrjMgmtComponent> newComps)
        {
            newComps = null;
            CyErr err = CyDirectory.IsValidPath(canonicalPathToCompArchive);

            if (err.IsNotOk)
            {
                CyPrjMgmtMsgMgr.InvalidPath(CyApp.CurrentMsgMgr, canonicalPathToCompArchive, err.Message);
                return err;
            }
            else if (!CyBasic.StringEqual(Path.GetExtension(canonicalPathToCompArchive), ".cycomp"))
            {
                CyPrjMgmtMsgMgr.InvalidCompArchiveExtension(CyApp.CurrentMsgMgr, canonicalPathToCompArchive, ".cycomp");
                return new CyErr("Invalid component archive extension.");
            }
            else if (!File.Exists(canonicalPathToCompArchive))
            {
                CyPrjMgmtMsgMgr.FileNotFound(CyApp.CurrentMsgMgr, canonicalPathToCompArchive);
                return new CyErr("File not found.");
            }

            err = _importFromArchive(dstPrj, canonicalPathToCompArchive, out newComps);
            if(err.IsNotOk)
            {
                CyPrjMgmtMsgMgr.ComponentArchiveImportFailed(CyApp.GetCurrentApp().MessageManager, canonicalPathToCompArchive, err.Message);
                return err;
            }

            return CyErr.Ok;
        }

        /// <summary>
        /// Extracts the archive into a fresh temporary folder, imports from there, and deletes the
        /// folder. newComps is created first, so callers get a list even when a later step fails.
        /// </summary>
        static CyErr _importFromArchive(ICyComponentManager dstPrj, string canonicalArchiveFile, out List<CyPrjMgmtComponent> newComps)
        {
            CyErr err = CyErr.Ok;
            CyPrjMgr prj = CyPrjMgr.GetAppPlugin();
            newComps = new List<CyPrjMgmtComponent>();

            // Validate archive
            err = CyPrjMgr.ComponentArchivePathValidator(canonicalArchiveFile);
            if (err.IsNotOk)
            {
                return err;
            }

            // create a temporary folder to extract the archive into, must be deleted once extraction is complete
            string tempFolder = CyDirectory.CreateTempDirectory(out err);
            if (err.IsNotOk)
            {
                return err;
            }

            // Extract Archive
            err = CyPrjMgmtArchivingCommon.ExtractZipFile(canonicalArchiveFile, tempFolder).Error;
            // Import runs only after a successful extraction; otherwise the extraction error is
            // returned.
            if (err.IsOk)
            {
                err = ImportComponentFromExtractedArchive(dstPrj, newComps, tempFolder);
            }

            // delete the temporary location
            CyDirectory.Delete(tempFolder, true);

            return err;
        }

        /// <summary>
        /// Expects a folder holding an extracted archive. Each manifest the validator finds is
        /// deserialized, restored as a component relative to that folder, and imported. The loop
        /// stops at the first error, and components imported before it stay imported and stay in
        /// newComps. With no manifests, the validator's Ok result is returned and nothing is
        /// imported.
        /// </summary>
        public static CyErr ImportComponentFromExtractedArchive(ICyComponentManager dstPrj, List<CyPrjMgmtComponent>  newComps, string archiveFilesDir)
        {
            CyErr err;

            // Validate synthesized archive
            string [] manifestFiles;
            err = CyPrjMgr.ComponentArchiveValidator(archiveFilesDir, out manifestFiles);
            if (err.IsNotOk)
            {
                return err;
            }

            CyPrjMgmtBaseContainer dstMgr = dstPrj as CyPrjMgmtBaseContainer;

            // load explorer objects
            foreach (string componentMnfstFile in manifestFiles)
            {
                CyRsltOrErr<CyComponentManifestSerialize> comMnfstSerializelRslt = CyPrjMgmtXmlSerializationTools.DeserializeComponentManifest(componentMnfstFile);
                if (comMnfstSerializelRslt.IsOk)
                {
                    // set the component location to the temp directory we are extracting the archive to
                    CyPrjMgmtProject p = dstPrj.Project;
                    // While Restore runs, the project resolves its anchor to the extraction
                    // folder, so the manifest's relative paths point at the extracted files. The
                    // override is cleared right after, so later path resolution in the project is
                    // unaffected.
                    p.GetAnchorForOverride = n => CyAbsPath.Convert(archiveFilesDir).Value;
                    CyRsltOrErr<CyPrjMgmtComponent> compRslt = CyPrjMgmtComponent.Restore(dstMgr, comMnfstSerializelRslt.Value.Component);
                    dstPrj.Project.GetAnchorForOverride = null;
                    if (compRslt.IsOk)
                    {
                        CyPrjMgmtComponent comp = compRslt.Value;
                        // The restored component is detached from any parent before being passed
                        // as the import source.
                        comp.SetParent( null );

                        CyPrjMgmtComponent newComp;
                        err = _importComp(dstMgr, comp, out newComp);
                        // A successful import that yields no new component adds nothing to the
                        // list.
                        if (err.IsOk && newComp != null)
                        {
                            newComps.Add(newComp);
                        }
                    }
                    else
                    {
                        err = compRslt.Error;
                    }
                }
                else
                {
                    err = comMnfstSerializelRslt.Error;
                }
                if (err.IsNotOk)
                {
                    break;
                }
            }

            return err;
        }

        /// <summary>
        /// Copies the component folder into dstMgr while ticket distribution is suspended; the
        /// suspension lasts until the using block disposes its handle. pairs holds source and
        /// destination files from the copy and is used after the block to find the new component.
        /// If the copy fails, the method returns that error and newComp stays null.
        /// </summary>
        private static CyErr _importComp(CyPrjMgmtBaseContainer dstMgr, CyPrjMgmtComponent comp, out CyPrjMgmtComponent newComp)
        {
            newComp = null;

            CyErr err;

            CyPrjMgr prj = CyPrjMgr.GetAppPlugin();
            ICollection<CyPair<CyPrjMgmtFile, CyPrjMgmtFile>> pairs;
            CyRfrMgr refMgr = CyApp.GetCurrentApp().RfrMgr;
            using (refMgr.SuspendDistributeTkts("CyImportComponentDialog._importComp"))
            {
                // Import the contents of the archive into the project and distribute tickets for any symbol or symbol reference files.
                err = prj.ImportComponentFolder(comp, comp, dstMgr, out pairs);
                if (err.IsNotOk)
                {
                    return err;
                }

                // Load the component customizer if needed.
                CyPrjMgmtComponentMgr compMgr = CyPrjMgr.GetComponentMgr(dstMgr.Project);
                // The prompt appears only when the destination's component manager exists and
                // reports a customizer.
                if( compMgr != null && compMgr.HasCustomizer() )
                {
                    compMgr.AskUserForPermissionToLoadCustomizer();
                }

                // Build the component customizer if needed.
                string path;
                err = CyCustomizerBuilder.BuildIfNeeded((ICyComponentManager)dstMgr, out path);
            }
            
            // get the newly imported component
            foreach (CyPair<CyPrjMgmtFile, CyPrjMgmtFile> pair in pairs)
            {
                CyPrjMgmtFile srcf = pair.First;
                CyPrjMgmtFile dstf = pair.Second;
                CyPrjMgmtItem dstItem = dstMgr.FindItemByCanonicalName<CyPrjMgmtItem>(dstf.CanonicalName, true);
                newComp = CyPrjMgr.FindComponent(dstItem);
                break;
            }

            return CyErr.Ok;
        }

        /// <summary>
        /// canonicalPathToCompItem is a component directory. The first lookup uses its last segment
        /// as a display name across all folders, so a path ending in MyComp searches for "MyComp".
        /// If that fails, it falls back to the absolute canonical path. After a successful import,
        /// the source project's customizer build settings are checked and printed as advice.
        /// </summary>
        private static CyErr _importFromProject(ICyComponentManager dstPrj, ICyComponentManager srcPrj,
                                                string canonicalPathToCompItem,
                                                out CyPrjMgmtComponent newComp)
        {
            newComp = null;
            CyPrjMgr prj = CyPrjMgr.GetAppPlugin();


            // first try to find the component item by searching on its display name.  in case
            // there already exists a component named 'canonicalPathToCompItem'.
            CyPrjMgmtComponent comp = srcPrj.FindItemByDisplayName<CyPrjMgmtComponent>(Path.GetFileName(canonicalPathToCompItem), SearchOption.AllDirectories, false);

            // if componet 'canonicalPathToCompItem' does not exist then try to find it
            // by its canonical name
            if (comp == null)
            {
                comp = srcPrj.FindItemByCanonicalName<CyPrjMgmtComponent>(CyAbsPath.Convert(canonicalPathToCompItem).Value, false);
            }
            if (comp == null)
            {
                // Nothing is imported and no message is posted here; the error text names the path
                // and the source project.
                return new CyErr("'{0}' is not the name of a component in {1}.", canonicalPathToCompItem, srcPrj.VirtualName);
            }

            CyErr err = _importComp(dstPrj as CyPrjMgmtBaseContainer, comp, out newComp);
            if (err.IsNotOk)
            {
                CyPrjMgmtMsgMgr.ImportFailed(CyApp.CurrentMsgMgr, comp.DisplayName, err.Message);
            }
            else
            {
                CyApp.CurrentMsgMgr.WriteLine("The component '{0}' has been imported from '{1}' to '{2}'.", comp.DisplayName, srcPrj.DisplayName, dstPrj.DisplayName);
                
                // get some data members of the source project's settings that are related to the custom build
                CyRsltOrErr<string> assemblyReferences = srcPrj.Project.ReadonlyGlobalSettings.GetPropertyAsString(CyPropertyPagesEnums.Customizer, CyPrjMgmtResource.CustomizerAssemblyReferences);
                CyRsltOrErr<string> cmdLine = srcPrj.Project.ReadonlyGlobalSettings.GetPropertyAsString(CyPropertyPagesEnums.Customizer, CyPrjMgmtResource.CustomizerCmdLine);
                // True when either setting was read successfully and is non-empty; a failed read
                // counts as empty.
                bool afterImportCustomizerBuildRequiresUpdate = (assemblyReferences.IsOk && !string.IsNullOrEmpty(assemblyReferences.Value)) ||
                                                                (cmdLine.IsOk && !string.IsNullOrEmpty(cmdLine.Value));

                // The advice line comes first, followed by one line for each non-empty setting.
                if (afterImportCustomizerBuildRequiresUpdate)
                {
                    CyApp.CurrentMsgMgr.WriteLine(" The newly imported component's customizer may not build without updating the destination project's 'Build Settings' to include some of the options from the source project's 'Build Settings'. To do so right-click on the destination project and select 'Build Settings'. Select the 'Customizer' item in the tree and include the following option(s) from the source project.");
                }
                if (assemblyReferences.IsOk && !string.IsNullOrEmpty(assemblyReferences.Value))
                {
                    CyApp.CurrentMsgMgr.WriteLine(" {0}: {1}.", CyPrjMgmtResource.CustomizerAssemblyReferences, assemblyReferences.Value);
                }
                if (cmdLine.IsOk && !string.IsNullOrEmpty(cmdLine.Value))
                {
                    CyApp.CurrentMsgMgr.WriteLine(" {0}: {1}.", CyPrjMgmtResource.CustomizerCmdLine, cmdLine.Value);
                }
            }
            return err;
        }

        /// <summary>
        /// The source project is opened by path only when both compName and srcPrjPath are given.
        /// Otherwise, or if it cannot be opened as a component manager, the destination is used as
        /// the source and no component is preselected. The target must be initialized before the
        /// source, because InitializeSrcPrj reads the selected target. A null dstPrj shows nothing.
        /// </summary>
        public void ImportComponent(ICyComponentManager dstPrj, String compName, string srcPrjPath)
        {
            ICyComponentManager srcPrj = null;
            if (!string.IsNullOrEmpty(compName) && !string.IsNullOrEmpty(srcPrjPath))
            {
                CyPrjMgmtPrjFactory fac = CyPrjMgmtPrjFactory.GetAppPlugin();
                CyRsltOrErr<CyPrjMgmtProject> rc = fac.GetProjectInstance(srcPrjPath, false/*noErrorNotification*/);
			    if( rc.IsOk )
			    {
				    srcPrj = rc.Value as ICyComponentManager;
			    }
            }

            // since componentName and/or source project dir could not be determined
            // make this a "no op".
            if (srcPrj == null)
            {
                srcPrj = dstPrj;
                compName = null;
            }

            if (dstPrj != null)
            {
                this.InitializeTgtPrj(dstPrj);
                this.InitializeSrcPrj(srcPrj, compName);
                // Modal; any import happens in OnFormClosing before this returns.
                this.ShowDialog();
            }
        }

        /// <summary>
        /// Lists every component manager in the current workspace, searching recursively, and
        /// selects destination.
        /// </summary>
        private void InitializeTgtPrj(ICyComponentManager destination)
        {
            CyPrjMgmtWrkspc wrkspc = CyPrjMgr.GetAppPlugin().CurrentWrkspc;

            this.m_targetProjList = new List<ICyComponentManager>();
            this.m_targetProjList.AddRange(wrkspc.AllItems<ICyComponentManager>(SearchOption.AllDirectories, true));
            this.m_tgtProjComboBox.DataSource = this.m_targetProjList;
            this.m_tgtProjComboBox.SelectedItem = destination; // does a ref comp
        }

        /// <summary>
        /// The source list holds the workspace's component managers plus the projects the selected
        /// target depends on. Dependencies that fail to open are reported and skipped, and ones
        /// already listed are not added twice. Binding the list drives
        /// m_srcPrjComboBox_SelectedIndexChanged, which fills the component combo that the
        /// preselection below reads.
        /// </summary>
        private void InitializeSrcPrj(ICyComponentManager source, string compName)
        {
            ICyComponentManager destination = this.m_tgtProjComboBox.SelectedItem as ICyComponentManager;

            CyPrjMgmtWrkspc wrkspc = CyPrjMgr.GetAppPlugin().CurrentWrkspc;

            this.m_sourceProjList = new List<ICyComponentManager>();
            this.m_sourceProjList.AddRange(wrkspc.AllItems<ICyComponentManager>(SearchOption.AllDirectories, true));
            List<String> depComponents = new List<String>(destination.GetComponentDependencies(CyPrjMgmtDependencySetFlags.All));
            foreach (string dependentComponentPath in depComponents)
            {
                CyRsltOrErr<CyPrjMgmtProject> rc = m_fac.GetProjectInstance(dependentComponentPath, false);
                if( rc.IsNotOk )
                {
                    CyErr err;
                    string prjShortName = CyPrjMgmtPrjFactory.GetProjectShortName(dependentComponentPath, out err);
                    CyPrjMgmtMsgMgr.SourceProjUnavailable(CyApp.CurrentMsgMgr, prjShortName, rc.Error.Message);
                }
                else
                {
                    if ((rc.Value as ICyComponentManager) != null && !m_sourceProjList.Contains(rc.Value as ICyComponentManager))
                        m_sourceProjList.Add(rc.Value as ICyComponentManager);
                }
            }
            m_srcPrjComboBox.DataSource = m_sourceProjList;
            // Matching is by VirtualName. iIndex is -1 when no entry matches, which leaves no
            // source project selected.
            int iIndex = m_sourceProjList.FindIndex(p => (p).VirtualName == source.VirtualName); // ref comp
            m_srcPrjComboBox.SelectedIndex = iIndex;

            if (!string.IsNullOrEmpty(compName))
            {
                CyPrjMgmtComponent comp = source.FindItemByDisplayName<CyPrjMgmtComponent>(compName, SearchOption.AllDirectories, false);
                if (comp != null)
                {
                    // This relies on the component combo being bound to the List<String> built by
                    // the source selection handler; a -1 index clears the selection.
                    int cIndex = (m_srcCompComboBox.DataSource as List<String>).FindIndex(s => s == comp.DisplayName);
                    m_srcCompComboBox.SelectedIndex = cIndex;
                }
            }
        }


        /// <summary>
        /// Opens the chosen project file and adds it to the source list if it is not already there.
        /// Projects that are not component managers are ignored, and open failures are reported
        /// with the project's short name.
        /// </summary>
        private void m_projBrowseButton_Selected(object sender, CySelectedEventArgs e)
        {
            CyRsltOrErr<CyPrjMgmtProject> rc = m_fac.GetProjectInstance ( e.Selected, false );
			if( rc.IsNotOk )
			{
                CyErr err;
                string prjShortName = CyPrjMgmtPrjFactory.GetProjectShortName(e.Selected, out err);
				CyPrjMgmtMsgMgr.SourceProjUnavailable(CyApp.CurrentMsgMgr, prjShortName, rc.Error.Message);
				return;
			}

			if ((rc.Value as ICyComponentManager) == null)
				return;
			if (!m_sourceProjList.Contains(rc.Value as ICyComponentManager))
				m_sourceProjList.Add(rc.Value as ICyComponentManager);
            // Resetting DataSource to null and then to the same list forces the combo to pick up
            // the added entry, since List<T> raises no change notifications.
            m_srcPrjComboBox.DataSource = null;
            m_srcPrjComboBox.DataSource = m_sourceProjList;
            // Selecting the project triggers the component list refresh for it.
            m_srcPrjComboBox.SelectedItem = rc.Value as ICyComponentManager;
        }

        /// <summary>
        /// Refills the component combo with the sorted display names of every component in the
        /// selected project, searching recursively, and selects the first. For example, components
        /// Uart and Adc become [Adc, Uart] with Adc selected.
        /// </summary>
        private void m_srcPrjComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            ICyComponentManager compMgr = m_srcPrjComboBox.SelectedItem as ICyComponentManager;
            if (compMgr == null)
            {
                return;
            }

            List <String> componentList = new List<string>();
            List<CyPrjMgmtComponent> components = new List<CyPrjMgmtComponent>(compMgr.AllItems<CyPrjMgmtComponent>(SearchOption.AllDirectories, true));

            // If no components are available, insert a placeholder.
            if (0 == components.Count)
            {
                componentList.Add(CyPrjMgmtResource.NoComponentsAvailable);

                m_srcCompComboBox.DataSource = componentList;
                m_srcCompComboBox.SelectedIndex = 0;
                m_srcCompLabel.Enabled = m_srcCompComboBox.Enabled = false;
                return;
            }

            m_srcCompLabel.Enabled = m_srcCompComboBox.Enabled = true;
            
            foreach (CyPrjMgmtComponent comp in components)
            {
                componentList.Add(comp.DisplayName);
            }

            componentList.Sort();

            m_srcCompComboBox.DataSource = componentList;
            m_srcCompComboBox.SelectedIndex = 0;
        }

        /// <summary>
        /// The path is only copied here; it is validated when OK is pressed.
        /// </summary>
        void m_srcArchiveFileBrowseButton_Selected(object sender, CySelectedEventArgs e)
        {
            m_srcArchiveTextBox.Text = e.Selected;
        }

        /// <summary>
        /// Both radio buttons sit in the same container and so are mutually exclusive, which means
        /// this single handler also runs when the archive button is checked.
        /// </summary>
        private void m_srcPrjRadioButton_CheckedChanged(object sender, EventArgs e)
        {
            pvt_toggleImportFromSrcProjectOption(m_srcPrjRadioButton.Checked);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                if(components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }

        /// <summary>
        /// set up our GUI.
        /// </summary>
        private void InitializeComponent() {
            this.m_cancelButton = new CyCancelButton();
            this.m_okButton = new CyOkButton();
            this.m_tgtProjLabel = new System.Windows.Forms.Label();
            this.m_srcCompLabel = new System.Windows.Forms.Label();
            this.m_tgtProjComboBox = new System.Windows.Forms.ComboBox();
            this.m_srcCompComboBox = new System.Windows.Forms.ComboBox();
            this.m_srcPrjComboBox = new System.Windows.Forms.ComboBox();
            this.m_projBrowseButton = new CyEllipsisFileBrowseButton();
            this.m_srcArchiveFileBrowseButton = new CyEllipsisFileBrowseButton();
            this.m_srcPrjRadioButton = new RadioButton();
            this.m_srcArchiveRadioButton = new RadioButton();
            this.m_srcArchiveTextBox = new TextBox();
            this.SuspendLayout();

            //
            // m_cancelButton
            //
            this.m_cancelButton.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Right)));
            this.m_cancelButton.AutoSize = true;
            this.m_cancelButton.CausesValidation = false;
            this.m_cancelButton.DialogResult = DialogResult.Cancel;
            this.m_cancelButton.FlatStyle = FlatStyle.System;
            this.m_cancelButton.Location = new System.Drawing.Point(510, 191);
            this.m_cancelButton.Name = "m_cancelButton";
            this.m_cancelButton.Size = new System.Drawing.Size(100, 28);
            this.m_cancelButton.TabIndex = 24;
            this.m_cancelButton.Text = "Cancel";
            this.m_cancelButton.UseVisualStyleBackColor = true;

            //
            // m_okButton
            //
            this.m_okButton.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Right)));
            this.m_okButton.AutoSize = true;
            this.m_okButton.DialogResult = DialogResult.OK;
            this.m_okButton.FlatStyle = FlatStyle.System;
            this.m_okButton.Location = new System.Drawing.Point(404, 191);
            this.m_okButton.Name = "m_okButton";
            this.m_okButton.Size = new System.Drawing.Size(100, 28);
            this.m_okButton.TabIndex = 22;
            this.m_okButton.Text = "OK";
            this.m_okButton.UseVisualStyleBackColor = true;

            //
            // m_srcPrjComboBox
            //
            this.m_srcPrjComboBox.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left)
                        | AnchorStyles.Right)));
            this.m_srcPrjComboBox.FormattingEnabled = true;
            this.m_srcPrjComboBox.Location = new System.Drawing.Point(215, 12);
            this.m_srcPrjComboBox.Name = "m_srcPrjComboBox";
            this.m_srcPrjComboBox.Size = new System.Drawing.Size(352, 24);
            this.m_srcPrjComboBox.TabIndex = 4;
            this.m_srcPrjComboBox.SelectedIndexChanged += new EventHandler(m_srcPrjComboBox_SelectedIndexChanged);

            //
            // m_srcCompComboBox
            //
            this.m_srcCompComboBox.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left)
                        | AnchorStyles.Right)));
            this.m_srcCompComboBox.FormattingEnabled = true;
            this.m_srcCompComboBox.Location = new System.Drawing.Point(215, 46);
            this.m_srcCompComboBox.Name = "m_srcCompComboBox";
            this.m_srcCompComboBox.Size = new System.Drawing.Size(352, 24);
            this.m_srcCompComboBox.TabIndex = 10;

            //
            // m_tgtProjComboBox
            //
            this.m_tgtProjComboBox.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left)
                        | AnchorStyles.Right)));
            this.m_tgtProjComboBox.FormattingEnabled = true;
            this.m_tgtProjComboBox.Location = new System.Drawing.Point(215, 109);
            this.m_tgtProjComboBox.Name = "m_tgtProjComboBox";
            this.m_tgtProjComboBox.Size = new System.Drawing.Size(352, 24);
            this.m_tgtProjComboBox.TabIndex = 20;

            //
            // m_srcCompLabel
            //
            this.m_srcCompLabel.AutoSize = true;
            this.m_srcCompLabel.Location = new System.Drawing.Point(34, 49);
            this.m_srcCompLabel.Name = "m_srcCompLabel";
            this.m_srcCompLabel.Size = new System.Drawing.Size(131, 17);
            this.m_srcCompLabel.TabIndex = 8;
            this.m_srcCompLabel.Text = "Source component:";

            //
            // m_tgtProjLabel
            //
            this.m_tgtProjLabel.AutoSize = true;
            this.m_tgtProjLabel.Location = new System.Drawing.Point(34, 112);
            this.m_tgtProjLabel.Name = "m_tgtProjLabel";
            this.m_tgtProjLabel.Size = new System.Drawing.Size(101, 17);
            this.m_tgtProjLabel.TabIndex = 18;
            this.m_tgtProjLabel.Text = "Target project:";

            //
            // m_projBrowseButton
            //
            this.m_projBrowseButton.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Right)));
            this.m_projBrowseButton.AutoSize = true;
            this.m_projBrowseButton.DefaultPath = null;
            this.m_projBrowseButton.Filter = "";
            this.m_projBrowseButton.FlatStyle = FlatStyle.System;
            this.m_projBrowseButton.Location = new System.Drawing.Point(576, 9);
            this.m_projBrowseButton.Name = "m_projBrowseButton";
            this.m_projBrowseButton.SelectedPath = "";
            this.m_projBrowseButton.Size = new System.Drawing.Size(34, 28);
            this.m_projBrowseButton.TabIndex = 6;
            this.m_projBrowseButton.Text = "...";
            this.m_projBrowseButton.Title = "";
            this.m_projBrowseButton.UseVisualStyleBackColor = true;
            
            //
            // m_srcArchiveFileBrowseButton
            //
            this.m_srcArchiveFileBrowseButton.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Right)));
            this.m_srcArchiveFileBrowseButton.AutoSize = true;
            this.m_srcArchiveFileBrowseButton.DefaultPath = null;
            this.m_srcArchiveFileBrowseButton.Filter = "";
            this.m_srcArchiveFileBrowseButton.FlatStyle = FlatStyle.System;
            this.m_srcArchiveFileBrowseButton.Location = new System.Drawing.Point(576, 77);
            this.m_srcArchiveFileBrowseButton.Name = "m_srcArchiveFileBrowseButton";
            this.m_srcArchiveFileBrowseButton.SelectedPath = "";
            this.m_srcArchiveFileBrowseButton.Size = new System.Drawing.Size(34, 28);
            this.m_srcArchiveFileBrowseButton.TabIndex = 16;
            this.m_srcArchiveFileBrowseButton.Text = "...";
            this.m_srcArchiveFileBrowseButton.Title = "";
            this.m_srcArchiveFileBrowseButton.UseVisualStyleBackColor = true;

            // 
            // m_srcPrjRadioButton
            // 
            this.m_srcPrjRadioButton.AutoSize = true;
            this.m_srcPrjRadioButton.Location = new System.Drawing.Point(15, 13);
            this.m_srcPrjRadioButton.Name = "m_srcPrjRadioButton";
            this.m_srcPrjRadioButton.Size = new System.Drawing.Size(194, 21);
            this.m_srcPrjRadioButton.TabIndex = 2;
            this.m_srcPrjRadioButton.TabStop = true;
            this.m_srcPrjRadioButton.Text = "Import from project/library:";
            this.m_srcPrjRadioButton.UseVisualStyleBackColor = true;
            this.m_srcPrjRadioButton.CheckedChanged += new EventHandler(m_srcPrjRadioButton_CheckedChanged);
            // 
            // m_srcArchiveRadioButton
            // 
            this.m_srcArchiveRadioButton.AutoSize = true;
            this.m_srcArchiveRadioButton.Location = new System.Drawing.Point(15, 81);
            this.m_srcArchiveRadioButton.Name = "m_srcArchiveRadioButton";
            this.m_srcArchiveRadioButton.Size = new System.Drawing.Size(154, 21);
            this.m_srcArchiveRadioButton.TabIndex = 12;
            this.m_srcArchiveRadioButton.TabStop = true;
            this.m_srcArchiveRadioButton.Text = "Import from archive:";
            this.m_srcArchiveRadioButton.UseVisualStyleBackColor = true;
            // 
            // m_srcArchiveTextBox
            //
            this.m_srcArchiveTextBox.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left)
                        | AnchorStyles.Right)));
            this.m_srcArchiveTextBox.AutoCompleteMode = System.Windows.Forms.AutoCompleteMode.SuggestAppend;
            this.m_srcArchiveTextBox.AutoCompleteSource = System.Windows.Forms.AutoCompleteSource.FileSystem;
            this.m_srcArchiveTextBox.Location = new System.Drawing.Point(215, 80);
            this.m_srcArchiveTextBox.Name = "m_srcArchiveTextBox";
            this.m_srcArchiveTextBox.Size = new System.Drawing.Size(352, 22);
            this.m_srcArchiveTextBox.TabIndex = 14;
            // 
            // CyImportComponentDialog
            //
            this.AcceptButton = this.m_okButton;
            this.CancelButton = this.m_cancelButton;
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(622, 231);
            this.Controls.Add(this.m_srcArchiveTextBox);
            this.Controls.Add(this.m_srcArchiveRadioButton);
            this.Controls.Add(this.m_srcPrjRadioButton);
            this.Controls.Add(this.m_srcArchiveFileBrowseButton);
            this.Controls.Add(this.m_projBrowseButton);
            this.Controls.Add(this.m_tgtProjLabel);
            this.Controls.Add(this.m_srcCompLabel);
            this.Controls.Add(this.m_tgtProjComboBox);
            this.Controls.Add(this.m_srcCompComboBox);
            this.Controls.Add(this.m_srcPrjComboBox);
            this.Controls.Add(this.m_okButton);
            this.Controls.Add(this.m_cancelButton);

            this.MinimumSize = new System.Drawing.Size(365, 233);
            this.Name = "CyImportComponentDialog";
            this.Text  = "cyimportcomponentdialog";

            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        #region private fields
        private WellaTo   m_framework;

        /// <summary>
        /// Factory shared by InitializeSrcPrj and the project browse handler to open source
        /// projects.
        /// </summary>
        private CyPrjMgmtPrjFactory m_fac;
        /// <summary>
        /// Bound to m_srcPrjComboBox and extended in place by the browse handler, which then
        /// rebinds it.
        /// </summary>
        private List<ICyComponentManager> m_sourceProjList;
        /// <summary>
        /// Bound to m_tgtProjComboBox; built once by InitializeTgtPrj.
        /// </summary>
        private List<ICyComponentManager> m_targetProjList;
        #endregion

        #region Vars for GUI Components
        private System.ComponentModel.IContainer components;
        private CyCancelButton m_cancelButton;
        private CyOkButton     m_okButton;
        private Label          m_tgtProjLabel;
        private Label          m_srcCompLabel;
        private ComboBox       m_srcPrjComboBox;
        private ComboBox       m_srcCompComboBox;
        private ComboBox       m_tgtProjComboBox;
        private CyEllipsisFileBrowseButton m_projBrowseButton;
        private CyEllipsisFileBrowseButton m_srcArchiveFileBrowseButton;
        private RadioButton    m_srcPrjRadioButton;
        private RadioButton    m_srcArchiveRadioButton;
        private TextBox        m_srcArchiveTextBox;
        #endregion        
    }
}

/* [] END OF FILE */
