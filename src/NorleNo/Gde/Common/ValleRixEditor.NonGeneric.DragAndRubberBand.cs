using System;
using System.Windows.Forms;
using System.Drawing ;
using System.Drawing.Design ;
using System.Collections.Generic ;
using System.Security.Permissions ;
using System.Diagnostics.CodeAnalysis ;
using System.Threading;

using ActiproSoftware.UIStudio ;
using ActiproSoftware.UIStudio.Dock ;
using ActiproSoftware.UIStudio.Bar ;

#region NorleNo Namespaces

using NorleNo.Common.Base ;
using NorleNo.Common.Base.RubberBandRouter ;
using NorleNo.Common.GdeGfxlib ;
using NorleNo.Common.Db.GarreTec ;
using NorleNo.Framework ;

#endregion

namespace NorleNo.Gde.Common
{
	/// <summary>
	/// Editor implementation for the Graphical Design Editor plugin.
	/// Derives from CyDocumentWindow, which is an abstraction of a DockWindow.
	/// </summary>
    public partial class ValleRixEditor : CyDocumentWindow, IDrateZaupporter, ICyPasteHelperController
	{
		#region Canvas Event Support

		/// <summary>
		/// Canvas MouseUpHandler partner.  Shows the context menus on a right click, handles
		/// control-click zooming and finishes the current shape creation, selection, zoom
		/// selection or move operation.
		/// </summary>
		/// <param name="canvas">The NorleNoCanvas instance in which this occurred</param>
		/// <param name="e"> Pertinent events info like cursor location, keys down etc. at mouse up</param>
		protected virtual void OnCanvasMouseUpHandler(NorleNoCanvas canvas, MouseEventArgs e)
		{
			// A right click leaves the current mode for Ready before any menu opens; the shape
			// menu is chosen only when something is selected.
			if (e.Button == MouseButtons.Right)
			{
				InteractionMode = CyInteractionMode.Ready;
				if (canvas.SelectedShapesCount > 0)
				{
					canvas.DisableToolTips();
					CyPopupMenu contextMenu = GetShapePopupMenu(this.Framework, canvas.SelectedShapes, e.Location);
					contextMenu.Show(this, e.Location, true);
					// The Closed handler is attached after Show; the menu is shown non-modally so
					// the handler still receives the close.
					contextMenu.Closed += new EventHandler(menu_Closed);
				}
				else
				{
					canvas.DisableToolTips();
					CyPopupMenu contextMenu = GetEditorPopupMenu(this.Framework);
					contextMenu.Show(this, e.Location, true);
					contextMenu.Closed += new EventHandler(menu_Closed);
				}
			}
			else if (InteractionMode == CyInteractionMode.ZoomSelect ||
			         InteractionMode == CyInteractionMode.Ready ||
			         InteractionMode == CyInteractionMode.Select)
			{
				// Control-click zoom applies only when no selection rectangle was dragged, and
				// never when the click landed on a shape.
				if (m_selectionRect == null)
				{
					// We're way down here so the shape at point code is only run
					// on the mouse-up...kind of sucks
					CyShape shapeAtPoint = canvas.GetItemAt(m_mouseDownLoc);
					// Only the exact modifier combination matches; Control+Alt, for example, falls
					// to the default case.
					switch (Control.ModifierKeys)
					{
						case Keys.Control:
							if (shapeAtPoint == null)
							{
								ZoomInToPoint(e.Location);
							}
							ChangeCursor(Cursors.Default);
							break ;

						case Keys.Shift | Keys.Control:
							if (shapeAtPoint == null)
							{
								ZoomOutToPoint(e.Location);
							}
							ChangeCursor(Cursors.Default);
							break ;

						default:
							ChangeCursor(Cursors.Default);
							break ;
					}
				}
			}

			switch (this.InteractionMode)
			{
				case CyInteractionMode.CreatingLine:
					IValleRixShape ev = CyShapeCreationTool.Instance.EndCreation(canvas);
					if (ev != null)
					{
						AddShapeStopSession(ev);
					}
				break ;
				case CyInteractionMode.CreatingRect:
				case CyInteractionMode.CreatingEllipse:
				case CyInteractionMode.CreatingArc:
					IValleRixShape ev2 = CyShapeCreationTool.Instance.EndCreation(canvas);
					if (ev2 != null)
					{
						AddShapeStopSession(ev2);
					}
				break ;
				case CyInteractionMode.CreatingAnnotation:
					IValleRixShape temp;
					temp = CyAnnotationTool.Instance.EndCreation(this, canvas);

					if (temp != null)
					{
						// We want in-place editing to be the norm, so in normal
						// add mode the new annotation is kept in the session and
						// put straight into edit mode, simulating the actions of F2.
						CyAnnotation ca = temp as CyAnnotation;
						// In normal add mode the annotation stays in the session and goes straight
						// to in-place editing. Other add modes end the session as usual.
						if (DepAddMode == CyAddElementsMode.Normal)
						{
							AddShapeKeepSession(ca);
							PutAnnotationInEditMode(ca);
						}
						else
						{
							AddShapeStopSession(ca);
						}
					}

				break ;

				case CyInteractionMode.Select:
					if (!ActiveSheet.Canvas.IsPanning)
					{
						if (m_selectionRect != null)
						{
							RectangleF selRect = m_selectionRect.Stop(e.Location);
							// Selection-changed events are held while the new selection is set, so
							// listeners see one change rather than one per item.
							canvas.SuspendSelectedShapesChangedEvent();
							canvas.SetSelectedItems(CySelectionTypes.Net, canvas.GetItemsContained(selRect, true, true));
							canvas.ResumeSelectedShapesChangedEvent();
							canvas.ScrollWhenMouseInCanvasMargin = false;

							m_selectionRect = null;
						}
					}
				break ;

				case CyInteractionMode.ZoomSelect:
					if (!ActiveSheet.Canvas.IsPanning)
					{
						if (m_selectionRect != null)
						{
							RectangleF selRect = m_selectionRect.Stop(e.Location);
							canvas.ScrollWhenMouseInCanvasMargin = false;

							canvas.ZoomTo(selRect, m_zoomProxy.MinZoomPercent, m_zoomProxy.MaxZoomPercent);
							// The sheet and the zoom control both take the canvas scale after
							// ZoomTo, because ZoomTo clamps it to the min and max percentages.
							ActiveSheet.ZoomScale = canvas.ZoomScale.ToString();
							m_zoomProxy.SetDisplayedZoom(canvas.ZoomScale);

							m_selectionRect = null;
							if (!ActiveSheet.Canvas.IsPanning)
							{
								ChangeCursor(Cursors.Default);
							}
						}
					}
				break ;

				case CyInteractionMode.Move:
					canvas.ScrollWhenMouseInCanvasMargin = false;
					
				// A move is committed only if shapes actually entered editing and no arrow-key
				// move is under way; a click without dragging commits nothing.
				if (m_arrowKeysDown == Keys.None &&
					canvas.SelectedShapesCount > 0 &&
					canvas.SelectedShapes[0].Editing)
				{
					CommitMoveOnSelectedShapes(canvas) ;
				}
				break ;
				case CyInteractionMode.Ready:
				break ;
				case CyInteractionMode.EditingTextShape:
				break ;
			    case CyInteractionMode.DrawWire:
				    break;
				case CyInteractionMode.AddingTerminal:
				case CyInteractionMode.AddingSheetConn:
				case CyInteractionMode.PasteMove:
				case CyInteractionMode.InsertPicture:
				break;
			}

			// Every mode except wire drawing, Ready and text editing returns to Ready after mouse
			// up; those three stay active across clicks.
			if (InteractionMode != CyInteractionMode.DrawWire &&
			    InteractionMode != CyInteractionMode.Ready &&
			    InteractionMode != CyInteractionMode.EditingTextShape)
			{
				ResetInteractionModeToReady(true);
			}
		}

