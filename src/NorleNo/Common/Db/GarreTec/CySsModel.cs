/*
 * Abstract base of the design documents: it owns the sheet manager, the crates saved with the
 * document, the cartons keyed by shape name, the signals keyed by lower-cased base name, the
 * document property set and the undo objects keyed by id. New shapes go in as crates that are
 * registered with the undo host before being added, while cartons are what put shapes on sheet
 * canvases. Saving writes a header object and then the model into a single archiver session in
 * memory, and only then to disk. Loading reads the header, discards it, reads the model, and hands
 * it to a loader or to PostDeserializeFixup to restore undo ids and crate owners. Changes to
 * document properties refresh cached values, mark the document modified and re-evaluate every
 * annotation.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using System.Xml;
using NorleNo.Common.Base;
using NorleNo.Common.GdeGfxlib;
using NorleNo.Common.ProjMgmt;
using NorleNo.Common.ProjMgmt.Library;
using NorleNo.Common.ProjMgmt.Model;
using NorleNo.Framework.FindReplace;

namespace NorleNo.Common.Db.GarreTec
{
    /// <summary>
    /// Base of every design document (schematic, symbol, macro, sheet template, UDB model): the
    /// sheets, the shapes placed on them (cartons), the signals, the document properties, the
    /// undo bookkeeping, and loading and saving through the archiver. A file holds the header
    /// (CreateHeader) followed by the model, both written by one CyArchiver session.
    /// </summary>
    [Guid("E4A1C7B3-2F6D-4E85-9B10-7C3D5A8F1E62")]
    [CyTypeMapper]
    [CySerializable(Version = 1)]
    public abstract partial class CySsModel : ICyUndoHost, ICyUndoHost<CyCrate>, ICyUndoHost<CySheetTemplateUndoProxy>,
        ICyPasteTarget, ICyHdlNameProvider, ICyCachedItem
    {
        #region Nested types
        /// <summary>
        /// Format properties a shape of a document may carry (see SupportsShapeFormatProperty).
        /// </summary>
        public enum CyShapeFormatProperty
        {
            VISIBILITY_EXPR,
            REQUIRES_CONNECTION,
            DEFAULT_VERILOG_VALUE,
            IS_BURIED_PIN,
            /// <summary>
            /// The only property the base SupportsShapeFormatProperty reports as supported; derived
            /// documents can override that method to allow the others.
            /// </summary>
            SHAPE_TAGS
        }

        /// <summary>
        /// One searchable piece of text of a document, for find and replace: the text, the sheet
        /// it is on, where it is, and an id.
        /// </summary>
        public class CyFindObj : IComparable
        {
            private readonly string m_text;
            private readonly int m_sheetIndex;
            private readonly IList<CyDocLoc> m_docLocs;
            private readonly string m_id;

            /// <summary>
            /// Null arguments become an empty text, an empty location list or an empty id, so the
            /// properties below never return null.
            /// </summary>
            public CyFindObj(string text, int sheetIndex, IList<CyDocLoc> docLocs, string id)
            {
                m_text = text ?? string.Empty;
                m_sheetIndex = sheetIndex;
                m_docLocs = docLocs ?? new List<CyDocLoc>();
                m_id = id ?? string.Empty;
            }

            public string Text { get { return m_text; } }
            public int SheetIndex { get { return m_sheetIndex; } }
            public IList<CyDocLoc> DocLocs { get { return m_docLocs; } }
            public string Id { get { return m_id; } }

            /// <summary>
            /// The block always spans the whole text, from offset 0 to its length, and reverse is
            /// ignored, so both search directions get the same block.
            /// </summary>
            public CyFindReplaceBlock CreateFindReplaceBlock(bool reverse)
            {
                ZalroVio.SuppressUnused(reverse);
                return new CyFindReplaceBlock(this, 0, m_text.Length, m_text, false);
            }

            /// <summary>
            /// Orders by sheet index, then id, then text, all ordinal. For example (sheet 0, id
            /// "Shape_10") comes before (sheet 0, id "Shape_2") because '1' &lt; '2', and both come
            /// before anything on sheet 1. An argument that is not a CyFindObj, null included,
            /// makes this object compare greater.
            /// </summary>
            public int CompareTo(object obj)
            {
                CyFindObj other = obj as CyFindObj;
                if (other == null) return 1;
                int c = m_sheetIndex.CompareTo(other.m_sheetIndex);
                if (c == 0) c = string.CompareOrdinal(m_id, other.m_id);
                if (c == 0) c = string.CompareOrdinal(m_text, other.m_text);
                return c;
            }

            public override string ToString()
            {
                return m_text;
            }
        }
        #endregion

        #region Constants
        /// <summary>
        /// The grid unit of the design documents, in world units.
        /// </summary>
        public const float UserBaseUnit = 6.0f;
        /// <summary>
        /// Prefix of the generated shape names, giving "Shape_1", "Shape_2" and so on through
        /// GetAvailableShapeName.
        /// </summary>
        private const string ShapeNamePrefix = "Shape_";
        #endregion

        #region Serialized state
        /// <summary>
        /// Changed only by UpdateDocPropsAfterRename, the fixups and the copy paths; BlockName
        /// returns the same value.
        /// </summary>
        private string m_compName;
        private CySheetMgr m_sheetMgr;
        /// <summary>
        /// Crates are the saved owners of the document's shapes; the carton map below is rebuilt
        /// from what gets inserted and is not saved.
        /// </summary>
        private CyVector<CyCrate> m_crates;
        private CyDocPropSet m_docProps;
        /// <summary>
        /// The last number used for a generated shape name. It is saved so that names made after a
        /// reload go on from where they stopped instead of probing from 1 again.
        /// </summary>
        private int m_shapeNameCounter;
        /// <summary>
        /// Copied into a new dictionary by the clone constructor, so counters of a copy and its
        /// source change separately.
        /// </summary>
        protected CyDictionary<string, int> m_hdlNameCounters;
        #endregion

        #region Non-serialized state
        /// <summary>
        /// Non-serialized fields are not in the file. InitNonSerializable recreates the collections
        /// on every construction path, and the loader or the fixups set the rest.
        /// </summary>
        [CyNonSerializable]
        private string m_fileName;
        [CyNonSerializable]
        private ICyComponentManager m_project;
        /// <summary>
        /// Keyed by shape name; a second carton inserted under the same name replaces the first
        /// entry.
        /// </summary>
        [CyNonSerializable]
        private CyDictionary<string, CyCarton> m_cartons;
        /// <summary>
        /// Keyed by undo id. Ids start at 1 because SetUndoObj treats 0 as "no id yet".
        /// </summary>
        [CyNonSerializable]
        private Dictionary<int, ICyUndoObj> m_undoObjs;
        [CyNonSerializable]
        private int m_nextUndoObjId;
        [CyNonSerializable]
        private bool m_isInUndoApply;
        [CyNonSerializable]
        private bool m_isModified;
        [CyNonSerializable]
        private bool m_isAssertIfModify;
        [CyNonSerializable]
        private object m_editorForUndo;
        [CyNonSerializable]
        private IDrateZaupporter m_editorSupporter;
        [CyNonSerializable]
        private CyStsMsgNoticeSet m_noticeSet;
        /// <summary>
        /// Keyed by the lower-cased base name, so "Data" and "data" are one signal.
        /// </summary>
        [CyNonSerializable]
        private CyDictionary<string, CySignal> m_signals;
        [CyNonSerializable]
        private CyVector<CySignal> m_changedSignals;
        /// <summary>
        /// The last non-null set replaced by pvt_SwapDocPropSet. A swap to null still leaves the
        /// set it replaced here.
        /// </summary>
        [CyNonSerializable]
        private CyDocPropSet m_previousNonNullDocPropSet;
        /// <summary>
        /// Nesting depth of SuspendAnnotationEvaluation; annotations are evaluated only while it is
        /// zero.
        /// </summary>
        [CyNonSerializable]
        private int m_suspendAnnotationEvaluation;
        /// <summary>
        /// Goes up once for each change marked as modified, even when the document was already
        /// modified, so readers can tell that something changed since they last looked.
        /// </summary>
        [CyNonSerializable]
        private ulong m_modifiedCounter;
        [CyNonSerializable]
        private string m_displayHierarchies;
        [CyNonSerializable]
        private bool m_showFrozenMsg;
        [CyNonSerializable]
        private bool m_disposed;
        #endregion

        #region Events
        public event EventHandler DocPropSetSwapped;
        public event EventHandler ModelUpdated;
        public event EventHandler IsModifiedChanged;
        #endregion

        #region Construction
        /// <summary>
        /// Collections come first, then a sheet manager bound to this model, then an empty property
        /// set that is hooked so its changes reach DocProps_PropertyChanged.
        /// </summary>
        protected CySsModel(string compName, ICyComponentManager project, string canonicalFileName)
        {
            m_compName = compName;
            m_project = project;
            m_fileName = canonicalFileName;
            m_crates = new CyVector<CyCrate>();
            m_hdlNameCounters = new CyDictionary<string, int>();
            InitNonSerializable();
            m_sheetMgr = new CySheetMgr(this);
            m_docProps = new CyDocPropSet();
            HookDocProps();
        }

        /// <summary>
        /// An empty document, filled by the caller (copies made for elaboration).
        /// </summary>
        protected CySsModel()
        {
            m_crates = new CyVector<CyCrate>();
            m_hdlNameCounters = new CyDictionary<string, int>();
            InitNonSerializable();
            m_sheetMgr = new CySheetMgr(this);
            m_docProps = new CyDocPropSet();
            HookDocProps();
        }

        /// <summary>
        /// Only the non-serialized state is set here. The archiver fills the saved fields, and
        /// SsModelDeserializationFixup replaces any the file left null and hooks the property set.
        /// </summary>
        protected CySsModel(CyArchiver ar)
        {
            ZalroVio.SuppressUnused(ar);
            InitNonSerializable();
        }

        /// <summary>
        /// Copy constructor for the cloner: the serialized state is copied through the helper;
        /// the rest is set up again.
        /// </summary>
        protected CySsModel(CySsModel src, ICyCloneHelper helper)
        {
            // The source-to-copy mapping is recorded before any child is cloned, so cloning the
            // sheet manager, crates and property set, which may lead back to the model, can
            // resolve to this copy.
            helper.AddToMap(src, this);
            InitNonSerializable();
            m_compName = src.m_compName;
            m_fileName = src.m_fileName;
            m_project = src.m_project;
            m_shapeNameCounter = src.m_shapeNameCounter;
            m_hdlNameCounters = new CyDictionary<string, int>(src.m_hdlNameCounters);
            m_sheetMgr = (CySheetMgr)helper.GetClonedItem(src.m_sheetMgr);
            m_crates = new CyVector<CyCrate>();
            // Each crate is cloned through the helper in the source's order. The carton map stays
            // empty; cartons come back only when they are inserted again.
            foreach (CyCrate crate in src.m_crates) m_crates.Add((CyCrate)helper.GetClonedItem(crate));
            m_docProps = (CyDocPropSet)helper.GetClonedItem(src.m_docProps);
            // The cloned property set is hooked in the same way as one made by the other
            // constructors.
            HookDocProps();
        }

        private void InitNonSerializable()
        {
            m_cartons = new CyDictionary<string, CyCarton>();
            m_undoObjs = new Dictionary<int, ICyUndoObj>();
            m_signals = new CyDictionary<string, CySignal>();
            m_changedSignals = new CyVector<CySignal>();
            m_nextUndoObjId = 1;
            CyApp app = CyApp.GetCurrentApp();
            // Without a current application the notice set stays null; Dispose checks for that.
            if (app != null) m_noticeSet = new CyStsMsgNoticeSet(app.MessageManager);
        }

        /// <summary>
        /// Runs after the saved fields are read. Collections the file did not contain are given
        /// empty values, and only then is the property set hooked, because the deserializing
        /// constructor does not hook it.
        /// </summary>
        [CyOnDeserializationFixupV2]
        [CyOnDeserializationFixup]
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        private void SsModelDeserializationFixup(CyInstanceDesc inst, CyClassDesc oldCD)
        {
            ZalroVio.SuppressUnused(inst);
            ZalroVio.SuppressUnused(oldCD);
            if (m_crates == null) m_crates = new CyVector<CyCrate>();
            if (m_hdlNameCounters == null) m_hdlNameCounters = new CyDictionary<string, int>();
            if (m_docProps == null) m_docProps = new CyDocPropSet();
            if (m_sheetMgr == null) m_sheetMgr = new CySheetMgr(this);
            HookDocProps();
        }
        #endregion

        #region Identity
        public string CompName
        {
            get { return m_compName; }
        }

        public string BlockName
        {
            get { return m_compName; }
        }

        public string FileName
        {
            get { return m_fileName; }
        }

        /// <summary>
        /// Virtual so derived documents can react to a new file name. Save and the loaders write
        /// the field directly instead of calling this.
        /// </summary>
        public virtual void pvt_SetFileName(string fileName)
        {
            m_fileName = fileName;
        }

        /// <summary>
        /// After the document's file was renamed: the component takes the name of the folder the
        /// file is now in, and the annotations showing it are evaluated again.
        /// </summary>
        public void UpdateDocPropsAfterRename(string fileName)
        {
            pvt_SetFileName(fileName);
            // For "Lib/Counter/Counter.cysch" the folder is "Counter". An empty name, or a file
            // with no folder above it, gives no folder, and the component name is then kept as it
            // is.
            string folder = string.IsNullOrEmpty(fileName) ? null : Path.GetFileName(Path.GetDirectoryName(fileName));
            if (!string.IsNullOrEmpty(folder)) m_compName = folder;
            EvaluateAllAnnotations();
        }

        /// <summary>
        /// The component of a document file: the folder it is in when it is named as its folder
        /// (a renamed component's files still hold the old name), else the name it holds.
        /// </summary>
        internal static string GetCompName(string path, string held)
        {
            // For path "Lib/NewName/NewName.cysym" and held "OldName" the result is "NewName". For
            // "Lib/NewName/Other.cysym" it stays "OldName", since only a file named as its folder
            // (ignoring case) renames the component. The folder's spelling is what gets returned.
            string folder = string.IsNullOrEmpty(path) ? null : Path.GetFileName(Path.GetDirectoryName(path));
            return !string.IsNullOrEmpty(folder) && string.Equals(Path.GetFileNameWithoutExtension(path), folder, StringComparison.OrdinalIgnoreCase) ? folder : held;
        }

        public ICyComponentManager Project
        {
            get
            {
                // Looked up lazily and only when a file name exists. A failed lookup leaves the
                // field null, so the next read tries again.
                if (m_project == null && !string.IsNullOrEmpty(m_fileName))
                {
                    m_project = FindOwningProject() as ICyComponentManager;
                }
                return m_project;
            }
        }

        public ICyComponentManager ComponentManager
        {
            get { return Project; }
        }

        public CyLibrary Library
        {
            get { return Project == null ? null : Project.Library; }
        }

        /// <summary>
        /// Picks component versions for this file: the owning project's selector for it (the
        /// selected device in a design, the folder level of the file in a library).
        /// </summary>
        public DralaZaelector ComponentSelector
        {
            // Null when no project can be found for the document.
            get { return Project == null ? null : Project.GetSelector(FileName); }
        }

        public DralaZaelector BlockSelector
        {
            get { return ComponentSelector; }
        }

        /// <summary>
        /// The project that holds the file of this document: the one whose folder holds it (a
        /// file of a component is no item of the workspace).
        /// </summary>
        protected virtual CyPrjMgmtProject FindOwningProject()
        {
            // Null when no project factory plugin is loaded or the path lookup reports an error.
            CyPrjMgmtPrjFactory factory = CyPrjMgmtPrjFactory.GetAppPlugin();
            if (factory == null) return null;
            CyRsltOrErr<CyPrjMgmtProject> project = factory.GetProjectInstanceFromPath(FileName);
            return project.IsOk ? project.Value : null;
        }

        public static Guid? GetProjectId(CySsModel model)
        {
            // A null model gives null without looking up any project.
            return model == null ? null : CyPrjMgr.GetProjectId(model.Project);
        }

        public static string GetCurrentUser()
        {
            return Environment.UserName;
        }

        public static string GetCompanyName()
        {
            // Always empty.
            return string.Empty;
        }

        public CyStsMsgNoticeSet NoticeSet
        {
            get { return m_noticeSet; }
            set { m_noticeSet = value; }
        }

        public virtual IDrateZaupporter EditorSupporter
        {
            get { return m_editorSupporter; }
            set { m_editorSupporter = value; }
        }

        protected CyRfrMgr RfrMgr
        {
            get { return CyApp.GetCurrentApp().RfrMgr; }
        }

        public bool ShowFrozenMsg
        {
            get { return m_showFrozenMsg; }
            set { m_showFrozenMsg = value; }
        }

        /// <summary>
        /// The catalog hierarchies of the document, ";"-separated, kept for the header.
        /// </summary>
        public string DisplayHierarchies
        {
            // Never null; an unset value reads as empty.
            get { return m_displayHierarchies ?? string.Empty; }
            protected set { m_displayHierarchies = value; }
        }

        public virtual bool IsElaborated
        {
            // Base documents are never elaborated; elaboration copies override this.
            get { return false; }
        }

        /// <summary>
        /// Tells the editor showing the document to publish its notices.
        /// </summary>
        protected void PublishNoticesViaEditor()
        {
            // Does nothing while no editor is attached.
            if (m_editorSupporter != null) m_editorSupporter.PublishNotices();
        }
        #endregion

        #region Sheets
        public CySheetMgr SheetMgr
        {
            get { return m_sheetMgr; }
            protected set { m_sheetMgr = value; }
        }

        public CySheet ActiveSheet
        {
            get { return m_sheetMgr.ActiveSheet; }
        }

        /// <summary>
        /// Takes the sheet out of the document (its cartons are removed by the caller first).
        /// </summary>
        public virtual void RemoveSheet(CySheet sheet)
        {
            m_sheetMgr.Remove(sheet);
        }

        /// <summary>
        /// Builds the canvas of every sheet and puts each shape on the canvas of its sheet.
        /// </summary>
        public virtual void SetupCanvas()
        {
            // All canvases are built first. Cartons are then added in sheet, layer and z-order, so
            // later shapes draw above earlier ones, and cartons with no sheet are skipped. The
            // sheet template, if there is one, is applied last.
            foreach (CySheet sheet in m_sheetMgr.Sheets) sheet.SetupCanvas();
            foreach (CyCarton carton in GetAllSortedCartons(true))
            {
                if (carton.Sheet != null) carton.Sheet.AddToCanvas(carton);
            }
            if (m_sheetMgr.TemplateUndoProxy != null)
            {
                m_sheetMgr.ApplySheetTemplate(m_sheetMgr.TemplateUndoProxy.Template);
            }
        }

        public void InsertSheetTemplate(CySheetTemplateUndoProxy proxy)
        {
            // The proxy gets an undo id before it is applied, so an undo record can find it again
            // by id. Only one template is held; inserting another replaces the manager's
            // reference.
            SetUndoObj(proxy);
            InsertCommon(proxy);
        }

        public void RemoveSheetTemplate(CySheetTemplateUndoProxy proxy)
        {
            // A null proxy is ignored.
            if (proxy == null) return;
            RemoveCommon(proxy);
            UnsetUndoObj(proxy);
        }

        private void InsertCommon(CySheetTemplateUndoProxy proxy)
        {
            // Setting the proxy and applying its template go together; RemoveCommon clears both by
            // applying null.
            m_sheetMgr.TemplateUndoProxy = proxy;
            m_sheetMgr.ApplySheetTemplate(proxy.Template);
        }

        private void RemoveCommon(CySheetTemplateUndoProxy proxy)
        {
            ZalroVio.SuppressUnused(proxy);
            m_sheetMgr.TemplateUndoProxy = null;
            m_sheetMgr.ApplySheetTemplate(null);
        }

        /// <summary>
        /// Undoing an insert removes the template. Prep swaps the stored copy for the live object
        /// with the same id, so the object taken out is the one that is in use.
        /// </summary>
        CySheetTemplateUndoProxy ICyUndoHost<CySheetTemplateUndoProxy>.UndoInsert(CySheetTemplateUndoProxy obj)
        {
            obj = UndoInsertPrep(obj);
            RemoveCommon(obj);
            UndoInsertPost(obj);
            return obj;
        }

        /// <summary>
        /// Undoing a remove puts the stored proxy back under its old id and applies its template
        /// again.
        /// </summary>
        CySheetTemplateUndoProxy ICyUndoHost<CySheetTemplateUndoProxy>.UndoRemove(CySheetTemplateUndoProxy obj)
        {
            UndoRemovePrep(obj);
            InsertCommon(obj);
            UndoRemovePost(obj);
            return obj;
        }

        CySheetTemplateUndoProxy ICyUndoHost<CySheetTemplateUndoProxy>.UndoModify(CySheetTemplateUndoProxy obj)
        {
            // A template proxy has nothing to restore on modify, so this returns null.
            return null;
        }
        #endregion

        #region Cartons and crates
        public IEnumerable<CyCrate> Crates
        {
            get { return m_crates; }
        }

        /// <summary>
        /// Counts registered cartons, not crates.
        /// </summary>
        public int ShapeCount
        {
            get { return m_cartons.Count; }
        }

        public int ShapeNameCounter
        {
            get { return m_shapeNameCounter; }
        }

        /// <summary>
        /// Puts a plain shape on the active sheet and returns the crate that holds it.
        /// </summary>
        public CyCrate InsertShape(CyShape shape)
        {
            // The crate is named and placed on the active sheet before it is inserted, so it is
            // registered with its final name and sheet.
            CyCrate crate = new CyCrate(shape);
            crate.ShapeName = GetAvailableShapeName();
            crate.pvt_SetSheet(ActiveSheet);
            InsertCrate(crate);
            return crate;
        }

        public void InsertCrate(CyCrate crate)
        {
            // The crate gets its undo id before it joins the crate list.
            SetUndoObj(crate);
            InsertCommon(crate);
        }

        public void RemoveCrate(CyCrate crate)
        {
            RemoveCommon(crate);
            UnsetUndoObj(crate);
        }

        protected virtual void InsertCommon(CyCrate crate)
        {
            // A crate already in the list is not added twice, so a redo or a re-insert keeps the
            // list free of duplicates. AcceptOwner still runs each time.
            if (!m_crates.Contains(crate)) m_crates.Add(crate);
            crate.AcceptOwner();
        }

        protected virtual void RemoveCommon(CyCrate crate)
        {
            // The reverse of InsertCommon: the owner is released before the crate leaves the list.
            crate.RejectOwner();
            m_crates.Remove(crate);
        }

        /// <summary>
        /// Registers the carton under its shape name and shows its shape on its sheet.
        /// </summary>
        public void InsertCarton(CyCarton carton)
        {
            // The model is set first, and a carton without a name gets a fresh one, since the map
            // needs a key. A carton with no sheet goes to the active sheet, and every insert marks
            // the document modified.
            carton.pvt_SetModel(this);
            if (string.IsNullOrEmpty(carton.ShapeName)) carton.ShapeName = GetAvailableShapeName();
            m_cartons[carton.ShapeName] = carton;
            if (carton.Sheet == null) carton.pvt_SetSheet(ActiveSheet);
            if (carton.Sheet != null) carton.Sheet.AddToCanvas(carton);
            SetIsModifiedState(true);
        }

        public void RemoveCarton(CyCarton carton)
        {
            // The map entry is removed only when it maps to this very carton, so removing a carton
            // whose name now belongs to another one leaves the other's entry in place. The
            // document is marked modified either way.
            if (carton.Sheet != null) carton.Sheet.RemoveFromCanvas(carton);
            if (carton.ShapeName != null)
            {
                CyCarton existing;
                if (m_cartons.TryGetValue(carton.ShapeName, out existing) && ReferenceEquals(existing, carton))
                {
                    m_cartons.Remove(carton.ShapeName);
                }
            }
            SetIsModifiedState(true);
        }

        /// <summary>
        /// Called after the carton's ShapeName has changed. The old key is dropped only if it still
        /// maps to this carton, and the new name is then mapped to it, replacing any carton already
        /// there.
        /// </summary>
        internal void pvt_RenameCarton(CyCarton carton, string oldName)
        {
            CyCarton existing;
            if (oldName != null && m_cartons.TryGetValue(oldName, out existing) && ReferenceEquals(existing, carton))
            {
                m_cartons.Remove(oldName);
            }
            if (carton.ShapeName != null) m_cartons[carton.ShapeName] = carton;
        }

        /// <summary>
        /// The names of the document's shapes.
        /// </summary>
        public IEnumerable<string> ShapeNames
        {
            // The live key collection of the carton map, not a copy.
            get { return m_cartons.Keys; }
        }

        public CyCarton GetCarton(string shapeName)
        {
            CyCarton carton;
            // A null name gives null instead of a dictionary lookup.
            return shapeName != null && m_cartons.TryGetValue(shapeName, out carton) ? carton : null;
        }

        public CyShape GetShape(string shapeName)
        {
            CyCarton carton = GetCarton(shapeName);
            return carton == null ? null : carton.Shape;
        }

        /// <summary>
        /// The shape a location names (its FileLoc is the shape name), and the sheet it is on.
        /// </summary>
        public CyShape GetShape(string shapeName, out CySheet sheet)
        {
            CyCarton carton = GetCarton(shapeName);
            sheet = carton == null ? null : carton.Sheet;
            return carton == null ? null : carton.Shape;
        }

        /// <summary>
        /// Every carton of the document, sorted by sheet, layer and drawing order when asked.
        /// </summary>
        public IEnumerable<CyCarton> GetAllSortedCartons(bool sorted)
        {
            List<CyCarton> all = new List<CyCarton>(m_cartons.Values);
            if (sorted)
            {
                // Order: sheet index, then layer as a number, then z-order when both shapes exist,
                // then shape name (ordinal). Two shapes on sheet 0 and the same layer with
                // z-orders 5 and 2 come out z-order 2 first. Without shapes, "Shape_1" comes
                // before "Shape_2".
                all.Sort((a, b) =>
                {
                    int c = a.SheetIndex.CompareTo(b.SheetIndex);
                    if (c == 0) c = ((int)a.Layer).CompareTo((int)b.Layer);
                    if (c == 0 && a.Shape != null && b.Shape != null) c = a.Shape.Zorder.CompareTo(b.Shape.Zorder);
                    if (c == 0) c = string.CompareOrdinal(a.ShapeName, b.ShapeName);
                    return c;
                });
            }
            return all;
        }

        /// <summary>
        /// The cartons of the document grouped by sheet index.
        /// </summary>
        protected virtual Dictionary<int, List<CyCarton>> GatherCartonsBySheet()
        {
            Dictionary<int, List<CyCarton>> result = new Dictionary<int, List<CyCarton>>();
            // The base document gathers only its crates; documents with other carton owners add
            // them in overrides.
            AddCartonsTo(result, m_crates);
            return result;
        }

        /// <summary>
        /// Items without a carton are skipped. Cartons keep the order of items within each sheet's
        /// list, and a list is made only for a sheet that gets a carton.
        /// </summary>
        public static void AddCartonsTo<T>(Dictionary<int, List<CyCarton>> cartonsBySheet, IEnumerable<T> items) where T : ICyCartonOwner
        {
            foreach (T item in items)
            {
                CyCarton carton = item.Carton;
                if (carton == null) continue;
                List<CyCarton> list;
                if (!cartonsBySheet.TryGetValue(carton.SheetIndex, out list))
                {
                    list = new List<CyCarton>();
                    cartonsBySheet.Add(carton.SheetIndex, list);
                }
                list.Add(carton);
            }
        }

        /// <summary>
        /// Items of the document that are on disabled sheets (none unless a document parks them).
        /// </summary>
        public virtual List<CyCarton> GetAllDisabledItems()
        {
            // A new empty list on each call, so callers may change it.
            return new List<CyCarton>();
        }

        /// <summary>
        /// Adds every shape of the document to the shifter, which moves shapes between sheets.
        /// </summary>
        protected virtual void GatherShapes(CyShapeShifter ss)
        {
            // Shapes reach the shifter in sorted drawing order, and cartons without a shape are
            // skipped.
            foreach (CyCarton carton in GetAllSortedCartons(true))
            {
                if (carton.Shape != null) ss.AddShape(carton, carton.Shape);
            }
        }

        /// <summary>
        /// Rebuilds the shifter from the present shapes.
        /// </summary>
        protected CyShapeShifter RebuildShapeShifter()
        {
            CyShapeShifter ss = new CyShapeShifter();
            GatherShapes(ss);
            return ss;
        }

        public virtual void UpdateAllShapesFromPreferences()
        {
            // Shapes of the cartons and the page shape of each sheet are refreshed, so preference
            // changes show on both.
            foreach (CyCarton carton in m_cartons.Values)
            {
                if (carton.Shape != null) carton.Shape.UpdateFromPreferences();
            }
            foreach (CySheet sheet in m_sheetMgr.Sheets)
            {
                if (sheet.PageShape != null) sheet.PageShape.UpdateFromPreferences();
            }
        }

        public virtual void SetPreferenceDrivenStyles()
        {
            foreach (CyCarton carton in m_cartons.Values)
            {
                if (carton.Shape != null) carton.Shape.SetPreferenceDrivenStyles();
            }
        }

        public virtual bool SupportsShapeFormatProperty(IValleRixShape shape, CyShapeFormatProperty property)
        {
            ZalroVio.SuppressUnused(shape);
            // The shape is ignored in the base; only SHAPE_TAGS is supported for any shape.
            return property == CyShapeFormatProperty.SHAPE_TAGS;
        }
        #endregion

        #region Names
        public bool IsAvailableShapeName(string name)
        {
            // An empty or null name is never available, and a name is free only while no carton is
            // registered under it.
            return !string.IsNullOrEmpty(name) && !m_cartons.ContainsKey(name);
        }

        public string GetAvailableShapeName()
        {
            // The counter is stored so the next call starts after the name just handed out.
            Tuple<string, int> res = GetAvailableShapeName(ShapeNamePrefix, m_shapeNameCounter, IsAvailableShapeName);
            m_shapeNameCounter = res.Item2;
            return res.Item1;
        }

        /// <summary>
        /// The first name prefix + N, N counting up from counter, that isAvailable accepts, with
        /// the counter to start from next time.
        /// </summary>
        public static Tuple<string, int> GetAvailableShapeName(string prefix, int counter, Func<string, bool> isAvailable)
        {
            // A negative counter counts as 0. With counter 3 and "Shape_4" taken, n becomes 4
            // ("Shape_4", rejected) and then 5, which returns ("Shape_5", 5). The returned counter
            // is the number actually used.
            int n = Math.Max(counter, 0);
            string name;
            do
            {
                n++;
                name = prefix + n;
            }
            while (!isAvailable(name));
            return new Tuple<string, int>(name, n);
        }

        /// <summary>
        /// The name without its trailing counter, ending in "_": "Count7_3" gives "Count7_".
        /// </summary>
        public static string GetPrefix(string name)
        {
            // The trimmed name with its counter stripped; the "_" is added only when the stripped
            // text does not already end with one.
            string prefix = CyBasic.StripCounterSuffix((name ?? string.Empty).Trim());
            return prefix.EndsWith("_") ? prefix : prefix + "_";
        }

        public virtual CyErr IsInUseHdlName(string canonicalBaseName)
        {
            // The lookup ignores case through the lower-cased key. A signal whose creator is
            // INVALID does not count as a use of the name.
            if (canonicalBaseName != null && m_signals.ContainsKey(canonicalBaseName.ToLowerInvariant()))
            {
                CySignal sig = m_signals[canonicalBaseName.ToLowerInvariant()];
                if (sig.Creator != CySignalCreator.INVALID)
                {
                    return new CyErr("The name '{0}' is already in use as a signal name.", canonicalBaseName);
                }
            }
            return CyErr.Ok;
        }

        public bool IsAvailableHdlName(string name)
        {
            // The central helper decides; this model acts as the provider of the names in use.
            return CyCentralHdlNameHelper.IsAvailableHdlName(this, name).IsOk;
        }

        public bool IsAvailableHdlName(string name, out CyErr err)
        {
            err = CyCentralHdlNameHelper.IsAvailableHdlName(this, name);
            return err.IsOk;
        }

        /// <summary>Whether the name is free among the names the given provider knows.</summary>
        public CyErr IsAvailableHdlName(ICyHdlNameProvider context, string name)
        {
            return CyCentralHdlNameHelper.IsAvailableHdlName(context, name);
        }

        public string GetAvailableHdlName(string prefix)
        {
            return CyCentralHdlNameHelper.GetAvailableHdlName(this, prefix);
        }

        public string GetAvailableHdlName(string prefix, int startingIndex)
        {
            return CyCentralHdlNameHelper.GetAvailableHdlName(this, prefix, startingIndex);
        }

        /// <summary>
        /// A free name as another provider of names (this document with names set aside) sees it.
        /// </summary>
        public string GetAvailableHdlName(ICyHdlNameProvider names, string prefix)
        {
            return CyCentralHdlNameHelper.GetAvailableHdlName(names, prefix);
        }

        public string GetAvailableHdlName(ICyHdlNameProvider names, string prefix, int startingIndex)
        {
            return CyCentralHdlNameHelper.GetAvailableHdlName(names, prefix, startingIndex);
        }

        public string GetAvailableHdlName(IEnumerable<string> extraNames, string prefix)
        {
            // Extra names are compared ignoring case. For prefix "clk" the bare "clk" is tried
            // first, then "clk1", "clk2" and so on. A prefix ending in "_", such as "clk_", is
            // never tried alone and starts at "clk_1".
            HashSet<string> extra = new HashSet<string>(extraNames, StringComparer.OrdinalIgnoreCase);
            int n = 1;
            string name = prefix.EndsWith("_") ? null : prefix;
            if (name != null && IsAvailableHdlName(name) && !extra.Contains(name)) return name;
            while (true)
            {
                name = prefix + n++;
                if (IsAvailableHdlName(name) && !extra.Contains(name)) return name;
            }
        }

        public string GetAvailableTerminalName()
        {
            return CyCentralHdlNameHelper.GetAvailableTerminalName(this);
        }

        public CyErr IsAvailableTermName(string name)
        {
            // The validator may rewrite the name through its out parameter, and the steps below
            // check the rewritten name. An invalid name returns its error before any lookup.
            CyErr err = CyTerminal.IsValidUserName(name, out name);
            if (err.IsNotOk) return err;
            GarreTecName parsed = new GarreTecName(name, GarreTecNameType.NETNAME);
            // The base name from the net-name parser is checked, or the whole name when the parser
            // gives none; only signal names are consulted.
            return IsInUseHdlName(parsed.UserGivenBaseName ?? name);
        }
        #endregion

        #region Signals
        public IEnumerable<CySignal> Signals
        {
            // A copy, so callers can enumerate while signals are added or removed.
            get { return new List<CySignal>(m_signals.Values); }
        }

        public CySignal FindSignal(string baseName)
        {
            CySignal sig;
            // Case-insensitive; a null name gives null.
            return baseName != null && m_signals.TryGetValue(baseName.ToLowerInvariant(), out sig) ? sig : null;
        }

        /// <summary>
        /// The signal with the base name, made when it does not exist yet.
        /// </summary>
        public CySignal GrabSignal(string baseName)
        {
            // The key is lower-cased, and a new signal keeps the spelling of the first caller, so
            // a later "DATA" finds the "Data" signal.
            string key = baseName.ToLowerInvariant();
            CySignal sig;
            if (!m_signals.TryGetValue(key, out sig))
            {
                sig = new CySignal(baseName, this);
                m_signals.Add(key, sig);
            }
            return sig;
        }

        /// <summary>
        /// The segment named by a net name (base name with an optional index or range).
        /// </summary>
        public CySigSeg GrabSigSeg(string netName)
        {
            // When the parser gives no base name, the whole text is used as the base name; the
            // segment is then taken from that signal by the full net name.
            GarreTecName name = new GarreTecName(netName, GarreTecNameType.NETNAME);
            string baseName = name.UserGivenBaseName ?? netName;
            return GrabSignal(baseName).pvt_GrabSigSeg(netName);
        }

        internal void RemoveSignal(CySignal signal)
        {
            // The entry is removed only when it maps to this same signal instance.
            string key = signal.BaseName == null ? null : signal.BaseName.ToLowerInvariant();
            CySignal existing;
            if (key != null && m_signals.TryGetValue(key, out existing) && ReferenceEquals(existing, signal))
            {
                m_signals.Remove(key);
            }
        }

        /// <summary>
        /// Gives the elaboration copy this document's identity and a copy of each signal, whose
        /// segments point at the copied terminals of termMap.
        /// </summary>
        protected void CopyForElaboration(Dictionary<CyTerminal, CyTerminal> termMap, CySsModel modelCopy)
        {
            // The copy takes this document's identity. Each signal is copied under the same key,
            // replacing any entry the copy already had, and its segments refer to the copied
            // terminals.
            modelCopy.m_compName = m_compName;
            modelCopy.m_project = m_project;
            modelCopy.m_fileName = m_fileName;
            foreach (KeyValuePair<string, CySignal> kv in m_signals)
            {
                modelCopy.m_signals[kv.Key] = kv.Value.CopyForElaboration(termMap, modelCopy);
            }
        }

        internal void AddChangedSignal(CySignal signal)
        {
            // Each signal is listed once, however often it changes before the list is taken.
            if (!m_changedSignals.Contains(signal)) m_changedSignals.Add(signal);
        }

        protected IEnumerable<CySignal> TakeChangedSignals()
        {
            // The list is copied and then cleared, so a second call returns nothing until signals
            // change again.
            List<CySignal> changed = new List<CySignal>(m_changedSignals);
            m_changedSignals.Clear();
            return changed;
        }
        #endregion

        #region Document properties
        public CyDocPropSet DocProps
        {
            get { return m_docProps; }
            // Goes through the swap so the new set is hooked and the old one unhooked.
            protected set { pvt_SwapDocPropSet(value); }
        }

        public CyDocPropSet PreviousNonNullDocPropSet
        {
            get { return m_previousNonNullDocPropSet; }
        }

        /// <summary>
        /// Replaces the property set (undo of a property change).
        /// </summary>
        public void pvt_SwapDocPropSet(CyDocPropSet newSet)
        {
            // The old set is unhooked first, so its later changes no longer reach this model. It
            // is kept as the previous set, and the new set is hooked. Each of its properties then
            // refreshes the cached values before listeners hear of the swap. Swapping to null
            // hooks nothing and refreshes nothing.
            UnhookDocProps();
            if (m_docProps != null) m_previousNonNullDocPropSet = m_docProps;
            m_docProps = newSet;
            HookDocProps();
            if (m_docProps != null)
            {
                foreach (ICyDocProp prop in m_docProps) UpdateCachedValues(prop);
            }
            OnDocPropSetSwapped(EventArgs.Empty);
        }

        private void HookDocProps()
        {
            if (m_docProps != null)
            {
                m_docProps.PropertyChanged += DocProps_PropertyChanged;
            }
        }

        private void UnhookDocProps()
        {
            if (m_docProps != null)
            {
                m_docProps.PropertyChanged -= DocProps_PropertyChanged;
            }
        }

        private void DocProps_PropertyChanged(object sender, CyDocPropEventArgs e)
        {
            // Cached values are refreshed before annotations are evaluated again, so annotations
            // read the new values.
            UpdateCachedValues(e.Property);
            // A read-only property mirrors the document's state (the page shown, the page count):
            // only the user's properties make a change to save.
            if (!e.Property.ReadOnly) SetIsModifiedState(true);
            EvaluateAllAnnotations();
        }

        /// <summary>
        /// Called when a document property changes, to keep values read from it up to date.
        /// </summary>
        protected virtual void UpdateCachedValues(ICyDocProp changedProperty)
        {
        }

        protected virtual void OnDocPropSetSwapped(EventArgs e)
        {
            CyBasic.RaiseEvent(DocPropSetSwapped, this, e);
        }
        #endregion

        #region Annotations
        protected bool DoEvaluateAnnotations
        {
            // True only while no suspension is pending.
            get { return m_suspendAnnotationEvaluation == 0; }
        }

        protected void SuspendAnnotationEvaluation()
        {
            m_suspendAnnotationEvaluation++;
        }

        protected void ResumeAnnotationEvaluation()
        {
            // Never drops below zero, so a resume without a matching suspend leaves evaluation on.
            if (m_suspendAnnotationEvaluation > 0) m_suspendAnnotationEvaluation--;
        }

        /// <summary>
        /// Replaces the expressions in an annotation's text by their values.
        /// </summary>
        public virtual void Evaluate(CyAnnotation annotation)
        {
            // The display text is recomputed from the edit text; nothing changes while evaluation
            // is suspended.
            if (DoEvaluateAnnotations) annotation.JamDisplayText(Evaluate(annotation.EditText));
        }

        /// <summary>
        /// The text with its expressions evaluated in the context of the document.
        /// </summary>
        public virtual string Evaluate(string text)
        {
            // Text comes back unchanged without a project or when it is empty. Otherwise a new
            // evaluator interpolates it against the device defaults and this document's
            // properties.
            if (Project == null || string.IsNullOrEmpty(text)) return text;
            ICyExprEval eval = CyExprEval.Create(Project.AggTypeMgr);
            return eval.Interpolate(text, new CyDocumentAnnotationChain(this));
        }

        public void EvaluateAllAnnotations()
        {
            // Only cartons whose shape is an annotation are evaluated; the whole pass is skipped
            // while suspended.
            if (!DoEvaluateAnnotations) return;
            foreach (CyCarton carton in m_cartons.Values)
            {
                CyAnnotation ann = carton.Shape as CyAnnotation;
                if (ann != null) Evaluate(ann);
            }
        }
        #endregion

        #region Find
        /// <summary>
        /// The searchable texts of the document grouped by sheet index.
        /// </summary>
        public virtual SortedList<int, List<CyFindObj>> GetFindObjs(bool includeHidden, bool justSelection, List<string> selectedIds)
        {
            // Cartons go in drawing order. With justSelection, only shape names in selectedIds are
            // kept, and a null selectedIds keeps none. A sheet appears in the result only when one
            // of its cartons gives a find object, and the SortedList returns sheets in ascending
            // order.
            SortedList<int, List<CyFindObj>> result = new SortedList<int, List<CyFindObj>>();
            foreach (CyCarton carton in GetAllSortedCartons(true))
            {
                if (justSelection && (selectedIds == null || !selectedIds.Contains(carton.ShapeName))) continue;
                // The carton's undo object is asked first, and its graphics shape only when the
                // undo object is not searchable.
                IValleRixFindObj findObj = carton.UndoObj as IValleRixFindObj ?? carton.GdeShape as IValleRixFindObj;
                if (findObj == null) continue;
                List<CyFindObj> list;
                if (!result.TryGetValue(carton.SheetIndex, out list))
                {
                    list = new List<CyFindObj>();
                    result.Add(carton.SheetIndex, list);
                }
                // All texts of one carton share the same location list and carry the shape name as
                // id.
                IList<CyDocLoc> locs = findObj.CreateDocLocs(this);
                foreach (string text in findObj.GetSearchableText(includeHidden))
                {
                    list.Add(new CyFindObj(text, carton.SheetIndex, locs, carton.ShapeName));
                }
            }
            return result;
        }

        public CyDocLoc CreateDocLoc(string shapeName, string readableName)
        {
            // The location names this file and the shape, which GetShape(shapeName, out sheet)
            // resolves again.
            return new CyDocLoc(FileName, "shape", shapeName, readableName);
        }
        #endregion

        #region Modification
        public bool IsModified
        {
            get { return m_isModified; }
        }

        public ulong ModifiedCounter
        {
            get { return m_modifiedCounter; }
        }

        protected void BumpModifiedCounter()
        {
            m_modifiedCounter++;
        }

        public virtual void SetIsModifiedState(bool state)
        {
            // The sanity check can veto marking the document modified, and then the counter does
            // not move either. Clearing the flag is never vetoed. Two changes in a row raise the
            // counter by 2 but raise IsModifiedChanged only once, on the first.
            if (state && !SetIsModifiedSanityCheck()) return;
            if (state) BumpModifiedCounter();
            if (m_isModified != state)
            {
                m_isModified = state;
                CyBasic.RaiseEvent(IsModifiedChanged, this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Whether a change may mark the document modified now.
        /// </summary>
        protected virtual bool SetIsModifiedSanityCheck()
        {
            // Always allows it in the base.
            return true;
        }

        public void SetIsModified(ICyUndoObj obj)
        {
            // Which object changed does not matter here; any change marks the document.
            ZalroVio.SuppressUnused(obj);
            SetIsModifiedState(true);
        }

        protected virtual void OnModelUpdated(EventArgs e)
        {
            CyBasic.RaiseEvent(ModelUpdated, this, e);
        }
        #endregion

        #region Undo host
        public bool IsInUndoApply
        {
            get { return m_isInUndoApply; }
        }

        public void StartingUndoApply()
        {
            // Raised before an undo or redo applies its steps.
            m_isInUndoApply = true;
        }

        public virtual void FinishedUndoApply()
        {
            m_isInUndoApply = false;
            // Annotations are evaluated once after all steps have been applied, not after each
            // one.
            EvaluateAllAnnotations();
        }

        public virtual void StoppingSession(bool isInSession)
        {
            ZalroVio.SuppressUnused(isInSession);
        }

        public object EditorForUndo
        {
            get { return m_editorForUndo; }
            set { m_editorForUndo = value; }
        }

        public bool IsAssertIfModify
        {
            get { return m_isAssertIfModify; }
            set { m_isAssertIfModify = value; }
        }

        public int GetNextUndoObjId
        {
            // Reading this property hands out an id and advances the counter: on a new model the
            // first read gives 1, the next 2.
            get { return m_nextUndoObjId++; }
        }

        public ICyUndoObj GetUndoObj(int id)
        {
            ICyUndoObj obj;
            return m_undoObjs.TryGetValue(id, out obj) ? obj : null;
        }

        /// <summary>
        /// Registers an object with the undo host, giving it an id when it has none.
        /// </summary>
        public void SetUndoObj(ICyUndoObj obj)
        {
            // A null object is ignored. An object without an id gets the next one. One arriving
            // with an id, such as 7 from a loaded file, moves the counter to 8 so new ids never
            // repeat it. Registering an id again replaces the earlier object.
            if (obj == null) return;
            if (obj.UndoObjId == 0) obj.UndoObjId = GetNextUndoObjId;
            else if (obj.UndoObjId >= m_nextUndoObjId) m_nextUndoObjId = obj.UndoObjId + 1;
            obj.UndoHost = this;
            m_undoObjs[obj.UndoObjId] = obj;
        }

        public void UnsetUndoObj(ICyUndoObj obj)
        {
            if (obj == null) return;
            ICyUndoObj existing;
            // Only this exact instance is removed, so an object that has already been replaced
            // under its id does not unregister its replacement.
            if (m_undoObjs.TryGetValue(obj.UndoObjId, out existing) && ReferenceEquals(existing, obj))
            {
                m_undoObjs.Remove(obj.UndoObjId);
            }
        }

        /// <summary>
        /// Undo of an insert: returns the live object with the id of the stored copy.
        /// </summary>
        protected T UndoInsertPrep<T>(T obj) where T : class, ICyUndoObj
        {
            // The object held by an undo record can be a different instance from the live one, so
            // the live object with the same id is used when there is one, else the stored object.
            T active = GetUndoObj(obj.UndoObjId) as T;
            return active ?? obj;
        }

        protected void UndoInsertPost<T>(T obj) where T : class, ICyUndoObj
        {
            UnsetUndoObj(obj);
            SetIsModifiedState(true);
        }

        /// <summary>
        /// Undo of a remove: the stored object comes back under its old id.
        /// </summary>
        protected void UndoRemovePrep<T>(T obj) where T : class, ICyUndoObj
        {
            // The stored object is registered again under its old id without getting a new one.
            obj.UndoHost = this;
            m_undoObjs[obj.UndoObjId] = obj;
        }

        protected void UndoRemovePost<T>(T obj) where T : class, ICyUndoObj
        {
            ZalroVio.SuppressUnused(obj);
            SetIsModifiedState(true);
        }

        /// <summary>
        /// Undo of a modify: returns the live object the stored copy replaces.
        /// </summary>
        protected T UndoModifyPrep<T>(T newActive) where T : class, ICyUndoObj
        {
            // Null when no live object has that id.
            return GetUndoObj(newActive.UndoObjId) as T;
        }

        protected void UndoModifyPost<T>(T oldActive, T newActive) where T : class, ICyUndoObj
        {
            // The replaced object is cut off from this host, and the new one takes its id slot.
            if (oldActive != null) oldActive.UndoHost = null;
            newActive.UndoHost = this;
            m_undoObjs[newActive.UndoObjId] = newActive;
            SetIsModifiedState(true);
        }

        /// <summary>
        /// Undoing an insert removes the live crate and unregisters it.
        /// </summary>
        CyCrate ICyUndoHost<CyCrate>.UndoInsert(CyCrate obj)
        {
            obj = UndoInsertPrep(obj);
            RemoveCommon(obj);
            UndoInsertPost(obj);
            return obj;
        }

        /// <summary>
        /// Undoing a remove registers the stored crate again and puts it back into the list.
        /// </summary>
        CyCrate ICyUndoHost<CyCrate>.UndoRemove(CyCrate obj)
        {
            UndoRemovePrep(obj);
            InsertCommon(obj);
            UndoRemovePost(obj);
            return obj;
        }

        /// <summary>
        /// The live crate is swapped for the stored one: the old one is removed and unregistered,
        /// the new one registered and inserted. The old crate is returned to the caller; it is null
        /// when no live crate had that id.
        /// </summary>
        CyCrate ICyUndoHost<CyCrate>.UndoModify(CyCrate newActive)
        {
            CyCrate oldActive = UndoModifyPrep(newActive);
            if (oldActive != null) RemoveCommon(oldActive);
            UndoModifyPost(oldActive, newActive);
            InsertCommon(newActive);
            return oldActive;
        }
        #endregion

        #region Paste
        /// <summary>
        /// An independent copy of a pastable item, made by writing it for paste and reading it
        /// back.
        /// </summary>
        public static T CopyForPaste<T>(T item) where T : class, ICyPastable
        {
            // The item writes itself in a clone-type archive and is read back as a new object. A
            // result of another type than T comes back as null.
            using (MemoryStream ms = new MemoryStream())
            {
                CyArchiver ar = new CyArchiver(ms, CyArchiveType.Clone);
                ar.BeginSession();
                item.SerializeForPaste(ar);
                ar.EndSession();
                ms.Seek(0, SeekOrigin.Begin);
                return CyArchiver.CreateAndDeserialize(ms) as T;
            }
        }
        #endregion

        #region Components
        public bool IsUsingProject(ICyComponentManager project)
        {
            // Reference equality with this document's project; a null project never matches.
            return project != null && ReferenceEquals(Project, project);
        }

        public virtual bool IsUsingComponent(string compName)
        {
            // No component is in use in the base document.
            return false;
        }

        /// <summary>
        /// Drops the links between the document's items so it can be collected.
        /// </summary>
        public virtual void Disentangle()
        {
            // Iterates a snapshot of the cartons and takes each off its sheet's canvas; the
            // cartons stay registered in the map.
            foreach (CyCarton carton in new List<CyCarton>(m_cartons.Values))
            {
                if (carton.Sheet != null) carton.Sheet.RemoveFromCanvas(carton);
            }
        }
        #endregion

        #region Load and save
        /// <summary>
        /// The header saved ahead of the model, read by catalogs without loading the model.
        /// </summary>
        public virtual CySsModelHeader CreateHeader()
        {
            // Derived documents can add their own data to the header by overriding this.
            return new CySsModelHeader(this);
        }

        /// <summary>
        /// Writes the header and the model to the file.
        /// </summary>
        public virtual bool Save(string path, bool overwrite, out CyErr err)
        {
            // Without overwrite, an existing file is an error and nothing is written.
            if (!overwrite && File.Exists(path))
            {
                err = new CyErr("The file '{0}' already exists.", path);
                return false;
            }
            try
            {
                // The whole document is serialized in memory first, so a failure while writing
                // leaves an existing file unchanged on disk.
                using (MemoryStream ms = new MemoryStream())
                {
                    WriteTo(ms);
                    File.WriteAllBytes(path, ms.ToArray());
                }
            }
            catch (Exception e)
            {
                err = new CyErr(e);
                return false;
            }
            // The file name is updated and the modified flag cleared only after a successful
            // write; the component name is not changed here.
            m_fileName = path;
            SetIsModifiedState(false);
            err = CyErr.Ok;
            return true;
        }

        private void WriteTo(Stream stream)
        {
            // The header and the model go into one session in this order. LoadFromStream reads and
            // discards the first object, and LoadHeaderFromStream reads only the first.
            CyArchiver ar = new CyArchiver(stream);
            ar.BeginSession();
            ar.Serialize(CreateHeader());
            ar.Serialize(this);
            ar.EndSession();
        }

        public static CySsModel Load(string path, ICySsModelLoader loader, out byte[] bytes, out bool fromCache, out CyErr err)
        {
            // fromCache is always false on this path; the raw bytes go back to the caller. A read
            // error returns null with the error.
            fromCache = false;
            bytes = null;
            try
            {
                bytes = File.ReadAllBytes(path);
            }
            catch (Exception e)
            {
                err = new CyErr(e);
                return null;
            }
            using (MemoryStream ms = new MemoryStream(bytes))
            {
                // Without a loader, a normal loader for this path finishes the model.
                return LoadFromStream(ms, loader ?? new CyNormalSsModelLoader(path), path, out err);
            }
        }

        public static CySsModel Load(string path, out byte[] bytes, out bool fromCache, out CyErr err)
        {
            // Loads with the default loader for the path.
            return Load(path, null, out bytes, out fromCache, out err);
        }

        public static CySsModel LoadFromStream(ICySsModelLoader fixer, MemoryStream ms, out CyErr err)
        {
            // No path is given, so the file name stored in the model is kept.
            return LoadFromStream(ms, fixer, null, out err);
        }

        /// <summary>
        /// Reads the header and the model from the stream, then lets the loader finish the model
        /// (project, bindings, canvas-free fixups).
        /// </summary>
        public static CySsModel LoadFromStream(Stream stream, ICySsModelLoader fixer, string path, out CyErr err)
        {
            CySsModel model;
            try
            {
                CyArchiver ar = new CyArchiver(stream);
                ar.BeginSession();
                ar.Deserialize();
                // The first object read is the header and is dropped; the second must be the
                // model. Any exception during reading becomes the returned error.
                model = ar.Deserialize() as CySsModel;
                ar.EndSession();
            }
            catch (Exception e)
            {
                err = new CyErr(e);
                return null;
            }
            if (model == null)
            {
                err = new CyErr("Object in file is not a CySsModel");
                return null;
            }
            // A given path replaces the file name stored in the model.
            if (path != null) model.m_fileName = path;
            // The loader finishes the model when there is one, else PostDeserializeFixup runs
            // without a bind context or parameters. The model is returned only when that step
            // succeeds.
            err = fixer != null ? fixer.PerformFixup(model) : model.PostDeserializeFixup(model.FileName, null, null);
            return err.IsOk ? model : null;
        }

        public static CySsModel LoadUsingCloning(ICySsModelLoader fixer, CySsModel source, out CyErr err)
        {
            // Uses the source's own file name as the path.
            return LoadUsingCloning(source, fixer, source.FileName, out err);
        }

        /// <summary>
        /// A copy of a loaded model, finished by the loader like a model read from its file.
        /// </summary>
        public static CySsModel LoadUsingCloning(CySsModel source, ICySsModelLoader fixer, string path, out CyErr err)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                try
                {
                    // The source is written with its header just like a save, so the copy shares
                    // nothing with it. A write failure returns null with the error.
                    source.WriteTo(ms);
                }
                catch (Exception e)
                {
                    err = new CyErr(e);
                    return null;
                }
                ms.Seek(0, SeekOrigin.Begin);
                // The copy then goes through the same read and fixup as a file, with a normal
                // loader for the path when none is given.
                return LoadFromStream(ms, fixer ?? new CyNormalSsModelLoader(path), path, out err);
            }
        }

        public static CySsModelHeader LoadHeader(string path, out bool fromCache, out CyErr err)
        {
            // fromCache is always false here, and any file error is returned instead of thrown.
            fromCache = false;
            try
            {
                using (FileStream fs = File.OpenRead(path))
                {
                    return LoadHeaderFromStream(fs, path, out err);
                }
            }
            catch (Exception e)
            {
                err = new CyErr(e);
                return null;
            }
        }

        public static CySsModelHeader LoadHeaderFromStream(Stream stream, string canonicalFileName, out CyErr err)
        {
            try
            {
                CyArchiver ar = new CyArchiver(stream);
                ar.BeginSession();
                // Only the first object is read, so the model is never loaded. A first object that
                // is not a header is reported as an error.
                CySsModelHeader header = ar.Deserialize() as CySsModelHeader;
                ar.EndSession();
                if (header == null)
                {
                    err = new CyErr("The file '{0}' has no document header.", canonicalFileName);
                    return null;
                }
                // The header takes the canonical name given by the caller, not any path stored in
                // the file.
                header.pvt_SetFileName(canonicalFileName);
                err = CyErr.Ok;
                return header;
            }
            catch (Exception e)
            {
                err = new CyErr(e);
                return null;
            }
        }

        /// <summary>
        /// Finishes a model read from a file: file name, project, undo ids, cartons.
        /// </summary>
        public CyErr PostDeserializeFixup(string path, CyInstBindContext bindContext, CyParamSet schDocParams)
        {
            // With a path, the file name is replaced and the component name follows the folder
            // rule of GetCompName. The sheet manager is then pointed at this model before the work
            // step runs.
            if (path != null) m_fileName = path;
            if (path != null) m_compName = GetCompName(path, m_compName);
            m_sheetMgr.pvt_SetModel(this);
            CyErr err = PostDeserializeFixup_DoWork(path, bindContext, schDocParams);
            // Whatever the work step marked as modified is cleared, so a freshly loaded document
            // starts unmodified even when the work step failed.
            SetIsModifiedState(false);
            return err;
        }

        public virtual CyErr PostDeserializeFixup_DoWork(string path, CyInstBindContext bindContext, CyParamSet schDocParams)
        {
            ZalroVio.SuppressUnused(path);
            ZalroVio.SuppressUnused(bindContext);
            ZalroVio.SuppressUnused(schDocParams);
            // Registering the property set, the template proxy and each crate restores their saved
            // undo ids and moves the id counter past them before any new object asks for an id.
            SetUndoObj(m_docProps);
            if (m_sheetMgr.TemplateUndoProxy != null) SetUndoObj(m_sheetMgr.TemplateUndoProxy);
            foreach (CyCrate crate in m_crates)
            {
                SetUndoObj(crate);
                // Each crate takes up ownership again after being registered.
                crate.AcceptOwner();
            }
            // Lifts one level of annotation suspension; at level zero it leaves evaluation on.
            ResumeAnnotationEvaluation();
            return CyErr.Ok;
        }

        /// <summary>
        /// Finishing of a model read for the component update tool: file name and cartons only.
        /// </summary>
        public CyErr PostDeserializeFixupForCut(string path)
        {
            if (path != null) m_fileName = path;
            if (path != null) m_compName = GetCompName(path, m_compName);
            m_sheetMgr.pvt_SetModel(this);
            // Each crate is registered as a carton, which names and places it. Unlike
            // PostDeserializeFixup, this does not register the crates with the undo host.
            foreach (CyCrate crate in m_crates) InsertCarton(crate);
            return CyErr.Ok;
        }
        #endregion

        #region Semantic description
        /// <summary>
        /// The document properties written to the semantic description file, each with the
        /// converter that turns its value to text.
        /// </summary>
        protected virtual SortedDictionary<ICyDocProp, TypeConverter> GetSemanticDescriptionFileDocProps()
        {
            // Empty in the base. The comparer orders properties by ordinal name, so entries that
            // derived documents add come out in name order.
            return new SortedDictionary<ICyDocProp, TypeConverter>(
                Comparer<ICyDocProp>.Create((a, b) => string.CompareOrdinal(a.Name, b.Name)));
        }

        /// <summary>
        /// Writes the document's properties; derived documents add their items.
        /// </summary>
        protected virtual void GenerateSemanticDescriptionFile(XmlWriter writer)
        {
            SortedDictionary<ICyDocProp, TypeConverter> props = GetSemanticDescriptionFileDocProps();
            // Each property becomes one "docProp" element inside "docProps". A property without a
            // converter is written with Convert.ToString, which turns a null value into an empty
            // string.
            writer.WriteStartElement("docProps");
            foreach (KeyValuePair<ICyDocProp, TypeConverter> entry in props)
            {
                object value = entry.Key.Value;
                string text = entry.Value != null ? entry.Value.ConvertToInvariantString(value) : Convert.ToString(value);
                CyDescriptionFileWriter.WriteElementWithValueAttribute(writer, "docProp", entry.Key.Name, text);
            }
            writer.WriteEndElement();
        }

        public void WriteSemanticDescriptionFile(XmlWriter writer)
        {
            // The public entry point; derived documents change what gets written through the
            // protected virtual method.
            GenerateSemanticDescriptionFile(writer);
        }
        #endregion

        #region Dispose
        public void Dispose()
        {
            // Finalization is suppressed because the managed cleanup has already run.
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool wasUser)
        {
            // A second call does nothing. Only an explicit Dispose unhooks the property set and
            // disposes the notice set and the sheet canvases.
            if (m_disposed) return;
            m_disposed = true;
            if (wasUser)
            {
                UnhookDocProps();
                if (m_noticeSet != null) m_noticeSet.Dispose();
                foreach (CySheet sheet in m_sheetMgr.Sheets) sheet.DisposeCanvas();
            }
        }
        #endregion
    }

    /// <summary>
    /// Context for the annotations of a document that has no chain of its own: the document's
    /// properties and the device defaults.
    /// </summary>
    public class CyDocumentAnnotationChain : CyContextChainBase
    {
        private readonly CySsModel m_model;

        public CyDocumentAnnotationChain(CySsModel model)
        {
            m_model = model;
        }

        protected override CyVector<CyContextChainLink> BuildChain()
        {
            // Two links in this order: device defaults, then this document's properties under its
            // component name.
            CyVector<CyContextChainLink> links = new CyVector<CyContextChainLink>();
            links.Add(CyDeviceLink.CreateDeviceDefaultLink());
            links.Add(new CyDocLink(m_model, null, m_model.DocProps, string.Empty, m_model.CompName, null));
            return links;
        }
    }

    /// <summary>
    /// Anything that owns the carton of a shape on a sheet (a crate owns itself).
    /// </summary>
    public interface ICyCartonOwner
    {
        /// <summary>
        /// Null when the owner has no carton; AddCartonsTo skips such owners.
        /// </summary>
        CyCarton Carton { get; }
    }
}
