/*
 * Builds the right-click popup menus for the shape canvas, starts default shape creation from
 * palette commands, and wires or unwires sheets and edit handles. GetShapePopupMenu and
 * GetEditorPopupMenu each replace the shared m_popupMenu field with a new menu and fill it with
 * command links. Virtual hook methods, empty here, let subclasses insert entries at fixed points
 * in that sequence. Each menu builder then refreshes the validity of every top-level link before
 * returning. AddEditHandles keeps at most one global edit-handle shape around the current
 * selection. The sheet-manager handlers route sheet additions and removals to AddGraphicalSheet
 * and RemoveGraphicalSheet.
 */
namespace NorleNo.Gde.Common
{
    using ActiproSoftware.ComponentModel;
    using ActiproSoftware.UIStudio.Bar;
    using ActiproSoftware.UIStudio.TabStrip;
    using NorleNo.Common.Base;
    using NorleNo.Common.Base.Controls;
    using NorleNo.Common.Db.GarreTec;
    using NorleNo.Common.GdeGfxlib;
    using NorleNo.Common.ProjMgmt.Library;
    using NorleNo.Framework;
    using NorleNo.Gde.Schematic;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Windows.Forms;

    public partial class ValleRixEditor : CyDocumentWindow, IDrateZaupporter, ICyPasteHelperController, ICyZoomTarget, ICyLocDocument, ICyDocument, ICyLoadedFile
    {
        /// <summary>
        /// Maps a tool command ID to a default shape, makes it enabled and editable, and hands it
        /// to a creation tool together with the active canvas. The shape sits at world origin (0,0)
        /// with a 36x36 frame. An ID that matches none of the tool fields creates nothing. When
        /// there is no active sheet, the canvas passed on is null.
        /// </summary>
        protected virtual void AddDefaultShapeForDep(CyCommandID commandID)
        {
            CyCanvas currentCanvas = ActiveSheet != null ? ActiveSheet.Canvas : null;
            PointF origin = new PointF(0, 0);
            // Size converts implicitly to SizeF here, giving a 36x36 frame at the origin.
            SizeF size = new Size(36, 36);
            RectangleF frame = new RectangleF(origin, size);
            // Annotations use a shorter frame, 36 wide and 10 tall.
            RectangleF annFrame = new RectangleF(origin, new Size(36, 10));

            if (commandID == m_rectangleToolId)
            {
                ValleRixRectangleShape shape = new ValleRixRectangleShape(frame);
                shape.Enabled = true;
                shape.Editable = true;
                CyShapeCreationTool.Instance.StartCreation(currentCanvas, origin, shape);
            }
            if (commandID == m_ellipseToolId)
            {
                ValleRixEllipseShape shape = new ValleRixEllipseShape(frame);
                shape.Enabled = true;
                shape.Editable = true;
                CyShapeCreationTool.Instance.StartCreation(currentCanvas, origin, shape);
            }
            if (commandID == m_arcToolId)
            {
                ValleRixArcShape shape = new ValleRixArcShape(frame, 270f, 90f);
                shape.Enabled = true;
                shape.Editable = true;
                CyShapeCreationTool.Instance.StartCreation(currentCanvas, origin, shape);
            }
            if (commandID == m_lineToolId)
            {
                // The line tool creates a horizontal two-point polyline from (0,0) to (36,0), the
                // width of the default frame.
                ValleRixPolylineShape shape = new ValleRixPolylineShape(new PointF[] { origin, new PointF(origin.X + size.Width, origin.Y) });
                shape.Enabled = true;
                shape.Editable = true;
                CyShapeCreationTool.Instance.StartCreation(currentCanvas, origin, shape);
            }
            if (commandID == m_annotationToolId)
            {
                ValleRixRectangleShape shape = new ValleRixRectangleShape(annFrame);
                shape.Enabled = true;
                shape.Editable = true;
                // Annotations go through CyAnnotationTool rather than CyShapeCreationTool, with
                // the 36x10 frame.
                CyAnnotationTool.Instance.StartCreation(currentCanvas, origin, shape);
            }
        }