	    private int m_moveEventCount = 0;

        private PointF m_moveTotalDelta = new PointF(0.0f, 0.0f);

		/// <summary>
		/// Canvas MouseDraggingHandler partner.  Unlike OnCanvasMouseMoveHandler, this method
		/// only acts while the left mouse button is held down.
		/// </summary>
		/// <param name="canvas">The NorleNoCanvas instance in which this occurred</param>
		/// <param name="e">Pertinent events info like cursor location, keys down etc. at mouse down</param>
		protected virtual void OnCanvasMouseDraggingHandler(NorleNoCanvas canvas, MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Left)
			{
				switch (this.InteractionMode)
				{
					case CyInteractionMode.CreatingAnnotation:
						PointF newLoc, newScale;

						this.GetShapeScaleUpdate(e.Location, CyAnnotationTool.Instance.OverallScale, out newLoc, out newScale);
						CyAnnotationTool.Instance.Update(newLoc, newScale);
					break ;

					case CyInteractionMode.CreatingLine:
						GetShapeScaleUpdate(e.Location, CyShapeCreationTool.Instance.OverallScale, out newLoc, out newScale);
						CyShapeCreationTool.Instance.Update(newLoc, newScale);
					break ;

					case CyInteractionMode.CreatingRect:
					case CyInteractionMode.CreatingEllipse:
					case CyInteractionMode.CreatingArc:
					{
						GetShapeScaleUpdate(e.Location, CyShapeCreationTool.Instance.OverallScale, out newLoc, out newScale);
						// Rectangle, ellipse and arc scales are reduced by one unit in each axis,
						// unlike lines, so the dragged outline ends on the cursor point, not one
						// unit past it.
						newScale.X -= 1.0f;
						newScale.Y -= 1.0f;

						CyShapeCreationTool.Instance.Update(newLoc, newScale);
					}
					break ;

					case CyInteractionMode.Select:
					case CyInteractionMode.ZoomSelect:
					// The IsPanning test here allows users to change mode to select/zoomselect
					// without the activity of control-dragging an area taking into account.
					if (!ActiveSheet.Canvas.IsPanning)
					{
						if (m_selectionRect == null)
						{
							canvas.ScrollWhenMouseInCanvasMargin = true;
							m_selectionRect = new CySelectionRectangle(canvas);
							// The rectangle starts at the last recorded mouse location, not this
							// event's location, so its corner is where the drag began.
							m_selectionRect.Start(this.m_mouseLocation);
						}
						else
						{
							m_selectionRect.Update(e.Location);
						}
					}
					
					break ;
					
					case CyInteractionMode.Move:
						{
							m_moveEventCount++;
							canvas.ScrollWhenMouseInCanvasMargin = true;

							CyLogMgr logger = CyApp.GetCurrentApp().LogMgr;
							logger.Starting(CyLogAction.SchematicMove);

                            // The various things the code does in terms of watching mouse moves don't
                            // work in lieu of running code before the EditStart, thus the hack here.
                            Point oldPoint;
                            // The first drag event of a move is detected by the first selected
                            // shape not yet editing. Only then is EditStart called on all selected
                            // shapes, the total delta reset and the handles' start location saved
                            // in Tag, so later events can offset from that origin.
                            if (! canvas.SelectedShapes[0].Editing)
                            {
                                foreach (CyShape temp in canvas.SelectedShapes)
                                {
                                    temp.EditStart(false);
                                }
                                logger.Latching(CyLogAction.SchematicMove, "EditStartAll");

                                // The router is used when exactly one of the default setting and
                                // the toggle key is on; the key inverts the default.
                                if ( m_rbrUseRbrByDefault ^ m_rbrToggleKeyPressed )
                                {
                                    RbrEngage();
                                    if ( m_rbrManager != null )
									{
										m_rbrManager.AdjustIdleTime(RoutingManager.MoveType.MOUSE_MOVE);
									}
                                }
                                m_moveTotalDelta = new PointF( 0.0f, 0.0f ) ;
                                // On the first event the old point is the mouse-down location
                                // rather than the last mouse location, so the distance dragged
                                // before this event is not lost.
                                oldPoint = System.Drawing.Point.Round(canvas.ClientToWorld(m_mouseDownLoc));
                                // Tag keeps the handles' location at move start; MoveTo below adds
                                // the snapped total to it, so the handles track the shapes without
                                // drift.
                                m_globalHandles.Tag = m_globalHandles.Location;
                            }
                            else
                            {
                                oldPoint = System.Drawing.Point.Round(canvas.ClientToWorld(m_mouseLocation));
                            }

                            Point newPoint = System.Drawing.Point.Round(canvas.ClientToWorld(e.Location));
							// Delta is measured in rounded world units between the previous and
							// current cursor positions, so per-event rounding error never
							// accumulates into the running total.
							PointF delta = new PointF((float)(newPoint.X - oldPoint.X), (float)(newPoint.Y - oldPoint.Y));

						    // Shapes move only when the grid-snapped total changes. Comparing the
						    // snapped totals before and after this event avoids re-moving shapes
						    // on sub-grid mouse jitter while the raw total keeps collecting the
						    // small steps.
						    PointF oldMoveTotalDelta = AdjustForGrid(m_moveTotalDelta);
                            m_moveTotalDelta.X += delta.X;
                            m_moveTotalDelta.Y += delta.Y;
                            PointF newMoveTotalDelta = AdjustForGrid(m_moveTotalDelta);
                            
                            logger.Latching(CyLogAction.SchematicMove, "TotalDelta=" + newMoveTotalDelta);

                            if (oldMoveTotalDelta != newMoveTotalDelta)
                            {
                                foreach (CyShape temp in canvas.SelectedShapes)
                                {
                                    // EditMoveTo takes the total offset from the edit start, not
                                    // an increment, so every event repositions shapes relative to
                                    // where EditStart left them.
                                    temp.EditMoveTo(newMoveTotalDelta.X, newMoveTotalDelta.Y);
                                }
                                logger.Latching(CyLogAction.SchematicMove, "Shapes_EditMoveTo");
                                if (m_globalHandles.Tag != null)
                                {
                                    m_globalHandles.MoveTo(new PointF(newMoveTotalDelta.X + ((PointF)m_globalHandles.Tag).X,
                                        newMoveTotalDelta.Y + ((PointF)m_globalHandles.Tag).Y));
                                }
						        // The raw, unsnapped delta is passed, so the router preview is
						        // refreshed only when the snapped position actually changed.
						        RbrUpdateCanvas( canvas, delta ) ;
                                logger.Latching(CyLogAction.SchematicMove, "Handles_MoveTo");
                            }

							logger.Finished(CyLogAction.SchematicMove);
						}
					break ;
				}
			}
		}
		
