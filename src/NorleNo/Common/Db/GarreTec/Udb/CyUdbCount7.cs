/*
 * Models a seven-bit counter item in the UDB editor model. It holds reset, enable and load
 * expressions, a period stored as Verilog integer text, and a _tc output alias. Each setter stores
 * its value and calls OnDataChanged, which routes a full push of the configuration to the shape
 * through a CySuspendResumeMethod; a paste opens a suspension on it. PullConfig copies every
 * setting from another ICyUdbCount7 and then pushes it to the shape. Before serialization the
 * evaluated period is stored next to its expression, and on loading an archive older than version
 * 2 the expression is rebuilt from that stored number. CreateLegalHdlNames keeps the instance name
 * and alias usable in the model and lets an alias derived from the old instance name follow a
 * rename.
 */
#pragma warning disable 1591

using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Runtime.InteropServices;
using NorleNo.Common.Base;
using NorleNo.Common.ProjMgmt.Library;
using NorleNo.Common.GdeGfxlib;

namespace NorleNo.Common.Db.GarreTec.Udb
{
    [CySerializable(Version = 2)]
    [Guid("086b3559-37a1-4554-a8c7-3b6f40ff437c")]
    [CyTypeMapper]
    public class CyUdbCount7 : CyUdbItem<CyUdbCount7>, ICyUdbComponentItem, ICyUdbNamedEntity, ICyDocLocCreator, ICyUdbCount7
    {
        // public interface
        public const string DEFAULT_NAME_PREFIX = "Count7_";
        public const int NUM_STATUS_BITS = 7;

        public static readonly string COMPONENT_TYPE = CySystemComponents.GetComponentBaseName(CySystemComponents.Set.COUNT7);

        private GarreTecName m_name;
        private string m_componentName;
        private CyUdbExpr m_resetExpression;
        private CyUdbExpr m_enableExpression;
        private CyUdbExpr m_loadExpression;
        private readonly CyVerilogInt m_periodValue;
        private string m_periodValueExpr;
        private readonly CyVerilogInt m_initialValue;
        private GarreTecName m_tcAlias;
        /// <summary>
        /// Not serialized, so every constructor, the archive one included, must create it before
        /// OnDataChanged can run.
        /// </summary>
        [CyNonSerializable]
        private readonly CySuspendResumeMethod m_onDataChanged;
        /// <summary>
        /// Set to a new CyBreakCreator30 before serialization when the period cannot be kept as a
        /// plain number, and set to null otherwise; nothing else in this class reads it.
        /// </summary>
        private object m_breakCreator30;

        /// <summary>
        /// Yields the three expressions in a fixed order: reset, enable, load.
        /// </summary>
        public IEnumerable<CyUdbExpr> Exprs
        {
            get
            {
                yield return m_resetExpression;
                yield return m_enableExpression;
                yield return m_loadExpression;
            }
        }

        public CyUdbExpr Reset
        {
            get { return m_resetExpression; }
        }

        public string ResetExpression
        {
            get { return m_resetExpression.Expression; }
            set
            {
                // Replaces the expression object instead of editing it; the copy constructor
                // relies on this when it shares expression objects with its source.
                m_resetExpression = new CyUdbExpr(this, value, CyUdbNameSrc.Count7);
                OnDataChanged();
            }
        }

        public CyUdbExpr Enable
        {
            get { return m_enableExpression; }
        }

        public string EnableExpression
        {
            get { return m_enableExpression.Expression; }
            set
            {
                m_enableExpression = new CyUdbExpr(this, value, CyUdbNameSrc.Count7);
                OnDataChanged();
            }
        }

        public CyUdbExpr Load
        {
            get { return m_loadExpression; }
        }

        public string LoadExpression
        {
            get { return m_loadExpression.Expression; }
            set
            {
                m_loadExpression = new CyUdbExpr(this, value, CyUdbNameSrc.Count7);
                OnDataChanged();
            }
        }

        /// <summary>
        /// Evaluates the stored text through InterpolateAndCreateInt on every read and forces the
        /// result to a width of 7, whatever width the expression carried.
        /// </summary>
        private CyVerilogInt PeriodValue
        {
            get
            {
                CyVerilogInt periodValue = InterpolateAndCreateInt(m_periodValueExpr);
                periodValue.Width = 7;
                return periodValue;
            }
        }

        public string PeriodValueExpr
        {
            // The text is stored exactly as given and is normalized to a 7-bit Verilog integer
            // only when read.
            get { return CyVerilogInt.NormalizeVerilogInt(m_periodValueExpr, 7); }
            set
            {
                m_periodValueExpr = value;
                OnDataChanged();
            }
        }

        public GarreTecName TcAlias
        {
            get { return m_tcAlias; }
        }

        /// <summary>
        /// Replaces m_tcAlias with a name built from the current alias and the new string, then
        /// triggers a push.
        /// </summary>
        public void SetTcAlias(string tcAlias)
        {
            m_tcAlias = GarreTecName.CreateWithNewBaseName(m_tcAlias, tcAlias);
            OnDataChanged();
        }

