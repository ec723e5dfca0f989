/*
 * Rebuilds a schematic symbol's graphics from a list of terminal descriptions: a header rectangle
 * with the component name, a body rectangle, an instance-name annotation, an optional parameter
 * label, clock markers, and one terminal shape per input or output. The first two UpdateSymbol
 * overloads turn a schematic's terminals, or a UDB model's inputs and outputs, into CyTermInfo
 * lists. They pass these to the third overload. It opens an undo session scope, removes every
 * existing shape, calls GenerateShapes, centres the result on the sheet, and then inserts the
 * shapes and terminals with undo records. GeneratePreviewShape uses the same GenerateShapes but
 * only collects its output into a composite shape and never inserts it into the symbol. Inputs and
 * bidirectional terminals are stacked down the left side and outputs down the right, each column
 * in the order given.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using NorleNo.Common.Base;
using NorleNo.Common.Db.GarreTec;
using NorleNo.Common.Db.GarreTec.Udb;
using NorleNo.Common.GdeGfxlib;
using NorleNo.Gde.Common;

namespace NorleNo.Gde.Symbol
{
    /// <summary>
    /// Provides methods for building a graphical representation of a cell 
    /// taking into account terminal info.
    /// </summary>
    public static class CySymbolBuilder
    {
        /// <summary>
        /// Update the shapes in the Sypmol to reflect the terminals in the symbol, 
        /// they are sorted by row (termFigureShape.Location.Y).
        /// 
        /// NOTE This method modifies the Symbol and will create an instance of ValleRixSessionScope.
        /// </summary>        
        public static CyErr UpdateSymbol(CySymbolEditor editor, CySchematic model)
        {
            // Sorted top down by row, ties are broken by name.
            List<CySchematicTerminal> inputsOutputsList = new List<CySchematicTerminal>(model.Terminals);
            // Orders by the Y of each terminal's shape, smallest first; equal Y falls back to
            // string.Compare on BaseName. For example, terminals at Y 24 and Y 12 come out as 12
            // then 24, and two at Y 12 named "b" and "a" come out as "a" then "b".
            inputsOutputsList.Sort(
                delegate(CySchematicTerminal term1, CySchematicTerminal term2)
                {
                    if (term1.TermShape.Location.Y > term2.TermShape.Location.Y)
                        return 1;
                    if (term1.TermShape.Location.Y < term2.TermShape.Location.Y)
                        return -1;
                    return string.Compare(term1.BaseName, term2.BaseName);
                });

            // Every schematic terminal is passed with the clock flag false, so none gets a clock
            // marker here; direction alone later decides its column.
            List<CySymbolBuilder.CyTermInfo> termInfoList = new List<CyTermInfo>(inputsOutputsList.Count);
            foreach (CyTerminal terminal in inputsOutputsList)
            {
                termInfoList.Add(new CySymbolBuilder.CyTermInfo(
                    terminal.FullName.CanonicalName, 
                    terminal.TermType,
                    terminal.Direction,
                    false));
            }

            // Schematic-based symbols always get a white header and no parameter label.
            return UpdateSymbol(editor, Color.White, string.Empty, termInfoList);
        }

        /// <summary>
        /// Update the shapes in the Sypmol to reflect the inputs and outputs defined in the
        /// udm.  The displayed order is inputs then outputs both in the order they appear in the
        /// udm, and the color of the header will be white.
        /// 
        /// Input and output names must be unique.
        /// 
        /// NOTE This method modifies the Symbol and will create an instance of ValleRixSessionScope.
        /// </summary>        
        public static CyErr UpdateSymbol(CySymbolEditor editor, CyUdbModel model)
        {
            List<CySymbolBuilder.CyTermInfo> inputAndOutputs = new List<CyTermInfo>();
            foreach (CyUdbInput udbInput in model.Inputs)
            {
                // Only an input whose canonical name equals "clock" exactly (case-sensitive) is
                // treated as a clock; GenerateShapes then draws a wedge for it on the body edge.
                bool isClockTerm = udbInput.Name.CanonicalName == "clock";
                inputAndOutputs.Add(new CySymbolBuilder.CyTermInfo(udbInput.Name.CanonicalName, 
                    CyTermType.Digital, CyTermDir.In, isClockTerm));
            }

            // Outputs are appended after all inputs; GenerateShapes splits by direction anyway, so
            // each column keeps the model's order.
            foreach (CyUdbOutput udbOutput in model.Outputs)
            {
                inputAndOutputs.Add(new CySymbolBuilder.CyTermInfo(udbOutput.Name.CanonicalName,
                    CyTermType.Digital, CyTermDir.Out, false));
            }

            return UpdateSymbol(editor, Color.White, string.Empty, inputAndOutputs);
        }

        /// <summary>
        /// Update the contents's of the symbol.
        /// </summary>        
        public static CyErr UpdateSymbol(CySymbolEditor editor, Color titleColor, 
            string paramLabel, IEnumerable<CySymbolBuilder.CyTermInfo> terminals)
        {
            CyErr result = CyErr.Ok;
            // Every removal and insertion below runs while this scope is alive; it is disposed
            // when the using block exits, after rendering has been resumed.
            using (ValleRixSessionScope sessionScope = ValleRixSessionScope.Create(editor.ExposedUndoStack, editor.ExposedUndoHelper))
            {
                CyCanvas canvas = editor.ExposedCanvas;
                // Rendering stays suspended during the removals, moves and insertions and is only
                // resumed at the end of the block.
                canvas.SuspendRendering();

                // Remove all existing shapes.
                List<string> shapeNames = new List<string>(editor.ExposedSymbol.ShapeNames);
                // The names are copied into a list first, so the loop walks a fixed list while
                // shapes are being removed from the symbol.
                foreach (string shapeName in shapeNames)
                {
                    CyCarton carton = editor.ExposedSymbol.GetCarton(shapeName);
                    ICyUndoObj undoObj = carton.UndoObj;
                    
                    // Record the removal so it can be undone.
                    editor.ExposedUndoStack.Push(CyUndoAction.Remove, undoObj, editor.ExposedSymbol.IsModified, editor.ExposedUndoHelper);
                    // The undo record is pushed before the removal, so the IsModified value it
                    // captures is the state before this shape was taken away.
                    undoObj.RemoveFromHost(editor.ExposedSymbol);                    
                }

                Dictionary<CyTermInfo, CyTermShape> leftTerms;
                Dictionary<CyTermInfo, CyTermShape> rightTerms;
                List<IValleRixShape> symShapes;
                // GenerateShapes lays the symbol out around the origin; the shapes are moved onto
                // the sheet below.
                GenerateShapes(editor.ExposedSymbol, editor.ExposedSymbol.CompName, terminals, 
                    titleColor, paramLabel, out leftTerms, out rightTerms, out symShapes);
                // Body shapes and terminal shapes are gathered together so one bounding box covers
                // the whole symbol for centring.
                List<CyShape> symSymbols = new List<CyShape>();
                foreach (IValleRixShape shape in symShapes)
                    symSymbols.Add(shape.Shape);
                foreach (CyTermShape termShape in leftTerms.Values)
                    symSymbols.Add(termShape.Shape);
                foreach (CyTermShape termShape in rightTerms.Values)
                    symSymbols.Add(termShape.Shape);

                // Example: if the symbol's bounds are centred at (60, 40) and the page at (400,
                // 300), delta is (340, 260); AdjustForGrid then turns it into a grid-aligned move.
                RectangleF symBounds = CyShape.UnionEditBounds(symSymbols);
                PointF oldSymbolCenter = CyRectangleF.GetCenterCenter(symBounds);
                PointF sheetCenter = CyRectangleF.GetCenterCenter(editor.ExposedSheet.PageShape.EditBounds);
                PointF delta = new PointF(sheetCenter.X - oldSymbolCenter.X, sheetCenter.Y - oldSymbolCenter.Y);
                PointF moveBy = editor.AdjustForGrid(delta);

                // All shapes move by the same amount, so the layout relative to one another built
                // by GenerateShapes is unchanged.
                foreach (CyShape shape in symSymbols)
                    shape.MoveBy(moveBy.X, moveBy.Y);

                // Only the header, body, annotations and clock shapes are inserted as plain
                // shapes; terminal shapes are attached to terminals by AddTerminalToSymbol
                // instead.
                foreach (IValleRixShape shape in symShapes)
                    editor.ExposedUndoStack.Push(CyUndoAction.Insert, editor.ExposedSymbol.InsertShape(shape.Shape), editor.ExposedSymbol.IsModified, editor.ExposedUndoHelper);

                foreach (KeyValuePair<CyTermInfo, CyTermShape> kvp in leftTerms)
                {
                    CyTermInfo info = kvp.Key;
                    CyTermShape termShape = kvp.Value;
                    // A terminal with an invalid or taken name is skipped and the first such
                    // error is returned once the rebuild is done.
                    CyErr addErr = AddTerminalToSymbol(editor, editor.ExposedSymbol, info, termShape, editor.ExposedUndoHelper);
                    // Only the first failure is kept; later terminals are still added, and later
                    // errors are dropped.
                    if (addErr.IsNotOk && !result.IsNotOk)
                        result = addErr;
                }
                // Right-side outputs go through the same checks as the left side, so a name that
                // repeats across sides also fails the availability check.
                foreach (KeyValuePair<CyTermInfo, CyTermShape> kvp in rightTerms)
                {
                    CyTermInfo info = kvp.Key;
                    CyTermShape termShape = kvp.Value;
                    CyErr addErr = AddTerminalToSymbol(editor, editor.ExposedSymbol, info, termShape, editor.ExposedUndoHelper);
                    if (addErr.IsNotOk && !result.IsNotOk)
                        result = addErr;
                }

                canvas.ResumeRendering();
            }
            // Returns CyErr.Ok when every terminal was added; otherwise the first terminal error,
            // even though all other shapes are already in place.
            return result;
        }

        /// <summary>
        /// Creates a symbol terminal for the given info, attaches the term shape to it
        /// and records the insertion on the undo stack.
        /// </summary>
        private static CyErr AddTerminalToSymbol (CySymbolEditor editor, CySymbol symbol, CyTermInfo info, CyTermShape termShape, ValleRixUndoHelper undoHelper)
        {
            GarreTecName name;
            // The name must pass the user-name rules first; on failure nothing is created and no
            // undo record is pushed.
            CyErr err = CySymbolTerminal.IsValidUserName(info.TermName, out name);
            if (err.IsNotOk)
                return err;
            // Rejects a name already used on the symbol, so the second of two CyTermInfo entries
            // with the same name fails here.
            err = symbol.IsAvailableTermName(info.TermName);
            if (err.IsNotOk)
                return err;
            CySymbolTerminal term;
            err = CySymbolTerminal.Create(symbol, info.TermName, 
                info.TermDir, info.TermType, null, out term);
            if (err.IsNotOk) 
                return err;

            // The terminal takes the shape that was built, moved and centred in UpdateSymbol, so
            // its position matches the rest of the symbol.
            term.TermShape = termShape;

            // The insert is recorded only after creation and shape assignment have both succeeded.
            editor.ExposedUndoStack.Push(CyUndoAction.Insert, term, symbol.IsModified, undoHelper);
            return CyErr.Ok;
        }

        /// <summary>
        /// This is used when we don't need to insert the returned shapes into a symbol.
        /// </summary>
        public static CyShape GeneratePreviewShape(CySymbol symbol, IEnumerable<CyTermInfo> terminals, 
            Color headerColor, string paramLabel)
        {
            IEnumerable<CyTermShape> ignore;
            // The terminal shapes are still built and placed in the composite; only the list of
            // them is discarded.
            return GeneratePreviewShape(symbol, terminals, headerColor, paramLabel, out ignore);
        }

        /// <summary>
        /// This is used when we don't need to insert the returned shapes into a symbol, 
        /// and the calling code wants to know the term shapes added.
        /// </summary>
        public static CyShape GeneratePreviewShape(CySymbol symbol, 
            IEnumerable<CyTermInfo> terminals, out IEnumerable<CyTermShape> termShapesAdded)
        {
            // Uses the same defaults as the schematic and UDB overloads of UpdateSymbol: a white
            // header and no parameter label.
            return GeneratePreviewShape(symbol, terminals, Color.White, string.Empty, out termShapesAdded);
        }
        
        /// <summary>
        /// Created a composite shape that can be used to preview what the symbol will look like.
        /// </summary>
        private static CyShape GeneratePreviewShape(CySymbol symbol, IEnumerable<CyTermInfo> terminals, Color headerColor, 
                                                    string paramLabel, out IEnumerable<CyTermShape> termShapesAdded)
        {
            Dictionary<CyTermInfo, CyTermShape> leftTerms;
            Dictionary<CyTermInfo, CyTermShape> rightTerms;
            List<IValleRixShape> symShapes;
            List<CyTermShape> shapesAdded = new List<CyTermShape>();
            GenerateShapes(symbol, symbol.CompName, terminals, headerColor, paramLabel, out leftTerms, out rightTerms, out symShapes);
            ValleRixCompositeShape composite = new ValleRixCompositeShape();
            // Bounds updates are switched off while children are added and switched back on once
            // all are in.
            composite.SuspendBoundsUpdates = true;
            foreach(IValleRixShape gdeShape in symShapes)
            {
                composite.Add(gdeShape.Shape);
            }
            foreach (CyTermShape termShape in leftTerms.Values)
            {
                // Here the terminal shape itself is added, whereas UpdateSymbol collects
                // termShape.Shape.
                composite.Add(termShape);
                shapesAdded.Add(termShape);
            }
            foreach (CyTermShape termShape in rightTerms.Values)
            {
                composite.Add(termShape);
                shapesAdded.Add(termShape);
            }
            composite.SuspendBoundsUpdates = false;

            // The reported list holds left terminals first, then right terminals, each in the
            // order GenerateShapes built them.
            termShapesAdded = shapesAdded;
            return composite;
        }

        // Used to buildup either of the above shapes.
        private static void GenerateShapes(CySymbol symbol, string compName, 
                                           IEnumerable<CyTermInfo> terminals, 
                                           Color headerColor, string paramLabel, 
                                           out Dictionary<CyTermInfo, CyTermShape> leftTerms, 
                                           out Dictionary<CyTermInfo, CyTermShape> rightTerms, 
                                           out List<IValleRixShape> symShapes)
        {
            // One CyArtSupplies instance is shared by every shape created in this call.
            CyArtSupplies artSupplies = new CyArtSupplies();

            leftTerms = new Dictionary<CyTermInfo, CyTermShape>();
            rightTerms = new Dictionary<CyTermInfo, CyTermShape>();

            // These track how far the widest terminal reaches into the body on each side and are
            // used to size the body width.
            float leftContactMax = 0;
            float rightContactMax = 0;
            List<IValleRixShape> outOfBoundsShapes = new List<IValleRixShape>();

            // With the header at (0,0), the body starts one row (12) lower at (0,12) and terminals
            // at (-6,24), assuming these points are already on the 6-unit grid.
            PointF headerBoundsStart = CyGfxMethods.SnapToGrid(
                new Point(0, 0), 6f);
            PointF bodyBoundsStart = CyGfxMethods.SnapToGrid(
                new PointF(headerBoundsStart.X, headerBoundsStart.Y + HEIGHT_PER_TERM), 6f);
            PointF termBoundsStart = CyGfxMethods.SnapToGrid(
                new PointF(bodyBoundsStart.X - 6f, bodyBoundsStart.Y + HEIGHT_PER_TERM), 6f);

            // Each terminal is placed in its column at a Y of termBoundsStart.Y plus 12 for each
            // terminal already in that column; for example, the third left terminal sits at 24 +
            // 2·12 = 48.
            foreach (CyTermInfo info in terminals)
            {
                switch (info.TermDir)
                {
                    case CyTermDir.In:
                    // Bidirectional terminals share the left column with inputs.
                    case CyTermDir.Both:
                        // this both goes to the left thing is a hand wave.
                        CyTermShape leftTermShape = CySymbolEditor.CreateTermShape(symbol, new CyTerminalInfo(
                            info.TermDir, info.TermType), info.TermName ?? string.Empty, 
                            termBoundsStart.X, termBoundsStart.Y + (leftTerms.Count * HEIGHT_PER_TERM), !info.IsClockTerm, artSupplies);
                        leftTerms.Add(info, leftTermShape);
                        // Measures how far this terminal's inner part extends past the terminal's
                        // own right edge into the body.
                        leftContactMax = Math.Max(leftContactMax, leftTermShape.Peon.EditBounds.Right - leftTermShape.EditBounds.Right);

                        if (info.IsClockTerm)
                        {
                            // Draws a wedge 6 units deep on the body's left edge, centred on the
                            // clock terminal's contact: (x, y−6) to (x+6, y) to (x, y+6).
                            ValleRixPolylineShape clockShape = new ValleRixPolylineShape(
                                new PointF(bodyBoundsStart.X,
                                           leftTermShape.ContactPoint.Y - 6f),
                                new PointF(bodyBoundsStart.X + 6f,
                                           leftTermShape.ContactPoint.Y),
                                new PointF(bodyBoundsStart.X,
                                           leftTermShape.ContactPoint.Y + 6f)
                                );

                            ValleRixSheetEditor.SetupShape(clockShape, CLOCK_OUTLINE, null, true, artSupplies);
                            // Clock wedges are kept aside and appended to symShapes last, after
                            // the header, body and annotations.
                            outOfBoundsShapes.Add(clockShape);
                        }
                        break;
                    case CyTermDir.Out:
                        // Outputs are built at the same X as inputs and only shifted to the right
                        // once the body width is known.
                        CyTermShape rightTermShape = CySymbolEditor.CreateTermShape(symbol, new CyTerminalInfo(
                            info.TermDir, info.TermType), info.TermName ?? string.Empty,
                            termBoundsStart.X, termBoundsStart.Y + (rightTerms.Count * HEIGHT_PER_TERM), true, artSupplies);

                        rightTerms.Add(info, rightTermShape);
                        // Mirrors the left-side measure: how far the inner part extends past the
                        // terminal's left edge into the body.
                        rightContactMax = Math.Max(rightContactMax, rightTermShape.EditBounds.Left - rightTermShape.Peon.EditBounds.Left);
                        break;
                    case CyTermDir.Unknown:
                    // A terminal with Unknown or any other direction gets no shape here, so it is
                    // neither previewed nor added as a terminal.
                    default:
                        // Should not be here, so ignore for now.
                        break;
                }
            }

            List<CyShape> adjusetTermShapes = new List<CyShape>();
            foreach (CyTermShape termShape in rightTerms.Values)
                adjusetTermShapes.Add(termShape);
            foreach (CyTermShape termShape in leftTerms.Values)
                adjusetTermShapes.Add(termShape);
            // The union is taken before the right terminals are shifted; only its Bottom is used,
            // to size the body height.
            RectangleF termBounds = CyShape.UnionEditBounds(adjusetTermShapes);

            // 6 gives about as much room between the body and terminal contacts shapes as 
            // they are offset inside the body.
            float bodyWidth = leftContactMax + 6 + rightContactMax;
            // Make them a minimum width.
            bodyWidth = Math.Max(bodyWidth, MIN_SYMBOL_WIDTH);
            // Make width of the symbol a multiple of the height of the smallest grid item.
            bodyWidth = (float) (Math.Ceiling(bodyWidth / BODY_WIDTH_INCREMENT) * BODY_WIDTH_INCREMENT);

            // If this is much less than (terminal.Bounds.Bottom - hBounds.Location.Y) we want the rendered symbol to contain the 
            // header height.
            float bodyHeight = termBounds.Bottom + 6f - bodyBoundsStart.Y;
            bodyHeight = Math.Max(bodyHeight, MIN_BODY_HEIGHT);

            // Keep the terminal shapes inside the bounds.
            foreach (CyTermShape rightTermShape in rightTerms.Values)
                rightTermShape.MoveBy(bodyWidth + 12f, 0.0f);

            symShapes = new List<IValleRixShape>();

            // The header is one terminal row tall (12) and exactly as wide as the body beneath it.
            ValleRixRectangleShape headerShape = new ValleRixRectangleShape(headerBoundsStart, bodyWidth, HEIGHT_PER_TERM);
            // A new brush is created for each call because the header colour is a parameter.
            ValleRixSheetEditor.SetupShape(headerShape, HEADER_AND_BODY_OUTLINE, new SolidBrush(headerColor), true, artSupplies);
            symShapes.Add(headerShape);

            ValleRixRectangleShape bodyShape = new ValleRixRectangleShape(bodyBoundsStart, bodyWidth, bodyHeight);
            ValleRixSheetEditor.SetupShape(bodyShape, HEADER_AND_BODY_OUTLINE, BODY_FILL, true, artSupplies);
            symShapes.Add(bodyShape);

            StringFormat compFormat = new StringFormat();
            compFormat.LineAlignment = StringAlignment.Center;
            compFormat.Alignment = StringAlignment.Center;
            // The component name is centred both ways inside the header rectangle.
            CyAnnotation compNameAnnotation = new CyAnnotation(
                compName,
                headerShape.EditBounds, ANNOTATION_FONT, compFormat);
            ValleRixSheetEditor.SetupShape(compNameAnnotation, null, ANNOTATION_FILL, true, artSupplies);
            symShapes.Add(compNameAnnotation);

            StringFormat instFormat = new StringFormat();
            instFormat.LineAlignment = StringAlignment.Far;
            instFormat.Alignment = StringAlignment.Far;
            // Anchored at the header's top-right corner with Far alignment on both axes.
            CyAnnotation instanceNameAnnotation = new CyAnnotation(
                "`=$INSTANCE_NAME`",
                new PointF(headerShape.EditBounds.Right, headerShape.EditBounds.Top),
                ANNOTATION_FONT, instFormat);
            ValleRixSheetEditor.SetupShape(instanceNameAnnotation, null, ANNOTATION_FILL, true, artSupplies);
            // The annotation text is an expression, so it goes through symbol.Evaluate before
            // being added, as the parameter label does below.
            symbol.Evaluate(instanceNameAnnotation);
            symShapes.Add(instanceNameAnnotation);

            // The parameter label is added only when non-empty, anchored at the body's
            // bottom-right corner in a smaller font.
            if(!string.IsNullOrEmpty(paramLabel))
            {
                StringFormat paramFormat = new StringFormat();
                paramFormat.LineAlignment = StringAlignment.Near;
                paramFormat.Alignment = StringAlignment.Far;
                CyAnnotation paramAnnotation = new CyAnnotation(
                    paramLabel, 
                    new PointF(bodyShape.EditBounds.Right, bodyShape.EditBounds.Bottom), 
                    UNDER_BODY_ANNOTATION_FONT, paramFormat);
                ValleRixSheetEditor.SetupShape(paramAnnotation, null, ANNOTATION_FILL, true, artSupplies);
                symbol.Evaluate(paramAnnotation);
                symShapes.Add(paramAnnotation);
            }

            // Appended at the end, so clock wedges follow the body in the shape list and are
            // inserted after it.
            symShapes.AddRange(outOfBoundsShapes);
        }

        // Pen and Fonts that we ever need to create instance of.
        private static readonly Pen HEADER_AND_BODY_OUTLINE = new Pen(Color.Black, 1.0f) { LineJoin = LineJoin.Miter};
        /// <summary>
        /// These public header colours are for callers to pass as titleColor or headerColor;
        /// nothing in this class picks among them.
        /// </summary>
        public static readonly Color ANALOG_HEADER_COLOR = Color.FromArgb(255, 255, 128);
        public static readonly Color COMMUNICATION_HEADER_COLOR = Color.FromArgb(135, 206, 235);
        public static readonly Color DIGITAL_HEADER_COLOR = Color.FromArgb(144, 238, 144);
        public static readonly Color DISPLAY_HEADER_COLOR = Color.FromArgb(255, 222, 173);
        public static readonly Color SYSTEM_HEADER_COLOR = Color.FromArgb(255, 192, 203);
        private static readonly SolidBrush BODY_FILL = new SolidBrush(Color.Gainsboro);
        private static readonly Font ANNOTATION_FONT = new Font(FontFamily.GenericSansSerif, 10);
        private static readonly SolidBrush ANNOTATION_FILL = new SolidBrush(Color.Black);
        private static readonly Font UNDER_BODY_ANNOTATION_FONT = new Font(FontFamily.GenericSansSerif, 8);
        private static readonly Pen CLOCK_OUTLINE = new Pen(Color.Black, 1.0f) { LineJoin = LineJoin.Miter };

        /// <summary>
        /// Widths are raised to at least 72 and then rounded up to multiples of 36; bodies are at
        /// least 36 tall; each terminal row and the header take 12.
        /// </summary>
        private const float MIN_SYMBOL_WIDTH = 72;  
        private const float HEADER_HEIGHT = 12;
        private const float MIN_BODY_HEIGHT = 36;
        private const float BODY_WIDTH_INCREMENT = 36;
        private const float HEIGHT_PER_TERM = 12;

        /// <summary>
        /// Immutable description of one terminal. It defines no Equals or GetHashCode, so as a
        /// dictionary key each instance is distinct, and two entries with the same name both get
        /// shapes.
        /// </summary>
        public class CyTermInfo
        {
            public readonly string TermName;
            public readonly CyTermType TermType;
            public readonly CyTermDir TermDir;
            public readonly bool IsClockTerm;

            public CyTermInfo(string name, CyTermType type, CyTermDir dir, bool isClockTerm)
            {
                TermName = name;
                TermType = type;
                TermDir = dir;
                IsClockTerm = isClockTerm;
            }
        }
    }
}
