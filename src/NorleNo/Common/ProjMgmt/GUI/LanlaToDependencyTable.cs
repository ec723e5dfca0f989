using System;
using System.Collections.Generic;
using System.Windows.Forms;
using NorleNo.Common.ProjMgmt.Model;
using NorleNo.Common.Base;
using System.IO;
using NorleNo.Common.Base.Controls;

namespace NorleNo.Common.ProjMgmt.GUI {
    /// <summary>
    /// A control for showing dependencies of projects
    /// </summary>
	/// <remarks>
	/// NOTE:  We take ownership of the following objects that are passed into us:
	/// m_componentDepList
	/// m_codeDepList
	/// </remarks>
	public partial class CyPrjMgmtDependencyTable : UserControl {
		private const string ProjColName = "ProjCol";
		private const string ComponentColName = "ComponentCol";
		private const string CodeColName = "CodeCol";

		private ToolTip m_tooltip;
		private CyTableView<CyTableViewRowSelector> m_table;
		private CyProjectDependencyMap m_componentDepList;
		private CyProjectDependencyMap m_codeDepList;
		private string m_owningPrjCanonicalPath;
		private ISet<string> m_requiredEntries;
		/// <summary>
		/// Random file name used only to build a placeholder owning-project path when
		/// SetDependencies receives a null owningPrj. It is fixed per control instance, so repeated
		/// SetDependencies calls on one control reuse the same placeholder key in both maps.
		/// </summary>
		private readonly string UniqueFileName = Path.GetRandomFileName();
		private bool m_showButtons = true;
		private bool m_editable = true;
		private readonly object m_lock = new object();

		/// <summary>
		/// Creates a new instance of a dependency table
		/// </summary>
		public CyPrjMgmtDependencyTable() {
			InitializeComponent();

			m_tooltip = new ToolTip();
			m_tooltip.SetToolTip(m_removeEntryButton, CyPrjMgmtResource.RemoveEntry);
			m_tooltip.SetToolTip(m_newEntryButton, CyPrjMgmtResource.NewEntry);
			m_tooltip.SetToolTip(m_moveEntryDownButton, CyPrjMgmtResource.MoveEntryDown);
			m_tooltip.SetToolTip(m_moveEntryUpButton, CyPrjMgmtResource.MoveEntryUp);

			System.Drawing.Bitmap btmp = CyPrjMgmtResource.openFolder;
			// Magenta pixels in the folder bitmap are made transparent before it is used as the
			// button image.
			btmp.MakeTransparent(System.Drawing.Color.Magenta);
			m_newEntryButton.Image = btmp;

			m_table = new CyTableView<CyTableViewRowSelector>();
			m_table.Dock = DockStyle.Fill;
			m_table.ColumnHeadersVisible = true;
			m_table.RowHeadersVisible = false;
			m_table.ShowCellErrors = true;
			m_table.ShowCellToolTips = true;
			m_table.CurrentCellRequired = true;
			m_table.BackColor = System.Drawing.SystemColors.Window;
			m_table.ForeColor = System.Drawing.SystemColors.WindowText;
			m_table.DefaultCellStyle.BorderStyle = ButtonBorderStyle.None;

			#region Column 0
			CyTableViewColumn col0 = new CyTableViewColumn();
			col0.Name = ProjColName;
			col0.Readonly = true;
			col0.HeaderCell = new CyTableViewColumnHeaderCell();
			col0.HeaderCell.Text = CyPrjMgmtResource.Project;
			col0.HeaderCell.CellStyle = new CyTableViewStyle();
			col0.HeaderCell.CellStyle.Alignment = System.Drawing.StringAlignment.Near;
			col0.SizeMode = CyTableViewSizeMode.Fill;
			col0.SortAutomatically = false;
			m_table.Columns.Add(col0);
			#endregion

			#region Column 1
			CyTableViewColumn col1 = new CyTableViewColumn();
			col1.Name = ComponentColName;
			col1.HeaderCell = new CyTableViewColumnHeaderCell();
			col1.HeaderCell.Text = CyPrjMgmtResource.Components;
			col1.SizeMode = CyTableViewSizeMode.AutoFit;
			col1.DefaultCellStyle = new CyTableViewStyle();
			col1.DefaultCellStyle.SelectionBackColor = m_table.DefaultCellStyle.BackColor;
			col1.DefaultCellStyle.SelectionForeColor = m_table.DefaultCellStyle.ForeColor;
			col1.DefaultCellStyle.UnfocusedSelectionBackColor = m_table.DefaultCellStyle.BackColor;
			col1.DefaultCellStyle.UnfocusedSelectionForeColor = m_table.DefaultCellStyle.ForeColor;
			col1.SortAutomatically = false;
			m_table.Columns.Add(col1);
			#endregion

			#region Column 2
			CyTableViewColumn col2 = new CyTableViewColumn();
			col2.Name = CodeColName;
			col2.HeaderCell = new CyTableViewColumnHeaderCell();
			col2.HeaderCell.Text = CyPrjMgmtResource.Code;
			col2.SizeMode = CyTableViewSizeMode.AutoFit;
			col2.DefaultCellStyle = new CyTableViewStyle();
			col2.DefaultCellStyle.SelectionBackColor = m_table.DefaultCellStyle.BackColor;
			col2.DefaultCellStyle.SelectionForeColor = m_table.DefaultCellStyle.ForeColor;
			col2.DefaultCellStyle.UnfocusedSelectionBackColor = m_table.DefaultCellStyle.BackColor;
			col2.DefaultCellStyle.UnfocusedSelectionForeColor = m_table.DefaultCellStyle.ForeColor;
			col2.SortAutomatically = false;
			m_table.Columns.Add(col2);
			#endregion

			// Make the headers the same size to start with
			col1.MinWidth = col2.Width;
			col2.MinWidth = col1.Width;

			m_tableHolderPanel.Controls.Add(m_table);
			UpdateButtonsEnabledStates();

			// Wire events
			m_newEntryButton.Click += new EventHandler(m_newEntryButton_Click);
			m_removeEntryButton.Click += new EventHandler(m_removeEntryButton_Click);
			m_moveEntryDownButton.Click += new EventHandler(m_moveEntryDownButton_Click);
			m_moveEntryUpButton.Click += new EventHandler(m_moveEntryUpButton_Click);
			m_table.Selection.SelectionChanged += Selection_SelectionChanged;
			m_table.CellValueChanged += m_table_CellValueChanged;
		}