        /// <summary>
        /// Pushes in this order: name, the three expressions, period, alias, then PushComplete,
        /// which is empty in this class.
        /// </summary>
        public void PushConfig(ICyUdbCount7 dst)
        {
            dst.SetInstName(InstName.CanonicalName);
            dst.ResetExpression = ResetExpression;
            dst.EnableExpression = EnableExpression;
            dst.LoadExpression = LoadExpression;
            dst.PeriodValueExpr = PeriodValueExpr;
            dst.SetTcAlias(TcAlias.CanonicalName);
            dst.PushComplete();
        }

        /// <summary>
        /// Each setter here goes through OnDataChanged on its own; the final PushConfig pushes once
        /// more with every value in place.
        /// </summary>
        public void PullConfig(ICyUdbCount7 src)
        {
            SetInstName(src.InstName.CanonicalName);
            ResetExpression = src.ResetExpression;
            EnableExpression = src.EnableExpression;
            LoadExpression = src.LoadExpression;
            PeriodValueExpr = src.PeriodValueExpr;
            SetTcAlias(src.TcAlias.CanonicalName);
            PushConfig(Shape);
        }

        protected void OnDataChanged()
        {
            // Routes the push of this counter to its shape through m_onDataChanged, so the
            // suspension opened in _pasteIntoTarget can affect it.
            m_onDataChanged.CallOrDeferMethod<CyUdbCount7Shape>(new Action<CyUdbCount7Shape>(PushConfig), Shape);
        }

        protected CyUdbCount7(CyArchiver ar)
            : base(ar)
        {
            // Creates only the non-serialized helper; the other fields are not set here.
            m_onDataChanged = new CySuspendResumeMethod();
        }

        // Normal constructor.
        public CyUdbCount7(CyUdbModel model, string name, CyUdbCount7Shape shape)
            : base(shape, model)
        {
            ShapeName = model.GetAvailableShapeName();
            m_name = new GarreTecName(name);
            m_componentName = model.GetLatestComponentName(COMPONENT_TYPE);

            // Constructor these to default values.
            m_resetExpression = new CyUdbExpr(this, "1'b0", CyUdbNameSrc.Count7);
            m_enableExpression = new CyUdbExpr(this, "1'b1", CyUdbNameSrc.Count7);
            m_loadExpression = new CyUdbExpr(this, "1'b0", CyUdbNameSrc.Count7);
            // 127 is the largest value 7 bits can hold, so the default period is the full count,
            // and the period text starts as this integer's ToString.
            m_periodValue = new CyVerilogInt(7, 127);
            m_periodValueExpr = m_periodValue.ToString();
            m_initialValue = new CyVerilogInt(7, 0);
            // The alias starts as the given name plus _tc; CreateLegalHdlNames later treats an
            // alias that begins with the instance name as derived from it.
            m_tcAlias = new GarreTecName(name + "_tc");

            m_onDataChanged = new CySuspendResumeMethod();
        }

        // Copy constructor.
        public CyUdbCount7(CyUdbCount7 src)
            : base(src)
        {
            m_name = new GarreTecName(src.m_name);
            m_componentName = src.m_componentName;
            // The three expression objects are shared with the source rather than copied; the
            // setters replace them instead of changing them.
            m_resetExpression = src.m_resetExpression;
            m_enableExpression = src.m_enableExpression;
            m_loadExpression = src.m_loadExpression;
            m_periodValue = new CyVerilogInt(src.m_periodValue);
            m_periodValueExpr = src.m_periodValueExpr;
            m_initialValue = new CyVerilogInt(src.m_initialValue);
            m_tcAlias = new GarreTecName(src.m_tcAlias);

            // Each copy gets its own helper, so a suspension opened on one object is not the
            // other's suspension.
            m_onDataChanged = new CySuspendResumeMethod();
        }

        public CyUdbCount7Shape Shape
        {
            get { return GdeShape.Shape as CyUdbCount7Shape; }
        }

        public GarreTecName InstName
        {
            get { return m_name; }
        }

        public void SetInstName(string name)
        {
            m_name = GarreTecName.CreateWithNewBaseName(m_name, name);
            OnDataChanged();
        }

        public void PushComplete()
        {
            
        }


        public override ICyUndoObj CopyForUndo()
        {
            return new CyUdbCount7(this);
        }

        public override void RemoveFromHost(ICyUndoHost host)
        {
            CyUdbModel udb = host as CyUdbModel;
            udb.RemoveCount7(this);
        }

        protected override CyErr _pasteIntoTarget(ICyPasteTarget tgt, CyNameChangeMap nameMap, CyPasteType type)
        {
            // The suspension covers the base paste, the shape push and the registration in the
            // model. It ends when the using block is left, including on an error return.
            using (
                var suspend = m_onDataChanged.Suspend("Count7 Paste")
                )
            {
                CyErr retVal = base._pasteIntoTarget(tgt, nameMap, type);
                // Only a successful paste pushes to the shape and adds the counter to the model.
                if (retVal.IsOk)
                {
                    PostDeserializeFixup();
                    UdbModel.AddCount7(this);
                }
                return retVal;
            }
        }

