/*
 * Shared base for model entries that carry a net name and an expression. T is the concrete
 * subtype, so undo calls can reach a host typed for it. A new entry gets a NETNAME name and an
 * undo index of -1. A copy takes over the name, expression and undo index but not the model. The
 * explicit ICyUdbNamedEntity members assign a default name or a model-unique one. ValidateNewName
 * checks a proposed rename against the model. Undo insert, remove and modify are forwarded to the
 * host cast to ICyUndoHost<T>.
 */
namespace NorleNo.Common.Db.GarreTec.Udb {
    using NorleNo.Common.Base;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Diagnostics.CodeAnalysis;
    using System.Runtime.InteropServices;

    // Generic base class for UDB inputs, outputs and variables.
    [Guid("d35ee70d-9a32-4229-a88b-26735dbafa8d"), CyTypeMapper, CySerializable(Version = 1)]
    public abstract class CyUdbInOutVar<T> : CyUndoObjImpl, ICyUdbNamedExpr, ICyUdbNamedEntity, ICyUdbInOutVarUndoHelper
        where T : CyUdbInOutVar<T>, ICyUndoObj {

        protected CyUdbInOutVar(CyArchiver ar)
            : base(ar) {
        }

        protected CyUdbInOutVar(CyUdbInOutVar<T> src)
            : base(src) {
            this.m_name = src.m_name;
            this.m_expression = src.m_expression;
            this.m_undoIndex = src.m_undoIndex;
        }

        protected CyUdbInOutVar(CyUdbModel model, string name, string expression) {
            this.m_model = model;
            this.m_name = new GarreTecName(name, GarreTecNameType.NETNAME);
            this.m_expression = expression;
            this.m_undoIndex = -1;
        }

        #region Name Creation
        /// <summary>
        /// The setter is meant to be called once. Debug builds assert that no model was set before,
        /// and setting the same model again does not change anything.
        /// </summary>
        internal CyUdbModel UdbModel {
            get { return this.m_model; }
            set {
                Debug.Assert(this.m_model == null);
                if(this.m_model != value) {
                    this.m_model = value;
                }
            }
        }
        protected abstract string DefaultHdlName {
            get;
        }
        /// <summary>
        /// An empty canonical name is first replaced by the subtype's default, such as "in_1".
        /// Then, if the model says the base name is taken, the model is asked for a free name built
        /// from the prefix CySsModel.GetPrefix returns for the current base name. Both steps can
        /// run in one call.
        /// </summary>
        void ICyUdbNamedEntity.CreateLegalHdlNames(CyUdbModel model) {
            // Generate a default name if this hasn't been placed yet.
            if(String.IsNullOrEmpty(this.Name.CanonicalName)) {
                this.SetName(this.DefaultHdlName);
            }
            // Otherwise, make the name unique if its not.
            if(!model.IsAvailableHdlName(this.Name.BaseName)) {
                this.SetName(model.GetAvailableHdlName(
                    CySsModel.GetPrefix(this.Name.BaseName)));
            }
        }
        /// <summary>
        /// Each entry exposes exactly one HDL name, and it is marked as valid for expressions.
        /// </summary>
        IEnumerable<CyUdbHdlName> ICyUdbNamedEntity.GetHdlNames() {
            yield return new CyUdbHdlName(this.Name, this.Src, true);
        }
        /// <summary>
        /// Entries of this kind always count as selected.
        /// </summary>
        bool ICyUdbNamedEntity.IsSelected {
            get { return true; }
        }
        public abstract CyUdbNameSrc Src { get; }
        #endregion

        /// <summary>
        /// UdbModel must be set, because the document locations are created by the model for this
        /// entry.
        /// </summary>
        public IEnumerable<CyDocLoc> CreateDocLocs() {
            return this.UdbModel.CreateDocLocs<T>(this);
        }

        public GarreTecName Name {
            get { return this.m_name; }
        }
        /// <summary>
        /// The name is replaced with a fresh NETNAME name without checking availability; that check
        /// belongs to ValidateNewName and CreateLegalHdlNames.
        /// </summary>
        public void SetName(string name) {
            this.m_name = new GarreTecName(name, GarreTecNameType.NETNAME);
        }
        public virtual CyUdbSignalType SignalType { get { return CyUdbSignalType.WIRE; } }
        public string Expression {
            get { return this.m_expression; }
            set { this.m_expression = value; }
        }

        #region Undo Support

        /// <summary>
        /// Each undo call passes this entry as its concrete type T to the typed overload on the
        /// host.
        /// </summary>
        public override ICyUndoObj UndoInsert(ICyUndoHost host) {
            return (host as ICyUndoHost<T>).UndoInsert(this as T);
        }
        public override ICyUndoObj UndoRemove(ICyUndoHost host) {
            return (host as ICyUndoHost<T>).UndoRemove(this as T);
        }
        public override ICyUndoObj UndoModify(ICyUndoHost host) {
            return (host as ICyUndoHost<T>).UndoModify(this as T);
        }
        /// <summary>
        /// The base returns no copy; the input, output and variable subclasses override this to
        /// return a real copy.
        /// </summary>
        public override ICyUndoObj CopyForUndo() { return null; }
        /// <summary>
        /// Records this entry's position in owner so it can be restored at the same index on undo
        /// or redo. IndexOf gives -1 when the entry is not in the list.
        /// </summary>
        internal void PrepForUndo(IList owner) {
            this.m_undoIndex = owner.IndexOf(this as T);
        }
        protected void PrepForUndo(int undoIndex) {
            this.m_undoIndex = undoIndex;
        }
        int ICyUdbInOutVarUndoHelper.IndexForUndoRedo { get { return this.m_undoIndex; } }
        #endregion

        #region Validation Code
        /// <summary>
        /// newName is first parsed by CyTerminal.IsValidUserName. The model's availability check
        /// can replace that error only when parsing succeeded, a model is given, and the parsed
        /// base name differs from curVar's, ignoring case. For example, renaming "in_1" to "IN_1"
        /// counts as the same name, so only the parse result is returned.
        /// </summary>
        internal static CyErr ValidateNewName(string newName, CyUdbInOutVar<T> curVar, CyUdbModel model)
        {
            GarreTecName vlogName;
            var vlogErr = CyTerminal.IsValidUserName(newName, out vlogName);
            bool sameName = curVar != null && (curVar.Name.BaseName.Equals(vlogName.BaseName, StringComparison.InvariantCultureIgnoreCase));

            // It's valid if the new name isn't bad and isn't already in use
            if(vlogErr.IsOk && !sameName && null != model) {
                model.IsAvailableHdlName(vlogName.BaseName, out vlogErr);
            }

            return vlogErr;
        }
        #endregion

        protected CyUdbModel m_model;
        GarreTecName m_name;
        string m_expression;

        /// <summary>
        /// Excluded from serialization; the value comes from the constructors and PrepForUndo.
        /// </summary>
        [CyNonSerializable]
        int m_undoIndex;
    }
}
