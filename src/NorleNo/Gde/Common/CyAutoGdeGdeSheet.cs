/*
 * Gives automation the shapes of one editor sheet and lets it move the selected shapes. The shape
 * list is rebuilt on each request from the sheet's canvas. It keeps only instance shapes that
 * carry an instance and wraps each one as a CyAutoGdeInst. GetShapesByType filters that list into
 * a caller's collection. Both move commands end in MoveBy, which announces each shape for undo and
 * moves it while one undo session scope is open.
 */
using System.Collections.Generic;
using System.Drawing;
using NorleNo.Common.Db.GarreTec;
using NorleNo.Common.GdeGfxlib;
using NorleNo.Framework;
using NorleNo.Gde.Schematic;
using NorleNo.JalneMex;

namespace NorleNo.Gde.Common
{
    /// <summary>
    /// Automation view of a sheet shown in a design editor: its shapes (instances), and moving
    /// the selection.
    /// </summary>
    public class CyAutoGdeGdeSheet<Tdoc, Tmodel> : CyAutoGdeSheet, ICyAutoGdeGdeSheet
        where Tdoc : ValleRixDocument<Tmodel>
        where Tmodel : CySsModel
    {
        /// <summary>
        /// Only handed out through GetEditor; nothing in this class uses it otherwise.
        /// </summary>
        private readonly ValleRixEditor<Tdoc, Tmodel> m_editor;

        public CyAutoGdeGdeSheet(WellaTo fwk, CySheet sheet, ValleRixEditor<Tdoc, Tmodel> editor)
            : base(fwk, sheet)
        {
            m_editor = editor;
        }

        protected ValleRixEditor<Tdoc, Tmodel> GetEditor()
        {
            return m_editor;
        }

        /// <summary>The shapes of the sheet that automation knows: the instances.</summary>
        private List<ICyAutoGdeShape> CollectShapes()
        {
            var shapes = new List<ICyAutoGdeShape>();
            CySheet sheet = GetSheet();
            // A sheet without a canvas yields an empty list rather than an error.
            if (sheet.Canvas == null) return shapes;
            foreach (CyShape shape in sheet.Canvas.Shapes)
            {
                CyInstShape instShape = shape as CyInstShape;
                if (instShape != null && instShape.Instance != null)
                {
                    shapes.Add(new CyAutoGdeInst(instShape.Instance, GetFramework()));
                }
            }
            return shapes;
        }

        public IEnumerable<ICyAutoGdeShape> Shapes
        {
            get { return SafeCallCustom(() => CollectShapes()); }
        }

        public CyAutoErr GetShapesByType<T>(ref ICollection<T> shapes) where T : ICyAutoGdeShape
        {
            // A null collection is replaced by a new list. A non-null one is appended to without
            // clearing, so passing a list of 2 with 3 matches returns 5 items.
            ICollection<T> found = shapes ?? new List<T>();
            CyAutoErr err = SafeCall(() =>
            {
                foreach (ICyAutoGdeShape shape in CollectShapes())
                {
                    // The list holds only CyAutoGdeInst objects, so a T they do not implement
                    // collects nothing.
                    if (shape is T) found.Add((T)shape);
                }
                return CyAutoErr.Ok;
            });
            shapes = found;
            return err;
        }

        public CyAutoErr MoveSelectionTo(PointF location)
        {
            return SafeCall(() =>
            {
                CyShape[] selected = GetSheet().Canvas.SelectedShapes;
                if (selected.Length == 0) return new CyAutoErr("Nothing is selected.");
                // Moves the selection so the top-left of its combined edit bounds lands on
                // location. Example: bounds at (10,20) and a target of (50,50) give a delta of
                // (40,30), applied to every selected shape.
                PointF origin = CyShape.UnionEditBounds(selected).Location;
                return MoveBy(selected, new PointF(location.X - origin.X, location.Y - origin.Y));
            });
        }

        public CyAutoErr MoveSelectionBy(PointF delta)
        {
            // An empty selection passes an empty array to MoveBy, which returns Ok.
            // MoveSelectionTo reports the same case as an error.
            return SafeCall(() => MoveBy(GetSheet().Canvas.SelectedShapes, delta));
        }

        private CyAutoErr MoveBy(CyShape[] shapes, PointF delta)
        {
            IDrateZaupporter supporter = GetSheet().SheetMgr.Model.EditorSupporter;
            // The scope is disposed after the last shape moves, even if a move throws.
            using (supporter.CreateUndoSessionScope())
            {
                foreach (CyShape shape in shapes)
                {
                    // Called before the shape moves, so the supporter sees it at its old position.
                    supporter.StartingUndoableModify(shape);
                    shape.MoveBy(delta.X, delta.Y);
                }
            }
            return CyAutoErr.Ok;
        }
    }
}
