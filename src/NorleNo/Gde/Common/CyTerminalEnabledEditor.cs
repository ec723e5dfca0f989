/*
 * Abstract editor base that adds an interactive "adding terminal" mode on top of the regular sheet
 * editor. A keyboard shortcut or toolbar link picks a terminal kind, stored in m_addingTermInfo,
 * switches InteractionMode to AddingTerminal and creates a floating shape in m_addingTermShape at
 * the mouse. Mouse moves and scrolling keep that shape under the cursor, snapped to the grid. A
 * left click commits it as a terminal inside an undo session, and cancelling removes it.
 * Subclasses supply the concrete terminal and shape through GetTerminal and GetTermShape.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using ActiproSoftware.UIStudio.Bar;
using NorleNo.Common.Base;
using NorleNo.Common.Db.GarreTec;
using NorleNo.Common.Db.GarreTec.Properties;
using NorleNo.Framework;
using NorleNo.Common.GdeGfxlib;

namespace NorleNo.Gde.Common
{
	public abstract class CyTerminalEnabledEditor<Tdoc, Tmodel> : ValleRixEditor<Tdoc, Tmodel>, ICyCommandTarget
		where Tdoc : ValleRixDocument<Tmodel>
		where Tmodel : CySsModel
	{
		/// <summary>
		/// Pending shape that follows the mouse in AddingTerminal mode; null when nothing is being
		/// placed, and reset to null on both commit and cancel.
		/// </summary>
		private CyTermShape m_addingTermShape;
		/// <summary>
		/// Direction and type from the last shortcut or link; it is reused to chain further adds
		/// and to find the matching toolbar command.
		/// </summary>
		private CyTerminalInfo m_addingTermInfo;
		/// <summary>
		/// The five command IDs are compared against incoming commands and map one-to-one onto
		/// terminal kinds in GetTerminalInfoFromCmd.
		/// </summary>
		protected CyCommandID m_addDigitalInputTermId;
		protected CyCommandID m_addDigitalOutputTermId;
		protected CyCommandID m_addDigitalInOutTermId;
		protected CyCommandID m_addAnalogInOutTermId;
		protected CyCommandID m_addAnnotationInOutTermId;
		/// <summary>
		/// AutoScrollPosition seen by the previous paint; a difference means the canvas scrolled
		/// under a still mouse.
		/// </summary>
		protected Point m_scrollLocation;
		#region abstract functions
		/// <summary>
		/// Builds the model terminal for a committed shape; termName is the annotation's display
		/// text at commit time.
		/// </summary>
		protected abstract CyTerminal GetTerminal(CyTerminalInfo info, string termName);
		/// <summary>
		/// Called here only with x = 0, y = 0 and putTermNameNearTerminal = false; the shape is
		/// positioned later through EditMoveTo.
		/// </summary>
		protected abstract CyTermShape GetTermShape(CyTerminalInfo info, CyAttachedAnnotation ann, float x, float y,
			bool putTermNameNearTerminal);
		#endregion
		protected CyTerminalEnabledEditor(WellaTo framework, CySheet sheet, Tdoc parent,
						bool showAxis, string helpTopic)
			: base(framework, sheet, parent, showAxis, helpTopic)
		{ }
		/// <summary>
		/// Starts a new pending shape from the stored terminal info; also called after a commit to
		/// chain adds when not in Normal add mode.
		/// </summary>
		private void AddTerminalClicked()
		{
			SetUpTermShape(m_addingTermInfo);
		}
		private void SetUpTermShape(CyTerminalInfo info)
		{
			// Rendering is suspended so the add and the first move show as one redraw instead of a
			// flash at the origin.
			Canvas.SuspendRendering();
			m_addingTermShape = CreateTermShape(info, Model.GetAvailableTerminalName());
			Canvas.Add(Canvas.ForegroundLayer, m_addingTermShape);
			// The shape enters edit mode before any EditMoveTo; the paint handler moves the shape
			// only while Editing is true.
			m_addingTermShape.EditStart(true);
			// add the terminal shape to the mouse pointer location
			Point pt =
				Point.Round(Canvas.ClientToWorld(Canvas.PointToClient(Control.MousePosition)));
			m_addingTermShape.EditMoveTo(pt.X, pt.Y);
			Canvas.ResumeRendering();
		}
		protected override void CancelCurrentOperation()
		{
			// The status message created in SetCommandIconAndCursor is disposed whatever the mode.
			if (StatusBarMessage != null)
			{
				StatusBarMessage.Dispose();
				StatusBarMessage = null;
			}
			switch (InteractionMode)
			{
				case CyInteractionMode.AddingTerminal:
					Canvas.ScrollWhenMouseInCanvasMargin = false;
					// The shape is removed only if still on the canvas, but the field is cleared
					// in every case so no stale shape survives.
					if (m_addingTermShape != null && m_addingTermShape.IsOnCanvas)
					{
						m_addingTermShape.EditCancel();
						Canvas.Remove(m_addingTermShape);
					}
					m_addingTermShape = null;
					break;
				default:
					base.CancelCurrentOperation();
					break;
			}
		}
		/// <summary>
		/// In AddingTerminal mode the toolbar button for the current kind is raised only when
		/// unchecked, so it ends up checked without being toggled off.
		/// </summary>
		protected override void SetCommandIconAndCursor()
		{
			BarCommand command;
			switch (InteractionMode)
			{
				case CyInteractionMode.AddingTerminal:
					CreateStatusMsg(ValleRixResource.CreatingTerminalStatusMsg);
					command = Framework.GetCommand(GetCmdFromTerminalInfo(m_addingTermInfo));
					if (!((BarButtonCommand)command).Checked)
					{
						Framework.RaiseCommand(command);
					}
					ChangeCursor(Cursors.Default);
					break;
				default:
					base.SetCommandIconAndCursor();
					break;
			}
		}
		/// <summary>
		/// Only a left click commits; other buttons fall through to the base handler even in adding
		/// mode.
		/// </summary>
		protected override void OnCanvasMouseDownHandler(CyCanvas canvas, MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Left)
			{
				switch (InteractionMode)
				{
					case CyInteractionMode.AddingTerminal:
						// Margin auto-scroll is disabled on click; the next mouse move re-enables
						// it while a shape is pending.
						Canvas.ScrollWhenMouseInCanvasMargin = false;
						if (m_addingTermShape != null)
						{
							AddTerminal(m_addingTermInfo);
						}
						break;
					default:
						base.OnCanvasMouseDownHandler(canvas, e);
						break;
				}
			}
			else
			{
				base.OnCanvasMouseDownHandler(canvas, e);
			}
		}
		protected override void OnCanvasMouseMoveHandler(NorleNoCanvas canvas, MouseEventArgs e)
		{
			if (InteractionMode == CyInteractionMode.AddingTerminal && m_addingTermShape != null)
			{
				Canvas.ScrollWhenMouseInCanvasMargin = true;
				PointF pt = m_addingTermShape.Canvas.ClientToWorld(e.Location);
				// Grid snapping keeps the floating terminal on the same positions the committed
				// terminal will have.
				pt = ValleRixSheetEditor.ForceAdjustForGrid(pt);
				m_addingTermShape.EditMoveTo(pt.X, pt.Y);
			}
			else
			{
				base.OnCanvasMouseMoveHandler(canvas, e);
			}
		}
		/// <summary>
		/// In adding mode double-clicks are swallowed so the base editor does not act on them.
		/// </summary>
		protected override void OnCanvasMouseDoubleClickHandler(CyCanvas canvas, MouseEventArgs e)
		{
			switch (InteractionMode)
			{
				case CyInteractionMode.AddingTerminal:
					break;
				default:
					base.OnCanvasMouseDoubleClickHandler(canvas, e);
					break;
			}
		}
		/// <summary>
		/// In adding mode drags are swallowed as well, so no selection or move starts while a
		/// terminal is being placed.
		/// </summary>
		protected override void OnCanvasMouseDraggingHandler(NorleNoCanvas canvas, MouseEventArgs e)
		{
			switch (InteractionMode)
			{
				case CyInteractionMode.AddingTerminal:
					break;
				default:
					base.OnCanvasMouseDraggingHandler(canvas, e);
					break;
			}
		}
		/// <summary>
		/// In adding mode base painting is skipped; the shape is only re-moved when the scroll
		/// position changed, e.g. from (0,0) to (0,-40) after a margin scroll.
		/// </summary>
		protected override void OnCanvasPaintHandler(CyCanvas canvas, PaintEventArgs e)
		{
			Point location = canvas.AutoScrollPosition;
			switch (InteractionMode)
			{
				case CyInteractionMode.AddingTerminal:
					if (location != m_scrollLocation)
					{
						Point clientMouse = canvas.PointToClient(Control.MousePosition);
						PointF worldPoint = canvas.ClientToWorld(clientMouse);
						worldPoint = ValleRixSheetEditor.ForceAdjustForGrid(worldPoint);
						if (m_addingTermShape != null && m_addingTermShape.Editing)
						{
							m_addingTermShape.EditMoveTo(worldPoint.X, worldPoint.Y);
						}
					}
					break;
				default:
					base.OnCanvasPaintHandler(canvas, e);
					break;
			}
			// Updated on every paint so the comparison always uses the previous frame.
			m_scrollLocation = location;
		}
		/// <summary>
		/// The annotation is set up and evaluated before the shape exists; FashionConsultant is
		/// linked afterwards, then preferences are applied with the shape in place.
		/// </summary>
		private CyTermShape CreateTermShape(CyTerminalInfo info, string termName)
		{
			CyStyle style;
			CyAttachedAnnotation ann = CyTermShape.CreateAnnotation(termName, out style);
			SetupShape(ann, style.Outline, style.Fill, true);
			ann.Evaluate(Model);
			CyTermShape termShape = GetTermShape(info, ann, 0, 0, false);
			termShape.SetupStyles();
			ValleRixSheetEditor.SetupShapeOther(termShape);
			ann.FashionConsultant = termShape;
			ann.UpdateFromPreferences();
			return termShape;
		}
		private void AddTerminal(CyTerminalInfo info)
		{
			// Commit, removal and undo push run in one undo session; it is stopped at the end only
			// if still open.
			ValleRixSessionScope.StartSession(Parent.UndoStack, UndoHelper);
			m_addingTermShape.EditCommit();
			Canvas.Remove(m_addingTermShape);
			Canvas.ClearSelectedItems();
			m_addingTermShape.ClearZorder();
			// The terminal name comes from the annotation text, which may differ from the name
			// passed in at creation.
			CyTerminal terminal = GetTerminal(info, m_addingTermShape.Peon.DisplayText);
			terminal.TermShape = m_addingTermShape;
			// Model.IsModified is recorded before the push so undo can restore the earlier
			// modified flag.
			Parent.UndoStack.Push(CyUndoAction.AddTerminal, terminal, Model.IsModified, UndoHelper);
			// Cleared before chaining so AddTerminalClicked creates a fresh shape.
			m_addingTermShape = null;
			// Normal mode ends with an optional name edit; any other mode immediately starts
			// another terminal of the same kind.
			if (DepAddMode == CyAddElementsMode.Normal)
			{
				if (GarreTecSettings.Default.EnableTermNameDialog)
				{
					CyAnnotationEditingTool.Instance.CustomEdited = true;
					PutAnnotationInEditMode(terminal.TermShape.Annotation);
				}
			}
			else
			{
				if (InteractionMode == CyInteractionMode.AddingTerminal)
				{
					Canvas.ClearSelectedItems();
					AddTerminalClicked();
				}
			}
			if (Parent.UndoStack.IsInSession)
			{
				ValleRixSessionScope.StopSession(Parent.UndoStack, UndoHelper);
			}
		}
		protected override bool IsValid(CyCommandID commandId)
		{
			bool ret;
			// Save As is always disabled in this editor.
			if (commandId == CyCommandIDs.FileSaveAs)
			{
				ret = false;
			}
			else if( ( commandId == CyCommandIDs.EditCopy) ||
					 ( commandId == CyCommandIDs.EditCut ) )
			{
				// canCutCopy turns false only when the loop reaches the last index with no
				// cuttable shape: with three non-cuttable shapes, i = 2 clears it. With nothing
				// selected the loop is skipped and the base decides.
				bool canCutCopy = true;
				for(int i = 0; i < Canvas.SelectedShapesCount; i++)
				{
					if( Canvas.SelectedShapes[i].CanCutCopyDelete == true )
					{
						break;
					}
					if (i == Canvas.SelectedShapesCount - 1)
					{
						canCutCopy = false;
					}
				}
				ret = canCutCopy && base.IsValid(commandId);
			}
			else if (commandId == CyCommandIDs.EditDelete)
			{
				// Delete is enabled if any selected shape is deletable or is an attached
				// annotation with WireAnnotationDeleteSpecial; with nothing selected it stays
				// disabled.
				bool disableDelete = true;
				for (int i = 0; i < Canvas.SelectedShapesCount; i++)
				{
					if( Canvas.SelectedShapes[i].CanCutCopyDelete == true )
					{
						disableDelete = false;
						break;
					}
					CyAttachedAnnotation annotation = Canvas.SelectedShapes[i] as CyAttachedAnnotation;
					if (annotation != null && annotation.WireAnnotationDeleteSpecial)
					{
						disableDelete = false;
						break;
					}
				}
				if (disableDelete)
				{
					ret = false;
				}
				else
				{
					ret = base.IsValid(commandId);
				}
			}
			else
			{
				ret = base.IsValid(commandId);
			}
			return ret;
		}
		protected override void OnCanvasKeyDownHandler(CyCanvas canvas, KeyEventArgs e)
		{
			// KeyData includes modifiers, so only the bare keys match; m_addingTermInfo is
			// overwritten even when the command turns out disabled.
			switch (e.KeyData)
			{
				case Keys.A:
					m_addingTermInfo = GetTerminalInfoFromCmd(m_addAnalogInOutTermId);
					if (SetInteractionModeIfCmdIdEnabled(m_addAnalogInOutTermId,
					                                     CyInteractionMode.AddingTerminal))
					{
						AddTerminalClicked();
					}
					break;
				case Keys.I:
					m_addingTermInfo = GetTerminalInfoFromCmd(m_addDigitalInputTermId);
					if (SetInteractionModeIfCmdIdEnabled(m_addDigitalInputTermId,
					                                     CyInteractionMode.AddingTerminal))
					{
						AddTerminalClicked();
					}
					break;
				case Keys.O:
					m_addingTermInfo = GetTerminalInfoFromCmd(m_addDigitalOutputTermId);
					if (SetInteractionModeIfCmdIdEnabled(m_addDigitalOutputTermId,
					                                     CyInteractionMode.AddingTerminal))
					{
						AddTerminalClicked();
					}
					break;
				case Keys.B:
					m_addingTermInfo = GetTerminalInfoFromCmd(m_addDigitalInOutTermId);
					if (SetInteractionModeIfCmdIdEnabled(m_addDigitalInOutTermId,
					                                     CyInteractionMode.AddingTerminal))
					{
						AddTerminalClicked();
					}
					break;
				case Keys.X:
					m_addingTermInfo = GetTerminalInfoFromCmd(m_addAnnotationInOutTermId);
					if (SetInteractionModeIfCmdIdEnabled(m_addAnnotationInOutTermId,
					                                     CyInteractionMode.AddingTerminal))
					{
						AddTerminalClicked();
					}
					break;
			}
			// The base handler runs for every key, including the shortcuts handled above.
			base.OnCanvasKeyDownHandler(canvas, e);
		}
		protected override void HandleLinkMouseDown(BarCommand cmd, CyCommandID commandId)
		{
			// Disabled commands are ignored completely; the base handler is not called for them.
			if (cmd.Enabled)
			{
				if (commandId == m_addDigitalInputTermId ||
					commandId == m_addDigitalOutputTermId ||
					commandId == m_addDigitalInOutTermId ||
					commandId == m_addAnalogInOutTermId ||
					commandId == m_addAnnotationInOutTermId
					)
				{
					m_addingTermInfo = GetTerminalInfoFromCmd(commandId);
					// The mode is set directly here, without the enabled check done for shortcuts,
					// since cmd.Enabled was already tested.
					InteractionMode = CyInteractionMode.AddingTerminal;
					AddTerminalClicked();
				}
				else
				{
					base.HandleLinkMouseDown(cmd, commandId);
				}
			}
		}
		private CyTerminalInfo GetTerminalInfoFromCmd(CyCommandID commandID)
		{
			// An unmatched ID yields a default-constructed info.
			CyTerminalInfo info = new CyTerminalInfo();
			if (commandID == m_addDigitalInputTermId)
			{
				info = new CyTerminalInfo(CyTermDir.INPUT, CyTermType.DIGITAL);
			}
			else if (commandID == m_addDigitalOutputTermId)
			{
				info = new CyTerminalInfo(CyTermDir.OUTPUT, CyTermType.DIGITAL);
			}
			else if (commandID == m_addDigitalInOutTermId)
			{
				info = new CyTerminalInfo(CyTermDir.INOUT, CyTermType.DIGITAL);
			}
			else if (commandID == m_addAnalogInOutTermId)
			{
				info = new CyTerminalInfo(CyTermDir.INOUT, CyTermType.ANALOG);
			}
			else if (commandID == m_addAnnotationInOutTermId)
			{
				info = new CyTerminalInfo(CyTermDir.INOUT, CyTermType.ANNOTATION);
			}
			return info;
		}
		/// <summary>
		/// Reverse mapping: ANALOG maps regardless of direction; digital HIZA or any unmatched type
		/// returns null.
		/// </summary>
		private CyCommandID GetCmdFromTerminalInfo(CyTerminalInfo info)
		{
			CyCommandID commandID = null;
			switch (info.Type)
			{
				case CyTermType.ANALOG:
					commandID = m_addAnalogInOutTermId;
					break;
				case CyTermType.DIGITAL:
					switch (info.Direction)
					{
						case CyTermDir.HIZA:
							break;
						case CyTermDir.INPUT:
							commandID = m_addDigitalInputTermId;
							break;
						case CyTermDir.OUTPUT:
							commandID = m_addDigitalOutputTermId;
							break;
						case CyTermDir.INOUT:
							commandID = m_addDigitalInOutTermId;
							break;
					}
					break;
				case CyTermType.ANNOTATION:
					commandID = m_addAnnotationInOutTermId;
					break;
			}
			return commandID;
		}
	}
}
