/*
 * Runs the editor for system data: a CySystemTV table view above a read-only description box, and
 * a toolbar with Reset, Expand and Collapse buttons. The constructor first builds the toolbar
 * links and registers their handlers with the framework, then builds the view from
 * ResModel.DataPairs, lays out the panel and subscribes to the view's events. A cell edit goes
 * into ResModel.SetSystemData, and the view is then refreshed from the model's data pairs;
 * selecting a row shows its description in the text box. IsValid enables the toolbar commands only
 * while this editor is the selected one, and Reset also needs the editor to be unlocked.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using ActiproSoftware.UIStudio.Bar;
using NorleNo.Common.Base;
using NorleNo.Common.Db.DeviceDb.Catalog;
using NorleNo.Framework;

namespace NorleNo.Device.FitLib.DesignWideResources.Systems
{
    public class CySystemEditor : CyResourceEditor<CySystemModel>, ICyCommandTarget
    {
        private WellaTo m_framework;
        private Panel m_displayedPanel;
        private TextBox m_descriptionTextBox;
        private CySystemTV m_tv;
        private BarCommandLink[] m_toolbarLinks;

        // Command identifiers of the toolbar buttons
        private static readonly CyCommandID ResetButtonID = CyCommandID.ObtainID("System Editor", "Reset");
        private static readonly CyCommandID ExpandButtonID = CyCommandID.ObtainID("System Editor", "Expand");
        private static readonly CyCommandID CollapseButtonID = CyCommandID.ObtainID("System Editor", "Collapse");

        // Collection of image indexes
        private const int ExpandImageIndex = 0;
        private const int CollapseImageIndex = 1;
        private const int ResetImageIndex = 2;

        /// <summary>
        /// Builds a new tuple on every read, holding the display name, the image and a factory
        /// lambda. The constructor is private, so this factory is the only way other code can
        /// create the editor.
        /// </summary>
        public static System.Tuple<string, Image, CyDwrEditorCreator> SetupInfo
        {
            get
            {
                return new System.Tuple<string, Image, CyDwrEditorCreator>(ralrilor.System,
                    ralrilor.SystemImage,
                    (dwrMgr, fwk) => { return new CySystemEditor(dwrMgr, fwk); });
            }
        }

        /// <summary>
        /// Order matters: CreateCommandLinks uses m_framework, so the framework must be stored
        /// first. InitPanel adds DwrTv to the panel, so InitTV must run before it. The events are
        /// hooked last, once the view exists.
        /// </summary>
        private CySystemEditor(ICyResourceEditorMgr dwrMgr, WellaTo framework) :
            base(dwrMgr, CyResourceType.System)
        {
            m_framework = framework;
            m_toolbarLinks = CreateCommandLinks();
            InitTV();
            InitPanel();

            DwrTv.SelectedRowChanged += DwrTv_SelectedRowChanged;
            DwrTv.SystemCellValueChanged += DwrTv_SystemCellValueChanged;
        }

        /// <summary>
        /// On a user dispose, undoes everything the constructor set up: view events and framework
        /// command handlers. m_tv is set to null, so DwrTv returns null afterwards and
        /// IsActiveEditor becomes false for any command that arrives late.
        /// </summary>
        protected override void Dispose(bool wasUser)
        {
            if (wasUser)
            {
                DwrTv.SelectedRowChanged -= DwrTv_SelectedRowChanged;
                DwrTv.SystemCellValueChanged -= DwrTv_SystemCellValueChanged;
                m_framework.UnregisterAllCommandHandlers(this);
                m_framework = null;
                m_tv.Dispose();
                m_tv = null;
            }
            base.Dispose(wasUser);
        }

        #region UI Pieces
        private void InitTV()
        {
            m_tv = new CySystemTV(ResModel.DataPairs);
            ResModel.UpdateOptionsValidity(); //This hack is a result of the ugly interplay between the inheritance the CySystemModel and CyResourceEditor. Think before changing.

            // DwrTv reads m_tv, so this only works because m_tv was assigned two lines above.
            DwrTv.RebuildTV(ResModel.DataPairs);
        }

        private void InitPanel()
        {
            m_displayedPanel = new Panel();
            m_displayedPanel.Dock = DockStyle.Fill;
            m_displayedPanel.Controls.Clear();

            m_descriptionTextBox = new TextBox();
            m_descriptionTextBox.BackColor = Color.FromArgb(0xFF, 0xFF, 0xC0);
            m_descriptionTextBox.ReadOnly = true;
            m_descriptionTextBox.Multiline = true;
            // Keeps the default width and doubles the default height, so the multiline box shows
            // more of a long description before it has to scroll.
            m_descriptionTextBox.Size = new Size(m_descriptionTextBox.Size.Width, m_descriptionTextBox.Size.Height * 2);
            m_descriptionTextBox.Dock = DockStyle.Bottom;
            m_descriptionTextBox.ScrollBars = ScrollBars.Vertical;

            // Tab order: the table view first, then the description box.
            DwrTv.TabIndex = 0;
            m_descriptionTextBox.TabIndex = 1;

            m_displayedPanel.Controls.Add(DwrTv);
            m_displayedPanel.Controls.Add(m_descriptionTextBox);
        }
        private CySystemTV DwrTv { get { return m_tv; } }

        /// <summary>
        /// The edit goes to the model by key name. The view is then updated from the whole
        /// DataPairs collection, not just the edited cell, so the view always shows the model's
        /// current values.
        /// </summary>
        void DwrTv_SystemCellValueChanged(object sender, CySystemTableViewCellValueChangedEventArgs e)
        {
            ResModel.SetSystemData(e.KeyName, e.NewValue);
            DwrTv.UpdateTV(ResModel.DataPairs);
        }

        void DwrTv_SelectedRowChanged(object sender, CySystemTableViewSelectedRowChangedEventArgs e)
        {
            m_descriptionTextBox.Text = e.RowDescription;
        }

        #endregion

        #region Overridden members

        public override IEnumerable<BarCommandLink> ToolbarLinks { get { return m_toolbarLinks; } }

        public override int ToolbarLinksCount { get { return m_toolbarLinks.Length; } }

        public override Control DisplayControl { get { return m_displayedPanel; } }

        public override Image ResourceImage { get { return ralrilor.SystemImage; } }

        public override string HelpTopic
        {
            get
            {
                return @"GDE/System_Editor.htm";
            }
        }
        /// <summary>
        /// Only the last location is used. An empty list gives index -1, which standard IList
        /// implementations reject with an exception.
        /// </summary>
        public override void GoToLocs(IList<CyDocLoc> locations)
        {
            // we only care about the last location
            string loc = locations[locations.Count - 1].HumanReadable;
            DwrTv.GoToErrorRow(loc);
        }

        public override void GoToLocRange(CyDocLoc begin, CyDocLoc end)
        {
            // does not make sense for .dwr
        }

        public override void ShowLocs(IList<CyDocLoc> locations)
        {
            // does not make sense for .dwr
        }

        public override void HideLocs(IList<CyDocLoc> locations)
        {
            // does not make sense for .dwr
        }

        protected override void UpdateDataFromModel()
        {
            DwrTv.UpdateTV(ResModel.DataPairs);
        }

        protected override void UpdateErrorsFromModel()
        {
            // N/A
        }

        /// <summary>
        /// Pushes the cell that is being edited into the view. The view then raises its
        /// value-changed event, and that event carries the edit on to the model.
        /// </summary>
        public override void CommitChanges()
        {
            DwrTv.CommitEdit();
        }

        /// <summary>
        /// Only the view's current cell is checked; values already committed are not counted as
        /// uncommitted.
        /// </summary>
        public override bool ContainsUncommitedChanges
        {
            get { return DwrTv.IsCurrentCellDirty; }
        }

        public override bool Locked
        {
            get
            {
                return m_tv.Locked;
            }
            set
            {
                m_tv.Locked = value;
            }
        }

        #endregion

        #region Command Point Members and Methods

        /// <summary>
        /// The null check covers commands that arrive after Dispose has cleared m_tv. Because
        /// &amp;&amp; short-circuits, IsSelectedEditor is not called in that case.
        /// </summary>
        private bool IsActiveEditor { get { return (DwrTv != null) && IsSelectedEditor(); } }

        /// <summary>
        /// Runs the handler at once, with the same sender and arguments.
        /// </summary>
        public void Execute(EventHandler<CyCommandClickedEventArgs> handler, object sender, CyCommandClickedEventArgs e)
        {
            handler(sender, e);
        }

        public bool IsValid(CyCommandID commandId)
        {
            if (commandId == ResetButtonID)
            {
                return IsActiveEditor && !Locked;
            }
            else if (commandId == ExpandButtonID)
            {
                return IsActiveEditor;
            }
            else if (commandId == CollapseButtonID)
            {
                return IsActiveEditor;
            }

            // Any command ID other than the three toolbar IDs is reported as not valid for this
            // editor.
            return false;
        }

        BarCommandLink[] CreateCommandLinks()
        {
            // The fixed GUID makes the key the same for every instance, so the image strip is
            // added to the framework once and then shared. ExpandImageIndex, CollapseImageIndex
            // and ResetImageIndex index into this strip.
            CyUniqueID imageList = new CyUniqueID("CySystemEditor", new Guid("{D6BFE964-5FEE-46f6-AB77-0B2D31DA2EFA}"), "System Toolbar Images");
            if (!m_framework.ImageStrips.ContainsKey(imageList))
            {
                m_framework.ImageStrips.Add(imageList, ralrilor.SystemEditorImages);
            }
            // Create buttons
            CyButtonCommand resetButton = CyButtonCommand.Obtain(m_framework, ResetButtonID, "Reset",
                ResetImageIndex, imageList);
            resetButton.CanCustomizeCreate = false;
            CyButtonCommand expandButton = CyButtonCommand.Obtain(m_framework, ExpandButtonID, "Expand", 
                ExpandImageIndex, imageList);
            expandButton.CanCustomizeCreate = false;
            CyButtonCommand collapseButton = CyButtonCommand.Obtain(m_framework, CollapseButtonID, "Collapse", 
                CollapseImageIndex, imageList);
            collapseButton.CanCustomizeCreate = false;

            BarCommandLink resetButtonLink = resetButton.CreateCommandLink(true);
            resetButtonLink.DisplayStyle = BarCommandLinkDisplayStyle.ImageAndText;
            BarCommandLink expandButtonLink = expandButton.CreateCommandLink(true);
            expandButtonLink.DisplayStyle = BarCommandLinkDisplayStyle.ImageAndText;
            BarCommandLink collapseButtonLink = collapseButton.CreateCommandLink(true);
            collapseButtonLink.DisplayStyle = BarCommandLinkDisplayStyle.ImageAndText;

            // Register button handlers
            m_framework.RegisterCommandHandler(ResetButtonID, this, ResetButtonClicked);
            m_framework.RegisterCommandHandler(ExpandButtonID, this, ExpandButtonClicked);
            m_framework.RegisterCommandHandler(CollapseButtonID, this, CollapseButtonClicked);

            // The order of this array sets the order of the toolbar buttons: Reset, Expand,
            // Collapse.
            return new BarCommandLink[] { resetButtonLink, expandButtonLink, collapseButtonLink };
        }

        /// <summary>
        /// Each handler checks IsActiveEditor again, so a click has no effect after disposal or
        /// while another editor is selected.
        /// </summary>
        void ResetButtonClicked(object sender, CyCommandClickedEventArgs e)
        {
            if (IsActiveEditor)
            {
                //Just once, restore everything
                ResModel.RestoreSystemData();
                // After a restore the view is fully rebuilt, not just updated, and then expanded
                // so that every restored row is visible.
                DwrTv.RebuildTV(ResModel.DataPairs);
                DwrTv.ExpandAll();
            }
        }
        void ExpandButtonClicked(object sender, CyCommandClickedEventArgs e)
        {
            if (IsActiveEditor)
            {
                DwrTv.ExpandAll();
            }
        }
        void CollapseButtonClicked(object sender, CyCommandClickedEventArgs e)
        {
            if (IsActiveEditor)
            {
                DwrTv.CollapseAll();
            }
        }

        #endregion
    }
}
