/*
 * Shows an instance's committed parameters in a two-column table, with a read-only name column and
 * an editable value column, and writes edits back through ICyInstEdit_v1. SetupColumns must be
 * called after construction: it records the column indexes, fills the rows and only then hooks the
 * selection and cell-change handlers. Each row keeps the parameter name in its Tag, and every
 * lookup fetches the committed parameter again by that name, so the display follows the edit
 * object's current state. A user edit converts enum display text back to an identifier, sets and
 * commits the expression, then refreshes the error text and raises events. The refresh methods
 * detach the cell-change handler while they write, so updates made in code are not treated as user
 * edits.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;

using NorleNo.Common.Base;
using NorleNo.Common.Base.Controls;
using NorleNo.Extensions.Common;
using NorleNo.Extensions.Gde;

using NorleNo.Common.Db.GarreTec;

using ActiproSoftware.SyntaxEditor;

namespace NorleNo.Common.Db.GarreTec
{
    public class CyParamTV : CyTableView<CyTableViewRowSelector>, ICyParamEditingControl_v2
    {
        public delegate bool CyShouldBeDisplayedDelegate(CyCompDevParam param);
        public delegate bool CyShouldBeOptionDelegate(CyCompDevParam param, string expr);
        /// <summary>
        /// Both indexes are set in SetupColumns and stay 0 until then; the value index is used to
        /// read and write cell values and error text.
        /// </summary>
        private int m_nameColIndex;
        private int m_valueColIndex;
        /// <summary>
        /// Guards add and remove on both public events.
        /// </summary>
        private readonly object m_lock = new object();

        private ICyInstEdit_v1 m_accessObj = null;
        /// <summary>
        /// Only parameters whose TabName is in this list are shown.
        /// </summary>
        private List<string> m_paramTabNames = null;

        /// <summary>
        /// Optional caller filter applied after the built-in visibility rules; null shows every
        /// parameter that passes those rules.
        /// </summary>
        private CyShouldBeDisplayedDelegate m_shouldBeDisplyed = null;
        /// <summary>
        /// Optional filter on each pick-list candidate; null offers every candidate.
        /// </summary>
        private CyShouldBeOptionDelegate m_shouldBeOption = null;

        /// <summary>
        /// The tab names are copied into a new list, so later changes to the passed sequence do not
        /// affect which parameters are shown. Read-only cells get a light gray background but keep
        /// the normal text color.
        /// </summary>
        public CyParamTV(ICyInstEdit_v1 accessObj, IEnumerable<string> paramTabNames)
        {
            m_accessObj = accessObj;
            m_paramTabNames = new List<string>(paramTabNames);

            DefaultCellStyle.ShowDisabledOnReadonly = true;
            DefaultCellStyle.DisabledBackColor = Color.LightGray;
            DefaultCellStyle.DisabledForeColor = DefaultCellStyle.ForeColor;
            DefaultCellStyle.Padding = new Padding(3, 0, 3, 0);
            DefaultColumnHeadersStyle.Padding = new Padding(3, 0, 3, 0);

            RowHeadersVisible = false;
        }

        /// <summary>
        /// Call once. With no existing columns the name column gets index 0 and the value column
        /// index 1. The handlers are attached after PopulateTLV, so building the rows cannot reach
        /// the edit and commit logic.
        /// </summary>
        public void SetupColumns()
        {
            CyTableViewColumn nameCol = new CyTableViewColumn();
            nameCol.SizeMode = CyTableViewSizeMode.AllCells;
            nameCol.HeaderCell.Text = "Parameter";
            nameCol.Readonly = true;
            m_nameColIndex = Columns.Count;
            Columns.Add(nameCol);

            CyTableViewColumn valueCol = new CyTableViewColumn();
            valueCol.SizeMode = CyTableViewSizeMode.Fill;
            valueCol.HeaderCell.Text = "Value"; 
            m_valueColIndex = Columns.Count;
            Columns.Add(valueCol);

            PopulateTLV(m_accessObj);

            Selection.SelectionChanged += new EventHandler<CyTableViewSelectionEventArgs<CyTableViewRow>>(Selection_SelectionChanged);
            CellValueChanged += new EventHandler<CyTableViewCellEventArgs>(CyParamTLV_CellValueChanged);
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        public CyShouldBeDisplayedDelegate ParamsDisplayedFilter
        {
            get { return m_shouldBeDisplyed; }
            set { m_shouldBeDisplyed = value; }
        }

        /// <summary>
        /// Groups the displayed parameters by CategoryName, keeping the order of GetParamNames
        /// within each group. With more than one category, each category becomes a parent row with
        /// its parameters nested under it. With one category the rows go in flat with no header
        /// row, and with none the table stays empty.
        /// </summary>
        private void PopulateTLV(ICyInstEdit_v1 accessObj)
        {
            CyDictionary<string, List<CyTableViewRow>> tabsAndRowsDict = new CyDictionary<string, List<CyTableViewRow>>();
            CyCompDevParam param = null;
            CyTableViewRow row = null;
            string expr = string.Empty;
            CyTableViewEnhancedTextCell valueCell = null;
            foreach (string paramName in accessObj.GetParamNames())
            {
                param = accessObj.GetCommittedParam(paramName);
                // Two stages: first the fixed rules in ShouldBeDisplayed, then the optional caller
                // filter.
                if (ShouldBeDisplayed(param))
                {
                    if (ParamsDisplayedFilter == null || ParamsDisplayedFilter(param)==true)
                    {
                        row = new CyTableViewRow();

                        // GetParam and GetRow depend on the name stored here; rows without a Tag
                        // are treated as having no parameter.
                        row.Tag = param.Name;
                        row.Cells.Add(new CyTableViewTextCell(false, param.Name));

                        expr = GetExpressionWithConvertedEnums(param);
                        valueCell = new CyTableViewEnhancedTextCell(false, expr);
                        valueCell.Readonly = param.IsReadOnly;
                        row.Cells.Add(valueCell);

                        // Each value cell fills its own pick list on demand through
                        // valueCell_MemberListDisplaying.
                        valueCell.MemberListDisplaying += new EventHandler<CyTableViewEnhancedTextCell.CyTVEnhancedTextCellEventArgs>(valueCell_MemberListDisplaying);
                        // Both branches add the row; the first parameter of a category also
                        // creates that category's list.
                        if (tabsAndRowsDict.ContainsKey(param.CategoryName) == false)
                        {
                            tabsAndRowsDict.Add(param.CategoryName, new List<CyTableViewRow>());
                            tabsAndRowsDict[param.CategoryName].Add(row);
                        }
                        else
                        {
                            tabsAndRowsDict[param.CategoryName].Add(row);
                        }
                    }
                }
            }

            // If multiple panels, the order of the panels coming from tabsAndRows.Keys
            // may be different each time.
            if (tabsAndRowsDict.Count > 1)
            {
                foreach (string category in tabsAndRowsDict.Keys)
                {
                    // Add parent (category) row and its label
                    CyTableViewRow parentRow = new CyTableViewRow();

                    // The label cell gets its own style with ShowDisabledOnReadonly off, so its
                    // gray background and white text are not replaced by the constructor's
                    // disabled colors.
                    CyTableViewTextCell parentLabelCell = new CyTableViewTextCell(true, category);
                    parentLabelCell.CellStyle = new CyTableViewStyle();
                    parentLabelCell.CellStyle.ShowDisabledOnReadonly = false;
                    parentLabelCell.CellStyle.BackColor = System.Drawing.Color.FromArgb(172, 168, 153);
                    parentLabelCell.CellStyle.ForeColor = System.Drawing.Color.White;
                    parentRow.Cells.Add(parentLabelCell);

                    foreach (CyTableViewRow paramRow in tabsAndRowsDict[category])
                    {
                        parentRow.Rows.Add(paramRow);
                    }
                    Rows.Add(parentRow);
                }
            }
            else
            {
                // A single category has no header row, so its rows sit at the top level.
                foreach (string category in tabsAndRowsDict.Keys)
                {
                    foreach (CyTableViewRow paramRow in tabsAndRowsDict[category])
                    {
                        Rows.Add(paramRow);
                    }
                }
            }
                        
            // Once the rows exist, the error text is filled in and listeners learn that the
            // selection info may have changed.
            UpdateErrorsDisplayed();
            OnSelectedParamsInfoChanged(EventArgs.Empty);
        }

        /// <summary>
        /// Supports displaying the enum value with resolved enum identifiers
        /// </summary>
        private string GetExpressionWithConvertedEnums(CyCompDevParam param)
        {
            // Returns the raw Expr unless the parameter is an enum. In that case the edit object
            // converts identifiers to display text, the reverse of ResolveEnumDisplayToId used
            // when an edit comes in.
            string expr = param.Expr;
            if (m_accessObj.IsEnumType(param.Name) == true)
            {
                expr = m_accessObj.ResolveEnumIdToDisplay(param.Name, param.Expr);
            }
            return expr;
        }

        /// <summary>
        /// A parameter is shown only if it is visible, formal and on one of the tab names given at
        /// construction; failing any one check hides it.
        /// </summary>
        private bool ShouldBeDisplayed(CyCompDevParam param)
        {
            bool result = true;
            if (param.IsVisible == false)
                result = false;
            else if (param.IsFormal == false)
                result = false;
            else if (m_paramTabNames.Contains(param.TabName) == false)
                result = false;

            return result;
        }
        protected virtual void OnSelectedParamsInfoChanged(EventArgs e)
        {
            CyBasic.RaiseEvent(m_selectedParamsInfoChanged, this, e);
        }

        /// <summary>
        /// Returns null for rows with no Tag, such as category parent rows. Otherwise it fetches
        /// the current committed parameter by name, so every call reflects the latest commit.
        /// </summary>
        private CyCompDevParam GetParam(CyTableViewRow row)
        {
            if (row == null || row.Tag == null)
            {
                return null;
            }
            else
            {
                return m_accessObj.GetCommittedParam(row.Tag.ToString());
            }
        }

        /// <summary>
        /// Scans every row and compares names, returning null when the parameter is not displayed.
        /// RefreshParamValues calls this once per parameter, so the cost grows with rows times
        /// parameters.
        /// </summary>
        private CyTableViewRow GetRow(CyCompDevParam param)
        {
            CyTableViewRow result = null;

            foreach (CyTableViewRow row in GetAllRows())
            {
                CyCompDevParam testParam = GetParam(row);
                if (testParam != null && testParam.Name == param.Name)
                {
                    result = row;
                    break;
                }
            }

            return result;
        }

        void Selection_SelectionChanged(object sender, CyTableViewSelectionEventArgs<CyTableViewRow> e)
        {
            OnSelectedParamsInfoChanged(EventArgs.Empty);
        }

        /// <summary>
        /// Only edits in the value column are handled. The expression is set and then committed,
        /// and the parameter is fetched again after the commit so the event carries the committed
        /// state rather than the state from before the edit.
        /// </summary>
        void CyParamTLV_CellValueChanged(object sender, CyTableViewCellEventArgs e)
        {
            if (e.Cell.ColumnIndex == m_valueColIndex)
            {
                CyCompDevParam param = GetParam(e.Cell.OwningRow);
                string newValue = e.Cell.Value.ToString();
                // Support enum type coming from UI (convert display version of enum to indentifier to log in undo/log and REs
                if (m_accessObj.IsEnumType(param.Name) == true)
                {
                    newValue = m_accessObj.ResolveEnumDisplayToId(param.Name, newValue);
                }
                m_accessObj.SetParamExpr(param.Name, newValue);
                m_accessObj.CommitParamExprs();
                // Some parameters other than the selected one may have changed so refresh them all.
                CyCompDevParam changedParam = GetParam(e.Cell.OwningRow);
                OnParamValueChanged(new CyParamEventArgs(changedParam));
                UpdateErrorsDisplayed();
                OnSelectedParamsInfoChanged(EventArgs.Empty);
            }
        }

        /// <summary>
        /// Read-only cells get an empty list instead of candidates; Handled is set in both cases.
        /// </summary>
        private void valueCell_MemberListDisplaying(object sender, CyTableViewEnhancedTextCell.CyTVEnhancedTextCellEventArgs e)
        {
            if (e.Cell.Readonly == false)
            {
                e.MemberListData = GetBoolAndEnumValues(GetParam(e.Cell.OwningRow));
            }
            else
            {
                e.MemberListData = new IntelliPromptMemberListItem[0];
            }

            e.Handled = true;
        }

        public CyShouldBeOptionDelegate PickListFilter
        {
            get
            {
                return m_shouldBeOption;
            }
            set 
            {
                m_shouldBeOption = value;
            }
        }

        /// <summary>
        /// A bool parameter offers "false" then "true", an enum offers each possible value, and any
        /// other type gets an empty array. Each candidate must pass PickListFilter when one is set,
        /// and each kind uses its own fixed image index.
        /// </summary>
        private IntelliPromptMemberListItem[] GetBoolAndEnumValues(CyCompDevParam param)
        {
            List<IntelliPromptMemberListItem> values = new List<IntelliPromptMemberListItem>();

            if (m_accessObj.IsBoolType(param.Name))
            {
                if ((PickListFilter == null) || PickListFilter(param, "false"))
                {
                    values.Add(new IntelliPromptMemberListItem("false", 51));
                }
                if ((PickListFilter == null) || PickListFilter(param, "true"))
                {
                    values.Add(new IntelliPromptMemberListItem("true", 51));
                }
            }
            else if (m_accessObj.IsEnumType(param.Name))
            {
                foreach (string possibleValue in m_accessObj.GetPossibleEnumValues(param.Name))
                {
                    if ((PickListFilter == null) || PickListFilter(param,possibleValue))
                    {
                        values.Add(new IntelliPromptMemberListItem(possibleValue, 38));
                    }
                }
            }

            return values.ToArray();
        }

        /// <summary>
        /// Bounds updates stay suspended for the whole batch. The cell-change handler is detached
        /// so that writing cell values does not loop back into SetParamExpr and commit. Parameters
        /// that are not displayed are skipped.
        /// </summary>
        public void RefreshParamValues(IEnumerable<CyCompDevParam> parameters)
        {
            SuspendBoundsUpdates();

            CellValueChanged -= CyParamTLV_CellValueChanged;
            foreach (CyCompDevParam param in parameters)
            {
                CyTableViewRow row = GetRow(param);
                if (row != null)
                {
                    CyCompDevParam newParam = m_accessObj.GetCommittedParam(param.Name);
                    string expr = GetExpressionWithConvertedEnums(param);
                    // Verify if the value changed, because there's also undo/redo.
                    if (row.Cells[m_valueColIndex].Value.ToString() != expr)
                    {                        
                        row.Cells[m_valueColIndex].Value = expr;
                    }
                    // Raised for every displayed parameter, even when the cell text did not
                    // change, and it carries the freshly fetched committed parameter.
                    OnParamValueChanged(new CyParamEventArgs(newParam));
                }
            }
            // Error text and selection info are refreshed once after the loop rather than once per
            // parameter.
            UpdateErrorsDisplayed();
            OnSelectedParamsInfoChanged(EventArgs.Empty);
            CellValueChanged += CyParamTLV_CellValueChanged;

            ResumeBoundsUpdates();
        }

        /// <summary>
        /// Single-parameter form of RefreshParamValues without suspending bounds updates; it does
        /// nothing at all when the parameter has no row.
        /// </summary>
        public void RefreshParamValue(CyCompDevParam param)
        {
            CyTableViewRow row = GetRow(param);
            if (row != null)
            {
                CellValueChanged -= CyParamTLV_CellValueChanged;
                CyCompDevParam newParam = m_accessObj.GetCommittedParam(param.Name);
                string expr = GetExpressionWithConvertedEnums(param);

                // Verify if the value changed, because there's also undo/redo.
                if (row.Cells[m_valueColIndex].Value.ToString() != expr)
                {
                    row.Cells[m_valueColIndex].Value = expr;
                }
                OnParamValueChanged(new CyParamEventArgs(newParam));
                UpdateErrorsDisplayed();
                OnSelectedParamsInfoChanged(EventArgs.Empty);
                CellValueChanged += CyParamTLV_CellValueChanged;
            }
        }

        /// <summary>
        /// Overwrites each parameter row's error text, then joins the messages of parameters with
        /// ErrorCount above zero. For example, errors "A" and "B" give "Error: A\nError: B".
        /// Returns CyCustErr.Ok when no row has errors.
        /// </summary>
        public CyCustErr UpdateErrorsDisplayed()
        {
            int count = 0;
            string msg = String.Empty;

            foreach (CyTableViewRow row in GetAllRows())
            {
                CyCompDevParam param = GetParam(row);
                if (param != null)
                {
                    string errs = param.ErrorMsgs;
                    row.Cells[m_valueColIndex].ErrorText = errs;
                    if (param.ErrorCount > 0)
                    {
                        if (String.IsNullOrEmpty(msg))
                            msg = String.Format("Error: {0}", errs);
                        else
                            msg += String.Format("\nError: {0}", errs);
                        count++;
                    }
                }
            }

            if (count != 0)
                return new CyCustErr(msg);
            else
                return CyCustErr.Ok; ;
        }

        public string SelectedParamsDescription
        {
            get
            {
                // Returns an empty string when nothing is selected or the selection is a category
                // row; the other Selected* properties follow the same rule.
                CyCompDevParam param = GetParam(Selection.SelectedItem);
                if (param != null)
                {
                    return param.Description;
                }
                return string.Empty;
            }
        }

        public string SelectedParamsErrorMsg
        {
            get
            {
                CyCompDevParam param = GetParam(Selection.SelectedItem);
                if (param != null)
                {
                    return param.ErrorMsgs;
                }
                return string.Empty;
            }
        }

        public string SelectedParamName
        {
            get
            {
                CyCompDevParam param = GetParam(Selection.SelectedItem);
                if (param != null)
                {
                    return param.Name;
                }
                return string.Empty;
            }
        }

        public string SelectedParamTypeName
        {
            get
            {
                CyCompDevParam param = GetParam(Selection.SelectedItem);
                if (param != null)
                {
                    return param.TypeName;
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// Returns the selected parameter's value; when backmap is set and the parameter is an enum
        /// whose lookup succeeds, " (id)" is appended.
        /// </summary>
        public string SelectedParamsEvaluatedValue(bool backmap)
        {
            string result = string.Empty;
            CyCompDevParam param = GetParam(Selection.SelectedItem);
            if (param != null)
            {
                result = param.Value;
                if (backmap == true)
                {
                    if (m_accessObj.IsEnumType(param.Name) == true)
                    {
                        string enumId;
                        CyCustErr err = m_accessObj.ResolveEnumParamToDisplay(param, out enumId);
                        // When the lookup fails, the plain value is returned unchanged.
                        if (err.IsOk == true)
                        {
                            // Append the matching enum identifier to the display value
                            if (string.Equals(result, enumId) == false)
                            {
                                // For example, value "Fast" with identifier "FAST_MODE" gives
                                // "Fast (FAST_MODE)"; when the two are equal nothing is appended.
                                result = result + " (" + enumId + ")";
                            }
                        }
                    }
                }
            }

            return result;
        }

        public string SelectedParamsExpr
        {
            get
            {
                CyCompDevParam param = GetParam(Selection.SelectedItem);
                if (param != null)
                {
                    return param.Expr;
                }
                return string.Empty;
            }
        }

        #region ICyParamEditingControl Members

        /// <summary>
        /// Add and remove lock m_lock before changing the backing delegate, and
        /// OnSelectedParamsInfoChanged raises that delegate through CyBasic.RaiseEvent.
        /// </summary>
        public event EventHandler SelectedParamsInfoChanged
        {
            add
            {
                lock (m_lock)
                {
                    m_selectedParamsInfoChanged += value;
                }
            }
            remove
            {
                lock (m_lock)
                {
                    m_selectedParamsInfoChanged -= value;
                }
            }
        }
        private event EventHandler m_selectedParamsInfoChanged;

        private event EventHandler<CyParamEventArgs> m_paramValueChanged;
        /// <summary>
        /// Raised after a user edit and by both refresh methods, with the committed parameter.
        /// </summary>
        public event EventHandler<CyParamEventArgs> ParamValueChanged
        {
            add
            {
                lock (m_lock)
                {
                    m_paramValueChanged += value;
                }
            }
            remove
            {
                lock (m_lock)
                {
                    m_paramValueChanged -= value;
                }
            }
        }

        protected virtual void OnParamValueChanged(CyParamEventArgs e)
        {
            CyBasic.RaiseEvent(m_paramValueChanged, this, e);
        }

        /// <summary>
        /// The table itself is the control to host.
        /// </summary>
        public Control DisplayControl
        {
            get { return (this); }
        }

        /// <summary>
        /// Returns one CyCustErr for each message in Errors of every displayed parameter with
        /// ErrorCount above zero, unlike UpdateErrorsDisplayed, which merges them into one.
        /// Category rows are skipped, and an empty list means no errors.
        /// </summary>
        public IEnumerable<CyCustErr> GetErrors()
        {
            List<CyCustErr> errors = new List<CyCustErr>();

            foreach (CyTableViewRow row in GetAllRows())
            {
                CyCompDevParam param = GetParam(row);
                if (param != null && param.ErrorCount > 0)
                {
                    foreach (string errMsg in param.Errors)
                    {
                        errors.Add(new CyCustErr(errMsg));
                    }
                }
            }

            return errors;
        }

        #endregion
    }
}