		/// <summary>
		/// Do all of the destruction stuff in here
		/// </summary>
		private void PerformDispose() {
			m_tooltip.Dispose();
			m_newEntryButton.Click -= new EventHandler(m_newEntryButton_Click);
			m_removeEntryButton.Click -= new EventHandler(m_removeEntryButton_Click);
			m_moveEntryDownButton.Click -= new EventHandler(m_moveEntryDownButton_Click);
			m_moveEntryUpButton.Click -= new EventHandler(m_moveEntryUpButton_Click);
			m_table.Selection.SelectionChanged -= Selection_SelectionChanged;
		}

		/// <summary>
		/// Gets or sets whether this control is editable (i.e. can buttons be pushed etc...)
		/// </summary>
		public bool Editable {
			get { return m_editable; }
			set {
				m_editable = value;
				// Only the checkbox columns change; the project column is always readonly.
				m_table.Columns[CodeColName].Readonly = !m_editable;
				m_table.Columns[ComponentColName].Readonly = !m_editable;

				foreach (CyTableViewRow row in m_table.Rows) {
					// When not editable, rows cannot be selected, so the remove and move buttons
					// stay disabled.
					row.Selectable = m_editable;
				}
			}
		}

		/// <summary>
		/// Gets or sets the title to display at the top of the control
		/// </summary>
		public string Title {
			get { return m_titleLabel.Text; }
			set { m_titleLabel.Text = value; }
		}

		/// <summary>
		/// Gets or sets whether the buttons should show for this control.
		/// </summary>
		public bool ShowButtons {
			get { return m_showButtons; }
			set {
				if (m_showButtons != value) {
					m_showButtons = value;

					m_newEntryButton.Visible = m_showButtons;
					m_removeEntryButton.Visible = m_showButtons;
					m_moveEntryDownButton.Visible = m_showButtons;
					m_moveEntryUpButton.Visible = m_showButtons;

					// Change the table holder and its size
					int topY;
					if (m_showButtons) {
						// The table starts 6 pixels below the button row, or below the title when
						// buttons are hidden, and fills the rest of the client height.
						topY = m_newEntryButton.Bottom + 6;
					}
					else {
						topY = m_titleLabel.Bottom + 6;
					}

					m_tableHolderPanel.Location = new System.Drawing.Point(m_tableHolderPanel.Location.X, topY);
					m_tableHolderPanel.Height = ClientSize.Height - topY;

				}
			}
		}

		/// <summary>
		/// Gets the dependency list
		/// </summary>
		/// <param name="type">The type of dependency to grab from</param>
        /// <returns>An enumerable of canonical dependency names</returns>
		public IEnumerable<string> GetDependencies(CyPrjMgmtDependencyType type) {
			foreach (CyTableViewRow row in m_table.Rows) {
				if (IsOfDependencyType(type, row)) {
					CyProjTVTextBoxCell projCell = GetProjectCell(row);
					yield return projCell.ProjectName;
				}
			}
		}

		/// <summary>
		/// The unused dependencies in this table
		/// </summary>
        /// <returns>An enumerable of canonical dependency names</returns>
		public IEnumerable<string> UnusedDependencies {
			get {
				foreach (CyTableViewRow row in m_table.Rows) {
					if (!IsOfDependencyType(CyPrjMgmtDependencyType.Code, row) && !IsOfDependencyType(CyPrjMgmtDependencyType.Component, row)) {
						CyProjTVTextBoxCell projCell = GetProjectCell(row);
						yield return projCell.ProjectName;
					}
				}
			}
		}

