using System;
using System.Drawing;
using System.Runtime.InteropServices;
using NorleNo.Common.Base;
using NorleNo.Common.GdeGfxlib;

namespace NorleNo.Common.Db.GarreTec
{
    /// <summary>
    /// A carton that is itself the undoable, pastable item: a plain drawing shape, a wire, a
    /// sheet connector, a UDB item. Derived crates override the undo and paste steps where the
    /// document keeps them in lists of its own.
    /// </summary>
    [Guid("A92D4F61-7E3B-4C18-85A6-2D9F1B7E4C03")]
    [CyTypeMapper]
    [CySerializable(Version = 1)]
    public partial class CyCrate : CyCarton, ICyUndoObj, ICyPastable, ICyCartonOwner, ICyDisableable
    {
        [CyNonSerializable]
        private int m_undoObjId;
        [CyNonSerializable]
        private ICyUndoHost m_undoHost;

        public CyCrate(CyShape shape)
            : base(shape, null)
        {
        }

        public CyCrate(CyCrate copy)
            : base(copy)
        {
            m_undoObjId = copy.m_undoObjId;
        }

        protected CyCrate(CyArchiver ar)
            : base(ar)
        {
        }

        public override ICyUndoObj UndoObj
        {
            get { return this; }
        }

        public CyCarton Carton
        {
            get { return this; }
        }

        public int Zorder
        {
            get { return Shape == null ? -1 : Shape.Zorder; }
            set { if (Shape != null) Shape.pvt_SetZorder(value); }
        }

        public virtual void AssertValid()
        {
            ZalroVio.Assert(Shape == null || ReferenceEquals(Shape.Tag, this) || Shape.Tag is CyCarton);
        }

        #region Owner
        /// <summary>
        /// Called when the crate joins its document (its undo host): the carton is registered in
        /// the model and its shape shown on its sheet.
        /// </summary>
        public virtual void AcceptOwner()
        {
            CySsModel model = m_undoHost as CySsModel;
            if (model != null) model.InsertCarton(this);
            if (Shape != null) Shape.Tag = this;
        }

        /// <summary>
        /// Called when the crate leaves its document: its shape leaves the sheet.
        /// </summary>
        public virtual void RejectOwner()
        {
            if (SsModel != null) SsModel.RemoveCarton(this);
        }
        #endregion

        #region ICyUndoObj
        public int UndoObjId
        {
            get { return m_undoObjId; }
            set { m_undoObjId = value; }
        }

        public ICyUndoHost UndoHost
        {
            get { return m_undoHost; }
            set { m_undoHost = value; }
        }

        public void SetIsModified()
        {
            if (m_undoHost != null) m_undoHost.SetIsModified(this);
        }

        public virtual ICyUndoObj UndoInsert(ICyUndoHost host)
        {
            return ((ICyUndoHost<CyCrate>)host).UndoInsert(this);
        }

        public virtual ICyUndoObj UndoRemove(ICyUndoHost host)
        {
            return ((ICyUndoHost<CyCrate>)host).UndoRemove(this);
        }

        public virtual ICyUndoObj UndoModify(ICyUndoHost host)
        {
            return ((ICyUndoHost<CyCrate>)host).UndoModify(this);
        }

        /// <summary>
        /// A copy of the crate with a copy of its shape, kept by the undo stack.
        /// </summary>
        public virtual ICyUndoObj CopyForUndo()
        {
            return new CyCrate(this);
        }

        public virtual void RemoveFromHost(ICyUndoHost host)
        {
            CySsModel model = host as CySsModel;
            if (model != null) model.RemoveCrate(this);
        }
        #endregion

        #region ICyPastable
        public virtual void SerializeForPaste(CyArchiver ar)
        {
            ar.Serialize(this);
        }

        /// <summary>
        /// Moves the shape by delta and puts the crate into the target document, on its active
        /// sheet.
        /// </summary>
        public virtual CyErr PasteIntoTarget(ICyPasteTarget tgt, PointF delta, CyNameChangeMap nameMap, CyPasteType type)
        {
            if (Shape != null && (delta.X != 0.0f || delta.Y != 0.0f)) Shape.MoveBy(delta.X, delta.Y);
            CySsModel target = tgt as CySsModel;
            if (target != null) pvt_SetSheet(target.ActiveSheet);
            return _pasteIntoTarget(tgt, nameMap, type);
        }

        protected virtual CyErr _pasteIntoTarget(ICyPasteTarget tgt, CyNameChangeMap nameMap, CyPasteType type)
        {
            ZalroVio.SuppressUnused(type);
            CySsModel model = tgt as CySsModel;
            if (model == null) return new CyErr("The item cannot be pasted here.");
            if (!model.IsAvailableShapeName(ShapeName))
            {
                string newName = model.GetAvailableShapeName();
                nameMap.Add(CyNamespace.SHAPE, ShapeName, newName);
                ShapeName = newName;
            }
            if (Shape != null) Shape.ClearZorder();
            model.InsertCrate(this);
            return CyErr.Ok;
        }

        public virtual bool CanPasteIntoTarget(ICyPasteTarget tgt)
        {
            return tgt is CySsModel;
        }

        public virtual void PastedItemsRenamed(CyNameChangeMap nameMap)
        {
        }

        public virtual CyShape GetTemporaryShape(ICyPasteTarget tgt)
        {
            return Shape;
        }

        public virtual void WhackForPaste(CyWhackState state)
        {
        }

        public virtual void CleanupAfterPaste(CyWhackState state)
        {
        }
        #endregion

        #region Disabled sheets
        public virtual void EnableOnSheet(CySchematic schematic)
        {
            schematic.EnableCrate(this);
        }

        public virtual void DisableOnSheet(CySchematic schematic)
        {
            schematic.DisableCrate(this);
        }

        public virtual CyMergeInfo GetMergeInfo(CySchematic schematic)
        {
            return null;
        }

        public virtual void ApplyMergeInfo(string s)
        {
        }
        #endregion
    }
}