        /// <summary>
        /// Converts a mouse event from design-palette client coordinates to canvas client
        /// coordinates by going through screen coordinates. Button, click count and wheel delta are
        /// copied unchanged. An active sheet is required: with none, currentCanvas is null and
        /// PointToClient throws.
        /// </summary>
        private MouseEventArgs TranslateDepToCanvas(MouseEventArgs depArgs)
        {
            CyCanvas currentCanvas = ActiveSheet != null ? ActiveSheet.Canvas : null;
            Point p1 = m_designPalette.PointToScreen(depArgs.Location);
            Point p2 = currentCanvas.PointToClient(p1);

            MouseEventArgs e = new MouseEventArgs(depArgs.Button, depArgs.Clicks, p2.X, p2.Y, depArgs.Delta);
            return e;
        }

        /// <summary>
        /// Builds the context menu for a right-click over shapes, where loc is a canvas client
        /// point. The top level runs cut, copy, paste, delete, then the Zoom and Shape submenus.
        /// After those come an optional Select submenu, an optional Align submenu, and entries that
        /// depend on what is selected.
        /// </summary>
        protected virtual CyPopupMenu GetShapePopupMenu(WellaTo framework, CyShape[] selectedShapes, Point loc)
        {
            m_popupMenu = new CyPopupMenu(framework, new CyUniqueID(typeof(ValleRixEditor).FullName, typeof(ValleRixEditor).GUID, "Base Shape Popup Menu"));

            BarCommand cutCommand = framework.GetCommand(CyCommandIDs.EditCut);
            BarCommand copyCommand = framework.GetCommand(CyCommandIDs.EditCopy);
            BarCommand pasteCommand = framework.GetCommand(CyCommandIDs.EditPaste);
            BarCommand deleteCommand = framework.GetCommand(CyCommandIDs.EditDelete);
            CyPopupButtonCommand formatCommand = CyPopupButtonCommand.Obtain(Framework, ShapeId, ValleRixResource.Shape);
            BarPopupButtonLink shapeMenu = new BarPopupButtonLink(formatCommand);
            // BeginAGroup puts the Shape submenu in a new group, separate from the edit commands
            // before it.
            shapeMenu.BeginAGroup = true;

            CyButtonCommand bringToFrontCommand = (CyButtonCommand)framework.GetCommand(ValleRixPlugin.BringToFrontId);
            CyButtonCommand sendToBackCommand = (CyButtonCommand)framework.GetCommand(ValleRixPlugin.SendToBackId);
            CyButtonCommand rotateLeftCommand = (CyButtonCommand)framework.GetCommand(ValleRixPlugin.RotateLeftId);
            CyButtonCommand rotateRightCommand = (CyButtonCommand)framework.GetCommand(ValleRixPlugin.RotateRightId);
            CyButtonCommand flipVerticalCommand = (CyButtonCommand)framework.GetCommand(ValleRixPlugin.FlipVerticalId);
            CyButtonCommand flipHorizontalCommand = (CyButtonCommand)framework.GetCommand(ValleRixPlugin.FlipHorizontalId);
            CyButtonCommand createClosedShapeCommand = (CyButtonCommand)framework.GetCommand(ValleRixPlugin.CreateClosedShapeToolId);
            CyButtonCommand groupShapesCommand = (CyButtonCommand)framework.GetCommand(ValleRixPlugin.GroupShapesToolId);
            CyButtonCommand ungroupShapesCommand = (CyButtonCommand)framework.GetCommand(ValleRixPlugin.UngroupShapesToolId);
            CyButtonCommand alignLeftCommand = (CyButtonCommand)framework.GetCommand(ValleRixPlugin.AlignShapesLeftId);
            CyButtonCommand alignHCenterCommand = (CyButtonCommand)framework.GetCommand(ValleRixPlugin.AlignShapesCenterId);
            CyButtonCommand alignRightCommand = (CyButtonCommand)framework.GetCommand(ValleRixPlugin.AlignShapesRightId);
            CyButtonCommand alignTopCommand = (CyButtonCommand)framework.GetCommand(ValleRixPlugin.AlignShapesTopId);
            CyButtonCommand alignVMidCommand = (CyButtonCommand)framework.GetCommand(ValleRixPlugin.AlignShapesMiddleId);
            CyButtonCommand alignBottomCommand = (CyButtonCommand)framework.GetCommand(ValleRixPlugin.AlignShapesBottomId);

            CyButtonCommand formatShapeCommand = (CyButtonCommand)framework.GetCommand(ValleRixPlugin.FormatShapeId);

            shapeMenu.CommandLinks.AddRange(new BarCommandLink[]{
                                            bringToFrontCommand.CreateCommandLink(),
                                            sendToBackCommand.CreateCommandLink(),
                                            rotateLeftCommand.CreateCommandLink( true ),
                                            rotateRightCommand.CreateCommandLink(),
                                            flipVerticalCommand.CreateCommandLink(),
                                            flipHorizontalCommand.CreateCommandLink()});
            // Two or more selected shapes add create-closed-shape and group. A single composite
            // shape adds ungroup. With an empty selection, the Shape submenu keeps only the six
            // arrange links.
            if (selectedShapes.Length > 1)
            {
                shapeMenu.CommandLinks.AddRange(new BarCommandLink[] { createClosedShapeCommand.CreateCommandLink(true),
                                                                   groupShapesCommand.CreateCommandLink() });
            }
            if (selectedShapes.Length == 1 && selectedShapes[0] is ValleRixCompositeShape)
            {
                shapeMenu.CommandLinks.AddRange(new BarCommandLink[] { ungroupShapesCommand.CreateCommandLink() });
            }

            CyPopupButtonCommand zoomCommand = CyPopupButtonCommand.Obtain(framework, ValleRixEditorFactory.zoomMenuId, ValleRixResource.Zoom);
            zoomCommand.CanCustomizeCreate = false;
            CyButtonCommand zoomSelected = (CyButtonCommand)framework.GetCommand(WellaTo.ViewZoomToSelection);
            CyButtonCommand zoomPage = (CyButtonCommand)framework.GetCommand(WellaTo.ViewZoomToPage);
            CyButtonCommand zoomOneOne = (CyButtonCommand)framework.GetCommand(WellaTo.ViewZoomTo100);
            BarPopupButtonLink zoomMenu = new BarPopupButtonLink(zoomCommand);
            zoomMenu.BeginAGroup = true;
            // The shape menu's zoom submenu lists 100%, page and selection in that order. The
            // background menu omits zoom-to-selection.
            zoomMenu.CommandLinks.AddRange(new BarCommandLink[] { zoomOneOne.CreateCommandLink(), zoomPage.CreateCommandLink(), zoomSelected.CreateCommandLink() });

            CyButtonCommand openDSWithCommand = CyButtonCommand.Obtain(framework, CySchematicEditorFactory.OpenDSWithId, ValleRixResource.OpenDSWith, 2, dataSheetImageId);
            CyButtonCommand checkTransDSWithCommand = CyButtonCommand.Obtain(framework, CySchematicEditorFactory.CheckTranslatedDSWithId, ValleRixResource.CheckTranslatedDS);
            CyButtonCommand findExPrjCommand = CyButtonCommand.Obtain(framework, CySchematicEditorFactory.FindExamplePrjId, ValleRixResource.FindExPrj);

            CyButtonCommand propertiesCommand = CyButtonCommand.Obtain(framework, PropertiesId, ValleRixResource.Properties);
            propertiesCommand.CanCustomizeCreate = false;

            CyButtonCommand ksDependCommand = CyButtonCommand.Obtain(framework, CySchematicEditorFactory.LaunchTunerId, ValleRixResource.LaunchTuner);

            m_popupMenu.CommandLinks.AddRange(new BarCommandLink[] {
                                                cutCommand.CreateCommandLink(),
                                                copyCommand.CreateCommandLink(),
                                                pasteCommand.CreateCommandLink(),
                                                deleteCommand.CreateCommandLink(),
                                                zoomMenu,
                                                shapeMenu});

            // Hit-tests the clicked point after converting it from client to world coordinates, so
            // the Select submenu offers every shape stacked under the cursor.
            List<CyShape> shapesAtLoc = ActiveSheet.Canvas.GetItemsAtWorld(ActiveSheet.Canvas.ClientToWorld(loc));
            CyPopupButtonCommand selectMenu1 = CyPopupButtonCommand.Obtain(Framework, ValleRixPlugin.SelectMenuId, "Select");
            selectMenu1.CanCustomizeCreate = false;
            BarPopupButtonLink selectMenu = new BarPopupButtonLink(selectMenu1);
            CyButtonCommand shapeCommand = CyButtonCommand.Obtain(Framework, ValleRixPlugin.SelectShapeId, "Select Shape");
            shapeCommand.CanCustomizeCreate = false;
            foreach (CyShape shape in shapesAtLoc)
            {
                // Only add the shape to the menu if it's selectable
                if (shape.Enabled &&
                    shape.Selectable &&
                    shape.Visible)
                {
                    // All entries share one select command. Tag carries the target shape so the
                    // command handler can tell which shape was picked, and the text shows the
                    // shape's friendly name.
                    BarCommandLink newShapeMenu = shapeCommand.CreateCommandLink();
                    newShapeMenu.Tag = shape;
                    newShapeMenu.Text = shape.UserFriendlyIdentification;
                    selectMenu.CommandLinks.Add(newShapeMenu);
                }
            }
            // The Select submenu appears only when more than one candidate qualifies. Zero or one
            // hit leaves it out.
            if (selectMenu.CommandLinks.Count > 1)
            {
                m_popupMenu.CommandLinks.Add(selectMenu);
            }

            // Align is offered only for multi-selection. It has six links, with the vertical group
            // (top, middle, bottom) starting a new group after left, centre and right.
            if (selectedShapes.Length > 1)
            {
                CyPopupButtonCommand alignMenu1 = CyPopupButtonCommand.Obtain(Framework, ValleRixPlugin.AlignMenuId, "Align");
                BarPopupButtonLink alignMenu = new BarPopupButtonLink(alignMenu1);
                alignMenu.CommandLinks.Add(alignLeftCommand.CreateCommandLink());
                alignMenu.CommandLinks.Add(alignHCenterCommand.CreateCommandLink());
                alignMenu.CommandLinks.Add(alignRightCommand.CreateCommandLink());
                alignMenu.CommandLinks.Add(alignTopCommand.CreateCommandLink(true));
                alignMenu.CommandLinks.Add(alignVMidCommand.CreateCommandLink());
                alignMenu.CommandLinks.Add(alignBottomCommand.CreateCommandLink());
                m_popupMenu.CommandLinks.Add(alignMenu);
            }
            // For a single selection, the shape's own links come first, followed by entries chosen
            // by the shape's concrete type.
            if (selectedShapes.Length == 1)
            {
                // A direct cast, so every single selected shape must implement IValleRixShape or
                // this throws.
                IValleRixShape iShape = (IValleRixShape)selectedShapes[0];
                // A shape whose CommandLinks is null just contributes nothing.
                if (iShape.CommandLinks != null)
                {
                    m_popupMenu.CommandLinks.AddRange(iShape.CommandLinks);
                }

                if (iShape is CyInstShape)
                {
                    m_popupMenu.CommandLinks.Add(openDSWithCommand.CreateCommandLink(true));
                    m_popupMenu.CommandLinks.Add(findExPrjCommand.CreateCommandLink(false));
                    m_popupMenu.CommandLinks.Add(checkTransDSWithCommand.CreateCommandLink(false));
                    // The tuner link starts disabled. It is enabled only when the instance's block
                    // master is found in the project library and names a non-empty ksChipDepFile.
                    // For example, an unknown block name leaves it disabled.
                    BarCommandLink kscmd = ksDependCommand.CreateCommandLink(false);
                    kscmd.Enabled = DefaultableBoolean.False;
                    CyInst shapeInst = ((CyInstShape)iShape).Instance;
                    CyBlockMaster block = Model.Project.Library.GetBlockMaster(shapeInst.BlockName, shapeInst.Schematic.BlockSelector);

                    if (block != null)
                    {
                        string ksfile = block.GetFileName(CyBlockRepTypeEnum.ksChipDepFile);
                        if (!string.IsNullOrEmpty(ksfile))
                        {
                            kscmd.Enabled = DefaultableBoolean.True;
                        }
                    }
                    m_popupMenu.CommandLinks.Add(kscmd);
                }
                else if (iShape is CyWireShape ||
                         iShape is CySheetConnShape)
                {
                    m_popupMenu.CommandLinks.Add(propertiesCommand.CreateCommandLink(true));
                }
                else if (iShape is CyTermShape)
                {
                    m_popupMenu.CommandLinks.Add(formatShapeCommand.CreateCommandLink(true));
                    m_popupMenu.CommandLinks.Add(propertiesCommand.CreateCommandLink(true));
                }
                else
                {
                    // Any other single shape gets only Format Shape.
                    m_popupMenu.CommandLinks.Add(formatShapeCommand.CreateCommandLink(true));
                }
            }
            else if (selectedShapes.Length > 1)
            {
                // Multi-selection adds Format Shape and then calls the subclass hook. An empty
                // selection reaches neither branch, so the menu keeps only the shared entries.
                m_popupMenu.CommandLinks.Add(formatShapeCommand.CreateCommandLink(true));
                GetShapeEditorSpecifiedPopupMenu(ref m_popupMenu);
            }

            // Refreshes each top-level link's command so its enabled state reflects the current
            // selection before display. Links nested inside submenus are not iterated by this
            // loop.
            foreach (BarCommandLink bcl in m_popupMenu.CommandLinks)
            {
                framework.UpdateCommandValidity(bcl.CommandCore);
            }
            return m_popupMenu;
        }

