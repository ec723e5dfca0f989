/*
 * Models a port of a schematic and the ways it enters and leaves one. Create names a new terminal
 * and inserts it only when the name is accepted. Inserting or removing the terminal adds or drops
 * the signal it drives, and insertion also rechecks the match with the symbol's terminals. The
 * undo, paste and disable members hand the work to the schematic or the undo host, then fix up the
 * terminal's shape, which this object disposes.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using NorleNo.Common.Base;
using NorleNo.Common.GdeGfxlib;

namespace NorleNo.Common.Db.GarreTec
{
    /// <summary>
    /// A port of a schematic: its name drives the signal of the same name, and it matches a
    /// terminal of the component's symbol.
    /// </summary>
    [Guid("5E2A9C71-3D8F-4B64-A7E0-1F6C4B9D2E58")]
    [CyTypeMapper]
    [CySerializable(Version = 1)]
    public class CySchematicTerminal : CyTerminal, ICyDisableable, IDisposable, ICySchematicItem
    {
        /// <summary>
        /// The terminal found again by its name under the instance path of its schematic.
        /// </summary>
        string ICySchematicItem.GuidPath
        {
            get
            {
                CySchematic sch = Model as CySchematic;
                // With no schematic or no parent instance the path is the bare canonical name;
                // under an instance whose path is P, a terminal named x gives P/x.
                return sch == null || sch.ParentInst == null ? CanonicalName : sch.ParentInst.InstGuidPath + "/" + CanonicalName;
            }
        }

        CyDocLoc ICySchematicItem.CreateDocLoc()
        {
            CySchematic sch = Model as CySchematic;
            // A terminal whose model is not a schematic has no document location and yields null.
            return sch == null ? null : sch.CreateDocLoc(this);
        }

        protected CySchematicTerminal(CySchematic schematic, CyTermDir direction, CyTermType type)
            : base(schematic, direction, type, null)
        {
        }

        protected CySchematicTerminal(CyArchiver ar)
            : base(ar)
        {
        }

        protected CySchematicTerminal(CySchematicTerminal copy)
            : base(copy)
        {
        }

        /// <summary>
        /// Makes a terminal of the schematic with the name and inserts it, as a symbol terminal is
        /// made; a terminal whose name is refused is neither returned nor inserted.
        /// </summary>
        public static CyErr Create(CySchematic schematic, string name, CyTermDir direction, CyTermType type, out CySchematicTerminal terminal)
        {
            terminal = new CySchematicTerminal(schematic, direction, type);
            // On a refused name the new object is dropped and the caller gets null with the error;
            // the schematic is touched only once the name is accepted.
            CyErr err = terminal.JamUserGivenName(name);
            if (err.IsNotOk)
            {
                terminal = null;
                return err;
            }
            schematic.InsertTerminal(terminal);
            return CyErr.Ok;
        }

        public override bool IsInstTerminal { get { return false; } }
        public override bool IsSchematicTerminal { get { return true; } }

        private CySchematic Schematic
        {
            get { return Model as CySchematic; }
        }

        /// <summary>
        /// A renamed terminal keeps its place in the schematic's list: the signal of the new name
        /// is driven, and the match with the symbol's terminals is checked again.
        /// </summary>
        protected override void InsertCommon()
        {
            InsertSignalCreator();
            // Requires Model to be a CySchematic, since Schematic is a plain cast that gives null
            // otherwise.
            Schematic.CheckSymSchTermMatch();
        }

        protected override void RemoveCommon()
        {
            // Removal only drops the signal; the symbol match is not checked again here.
            RemoveSignalCreator();
        }

        /// <summary>
        /// Whether the name may be given to this terminal in the schematic: a valid name of the
        /// same kind that no other item of another kind uses.
        /// </summary>
        public CyErr IsMergableName(string name, CySchematic schematic)
        {
            string checkedName;
            // The name is checked against the schematic passed in, not the terminal's own model;
            // its base name, parsed as a net name, must not be an instance name.
            CyErr err = IsValidUserName(name, out checkedName);
            if (err.IsNotOk) return err;
            GarreTecName parsed = new GarreTecName(checkedName, GarreTecNameType.NETNAME);
            if (schematic.GetInstByName(parsed.BaseName) != null)
            {
                return new CyErr("The name '{0}' is already in use as an instance name.", checkedName);
            }
            return CyErr.Ok;
        }

        public CySchematicTerminal CopyForElaboration(CySchematic copy)
        {
            CySchematicTerminal term = new CySchematicTerminal(this);
            // The copy is pointed at the elaborated schematic but is not inserted into it.
            term.Model = copy;
            return term;
        }

        #region Undo
        public override ICyUndoObj UndoInsert(ICyUndoHost host)
        {
            // The explicit cast throws InvalidCastException when the host is not an undo host for
            // schematic terminals.
            return ((ICyUndoHost<CySchematicTerminal>)host).UndoInsert(this);
        }

        public override ICyUndoObj UndoRemove(ICyUndoHost host)
        {
            ICyUndoObj obj = ((ICyUndoHost<CySchematicTerminal>)host).UndoRemove(this);
            // Once the host has restored the terminal, its shape is fixed up as after a paste.
            if (TermShape != null) TermShape.FixupAfterPasteOrUndo();
            return obj;
        }

        public override ICyUndoObj UndoModify(ICyUndoHost host)
        {
            ICyUndoObj obj = ((ICyUndoHost<CySchematicTerminal>)host).UndoModify(this);
            if (TermShape != null) TermShape.FixupAfterPasteOrUndo();
            return obj;
        }

        public override ICyUndoObj CopyForUndo()
        {
            CySchematicTerminal term = new CySchematicTerminal(this);
            // When the copy has a shape, that shape is pointed at the copy, so the snapshot and
            // its shape refer to each other.
            if (term.TermShape != null) term.TermShape.pvt_SetTerminal(term);
            return term;
        }

        public override void RemoveFromHost(ICyUndoHost host)
        {
            CySchematic sch = host as CySchematic;
            // Any other kind of host is ignored.
            if (sch != null) sch.RemoveTerminal(this);
        }
        #endregion

        #region Paste
        public override CyErr PasteIntoTarget(ICyPasteTarget tgt, PointF delta, CyNameChangeMap nameMap, CyPasteType type)
        {
            CySchematic sch = tgt as CySchematic;
            if (sch == null) return new CyErr("A schematic terminal can only be pasted into a schematic.");
            // The terminal takes the target as its model before any name is checked or changed.
            Model = sch;
            if (sch.IsAvailableTermName(UserGivenName).IsNotOk)
            {
                // A taken name is rebuilt: the trimmed base name loses its counter suffix and gets
                // "_" appended, the schematic picks a free HDL name from that, and the original
                // NameSuffix is put back. The old-to-new pair is recorded under HDL.
                string canonBaseName = CyBasic.StripCounterSuffix(UserGivenBaseName.Trim());
                string availName = sch.GetAvailableHdlName(canonBaseName + "_") + NameSuffix;
                nameMap.Add(CyNamespace.HDL, UserGivenName, availName);
                JamUserGivenName(availName);
            }
            // A carton whose shape name is taken gets a fresh name from the schematic, recorded
            // under SHAPE.
            if (Carton != null && !sch.IsAvailableShapeName(Carton.ShapeName))
            {
                string availName = sch.GetAvailableShapeName();
                nameMap.Add(CyNamespace.SHAPE, Carton.ShapeName, availName);
                Carton.ShapeName = availName;
            }
            // The pasted carton lands on the schematic's active sheet.
            if (Carton != null) Carton.pvt_SetSheet(sch.ActiveSheet);
            if (TermShape != null)
            {
                // The old drawing position is cleared, the shape is fixed up and its annotation
                // retitled with the possibly new name; only then is it moved by the paste offset.
                TermShape.ClearZorder();
                TermShape.FixupAfterPasteOrUndo();
                if (TermShape.Annotation != null) TermShape.Annotation.JamEditText(UserGivenName);
                TermShape.MoveBy(delta.X, delta.Y);
            }
            // Insertion comes last, so it sees the final names.
            sch.InsertTerminal(this);
            return CyErr.Ok;
        }

        public override bool CanPasteIntoTarget(ICyPasteTarget tgt)
        {
            return tgt is CySchematic;
        }

        public override void PastedItemsRenamed(CyNameChangeMap nameMap)
        {
        }
        #endregion

        #region ICyDisableable
        public int Zorder
        {
            // A terminal without a shape reports -1 and ignores a new z-order.
            get { return TermShape == null ? -1 : TermShape.Zorder; }
            set { if (TermShape != null) TermShape.pvt_SetZorder(value); }
        }

        public void EnableOnSheet(CySchematic schematic)
        {
            schematic.EnableSchematicTerm(this);
        }

        public void DisableOnSheet(CySchematic schematic)
        {
            schematic.DisableSchematicTerm(this);
        }

        public CyMergeInfo GetMergeInfo(CySchematic schematic)
        {
            return new CyMergeInfo(CyMergeInfo.InfoType.SCH_TERM, "Terminal", UserGivenName, string.Empty, this);
        }

        public void ApplyMergeInfo(string s)
        {
            // Merge info carries the user-given name, and applying it renames the terminal through
            // SetUserGivenName.
            SetUserGivenName(s);
        }
        #endregion

        public void Dispose()
        {
            if (TermShape != null) TermShape.Dispose();
        }
    }
}
