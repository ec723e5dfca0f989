/*
 * A dockable tool window that lists the components and macros the selected document can place,
 * built from that document's bind context, library and component selector. The constructor
 * registers the toolbar and pop-up commands with the framework and adds the catalog control under
 * the toolbar. It also subscribes to document-selection changes and to library refresh notices.
 * Those triggers, the refresh button and both version toggles all end in PerformUpdate, which asks
 * the library for masters and overrides and hands them to the control. The remaining public
 * members mostly forward to that control.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Forms;
using ActiproSoftware.UIStudio.Bar;
using NorleNo.Common.Base;
using NorleNo.Common.Base.Controls;
using NorleNo.Common.Db.GarreTec;
using NorleNo.Common.ProjMgmt;
using NorleNo.Common.ProjMgmt.Library;
using NorleNo.Common.ProjMgmt.Model;
using NorleNo.Framework;
using NorleNo.Gde.Common;
using NorleNo.Gde.Schematic.Symbolcatalog;

namespace NorleNo.Gde.Schematic
{
    /// <summary>
    /// The component catalog tool window: a toolbar (refresh, expand, collapse, all or latest
    /// versions) over the catalog panel. It lists the components and macros the selected schematic
    /// or macro document can place, and rebuilds when that document or the libraries change.
    /// </summary>
    public class CyComponentCatalog : CyToolWindow, ICyCompCatalogData, ICyRfrReceivingClient
    {
        /// <summary>
        /// One Guid is shared by the window's unique key and by the toolbar image-strip id built in
        /// the constructor.
        /// </summary>
        private static readonly Guid m_guid = new Guid("{3C1B5A1E-7D42-4E0B-9C63-2F8E4D7A9B15}");
        private static readonly CyUniqueID m_key = new CyUniqueID(typeof(CyComponentCatalog).Name, m_guid, "Component Catalog");

        /// <summary>
        /// The five toolbar command ids are private and handled only by this window; the four
        /// pop-up ids below are public, so other code can refer to them.
        /// </summary>
        private static readonly CyCommandID m_refreshCmdId = CyCommandID.ObtainID(ValleRixResource.ComponentCatalogToolbar, ValleRixResource.Refresh);
        private static readonly CyCommandID m_expandAllCmdId = CyCommandID.ObtainID(ValleRixResource.ComponentCatalogToolbar, ValleRixResource.ExpandAll);
        private static readonly CyCommandID m_collapseAllCmdId = CyCommandID.ObtainID(ValleRixResource.ComponentCatalogToolbar, ValleRixResource.CollapseAll);
        private static readonly CyCommandID m_showAllVerCmdId = CyCommandID.ObtainID(ValleRixResource.ComponentCatalogToolbar, ValleRixResource.ShowAllVersions);
        private static readonly CyCommandID m_showLatestVerCmdId = CyCommandID.ObtainID(ValleRixResource.ComponentCatalogToolbar, ValleRixResource.ShowLatestVersions);

        public static readonly CyCommandID OpenDatsheetCmdId = CyCommandID.ObtainID(symbolcatalog.CompCatContextMenu, symbolcatalog.ViewDS);
        public static readonly CyCommandID OpenExampleDesignId = CyCommandID.ObtainID(symbolcatalog.CompCatContextMenu, symbolcatalog.OpenExampleDesign);
        public static readonly CyCommandID OpenComponentUrlId = CyCommandID.ObtainID(symbolcatalog.CompCatContextMenu, ValleRixResource.OpenCompWebpage);
        public static readonly CyCommandID PropertiesCmdId = CyCommandID.ObtainID(symbolcatalog.CompCatContextMenu, symbolcatalog.Properties);

        /// <summary>
        /// Positions of the pictures in the symbol_catalog_toolbar strip registered in the
        /// constructor; each index must match its picture's place in that strip.
        /// </summary>
        private const int ExpandAllImageIndex = 0, CollapseAllImageIndex = 1, RefreshImageIndex = 2,
                          ShowAllVerImageIndex = 3, ShowLatestVerImageIndex = 4;

        private readonly CyComponentCatalogControl m_control;
        /// <summary>
        /// False by default, so the catalog starts with latest versions only; only the two version
        /// toggles change it.
        /// </summary>
        private bool m_showAllVersions;
        /// <summary>
        /// The component manager used by the previous PerformUpdate. Comparing the next one with it
        /// tells the control whether the manager has changed.
        /// </summary>
        private ICyComponentManager m_lastMgr;

        public CyComponentCatalog(WellaTo framework)
            : base(framework, m_key, ValleRixResource.ComponentCatalog)
        {
            GlobalDefaultDockInfo = new CyDefaultDockInfo(ActiproSoftware.UIStudio.Dock.ToolWindowState.Docked);

            CyUniqueID imageStripID = new CyUniqueID("ToolbarImages", m_guid, "Component Catalog Images");
            // The strips are registered before the commands below, which refer to them by id.
            framework.ImageStrips.Add(imageStripID, symbolcatalog.symbol_catalog_toolbar);
            framework.ImageStrips.Add(ValleRixSheetEditor.DataSheetImageId, ValleRixResource.DataSheetImages);
            var toolBar = new CyToolBar(framework);
            // Each ToolbarCommand call creates the command, registers this window as its handler
            // and returns a link; the array order is the order of the buttons.
            toolBar.CommandLinks.AddRange(new BarCommandLink[]
            {
                ToolbarCommand(m_refreshCmdId, ValleRixResource.Refresh, RefreshImageIndex, imageStripID, (s, e) => PerformUpdate()),
                ToolbarCommand(m_expandAllCmdId, ValleRixResource.ExpandAll, ExpandAllImageIndex, imageStripID, (s, e) => m_control.ExpandAll()),
                ToolbarCommand(m_collapseAllCmdId, ValleRixResource.CollapseAll, CollapseAllImageIndex, imageStripID, (s, e) => m_control.CollapseAll()),
                ToolbarCommand(m_showAllVerCmdId, ValleRixResource.ShowAllVersions, ShowAllVerImageIndex, imageStripID, (s, e) => ShowAllVersions()),
                ToolbarCommand(m_showLatestVerCmdId, ValleRixResource.ShowLatestVersions, ShowLatestVerImageIndex, imageStripID, (s, e) => ShowLatestVersions()),
            });
            toolBar.Dock = DockStyle.Top;

            // Pop-up commands are only created and given handlers here; no toolbar link is made
            // for them.
            ContextCommand(OpenDatsheetCmdId, symbolcatalog.ViewDS, (s, e) => m_control.OpenSelectedNodeDatasheet());
            ContextCommand(OpenExampleDesignId, symbolcatalog.OpenExampleDesign, (s, e) => OpenExampleDesign());
            ContextCommand(OpenComponentUrlId, ValleRixResource.OpenCompWebpage, (s, e) => m_control.OpenSelectedNodeUrl());
            ContextCommand(PropertiesCmdId, symbolcatalog.Properties, (s, e) => m_control.DisplaySelectedNodeProperties());
            // View > Component Catalog (made by the schematic editor factory) shows this window.
            framework.RegisterCommandHandler(CySchematicEditorFactory.SymbolToolboxId, this, (s, e) => UserActivate());

            // The handlers above read m_control only when invoked, which is after this assignment.
            m_control = new CyComponentCatalogControl(this) { Dock = DockStyle.Fill };
            Controls.Add(m_control);
            // WinForms docks the last-added control first, so the toolbar takes the top strip and
            // the fill control gets the rest.
            Controls.Add(toolBar);

            // A new selection rebuilds the catalog; a document that is not a catalog client yields
            // an empty catalog.
            framework.SelectedDocumentChanged += (s, e) => PerformUpdate();
            CyRfrMgr rfrMgr = CyApp.GetCurrentApp().RfrMgr;
            // A library raises these once it has taken in a component added, removed or renamed,
            // and once it has refreshed after its dependencies changed.
            rfrMgr.RegisterAsReceivingClient(CyRfrMgrAction.COMPONENT_ADD_REMOVE_RENAME, this);
            // Both notices arrive through ProcessTkt, which rebuilds the whole catalog.
            rfrMgr.RegisterAsReceivingClient(CyRfrMgrAction.REFRESH_CHANGE_NOTIFICATION, this);
        }

        /// <summary>
        /// Obtains the button with its picture, blocks customize-create, enables it, routes clicks
        /// to the handler and returns a link for the toolbar.
        /// </summary>
        private BarCommandLink ToolbarCommand(CyCommandID id, string text, int imageIndex, CyUniqueID imageStripID,
            EventHandler<CyCommandClickedEventArgs> handler)
        {
            CyButtonCommand cmd = CyButtonCommand.Obtain(Framework, id, text, imageIndex, imageStripID);
            cmd.CanCustomizeCreate = false;
            cmd.Enabled = true;
            Framework.RegisterCommandHandler(id, this, handler);
            return cmd.CreateCommandLink();
        }

        /// <summary>
        /// Like ToolbarCommand but with no picture and no link, and it does not set Enabled.
        /// </summary>
        private void ContextCommand(CyCommandID id, string text, EventHandler<CyCommandClickedEventArgs> handler)
        {
            CyButtonCommand cmd = CyButtonCommand.Obtain(Framework, id, text);
            cmd.CanCustomizeCreate = false;
            Framework.RegisterCommandHandler(id, this, handler);
        }

        /// <summary>
        /// The toolbar and pop-up menu commands act on the catalog's own tree, so they are
        /// available whenever the catalog is.
        /// </summary>
        public override bool IsValid(CyCommandID commandId)
        {
            // These ten ids are always valid here because they act on the catalog's own tree; any
            // other id is left to the base class.
            if (commandId == m_refreshCmdId || commandId == m_expandAllCmdId || commandId == m_collapseAllCmdId ||
                commandId == m_showAllVerCmdId || commandId == m_showLatestVerCmdId || commandId == OpenDatsheetCmdId ||
                commandId == OpenExampleDesignId || commandId == OpenComponentUrlId || commandId == PropertiesCmdId ||
                commandId == CySchematicEditorFactory.SymbolToolboxId)
            {
                return true;
            }
            return base.IsValid(commandId);
        }

        protected override void ResetDock(string perspective)
        {
            // Stops the window from being shown as a document tab before the base class redocks
            // it.
            CanBecomeDocument = ActiproSoftware.ComponentModel.DefaultableBoolean.False;
            base.ResetDock(perspective);
        }

        #region ICyCompCatalogData
        WellaTo ICyCompCatalogData.Framework
        {
            get { return Framework; }
        }

        public ICyComponentCatalogClient GetComponentCatalogClient()
        {
            // Null when the selected document is not a catalog client; PerformUpdate turns that
            // into an empty catalog.
            return Framework.SelectedDocument as ICyComponentCatalogClient;
        }
        #endregion

        /// <summary>
        /// Rebuilds the catalog for the selected document: its library's components (latest or
        /// all versions) filtered by its device.
        /// </summary>
        public void PerformUpdate()
        {
            // Each step depends on the one before: no client means no bind context, and no bind
            // context means no manager.
            ICyComponentCatalogClient client = GetComponentCatalogClient();
            CyInstBindContext bindContext = client == null ? null : client.CreateBindContext();
            ICyComponentManager mgr = bindContext == null ? null : bindContext.ComponentManager;
            List<CyComponentMaster> masters = null;
            // Starts empty because the library call that replaces it runs only when a library
            // exists; otherwise the control still gets a non-null dictionary.
            var overrides = new Dictionary<CyComponentMaster, List<CyComponentMaster>>();
            if (bindContext != null && bindContext.Library != null)
            {
                // With a library, the toggle picks either every version or only the newest of each
                // component. Without one, masters stays null while mgr may still be set.
                masters = m_showAllVersions
                    ? bindContext.Library.GetSymbolsAllVersions(bindContext.ComponentSelector, out overrides)
                    : bindContext.Library.GetSymbolsLatestVersion(bindContext.ComponentSelector, out overrides);
            }
            // The first argument is true only when the manager differs from the last one, for
            // example after selecting a document from another project. On the very first call with
            // no client, null equals null, so it is false.
            m_control.UpdateDisplay(!ReferenceEquals(mgr, m_lastMgr), mgr, masters, overrides, string.Empty, bindContext);
            // Recorded after the display so that the next call compares against this one.
            m_lastMgr = mgr;
        }

        public void ShowAllVersions()
        {
            // Sets the mode and then rebuilds; clicking the active toggle again just rebuilds.
            m_showAllVersions = true;
            PerformUpdate();
        }

        public void ShowLatestVersions()
        {
            m_showAllVersions = false;
            PerformUpdate();
        }

        /// <summary>
        /// These members forward to the catalog control, which owns the tree.
        /// </summary>
        public int TabCount
        {
            get { return m_control.TabCount; }
        }

        public IEnumerable<string> TabNames
        {
            get { return m_control.TabNames; }
        }

        public CyTreeNode GetRootTabNode(string tabName)
        {
            return m_control.GetRootTabNode(tabName);
        }

        public CyFolderTreeNode FindFolderNode(ReadOnlyCollection<string> path)
        {
            return m_control.FindFolderNode(path);
        }

        public CyErr OpenDatasheet(CyComponentTreeNode node)
        {
            return m_control.OpenDatasheet(node);
        }

        public void OpenUrl(CyComponentTreeNode node)
        {
            m_control.OpenSelectedNodeUrl(node);
        }

        private void OpenExampleDesign()
        {
            // Names is null when the selection gives none, and prjMgr is null without the
            // project-manager plug-in; in either case no dialog opens.
            IEnumerable<string> names = m_control.GetSelectedNodeNameVariationsForExPrjDialog();
            CyPrjMgr prjMgr = CyPrjMgr.GetAppPlugin();
            if (names != null && prjMgr != null)
            {
                prjMgr.LaunchExampleProjectDialog(names);
            }
        }

        /// <summary>
        /// The names an example project may list the node's component under: the variations of
        /// its storage name (with and without version) and the name shown in the catalog.
        /// </summary>
        public static IEnumerable<string> CreateNameVariationsForExamplePrjDialog(CyComponentTreeNode node)
        {
            // Starts from the name variations of the storage name, then adds the displayed text
            // only when it is non-empty.
            CySet<string> names = new CyCompName(node.StorageName).NameVariationsList;
            if (!string.IsNullOrEmpty(node.Text)) names.Add(node.Text);
            return names;
        }

        public void ProcessTkt(List<ICyRfrTkt> rfrInfos)
        {
            // The ticket contents are not read; any notice leads to a full rebuild.
            PerformUpdate();
        }
    }
}