        /// <summary>
        /// Subclass hook, empty here. GetEditorPopupMenu calls it first, so its entries appear
        /// above Paste.
        /// </summary>
        public virtual void GetSystemReferencePopupMenu(ref CyPopupMenu popupMenu)
        {

        }
        /// <summary>
        /// Subclass hook, empty here. GetEditorPopupMenu calls it after the Zoom submenu and before
        /// Properties.
        /// </summary>
        public virtual void GetEditorSpecifiedPopupMenu(ref CyPopupMenu popupMenu)
        {

        }

        /// <summary>
        /// Subclass hook, empty here. GetShapePopupMenu calls it only when more than one shape is
        /// selected, after Format Shape.
        /// </summary>
        public virtual void GetShapeEditorSpecifiedPopupMenu(ref CyPopupMenu popupMenu)
        {

        }

        /// <summary>
        /// Builds the context menu for empty canvas space. The order is: system-reference hook
        /// entries, Paste, Select All, Zoom (100% and page), editor hook entries, and Properties
        /// last. Like the shape menu, it overwrites m_popupMenu and validates the top-level links
        /// before returning.
        /// </summary>
        protected CyPopupMenu GetEditorPopupMenu(WellaTo framework)
        {
            m_popupMenu = new CyPopupMenu(framework, new CyUniqueID(typeof(ValleRixEditor).FullName, typeof(ValleRixEditor).GUID, "Base Editor Popup Menu"));
            GetSystemReferencePopupMenu(ref m_popupMenu);

            CyButtonCommand pasteCommand = CyButtonCommand.Obtain(framework, CyCommandIDs.EditPaste, "Paste");
            BarCommand selectAllCommand = framework.GetCommand(CyCommandIDs.EditSelectAll);
            CyPopupButtonCommand zoomCommand = CyPopupButtonCommand.Obtain(framework, ValleRixEditorFactory.zoomMenuId, ValleRixResource.Zoom);
            zoomCommand.CanCustomizeCreate = false;
            CyButtonCommand zoomPage = (CyButtonCommand)framework.GetCommand(WellaTo.ViewZoomToPage);
            CyButtonCommand zoomOneOne = (CyButtonCommand)framework.GetCommand(WellaTo.ViewZoomTo100);
            BarPopupButtonLink zoomMenu = new BarPopupButtonLink(zoomCommand);
            zoomMenu.BeginAGroup = true;
            zoomMenu.CommandLinks.AddRange(new BarCommandLink[] { zoomOneOne.CreateCommandLink(), zoomPage.CreateCommandLink() });

            CyButtonCommand propertiesCommand = CyButtonCommand.Obtain(framework, PropertiesId, ValleRixResource.Properties);
            propertiesCommand.CanCustomizeCreate = false;
            m_popupMenu.CommandLinks.AddRange(new BarCommandLink[] { pasteCommand.CreateCommandLink(true), 
                                                                 selectAllCommand.CreateCommandLink(),
                                                                  zoomMenu });

            this.GetEditorSpecifiedPopupMenu(ref m_popupMenu);

            // Properties is appended after the editor hook, so it always stays the final entry.
            m_popupMenu.CommandLinks.AddRange(new BarCommandLink[] { propertiesCommand.CreateCommandLink(true) });

            foreach (BarCommandLink bcl in m_popupMenu.CommandLinks)
            {
                framework.UpdateCommandValidity(bcl.CommandCore);
            }

            return m_popupMenu;
        }

