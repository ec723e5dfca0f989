/*
 * Provides a modal property-grid editor for a parameter's list of validators. EditValue clones the
 * incoming collection and hands it to a dialog that shows one table row per validator, with type,
 * expression and message columns. Each row's Tag points at a validator in the dialog's working
 * collection, so cell edits write straight into that object, while added and deleted rows add or
 * remove validators in step. Expressions are evaluated as booleans against the supplied type
 * manager and context. Errors appear on the row and in a description pane, and they stop the
 * dialog from closing with OK.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Drawing.Design;
using System.Diagnostics.CodeAnalysis;

using NorleNo.Gde;
using NorleNo.Common.Db.GarreTec;
using NorleNo.Common.Base;
using NorleNo.Common.Base.Controls;

namespace NorleNo.Gde.Symbol
{
    /// <summary>
    /// Provides a specialized popup editor for parameter definition validators. This component
    /// displays a dialog allowing the in place editing of the item list.
    /// </summary>
    public class CySymParamVldEdit : UITypeEditor
    {
        /// <summary>
        /// The type manager and context are passed unchanged to the dialog, which uses them to
        /// evaluate validator expressions.
        /// </summary>
        NorleNo.Common.Base.CyExprTypeMgr m_typeMgr;
        NorleNo.Common.Base.ICyExprContext m_context;
        /// <summary>
        /// When true, the dialog opens locked, with no placeholder row for adding and with row
        /// deletion turned off.
        /// </summary>
        bool m_isReadonly;

        public CySymParamVldEdit(NorleNo.Common.Base.CyExprTypeMgr typeMgr, NorleNo.Common.Base.ICyExprContext context, bool isReadonly)
        {
            m_typeMgr = typeMgr;
            m_context = context;
            m_isReadonly = isReadonly;
        }

        /// <summary>
        /// Runs when the grid's ellipsis button is pressed: it picks a parameter name, edits a
        /// working copy in the dialog, and returns either the edited set or the original value.
        /// </summary>
        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            // The cast assumes the grid's edited object is a CyMetaPropBag; any other instance
            // throws here.
            CyMetaPropBag metaPropBag = (CyMetaPropBag)context.Instance;

            string propertyName = string.Empty;
            // A name is taken only when the bag holds exactly one entry. With zero or several
            // entries it stays empty, so new validators get the default message " Validation
            // Failed" with its leading space.
            if (metaPropBag.Count == 1)
            {
                // The loop exits at once, so it yields the first name the enumeration returns.
                foreach (string name in metaPropBag.BagInsensitiveNames)
                {
                    propertyName = name;
                    break;
                }
            }

            // A null value goes to the dialog as null, and the dialog then builds an empty
            // collection itself.
            CyParamValidatorCollection input = (value == null) ? null : CyParamValidatorCollection.CreateClone(((CyParamValidatorCollection)value).Validators);
            using (CySymParamVldEditUI valEditUI = new CySymParamVldEditUI(propertyName, input, m_typeMgr, m_context, m_isReadonly))
            {
                // Only OK replaces the value. Cancel or any other close returns the incoming
                // object unchanged.
                if (valEditUI.ShowDialog() == DialogResult.OK)
                {
                    value = CyParamValidatorCollection.CreateClone(valEditUI.Validators);
                }
            }
            return value;
        }

        /// <summary>
        /// Modal makes the property grid show the ellipsis button that leads to EditValue.
        /// </summary>
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.Modal;
        }
    }

    /// <summary>
    /// The User Interface for the Syntax Validator editor. This is a simple interface that lets users add / edit / remove
    /// rows from the syntax validator. If connected to the Symbol properties it allows editing the syntax validator 
    /// via the ... within the UITypeEditor key.
    /// </summary>
    internal class CySymParamVldEditUI : CyDialog
    {
        /// <summary>
        /// The three column indexes are set from the values Columns.Add returns in the constructor,
        /// so they match the order in which the columns are added there.
        /// </summary>
        readonly int COLUMN_INDEX_TYPE;
        readonly int COLUMN_INDEX_EXPR;
        readonly int COLUMN_INDEX_MSG;
        CyTableView<CyTableViewMultiRowSelector> m_tv;
        readonly ICyExprEval m_eval;
        readonly ICyExprContext m_context;
        readonly CyExprTypeMgr m_typeMgr;
        readonly string m_paramDefName;
        /// <summary>
        /// The working collection: each non-placeholder row's Tag holds one of its validators, and
        /// the Validators property exposes it after OK.
        /// </summary>
        CyParamValidatorCollection m_validators;

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.SplitContainer m_splitContainer1;
        private CyCancelButton m_cyCancelButton;
        private CyOkButton m_cyOkButton;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.RichTextBox m_descTxtBox;
        
        /// <summary>
        /// This constructor creates the CySymParamVldEditUI.
        /// </summary>
        /// <param name="validatorClones">A CyParamValidatorCollection to display & edit.</param>
        internal CySymParamVldEditUI(
            string paramDefName,
            CyParamValidatorCollection validatorClones,
            CyExprTypeMgr typeMgr,
            ICyExprContext context,
            bool isReadonly)
        {
            // InitializeComponent must run first, because the table view is added to
            // m_splitContainer1, which it creates.
            InitializeComponent();
            this.AddHelp("GDE/Creating_Parameter_Validators.htm");

            this.Text = isReadonly ? "Parameter Validators [Readonly]" : "Parameter Validators";

            m_paramDefName = paramDefName;
            // A null input is replaced by an empty collection, so later Add and Remove calls
            // always have a target.
            m_validators = (validatorClones == null) ? CyParamValidatorCollection.CreateClone(new CyParamValidator[0]) : validatorClones;
            m_typeMgr = typeMgr;
            m_eval = CyExprEval.Create(m_typeMgr);
            m_context = context;
            
            // create table view.
            m_tv = new CyTableView<CyTableViewMultiRowSelector>();
            m_tv.Dock = DockStyle.Fill;
            m_tv.AllowUserToDeleteRows = !isReadonly;
            m_tv.Locked = isReadonly;
            m_splitContainer1.Panel1.Controls.Add(m_tv);

            // setup the columns for the table view
            CyTableViewColumn typeColumn = new CyTableViewColumn();
            typeColumn.HeaderCell.Text = "Type";
            typeColumn.HeaderCell.ToolTipText = "The type of the validator.";
            typeColumn.SortAutomatically = false;
            typeColumn.SizeMode = CyTableViewSizeMode.Fixed;
            COLUMN_INDEX_TYPE = m_tv.Columns.Add(typeColumn);

            CyTableViewColumn exprColumn = new CyTableViewColumn();
            exprColumn.HeaderCell.Text = "Expression";
            exprColumn.HeaderCell.ToolTipText = "The expression validating the parameter";
            exprColumn.SortAutomatically = false;
            exprColumn.SizeMode = CyTableViewSizeMode.Fill;
            exprColumn.FillWeight = 50;
            COLUMN_INDEX_EXPR = m_tv.Columns.Add(exprColumn);

            CyTableViewColumn msgColumn = new CyTableViewColumn();
            msgColumn.HeaderCell.Text = "Message";
            msgColumn.HeaderCell.ToolTipText = "The message to be displayed";
            msgColumn.SortAutomatically = false;
            msgColumn.SizeMode = CyTableViewSizeMode.Fill;
            msgColumn.FillWeight = 50;
            COLUMN_INDEX_MSG = m_tv.Columns.Add(msgColumn);

            // configure the table view actions
            m_tv.UserAddRowPlaceHolderCreator = isReadonly ? null : NewRowCreator;
            // These six subscriptions are undone in Dispose.
            m_tv.UserAddedRow += this.m_tv_UserAddedRow;
            m_tv.MouseDoubleClickedTable += this.m_tv_MouseDoubleClickedTable;
            m_tv.UserDeletingRows += this.m_tv_UserDeletingRows;
            m_tv.CurrentCellChanged += this.m_tv_CurrentCellChanged;
            m_tv.CellValueChanged += this.m_tv_CellValueChanged;
            m_tv.CellValidating += this.m_tv_CellValidating;

            // populate the row's
            this.PopulateTV();
            this.ValidateAll();
        }

        /// <summary>
        /// Called when the table view needs a new row.
        /// </summary>
        CyTableViewRow NewRowCreator()
        {
            // Builds a row whose cells match the column order: a combo box holding each validator
            // type, then the expression and message text cells.
            CyTableViewRow retVal = new CyTableViewRow();
            CyTableViewComboBoxCell cbCell = new CyTableViewComboBoxCell(false);
            cbCell.DisplayStyle = CyTableViewComboBoxDisplayStyle.ComboBox;
            // Combo items follow the order Enum.GetValues returns, and each shows the validator's
            // display string for its type.
            foreach (CyParamValidatorType type in Enum.GetValues(typeof(CyParamValidatorType)))
            {
                cbCell.Items.Add(new CyComboItem<CyParamValidatorType>(type, CyParamValidator.GetDisplayString(type)));
            }
            retVal.Cells.Add(cbCell);
            retVal.Cells.Add(new CyTableViewTextCell(false));
            retVal.Cells.Add(new CyTableViewTextCell(false));
            return retVal;
        }

        /// <summary>
        /// This method populates the table view with data from the cloned validator collection.
        /// </summary>
        void PopulateTV()
        {
            // Rows appear in the collection's order. Setting Tag ties each row to its validator
            // object for CellValueChanged and deletion.
            foreach (CyParamValidator validator in m_validators.Validators)
            {
                CyTableViewRow row = this.NewRowCreator();
                this.SetValidatorTypeForRow(row, validator.FailureType);
                row.Cells[COLUMN_INDEX_EXPR].Value = validator.Predicate;
                row.Cells[COLUMN_INDEX_MSG].Value = validator.FailureMessage;
                row.Tag = validator;
                m_tv.Rows.Add(row);
            }
        }

        /// <summary>
        /// Sets a validator type value for a specific row.
        /// </summary>
        /// <param name="row">The row whose validator type cell you want to set.</param>
        /// <param name="type">The value you want to set the validator type cell value to.</param>
        private void SetValidatorTypeForRow(CyTableViewRow row, CyParamValidatorType type)
        {
            CyTableViewComboBoxCell cbCell = (CyTableViewComboBoxCell)row.Cells[COLUMN_INDEX_TYPE];
            // Items are matched by enum value. If none matches, the combo keeps its previous
            // selection.
            foreach (CyComboItem<CyParamValidatorType> item in cbCell.Items)
            {
                if (item.Item == type)
                {
                    cbCell.SelectedItem = item;
                    break;
                }
            }
        }
        
        /// <summary>
        /// Gets the validator type from a specific row.
        /// </summary>
        /// <param name="row">The validator whose type cell you want to get.</param>
        /// <returns>The validator type from the passed in row.</returns>
        private CyParamValidatorType GetValidatorTypeFromRow(CyTableViewRow row)
        {
            CyTableViewComboBoxCell cbCell = (CyTableViewComboBoxCell)row.Cells[COLUMN_INDEX_TYPE];
            CyComboItem<CyParamValidatorType> item = (CyComboItem<CyParamValidatorType>)cbCell.SelectedItem;
            // An empty selection reads as SyntaxException, the same type that new validators get.
            if (item == null)
            {
                return CyParamValidatorType.SyntaxException;
            }
            return item.Item;
        }

        /// <summary>
        /// Displays the remove row confirmation dialog.
        /// </summary>
        /// <returns>If they confirmed it they will return DialogResult.Yes. If the user
        /// cancelled it they will get DialogResult.No back.</returns>
        DialogResult DisplayRemoveRowConfirmationDialog()
        {
            // The message manager's OK becomes Yes, and every other result becomes No.
            return 
                (gde.ConfirmDeleteRow(CyApp.CurrentMsgMgr, "Deleting Validator") == CyStsMsgDisp.CyDialogResult.OK)
                    ? DialogResult.Yes
                    : DialogResult.No;
        }

        string CheckValidator(string validatorText)
        {
            // do the syntax check 
            string errorMessage = String.Empty;
            CyErr lastErr = CyErr.Ok;
            // The text is evaluated against the boolean type in the dialog's context. Failures
            // come back as an error-typed value, not as an exception, and its message is returned;
            // a valid expression returns an empty string.
            CyExprItem validatorExpr = m_eval.Evaluate(m_typeMgr.BoolType, 
                                                       validatorText, 
                                                       m_context);
            if (validatorExpr.ValueType.IsErrorType)
            {
                lastErr = validatorExpr.GetValueAsError();
                errorMessage = lastErr.Message;
            }
            return errorMessage;
        }

        void ValidateAll()
        {
            // Placeholder rows are skipped because they carry no validator to check.
            foreach (CyTableViewRow row in m_tv.Rows)
            {
                if (!row.IsPlaceholder)
                {
                    row.ErrorText = this.CheckValidator((string)row.Cells[COLUMN_INDEX_EXPR].Value);
                }
            }
        }
        
        #region Event Handlers

        /// <summary>
        /// This method assigns a validator to the property the value changed on.
        /// </summary>
        void m_tv_CellValueChanged(object sender, CyTableViewCellEventArgs e)
        {
            // The edited cell's column decides which validator field receives the new value.
            CyParamValidator validator = e.Cell.OwningRow.Tag as CyParamValidator;
            if (e.Cell.ColumnIndex == COLUMN_INDEX_EXPR)
            {
                validator.Predicate = e.Cell.Value as string;
            }
            else if (e.Cell.ColumnIndex == COLUMN_INDEX_MSG)
            {
                validator.FailureMessage = e.Cell.Value as string;
            }
            else if (e.Cell.ColumnIndex == COLUMN_INDEX_TYPE)
            {
                // The type is read back from the combo selection, so an empty selection stores
                // SyntaxException.
                validator.FailureType = this.GetValidatorTypeFromRow(e.Cell.OwningRow);
            }
        }

        /// <summary>
        /// This method checks the expression the user entered and sets the row's error text
        /// to the result.
        /// </summary>
        void m_tv_CellValidating(object sender, CyTableViewCellValidatingEventArgs e)
        {
            // FormattedValue holds the text being committed, so the error text updates as the user
            // leaves the expression cell, even before the value is stored.
            if (!e.Info.Row.IsPlaceholder && e.Info.Column.Index == COLUMN_INDEX_EXPR)
            {
                e.Info.Row.ErrorText = this.CheckValidator(e.FormattedValue as string);
            }
        }

        /// <summary>
        /// This method assigns the model's validator to the new row if one was created.
        /// </summary>
        void m_tv_UserAddedRow(object sender, CyTableViewRowEventArgs e)
        {
            // The leading space separates the message from the parameter name. For a parameter
            // named width, the default message is "width Validation Failed".
            const string defaultMessage = " Validation Failed";
            CyParamValidator newValidator = new CyParamValidator("true",
                                                                m_paramDefName + defaultMessage,
                                                                CyParamValidatorType.SyntaxException);
            // The validator joins the working collection at once, so it is returned on OK even if
            // the user changes nothing else.
            m_validators.Add(newValidator);
            e.Row.Tag = newValidator;
            
            // determine which cell was clicked and set the default values for the other cells.
            if (m_tv.CurrentCell.ColumnIndex == COLUMN_INDEX_EXPR)
            {
                this.SetValidatorTypeForRow(e.Row, newValidator.FailureType);
                e.Row.Cells[COLUMN_INDEX_MSG].Value =  newValidator.FailureMessage;

            }
            else if (m_tv.CurrentCell.ColumnIndex == COLUMN_INDEX_TYPE)
            {
                e.Row.Cells[COLUMN_INDEX_EXPR].Value = newValidator.Predicate;
                e.Row.Cells[COLUMN_INDEX_MSG].Value = newValidator.FailureMessage;
            }
            else
            {
                this.SetValidatorTypeForRow(e.Row, newValidator.FailureType);
                e.Row.Cells[COLUMN_INDEX_EXPR].Value = newValidator.Predicate;
            }
        }

        /// <summary>
        /// This method handles a double click on the table. If the header was hit it deletes
        /// the selected rows, otherwise it does nothing.
        /// </summary>
        void m_tv_MouseDoubleClickedTable(object sender, CyTableViewMouseEventArgs e)
        {
            // Only hits on the header delete rows. Double-clicks elsewhere in the table are
            // ignored.
            if (e.Info.Type == CyTableViewBase.CyHitTestType.Header)
            {
                m_tv.DeleteSelectedRows(true);
            }
        }

        /// <summary>
        /// This method handles a cancellable CyRows event and removes any validators that
        /// are stored in the rows.
        /// </summary>
        void m_tv_UserDeletingRows(object sender, CyTableViewCancelableRowsEventArgs e)
        {
            // Confirmation is asked once for the whole batch. On Yes, each row's validator leaves
            // the working collection; on No, setting Cancel keeps both the rows and the
            // validators.
            if (this.DisplayRemoveRowConfirmationDialog() == DialogResult.Yes)
            {
                foreach (CyTableViewRow row in e.Rows)
                {
                    m_validators.Remove(row.Tag as CyParamValidator);
                }
            }
            else
            {
                e.Cancel = true;
            }
        }

        /// <summary>
        /// This method updates the help when the current cell is changed.
        /// </summary>
        void m_tv_CurrentCellChanged(object sender, CyTableViewCellEventArgs e)
        {
            // Reads the type, expression and message of the row that now holds the current cell,
            // so the pane describes the whole row whichever cell is selected.
            string validatorType = CyParamValidator.GetDisplayString(this.GetValidatorTypeFromRow(e.Cell.OwningRow));
            string predicate = (string)m_tv[COLUMN_INDEX_EXPR, e.Cell.OwningRow.Index].Value;
            string message = (string)m_tv[COLUMN_INDEX_MSG, e.Cell.OwningRow.Index].Value;

            // A row error takes priority and is shown in red and bold. Placeholder help and the
            // plain description are shown only when the row has no error.
            string rowErrorText = e.Cell.OwningRow.ErrorText;
            if (rowErrorText != string.Empty)
            {
                // The row's error, predicate and message are escaped before being inserted into
                // the RTF, so braces or backslashes in them are shown as text.
                m_descTxtBox.Rtf = 
                    "{\\rtf1\\fbidis\\ansi\\ansicpg1252\\deff0\\deflang1033{\\fonttbl{\\f0\\fswiss\\fprq2\\fcharset0 Microsoft Sans Serif;}{\\f1\\fnil\\fcharset0 Microsoft Sans Serif;}}\r\n" +
                    "{\\colortbl ;\\red255\\green0\\blue0;}\r\n" +
                    "\\viewkind4\\uc1\\pard\\ltrpar\\cf1\\b\\f0\\fs16Error: " + 
                    EscapeRtf(rowErrorText) + 
                    "\\par\r\n" +
                    "\\cf0\\b0 ";
            }
            else if (e.Cell.OwningRow.IsPlaceholder)
            {
                // Placeholder rows get static help text about referencing parameters with the $
                // prefix.
                m_descTxtBox.Rtf =
                    "{\\rtf1\\fbidis\\ansi\\ansicpg1252\\deff0\\deflang1033{\\fonttbl{\\f0\\fswiss\\fprq2\\fcharset0 Microsoft Sans Serif;}{\\f1\\fnil\\fcharset0 Microsoft Sans Serif;}}\r\n" +
                    "\\viewkind4\\uc1\\pard\\ltrpar\\f0\\fs16" +
                    "Enter a new validator expression \n" +
                    "Parameter names can be referenced by prepending their name with the $ sign. ie $foo>5" +
                    "\\f1\\fs16\\par\r\n" +
                    "}\r\n";
            }
            else
            {
                // Describes the rule in words. Predicate "$foo>5" with message "too small" gives:
                // If ($foo>5) fails, the <type> message "too small" will be used.
                m_descTxtBox.Rtf =
                    "{\\rtf1\\fbidis\\ansi\\ansicpg1252\\deff0\\deflang1033{\\fonttbl{\\f0\\fswiss\\fprq2\\fcharset0 Microsoft Sans Serif;}{\\f1\\fnil\\fcharset0 Microsoft Sans Serif;}}\r\n" +
                    "\\viewkind4\\uc1\\pard\\ltrpar\\f0\\fs16" +
                    "If (" + EscapeRtf(predicate) + ") fails, " +
                    "the " + validatorType + " message \"" +
                    EscapeRtf(message) + "\" " +
                    "will be used" +
                    "\\f1\\fs16\\par\r\n" +
                    "}\r\n";
            }
        }

        /// <summary>
        /// Returns the text with RTF control characters escaped so it is shown literally.
        /// </summary>
        private static string EscapeRtf(string text)
        {
            // Null, as from an empty cell, becomes empty text rather than breaking the RTF string.
            if (text == null)
            {
                return string.Empty;
            }
            // Backslashes are doubled first; if braces were escaped first, their new backslashes
            // would be doubled too. For example, a{b\c becomes a\{b\\c.
            return text.Replace("\\", "\\\\").Replace("{", "\\{").Replace("}", "\\}");
        }

        /// <summary>
        /// Provides a chance to prevent the form from closing if the user has any outstanding errors.
        /// It displays the errors and cancels the closing.
        /// </summary>
        /// <param name="e">FormClosingEventArgs used for cancellation.</param>
        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            // Checks run only when closing with OK, so Cancel always closes. Every row is
            // evaluated again rather than relying on its stored ErrorText.
            if (DialogResult == DialogResult.OK)
            {
                bool foundError = false;
                string errorMessage = string.Empty;

                foreach (CyTableViewRow row in m_tv.Rows)
                {
                    if (!row.IsPlaceholder)
                    {
                        string error = this.CheckValidator((string)row.Cells[COLUMN_INDEX_EXPR].Value);    
                        if (error != string.Empty)
                        {
                            foundError = true;
                            // Each error message is placed on its own line after the heading text
                            // in the final message.
                            errorMessage += Environment.NewLine + error;
                        }
                    }
                }
                
                if (foundError)
                {
                    // Cancelling the close keeps the dialog open so the listed expressions can be
                    // corrected before OK is tried again.
                    e.Cancel = true;
                    sdb.InValidParameter(CyApp.CurrentMsgMgr, "The following errors need to be corrected: " + errorMessage);
                }
            }
            // The base handler runs in every case, including after the close has been cancelled.
            base.OnFormClosing(e);
        }

        #endregion Event Handlers

        #region Public Members
        
        /// <summary>
        /// This property returns the validators that have changed as an IEnumerable list.
        /// </summary>
        public IEnumerable<CyParamValidator> Validators
        {
            get
            {
                // Returns the working collection, with cell edits, added rows and confirmed
                // deletions all applied.
                return m_validators.Validators;
            }
        }

        #endregion Public Members

        #region Dispose Event Handlers
        
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Handlers are detached only on an explicit dispose, before the designer components
            // are released.
            if (disposing)
            {
                m_tv.UserAddedRow -= this.m_tv_UserAddedRow;
                m_tv.MouseDoubleClickedTable -= this.m_tv_MouseDoubleClickedTable;
                m_tv.UserDeletingRows -= this.m_tv_UserDeletingRows;
                m_tv.CurrentCellChanged -= this.m_tv_CurrentCellChanged;
                m_tv.CellValueChanged -= this.m_tv_CellValueChanged;
                m_tv.CellValidating -= this.m_tv_CellValidating;
                
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #endregion Dispose Event Handlers

        #region Windows Form Designer generated code

        /// <summary>
        /// Designer layout: the split container fills the form, its top panel gets the table view
        /// from the constructor, and the bottom panel holds the read-only description box and the
        /// OK and Cancel group. Cancel has CausesValidation false, so it isn't blocked by
        /// validation.
        /// </summary>
        private void InitializeComponent()
        {
            this.m_splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.m_descTxtBox = new System.Windows.Forms.RichTextBox();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.m_cyOkButton = new CyOkButton();
            this.m_cyCancelButton = new CyCancelButton();
            ((System.ComponentModel.ISupportInitialize)(this.m_splitContainer1)).BeginInit();
            this.m_splitContainer1.Panel2.SuspendLayout();
            this.m_splitContainer1.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // m_splitContainer1
            // 
            this.m_splitContainer1.BackColor = System.Drawing.Color.Transparent;
            this.m_splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.m_splitContainer1.Location = new System.Drawing.Point(0, 0);
            this.m_splitContainer1.Name = "m_splitContainer1";
            this.m_splitContainer1.Orientation = System.Windows.Forms.Orientation.Horizontal;
            this.m_splitContainer1.Panel2.Controls.Add(this.m_descTxtBox);
            this.m_splitContainer1.Panel2.Controls.Add(this.groupBox1);
            this.m_splitContainer1.Size = new System.Drawing.Size(470, 350);
            this.m_splitContainer1.SplitterDistance = 260;
            this.m_splitContainer1.TabIndex = 0;
            // 
            // m_descTxtBox
            // 
            this.m_descTxtBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.m_descTxtBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.m_descTxtBox.Location = new System.Drawing.Point(5, 3);
            this.m_descTxtBox.Name = "m_descTxtBox";
            this.m_descTxtBox.ReadOnly = true;
            this.m_descTxtBox.Size = new System.Drawing.Size(459, 40);
            this.m_descTxtBox.TabIndex = 4;
            this.m_descTxtBox.Text = "";
            // 
            // groupBox1
            // 
            this.groupBox1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox1.Controls.Add(this.m_cyOkButton);
            this.groupBox1.Controls.Add(this.m_cyCancelButton);
            this.groupBox1.Location = new System.Drawing.Point(5, 39);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(465, 47);
            this.groupBox1.TabIndex = 3;
            this.groupBox1.TabStop = false;
            // 
            // m_cyOkButton
            // 
            this.m_cyOkButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.m_cyOkButton.AutoSize = true;
            this.m_cyOkButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.m_cyOkButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.m_cyOkButton.Location = new System.Drawing.Point(252, 10);
            this.m_cyOkButton.Name = "m_cyOkButton";
            this.m_cyOkButton.Size = new System.Drawing.Size(100, 28);
            this.m_cyOkButton.TabIndex = 0;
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
            this.m_cyCancelButton.Location = new System.Drawing.Point(358, 10);
            this.m_cyCancelButton.Name = "m_cyCancelButton";
            this.m_cyCancelButton.Size = new System.Drawing.Size(100, 28);
            this.m_cyCancelButton.TabIndex = 1;
            this.m_cyCancelButton.Text = "Cancel";
            this.m_cyCancelButton.UseVisualStyleBackColor = true;
            // 
            // CySymParamVldEditUI
            // 
            this.AcceptButton = this.m_cyOkButton;
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.m_cyCancelButton;
            this.ClientSize = new System.Drawing.Size(470, 350);
            this.Controls.Add(this.m_splitContainer1);
            this.MinimumSize = new System.Drawing.Size(268, 367);
            this.Name = "CySymParamVldEditUI";
            this.Text = "";
            this.m_splitContainer1.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.m_splitContainer1)).EndInit();
            this.m_splitContainer1.ResumeLayout(false);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion
    }
}