		private void RbrUpdateCanvas( NorleNoCanvas canvas, PointF delta )
		{
			if ( m_rbrEngaged )
			{
				if ( ( delta.X != 0.0f ) || ( delta.Y != 0.0f ) )
				{
					// NeverMind is set before the preview is redrawn, and the consumed flag is
					// cleared, so a route finishing for the old positions is not applied to the
					// new ones.
					m_rbrManager.NeverMind = true;
					m_rbrLatestMoveDataConsumed = false;
					canvas.SuspendRendering();
					RbrRemoveRatsNest();
					RbrRemoveManhattanPreview();
					RbrDrawRatsNest( canvas );
					canvas.ResumeRendering();
					if ( m_rbrIdleTimeout != null )
					{
						// Each real move restarts the one-shot idle timer; routing is requested
						// only after the mouse rests for IdleTimeBeforeRoute.
						m_rbrIdleTimeout.Change(m_rbrManager.IdleTimeBeforeRoute, Timeout.Infinite);
					}
					// A move clears any earlier cannot-drop state and restores the cursor and
					// status bar until a new route reports failure.
					if (m_rbrCannotDrop)
					{
						m_rbrCannotDrop = false;
						RbrUpdateErrorCondition();
					}
				}
			}
		}
		
				/// <summary>
		/// Called if the routing is engaged and new items were selected (as opposed to the move just 
		/// giving you new rats or new routes on the mock up of the routes.
		/// </summary>
		private void RbrDrawRatsNest( NorleNoCanvas canvas )
		{
			CyRbrWirePreviewShape wire;

            foreach (CyRbrAnchorPointPair pair in m_rbrConnections)
            {
            	wire = new CyRbrWirePreviewShape(new PointF[] { pair.StartEnd.Key.ToPointF(), pair.StartEnd.Value.ToPointF() },m_rbrPreviewRatsNestColor);
            	wire.EditStart( true );
           		// Preview wires are added in layer 2 and put in edit mode so they are drawn as
           		// transient previews.
           		canvas.Add( 2, wire ); 
				m_rbrRatsNestPreview.Add( wire ) ;
            }
		}

