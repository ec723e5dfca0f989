/*
 * Holds a sheet template's size, drawing bounds, names, filenames, description and location as an
 * undoable record, and defines a lightweight undo proxy that wraps a CySheetTemplate. The record's
 * insert, remove and modify undo calls cast the host to CySheetTemplate and hand themselves to its
 * matching method. Undo snapshots come from the copy constructor, while cloning goes through the
 * helper-aware constructor and the Cloner method. The proxy forwards insert and remove to a host
 * typed for proxies and treats modify, copy and host removal as no-ops.
 */
using NorleNo.Common.Base;
using NorleNo.Common.Db;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;

namespace NorleNo.Common.Db.GarreTec
{
    [CySerializable(Version = 2)]
    [CyTypeMapper]
    [Guid("146039A8-7F2C-48e0-AD89-9A124C33A8E0")]
    public class CySheetTemplateData : CyUndoObjImpl
    {
        private CySheetSize           m_sheetSize;
        private CyRectangleF          m_drawingBounds;
        private string                m_displayName;
        private string                m_description;
        private CyPointF              m_location;
        private String                m_shortFilename;
        private String                m_canonicalFilename;

        public CyPointF Location
        {
            get { return m_location; }
            set { m_location = value; }
        }
        public CySheetSize SheetSize
        {
            get { return m_sheetSize; }
            set { m_sheetSize = value; }
        }
        public CyRectangleF DrawingBounds
        {
            get { return m_drawingBounds; }
            set { m_drawingBounds = value; }
        }
        public string DisplayName
        {
            get { return m_displayName; }
            set { m_displayName = value; }
        }
        public string ShortFilename
        {
            get { return m_shortFilename; }
            set { m_shortFilename = value; }
        }
        public string CanonicalFilename
        {
            get { return m_canonicalFilename; }
            set { m_canonicalFilename = value; }
        }
        public String Description
        {
            get { return m_description; }
            set { m_description = value; }
        }
        /// <summary>
        /// The archiver argument is not read; only the location is set, to the origin, and every
        /// other field keeps its default.
        /// </summary>
        protected CySheetTemplateData(CyArchiver ar)
        {
            ZalroVio.SuppressUnused(ar);
            InitNonSerializable();
        }
        private void InitNonSerializable()
        {
            m_location = new CyPointF(0, 0);
        }

        public CySheetTemplateData()
        {
        }
        /// <summary>
        /// Builds an undo snapshot: sheet size, drawing bounds and location are rebuilt as new
        /// objects from the source's values, while the strings are assigned directly.
        /// </summary>
        public CySheetTemplateData(CySheetTemplateData copy) : base(copy)
        {
            m_sheetSize = new CySheetSize(copy.SheetSize);
            m_drawingBounds = new CyRectangleF(copy.DrawingBounds.RectangleF);
            m_description = copy.Description;
            m_displayName = copy.DisplayName;
            m_shortFilename = copy.ShortFilename;
            m_canonicalFilename = copy.CanonicalFilename;
            m_location = new CyPointF(copy.Location.PointF);
        }
        /// <summary>
        /// Unlike the copy constructor, drawing bounds and location are assigned from the source
        /// rather than rebuilt; only the sheet size gets a new object.
        /// </summary>
        protected CySheetTemplateData(CySheetTemplateData src, ICyCloneHelper helper) : base(src, helper)
        {
            InitNonSerializable();
            m_sheetSize = new CySheetSize(src.m_sheetSize);
            m_drawingBounds = src.m_drawingBounds;
            m_displayName = src.m_displayName;
            m_description = src.m_description;
            // This overwrites the origin set by InitNonSerializable above, so the clone keeps the
            // source's location.
            m_location = src.m_location;
            m_shortFilename = src.m_shortFilename;
            m_canonicalFilename = src.m_canonicalFilename;
        }
        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        [CyClonerV2()]
        private CySheetTemplateData Cloner(ICyCloneHelper helper)
        {
            CySheetTemplateData result = new CySheetTemplateData(this, helper);
            return result;
        }
        public override ICyUndoObj UndoInsert(ICyUndoHost host)
        {
            // Casting through object lets any host type compile; at run time the host must be a
            // CySheetTemplate or the cast throws.
            CySheetTemplate template = (CySheetTemplate)(object)host;
            return template.UndoInsert(this);
        }
        public override ICyUndoObj UndoRemove(ICyUndoHost host)
        {
            CySheetTemplate template = (CySheetTemplate)(object)host;
            return template.UndoRemove(this);
        }
        public override ICyUndoObj UndoModify(ICyUndoHost host)
        {
            CySheetTemplate template = (CySheetTemplate)(object)host;
            return template.UndoModify(this);
        }
        /// <summary>
        /// Undo copies are taken with the copy constructor, so the snapshot holds its own size,
        /// bounds and location objects.
        /// </summary>
        public override ICyUndoObj CopyForUndo()
        {
            return new CySheetTemplateData(this);
        }
        /// <summary>
        /// Always throws, so undo code must never ask this record to remove itself from a host.
        /// </summary>
        public override void RemoveFromHost(ICyUndoHost host)
        {
            throw new System.Exception("calling this doesn't make sense");
        }
    }
    /// <summary>
    /// Stands in for a CySheetTemplate on undo stacks, holding only the reference passed to its
    /// constructor.
    /// </summary>
    public class CySheetTemplateUndoProxy : CyUndoObjImpl
    {
        private CySheetTemplate m_template;

        public CySheetTemplate Template
        {
            get { return m_template; }
        }

        public CySheetTemplateUndoProxy(CySheetTemplate template)
        {
            m_template = template;
        }

        public override ICyUndoObj UndoInsert(ICyUndoHost host)
        {
            // The host must implement ICyUndoHost<CySheetTemplateUndoProxy>; the result returned
            // is whatever that host's UndoInsert gives back.
            ICyUndoHost<CySheetTemplateUndoProxy> undoHost = host as ICyUndoHost<CySheetTemplateUndoProxy>;
            CySheetTemplateUndoProxy result = undoHost.UndoInsert(this);
            return result;
        }
        public override ICyUndoObj UndoRemove(ICyUndoHost host)
        {
            ICyUndoHost<CySheetTemplateUndoProxy> undoHost = host as ICyUndoHost<CySheetTemplateUndoProxy>;
            CySheetTemplateUndoProxy result = undoHost.UndoRemove(this);
            return result;

        }
        /// <summary>
        /// Modifying has no undo action here: null is returned and the host is not touched.
        /// </summary>
        public override ICyUndoObj UndoModify(ICyUndoHost host)
        {
            return null;
        }
        /// <summary>
        /// No snapshot is made for a proxy; null is returned instead of a copy.
        /// </summary>
        public override ICyUndoObj CopyForUndo()
        {
            return null;
        }
        public override void RemoveFromHost(ICyUndoHost host)
        {
        }
    }
}
