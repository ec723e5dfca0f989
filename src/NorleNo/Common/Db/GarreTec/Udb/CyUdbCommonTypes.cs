/*
 * Wraps UDB model items for code generation and describes the Verilog signals they declare. Inputs
 * become unassigned wires and outputs become wires assigned their raw expression. Variables are
 * declared only when their expression interpolates against the model to non-empty text.
 * CyUdbItem<T> is the shared base for model items: it holds the owning model, forwards undo
 * operations to a typed host, and detaches and restores the model reference around copy and paste.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using NorleNo.Common.Base;

namespace NorleNo.Common.Db.GarreTec.Udb
{
    public class CyUdbCgInput : CyUdbCodeGenItem<CyUdbInput>, ICyUdbSignalDecl
    {
        public CyUdbCgInput(CyUdbInput src, CyUdbModel model) : base(src, model)
        {
        }

        public IEnumerable<CyUdbDeclaredSignal> WireDecls
        {
            // No assignment is given, so the input is declared as a bare wire.
            get { yield return new CyUdbDeclaredSignal(m_src.Name, null, CyUdbSignalType.WIRE); }
        }

        public GarreTecName Name { get { return m_src.Name; } }
    }

    public class CyUdbCgOutput : CyUdbCodeGenItem<CyUdbOutput>, ICyUdbSignalDecl, ICyUdbNamedExpr, ICyUdbExpr
    {
        public CyUdbCgOutput(CyUdbOutput src, CyUdbModel model) : base(src, model)
        {
        }

        IEnumerable<CyUdbDeclaredSignal> ICyUdbSignalDecl.WireDecls
        {
            // The expression is passed through without interpolation, unlike in CyUdbCgVariable.
            get { yield return new CyUdbDeclaredSignal(m_src.Name, m_src.Expression, CyUdbSignalType.WIRE); }
        }

        public GarreTecName Name { get { return m_src.Name; } }
        public void SetName(string name) {}
        public string Expression { get { return m_src.Expression; } }
    }

    public class CyUdbCgVariable : CyUdbCodeGenItem<CyUdbVariable>, ICyUdbSignalDecl, ICyUdbNamedExpr, ICyUdbExpr
    {
        public CyUdbCgVariable(CyUdbVariable src, CyUdbModel model) : base(src, model)
        {
        }

        /// <summary>
        /// Yields nothing when interpolation fails or gives an empty string, so such a variable
        /// gets no declaration and no error is raised here. The declared type follows the source
        /// variable rather than being fixed to wire.
        /// </summary>
        public IEnumerable<CyUdbDeclaredSignal> WireDecls
        {
            get
            {
                CyRsltOrErr<string> expr = CyUdbExpr.Interpolate(m_src.Expression, m_model);
                if (expr.IsOk)
                {
                    if (!String.IsNullOrEmpty(expr.Value)) yield return new CyUdbDeclaredSignal(m_src.Name, expr.Value, m_src.SignalType);
                }
            }
        }

        public CyUdbSignalType SignalType
        {
            get { return m_src.SignalType; }
        }

        public GarreTecName Name { get { return m_src.Name; } }
        public void SetName(string name) {}
        public string Expression { get { return m_src.Expression; } }
    }

    public class CyUdbDeclaredSignal
    {
        /// <summary>
        /// The fields are readonly and set only by the constructors, so a declaration never changes
        /// after creation; a null Assignment means there is no driving expression.
        /// </summary>
        public readonly CyUdbSignalType SignalType;
        public readonly GarreTecName Name;
        public readonly string Assignment;

        /// <summary>
        /// A wire, driven by the assignment when there is one.
        /// </summary>
        public CyUdbDeclaredSignal(GarreTecName name, string assign)
            : this(name, assign, CyUdbSignalType.WIRE)
        {
        }

        public CyUdbDeclaredSignal(GarreTecName name, string assign, CyUdbSignalType sigType)
        {
            Name = name;
            Assignment = assign;
            SignalType = sigType;
        }
    }

    [CySerializable(Version=1)]
    [Guid("56E78556-9A73-4c0d-ADBB-9C5135BC4AAA")]
    [CyTypeMapper]
    public abstract class CyUdbItem<T> : CyCrate, ICyDocLocCreator where T : class, ICyUndoObj
    {
        /// <summary>
        /// Set by the shape constructor, by a paste into a model, or by CleanupAfterPaste, and null
        /// between WhackForPaste and CleanupAfterPaste.
        /// </summary>
        private CyUdbModel m_model;

        internal CyUdbModel UdbModel
        {
            get { return m_model; }
            set { if (m_model != value) { m_model = value; } }
        }

        private const string MODEL = "MODEL";

        protected CyUdbItem(CyArchiver ar) : base(ar)
        {}

        protected CyUdbItem(IValleRixShape shape, CyUdbModel model) : base(shape.Shape)
        {
            m_model = model;
        }

        protected CyUdbItem(CyUdbItem<T> src) : base(src)
        {
        }

        /// <summary>
        /// Delegates to the host typed for T, passing this item as T; UndoRemove and UndoModify
        /// follow the same pattern.
        /// </summary>
        public override ICyUndoObj UndoInsert(ICyUndoHost host)
        {
            ICyUndoHost<T> hostT = host as ICyUndoHost<T>;
            // ReSharper disable once PossibleInvalidCastException
            return hostT.UndoInsert(this as T);
        }

        public override ICyUndoObj UndoRemove(ICyUndoHost host)
        {
            ICyUndoHost<T> hostT = host as ICyUndoHost<T>;
            // ReSharper disable once PossibleInvalidCastException
            T ret = hostT.UndoRemove(this as T);
            return ret;
        }

        public override ICyUndoObj UndoModify(ICyUndoHost host)
        {
            ICyUndoHost<T> hostT = host as ICyUndoHost<T>;
            // ReSharper disable once PossibleInvalidCastException
            T ret = hostT.UndoModify(this as T);
            return ret;
        }

        public override bool CanPasteIntoTarget(ICyPasteTarget tgt)
        {
            return tgt is CyUdbModel;
        }

        /// <summary>
        /// Stores the model in the whack state under MODEL before clearing it, so CleanupAfterPaste
        /// can put it back after the copy is made.
        /// </summary>
        public override void WhackForPaste(CyWhackState state)
        {
            state.SetValue(this, MODEL, m_model);
            m_model = null;
            base.WhackForPaste(state);
        }

        public override void CleanupAfterPaste(CyWhackState state)
        {
            m_model = state.GetValue(this, MODEL) as CyUdbModel;
            base.CleanupAfterPaste(state);
        }

        /// <summary>
        /// For items that are named entities, legal HDL names are created against the target model
        /// before m_model is switched to it; other items only take the new model.
        /// </summary>
        protected override CyErr _pasteIntoTarget(ICyPasteTarget tgt, 
                CyNameChangeMap nameMap, CyPasteType type)
        {
            CyUdbModel model = tgt as CyUdbModel;
            ICyUdbNamedEntity named = this as ICyUdbNamedEntity;
            if (named != null) named.CreateLegalHdlNames(model);
            m_model = model;

            return CyErr.Ok;
        }

        /// <summary>
        /// ShapeName serves as both arguments of the single document location produced.
        /// </summary>
        public IEnumerable<CyDocLoc> CreateDocLocs()
        {
            yield return UdbModel.CreateDocLoc(ShapeName, ShapeName);
        }

        /// <summary>
        /// Interpolates the text against the model and parses it as a Verilog literal. If the parse
        /// reports failure, the result is new CyVerilogInt(8, 0) instead of an error.
        /// </summary>
        protected CyVerilogInt InterpolateAndCreateInt(string expr)
        {
            CyRsltOrErr<string> errVal = CyUdbExpr.Interpolate(expr, UdbModel);
            CyRsltOrErr<CyVerilogInt> rslt = CyVerilogInt.CreateFromVlogLiteral(errVal);
            if (!rslt.IsOk)
            {
                return new CyVerilogInt(8, 0);
            }
            return rslt.Value;
        }

        /// <summary>
        /// Returns true when interpolation fails or changes the text; for example, an expression
        /// that interpolates back to itself gives false.
        /// </summary>
        protected bool InterpolationUsed(string expr)
        {
            CyRsltOrErr<string> errVal = CyUdbExpr.Interpolate(expr, UdbModel);
            return (errVal.IsNotOk || (expr != errVal.Value));
        }

    }
}