        /// <summary>
        /// Sets the dependencies that will be seen in the table.  The first list is the list of dependencies, the second one indicates if those dependencies
        /// are dependent on the code/component dependency.
        /// </summary>
        /// <param name="owningPrj">The path to the owning project or NULL if the owning project doesn't have a path yet</param>
        /// <param name="dependencySet">The dependency set that is going to be set.  This is used to verify if something can be dependent or not</param>
        /// <param name="depsInOrder">The ordering of the dependencies</param>
        /// <param name="codeDepMap">The code dependency map.  It takes ownership of this param</param>
        /// <param name="componentDepMap">The component dependency map.  It takes ownership of this param</param>
        /// <param name="requiredEntries">The entries that cannot be removed from the table/dependencies</param>
		public void SetDependencies(string owningPrj, CyPrjMgmtDependencySet dependencySet, IEnumerable<string> depsInOrder,
			CyProjectDependencyMap codeDepMap, CyProjectDependencyMap componentDepMap,
			IEnumerable<string> requiredEntries) {
			// Clearing raises DependenciesChanged before the new maps are assigned.
			ClearDependencies();

			m_componentDepList = componentDepMap;
			m_codeDepList = codeDepMap;
			// A null owner gets a made-up design-project path in the temp folder, giving the maps
			// a key to record this project's dependencies under.
			m_owningPrjCanonicalPath = owningPrj ?? CreatePrjName(UniqueFileName);

			// The set-kind value is cast straight to the flags type, so the two enums must keep
			// matching values.
			ISet<string> codeDeps = codeDepMap.GetDependencySet(m_owningPrjCanonicalPath, (CyPrjMgmtDependencySetFlags)dependencySet).Value;
			ISet<string> compDeps = componentDepMap.GetDependencySet(m_owningPrjCanonicalPath, (CyPrjMgmtDependencySetFlags)dependencySet).Value;
            // Required entries are matched case-insensitively. This set decides whether the remove
            // button is enabled.
            m_requiredEntries = new HashSet<string>(requiredEntries, StringComparer.OrdinalIgnoreCase);

			m_table.SuspendBoundsUpdates();
			foreach (string proj in depsInOrder) {
				ICyComponentManager depProj;
				// Each row is appended at the current row count, so the table keeps the order of
				// depsInOrder.
				_addDep(proj, compDeps.Contains(proj), codeDeps.Contains(proj), m_table.Rows.Count, out depProj);
			}

			// Readonly state depends on every row's dependencies, so it is computed once after all
			// rows exist.
			UpdateCellsReadonlyStatus();
			m_table.ResumeBoundsUpdates();

			if (m_table.Rows.Count > 0) {
				// Selecting the first row enables the remove and move buttons for it.
				m_table.CurrentCell = m_table.Rows[0].Cells[0];
			}
		}

		/// <summary>
		/// Clears the dependencies in the table
		/// </summary>
        private void ClearDependencies() {
			m_table.SuspendBoundsUpdates();

			m_table.Rows.Clear();
			m_table.ResumeBoundsUpdates();

			OnDependenciesChanged(EventArgs.Empty);
		}

		/// <summary>
		/// Updates each cells readonly status
		/// </summary>
		private void UpdateCellsReadonlyStatus() {
			if (Editable) {
                foreach (CyTableViewRow r in m_table.Rows) {
					CyProjTVTextBoxCell projCell = GetProjectCell(r);

					// If there's an error, we consider the checkboxes to be not editable
					if (String.IsNullOrEmpty(projCell.ErrorText)) {
						CyTableViewCheckBoxCell compDepCell = r.Cells[ComponentColName] as CyTableViewCheckBoxCell;
						// A checkbox stays editable while the dependency exists, so it can be
						// cleared, or while the map reports that it could be added. Otherwise it
						// is made readonly. A readonly box also stops counting as a dependency in
						// IsOfDependencyType.
						compDepCell.Readonly = !(m_componentDepList.IsDependentOn(m_owningPrjCanonicalPath, projCell.ProjectName) ||
													 m_componentDepList.VerifyCanAddDependency(m_owningPrjCanonicalPath, projCell.ProjectName).IsOk);

						CyTableViewCheckBoxCell codeDepCell = r.Cells[CodeColName] as CyTableViewCheckBoxCell;
						codeDepCell.Readonly = !(m_codeDepList.IsDependentOn(m_owningPrjCanonicalPath, projCell.ProjectName) ||
													 m_codeDepList.VerifyCanAddDependency(m_owningPrjCanonicalPath, projCell.ProjectName).IsOk);
					}
				}
				// Raised on every refresh, so any add, remove or check change reaches subscribers
				// through this path.
				OnDependenciesChanged(EventArgs.Empty);
			}
		}

		/// <summary>
		/// Attempts to get the instance of a project based on its path
		/// </summary>
		/// <param name="projPath">The path to the project</param>
		/// <returns>The instance of the project or the error loading it</returns>
		private CyRsltOrErr<CyPrjMgmtProject> GetProjectInst(string projPath) {
			CyPrjMgmtPrjFactory factory = CyPrjMgmtPrjFactory.GetAppPlugin();
			return factory.GetProjectInstance(projPath, false);
		}