        internal void PostDeserializeFixup()
        {
            // Calls PushConfig directly instead of going through OnDataChanged, so this push is
            // not routed through the suspension helper.
            PushConfig(Shape);
        }


        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        [CyOnBeforeSerializationV2]
        private void OnBeforeSerialize(CyArchiver ar)
        {
            // Silence "unused" warning.
            ZalroVio.SuppressUnused(ar);
            // With a model present, the period text is evaluated and its width and value are
            // written into m_periodValue. A break marker is kept only when that text uses
            // interpolation.
            if (UdbModel != null)
            {
                m_periodValue.Width = PeriodValue.Width;
                m_periodValue.Value = PeriodValue.Value;
                if (InterpolationUsed(m_periodValueExpr))
                {
                    m_breakCreator30 = new CyBreakCreator30();
                    ZalroVio.SuppressUnused(m_breakCreator30);
                }
                else
                    m_breakCreator30 = null;
            }
            else
            {
                // Since the model is missing, we can't evaluate the independent variables, so we can't
                // store the specific instantiated values.  So, instead we will store a break.
                m_breakCreator30 = new CyBreakCreator30();
            }
        }

        #region Deserialization fixup

        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        [CyOnDeserializationFixupV2]
        private void DeserializationFixup(CyInstanceDesc inst, CyClassDesc oldCD)
        {
            // Silences "unused" warning.
            ZalroVio.SuppressUnused(inst);

            // Archives older than version 2 carry only the numeric period, so the expression text
            // is rebuilt from it; newer archives keep their stored text.
            if (oldCD.Version < 2)
                m_periodValueExpr = m_periodValue.ToString();        // Specific value--take it as is.
        }

        #endregion

        #region ICyUdbNamedEntity Members

        void ICyUdbNamedEntity.CreateLegalHdlNames(CyUdbModel model)
        {
            // Holds the name from before any rename below, so the alias test compares against the
            // name on entry.
            GarreTecName origInstName = InstName;
            if (string.IsNullOrEmpty(InstName.CanonicalName))
                SetInstName(DEFAULT_NAME_PREFIX);

            if (!model.IsAvailableHdlName(InstName.BaseName))
                SetInstName(model.GetAvailableHdlName(CySsModel.GetPrefix(InstName.BaseName)));

            // The alias is rebuilt from the renamed instance and the _tc suffix when it is empty
            // or begins with the original instance name, ignoring case. For example, after a
            // rename from Count7_1 to Count7_2, the alias count7_1_tc is rebuilt from Count7_2. An
            // empty original name skips the prefix test, since every string starts with the empty
            // string.
            if (string.IsNullOrEmpty(TcAlias.CanonicalName) ||
                 (!string.IsNullOrEmpty(origInstName.CanonicalName) && TcAlias.CanonicalName.StartsWith(origInstName.CanonicalName, StringComparison.OrdinalIgnoreCase)))
            {
                SetTcAlias(InstName + "_tc");
            }

            // Runs after the rebuild, so a freshly derived alias the model does not accept is also
            // replaced by an available name with the same prefix.
            if (!model.IsAvailableHdlName(TcAlias.BaseName))
                SetTcAlias(model.GetAvailableHdlName(CySsModel.GetPrefix(TcAlias.BaseName)));
        }

        /// <summary>
        /// Yields exactly two names: the instance name with false as the last argument, then the
        /// alias with true.
        /// </summary>
        IEnumerable<CyUdbHdlName> ICyUdbNamedEntity.GetHdlNames() 
        {
            yield return new CyUdbHdlName(InstName, CyUdbNameSrc.Count7, false);
            yield return new CyUdbHdlName(TcAlias, CyUdbNameSrc.Count7, true);
        }

        bool ICyUdbNamedEntity.IsSelected
        {
            get { return Shape.Selected; }
        }

        #endregion

        #region ICyUdbComponentItem Members

        public string ComponentName
        {
            get
            {
                return m_componentName;
            }
            set
            {
                m_componentName = value;
            }
        }

        /// <summary>
        /// The enable, load and reset signals are always reported as 1, whatever the expressions
        /// hold. Period is the evaluated 7-bit value, so the default expression gives 127.
        /// </summary>
        public Dictionary<string, string> Params
        {
            get
            {
                Dictionary<string, string> parameters = new Dictionary<string, string>();
                parameters.Add("EnableSignal", "1");
                parameters.Add("LoadSignal", "1");
                parameters.Add("ResetSignal", "1");
                parameters.Add("Period", PeriodValue.Value.ToString(CultureInfo.InvariantCulture));
                return parameters;
            }
        }

        #endregion
    }
}
#pragma warning restore 1591
