using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using NorleNo.Common.Base;
using NorleNo.Common.GdeGfxlib;

namespace NorleNo.Common.Db.GarreTec
{
    /// <summary>
    /// Holds one shape of a document: its unique shape name, the sheet and layer it is drawn on,
    /// and its tags. The undoable item the shape belongs to (an instance, a terminal, or the
    /// carton itself for a crate) is UndoObj. The shape's Tag points back to its carton.
    /// </summary>
    [Guid("6C1F8A24-B35E-4D97-A0C2-8E4B7D1F3A59")]
    [CyTypeMapper]
    [CySerializable(Version = 1)]
    public partial class CyCarton
    {
        private string m_shapeName;
        private CySheet m_sheet;
        private GarreTecLayer m_layer = GarreTecLayer.Default;
        private CyShape m_shape;
        private CyVector<string> m_shapeTags;
        private ICyUndoObj m_owner;

        [CyNonSerializable]
        private CySsModel m_model;

        protected CyCarton(CyArchiver ar)
        {
            ZalroVio.SuppressUnused(ar);
        }

        /// <summary>
        /// A carton for the shape of an undoable item (owner); a crate passes null and is its
        /// own undoable item.
        /// </summary>
        public CyCarton(CyShape shape, ICyUndoObj owner)
        {
            m_owner = owner;
            SetShape(shape);
        }

        /// <summary>
        /// A copy with a copy of the shape (for undo, and for the wires a merge makes); it joins a
        /// model when it is inserted.
        /// </summary>
        protected CyCarton(CyCarton copy)
        {
            m_shapeName = copy.m_shapeName;
            m_sheet = copy.m_sheet;
            m_layer = copy.m_layer;
            SetShape(copy.m_shape == null ? null : (CyShape)copy.m_shape.Clone());
            // The copy keeps the shape's place in the drawing order, where undo puts it back.
            if (m_shape != null) m_shape.pvt_SetZorder(copy.m_shape.Zorder);
            m_shapeTags = copy.m_shapeTags == null ? null : new CyVector<string>(copy.m_shapeTags);
            m_owner = copy.m_owner;
        }

        [CyOnDeserializationFixupV2]
        [CyOnDeserializationFixup]
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        private void CartonDeserializationFixup(CyInstanceDesc inst, CyClassDesc oldCD)
        {
            ZalroVio.SuppressUnused(inst);
            ZalroVio.SuppressUnused(oldCD);
            if (m_shape != null) m_shape.Tag = this;
        }

        /// <summary>
        /// Replaces the shape the carton holds.
        /// </summary>
        protected void SetShape(CyShape shape)
        {
            m_shape = shape;
            if (shape != null) shape.Tag = this;
        }

        public string ShapeName
        {
            get { return m_shapeName; }
            set
            {
                string old = m_shapeName;
                m_shapeName = value;
                if (m_model != null && old != value) m_model.pvt_RenameCarton(this, old);
            }
        }

        public CySheet Sheet
        {
            get { return m_sheet; }
        }

        public int SheetIndex
        {
            get { return m_sheet == null ? -1 : m_sheet.SheetIndex; }
        }

        internal void pvt_SetSheet(CySheet sheet)
        {
            m_sheet = sheet;
        }

        public GarreTecLayer Layer
        {
            get { return m_layer; }
            set { m_layer = value; }
        }

        public CyShape Shape
        {
            get { return m_shape; }
        }

        public IValleRixShape GdeShape
        {
            get { return m_shape as IValleRixShape; }
        }

        public CySsModel SsModel
        {
            get { return m_model; }
        }

        internal void pvt_SetModel(CySsModel model)
        {
            m_model = model;
            if (m_shape != null) m_shape.Tag = this;
        }

        /// <summary>
        /// The undoable item the shape belongs to.
        /// </summary>
        public virtual ICyUndoObj UndoObj
        {
            get { return m_owner; }
        }

        internal void pvt_SetOwner(ICyUndoObj owner)
        {
            m_owner = owner;
        }

        public ICyPastable Pastable
        {
            get { return UndoObj as ICyPastable; }
        }

        public IEnumerable<string> ShapeTags
        {
            get { return m_shapeTags ?? (IEnumerable<string>)new string[0]; }
            set { m_shapeTags = value == null ? null : new CyVector<string>(value); if (UndoObj != null) UndoObj.SetIsModified(); }
        }

        public string ShapeTagsAsString
        {
            get { return string.Join(", ", new List<string>(ShapeTags).ToArray()); }
        }

        /// <summary>
        /// Removes the item the shape belongs to from its document, as an undoable step of the
        /// editor.
        /// </summary>
        public static void DeleteShapeFromHost(IDrateZaupporter editor, CyShape shape)
        {
            CyCarton carton = shape.Tag as CyCarton;
            if (carton == null) return;
            ICyUndoObj undoObj = carton.UndoObj;
            if (undoObj == null) return;
            editor.PushRemove(undoObj);
            undoObj.RemoveFromHost(editor.Model);
        }
    }
}
