/*
 * Concrete input entry with default name "in_1", source kind Input, and a read-only flag fixed at
 * construction. Its undo copy stores the source's current index in the model so it can be put back
 * in the same place. Removal from a host goes through the model's RemoveInput.
 */
namespace NorleNo.Common.Db.GarreTec.Udb {
    using NorleNo.Common.Base;
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Runtime.InteropServices;
        
    [Guid("DB4920CF-82B7-4390-870E-722316169AF4"), CyTypeMapper, CySerializable(Version = 1)]
    public class CyUdbInput : CyUdbInOutVar<CyUdbInput> {

        public CyUdbInput(CyArchiver ar)
            : base(ar) {
        }

        /// <summary>
        /// This undo copy needs src.UdbModel to be set, because the index is looked up there.
        /// </summary>
        public CyUdbInput(CyUdbInput src)
            : base(src) {
            this.m_isReadOnly = src.m_isReadOnly; ;
            this.PrepForUndo(src.UdbModel.GetIndex(src));
        }

        /// <summary>
        /// Inputs are writable unless stated otherwise, and their expression starts empty.
        /// </summary>
        public CyUdbInput(CyUdbModel model, string name)
            : this(model, name, false) { }

        public CyUdbInput(CyUdbModel model, string name, bool isReadOnly)
            : base(model, name, string.Empty)
        {
            this.m_isReadOnly = isReadOnly;
        }

        protected override string DefaultHdlName {
            get {
                return "in_1";
            }
        }
        public override CyUdbNameSrc Src { get { return CyUdbNameSrc.Input; } }

        public override void RemoveFromHost(ICyUndoHost host) {
            // The host is treated as the owning CyUdbModel.
            CyUdbModel model = host as CyUdbModel;
            model.RemoveInput(this);
        }

        public override ICyUndoObj CopyForUndo() {
            return new CyUdbInput(this);
        }

        public bool IsReadOnly { get { return this.m_isReadOnly; } }

        readonly private bool m_isReadOnly;
    }
}
