/*
 * Wraps a sheet connector shape as a crate that a schematic can own, paste and undo. The shape is
 * handed to the CyCrate base and read back from GdeShape. Changes of ownership are passed on to
 * the shape's connection registration. Pasting inserts the connector into the schematic, renaming
 * it first if its name is taken. Undo calls cast the host to a typed host and then rebuild the
 * shape's styles.
 */
namespace NorleNo.Common.Db.GarreTec
{
    using NorleNo.Common.Base;
    using NorleNo.Common.GdeGfxlib;
    using System;
    using System.Runtime.InteropServices;

    [CyTypeMapper]
    [CySerializable(Version=1), Guid("080E4591-4954-456f-AC1A-08D6D6BB2A10")]
    public class CySheetConn : CyCrate, ICyDisableable
    {
        public CySheetConn(CySheetConnShape sheetConn) : base(sheetConn)
        {
        }

        protected CySheetConn(CyArchiver ar) : base(ar)
        {
        }

        public CySheetConn(CySheetConn copy) : base(copy)
        {
        }

        /// <summary>
        /// After the base accepts ownership, the shape takes a connection node from the schematic
        /// and becomes a merge candidate; nothing more happens when there is no shape.
        /// </summary>
        public override void AcceptOwner()
        {
            base.AcceptOwner();
            if (this.SheetConnShape != null)
            {
                this.SheetConnShape.AcceptConnectable();
            }
        }

        /// <summary>
        /// Only a schematic accepts a pasted sheet connector; any other target gives false.
        /// </summary>
        public override bool CanPasteIntoTarget(ICyPasteTarget tgt)
        {
            return (tgt is CySchematic);
        }

        /// <summary>
        /// tgt is not used; the styles are set up so the preview draws with the current
        /// preferences.
        /// </summary>
        public override CyShape GetTemporaryShape(ICyPasteTarget tgt)
        {
            this.SheetConnShape.SetupStyles();
            return this.SheetConnShape;
        }

        /// <summary>
        /// The copy is checked with AssertValid before it goes to the undo system.
        /// </summary>
        public override ICyUndoObj CopyForUndo()
        {
            CySheetConn conn = new CySheetConn(this);
            conn.AssertValid();
            return conn;
        }

        public override void EnableOnSheet(CySchematic schematic)
        {
            schematic.EnableSheetCon(this);
        }

        public override void DisableOnSheet(CySchematic schematic)
        {
            schematic.DisableSheetConn(this);
        }

        /// <summary>
        /// Mirrors AcceptOwner: the shape gives up its connection node and stops being a merge
        /// candidate.
        /// </summary>
        public override void RejectOwner()
        {
            base.RejectOwner();
            if (this.SheetConnShape != null)
            {
                this.SheetConnShape.RejectConnectable();
            }
        }

        /// <summary>
        /// host is not used; removal goes through the schematic taken from SsModel.
        /// </summary>
        public override void RemoveFromHost(ICyUndoHost host)
        {
            this.Schematic.RemoveSheetConn(this);
        }

        /// <summary>
        /// The cast throws InvalidCastException if host is not an ICyUndoHost&lt;CySheetConn&gt;.
        /// </summary>
        public override ICyUndoObj UndoInsert(ICyUndoHost host)
        {
            ICyUndoHost<CySheetConn> host2 = (ICyUndoHost<CySheetConn>) host;
            return host2.UndoInsert(this);
        }

        /// <summary>
        /// The host applies the change, then this instance's shape rebuilds its styles; the object
        /// returned comes from the host.
        /// </summary>
        public override ICyUndoObj UndoModify(ICyUndoHost host)
        {
            ICyUndoHost<CySheetConn> host2 = (ICyUndoHost<CySheetConn>) host;
            CySheetConn conn = host2.UndoModify(this);
            if (this.SheetConnShape != null)
            {
                this.SheetConnShape.SetupStyles();
            }
            return conn;
        }

        public override ICyUndoObj UndoRemove(ICyUndoHost host)
        {
            ICyUndoHost<CySheetConn> host2 = (ICyUndoHost<CySheetConn>) host;
            CySheetConn conn = host2.UndoRemove(this);
            if (this.SheetConnShape != null)
            {
                this.SheetConnShape.SetupStyles();
            }
            return conn;
        }

        private CySchematic Schematic
        {
            get
            {
                return (CySchematic) base.SsModel;
            }
        }

        public CySheetConnShape SheetConnShape
        {
            get
            {
                return (CySheetConnShape) base.GdeShape;
            }
        }

        /// <summary>
        /// True when the computed name ends in ']'; for example "data[7:0]" gives true, "data"
        /// gives false, and a null name gives false.
        /// </summary>
        public bool IsWide
        {
            get
            {
                return this.SheetConnShape.EffectiveName != null && this.SheetConnShape.EffectiveName.EndsWith("]");
            }
        }

        /// <summary>
        /// Expects a CySchematic as checked by CanPasteIntoTarget. If the shape name is taken, a
        /// fresh one is fetched, the old-to-new pair is recorded in nameMap under the SHAPE
        /// namespace, and only then is the connector inserted.
        /// </summary>
        protected override CyErr _pasteIntoTarget(ICyPasteTarget tgt, CyNameChangeMap nameMap, CyPasteType type)
        {
            CySchematic schematic = tgt as CySchematic;
            this.SheetConnShape.SetupStyles();
            if (!schematic.IsAvailableShapeName(base.ShapeName))
            {
                string availableShapeName = schematic.GetAvailableShapeName();
                nameMap.Add(CyNamespace.SHAPE, base.ShapeName, availableShapeName);
                base.ShapeName = availableShapeName;
            }
            schematic.InsertSheetConn(this);
            return CyErr.Ok;
        }
    }
}