		private void RbrRemoveManhattanPreview()
		{
            foreach( CyShape line in m_rbrManhattanPreview )
            {
            	if ( line.IsOnCanvas )
            	{
            		// Manhattan previews are cancelled before removal; rats-nest previews are only
            		// removed. Both lists are cleared even if the sheet is gone.
            		line.EditCancel();
 					if ( ActiveSheet != null )
					{
						ActiveSheet.Canvas.Remove( line ) ;
					}
            	}
            }
			m_rbrManhattanPreview.Clear();
		}
   		
		private void RbrRemoveRatsNest()
		{
			foreach( CyShape wire in m_rbrRatsNestPreview )
            {
            	if ( wire.IsOnCanvas )
            	{
					if ( ActiveSheet != null )
					{
	            		ActiveSheet.Canvas.Remove( wire );
					}
				}
            }
			m_rbrRatsNestPreview.Clear();
		}

		private void RbrStartNewRoutingSession( NorleNoCanvas canvas )
		{
			// Any previous router is removed first so only one router thread is fed at a time.
			RbrRemoveManager();  // Remove the previous router, if any.
			RbrGetInitialData( canvas );  // Grab the new source/dest, obstacles, version and context info.
			RbrRouterCallback rbrCallback = new RbrRouterCallback(RbrRouterCompleted);
			m_rbrManager = new RoutingManager( rbrCallback );
			m_rbrThread = new Thread( new ThreadStart( m_rbrManager.ThreadLoop ) ) ;
			m_rbrThread.Start() ;
		}

