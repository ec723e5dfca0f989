using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;
using NorleNo.Common.Base;
using NorleNo.Common.GdeGfxlib;
using NorleNo.Framework;

namespace NorleNo.Common.Db.GarreTec
{
    /// <summary>
    /// One sheet (page) of a document. It has a name, a zoom remembered for its editor, can be
    /// disabled (its items are then parked by the schematic), and, while the document is shown,
    /// a canvas with the page frame, the sheet template's shapes and the shapes of the cartons on
    /// the sheet.
    /// </summary>
    [Guid("3A8C5E17-D94B-4F26-B1E0-6F2A9C4D7B38")]
    [CyTypeMapper]
    [CySerializable(Version = 1)]
    public partial class CySheet : ICyUndoObj
    {
        /// <summary>
        /// Page size, in world units, when the document has no sheet template (11 x 8.5 inch at
        /// 100 world units per inch).
        /// </summary>
        private static readonly SizeF DefaultPageSize = new SizeF(1100.0f, 850.0f);
        private const float UnitsPerInch = 100.0f;
        private const int CanvasBorder = 30;
        private const int CanvasSplitThreshold = 25;

        private string m_name;
        private string m_zoomScale;
        private bool m_disabled;
        private CySheetMgr m_sheetMgr;

        [CyNonSerializable]
        private NorleNoCanvas m_canvas;
        [CyNonSerializable]
        private ValleRixPageShape m_pageShape;
        [CyNonSerializable]
        private List<CyShape> m_templateShapes;
        [CyNonSerializable]
        private CyShape m_disabledOverlay;
        [CyNonSerializable]
        private CyPasteHelper m_pasteHelper;
        [CyNonSerializable]
        private int m_undoObjId;
        [CyNonSerializable]
        private ICyUndoHost m_undoHost;
        /// <summary>The live sheet an undo snapshot was taken of (null for a live sheet).</summary>
        [CyNonSerializable]
        private CySheet m_undoSource;
        /// <summary>Where the sheet stood when it was last removed, so undo puts it back there.</summary>
        [CyNonSerializable]
        private int m_removedIndex = -1;

        public event EventHandler NameChanged;
        public event EventHandler TabNameChanged;

        #region Construction
        protected CySheet(CySheetMgr mgr, string name, int index, string zoomScale)
        {
            ZalroVio.SuppressUnused(index);
            m_sheetMgr = mgr;
            m_name = name ?? string.Empty;
            m_zoomScale = zoomScale;
        }

        protected CySheet(CyArchiver ar)
        {
            ZalroVio.SuppressUnused(ar);
        }

        /// <summary>
        /// Makes a sheet and adds it at the end of the manager.
        /// </summary>
        public static CySheet CreateSheet(CySheetMgr mgr, string sheetName)
        {
            return CreateSheet(mgr, sheetName, mgr.SheetCount);
        }

        public static CySheet CreateSheet(CySheetMgr mgr, string sheetName, int index)
        {
            CySheet sheet = new CySheet(mgr, sheetName, index, "100");
            mgr.Insert(sheet, index);
            return sheet;
        }

        /// <summary>
        /// "Page N" with the smallest N from start that no sheet uses yet.
        /// </summary>
        public static string GenerateDefaultSheetName(IEnumerable<CySheet> sheets, int start)
        {
            int number;
            return GenerateDefaultSheetName(sheets, start, out number);
        }

        /// <summary>As above; number is the N of the name.</summary>
        public static string GenerateDefaultSheetName(IEnumerable<CySheet> sheets, int start, out int number)
        {
            HashSet<string> used = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            foreach (CySheet sheet in sheets) used.Add(sheet.Name);
            for (number = Math.Max(1, start); ; number++)
            {
                string name = "Page " + number;
                if (!used.Contains(name)) return name;
            }
        }

        internal CySheet CopyForElaboration(CySheetMgr mgr)
        {
            return new CySheet(mgr, m_name, 0, m_zoomScale) { m_disabled = m_disabled };
        }
        #endregion

        #region Properties
        public CySheetMgr SheetMgr
        {
            get { return m_sheetMgr; }
        }

        internal void pvt_SetSheetMgr(CySheetMgr mgr)
        {
            m_sheetMgr = mgr;
        }

        /// <summary>
        /// The sheet's place among its manager's sheets; a removed sheet's is where it stood (the
        /// SheetRemoved handlers choose the next active sheet by it).
        /// </summary>
        public int SheetIndex
        {
            get { int index = m_sheetMgr == null ? -1 : m_sheetMgr.IndexOf(this); return index < 0 ? m_removedIndex : index; }
        }

