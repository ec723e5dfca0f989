/*
 * Represents a terminal that belongs to a symbol and ties it into the symbol's naming, undo and
 * paste handling. Create builds the terminal and assigns its name before adding it to the symbol,
 * so a rejected name leaves the symbol unchanged. The undo overrides cast the host to a typed undo
 * host, delegate to it, and then re-fix the terminal shape. Pasting gives the terminal unused HDL
 * and shape names when needed, records each rename in the name map, moves the shape, and inserts
 * the terminal.
 */
using System;
using System.Drawing;
using System.Diagnostics;
using System.Runtime.ConstrainedExecution;
using System.Runtime.InteropServices;
using NorleNo.Common.Base;

namespace NorleNo.Common.Db.GarreTec {
    [DebuggerDisplay("SymTerm Name={CanonicalName} TermType={TermType} Dir={Direction}")]
    [Guid("034E32F4-1B57-46c6-BAB5-90897B422FA0")]
    [CyTypeMapper()]
    [CySerializable(Version = 1)]
    public class CySymbolTerminal : CyTerminal {
        /// <summary>
        /// On a name error, symTerm is set to null and the error is returned without inserting
        /// anything.
        /// </summary>
        public static CyErr Create(CySymbol symbol, string name, CyTermDir direction, CyTermType type, string defVlogValue, out CySymbolTerminal symTerm) {
            symTerm = new CySymbolTerminal(symbol, direction, type, defVlogValue);
            CyErr err = symTerm.JamUserGivenName(name);
            if(err.IsNotOk) {
                symTerm = null;
                return err;
            }
            symbol.InsertTerminal(symTerm);
            return CyErr.Ok;
        }

        protected CySymbolTerminal(CySymbol symbol, CyTermDir direction, CyTermType type, string defVlogValue)
            : base(symbol, direction, type, defVlogValue) { }

        protected CySymbolTerminal(CyArchiver ar)
            : base(ar) { }

        /// <summary>
        /// Only the copy constructor carries over the connection flag, so the other constructors
        /// leave it false.
        /// </summary>
        protected CySymbolTerminal(CySymbolTerminal copy)
            : base(copy) { m_requireConnectionIfVisible = copy.m_requireConnectionIfVisible; }

        private bool m_requireConnectionIfVisible;

        /// <summary>
        /// Whether an instance's terminal must be connected wherever it is shown.
        /// </summary>
        public bool RequireConnectionIfVisible {
            get { return m_requireConnectionIfVisible; }
            // The terminal is marked modified on every assignment, even when the value does not
            // change.
            set { m_requireConnectionIfVisible = value; SetIsModified(); }
        }

        public override bool IsInstTerminal { get { return false; } }
        public override bool IsSchematicTerminal { get { return false; } }
        /// <summary>
        /// This throws InvalidCastException if the model is not a CySymbol.
        /// </summary>
        private CySymbol Symbol { get { return (CySymbol)this.Model; } }

        protected override void RemoveCommon() {
            Symbol.RemoveCommon(this);
        }

        protected override void InsertCommon() {
            Symbol.InsertCommon(this);
        }

        public override ICyUndoObj UndoInsert(ICyUndoHost host) {
            // The host must implement the typed undo host, because a null from the cast would fail
            // on the next line.
            ICyUndoHost<CySymbolTerminal> ssHost = host as ICyUndoHost<CySymbolTerminal>;
            return ssHost.UndoInsert(this);
        }

        public override ICyUndoObj UndoRemove(ICyUndoHost host) {
            ICyUndoHost<CySymbolTerminal> ssHost = host as ICyUndoHost<CySymbolTerminal>;
            CyTerminal undoObj = ssHost.UndoRemove(this);
            // Need to patch terminals
            if(TermShape != null)
                TermShape.FixupAfterPasteOrUndo();
            return undoObj;
        }

        public override ICyUndoObj UndoModify(ICyUndoHost host) {
            ICyUndoHost<CySymbolTerminal> ssHost = host as ICyUndoHost<CySymbolTerminal>;
            CyTerminal undoObj = ssHost.UndoModify(this);
            // Need to patch terminals
            if(TermShape != null)
                TermShape.FixupAfterPasteOrUndo();
            return undoObj;
        }

        public override ICyUndoObj CopyForUndo() {
            // When a shape exists, the copy's shape is pointed back at the copy before validation.
            CySymbolTerminal term = new CySymbolTerminal(this);
            if(TermShape != null)
                term.TermShape.pvt_SetTerminal(term);
            term.AssertValid();
            return term;
        }

        public override void RemoveFromHost(ICyUndoHost host) {
            // The host must be a CySymbol.
            CySymbol sym = host as CySymbol;
            sym.RemoveTerminal(this);
        }

        public override CyErr PasteIntoTarget(ICyPasteTarget tgt, PointF delta, CyNameChangeMap nameMap, CyPasteType type) {
            CySymbol sym = tgt as CySymbol;
            // For an HDL name clash, the name is trimmed and its counter suffix removed, "_" is
            // added, and the symbol picks a free name, to which NameSuffix is appended. The old
            // and new names are recorded under HDL.
            if(!sym.IsAvailableHdlName(UserGivenBaseName)) {
                // Force a change
                string canonBaseName = CyBasic.StripCounterSuffix(UserGivenBaseName.Trim());
                string availName = sym.GetAvailableHdlName(canonBaseName + "_") + NameSuffix;
                nameMap.Add(CyNamespace.HDL, UserGivenName, availName);
                SetUserGivenName(availName);
            }
            // A shape name clash is resolved in the same way, and the rename is recorded under
            // SHAPE.
            if(!sym.IsAvailableShapeName(Carton.ShapeName)) {
                string availName = sym.GetAvailableShapeName();
                nameMap.Add(CyNamespace.SHAPE, Carton.ShapeName, availName);
                Carton.ShapeName = availName;
            }
            // The shape is fixed up before its annotation is set to the possibly new name and it
            // is moved by the paste offset.
            if(TermShape != null) {
                TermShape.ClearZorder();
                TermShape.FixupAfterPasteOrUndo();
                TermShape.Annotation.JamEditText(UserGivenName);
                TermShape.MoveBy(delta.X, delta.Y);
            }
            // Insertion comes last, after both names are free in the target.
            sym.InsertTerminal(this);
            AssertValid();
            return CyErr.Ok;
        }

        public override bool CanPasteIntoTarget(ICyPasteTarget tgt) {
            return tgt is CySymbol;
        }

        /// <summary>
        /// Nothing needs updating here when other pasted items are renamed.
        /// </summary>
        public override void PastedItemsRenamed(CyNameChangeMap nameMap) { }

        public void Dispose()
        {
            // Only the shape is disposed, and only when one exists.
            if (TermShape != null) TermShape.Dispose();
        }
    }
}
