/*
 * Runs the Design Palette of drawing tools and builds the right-click menu for shapes on the
 * canvas. Mouse events on palette links drive a small state machine in m_depState. A press picks
 * the tool's interaction mode and records a dead zone. Leaving the zone with the left button held
 * starts a default shape, and later moves are mapped into canvas coordinates and passed to the
 * canvas handlers. Release replays a canvas press and release to drop the shape. GetShapePopupMenu
 * assembles a fresh menu on each call from the selection's size and shape types and the shapes
 * under the click point.
 */
#region Using directives

using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using ActiproSoftware.ComponentModel;
using ActiproSoftware.UIStudio.Bar;
using ActiproSoftware.UIStudio.Dock;
using NorleNo.Common.Db.GarreTec;
using NorleNo.Common.GdeGfxlib;
using NorleNo.Common.ProjMgmt.Library;
using NorleNo.Framework;
using NorleNo.Common.Db.GarreTec.Udb;
using NorleNo.Common.Base;
using NorleNo.Gde.Schematic;

#endregion

namespace NorleNo.Gde.Common
{
    public partial class ValleRixEditor<Tdoc, Tmodel> : ValleRixSheetEditor<Tdoc, Tmodel>, ICyPasteHelperController, ICyZoomTarget
        where Tdoc : ValleRixDocument<Tmodel>
        where Tmodel : CySsModel
    {
        /// <summary>
        /// Removes all links to the given commands from the Design Palette
        /// </summary>
        /// <param name="framework">Designer framework.</param>
        /// <param name="cmds">Commands to remove
        ///    The key specifies category and name.
        ///    The value specifies  bitmap resource name
        ///  </param>
        protected void DisableHiddenDesignPaletteLinks(WellaTo framework, CyDictionary<NorleNo.Framework.CyCommandID, string> cmds)
        {

            // Records whether any link was actually removed, so the palette control is re-inserted
            // once at most, after the loop, instead of once per command.
            bool changed = false;
            foreach (KeyValuePair<NorleNo.Framework.CyCommandID, string> c in cmds)
            {


                // The command is looked up from its ID and bitmap resource name, and its full name
                // is what the palette's link collection is checked against.
                CyButtonCommand cmd = CyButtonCommand.Obtain(framework, c.Key, c.Value);
                if (m_designPalette.CommandLinks.Contains(cmd.FullName))
                {
                    changed = true;
                    // Matches links by reference to the obtained command object, so every palette
                    // link bound to that command is removed, not just the first.
                    foreach (BarCommandLink link in m_designPaletteLinks)
                        if (link.CommandCore == cmd)
                            m_designPalette.CommandLinks.Remove(link);
                }
            }

            // When nothing matched, the palette control is left untouched.
            if (changed)
            {
                // The palette is taken out of DisplayControl's children and added back, only when
                // links were removed.
                DisplayControl.Controls.Remove(m_designPalette);
                DisplayControl.Controls.Add(m_designPalette);
            }
        }


        /// <summary>
        /// Fills the palette with seven tools, all under m_shapeDrawingID with the same two flags;
        /// the call order sets the order the links are added in: selection, rectangle, ellipse,
        /// line, arc, text, picture.
        /// </summary>
        private void FillDesignPalette( WellaTo framework)
        {

            AddDesignPaletteLink(framework, m_selectionToolId, ValleRixResource.SelectionTool, 0, m_shapeDrawingID, false, true);
            AddDesignPaletteLink(framework, m_rectangleToolId, ValleRixResource.RectangleTool, 2, m_shapeDrawingID, false, true);
            AddDesignPaletteLink(framework, m_ellipseToolId, ValleRixResource.EllipseTool, 3, m_shapeDrawingID, false, true);
            AddDesignPaletteLink(framework, m_lineToolId, ValleRixResource.LineTool, 1, m_shapeDrawingID, false, true);
            AddDesignPaletteLink(framework, m_arcToolId, ValleRixResource.ArcTool, 4, m_shapeDrawingID, false, true);
            AddDesignPaletteLink(framework, m_annotationToolId, ValleRixResource.TextTool, 7, m_shapeDrawingID, false, true);
            AddDesignPaletteLink(framework, m_pictureToolId, ValleRixResource.PictureTool, 5, m_shapeDrawingID, false, true);
        }


        /// <summary>
        /// Detaches the four handlers defined here, so the link no longer feeds the drag state
        /// machine or sticky mode.
        /// </summary>
        private void UnHookDesignPaletteEvents(BarCommandLink link)
        {
            link.MouseDown -= Link_MouseDown;
            link.MouseUp -= Link_MouseUp;
            link.MouseMove -= Link_MouseMove;
            link.DoubleClick -= Link_MouseDoubleClick;
        }

        /// <summary>
        /// Maps a palette command ID to the matching canvas interaction mode; the selection tool
        /// resets to Ready instead, and an unrecognised ID leaves the mode as it was. Being
        /// virtual, derived editors can map their own tool IDs here.
        /// </summary>
        protected virtual void HandleLinkMouseDown(BarCommand cmd, CyCommandID commandId)
        {
            if (commandId == m_rectangleToolId)
                InteractionMode = CyInteractionMode.CreatingRect;
            else if (commandId == m_ellipseToolId)
                InteractionMode = CyInteractionMode.CreatingEllipse;
            else if (commandId == m_pictureToolId)
                InteractionMode = CyInteractionMode.InsertPicture;
            else if (commandId == m_arcToolId)
                InteractionMode = CyInteractionMode.CreatingArc;
            else if (commandId == m_lineToolId)
                InteractionMode = CyInteractionMode.CreatingLine;
            else if (commandId == m_selectionToolId)
                ResetInteractionModeToReady(true);
            else if (commandId == m_annotationToolId)
                InteractionMode = CyInteractionMode.CreatingAnnotation;
        }


        /// <summary>
        /// Only a left-button double-click on an enabled command switches to sticky adding;
        /// Link_MouseDown sets m_depAddMode back to Normal on each left press of an enabled link.
        /// </summary>
        private void Link_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                BarCommandLink link = sender as BarCommandLink;
                if (link.CommandCore.Enabled)
                {
                    DepAddMode = CyAddElementsMode.Sticky;
                }
            }
        }


        private void Link_MouseMove(object sender, MouseEventArgs e)
        {
            // Converted before the switch, though only the Dragging case uses it.
            MouseEventArgs args = TranslateDepToCanvas(e);

            switch (m_depState)
            {
                // Moving over the palette without a press on a link does nothing.
                case CyDEPState.Ready:
                    break;
                case CyDEPState.MouseDown:
                    {
                        // A drag begins only while the left button is down and the pointer has
                        // left the dead-zone rectangle built from the press point and the link's
                        // size, so small jitter during a click does not start a shape.
                        if (e.Button == MouseButtons.Left && 
                            !m_depDeadZoneRect.RectangleF.Contains(e.Location))
                        {
                            BarCommandLink link = sender as BarCommandLink;
                            // Enabled is checked again before the drag starts, since the command
                            // could have become disabled since the press.
                            if (link.CommandCore.Enabled)
                            {
                                // Moving to Dragging first means later moves take the Dragging
                                // branch, so the default shape is created once per press.
                                m_depState = CyDEPState.Dragging;
                                // The ID is rebuilt from the command's category and name so it can
                                // be compared with the tool ID fields in AddDefaultShapeForDep.
                                CyCommandID depCmdId = CyCommandID.ObtainID(link.CommandCore.Category, link.CommandCore.Name);
                                AddDefaultShapeForDep(depCmdId);
                            }
                        }
                    }
                    break;
                case CyDEPState.Dragging:
                    // While dragging, each move goes to the canvas handler in canvas coordinates,
                    // so the creation tool follows the pointer even outside the palette.
                    OnCanvasMouseMoveHandler(Canvas, args);
                    break;
            }
        }

        private void Link_MouseUp(object sender, MouseEventArgs e)
        {
            MouseEventArgs args = TranslateDepToCanvas(e);

            switch (m_depState)
            {
                // A release after a drag is replayed on the canvas as a press followed by a
                // release at the same point, which completes placement of the shape started in
                // Link_MouseMove.
                case CyDEPState.Dragging:
                    OnCanvasMouseDownHandler(Canvas, args);
                    OnCanvasMouseUpHandler(Canvas, args);
                    break;
                case CyDEPState.MouseDown:
                // A plain click without a drag only leaves the tool's interaction mode set by
                // Link_MouseDown.
                case CyDEPState.Ready:
                    break;
            }
            // Whatever the state, a release always returns the machine to Ready so the next press
            // starts fresh.
            m_depState = CyDEPState.Ready;
        }

        private void Link_MouseDown(object sender, MouseEventArgs e)
        {
            // A pending text edit is committed before a tool is picked, so switching tools does
            // not leave the text editor active.
            if (InteractionMode == CyInteractionMode.EditingTextShape)
                AttemptCommitTextEdit();

            BarCommandLink link = sender as BarCommandLink;
            // Validity is refreshed first so the Enabled check below reflects the current
            // selection and document state.
            Framework.UpdateCommandValidity(link.CommandCore);
            if (e.Button == MouseButtons.Left && link.CommandCore.Enabled)
            {
                CyCommandID depCmdId = CyCommandID.ObtainID(link.CommandCore.Category, link.CommandCore.Name);
                // State and add mode are set before HandleLinkMouseDown, and the dead zone is
                // recorded last from the press point and the link's width and height.
                m_depState = CyDEPState.MouseDown;
                m_depAddMode = CyAddElementsMode.Normal;
                HandleLinkMouseDown(link.CommandCore, depCmdId);
                m_depDeadZoneRect = new CyRectangleF(e.Location, link.Bounds.Width, link.Bounds.Height);
            }
        }

        /// <summary>
        /// Starts creating a default shape at the canvas origin for the dragged tool: rectangle,
        /// ellipse and arc get 36 by 36 bounds, the line is a 36-unit horizontal segment, and text
        /// gets 36 by 10 bounds. IDs not matched here, such as the selection and picture tools,
        /// start nothing.
        /// </summary>
        protected virtual void AddDefaultShapeForDep(CyCommandID commandID)
        {

            PointF loc = new PointF(0, 0);
            // The integer Size converts implicitly to SizeF.
            SizeF size = new Size(36, 36);
            RectangleF shapeBounds = new RectangleF(loc, size);
            RectangleF textBounds = new RectangleF(loc, new Size(36, 10));
            if (commandID == m_rectangleToolId)
            {
                ValleRixRectangleShape rectShape = new ValleRixRectangleShape(shapeBounds);
                rectShape.Enabled = true;
                rectShape.Editable = true;
                // Each shape is made enabled and editable before it is handed to the creation
                // tool, which then tracks the forwarded drag moves.
                CyShapeCreationTool.Instance.StartCreation(Canvas, loc, rectShape);
            }

            if (commandID == m_ellipseToolId)
            {
                ValleRixEllipseShape ellipseShape = new ValleRixEllipseShape(shapeBounds);
                ellipseShape.Enabled = true;
                ellipseShape.Editable = true;
                CyShapeCreationTool.Instance.StartCreation(Canvas, loc, ellipseShape);
            }

            if (commandID == m_arcToolId)
            {
                ValleRixArcShape arcShape = new ValleRixArcShape(shapeBounds, 270, 90);
                arcShape.Enabled = true;
                arcShape.Editable = true;
                CyShapeCreationTool.Instance.StartCreation(Canvas, loc, arcShape);
            }



            if (commandID == m_lineToolId)
            {
                // Two points from (0, 0) to (36, 0) give a horizontal line the same width as the
                // other default shapes.
                PointF[] horizontalLine = { loc, new PointF(loc.X + 36, loc.Y) };
                ValleRixPolylineShape lineShape = new ValleRixPolylineShape(horizontalLine);
                lineShape.Enabled = true;
                lineShape.Editable = true;
                CyShapeCreationTool.Instance.StartCreation(Canvas, loc, lineShape);
            }

            if (commandID == m_annotationToolId)
            {
                // Text uses a rectangle shape with the shorter text bounds, but goes through the
                // annotation tool rather than the shape creation tool.
                ValleRixRectangleShape textShape = new ValleRixRectangleShape(textBounds);
                textShape.Enabled = true;
                textShape.Editable = true;
                CyAnnotationTool.Instance.StartCreation(Canvas, loc, textShape);
            }

        }

        /// <summary>
        /// Converts a palette-relative mouse event into canvas client coordinates by going through
        /// screen space, keeping button, click count and wheel delta. For example, with the
        /// palette's client origin at screen (100, 200) and the canvas's at (300, 150), a point (5,
        /// 5) becomes screen (105, 205) and then canvas (-195, 55); negative values just mean the
        /// pointer is left of or above the canvas.
        /// </summary>
        MouseEventArgs TranslateDepToCanvas(MouseEventArgs depArgs)
        {

            MouseEventArgs retValue;
            Point scrPnt = m_designPalette.PointToScreen(depArgs.Location);
            Point canvasPt = Canvas.PointToClient(scrPnt);
            retValue = new MouseEventArgs(depArgs.Button, depArgs.Clicks, canvasPt.X, canvasPt.Y, depArgs.Delta);
            return retValue;
        }


        /// <summary>
        /// Builds a new context menu on each call: fixed edit commands, a Zoom submenu and a Shape
        /// submenu, then optional sections chosen by the shapes under loc and by the number and
        /// types of selected shapes. The derived-editor hook runs next, then validity is refreshed
        /// for the top-level links.
        /// </summary>
        protected virtual CyPopupMenu GetShapePopupMenu(WellaTo framework, CyShape[] selectedShapes, Point loc)
        {

            // get the menu we should use
            CyPopupMenu popupMenu = new CyPopupMenu(framework, new CyUniqueID(typeof(ValleRixPlugin).FullName,
                typeof(ValleRixPlugin).GUID, "Base Shape Popup Menu"));

            BarCommand cut = framework.GetCommand(CyCommandIDs.EditCut);
            BarCommand copy = framework.GetCommand(CyCommandIDs.EditCopy);
            BarCommand paste = framework.GetCommand(CyCommandIDs.EditPaste);
            BarCommand delete = framework.GetCommand(CyCommandIDs.EditDelete);
            BarCommand selectAll = framework.GetCommand(CyCommandIDs.EditSelectAll);

            // The Shape submenu link begins a new group in the menu.
            CyPopupButtonCommand shapeCommand = CyPopupButtonCommand.Obtain(this.Framework, ValleRixSheetEditor.ShapeId, ValleRixResource.Shape);
            BarPopupButtonLink shapeLink = new BarPopupButtonLink(shapeCommand);
            shapeLink.BeginAGroup = true;

            CyButtonCommand toFront = (CyButtonCommand)framework.GetCommand(ValleRixPlugin.BringToFrontId);
            CyButtonCommand toBack = (CyButtonCommand)framework.GetCommand(ValleRixPlugin.SendToBackId);
            CyButtonCommand rotLeft = (CyButtonCommand)framework.GetCommand(ValleRixPlugin.RotateLeftId);
            CyButtonCommand rotRight = (CyButtonCommand)framework.GetCommand(ValleRixPlugin.RotateRightId);
            CyButtonCommand flipVert = (CyButtonCommand)framework.GetCommand(ValleRixPlugin.FlipVerticalId);
            CyButtonCommand flipHorz = (CyButtonCommand)framework.GetCommand(ValleRixPlugin.FlipHorizontalId);
            CyButtonCommand close = (CyButtonCommand)framework.GetCommand(ValleRixPlugin.CreateClosedShapeToolId);
            CyButtonCommand group = (CyButtonCommand)framework.GetCommand(ValleRixPlugin.GroupShapesToolId);
            CyButtonCommand ungroup = (CyButtonCommand)framework.GetCommand(ValleRixPlugin.UngroupShapesToolId);
            CyButtonCommand alignLeft = (CyButtonCommand)framework.GetCommand(ValleRixPlugin.AlignShapesLeftId);
            CyButtonCommand alignCenter = (CyButtonCommand)framework.GetCommand(ValleRixPlugin.AlignShapesCenterId);
            CyButtonCommand alignRight = (CyButtonCommand)framework.GetCommand(ValleRixPlugin.AlignShapesRightId);
            CyButtonCommand alignTop = (CyButtonCommand)framework.GetCommand(ValleRixPlugin.AlignShapesTopId);
            CyButtonCommand alignMiddle = (CyButtonCommand)framework.GetCommand(ValleRixPlugin.AlignShapesMiddleId);
            CyButtonCommand alignBottom = (CyButtonCommand)framework.GetCommand(ValleRixPlugin.AlignShapesBottomId);
            CyButtonCommand format = (CyButtonCommand)framework.GetCommand(ValleRixPlugin.FormatShapeId);

            // Bring to front, send to back, rotate and flip are always offered in the Shape
            // submenu.
            shapeLink.CommandLinks.AddRange(new[] { toFront.CreateCommandLink(), toBack.CreateCommandLink(), 
                rotLeft.CreateCommandLink(true), rotRight.CreateCommandLink(), flipVert.CreateCommandLink(), flipHorz.CreateCommandLink()});

            // Close and group are offered only for two or more selected shapes; ungroup only when
            // exactly one composite shape is selected.
            if (selectedShapes.Length > 1)
            {
                shapeLink.CommandLinks.AddRange(new[] { close.CreateCommandLink(true), group.CreateCommandLink()});
            }
            if (selectedShapes.Length == 1 && selectedShapes[0] is ValleRixCompositeShape)
            {
                shapeLink.CommandLinks.AddRange(new[] { ungroup.CreateCommandLink() });
            }

            CyPopupButtonCommand zoomPopupCommand =
                CyPopupButtonCommand.Obtain(framework, ValleRixDocumentFactory<Tmodel>.ZoomMenuId, ValleRixResource.Zoom);

            zoomPopupCommand.CanCustomizeCreate = false;
            zoomPopupCommand.CanCustomizeKeyboardShortcuts = false;

            // The variable names do not match the commands they hold: zoomIn holds
            // zoom-to-selection, zoomActual zoom-to-page and zoomPage zoom-to-100.
            CyButtonCommand zoomIn = (CyButtonCommand)framework.GetCommand(WellaTo.ViewZoomToSelection);
            CyButtonCommand zoomActual = (CyButtonCommand)framework.GetCommand(WellaTo.ViewZoomToPage);
            CyButtonCommand zoomPage = (CyButtonCommand)framework.GetCommand(WellaTo.ViewZoomTo100);
                
            BarPopupButtonLink zoomMenu = new BarPopupButtonLink(zoomPopupCommand);
            zoomMenu.BeginAGroup = true;

            // The Zoom submenu therefore lists zoom to 100, then zoom to page, then zoom to
            // selection.
            zoomMenu.CommandLinks.AddRange(
                new[]
                            {
                                zoomPage.CreateCommandLink(),
                                zoomActual.CreateCommandLink(),
                                zoomIn.CreateCommandLink(),
                            });
                            
            // These commands are obtained for every menu but are only added when a single instance
            // shape is selected; add holds the tuner-launch command.
            CyButtonCommand openDS = CyButtonCommand.Obtain(framework, 
                                CySchematicEditorFactory.OpenDSId, 
                                ValleRixResource.OpenDS, 2, ValleRixSheetEditor.DataSheetImageId);
            CyButtonCommand openWebpage = CyButtonCommand.Obtain(framework, 
                                CySchematicEditorFactory.OpenComponentWebpageId, 
                                ValleRixResource.OpenCompWebpage);
            CyButtonCommand openPrj = CyButtonCommand.Obtain(framework,
                                CySchematicEditorFactory.FindExamplePrjId,
                                               ValleRixResource.FindExPrj);
            CyButtonCommand properties = CyButtonCommand.Obtain(framework,
                                                  ValleRixSheetEditor.PropertiesId,
                                                  ValleRixResource.Properties);
            properties.CanCustomizeCreate = false;
            properties.CanCustomizeKeyboardShortcuts = false;
            CyButtonCommand add = CyButtonCommand.Obtain(framework,
                                  CySchematicEditorFactory.LaunchTunerId,
                                  ValleRixResource.LaunchTuner);

            // These seven links always open the menu, in this order, before any
            // selection-dependent items.
            popupMenu.CommandLinks.AddRange(new[]
                                                {
                                                    cut.CreateCommandLink(),
                                                    copy.CreateCommandLink(),
                                                    paste.CreateCommandLink(),
                                                    delete.CreateCommandLink(),
                                                    selectAll.CreateCommandLink(),
                                                    zoomMenu,
                                                    shapeLink
                                                });

            // we have got to next up three sections:
            // 1. generic shape commands that are common
            // 2. shape specific commands
            // 3. selection specific commands
            
            // the Generic commands
                
            // hit test at this point to find underlying shapes
            List<CyShape> shapesAtPnt = Canvas.GetItemsAtWorld(Canvas.ClientToWorld(loc));

            CyPopupButtonCommand selectShapePopup = CyPopupButtonCommand.Obtain(this.Framework, ValleRixPlugin.SelectMenuId, "Select");
            selectShapePopup.CanCustomizeCreate = false;
            selectShapePopup.CanCustomizeKeyboardShortcuts = false;
            BarPopupButtonLink selectShapeMenu = new BarPopupButtonLink(selectShapePopup);
            CyButtonCommand selectShapeCmd = CyButtonCommand.Obtain(this.Framework, ValleRixPlugin.SelectShapeId, "Select Shape");
            selectShapeCmd.CanCustomizeCreate = false;
            selectShapeCmd.CanCustomizeKeyboardShortcuts = false;


            // One link is added per hit shape that is enabled, selectable and visible; all share
            // the same select command, with the shape carried in Tag and its friendly name as
            // text.
            foreach (CyShape shape in shapesAtPnt)
            {
                if (shape.Enabled && shape.Selectable && shape.Visible)
                {
                    BarCommandLink cmdLink = selectShapeCmd.CreateCommandLink();
                    cmdLink.Tag = shape;
                    cmdLink.Text = shape.UserFriendlyIdentification;
                    selectShapeMenu.CommandLinks.Add(cmdLink);
                }
            }
            // The Select submenu only appears when there is a real choice. For example, three
            // stacked shapes with one hidden give two links and the submenu is shown; a single
            // candidate gives none.
            if (selectShapeMenu.CommandLinks.Count > 1)
            {
                popupMenu.CommandLinks.Add(selectShapeMenu);
            }

            // Alignment makes sense only for several shapes, so the Align submenu is added only
            // when more than one is selected.
            if (selectedShapes.Length > 1)
            {
                CyPopupButtonCommand sizePopup = CyPopupButtonCommand.Obtain(this.Framework, ValleRixPlugin.AlignMenuId, "Align");
                BarPopupButtonLink alignMenu = new BarPopupButtonLink(sizePopup);
                alignMenu.CommandLinks.Add(alignLeft.CreateCommandLink());
                alignMenu.CommandLinks.Add(alignCenter.CreateCommandLink());
                alignMenu.CommandLinks.Add(alignRight.CreateCommandLink());
                alignMenu.CommandLinks.Add(alignTop.CreateCommandLink(true));
                alignMenu.CommandLinks.Add(alignMiddle.CreateCommandLink());
                alignMenu.CommandLinks.Add(alignBottom.CreateCommandLink());

                popupMenu.CommandLinks.Add(alignMenu);
            }

            if (selectedShapes.Length == 1)
            {
                // the component specific block

                var shape = (IValleRixShape)selectedShapes[0];
                if (shape.CommandLinks != null)
                {
                    // A single selected shape may contribute its own links, which are appended
                    // when its list is not null.
                    popupMenu.CommandLinks.AddRange(shape.CommandLinks);
                }

                var inst = selectedShapes[0] as CyInstShape;

                if (inst != null)
                {
                    var instCommand =
                        framework.GetCommand(CySchematicEditorFactory.ToggleInstEnabledStateId);
                    BarCommandLink instenable = instCommand.CreateCommandLink();
                    // The label offers the opposite of the current state: an instance that should
                    // render disabled gets the enable text, any other the disable text.
                    bool enableState = NorleNo.Common.Db.GarreTec.CyInst.ShouldRenderDisabled(inst.Instance);
                    instenable.Text = enableState ? ValleRixResource.EnableInstMenuText : ValleRixResource.DisableInstMenuText;
                    popupMenu.CommandLinks.Add(instenable);

                    popupMenu.CommandLinks.Add(openDS.CreateCommandLink(true));
                    popupMenu.CommandLinks.Add(openPrj.CreateCommandLink(false));
                    popupMenu.CommandLinks.Add(openWebpage.CreateCommandLink(false));
                    
                    BarCommandLink launchTuner = add.CreateCommandLink(false);

                    // The tuner link starts disabled and is enabled only when the component master
                    // is found and names a non-empty tuner DLL file.
                    launchTuner.Enabled = DefaultableBoolean.False;

                    CyInst compdev = inst.Instance;
                    Tmodel tmodel = Model;
                    // The master is looked up in the project library by the instance's component
                    // name and its host's component selector.
                    CyComponentMaster gdcp = tmodel.Project.Library.GetComponentMaster(compdev.ComponentName, 
                        compdev.Host.ComponentSelector);
                    if (gdcp != null)
                    {
                        string tunerPath = gdcp.GetFileName(CyComponentRepTypeEnums.TUNER_DLL);
                        if (!string.IsNullOrEmpty(tunerPath))
                        {
                            launchTuner.Enabled = DefaultableBoolean.True;
                        }
                    }
                    popupMenu.CommandLinks.Add(launchTuner);
                }
                else if (selectedShapes[0] is CyWireShape || selectedShapes[0] is CySheetConnShape)
                {

                    // Wires and sheet connectors get only Properties.
                    popupMenu.CommandLinks.Add(properties.CreateCommandLink(true));
                }
                else if (selectedShapes[0] is CyTermShape)
                {
                    // Terminals get both Format and Properties.
                    popupMenu.CommandLinks.Add(format.CreateCommandLink(true));
                    popupMenu.CommandLinks.Add(properties.CreateCommandLink(true));
                }
                else if (selectedShapes[0] is IValleRixConfigableShape<ICyUdbShapeEditor>)
                {
                    // do nothing
                }
                else
                {
                    // Any other single shape gets Format; configurable UDB shapes, above, get no
                    // extra item.
                    popupMenu.CommandLinks.Add(format.CreateCommandLink(true));
                }
            }
            else if (selectedShapes.Length > 1)
            {
                // A multi-shape selection gets Format.
                popupMenu.CommandLinks.Add(format.CreateCommandLink(true));
            }
            
            if (selectedShapes.Length > 0)
            {
                // The derived-editor hook runs only with a non-empty selection, after all built-in
                // items and before the validity pass, so top-level links it adds are refreshed
                // too.
                GetShapeEditorSpecifiedPopupMenu(ref popupMenu);
            }

            // Only the top-level links are visited here; links inside the Zoom, Shape, Select and
            // Align submenus are not passed to UpdateCommandValidity by this loop.
            foreach (BarCommandLink link in popupMenu.CommandLinks)
            {
                framework.UpdateCommandValidity(link.CommandCore);
            }

            return popupMenu;
        }

        /// <summary>
        /// Empty by default; derived editors can override it to add items to the menu passed by
        /// reference.
        /// </summary>
        protected virtual void GetSystemReferencePopupMenu(ref CyPopupMenu popupMenu)
        {
        }

        protected virtual void GetEditorSpecifiedPopupMenu(ref CyPopupMenu popupMenu)
        {
        }

        /// <summary>
        /// Empty by default; GetShapePopupMenu calls it when at least one shape is selected, so
        /// overrides can append selection-specific items.
        /// </summary>
        protected virtual void GetShapeEditorSpecifiedPopupMenu(ref CyPopupMenu popupMenu)
        {
        }
    }
}