        public string Name
        {
            get { return m_name; }
            set
            {
                if (m_name != value)
                {
                    m_name = value;
                    if (m_sheetMgr != null && m_sheetMgr.Model != null) m_sheetMgr.Model.SetIsModifiedState(true);
                    CyBasic.RaiseEvent(NameChanged, this, EventArgs.Empty);
                    CyBasic.RaiseEvent(TabNameChanged, this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// The text of the sheet's tab: its name, or "Page N" for an unnamed sheet, marked when
        /// the sheet is disabled.
        /// </summary>
        public string TabName
        {
            get
            {
                string name = string.IsNullOrEmpty(m_name) ? "Page " + (SheetIndex + 1) : m_name;
                return m_disabled ? name + " (disabled)" : name;
            }
        }

        /// <summary>
        /// The zoom of the sheet's editor as text: a scale, or the zoom-to-page marker.
        /// </summary>
        public string ZoomScale
        {
            get { return m_zoomScale; }
            set { m_zoomScale = value; }
        }

        public bool Disabled
        {
            get { return m_disabled; }
        }

        public virtual bool SupportsBeingRenamed
        {
            get { return true; }
        }

        public virtual bool SupportsBeingDeleted
        {
            get { return true; }
        }

        public NorleNoCanvas Canvas
        {
            get { return m_canvas; }
        }

        public ValleRixPageShape PageShape
        {
            get { return m_pageShape; }
        }

        /// <summary>
        /// Keeps the state of a paste in progress on this sheet.
        /// </summary>
        public CyPasteHelper PasteHelper
        {
            get
            {
                if (m_pasteHelper == null)
                {
                    ICyPasteHelperController controller = m_sheetMgr == null || m_sheetMgr.Model == null
                        ? null : m_sheetMgr.Model.EditorSupporter as ICyPasteHelperController;
                    m_pasteHelper = new CyPasteHelper(controller, this);
                }
                return m_pasteHelper;
            }
        }
        #endregion

        #region Canvas
        private RectangleF PageBounds
        {
            get
            {
                // The page starts where the template puts it (a symbol's page is centred on its
                // origin).
                CySheetTemplate template = m_sheetMgr == null ? null : m_sheetMgr.Template;
                if (template == null) return new RectangleF(PointF.Empty, DefaultPageSize);
                return new RectangleF(template.SheetLocation.X * UnitsPerInch, template.SheetLocation.Y * UnitsPerInch,
                    template.SheetSize.Width * UnitsPerInch, template.SheetSize.Height * UnitsPerInch);
            }
        }

        /// <summary>
        /// Makes the canvas and the page frame (once).
        /// </summary>
        public void SetupCanvas()
        {
            if (m_canvas != null) return;
            RectangleF page = PageBounds;
            m_canvas = new NorleNoCanvas(WellaTo.MainFramework, CanvasSplitThreshold, page, CanvasBorder);
            m_canvas.GridUnit = CySsModel.UserBaseUnit;
            m_canvas.Dock = System.Windows.Forms.DockStyle.Fill;
            m_pageShape = new ValleRixPageShape(page, RectangleF.Empty);
            m_pageShape.Selectable = false;
            m_pageShape.Editable = false;
            m_canvas.Add((int)GarreTecLayer.Background, m_pageShape);
            if (m_sheetMgr != null && m_sheetMgr.Template != null) pvt_SetSheetTemplate(m_sheetMgr.Template);
            if (m_disabled) AddDisabledOverlay();
        }

        internal void DisposeCanvas()
        {
            if (m_canvas != null)
            {
                m_canvas.Dispose();
                m_canvas = null;
                m_pageShape = null;
                m_templateShapes = null;
                m_disabledOverlay = null;
            }
        }

        /// <summary>
        /// Shows the carton's shape on this sheet's canvas, on the carton's layer.
        /// </summary>
        internal void AddToCanvas(CyCarton carton)
        {
            CyShape shape = carton.Shape;
            if (m_canvas == null || shape == null) return;
            if (ReferenceEquals(shape.Canvas, m_canvas)) return;
            // A shape that has a place in the drawing order (an undone change) goes back there,
            // a new one on top.
            CyLayer layer = m_canvas.GetLayer((int)carton.Layer);
            m_canvas.AddAt(shape, shape.Zorder < 0 ? layer.Count : shape.Zorder, layer);
        }

        internal void RemoveFromCanvas(CyCarton carton)
        {
            CyShape shape = carton.Shape;
            if (m_canvas == null || shape == null) return;
            if (!ReferenceEquals(shape.Canvas, m_canvas)) return;
            // The shape keeps its place in the drawing order, where a redo puts it back.
            int zorder = shape.Zorder;
            m_canvas.Remove(shape);
            shape.pvt_SetZorder(zorder);
        }

        /// <summary>
        /// Puts the template's shapes on the background of the canvas, and sizes the page to the
        /// template's sheet.
        /// </summary>
        internal void pvt_SetSheetTemplate(CySheetTemplate template)
        {
            pvt_ClearSheetTemplate();
            if (m_canvas == null || template == null) return;
            RectangleF page = PageBounds;
            m_canvas.PageBounds = page;
            if (m_pageShape != null)
            {
                m_canvas.Remove(m_pageShape);
                m_pageShape = new ValleRixPageShape(page, RectangleF.Empty);
                m_pageShape.Selectable = false;
                m_pageShape.Editable = false;
                m_canvas.Add((int)GarreTecLayer.Background, m_pageShape);
            }
            m_templateShapes = new List<CyShape>(template.GetClonedShapes());
            foreach (CyShape shape in m_templateShapes)
            {
                m_canvas.Add((int)GarreTecLayer.Background, shape);
            }
        }

        /// <summary>
        /// Takes the template's shapes off the canvas.
        /// </summary>
        public void pvt_ClearSheetTemplate()
        {
            if (m_templateShapes != null && m_canvas != null)
            {
                m_canvas.Remove(m_templateShapes.ToArray());
            }
            m_templateShapes = null;
        }
        #endregion

        #region Disabling
        /// <summary>
        /// Disables the sheet: its items are parked by the schematic and no longer take part in
        /// the design.
        /// </summary>
        public void DisableSheet()
        {
            if (m_disabled) return;
            m_disabled = true;
            DisableItemsOnSheet();
            AddDisabledOverlay();
            SetModified();
            CyBasic.RaiseEvent(TabNameChanged, this, EventArgs.Empty);
        }

        public void EnableSheet()
        {
            if (!m_disabled) return;
            m_disabled = false;
            CySchematic schematic = m_sheetMgr == null ? null : m_sheetMgr.Model as CySchematic;
            if (schematic != null)
            {
                foreach (CyCarton carton in schematic.GetAllDisabledItems())
                {
                    ICyDisableable item = carton.UndoObj as ICyDisableable;
                    if (item != null && ReferenceEquals(carton.Sheet, this)) item.EnableOnSheet(schematic);
                }
            }
            RemoveDisabledOverlay();
            SetModified();
            CyBasic.RaiseEvent(TabNameChanged, this, EventArgs.Empty);
        }

        /// <summary>
        /// Parks every item on this sheet with the schematic.
        /// </summary>
        public void DisableItemsOnSheet()
        {
            CySchematic schematic = m_sheetMgr == null ? null : m_sheetMgr.Model as CySchematic;
            if (schematic == null) return;
            foreach (ICyDisableable item in schematic.GetDisableableItems(this))
            {
                item.DisableOnSheet(schematic);
            }
        }

        /// <summary>
        /// Whether the shape is the grey cover shown on a disabled sheet.
        /// </summary>
        public bool IsDisabledSheetOverlay(IValleRixShape shape)
        {
            return shape != null && m_disabledOverlay != null && ReferenceEquals(shape.Shape, m_disabledOverlay);
        }

        private void AddDisabledOverlay()
        {
            if (m_canvas == null || m_disabledOverlay != null) return;
            CyRectangleShape cover = new CyRectangleShape(PageBounds);
            cover.StyleNormal = new CyStyle(new CyPen(Color.Gray, 0.0f), new CySolidBrush(Color.FromArgb(64, Color.Gray)));
            cover.Selectable = false;
            cover.Editable = false;
            m_disabledOverlay = cover;
            m_canvas.Add(m_canvas.ForegroundLayer, cover);
        }

        private void RemoveDisabledOverlay()
        {
            if (m_canvas != null && m_disabledOverlay != null) m_canvas.Remove(m_disabledOverlay);
            m_disabledOverlay = null;
        }

        private void SetModified()
        {
            if (m_sheetMgr != null && m_sheetMgr.Model != null) m_sheetMgr.Model.SetIsModifiedState(true);
        }
        #endregion

        #region Undo
        /// <summary>
        /// A sheet is undone as itself: inserting and removing keep the same object (its cartons
        /// refer to it); a modify stores a snapshot of the name and zoom.
        /// </summary>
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
            SetModified();
        }

        internal void pvt_SetRemovedIndex(int index)
        {
            m_removedIndex = index;
        }

        public ICyUndoObj CopyForUndo()
        {
            CySheet copy = new CySheet(m_sheetMgr, m_name, 0, m_zoomScale);
            copy.m_undoSource = m_undoSource ?? this;
            copy.m_undoObjId = m_undoObjId;
            return copy;
        }

        public ICyUndoObj UndoInsert(ICyUndoHost host)
        {
            CySsModel model = host as CySsModel;
            if (model != null) model.RemoveSheet(this);
            return this;
        }

        public ICyUndoObj UndoRemove(ICyUndoHost host)
        {
            CySsModel model = host as CySsModel;
            if (model != null)
            {
                int index = m_removedIndex < 0 ? model.SheetMgr.SheetCount : m_removedIndex;
                model.SheetMgr.Insert(this, index);
            }
            return this;
        }

        public ICyUndoObj UndoModify(ICyUndoHost host)
        {
            ZalroVio.SuppressUnused(host);
            CySheet live = m_undoSource ?? this;
            ICyUndoObj redo = live.CopyForUndo();
            live.m_zoomScale = m_zoomScale;
            live.Name = m_name;
            return redo;
        }

        public void RemoveFromHost(ICyUndoHost host)
        {
            CySsModel model = host as CySsModel;
            if (model != null) model.RemoveSheet(this);
        }
        #endregion

        public override string ToString()
        {
            return TabName;
        }
    }
}
