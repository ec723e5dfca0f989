namespace NorleNo.Common.Db.GarreTec {
    [System.Runtime.InteropServices.Guid("675B1A46-8EF4-4346-BCE2-9067E7354380")]
    [System.Diagnostics.DebuggerDisplay("Symbol: CompName={CompName} *TermCount={TerminalCount} ParamDefCount={ParamDefCount}")]
    [NorleNo.Common.Base.CySerializable(Version = 34u)]
    [NorleNo.Common.Base.CyTypeMapperAttribute]
    public class CySymbol : CySsModel, NorleNo.Common.Base.ICyUndoHost<CyParamDefSet>, NorleNo.Common.Base.ICyUndoHost<CySymbolTerminal>, NorleNo.Common.Base.ICyUndoHost<NorleNo.Common.Base.Containers.CyUndoVector<NorleNo.Common.Base.CySimpleEnumSet>>, NorleNo.Common.Base.ICyUndoHost, ICyParamDefUiSupporter {
        [NorleNo.Common.Base.CyNonSerializable]
        public const string BuiltInDefaultVal = "<:default:>";
        [NorleNo.Common.Base.CyNonSerializable]
        public const float SheetHeight = 4f;
        [NorleNo.Common.Base.CyNonSerializable]
        public const float SheetWidth = 6f;
        [NorleNo.Common.Base.CyNonSerializable]
        public const string CatalogPlacementKey = "Doc.CatalogPlacement";
        [NorleNo.Common.Base.CyNonSerializable]
        public const string SymbolSummaryKey = "Doc.SymbolSummary";
        [NorleNo.Common.Base.CyNonSerializable]
        public const string SymbolVisibleKey = "Doc.SymbolVisibleInCatalog";
        [NorleNo.Common.Base.CyNonSerializable]
        public const string CatalogVisibilityExpressionKey = "Doc.CatalogVisibilityExpression";
        [NorleNo.Common.Base.CyNonSerializable]
        public const string DefaultInstanceNameKey = "Doc.DefaultInstanceName";
        [NorleNo.Common.Base.CyNonSerializable]
        public const string APIPrefixKey = "Doc.APIPrefix";
        [NorleNo.Common.Base.CyNonSerializable]
        public const string IsAnnotationKey = "Doc.AnnotationComponent";
        [NorleNo.Common.Base.CyNonSerializable]
        public const string AnnotationDisplayName = "Doc.ExternalComponent";
        [NorleNo.Common.Base.CyNonSerializable]
        public const string URLKey = "Doc.URL";
        [NorleNo.Common.Base.CyNonSerializable]
        public const string CustomContextMenuItemsKey = "Doc.CustomContextMenuItems";
        private const string param_defs = "param_defs";
        private const string NAME_VALIDATION_EXPR = "IsAssignableName($CY_INSTANCE_SHORT_NAME)";
        private const string NAME_VALIDATION_MSG = "`=UnAssignableNameErrorMsg($INSTANCE_NAME)`";
        private const string FILE_VALIDATION_EXPR_FMT = "IsValidFileName(${0})";
        private const string FILE_VALIDATION_MSG_FMT = "`=InvalidFileNameErrorMsg(${0})`";
        public const string TABNAME_BUILTIN = "Built-in";
        private const string CATEGORY_INFO = "Information";
        private const string CATEGORY_SETTINGS = "Settings";
        public const string BUILTIN_VERSION = "CY_VERSION";
        public const string BUILTIN_MAJOR_VERSION = "CY_MAJOR_VERSION";
        public const string BUILTIN_MINOR_VERSION = "CY_MINOR_VERSION";
        public const string BUILTIN_COMP_NAME = "CY_COMPONENT_NAME";
        public const string BUILTIN_SHORT_INST_NAME = "CY_INSTANCE_SHORT_NAME";
        public const string BUILTIN_CONFIG_TITLE = "CY_CONFIG_TITLE";
        public const string BUILTIN_API_CALLBACK_HEADER_INCLUDE = "CY_API_CALLBACK_HEADER_INCLUDE";
        public const string BUILTIN_PDL_DRIVER_NAME = "CY_PDL_DRIVER_NAME";
        public const string BUILTIN_PDL_DRIVER_REQ_VERSION = "CY_PDL_DRIVER_REQ_VERSION";
        public const string BUILTIN_PDL_DRIVER_VARIANT = "CY_PDL_DRIVER_VARIANT";
        public const string BUILTIN_PDL_DRIVER_SUBGROUP = "CY_PDL_DRIVER_SUBGROUP";
        public const string BUILTIN_REMOVE = "CY_REMOVE";
        public const string BUILTIN_SUPPRESS_API_GEN = "CY_SUPPRESS_API_GEN";
        public const string BUILTIN_CONTROL_FILE = "CY_CONTROL_FILE";
        public const string BUILTIN_DATASHEET_FILE = "CY_DATASHEET_FILE";
        public const string BUILTIN_CONST_CONFIG = "CY_CONST_CONFIG";
        public const string BUILTIN_COMMENT = "CY_COMMENT";
        public const string MAJOR_VERSION_DISPLAY_NAME = "Component Major Version";
        public const string MINOR_VERSION_DISPLAY_NAME = "Component Minor Version";
        public const string REMOVE_DISPLAY_NAME = "Disable";
        public const string SUPPRESS_API_GEN_DISPLAY_NAME = "Suppress API Generation";
        public const string CONST_CONFIG_DISPLAY_NAME = "Config Data in Flash";
        public const string COMMENT_DISPLAY_NAME = "User Comments";
        private NorleNo.Common.Base.CyDictionary<string, CySymbolTerminal> m_terminals;
        private CyParamDefSet m_paramDefs;
        private NorleNo.Common.Base.Containers.CyUndoVector<NorleNo.Common.Base.CySimpleEnumSet> m_types;
        [NorleNo.Common.Base.CyNonSerializable]
        private bool m_isVisible;
        [NorleNo.Common.Base.CyNonSerializable]
        private string m_catalogVisibilityExpression;
        [NorleNo.Common.Base.CyNonSerializable]
        private bool m_isAnnotation;
        [NorleNo.Common.Base.CyNonSerializable]
        private CySymbol m_superMaster;
        [NorleNo.Common.Base.CyNonSerializable]
        private uint m_deserializedVersion;
        [NorleNo.Common.Base.CyNonSerializable]
        private string m_substituteFonts;
        [NorleNo.Common.Base.CyNonSerializable]
        private string m_replaceFont;
        [NorleNo.Common.Base.CyNonSerializable]
        private CySymbolDRC m_symbolDrc;
        [NorleNo.Common.Base.CyNonSerializable]
        private object m_agent_missingFonts = new object();
        public CySymbol(string compName, NorleNo.Common.ProjMgmt.Model.ICyComponentManager project, string canonicalFileName) : base(compName, project, canonicalFileName) {
            m_terminals = new NorleNo.Common.Base.CyDictionary<string, CySymbolTerminal>();
            InsertTypesList(new NorleNo.Common.Base.Containers.CyUndoVector<NorleNo.Common.Base.CySimpleEnumSet>());
            SetupDocProps();
            InsertParamDefSet(new CyParamDefSet(this));
            AddBuiltins();
            m_superMaster = null;
            m_isVisible = true;
            m_catalogVisibilityExpression = "true";
            m_symbolDrc = new CySymbolDRC(this);
            m_symbolDrc.Check();
        }
        protected CySymbol(CySymbol src, NorleNo.Common.Base.ICyCloneHelper helper) : base(src, helper) {
            InitNonSerializable();
            m_terminals = new NorleNo.Common.Base.CyDictionary<string, CySymbolTerminal>(src.m_terminals.Count);
            foreach (System.Collections.Generic.KeyValuePair<string, CySymbolTerminal> entry in src.m_terminals) {
                m_terminals.Add(entry.Key, (CySymbolTerminal)helper.GetClonedItem(entry.Value));
            }
            m_paramDefs = (CyParamDefSet)helper.GetClonedItem(src.m_paramDefs);
            NorleNo.Common.Base.CyVector<NorleNo.Common.Base.CySimpleEnumSet> types = new NorleNo.Common.Base.CyVector<NorleNo.Common.Base.CySimpleEnumSet>(src.m_types.Vector.Count);
            foreach (NorleNo.Common.Base.CySimpleEnumSet enumSet in (System.Collections.Generic.List<NorleNo.Common.Base.CySimpleEnumSet>)src.m_types.Vector) {
                types.Add((NorleNo.Common.Base.CySimpleEnumSet)helper.GetClonedItem(enumSet));
            }
            m_types = new NorleNo.Common.Base.Containers.CyUndoVector<NorleNo.Common.Base.CySimpleEnumSet>(types);
        }
        [NorleNo.Common.Base.CyClonerV2]
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        private CySymbol Cloner(NorleNo.Common.Base.ICyCloneHelper helper) {
            CySymbol clone = new CySymbol(this, helper);
            return clone;
        }
        private void SetupDocProps() {
            DocProps.Add(new CyPlacementDocProp(CatalogPlacementKey, string.Empty, false, GarreTecResource.SymbolDocPropsCategory, this));
            DocProps.Add(new CyDocProp<string>(SymbolSummaryKey, string.Empty, string.Empty, false, GarreTecResource.SymbolDocPropsCategory));
            AddDocPropSymbolVisible();
            AddDocPropInstanceDefaultName();
            AddDocPropAPIPrefx();
            AddDocPropIsAnnotation();
            AddDocPropUrl();
            AddDocPropCatalogVisibilityExpression();
            AddDocPropCustomContextMenuItems();
        }
        private void AddDocPropSymbolVisible() {
            DocProps.Add(new CyDocProp<bool>(SymbolVisibleKey, "Define symbol visibility in Component Catalog", true, false, GarreTecResource.SymbolDocPropsCategory));
        }
        private void AddDocPropCatalogVisibilityExpression() {
            DocProps.Add(new CyDocProp<string>(CatalogVisibilityExpressionKey, "Define symbol visibility in Component Catalog", "true", false, GarreTecResource.SymbolDocPropsCategory));
        }
        private void AddDocPropCustomContextMenuItems() {
            DocProps.Add(new CySymContextMenuDocProp(this, CustomContextMenuItemsKey, "Defines custom items to be added to the right-click context menu for instances of this component.", new CySymContextMenuItems(new CySymContextMenuItem[0]), false, GarreTecResource.SymbolDocPropsCategory));
        }
        public CySymContextMenuItems GetCustomContextMenuItems() {
            return ((CySymContextMenuDocProp)DocProps.Lookup(CustomContextMenuItemsKey)).TypeSpecificValue;
        }
        private void AddDocPropInstanceDefaultName() {
            CyDocProp<string> prop = new CyDocProp<string>(DefaultInstanceNameKey, "Define default instance name for components", string.Empty, false, GarreTecResource.SymbolDocPropsCategory);
            prop.Validator = new NorleNo.Common.Base.CyPropValidator(DefaultInstanceNameValidator);
            DocProps.Add(prop);
        }
        private static bool DefaultInstanceNameValidator(System.ComponentModel.PropertyDescriptor pd, object value, out string msg) {
            return NorleNo.Common.Base.CyBasic.IsValidCCppIdentifierName(value.ToString(), out msg);
        }
        private void AddDocPropAPIPrefx() {
            DocProps.Add(new CyDocProp<string>(APIPrefixKey, "Specifies a prefix on all API files in the component that will be stripped before generating the final user visible file name during the build process. E.g., an API file named UART_INT.c with an API prefix of UART will become _INT.c. This will have the instance name pre-pended. The user will see MyUART_INT.c", "", false, GarreTecResource.SymbolDocPropsCategory));
        }
        private void AddDocPropIsAnnotation() {
            CyDocProp<bool> prop = new CyDocProp<bool>(IsAnnotationKey, "Specifies whether this component is an external component.  External components have no implementation, and can only have external terminals.", false, false, GarreTecResource.SymbolDocPropsCategory);
            prop.DisplayName = AnnotationDisplayName;
            DocProps.Add(prop);
        }
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        private void ChangeAnnotationNameToExternal() {
            ICyDocProp oldProp = DocProps.Lookup(AnnotationDisplayName);
            if (oldProp != null) {
                DocProps.Remove(AnnotationDisplayName);
                AddDocPropIsAnnotation();
                ICyDocProp newProp = DocProps.Lookup(IsAnnotationKey);
                newProp.Value = oldProp.Value;
                return;
            }
            oldProp = DocProps.Lookup(IsAnnotationKey);
            if (oldProp != null) {
                if (!oldProp.Name.Equals(IsAnnotationKey, System.StringComparison.OrdinalIgnoreCase)) {
                    DocProps.Remove(IsAnnotationKey);
                    AddDocPropIsAnnotation();
                    ICyDocProp newProp = DocProps.Lookup(IsAnnotationKey);
                    newProp.Value = oldProp.Value;
                    return;
                }
                oldProp.DisplayName = AnnotationDisplayName;
                return;
            }
            AddDocPropIsAnnotation();
        }
        private void AddDocPropUrl() {
            DocProps.Add(new CyDocProp<string>(URLKey, "This is a URL that refers to external documentation for the component.  When there is a value in this field then the menu option to view external documentation is activated.", string.Empty, false, GarreTecResource.SymbolDocPropsCategory));
        }
        public string Summary {
            get {
                return DocProps.Lookup(SymbolSummaryKey).Value.ToString();
            }
            set {
                DocProps.Lookup(SymbolSummaryKey).Value = value;
            }
        }
        public bool IsVisible {
            get {
                return m_isVisible;
            }
            set {
                m_isVisible = value;
            }
        }
        public string CatalogVisibilityExpression {
            get {
                return m_catalogVisibilityExpression;
            }
        }
        public bool IsAnnotation {
            get {
                return m_isAnnotation;
            }
        }
        public string URL {
            get {
                return DocProps.Lookup(URLKey).Value.ToString();
            }
            set {
                DocProps.Lookup(URLKey).Value = value;
            }
        }
        public void pvt_SetIsAnnotation(bool value) {
            DocProps.Lookup(IsAnnotationKey).Value = value;
        }
        public string SubstituteFonts {
            get {
                return m_substituteFonts;
            }
        }
        public string ReplaceFont {
            get {
                return m_replaceFont;
            }
        }
        public object MissingFontsAgent {
            get {
                return m_agent_missingFonts;
            }
        }
        public string DefaultInstanceName {
            get {
                string name = DocProps.Lookup(DefaultInstanceNameKey).Value.ToString();
                if (!string.IsNullOrEmpty(name)) {
                    return name;
                }
                return CompName;
            }
            set {
                DocProps.Lookup(DefaultInstanceNameKey).Value = value;
            }
        }
        public string DefaultInstNameDocPropValue {
            get {
                return DocProps.Lookup(DefaultInstanceNameKey).Value.ToString();
            }
        }
        protected override void UpdateCachedValues(ICyDocProp changedProperty) {
            NorleNo.Common.Base.CyDictionary<string, NorleNo.Common.Base.CyDictionary<string, string>> placements;
            string hierarchies;
            string name = changedProperty.Name;
            switch (name) {
            case CatalogPlacementKey:
                placements = (NorleNo.Common.Base.CyDictionary<string, NorleNo.Common.Base.CyDictionary<string, string>>)changedProperty.Value;
                hierarchies = string.Empty;
                foreach (string key in placements.Keys) {
                    hierarchies = hierarchies + key + ";";
                }
                DisplayHierarchies = hierarchies;
                return;
            case SymbolVisibleKey:
                m_isVisible = (bool)changedProperty.Value;
                return;
            case CatalogVisibilityExpressionKey:
                m_catalogVisibilityExpression = (string)changedProperty.Value;
                return;
            case IsAnnotationKey:
                m_isAnnotation = (bool)changedProperty.Value;
                return;
            case SymbolSummaryKey:
                break;
            case DefaultInstanceNameKey:
                break;
            case APIPrefixKey:
                break;
            case URLKey:
                break;
            case CustomContextMenuItemsKey:
                break;
            default:
                base.UpdateCachedValues(changedProperty);
                break;
            }
        }
        protected override void OnDocPropSetSwapped(System.EventArgs e) {
            if (DocProps != null) {
                ((CyPlacementDocProp)DocProps.Lookup(CatalogPlacementKey)).Symbol = this;
            }
            base.OnDocPropSetSwapped(e);
        }
        public override void Evaluate(CyAnnotation annotation) {
            if (DoEvaluateAnnotations) {
                NorleNo.Common.Base.CyExprTypeMgr typeMgr = Project.AggTypeMgr;
                NorleNo.Common.Base.ICyExprEval eval = NorleNo.Common.Base.CyExprEval.Create(typeMgr);
                NorleNo.Common.Base.ICyExprContext context = new CySymbolAnnotationChain(this);
                string displayText = eval.Interpolate(annotation.EditText, context);
                annotation.JamDisplayText(displayText);
            }
        }
        public override string Evaluate(string text) {
            NorleNo.Common.Base.CyExprTypeMgr typeMgr = Project.AggTypeMgr;
            NorleNo.Common.Base.ICyExprEval eval = NorleNo.Common.Base.CyExprEval.Create(typeMgr);
            string result = eval.Interpolate(text, new CySymbolAnnotationChain(this));
            return result;
        }
        public CyParamDefSet ParamDefSet {
            get {
                return m_paramDefs;
            }
            set {
                RemoveParamDefSet(m_paramDefs);
                InsertParamDefSet(value);
            }
        }
        public CyParamSet DefaultParams {
            get {
                return m_paramDefs.DefaultValueParams;
            }
        }
        public CySymbol SuperMaster {
            get {
                return m_superMaster;
            }
        }
        public NorleNo.Common.Base.ICyEnumerable<NorleNo.Common.Base.CySimpleEnumSet> Types {
            get {
                return m_types.Vector;
            }
        }
        public NorleNo.Common.Base.Containers.CyUndoVector<NorleNo.Common.Base.CySimpleEnumSet> UndoTypes {
            get {
                return m_types;
            }
            set {
                RemoveTypesList(m_types);
                InsertTypesList(value);
            }
        }
        public CySymbol CreateMaster() {
            NorleNo.Common.Base.CyLogMgr logMgr = NorleNo.Common.Base.CyApp.GetCurrentApp().LogMgr;
            logMgr.Starting(NorleNo.Common.Base.CyLogAction.CreateMaster);
            System.IO.MemoryStream stream = new System.IO.MemoryStream();
            stream.Seek(0L, System.IO.SeekOrigin.Begin);
            logMgr.Latching(NorleNo.Common.Base.CyLogAction.CreateMaster, "PrepMemoryStream");
            NorleNo.Common.Base.CyArchiver.CreateAndSerialize(stream, this, NorleNo.Common.Base.CyArchiveType.Clone);
            logMgr.Latching(NorleNo.Common.Base.CyLogAction.CreateMaster, "CreateAndSerialize");
            stream.Seek(0L, System.IO.SeekOrigin.Begin);
            CySymbol master = (CySymbol)NorleNo.Common.Base.CyArchiver.CreateAndDeserialize(stream);
            logMgr.Latching(NorleNo.Common.Base.CyLogAction.CreateMaster, "CreateAndDeserialize");
            master.PostDeserializeFixup(FileName, null, null);
            logMgr.Latching(NorleNo.Common.Base.CyLogAction.CreateMaster, "PostDeserializeFixup");
            master.m_superMaster = this;
            logMgr.Finished(NorleNo.Common.Base.CyLogAction.CreateMaster);
            return master;
        }
        public System.Collections.Generic.IEnumerable<string> TerminalNames {
            get {
                return m_terminals.Keys;
            }
        }
        public bool TerminalNameExists(string name) {
            return m_terminals.ContainsKey(name);
        }
        public int TerminalCount {
            get {
                return m_terminals.Count;
            }
        }
        public System.Collections.Generic.IEnumerable<CySymbolTerminal> Terminals {
            get {
                return m_terminals.Values;
            }
        }
        public bool TryGetTerminal(string canonicalName, out CySymbolTerminal term) {
            return m_terminals.TryGetValue(canonicalName, out term);
        }
        public CySymbolTerminal GetTerminal(string canonicalName) {
            CySymbolTerminal term;
            TryGetTerminal(canonicalName, out term);
            return term;
        }
        public CySymbolTerminal GetTerminalByBaseName(string baseName) {
            foreach (CySymbolTerminal term in Terminals) {
                if (term.BaseName == baseName) {
                    return term;
                }
            }
            return null;
        }
        public void InsertTerminal(CySymbolTerminal term) {
            base.SetUndoObj(term);
            InsertCommon(term);
            term.AcceptOwner();
        }
        public void RemoveTerminal(CySymbolTerminal term) {
            term.RejectOwner();
            RemoveCommon(term);
            base.UnsetUndoObj(term);
        }
        public void pvt_ClearTerminals() {
            m_terminals.Clear();
        }
        internal void InsertCommon(CySymbolTerminal term) {
            m_terminals.Add(term.CanonicalName, term);
            term.Model = this;
            term.InsertSignalCreator();
        }
        internal void RemoveCommon(CySymbolTerminal term) {
            term.RemoveSignalCreator();
            m_terminals.Remove(term.CanonicalName);
        }
        private void InsertParamDefSet(CyParamDefSet pds) {
            base.SetUndoObj(pds);
            InsertCommon(pds);
        }
        private void RemoveParamDefSet(CyParamDefSet pds) {
            RemoveCommon(pds);
            base.UnsetUndoObj(pds);
        }
        private void InsertCommon(CyParamDefSet pds) {
            m_paramDefs = pds;
            EvaluateAllAnnotations();
        }
        internal void RemoveCommon(CyParamDefSet pds) {
            m_paramDefs = null;
        }
        private void InsertTypesList(NorleNo.Common.Base.Containers.CyUndoVector<NorleNo.Common.Base.CySimpleEnumSet> typeList) {
            base.SetUndoObj(typeList);
            InsertCommon(typeList);
        }
        private void RemoveTypesList(NorleNo.Common.Base.Containers.CyUndoVector<NorleNo.Common.Base.CySimpleEnumSet> typeList) {
            RemoveCommon(typeList);
            base.UnsetUndoObj(typeList);
        }
        private void InsertCommon(NorleNo.Common.Base.Containers.CyUndoVector<NorleNo.Common.Base.CySimpleEnumSet> undoVect) {
            m_types = undoVect;
        }
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA1801:ReviewUnusedParameters", MessageId = "undoVect")]
        internal void RemoveCommon(NorleNo.Common.Base.Containers.CyUndoVector<NorleNo.Common.Base.CySimpleEnumSet> undoVect) {
            m_types = null;
        }
        CyParamDefSet NorleNo.Common.Base.ICyUndoHost<CyParamDefSet>.UndoInsert(CyParamDefSet obj) {
            obj = base.UndoInsertPrep<CyParamDefSet>(obj);
            RemoveCommon(obj);
            base.UndoInsertPost<CyParamDefSet>(obj);
            return obj;
        }
        CyParamDefSet NorleNo.Common.Base.ICyUndoHost<CyParamDefSet>.UndoRemove(CyParamDefSet obj) {
            base.UndoRemovePrep<CyParamDefSet>(obj);
            InsertCommon(obj);
            base.UndoRemovePost<CyParamDefSet>(obj);
            return obj;
        }
        CyParamDefSet NorleNo.Common.Base.ICyUndoHost<CyParamDefSet>.UndoModify(CyParamDefSet newActive) {
            return null;
        }
        CySymbolTerminal NorleNo.Common.Base.ICyUndoHost<CySymbolTerminal>.UndoInsert(CySymbolTerminal obj) {
            obj = base.UndoInsertPrep<CySymbolTerminal>(obj);
            obj.RejectOwner();
            RemoveCommon(obj);
            base.UndoInsertPost<CySymbolTerminal>(obj);
            return obj;
        }
        CySymbolTerminal NorleNo.Common.Base.ICyUndoHost<CySymbolTerminal>.UndoRemove(CySymbolTerminal obj) {
            base.UndoRemovePrep<CySymbolTerminal>(obj);
            InsertCommon(obj);
            obj.AcceptOwner();
            base.UndoRemovePost<CySymbolTerminal>(obj);
            return obj;
        }
        CySymbolTerminal NorleNo.Common.Base.ICyUndoHost<CySymbolTerminal>.UndoModify(CySymbolTerminal newActive) {
            CySymbolTerminal oldActive = base.UndoModifyPrep<CySymbolTerminal>(newActive);
            oldActive.RejectOwner();
            RemoveCommon(oldActive);
            base.UndoModifyPost<CySymbolTerminal>(oldActive, newActive);
            InsertCommon(newActive);
            newActive.AcceptOwner();
            return oldActive;
        }
        NorleNo.Common.Base.Containers.CyUndoVector<NorleNo.Common.Base.CySimpleEnumSet> NorleNo.Common.Base.ICyUndoHost<NorleNo.Common.Base.Containers.CyUndoVector<NorleNo.Common.Base.CySimpleEnumSet>>.UndoInsert(NorleNo.Common.Base.Containers.CyUndoVector<NorleNo.Common.Base.CySimpleEnumSet> obj) {
            obj = base.UndoInsertPrep<NorleNo.Common.Base.Containers.CyUndoVector<NorleNo.Common.Base.CySimpleEnumSet>>(obj);
            RemoveCommon(obj);
            base.UndoInsertPost<NorleNo.Common.Base.Containers.CyUndoVector<NorleNo.Common.Base.CySimpleEnumSet>>(obj);
            return obj;
        }
        NorleNo.Common.Base.Containers.CyUndoVector<NorleNo.Common.Base.CySimpleEnumSet> NorleNo.Common.Base.ICyUndoHost<NorleNo.Common.Base.Containers.CyUndoVector<NorleNo.Common.Base.CySimpleEnumSet>>.UndoRemove(NorleNo.Common.Base.Containers.CyUndoVector<NorleNo.Common.Base.CySimpleEnumSet> obj) {
            base.UndoRemovePrep<NorleNo.Common.Base.Containers.CyUndoVector<NorleNo.Common.Base.CySimpleEnumSet>>(obj);
            InsertCommon(obj);
            base.UndoRemovePost<NorleNo.Common.Base.Containers.CyUndoVector<NorleNo.Common.Base.CySimpleEnumSet>>(obj);
            return obj;
        }
        NorleNo.Common.Base.Containers.CyUndoVector<NorleNo.Common.Base.CySimpleEnumSet> NorleNo.Common.Base.ICyUndoHost<NorleNo.Common.Base.Containers.CyUndoVector<NorleNo.Common.Base.CySimpleEnumSet>>.UndoModify(NorleNo.Common.Base.Containers.CyUndoVector<NorleNo.Common.Base.CySimpleEnumSet> newActive) {
            return null;
        }
        public override NorleNo.Common.Base.CyErr IsInUseHdlName(string canonicalBaseName) {
            if (m_paramDefs != null) {
                NorleNo.Common.Base.CyErr err = m_paramDefs.IsInUseHdlNameInParamDefSet(canonicalBaseName);
                if (err.IsNotOk) {
                    return err;
                }
            }
            return IsInUseHdlNameExcludingParamDefs(canonicalBaseName);
        }
        internal NorleNo.Common.Base.CyErr IsInUseHdlNameExcludingParamDefs(string canonicalBaseName) {
            return base.IsInUseHdlName(canonicalBaseName);
        }
        protected CySymbol(NorleNo.Common.Base.CyArchiver ar) : base(ar) {
            InitNonSerializable();
        }
        private void InitNonSerializable() {
            m_symbolDrc = new CySymbolDRC(this);
        }
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        private System.Collections.Generic.IEnumerable<CyTerminal> GetTerminals() {
            foreach (CySymbolTerminal terminal in Terminals) {
                yield return terminal;
            }
        }
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        [NorleNo.Common.Base.CyOnDeserializationFixupV2]
        private void DeserializationFixupV2(NorleNo.Common.Base.CyInstanceDesc inst, NorleNo.Common.Base.CyClassDesc oldCD) {
            NorleNo.Common.Base.ZalroVio.SuppressUnused(inst);
            m_deserializedVersion = oldCD.Version;
            FinishFixup();
        }
        [NorleNo.Common.Base.CyOnDeserializationFixup]
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        private void DeserializationFixup(NorleNo.Common.Base.CyInstanceDesc inst, NorleNo.Common.Base.CyClassDesc oldCD) {
            m_deserializedVersion = oldCD.Version;
            if (oldCD.Version < 2u) {
                SetupDocProps();
            }
            if (oldCD.Version < 3u) {
                CyTerminal.FixImproperlyCreatedTerminalAnnotations(GetTerminals());
            }
            if (oldCD.Version < 5u) {
                m_isVisible = true;
                AddDocPropSymbolVisible();
            }
            if (oldCD.Version < 6u) {
                AddDocPropInstanceDefaultName();
            }
            if (oldCD.Version < 7u) {
                m_types = new NorleNo.Common.Base.Containers.CyUndoVector<NorleNo.Common.Base.CySimpleEnumSet>();
            }
            if (oldCD.Version == 7u) {
                NorleNo.Common.Base.CyVector<NorleNo.Common.Base.CySimpleEnumSet> oldTypes = (NorleNo.Common.Base.CyVector<NorleNo.Common.Base.CySimpleEnumSet>)inst.GetFieldValue("m_types", oldCD);
                m_types = new NorleNo.Common.Base.Containers.CyUndoVector<NorleNo.Common.Base.CySimpleEnumSet>(oldTypes);
            }
            if (oldCD.Version < 9u) {
                AddDocPropAPIPrefx();
            }
            FinishFixup();
        }
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        private void FinishFixup() {
            if (m_deserializedVersion < 11u && DocProps.Lookup(IsAnnotationKey) == null) {
                AddDocPropIsAnnotation();
            }
            if (m_deserializedVersion > 10u && m_deserializedVersion < 22u) {
                ChangeAnnotationNameToExternal();
            }
            if (m_deserializedVersion < 12u) {
                AddDocPropUrl();
            }
            m_isAnnotation = (bool)DocProps.Lookup(IsAnnotationKey).Value;
            m_isVisible = (bool)DocProps.Lookup(SymbolVisibleKey).Value;
            base.SetUndoObj(m_paramDefs);
            base.SetUndoObj(m_types);
            System.Collections.Generic.Dictionary<string, int> fonts = new System.Collections.Generic.Dictionary<string, int>();
            if (Terminals != null) {
                foreach (CyTerminal terminal in Terminals) {
                    if (terminal.TermShape != null && terminal.TermShape.Annotation != null) {
                        NorleNo.Common.GdeGfxlib.CyShape annotationShape = terminal.TermShape.Annotation;
                        string substituted = annotationShape.SubstitutedFonts;
                        m_replaceFont = annotationShape.ReplaceFont;
                        if (substituted != null && !fonts.ContainsKey(substituted)) {
                            fonts.Add(substituted, 0);
                        }
                    }
                }
            }
            if (fonts.Count > 0) {
                System.Text.StringBuilder builder = new System.Text.StringBuilder();
                foreach (string font in fonts.Keys) {
                    builder.Append(font);
                    builder.Append(',');
                }
                builder.Remove(builder.Length - 1, 1);
                m_substituteFonts = builder.ToString();
            }
            if (m_paramDefs.ContainsParamDef("INSTANCE_NAME") && !m_paramDefs["INSTANCE_NAME"].IsFormal) {
                m_paramDefs["INSTANCE_NAME"].pvt_SetIsFormal(true);
            }
            DocProps.Lookup(DefaultInstanceNameKey).Validator = new NorleNo.Common.Base.CyPropValidator(DefaultInstanceNameValidator);
        }
        public override NorleNo.Common.Base.CyErr PostDeserializeFixup_DoWork(string path, CyInstBindContext bindContext, CyParamSet schDocParams) {
            SuspendAnnotationEvaluation();
            foreach (CySymbolTerminal term in Terminals) {
                term.Model = this;
                base.SetUndoObj(term);
                term.AcceptOwner();
            }
            if (ComponentSelector == null) {
                ResumeAnnotationEvaluation();
                return new NorleNo.Common.Base.CyErr("Unable to find component selector for file: '{0}'\n", new object[]{path});
            }
            NorleNo.Common.Base.CyErr err = base.PostDeserializeFixup_DoWork(path, bindContext, schDocParams);
            if (err.IsNotOk) {
                ResumeAnnotationEvaluation();
                return err;
            }
            m_paramDefs.PostDeserializeFixup(Project.AggTypeMgr);
            if (m_deserializedVersion < 13u) {
                AddBuiltins();
                if (m_deserializedVersion < 6u) {
                    m_paramDefs["INSTANCE_NAME"].AddValidator(new CyParamValidator(NAME_VALIDATION_EXPR, NAME_VALIDATION_MSG, CyParamValidatorType.ERROR));
                }
                if (m_deserializedVersion < 10u) {
                    m_paramDefs[BUILTIN_MAJOR_VERSION].DefaultExpr = "`=GetMajorVersion()`";
                    m_paramDefs[BUILTIN_MINOR_VERSION].DefaultExpr = "`=GetMinorVersion()`";
                }
            }
            if (m_deserializedVersion < 14u) {
                m_paramDefs[BUILTIN_VERSION].pvt_SetIsVisibleExpr("false");
            }
            if (m_deserializedVersion < 16u) {
                m_paramDefs["INSTANCE_NAME"].ClearValidators();
                m_paramDefs["INSTANCE_NAME"].AddValidator(new CyParamValidator(NAME_VALIDATION_EXPR, NAME_VALIDATION_MSG, CyParamValidatorType.ERROR));
            }
            if (m_deserializedVersion < 17u) {
                m_paramDefs.SetParamDefIsFormal("EVREREN_NAME", true);
            }
            if (m_deserializedVersion < 20u) {
                AddDocPropCatalogVisibilityExpression();
            }
            if (m_deserializedVersion < 22u) {
                AddControlDatasheetBuiltins();
            }
            if (m_deserializedVersion < 23u) {
                DocProps.Remove("doc.blockdiagramsupported");
                DocProps.Remove("doc.blockdiagramcatalogplacement");
                DocProps.Remove("doc.blockdiagramtitlecolor");
                DocProps.Remove("doc.blockdiagrambodytext");
            }
            if (m_deserializedVersion < 24u) {
                CyPlacementDocProp placementProp = (CyPlacementDocProp)DocProps.Lookup(CatalogPlacementKey);
                NorleNo.Common.Base.CyDictionary<string, NorleNo.Common.Base.CyDictionary<string, string>> newValue = new NorleNo.Common.Base.CyDictionary<string, NorleNo.Common.Base.CyDictionary<string, string>>();
                NorleNo.Common.Base.CyDictionary<string, NorleNo.Common.Base.CyDictionary<string, string>> oldValue = placementProp.TypeSpecificValue;
                CyParamDefValueExtractor extractor = new CyParamDefValueExtractor(this, null);
                foreach (string hierarchy in oldValue.Keys) {
                    NorleNo.Common.Base.CyDictionary<string, string> converted = new NorleNo.Common.Base.CyDictionary<string, string>();
                    NorleNo.Common.Base.CyDictionary<string, string> entries = placementProp.TypeSpecificValue[hierarchy];
                    foreach (string key in entries.Keys) {
                        converted[key] = CyCatalogPlacementEditor.GetValueToStore(this, key, entries[key], extractor);
                    }
                    newValue[hierarchy] = converted;
                }
                placementProp.Value = newValue;
            }
            if (m_deserializedVersion < 25u) {
                AddApiCallbackBuiltins();
            }
            if (m_deserializedVersion < 26u) {
                AddConstConfigBuiltin();
            }
            if (m_deserializedVersion < 27u) {
                AddDocPropCustomContextMenuItems();
            }
            if (m_deserializedVersion < 28u) {
                m_paramDefs["INSTANCE_NAME"].ClearValidators();
                m_paramDefs["INSTANCE_NAME"].AddValidator(new CyParamValidator(NAME_VALIDATION_EXPR, NAME_VALIDATION_MSG, CyParamValidatorType.ERROR));
            }
            if (m_deserializedVersion < 33u) {
                AddReadonlyLocalBuiltins();
                AddCommentBuiltin();
                m_paramDefs[BUILTIN_MAJOR_VERSION].pvt_SetDisplayName(MAJOR_VERSION_DISPLAY_NAME);
                m_paramDefs[BUILTIN_MINOR_VERSION].pvt_SetDisplayName(MINOR_VERSION_DISPLAY_NAME);
                m_paramDefs[BUILTIN_REMOVE].pvt_SetDisplayName(REMOVE_DISPLAY_NAME);
                m_paramDefs[BUILTIN_SUPPRESS_API_GEN].pvt_SetDisplayName(SUPPRESS_API_GEN_DISPLAY_NAME);
                m_paramDefs[BUILTIN_CONST_CONFIG].pvt_SetDisplayName(CONST_CONFIG_DISPLAY_NAME);
                m_paramDefs["EVREREN_NAME"].pvt_SetTabName(TABNAME_BUILTIN);
                m_paramDefs["EVREREN_NAME"].pvt_SetCategoryName("[Hidden]");
                m_paramDefs[BUILTIN_VERSION].pvt_SetTabName(TABNAME_BUILTIN);
                m_paramDefs[BUILTIN_VERSION].pvt_SetCategoryName("[Hidden]");
                m_paramDefs["INSTANCE_NAME"].pvt_SetTabName(TABNAME_BUILTIN);
                m_paramDefs["INSTANCE_NAME"].pvt_SetCategoryName("[Hidden]");
                m_paramDefs[BUILTIN_MAJOR_VERSION].pvt_SetCategoryName(CATEGORY_INFO);
                m_paramDefs[BUILTIN_MINOR_VERSION].pvt_SetCategoryName(CATEGORY_INFO);
                m_paramDefs[BUILTIN_CONST_CONFIG].pvt_SetCategoryName(CATEGORY_SETTINGS);
                m_paramDefs[BUILTIN_REMOVE].pvt_SetCategoryName(CATEGORY_SETTINGS);
                m_paramDefs[BUILTIN_SUPPRESS_API_GEN].pvt_SetCategoryName(CATEGORY_SETTINGS);
                AddPdlDriverBuiltins();
                m_paramDefs[BUILTIN_CONTROL_FILE].pvt_SetCategoryName("[Hidden]");
                m_paramDefs[BUILTIN_DATASHEET_FILE].pvt_SetCategoryName("[Hidden]");
            }
            if (m_deserializedVersion < 34u && !m_paramDefs.ContainsParamDef(BUILTIN_CONFIG_TITLE)) {
                CreateConfigTitleParam();
            }
            m_catalogVisibilityExpression = (string)DocProps.Lookup(CatalogVisibilityExpressionKey).Value;
            if (string.IsNullOrEmpty(CompName)) {
                ResumeAnnotationEvaluation();
                return new NorleNo.Common.Base.CyErr("Symbol is not in a component.");
            }
            foreach (CySymbolTerminal term in Terminals) {
                term.PostDeserializeFixup();
            }
            ((CyPlacementDocProp)DocProps.Lookup(CatalogPlacementKey)).Symbol = this;
            ((CySymContextMenuDocProp)DocProps.Lookup(CustomContextMenuItemsKey)).Symbol = this;
            m_symbolDrc.Check();
            ResumeAnnotationEvaluation();
            return NorleNo.Common.Base.CyErr.Ok;
        }
        private void CreateConfigTitleParam() {
            CyParamDef.Create(m_paramDefs, BUILTIN_CONFIG_TITLE, Project.AggTypeMgr.StringType, "`=GetShortInstanceName()`", CyParamAttrs.ReadOnly | CyParamAttrs.Builtin | CyParamAttrs.DisplayEvaluated | CyParamAttrs.RangeCheck, TABNAME_BUILTIN, "[Hidden]", "Name displayed in the titlebar of the customizer", null, null);
        }
        protected override void GatherShapes(CyShapeShifter ss) {
            base.GatherShapes(ss);
            foreach (CySymbolTerminal term in m_terminals.Values) {
                if (term.Carton != null) {
                    ss.AddShape(term.Carton, term.TermShape);
                }
            }
        }
        public static CySymbol LoadSymbol(string path, out bool isReadOnly, out NorleNo.Common.Base.CyErr err) {
            byte[] data;
            CySymbol symbol = CySsModel.Load(path, out data, out isReadOnly, out err) as CySymbol;
            return symbol;
        }
        public override IDrateZaupporter EditorSupporter {
            get {
                return base.EditorSupporter;
            }
            set {
                base.EditorSupporter = value;
                SetPreferenceDrivenStyles();
            }
        }
        public override void SetPreferenceDrivenStyles() {
            CySymbolTermShape shape;
            foreach (CySymbolTerminal term in Terminals) {
                shape = term.TermShape as CySymbolTermShape;
                shape.SetupStyles();
            }
        }
        public NorleNo.Common.Base.CyVersion GetVersion() {
            NorleNo.Common.Base.CyCompName compName = new NorleNo.Common.Base.CyCompName(CompName);
            return compName.Version;
        }
        protected override void Dispose(bool wasUser) {
            if (wasUser) {
                NoticeSet.Purge(null, m_agent_missingFonts, default(System.Nullable<System.Guid>));
                foreach (CySymbolTerminal term in Terminals) {
                    term.Dispose();
                }
                if (m_symbolDrc != null) {
                    m_symbolDrc.Dispose();
                }
            }
            base.Dispose(wasUser);
        }
        public NorleNo.Common.Base.CyErr GenerateVerilog(System.IO.StringWriter current, out System.IO.StringWriter merged) {
            System.IO.StringReader template = new System.IO.StringReader("\r\n//`#start header` -- edit after this line, do not edit this line\r\n//`#end` -- edit above this line, do not edit this line\r\n`@VERILOG_MODULE`\r\n//`#start body` -- edit after this line, do not edit this line\r\n//`#end` -- edit above this line, do not edit this line\r\n`@VERILOG_ENDMODULE`\r\n//`#start footer` -- edit after this line, do not edit this line\r\n//`#end` -- edit above this line, do not edit this line\r\n");
            string currentText = current.GetStringBuilder().ToString();
            System.IO.StringReader currentReader = new System.IO.StringReader(currentText);
            System.IO.StringWriter moduleWriter = new System.IO.StringWriter();
            GenerateVerilogModuleHeader(moduleWriter);
            GenerateVerilogParameters(moduleWriter);
            NorleNo.Common.Base.CyDictionary<string, string> values = new NorleNo.Common.Base.CyDictionary<string, string>();
            values["VERILOG_MODULE"] = moduleWriter.ToString();
            values["VERILOG_ENDMODULE"] = "endmodule";
            merged = new System.IO.StringWriter();
            NorleNo.Common.Base.CyTemplate.ExpandAndMerge(template, currentReader, merged, NorleNo.Common.Base.CyCommentStyle.Verilog, values, null);
            return NorleNo.Common.Base.CyErr.Ok;
        }
        private void GenerateVerilogModuleHeader(System.IO.TextWriter dst) {
            System.Collections.Generic.List<GarreTecName> inputs = new System.Collections.Generic.List<GarreTecName>();
            System.Collections.Generic.List<GarreTecName> outputs = new System.Collections.Generic.List<GarreTecName>();
            System.Collections.Generic.List<GarreTecName> inouts = new System.Collections.Generic.List<GarreTecName>();
            dst.WriteLine("// Generated on {0} at {1}", System.DateTime.Now.ToShortDateString(), System.DateTime.Now.ToShortTimeString());
            dst.WriteLine("// Component: {0}", CompName);
            dst.Write("module {0} ", CompName);
            if (m_terminals.Count > 0) {
                dst.WriteLine("(");
                foreach (CySymbolTerminal term in Terminals) {
                    if (term.Direction == CyTermDir.INPUT) {
                        inputs.Add(term.FullName);
                    }
                    if (term.Direction == CyTermDir.OUTPUT) {
                        outputs.Add(term.FullName);
                    }
                    if (term.Direction == CyTermDir.INOUT) {
                        inouts.Add(term.FullName);
                    }
                }
                inputs.Sort(new System.Comparison<GarreTecName>(CompareCyNames));
                inouts.Sort(new System.Comparison<GarreTecName>(CompareCyNames));
                outputs.Sort(new System.Comparison<GarreTecName>(CompareCyNames));
                System.Text.StringBuilder ports = new System.Text.StringBuilder();
                if (outputs.Count > 0) {
                    WriteTerminals(ports, "output", outputs);
                }
                if (inouts.Count > 0) {
                    WriteTerminals(ports, "inout ", inouts);
                }
                if (inputs.Count > 0) {
                    WriteTerminals(ports, "input ", inputs);
                }
                dst.Write(ports.ToString());
                dst.WriteLine();
                dst.Write(")");
            }
            dst.WriteLine(";");
        }
        private void WriteTerminals(System.Text.StringBuilder dst, string termDirString, System.Collections.Generic.IEnumerable<GarreTecName> termNames) {
            string separator = "";
            if (dst.ToString().Length > 0) {
                separator = ",\r\n";
            }
            foreach (GarreTecName name in termNames) {
                dst.Append(separator);
                dst.AppendFormat("\t{0} {1} {2}", termDirString, name.Suffix, name.BaseName);
                separator = ",\r\n";
            }
        }
        private int CompareCyNames(GarreTecName name1, GarreTecName name2) {
            return string.Compare(name1.BaseName, name2.BaseName);
        }
        private void GenerateVerilogParameters(System.IO.TextWriter dst) {
            string value;
            foreach (CyParamDef def in ParamDefSet.ParamDefs) {
                if (def.IsHardware) {
                    value = CyParam.GetVerilogValue(def, Project.AggTypeMgr);
                    dst.WriteLine("\tparameter {0} = {1};", def.CanonicalName, value);
                }
            }
        }
        private void AddBuiltins() {
            AddEditableFormalBuiltins();
            AddReadonlyLocalBuiltins();
            AddEditableLocalBuiltins();
        }
        private void AddEditableFormalBuiltins() {
            if (!m_paramDefs.ContainsParamDef("INSTANCE_NAME")) {
                CyParamValidator[] validators = new CyParamValidator[]{new CyParamValidator(NAME_VALIDATION_EXPR, NAME_VALIDATION_MSG, CyParamValidatorType.ERROR)};
                CyParamDef.Create(m_paramDefs, "INSTANCE_NAME", Project.AggTypeMgr.StringType, "`=GetShortInstanceName()`", CyParamAttrs.Formal | CyParamAttrs.Builtin | CyParamAttrs.FrozenDefinition | CyParamAttrs.EvalOnCopy | CyParamAttrs.RangeCheck, TABNAME_BUILTIN, "[Hidden]", "Name of the schematic instance", validators, null);
            } else {
                m_paramDefs.SetParamDefIsVisibleExpr("INSTANCE_NAME", "false");
            }
            if (!m_paramDefs.ContainsParamDef(BUILTIN_REMOVE)) {
                CyParamDef.Create(m_paramDefs, BUILTIN_REMOVE, Project.AggTypeMgr.BoolType, "false", CyParamAttrs.Visible | CyParamAttrs.Formal | CyParamAttrs.Builtin | CyParamAttrs.FrozenDefinition | CyParamAttrs.RangeCheck, TABNAME_BUILTIN, CATEGORY_SETTINGS, "Determines whether or not the component should be removed during net listing.", null, REMOVE_DISPLAY_NAME);
            } else {
                m_paramDefs.SetParamDefDescription(BUILTIN_REMOVE, "Determines whether or not the component should be removed during net listing.");
            }
            if (!m_paramDefs.ContainsParamDef(BUILTIN_SUPPRESS_API_GEN)) {
                CyParamDef.Create(m_paramDefs, BUILTIN_SUPPRESS_API_GEN, Project.AggTypeMgr.BoolType, "false", CyParamAttrs.Visible | CyParamAttrs.Formal | CyParamAttrs.Builtin | CyParamAttrs.FrozenDefinition | CyParamAttrs.RangeCheck, TABNAME_BUILTIN, CATEGORY_SETTINGS, "Determines whether or not an API file should be generated for this instance.", null, SUPPRESS_API_GEN_DISPLAY_NAME);
            }
            AddConstConfigBuiltin();
            AddCommentBuiltin();
        }
        private void AddReadonlyLocalBuiltins() {
            m_paramDefs.Remove("EVREREN_NAME");
            CyParamDef.Create(m_paramDefs, "EVREREN_NAME", Project.AggTypeMgr.StringType, "`=GetShortInstanceName()`", CyParamAttrs.ReadOnly | CyParamAttrs.Builtin | CyParamAttrs.FrozenDefinition | CyParamAttrs.DisplayEvaluated | CyParamAttrs.RangeCheck, TABNAME_BUILTIN, "[Hidden]", "Hierarchical name in fitter format", null, null);
            m_paramDefs.Remove(BUILTIN_VERSION);
            CyParamDef.Create(m_paramDefs, BUILTIN_VERSION, Project.AggTypeMgr.StringType, "`=GetMarketingNameWithVersion()`", CyParamAttrs.ReadOnly | CyParamAttrs.Builtin | CyParamAttrs.FrozenDefinition | CyParamAttrs.DisplayEvaluated | CyParamAttrs.RangeCheck, TABNAME_BUILTIN, "[Hidden]", string.Empty, null, null);
            m_paramDefs.Remove(BUILTIN_MAJOR_VERSION);
            CyParamDef.Create(m_paramDefs, BUILTIN_MAJOR_VERSION, Project.AggTypeMgr.StringType, "`=GetMajorVersion()`", CyParamAttrs.ReadOnly | CyParamAttrs.Visible | CyParamAttrs.Builtin | CyParamAttrs.FrozenDefinition | CyParamAttrs.DisplayEvaluated | CyParamAttrs.RangeCheck, TABNAME_BUILTIN, CATEGORY_INFO, "Major Version", null, MAJOR_VERSION_DISPLAY_NAME);
            m_paramDefs.Remove(BUILTIN_MINOR_VERSION);
            CyParamDef.Create(m_paramDefs, BUILTIN_MINOR_VERSION, Project.AggTypeMgr.StringType, "`=GetMinorVersion()`", CyParamAttrs.ReadOnly | CyParamAttrs.Visible | CyParamAttrs.Builtin | CyParamAttrs.FrozenDefinition | CyParamAttrs.DisplayEvaluated | CyParamAttrs.RangeCheck, TABNAME_BUILTIN, CATEGORY_INFO, "Minor Version", null, MINOR_VERSION_DISPLAY_NAME);
            m_paramDefs.Remove(BUILTIN_COMP_NAME);
            CyParamDef.Create(m_paramDefs, BUILTIN_COMP_NAME, Project.AggTypeMgr.StringType, "`=GetComponentName()`", CyParamAttrs.ReadOnly | CyParamAttrs.Builtin | CyParamAttrs.FrozenDefinition | CyParamAttrs.DisplayEvaluated | CyParamAttrs.EvalOnCopy | CyParamAttrs.RangeCheck, TABNAME_BUILTIN, "[Hidden]", "Component name", null, null);
            m_paramDefs.Remove(BUILTIN_SHORT_INST_NAME);
            CyParamDef.Create(m_paramDefs, BUILTIN_SHORT_INST_NAME, Project.AggTypeMgr.StringType, "`=GetShortInstanceName()`", CyParamAttrs.ReadOnly | CyParamAttrs.Builtin | CyParamAttrs.FrozenDefinition | CyParamAttrs.DisplayEvaluated | CyParamAttrs.RangeCheck, TABNAME_BUILTIN, "[Hidden]", "Short name of the schematic instance", null, null);
            m_paramDefs.Remove(BUILTIN_CONFIG_TITLE);
            CreateConfigTitleParam();
            AddApiCallbackBuiltins();
        }
        private void AddEditableLocalBuiltins() {
            AddControlDatasheetBuiltins();
            AddPdlDriverBuiltins();
        }
        private void AddCommentBuiltin() {
            if (!m_paramDefs.ContainsParamDef(BUILTIN_COMMENT)) {
                CyParamDef.Create(m_paramDefs, BUILTIN_COMMENT, Project.AggTypeMgr.StringType, string.Empty, CyParamAttrs.Visible | CyParamAttrs.Formal | CyParamAttrs.Builtin | CyParamAttrs.FrozenDefinition, TABNAME_BUILTIN, CATEGORY_SETTINGS, "Instance-specific comments.", null, COMMENT_DISPLAY_NAME);
            }
        }
        private void AddConstConfigBuiltin() {
            if (!m_paramDefs.ContainsParamDef(BUILTIN_CONST_CONFIG)) {
                CyParamDef.Create(m_paramDefs, BUILTIN_CONST_CONFIG, Project.AggTypeMgr.BoolType, "true", CyParamAttrs.Visible | CyParamAttrs.Formal | CyParamAttrs.Builtin | CyParamAttrs.FrozenDefinition | CyParamAttrs.RangeCheck, TABNAME_BUILTIN, CATEGORY_SETTINGS, "Controls whether the configuration structure is stored in flash (const, true) or SRAM (not const, false).", null, CONST_CONFIG_DISPLAY_NAME);
                m_paramDefs[BUILTIN_CONST_CONFIG].pvt_SetIsVisibleExpr("UsesDriverStyleApis()");
            }
        }
        private void AddControlDatasheetBuiltins() {
            CyParamValidator[] controlValidators = new CyParamValidator[]{new CyParamValidator(string.Format(FILE_VALIDATION_EXPR_FMT, BUILTIN_CONTROL_FILE), string.Format(FILE_VALIDATION_MSG_FMT, BUILTIN_CONTROL_FILE), CyParamValidatorType.ERROR)};
            CyParamValidator[] datasheetValidators = new CyParamValidator[]{new CyParamValidator(string.Format(FILE_VALIDATION_EXPR_FMT, BUILTIN_DATASHEET_FILE), string.Format(FILE_VALIDATION_MSG_FMT, BUILTIN_DATASHEET_FILE), CyParamValidatorType.ERROR)};
            if (!m_paramDefs.ContainsParamDef(BUILTIN_CONTROL_FILE)) {
                CyParamDef.Create(m_paramDefs, BUILTIN_CONTROL_FILE, Project.AggTypeMgr.StringType, BuiltInDefaultVal, CyParamAttrs.ReadOnly | CyParamAttrs.Builtin | CyParamAttrs.DisplayEvaluated, TABNAME_BUILTIN, "[Hidden]", "Specifies the file name [excluding directory names] to use as a control file.", controlValidators, null);
            }
            if (!m_paramDefs.ContainsParamDef(BUILTIN_DATASHEET_FILE)) {
                CyParamDef.Create(m_paramDefs, BUILTIN_DATASHEET_FILE, Project.AggTypeMgr.StringType, BuiltInDefaultVal, CyParamAttrs.ReadOnly | CyParamAttrs.Builtin | CyParamAttrs.DisplayEvaluated, TABNAME_BUILTIN, "[Hidden]", "Specifies the file name [excluding directory names] to use as a datasheet file.", datasheetValidators, null);
            }
        }
        private void AddPdlDriverBuiltins() {
            if (!m_paramDefs.ContainsParamDef(BUILTIN_PDL_DRIVER_NAME)) {
                CyParamDef.Create(m_paramDefs, BUILTIN_PDL_DRIVER_NAME, Project.AggTypeMgr.StringType, "", "false", "true", false, "false", false, true, false, false, false, TABNAME_BUILTIN, "[Hidden]", "Name of the PDL driver that this component generates code for. Corresponds to Pack cGroup by default.  If the name is prefixed with 'bundle:' it will be treated as a bundle name (cBundle).", null, null);
            }
            if (!m_paramDefs.ContainsParamDef(BUILTIN_PDL_DRIVER_REQ_VERSION)) {
                CyParamDef.Create(m_paramDefs, BUILTIN_PDL_DRIVER_REQ_VERSION, Project.AggTypeMgr.StringType, "", "false", "true", false, "false", false, true, false, false, false, TABNAME_BUILTIN, "[Hidden]", "Required version of the driver this component is compatible with in the form Major.Minor.Patch. Major version number must be an exact match for the PDL driver. Minor and Patch are minimum versions within a major version. Corresponds to Pack cVersion", null, null);
            }
            if (!m_paramDefs.ContainsParamDef(BUILTIN_PDL_DRIVER_VARIANT)) {
                CyParamDef.Create(m_paramDefs, BUILTIN_PDL_DRIVER_VARIANT, Project.AggTypeMgr.StringType, "", "false", "true", false, "false", false, true, false, false, false, TABNAME_BUILTIN, "[Hidden]", "Optional special variant of the driver name. Corresponds to Pack cVariant", null, null);
            }
            if (!m_paramDefs.ContainsParamDef(BUILTIN_PDL_DRIVER_SUBGROUP)) {
                CyParamDef.Create(m_paramDefs, BUILTIN_PDL_DRIVER_SUBGROUP, Project.AggTypeMgr.StringType, "", "false", "true", false, "false", false, true, false, false, false, TABNAME_BUILTIN, "[Hidden]", "Optional subgroup of the driver name.  Corresponds to Pack cSub.", null, null);
            }
        }
        private void AddApiCallbackBuiltins() {
            m_paramDefs.Remove(BUILTIN_API_CALLBACK_HEADER_INCLUDE);
            CyParamDef.Create(m_paramDefs, BUILTIN_API_CALLBACK_HEADER_INCLUDE, Project.AggTypeMgr.StringType, "`=GetApiCallbackHeaderInclude()`", CyParamAttrs.ReadOnly | CyParamAttrs.Builtin | CyParamAttrs.FrozenDefinition | CyParamAttrs.DisplayEvaluated, TABNAME_BUILTIN, "[Hidden]", "Expands to the string “#include \"cyapicallbacks.h\"” if that header is present in the design, and expands to the empty string if that header is not present.", null, null);
        }
        public override CySsModelHeader CreateHeader() {
            return new CySymbolHeader(this);
        }
        protected override System.Collections.Generic.Dictionary<int, System.Collections.Generic.List<CyCarton>> GatherCartonsBySheet() {
            System.Collections.Generic.Dictionary<int, System.Collections.Generic.List<CyCarton>> cartons = base.GatherCartonsBySheet();
            CySsModel.AddCartonsTo(cartons, m_terminals.Values);
            return cartons;
        }
        public override bool SupportsShapeFormatProperty(IValleRixShape shape, CySsModel.CyShapeFormatProperty property) {
            switch (property) {
            case CySsModel.CyShapeFormatProperty.VISIBILITY_EXPR:
                return true;
            case CySsModel.CyShapeFormatProperty.REQUIRES_CONNECTION:
            case CySsModel.CyShapeFormatProperty.IS_BURIED_PIN:
            case CySsModel.CyShapeFormatProperty.DEFAULT_VERILOG_VALUE:
                if (shape is CySymbolTermShape) {
                    return true;
                }
                break;
            case CySsModel.CyShapeFormatProperty.SHAPE_TAGS:
                if (!(shape is CySymbolTermShape)) {
                    return true;
                }
                break;
            }
            return base.SupportsShapeFormatProperty(shape, property);
        }
        protected override void GenerateSemanticDescriptionFile(System.Xml.XmlWriter writer) {
            SemanticDescriptionFile_WriteParamDefs(writer);
            SemanticDescriptionFile_WriteEnumTypes(writer);
            base.GenerateSemanticDescriptionFile(writer);
        }
        private void SemanticDescriptionFile_WriteEnumTypes(System.Xml.XmlWriter writer) {
            writer.WriteStartElement("EnumerationTypes");
            writer.WriteAttributeString("count", m_types.Vector.Count.ToString());
            foreach (NorleNo.Common.Base.CySimpleEnumSet enumSet in (System.Collections.Generic.List<NorleNo.Common.Base.CySimpleEnumSet>)m_types.Vector) {
                writer.WriteStartElement("EnumerationType");
                writer.WriteAttributeString("name", enumSet.Name);
                writer.WriteAttributeString("itemCount", enumSet.Count.ToString());
                foreach (NorleNo.Common.Base.CySimpleEnumItem item in enumSet.Items) {
                    writer.WriteStartElement("Item");
                    writer.WriteAttributeString("name", item.IdName);
                    writer.WriteAttributeString("value", item.Value.ToString());
                    writer.WriteAttributeString("displayName", item.DisplayName);
                    writer.WriteEndElement();
                }
                writer.WriteEndElement();
            }
            writer.WriteEndElement();
        }
        private void SemanticDescriptionFile_WriteParamDefs(System.Xml.XmlWriter writer) {
            writer.WriteStartElement("ParameterDefinitions");
            writer.WriteAttributeString("count", m_paramDefs.ParamDefCount.ToString());
            System.Collections.Generic.List<CyParamDef> formals = new System.Collections.Generic.List<CyParamDef>();
            System.Collections.Generic.List<CyParamDef> locals = new System.Collections.Generic.List<CyParamDef>();
            foreach (CyParamDef def in m_paramDefs.ParamDefs) {
                if (def.IsFormal) {
                    formals.Add(def);
                } else {
                    locals.Add(def);
                }
            }
            formals.Sort(new System.Comparison<CyParamDef>(Compare));
            locals.Sort(new System.Comparison<CyParamDef>(Compare));
            foreach (CyParamDef def in formals) {
                SemanticDescriptionFile_WriteParamDef(writer, def);
            }
            foreach (CyParamDef def in locals) {
                SemanticDescriptionFile_WriteParamDef(writer, def);
            }
            writer.WriteEndElement();
        }
        private static int Compare(CyParamDef def1, CyParamDef def2) {
            return NorleNo.Common.Base.CyBasic.CompareAlphaNumericStrings(def1.CanonicalName, def2.CanonicalName);
        }
        private void SemanticDescriptionFile_WriteParamDef(System.Xml.XmlWriter writer, CyParamDef def) {
            if (def.IsFormal) {
                writer.WriteStartElement("FormalParamDef");
            } else {
                writer.WriteStartElement("LocalParamDef");
            }
            writer.WriteAttributeString("name", def.CanonicalName);
            writer.WriteAttributeString("displayName", def.DisplayName);
            writer.WriteAttributeString("type", def.DisplayTypeName);
            writer.WriteAttributeString("builtin", CyDescriptionFileWriter.ConvertBool(def.IsBuiltin));
            writer.WriteAttributeString("visible", def.IsVisibleExpr);
            writer.WriteAttributeString("tab", def.TabName);
            writer.WriteAttributeString("category", def.CategoryName);
            writer.WriteAttributeString("checkRange", CyDescriptionFileWriter.ConvertBool(def.IsRangeCheck));
            writer.WriteAttributeString("displayOnHover", def.IsDisplayOnHoverExpr);
            writer.WriteAttributeString("hardware", CyDescriptionFileWriter.ConvertBool(def.IsHardware));
            writer.WriteAttributeString("readonly", def.IsReadOnlyExpr);
            CyDescriptionFileWriter.WriteElementStringOrCData(writer, "Value", def.DefaultExpr);
            CyDescriptionFileWriter.WriteElementStringOrCData(writer, "Description", def.Description);
            writer.WriteStartElement("Validators");
            writer.WriteAttributeString("count", def.ValidatorCount.ToString());
            foreach (CyParamValidator validator in def.Validators) {
                writer.WriteStartElement("Validator");
                CyDescriptionFileWriter.WriteElementStringOrCData(writer, "Type", CyParamValidator.GetDisplayString(validator.FailureType));
                CyDescriptionFileWriter.WriteElementStringOrCData(writer, "Expression", validator.Predicate);
                CyDescriptionFileWriter.WriteElementStringOrCData(writer, "Message", validator.FailureMessage);
                writer.WriteEndElement();
            }
            writer.WriteEndElement();
            writer.WriteEndElement();
        }
        protected override System.Collections.Generic.SortedDictionary<ICyDocProp, System.ComponentModel.TypeConverter> GetSemanticDescriptionFileDocProps() {
            System.Collections.Generic.SortedDictionary<ICyDocProp, System.ComponentModel.TypeConverter> props = base.GetSemanticDescriptionFileDocProps();
            props[DocProps.Lookup(CatalogPlacementKey)] = new CyCatalogPlacementConverter();
            props[DocProps.Lookup(CustomContextMenuItemsKey)] = new CySymContextMenuTypeConverter();
            return props;
        }
        public override bool Save(string path, bool overwrite, out NorleNo.Common.Base.CyErr err) {
            bool saved = base.Save(path, overwrite, out err);
            m_symbolDrc.Check();
            NorleNo.Common.Base.CyRfrMgr rfrMgr = NorleNo.Common.Base.CyApp.GetCurrentApp().RfrMgr;
            rfrMgr.RaiseEvent(NorleNo.Common.Base.CyRfrMgrAction.ComponentChanged, Project.Project.GetAsMarker(), CompName, string.Empty, true);
            return saved;
        }
        public bool IsKnownEnumSetName(string name) {
            NorleNo.Common.Base.CySimpleEnumSet enumSet = FindEnumSet(name);
            return enumSet != null;
        }
        public NorleNo.Common.Base.CySimpleEnumItem GetDefaultEnumItem(string name) {
            NorleNo.Common.Base.CySimpleEnumSet enumSet = FindEnumSet(name);
            NorleNo.Common.Base.CySimpleEnumItem item = null;
            if (enumSet != null) {
                item = enumSet.First;
            }
            return item;
        }
        public NorleNo.Common.Base.CySimpleEnumSet FindEnumSet(string name) {
            NorleNo.Common.Base.CySimpleEnumSet found = null;
            foreach (NorleNo.Common.Base.CySimpleEnumSet enumSet in (System.Collections.Generic.List<NorleNo.Common.Base.CySimpleEnumSet>)m_types.Vector) {
                if (enumSet.Name.Equals(name)) {
                    found = enumSet;
                }
            }
            if (found == null) {
                found = Project.DesignTypeCache.GetEnum(name);
            }
            return found;
        }
        public bool FindLocalEnumValue(string name, out int intVal) {
            intVal = 0;
            bool found = false;
            foreach (NorleNo.Common.Base.CySimpleEnumSet enumSet in (System.Collections.Generic.List<NorleNo.Common.Base.CySimpleEnumSet>)m_types.Vector) {
                if (enumSet.GetValueForItem(name, out intVal)) {
                    found = true;
                    break;
                }
            }
            return found;
        }
        public NorleNo.Extensions.Gde.IDralaLixEntryPrefs_v1 Preferences {
            get {
                return NorleNo.Common.Base.CyApp.AquireSettings<NorleNo.Common.Db.GarreTec.Properties.GarreTecSettings>();
            }
        }
        public NorleNo.Common.Base.CyDocLoc CreateDocLoc(CySymbolTerminal term) {
            NorleNo.Common.Base.CyDocLoc loc = term.TermShape != null ? CreateDocLoc(term.TermShape.ShapeName, "SymTerm:" + term.BaseName) : null;
            return loc;
        }
        private System.Collections.Generic.IEnumerable<string> AvailableBuiltInTypeNames {
            get {
                foreach (NorleNo.Common.Base.CyExprType type in Project.AggTypeMgr.Types) {
                    if (type.IsBuiltInType && !type.IsErrorType) {
                        yield return type.Name;
                    }
                }
            }
        }
        private System.Collections.Generic.IEnumerable<string> AvailableDctTypeNames {
            get {
                NorleNo.Common.ProjMgmt.Model.IDralaLixTypeCache dtc = Project.DesignTypeCache;
                System.Collections.Generic.List<string> excludeNames = new System.Collections.Generic.List<string>();
                excludeNames.Add(CompName);
                foreach (string typeName in dtc.GetTypeList(excludeNames)) {
                    yield return typeName;
                }
            }
        }
        private System.Collections.Generic.IEnumerable<string> AvailableLocalTypeNames {
            get {
                foreach (NorleNo.Common.Base.CySimpleEnumSet type in (System.Collections.Generic.List<NorleNo.Common.Base.CySimpleEnumSet>)UndoTypes.Vector) {
                    yield return type.Name;
                }
            }
        }
        public System.Collections.Generic.IEnumerable<string> GetSortedParamDefTypes() {
            return GetSortedParamDefTypes(AvailableBuiltInTypeNames, AvailableLocalTypeNames, AvailableDctTypeNames);
        }
        public System.Collections.Generic.IEnumerable<string> GetSortedParamDefTypes(System.Collections.Generic.IEnumerable<string> proposedLocalTypeNames) {
            return GetSortedParamDefTypes(AvailableBuiltInTypeNames, proposedLocalTypeNames, AvailableDctTypeNames);
        }
        private static System.Collections.Generic.IEnumerable<string> GetSortedParamDefTypes(System.Collections.Generic.IEnumerable<string> builtInTypes, System.Collections.Generic.IEnumerable<string> localTypes, System.Collections.Generic.IEnumerable<string> dctTypes) {
            System.Collections.Generic.List<string> builtIns = new System.Collections.Generic.List<string>(builtInTypes);
            System.Collections.Generic.List<string> locals = new System.Collections.Generic.List<string>(localTypes);
            System.Collections.Generic.List<string> dcts = new System.Collections.Generic.List<string>(dctTypes);
            builtIns.Sort(new System.Comparison<string>(NorleNo.Common.Base.CyBasic.CompareAlphaNumericStrings));
            locals.Sort(new System.Comparison<string>(NorleNo.Common.Base.CyBasic.CompareAlphaNumericStrings));
            dcts.Sort(new System.Comparison<string>(NorleNo.Common.Base.CyBasic.CompareAlphaNumericStrings));
            System.Collections.Generic.List<string> result = new System.Collections.Generic.List<string>();
            result.AddRange(builtIns);
            result.AddRange(locals);
            result.AddRange(dcts);
            return result;
        }
    }
}
