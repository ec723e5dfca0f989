/*
 * Shows component parameters from an ICyInstEdit_v1 object in a grid, one row per parameter, with
 * category, name, type and value columns. Only the value column can be edited. Each row's Tag
 * holds the parameter name, and every later lookup reads the committed parameter again through
 * that name. When the user edits a value, the grid converts enum display text back to an id, then
 * sets and commits the expression. It then raises ParamValueChanged and refreshes the error text
 * on each cell. Selection changes raise SelectedParamsInfoChanged so listeners can read the
 * SelectedParams properties, and both events share one lock.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using ActiproSoftware.SyntaxEditor;
using NorleNo.Common.Base;
using NorleNo.Common.Base.Controls;
using NorleNo.Extensions.Common;
using NorleNo.Extensions.Gde;

namespace NorleNo.Gde.Schematic {
	public class CyParamDGV : CyDataGridView, ICyParamEditingControl {
		/// <summary>
		/// Row filter: return true to keep a parameter's row; it is consulted only while rows are
		/// being added.
		/// </summary>
		public delegate bool CyShouldBeDisplayedDelegate(CyCompDevParam param);

		/// <summary>
		/// Pick-list filter: given a parameter and one candidate expression, return true to offer
		/// that candidate.
		/// </summary>
		public delegate bool CyShouldBeOptionDelegate(CyCompDevParam param, string expr);

		/// <summary>
		/// Internal keys for indexing cells by column; the visible headers are set separately in
		/// SetupColumns.
		/// </summary>
		private const string CategoryColName = "Catagory";
		private const string NameColName = "Name";
		private const string TypeColName = "Type";
		private const string ValueColName = "Value";

		/// <summary>
		/// Held while subscribing to, unsubscribing from and raising both events.
		/// </summary>
		private readonly object m_lock = new object();
		private ICyInstEdit_v1 m_accessObj;
		/// <summary>
		/// Only parameters whose TabName appears in this list get a row.
		/// </summary>
		private List<string> m_tabNames;
		private event EventHandler m_selectedParamsInfoChanged;
		private CyShouldBeDisplayedDelegate m_shouldBeDisplyed;
		private CyShouldBeOptionDelegate m_shouldBeOption;
		private event EventHandler<CyParamEventArgs> m_paramValueChanged;

		/// <summary>
		/// Neither columns nor rows are created here; the caller must call SetupColumns afterwards.
		/// </summary>
		public CyParamDGV(ICyInstEdit_v1 accessObj, IEnumerable<string> paramTabNames) {
			this.m_accessObj = accessObj;
			this.m_tabNames = new List<string>(paramTabNames);

			this.AllowUserToAddRows = false;
			this.RowHeadersVisible = false;
		}

		/// <summary>
		/// Adds the four columns and then fills the rows. ParamsDisplayedFilter must be assigned
		/// before this call, because the filter is applied only while populating.
		/// </summary>
		public virtual void SetupColumns() {
			var catCol = new DataGridViewTextBoxColumn();
			catCol.HeaderText = "Category";
			catCol.ReadOnly = true;
			catCol.Name = CategoryColName;
			// Styling the cell template gives every cell in this column a gray background.
			catCol.CellTemplate.Style.BackColor = Color.LightGray;
			catCol.AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
			catCol.SortMode = DataGridViewColumnSortMode.Automatic;
			this.Columns.Add(catCol);

			var nameCol = new DataGridViewTextBoxColumn();
			nameCol.HeaderText = "Parameter";
			nameCol.ReadOnly = true;
			nameCol.Name = NameColName;
			nameCol.CellTemplate.Style.BackColor = Color.LightGray;
			nameCol.AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
			nameCol.SortMode = DataGridViewColumnSortMode.Automatic;
			this.Columns.Add(nameCol);

			var typeCol = new DataGridViewTextBoxColumn();
			typeCol.HeaderText = "Type";
			typeCol.ReadOnly = true;
			typeCol.Name = TypeColName;
			typeCol.CellTemplate.Style.BackColor = Color.LightGray;
			typeCol.AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
			typeCol.SortMode = DataGridViewColumnSortMode.Automatic;
			this.Columns.Add(typeCol);

			var valueCol = new CyDGVEnhancedTextBoxColumn();
			// Pick-list items for value cells are supplied by this grid's handler rather than by
			// the column.
			valueCol.MemberListDisplaying += valueCol_MemberListDisplaying;
			valueCol.HeaderText = ValueColName;
			valueCol.ReadOnly = false;
			valueCol.Name = ValueColName;
			// Fill lets the value column take the width left over by the auto-sized columns.
			valueCol.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
			valueCol.SortMode = DataGridViewColumnSortMode.Automatic;
			this.Columns.Add(valueCol);

			this.PopulateDGV(this.m_accessObj);
		}

		public CyShouldBeDisplayedDelegate ParamsDisplayedFilter {
			get { return this.m_shouldBeDisplyed; }
			set { this.m_shouldBeDisplyed = value; }
		}

		private void PopulateDGV(ICyInstEdit_v1 accessObj) {
			// Becomes true once two adjacent rows have different categories. For categories A, A,
			// B it turns true at the third row. For A, A, or with zero or one row, it stays false
			// and the category column is hidden.
			var anyCategoryNamed = false;
			foreach (string pName in accessObj.GetParamNames()) {
				CyCompDevParam param = accessObj.GetCommittedParam(pName);
				if (ShouldBeDisplayed(param)) {
					if (this.ParamsDisplayedFilter == null || this.ParamsDisplayedFilter(param)) {
						var row = new DataGridViewRow();
						// GetParam finds the parameter by this name, so each row stays linked to
						// its parameter even after the user sorts the grid.
						row.Tag = param.Name;
						int rowIndex = this.Rows.Add(row);

						this[CategoryColName, rowIndex].Value = param.CategoryName;
						this[NameColName, rowIndex].Value = param.Name;
						this[TypeColName, rowIndex].Value = param.TypeName;

						string value = param.Expr;
						// Enum parameters hold an id in Expr; the cell shows the matching display
						// text instead.
						if (accessObj.IsEnumType(param.Name)) {
							value = accessObj.ResolveEnumIdToDisplay(param.Name, param.Expr);
						}
						this[ValueColName, rowIndex].Value = value;

						// Once a difference is found, later rows skip the comparison.
						if (!anyCategoryNamed && 0 < rowIndex) {
							anyCategoryNamed = (param.CategoryName != this[CategoryColName, rowIndex - 1].Value.ToString());
						}

						// Read-only parameters lock only their own value cell and gray it out.
						if (param.IsReadOnly) {
							this[ValueColName, rowIndex].ReadOnly = true;
							this[ValueColName, rowIndex].Style.BackColor = Color.LightGray;
						}
					}
				}
			}

			if (!anyCategoryNamed) {
				Columns[CategoryColName].Visible = false;
			}

			// Error text and selection listeners are refreshed once, after all rows exist.
			this.UpdateErrorsDisplayed();
			this.OnSelectedParamsInfoChanged(EventArgs.Empty);
		}

		/// <summary>
		/// A parameter passes when it is visible, when it is formal or on the "Built-in" tab, and
		/// when its tab is listed in m_tabNames. A non-formal "Built-in" parameter therefore still
		/// needs "Built-in" in that list.
		/// </summary>
		private bool ShouldBeDisplayed(CyCompDevParam param) {
			if (!param.IsVisible) {
				return false;
			}

			if (!param.IsFormal && param.TabName != "Built-in") {
				return false;
			}

			if (!this.m_tabNames.Contains(param.TabName)) {
				return false;
			}

			return true;
		}

		protected virtual void OnSelectedParamsInfoChanged(EventArgs e) {
			CyBasic.RaiseEvent(this.m_selectedParamsInfoChanged, this, e, this.m_lock);
		}

		/// <summary>
		/// Fetches the committed parameter again on every call, so the result reflects the latest
		/// commit rather than a copy stored in the row.
		/// </summary>
		private CyCompDevParam GetParam(int rowIndex) {
			return m_accessObj.GetCommittedParam(Rows[rowIndex].Tag.ToString());
		}

		protected override void OnCurrentCellChanged(EventArgs e) {
			this.OnSelectedParamsInfoChanged(EventArgs.Empty);
			base.OnCurrentCellChanged(e);
		}

		/// <summary>
		/// Only edits to the value column are written back; all edits still reach the base handler.
		/// </summary>
		protected override void OnCellValueChangedByUser(DataGridViewCellEventArgs e) {
			if (e.ColumnIndex == Columns[ValueColName].Index) {
				CyCompDevParam param = GetParam(e.RowIndex);

				// A cleared cell becomes an empty expression.
				var paramExpr = (this[ValueColName, e.RowIndex].Value == null)
									? string.Empty
									: this[ValueColName, e.RowIndex].Value.ToString();
				if (this.m_accessObj.IsEnumType(param.Name)) {
					// The reverse of the display mapping in PopulateDGV: stored expressions use
					// the enum id.
					paramExpr = this.m_accessObj.ResolveEnumDisplayToId(param.Name, paramExpr);
				}

				m_accessObj.SetParamExpr(param.Name, paramExpr);
				// Committing before the parameter is read again lets the event argument carry the
				// updated value and errors.
				m_accessObj.CommitParamExprs();

				CyCompDevParam newParam = GetParam(e.RowIndex);
				this.OnParamValueChanged(new CyParamEventArgs(newParam));

				this.UpdateErrorsDisplayed();
				this.OnSelectedParamsInfoChanged(EventArgs.Empty);
			}
			base.OnCellValueChangedByUser(e);
		}

		/// <summary>
		/// Read-only cells get an empty list. Handled is set in both cases, so no other pick list
		/// is used.
		/// </summary>
		private void valueCol_MemberListDisplaying(object sender, CyMemberListEventArgs e) { 
			if(!this[e.ColumnIndex, e.RowIndex].ReadOnly) {
				e.MemberListData = GetBoolAndEnumValues(this.GetParam(e.RowIndex));
			} else {
				e.MemberListData = new IntelliPromptMemberListItem[] { };
			}
			e.Handled = true;
		}

		public CyShouldBeOptionDelegate PickListFilter {
			get { return this.m_shouldBeOption; }
			set { this.m_shouldBeOption = value; }
		}

		/// <summary>
		/// Bool parameters offer "false" and "true", and enum parameters offer their possible
		/// values; each is kept only if PickListFilter allows it. Any other type gets an empty
		/// array.
		/// </summary>
		private IntelliPromptMemberListItem[] GetBoolAndEnumValues(CyCompDevParam param) {
			const int iconIndex = (int)CyIconIndex.Identifier;

			var memberList = new List<IntelliPromptMemberListItem>();

			if (this.m_accessObj.IsBoolType(param.Name)) {
				if (this.PickListFilter == null || this.PickListFilter(param, "false")) {
					memberList.Add(new IntelliPromptMemberListItem("false", iconIndex));
				}

				if (this.PickListFilter == null || this.PickListFilter(param, "true")) {
					memberList.Add(new IntelliPromptMemberListItem("true", iconIndex));
				}
			}
			else if (m_accessObj.IsEnumType(param.Name)) {
				foreach (string val in m_accessObj.GetPossibleEnumValues(param.Name)) {
					if (this.PickListFilter == null || this.PickListFilter(param, val)) {
						memberList.Add(new IntelliPromptMemberListItem(val, (int)CyIconIndex.Type));
					}
				}
			}
			return memberList.ToArray();
		}

		/// <summary>
		/// Sets every value cell's error text and joins the errors into one message. For example,
		/// rows with errors "x" and "y" give "Error: x\nError: y". Returns CyCustErr.Ok when no row
		/// has errors.
		/// </summary>
		public CyCustErr UpdateErrorsDisplayed() {
			int numErrors = 0;
			string errorText = string.Empty;

			foreach (DataGridViewRow row in Rows) {
				CyCompDevParam param = this.GetParam(row.Index);
				// Assigned on every row, not only on rows with errors, so text left from an
				// earlier pass is replaced.
				this[ValueColName, row.Index].ErrorText = param.ErrorMsgs;
				if (0 < param.ErrorCount) {
					if (string.IsNullOrEmpty(errorText)) {
						errorText = string.Format("Error: {0}", this[ValueColName, row.Index].ErrorText);
					}
					else {
						errorText += string.Format("\nError: {0}", this[ValueColName, row.Index].ErrorText);
					}
					++numErrors;
				}
			}

			if (0 != numErrors) {
				return new CyCustErr(errorText);
			}
			return CyCustErr.Ok;
		}

		public string SelectedParamsDescription {
			get {
				// Returns an empty string when no row is current or the index is out of range; the
				// other SelectedParams properties below do the same.
				if (CurrentRow != null && 0 <= CurrentRow.Index && CurrentRow.Index < RowCount) {
					CyCompDevParam param = GetParam(CurrentRow.Index);
					return param.Description;
				}
				return string.Empty;
			}
		}
		
		public string SelectedParamsErrorMsg {
			// Reads the error text cached on the cell by the last UpdateErrorsDisplayed, not the
			// parameter itself.
			get { return CurrentCell != null ? this[ValueColName, CurrentCell.RowIndex].ErrorText : string.Empty; }
		}

		public string SelectedParamName {
			get {
				if (CurrentRow != null && 0 <= CurrentRow.Index && CurrentRow.Index < RowCount) {
					CyCompDevParam param = GetParam(CurrentRow.Index);
					return param.Name;
				}
				return string.Empty;
			}
		}

		public string SelectedParamsEvaluatedValue {
			get {
				if (CurrentRow != null && 0 <= CurrentRow.Index && CurrentRow.Index < RowCount) {
					CyCompDevParam param = GetParam(CurrentRow.Index);
					// The evaluated value, as opposed to the raw expression returned by
					// SelectedParamsExpr.
					return param.Value;
				}
				return string.Empty;
			}
		}

		public string SelectedParamsExpr {
			get {
				if (CurrentRow != null && 0 <= CurrentRow.Index && CurrentRow.Index < RowCount) {
					CyCompDevParam param = GetParam(CurrentRow.Index);
					return param.Expr;
				}
				return string.Empty;
			}
		}

		#region Events
			#region SelectedParams events
			/// <summary>
			/// The explicit accessors take m_lock so that subscribing cannot overlap with raising
			/// the event.
			/// </summary>
			public event EventHandler SelectedParamsInfoChanged {
				add { lock (this.m_lock) { this.m_selectedParamsInfoChanged += value; } }
				remove { lock (this.m_lock) { this.m_selectedParamsInfoChanged -= value; } }
			}
			#endregion
			#region ParamValueChanged
			public event EventHandler<CyParamEventArgs> ParamValueChanged {
				add { lock (this.m_lock) { this.m_paramValueChanged += value; } }
				remove { lock (this.m_lock) { this.m_paramValueChanged -= value; } }
			}

			protected virtual void OnParamValueChanged(CyParamEventArgs e) {
				CyBasic.RaiseEvent(this.m_paramValueChanged, this, e, this.m_lock);
			}
			#endregion
		#endregion

		#region ICyParamEditingControl Members

		public Control DisplayControl { get { return this; } }

		/// <summary>
		/// Returns one CyCustErr per error string on each displayed row. Rows without errors add
		/// nothing, so the list is empty when all parameters are valid.
		/// </summary>
		public IEnumerable<CyCustErr> GetErrors() {
			var errs = new List<CyCustErr> { };

			foreach (DataGridViewRow row in Rows) {
				CyCompDevParam param = GetParam(row.Index);
				if (0 < param.ErrorCount) {
					foreach (string errText in param.Errors) {
						errs.Add(new CyCustErr(errText));
					}
				}
			}
			return errs;
		}
		#endregion
	}

	#region CyParamEventArgs
	/// <summary>
	/// Carries the parameter read again after the commit, so handlers see its updated state.
	/// </summary>
	public class CyParamEventArgs : EventArgs {
		private CyCompDevParam m_param;

		public CyCompDevParam Param {
			get { return m_param; }
		}

		public CyParamEventArgs(CyCompDevParam param) {
			this.m_param = param;
		}
	}
	#endregion
}
