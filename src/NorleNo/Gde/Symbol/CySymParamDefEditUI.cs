/*
 * Runs a modal dialog that edits a symbol's parameter definitions and local enum types. It works
 * on copies passed to the constructor, which the caller reads back through ParamDefSet and
 * EnumTypes. PopulateUI rebuilds the left side from the definition set: one tab page and table per
 * tab name, with category header rows holding one row per definition. Cell edits, property-grid
 * edits and toolbar actions write into the copy, then either rebuild everything or re-run
 * ValidateParamDefs. Every handler returns early while m_suspendEvents is held, and CyState
 * carries the selection and current cell across each rebuild by name.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;
using System.IO;
using ActiproSoftware.UIStudio.TabStrip;
using NorleNo.Common.Db.GarreTec;
using NorleNo.Common.Base;
using NorleNo.Common.Base.Controls;
using NorleNo.Common.Base.Containers;
using NorleNo.Common.Base.Expressions;
using NorleNo.Common.ProjMgmt.Model;
using NorleNo.Common.Db;
using NorleNo.Common.ProjMgmt;
using NorleNo.Framework;
using NorleNo.Gde.Common;


namespace NorleNo.Gde.Symbol
{
    /// <summary>
    /// Implements ICyTempTypesProvider through GetTempTypes; the dialog passes itself to each
    /// CyParamDefUILocalChain and CyParamDefUIFormalChain it creates.
    /// </summary>
    public class CySymParamDefEditUI : CyBigDialog, ICyTempTypesProvider
    {
        /// <summary>
        /// Category headings under which CreatePropBag groups the descriptors in the property grid.
        /// </summary>
        const string PROPCATEGORY_DISPLAY = "Display Information";
        const string PROPCATEGORY_NETLISTING = "Netlisting";
        const string PROPCATEGORY_VALIDATION = "Validation";
        const string PROPCATEGORY_EVALUATION = "Evaluation";
        /// <summary>
        /// Each PROPNAME value is used both as a descriptor's name in CreatePropBag and as a case
        /// label in m_propertyGrid_PropertyValueChanged, so changing one string changes the grid
        /// entry and the handler's match together.
        /// </summary>
        const string PROPNAME_DISPLAY_NAME = "Display Name";
        const string PROPNAME_DISPLAY_ON_HOVER = "Display On Hover";
        const string PROPNAME_READONLY = "Read Only";
        const string PROPNAME_VISIBLE = "Visible";
        const string PROPNAME_HARDWARE = "Hardware";
        const string PROPNAME_RANGE_CHECK = "Check Range";
        const string PROPNAME_TAB = "Tab";
        const string PROPNAME_CATEGORY = "Category";
        const string PROPNAME_VALIDATORS = "Validators";
        const string PROPNAME_DESCRIPTION = "Description";
        const string PROPNAME_SORT_INDEX = "Sort Index";
        const string PROPNAME_SCOPE = "Scope";
        const string PROPNAME_EVAL_ON_COPY = "Capture On Drop";

        /// <summary>
        /// Column positions shared by CreateTable, which adds the columns in this order, and
        /// CreateRow, which builds the cells in the same order; index-based lookups such as
        /// Cells[COLUMNIDX_VAL] rely on both agreeing.
        /// </summary>
        const int COLUMNIDX_NAME = 0;
        const int COLUMNIDX_TYPE = 1;
        const int COLUMNIDX_VAL = 2;
        const int COLUMNIDX_EXPR_BUTTON = 3;

        /// <summary>
        /// Indices into each table's image list, matching the order in which CreateTable adds the
        /// formal image and then the local image.
        /// </summary>
        const int FORMAL_IMAGE_IDX = 0;
        const int LOCAL_IMAGE_IDX = 1;

        /// <summary>
        /// Clipboard format name: CopyParamsClicked stores serialized definitions under it, and
        /// UpdatePasteParamDefEnabled and PasteParamsClicked test for it.
        /// </summary>
        const string m_paramsClipboardFormat = "ParamsFormat";

        /// <summary>
        /// Kept in fields because their Enabled state is recalculated on selection and clipboard
        /// changes; the add button is always enabled and is not stored.
        /// </summary>
        ToolStripItem m_copyItem;
        ToolStripItem m_pasteItem;
        ToolStripItem m_deleteItem;

        /// <summary>
        /// While a Suspend() scope from this object is open, IsSuspended is true and every grid,
        /// tab, table and button handler here returns at once. PopulateUI holds it so that events
        /// raised by its own clearing and rebuilding are ignored.
        /// </summary>
        CySuspendDisableMethod m_suspendEvents;

        readonly CySymExprEvalBindContext m_bindContext;
        readonly ICyParamDefUiSupporter m_supporter;
        /// <summary>
        /// The working definition set. Every edit in the dialog is applied to it, and ParamDefSet
        /// returns this same object.
        /// </summary>
        CyParamDefSet m_paramDefSetCopy;
        /// <summary>
        /// Local enum types being edited; m_typesButton_Click replaces its Vector when the type
        /// editor closes with OK.
        /// </summary>
        CyUndoVector<CySimpleEnumSet> m_enumTypesCopy;

        /// <summary>
        /// Built in code rather than by the designer. It holds one page per tab name, and each
        /// page's Tag is the table shown on it.
        /// </summary>
        TabStrip m_tabStrip;

        WellaTo m_fwk;

        public CySymParamDefEditUI(WellaTo fwk, CySymExprEvalBindContext bindContext, ICyParamDefUiSupporter supporter, CyParamDefSet paramDefSetCopy, CyUndoVector<CySimpleEnumSet> enumTypesCopy) :
            base("GDE/Creating_Symbol_Parameters.htm")
        {
            InitializeComponent();
            m_fwk = fwk;
            m_bindContext = bindContext;
            m_supporter = supporter;
            m_paramDefSetCopy = paramDefSetCopy;
            m_enumTypesCopy = enumTypesCopy;

            // Created before PopulateUI because the rebuild opens a suspension scope on it.
            m_suspendEvents = new CySuspendDisableMethod();

            // Image-only toolbar buttons; the delete, copy and paste items are kept so their
            // Enabled state can be updated later.
            ToolStripItem btn = m_toolStrip.Items.Add("Add Parameter Definition", ValleRixResource.Add, AddParamDefClicked);
            btn.DisplayStyle = ToolStripItemDisplayStyle.Image;
            m_deleteItem = m_toolStrip.Items.Add(ValleRixResource.DeleteParamDefsText, ValleRixResource.DeleteImage, DeleteParamsClicked);
            m_deleteItem.DisplayStyle = ToolStripItemDisplayStyle.Image;
            m_toolStrip.Items.Add(new ToolStripSeparator());
            m_copyItem = m_toolStrip.Items.Add(ValleRixResource.CopyParamDefsText, ValleRixResource.CopyImage, CopyParamsClicked);
            m_copyItem.DisplayStyle = ToolStripItemDisplayStyle.Image;
            m_pasteItem = m_toolStrip.Items.Add(ValleRixResource.PasteParamDefsText, ValleRixResource.PasteImage, PasteParamsClicked);
            m_pasteItem.DisplayStyle = ToolStripItemDisplayStyle.Image;

            m_propertyGrid.ToolbarVisible = false;
            m_propertyGrid.Font = SystemFonts.MessageBoxFont;
            m_propertyGrid.ChangeDescriptionHeight(125);

            // The tab strip fills the left panel of the splitter; the designer places the property
            // grid in the right panel.
            m_tabStrip = new TabStrip();
            m_tabStrip.Dock = DockStyle.Fill;
            m_tabStrip.TabAlignment = TabStripTabAlignment.Top;
            m_tabStrip.TabOverflowStyle = TabStripTabOverflowStyle.AutoPagePicker;
            m_splitContainer.Panel1.Controls.Add(m_tabStrip);

            // The first rebuild runs before the grid, tab strip and clipboard handlers are
            // attached. CyState.Restore calls OnSelectedParamDefChanged directly, so the grid
            // still shows the initial selection.
            PopulateUI();

            this.m_typesButton.Click += m_typesButton_Click;

            m_propertyGrid.PropertyValueChanged += m_propertyGrid_PropertyValueChanged;

            m_tabStrip.SelectionChanged += m_tabStrip_SelectionChanged;

            // The handler is removed in PerformDispose, so the framework object stops holding a
            // reference to this dialog through it.
            m_fwk.ClipboardContentsChanged += m_fwk_ClipboardContentsChanged;

            // Sets the initial enabled state of the copy, paste and delete buttons; paste depends
            // only on what the clipboard currently holds.
            UpdateCopyParamDefEnabled();
            UpdatePasteParamDefEnabled();
            UpdateDeleteParamDefEnabled();
        }

        /// <summary>
        /// Called from Dispose(true). Detaches the handlers attached in the constructor, then
        /// removes the controls and tears down the tables through ClearUI.
        /// </summary>
        void PerformDispose()
        {
            this.m_typesButton.Click -= m_typesButton_Click;

            m_propertyGrid.PropertyValueChanged -= m_propertyGrid_PropertyValueChanged;
            m_tabStrip.SelectionChanged -= m_tabStrip_SelectionChanged;

            m_fwk.ClipboardContentsChanged -= m_fwk_ClipboardContentsChanged;

            // Taken off the dialog first: a Cancel click (no validation) leaves the dialog a
            // postponed validation chain, and Mono then throws when a nested page is removed.
            Controls.Clear();
            // ClearUI unhooks every table's events and cancels any open cell edit before the pages
            // are discarded.
            ClearUI();
        }

        /// <summary>
        /// Returns the same set object given to the constructor, now carrying every edit made in
        /// the dialog.
        /// </summary>
        public CyParamDefSet ParamDefSet
        {
            get
            {
                return m_paramDefSetCopy;
            }
        }

        /// <summary>
        /// Returns the constructor's undo vector; after an OK from the type editor, its Vector
        /// holds the edited enum list.
        /// </summary>
        public CyUndoVector<CySimpleEnumSet> EnumTypes
        {
            get
            {
                return m_enumTypesCopy;
            }
        }

        #region ICyTempTypesProvider
        /// <summary>
        /// Lazy iterator yielding the local enum types first, then the project's cached design
        /// types. Because EnumTypes.Vector is read at enumeration time, a caller enumerating after
        /// a Types edit sees the new list.
        /// </summary>
        public IEnumerable<CySimpleEnumSet> GetTempTypes()
        {
            // Add in here the temp typedef containing types for the Parameter
            foreach (CySimpleEnumSet type in EnumTypes.Vector)
            {
                yield return type;
            }

            // Add in all the other Built-In Types
            IDralaLixTypeCache dtc = m_supporter.Project.DesignTypeCache;
            // Cached types whose SymbolName matches the component's name, as compared by
            // StringEqual, are skipped; the local list above is yielded in their place.
            foreach (CySimpleEnumSet type in dtc.GetTypes())
            {
                if (type.SymbolName.StringEqual(m_supporter.CompName) == false)
                {
                    yield return type;
                }
            }
        }
        #endregion

        #region Table Event Handlers
        /// <summary>
        /// Applies a property-grid edit to every selected definition. The grid shows a
        /// CyMetaPropBag that merges one bag per selected def, so one edit reaches each name in
        /// BagInsensitiveNames. Sort index, display name, tab and category affect layout and
        /// trigger a full PopulateUI; every other property only re-runs validation.
        /// </summary>
        void m_propertyGrid_PropertyValueChanged(object s, PropertyValueChangedEventArgs e)
        {
            if (m_suspendEvents.IsSuspended)
            {
                return;
            }

            // SelectedObject is only ever assigned a CyMetaPropBag (or null) in
            // OnSelectedParamDefChanged, and a value change requires a bound object, so the cast
            // finds the meta bag.
            CyMetaPropBag bag = m_propertyGrid.SelectedObject as CyMetaPropBag;
            bool changedTabOrCat = false;

            // The new value is read back from the meta descriptor, found by the changed item's
            // label, and the same value is then applied to each selected def.
            CyMetaPropDescriptor metaPd = bag.GetMetaDesciptor(e.ChangedItem.Label);
            object newValue = metaPd.GetValue(null);

            foreach (string name in bag.BagInsensitiveNames)
            {
                CyParamDef def = m_paramDefSetCopy[name];

                // The casts must match the descriptor types from CreatePropBag: ushort? for sort
                // index, bool for hardware, capture-on-drop and range check, and string for
                // expressions and text. Scope is read-only and has no case. Validators bypass the
                // set: the edited collection's items are copied into a new vector and stored
                // directly on the def.
                switch (metaPd.Name)
                {
                    case PROPNAME_SORT_INDEX:
                        m_paramDefSetCopy.SetSortIndex(def.CanonicalName, (ushort?)newValue);
                        changedTabOrCat = true;
                        break;
                    case PROPNAME_DISPLAY_ON_HOVER:
                        m_paramDefSetCopy.SetParamDefDisplayOnHoverExpr(def.CanonicalName, (string)newValue);
                        break;
                    case PROPNAME_DISPLAY_NAME:
                        m_paramDefSetCopy.SetParamDefDisplayName(def.CanonicalName, (string)newValue);
                        changedTabOrCat = true;
                        break;
                    case PROPNAME_READONLY:
                        m_paramDefSetCopy.SetParamDefIsReadOnlyExpr(def.CanonicalName, (string)newValue);
                        break;
                    case PROPNAME_HARDWARE:
                        m_paramDefSetCopy.SetParamDefIsHardware(def.CanonicalName, (bool)newValue);
                        break;
                    case PROPNAME_EVAL_ON_COPY:
                        m_paramDefSetCopy.SetParamDefIsEvalOnCopy(def.CanonicalName, (bool)newValue);
                        break;
                    case PROPNAME_VISIBLE:
                        m_paramDefSetCopy.SetParamDefIsVisibleExpr(def.CanonicalName, (string)newValue);
                        break;
                    case PROPNAME_RANGE_CHECK:
                        m_paramDefSetCopy.SetParamDefIsRangeCheck(def.CanonicalName, (bool)newValue);
                        break;
                    case PROPNAME_TAB:
                        m_paramDefSetCopy.SetParamDefTabName(def.CanonicalName, (string)newValue);
                        changedTabOrCat = true;
                        break;
                    case PROPNAME_CATEGORY:
                        m_paramDefSetCopy.SetParamDefCategoryName(def.CanonicalName, (string)newValue);
                        changedTabOrCat = true;
                        break;
                    case PROPNAME_DESCRIPTION:
                        m_paramDefSetCopy.SetParamDefDescription(def.CanonicalName, (string)newValue);
                        break;
                    case PROPNAME_VALIDATORS:
                        CyParamValidatorCollection col = (CyParamValidatorCollection)newValue;
                        def.pvt_SetValidators(new CyVector<CyParamValidator>(col.Validators));
                        break;
                }
            }

            // A sort-index, name, tab or category change can move rows, tabs or categories, so the
            // tables are rebuilt. PopulateUI validates as part of the rebuild.
            if (changedTabOrCat)
            {
                PopulateUI();
            }
            else
            {
                ValidateParamDefs(true);
            }
        }

        /// <summary>
        /// Builds one property bag for a def, named by its canonical name. Each descriptor gets a
        /// type, a name, a default, a description, a category, and optionally an editor, a
        /// converter, a validation callback and a list of offered values, followed by the def's
        /// current value. Property edits are written back in m_propertyGrid_PropertyValueChanged.
        /// </summary>
        CyPropBag CreatePropBag(CyParamDef paramDef)
        {
            // Offered as drop-down values for the expression-valued boolean properties (hover,
            // read-only, visible); whatever is entered is checked by ValidateExprAsLocalParam.
            List<string> expressionBoolStrings = new List<string>() { CyExprTypeBool.GetBoolStr(true), CyExprTypeBool.GetBoolStr(false) };
            List<string> defaultTabNames = new List<string>() { "Basic", "Advanced" };

            CyPropBag pb = new CyPropBag(paramDef.CanonicalName, paramDef.CanonicalName);

            CyPropDescriptor pd;

            // Scope
            pd = new CyPropDescriptor(typeof(string), PROPNAME_SCOPE, null, ValleRixResource.PropDesc_Scope, PROPCATEGORY_DISPLAY, null, null, null, false, null, CySerializationMode.Write, PROPNAME_SCOPE);
            // Scope is derived from IsFormal and shown only as text; it has no case in the change
            // handler.
            pd.SetValue(null, paramDef.IsFormal ? "Formal" : "Local");
            pd.SetReadOnly(true); // can never change, because clearing and losing locals would be bad
            pb.AddProp(pd);

            // if builtin, don't make sort index editable
            if (paramDef.IsBuiltin == false)
            {
                // Edits are checked through IsLegalSortIndexUpdate before they reach the change
                // handler.
                pd = new CyPropDescriptor(typeof(ushort?), PROPNAME_SORT_INDEX, null, ValleRixResource.PropDesc_SortIndex, PROPCATEGORY_DISPLAY, null, null, IsLegalSortIndexUpdate, false, null, CySerializationMode.Write, PROPNAME_SORT_INDEX);
                pd.SetValue(null, m_paramDefSetCopy.GetSortIndex(paramDef.CanonicalName));
                pb.AddProp(pd);
            }

            // Display Name
            pd = new CyPropDescriptor(typeof(string), PROPNAME_DISPLAY_NAME, string.Empty, ValleRixResource.PropDesc_DisplayName, PROPCATEGORY_DISPLAY, null, null, null, false, null, CySerializationMode.Write, PROPNAME_DISPLAY_NAME);
            pd.SetValue(null, paramDef.DisplayName);
            pb.AddProp(pd);

            // Display on Hover
            pd = new CyPropDescriptor(typeof(string), PROPNAME_DISPLAY_ON_HOVER, CyExprTypeBool.GetBoolStr(false), ValleRixResource.PropDesc_DisplayOnHover, PROPCATEGORY_DISPLAY, null, null, ValidateExprAsLocalParam, false, expressionBoolStrings, CySerializationMode.Write, PROPNAME_DISPLAY_ON_HOVER);
            pd.SetValue(null, paramDef.IsDisplayOnHoverExpr);
            pb.AddProp(pd);

            // Is Read Only
            pd = new CyPropDescriptor(typeof(string), PROPNAME_READONLY, CyExprTypeBool.GetBoolStr(false), ValleRixResource.PropDesc_Readonly, PROPCATEGORY_DISPLAY, null, null, ValidateExprAsLocalParam, false, expressionBoolStrings, CySerializationMode.Write, PROPNAME_READONLY);
            pd.SetValue(null, paramDef.IsReadOnlyExpr);
            // Editable only for formal defs. Local defs are created read-only (see
            // dialog_FormClosing and PasteParamsClicked), and that expression is locked here.
            pd.SetReadOnly(!paramDef.IsFormal);
            pb.AddProp(pd);

            // Hardware
            pd = new CyPropDescriptor(typeof(bool), PROPNAME_HARDWARE, false, ValleRixResource.PropDesc_IsHardware, PROPCATEGORY_NETLISTING, null, null, null, false, null, CySerializationMode.Write, PROPNAME_HARDWARE);
            // The bool properties are loaded through their string form, which is "True" or "False"
            // from bool.ToString().
            pd.SetValueFromString(paramDef.IsHardware.ToString(), true);
            pb.AddProp(pd);

            // Evaluate On Copy
            pd = new CyPropDescriptor(typeof(bool), PROPNAME_EVAL_ON_COPY, false, ValleRixResource.PropDesc_EvalOnCopy, PROPCATEGORY_EVALUATION, null, null, null, false, null, CySerializationMode.Write, PROPNAME_EVAL_ON_COPY);
            pd.SetValueFromString(paramDef.IsEvalOnCopy.ToString(), true);
            pb.AddProp(pd);

            // Is Visible
            pd = new CyPropDescriptor(typeof(string), PROPNAME_VISIBLE, CyParamDef.GetDefaultIsVisibleExpr(paramDef.IsFormal), ValleRixResource.PropDesc_Visible, PROPCATEGORY_DISPLAY, null, null, ValidateExprAsLocalParam, false, expressionBoolStrings, CySerializationMode.Write, PROPNAME_VISIBLE);
            pd.SetValue(null, paramDef.IsVisibleExpr);
            // Built-in defs keep their visibility expression.
            pd.SetReadOnly(paramDef.IsBuiltin);
            pb.AddProp(pd);

            // Check Range
            pd = new CyPropDescriptor(typeof(bool), PROPNAME_RANGE_CHECK, true, ValleRixResource.PropDesc_RangeCheck, PROPCATEGORY_VALIDATION, null, null, null, false, null, CySerializationMode.Write, PROPNAME_RANGE_CHECK);
            pd.SetValueFromString(paramDef.IsRangeCheck.ToString(), true);
            pb.AddProp(pd);

            // TabName
            pd = new CyPropDescriptor(typeof(string), PROPNAME_TAB, "Basic", ValleRixResource.PropDesc_Tab, PROPCATEGORY_DISPLAY, null, null, null, false, defaultTabNames, CySerializationMode.Write, PROPNAME_TAB);
            // "Basic" and "Advanced" are offered as choices, but the current tab name is loaded
            // whatever it is. A change here triggers a rebuild, which regroups the def under its
            // new tab page.
            pd.SetValueFromString(paramDef.TabName, true);
            pb.AddProp(pd);

            // Category Name
            pd = new CyPropDescriptor(typeof(string), PROPNAME_CATEGORY, "Misc", ValleRixResource.PropDesc_Category, PROPCATEGORY_DISPLAY, null, null, null, false, null, CySerializationMode.Write, PROPNAME_CATEGORY);
            pd.SetValueFromString(paramDef.CategoryName, true);
            pb.AddProp(pd);

            // Description
            CySymParamTextEdit textEdit = new CySymParamTextEdit(paramDef.IsFrozenDefinition);
            // The description editor receives the frozen flag, and so does the validator editor
            // below.
            pd = new CyPropDescriptor(typeof(string), PROPNAME_DESCRIPTION, string.Empty, ValleRixResource.PropDesc_Description, PROPCATEGORY_DISPLAY, textEdit, null, null, false, null, CySerializationMode.Write, PROPNAME_DESCRIPTION);
            pd.SetValueFromString(paramDef.Description, true);
            pb.AddProp(pd);

            // Validators
            ICyExprContext context = new CyParamDefUILocalChain(m_paramDefSetCopy, this);

            // The validator editor evaluates in a local-chain context over the working set. The
            // grid value is a clone of the def's validators, so edits in the editor reach the def
            // only through pvt_SetValidators in the change handler.
            CySymParamVldEdit validatorEdit = new CySymParamVldEdit(m_supporter.Project.AggTypeMgr, context, paramDef.IsFrozenDefinition);
            pd = new CyPropDescriptor(typeof(CyParamValidatorCollection), PROPNAME_VALIDATORS, null, ValleRixResource.PropDesc_Validators, PROPCATEGORY_VALIDATION, validatorEdit, new CySymParamVldEditProxyTypeConverter(), null, false, null, CySerializationMode.Write, PROPNAME_VALIDATORS);
            pd.SetValue(null, CyParamValidatorCollection.CreateClone(paramDef.Validators));
            pb.AddProp(pd);

            // Runs after every descriptor has been added, so a frozen def's bag is fully
            // read-only, overriding the per-property flags set above.
            if (paramDef.IsFrozenDefinition)
            {
                // Can't edit since we're in a frozen sym
                foreach (CyPropDescriptor desc in pb.Properties)
                {
                    desc.SetReadOnly(true);
                }
            }

            return pb;
        }

        /// <summary>
        /// Grid validation callback for the sort index. With several defs selected, any value is
        /// refused because each def would receive the same index; with one def the set decides and
        /// supplies the message; with none the edit fails.
        /// </summary>
        bool IsLegalSortIndexUpdate(PropertyDescriptor pd, object value, out string msg)
        {
            List<CyParamDef> defs = new List<CyParamDef>(GetSelectedParamDefs());

            // Only allow for single defs
            if (defs.Count > 1)
            {
                msg = "Cannot enter duplicate values.";
                return false;
            }
            else if (defs.Count == 1)
            {
                CyErr err = m_paramDefSetCopy.IsLegalSortIndexUpdate(defs[0].CanonicalName, (ushort?)value);
                msg = err.Message;
                return err.IsOk;
            }

            msg = "Cannot find parameter definition.";
            return false;
        }

        /// <summary>
        /// Grid validation callback for the hover, read-only and visible expressions. The value's
        /// text is evaluated as a bool in a local-chain context, for formal and local defs alike.
        /// An error-typed result rejects the edit with the evaluator's message; any other result is
        /// accepted with an empty message.
        /// </summary>
        bool ValidateExprAsLocalParam(PropertyDescriptor pd, object value, out string msg)
        {
            ICyExprContext localContext = new CyParamDefUILocalChain(m_paramDefSetCopy, this);
            ICyExprEval expr = CyExprEval.Create(this.m_supporter.Project.AggTypeMgr);
            CyExprItem exprItem = expr.Evaluate(m_supporter.Project.AggTypeMgr.BoolType, value.ToString(), localContext);
            if (exprItem.ValueType.IsErrorType)
            {
                msg = exprItem.GetValueAsError().Message;
                return false;
            }

            msg = string.Empty;
            return true;
        }

        /// <summary>
        /// Switching tabs changes which table's selection counts, so the grid and buttons are
        /// refreshed.
        /// </summary>
        void m_tabStrip_SelectionChanged(object sender, TabStripPageEventArgs e)
        {
            if (m_suspendEvents.IsSuspended)
            {
                return;
            }

            OnSelectedParamDefChanged();
        }

        /// <summary>
        /// Attached to each table's selection in HookupTableEvents; row selection drives what the
        /// property grid shows.
        /// </summary>
        void Selection_SelectionChanged(object sender, CyTableViewMultiSelectionEventArgs<CyTableViewRow> e)
        {
            if (m_suspendEvents.IsSuspended)
            {
                return;
            }

            OnSelectedParamDefChanged();
        }
        #endregion

        #region Helper Methods
        TabStripPage GetSelectedTab()
        {
            TabStripPage page = m_tabStrip.SelectedPage;
            return page;
        }

        /// <summary>
        /// Null when no page is selected, for example while the tab strip has no pages.
        /// </summary>
        CyTableView<CyTableViewMultiRowSelector> GetSelectedTable()
        {
            return (m_tabStrip.SelectedPage != null) ? GetTable(m_tabStrip.SelectedPage) : null;
        }

        /// <summary>
        /// Lazily yields the defs behind the selected rows of the current tab's table. Category
        /// header rows have no def in their Tag and are skipped, so a selection of only category
        /// rows yields nothing.
        /// </summary>
        IEnumerable<CyParamDef> GetSelectedParamDefs()
        {
            CyTableView<CyTableViewMultiRowSelector> table = GetSelectedTable();
            if (table != null)
            {
                foreach (CyTableViewRow row in table.Selection.SelectedItems)
                {
                    CyParamDef def = GetParamDef(row);
                    if (def != null)
                    {
                        yield return def;
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds one bag per selected def from the current working set on each call, so the grid
        /// never shows stale values. With nothing selected, the meta bag is built from an empty
        /// list. SelectedObject is cleared before the new bag is assigned.
        /// </summary>
        void OnSelectedParamDefChanged()
        {
            List<CyPropBag> bags = new List<CyPropBag>();

            foreach (CyParamDef def in GetSelectedParamDefs())
            {
                CyPropBag pb = CreatePropBag(def);
                bags.Add(pb);
            }

            CyMetaPropBag mb = new CyMetaPropBag(bags);
            m_propertyGrid.SelectedObject = null;
            m_propertyGrid.SelectedObject = mb;

            UpdateCopyParamDefEnabled();
            UpdateDeleteParamDefEnabled();

            UpdateDisplayedValue();
        }

        /// <summary>
        /// Shows the evaluated default of the single selected def as "$name = value", with its
        /// error lines joined by newlines instead when the param is in error. For example, a def
        /// named Width whose default evaluates to 8 shows "$Width = 8". With zero or several defs
        /// selected, the box is cleared.
        /// </summary>
        void UpdateDisplayedValue()
        {
            List<CyParamDef> defs = new List<CyParamDef>(GetSelectedParamDefs());

            string str = string.Empty;
            if (defs.Count == 1)
            {
                CyParamDef def = defs[0];
                CyParam param = m_paramDefSetCopy.DefaultValueParams[def.CanonicalName];

                string result = param.IsInErrorState ? string.Join(Environment.NewLine, param.Errors) : param.ValueAsString;

                str = string.Format("${0} = {1}", def.CanonicalName, result);
            }

            m_valueTextBox.Text = str;
        }

        /// <summary>
        /// Unhooks each table before its page is removed, so the discarded tables can no longer
        /// call the handlers. Cancelling the edit and clearing the current cell drops any open
        /// editor first.
        /// </summary>
        void ClearUI()
        {
            foreach (TabStripPage page in m_tabStrip.Pages)
            {
                CyTableView<CyTableViewMultiRowSelector> tableView = GetTable(page);
                UnhookTableEvents(tableView);
                tableView.CancelEdit();
                tableView.CurrentCell = null;
            }

            m_tabStrip.Pages.Clear();
        }

        /// <summary>
        /// Full rebuild under event suspension. The order matters: the state is saved while the old
        /// rows still exist, then the tables are cleared and rebuilt in display order, validation
        /// writes row errors onto the new rows, the state is restored by name, and bounds updates
        /// resume last.
        /// </summary>
        void PopulateUI()
        {
            using (m_suspendEvents.Suspend())
            {
                CyState state = CyState.Save(this);

                // Clear out the UI
                ClearUI();
                foreach (CyTableView<CyTableViewMultiRowSelector> tableView in AllTables)
                {
                    tableView.SuspendBoundsUpdates();
                }

                // Type names for every row's combo box, including the local enum names.
                IEnumerable<string> types = m_supporter.GetSortedParamDefTypes(LocalEnumTypeNames);

                // Defs are added in this order. A tab page is created when the first def using its
                // name appears, and within a table a category row is created when its first def
                // appears, so tab and category order follow this list.
                IList<string> params1 = m_paramDefSetCopy.CalculateDisplayOrder();

                Dictionary<string, TabStripPage> tabNameToPage = new Dictionary<string, TabStripPage>();
                foreach (string name in params1)
                {
                    CyParamDef def = m_paramDefSetCopy[name];

                    TabStripPage page;
                    // For example, for A on Basic, B on Advanced and C on Basic: A creates the
                    // Basic page, B creates the Advanced page, and C reuses the Basic page from
                    // the dictionary.
                    if (!tabNameToPage.TryGetValue(def.TabName, out page))
                    {
                        CyTableView<CyTableViewMultiRowSelector> newTableView = CreateTable();
                        newTableView.SuspendBoundsUpdates();
                        // The tab name serves as the page's key and text. GetRow, CyState and
                        // dialog_FormClosing look pages up with Pages[def.TabName].
                        page = new TabStripPage(def.TabName, def.TabName, -1);
                        page.Controls.Add(newTableView);
                        // The page's Tag is the only link from a page to its table; GetTable casts
                        // it back.
                        page.Tag = newTableView;
                        tabNameToPage.Add(def.TabName, page);
                        m_tabStrip.Pages.Add(page);
                    }

                    CyTableView<CyTableViewMultiRowSelector> tableView = page.Tag as CyTableView<CyTableViewMultiRowSelector>;

                    // Find the category row to insert this def under
                    CyTableViewRow categoryRow = GetOrCreateCategoryRow(tableView, def.CategoryName);

                    // Create a row for the def
                    CyTableViewRow row = CreateRow(def, types);
                    (categoryRow.Rows).Add(row);
                }

                // Passes false because the tables are already suspended here and are resumed just
                // below.
                ValidateParamDefs(false);

                // Restore looks rows up by canonical name, because every row and table was
                // replaced above.
                state.Restore(this);

                // Wait to update boundaries until all clearing is complete
                foreach (CyTableView<CyTableViewMultiRowSelector> tableView in AllTables)
                {
                    tableView.ResumeBoundsUpdates();
                }
            }
        }

        /// <summary>
        /// Creates a table whose columns are in the COLUMNIDX order. Its events are hooked here and
        /// unhooked in ClearUI.
        /// </summary>
        private CyTableView<CyTableViewMultiRowSelector> CreateTable()
        {
            CyTableView<CyTableViewMultiRowSelector> table = new CyTableView<CyTableViewMultiRowSelector>();
            table.SuspendBoundsUpdates();
            table.Font = SystemFonts.MessageBoxFont;
            table.CurrentCellRequired = false;
            table.ShowRootLine = false;
            table.ShowLines = false;
            table.Indent = 0;
            table.Dock = DockStyle.Fill;
            // Read-only cells, such as frozen or built-in names, are drawn with grey text on the
            // control color.
            table.DefaultCellStyle.ShowDisabledOnReadonly = true;
            table.DefaultCellStyle.DisabledForeColor = SystemColors.GrayText;
            table.DefaultCellStyle.DisabledBackColor = SystemColors.Control;
            table.DefaultCellStyle.Padding = new Padding(3, 0, 3, 0);
            // Set default wrap for cells to true (it is false by default)
            table.DefaultCellStyle.LineWrap = true;
            table.DefaultColumnHeadersStyle.Alignment = StringAlignment.Near;
            table.DefaultColumnHeadersStyle.Padding = new Padding(3, 0, 3, 0);
            table.RowSizeMode = CyTableViewSizeMode.AutoFit;
            // Row deletion is enabled, but tv_UserDeletingRows cancels any deletion that includes
            // a category row or a built-in def.
            table.AllowUserToDeleteRows = true;

            // Row Headers are shifted for main rows
            table.RowHeadersVisible = true;
            // The row header shows the formal or local image chosen in CreateRow.
            table.RowHeadersWidth = 30;

            // Add Formal and Local images for use in row headers
            table.Images.AddImage(ValleRixResource.FormalImage);
            // This image follows the formal image, so it sits at LOCAL_IMAGE_IDX.
            table.Images.AddImage(ValleRixResource.LocalImage);

            // COLUMN_NAME_IDX = 0
            CyTableViewColumn nameColumn = new CyTableViewColumn();
            nameColumn.HeaderCell.Text = "Name";
            nameColumn.HeaderCell.ToolTipText = "The name of the Parameter";
            nameColumn.SizeMode = CyTableViewSizeMode.AutoFit;
            nameColumn.Resizable = true;
            nameColumn.SortAutomatically = false;
            nameColumn.DefaultCellStyle = new CyTableViewStyle();
            nameColumn.DefaultCellStyle.LineWrap = false;
            table.Columns.Add(nameColumn);

            // COLUMN_TYPE_IDX = 1
            CyTableViewColumn typeColumn = new CyTableViewColumn();
            typeColumn.HeaderCell.Text = "Type";
            typeColumn.HeaderCell.ToolTipText = "The type of the Parameter";
            typeColumn.SizeMode = CyTableViewSizeMode.Fixed;
            typeColumn.Width = 100;
            typeColumn.Resizable = true;
            typeColumn.SortAutomatically = false;
            typeColumn.DefaultCellStyle = new CyTableViewStyle();
            typeColumn.DefaultCellStyle.LineWrap = false;
            table.Columns.Add(typeColumn);

            // COLUMN_VAL_IDX = 2
            CyTableViewColumn valueColumn = new CyTableViewColumn();
            valueColumn.HeaderCell.Text = "Value";
            valueColumn.HeaderCell.ToolTipText = "The value of the Parameter";
            valueColumn.SizeMode = CyTableViewSizeMode.Fill;
            valueColumn.Resizable = true;
            valueColumn.SortAutomatically = false;
            valueColumn.MinWidth = 50;
            table.Columns.Add(valueColumn);

            // COLUMN_EXPR_BUTTON_IDX = 3
            CyTableViewColumn exprButtonColumn = new CyTableViewColumn();
            exprButtonColumn.HeaderCell.Text = "";
            exprButtonColumn.HeaderCell.ToolTipText = "Enter the value as an expression.";
            exprButtonColumn.SizeMode = CyTableViewSizeMode.Fixed;
            exprButtonColumn.Resizable = false;
            exprButtonColumn.SortAutomatically = false;
            table.Columns.Add(exprButtonColumn);

            this.HookupTableEvents(table);

            table.ResumeBoundsUpdates();

            return table;
        }

        /// <summary>
        /// Each handler attached here must also be removed in UnhookTableEvents, or discarded
        /// tables would keep calling into the dialog.
        /// </summary>
        private void HookupTableEvents(CyTableView<CyTableViewMultiRowSelector> tv)
        {
            tv.MouseDoubleClickedTable += tv_MouseDoubleClickedTable;
            tv.UserDeletingRows += tv_UserDeletingRows;
            tv.UserDeletedRows += tv_UserDeletedRows;
            tv.Selection.SelectionChanged += Selection_SelectionChanged;
            tv.CellValidating += tv_CellValidating;
            tv.CellValueChanged += tv_CellValueChanged;
        }

        private void UnhookTableEvents(CyTableView<CyTableViewMultiRowSelector> tv)
        {
            tv.MouseDoubleClickedTable -= tv_MouseDoubleClickedTable;
            tv.UserDeletingRows -= tv_UserDeletingRows;
            tv.UserDeletedRows -= tv_UserDeletedRows;
            tv.Selection.SelectionChanged -= Selection_SelectionChanged;
            tv.CellValidating -= tv_CellValidating;
            tv.CellValueChanged -= tv_CellValueChanged;
        }

        /// <summary>
        /// Builds a def's row with cells in column order. Name and type are locked for frozen or
        /// built-in defs; value and expression button are locked only for frozen defs. The def is
        /// stored in the row's Tag, which GetParamDef, GetRow and the delete handlers depend on.
        /// </summary>
        private CyTableViewRow CreateRow(CyParamDef def, IEnumerable<string> types)
        {
            // Name Cell
            CyTableViewTextCell nameCell = new CyTableViewTextCell(false, def.CanonicalName);
            nameCell.Readonly = def.IsFrozenDefinition || def.IsBuiltin;
            nameCell.CellStyle = new CyTableViewStyle();

            // Type Cell
            CyTableViewComboBoxCell<string> typeCell = new CyTableViewComboBoxCell<string>(false);
            typeCell.Readonly = def.IsFrozenDefinition || def.IsBuiltin;
            typeCell.Items.AddRange(types);
            typeCell.DisplayStyle = CyTableViewComboBoxDisplayStyle.ComboBox;
            typeCell.DropDownWidth = 400;
            // The combo shows DisplayTypeName; a change is resolved back through GetTypeInfo in
            // tv_CellValueChanged.
            typeCell.Value = def.DisplayTypeName;
            typeCell.CellStyle = new CyTableViewStyle();

            // Value Cell
            CyTableViewTextCell valueCell = new CyTableViewTextCell(false, def.DefaultExpr);
            valueCell.Readonly = def.IsFrozenDefinition;

            // Expression Button
            CyTableViewButtonCell exprCell = new CyTableViewButtonCell(false);
            exprCell.Readonly = def.IsFrozenDefinition;
            exprCell.Text = "f(x)";
            exprCell.CellStyle = new CyTableViewStyle();
            exprCell.CellStyle.Font = new Font(SystemFonts.MessageBoxFont, FontStyle.Italic);
            exprCell.CellStyle.Alignment = StringAlignment.Center;
            // Clicks on the f(x) cell open EnterExpression for this row's def.
            exprCell.ClickedHandler = EnterExpression;
            exprCell.ToolTipText = "Enter the value as an expression.";

            // Create Row
            CyTableViewRow row = new CyTableViewRow(nameCell, typeCell, valueCell, exprCell);
            row.MinHeight = CyTableViewRow.DefaultHeight;
            // The index matches the image order added in CreateTable.
            row.ImageIndex = def.IsFormal ? FORMAL_IMAGE_IDX : LOCAL_IMAGE_IDX;
            row.Tag = def;

            return row;
        }

        /// <summary>
        /// Returns the category header row whose name cell equals categoryName, using
        /// case-sensitive == on top-level rows and skipping the placeholder. If none matches, a new
        /// read-only header row is appended; for example, "Misc" and "misc" produce two separate
        /// headers. Header rows have one cell and no Tag.
        /// </summary>
        private CyTableViewRow GetOrCreateCategoryRow(CyTableView<CyTableViewMultiRowSelector> tv, string categoryName)
        {
            // Check to see if category exists
            foreach (CyTableViewRow existing in tv.Rows)
            {
                if (existing.IsPlaceholder == false)
                {
                    if (existing.Cells[COLUMNIDX_NAME].Value.ToString() == categoryName)
                    {
                        return existing;
                    }
                }
            }

            CyTableViewTextCell textCell = new CyTableViewTextCell(true, categoryName);
            textCell.CellStyle = new CyTableViewStyle();
            textCell.CellStyle.ShowDisabledOnReadonly = false;
            textCell.CellStyle.BackColor = CyBasic.GaldeniaColorSecondaryMediumLigthBlue;
            textCell.CellStyle.ForeColor = Color.Black;

            // Create a new category row
            CyTableViewRow row = new CyTableViewRow(textCell);
            row.MinHeight = CyTableViewRow.DefaultHeight;
            row.Readonly = true;
            tv.Rows.Add(row);
            
            return row;
        }

        /// <summary>
        /// Returns null for category header rows, whose Tag is unset.
        /// </summary>
        CyParamDef GetParamDef(CyTableViewRow row)
        {
            return (row.Tag as CyParamDef);
        }

        CyTableView<CyTableViewMultiRowSelector> GetTable(TabStripPage page)
        {
            return (CyTableView<CyTableViewMultiRowSelector>)page.Tag;
        }

        /// <summary>
        /// Finds a def's row on the page named by def.TabName, scanning every row in that table and
        /// comparing Tag by reference. It returns null when no row matches. The page for the def's
        /// current tab must exist, which is why tab changes rebuild the UI before anything calls
        /// this.
        /// </summary>
        CyTableViewRow GetRow(CyParamDef def)
        {
            TabStripPage page = m_tabStrip.Pages[def.TabName];
            CyTableView<CyTableViewMultiRowSelector> tableView = GetTable(page);
            foreach (CyTableViewRow row in tableView.GetAllRows())
            {
                if (row.Tag == def)
                {
                    return row;
                }
            }

            return null;
        }

        /// <summary>
        /// Maps a validator severity to a cell error type. Error and any unlisted value map to
        /// Error.
        /// </summary>
        static CyTableViewCell.CyErrType Convert(CyParamValidatorType type)
        {
            switch (type)
            {
                case CyParamValidatorType.Error:
                default:
                    return CyTableViewCell.CyErrType.Error;
                case CyParamValidatorType.Warning:
                    return CyTableViewCell.CyErrType.Warning;
                case CyParamValidatorType.Info:
                    return CyTableViewCell.CyErrType.Info;
            }
        }

        /// <summary>
        /// Lazily yields each page's table in tab order; after ClearUI it yields nothing.
        /// </summary>
        IEnumerable<CyTableView<CyTableViewMultiRowSelector>> AllTables
        {
            get
            {
                foreach (TabStripPage page in m_tabStrip.Pages)
                {
                    yield return GetTable(page);
                }
            }
        }

        #region Table Event Handlers
        /// <summary>
        /// Renames are applied to the working set here, while the edit is still being validated, so
        /// a rejected name cancels the edit. The handler reports the set's message and leaves the
        /// def's name unchanged. On success, CellValueChanged then rebuilds the UI.
        /// </summary>
        void tv_CellValidating(object sender, CyTableViewCellValidatingEventArgs e)
        {
            if (m_suspendEvents.IsSuspended)
            {
                return;
            }

            if (e.Info.Cell.ColumnIndex == COLUMNIDX_NAME)
            {
                string newName = (string)e.FormattedValue;
                CyParamDef def = GetParamDef(e.Info.Cell.OwningRow);
                if (def != null)
                {
                    string oldName = def.CanonicalName;
                    CyErr err = m_paramDefSetCopy.SetParamDefUserGivenName(oldName, newName);

                    if (err.IsNotOk)
                    {
                        gde.InvalidParameterName(CyApp.CurrentMsgMgr, err.Message);
                        e.Cancel = true;
                    }
                }
            }
        }

        /// <summary>
        /// Name changes were already applied in tv_CellValidating and only need a rebuild. Type and
        /// value changes update the set and then revalidate in place. Other columns, including the
        /// expression button, are ignored.
        /// </summary>
        void tv_CellValueChanged(object sender, CyTableViewCellEventArgs e)
        {
            if (m_suspendEvents.IsSuspended)
            {
                return;
            }

            CyParamDef def = GetParamDef(e.Cell.OwningRow);
            System.Tuple<string, CyExprType> typeInfo;

            switch (e.Cell.ColumnIndex)
            {
                case COLUMNIDX_NAME:
                    PopulateUI();
                    break;
                case COLUMNIDX_TYPE:
                    {
                        // Works from the combo's display text. For example, a local enum name that
                        // the type manager does not know is stored as SimpleTypeName, and the
                        // def's expression type becomes int.
                        string displayName = (string)e.Cell.Value;

                        typeInfo = GetTypeInfo(displayName);
                        def.SimpleTypeName = typeInfo.Item1;
                        m_paramDefSetCopy.SetParamDefTypeName(def.CanonicalName, m_supporter.Project.AggTypeMgr, typeInfo.Item2.Name);
                        ValidateParamDefs(true);
                        break;
                    }
                case COLUMNIDX_VAL:
                    m_paramDefSetCopy.SetParamDefDefaultExpr(def.CanonicalName, (string)e.Cell.Value);
                    ValidateParamDefs(true);
                    break;
            }
        }

        /// <summary>
        /// Resolves a displayed type name. If the type manager knows it, the result is an empty
        /// simple name and that type. Otherwise the name is treated as a simple (enum) type backed
        /// by IntType. For example, an unknown "Colors" gives ("Colors", IntType).
        /// </summary>
        System.Tuple<string, CyExprType> GetTypeInfo(string typeName)
        {
            string simpleTypeName;
            CyExprType exprType = m_supporter.Project.AggTypeMgr.GetExprType(typeName);
            bool isSimple = (exprType == null);
            if (isSimple)
            {
                exprType = m_supporter.Project.AggTypeMgr.IntType;
            }

            simpleTypeName = isSimple ? typeName : string.Empty;

            return new Tuple<string, CyExprType>(simpleTypeName, exprType);
        }

        /// <summary>
        /// A double-click in the area before the row headers deletes the selected rows, going
        /// through the same deletion events as the toolbar Delete button.
        /// </summary>
        void tv_MouseDoubleClickedTable(object sender, CyTableViewMouseEventArgs e)
        {
            if (m_suspendEvents.IsSuspended)
            {
                return;
            }

            CyTableView<CyTableViewMultiRowSelector> tableView = sender as CyTableView<CyTableViewMultiRowSelector>;
            if (e.Info.Type == CyTableViewBase.CyHitTestType.LessThanRowHeaders)
            {
                tableView.DeleteSelectedRows(true);
            }
        }

        /// <summary>
        /// Cancels the whole deletion, with a message, if any row is a category header or a
        /// built-in def. Otherwise it asks for confirmation, and anything but OK also cancels.
        /// </summary>
        void tv_UserDeletingRows(object sender, CyTableViewCancelableRowsEventArgs e)
        {
            if (m_suspendEvents.IsSuspended)
            {
                return;
            }

            bool shouldCancel = false;
            foreach (CyTableViewRow row in e.Rows)
            {
                CyParamDef def = GetParamDef(row);
                if (def == null || def.IsBuiltin)
                {
                    shouldCancel = true;
                    break;
                }
            }

            if (shouldCancel)
            {
                gde.CannotDeleteBuiltinParamOrCatRow(CyApp.CurrentMsgMgr);
                e.Cancel = true;
                return;
            }

            // It must be ok to delete this def... confirm with user
            if (gde.ConfirmDeleteRow(CyApp.CurrentMsgMgr, "Deleting parameter(s)") != CyStsMsgDisp.CyDialogResult.OK)
            {
                // User Cancelled
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Removes each deleted row's def from the working set by canonical name, and rebuilds only
        /// if at least one def was removed.
        /// </summary>
        private void tv_UserDeletedRows(object sender, CyTableViewRowsEventArgs e)
        {
            if (m_suspendEvents.IsSuspended)
            {
                return;
            }

            bool removed = false;
            foreach (CyTableViewRow row in e.Rows)
            {
                CyParamDef def = GetParamDef(row);
                if (def != null)
                {
                    m_paramDefSetCopy.Remove(def.CanonicalName);
                    removed = true;
                }
            }

            if (removed)
            {
                PopulateUI();
            }
        }

        #endregion

        /// <summary>
        /// Opens the expression dialog for the clicked row's def. Local defs get options from the
        /// local chain and formal defs from the formal chain, filtered to the def's expression
        /// type. The default expression is written, and the UI rebuilt, only when OK returns
        /// different text.
        /// </summary>
        private void EnterExpression(CyTableViewButtonCell clickedCell)
        {
            CyParamDef param = GetParamDef(clickedCell.OwningRow);
            ICyExprOptionsProvider paramDefExprOptionsProvider;
            if (!param.IsFormal)
            {
                paramDefExprOptionsProvider = new CyParamDefUILocalChain(m_paramDefSetCopy, this);
                    // chain so local can see global
            }
            else
            {
                paramDefExprOptionsProvider = new CyParamDefUIFormalChain(m_paramDefSetCopy, this);
            }
            Dictionary<string, CyExprOption> options = paramDefExprOptionsProvider.GetExprOptions(m_bindContext.AggTypeMgr, param.ExprType);

            using (CyParamEditExpressionEntryDialog dialog = new CyParamEditExpressionEntryDialog())
            {
                dialog.Text = string.Format("Enter expression of type '{0}'", param.DisplayTypeName);
                dialog.Expression = param.DefaultExpr;
                dialog.SetExprOptions(options);
                if (dialog.ShowDialog(this) == DialogResult.OK)
                {
                    // An unchanged expression skips the write and the rebuild.
                    if (param.DefaultExpr != dialog.Expression)
                    {
                        m_paramDefSetCopy.SetParamDefDefaultExpr(param.CanonicalName, dialog.Expression);
                        PopulateUI();
                    }
                }
            }
        }
        #endregion

        #region Actions for TopLevel Toolstrip
        /// <summary>
        /// Paste availability depends only on the clipboard, so only the paste button is refreshed.
        /// </summary>
        void m_fwk_ClipboardContentsChanged(object sender, EventArgs e)
        {
            UpdatePasteParamDefEnabled();
        }

        /// <summary>
        /// Copy is enabled when at least one def row is selected; selected category rows alone do
        /// not count.
        /// </summary>
        void UpdateCopyParamDefEnabled()
        {
            List<CyParamDef> defs = new List<CyParamDef>(GetSelectedParamDefs());

            bool enable = (defs.Count > 0);
            m_copyItem.Enabled = enable;
        }

        /// <summary>
        /// Delete is enabled when at least one def row is selected and none is built-in. A
        /// selection that mixes def rows and category rows still enables it, but
        /// tv_UserDeletingRows then refuses the deletion.
        /// </summary>
        void UpdateDeleteParamDefEnabled()
        {
            List<CyParamDef> defs = new List<CyParamDef>(GetSelectedParamDefs());

            bool builtInFound = false;
            foreach (CyParamDef def in defs)
            {
                if (def.IsBuiltin)
                {
                    builtInFound = true;
                    break;
                }
            }

            bool enable = (defs.Count > 0 && !builtInFound);
            m_deleteItem.Enabled = enable;
        }

        void UpdatePasteParamDefEnabled()
        {
            bool contains = CyClipboard.ContainsData(m_paramsClipboardFormat);
            m_pasteItem.Enabled = contains;
        }

        /// <summary>
        /// Prepares the new-definition dialog with a generated name, the sorted type list, int as
        /// the type, formal scope, category "Misc", and the existing tab names minus "Built-in"
        /// sorted alphanumerically. The def is created in dialog_FormClosing, so a failed creation
        /// can keep the dialog open.
        /// </summary>
        void AddParamDefClicked(object sender, EventArgs e)
        {
            using (CyNewParamDefDialog d = new CyNewParamDefDialog())
            {
                d.Text = "Create Parameter Definition";
                d.ParamName = m_paramDefSetCopy.GenerateDefaultParamName();
                d.ExprTypes = m_supporter.GetSortedParamDefTypes(LocalEnumTypeNames);
                d.ExprType = m_supporter.Project.AggTypeMgr.IntType.Name;
                d.IsFormal = true;

                HashSet<string> tabList = new HashSet<string>();
                foreach (CyParamDef def in m_paramDefSetCopy.ParamDefs)
                {
                    tabList.Add(def.TabName);
                }
                tabList.Remove("Built-in");

                List<string> sorted = new List<string>(tabList);
                sorted.Sort(CyBasic.CompareAlphaNumericStrings);
                d.SetTabNameOptions(sorted.ToArray());
                // Defaults to the selected tab, or to "Basic" when no page is selected or the
                // selected page is "Built-in".
                d.TabName = (m_tabStrip.SelectedPage != null &&
                             m_tabStrip.SelectedPage.Text != "Built-in") ? m_tabStrip.SelectedPage.Text : "Basic";
                d.Category = "Misc";

                d.FormClosing += dialog_FormClosing;
                // We don't need to check the dialog result because this will dispose of
                // the dialog as well. We get no other event to handle a cancel or ok operation.
                d.ShowDialog(this);
            }
        }

        /// <summary>
        /// Creates the def when the new-definition dialog closes with OK; any other result closes
        /// it without change. If creation fails, the message is shown and the close is cancelled so
        /// the user can correct the input. After success, the handler is detached, the UI rebuilt,
        /// and the new def's value cell made current.
        /// </summary>
        void dialog_FormClosing(object sender, FormClosingEventArgs e)
        {
            CyNewParamDefDialog d = (CyNewParamDefDialog)sender;

            if (d.DialogResult != DialogResult.OK)
            {
                return;      // it was cancelled
            }

            bool isFormal = d.IsFormal;
            string exprType = d.ExprType;
            Tuple<string, CyExprType> typeInfo = GetTypeInfo(exprType);
            string simpleTypeName = typeInfo.Item1;
            CyExprType parsedExprType = typeInfo.Item2;

            // The type is resolved as in GetTypeInfo, and the initial default is the type's
            // default value. Formal defs get the standard formal visibility expression and local
            // defs the local one.
            CyErr err = CyParamDef.Create(m_paramDefSetCopy,
                        d.ParamName, 
                        parsedExprType,
                        parsedExprType.GetDefaultValue(),
                        CyExprTypeBool.GetBoolStr(false),
                        isFormal ? CyExprTypeBool.GetBoolStr(false) : CyExprTypeBool.GetBoolStr(true), // Locals must always be readonly
                        false,
                        CyParamDef.GetDefaultIsVisibleExpr(isFormal),
                        isFormal, false, false, false, true, d.TabName, d.Category, string.Empty, null, string.Empty);

            if (err.IsNotOk)
            {
                gde.InvalidParameterName(CyApp.CurrentMsgMgr, err.Message);
                e.Cancel = true;
                return;
            }

            CyParamDef def = m_paramDefSetCopy[d.ParamName];
            // Create receives only the parsed type, so an enum name resolved as simple is recorded
            // afterwards; its expression type stays int.
            def.SimpleTypeName = simpleTypeName;

            // UnRegister Handler
            d.FormClosing -= dialog_FormClosing;

            PopulateUI();

            // Select new Param
            m_tabStrip.SelectedPage = m_tabStrip.Pages[def.TabName];
            CyTableViewRow newRow = GetRow(def);
            newRow.OwningTable.CurrentCell = newRow.Cells[COLUMNIDX_VAL];
        }

        /// <summary>
        /// Serializes the selected defs into a memory stream with CyArchiver and places it on the
        /// clipboard under the custom format. With nothing selected, an empty vector is copied.
        /// </summary>
        void CopyParamsClicked(object sender, EventArgs e)
        {
            CyVector<CyParamDef> defsToCopy = new CyVector<CyParamDef>(GetSelectedParamDefs());

            MemoryStream ms = new MemoryStream();
            {
                // The position is reset after serializing so the stream is handed over from its
                // start; PasteParamsClicked also resets it before reading.
                ms.Position = 0;
                CyArchiver.CreateAndSerialize(ms, defsToCopy);
                ms.Position = 0;
                Clipboard.SetData(m_paramsClipboardFormat, ms);
            }
        }

        void DeleteParamsClicked(object sender, EventArgs e)
        {
            GetSelectedTable().DeleteSelectedRows(true);
        }

        /// <summary>
        /// Recreates each copied def in the working set. Names are cleaned and made unique, types
        /// are re-resolved in this project, local defs are forced read-only, and every def is
        /// placed on the currently selected tab. The UI is rebuilt once after all defs are added.
        /// </summary>
        void PasteParamsClicked(object sender, EventArgs e)
        {
            if (CyClipboard.ContainsData(m_paramsClipboardFormat) == false)
            {
                return;
            }
            
            // The clipboard check above means the format is present.
            using (MemoryStream ms = (MemoryStream)Clipboard.GetData(m_paramsClipboardFormat))
            {
                ms.Position = 0;
                object obj = CyArchiver.CreateAndDeserialize(ms);

                CyVector<CyParamDef> defs = obj as CyVector<CyParamDef>;
                foreach (CyParamDef paramDef in defs)
                {
                    // we're cloning from a different project
                    paramDef.PostDeserializeFixup(m_supporter.Project.AggTypeMgr);

                    // A leading "CY_" is removed first. While the name is taken, candidates
                    // strippedName_1, strippedName_2 and so on are tried, where strippedName is
                    // StripCounterSuffix's result, until one is free.
                    int counter = 1;
                    string newName = StripOffIllegalPrefix(paramDef.CanonicalName);
                    string strippedName = CyBasic.StripCounterSuffix(newName);
                    while (m_paramDefSetCopy.ContainsParamDef(newName))
                    {
                        newName = string.Format("{0}_{1}", strippedName, counter);
                        counter++;
                    }

                    // Matches creation in dialog_FormClosing: a formal def keeps its read-only
                    // expression, and a local def is always read-only.
                    string isReadOnly = paramDef.IsFormal ? paramDef.IsReadOnlyExpr : CyExprTypeBool.GetBoolStr(true);
                
                    // Re-resolved from the display name here, so a name unknown to this project's
                    // type manager becomes a simple type backed by int.
                    Tuple<string, CyExprType> typeInfo = GetTypeInfo(paramDef.DisplayTypeName);
                    string simpleTypeName = typeInfo.Item1;
                    CyExprType parsedExprType = typeInfo.Item2;

                    // The tab comes from GetSelectedTab, so a page must be selected; the copied
                    // def's own tab name is not used.
                    CyParamDef.Create(m_paramDefSetCopy,
                        newName, 
                        parsedExprType,
                        paramDef.DefaultExpr,
                        paramDef.IsDisplayOnHoverExpr,
                        isReadOnly,
                        paramDef.IsHardware,
                        paramDef.IsVisibleExpr,
                        paramDef.IsFormal,
                        false,
                        false,
                        paramDef.IsEvalOnCopy,
                        paramDef.IsRangeCheck,
                        GetSelectedTab().Text,
                        paramDef.CategoryName,
                        paramDef.Description,
                        paramDef.Validators,
                        paramDef.DisplayName);

                    // Recorded after Create, as in dialog_FormClosing, since Create only takes the
                    // parsed type.
                    m_paramDefSetCopy[newName].SimpleTypeName = simpleTypeName;
                }
            }

            PopulateUI();
        }

        /// <summary>
        /// Removes a leading "CY_", compared case-insensitively, so "cy_Width" becomes "Width"; any
        /// other name is returned unchanged.
        /// </summary>
        static string StripOffIllegalPrefix(string baseName)
        {
            // Check for old formal and symbol parameter prefix
            if (baseName.StartsWith("CY_", StringComparison.OrdinalIgnoreCase))
            {
                return baseName.Remove(0, 3);
            }

            return baseName;
        }
        #endregion

        #region Actions for Bottom Toolstrip
        /// <summary>
        /// Lazily yields the names of the local enum types, read from the current Vector at each
        /// enumeration.
        /// </summary>
        IEnumerable<string> LocalEnumTypeNames
        {
            get
            {
                foreach (CySimpleEnumSet type in this.EnumTypes.Vector)
                {
                    yield return type.Name;
                }
            }
        }

        /// <summary>
        /// Opens the enum type editor on a copy of the local types. Only on OK is the Vector
        /// replaced and the UI rebuilt, so the type combos and the missing-type check see the new
        /// names. Cancel leaves both untouched.
        /// </summary>
        void m_typesButton_Click(object sender, EventArgs e)
        {
            if (m_suspendEvents.IsSuspended)
            {
                return;
            }

            using (CyExprTypeEditUi editUi = new CyExprTypeEditUi(CySimpleEnumSet.MakeCopy(m_enumTypesCopy.Vector), 
                                                                            new CyCompName(m_supporter.CompName),
                                                                            "understanding_norleno/framework/Enumeration_Type_Editor.htm"))
            {
                if (editUi.ShowDialog() == DialogResult.OK)
                {
                    m_enumTypesCopy.Vector = new CyVector<CySimpleEnumSet>(editUi.Types);
                    PopulateUI();
                }
            }
        }
        #endregion

        #region Validation
        /// <summary>
        /// Marks every def row with its errors and reports whether any error was found. Pass true
        /// when calling outside PopulateUI, so the tables are suspended here; PopulateUI passes
        /// false because it already suspends them. Warnings and infos are shown but do not count as
        /// errors.
        /// </summary>
        bool ValidateParamDefs(bool suspendBoundsUpdates)
        {
            bool sawError = false;

            if (suspendBoundsUpdates)
            {
                foreach (CyTableView<CyTableViewMultiRowSelector> tableView in AllTables)
                {
                    tableView.SuspendBoundsUpdates();
                }
            }

            // Flag any types without definitions
            ISet<string> allTypes = new HashSet<string>(m_supporter.GetSortedParamDefTypes(LocalEnumTypeNames));
            // First pass: each def's row is reset, so stale text from an earlier run is cleared.
            // Rows whose type name (the simple name if set, else TypeName) is not in the current
            // list get "Missing type: name". Every def must have a row, which holds after any
            // PopulateUI.
            foreach (CyParamDef def in m_paramDefSetCopy.ParamDefs)
            {
                string name = def.HasSimpleTypeName() ? def.SimpleTypeName : def.TypeName;

                CyErr err = allTypes.Contains(name) ? CyErr.Ok : new CyErr("Missing type: " + name);
                CyTableViewRow row = GetRow(def);
                // Set to Error for every row here; the evaluation pass below may change it when it
                // writes its own message.
                row.ErrorType = CyTableViewCell.CyErrType.Error;
                row.ErrorText = err.IsNotOk ? err.Message : string.Empty;
                sawError |= err.IsNotOk;
            }

            // Evaluate the param defs
            {
                // Evaluates every default-value param with local and formal chains over the
                // working set, filling each param's errors, warnings and infos.
                ICyExprContext localContext = new CyParamDefUILocalChain(m_paramDefSetCopy, this);
                ICyExprContext formalContext = new CyParamDefUIFormalChain(m_paramDefSetCopy, this);
                    m_paramDefSetCopy.DefaultValueParams.EvaluateParams(localContext, formalContext, m_paramDefSetCopy, null, default(CyInstCustomizerProvider), m_bindContext);
            }

            // Flag type errors and evaluation errors
            foreach (CyParam param in m_paramDefSetCopy.DefaultValueParams.Params)
            {
                string message;
                CyParamValidatorType vldType;

                // Only the most severe non-empty level is shown: errors, then warnings, then
                // infos. Only errors set sawError, so warnings and infos never block OK.
                if (param.ErrorCount > 0)
                {
                    message = string.Join(Environment.NewLine, param.Errors);
                    vldType = CyParamValidatorType.Error;
                    sawError = true;
                }
                else if (param.WarningCount > 0)
                {
                    message = string.Join(Environment.NewLine, param.Warnings);
                    vldType = CyParamValidatorType.Warning;
                }
                else if (param.InfoCount > 0)
                {
                    message = string.Join(Environment.NewLine, param.Infos);
                    vldType = CyParamValidatorType.Info;
                }
                else
                {
                    message = string.Empty;
                    vldType = CyParamValidatorType.Error;
                }

                if (!string.IsNullOrEmpty(message))
                {
                    CyParamDef def = m_paramDefSetCopy[param.CanonicalName];
                    CyTableViewRow row = GetRow(def);
                    if (string.IsNullOrEmpty(row.ErrorText) || vldType == CyParamValidatorType.Error)
                    {
                        // Text is written if the row had none or this is an error, so an error is
                        // appended after a missing-type message while a warning or info never
                        // overwrites one. For example, an empty row with an error gets just the
                        // error, because Trim drops the leading newline.
                        string errorText = row.ErrorText + Environment.NewLine + message;
                        errorText = errorText.Trim();
                        row.ErrorText = errorText;
                        row.ErrorType = Convert(vldType);
                    }
                }
            }

            if (suspendBoundsUpdates)
            {
                foreach (CyTableView<CyTableViewMultiRowSelector> tableView in AllTables)
                {
                    tableView.ResumeBoundsUpdates();
                }
            }

            // Evaluation may have changed the selected def's value or errors, so the value box is
            // refreshed.
            UpdateDisplayedValue();

            return sawError;
        }

        /// <summary>
        /// Only OK closes are checked. If validation finds an error, closing is cancelled and a
        /// message is shown, leaving the dialog open for fixes. Cancel closes without validating.
        /// </summary>
        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            if (DialogResult == DialogResult.OK)
            {
                if (ValidateParamDefs(true))
                {
                    e.Cancel = true;
                    sdb.InvalidParametersInDialog(CyApp.CurrentMsgMgr);
                }
            }

            base.OnFormClosing(e);
        }
        #endregion

        #region Designer
        /// <summary>
        /// Releases the dialog's handlers and tables through PerformDispose before the designer
        /// components.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                PerformDispose();
            }

            if (disposing && (components != null))
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        private System.ComponentModel.IContainer components;
        private CyOkButton m_cyOkButton;
        private CyCancelButton m_cyCancelButton;
        private CyButton m_typesButton;
        private SplitContainer m_splitContainer;
        private PropertyGrid m_propertyGrid;
        private ToolStrip m_toolStrip;
        private TextBox m_valueTextBox;

        /// <summary>
        /// Designer layout. OK carries DialogResult.OK, which OnFormClosing validates. Cancel
        /// carries DialogResult.Cancel and has CausesValidation off.
        /// </summary>
        private void InitializeComponent()
        {
            this.m_cyOkButton = new CyOkButton();
            this.m_cyCancelButton = new CyCancelButton();
            this.m_typesButton = new CyButton();
            this.m_splitContainer = new System.Windows.Forms.SplitContainer();
            this.m_propertyGrid = new System.Windows.Forms.PropertyGrid();
            this.m_toolStrip = new System.Windows.Forms.ToolStrip();
            this.m_valueTextBox = new System.Windows.Forms.TextBox();
            ((System.ComponentModel.ISupportInitialize)(this.m_splitContainer)).BeginInit();
            this.m_splitContainer.Panel2.SuspendLayout();
            this.m_splitContainer.SuspendLayout();
            this.SuspendLayout();
            // 
            // m_cyOkButton
            // 
            this.m_cyOkButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.m_cyOkButton.AutoSize = true;
            this.m_cyOkButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.m_cyOkButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.m_cyOkButton.Location = new System.Drawing.Point(564, 515);
            this.m_cyOkButton.Name = "m_cyOkButton";
            this.m_cyOkButton.Size = new System.Drawing.Size(100, 28);
            this.m_cyOkButton.TabIndex = 4;
            this.m_cyOkButton.Text = "OK";
            this.m_cyOkButton.UseVisualStyleBackColor = true;
            // 
            // m_cyCancelButton
            // 
            this.m_cyCancelButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.m_cyCancelButton.AutoSize = true;
            this.m_cyCancelButton.CausesValidation = false;
            this.m_cyCancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.m_cyCancelButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.m_cyCancelButton.Location = new System.Drawing.Point(670, 515);
            this.m_cyCancelButton.Name = "m_cyCancelButton";
            this.m_cyCancelButton.Size = new System.Drawing.Size(100, 28);
            this.m_cyCancelButton.TabIndex = 5;
            this.m_cyCancelButton.Text = "Cancel";
            this.m_cyCancelButton.UseVisualStyleBackColor = true;
            // 
            // m_typesButton
            // 
            this.m_typesButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.m_typesButton.AutoSize = true;
            this.m_typesButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.m_typesButton.Location = new System.Drawing.Point(12, 515);
            this.m_typesButton.Name = "m_typesButton";
            this.m_typesButton.Size = new System.Drawing.Size(100, 28);
            this.m_typesButton.TabIndex = 3;
            this.m_typesButton.Text = "Types...";
            this.m_typesButton.UseVisualStyleBackColor = true;
            // 
            // m_splitContainer
            // 
            this.m_splitContainer.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.m_splitContainer.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.m_splitContainer.FixedPanel = System.Windows.Forms.FixedPanel.Panel2;
            this.m_splitContainer.Location = new System.Drawing.Point(12, 28);
            this.m_splitContainer.Name = "m_splitContainer";
            // 
            // m_splitContainer.Panel2
            // 
            this.m_splitContainer.Panel2.Controls.Add(this.m_propertyGrid);
            this.m_splitContainer.Size = new System.Drawing.Size(758, 453);
            this.m_splitContainer.SplitterDistance = 510;
            this.m_splitContainer.TabIndex = 1;
            // 
            // m_propertyGrid
            // 
            this.m_propertyGrid.Dock = System.Windows.Forms.DockStyle.Fill;
            this.m_propertyGrid.Location = new System.Drawing.Point(0, 0);
            this.m_propertyGrid.Name = "m_propertyGrid";
            this.m_propertyGrid.Size = new System.Drawing.Size(240, 449);
            this.m_propertyGrid.TabIndex = 1;
            // 
            // m_toolStrip
            // 
            this.m_toolStrip.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.m_toolStrip.ImageScalingSize = new System.Drawing.Size(20, 20);
            this.m_toolStrip.Location = new System.Drawing.Point(0, 0);
            this.m_toolStrip.Name = "m_toolStrip";
            this.m_toolStrip.Size = new System.Drawing.Size(782, 25);
            this.m_toolStrip.TabIndex = 0;
            this.m_toolStrip.Text = "toolStrip1";
            // 
            // m_valueTextBox
            // 
            this.m_valueTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.m_valueTextBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.m_valueTextBox.Location = new System.Drawing.Point(12, 487);
            this.m_valueTextBox.Name = "m_valueTextBox";
            this.m_valueTextBox.ReadOnly = true;
            this.m_valueTextBox.Size = new System.Drawing.Size(756, 15);
            this.m_valueTextBox.TabIndex = 2;
            // 
            // CySymParamDefEditUI
            // 
            this.AcceptButton = this.m_cyOkButton;
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.m_cyCancelButton;
            this.ClientSize = new System.Drawing.Size(782, 555);
            this.Controls.Add(this.m_valueTextBox);
            this.Controls.Add(this.m_toolStrip);
            this.Controls.Add(this.m_splitContainer);
            this.Controls.Add(this.m_typesButton);
            this.Controls.Add(this.m_cyCancelButton);
            this.Controls.Add(this.m_cyOkButton);
            this.MinimumSize = new System.Drawing.Size(353, 260);
            this.Name = "CySymParamDefEditUI";
            this.Text = "Parameters Definition";
            this.m_splitContainer.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.m_splitContainer)).EndInit();
            this.m_splitContainer.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

        #region CyState
        /// <summary>
        /// Snapshot of the view, kept by tab name, canonical names and column index rather than row
        /// objects, because PopulateUI replaces every table and row.
        /// </summary>
        class CyState
        {
            readonly string SelectedTabName;
            readonly IEnumerable<string> SelectedParamDefNames;
            readonly string CurrentCellParamDefName;
            readonly int CurrentCellColumnIndex;

            CyState(string selectedTabName, IEnumerable<string> selectedParamDefNames, string currentCellParamDefName, int currentCellColumnIndex)
            {
                SelectedTabName = selectedTabName;
                SelectedParamDefNames = selectedParamDefNames;
                CurrentCellParamDefName = currentCellParamDefName;
                CurrentCellColumnIndex = currentCellColumnIndex;
            }

            /// <summary>
            /// Records the selected tab text (null if none), the canonical names of the selected
            /// def rows, and the current cell's def and column. The column is -1 when there is no
            /// current cell.
            /// </summary>
            public static CyState Save(CySymParamDefEditUI ui)
            {
                string selectedTabName = ui.m_tabStrip.SelectedPage != null ? ui.m_tabStrip.SelectedPage.Text : null;

                List<string> selectedParamDefNames = new List<string>();
                foreach (CyParamDef def in ui.GetSelectedParamDefs())
                {
                    selectedParamDefNames.Add(def.CanonicalName);
                }

                CyTableView<CyTableViewMultiRowSelector> tv = ui.GetSelectedTable();
                CyParamDef cellDef = (tv != null && tv.CurrentCell != null) ? ui.GetParamDef(tv.CurrentCell.OwningRow) : null;
                string currentCellParamDefName = (cellDef != null) ? cellDef.CanonicalName : null;
                // Column -1 means no current cell; Restore then uses column 0.
                int currentCellColumnIndex = (tv != null && tv.CurrentCell != null) ? tv.CurrentCell.ColumnIndex : -1;
                return new CyState(selectedTabName, selectedParamDefNames, currentCellParamDefName,
                    currentCellColumnIndex);
            }

            public void Restore(CySymParamDefEditUI ui)
            {
                // Restore is driven by the current cell's def. If that def still exists, the cell
                // is put back and the surviving selected names are reselected in that def's table.
                // If it is gone or was never set, only the old tab is reselected, and only when a
                // page with that name still exists.
                if (string.IsNullOrEmpty(CurrentCellParamDefName) == false && ui.m_paramDefSetCopy.ContainsParamDef(CurrentCellParamDefName))
                {
                    CyParamDef param = ui.m_paramDefSetCopy[CurrentCellParamDefName];
                    CyTableViewRow newRow = ui.GetRow(param);
                    CyTableView<CyTableViewMultiRowSelector> tv = (CyTableView<CyTableViewMultiRowSelector>)newRow.OwningTable;
                    // For example, a recorded column of 2 reselects the value cell, while -1 falls
                    // back to the name cell.
                    int col = CurrentCellColumnIndex >= 0 ? CurrentCellColumnIndex : 0;
                    tv.CurrentCell = newRow.Cells[col];

                    // Restore Selection
                    List<CyTableViewRow> rows = new List<CyTableViewRow>();
                    foreach (string p in SelectedParamDefNames)
                    {
                        if (string.IsNullOrEmpty(p) == false && ui.m_paramDefSetCopy.ContainsParamDef(p))
                        {
                            CyTableViewRow r = ui.GetRow(ui.m_paramDefSetCopy[p]);
                            rows.Add(r);
                        }
                    }

                    tv.Selection.SetSelected(rows, true);

                    // The page is chosen from the def's current tab, which may differ from the
                    // saved tab name if the def was moved.
                    ui.m_tabStrip.SelectedPage = ui.m_tabStrip.Pages[param.TabName];
                }
                else if (ui.m_tabStrip.Pages.Contains(SelectedTabName))
                {
                    // Either the tab is invalid, or the param def this cell was located is gone.
                    ui.m_tabStrip.SelectedPage = ui.m_tabStrip.Pages[SelectedTabName];
                }

                // Events were suspended during the rebuild, so the grid, the copy and delete
                // buttons and the value box are refreshed explicitly.
                ui.OnSelectedParamDefChanged();
            }
        }
        #endregion
    }
}
