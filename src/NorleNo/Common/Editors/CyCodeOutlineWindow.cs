/*
 * Shows a dockable tree outline of the code symbols in the currently selected editor document and
 * lets the user jump to them. A change of selected document runs UpdateWindowContext, which picks
 * an enhanced-editor supporter by file extension, empties the tree and hooks the editor's
 * UserInterfaceUpdate event. UpdateOutline then requests the outline asynchronously, and its
 * callback drops results that no longer belong to the active editor before storing the outline in
 * m_currentOutline. UpdateOutlineDisplay turns that outline into tree nodes through
 * ProcessNodeGroup and reapplies each document's remembered expand/collapse state from m_states.
 * The sort and group toolbar items re-render from the stored outline without requesting a new one,
 * and each node's Tag holds a 1-based file location used for navigation and for the goto
 * declaration/definition commands.
 */
#region Using directives

using System;
using System.Collections.Generic;
using System.Windows.Forms;
using ActiproSoftware.ComponentModel;
using ActiproSoftware.UIStudio.Bar;
using ActiproSoftware.UIStudio.Dock;
using ActiproSoftware.SyntaxEditor;
using NorleNo.Framework;
using System.Runtime.InteropServices;
using System.IO;
using NorleNo.Common.Base;
using NorleNo.Common.Base.Controls;
using NorleNo.Extensions.Gde;
using System.Diagnostics;
using System.Threading;
using System.Drawing;

#endregion

namespace NorleNo.Common.Editors
{
    /// <summary>
    /// The GUID in this attribute is read back through typeof(CyCodeOutlineWindow).GUID in the
    /// constructor to build the window's unique ID.
    /// </summary>
    [Guid("7D96FB3C-4FE0-4fde-AEEE-3DB0EC8F25A6")]
    public class CyCodeOutlineWindow : CyToolWindow
    {
        #region Constants

        /// <summary>
        /// Command that brings this window forward from the View menu; IsValid reports it as valid
        /// in every case, and the constructor binds it to UserActivate.
        /// </summary>
        private static readonly CyCommandID CodeOutliningId = CyCommandID.ObtainID("View", CyEditorResources.CodeOutlining);

        /// <summary>
        /// NEW_ACTIVE_DOC marks the first outline after switching documents: it resets
        /// m_lastUpdateTime without checking anything and takes no snapshot of old nodes.
        /// EXISTING_DOC marks a refresh of the same document: UpdateOutline applies the
        /// modified/write-time gate, and the display saves the tree state first and reveals nodes
        /// that were not there before.
        /// </summary>
        private enum CyUpdateType
        {
            EXISTING_DOC,
            NEW_ACTIVE_DOC
        }

        #endregion

        #region Data Members

        /// <summary>
        /// Chosen by file extension in UpdateWindowContext and null for unsupported extensions; it
        /// supplies the outline and the goto declaration/definition lookups.
        /// </summary>
        private ICyEnhancedEditorSupport m_enhancedEditorSupport;
        /// <summary>
        /// The selected document cast to CyFileEditor, so it is null when the selection is some
        /// other kind of document. Async callbacks compare against it to discard stale results, and
        /// it also supplies the key for m_states.
        /// </summary>
        private CyFileEditor m_activeDocument;
        /// <summary>
        /// Set when a newly active document is outlined; later refreshes compare the file's last
        /// write time against it.
        /// </summary>
        private DateTime m_lastUpdateTime;
        /// <summary>
        /// True when the active document already had a canonical name when it was selected. While
        /// it is false, DocumentsSaved re-evaluates the window so that a first save can start
        /// outlining.
        /// </summary>
        private bool m_isActiveDocumentSaved;
        /// <summary>
        /// Last successful outline result. It is cleared on every context change so that sort and
        /// group toggles cannot re-render another document's outline.
        /// </summary>
        private CyDocumentOutline m_currentOutline;
        /// <summary>
        /// Tree expand/collapse state per document, keyed by GetActiveDocumentStateKey, so
        /// returning to a document restores how the user left its tree.
        /// </summary>
        private Dictionary<string, CyTreeViewState> m_states;

        private CyCodeOutlineWindow()
        {
        }

        private CyTreeView m_tree;
        private ToolStrip m_toolStrip;
        private ToolStripButton m_btnExpandAll;
        private Panel m_pnlContainer;
        private ToolStripButton m_btnCollapseAll;
        private ToolStripSeparator toolStripSeparator1;
        private ToolStripButton m_btnShowInGroups;
        private ToolStripDropDownButton m_btnSort;
        private ToolStripMenuItem m_mnuSortByName;
        private ToolStripMenuItem m_mnuSortByPosition;
        private Label m_lblError;
        private CyCodeImageHelper m_imageHelper;
        private CyPopupMenu m_menu;

        #endregion

        #region Constructors

