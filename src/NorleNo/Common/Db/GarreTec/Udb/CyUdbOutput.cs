/*
 * Concrete output entry with default name "out_1", source kind Output, and an expression given at
 * construction. Its undo copy stores the source's index in the model, and removal from a host goes
 * through RemoveOutput.
 */
namespace NorleNo.Common.Db.GarreTec.Udb {
    using NorleNo.Common.Base;
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Runtime.InteropServices;

    [Guid("5860510D-3FB4-460b-BFFB-24A4053FC6D1"), CyTypeMapper, CySerializable(Version = 1)]
    public class CyUdbOutput : CyUdbInOutVar<CyUdbOutput> {

        protected CyUdbOutput(CyArchiver ar)
            : base(ar) {
        }

        /// <summary>
        /// This needs src.UdbModel to be set. The index lets undo put the output back at its old
        /// position.
        /// </summary>
        public CyUdbOutput(CyUdbOutput src)
            : base(src) {
            this.PrepForUndo(src.UdbModel.GetIndex(src));
        }

        public CyUdbOutput(CyUdbModel model, string name, string expression)
            : base(model, name, expression) { }

        public override void RemoveFromHost(ICyUndoHost host) {
            CyUdbModel model = host as CyUdbModel;
            model.RemoveOutput(this);
        }

        protected override string DefaultHdlName {
            get {
                return "out_1";
            }
        }
        public override CyUdbNameSrc Src { get { return CyUdbNameSrc.Output; } }

        public override ICyUndoObj CopyForUndo() {
            return new CyUdbOutput(this);
        }

    }
}
