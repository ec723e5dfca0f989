/*
 * Menu command handlers for the active sheet's canvas: flipping, fill and line colour, select all,
 * picture insertion, polygon creation, grouping, ungrouping, alignment and selection. Each handler
 * that edits shapes opens a ValleRixSessionScope on UndoStack and builds one ValleRixUndoHelper
 * for the active sheet. It then suspends canvas rendering, records an undo entry for each shape
 * before that shape is changed, removed or inserted, and resumes rendering at the end. A shape
 * reaches its undo object through its Tag, which holds a CyCarton. AddPicture keeps the new shape
 * and its crate in the m_selectedpic and m_crate fields, and CancelOperationClicked resets
 * m_depAddMode.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Printing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using System.Diagnostics;


using NorleNo.Framework;
using NorleNo.Common;
using NorleNo.Common.Base;
using NorleNo.Common.Db;
using NorleNo.Common.Db.GarreTec;
using NorleNo.Common.Html;
using NorleNo.Common.UserControls;
using NorleNo.Common.GdeGfxlib;


namespace NorleNo.Gde.Common
{
	// gde main window object	
	public partial class ValleRixEditor : CyDocumentWindow, IDrateZaupporter, ICyPasteHelperController, ICyZoomTarget
	{
		#region routed menu item action callbacks

		/// <summary>
		/// Mirrors every selected shape about one shared point, so the selection flips as a block
		/// rather than each shape in place. The point is the centre of the selection's union edit
		/// bounds after de-fuzzing and snapping to the user base unit grid. For example, a snapped
		/// union spanning x 10 to 30 gives a centre x of 20, and a horizontal flip mirrors each
		/// shape about x = 20.
		/// </summary>
		private void Flip(FlipType type, object sender, CyCommandClickedEventArgs e)
		{
			ValleRixEditor gdeeditor = this;
			CyCanvas canvas = gdeeditor.ActiveSheet.Canvas;
			RectangleF bounds = CyShape.UnionEditBounds(canvas.SelectedShapes);
			RectangleF deFuzzyUion = CyGfxMethods.DeFuzzRectangle(bounds);
			RectangleF snappedUnion = CyGfxMethods.SnapToGrid(deFuzzyUion, NorleNo.Common.Db.GarreTec.CySsModel.UserBaseUnit);
			PointF center = CyGfxMethods.Center(snappedUnion);
			using (new ValleRixSessionScope(UndoStack))
			{
				ValleRixUndoHelper undo = new ValleRixUndoHelper(gdeeditor, gdeeditor.ActiveSheet);
				canvas.SuspendRendering();
				foreach (CyShape shape in canvas.SelectedShapes)
				{
					shape.AssertValid();
					CyCarton carton = shape.Tag as CyCarton;
					ICyUndoObj cyundoobj = carton.UndoObj;
					// The modify entry is pushed before the flip, so the undo entry is recorded
					// ahead of the change.
					UndoStack.PushModify(cyundoobj, undo);
					switch (type)
					{
						case FlipType.HORIZONTAL:
							shape.FlipHorizontalAt(center);
							break;
						case FlipType.VERTICAL:
							shape.FlipVerticalAt(center);
							break;
						default:
							Trace.Fail("unknown flip type");
							break;
					}
				}
				// Called after every shape has been flipped, with the same centre and the
				// user-defined grid snap mode.
				gdeeditor.AdjustCenterPoint(center, canvas, CySnapMode.UserDefGrid);

				// redraw the small edit grippers
				gdeeditor.AddEditHandles(canvas);
				canvas.ResumeRendering();
			}
		}
		
		/// <summary>
		/// Applies the plugin's current brush as the fill of every selected shape whose
		/// EditorControlsFillStyle is true, keeping each shape's existing outline. Other selected
		/// shapes get no undo entry and are not changed.
		/// </summary>
		private void FillColorsOrNoFillClicked(object sender, CyCommandClickedEventArgs e)
		{
			ValleRixEditor gdeeditor = this;
			CyCanvas canvas = gdeeditor.ActiveSheet.Canvas;
			Brush brush = ValleRixPlugin.GetAppPlugin().GetCurrentBrush();

			using (new ValleRixSessionScope(UndoStack))
			{
				ValleRixUndoHelper undo = new ValleRixUndoHelper(gdeeditor, gdeeditor.ActiveSheet);
				canvas.SuspendRendering();
				foreach (CyShape shape in canvas.SelectedShapes)
				{
					IValleRixShape icygdeshape = shape as IValleRixShape;
					if (icygdeshape.EditorControlsFillStyle)
					{
						CyCarton carton = shape.Tag as CyCarton;
						ICyUndoObj cyundoobj = carton.UndoObj;
						UndoStack.PushModify(cyundoobj, undo);
						gdeeditor.SetupShape(shape, shape.StyleNormal.Outline, brush, false);
					}
				}
				canvas.ResumeRendering();
			}
		}
		
		/// <summary>
		/// Lazy iterator. The selection is read and filtered only when the caller enumerates it, so
		/// it reflects the selection at that moment. It yields only shapes whose
		/// EditorControlsLineStyle is true.
		/// </summary>
		private IEnumerable<CyShape> SelectedEditorControlsLineStyleShapes
		{
			get
			{
				foreach (CyShape shape in this.ActiveSheet.Canvas.SelectedShapes)
				{
					IValleRixShape icygdeshape = shape as IValleRixShape;
					if (icygdeshape.EditorControlsLineStyle)
						yield return shape;
				}
			}
		}

		private void LineColorsOrNoLineClicked(object sender, CyCommandClickedEventArgs e)
		{
			Pen pen = ValleRixPlugin.GetAppPlugin().GetCurrentPen();
			ChangeShapeOutlineAndUpdateUndoStack(SelectedEditorControlsLineStyleShapes, pen);
		}

		/// <summary>
		/// Changes only the outline of each given shape and passes the shape's existing fill back
		/// in unchanged.
		/// </summary>
		private void ChangeShapeOutlineAndUpdateUndoStack(IEnumerable<CyShape> shapes, Pen linePen)
		{
			ValleRixEditor gdeeditor = this;
			CyCanvas canvas = gdeeditor.ActiveSheet.Canvas;
			using (new ValleRixSessionScope(UndoStack))
			{
				ValleRixUndoHelper undo = new ValleRixUndoHelper(gdeeditor, gdeeditor.ActiveSheet);
				canvas.SuspendRendering();
				foreach (CyShape shape in shapes)
				{
					CyCarton carton = shape.Tag as CyCarton;
					ICyUndoObj cyundoobj = carton.UndoObj;
					UndoStack.PushModify(cyundoobj, undo);
					// When linePen is null, newPen stays null and the shape is set up with a null
					// outline.
					Pen newPen = null;
					if (linePen != null)
					{
						// With an existing outline, only the colour is replaced on a clone, so
						// width and other pen settings survive. For example, a 3-unit black
						// outline with a red current pen becomes a 3-unit red outline.
						if (shape.StyleNormal.Outline != null)
						{
							//replace the color but retain the width
							newPen = (Pen)shape.StyleNormal.Outline.Clone();
							newPen.Color = linePen.Color;
						}
						else
						{
							// A shape with no outline takes the passed pen object itself, not a
							// copy.
							newPen = linePen;
						}
					}
					gdeeditor.SetupShape(shape, newPen, shape.StyleNormal.Fill, false);
				}
				canvas.ResumeRendering();
			}
		}

		/// <summary>
		/// Selects every visible shape on the canvas. Hidden shapes are left out.
		/// </summary>
		private void SelectAllClicked(object sender, CyCommandClickedEventArgs e)
		{
			ValleRixEditor gdeeditor = this;
			CyCanvas canvas = gdeeditor.ActiveSheet.Canvas;
			List<CyShape> shapes = new List<CyShape>();
			
			// only visible shapes
			foreach (CyShape shape in canvas.Shapes)
			{
				if (shape.Visible)
                    shapes.Add(shape);
			}
			
			// select everything
			canvas.SuspendSelectedShapesChangedEvent();
			// The selected-shapes-changed event is suspended around this call.
			canvas.SetSelectedItems(CySelectionTypes.Normal, shapes);
			canvas.ResumeSelectedShapesChangedEvent();
		}
				
		private void NotImplemented(object sender, CyCommandClickedEventArgs e)
		{
			// Reports the clicked command through the application's message manager, using the
			// command's full name.
			gde.NotImplemented(CyApp.GetCurrentApp().MessageManager, e.CommandID.FullName);
		}

		/// <summary>
		/// Lets the user pick an image file, then inserts it as a bitmap shape at pictureInsertLoc
		/// and records an Add undo entry. Cancelling the dialog changes nothing.
		/// </summary>
		private void AddPicture(PointF pictureInsertLoc)
		{
			OpenFileDialog dialog = new OpenFileDialog();
			dialog.Title = ValleRixResource.InsertPicture;
			dialog.Filter = "Image Files|*.bmp;*.dib;*.gif;*.exif;*.jpg;*.jpeg;*.jpe;*.jfif;*.png;*.tif;*.tiff|Bitmap Files (*.bmp;*.dib)|*.bmp;*.dib|GIF (*.gif)|*.gif|JPEG (*.jpg;*.jpeg;*.jpe;*.jfif)|*.jpg;*.jpeg;*.jpe;*.jfif|PNG (*.png)|*.png|TIFF (*.tif;*.tiff)|*.tif;*.tiff";
			if (dialog.ShowDialog() == DialogResult.OK)
			{
				// deselect everything
				ActiveSheet.Canvas.ClearSelectedItems();
				
				try
				{
					// create shape
					Image image = Image.FromFile(dialog.FileName);
					// The new shape and, below, its crate are kept in the m_selectedpic and
					// m_crate fields.
					m_selectedpic = new ValleRixBitmapShape(image, pictureInsertLoc);
					SetupShape(m_selectedpic, null, null, false);
					m_crate = Model.InsertShape(m_selectedpic);
					using (new ValleRixSessionScope(UndoStack))
					{
						// The Add entry is pushed after the shape is already in the model.
						UndoStack.Push(CyUndoAction.Add, m_crate, Model.IsModified, new ValleRixUndoHelper(this, ActiveSheet));
					}
				}
				catch (OutOfMemoryException)
				{
					gde.CannotInsertPicture(CyApp.GetCurrentApp().MessageManager, "unsupported image format");
				}
				catch (Exception exception)
				{
					gde.CannotInsertPicture(CyApp.GetCurrentApp().MessageManager, exception.Message);
				}
			}
		}
		
		/// <summary>
		/// Replaces a selection of connected shapes with one filled polygon. If
		/// ValleRixPolygonShape.AllConnected rejects the selection, a message is shown and nothing
		/// changes.
		/// </summary>
		private void CreatePolygonToolClicked(object sender, CyCommandClickedEventArgs e)
		{
			ValleRixEditor gdeeditor = this;
			CyCanvas canvas = gdeeditor.ActiveSheet.Canvas;
			if (!ValleRixPolygonShape.AllConnected(canvas.SelectedShapes))
			{
				gde.CannotCreateClosedShape(CyApp.CurrentMsgMgr);
				return;
			}
			using (new ValleRixSessionScope(UndoStack))
			{
				ValleRixUndoHelper undo = new ValleRixUndoHelper(gdeeditor, gdeeditor.ActiveSheet);
				canvas.SuspendRendering();
				ValleRixPolygonShape shape = new ValleRixPolygonShape();
				// The polygon is built from the selection before the selected shapes are removed
				// below, while they are still in the model.
				shape.CreatePolygonFrom(canvas.SelectedShapes);
				
				gdeeditor.SetupFilledShape(shape);
				foreach (CyShape tile in canvas.SelectedShapes)
				{
					CyCarton carton = tile.Tag as CyCarton;
					ICyUndoObj ncyundoobj = carton.UndoObj;
					// A shape that treats delete as modify gets a modify entry and stays in the
					// model in its changed form. Any other shape gets a Delete entry and is
					// removed from the model.
					if (tile.IsDeleteTreatedAsModify)
					{
						UndoStack.PushModify(ncyundoobj, undo);
						tile.DoDeleteAsModify();
					}
					else
					{
						UndoStack.Push(CyUndoAction.Delete, ncyundoobj, Model.IsModified, undo);
						ncyundoobj.RemoveFromHost(Model);
					}
				}
				CyCrate crate = Model.InsertShape(shape);
				// The Add entry for the new polygon comes after all removals, inside the same
				// session scope.
				UndoStack.Push(CyUndoAction.Add, crate, Model.IsModified, undo);
				canvas.ResumeRendering();
			}
		}

		/// <summary>
		/// Replaces the selected shapes with one composite shape made from clones of them. The
		/// originals are deleted with Delete undo entries.
		/// </summary>
		private void GroupShapesToolClicked(object sender, CyCommandClickedEventArgs e)
		{
			ValleRixEditor gdeeditor = this;
			CyCanvas canvas = gdeeditor.ActiveSheet.Canvas;
			using (new ValleRixSessionScope(UndoStack))
			{
				ValleRixUndoHelper undo = new ValleRixUndoHelper(gdeeditor, gdeeditor.ActiveSheet);
				// The selection is copied into a list before the shapes are removed from the
				// model.
				List<CyShape> list = new List<CyShape>(canvas.SelectedShapes);
				SortedList<int, CyShape> shapesSortedByZOrder = new SortedList<int, CyShape>();
				foreach (CyShape sl in list)
				{
					// Clones are keyed by Zorder, so the composite receives them in ascending
					// z-order. For example, Zorders 5, 2 and 9 give the order 2, 5, 9.
					shapesSortedByZOrder.Add(sl.Zorder, (CyShape)(sl.Clone()));
				}
				CyShape[] shapesToGroup = new CyShape[shapesSortedByZOrder.Count];
				for (int i = 0; i < shapesToGroup.Length; i++)
				{
					shapesToGroup[i] = shapesSortedByZOrder.Values[i];
				}
				canvas.SuspendRendering();
				foreach (CyShape tile in list)
				{
					CyCarton carton = tile.Tag as CyCarton;
					ICyUndoObj ncyundoobj = carton.UndoObj;
					UndoStack.Push(CyUndoAction.Delete, ncyundoobj, Model.IsModified, undo);
					ncyundoobj.RemoveFromHost(Model);
				}
				ValleRixCompositeShape comp = new ValleRixCompositeShape(shapesToGroup);
				gdeeditor.SetupShapeOther(comp);
				CyCrate crate = Model.InsertShape(comp);
				UndoStack.Push(CyUndoAction.Add, crate, Model.IsModified, undo);
				canvas.ResumeRendering();
			}
		}
		
		/// <summary>
		/// Takes the first selected shape as the composite group, removes it or marks it deleted,
		/// then inserts a clone of each child as a separate shape with its own Add entry.
		/// </summary>
		private void UngroupShapesToolClicked(object sender, CyCommandClickedEventArgs e)
		{
			ValleRixEditor gdeeditor = this;
			CyCanvas canvas = gdeeditor.ActiveSheet.Canvas;
			using (new ValleRixSessionScope(UndoStack))
			{
				ValleRixUndoHelper undo = new ValleRixUndoHelper(gdeeditor, gdeeditor.ActiveSheet);
				ValleRixCompositeShape group = canvas.SelectedShapes[0] as ValleRixCompositeShape;
				canvas.SuspendRendering();
				CyCarton carton = (group as CyShape).Tag as CyCarton;
				ICyUndoObj cyundoobj = carton.UndoObj;
				// Same rule as in polygon creation: a modify entry with DoDeleteAsModify, or a
				// Delete entry with removal from the model.
				if (group.IsDeleteTreatedAsModify)
				{
					UndoStack.PushModify(cyundoobj, undo);
					group.DoDeleteAsModify();
				}
				else
				{
					UndoStack.Push(CyUndoAction.Delete, cyundoobj, Model.IsModified, undo);
					cyundoobj.RemoveFromHost(Model);
				}
				List<CyShape> list = new List<CyShape>();//necessary to avoid enumeration exception
				foreach (CyShape sl in group.Shapes)
				{
					list.Add((CyShape)(sl.Clone()));
				}
				foreach (CyShape shape in list)
				{
					IValleRixShape shape1 = (IValleRixShape)shape;
					CyCrate crate = Model.InsertShape(shape1);
					UndoStack.Push(CyUndoAction.Add, crate, Model.IsModified, undo);
				}
				canvas.ResumeRendering();
			}
		}
		
		private void AlignMenuClicked(object sender, CyCommandClickedEventArgs e)
		{
		}
		
		private void AlignShapesLeftClicked(object sender, CyCommandClickedEventArgs e)
		{
			AlignAlongXAxis(ContentAlignment.TopLeft);
		}
		
		private void AlignShapesCenterClicked(object sender, CyCommandClickedEventArgs e)
		{
			AlignAlongXAxis(ContentAlignment.TopCenter);
		}
		
		private void AlignShapesRightClicked(object sender, CyCommandClickedEventArgs e)
		{
			AlignAlongXAxis(ContentAlignment.TopRight);			
		}
		
		/// <summary>
		/// Moves every selected shape except the first horizontally, to the X position that
		/// CyBasic.AlignRectOnRect gives for its AlignBounds against the first shape's AlignBounds.
		/// Each moved shape keeps its current Location.Y. The first selected shape is the fixed
		/// reference and gets no undo entry.
		/// </summary>
		private void AlignAlongXAxis(ContentAlignment alignment)
		{
			ValleRixEditor gdeeditor = this;
			CyCanvas canvas = gdeeditor.ActiveSheet.Canvas;
			CyShape[] shapes = canvas.SelectedShapes;
			CyShape origin = shapes[0];
			RectangleF rect = origin.AlignBounds;
			using (new ValleRixSessionScope(UndoStack))
			{
				ValleRixUndoHelper undo = new ValleRixUndoHelper(gdeeditor, gdeeditor.ActiveSheet);
				canvas.SuspendRendering();
				foreach (CyShape shape in shapes)
				{
					if (shape != origin)
					{
						CyCarton carton = shape.Tag as CyCarton;
						ICyUndoObj cyundoobj = carton.UndoObj;
						UndoStack.PushModify(cyundoobj, undo);
						RectangleF alignRect = CyBasic.AlignRectOnRect(shape.AlignBounds, rect, alignment);
						shape.MoveTo(alignRect.X, shape.Location.Y);
					}
				}
				canvas.ResumeRendering();
			}
		}
		
		private void AlignShapesTopClicked(object sender, CyCommandClickedEventArgs e)
		{
			AlignAlongYAxis(ContentAlignment.TopLeft);
		}
		
		private void AlignShapesMiddleClicked(object sender, CyCommandClickedEventArgs e)
		{
			AlignAlongYAxis(ContentAlignment.MiddleLeft);
		}
		
		private void AlignShapesBottomClicked(object sender, CyCommandClickedEventArgs e)
		{
			AlignAlongYAxis(ContentAlignment.BottomLeft);
		}
		
		/// <summary>
		/// Vertical counterpart of AlignAlongXAxis. Only Y is taken from the aligned rectangle, X
		/// stays at the shape's current Location.X, and the first selected shape is the reference.
		/// </summary>
		private void AlignAlongYAxis(ContentAlignment alignment)
		{
			ValleRixEditor gdeeditor = this;
			CyCanvas canvas = gdeeditor.ActiveSheet.Canvas;
			CyShape[] shapes = canvas.SelectedShapes;
			CyShape origin = shapes[0];
			RectangleF rect = origin.AlignBounds;
			using (new ValleRixSessionScope(UndoStack))
			{
				ValleRixUndoHelper undo = new ValleRixUndoHelper(gdeeditor, gdeeditor.ActiveSheet);
				canvas.SuspendRendering();
				foreach (CyShape shape in shapes)
				{
					if (shape != origin)
					{
						CyCarton carton = shape.Tag as CyCarton;
						ICyUndoObj cyundoobj = carton.UndoObj;
						UndoStack.PushModify(cyundoobj, undo);
						RectangleF alignRect = CyBasic.AlignRectOnRect(shape.AlignBounds, rect, alignment);
						shape.MoveTo(shape.Location.X, alignRect.Y);
					}
				}
				canvas.ResumeRendering();
			}
		}
		
		private void SelectMenuClicked(object sender, CyCommandClickedEventArgs e)
		{
			// do nothing
		}
		
		private void SelectShapeClicked(object sender, CyCommandClickedEventArgs e)
		{
			// The shape to select is carried in the Tag of the command link that was clicked.
			CyShape shape = e.CommandLink.Tag as CyShape;
			ActiveSheet.Canvas.SetSelectedItems(CySelectionTypes.Normal, shape);
		}

		private void CancelOperationClicked(object sender, CyCommandClickedEventArgs e)
		{
			// The add mode is reset to Normal before the interaction mode returns to ready.
			m_depAddMode = CyAddElementsMode.Normal;
			ResetInteractionModeToReady(true);
		}

		/// <summary>
		/// Override that only forwards to the base implementation.
		/// </summary>
		public override void Execute(EventHandler<CyCommandClickedEventArgs> handler, object sender,
			CyCommandClickedEventArgs e)
		{
			base.Execute(handler, sender, e);
		}
		#endregion
	}
}