        /// <summary>
        /// Builds the UI, registers with the framework's docking, menus and commands, and
        /// subscribes to document events. The order matters: designer controls must exist before
        /// they are wired, and RequestVisible must run before the document-changed subscription.
        /// </summary>
        public CyCodeOutlineWindow(WellaTo fmk)
            : base(fmk, new CyUniqueID(typeof(CyCodeOutlineWindow).Name, typeof(CyCodeOutlineWindow).GUID, "Code Explorer"), CyEditorResources.CodeOutlining, 0, CyFileEditorFactoryPlugin.AdvancedEditImages, null)
        {
            // Creates m_pnlContainer, the toolbar buttons and the sort menu items that the rest of
            // the constructor attaches handlers and controls to.
            InitializeComponent();

            //global stuff
            AddHelp(@"GDE/Code_Outline_Tool_Window.htm");
            GlobalDefaultDockInfo = new CyDefaultDockInfo(fmk.DockManager, DockOperationType.Tabbed);
            GlobalDefaultDockInfo.DockedSize = new Size(250, -1);
            CanBecomeDocument = DefaultableBoolean.False;

            //showing error panel
            m_lblError = new Label();
            // The error label and the tree both fill the same panel; which one the user sees is
            // decided later by BringToFront calls.
            m_lblError.Dock = DockStyle.Fill;
            m_pnlContainer.Controls.Add(m_lblError);

            //showing outline panel
            m_tree = new CyTreeView();
            m_tree.Dock = DockStyle.Fill;
            m_tree.ShowLines = true;
            m_tree.NodeMouseDoubleClick += new EventHandler<CyTreeNodeMouseClickEventArgs>(m_table_NodeMouseDoubleClick);
            m_tree.KeyDown += m_tree_KeyDown;
            m_tree.ContextMenuRequested += m_tree_ContextMenuRequested;
            // Filled by SaveActiveDocumentState and read by GetActiveDocumentState.
            m_states = new Dictionary<string, CyTreeViewState>();

            //custom toolstrip setup
            m_btnCollapseAll.Click += m_btnCollapseAll_Click;
            m_btnExpandAll.Click += m_btnExpandAll_Click;
            m_btnShowInGroups.Click += m_btnShowInGroups_Click;
            m_mnuSortByName.Click += m_mnuSortByName_Click;
            m_mnuSortByPosition.Click += m_mnuSortByPosition_Click;
            // Set up the image helper
            foreach (Image image in SyntaxEditor.ReflectionImageList.Images)
            {
                // The reflection images are copied into the tree's own image list before
                // CyCodeImageHelper is created over that list, so the helper's indices refer to
                // these images.
                m_tree.ImageList.AddImage(image);
            }
            m_imageHelper = new CyCodeImageHelper(m_tree.ImageList);

            m_pnlContainer.Controls.Add(m_tree);

            //need to call RequestVisible() before registering for document changed to avoid an initial
            //status bar update being triggered when it should be hidden (status bar not initialized yet)
            Framework.RequestVisible(CyEditorResources.CFileEditorMode, new CyToolWindow[] { this });

            //subscribe to doc changed events
            Framework.SelectedDocumentChanged += Framework_SelectedDocumentChanged;
            // Lets an unsaved document start being outlined once it has been saved; see
            // DocumentManager_DocumentsSaved.
            Framework.DocumentManager.DocumentsSaved += DocumentManager_DocumentsSaved;

            {
                {
                    //add menu
                    CyMenuBar menu = new CyMenuBar("My Menu");
                    {
                        //add toolbar for window
                        CyButtonCommand cmd = CyButtonCommand.Obtain(fmk, CodeOutliningId, CyEditorResources.CodeExplorerCmdText, 0, CyFileEditorFactoryPlugin.AdvancedEditImages);
                        {
                            //add to View menu
                            CyPopupButtonCommand viewCmd = (CyPopupButtonCommand)fmk.GetCommand( WellaTo.MenuViewId);
                            {
                                // Nests the outline command in the View menu, placed before the
                                // Other Windows entry, and merges that menu into the framework's
                                // menus.
                                BarPopupButtonLink viewMenuLink = new BarPopupButtonLink(viewCmd);
                                viewMenuLink.CommandLinks.AddRange(new BarCommandLink[] { cmd.CreateCommandLink(false, WellaTo.MenuOtherWindowsId, BarMergeAction.Before) });
                                menu.CommandLinks.AddRange(new BarCommandLink[] { viewMenuLink });
                                fmk.RequestMenuMerge(menu);

                                // Register goto declaration and definition command handlers
                                Framework.RegisterCommandHandler(CyFileEditorFactoryPlugin.EditGotoDefinitionId, this, GotoDefinitionClicked, true);
                                Framework.RegisterCommandHandler(CyFileEditorFactoryPlugin.EditGotoDeclarationId, this, GotoDeclarationClicked, true);

                                // The View menu command just activates this window.
                                fmk.RegisterCommandHandler( CodeOutliningId, this, delegate(object sender, CyCommandClickedEventArgs e) { UserActivate(); } );
                            }
                        }
                    }
                }
            }
        }

        #endregion

        #region Protected Methods