		/// <summary>
		/// We want all of the data about the current selection, instance obstacles, wire obstacles,
		/// wires on the canvas (banding points).  Also grab the complete list of all shapes because
		/// we need it later to preform wire recovery during the move.
		/// </summary>
		private void RbrGetInitialData( NorleNoCanvas canvas )
		{
			m_rbrConnections.Clear();
			m_rbrWiresToDrop.Clear();
			m_selectedShapes.Clear();
			
			CyRbrSchematicParser.CaptureSelection( canvas, m_selectedShapes );
			// Selection capture comes first; banding points and obstacles are derived from the
			// touched-up selection, and vertices are elaborated last.
			CyRbrSchematicParser.TouchUpSelection( canvas);
			CyRbrSchematicParser.FindBandingPoints( canvas, m_rbrConnections, m_rbrWiresToDrop );

			m_rbrInstObstacles.Clear();
			m_rbrWireObstacles.Clear();
			m_rbrObstacleTable.Clear();
			CyDictionary< CyShape, CyVertex > bandingPoints = new CyDictionary< CyShape, CyVertex >();
			CyRbrSchematicParser.GetObstacleShapes( canvas, m_rbrInstObstacles, m_rbrWireObstacles, m_rbrWiresToDrop, m_rbrObstacleTable, bandingPoints );
			CyRbrSchematicParser.ElaborateStartEndVertices( m_rbrConnections, m_rbrObstacleTable, bandingPoints );
		}

