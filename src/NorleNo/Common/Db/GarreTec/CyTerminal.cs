/*
 * Abstract base for terminals: it keeps a net-type name, a direction, a terminal type, a default
 * Vlog value, the owning model, and a carton that holds the drawing shape. Derived classes join
 * and leave their document through InsertCommon and RemoveCommon. Renaming and shape replacement
 * use the owned flag to leave the document, change state, and rejoin it. AcceptOwner and
 * RejectOwner put the carton into the model or take it out, and connect or disconnect the shape.
 * The signal-creator pair uses a flag so a signal is acquired and released once per terminal.
 * Fields marked non-serializable start empty after loading, and PostDeserializeFixup then restores
 * the carton and shape back-links.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;
using NorleNo.Common.Base;
using NorleNo.Common.GdeGfxlib;

namespace NorleNo.Common.Db.GarreTec
{
    /// <summary>
    /// A terminal of a document: its name (possibly a bus, name[7:0]), direction, type, the
    /// signal segment it is on, and the shape that draws it (held in a carton). Symbol,
    /// schematic and instance terminals derive from it and say how they join their document.
    /// </summary>
    [Guid("2F8B6D13-9C4E-4A57-B0D1-7E3A5C9F2B84")]
    [CyTypeMapper]
    [CySerializable(Version = 1)]
    public abstract class CyTerminal : ICyUndoObj, ICyPastable, ICyCartonOwner
    {
        /// <summary>
        /// This name object is never edited in place; JamUserGivenName replaces it with a new one.
        /// </summary>
        private GarreTecName m_name;
        private CyTermDir m_direction;
        private CyTermType m_termType;
        private string m_defaultVlogValue;
        /// <summary>
        /// Null when the terminal has no shape; AssertValid requires the carton's UndoObj to be
        /// this terminal.
        /// </summary>
        private CyCarton m_carton;
        private CySsModel m_model;

        /// <summary>
        /// Set only through SetSigSegBackLink, and not serialized, so it is null after loading
        /// until something sets it again.
        /// </summary>
        [CyNonSerializable]
        private CySigSeg m_sigSeg;
        [CyNonSerializable]
        private int m_undoObjId;
        [CyNonSerializable]
        private ICyUndoHost m_undoHost;
        /// <summary>
        /// Pairs InsertSignalCreator with RemoveSignalCreator so each acquire is matched by at most
        /// one release.
        /// </summary>
        [CyNonSerializable]
        private bool m_signalCreated;
        /// <summary>
        /// Set by AcceptOwner and cleared by RejectOwner; rename and shape replacement read it to
        /// decide whether to leave and rejoin the document.
        /// </summary>
        [CyNonSerializable]
        private bool m_isOwned;

        #region Construction
        /// <summary>
        /// The name starts as an empty net name, and there is no carton until TermShape is set.
        /// </summary>
        protected CyTerminal(CySsModel model, CyTermDir direction, CyTermType type, string defVlogValue)
        {
            m_model = model;
            m_direction = direction;
            m_termType = type;
            m_defaultVlogValue = defVlogValue;
            m_name = new GarreTecName(GarreTecNameType.NETNAME);
        }

        /// <summary>
        /// Sets no fields itself; PostDeserializeFixup restores the carton and shape back-links
        /// afterwards.
        /// </summary>
        protected CyTerminal(CyArchiver ar)
        {
            ZalroVio.SuppressUnused(ar);
        }

        /// <summary>
        /// The signal segment, undo host, owned flag and signal flag are not copied, so the copy
        /// starts outside any document; the undo id is kept so an undo copy matches its source.
        /// </summary>
        protected CyTerminal(CyTerminal copy)
        {
            m_name = new GarreTecName(copy.m_name);
            m_direction = copy.m_direction;
            m_termType = copy.m_termType;
            m_defaultVlogValue = copy.m_defaultVlogValue;
            m_model = copy.m_model;
            m_undoObjId = copy.m_undoObjId;
            if (copy.m_carton != null)
            {
                // The shape is cloned so the copy does not draw through the source's shape; a
                // terminal shape is pointed at the new terminal before the carton wraps it.
                CyShape shape = copy.m_carton.Shape == null ? null : (CyShape)copy.m_carton.Shape.Clone();
                if (shape is CyTermShape) ((CyTermShape)shape).pvt_SetTerminal(this);
                m_carton = new CyCarton(shape, this);
                m_carton.ShapeName = copy.m_carton.ShapeName;
                m_carton.pvt_SetSheet(copy.m_carton.Sheet);
                m_carton.Layer = copy.m_carton.Layer;
            }
        }
        #endregion

        #region Names
        /// <summary>
        /// Checks that the text is a valid terminal name (a net name) and gives it back trimmed.
        /// </summary>
        public static CyErr IsValidUserName(string text, out string name)
        {
            // Whitespace is trimmed before the check, so "  clk  " is checked as "clk"; null stays
            // null, and the out value is set even when the check fails.
            name = text == null ? null : text.Trim();
            CyErr err;
            if (!GarreTecName.IsValidNetName(name, out err)) return err;
            return CyErr.Ok;
        }

        public static CyErr IsValidUserName(string text, out GarreTecName name)
        {
            string checkedName;
            CyErr err = IsValidUserName(text, out checkedName);
            // The name object is built only on success; on failure the out value is null.
            name = err.IsOk ? new GarreTecName(checkedName, GarreTecNameType.NETNAME) : null;
            return err;
        }

        public static string GetTermTypeDisplayName(CyTermType type)
        {
            switch (type)
            {
                case CyTermType.ANALOG: return "Analog";
                case CyTermType.DIGITAL: return "Digital";
                case CyTermType.ANNOTATION: return "Annotation";
                default: return "Undefined";
            }
        }

        /// <summary>
        /// Old documents created terminal labels that were not tied to their terminal shape; this
        /// ties each label back to its shape.
        /// </summary>
        public static void FixImproperlyCreatedTerminalAnnotations(IEnumerable<CyTerminal> terminals)
        {
            // Terminals without a shape or label are skipped, and labels already tied to their
            // shape are left alone.
            foreach (CyTerminal term in terminals)
            {
                CyTermShape shape = term.TermShape;
                if (shape != null && shape.Annotation != null && shape.Annotation.Boss != shape)
                {
                    shape.Annotation.Boss = shape;
                }
            }
        }

        public GarreTecName FullName
        {
            get { return m_name; }
        }

        public string UserGivenName
        {
            get { return m_name.UserGivenName; }
        }

        public string UserGivenBaseName
        {
            get { return m_name.UserGivenBaseName; }
        }

        public string CanonicalName
        {
            get { return m_name.CanonicalName; }
        }

        public string BaseName
        {
            get { return m_name.BaseName; }
        }

        public string NameSuffix
        {
            get { return m_name.Suffix; }
        }

        /// <summary>
        /// Sets the name without any other update (construction, loading).
        /// </summary>
        public CyErr JamUserGivenName(string name)
        {
            // A validation failure returns before m_name changes. Otherwise the name is replaced,
            // and the new name's own Error is returned, even if it is not Ok.
            string checkedName;
            CyErr err = IsValidUserName(name, out checkedName);
            if (err.IsNotOk) return err;
            m_name = new GarreTecName(checkedName, GarreTecNameType.NETNAME);
            return m_name.Error;
        }

        /// <summary>
        /// Renames the terminal: its document takes it out under the old name and back under the
        /// new one (its signal follows), and its label shows the new name.
        /// </summary>
        public CyErr SetUserGivenName(string name)
        {
            // One reading of the flag drives both steps: removal happens under the old name and
            // reinsertion under the new one. If the name is rejected, the terminal is reinserted
            // under its unchanged old name.
            bool owned = m_isOwned;
            if (owned) RemoveCommon();
            CyErr err = JamUserGivenName(name);
            if (owned) InsertCommon();
            // The label text follows only a successful rename. SetIsModified below runs even on
            // failure.
            if (err.IsOk && TermShape != null && TermShape.Annotation != null)
            {
                TermShape.Annotation.JamEditText(UserGivenName);
            }
            SetIsModified();
            return err;
        }
        #endregion

        #region State
        public CyTermDir Direction
        {
            get { return m_direction; }
            set { m_direction = value; }
        }

        public CyTermType TermType
        {
            get { return m_termType; }
            set { m_termType = value; }
        }

        public string DefaultVlogValue
        {
            get { return m_defaultVlogValue; }
            set { m_defaultVlogValue = value; }
        }

        public bool HasDefaultVlogValue
        {
            // Null and empty both count as having no default.
            get { return !string.IsNullOrEmpty(m_defaultVlogValue); }
        }

        public CySsModel Model
        {
            get { return m_model; }
            set { m_model = value; }
        }

        public CyCarton Carton
        {
            get { return m_carton; }
        }

        public string ShapeName
        {
            get { return m_carton == null ? null : m_carton.ShapeName; }
        }

        /// <summary>
        /// The shape drawing the terminal; setting it puts it in the terminal's carton (on the
        /// sheet, in place of the old one, when the terminal is in its document).
        /// </summary>
        public CyTermShape TermShape
        {
            get { return m_carton == null ? null : m_carton.Shape as CyTermShape; }
            set
            {
                // The old carton must leave the model, through RejectOwner, before it is replaced;
                // AcceptOwner at the end inserts the new one.
                bool owned = m_isOwned;
                if (owned) RejectOwner();
                string shapeName = m_carton == null ? null : m_carton.ShapeName;
                // The sheet comes from the old carton. Without one, it falls back to the model's
                // active sheet, or to null when there is no model.
                CySheet sheet = m_carton == null ? (m_model == null ? null : m_model.ActiveSheet) : m_carton.Sheet;
                // Setting null drops the carton, so TermShape and ShapeName then return null.
                m_carton = value == null ? null : new CyCarton(value, this);
                if (m_carton != null)
                {
                    // The old shape name is kept; a first shape takes a fresh name from the model.
                    m_carton.ShapeName = shapeName ?? (m_model == null ? null : m_model.GetAvailableShapeName());
                    m_carton.pvt_SetSheet(sheet);
                    value.pvt_SetTerminal(this);
                }
                if (owned) AcceptOwner();
            }
        }

        public ICyConnectable Connectable
        {
            get { return TermShape; }
        }

        public bool IsVisible
        {
            get { return TermShape != null && TermShape.Visible; }
        }

        public CySigSeg SigSeg
        {
            get { return m_sigSeg; }
        }

        /// <summary>
        /// Only records the back-link; the segment is not told about the terminal here.
        /// </summary>
        public void SetSigSegBackLink(CySigSeg sigSeg)
        {
            m_sigSeg = sigSeg;
        }

        public abstract bool IsInstTerminal { get; }
        public abstract bool IsSchematicTerminal { get; }

        public virtual void AssertValid()
        {
            ZalroVio.Assert(m_carton == null || ReferenceEquals(m_carton.UndoObj, this));
        }
        #endregion

        #region Document membership
        protected abstract void InsertCommon();
        protected abstract void RemoveCommon();

        /// <summary>
        /// Called when the terminal joins its document: its shape is shown and connects.
        /// </summary>
        public virtual void AcceptOwner()
        {
            // The flag is set even when there is no carton or model, so such a terminal still
            // counts as owned.
            m_isOwned = true;
            if (m_carton != null && m_model != null)
            {
                m_carton.pvt_SetOwner(this);
                // The carton's owner is set before the model takes the carton, and nothing is
                // inserted without a model.
                m_model.InsertCarton(m_carton);
            }
            if (TermShape != null)
            {
                TermShape.pvt_SetTerminal(this);
                ((ICyConnectable)TermShape).AcceptConnectable();
            }
        }

        public virtual void RejectOwner()
        {
            m_isOwned = false;
            // Steps run in the reverse order of AcceptOwner: the shape disconnects before the
            // carton leaves the model.
            if (TermShape != null) ((ICyConnectable)TermShape).RejectConnectable();
            if (m_carton != null && m_model != null) m_model.RemoveCarton(m_carton);
        }

        /// <summary>
        /// The terminal drives (or takes) the signal of its name.
        /// </summary>
        public void InsertSignalCreator()
        {
            // Does nothing with no model, an empty base name, or a signal already created. The
            // signal is found or made by canonical name, and the creator kind comes from the
            // direction.
            if (m_model == null || string.IsNullOrEmpty(UserGivenBaseName) || m_signalCreated) return;
            m_model.GrabSigSeg(CanonicalName).Signal.pvt_Acquire(CySignal.GetTermCreator(m_direction));
            m_signalCreated = true;
        }

        public void RemoveSignalCreator()
        {
            // The signal is found by user-given base name, and the creator kind is computed from
            // the current direction. The flag is cleared even when no signal is found.
            if (!m_signalCreated || m_model == null) return;
            CySignal sig = m_model.FindSignal(UserGivenBaseName);
            if (sig != null) sig.Release(CySignal.GetTermCreator(m_direction));
            m_signalCreated = false;
        }

        public virtual void PostDeserializeFixup()
        {
            if (m_carton != null)
            {
                // Restores the owner and terminal back-links, which loading leaves unset.
                m_carton.pvt_SetOwner(this);
                if (TermShape != null) TermShape.pvt_SetTerminal(this);
            }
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
            // Without an undo host the change is not recorded anywhere.
            if (m_undoHost != null) m_undoHost.SetIsModified(this);
        }

        public abstract ICyUndoObj UndoInsert(ICyUndoHost host);
        public abstract ICyUndoObj UndoRemove(ICyUndoHost host);
        public abstract ICyUndoObj UndoModify(ICyUndoHost host);
        public abstract ICyUndoObj CopyForUndo();
        public abstract void RemoveFromHost(ICyUndoHost host);
        #endregion

        #region ICyPastable
        public ICyUndoObj UndoObj
        {
            get { return this; }
        }

        public virtual void SerializeForPaste(CyArchiver ar)
        {
            ar.Serialize(this);
        }

        public abstract CyErr PasteIntoTarget(ICyPasteTarget tgt, PointF delta, CyNameChangeMap nameMap, CyPasteType type);
        public abstract bool CanPasteIntoTarget(ICyPasteTarget tgt);
        public abstract void PastedItemsRenamed(CyNameChangeMap nameMap);

        public CyShape GetTemporaryShape(ICyPasteTarget tgt)
        {
            // The paste preview uses this terminal's own shape; the target is ignored.
            return TermShape;
        }
        #endregion

        public override string ToString()
        {
            // A null canonical name prints as an empty string.
            return CanonicalName ?? string.Empty;
        }
    }
}