		/// <summary>
		/// Checks if an already added dependency is in the table
		/// </summary>
		/// <param name="canonicalName">The canonical name of the project</param>
        /// <returns>True if it is, false otherwise</returns>
		private bool AlreadyInTable(string canonicalName) {
			foreach (CyTableViewRow row in m_table.Rows) {
				CyProjTVTextBoxCell projCell = GetProjectCell(row);
				if (CyBasic.StringEqual(projCell.ProjectName, canonicalName)) {
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Updates the checkbox enable/disable states if the computed flags/class names are different in certain columns
		/// </summary>
		private void m_table_CellValueChanged(object sender, CyTableViewCellEventArgs e) {
			CyTableViewColumn col = m_table.Columns[e.Cell.ColumnIndex];
			CyTableViewRow row = e.Cell.OwningRow;
			CyProjTVTextBoxCell projCell = GetProjectCell(row);
			switch (col.Name) {
				case ProjColName:
					// If we're editing this cell, do nothing since the name cannot be changed
					break;

				case ComponentColName:
					UpdateComponentDep(projCell.ProjectName, IsOfDependencyType(CyPrjMgmtDependencyType.Component, row));
					break;

				case CodeColName:
					UpdateCodeDep(projCell.ProjectName, IsOfDependencyType(CyPrjMgmtDependencyType.Code, row));
					break;
			}
		}

		/// <summary>
		/// Creates a name for a non-existant project
		/// </summary>
		/// <returns>The path</returns>
		private string CreatePrjName(string colName) {
			CyErr err;
			string path = CyPrjMgmtPrjFactory.MakeProjectName(Path.GetTempPath(), colName, CyPrjType.DESIGN, out err);
			return path;
		}

		/// <summary>
		/// Called when the new entry button is pushed
		/// </summary>
		private void m_newEntryButton_Click(object sender, EventArgs e) {
			using (OpenFileDialog fileDlg = new OpenFileDialog()) {
				fileDlg.RestoreDirectory = true;
				fileDlg.CheckFileExists = true;
				fileDlg.CheckPathExists = true;
				fileDlg.Filter = String.Format(CyPrjMgmtResource.ProjectFilesFilter, ".cyprj");
				fileDlg.Multiselect = false;
				Properties.CyNewProjectDialogSettings settings = CyApp.AquireSettings<Properties.CyNewProjectDialogSettings>();
				fileDlg.InitialDirectory = settings.DefaultLocation;
				fileDlg.RestoreDirectory = true;

				if (fileDlg.ShowDialog() == DialogResult.OK) {
                    string dependency = CyPathUtil.MakeSlashesUniform(fileDlg.FileName);

					if (AlreadyInTable(dependency)) {
						prj.ProjDepAlreadyAdded(CyApp.CurrentMsgMgr, dependency);
					}
					else if (CyBasic.StringEqual(m_owningPrjCanonicalPath, dependency)) {
						prj.CantAddSelfAsProjDep(CyApp.CurrentMsgMgr, dependency);
					}
					else {
						// At this point, we need to compute the index of where we want to insert the dependency...right above the currently selected
						// row (or the first row if there's no selection)
						ICyComponentManager depProj;
						// The new row goes above the selected row, so it takes the selected row's
						// index. With no selection it goes at index 0.
						int ndx = m_table.Selection.SelectedItem != null ? m_table.Selection.SelectedItem.Index : 0;
						// Bounds updates are suspended around the insert and the prompt, as
						// _addDep's remarks require. The readonly refresh runs only after
						// resuming.
						m_table.SuspendBoundsUpdates();
						if (_addDep(dependency, true, true, ndx, out depProj)) {
							// Moves the current cell to the new row, so sub-dependencies prompted
							// next are placed right under it.
							m_table.CurrentCell = m_table.Rows[ndx].Cells[0];
							PromptUserAboutSubDependencies(depProj);
						}
						m_table.ResumeBoundsUpdates();
						UpdateCellsReadonlyStatus();
					}
				}
			}
		}

        /// <summary>
        /// Adds a dependency to the table
        /// </summary>
        /// <param name="canonicalName">The canonical name of the project</param>
        /// <param name="componentDep">True if the project should be set to component dependency, false otherwise</param>
        /// <param name="codeDep">True if the project should be set to code dependency, false otherwise</param>
        /// <param name="index">The index where to add the new row</param>
        /// <returns>True if the componentDep and codeDep are as expected, false otherwise</returns>
        /// <remarks>
        /// When dependencies are added to the table, bounds updates are supressed.  However, if calling this method explicitly, one should
        /// perform the supress/resume bounds updates within the calling method for the result to be properly seen in the table.
        /// </remarks>
        private bool _addDep(string canonicalName, bool componentDep, bool codeDep, int index, out ICyComponentManager depProj) {
            // To be safe, (the old code forgot to do this), we create dependency lists for this project if they don't already exist
            depProj = null;
            bool syncedComponentDep = componentDep;
            bool syncedCodeDep = codeDep;

            // Both maps must hold an entry for the new project before any IsDependentOn or
            // AddDependency call on it. The component map is seeded with the project's own
            // dependency list when it loads as an ICyComponentManager, otherwise with an empty
            // list. The code map is always seeded empty.
            if (!m_componentDepList.ContainsProject(canonicalName)) {
                CyPrjMgmtPrjFactory fac = CyPrjMgmtPrjFactory.GetAppPlugin();
                CyRsltOrErr<CyPrjMgmtProject> projRslt = fac.GetProjectInstance(canonicalName, false);
                if (projRslt.IsOk && projRslt.Value is ICyComponentManager) {
                    ICyComponentManager tmp = (ICyComponentManager)projRslt.Value;
					m_componentDepList.AddProject(canonicalName, tmp.GetDependencyListCopy());
                }
                else {
                    m_componentDepList.AddProject(canonicalName, new string[0]);
                }
            }
            if (!m_codeDepList.ContainsProject(canonicalName)) {
                m_codeDepList.AddProject(canonicalName, new string[0]);
            }

            // Let's verify that we can add the dependents before we do
            if (componentDep) {
                // If the chosen project already depends on the owning project, making the owner
                // depend on it would form a cycle. The box is then shown unchecked, and both the
                // requested and synced flags are cleared so the return value still reports true.
                if (!m_componentDepList.IsDependentOn(canonicalName, m_owningPrjCanonicalPath)) {
                    syncedComponentDep = m_componentDepList.AddDependency(m_owningPrjCanonicalPath, canonicalName).IsOk;
                }
                else {
                    syncedComponentDep = false;
                    componentDep = false;   // Cause it's already dep, seeing that you can make it dep
                }
            }
            if (codeDep) {
                if (!m_codeDepList.IsDependentOn(canonicalName, m_owningPrjCanonicalPath)) {
                    syncedCodeDep = m_codeDepList.AddDependency(m_owningPrjCanonicalPath, canonicalName).IsOk;
                }
                else {
                    syncedCodeDep = false;
                    codeDep = false;	// Cause it's already dep, seeing that you can make it dep
                }
            }

            CyTableViewRow newRow = CreateRowFromDep(canonicalName, componentDep, codeDep);
            m_table.Rows.Insert(index, newRow);

            CyProjTVTextBoxCell projCell = GetProjectCell(newRow);
            // Null when the project did not load or is not an ICyComponentManager;
            // PromptUserAboutSubDependencies then does nothing.
            depProj = projCell.Tag as ICyComponentManager;
            UpdateButtonsEnabledStates();

            // True only when every requested flag was actually recorded in its map. A refused
            // AddDependency makes the synced flag differ from the requested one, and the caller
            // then skips the sub-dependency prompt. The row is inserted either way, showing the
            // requested check states.
            return syncedComponentDep == componentDep && syncedCodeDep == codeDep;
        }

		/// <summary>
		/// Called when the component dependency check is changed
		/// </summary>
		private bool UpdateComponentDep(string canonicalName, bool check) {
			bool retVal = UpdateDep(canonicalName, check, ComponentColName, m_componentDepList);

			if (retVal) {
				if (check) {
					// Let's attempt to grab a sub-dependency list and see if we want to automatically add those as component deps too
					CyTableViewRow associatedRow = GetAssociatedRow(canonicalName);
					CyProjTVTextBoxCell projCell = GetProjectCell(associatedRow);
					ICyComponentManager depProj = projCell.Tag as ICyComponentManager;

					// This is in a new method so it can be overridden by subclasses
					PromptUserAboutSubDependencies(depProj);

					// Since this can change things, let's re-execute the readonly logic just in case
					UpdateCellsReadonlyStatus();
				}
			}

			return retVal;
		}

		/// <summary>
		/// Called when the code dependency check is changed
		/// </summary>
		private bool UpdateCodeDep(string canonicalName, bool check) {
			return UpdateDep(canonicalName, check, CodeColName, m_codeDepList);
		}

		/// <summary>
		/// Updates the readonly checkbox status on a specific named cell
		/// </summary>
		private bool UpdateDep(string canonicalName, bool check, string colName, CyProjectDependencyMap list) {
			CyTableViewRow row = GetAssociatedRow(canonicalName);
			// Reads the owner's full set with All flags, not only user-set ones, to decide whether
			// to add or remove.
			CyRsltOrErr<ISet<string>> projDeps = list.GetDependencySet(m_owningPrjCanonicalPath, CyPrjMgmtDependencySetFlags.All);
			if (projDeps.IsNotOk) {
				// This shouldn't be hit due to us checking this in the readonly check
				return false;
			}

			bool sendSuccess = false;
            if (check) {
                // Checking a project that is already in the owner's set adds nothing and leaves
                // sendSuccess false, so the box is drawn unchecked.
                if (!projDeps.Value.Contains(canonicalName)) {
                    sendSuccess = list.AddDependency(m_owningPrjCanonicalPath, canonicalName).IsOk;
                }
            }
            else {
                sendSuccess = true;
                if (projDeps.Value.Contains(canonicalName)) {
                    sendSuccess = list.RemoveDependency(m_owningPrjCanonicalPath, canonicalName).IsOk;
                }
            }

			CyTableViewCheckBoxCell props = row.Cells[colName] as CyTableViewCheckBoxCell;

			// The handler is detached while the checkbox is set from code. Otherwise setting
			// Checked would re-enter m_table_CellValueChanged and call UpdateDep again.
			m_table.CellValueChanged -= m_table_CellValueChanged;
			// The box ends up checked only when the map now records the dependency. A failed add
			// leaves it unchecked. Unchecking always shows unchecked, even if RemoveDependency
			// failed.
			props.Checked = check ? sendSuccess : false;
			m_table.CellValueChanged += m_table_CellValueChanged;

			// This can open up other sub-dependencies being valid
			UpdateCellsReadonlyStatus();

			// Returns true whenever the owner's dependency set could be read, whether or not the
			// add or remove succeeded. UpdateComponentDep relies on this to decide whether to
			// prompt.
			return true;
		}

		/// <summary>
		/// Checks with the user/prompts about sub dependencies of other created projects
		/// </summary>
		/// <param name="depProj">The project to check sub-dependencies on</param>
		private void PromptUserAboutSubDependencies(ICyComponentManager depProj) {
            if (depProj != null) {
                IEnumerable<string> subProjs;
				if (m_componentDepList.ContainsProject(depProj.VirtualName)) {
		            // A project already in the map uses the map's user-level set, which may have
		            // been edited here, rather than the set stored in the project.
		            var subProjsTmp = m_componentDepList.GetDependencySet(depProj.VirtualName, CyPrjMgmtDependencySetFlags.User);
		            subProjs = subProjsTmp.IsOk ? subProjsTmp.Value : null;
	            }
	            else {
		            subProjs = depProj.GetComponentDependencies(CyPrjMgmtDependencySetFlags.User);
	            }

				// Check for which sub dependencies are allowed to be added
                List<string> possibleSubDeps = new List<string>();
                foreach (string sub in subProjs) {
					// Only sub-dependencies the map would accept for the owner are offered in the
					// dialog.
					if (m_componentDepList.VerifyCanAddDependency(m_owningPrjCanonicalPath, sub).IsOk) {
                        possibleSubDeps.Add(sub);
                    }
                }

				// If there's subdependency projects we can add
                if (possibleSubDeps.Count > 0) {
                    using (CySubDepDialog subDepDlg = new CySubDepDialog(possibleSubDeps)) {
                        if (subDepDlg.ShowDialog() == DialogResult.OK) {
                            List<string> newCheckedProjs = new List<string>(subDepDlg.CheckedProjects);

                            List<string> addableItems = new List<string>();
                            foreach (string s in newCheckedProjs) {
                                if (AlreadyInTable(s)) {
									// Sub-dependencies already listed are just checked as
									// components, which can prompt again for their own
									// sub-dependencies.
									UpdateComponentDep(s, true);
                                }
                                else {
                                    // Inserting at the front reverses the checked order. Each item
                                    // is later inserted at the same index, which reverses it
                                    // again. For example, checked A,B,C become C,B,A here;
                                    // inserting each at ndx gives A,B,C in the table.
                                    addableItems.Insert(0, s);
                                }
                            }

							// Compute the correct row here (right under the currently selected (or the first row if there's none selected)
							int ndx = m_table.Selection.SelectedItem != null ? m_table.Selection.SelectedItem.Index + 1: 0;
							foreach (string dep in addableItems) {
                                ICyComponentManager subDepProj;
								_addDep(dep, true, false, ndx, out subDepProj);
                            }
                        }
                    }
                }
            }
		}

		/// <summary>
		/// Called when the remove entry button is clicked
		/// </summary>
		private void m_removeEntryButton_Click(object sender, EventArgs e) {
			CyProjTVTextBoxCell projCell = GetProjectCell(m_table.Selection.SelectedItem);

			if (IsOfDependencyType(CyPrjMgmtDependencyType.Component, projCell.OwningRow)) {
				// The maps are updated before the row goes, because IsOfDependencyType reads the
				// row's checkboxes.
				m_componentDepList.RemoveDependency(m_owningPrjCanonicalPath, projCell.ProjectName);
			}
			if (IsOfDependencyType(CyPrjMgmtDependencyType.Code, projCell.OwningRow)) {
				m_codeDepList.RemoveDependency(m_owningPrjCanonicalPath, projCell.ProjectName);
			}

			// Let's get the index where the row is going to be removed from...it's going to be the row's index, because after deletion, the row with index
			// index+1 will then be at index, assuming that there's a row afterwards
			int ndx = m_table.Selection.SelectedItem.Index;

			m_table.DeleteSelectedRows(true);

			if (m_table.Rows.Count > ndx) {
				m_table.CurrentCell = m_table.Rows[ndx].Cells[0];
			}
			else if (m_table.Rows.Count > 0) {
				m_table.CurrentCell = m_table.Rows[m_table.Rows.Count - 1].Cells[0];
			}
			

			m_table.Select();
			OnDependenciesChanged(EventArgs.Empty);
		}

		/// <summary>
		/// Called when the move entry down button is clicked
		/// </summary>
		private void m_moveEntryDownButton_Click(object sender, EventArgs e) {
			CyTableViewRow fromRow = m_table.Selection.SelectedItem;
			int startNdx = fromRow.Index;
			m_table.Rows.Remove(fromRow);
			// After the removal, startNdx + 1 is one slot below the original position. The button
			// is enabled only when the row is not last, so the index stays in range.
			m_table.Rows.Insert(startNdx + 1, fromRow);
			m_table.CurrentCell = fromRow.Cells[0];
			m_table.Select();

			OnDependenciesChanged(EventArgs.Empty);
		}

		/// <summary>
		/// Called when the "move entry up" button is clicked
		/// </summary>
		private void m_moveEntryUpButton_Click(object sender, EventArgs e) {
			CyTableViewRow fromRow = m_table.Selection.SelectedItem;
			int startNdx = fromRow.Index;
			m_table.Rows.Remove(fromRow);
			// The up button is enabled only when the row index is above 0, so startNdx - 1 is
			// never negative.
			m_table.Rows.Insert(startNdx - 1, fromRow);
			m_table.CurrentCell = fromRow.Cells[0];
			m_table.Select();
			OnDependenciesChanged(EventArgs.Empty);
		}

		/// <summary>
		/// Event called when the selection has changed on this control
		/// </summary>
		private void Selection_SelectionChanged(object sender, CyTableViewSelectionEventArgs<CyTableViewRow> e) {
			UpdateButtonsEnabledStates();
		}

		/// <summary>
		/// Updates the enabled states of the buttons on this form
		/// </summary>
		private void UpdateButtonsEnabledStates() {
			m_newEntryButton.Enabled = true;
			// With no selected row, only adding is possible.
			if (m_table.Selection.SelectedItem == null) {
				m_removeEntryButton.Enabled = false;
				m_moveEntryDownButton.Enabled = false;
				m_moveEntryUpButton.Enabled = false;
				return;
			}

			CyProjTVTextBoxCell projCell = GetProjectCell(m_table.Selection.SelectedItem);
			m_moveEntryDownButton.Enabled = m_table.Selection.SelectedItem.Index < m_table.Rows.Count - 1;
			m_moveEntryUpButton.Enabled = m_table.Selection.SelectedItem.Index > 0;
			// Rows listed as required entries cannot be removed. m_requiredEntries is null until
			// SetDependencies runs, which is why this check comes after the null-selection return.
			m_removeEntryButton.Enabled = !m_requiredEntries.Contains(projCell.ProjectName);
		}

		/// <summary>
		/// Prepends a tooltip to the beginning of the tooltip on a canonical name.  
		/// </summary>
		/// <param name="canonicalName">The canonical name of the project</param>
		/// <param name="toolTipAddition">The tooltip to append</param>
		public void PrependToToolTip(string canonicalName, string toolTipAddition) {
			CyTableViewRow associatedRow = GetAssociatedRow(canonicalName);
			if (associatedRow != null) {
				CyProjTVTextBoxCell projCell = GetProjectCell(associatedRow);
				// The new text goes first, on its own line above any existing tooltip text.
				projCell.ToolTipText = String.Format("{0}{1}{2}", toolTipAddition, Environment.NewLine, projCell.ToolTipText);
			}
		}

		/// <summary>
		/// Gets teh error text for a particular project
		/// </summary>
		/// <param name="canonicalName">The canonical name of the project</param>
		/// <returns>The error text or empty string if there isn't any</returns>
		public string GetErrorText(string canonicalName) {
			CyTableViewRow associatedRow = GetAssociatedRow(canonicalName);
			if (associatedRow != null) {
				CyProjTVTextBoxCell projCell = GetProjectCell(associatedRow);
				return projCell.ErrorText;
			}
			// An unknown project name gives an empty string, not null.
			return String.Empty;
		}

		/// <summary>
		/// Sets the error text for a particular project
		/// </summary>
		/// <param name="canonicalName">The canonical name of the project</param>
		/// <param name="errText">The error text to set</param>
		public void SetErrorText(string canonicalName, string errText) {
			CyTableViewRow associatedRow = GetAssociatedRow(canonicalName);
			if (associatedRow != null) {
				CyProjTVTextBoxCell projCell = GetProjectCell(associatedRow);
				projCell.ErrorText = errText;
			}
		}

		/// <summary>
		/// Given a canonical name, it returns the row this column is associated with
		/// </summary>
		/// <param name="canonicalName">The name of the canonical project</param>
		/// <returns>The associated row or NULL if it can't be found</returns>
		private CyTableViewRow GetAssociatedRow(string canonicalName) {
			foreach (CyTableViewRow row in m_table.Rows) {
				CyProjTVTextBoxCell projCell = GetProjectCell(row);
				if (CyBasic.StringEqual(projCell.ProjectName, canonicalName)) {
					return row;
				}
			}
			return null;
		}

		/// <summary>
		/// Pulls the project cell from within the row
		/// </summary>
		/// <param name="row">The row to get the project cell from</param>
		private CyProjTVTextBoxCell GetProjectCell(CyTableViewRow row) {
			return row.Cells[ProjColName] as CyProjTVTextBoxCell;
		}

		/// <summary>
		/// Verifies that a particular row is the type of dependency passed in
		/// </summary>
		/// <param name="type">The type of dependency to check for</param>
		/// <param name="row">The row to check</param>
		/// <returns>True if it is</returns>
		private static bool IsOfDependencyType(CyPrjMgmtDependencyType type, CyTableViewRow row) {
			string colName = (type == CyPrjMgmtDependencyType.Code ? CodeColName : ComponentColName);
			CyTableViewCheckBoxCell cell = row.Cells[colName] as CyTableViewCheckBoxCell;

			// A checked but readonly box does not count, so GetDependencies and UnusedDependencies
			// follow what the user can actually toggle.
			return !cell.Readonly && cell.Checked;
		}

		/// <summary>
		/// Creates a table view row from a dependency and its values
		/// </summary>
		/// <param name="depPath">The path to the dependent project</param>
		/// <param name="isComponent">true if this project is a component dependency, false otherwise</param>
		/// <param name="isCode">true if this project is a code dependency, false otherwise</param>
		/// <returns>The created CyTableView with this row</returns>
		private CyTableViewRow CreateRowFromDep(string depPath, bool isComponent, bool isCode) {
			CyTableViewRow row = new CyTableViewRow();
			row.Selectable = Editable;

			CyRsltOrErr<CyPrjMgmtProject> projInst = GetProjectInst(depPath);

			// Note that GetProjectInstance creates the instance if it doesn't already exist...this is what we want, as the caller can take ownership of this and make it
			// a dependency
			CyProjTVTextBoxCell name = projInst.IsNotOk ? new CyProjTVTextBoxCell(depPath, projInst.Error.Message) : new CyProjTVTextBoxCell(projInst.Value);
			row.Cells.Add(name);

			CyTableViewCheckBoxCell compCheckBox;
			CyTableViewCheckBoxCell codeCheckBox;
			if (Editable) {
				compCheckBox = new CyDepTVCheckBoxCell();
				codeCheckBox = new CyDepTVCheckBoxCell();
			}
			else {
				compCheckBox = new CyTableViewCheckBoxCell(false);
				compCheckBox.CellStyle = new CyTableViewStyle();
				compCheckBox.CellStyle.ShowDisabledOnReadonly = true;

				codeCheckBox = new CyTableViewCheckBoxCell(false);
				codeCheckBox.CellStyle = new CyTableViewStyle();
				codeCheckBox.CellStyle.ShowDisabledOnReadonly = true;
			}

			compCheckBox.Checked = isComponent;
			row.Cells.Add(compCheckBox);

			codeCheckBox.Checked = isCode;
			row.Cells.Add(codeCheckBox);

			// For a project that failed to load, the boxes cannot be checked. A box that starts
			// checked stays writable so it can still be cleared; an unchecked one is readonly.
			if (Editable && projInst.IsNotOk) {
				((CyDepTVCheckBoxCell)compCheckBox).Checkable = false;
				((CyDepTVCheckBoxCell)codeCheckBox).Checkable = false;

				compCheckBox.Readonly = !compCheckBox.Checked;
				codeCheckBox.Readonly = !codeCheckBox.Checked;
			}
			return row;
		}

		#region DependenciesChanged
		private event EventHandler m_dependenciesChanged;
		/// <summary>
		/// Event that is called anytime the dependencies are changed
		/// </summary>
		public event EventHandler DependenciesChanged {
			add {
				// Subscription changes are serialized on m_lock.
				lock (m_lock) {
					m_dependenciesChanged += value;
				}
			}
			remove {
				lock (m_lock) {
					m_dependenciesChanged -= value;
				}
			}
		}

		/// <summary>
		/// Raises the DependenciesChanged event.
		/// </summary>
		/// <remarks>
		/// There are no derived class notes for this event.
		/// </remarks>
		/// <param name="e">The EventArgs object.  There is no event data for this event.</param>
		protected virtual void OnDependenciesChanged(EventArgs e) {
			CyBasic.RaiseEvent(m_dependenciesChanged, this, e);
		}
		#endregion

		#region Static Methods
        /// <summary>
        /// Gets the list of dependencies in the proper add order.  The order is component deps -> code deps not already listed
        /// -> unused deps not already listed -> required entries not already listed.  This ensures that component/code
        /// dependencies are seen before unused dependencies, all while preserving the order of those dependencies as listed in preference files/
        /// projects.
        /// </summary>
        /// <param name="componentDeps">The list of component dependencies in the proper order</param>
        /// <param name="codeDeps">The list of code dependencies in the proper order</param>
        /// <param name="unusedDeps">The list of unused dependencies in the proper order</param>
        /// <param name="requiredEntries">The list of required entries</param>
        /// <returns>The ordered list of dependencies to add</returns>
		public static List<string> GetDepsInOrder(IEnumerable<string> componentDeps, IEnumerable<string> codeDeps, IEnumerable<string> unusedDeps, IEnumerable<string> requiredEntries) {
            // Component dependencies keep their full order, duplicates included. Later lists only
            // add names not already present, ignoring case. For example, component A,B, code B,C,
            // unused A,D and required E give A,B,C,D,E.
            List<string> ret = new List<string>();
            ret.AddRange(componentDeps);

            foreach (string item in codeDeps) {
				if (!CyBasic.ListContainsStringCaseInsensitive(ret, item)) {
					ret.Add(item);
				}
            }

            foreach (string item in unusedDeps) {
				if (!CyBasic.ListContainsStringCaseInsensitive(ret, item)) {
					ret.Add(item);
				}
            }

            foreach (string item in requiredEntries) {
				if (!CyBasic.ListContainsStringCaseInsensitive(ret, item)) {
					ret.Add(item);
				}
			}

            return ret;
        }
		#endregion

		#region Overrides
		/// <summary>
		/// Called when the class is being disposed
		/// </summary>
		protected override void Dispose(bool disposing) {
			// Destroy our stuff first...
			if (disposing) {
				// Handlers and the tooltip are released before the designer components and the
				// base control are disposed.
				PerformDispose();
			}

			// Then dispose of theirs
			if (disposing && (components != null)) {
				components.Dispose();
			}

			// And finally call the base class
			base.Dispose(disposing);
		}
		#endregion
	}
}
