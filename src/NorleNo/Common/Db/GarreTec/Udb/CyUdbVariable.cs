/*
 * Concrete variable entry that adds a CyUdbVariableType, with default name "var_1" and source kind
 * Variable. The type picks the signal kind: Combinatorial maps to WIRE and every other type to
 * REG. An undo copy keeps both the type and the source's index in the model. Removal goes through
 * RemoveVariable.
 */
namespace NorleNo.Common.Db.GarreTec.Udb {
    using NorleNo.Common.Base;
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Runtime.InteropServices;

    [Guid("D888FF3F-0C5C-4cdf-8851-3BC190019250"), CyTypeMapper, CySerializable(Version = 1)]
    public class CyUdbVariable : CyUdbInOutVar<CyUdbVariable> {

        protected CyUdbVariable(CyArchiver ar)
            : base(ar) {
        }

        public CyUdbVariable(CyUdbVariable src)
            : base(src) {
            // As in the other undo copies, src.UdbModel must be set to look up the index.
            this.PrepForUndo(src.UdbModel.GetIndex(src));
            this.m_type = src.m_type;
        }

        public CyUdbVariable(CyUdbModel model, string name, string expression, CyUdbVariableType type)
            : base(model, name, expression) {
            this.m_type = type;
        }

        public override void RemoveFromHost(ICyUndoHost host) {
            CyUdbModel model = host as CyUdbModel;
            model.RemoveVariable(this);
        }

        public CyUdbVariableType Type {
            get { return m_type; }
            set { m_type = value; }
        }
        /// <summary>
        /// SignalType is worked out on each read, so setting Type changes it immediately.
        /// </summary>
        public override CyUdbSignalType SignalType {
            get {
                return this.Type == CyUdbVariableType.Combinatorial ? CyUdbSignalType.WIRE : CyUdbSignalType.REG;
            }
        }

        protected override string DefaultHdlName { get { return "var_1"; } }
        public override CyUdbNameSrc Src { get { return CyUdbNameSrc.Variable; } }

        public override ICyUndoObj CopyForUndo() {
            return new CyUdbVariable(this);
        }

        private CyUdbVariableType m_type;
    }
}
