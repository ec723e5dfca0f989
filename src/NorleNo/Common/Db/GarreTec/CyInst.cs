using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using NorleNo.Common.Base;
using NorleNo.Common.GdeGfxlib;
using NorleNo.Common.ProjMgmt;
using NorleNo.Common.ProjMgmt.Library;
using NorleNo.Common.ProjMgmt.Model;
using NorleNo.Extensions.Common;
using NorleNo.Extensions.Gde;
using NorleNo.Framework;

namespace NorleNo.Common.Db.GarreTec
{
    /// <summary>
    /// An instance of a component placed in a schematic: the component name, the instance name,
    /// the parameter expressions given for it, its shape (a copy of the component's symbol) and
    /// its terminals. The symbol of the component (the shared master) is read from the library
    /// when the instance is bound.
    /// </summary>
    [Guid("F36B8D24-1C7E-4A59-9E03-5D2A7C4B8F16")]
    [CyTypeMapper]
    [CySerializable(Version = 1)]
    public partial class CyInst : ICyUndoObj, ICyPastable, ICyCartonOwner, ICyDisableable, IDisposable,
        NorleNo.Common.ProjMgmt.Model.ICyCutInst, ICySchematicItem
    {
        private const string InstanceNameParam = "INSTANCE_NAME";
        private const string RemoveParam = "CY_REMOVE";

        private string m_componentName;
        private GarreTecName m_name;
        private string m_instGuid;
        private CyParamSet m_params;
        private CyCarton m_carton;
        private CyVector<CyInstTerminal> m_terminals;
        private ICyInstHost m_host;

        [CyNonSerializable]
        private CySymbol m_sharedMaster;
        [CyNonSerializable]
        private CySchematic m_childSchematic;
        [CyNonSerializable]
        private CyErr m_bindStatus = CyErr.Ok;
        [CyNonSerializable]
        private int m_undoObjId;
        [CyNonSerializable]
        private ICyUndoHost m_undoHost;
        [CyNonSerializable]
        private string m_catalogPlacement;

        #region Construction
        protected CyInst(string componentName, CySymbol master)
        {
            m_componentName = componentName;
            m_sharedMaster = master;
            m_name = new GarreTecName();
            m_instGuid = Guid.NewGuid().ToString();
            m_params = master == null ? new CyParamSet() : master.DefaultParams.DeepCopy();
            m_terminals = new CyVector<CyInstTerminal>();
        }

        /// <summary>
        /// A new instance of the component placed from a catalog placement; it is bound to its
        /// symbol, named and given its shape when it joins its schematic.
        /// </summary>
        public CyInst(string componentName, string catalogPlacement)
            : this(componentName, (CySymbol)null)
        {
            m_catalogPlacement = catalogPlacement;
        }

        protected CyInst(CyArchiver ar)
        {
            ZalroVio.SuppressUnused(ar);
        }

        protected CyInst(CyInst copy)
        {
            m_componentName = copy.m_componentName;
            m_name = new GarreTecName(copy.m_name);
            m_instGuid = copy.m_instGuid;
            m_params = copy.m_params.DeepCopy();
            m_host = copy.m_host;
            m_sharedMaster = copy.m_sharedMaster;
            m_undoObjId = copy.m_undoObjId;
            m_terminals = new CyVector<CyInstTerminal>();
            if (copy.m_carton != null && copy.Shape != null && m_sharedMaster != null)
            {
                // A copy of an instance shape has no children: the copy is built again from the
                // symbol where the original stands, its texts as the original shows them.
                var terminals = new List<CyInstTerminal>();
                foreach (CyInstTerminal t in copy.m_terminals) terminals.Add((CyInstTerminal)t.CopyForUndo());
                RebuildShape(copy.Shape, copy.m_carton, terminals);
                var shown = new Dictionary<string, string>();
                copy.Shape.Apply(s => { CyAnnotation a = s as CyAnnotation; if (a != null && a.EditText != null) shown[a.EditText] = a.DisplayText; });
                Shape.Apply(s => { CyAnnotation a = s as CyAnnotation; string text; if (a != null && a.EditText != null && shown.TryGetValue(a.EditText, out text)) a.JamDisplayText(text); });
                return;
            }
            if (copy.m_carton != null)
            {
                CyShape shape = copy.m_carton.Shape == null ? null : (CyShape)copy.m_carton.Shape.Clone();
                m_carton = new CyCarton(shape, this);
                m_carton.ShapeName = copy.m_carton.ShapeName;
                m_carton.pvt_SetSheet(copy.m_carton.Sheet);
                CyInstShape instShape = shape as CyInstShape;
                if (instShape != null) instShape.pvt_SetInstance(this);
            }
            foreach (CyInstTerminal t in copy.m_terminals)
            {
                CyInstTerminal tc = (CyInstTerminal)t.CopyForUndo();
                tc.pvt_SetInstance(this);
                m_terminals.Add(tc);
            }
        }

        /// <summary>
        /// The symbol of the component for the context, read from the library.
        /// </summary>
        private static CyRsltOrErr<CySymbol> GetSymbol(string compName, CyInstBindContext context)
        {
            if (context == null || context.Library == null)
            {
                return new CyRsltOrErr<CySymbol>(new CyErr("No library to find component '{0}' in.", compName));
            }
            CyComponentMaster master = context.Library.GetComponentMaster(compName, context.ComponentSelector);
            if (master == null)
            {
                return new CyRsltOrErr<CySymbol>(new CyErr("Component '{0}' was not found in the library.", compName));
            }
            string path = master.GetFileName(CyComponentRepTypeEnums.SYMBOL);
            CySymbol open;
            if (GarreTecFactory.GetAppPlugin().LookupTranslatorRegistry(path, out open)) return new CyRsltOrErr<CySymbol>(open);
            return GarreTecFactory.GetAppPlugin().SymbolFactory.AcquireSharedModel(path);
        }

        /// <summary>
        /// A new instance of the component with the given parameter values, named from the
        /// symbol's default instance name.
        /// </summary>
        /// <summary>
        /// The formal parameter values a catalog placement of the symbol gives (none for an
        /// unknown placement).
        /// </summary>
        private static IDictionary<string, string> GetPlacementParams(CySymbol symbol, string catalogPlacement)
        {
            CyPlacementDocProp prop = symbol == null || symbol.DocProps == null ? null : symbol.DocProps.Lookup(CySymbol.CatalogPlacementKey) as CyPlacementDocProp;
            CyDictionary<string, string> values;
            if (prop != null && catalogPlacement != null && prop.TypeSpecificValue.TryGetValue(catalogPlacement, out values))
            {
                return values;
            }
            return new Dictionary<string, string>();
        }

        /// <summary>
        /// A new instance with the values of the catalog placement, then the given values.
        /// </summary>
        public static CyInst CreateInst(string compName, CyInstBindContext context, string catalogPlacement, IDictionary<string, string> paramValues, out CyErr err)
        {
            CyRsltOrErr<CySymbol> sym = GetSymbol(compName, context);
            Dictionary<string, string> values = new Dictionary<string, string>(GetPlacementParams(sym.IsOk ? sym.Value : null, catalogPlacement));
            if (paramValues != null)
            {
                foreach (KeyValuePair<string, string> entry in paramValues) values[entry.Key] = entry.Value;
            }
            return CreateInst(compName, context, values, out err);
        }

        public static CyInst CreateInst(string compName, CyInstBindContext context, IDictionary<string, string> paramValues, out CyErr err)
        {
            CyRsltOrErr<CySymbol> sym = GetSymbol(compName, context);
            if (sym.IsNotOk)
            {
                err = sym.Error;
                return null;
            }
            CyInst inst = new CyInst(compName, sym.Value);
            if (paramValues != null)
            {
                foreach (KeyValuePair<string, string> entry in paramValues) inst.SetParamExpr(entry.Key, entry.Value);
            }
            // A plain INSTANCE_NAME among the values names the instance.
            inst.m_name = new GarreTecName(inst.GetUserGivenName(inst.m_params) ?? sym.Value.DefaultInstanceName + "_1");
            inst.BuildShape();
            err = CyErr.Ok;
            return inst;
        }

        /// <summary>
        /// The shape of a new instance (its carton's instance is the new instance), for placing
        /// from the catalog.
        /// </summary>
        public static CyInstShape CreateInstShape(string compName, CyInstBindContext context, string catalogPlacement,
            IDictionary<string, string> paramValues, out CyErr err)
        {
            return CreateInstShape(compName, context, catalogPlacement, paramValues, out err, true);
        }

        public static CyInstShape CreateInstShape(string compName, CyInstBindContext context, string catalogPlacement,
            IDictionary<string, string> paramValues, out CyErr err, bool evaluate)
        {
            ZalroVio.SuppressUnused(catalogPlacement);
            CyInst inst = CreateInst(compName, context, paramValues, out err);
            if (inst == null) return null;
            if (evaluate) inst.EvaluateParams(inst.CreateLocalContext(context, null));
            return inst.Shape;
        }

        /// <summary>
        /// Builds the shape again from the symbol, placed as the given shape is (whose children
        /// are neither copied nor saved), for the given terminals of the instance.
        /// </summary>
        private void RebuildShape(CyInstShape placed, CyCarton carton, IList<CyInstTerminal> terminals)
        {
            BuildShape(placed.GetTransformCopy());
            m_carton.ShapeName = carton.ShapeName;
            m_carton.pvt_SetSheet(carton.Sheet);
            CyVector<CyInstTerminal> built = m_terminals;
            m_terminals = new CyVector<CyInstTerminal>();
            foreach (CyInstTerminal t in terminals)
            {
                t.pvt_SetInstance(this);
                foreach (CyInstTerminal b in built)
                {
                    if (b.UserGivenName == t.UserGivenName) t.TermShape = b.TermShape;
                }
                m_terminals.Add(t);
            }
        }

        /// <summary>
        /// Builds the instance shape and terminals from the symbol: a copy of every symbol shape,
        /// and for each symbol terminal an instance terminal with a copy of its shape.
        /// </summary>
        private void BuildShape(Matrix transform = null)
        {
            CyInstShape shape = new CyInstShape();
            if (transform != null) shape.TransformMultiply(transform, MatrixOrder.Append);
            shape.pvt_SetInstance(this);
            m_terminals = new CyVector<CyInstTerminal>();
            if (m_sharedMaster != null)
            {
                foreach (CyCarton carton in m_sharedMaster.GetAllSortedCartons(true))
                {
                    if (carton.Shape == null || carton.Shape is CyTermShape) continue;
                    shape.Add((CyShape)carton.Shape.Clone());
                }
                foreach (CySymbolTerminal symTerm in m_sharedMaster.Terminals)
                {
                    CyInstTerminal term = new CyInstTerminal(this, symTerm);
                    if (symTerm.TermShape != null)
                    {
                        CyTermShape termShape = (CyTermShape)symTerm.TermShape.Clone();
                        term.TermShape = termShape;
                        shape.Add(termShape);
                        if (termShape.Annotation != null) shape.Add(termShape.Annotation);
                    }
                    m_terminals.Add(term);
                }
            }
            shape.FinishedAddingShapes();
            m_carton = new CyCarton(shape, this);
        }
        #endregion

        #region Names
        public string ComponentName
        {
            get { return m_componentName; }
        }

        public string BlockName
        {
            get { return m_componentName; }
        }

        public string GetUserGivenName()
        {
            return m_name == null ? null : m_name.UserGivenName;
        }

        /// <summary>
        /// The name the parameter set gives the instance (a plain INSTANCE_NAME), else its own.
        /// </summary>
        public string GetUserGivenName(CyParamSet paramSet)
        {
            // The name parameter names the instance when it holds a plain name; its default is an
            // expression that asks for the instance's name (this function).
            CyParam nameParam = paramSet == null ? null : paramSet[InstanceNameParam];
            // An emptied name gives no name (GetShortInstanceName makes that an error).
            if (nameParam != null && nameParam.Expression == string.Empty) return null;
            return nameParam != null && !string.IsNullOrEmpty(nameParam.Expression) && !nameParam.Expression.Contains("`")
                ? nameParam.Expression : GetUserGivenName();
        }

        /// <summary>
        /// Instances drawn on a schematic are never design-wide components (those live in the
        /// project's design-wide resources).
        /// </summary>
        public bool IsDesignWideComp
        {
            get { return false; }
        }

        public string CanonicalName
        {
            get { return m_name == null ? null : m_name.CanonicalName; }
        }

        public string LowerCasedName
        {
            get { return m_name == null ? null : m_name.LowerCasedName; }
        }

        public string NetlistName
        {
            get { return CanonicalName; }
        }

        public string PartialFitterName
        {
            get { return HierName; }
        }

        /// <summary>
        /// The instance path down from the top of the design ("top/sub/inst").
        /// </summary>
        public string HierName
        {
            get
            {
                CyInst parent = m_host == null ? null : m_host.ParentInst;
                return parent == null ? CanonicalName : parent.HierName + "/" + CanonicalName;
            }
        }

        public string InstGuid
        {
            get { return m_instGuid; }
        }

        string ICySchematicItem.GuidPath
        {
            get { return InstGuidPath; }
        }

        public string InstGuidPath
        {
            get
            {
                CyInst parent = m_host == null ? null : m_host.ParentInst;
                return parent == null ? m_instGuid : parent.InstGuidPath + "/" + m_instGuid;
            }
        }

        public static CyErr IsValidUserName(string text, out string name)
        {
            name = text == null ? null : text.Trim();
            CyErr err;
            GarreTecName.IsValidBaseName(name, out err);
            return err;
        }

        public static CyErr IsValidUserName(string text, out GarreTecName name)
        {
            string checkedName;
            CyErr err = IsValidUserName(text, out checkedName);
            name = err.IsOk ? new GarreTecName(checkedName) : null;
            return err;
        }

        /// <summary>
        /// Whether the instance may be renamed to the name in its host.
        /// </summary>
        public CyErr IsAssignableName(string name, out GarreTecName assignedName)
        {
            string checkedName;
            assignedName = null;
            CyErr err = IsValidUserName(name, out checkedName);
            if (err.IsNotOk) return err;
            assignedName = new GarreTecName(checkedName);
            if (m_host != null && !string.Equals(checkedName, GetUserGivenName(), StringComparison.OrdinalIgnoreCase))
            {
                err = m_host.IsInUseHdlName(checkedName);
                if (err.IsNotOk) return err;
            }
            return CyErr.Ok;
        }

        public void SetUserGivenName(string name)
        {
            // The host re-keys the instance from its current name to the new one.
            if (m_host != null && GetUserGivenName() != name) m_host.NotifyNameChange(this, name);
            m_name = new GarreTecName(name);
            SetIsModified();
        }

        internal void pvt_JamNameForElab(string name)
        {
            m_name = new GarreTecName(name);
        }

        /// <summary>
        /// Names the instance for elaboration under the instances above it; its own name stays,
        /// and its hierarchical name follows from its host's parent instance.
        /// </summary>
        internal void pvt_JamNameForElab(List<string> parentNames)
        {
            ZalroVio.SuppressUnused(parentNames);
            pvt_JamNameForElab(GetUserGivenName());
        }

        /// <summary>
        /// Instance guids of copy-pasted instances had a suffix; the path without it.
        /// </summary>
        public static string GetCopyPasteFixedUpInstPath(string instPath)
        {
            if (instPath == null) return null;
            int i = instPath.IndexOf('#');
            return i < 0 ? instPath : instPath.Substring(0, i);
        }
        #endregion

        #region Host, shape and terminals
        public ICyInstHost Host
        {
            get { return m_host; }
        }

        public CySchematic Schematic
        {
            get { return m_host as CySchematic; }
        }

        public void pvt_setHost(ICyInstHost host)
        {
            m_host = host;
            foreach (CyInstTerminal t in m_terminals) t.Model = host as CySsModel;
        }

        public CyCarton Carton
        {
            get { return m_carton; }
        }

        public CyInstShape Shape
        {
            get { return m_carton == null ? null : m_carton.Shape as CyInstShape; }
        }

        public string ShapeName
        {
            get { return m_carton == null ? null : m_carton.ShapeName; }
        }

        public string ToolTipText
        {
            get { return string.Format("{0} ({1})", GetUserGivenName(), m_componentName); }
        }

        public IEnumerable<CyInstTerminal> Terminals
        {
            get { return m_terminals; }
        }

        public int TerminalCount
        {
            get { return m_terminals.Count; }
        }

        public CyInstTerminal GetTerminal(string canonicalName)
        {
            foreach (CyInstTerminal t in m_terminals)
            {
                if (string.Equals(t.CanonicalName, canonicalName, StringComparison.OrdinalIgnoreCase)) return t;
            }
            return null;
        }

        public CyInstTerminal GetTerminalByBaseName(string baseName)
        {
            foreach (CyInstTerminal t in m_terminals)
            {
                if (string.Equals(t.BaseName, baseName, StringComparison.OrdinalIgnoreCase)) return t;
            }
            return null;
        }

        /// <summary>
        /// The terminal whose contact point is at the world point.
        /// </summary>
        public CyInstTerminal LocateTerminal(PointF worldPt)
        {
            foreach (CyInstTerminal t in m_terminals)
            {
                if (t.TermShape != null && t.TermShape.ContactPoint == worldPt) return t;
            }
            return null;
        }

        public CySymbol SharedMaster
        {
            get { return m_sharedMaster; }
        }

        public CySymbol Master
        {
            get { return m_sharedMaster; }
        }

        public CyErr BindStatus
        {
            get { return m_bindStatus; }
        }

        public CySchematic ChildSchematic
        {
            get { return m_childSchematic; }
        }

        public void SetElaboration(CySchematic schematic)
        {
            m_childSchematic = schematic;
        }

        public bool CanConfigure
        {
            get { return m_sharedMaster != null && m_sharedMaster.ParamDefSet != null; }
        }

        public CyDocLoc CreateDocLoc()
        {
            return m_host == null ? null : m_host.CreateDocLoc(this);
        }

        public static Guid? GetProjectId(ICyInstHost host)
        {
            return host == null ? null : CyPrjMgr.GetProjectId(host.Project);
        }
        #endregion

        #region Parameters
        public CyParamSet Params
        {
            get { return m_params; }
        }

        public CyParamSet ActiveParams
        {
            get { return m_params; }
        }

        public int ActiveParamCount
        {
            get { return m_params.Count; }
        }

        public CyParam GetParamByName(string name)
        {
            return m_params[name];
        }

        public bool ContainsParam(string name)
        {
            return m_params.ContainsParam(name);
        }

        public void SetParamExpr(string name, string expr)
        {
            CyParam p = m_params[name];
            if (p != null) p.Expression = expr;
            else
            {
                CyParamDef def = m_sharedMaster == null || m_sharedMaster.ParamDefSet == null ? null : m_sharedMaster.ParamDefSet[name];
                m_params.Add(def == null ? new CyParam(name, expr) : new CyParam(def, expr));
            }
        }

        public CyRsltOrErr<T> GetParamValue<T>(string name)
        {
            CyParam p = m_params[name];
            if (p == null) return new CyRsltOrErr<T>(new CyErr("The instance has no parameter '{0}'.", name));
            if (p.IsInErrorState) return new CyRsltOrErr<T>(new CyErr(string.Join(Environment.NewLine, new List<string>(p.Errors).ToArray())));
            object value = p.ValueAsObject ?? p.Expression;
            try
            {
                return new CyRsltOrErr<T>((T)Convert.ChangeType(value, typeof(T), System.Globalization.CultureInfo.InvariantCulture));
            }
            catch (Exception e)
            {
                return new CyRsltOrErr<T>(new CyErr(e));
            }
        }

        /// <summary>
        /// Replaces the parameters (and the instance name when the set gives one).
        /// </summary>
        public CyErr pvt_SetParams(CyParamSet newParams, CyInstBindContext context, bool evaluate)
        {
            foreach (CyParam p in newParams.Params) SetParamExpr(p.CanonicalName, p.Expression);
            CyParam nameParam = m_params[InstanceNameParam];
            GarreTecName assignable;
            // A name that is malformed or in use is not given: the name parameter's validator refuses it.
            if (nameParam != null && !string.IsNullOrEmpty(nameParam.Expression) && nameParam.Expression != GetUserGivenName()
                && !nameParam.Expression.Contains("`") && IsAssignableName(nameParam.Expression, out assignable).IsOk)
            {
                SetUserGivenName(nameParam.Expression);
            }
            if (evaluate) EvaluateParams(CreateLocalContext(context, null));
            SetIsModified();
            return CyErr.Ok;
        }

        public void EvaluateParams(ICyExprContext context)
        {
            m_params.EvaluateParams(context, context, m_sharedMaster == null ? null : m_sharedMaster.ParamDefSet, null);
            if (Shape != null) Shape.Evaluate(m_host as CySsModel);
            EvaluateAnnotations(context);
        }

        /// <summary>
        /// The symbol's texts on the instance (`=$INSTANCE_NAME` ...) show their values in the
        /// instance's context.
        /// </summary>
        private void EvaluateAnnotations(ICyExprContext context)
        {
            if (Shape == null) return;
            CyParamDefSet defs = m_sharedMaster == null ? null : m_sharedMaster.ParamDefSet;
            CyExprTypeMgr typeMgr = defs != null && defs.Document != null && defs.Document.Project != null ? defs.Document.Project.AggTypeMgr : new CyExprTypeMgr(string.Empty);
            ICyExprEval eval = CyExprEval.Create(typeMgr);
            Shape.Apply(s =>
            {
                CyAnnotation ann = s as CyAnnotation;
                if (ann != null && !string.IsNullOrEmpty(ann.EditText)) ann.JamDisplayText(eval.Interpolate(ann.EditText, context));
            });
        }

        /// <summary>
        /// The context of the instance's expressions: its parameters, then the symbol's.
        /// </summary>
        public ICyExprContext CreateLocalContext(CyInstBindContext context, CyParamSet overrideSet)
        {
            return new CyInstanceLocalChain(this, context, overrideSet ?? m_params);
        }

        public ICyExprContext CreateContextForApiGen(CyInstBindContext context, object fitDict)
        {
            ZalroVio.SuppressUnused(fitDict);
            return CreateLocalContext(context, null);
        }

        private bool EvaluateBoolExpr(CyInstBindContext context, string expr, bool dflt)
        {
            if (string.IsNullOrEmpty(expr)) return dflt;
            try
            {
                CyExprTypeMgr typeMgr = context == null || context.AggTypeMgr == null ? new CyExprTypeMgr(string.Empty) : context.AggTypeMgr;
                CyExprItem item = CyExprEval.Create(typeMgr).Evaluate(typeMgr.BoolType, expr, CreateLocalContext(context, null));
                return item == null ? dflt : item.GetValueAsBool();
            }
            catch (Exception)
            {
                return dflt;
            }
        }

        private CyParamDef GetDef(string name)
        {
            return m_sharedMaster == null || m_sharedMaster.ParamDefSet == null ? null : m_sharedMaster.ParamDefSet[name];
        }

        public bool IsParamVisible(CyInstBindContext context, string name, object unused)
        {
            ZalroVio.SuppressUnused(unused);
            CyParamDef def = GetDef(name);
            return def != null && EvaluateBoolExpr(context, def.IsVisibleExpr, false);
        }

        public bool IsParamReadonly(CyInstBindContext context, string name, object unused)
        {
            ZalroVio.SuppressUnused(unused);
            CyParamDef def = GetDef(name);
            return def == null || EvaluateBoolExpr(context, def.IsReadOnlyExpr, true);
        }

        public bool IsParamDisplayOnHover(CyInstBindContext context, string name, object unused)
        {
            ZalroVio.SuppressUnused(unused);
            CyParamDef def = GetDef(name);
            return def != null && EvaluateBoolExpr(context, def.IsDisplayOnHoverExpr, false);
        }

        /// <summary>
        /// Whether the instance can be disabled through its CY_REMOVE parameter.
        /// </summary>
        public static bool ToggleRemoveParamValid(CyInst inst)
        {
            return inst != null && inst.ContainsParam(RemoveParam);
        }

        /// <summary>
        /// Whether the instance is disabled (CY_REMOVE is true) and so drawn grey.
        /// </summary>
        public static bool ShouldRenderDisabled(CyInst inst)
        {
            if (!ToggleRemoveParamValid(inst)) return false;
            CyParam p = inst.m_params[RemoveParam];
            if (p.Value != null)
            {
                try { return p.Value.GetValueAsBool(); } catch (Exception) { }
            }
            return string.Equals(p.Expression, "true", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Flips CY_REMOVE of the instance as an undoable change.
        /// </summary>
        public static void ToggleRemoveParam(IDrateZaupporter supporter, CyInst inst, CyInstBindContext context)
        {
            if (!ToggleRemoveParamValid(inst)) return;
            supporter.StartingUndoableModify(inst);
            inst.SetParamExpr(RemoveParam, ShouldRenderDisabled(inst) ? "false" : "true");
            inst.EvaluateParams(inst.CreateLocalContext(context, null));
            if (inst.Shape != null) inst.Shape.pvt_SetInstance(inst);
            supporter.FinishedUndoableModify();
        }

        /// <summary>
        /// Opens the parameter editor of the instance: the component's customizer when it edits
        /// the parameters itself, else the default tabbed editor (no editor when the customizer
        /// asks for none). The callbacks run around it (undo session of the caller) and at its
        /// Apply; the closing one is given the dialog's result, Cancel when the editing is to be
        /// given back.
        /// </summary>
        public static void LaunchInstParamEditor(CyInst inst, CyInstBindContext context, WellaTo framework,
            ICyParamEditHook_v1 customizer, MethodInvoker preCallback, Action<DialogResult> postCallback)
        {
            using (CyInstMgr mgr = new CyInstMgr(inst, context, framework))
            {
                CyCompDevParamEditorMode mode = customizer == null ? CyCompDevParamEditorMode.DEFAULT : customizer.GetEditorMode();
                if (mode == CyCompDevParamEditorMode.NONE) return;
                ICyInstEdit_v1 edit = mgr.GetInstEditV1();
                if (preCallback != null) preCallback();
                DialogResult result = DialogResult.OK;
                try
                {
                    if (mode == CyCompDevParamEditorMode.COMPLETE)
                    {
                        result = customizer.EditParams(edit, mgr.GetTerminalQueryV1(), null);
                    }
                    else
                    {
                        ICyTabbedParamEditor editor = edit.CreateTabbedParamEditor();
                        if (editor != null)
                        {
                            editor.AddAllDefaultPages();
                            ICyExtendedParamEditor dialog = (ICyExtendedParamEditor)editor;
                            // Apply keeps the changes made so far, as OK would (the editing is
                            // closed and opened again), and the dialog stays.
                            dialog.ApplyButtonPressedDelegate = () =>
                            {
                                if (postCallback != null) postCallback(DialogResult.OK);
                                if (preCallback != null) preCallback();
                                dialog.ParamDataChanged(false);
                            };
                            string pdfNamedDest;
                            dialog.ViewDataSheetPressedDelegate = () => framework.DocumentManager.OpenDataSheet(GetDataSheetPath(context, inst, out pdfNamedDest), pdfNamedDest);
                            result = editor.ShowDialog();
                            IDisposable disposable = editor as IDisposable;
                            if (disposable != null) disposable.Dispose();
                        }
                    }
                }
                catch (Exception e)
                {
                    sdb.CustomizerBug(CyApp.CurrentMsgMgr, inst.ComponentName, "EditParams", e.Message);
                }
                finally
                {
                    if (postCallback != null) postCallback(result);
                }
            }
        }

        /// <summary>
        /// Opens the parameter editor as the document holding the instance launches it.
        /// </summary>
        public void EditParams()
        {
            if (m_host != null && m_host.EditInstParamDelegate != null) m_host.EditInstParamDelegate(this);
        }

        public static string GenerateCustomizerExceptionMsg(CyInst inst, Exception e, string method, bool isWarning = false)
        {
            return GenerateCustomizerExceptionMsg(inst.ComponentName, e, method, isWarning);
        }

        public static string GenerateCustomizerExceptionMsg(string compName, Exception e, string method, bool isWarning)
        {
            return string.Format("{0} in the customizer of component '{1}', {2}: {3}",
                isWarning ? "Warning" : "Error", compName, method, e == null ? string.Empty : e.Message);
        }

        /// <summary>
        /// The customizer of the component (none when the component has no customizer
        /// assembly).
        /// </summary>
        public CyErr GetCustomizerProvider(CyInstBindContext context, out CyInstCustomizerProvider provider)
        {
            provider = CyInstCustomizerProvider.Create(m_componentName, context);
            return provider.Error;
        }

        /// <summary>
        /// The customizer of a component named without an instance.
        /// </summary>
        public static CyErr GetCustomizerProvider(CyCompName compName, CyInstBindContext context, out CyInstCustomizerProvider provider)
        {
            provider = CyInstCustomizerProvider.Create(compName.ComponentName, context);
            return provider.Error;
        }

        public void UpdateComponentVersion(string compName)
        {
            m_componentName = compName;
            SetIsModified();
        }

        /// <summary>
        /// Whether a document change affects the instances (their symbol changed); rebinding is
        /// then needed.
        /// </summary>
        public static bool Refresh(CySsModelRefreshReasons reason, IEnumerable<CyInst> insts, out bool mustRebindChain)
        {
            ZalroVio.SuppressUnused(reason);
            mustRebindChain = false;
            bool changed = false;
            foreach (CyInst inst in insts)
            {
                if (inst.m_sharedMaster != null && inst.m_sharedMaster.IsModified)
                {
                    changed = true;
                    mustRebindChain = true;
                }
            }
            return changed;
        }

        public void RefreshInContext(object info)
        {
            ZalroVio.SuppressUnused(info);
            if (Shape != null) Shape.Evaluate(m_host as CySsModel);
        }

        public static CyRsltOrErr<string> GetDataSheetPath(CyInstBindContext context, string compName)
        {
            CyComponentMaster master = context == null || context.Library == null ? null : context.Library.GetComponentMaster(compName, context.ComponentSelector);
            if (master == null) return new CyRsltOrErr<string>(new CyErr("Component '{0}' was not found in the library.", compName));
            string path = master.GetFileName(CyComponentRepTypeEnums.DOCUMENTATION);
            if (string.IsNullOrEmpty(path) || !File.Exists(path)) return new CyRsltOrErr<string>(new CyErr("Component '{0}' has no datasheet.", compName));
            return new CyRsltOrErr<string>(path);
        }

        /// <summary>
        /// The datasheet of the instance's component, and the named destination of the component's
        /// part in it (for the PDF viewer's command line).
        /// </summary>
        public static CyRsltOrErr<string> GetDataSheetPath(CyInstBindContext context, CyInst inst, out string pdfNamedDest)
        {
            pdfNamedDest = inst == null ? null : new CyCompName(inst.ComponentName).GetPdfNamedDest();
            return inst == null ? new CyRsltOrErr<string>(new CyErr("No instance to find a datasheet for.")) : GetDataSheetPath(context, inst.ComponentName);
        }

        public static CyRsltOrErr<List<string>> GetDocumentationPaths(CyInstBindContext context, CyInst inst, out string errMsg)
        {
            string namedDest;
            CyRsltOrErr<string> res = GetDataSheetPath(context, inst, out namedDest);
            errMsg = res.IsOk ? null : res.Error.Message;
            return res.IsOk ? new CyRsltOrErr<List<string>>(new List<string> { res.Value }) : new CyRsltOrErr<List<string>>(res.Error);
        }
        #endregion

        #region Host membership
        /// <summary>
        /// Called when the instance joins a schematic: its shape is shown and its terminals
        /// connect.
        /// </summary>
        public CyErr pvt_Inserted(ICyInstHost host)
        {
            pvt_setHost(host);
            if (m_sharedMaster == null && m_carton == null)
            {
                BindNew(host);
            }
            CySsModel model = host as CySsModel;
            if (m_carton != null && model != null)
            {
                m_carton.pvt_SetOwner(this);
                model.InsertCarton(m_carton);
                if (Shape != null) Shape.pvt_SetInstance(this);
            }
            foreach (CyInstTerminal t in m_terminals)
            {
                t.pvt_SetInstance(this);
                t.AcceptOwner();
            }
            return m_bindStatus;
        }

        /// <summary>
        /// Binds an instance made from a catalog placement to its symbol in the host's context:
        /// its parameters (symbol defaults, then the placement's values), a free name and its
        /// shape.
        /// </summary>
        private void BindNew(ICyInstHost host)
        {
            CyEditorInstBindContext context = new CyEditorInstBindContext(host);
            CyRsltOrErr<CySymbol> sym = GetSymbol(m_componentName, context);
            m_bindStatus = sym.IsOk ? CyErr.Ok : sym.Error;
            if (sym.IsNotOk)
            {
                return;
            }
            m_sharedMaster = sym.Value;
            m_params = m_sharedMaster.DefaultParams.DeepCopy();
            foreach (KeyValuePair<string, string> entry in GetPlacementParams(m_sharedMaster, m_catalogPlacement))
            {
                SetParamExpr(entry.Key, entry.Value);
            }
            m_name = new GarreTecName(CyCentralHdlNameHelper.GetAvailableHdlName(host, m_sharedMaster.DefaultInstanceName + "_"));
            BuildShape();
            EvaluateParams(CreateLocalContext(context, null));
        }

        public void pvt_Remove()
        {
            foreach (CyInstTerminal t in m_terminals) t.RejectOwner();
            CySsModel model = m_host as CySsModel;
            if (m_carton != null && model != null) model.RemoveCarton(m_carton);
        }

        /// <summary>
        /// Binds a loaded instance: its symbol, its terminals' links, its parameters.
        /// </summary>
        public CyErr PostDeserializeFixup(CyInstBindContext context)
        {
            return PostDeserializeFixup(context, true);
        }

        private CyErr PostDeserializeFixup(CyInstBindContext context, bool onSheet)
        {
            CyRsltOrErr<CySymbol> sym = GetSymbol(m_componentName, context);
            if (sym.IsOk) m_sharedMaster = sym.Value;
            m_bindStatus = sym.IsOk ? CyErr.Ok : sym.Error;
            if (sym.IsOk && Shape != null && Shape.ShapeCount == 0) RebuildShape(Shape, m_carton, new List<CyInstTerminal>(m_terminals));
            // The loaded instance joins its schematic as an inserted one does: its shape on its
            // sheet, its terminals' connections.
            if (m_host == null) pvt_setHost(m_undoHost as ICyInstHost);
            CySsModel model = onSheet ? m_host as CySsModel : null;
            if (m_carton != null)
            {
                m_carton.pvt_SetOwner(this);
                if (model != null) model.InsertCarton(m_carton);
                if (Shape != null) Shape.pvt_SetInstance(this);
            }
            foreach (CyInstTerminal t in m_terminals)
            {
                t.pvt_SetInstance(this);
                t.PostDeserializeFixup();
                if (model != null) t.AcceptOwner();
            }
            if (sym.IsOk) EvaluateParams(CreateLocalContext(context, null));
            return CyErr.Ok;
        }

        public void PostDeserializeFixupForInstOnDisabledSheet(CyInstBindContext context)
        {
            PostDeserializeFixup(context, false);
        }

        /// <summary>
        /// A copy hosted by the elaborated schematic; objMap learns which copied terminal stands
        /// for each of this instance's terminals.
        /// </summary>
        public CyInst CopyForElaboration(Dictionary<CyTerminal, CyTerminal> objMap, CySchematic schematic)
        {
            CyInst copy = new CyInst(this);
            copy.m_host = schematic;
            if (objMap != null)
            {
                for (int i = 0; i < m_terminals.Count; i++) objMap[m_terminals[i]] = copy.m_terminals[i];
            }
            return copy;
        }

        public void Dispose()
        {
            if (Shape != null) Shape.Dispose();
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
            if (m_undoHost != null) m_undoHost.SetIsModified(this);
        }

        public ICyUndoObj UndoInsert(ICyUndoHost host) { return ((ICyUndoHost<CyInst>)host).UndoInsert(this); }
        public ICyUndoObj UndoRemove(ICyUndoHost host) { return ((ICyUndoHost<CyInst>)host).UndoRemove(this); }
        public ICyUndoObj UndoModify(ICyUndoHost host) { return ((ICyUndoHost<CyInst>)host).UndoModify(this); }

        public ICyUndoObj CopyForUndo()
        {
            // The copy keeps the instance's place in the drawing order, where undo puts it back.
            return new CyInst(this) { Zorder = Zorder };
        }

        public void RemoveFromHost(ICyUndoHost host)
        {
            CySchematic sch = host as CySchematic;
            if (sch != null) sch.RemoveInst(this);
        }
        #endregion

        #region ICyPastable
        public ICyUndoObj UndoObj
        {
            get { return this; }
        }

        public void SerializeForPaste(CyArchiver ar)
        {
            ar.Serialize(this);
        }

        public CyErr PasteIntoTarget(ICyPasteTarget tgt, PointF delta, CyNameChangeMap nameMap, CyPasteType type)
        {
            CySchematic sch = tgt as CySchematic;
            if (sch == null) return new CyErr("An instance can only be pasted into a schematic.");
            m_instGuid = Guid.NewGuid().ToString();
            if (sch.IsInUseHdlName(GetUserGivenName()).IsNotOk)
            {
                string newName = sch.GetAvailableHdlName(CySsModel.GetPrefix(GetUserGivenName()));
                nameMap.Add(CyNamespace.HDL, GetUserGivenName(), newName);
                // A name given in Configure is the name parameter's plain expression: it follows.
                CyParam nameParam = m_params[InstanceNameParam];
                if (nameParam != null && nameParam.Expression == GetUserGivenName()) nameParam.Expression = newName;
                m_name = new GarreTecName(newName);
            }
            if (m_carton != null)
            {
                if (!sch.IsAvailableShapeName(m_carton.ShapeName))
                {
                    string newShape = sch.GetAvailableShapeName();
                    nameMap.Add(CyNamespace.SHAPE, m_carton.ShapeName, newShape);
                    m_carton.ShapeName = newShape;
                }
                m_carton.pvt_SetSheet(sch.ActiveSheet);
                if (Shape != null)
                {
                    Shape.ClearZorder();
                    if (delta.X != 0.0f || delta.Y != 0.0f) Shape.MoveBy(delta.X, delta.Y);
                }
            }
            CyErr err = sch.InsertInst(this);
            CyErr bind = PostDeserializeFixup(new CyEditorInstBindContext(sch));
            return err.IsOk ? bind : err;
        }

        public bool CanPasteIntoTarget(ICyPasteTarget tgt)
        {
            return tgt is CySchematic;
        }

        public void PastedItemsRenamed(CyNameChangeMap nameMap)
        {
        }

        public CyShape GetTemporaryShape(ICyPasteTarget tgt)
        {
            // A copy read back has a shape without children (they are not saved): the preview is
            // built from the symbol where the copy stands, as binding on paste builds it.
            CySchematic sch = tgt as CySchematic;
            if (sch != null && Shape != null && Shape.ShapeCount == 0)
            {
                CyRsltOrErr<CySymbol> sym = GetSymbol(m_componentName, new CyEditorInstBindContext(sch));
                if (sym.IsOk)
                {
                    m_sharedMaster = sym.Value;
                    RebuildShape(Shape, m_carton, new List<CyInstTerminal>(m_terminals));
                }
            }
            return Shape;
        }
        #endregion

        #region ICyDisableable
        public int Zorder
        {
            get { return Shape == null ? -1 : Shape.Zorder; }
            set { if (Shape != null) Shape.pvt_SetZorder(value); }
        }

        public void EnableOnSheet(CySchematic schematic)
        {
            schematic.EnableInst(this);
        }

        public void DisableOnSheet(CySchematic schematic)
        {
            schematic.DisableInst(this);
        }

        public CyMergeInfo GetMergeInfo(CySchematic schematic)
        {
            return new CyMergeInfo(CyMergeInfo.InfoType.INSTANCE, "Instance", GetUserGivenName(), string.Empty, this);
        }

        public void ApplyMergeInfo(string s)
        {
            SetUserGivenName(s);
        }
        #endregion

        public override string ToString()
        {
            return GetUserGivenName() + " : " + m_componentName;
        }
    }
}