		private void RbrDropWires(List< CyWireShape > wiresToDrop)
		{
			// Every dropped wire is recorded on the undo stack so the removal can be undone.

			ValleRixUndoHelper undoHelper = new ValleRixUndoHelper(this, this.ActiveSheet);
			foreach (CyWireShape ws in wiresToDrop)
			{
				if (ws != null && ws.Schematic != null)
				{
					CyCarton carton = ws.Tag as CyCarton;
					ICyUndoObj wireToDeleteAsUndoObj = carton.UndoObj;
					if (ws.IsDeleteTreatedAsModify)
					{   
						// The UndoStack.PushModify() needs to be called before the DoDeleteAsModify() call because
						//    the DoDeleteAsModify() recreates the CyWire which recreates the Carton's CyUndoObj.   The 
						//    PushModify() call is then saving the correct version..after the CyWire is recreated.
						UndoStack.PushModify(wireToDeleteAsUndoObj, undoHelper);
						ws.DoDeleteAsModify();
					}
					else
					{
						// The modified flag is captured before the removal so undo can restore the
						// document's earlier modified state.
						UndoStack.Push(CyUndoAction.Remove, wireToDeleteAsUndoObj, Model.IsModified, undoHelper);
						wireToDeleteAsUndoObj.RemoveFromHost(Model);
					}
				}
			}
		}
		
		private void RbrNoteNewRouteNeeded( object obj )
		{
			try
			{
				// NeverMind is set while waiting for the router to go idle, then cleared so the
				// next request is honoured. The wait is bounded by MaxExpectedRoutingtime so a
				// router that never signals cannot hang the UI thread.
				m_rbrManager.NeverMind = true;
				// see below for an explanation of the timeout.
				m_rbrManager.RouterBusy.WaitOne(m_rbrManager.MaxExpectedRoutingtime, false);
				m_rbrManager.NeverMind = false;
				// obj must be a boxed bool; any other type throws and is swallowed by the catch
				// below.
				m_rbrWeNeedToRoute = (bool)obj;
			}
			catch ( NullReferenceException )
			{
				// A move started right after a schematic with existing wires is loaded can race with
				// the router start-up, or this method may be called when there is no manager.
				// Either way the exception is safe to ignore; thus the timeout on the wait, above.
			}
			catch
			{
			}
		}
				/// <summary>
		/// This gets called when the router thread is ready to have new data.  It's called from the main thread
		/// when the user is in a move operation and the MouseMove event causes new data to be calculated.
		/// m_rbrMoveEventCount indicates how many attempts to move even happened.  If we don't touch the mutex
		/// it just means that we're dragging so fast that we're generating new data all the time.  If we have
		/// stopped dragging it means we should give the thread something to chew on.
		/// </summary>
		protected void RbrNudgeTheRouterThread()
		{
			// One lookup table is shared by all three conversions so obstacles and connection
			// endpoints are numbered consistently.
			CyDictionary< uint, int > rbrLookupTable = new CyDictionary< uint, int >();
			IEnumerable< CyRectangularObstacle > rects = CyRbrSchematicParser.InstanceObstacleCoordinates( m_rbrInstObstacles, rbrLookupTable );
			IEnumerable< CyLineObstacle > lines = CyRbrSchematicParser.WireObstacleCoordinates( m_rbrWireObstacles, rbrLookupTable );
			IEnumerable< KeyValuePair< CyVertex, CyVertex > > conns = CyRbrSchematicParser.DeriveStartEnd( m_rbrConnections, rbrLookupTable );
			try
			{
				m_rbrManager.Data.SetMoveData( conns, lines, rects );
				// The consumed flag marks that the router now holds the latest move data;
				// RbrRouterCompleted applies a result only while it is set.
				m_rbrLatestMoveDataConsumed = true;
				// RouterBusy is reset before CalculateRoute is signalled, so a waiter in
				// RbrNoteNewRouteNeeded blocks until this route completes.
				m_rbrManager.RouterBusy.Reset();
				m_rbrManager.CalculateRoute.Set();
			}
			catch ( NullReferenceException ) 
			{
				// Race condition, router might not be spun up on a fast move event before canvas is loaded.
			}
		}

		private void RbrDisengage()
		{
			m_rbrEngaged = false;
 			if ( m_rbrIdleTimeout != null )
			{
				m_rbrIdleTimeout.Dispose();
				m_rbrIdleTimeout = null;
			}
			RbrRemoveManhattanPreview();
			RbrRemoveRatsNest();
			foreach ( CyWireShape wireShape in m_rbrWiresToDrop )
			{
				// Wires hidden for the move are shown again when routing is turned off.
				wireShape.Visible = true;
			}
			m_rbrCannotDrop = false;
			RbrUpdateErrorCondition();
		}

