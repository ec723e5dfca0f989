/*
 * Provides a WinForms panel that gathers find and replace input: find text, replace text, scope,
 * search options, match type, file types and result options. It raises
 * FindReplaceOperationRequested with a CyFindReplaceRequest built from those inputs. The host
 * fills the panel through Initialize, UpdateScope or UpdateStateAndScope. The stored state and the
 * selected scope then drive UpdateControlStates, which asks CyFindReplaceRequest which operations
 * and options are supported (shown) and valid (enabled). Two operations share each top button, and
 * the one currently shown is held in the button's Tag. Refreshes are held back through
 * m_suspendUpdateControlStates while a bulk update runs.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using NorleNo.Common.Base;
using NorleNo.Common.Base.Controls;
using System.IO;

namespace NorleNo.Framework.FindReplace
{
	public class CyFindReplaceControl : UserControl
	{
		#region Variables
		/// <summary>
		/// Set only by Initialize and UpdateStateAndScope; until one of them runs, it holds the
		/// enum's default value, so the constructor's first refresh is based on that value.
		/// </summary>
		private CyFindReplaceState m_state;
		private ToolTip m_tooltip;
		/// <summary>
		/// Used only to decide which option controls are shown and enabled; GetSearchOptions reads
		/// the checkboxes directly, not through this map.
		/// </summary>
		private Dictionary<CyFindReplaceSearchOptions, Control> m_searchOptionMap;
		/// <summary>
		/// Several keys point at the same button, so a button's meaning depends on which of its
		/// operations the current state supports.
		/// </summary>
		private Dictionary<CyFindReplaceOperation, Button> m_operationMap;
		/// <summary>
		/// Each operation that appears in the button map needs an entry here, or
		/// UpdateOperationStates skips it and never shows its button.
		/// </summary>
		private Dictionary<CyFindReplaceOperation, string> m_operationTextMap;
		/// <summary>
		/// RESULT_WINDOW_1 and RESULT_WINDOW_2 map to radio buttons in the same container, so
		/// checking one clears the other.
		/// </summary>
		private Dictionary<CyFindReplaceResultOptions, Control> m_resultOptionMap;
		/// <summary>
		/// Shared by Initialize, UpdateScope and UpdateStateAndScope so that nested calls hold off
		/// the refresh; the TextChanged handler checks IsSuspended on it.
		/// </summary>
		private CySuspendResumeMethod m_suspendUpdateControlStates;
		#endregion

		public CyFindReplaceControl()
		{
			InitializeComponent();
			
			// Must exist before the handlers below are attached, because they call it as soon as a
			// combo changes.
			m_suspendUpdateControlStates = new CySuspendResumeMethod();

			m_searchOptionMap = new Dictionary<CyFindReplaceSearchOptions, Control>();
			m_searchOptionMap.Add(CyFindReplaceSearchOptions.MATCH_CASE, m_findOptionMatchCaseCheckBox);
			m_searchOptionMap.Add(CyFindReplaceSearchOptions.MATCH_WHOLE_WORD, m_findOptionMatchWholeWordCheckBox);
			m_searchOptionMap.Add(CyFindReplaceSearchOptions.SEARCH_BACKWARDS, m_findOptionSearchUpCheckBox);
			m_searchOptionMap.Add(CyFindReplaceSearchOptions.SEARCH_HIDDEN_TEXT, m_findOptionSearchHiddenCheckBox);
			// The sub-folders checkbox sits outside the find-options group but is still shown,
			// hidden and enabled by the same search-option loop.
			m_searchOptionMap.Add(CyFindReplaceSearchOptions.SEARCH_SUB_FOLDERS, m_searchSubFoldersCheckBox);
			
			m_operationMap = new Dictionary<CyFindReplaceOperation, Button>();
			m_operationMap.Add(CyFindReplaceOperation.FIND_NEXT, m_topLeftButton);
			// FIND_NEXT and FIND_ALL share the top-left button; whichever one the current state
			// supports sets its Text and Tag.
			m_operationMap.Add(CyFindReplaceOperation.FIND_ALL, m_topLeftButton);
			m_operationMap.Add(CyFindReplaceOperation.REPLACE, m_topRightButton);
			// REPLACE and BOOKMARK_ALL share the top-right button in the same way.
			m_operationMap.Add(CyFindReplaceOperation.BOOKMARK_ALL, m_topRightButton);
			m_operationMap.Add(CyFindReplaceOperation.REPLACE_ALL, m_replaceAllButton);
			m_operationMap.Add(CyFindReplaceOperation.SKIP_FILE, m_skipFileButton);

			m_operationTextMap = new Dictionary<CyFindReplaceOperation, string>();
			m_operationTextMap.Add(CyFindReplaceOperation.FIND_NEXT, Resource1.FindNext);
			m_operationTextMap.Add(CyFindReplaceOperation.FIND_ALL, Resource1.FindAll);
			m_operationTextMap.Add(CyFindReplaceOperation.REPLACE, Resource1.Replace);
			m_operationTextMap.Add(CyFindReplaceOperation.BOOKMARK_ALL, Resource1.BookmarkAll);
			m_operationTextMap.Add(CyFindReplaceOperation.REPLACE_ALL, Resource1.ReplaceAll);
			m_operationTextMap.Add(CyFindReplaceOperation.SKIP_FILE, Resource1.SkipFile);

			m_resultOptionMap = new Dictionary<CyFindReplaceResultOptions, Control>();
			m_resultOptionMap.Add(CyFindReplaceResultOptions.RESULT_WINDOW_1, m_resultsOptionWindow1RadioButton);
			m_resultOptionMap.Add(CyFindReplaceResultOptions.RESULT_WINDOW_2, m_resultsOptionWindow2RadioButton);
			m_resultOptionMap.Add(CyFindReplaceResultOptions.FILE_NAMES_ONLY, m_resultsOptionFileNamesOnlyCheckBox);
			m_resultOptionMap.Add(CyFindReplaceResultOptions.OPEN_MODIFIED_FILES_AFTER_REPLACE_ALL, m_resultsOptionKeepModifiedFilesOpenCheckBox);

			// The layout of this control relies on the collapsible control's collapse state
			// to inform the layout when the collapse state changes so that the table layout can be updated
			// to account for the new non-collapsed/collapsed sizes.  Collapsing the given collapsible group
			// should not collapse the parent since this control already informs the parent container
			// when the collapsed state changes.
			m_findOptionsCollapsibleGroup.CollapseParentWithGroup = false;
			m_resultOptionsCollapsibleGroup.CollapseParentWithGroup = false;

			// The collapse handlers are attached further down, so restoring the saved state here
			// neither raises ParentSizeChangeRequested nor writes the settings back.
			m_findOptionsCollapsibleGroup.Collapsed = FindReplaceSettings.SearchOptionsCollapsed;
			m_resultOptionsCollapsibleGroup.Collapsed = FindReplaceSettings.ResultOptionsCollapsed;

			// Owned by this control and disposed in PerformDispose.
			m_tooltip = new ToolTip();
			m_tooltip.SetToolTip(m_findExpressionBuilderButton, Resource1.ExpressionBuilder);
			m_tooltip.SetToolTip(m_replaceExpressionBuilderButton, Resource1.ExpressionBuilder);

			m_findExpressionBuilderButton.FlatStyle = FlatStyle.Standard;
			m_replaceExpressionBuilderButton.FlatStyle = FlatStyle.Standard;
			m_scopeFolderBrowseButton.Description = "Select the folder to search in.";

			// REGEX is added first, so the SelectedIndex of 0 below makes regular expressions the
			// default choice once the Use box is checked.
			m_findOptionUseComboBox.Items.Add(new CyComboItem<CyFindReplaceUseType>(CyFindReplaceUseType.REGEX, Resource1.RegularExpressions));
            m_findOptionUseComboBox.Items.Add(new CyComboItem<CyFindReplaceUseType>(CyFindReplaceUseType.WILDCARD, Resource1.Wildcards));
            
			m_findOptionUseComboBox.SelectedIndex = 0;
			// While the Use checkbox is unchecked, the type combo and both expression builder
			// buttons stay disabled, so the builder menus only open in wildcard or regex mode.
			m_findOptionUseComboBox.DataBindings.Add(new Binding("Enabled", m_findOptionUseCheckBox, "Checked"));

			m_findExpressionBuilderButton.DataBindings.Add(new Binding("Enabled", m_findOptionUseCheckBox, "Checked"));
			m_replaceExpressionBuilderButton.DataBindings.Add(new Binding("Enabled", m_findOptionUseCheckBox, "Checked"));

			m_findComboBox.AutoSelectOff();

			// Every handler attached here is removed again in PerformDispose.
			m_scopeComboBox.SelectedValueChanged += new EventHandler(m_scopeComboBox_SelectedValueChanged);
			m_findComboBox.TextChanged += new EventHandler(m_findComboBox_TextChanged);
			m_scopeComboBox.Validated += new EventHandler(m_scopeComboBox_Validated);
			m_scopeFolderBrowseButton.Selected += new EventHandler<CySelectedEventArgs>(m_scopeFolderBrowseButton_Selected);

			m_topLeftButton.Click += new EventHandler(button_Click);
			m_topRightButton.Click += new EventHandler(button_Click);
			m_skipFileButton.Click += new EventHandler(button_Click);
			m_replaceAllButton.Click += new EventHandler(button_Click);

			m_findOptionExtensionsComboBox.Validating += new CancelEventHandler(m_findOptionExtensionsComboBox_Validating);

			m_findOptionsCollapsibleGroup.CollapsedStateChanged += new EventHandler(collapsibleGroup_CollapsedStateChanged);
			m_resultOptionsCollapsibleGroup.CollapsedStateChanged += new EventHandler(collapsibleGroup_CollapsedStateChanged);

			m_findExpressionBuilderButton.Click += new EventHandler(m_findExpressionBuilderButton_Click);
			m_replaceExpressionBuilderButton.Click += new EventHandler(m_replaceExpressionBuilderButton_Click);

			// Brings visibility and enablement in line with the default state before the host
			// calls Initialize.
			UpdateControlStates();
		}

		/// <summary>
		/// The top-left button is made the form's AcceptButton each time the control is shown, so
		/// Enter runs its current operation.
		/// </summary>
		protected override void OnVisibleChanged(EventArgs e)
		{
			// The base call comes first so that the rest of this method sees the updated Visible
			// value.
			base.OnVisibleChanged(e);
			if (Visible)
			{
				// Make the top left button the default button of the hosting form.
				Form form = FindForm();
				if (form != null)
				{
					form.AcceptButton = m_topLeftButton;
				}
			}
		}

		/// <summary>
		/// Offers the tokens \0 to \9 for the replace text; none of them wraps the selection, so
		/// each one simply replaces the selected text at the caret.
		/// </summary>
		void m_replaceExpressionBuilderButton_Click(object sender, EventArgs e)
		{
			// Ensure the replace combo box is focused so we know where to insert the given expression operators.
			if (!m_replaceComboBox.ContainsFocus)
			{
				m_replaceComboBox.Focus();
			}

			// A new menu is built on every click and disposed after it closes, so its items always
			// point at the current combo box.
			ContextMenuStrip contextMenu = new ContextMenuStrip();
			contextMenu.ShowCheckMargin = false;
			contextMenu.ShowImageMargin = false;

			AddMenuItem(contextMenu, m_replaceComboBox, false, "\\0", Resource1.ReplaceExprFindWhat);
			AddMenuItem(contextMenu, m_replaceComboBox, false, "\\1", Resource1.ReplaceExprTagged1);
			AddMenuItem(contextMenu, m_replaceComboBox, false, "\\2", Resource1.ReplaceExprTagged2);
			AddMenuItem(contextMenu, m_replaceComboBox, false, "\\3", Resource1.ReplaceExprTagged3);
			AddMenuItem(contextMenu, m_replaceComboBox, false, "\\4", Resource1.ReplaceExprTagged4);
			AddMenuItem(contextMenu, m_replaceComboBox, false, "\\5", Resource1.ReplaceExprTagged5);
			AddMenuItem(contextMenu, m_replaceComboBox, false, "\\6", Resource1.ReplaceExprTagged6);
			AddMenuItem(contextMenu, m_replaceComboBox, false, "\\7", Resource1.ReplaceExprTagged7);
			AddMenuItem(contextMenu, m_replaceComboBox, false, "\\8", Resource1.ReplaceExprTagged8);
			AddMenuItem(contextMenu, m_replaceComboBox, false, "\\9", Resource1.ReplaceExprTagged9);

			// Dispose is queued with BeginInvoke so the strip is not destroyed while it is still
			// raising its own Closed event.
			contextMenu.Closed += (s, a) => BeginInvoke(new MethodInvoker(contextMenu.Dispose));
			// The menu opens at the button's right edge, level with its top.
			contextMenu.Show(m_replaceExpressionBuilderButton, m_replaceExpressionBuilderButton.Width, 0);
		}

		/// <summary>
		/// The items depend on GetUseType; LITERAL yields an empty menu, though the data binding
		/// keeps this button disabled whenever the Use box is unchecked.
		/// </summary>
		void m_findExpressionBuilderButton_Click(object sender, EventArgs e)
		{
			// Ensure the find what combo box is focused so we know where to insert the given expression operators.
			if (!m_findComboBox.ContainsFocus)
			{
				m_findComboBox.Focus();
			}

			ContextMenuStrip contextMenu = new ContextMenuStrip();
			contextMenu.ShowCheckMargin = false;
			contextMenu.ShowImageMargin = false;

			switch (GetUseType())
			{
				case CyFindReplaceUseType.WILDCARD:
					// With wrapping on, a selection "ab" becomes "(ab)*", so the quantifier
					// applies to the whole selection rather than its last character.
					AddMenuItem(contextMenu, m_findComboBox, true, "*", "* " + Resource1.WildZeroOrMore);
					AddMenuItem(contextMenu, m_findComboBox, false, "?", "? " + Resource1.WildSingleChar);
					AddMenuItem(contextMenu, m_findComboBox, false, "#", "# " + Resource1.WildSingleDigit);
					// The start/end overload encloses the selection, so "abc" becomes "[abc]".
					AddMenuItem(contextMenu, m_findComboBox, "[", "]", "[] " + Resource1.WildCharInSet);
					AddMenuItem(contextMenu, m_findComboBox, "[!", "]", "[!] " + Resource1.WildCharNotInSet);
					AddMenuItem(contextMenu, m_findComboBox, false, "\\", "\\ " + Resource1.WildEscapeChar);
					break;
				case CyFindReplaceUseType.REGEX:
					AddMenuItem(contextMenu, m_findComboBox, false, ".", ". " + Resource1.RegExSingleCharacter);
					AddMenuItem(contextMenu, m_findComboBox, true, "*", "* " + Resource1.RegExZeroOrMore);
					// Like "*", "+" wraps a non-empty selection in parentheses first.
					AddMenuItem(contextMenu, m_findComboBox, true, "+", "+ " + Resource1.RegExOneOrMore);
					contextMenu.Items.Add(new ToolStripSeparator());
					AddMenuItem(contextMenu, m_findComboBox, false, "^", "^ " + Resource1.RegExBeginningOfLine);
					AddMenuItem(contextMenu, m_findComboBox, false, "$", "$ " + Resource1.RegExEndOfLine);
					AddMenuItem(contextMenu, m_findComboBox, false, "<", "< " + Resource1.RegExBeginningOfWord);
					AddMenuItem(contextMenu, m_findComboBox, false, ">", "> " + Resource1.RegExEndOfWord);
					contextMenu.Items.Add(new ToolStripSeparator());
					AddMenuItem(contextMenu, m_findComboBox, "[", "]", "[] " + Resource1.RegExCharInSet);
					AddMenuItem(contextMenu, m_findComboBox, "[^", "]", "[^] " + Resource1.RegExCharNotInSet);
					AddMenuItem(contextMenu, m_findComboBox, false, "|", "| " + Resource1.RegExOr);
					AddMenuItem(contextMenu, m_findComboBox, false, "\\", "\\ " + Resource1.RegExEscapeChar);
					// Braces enclose the selection in the same way as the bracket sets.
					AddMenuItem(contextMenu, m_findComboBox, "{", "}", "{} " + Resource1.RegExTagExpr);
					contextMenu.Items.Add(new ToolStripSeparator());
					AddMenuItem(contextMenu, m_findComboBox, false, ":i", ":i " + Resource1.RegExCIdent);
					AddMenuItem(contextMenu, m_findComboBox, false, ":q", ":q " + Resource1.RegExQuotedStr);
					AddMenuItem(contextMenu, m_findComboBox, false, ":b", ":b " + Resource1.RegExSpaceTab);
					AddMenuItem(contextMenu, m_findComboBox, false, ":z", ":z " + Resource1.RegExInt);
					break;
				case CyFindReplaceUseType.LITERAL:
					// Don't show the context menu for literal search usage.
					break;
				default:
					break;
			}

			// Literal mode adds no items, and an empty menu would show as a blank strip, so it is
			// only shown when populated.
			if (contextMenu.Items.Count > 0)
			{
				contextMenu.Closed += (s, a) => BeginInvoke(new MethodInvoker(contextMenu.Dispose));
				contextMenu.Show(m_findExpressionBuilderButton, m_findExpressionBuilderButton.Width, 0);
			}
			else
			{
				contextMenu.Dispose();
			}
		}

		/// <summary>
		/// Inserts a single token, optionally wrapping a non-empty selection in parentheses first;
		/// no end text is used.
		/// </summary>
		private void AddMenuItem(ContextMenuStrip menu, ComboBox comboBox, bool wrapSelectionInParentheses, string insertText, string displayText)
		{
			_addMenuItem(menu, comboBox, wrapSelectionInParentheses, insertText, string.Empty, displayText);
		}

		/// <summary>
		/// Inserts a start/end pair around the selection; the wrap flag is always false because the
		/// end text already encloses the selection.
		/// </summary>
		private void AddMenuItem(ContextMenuStrip menu, ComboBox comboBox, string insertText, string insertEndText, string displayText)
		{
			_addMenuItem(menu, comboBox, false, insertText, insertEndText, displayText);
		}

		/// <summary>
		/// The lambda captures the combo box and texts, so each item inserts into the box it was
		/// built for when clicked.
		/// </summary>
		private void _addMenuItem(ContextMenuStrip menu, ComboBox comboBox, bool wrapSelectionInParentheses, string insertStartText, string insertEndText, string displayText)
		{
			menu.Items.Add(displayText, null, (s, agr) =>
				{
					InsertExpression(comboBox, wrapSelectionInParentheses, insertStartText, insertEndText);
				});
		}

		/// <summary>
		/// Example: in "x abc y" with "abc" selected (start 2, length 3), wrap on and "*",
		/// insertText is "(abc)*", newText is "x (abc)* y", and the caret goes to 2 + 6 = 8.
		/// </summary>
		private static void InsertExpression(ComboBox comboBox, bool wrapSelectionInParentheses, string startText, string endText)
		{
			// SelectionStart and SelectionLength are read before Text is replaced, because setting
			// Text resets the selection.
			string selectedText = comboBox.Text.Substring(comboBox.SelectionStart, comboBox.SelectionLength);
			string insertText;
			// An end text wraps the selection, e.g. selection "abc" with "[" and "]" gives
			// "[abc]"; with empty selection it gives "[]" and the cursor lands after "]".
			if (!string.IsNullOrEmpty(endText))
			{
				// Insert text enclosed in start/end characters
				insertText = startText + selectedText + endText;
			}
			else if (wrapSelectionInParentheses && (selectedText.Length > 0))
			{
				// wrap text in parentheses and append start text
				insertText = "(" + selectedText + ")" + startText;
			}
			else
			{
				// insert new text
				insertText = startText;
			}

			string newText = comboBox.Text;
			// Removing the selection first makes the insert replace the selected text; with no
			// selection, nothing is removed and the text goes in at the caret.
			newText = newText.Remove(comboBox.SelectionStart, comboBox.SelectionLength);
			newText = newText.Insert(comboBox.SelectionStart, insertText);

			// Save the index of where to put the cursor after setting the text
			int newCursorIndex = comboBox.SelectionStart + insertText.Length;
			comboBox.Text = newText;
			// SelectionLength is cleared before SelectionStart is set, so the caret lands after
			// the inserted text with nothing selected.
			comboBox.SelectionLength = 0;
			comboBox.SelectionStart = newCursorIndex;
		}

		/// <summary>
		/// Fetched from CyApp on each access; this control keeps no reference to the settings
		/// object.
		/// </summary>
		private static CyFindReplaceSettings FindReplaceSettings
		{
			get
			{
				return CyApp.AquireSettings<CyFindReplaceSettings>();
			}
		}

		/// <summary>
		/// The parent is asked to resize first, since each group sits in an auto-sized table row
		/// whose height changes with collapse.
		/// </summary>
		private void collapsibleGroup_CollapsedStateChanged(object sender, EventArgs e)
		{
			OnParentSizeChangeRequested(EventArgs.Empty);

			// Save the user selection.
			FindReplaceSettings.SearchOptionsCollapsed = m_findOptionsCollapsibleGroup.Collapsed;
			// Both groups are written on every change, whichever group raised the event.
			FindReplaceSettings.ResultOptionsCollapsed = m_resultOptionsCollapsibleGroup.Collapsed;
		}

		/// <summary>
		/// Raised only when one of the option groups collapses or expands.
		/// </summary>
		public event EventHandler ParentSizeChangeRequested;

		protected virtual void OnParentSizeChangeRequested(EventArgs e)
		{
			CyBasic.RaiseEvent(ParentSizeChangeRequested, this, e);
		}

		/// <summary>
		/// Sizing follows the inner table layout, whose rows grow and shrink as groups collapse or
		/// are hidden.
		/// </summary>
		public override Size GetPreferredSize(Size proposedSize)
		{
			return m_tableLayoutPanel.GetPreferredSize(proposedSize);
		}

		/// <summary>
		/// An empty file-type box is reset to "*.*" when focus leaves, so a request never carries
		/// an empty extension filter.
		/// </summary>
		private void m_findOptionExtensionsComboBox_Validating(object sender, CancelEventArgs e)
		{
			// Only a null or empty value is reset; whitespace is kept as typed.
			if (string.IsNullOrEmpty(m_findOptionExtensionsComboBox.Text))
			{
				// Reset the extensions combobox to its default value
				m_findOptionExtensionsComboBox.Text = "*.*";
			}
		}

		/// <summary>
		/// The control does not add the new folder to its own list; the scope list changes only
		/// when UpdateScope is called.
		/// </summary>
		public event EventHandler<CySelectedEventArgs> ScopeDirectoryAdded;

		protected virtual void OnScopeDirectoryAdded(CySelectedEventArgs e)
		{
			CyBasic.RaiseEvent(ScopeDirectoryAdded, this, e);
		}

		/// <summary>
		/// Picking a folder already in the list selects the existing entry instead of raising
		/// ScopeDirectoryAdded, which would add a duplicate.
		/// </summary>
		private void m_scopeFolderBrowseButton_Selected(object sender, CySelectedEventArgs e)
		{
			bool found = false;
			// This is a new directory.
			foreach (CyComboItem<ICyFindReplaceScope> scopeitem in m_scopeComboBox.Items)
			{
				// The comparison uses string equality, which is ordinal and case-sensitive, so a
				// path that differs only in case is treated as new.
				if (scopeitem.Item.Key == e.Selected)
				{
					// The user selected an item from the already known scopes, so we shouldn't create a duplicate.
					m_scopeComboBox.SelectedItem = scopeitem;
					found = true;
					break;
				}
			}

			if (!found)
			{
				OnScopeDirectoryAdded(e);
			}
		}

		/// <summary>
		/// An emptied scope box falls back to the first known scope, or to no selection when the
		/// list is empty.
		/// </summary>
		private void m_scopeComboBox_Validated(object sender, EventArgs e)
		{
			// Runs after focus leaves the scope box; a cleared box never stays empty while known
			// scopes exist.
			if (string.IsNullOrEmpty(m_scopeComboBox.Text))
			{
				if(m_scopeComboBox.Items.Count>0)
				{
					m_scopeComboBox.SelectedIndex = 0;
				}
				else
				{
					m_scopeComboBox.SelectedItem = null;		
				}				
				return;
			}

			// SelectedIndex of -1 means the text was typed, not picked, so it is matched against
			// known keys before being treated as a new folder.
			if (m_scopeComboBox.SelectedIndex == -1)
			{
				bool found = false;
				foreach (CyComboItem<ICyFindReplaceScope> scopeitem in m_scopeComboBox.Items)
				{
					// The same case-sensitive match as the browse handler is used, so typing an
					// existing key selects that entry instead of raising the event.
					if (scopeitem.Item.Key == m_scopeComboBox.Text)
					{
						// The user selected an item from the already known scopes, so we shouldn't create a duplicate.
						m_scopeComboBox.SelectedItem = scopeitem;
						found = true;
						break;
					}
				}
				
				if(found==false)
				{
					// DirectoryInfo throws on malformed paths such as illegal characters, so both
					// a missing folder and an unparsable path give the same message and fallback.
					try
					{
						// This is a new directory or a wildcarded path, so either the directory exists or not.
						DirectoryInfo directoryInfo = new DirectoryInfo(m_scopeComboBox.Text);
						if (!directoryInfo.Exists)
						{
							// Reports the bad path through the current message manager, then falls
							// back to the first known scope or to no selection.
							fmk.InvalidFindReplaceScopeNoDir(CyApp.CurrentMsgMgr, m_scopeComboBox.Text);
							m_scopeComboBox.SelectedItem = (m_scopeComboBox.Items.Count > 0) ? m_scopeComboBox.Items[0] : null;
							return;
						}
						else
						{		
							// Allow the user to add new directory paths (not in the combobox already) to the scope combobox. 
							OnScopeDirectoryAdded(new CySelectedEventArgs(m_scopeComboBox.Text));
						}
					}
					catch(Exception)
					{
						// An exception from DirectoryInfo takes the same path as a folder that
						// does not exist.
						fmk.InvalidFindReplaceScopeNoDir(CyApp.CurrentMsgMgr, m_scopeComboBox.Text);
						m_scopeComboBox.SelectedItem = (m_scopeComboBox.Items.Count > 0) ? m_scopeComboBox.Items[0] : null;
						return;
					}
				}
			}
		}

		/// <summary>
		/// Any change of the selected scope can change which operations and options are valid, so
		/// the whole panel is refreshed.
		/// </summary>
		private void m_scopeComboBox_SelectedValueChanged(object sender, EventArgs e)
		{
			// While Initialize or UpdateScope holds the suspension, the refresh is deferred rather
			// than run on every intermediate combo change.
			m_suspendUpdateControlStates.CallOrDeferMethod(UpdateControlStates);
		}

		private void m_findComboBox_TextChanged(object sender, EventArgs e)
		{
			// Only the operation buttons depend on the find text, so a keystroke refreshes those
			// alone; during a suspended update the final CallOrDeferMethod covers it.
			if (!m_suspendUpdateControlStates.IsSuspended)
			{
				// Read here because GetValidOperations needs the state and scope together with the
				// new find text.
				var state = m_state;
				var scope = GetScope();

				UpdateOperationStates(state, scope);
			}
		}

		/// <summary>
		/// Each step depends only on the state, the scope and, for operations, the find text, so
		/// the order mainly decides which steps run when one of them hides a shared control.
		/// </summary>
		void UpdateControlStates()
		{
			CyFindReplaceState state = m_state;
			ICyFindReplaceScope scope = GetScope();

			UpdateOperationStates(state, scope);
			UpdateSearchOptionStates(state, scope);
			UpdateResultOptionStates(state, scope);
			UpdateExtensionsState(state, scope);
			UpdateDirectoryScopeState(state);
			UpdateReplaceTextState(state);
		}

		private void UpdateReplaceTextState(CyFindReplaceState state)
		{
			// The decision rests on the state alone, so the scope never affects whether the
			// replace row is shown.
			if (CyFindReplaceRequest.ReplaceTextValid(state))
			{
				m_replaceLabel.Visible = true;
				m_replaceComboBox.Visible = true;
				m_replaceExpressionBuilderButton.Visible = true;
			}
			else
			{
				m_replaceLabel.Visible = false;
				m_replaceComboBox.Visible = false;
				m_replaceExpressionBuilderButton.Visible = false;
			}
		}

		/// <summary>
		/// Find and replace offer a fixed, pick-only list of scopes; the in-files states allow
		/// typed folder paths, folder autocomplete and the browse button.
		/// </summary>
		private void UpdateDirectoryScopeState(CyFindReplaceState state)
		{
			switch (state)
			{
				case CyFindReplaceState.FIND:
				case CyFindReplaceState.REPLACE:
					// When visible, the combo style is only changed on an actual switch, since
					// changing DropDownStyle recreates the combo handle; before the control is
					// shown it is always applied.
					if (!Visible || m_scopeFolderBrowseButton.Visible)
					{
						m_scopeFolderBrowseButton.Visible = false;
						m_scopeComboBox.AutoCompleteMode = AutoCompleteMode.None;
						m_scopeComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
					}
					break;
				case CyFindReplaceState.FIND_IN_FILES:
				case CyFindReplaceState.REPLACE_IN_FILES:
					if (!Visible || !m_scopeFolderBrowseButton.Visible)
					{
						m_scopeFolderBrowseButton.Visible = true;

						// DropDown lets the user type a path, which m_scopeComboBox_Validated then
						// checks.
						m_scopeComboBox.DropDownStyle = ComboBoxStyle.DropDown;
						m_scopeComboBox.AutoCompleteSource = AutoCompleteSource.FileSystemDirectories;
						// Only allow the combobox to modify text selections if the user has typed in a new path
						m_scopeComboBox.AutoCompleteMode = AutoCompleteMode.SuggestAppend;
					}
					break;
				default:
					// Unknown states always reapply the pick-only style, whether or not the
					// control is visible.
					m_scopeFolderBrowseButton.Visible = false;
					m_scopeComboBox.AutoCompleteMode = AutoCompleteMode.None;
					m_scopeComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
					break;
			}
		}

		private void UpdateExtensionsState(CyFindReplaceState state, ICyFindReplaceScope scope)
		{
			// Visibility depends on the state alone, while enabled also depends on the scope, so
			// the file-types box can be visible but disabled.
			m_findOptionExtensionsComboBox.Visible = m_findOptionFileTypesLabel.Visible = CyFindReplaceRequest.FileTypesSupported(state);
			m_findOptionExtensionsComboBox.Enabled = m_findOptionFileTypesLabel.Enabled = CyFindReplaceRequest.FileTypesValid(state, scope);
		}

		private void UpdateResultOptionStates(CyFindReplaceState state, ICyFindReplaceScope scope)
		{
			// Supported options decide visibility and valid options decide enablement, each tested
			// flag by flag below.
			CyFindReplaceResultOptions supportedOptions = CyFindReplaceRequest.GetSupportedResultOptions(state);
			CyFindReplaceResultOptions validOptions = CyFindReplaceRequest.GetValidResultOptions(state, scope);

			// If there are no valid result options... hide the collapsibleGroup.
			if (validOptions == CyFindReplaceResultOptions.NONE)
			{
				// Only the group is hidden; the option controls inside keep the visibility they
				// had from the last refresh.
				m_resultOptionsCollapsibleGroup.Visible = false;
				return;
			}

			m_resultOptionsCollapsibleGroup.Visible = true;

			// Enum values not found in the map, such as NONE, are skipped.
			foreach (CyFindReplaceResultOptions option in Enum.GetValues(typeof(CyFindReplaceResultOptions)))
			{
				if (m_resultOptionMap.ContainsKey(option))
				{
					Control control = m_resultOptionMap[option];

					// An option is shown only when supported; shown but not valid means visible
					// yet disabled.
					if ((supportedOptions & option) == option)
					{
						control.Visible = true;
						control.Enabled = (validOptions & option) == option;
					}
					else
					{
						control.Visible = false;
					}
				}
			}
		}

		/// <summary>
		/// Two operations share each of the top buttons, so a button's Tag and Text are only
		/// meaningful after this runs; button_Click reads the Tag to decide which operation to
		/// request.
		/// </summary>
		private void UpdateOperationStates(CyFindReplaceState state, ICyFindReplaceScope scope)
		{
			// Minimum sizes are first set back to the top-left button's size, so a larger minimum
			// left from an earlier refresh does not stop the right-hand buttons from shrinking
			// before they are measured.
			m_topRightButton.MinimumSize = m_replaceAllButton.MinimumSize = m_topLeftButton.MinimumSize;

			// A list of control we want to remove from multiple mappings.
			List<Control> controls = new List<Control>();
			// Gather each distinct button once; m_topLeftButton and m_topRightButton appear under
			// two keys, and a supported operation removes its button so the rest can be hidden.
			foreach (Control control in m_operationMap.Values)
			{
				if (!controls.Contains(control))
				{
					controls.Add(control);
				}
			}

			ICollection<CyFindReplaceOperation> supportedOperations = CyFindReplaceRequest.GetSupportedOperations(state);
			// Valid operations depend on the find text, which is why m_findComboBox_TextChanged
			// also refreshes this.
			ICollection<CyFindReplaceOperation> validOperations = CyFindReplaceRequest.GetValidOperations(state, scope, m_findComboBox.Text);
			// Enum order decides the winner when two operations on the same button are both
			// supported: the later value overwrites Tag and Text.
			foreach (CyFindReplaceOperation operation in Enum.GetValues(typeof(CyFindReplaceOperation)))
			{
				if (m_operationMap.ContainsKey(operation) && m_operationTextMap.ContainsKey(operation))
				{
					// The skip-file and replace-all buttons each have a single operation, so they
					// are either shown with that operation or hidden.
					Control control = m_operationMap[operation];
                    
					if (supportedOperations.Contains(operation))
					{
						control.Visible = true;
						control.Enabled = validOperations.Contains(operation);
						control.Tag = operation;
						control.Text = m_operationTextMap[operation];

						// Remove the control to the list of controls we want to cull as it is valid and displayed.
						controls.Remove(control);
					}
				}
			}

			//and remove the controls or buttons that don't map to anything.
			foreach (Control control in controls)
			{
				// Clearing Tag makes button_Click ignore the hidden button.
				control.Visible = false;
				control.Tag = null;
			}

			// set the minimum sizes.
			m_topRightButton.MinimumSize = m_replaceAllButton.MinimumSize = m_topRightButton.Width < m_replaceAllButton.Width ? m_replaceAllButton.Size : m_topRightButton.Size;
		}

		private void UpdateSearchOptionStates(CyFindReplaceState state, ICyFindReplaceScope scope)
		{
			CyFindReplaceSearchOptions supportedOptions = CyFindReplaceRequest.GetSupportedSearchOptions(state);
			// Same flag-by-flag rule as the result options: supported means shown, and valid means
			// enabled.
			CyFindReplaceSearchOptions validOptions = CyFindReplaceRequest.GetValidSearchOptions(state, scope);

			// If there are no valid search options... hide the collapsibleGroup and the sub folder option
			// to let the user know that there are no visible search options available.
			if (validOptions == CyFindReplaceSearchOptions.NONE)
			{
				m_findOptionsCollapsibleGroup.Visible = false;
				// The sub-folders checkbox lives outside the group, so it has to be hidden
				// separately.
				m_searchSubFoldersCheckBox.Visible = false;
				return;
			}

			m_findOptionsCollapsibleGroup.Visible = true;

			foreach (CyFindReplaceSearchOptions option in Enum.GetValues(typeof(CyFindReplaceSearchOptions)))
			{
				if (m_searchOptionMap.ContainsKey(option))
				{
					Control control = m_searchOptionMap[option];

					if ((supportedOptions & option) == option)
					{
						control.Visible = true;
						// A hidden or disabled checkbox keeps its Checked value, and
						// GetSearchOptions still includes it in requests.
						control.Enabled = (validOptions & option) == option;
					}
					else
					{
						control.Visible = false;
					}
				}
			}
		}

		private void button_Click(object sender, EventArgs e)
		{
			// All four operation buttons share this handler, so the operation comes from the
			// sender's Tag, not from which button it is.
			Button button = sender as Button;
			if ((button != null) && (button.Tag is CyFindReplaceOperation))
			{
				// The Tag holds the operation set by UpdateOperationStates, so the request follows
				// whatever the shared button currently displays.
				CyFindReplaceOperation operation = (CyFindReplaceOperation)button.Tag;
				CyFindReplaceRequest args = CreateFindReplaceRequest(operation);
				OnFindReplaceOperationRequested(new CyValueEventArgs<CyFindReplaceRequest>(args));
			}
		}

		public event EventHandler<CyValueEventArgs<CyFindReplaceRequest>> FindReplaceOperationRequested;

		protected virtual void OnFindReplaceOperationRequested(CyValueEventArgs<CyFindReplaceRequest> e)
		{
			CyBasic.RaiseEvent(FindReplaceOperationRequested, this, e);
		}

		/// <summary>
		/// The request is built when the button is clicked, so it reflects the current text and
		/// checkboxes even if they are hidden; the scope may be null when nothing is selected.
		/// </summary>
		private CyFindReplaceRequest CreateFindReplaceRequest(CyFindReplaceOperation operation)
		{
			CyFindReplaceRequest args = CyFindReplaceRequest.CreateRequest(m_state, GetSearchOptions(), GetUseType(), operation, m_findComboBox.Text, m_replaceComboBox.Text, m_findOptionExtensionsComboBox.Text, GetScope(), GetResultOptions());
			return args;
		}

		/// <summary>
		/// A null scope is saved as an empty key.
		/// </summary>
		internal CyFindReplaceToolwindowState GetState()
		{
			// Captures the same inputs as a request, without the state or any operation.
			ICyFindReplaceScope scope = GetScope();
			return new CyFindReplaceToolwindowState(
				m_findComboBox.Text,
				m_replaceComboBox.Text,
				m_findOptionExtensionsComboBox.Text,
				GetResultOptions(),
				GetSearchOptions(),
				scope != null ? scope.Key : string.Empty,
				GetUseType());
        }

		private CyFindReplaceResultOptions GetResultOptions()
		{
			// Checkbox values are read whether or not the controls are visible or enabled; the two
			// window radios are exclusive, so at most one window flag is set unless Initialize
			// left both unchecked.
			CyFindReplaceResultOptions options = CyFindReplaceResultOptions.NONE;
			if (m_resultsOptionFileNamesOnlyCheckBox.Checked)
				options |= CyFindReplaceResultOptions.FILE_NAMES_ONLY;
			if (m_resultsOptionKeepModifiedFilesOpenCheckBox.Checked)
				options |= CyFindReplaceResultOptions.OPEN_MODIFIED_FILES_AFTER_REPLACE_ALL;
			if (m_resultsOptionWindow1RadioButton.Checked)
				options |= CyFindReplaceResultOptions.RESULT_WINDOW_1;
			if (m_resultsOptionWindow2RadioButton.Checked)
				options |= CyFindReplaceResultOptions.RESULT_WINDOW_2;
			return options;
		}

		private CyFindReplaceSearchOptions GetSearchOptions()
		{
			// Example: Match case and Search up checked give MATCH_CASE | SEARCH_BACKWARDS; every
			// other flag stays clear.
			CyFindReplaceSearchOptions options = CyFindReplaceSearchOptions.NONE;
			if (m_findOptionMatchCaseCheckBox.Checked)
				options |= CyFindReplaceSearchOptions.MATCH_CASE;
			if (m_findOptionMatchWholeWordCheckBox.Checked)
				options |= CyFindReplaceSearchOptions.MATCH_WHOLE_WORD;
			if (m_findOptionSearchUpCheckBox.Checked)
				options |= CyFindReplaceSearchOptions.SEARCH_BACKWARDS;
			if (m_findOptionSearchHiddenCheckBox.Checked)
				options |= CyFindReplaceSearchOptions.SEARCH_HIDDEN_TEXT;
			if (m_searchSubFoldersCheckBox.Checked)
				options |= CyFindReplaceSearchOptions.SEARCH_SUB_FOLDERS;
			return options;
		}

		/// <summary>
		/// An unchecked Use box or no combo selection both give LITERAL.
		/// </summary>
		private CyFindReplaceUseType GetUseType()
		{
			if (m_findOptionUseCheckBox.Checked)
			{
				// The combo only holds REGEX and WILDCARD, so a checked Use box with no selection
				// falls back to LITERAL.
				CyComboItem<CyFindReplaceUseType> comboItem = m_findOptionUseComboBox.SelectedItem as CyComboItem<CyFindReplaceUseType>;
				if (comboItem != null)
					return comboItem.Item;
			}
			return CyFindReplaceUseType.LITERAL;   // the default
		}

		private ICyFindReplaceScope GetScope()
		{
			// Returns null both when nothing is selected and when the box only holds typed text.
			CyComboItem<ICyFindReplaceScope> comboItem = m_scopeComboBox.SelectedItem as CyComboItem<ICyFindReplaceScope>;
			if (comboItem != null)
				return comboItem.Item;
			return null;
		}

		/// <summary>
		/// Fills every input from the supplied values and history lists, then refreshes once when
		/// the outermost suspension allows it.
		/// </summary>
		public void Initialize( 
			CyFindReplaceState state,
			string findText,
			IEnumerable<string> findHistory, 
			string replaceText,
			IEnumerable<string> replaceHistory, 
			ICyFindReplaceScope scope, 
			IEnumerable<ICyFindReplaceScope> scopeOptions,
			CyFindReplaceSearchOptions searchOptions, 
			CyFindReplaceUseType useType,
			string extension,
			IEnumerable<string> extensionsHistory,
			CyFindReplaceResultOptions resultOptions)
        {
			// Suspension keeps each combo and checkbox assignment below from triggering a refresh
			// against half-set state; one refresh runs at the end.
			using(m_suspendUpdateControlStates.Suspend("CyFindReplaceControl.Initialize"))
            {
				// The state is set first so that the refresh run by the nested UpdateScope, or the
				// deferred one, uses the new state.
				m_state = state;

				UpdateComboBox(m_findComboBox, findText, findHistory);
				UpdateComboBox(m_replaceComboBox, replaceText, replaceHistory);
				// Nested inside this method's suspension, so its own refresh request waits for
				// this one.
				UpdateScope(scope, scopeOptions);
				// LITERAL has no combo item, so the type combo keeps its earlier selection, which
				// is REGEX unless changed.
				UpdateFindOptionUse(useType);
				UpdateExtensions(extensionsHistory, extension);

				// Each checkbox is set from its own flag; extra bits in searchOptions are ignored.
				m_searchSubFoldersCheckBox.Checked = ((searchOptions & CyFindReplaceSearchOptions.SEARCH_SUB_FOLDERS) == CyFindReplaceSearchOptions.SEARCH_SUB_FOLDERS);
				m_findOptionMatchCaseCheckBox.Checked = ((searchOptions & CyFindReplaceSearchOptions.MATCH_CASE) == CyFindReplaceSearchOptions.MATCH_CASE);
				m_findOptionMatchWholeWordCheckBox.Checked = ((searchOptions & CyFindReplaceSearchOptions.MATCH_WHOLE_WORD) == CyFindReplaceSearchOptions.MATCH_WHOLE_WORD);
				m_findOptionSearchUpCheckBox.Checked = ((searchOptions & CyFindReplaceSearchOptions.SEARCH_BACKWARDS) == CyFindReplaceSearchOptions.SEARCH_BACKWARDS);
				m_findOptionSearchHiddenCheckBox.Checked = ((searchOptions & CyFindReplaceSearchOptions.SEARCH_HIDDEN_TEXT) == CyFindReplaceSearchOptions.SEARCH_HIDDEN_TEXT);

				// Wildcard and regex both need the Use checkbox checked, because GetUseType
				// returns LITERAL whenever it is unchecked regardless of the combo selection.
				switch (useType)
				{
					case CyFindReplaceUseType.LITERAL:
						// By default for literal use, the checkbox should be unchecked
						m_findOptionUseCheckBox.Checked = false; 
						break;
					case CyFindReplaceUseType.WILDCARD:
						// By default for wildcard use, the checkbox should be checked to display the wildcard combobox.
						m_findOptionUseCheckBox.Checked = true;
						break;
					case CyFindReplaceUseType.REGEX:
						m_findOptionUseCheckBox.Checked = true;
						break;
					default:
						m_findOptionUseCheckBox.Checked = false;
						break;
				}

				// With both window bits set, the second assignment wins because the radios are
				// exclusive; with neither set, both end up unchecked.
				m_resultsOptionWindow1RadioButton.Checked = ((resultOptions & CyFindReplaceResultOptions.RESULT_WINDOW_1) == CyFindReplaceResultOptions.RESULT_WINDOW_1);
				m_resultsOptionWindow2RadioButton.Checked = ((resultOptions & CyFindReplaceResultOptions.RESULT_WINDOW_2) == CyFindReplaceResultOptions.RESULT_WINDOW_2);
				m_resultsOptionFileNamesOnlyCheckBox.Checked = ((resultOptions & CyFindReplaceResultOptions.FILE_NAMES_ONLY) == CyFindReplaceResultOptions.FILE_NAMES_ONLY);
				m_resultsOptionKeepModifiedFilesOpenCheckBox.Checked = ((resultOptions & CyFindReplaceResultOptions.OPEN_MODIFIED_FILES_AFTER_REPLACE_ALL) == CyFindReplaceResultOptions.OPEN_MODIFIED_FILES_AFTER_REPLACE_ALL);

				m_suspendUpdateControlStates.CallOrDeferMethod(UpdateControlStates);
			}
		}

		/// <summary>
		/// Rebuilds the scope list from history and picks the entry matching selectedItem by Key; a
		/// null history leaves the list empty.
		/// </summary>
		public void UpdateScope(ICyFindReplaceScope selectedItem, IEnumerable<ICyFindReplaceScope> history)
		{
			// UpdateScope is public and may run on its own or nested inside Initialize or
			// UpdateStateAndScope; the suspension makes the nested call defer to the outer one.
			using (IDisposable d = m_suspendUpdateControlStates.Suspend("CyFindReplaceControl.UpdateScope"))
			{
				CyComboItem<ICyFindReplaceScope> newScope = null;
				int maxItemWidth = 0;

				// Clearing items, text and selection first ensures nothing from the old list
				// survives.
				m_scopeComboBox.Items.Clear();
				m_scopeComboBox.Text = string.Empty;
				m_scopeComboBox.SelectedItem = null;

				if (history != null)
				{
					foreach (ICyFindReplaceScope item in history)
					{
						// Each entry wraps the scope object, which GetScope hands back, and shows
						// its DisplayName.
						CyComboItem<ICyFindReplaceScope> comboItem = new CyComboItem<ICyFindReplaceScope>(item, item.DisplayName);
						m_scopeComboBox.Items.Add(comboItem);

						// The first history entry whose Key matches is selected; keys are
						// compared, not instances, so an equivalent scope from a new list still
						// matches.
						if ((newScope == null) && (selectedItem != null) && (selectedItem.Key == item.Key))
						{
							newScope = comboItem;
						}

						// Capture the largest text size for the drop down width.
						int width = TextRenderer.MeasureText(item.DisplayName, m_scopeComboBox.Font).Width;
						maxItemWidth = Math.Max(maxItemWidth, width);
					}
				}

				SetDropDownWidth(m_scopeComboBox, maxItemWidth);

				// With no match, the first entry is used; with an empty history the selection
				// stays null and GetScope returns null.
				if (newScope != null)
				{
					m_scopeComboBox.SelectedItem = newScope;
				}
				else if (m_scopeComboBox.Items.Count > 0)
				{
					m_scopeComboBox.SelectedItem = m_scopeComboBox.Items[0];
				}
				else
				{
					m_scopeComboBox.SelectedItem = null;
				}

				m_suspendUpdateControlStates.CallOrDeferMethod(UpdateControlStates);
			}
		}

		/// <summary>
		/// Switches the mode and the scope list in one suspended pass, so the refresh sees the new
		/// state and the new scopes together.
		/// </summary>
		internal void UpdateStateAndScope(CyFindReplaceState state, List<ICyFindReplaceScope> validScopes, ICyFindReplaceScope scope)
		{
			using(m_suspendUpdateControlStates.Suspend("CyFindReplaceControl.UpdateStateAndScope"))
			{
				m_state = state;
				// The state is assigned before the scope list is rebuilt, so any refresh sees the
				// two together.
				UpdateScope(scope, validScopes);
				m_suspendUpdateControlStates.CallOrDeferMethod(UpdateControlStates);
			}
		}

		/// <summary>
		/// A type with no matching item, such as LITERAL, leaves the current selection unchanged.
		/// </summary>
		private void UpdateFindOptionUse(CyFindReplaceUseType useType)
		{
			foreach (CyComboItem<CyFindReplaceUseType> item in m_findOptionUseComboBox.Items)
			{
				if (item.Item == useType)
				{
					m_findOptionUseComboBox.SelectedItem = item;
					break;
				}
			}
		}

		/// <summary>
		/// The text is set after the list is rebuilt, so it is not replaced by a list selection; a
		/// null or empty extension stays empty until the Validating handler resets it to "*.*".
		/// </summary>
		private void UpdateExtensions(IEnumerable<string> history, string extension)
		{
			int maxItemWidth = 0;

			m_findOptionExtensionsComboBox.Items.Clear();
			m_findOptionExtensionsComboBox.Text = string.Empty;
			m_findOptionExtensionsComboBox.SelectedItem = null;

			if (history != null)
			{
				foreach (string item in history)
				{
					m_findOptionExtensionsComboBox.Items.Add(item);

					// Capture the largest text size for the drop down width.
					int width = TextRenderer.MeasureText(item, m_findOptionExtensionsComboBox.Font).Width;
					maxItemWidth = Math.Max(maxItemWidth, width);
				}
			}

			SetDropDownWidth(m_findOptionExtensionsComboBox, maxItemWidth);

			// Setting the text after the list is filled keeps the given extension even when it is
			// not in the history.
			m_findOptionExtensionsComboBox.Text = extension;
		}

		/// <summary>
		/// Shared by the find and replace boxes; the given text is applied after the history, so it
		/// need not match any history entry.
		/// </summary>
		private static void UpdateComboBox(ComboBox combobox, string selectedText, IEnumerable<string> history)
		{
			int maxItemWidth = 0;

			combobox.Items.Clear();
			combobox.Text = string.Empty;
			combobox.SelectedItem = null;

			if (history != null)
			{
				foreach (string item in history)
				{
					combobox.Items.Add(item);
					
					// Capture the largest text size for the drop down width.
					int width = TextRenderer.MeasureText(item, combobox.Font).Width;
					maxItemWidth = Math.Max(maxItemWidth, width);
				}
			}

			SetDropDownWidth(combobox, maxItemWidth);

			combobox.Text = selectedText;
		}

		/// <summary>
		/// Example: for a combo 205 wide, items 100 wide give max(205, 110) = 205; items 300 wide
		/// give 330; items 500 wide give 550, which is capped at 400.
		/// </summary>
		private static void SetDropDownWidth(ComboBox combobox, int maxItemWidth)
		{
			// Ensure the drop down list is wide enough to fit the widest item but not too wide.
			combobox.DropDownWidth = Math.Min(Math.Max(combobox.Width, (int)(maxItemWidth * 1.1)), 400);
		}

		#region Dispose Methods
		protected override void Dispose(bool disposing)
		{
			// Handlers are removed only on an explicit dispose, not from a finalizer where the
			// child controls may already be gone.
			if (disposing)
			{
				// Handlers are removed before the components and base disposal run.
				PerformDispose();
			}

			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Each -= uses a new delegate for the same method on this instance, which compares equal
		/// to the attached one, so the original handler is removed.
		/// </summary>
		private void PerformDispose()
		{
			m_scopeComboBox.SelectedValueChanged -= new EventHandler(m_scopeComboBox_SelectedValueChanged);
			m_scopeComboBox.Validated -= new EventHandler(m_scopeComboBox_Validated);
			m_scopeFolderBrowseButton.Selected -= new EventHandler<CySelectedEventArgs>(m_scopeFolderBrowseButton_Selected);
			
			m_findComboBox.TextChanged -= new EventHandler(m_findComboBox_TextChanged);

			m_topLeftButton.Click -= new EventHandler(button_Click);
			m_topRightButton.Click -= new EventHandler(button_Click);
			m_skipFileButton.Click -= new EventHandler(button_Click);
			m_replaceAllButton.Click -= new EventHandler(button_Click);

			m_findOptionExtensionsComboBox.Validating -= new CancelEventHandler(m_findOptionExtensionsComboBox_Validating);

			m_findOptionsCollapsibleGroup.CollapsedStateChanged -= new EventHandler(collapsibleGroup_CollapsedStateChanged);
			m_resultOptionsCollapsibleGroup.CollapsedStateChanged -= new EventHandler(collapsibleGroup_CollapsedStateChanged);

			m_findExpressionBuilderButton.Click -= new EventHandler(m_findExpressionBuilderButton_Click);
			m_replaceExpressionBuilderButton.Click -= new EventHandler(m_replaceExpressionBuilderButton_Click);

			// The tooltip is created in the constructor rather than in the designer, so it is not
			// in components and has to be disposed here.
			m_tooltip.Dispose();
		}
		#endregion
		
		#region Component Designer generated code
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;

		private TableLayoutPanel m_tableLayoutPanel;
		private Label label1;
		private ComboBox m_findComboBox;
		private CyNonSelectableButton m_findExpressionBuilderButton;
		private Label m_replaceLabel;
		private ComboBox m_replaceComboBox;
		private CyNonSelectableButton m_replaceExpressionBuilderButton;
		private Label label2;
		private ComboBox m_scopeComboBox;
		private CyEllipsisFolderBrowseButton m_scopeFolderBrowseButton;
		private CheckBox m_searchSubFoldersCheckBox;
		private CyCollapsibleGroup m_findOptionsCollapsibleGroup;
		private TableLayoutPanel tableLayoutPanel2;
		private CheckBox m_findOptionUseCheckBox;
		private CheckBox m_findOptionSearchHiddenCheckBox;
		private CheckBox m_findOptionSearchUpCheckBox;
		private CheckBox m_findOptionMatchWholeWordCheckBox;
		private CheckBox m_findOptionMatchCaseCheckBox;
		private ComboBox m_findOptionUseComboBox;
		private CyCollapsibleGroup m_resultOptionsCollapsibleGroup;
		private TableLayoutPanel tableLayoutPanel3;
		private Label m_findOptionFileTypesLabel;
		private Label m_resultWindowLabel;
		private ComboBox m_findOptionExtensionsComboBox;
		private RadioButton m_resultsOptionWindow1RadioButton;
		private RadioButton m_resultsOptionWindow2RadioButton;
		private CheckBox m_resultsOptionFileNamesOnlyCheckBox;
		private CheckBox m_resultsOptionKeepModifiedFilesOpenCheckBox;
		private Panel panel1;
		/// <summary>
		/// The four operation buttons sit in a two-by-two grid in panel1: top-left and top-right on
		/// the first row, and skip-file and replace-all on the second.
		/// </summary>
		private Button m_replaceAllButton;
		private Button m_skipFileButton;
		private Button m_topRightButton;
		private Button m_topLeftButton;

		/// <summary> 
		/// This method is required for Windows Forms designer support.
		/// Do not change the method contents inside the source code editor. The Forms designer might
		/// not be able to load this method if it was changed manually.
		/// </summary>
		private void InitializeComponent()
		{
			this.m_tableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
			this.label1 = new System.Windows.Forms.Label();
			this.m_findComboBox = new System.Windows.Forms.ComboBox();
			this.m_replaceLabel = new System.Windows.Forms.Label();
			this.m_replaceComboBox = new System.Windows.Forms.ComboBox();
			this.label2 = new System.Windows.Forms.Label();
			this.m_scopeComboBox = new System.Windows.Forms.ComboBox();
			this.m_searchSubFoldersCheckBox = new System.Windows.Forms.CheckBox();
			this.m_findOptionsCollapsibleGroup = new NorleNo.Common.Base.Controls.CyCollapsibleGroup();
			this.tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
			this.m_findOptionExtensionsComboBox = new System.Windows.Forms.ComboBox();
			this.m_findOptionUseCheckBox = new System.Windows.Forms.CheckBox();
			this.m_findOptionSearchHiddenCheckBox = new System.Windows.Forms.CheckBox();
			this.m_findOptionSearchUpCheckBox = new System.Windows.Forms.CheckBox();
			this.m_findOptionMatchWholeWordCheckBox = new System.Windows.Forms.CheckBox();
			this.m_findOptionMatchCaseCheckBox = new System.Windows.Forms.CheckBox();
			this.m_findOptionUseComboBox = new System.Windows.Forms.ComboBox();
			this.m_findOptionFileTypesLabel = new System.Windows.Forms.Label();
			this.m_resultOptionsCollapsibleGroup = new NorleNo.Common.Base.Controls.CyCollapsibleGroup();
			this.tableLayoutPanel3 = new System.Windows.Forms.TableLayoutPanel();
			this.m_resultWindowLabel = new System.Windows.Forms.Label();
			this.m_resultsOptionWindow1RadioButton = new System.Windows.Forms.RadioButton();
			this.m_resultsOptionWindow2RadioButton = new System.Windows.Forms.RadioButton();
			this.m_resultsOptionFileNamesOnlyCheckBox = new System.Windows.Forms.CheckBox();
			this.m_resultsOptionKeepModifiedFilesOpenCheckBox = new System.Windows.Forms.CheckBox();
			this.m_scopeFolderBrowseButton = new NorleNo.Common.Base.Controls.CyEllipsisFolderBrowseButton();
			this.panel1 = new System.Windows.Forms.Panel();
			this.m_replaceAllButton = new System.Windows.Forms.Button();
			this.m_skipFileButton = new System.Windows.Forms.Button();
			this.m_topRightButton = new System.Windows.Forms.Button();
			this.m_topLeftButton = new System.Windows.Forms.Button();
			this.m_replaceExpressionBuilderButton = new NorleNo.Framework.FindReplace.CyNonSelectableButton();
			this.m_findExpressionBuilderButton = new NorleNo.Framework.FindReplace.CyNonSelectableButton();
			this.m_tableLayoutPanel.SuspendLayout();
			this.m_findOptionsCollapsibleGroup.SuspendLayout();
			this.tableLayoutPanel2.SuspendLayout();
			this.m_resultOptionsCollapsibleGroup.SuspendLayout();
			this.tableLayoutPanel3.SuspendLayout();
			this.panel1.SuspendLayout();
			this.SuspendLayout();
			// 
			// m_tableLayoutPanel
			// 
			this.m_tableLayoutPanel.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.m_tableLayoutPanel.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.m_tableLayoutPanel.ColumnCount = 2;
			this.m_tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.m_tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.m_tableLayoutPanel.Controls.Add(this.label1, 0, 0);
			this.m_tableLayoutPanel.Controls.Add(this.m_findComboBox, 0, 1);
			this.m_tableLayoutPanel.Controls.Add(this.m_replaceLabel, 0, 2);
            this.m_tableLayoutPanel.Controls.Add(this.m_replaceComboBox, 0, 3);
			this.m_tableLayoutPanel.Controls.Add(this.label2, 0, 4);
			this.m_tableLayoutPanel.Controls.Add(this.m_scopeComboBox, 0, 5);
			this.m_tableLayoutPanel.Controls.Add(this.m_searchSubFoldersCheckBox, 0, 6);
			this.m_tableLayoutPanel.Controls.Add(this.m_findOptionsCollapsibleGroup, 0, 7);
			this.m_tableLayoutPanel.Controls.Add(this.m_resultOptionsCollapsibleGroup, 0, 8);
			this.m_tableLayoutPanel.Controls.Add(this.m_replaceExpressionBuilderButton, 1, 3);
			this.m_tableLayoutPanel.Controls.Add(this.m_scopeFolderBrowseButton, 1, 5);
			this.m_tableLayoutPanel.Controls.Add(this.panel1, 0, 9);
			this.m_tableLayoutPanel.Controls.Add(this.m_findExpressionBuilderButton, 1, 1);
			this.m_tableLayoutPanel.Location = new System.Drawing.Point(0, 0);
			this.m_tableLayoutPanel.Name = "m_tableLayoutPanel";
			this.m_tableLayoutPanel.Padding = new System.Windows.Forms.Padding(3);
			this.m_tableLayoutPanel.RowCount = 10;
			this.m_tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.m_tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.m_tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.m_tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.m_tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.m_tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.m_tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.m_tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.m_tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.m_tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.m_tableLayoutPanel.Size = new System.Drawing.Size(255, 676);
			this.m_tableLayoutPanel.TabIndex = 0;
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.m_tableLayoutPanel.SetColumnSpan(this.label1, 2);
			this.label1.Location = new System.Drawing.Point(6, 3);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(72, 17);
			this.label1.TabIndex = 0;
			this.label1.Text = "Find what:";
			// 
			// m_findComboBox
			// 
			this.m_findComboBox.Dock = System.Windows.Forms.DockStyle.Fill;
			this.m_findComboBox.FormattingEnabled = true;
			this.m_findComboBox.Location = new System.Drawing.Point(6, 23);
			this.m_findComboBox.Name = "m_findComboBox";
			this.m_findComboBox.Size = new System.Drawing.Size(205, 24);
			this.m_findComboBox.TabIndex = 1;
			// 
			// m_replaceLabel
			// 
			this.m_replaceLabel.AutoSize = true;
			this.m_tableLayoutPanel.SetColumnSpan(this.m_replaceLabel, 2);
			this.m_replaceLabel.Location = new System.Drawing.Point(6, 50);
			this.m_replaceLabel.Name = "m_replaceLabel";
			this.m_replaceLabel.Size = new System.Drawing.Size(92, 17);
			this.m_replaceLabel.TabIndex = 3;
			this.m_replaceLabel.Text = "Replace with:";
			// 
			// m_replaceComboBox
			// 
			this.m_replaceComboBox.Dock = System.Windows.Forms.DockStyle.Fill;
			this.m_replaceComboBox.FormattingEnabled = true;
			this.m_replaceComboBox.Location = new System.Drawing.Point(6, 70);
			this.m_replaceComboBox.Name = "m_replaceComboBox";
			this.m_replaceComboBox.Size = new System.Drawing.Size(205, 24);
			this.m_replaceComboBox.TabIndex = 4;
			// 
			// label2
			// 
			this.label2.AutoSize = true;
			this.m_tableLayoutPanel.SetColumnSpan(this.label2, 2);
			this.label2.Location = new System.Drawing.Point(6, 97);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(58, 17);
			this.label2.TabIndex = 6;
			this.label2.Text = "Look in:";
			// 
			// m_scopeComboBox
			// 
			this.m_scopeComboBox.Dock = System.Windows.Forms.DockStyle.Fill;
			this.m_scopeComboBox.DropDownWidth = 250;
			this.m_scopeComboBox.FormattingEnabled = true;
			this.m_scopeComboBox.Location = new System.Drawing.Point(6, 117);
			this.m_scopeComboBox.Name = "m_scopeComboBox";
			this.m_scopeComboBox.Size = new System.Drawing.Size(205, 24);
			this.m_scopeComboBox.TabIndex = 7;
			// 
			// m_searchSubFoldersCheckBox
			// 
			this.m_searchSubFoldersCheckBox.AutoSize = true;
			this.m_tableLayoutPanel.SetColumnSpan(this.m_searchSubFoldersCheckBox, 2);
			this.m_searchSubFoldersCheckBox.Location = new System.Drawing.Point(6, 147);
			this.m_searchSubFoldersCheckBox.Name = "m_searchSubFoldersCheckBox";
			this.m_searchSubFoldersCheckBox.Size = new System.Drawing.Size(150, 21);
			this.m_searchSubFoldersCheckBox.TabIndex = 9;
			this.m_searchSubFoldersCheckBox.Text = "Include sub-folders";
			this.m_searchSubFoldersCheckBox.UseVisualStyleBackColor = true;
			// 
			// m_findOptionsCollapsibleGroup
			// 
			this.m_findOptionsCollapsibleGroup.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.m_findOptionsCollapsibleGroup.AutoSize = true;
			this.m_findOptionsCollapsibleGroup.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.m_findOptionsCollapsibleGroup.Collapsed = false;
			this.m_findOptionsCollapsibleGroup.CollapseParentWithGroup = false;
			this.m_tableLayoutPanel.SetColumnSpan(this.m_findOptionsCollapsibleGroup, 2);
			this.m_findOptionsCollapsibleGroup.Controls.Add(this.tableLayoutPanel2);
			this.m_findOptionsCollapsibleGroup.DisplayedText = "Find options";
			this.m_findOptionsCollapsibleGroup.Location = new System.Drawing.Point(6, 174);
			this.m_findOptionsCollapsibleGroup.MinimumSize = new System.Drawing.Size(0, 18);
			this.m_findOptionsCollapsibleGroup.Name = "m_findOptionsCollapsibleGroup";
			this.m_findOptionsCollapsibleGroup.Padding = new System.Windows.Forms.Padding(3, 3, 3, 0);
			this.m_findOptionsCollapsibleGroup.Size = new System.Drawing.Size(243, 251);
			this.m_findOptionsCollapsibleGroup.TabIndex = 10;
			this.m_findOptionsCollapsibleGroup.TabStop = false;
			// 
			// tableLayoutPanel2
			// 
			this.tableLayoutPanel2.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
							| System.Windows.Forms.AnchorStyles.Right)));
			this.tableLayoutPanel2.AutoSize = true;
			this.tableLayoutPanel2.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.tableLayoutPanel2.BackColor = System.Drawing.SystemColors.Control;
			this.tableLayoutPanel2.ColumnCount = 1;
			this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.tableLayoutPanel2.Controls.Add(this.m_findOptionExtensionsComboBox, 0, 7);
			this.tableLayoutPanel2.Controls.Add(this.m_findOptionUseCheckBox, 0, 4);
			this.tableLayoutPanel2.Controls.Add(this.m_findOptionSearchHiddenCheckBox, 0, 3);
			this.tableLayoutPanel2.Controls.Add(this.m_findOptionSearchUpCheckBox, 0, 2);
			this.tableLayoutPanel2.Controls.Add(this.m_findOptionMatchWholeWordCheckBox, 0, 1);
			this.tableLayoutPanel2.Controls.Add(this.m_findOptionMatchCaseCheckBox, 0, 0);
			this.tableLayoutPanel2.Controls.Add(this.m_findOptionUseComboBox, 0, 5);
			this.tableLayoutPanel2.Controls.Add(this.m_findOptionFileTypesLabel, 0, 6);
			this.tableLayoutPanel2.Location = new System.Drawing.Point(6, 21);
			this.tableLayoutPanel2.Name = "tableLayoutPanel2";
			this.tableLayoutPanel2.RowCount = 8;
			this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel2.Size = new System.Drawing.Size(231, 212);
			this.tableLayoutPanel2.TabIndex = 0;
			// 
			// m_findOptionExtensionsComboBox
			// 
			this.m_findOptionExtensionsComboBox.Dock = System.Windows.Forms.DockStyle.Fill;
			this.m_findOptionExtensionsComboBox.DropDownWidth = 225;
			this.m_findOptionExtensionsComboBox.Enabled = false;
			this.m_findOptionExtensionsComboBox.FormattingEnabled = true;
			this.m_findOptionExtensionsComboBox.Location = new System.Drawing.Point(3, 185);
			this.m_findOptionExtensionsComboBox.Name = "m_findOptionExtensionsComboBox";
			this.m_findOptionExtensionsComboBox.Size = new System.Drawing.Size(225, 24);
			this.m_findOptionExtensionsComboBox.TabIndex = 7;
			// 
			// m_findOptionUseCheckBox
			// 
			this.m_findOptionUseCheckBox.AutoSize = true;
			this.m_findOptionUseCheckBox.Location = new System.Drawing.Point(3, 111);
			this.m_findOptionUseCheckBox.Margin = new System.Windows.Forms.Padding(3, 3, 3, 0);
			this.m_findOptionUseCheckBox.Name = "m_findOptionUseCheckBox";
			this.m_findOptionUseCheckBox.Size = new System.Drawing.Size(59, 21);
			this.m_findOptionUseCheckBox.TabIndex = 4;
			this.m_findOptionUseCheckBox.Text = "Use:";
			this.m_findOptionUseCheckBox.UseVisualStyleBackColor = true;
			// 
			// m_findOptionSearchHiddenCheckBox
			// 
			this.m_findOptionSearchHiddenCheckBox.AutoSize = true;
			this.m_findOptionSearchHiddenCheckBox.Location = new System.Drawing.Point(3, 84);
			this.m_findOptionSearchHiddenCheckBox.Name = "m_findOptionSearchHiddenCheckBox";
			this.m_findOptionSearchHiddenCheckBox.Size = new System.Drawing.Size(148, 21);
			this.m_findOptionSearchHiddenCheckBox.TabIndex = 3;
			this.m_findOptionSearchHiddenCheckBox.Text = "Search hidden text";
			this.m_findOptionSearchHiddenCheckBox.UseVisualStyleBackColor = true;
			// 
			// m_findOptionSearchUpCheckBox
			// 
			this.m_findOptionSearchUpCheckBox.AutoSize = true;
			this.m_findOptionSearchUpCheckBox.Location = new System.Drawing.Point(3, 57);
			this.m_findOptionSearchUpCheckBox.Name = "m_findOptionSearchUpCheckBox";
			this.m_findOptionSearchUpCheckBox.Size = new System.Drawing.Size(95, 21);
			this.m_findOptionSearchUpCheckBox.TabIndex = 2;
			this.m_findOptionSearchUpCheckBox.Text = "Search up";
			this.m_findOptionSearchUpCheckBox.UseVisualStyleBackColor = true;
			// 
			// m_findOptionMatchWholeWordCheckBox
			// 
			this.m_findOptionMatchWholeWordCheckBox.AutoSize = true;
			this.m_findOptionMatchWholeWordCheckBox.Location = new System.Drawing.Point(3, 30);
			this.m_findOptionMatchWholeWordCheckBox.Name = "m_findOptionMatchWholeWordCheckBox";
			this.m_findOptionMatchWholeWordCheckBox.Size = new System.Drawing.Size(142, 21);
			this.m_findOptionMatchWholeWordCheckBox.TabIndex = 1;
			this.m_findOptionMatchWholeWordCheckBox.Text = "Match whole word";
			this.m_findOptionMatchWholeWordCheckBox.UseVisualStyleBackColor = true;
			// 
			// m_findOptionMatchCaseCheckBox
			// 
			this.m_findOptionMatchCaseCheckBox.AutoSize = true;
			this.m_findOptionMatchCaseCheckBox.Location = new System.Drawing.Point(3, 3);
			this.m_findOptionMatchCaseCheckBox.Name = "m_findOptionMatchCaseCheckBox";
			this.m_findOptionMatchCaseCheckBox.Size = new System.Drawing.Size(102, 21);
			this.m_findOptionMatchCaseCheckBox.TabIndex = 0;
			this.m_findOptionMatchCaseCheckBox.Text = "Match case";
			this.m_findOptionMatchCaseCheckBox.UseVisualStyleBackColor = true;
			// 
			// m_findOptionUseComboBox
			// 
			this.m_findOptionUseComboBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
							| System.Windows.Forms.AnchorStyles.Right)));
			this.m_findOptionUseComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.m_findOptionUseComboBox.FormattingEnabled = true;
			this.m_findOptionUseComboBox.Location = new System.Drawing.Point(3, 135);
			this.m_findOptionUseComboBox.Name = "m_findOptionUseComboBox";
			this.m_findOptionUseComboBox.Size = new System.Drawing.Size(225, 24);
			this.m_findOptionUseComboBox.TabIndex = 5;
			// 
			// m_findOptionFileTypesLabel
			// 
			this.m_findOptionFileTypesLabel.AutoSize = true;
			this.tableLayoutPanel2.SetColumnSpan(this.m_findOptionFileTypesLabel, 2);
			this.m_findOptionFileTypesLabel.Location = new System.Drawing.Point(3, 165);
			this.m_findOptionFileTypesLabel.Margin = new System.Windows.Forms.Padding(3, 3, 3, 0);
			this.m_findOptionFileTypesLabel.Name = "m_findOptionFileTypesLabel";
			this.m_findOptionFileTypesLabel.Size = new System.Drawing.Size(158, 17);
			this.m_findOptionFileTypesLabel.TabIndex = 6;
			this.m_findOptionFileTypesLabel.Text = "Look at these file types:";
			// 
			// m_resultOptionsCollapsibleGroup
			// 
			this.m_resultOptionsCollapsibleGroup.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.m_resultOptionsCollapsibleGroup.AutoSize = true;
			this.m_resultOptionsCollapsibleGroup.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.m_resultOptionsCollapsibleGroup.Collapsed = false;
			this.m_resultOptionsCollapsibleGroup.CollapseParentWithGroup = false;
			this.m_tableLayoutPanel.SetColumnSpan(this.m_resultOptionsCollapsibleGroup, 2);
			this.m_resultOptionsCollapsibleGroup.Controls.Add(this.tableLayoutPanel3);
			this.m_resultOptionsCollapsibleGroup.DisplayedText = "Result options";
			this.m_resultOptionsCollapsibleGroup.Location = new System.Drawing.Point(6, 431);
			this.m_resultOptionsCollapsibleGroup.MinimumSize = new System.Drawing.Size(0, 18);
			this.m_resultOptionsCollapsibleGroup.Name = "m_resultOptionsCollapsibleGroup";
			this.m_resultOptionsCollapsibleGroup.Padding = new System.Windows.Forms.Padding(3, 3, 3, 0);
			this.m_resultOptionsCollapsibleGroup.Size = new System.Drawing.Size(243, 167);
			this.m_resultOptionsCollapsibleGroup.TabIndex = 11;
			this.m_resultOptionsCollapsibleGroup.TabStop = false;
			// 
			// tableLayoutPanel3
			// 
			this.tableLayoutPanel3.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
							| System.Windows.Forms.AnchorStyles.Right)));
			this.tableLayoutPanel3.AutoSize = true;
			this.tableLayoutPanel3.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.tableLayoutPanel3.BackColor = System.Drawing.SystemColors.Control;
			this.tableLayoutPanel3.ColumnCount = 1;
			this.tableLayoutPanel3.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.tableLayoutPanel3.Controls.Add(this.m_resultWindowLabel, 0, 0);
			this.tableLayoutPanel3.Controls.Add(this.m_resultsOptionWindow1RadioButton, 0, 1);
			this.tableLayoutPanel3.Controls.Add(this.m_resultsOptionWindow2RadioButton, 0, 2);
			this.tableLayoutPanel3.Controls.Add(this.m_resultsOptionFileNamesOnlyCheckBox, 0, 3);
			this.tableLayoutPanel3.Controls.Add(this.m_resultsOptionKeepModifiedFilesOpenCheckBox, 0, 4);
			this.tableLayoutPanel3.Location = new System.Drawing.Point(6, 21);
			this.tableLayoutPanel3.Name = "tableLayoutPanel3";
			this.tableLayoutPanel3.RowCount = 5;
			this.tableLayoutPanel3.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel3.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel3.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel3.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel3.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel3.Size = new System.Drawing.Size(228, 128);
			this.tableLayoutPanel3.TabIndex = 0;
			// 
			// m_resultWindowLabel
			// 
			this.m_resultWindowLabel.AutoSize = true;
			this.tableLayoutPanel3.SetColumnSpan(this.m_resultWindowLabel, 2);
			this.m_resultWindowLabel.Location = new System.Drawing.Point(3, 0);
			this.m_resultWindowLabel.Name = "m_resultWindowLabel";
			this.m_resultWindowLabel.Size = new System.Drawing.Size(95, 17);
			this.m_resultWindowLabel.TabIndex = 0;
			this.m_resultWindowLabel.Text = "List results in:";
			// 
			// m_resultsOptionWindow1RadioButton
			// 
			this.m_resultsOptionWindow1RadioButton.AutoSize = true;
			this.m_resultsOptionWindow1RadioButton.Checked = true;
			this.m_resultsOptionWindow1RadioButton.Location = new System.Drawing.Point(3, 20);
			this.m_resultsOptionWindow1RadioButton.Name = "m_resultsOptionWindow1RadioButton";
			this.m_resultsOptionWindow1RadioButton.Size = new System.Drawing.Size(163, 21);
			this.m_resultsOptionWindow1RadioButton.TabIndex = 1;
			this.m_resultsOptionWindow1RadioButton.TabStop = true;
			this.m_resultsOptionWindow1RadioButton.Text = "Find results 1 window";
			this.m_resultsOptionWindow1RadioButton.UseVisualStyleBackColor = true;
			// 
			// m_resultsOptionWindow2RadioButton
			// 
			this.m_resultsOptionWindow2RadioButton.AutoSize = true;
			this.m_resultsOptionWindow2RadioButton.Location = new System.Drawing.Point(3, 47);
			this.m_resultsOptionWindow2RadioButton.Margin = new System.Windows.Forms.Padding(3, 3, 3, 6);
			this.m_resultsOptionWindow2RadioButton.Name = "m_resultsOptionWindow2RadioButton";
			this.m_resultsOptionWindow2RadioButton.Size = new System.Drawing.Size(163, 21);
			this.m_resultsOptionWindow2RadioButton.TabIndex = 2;
			this.m_resultsOptionWindow2RadioButton.Text = "Find results 2 window";
			this.m_resultsOptionWindow2RadioButton.UseVisualStyleBackColor = true;
			// 
			// m_resultsOptionFileNamesOnlyCheckBox
			// 
			this.m_resultsOptionFileNamesOnlyCheckBox.AutoSize = true;
			this.m_resultsOptionFileNamesOnlyCheckBox.Location = new System.Drawing.Point(3, 77);
			this.m_resultsOptionFileNamesOnlyCheckBox.Name = "m_resultsOptionFileNamesOnlyCheckBox";
			this.m_resultsOptionFileNamesOnlyCheckBox.Size = new System.Drawing.Size(174, 21);
			this.m_resultsOptionFileNamesOnlyCheckBox.TabIndex = 3;
			this.m_resultsOptionFileNamesOnlyCheckBox.Text = "Display file names only";
			this.m_resultsOptionFileNamesOnlyCheckBox.UseVisualStyleBackColor = true;
			// 
			// m_resultsOptionKeepModifiedFilesOpenCheckBox
			// 
			this.m_resultsOptionKeepModifiedFilesOpenCheckBox.AutoSize = true;
			this.m_resultsOptionKeepModifiedFilesOpenCheckBox.Location = new System.Drawing.Point(3, 104);
			this.m_resultsOptionKeepModifiedFilesOpenCheckBox.Name = "m_resultsOptionKeepModifiedFilesOpenCheckBox";
			this.m_resultsOptionKeepModifiedFilesOpenCheckBox.Size = new System.Drawing.Size(185, 21);
			this.m_resultsOptionKeepModifiedFilesOpenCheckBox.TabIndex = 4;
			this.m_resultsOptionKeepModifiedFilesOpenCheckBox.Text = "Keep modified files open";
			this.m_resultsOptionKeepModifiedFilesOpenCheckBox.UseVisualStyleBackColor = true;
			// 
			// m_scopeFolderBrowseButton
			// 
			this.m_scopeFolderBrowseButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.m_scopeFolderBrowseButton.AutoSize = true;
			this.m_scopeFolderBrowseButton.DefaultPath = null;
			this.m_scopeFolderBrowseButton.Description = "";
			this.m_scopeFolderBrowseButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.m_scopeFolderBrowseButton.Location = new System.Drawing.Point(216, 116);
			this.m_scopeFolderBrowseButton.Margin = new System.Windows.Forms.Padding(2);
			this.m_scopeFolderBrowseButton.Name = "m_scopeFolderBrowseButton";
			this.m_scopeFolderBrowseButton.SelectedPath = "";
			this.m_scopeFolderBrowseButton.Size = new System.Drawing.Size(34, 26);
			this.m_scopeFolderBrowseButton.TabIndex = 8;
			this.m_scopeFolderBrowseButton.Text = "...";
			this.m_scopeFolderBrowseButton.UseVisualStyleBackColor = true;
			// 
			// panel1
			// 
			this.panel1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.panel1.AutoSize = true;
			this.panel1.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.m_tableLayoutPanel.SetColumnSpan(this.panel1, 2);
			this.panel1.Controls.Add(this.m_replaceAllButton);
			this.panel1.Controls.Add(this.m_skipFileButton);
			this.panel1.Controls.Add(this.m_topRightButton);
			this.panel1.Controls.Add(this.m_topLeftButton);
			this.panel1.Location = new System.Drawing.Point(43, 604);
			this.panel1.Margin = new System.Windows.Forms.Padding(3, 3, 3, 0);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(206, 62);
			this.panel1.TabIndex = 12;
			// 
			// m_replaceAllButton
			// 
			this.m_replaceAllButton.AutoSize = true;
			this.m_replaceAllButton.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.m_replaceAllButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.m_replaceAllButton.Location = new System.Drawing.Point(106, 34);
			this.m_replaceAllButton.Margin = new System.Windows.Forms.Padding(3, 3, 0, 0);
			this.m_replaceAllButton.MinimumSize = new System.Drawing.Size(100, 28);
			this.m_replaceAllButton.Name = "m_replaceAllButton";
			this.m_replaceAllButton.Size = new System.Drawing.Size(100, 28);
			this.m_replaceAllButton.TabIndex = 3;
			this.m_replaceAllButton.Text = "Replace All";
			this.m_replaceAllButton.UseVisualStyleBackColor = true;
			// 
			// m_skipFileButton
			// 
			this.m_skipFileButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.m_skipFileButton.Location = new System.Drawing.Point(0, 34);
			this.m_skipFileButton.Margin = new System.Windows.Forms.Padding(0, 3, 3, 0);
			this.m_skipFileButton.MinimumSize = new System.Drawing.Size(100, 28);
			this.m_skipFileButton.Name = "m_skipFileButton";
			this.m_skipFileButton.Size = new System.Drawing.Size(100, 28);
			this.m_skipFileButton.TabIndex = 2;
			this.m_skipFileButton.Text = "Skip File";
			this.m_skipFileButton.UseVisualStyleBackColor = true;
			// 
			// m_topRightButton
			// 
			this.m_topRightButton.AutoSize = true;
			this.m_topRightButton.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.m_topRightButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.m_topRightButton.Location = new System.Drawing.Point(106, 0);
			this.m_topRightButton.Margin = new System.Windows.Forms.Padding(3, 0, 0, 3);
			this.m_topRightButton.MinimumSize = new System.Drawing.Size(100, 28);
			this.m_topRightButton.Name = "m_topRightButton";
			this.m_topRightButton.Size = new System.Drawing.Size(100, 28);
			this.m_topRightButton.TabIndex = 1;
			this.m_topRightButton.Text = "cyButton2";
			this.m_topRightButton.UseVisualStyleBackColor = true;
			// 
			// m_topLeftButton
			// 
			this.m_topLeftButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.m_topLeftButton.Location = new System.Drawing.Point(0, 0);
			this.m_topLeftButton.Margin = new System.Windows.Forms.Padding(0, 0, 3, 3);
			this.m_topLeftButton.MinimumSize = new System.Drawing.Size(100, 28);
			this.m_topLeftButton.Name = "m_topLeftButton";
			this.m_topLeftButton.Size = new System.Drawing.Size(100, 28);
			this.m_topLeftButton.TabIndex = 0;
			this.m_topLeftButton.Text = "cyButton1";
			this.m_topLeftButton.UseVisualStyleBackColor = true;
			// 
			// m_replaceExpressionBuilderButton
			// 
			this.m_replaceExpressionBuilderButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.m_replaceExpressionBuilderButton.AutoSize = true;
			this.m_replaceExpressionBuilderButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.m_replaceExpressionBuilderButton.Image = global::NorleNo.Framework.FindReplace.Resource1.ExpressionBuilderImage;
			this.m_replaceExpressionBuilderButton.Location = new System.Drawing.Point(224, 69);
			this.m_replaceExpressionBuilderButton.Margin = new System.Windows.Forms.Padding(2);
			this.m_replaceExpressionBuilderButton.Name = "m_replaceExpressionBuilderButton";
			this.m_replaceExpressionBuilderButton.Size = new System.Drawing.Size(26, 26);
			this.m_replaceExpressionBuilderButton.TabIndex = 5;
			this.m_replaceExpressionBuilderButton.UseVisualStyleBackColor = true;
			// 
			// m_findExpressionBuilderButton
			// 
			this.m_findExpressionBuilderButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.m_findExpressionBuilderButton.AutoSize = true;
			this.m_findExpressionBuilderButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.m_findExpressionBuilderButton.Image = global::NorleNo.Framework.FindReplace.Resource1.ExpressionBuilderImage;
			this.m_findExpressionBuilderButton.Location = new System.Drawing.Point(224, 22);
			this.m_findExpressionBuilderButton.Margin = new System.Windows.Forms.Padding(2);
			this.m_findExpressionBuilderButton.Name = "m_findExpressionBuilderButton";
			this.m_findExpressionBuilderButton.Size = new System.Drawing.Size(26, 26);
			this.m_findExpressionBuilderButton.TabIndex = 2;
			this.m_findExpressionBuilderButton.UseVisualStyleBackColor = true;
			// 
			// CyFindReplaceControl
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.Controls.Add(this.m_tableLayoutPanel);
			this.MinimumSize = new System.Drawing.Size(255, 0);
			this.Name = "CyFindReplaceControl";
			this.Size = new System.Drawing.Size(255, 676);
			this.m_tableLayoutPanel.ResumeLayout(false);
			this.m_tableLayoutPanel.PerformLayout();
			this.m_findOptionsCollapsibleGroup.ResumeLayout(false);
			this.m_findOptionsCollapsibleGroup.PerformLayout();
			this.tableLayoutPanel2.ResumeLayout(false);
			this.tableLayoutPanel2.PerformLayout();
			this.m_resultOptionsCollapsibleGroup.ResumeLayout(false);
			this.m_resultOptionsCollapsibleGroup.PerformLayout();
			this.tableLayoutPanel3.ResumeLayout(false);
			this.tableLayoutPanel3.PerformLayout();
			this.panel1.ResumeLayout(false);
			this.panel1.PerformLayout();
			this.ResumeLayout(false);

		}

		#endregion
	}
}