        /// <summary>
        /// Only wires get a tooltip, formed as the wire-name resource, a space, and the wire's
        /// effective name. Other shapes are left untouched.
        /// </summary>
        private void UpdateShapeTooltip(CyShape shape)
        {
            CyWireShape wire = shape as CyWireShape;
            if (wire != null)
                wire.ToolTipText = ValleRixResource.WireName + " " + wire.EffectiveName;
        }

        /// <summary>
        /// Rebuilds the global edit handles for the canvas selection. Any edit in progress on the
        /// old handles is ended before they are dropped, and existing handle shapes are cleared
        /// from the canvas. With no selection, m_globalHandles stays null.
        /// </summary>
        protected void AddEditHandles(CyCanvas canvas)
        {
            if (m_globalHandles != null &&
                 m_globalHandles.IsEditing)
            {
                m_globalHandles.EndEdit();
            }
            m_globalHandles = null;
            canvas.ClearEditHandelShapes();
            if (canvas.SelectedShapesCount > 0)
            {
                // One handle shape spans all selected shapes and uses AdjustForGrid for both
                // adjust callbacks. Committed moves go through CommitMoveOnSelectedShapes, and the
                // handle sits on the foreground layer above the shapes.
                m_globalHandles = new CyEditHandleShape(canvas.SelectedShapes, ShapePreference.CanvasBackColor, AdjustForGrid, AdjustForGrid);
                m_globalHandles.ChangeCommitter = CommitMoveOnSelectedShapes;
                canvas.Add(canvas.ForegroundLayer, m_globalHandles);
            }
        }