		private void RbrEngage()
		{
			m_rbrEngaged = true;
 			if ( m_rbrManager == null )
			{
				this.RbrStartNewRoutingSession(ActiveSheet.Canvas);
			}
			foreach ( CyWireShape wireShape in m_rbrWiresToDrop )
			{
				wireShape.Visible = false;
			}
			RbrDrawRatsNest( ActiveSheet.Canvas );
		}

		private void RbrRouterCompleted(CyRbrRoute route)
		{
			m_rbrRoutingResults = route.Route;
			// Final results only store the route; they never change the preview or the error
			// state.
			if (route.Final)
			{
				return;
			}

			// A result is ignored for preview and errors when newer move data has arrived since it
			// was requested.
			if (this.m_rbrLatestMoveDataConsumed)
			{
				if (m_rbrManager.LatestRouteSucceeded)
				{
					m_rbrMockUpManhattanRoute = true;
				}
				else
				{
					m_rbrCannotDrop = true;
					m_rbrErrorString = route.ErrorMessage;
				}
			}
		}

		protected void RbrUpdateErrorCondition()
		{
			if (m_rbrCannotDrop)
			{
				if (Cursor.Current != Cursors.No)
				{
					// The cursor is saved only when it is not already the No cursor, so repeated
					// errors never overwrite the saved cursor with No.
					m_rbrSavedCursor = Cursor.Current;
                    ChangeCursor(Cursors.No) ; 
					this.StatusBarMessage = new CyStatusBarMessageSection(this.Framework, m_rbrErrorString);
				}
			}
			else
			{
				if (Cursor.Current == Cursors.No)
				{
					ChangeCursor(m_rbrSavedCursor);
				}
				if (this.StatusBarMessage != null)
				{
					this.StatusBarMessage.Dispose();
					this.StatusBarMessage = null;
				}
			}
		}

		protected void RbrMockUpManhattanRoute()
		{
			ActiveSheet.Canvas.SuspendRendering() ;

			RbrRemoveRatsNest();
			CyRbrWirePreviewShape wire;
			foreach (List< CyEdge > route in m_rbrRoutingResults)
			{
				foreach (CyEdge edge in route)
				{
					wire = new CyRbrWirePreviewShape(new List< PointF >{ edge.From().ToPointF(), edge.To().ToPointF() },m_rbrPreviewManhattanColor);
					wire.EditStart(true);
					ActiveSheet.Canvas.Add(2, wire);
					m_rbrManhattanPreview.Add(wire);
				}
			}
			ActiveSheet.Canvas.ResumeRendering() ;
		}
		
		private bool RbrRenderFinalResults()
		{
			bool ret = true;
			// The routes are matched to connections by index, so a count mismatch means no wires
			// are added and false is returned.
			if ( m_rbrRoutingResults.Count != m_rbrConnections.Count )
			{
				ret = false;
			}
			else
			{
				for (int i = 0; i < m_rbrRoutingResults.Count; i++ )
				{
					List< CyEdge > route = m_rbrRoutingResults[i];
					string wireName = m_rbrConnections[i].WireName;
					foreach ( CyEdge edge in route )
                    {
						PointF start = new PointF( (float)edge.From().X, (float)edge.From().Y );
						PointF end = new PointF( (float)edge.To().X, (float)edge.To().Y );
                        CyWire wire = RbrAddWireToModel( start, end, wireName, CyTermType.Reg8Bit );
                        CyCarton carton = wire.WireShape.Tag as CyCarton;
                        ICyUndoObj wireAsUndoObj = carton.UndoObj;
						// Each wire segment is pushed separately on the undo stack, so every
						// segment is its own undo entry.
						UndoStack.Push(CyUndoAction.Add, wireAsUndoObj, this.Model.IsModified, new ValleRixUndoHelper(this, this.ActiveSheet));
                    }
				}
			}
			return ret;
		}