        /// <summary>
        /// Releases the unmanaged resources used by the window and optionally releases the managed resources.
        /// </summary>
        /// <param name="disposing">True to release both managed and unmanaged resources; false to release only unmanaged resources.</param>
        protected override void Dispose(bool disposing)
        {
            // Undoes every subscription made in the constructor and in UpdateWindowContext, so
            // framework and editor events stop calling into a disposed window.
            if (disposing)
            {
                if (m_menu != null)
                {
                    m_menu.Dispose();
                    m_menu = null;
                }
                if (m_activeDocument != null)
                {
                    // Only the currently active editor has this handler attached, because
                    // UpdateWindowContext detaches it from the previous one on each switch.
                    m_activeDocument.UserInterfaceUpdate -= editor_UserInterfaceUpdate;
                }
                Framework.SelectedDocumentChanged -= Framework_SelectedDocumentChanged;
                Framework.DocumentManager.DocumentsSaved -= DocumentManager_DocumentsSaved;
                m_tree.NodeMouseDoubleClick -= new EventHandler<CyTreeNodeMouseClickEventArgs>(m_table_NodeMouseDoubleClick);
                m_tree.KeyDown -= m_tree_KeyDown;
                m_tree.ContextMenuRequested -= m_tree_ContextMenuRequested;
                m_btnCollapseAll.Click -= m_btnCollapseAll_Click;
                m_btnExpandAll.Click -= m_btnExpandAll_Click;
                m_btnShowInGroups.Click -= m_btnShowInGroups_Click;
                m_mnuSortByName.Click -= m_mnuSortByName_Click;
                m_mnuSortByPosition.Click -= m_mnuSortByPosition_Click;                
                // Removes the goto and outline command handlers registered with this window as
                // target.
                Framework.UnregisterAllCommandHandlers( this );
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Remembers the node state for the current active document.
        /// </summary>
        private void SaveActiveDocumentState()
        {
            // Without an active document there is no key to store the state under.
            if (m_activeDocument == null)
            {
                return;
            }

            String key = GetActiveDocumentStateKey();

            // Overwrites any earlier state for this document with the tree as it is now.
            m_states[key] = m_tree.SaveState();
        }

        /// <summary>
        /// Gets the existing node state or generates default node state for the active document.
        /// </summary>
        /// <returns>Node state for the active document.</returns>
        private CyTreeViewState GetActiveDocumentState()
        {
            // Without an editor or tree, an empty collapsed-ID list is returned.
            if (m_activeDocument == null || m_tree == null)
            {
                return CyTreeViewState.Create(new string[0]);
            }

            String key = GetActiveDocumentStateKey();

            CyTreeViewState state;

            // The first time a document is shown, no state is stored for it. The callers run this
            // after the new nodes are added, so the list built here covers the whole new tree and
            // every node starts collapsed.
            if (!m_states.TryGetValue(key, out state))
            {
                // no custom state available
                List<String> collapsedIdList = new List<string>();
                foreach (CyTreeNode node in m_tree.GetAllNodesInTree())
                {
                    collapsedIdList.Add(m_tree.MakeId(node));
                }

                // everything must be collapsed by default
                return CyTreeViewState.Create(collapsedIdList);
            }

            return state;
        }

        /// <summary>
        /// Gets the key for the current active document.
        /// </summary>
        /// <returns>String key for the current active document.</returns>
        private String GetActiveDocumentStateKey()
        {
            // A saved document is keyed by its canonical path, an unsaved one by its short name.
            // State stored before the first save is therefore not found under the key used
            // afterwards.
            String key = String.IsNullOrEmpty(m_activeDocument.CanonicalName) ? m_activeDocument.ShortName : m_activeDocument.CanonicalName;
            return key;
        }

        private void m_tree_KeyDown(object sender, KeyEventArgs e)
        {
            // Enter on a node navigates just like a double-click.
            if (e.KeyData == Keys.Return)
            {
                GoToSelectedNodeInFile();
            }
        }

        private void m_table_NodeMouseDoubleClick(object sender, EventArgs e)
        {
            GoToSelectedNodeInFile();
        }

        /// <summary>
        /// Navigates the editor to the selected node's location. Nodes whose Tag is null are
        /// ignored, and nothing happens when no file editor is active.
        /// </summary>
        private void GoToSelectedNodeInFile()
        {
            if (m_tree.SelectedNode != null)
            {
                CyTreeNode node = m_tree.SelectedNode;
                if (node.Tag != null && m_activeDocument != null)
                {
                    // The outline stores 1-based positions while the document locator expects
                    // 0-based ones, so the location is converted before the DocLoc is built.
                    CyFileLocation1 loc = (CyFileLocation1)node.Tag;

                    //this is a 1-based class, so jumping to it is a little more complex
                    CyDocLoc docLoc = CyDocLoc.CreateFileEditorDocLoc(loc.ConvertToBase0());
                    Framework.DocLocMgr.GoTo(docLoc);
                }
            }
        }

        /// <summary>
        /// The popup menu is created lazily on the first right-click, reused afterwards, and
        /// disposed in Dispose.
        /// </summary>
        private CyPopupMenu Menu
        {
            get
            {
                if (m_menu == null)
                {
                    m_menu = new CyPopupMenu(Framework, new CyUniqueID("CyCodeOutlineWindow", new Guid("F08E489E-D6F7-4bbf-9FF0-6E600D7D2009"), "Context menu"));
                }
                return m_menu;
            }
        }

        /// <summary>
        /// The menu's links are cleared and rebuilt on every request, so it always holds exactly
        /// the two goto commands. UpdateCommandLinks runs before Show so their state reflects the
        /// current selection.
        /// </summary>
        private void m_tree_ContextMenuRequested(object sender, CyTreeNodeMouseClickEventArgs e)
        {
            // Get the location of the mouse right click
            CyFileLocation1 loc = (CyFileLocation1)e.Node.Tag;
            // Nodes whose Tag is null get no context menu.
            if (loc != null)
            {
                CyPopupMenu menu = Menu;
                menu.CommandLinks.Clear();

                // Add the goto definition and declaration commands
                BarCommand commandGoDecl = Framework.GetCommand(CyFileEditorFactoryPlugin.EditGotoDeclarationId);
                BarCommand commandGoDef = Framework.GetCommand(CyFileEditorFactoryPlugin.EditGotoDefinitionId);

                menu.CommandLinks.AddRange(new BarCommandLink[] { commandGoDecl.CreateCommandLink(), commandGoDef.CreateCommandLink() });

                Framework.UpdateCommandLinks(menu.CommandLinks);

                menu.Show(m_tree, e.Location);
            }
        }

        /// <summary>
        /// Asks the supporter for the declaration of the selected symbol, passing the current
        /// SynchronizationContext and GoToCallback, which receives the result. IsValid gates this
        /// command on a selected node with a location.
        /// </summary>
        private void GotoDeclarationClicked(object sender, CyCommandClickedEventArgs e)
        {
            CyFileLocation1 loc = m_tree.SelectedNode.Tag as CyFileLocation1;

            if (loc != null)
            {
                // Use the m_enhancedEditorSupport to find the file and current postion
                m_enhancedEditorSupport.GetDeclaration(Framework.DocumentManager, loc, SynchronizationContext.Current, GoToCallback);
            }
        }

        /// <summary>
        /// Same flow as GotoDeclarationClicked, but for the definition; both share GoToCallback.
        /// </summary>
        private void GotoDefinitionClicked(object sender, CyCommandClickedEventArgs e)
        {
            CyFileLocation1 loc = m_tree.SelectedNode.Tag as CyFileLocation1;

            if (loc != null)
            {
                // Use the m_enhancedEditorSupport to find the file and current postion
                m_enhancedEditorSupport.GetDefinition(Framework.DocumentManager, loc, SynchronizationContext.Current, GoToCallback);
            }
        }

        /// <summary>
        /// The Framework and DocLocMgr are checked because the result may arrive after the window's
        /// state has changed. A failed lookup is reported in the Output window instead of
        /// navigating.
        /// </summary>
        private void GoToCallback(CyRsltOrErr<CyFileLocationResult> result)
        {
            if (result.IsOk)
            {
                CyDocLoc docLoc = CyDocLoc.CreateFileEditorDocLoc(result.Value.Location);
                if (Framework != null && Framework.DocLocMgr != null)
                {
                    Framework.DocLocMgr.GoTo(docLoc);
                }
            }
            else
            {
                LogEditorErrorInOutputWindow(result.Error);
            }
        }

        /// <summary>
        /// Logs the given CyErr in the message manager and brings the Output window to the front for the user to see
        /// </summary>
        /// <param name="err"></param>
        private void LogEditorErrorInOutputWindow(CyErr err)
        {
            // Each link in the chain is checked for null; if the app or its message manager is
            // missing, the error is silently dropped.
            CyApp app = CyApp.GetCurrentApp();
            if (app != null)
            {
                CyStsMsgMgr msgMgr = app.MessageManager;
                if (msgMgr != null)
                {
                    msgMgr.WriteLine(err.Message);
                    //make sure user sees message too
                    CyOutputToolWindow outputWindow = CyOutputPlugin.GetAppPlugin().OutputWindow;
                    if (outputWindow != null)
                    {
                        // Switches the Output window to its output display and activates it, so
                        // the written message is in view.
                        outputWindow.SetSelectedDisplay(NorleNo.JalneMex.CyAutoFwkOutputDisplay.CyOutput);
                        outputWindow.UserActivate(false);
                    }
                }
            }
        }


        /// <summary>
        /// The two sort items act as a radio pair. UpdateOutlineDisplay reads only
        /// m_mnuSortByPosition.Checked, so alphabetical order is used whenever position is
        /// unchecked.
        /// </summary>
        private void m_mnuSortByPosition_Click(object sender, EventArgs e)
        {
            m_mnuSortByPosition.Checked = true;
            m_mnuSortByName.Checked = false;
            UpdateOutlineDisplay(CyUpdateType.EXISTING_DOC);
        }

        private void m_mnuSortByName_Click(object sender, EventArgs e)
        {
            m_mnuSortByPosition.Checked = false;
            m_mnuSortByName.Checked = true;
            UpdateOutlineDisplay(CyUpdateType.EXISTING_DOC);
        }

        /// <summary>
        /// The button has CheckOnClick set, so Checked is already toggled when Click fires, and the
        /// rebuild reads the new value.
        /// </summary>
        private void m_btnShowInGroups_Click(object sender, EventArgs e)
        {
            UpdateOutlineDisplay(CyUpdateType.EXISTING_DOC);
        }

        /// <summary>
        /// Only changes the display; the new expansion is stored the next time
        /// SaveActiveDocumentState runs.
        /// </summary>
        private void m_btnExpandAll_Click(object sender, EventArgs e)
        {
            m_tree.ExpandAll();
        }

        private void m_btnCollapseAll_Click(object sender, EventArgs e)
        {
            m_tree.CollapseAll();
        }

        /// <summary>
        /// Reacts only while the active document was unsaved when it was selected. For example, an
        /// untitled buffer saved as main.c now has a canonical name, is no longer modified, and
        /// gets a fresh UpdateWindowContext that can outline it.
        /// </summary>
        private void DocumentManager_DocumentsSaved(object sender, EventArgs e)
        {
            // Only update the window context if we're not updating the current document
            if (!m_isActiveDocumentSaved && Framework.SelectedDocument != null && !Framework.SelectedDocument.IsModified)
            {
                UpdateWindowContext(Framework.SelectedDocument);
            }
        }

        //triggered by docs being selected/opened/closed/renamed
        private void Framework_SelectedDocumentChanged(object sender, CyDocumentChangedEventArgs e)
        {
            // Raised when documents are selected, opened, closed or renamed; e.Document may be
            // null.
            UpdateWindowContext(e.Document);
        }

        /// <summary>
        /// Decides whether the window shows an outline or an error for the newly selected document.
        /// showError starts true and is cleared only when a supporter with OUTLINING exists and the
        /// document is a file editor; an unsaved document turns it back on.
        /// </summary>
        private void UpdateWindowContext(ICyDocument selectedDoc)
        {
            String fileName;
            bool showError = true;
            string errorMessage = "Supported extensions are: .c, .h, .cpp.";
            // Cleared before anything else so that a toolbar toggle during the async request
            // cannot redraw the previous document's outline.
            m_currentOutline = null;

            //remove handler from previous editor
            if (m_activeDocument != null && !m_activeDocument.IsDisposed)
            {
                m_activeDocument.UserInterfaceUpdate -= editor_UserInterfaceUpdate;

                // The state is saved before SetActiveDocument replaces m_activeDocument, because
                // the storage key is derived from it.
                SaveActiveDocumentState();
            }

            // A document counts as saved when it has a canonical (on-disk) name.
            bool isSaved = selectedDoc != null ? !String.IsNullOrEmpty(selectedDoc.CanonicalName) : false;
            //set new editor
            SetActiveDocument(selectedDoc, isSaved);

            //update text and check file extension
            if (selectedDoc != null)
            {
                Text = CyEditorResources.CodeOutlining;
                // Unsaved documents fall back to their tab text, which supplies both the extension
                // and the name shown in the error message.
                fileName = isSaved ? selectedDoc.CanonicalName : selectedDoc.TabText;
                string ext = Path.GetExtension(fileName);
                // For example, "main.c" yields ".c"; the supporter may be null, which leads to the
                // unsupported-extension message.
                m_enhancedEditorSupport = CyFileEditorFactoryPlugin.GetAppPlugin().GetEnhancedEditorSupporter(ext);

                // SupportedFeatures is a flag set, and outlining is possible only when the
                // OUTLINING bit is present.
                if ((m_enhancedEditorSupport != null) && (m_enhancedEditorSupport.SupportedFeatures & CyEnhancedEditorFeatures.OUTLINING) != 0)
                {
                    if (m_activeDocument != null)
                    {
                        m_activeDocument.UserInterfaceUpdate += editor_UserInterfaceUpdate;

                        // Update the outline when a new document is set up to see the outline immediately                        
                        UpdateOutline(m_activeDocument, CyUpdateType.NEW_ACTIVE_DOC);

                        showError = false;
                    }
                    
                    // Takes precedence over the success above. UpdateOutline also returns early
                    // for an empty canonical name, so an unsaved file never gets an outline
                    // request.
                    if (!isSaved)
                    {
                        showError = true;
                        errorMessage = "The file must be saved to disk before it can be processed.";
                    }
                }
            }
            else
            {
                // The error panel then reads "document 'Unknown'".
                fileName = "Unknown";
            }

            // Display error message panel if there's an error (or the current file is not a valid file type)
            if (showError)
            {
                m_lblError.Text = String.Format("The current document '{0}' is not supported for outlining. {1}", fileName, errorMessage);
                // The tree is brought back in front only by a successful outline callback.
                m_lblError.BringToFront();
            }
        }

        /// <summary>
        /// Empties the tree at once, so the old document's nodes do not stay visible while the new
        /// outline is being built asynchronously.
        /// </summary>
        private void SetActiveDocument(ICyDocument doc, bool isSaved)
        {
            //clear view
            m_activeDocument = doc as CyFileEditor;
            m_isActiveDocumentSaved = isSaved;

            m_tree.BeginUpdate();
            m_tree.SelectedNode = null;
            m_tree.Nodes.Clear();
            m_tree.EndUpdate();
        }

        /// <summary>
        /// Every UI update of the active editor asks for a refresh; UpdateOutline decides whether
        /// one is actually needed.
        /// </summary>
        private void editor_UserInterfaceUpdate(object sender, EventArgs e)
        {
            UpdateOutline(m_activeDocument, CyUpdateType.EXISTING_DOC);
        }

        /// <summary>
        /// Starts an asynchronous outline request for the editor's file unless it is unsaved or,
        /// for EXISTING_DOC, unchanged.
        /// </summary>
        private void UpdateOutline(CyFileEditor editor, CyUpdateType updateType)
        {
            if (editor == null || String.IsNullOrEmpty(editor.CanonicalName))
            {
                return;
            }

            if (updateType == CyUpdateType.NEW_ACTIVE_DOC)
            {
                // Marks the moment of the new document's first outline, which later EXISTING_DOC
                // refreshes compare against.
                m_lastUpdateTime = DateTime.Now;
            }
            else
            {
                // Only update outline if there are unsaved changes or the file was written since the last update.
                if (!(editor.IsModified || m_lastUpdateTime.CompareTo(File.GetLastWriteTime(editor.CanonicalName)) <= 0))
                {
                    return;
                }
            }

            // update tree view asynchronously
            m_enhancedEditorSupport.GetCodeOutline(Framework.DocumentManager, editor.CanonicalName, SynchronizationContext.Current,
                delegate(CyRsltOrErr<CyDocumentOutline> result)
                {
                    // Results for an editor that was closed, disposed or replaced as active
                    // document are dropped instead of overwriting the current tree.
                    if (CallbackNoLongerValid(editor))
                    {
                        //window type has been changed, or the editor disappeared while code outlining was running
                        return;
                    }

                    UpdateOutlineCallback(editor, updateType, result);
                });
        }

        private bool CallbackNoLongerValid(CyFileEditor editor)
        {
            // Stale when the captured editor is gone or disposed, the window has lost what it
            // needs, or another document has become active since the request.
            return editor == null || editor.IsDisposed || CallbackNoLongerValid() || editor != m_activeDocument;
        }

        private bool CallbackNoLongerValid()
        {
            // Covers a disposed window and the state UpdateWindowContext clears for unsupported or
            // non-editor documents.
            return IsDisposed || m_enhancedEditorSupport == null || m_activeDocument == null || m_tree == null;
        }

        /// <summary>
        /// Updates the outline display according the feedback from the worker thread.
        /// </summary>
        /// <param name="editor">The editor to update the outline based on.</param>
        /// <param name="result">The outline feedback from the worker thread.</param>
        private void UpdateOutlineCallback(CyFileEditor editor, CyUpdateType updateType, CyRsltOrErr<CyDocumentOutline> result)
        {
            // On success the outline is cached for later re-renders and the title gets the file's
            // name, such as main.c, in parentheses. The tree is then brought in front of the error
            // label.
            if (result.Error.IsOk)
            {
                m_currentOutline = result.Value;
                Text = String.Format("{0} ({1})", CyEditorResources.CodeOutlining, Path.GetFileName(editor.CanonicalName));
                UpdateOutlineDisplay(updateType);
                m_tree.BringToFront();
            }
            else
            {
                Text = CyEditorResources.CodeOutlining;
                // On failure the title loses the file name, and the label shows the full path with
                // the supporter's message.
                m_lblError.Text = String.Format("An error occurred while building the code outline for '{0}'. {1}", editor.CanonicalName, result.Error.Message);
                m_lblError.BringToFront();
            }
        }

        /// <summary>
        /// Update the outline display from the current outline instance captured.
        /// </summary>
        private void UpdateOutlineDisplay(CyUpdateType updateType)
        {
            // Nothing is drawn while no outline is cached, for example between a context change
            // and the arrival of its callback.
            if (m_currentOutline != null)
            {
                IDictionary<String, String> selectStateBeforeUpdate = null;

                switch (updateType)
                {
                    case CyUpdateType.EXISTING_DOC:
                        // Stores the user's current expansion before the nodes are cleared, so the
                        // restore below can reapply it to the rebuilt tree.
                        SaveActiveDocumentState();

                        // Snapshot of the node IDs shown before the rebuild; only the keys are
                        // used, as a set, to detect nodes that are new.
                        selectStateBeforeUpdate = new Dictionary<string, string>();
                        foreach (CyTreeNode node in m_tree.GetAllNodesInTree())
                        {
                            selectStateBeforeUpdate[m_tree.MakeId(node)] = null;
                        }   
                        break;
                    // A newly active document takes no snapshot, so its nodes keep exactly the
                    // stored or all-collapsed state.
                    case CyUpdateType.NEW_ACTIVE_DOC:
                        // ignore
                        break;
                }

                // Get the users preferred sort mode
                CyDocumentOutline.SortMode sortMode = (m_mnuSortByPosition.Checked ? CyDocumentOutline.SortMode.POSITION : CyDocumentOutline.SortMode.ALPHA);

                // Get the showInGroups flag
                bool showInGroups = m_btnShowInGroups.Checked;

                // Build an internal representation of the outline designed to make life easy for the control.
                CyDocumentOutline.MyTreeNode root = m_currentOutline.GenerateOutline(sortMode, showInGroups);

                // BeginUpdate is balanced either inside RestoreState or by the EndUpdate in the
                // else branch.
                m_tree.BeginUpdate();
                m_tree.SuspendLayout();

                //clear selection + nodes
                m_tree.SelectedNode = null;
                m_tree.Nodes.Clear();

                // Recursively process each treenode from our internal respresentation
                ProcessNodeGroup(m_tree.Nodes, root.Children);

                m_tree.ResumeLayout();

                // Runs after the nodes are added, so a document seen for the first time gets a
                // collapsed list covering the new nodes.
                CyTreeViewState state = GetActiveDocumentState();

                if (state != null)
                {
                    m_tree.RestoreState(state); // EndUpdate called within
                }
                else
                {
                    m_tree.EndUpdate();
                }

                // After restoring old node state, ensure newly added nodes are visible.
                if (selectStateBeforeUpdate != null)
                {
                    m_tree.BeginUpdate();

                    foreach (CyTreeNode node in m_tree.GetAllNodesInTree())
                    {
                        if (!selectStateBeforeUpdate.ContainsKey(m_tree.MakeId(node)))
                        {
                            node.EnsureVisible();
                        }
                    }

                    m_tree.EndUpdate();
                }                
            }
        }

        /// <summary>
        /// Creates a CyTreeNode with the specified information.
        /// </summary>
        /// <param name="text">The text to display in the node.</param>
        /// <param name="imgIdx">The index of the image to display for the node.</param>
        /// <param name="location">The file location this node holds.</param>
        /// <returns>A CyTreeNode instance populated with the given text, image, and location.</returns>
        private static CyTreeNode CreateNode(string text, Int32 imgIdx, CyFileLocation1 location)
        {
            // The location is kept in Tag, where navigation, the context menu and IsValid read it.
            return new CyTreeNode(text) { ImageIndex = imgIdx, Tag = location };
        }

        /// <summary>
        /// Recursively processes the outline into nodes in the CyTreeView control.
        /// </summary>
        /// <param name="parent">The parent treenode.</param>
        /// <param name="nodes">The outline node children collector.</param>
        private void ProcessNodeGroup(CyTreeNodeCollection parent, IList<CyDocumentOutline.MyTreeNode> nodes)
        {
            foreach (CyDocumentOutline.MyTreeNode node in nodes)
            {
                String nodeData = node.NodeData;

                // append the type to the node itself if necessary to standardize the view
                if ((node.NodeType == CyDocumentOutline.NodeType.CONSTANT ||
                    node.NodeType == CyDocumentOutline.NodeType.PARAMETER ||
                    node.NodeType == CyDocumentOutline.NodeType.VARIABLE ||
                    node.NodeType == CyDocumentOutline.NodeType.FUNCTION_DECL ||
                    node.NodeType == CyDocumentOutline.NodeType.FUNCTION_DEF||
                    node.NodeType == CyDocumentOutline.NodeType.TYPE_DEF) && !String.IsNullOrEmpty(node.NodeDataType))
                {
                    nodeData += " : " + node.NodeDataType;
                }

                //if file is saved, replace file path with short file name
                if (!String.IsNullOrEmpty(m_activeDocument.CanonicalName))
                {
                    nodeData = nodeData.Replace(m_activeDocument.CanonicalName, m_activeDocument.ShortName);
                }

                //create node
                CyTreeNode iNode = CreateNode(nodeData, m_imageHelper.GetImageIndex(node.NodeType), node.Location);
                parent.Add(iNode);

                // Process any child nodes
                if (node.Children.Count > 0)
                {
                    ProcessNodeGroup(iNode.Nodes, node.Children);
                }
            }
        }

        #endregion

        #region ICyCommandTarget Members

        /// <summary>
        /// Reports command availability to the framework; the same checks decide whether the goto
        /// entries can be used from the context menu.
        /// </summary>
        public override bool IsValid(CyCommandID commandId)
        {
            if (commandId == CodeOutliningId)
            {
                return true;
            }
            else if (commandId == CyFileEditorFactoryPlugin.EditGotoDeclarationId || commandId == CyFileEditorFactoryPlugin.EditGotoDefinitionId)
            {
                // The goto handlers read m_tree.SelectedNode.Tag, and these commands are reported
                // valid only when a node carrying a CyFileLocation1 is selected.
                return m_tree != null && m_tree.SelectedNode != null && m_tree.SelectedNode.Tag is CyFileLocation1;
            }
            else
            {
                return base.IsValid(commandId);
            }
        }

        #endregion

        #region Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.m_toolStrip = new System.Windows.Forms.ToolStrip();
            this.m_pnlContainer = new System.Windows.Forms.Panel();
            this.m_btnExpandAll = new System.Windows.Forms.ToolStripButton();
            this.m_btnCollapseAll = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.m_btnShowInGroups = new System.Windows.Forms.ToolStripButton();
            this.m_btnSort = new System.Windows.Forms.ToolStripDropDownButton();
            this.m_mnuSortByName = new System.Windows.Forms.ToolStripMenuItem();
            this.m_mnuSortByPosition = new System.Windows.Forms.ToolStripMenuItem();
            this.m_toolStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // m_toolStrip
            // 
            this.m_toolStrip.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.m_toolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.m_btnExpandAll,
            this.m_btnCollapseAll,
            this.toolStripSeparator1,
            this.m_btnShowInGroups,
            this.m_btnSort});
            this.m_toolStrip.Location = new System.Drawing.Point(0, 0);
            this.m_toolStrip.Name = "m_toolStrip";
            this.m_toolStrip.Size = new System.Drawing.Size(200, 25);
            this.m_toolStrip.TabIndex = 0;
            this.m_toolStrip.Text = "Tool Strip";
            // 
            // m_pnlContainer
            // 
            this.m_pnlContainer.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.m_pnlContainer.Location = new System.Drawing.Point(0, 25);
            this.m_pnlContainer.Name = "m_pnlContainer";
            this.m_pnlContainer.Size = new System.Drawing.Size(200, 175);
            this.m_pnlContainer.TabIndex = 1;
            // 
            // m_btnExpandAll
            // 
            this.m_btnExpandAll.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.m_btnExpandAll.Image = global::NorleNo.Common.Editors.CyEditorResources.expand_all;
            this.m_btnExpandAll.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.m_btnExpandAll.Name = "m_btnExpandAll";
            this.m_btnExpandAll.Size = new System.Drawing.Size(23, 22);
            this.m_btnExpandAll.Text = "Expand all";
            // 
            // m_btnCollapseAll
            // 
            this.m_btnCollapseAll.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.m_btnCollapseAll.Image = global::NorleNo.Common.Editors.CyEditorResources.collapse_all;
            this.m_btnCollapseAll.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.m_btnCollapseAll.Name = "m_btnCollapseAll";
            this.m_btnCollapseAll.Size = new System.Drawing.Size(23, 22);
            this.m_btnCollapseAll.Text = "Collapse all";
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(6, 25);
            // 
            // m_btnShowInGroups
            // 
            this.m_btnShowInGroups.Checked = true;
            this.m_btnShowInGroups.CheckOnClick = true;
            this.m_btnShowInGroups.CheckState = System.Windows.Forms.CheckState.Checked;
            this.m_btnShowInGroups.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.m_btnShowInGroups.Image = global::NorleNo.Common.Editors.CyEditorResources.tree_expand;
            this.m_btnShowInGroups.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.m_btnShowInGroups.Name = "m_btnShowInGroups";
            this.m_btnShowInGroups.Size = new System.Drawing.Size(23, 22);
            this.m_btnShowInGroups.Text = "Show in groups";
            // 
            // m_btnSort
            // 
            this.m_btnSort.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.m_btnSort.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.m_mnuSortByName,
            this.m_mnuSortByPosition});
            this.m_btnSort.Image = global::NorleNo.Common.Editors.CyEditorResources.sort;
            this.m_btnSort.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.m_btnSort.Name = "m_btnSort";
            this.m_btnSort.Size = new System.Drawing.Size(29, 22);
            this.m_btnSort.Text = "Sort by";
            // 
            // m_mnuSortByName
            // 
            this.m_mnuSortByName.Image = global::NorleNo.Common.Editors.CyEditorResources.sort_alphabetical;
            this.m_mnuSortByName.Name = "m_mnuSortByName";
            this.m_mnuSortByName.Size = new System.Drawing.Size(157, 22);
            this.m_mnuSortByName.Text = "Sort by name";
            // 
            // m_mnuSortByPosition
            // 
            this.m_mnuSortByPosition.Checked = true;
            this.m_mnuSortByPosition.CheckState = System.Windows.Forms.CheckState.Checked;
            this.m_mnuSortByPosition.Image = global::NorleNo.Common.Editors.CyEditorResources.sort_position;
            this.m_mnuSortByPosition.Name = "m_mnuSortByPosition";
            this.m_mnuSortByPosition.Size = new System.Drawing.Size(157, 22);
            this.m_mnuSortByPosition.Text = "Sort by position";
            // 
            // CyCodeOutlineWindow
            // 
            this.Controls.Add(this.m_pnlContainer);
            this.Controls.Add(this.m_toolStrip);
            this.Name = "CyCodeOutlineWindow";
            this.m_toolStrip.ResumeLayout(false);
            this.m_toolStrip.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

    }
}