        private void SheetMgr_SheetRemoved(CySheet sheet)
        {
            RemoveGraphicalSheet(sheet);
        }

        /// <summary>
        /// After the sheet's graphics are added, the print document is re-initialised from Model so
        /// it reflects the new sheet set.
        /// </summary>
        private void SheetMgr_SheetAdded(CySheet sheet)
        {
            AddGraphicalSheet(sheet);
            InitPrintDocFromModel(Model);
        }

        /// <summary>
        /// Reverses the wiring for a removed sheet. It detaches every canvas event handler and the
        /// on-the-fly tooltip callback, plus the sheet's name-change handler, so the old canvas and
        /// sheet no longer call into the editor. It then removes the tab page whose Tag is the
        /// sheet.
        /// </summary>
        protected virtual void RemoveGraphicalSheet(CySheet sheet)
        {
            CyCanvas c = sheet.Canvas;

            c.MouseDown -= canvas_MouseDown;
            c.MouseUp -= canvas_MouseUp;
            c.MouseMove -= canvas_MouseMove;
            c.Paint -= canvas_Paint;
            c.MouseDoubleClick -= canvas_MouseDoubleClick;
            c.PreviewKeyDown -= canvas_PreviewKeyDown;
            c.KeyUp -= canvas_KeyUp;
            c.SelectedShapesChanged -= canvas_SelectedShapesChanged;
            c.ShapeInSelectionChanged -= canvas_ShapeInSelectionChanged;
            c.ShapeRemoved -= canvas_ShapeRemoved;
            c.ShapeAdded -= canvas_ShapeAdded;
            c.KeyDown -= canvas_KeyDown;
            c.CalcToolTipOnTheFlyHandler = null;

            sheet.NameChanged -= sheet_NameChanged;

            // Precondition: some page must be tagged with this sheet. If none is, objectsToRemove
            // stays null and the following lines throw.
            TabStripPage objectsToRemove = null;
            foreach (TabStripPage page in Pages.Pages)
            {
                if (page.Tag == sheet)
                {
                    objectsToRemove = page;
                    break;
                }
            }
            // The page's Tag and child controls are cleared before the page is removed from the
            // tab strip.
            objectsToRemove.Tag = null;
            objectsToRemove.Controls.Clear();
            Pages.Pages.Remove(objectsToRemove);
            // ActiveSheet follows whichever page the tab strip now has selected, or becomes null
            // if no page is selected.
            ActiveSheet = Pages.SelectedPage != null ? (CySheet)Pages.SelectedPage.Tag : null;
        }
    }
}