		// Here is the first place where we are treating terminal type like something other then register.  If we change the wire type in the
		// database we will have to amend this function.
        private CyWire RbrAddWireToModel( PointF start, PointF end, string wireName, CyTermType type )
        {
			CyWireShape ws = RbrCreateWireShape( start, end, wireName, type );
			CyWire wire = new CyWire(ws, null);
 			// InsertWire's return value is used rather than the wire passed in, because the model
 			// may give back a different instance.
 			CyWire newWire = (Model as NorleNo.Common.Db.GarreTec.CySchematic).InsertWire(wire);
			ActiveSheet.Canvas.SetSelectedItems(CySelectionTypes.WireAnnotation,ws);
			return newWire;
        }

		private CyWireShape RbrCreateWireShape( PointF start, PointF end, string wireName, CyTermType type )
		{
			// The label starts invisible; its fashion consultant is set to the wire shape and
			// preferences are reapplied so its styling follows the wire.
			CyAttachedAnnotation att = new CyAttachedAnnotation( wireName, start, (float)1.0, FontFamily.GenericSansSerif, FontStyle.Regular, new StringFormat() );
			att.UpdateFromPreferences();
			att.StringFormat.Alignment = StringAlignment.Near;
			att.JamEditText( wireName );
			Model.Evaluate( att );
			att.Editable = true;
			att.Visible = false;

			CyWireShape ws = new CyWireShape( start, end, att );
			ws.Type = type ;

			Pen pen = ValleRixPlugin.GetAppPlugin().GetCurrentPen() ;
			Brush brush = ValleRixPlugin.GetAppPlugin().GetCurrentBrush() ;

			SetupShape(ws, pen, brush, true);
			att.FashionConsultant = ws as ICyTextFashionConsultant;
			att.UpdateFromPreferences();

			return ws;
		}

		/// <summary>
		/// Canvas MouseMoveHandler partner.  Moves the pending paste preview with the cursor and,
		/// while a shape is being dragged out, updates the location of the creation tool.
		/// </summary>
		/// <param name="canvas">The NorleNoCanvas instance in which this occurred</param>
		/// <param name="e">Pertinent events info like cursor location, keys down etc. at mouse move</param>
		protected virtual void OnCanvasMouseMoveHandler(NorleNoCanvas canvas, MouseEventArgs e)
		{
			// While a paste is pending, the mouse move only drags the paste preview, and no
			// creation-tool update runs.
			if (m_pendingPaste.Count > 0)
			{
				CyLogMgr logger = CyApp.GetCurrentApp().LogMgr;

				logger.Starting(CyLogAction.SchematicPaste);

				Point newPoint = System.Drawing.Point.Round(canvas.ClientToWorld(e.Location));

				// Offset is from the paste centroid, snapped to the grid, and applied as a total
				// offset, so the preview follows the cursor without accumulating error.
				PointF previewPasteMouseMoveDelta = new PointF(newPoint.X - m_pasteCentroid.X,
				                                               newPoint.Y - m_pasteCentroid.Y);

				PointF totalPasteMouseMoveDelta = AdjustForGrid(previewPasteMouseMoveDelta);
				logger.Latching(CyLogAction.SchematicPaste, "TotalDelta=" + totalPasteMouseMoveDelta);

				foreach (CyShape temp in m_pendingPasteShapes)
				{
					temp.EditMoveTo(totalPasteMouseMoveDelta.X, totalPasteMouseMoveDelta.Y);
				}

				logger.Finished(CyLogAction.SchematicPaste);					
				return;
			}

			if (m_depState == CyDEPState.Dragging)
			{
				switch (this.InteractionMode)
				{
					case CyInteractionMode.CreatingAttachedAnnotation:
					break ;

				    case CyInteractionMode.DrawWire:
						break ;

				    case CyInteractionMode.CreatingRect:
				    case CyInteractionMode.CreatingEllipse:
				    case CyInteractionMode.CreatingLine:
				    case CyInteractionMode.CreatingArc:
						CyShapeCreationTool.Instance.UpdateLocation(canvas.ClientToWorld(e.Location));
					break ;

					case CyInteractionMode.CreatingAnnotation:
						CyAnnotationTool.Instance.UpdateLocation(canvas.ClientToWorld(e.Location));
					break ;
				}
			}
		}
		#endregion
        
    }
}
