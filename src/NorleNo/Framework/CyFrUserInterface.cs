/*
 * A WinForms user control for a find/replace panel. It shows one of four layouts (quick find,
 * quick replace, find in files, replace in files), enables its action buttons from the find text
 * and the look-in selection, and hands each button click to a delegate supplied by its owner. The
 * second constructor stores a manager and five callbacks, builds the expression menus and applies
 * the mode saved in settings. BlockForSearching and RemoveBlock work as a pair around a running
 * search: the first disables the visible buttons and relabels the accept button, and the second
 * restores both. GetSearchOptions and SetSearchOptions copy the panel state out to a
 * CyAutoFwkFindInfo and back in, and every UpdateUI call ends by raising UIChanged.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using NorleNo.Common.Base;
using NorleNo.Common.Base.Controls;
using NorleNo.JalneMex;
using NorleNo.Framework.Properties;
using ActiproSoftware.WinUICore;

namespace NorleNo.Framework
{
    public partial class CyFrUserInterface : UserControl, ICyFindReplaceControl
    {
        #region Local Variables

        /// <summary>
        /// Guards adding and removing UIChanged handlers, and is passed along when the event is
        /// raised.
        /// </summary>
        private readonly object m_lock = new object();
        /// <summary>
        /// Owner callbacks, set by the second constructor and invoked by the button click handlers;
        /// FindNext receives true only from Skip File.
        /// </summary>
        private FindNext m_findNext;
        private Replace m_replace;
        private ReplaceAll m_replaceAll;
        private FindAll m_findAll;
        private BookmarkAll m_bookmarkAll;
        
        /// <summary>
        /// Buttons that BlockForSearching disabled, so RemoveBlock re-enables exactly those;
        /// SetConext also clears it so entries from an earlier layout are not carried over.
        /// </summary>
        private List<CyButton> m_disabledButtons;
        /// <summary>
        /// The six action buttons; the two expression builder buttons are left out, so blocking and
        /// enable passes never touch them.
        /// </summary>
        private List<CyButton> m_buttonList;

        /// <summary>
        /// True while a search runs; UpdateUIFromLookIn checks it and blocks again, so that its
        /// enabling pass cannot reactivate buttons mid-search.
        /// </summary>
        private bool m_blocking = false;

        /// <summary>
        /// Queried for the valid look-in names in each mode and for whether bookmarking is possible
        /// for a look-in text.
        /// </summary>
        private CyFindReplaceMgr m_mgr;
        /// <summary>
        /// The current layout mode; it decides which controls are shown and how buttons are
        /// enabled.
        /// </summary>
        private CyAutoFwkFindReplaceState m_UIState;
        /// <summary>
        /// Holds the accept button's original caption while it shows the stop text, keyed by button
        /// so RemoveBlock can put it back.
        /// </summary>
        private CyDictionary<CyButton, string> m_blockingButtonLookup;
        private CyFindReplaceExprBuilder m_contextMenuBuilder;

        /// <summary>
        /// Built once in the constructor; the find button picks between the regex and wildcard
        /// menus by the expression combo text.
        /// </summary>
        private OwnerDrawContextMenu m_findRegExMenu;
        private OwnerDrawContextMenu m_findWildcardMenu;
        private OwnerDrawContextMenu m_replaceExpressionMenu;

        /// <summary>
        /// The button that AcceptButtonPress clicks and that stays enabled during a block: Find All
        /// in find-in-files mode, Find Next in the other three.
        /// </summary>
        private CyButton m_acceptButton;

        #endregion

        #region Constructors

        /// <summary>
        /// Leaves the manager, the callbacks and the button lists unset; only the second
        /// constructor, which chains to this one, fills them.
        /// </summary>
        public CyFrUserInterface()
        {
            InitializeComponent();

            // CalcOptsHeight returns at once when the group is collapsed, so the group is expanded
            // while it is sized and the saved flag is restored afterwards.
            bool collapsed = m_findOptions.Collapsed;
            m_findOptions.Collapsed = false;
            //this is a hack to force the groups to create their handle before we need their size
            CalcOptsHeight();

            m_findOptions.Collapsed = collapsed;
        }

        /// <summary>
        /// Runs only after the parameterless constructor has built the designer controls.
        /// </summary>
        public CyFrUserInterface(CyFindReplaceMgr mgr, FindNext find, Replace replace, ReplaceAll replaceAll,
            FindAll findAll, BookmarkAll bookmarkAll): this()
        {
            // Forces creation of the native window before the setup below runs.
            CreateHandle();

            m_mgr = mgr;

            m_findNext = find;
            m_replace = replace;
            m_replaceAll = replaceAll;
            m_findAll = findAll;
            m_bookmarkAll = bookmarkAll;

            m_blocking = false;

            // Checked by default, even though the box only becomes visible in the quick modes.
            m_searchHiddenCheckBox.Checked = true;

            m_disabledButtons = new List<CyButton>();

            // The look-in combo gets a back reference to this panel and the same manager, so it
            // can fill its list per mode.
            m_lookInComboBox.FRParent = this;

            m_lookInComboBox.SetFRManager(m_mgr);

            m_buttonList = new List<CyButton>();

            m_buttonList.AddRange(new CyButton[] {m_findNextButton, m_bookmarkAllButton, m_FindAllButton, m_replaceButton,
                                                m_replaceAllButton, m_skipFileButton});
            // Besides setting captions, this turns AutoSize off for these buttons and for the two
            // expression builder buttons, which it adds to the list only briefly.
            ButtonSetup(m_buttonList);

            // GetSearchOptions and SetSearchOptions compare and select these same resource
            // strings, so the two entries must stay as these values.
            m_expressionsComboBox.Items.AddRange(new object[] {Resource1.RegularExpressions, 
                Resource1.Wildcards});

            m_contextMenuBuilder = new CyFindReplaceExprBuilder();

            m_findRegExMenu = m_contextMenuBuilder.BuildRegExMenu(new CyFindReplaceExprBuilder.Handler(
                findExprItem_Click));
            m_findWildcardMenu = m_contextMenuBuilder.BuildWildcardMenu(new CyFindReplaceExprBuilder.Handler(
                findExprItem_Click));
            m_replaceExpressionMenu = m_contextMenuBuilder.BuildReplaceExprMenu(new
                CyFindReplaceExprBuilder.Handler(replaceExprItem_Click));

            // A chosen folder is written into the look-in text, which fires the look-in
            // TextChanged handler.
            m_cyEllipsisFolderBrowseButton.Selected +=
                new EventHandler<CySelectedEventArgs>(m_cyEllipsisFolderBrowseButton_PathSelected);

            // Both option groups start collapsed, whatever the designer set.
            m_findOptions.Collapsed = true;
            m_resultOptions.Collapsed = true;

            // Restores the last mode from settings; SetConext also writes the mode back. The
            // blocking lookup is created only after this, and SetConext reaches BlockForSearching
            // only while m_blocking is true, which was reset just above.
            SetConext(CyApp.AquireSettings<CyFindReplaceSettings>().CurrentUIState);
            SetFindTextDefault();

            m_blockingButtonLookup = new CyDictionary<CyButton, string>();
        }
        #endregion
        
        #region Delegate Definitions

        /// <summary>
        /// Receives false from Find Next and true from Skip File.
        /// </summary>
        public delegate void FindNext(bool SkipFile);
        public delegate void Replace();
        public delegate void ReplaceAll();
        public delegate void FindAll();
        public delegate void BookmarkAll();

        #endregion

        #region Properties

        /// <summary>
        /// Setting this changes the find combo text, which fires its TextChanged handler and so
        /// UpdateUI.
        /// </summary>
        public string FindWhatText
        {
            get
            {
                return this.m_findComboBox.Text;
            }

            set
            {
                this.m_findComboBox.Text = value;
            }
        }

        /// <summary>
        /// The setter changes only the flag; buttons are not disabled or restored until the next
        /// UpdateUIFromLookIn, BlockForSearching or RemoveBlock.
        /// </summary>
        public bool Blocking
        {
            get
            {
                return m_blocking;
            }
            set
            {
                m_blocking = value;
            }
        }

        /// <summary>
        /// Returns the combo text, which may be typed text rather than one of the listed items.
        /// </summary>
        public string SelectedModuleName
        {
            get
            {
                return this.m_lookInComboBox.Text;
            }
        }

        public string FileFilterString
        {
            get
            {
                return this.m_fileFilterComboBox.Text;
            }
        }

        #endregion

        #region Public Functions

        /// <summary>
        /// The right edge of the find options group plus the control's horizontal margins gives the
        /// width the panel needs.
        /// </summary>
        public int LayoutWidth()
        {
            return m_findOptions.Right + Margin.Horizontal;
        }

        /// <summary>
        /// Measures from the top of this control to the bottom of the lowest visible bottom-row
        /// button, trying Replace All, then Bookmark All, then Find All. For example, with this
        /// control's top at screen Y 200 and Replace All's bottom mapping to screen Y 887, the
        /// result is 687 plus the vertical margins. If none of the three is visible, basePoint
        /// stays at the origin.
        /// </summary>
        public int LayoutHeight()
        {
            Point basePoint;
            if (m_replaceAllButton.Visible)
                basePoint = m_replaceAllButton.Parent.PointToScreen(new Point(0, m_replaceAllButton.Bottom));
            else if (m_bookmarkAllButton.Visible)
                basePoint = m_bookmarkAllButton.Parent.PointToScreen(new Point(0, m_bookmarkAllButton.Bottom));
            else if (m_FindAllButton.Visible)
                basePoint = m_FindAllButton.Parent.PointToScreen(new Point(0, m_FindAllButton.Bottom));
            else
                basePoint = Point.Empty;


            Point c = this.PointToScreen(Point.Empty);

            
            return basePoint.Y - c.Y + Margin.Vertical;
            
        }

        /// <summary>
        /// Recursively unions the Bounds of the control and of every visible child; a hidden child
        /// is skipped along with its whole subtree.
        /// </summary>
        private Rectangle GetBounds(Control c)
        {
            Rectangle bounds = Rectangle.Empty;

            if (c.Visible)
                bounds = Rectangle.Union(bounds, c.Bounds);
            foreach (Control child in c.Controls)
            {
                if (child.Visible)
                    bounds = Rectangle.Union(bounds, GetBounds(child));
            }
            return bounds;
        }

        /// <summary>
        /// Has the look-in combo requery its modules for the current mode.
        /// </summary>
        public void SaveLookinSelection()
        {
            m_lookInComboBox.QueryModules(m_UIState);
        }

        /// <summary>
        /// Replaces all entries; selecting index 0 also puts that entry into the text, while an
        /// empty list leaves the current text as it is.
        /// </summary>
        public void SetFindHistory(CyVector<string> list)
        {
            m_findComboBox.Items.Clear();
            m_findComboBox.Items.AddRange(list.ToArray());

            if (m_findComboBox.Items.Count > 0)
            {
                m_findComboBox.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// Unlike the find history, this neither selects an entry nor changes the text.
        /// </summary>
        public void SetReplaceHistory(CyVector<string> list)
        {
            m_replaceComboBox.Items.Clear();//needs to be cleared every time, since we are reading from a central location.
            m_replaceComboBox.Items.AddRange(list.ToArray());
        }
        public void SetFocusUI()
        {
            m_findComboBox.Focus();
        }

        /// <summary>
        /// Switches the layout mode. The new mode is stored and saved to settings first, then
        /// visibility is set, then the look-in list, expression controls, default find text and
        /// button states are refreshed from that layout. Unknown values are shown as quick find,
        /// and the field is set to QuickFind to match.
        /// </summary>
        public void SetConext(CyAutoFwkFindReplaceState state)
        {
            m_UIState = state;
            CyApp.AquireSettings<CyFindReplaceSettings>().CurrentUIState = m_UIState;

            SuspendLayout();

            // Saved before QueryModules repopulates the list; it is restored afterwards only if
            // the new mode still offers that entry.
            string lookinSelect = m_lookInComboBox.SelectedItem as string;

            switch (m_UIState)
            {
                case CyAutoFwkFindReplaceState.QuickFind:
                    SetQFConext();
                    break;
                case CyAutoFwkFindReplaceState.QuickReplace:
                    SetQRConext();
                    break;
                case CyAutoFwkFindReplaceState.FindInFiles:
                    SetFIFConext();
                    break;
                case CyAutoFwkFindReplaceState.ReplaceInFiles:
                    SetRIFConext();
                    break;
                default:
                    SetQFConext();
                    m_UIState = CyAutoFwkFindReplaceState.QuickFind;
                    break;
            }


            // Must run before UpdateUI so that the enable checks read the look-in text for the new
            // mode.
            m_lookInComboBox.QueryModules(m_UIState);
            RegexOptsAvailability();
            SetFindTextDefault();
            UpdateUI();

            if (!String.IsNullOrEmpty(lookinSelect) && m_lookInComboBox.Items.Contains(lookinSelect))
                m_lookInComboBox.SelectedItem = lookinSelect;

            // Clearing after the switch stops a later RemoveBlock from re-enabling buttons
            // recorded under the previous layout.
            ResumeLayout();
            m_disabledButtons.Clear();
        }

        /// <summary>
        /// Disables every visible action button and records it. A button already disabled, other
        /// than the accept button, is recorded too, so RemoveBlock enables it and UpdateUI then
        /// decides its state again. Finally the accept button is enabled and its caption set to the
        /// stop text.
        /// </summary>
        public void BlockForSearching()
        {
            m_blocking = true;

            foreach (CyButton button in m_buttonList)
            {
                if (button != m_acceptButton && !button.Enabled)
                    m_disabledButtons.Add(button);

                if (button.Visible)
                {
                    button.Enabled = false;

                    if (!m_disabledButtons.Contains(button))
                        m_disabledButtons.Add(button);
                }
            }

            // The original caption is stored only once, so the repeated calls from
            // UpdateUIFromLookIn during a search do not replace it with the stop text.
            if (!m_blockingButtonLookup.ContainsKey(m_acceptButton))
                m_blockingButtonLookup.Add(m_acceptButton, m_acceptButton.Text);

            m_acceptButton.Enabled = true;

            m_acceptButton.Text = Resource1.StopSearch;
        }

        /// <summary>
        /// Enables the recorded buttons, then UpdateUI recomputes all states with m_blocking
        /// already false, so the block is not reapplied. Captions are restored after that, and both
        /// lists end empty.
        /// </summary>
        public void RemoveBlock()
        {
            m_blocking = false;

            foreach (CyButton button in m_buttonList)
            {
                if (m_disabledButtons.Contains(button))
                {
                    m_disabledButtons.Remove(button);
                    button.Enabled = true;
                }
            }

            UpdateUI();

            foreach (CyButton button in m_blockingButtonLookup.Keys)
            {
                button.Text = m_blockingButtonLookup[button];
            }

            m_blockingButtonLookup.Clear();

            m_disabledButtons.Clear();
        }

        /// <summary>
        /// Syncs the expression controls with the Use box and, when nothing is selected, selects
        /// the first entry, which is Regular Expressions.
        /// </summary>
        public void UpdateControl()
        {
            RegexOptsAvailability();

            if (m_expressionsComboBox.Items.Count > 0 && m_expressionsComboBox.SelectedItem == null)
            {
                m_expressionsComboBox.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// During a block this is the stop-labelled button.
        /// </summary>
        public void AcceptButtonPress()
        {
            m_acceptButton.PerformClick();
        }

        /// <summary>
        /// Takes a snapshot of every option, including ones hidden in the current mode, such as the
        /// search direction in the file modes.
        /// </summary>
        public CyAutoFwkFindInfo GetSearchOptions()
        {
            CyAutoFwkFindInfo opts = new CyAutoFwkFindInfo();

            opts.UIState = m_UIState;
            opts.FindText = m_findComboBox.Text;
            opts.ReplaceText = m_replaceComboBox.Text;
            opts.LookInSelection = m_lookInComboBox.Text;

            opts.IncludeSubFoldersEnabled = m_includeSubFoldersCheckBox.Checked;
            opts.MatchCaseEnabled = m_matchCaseCheckBox.Checked;
            opts.WholeWordEnabled = m_matchWholeWordCheckBox.Checked;
            opts.SearchHiddenEnabled = m_searchHiddenCheckBox.Checked;

            if (m_searchUpCheckBox.Checked)
                opts.Direction = CyAutoFwkFindReplaceDirection.Up;
            else
                opts.Direction = CyAutoFwkFindReplaceDirection.Down;

            opts.SearchHiddenEnabled = m_searchHiddenCheckBox.Checked;

            // With Use checked, the selected entry maps to Wildcards or RegularExpresions; with it
            // unchecked the type is always Normal.
            if (m_useCheckBox.Checked)
            {
                if (m_expressionsComboBox.SelectedItem == Resource1.Wildcards)
                    opts.UseType = CyAutoFwkFindReplaceUseType.Wildcards;
                if (m_expressionsComboBox.SelectedItem == Resource1.RegularExpressions)
                    opts.UseType = CyAutoFwkFindReplaceUseType.RegularExpresions;
            }
            else
                opts.UseType = CyAutoFwkFindReplaceUseType.Normal;

            opts.ResultsWindowOneEnabled = m_windowOneRadioButton.Checked;
            opts.ResultsWindowTwoEnabled = m_windowTwoRadioButton.Checked;
            opts.FileNamesEnabled = m_fileNamesCheckBox.Checked;
            opts.KeepModifiedOpenEnabled = m_keepModifiedOpenCheckBox.Checked;

            return opts;
        }

        /// <summary>
        /// Sets m_UIState directly without calling SetConext, so control visibility and the accept
        /// button are not changed to match the new mode.
        /// </summary>
        public void SetSearchOptions(CyAutoFwkFindInfo cfg)
        {
            m_UIState = cfg.UIState;

            m_findComboBox.Text = cfg.FindText;
            m_replaceComboBox.Text = cfg.ReplaceText;

            // A look-in value that is not in the current list is ignored, leaving the selection
            // unchanged.
            if (m_lookInComboBox.Items.Contains(cfg.LookInSelection))
                m_lookInComboBox.SelectedItem = cfg.LookInSelection;

            m_includeSubFoldersCheckBox.Checked = cfg.IncludeSubFoldersEnabled;
            m_matchCaseCheckBox.Checked = cfg.MatchCaseEnabled;
            m_matchWholeWordCheckBox.Checked = cfg.WholeWordEnabled;
            m_searchHiddenCheckBox.Checked = cfg.SearchHiddenEnabled;

            if (cfg.Direction == CyAutoFwkFindReplaceDirection.Up)
                m_searchUpCheckBox.Checked = true;
            else
                m_searchUpCheckBox.Checked = false;

            m_searchHiddenCheckBox.Checked = cfg.SearchHiddenEnabled;

            // Use is checked for any type other than Normal.
            m_useCheckBox.Checked = cfg.UseType != CyAutoFwkFindReplaceUseType.Normal;

            if (cfg.UseType == CyAutoFwkFindReplaceUseType.Normal)
                m_expressionsComboBox.Enabled = false;
            else
                if (cfg.UseType == CyAutoFwkFindReplaceUseType.RegularExpresions)
                {
                    m_expressionsComboBox.SelectedItem = Resource1.RegularExpressions;
                }
                else
                {
                    m_expressionsComboBox.SelectedItem = Resource1.Wildcards;
                }

            // Called directly because CheckedChanged fires only when Checked actually changes;
            // this recomputes the expression controls' Enabled state either way, overriding the
            // line that disables them above.
            m_useCheckBox_CheckedChanged(null, new EventArgs());

            m_windowOneRadioButton.Checked = cfg.ResultsWindowOneEnabled;
            m_windowTwoRadioButton.Checked = cfg.ResultsWindowTwoEnabled;
            m_fileNamesCheckBox.Checked =  cfg.FileNamesEnabled;
            m_keepModifiedOpenCheckBox.Checked =  cfg.KeepModifiedOpenEnabled;
        }

        /// <summary>
        /// Replaces the file filter entries without selecting one or changing the typed filter
        /// text.
        /// </summary>
        public void ResetExtensions(CyVector<string> list)
        {
            m_fileFilterComboBox.Items.Clear();
            m_fileFilterComboBox.Items.AddRange(list.ToArray());
        }

        #endregion
        #region Private Functions

        /// <summary>
        /// Must be given m_buttonList. The builder buttons are added only long enough to switch off
        /// their AutoSize and are then removed, so the list passed in ends up unchanged.
        /// </summary>
        private void ButtonSetup(List<CyButton> buttons)
        {
            buttons.Add(m_findExpressionBuilderButton);
            buttons.Add(m_replaceExpressionBuilderButton);

            foreach (CyButton button in buttons)
            {
                button.AutoSize = false;
            }

            buttons.Remove(m_findExpressionBuilderButton);
            buttons.Remove(m_replaceExpressionBuilderButton);

            m_findNextButton.Text = Resource1.FindNext;
            m_bookmarkAllButton.Text = Resource1.BookmarkAll;
            m_FindAllButton.Text = Resource1.FindAll;
            m_replaceButton.Text = Resource1.Replace;
            m_skipFileButton.Text = Resource1.SkipFile;
            m_replaceAllButton.Text = Resource1.ReplaceAll;
            m_findExpressionBuilderButton.FlatStyle = FlatStyle.Standard;
            m_replaceExpressionBuilderButton.FlatStyle = FlatStyle.Standard;
        }

        /// <summary>
        /// Sets Visible on each control in the list.
        /// </summary>
        private void VisibilityChange(List<Control> list, bool visibility)
        {
            foreach (Control c in list)
            {
                c.Visible = visibility;
            }
        }

        /// <summary>
        /// The first history entry is copied in only while the find text is empty.
        /// </summary>
        private void SetFindTextDefault()
        {
            if (m_findComboBox.Items.Count > 0 && m_findComboBox.Text.Length == 0)
            {
                m_findComboBox.Text = m_findComboBox.Items[0].ToString();
            }
        }

        /// <summary>
        /// Each mode method sets visibility for the same group of controls: replace row, folder
        /// browse, result options, file filter, sub-folder box, the direction and hidden-text
        /// boxes, and all six action buttons. The outcome therefore does not depend on the previous
        /// mode, and a control added to one list needs a matching entry in the other three.
        /// </summary>
        private void SetQFConext()
        {
            m_lookInComboBox.SetBasicStyle();

            List<Control> remove = new List<Control>();

            remove.AddRange(new Control[]
                { m_replaceComboBox, m_replaceExpressionBuilderButton, m_replaceLabel, m_cyEllipsisFolderBrowseButton,
                    m_resultOptions, m_replaceAllButton,m_FindAllButton, m_replaceButton, m_skipFileButton,
                    m_includeSubFoldersCheckBox, m_fileFilterComboBox, m_fileFilterLabel});

            VisibilityChange(remove, false);

            List<Control> add = new List<Control>();

            add.AddRange(new Control[] { m_searchUpCheckBox, m_searchHiddenCheckBox, m_findNextButton, m_bookmarkAllButton });

            VisibilityChange(add, true);

            // Quick find shows only Find Next and Bookmark All among the actions.
            m_acceptButton = m_findNextButton;
        }

        private void SetQRConext()
        {
            m_lookInComboBox.SetBasicStyle();

            List<Control> remove = new List<Control>();

            remove.AddRange(new Control[] { m_cyEllipsisFolderBrowseButton, m_resultOptions,  m_skipFileButton,
                    m_FindAllButton, m_includeSubFoldersCheckBox, m_bookmarkAllButton, m_fileFilterComboBox, m_fileFilterLabel });

            VisibilityChange(remove, false);

            List<Control> add = new List<Control>();

            add.AddRange(new Control[] { m_searchUpCheckBox, m_searchHiddenCheckBox, m_replaceButton, m_replaceAllButton,
            m_findNextButton, m_replaceComboBox, m_replaceExpressionBuilderButton, m_replaceLabel});

            VisibilityChange(add, true);

            // Quick replace adds the replace row and Replace and Replace All, and hides Bookmark
            // All.
            m_acceptButton = m_findNextButton;
        }

        /// <summary>
        /// Find in files offers Find All only; the look-in combo switches to its complex style.
        /// </summary>
        private void SetFIFConext()
        {
            m_lookInComboBox.SetComplexStyle();

            List<Control> remove = new List<Control>();
            remove.AddRange(new Control[]
                { m_searchUpCheckBox, m_searchHiddenCheckBox, m_replaceComboBox, m_replaceExpressionBuilderButton, m_replaceLabel,
                    m_replaceAllButton, m_replaceButton, m_skipFileButton, m_findNextButton, m_bookmarkAllButton});

            VisibilityChange(remove, false);

            List<Control> add = new List<Control>();

            add.AddRange(new Control[]
              { m_FindAllButton, m_resultOptions, m_cyEllipsisFolderBrowseButton,
                   m_fileFilterComboBox, m_fileFilterLabel, m_includeSubFoldersCheckBox });

            VisibilityChange(add, true);

            // File names only applies to find in files and Keep modified open to replace in files;
            // each mode enables one and disables the other.
            m_fileNamesCheckBox.Enabled = true;
            m_keepModifiedOpenCheckBox.Enabled = false;

            m_acceptButton = m_FindAllButton;
        }

        /// <summary>
        /// Replace in files shows everything except Find All, Bookmark All and the two quick-mode
        /// check boxes.
        /// </summary>
        private void SetRIFConext()
        {
            m_lookInComboBox.SetComplexStyle();

            List<Control> remove = new List<Control>();
            remove.AddRange(new Control[]
                { m_FindAllButton, m_searchUpCheckBox, m_searchHiddenCheckBox, m_bookmarkAllButton});

            VisibilityChange(remove, false);

            List<Control> add = new List<Control>();

            add.AddRange(new Control[]
              { m_replaceComboBox, m_replaceExpressionBuilderButton, m_replaceLabel, m_cyEllipsisFolderBrowseButton,
                   m_resultOptions, m_replaceAllButton, m_replaceButton, m_skipFileButton, m_findNextButton, m_fileFilterComboBox, m_fileFilterLabel,
                    m_includeSubFoldersCheckBox });

            VisibilityChange(add, true);


            m_fileNamesCheckBox.Enabled = false;
            m_keepModifiedOpenCheckBox.Enabled = true;

            m_acceptButton = m_findNextButton;
        }

        /// <summary>
        /// Hidden controls are skipped and keep their previous Enabled value until a later pass
        /// sees them visible.
        /// </summary>
        private void SetButtonEnabledStatus(bool enabled, List<Control> list)
        {
            foreach (Control c in list)
            {
                if (c.Visible)
                {
                    c.Enabled = enabled;
                }
            }
        }

        /// <summary>
        /// Applies only to the six action buttons in m_buttonList, again only to visible ones.
        /// </summary>
        private void SetButtonEnabledStatus(bool enabled)
        {
           foreach (Control c in m_buttonList)
           {
                if (c.Visible)
                {
                    c.Enabled = enabled;
                }
           }
        }

        private void RegexOptsAvailability()
        {
            // The expression type combo and both builder buttons follow the Use check box
            // together.
            bool enabled = m_useCheckBox.Checked;
            m_expressionsComboBox.Enabled = m_findExpressionBuilderButton.Enabled = 
                m_replaceExpressionBuilderButton.Enabled = enabled;
        }

        /// <summary>
        /// Quick modes enable all visible action buttons only when both the find text and the
        /// look-in text are non-empty. File modes instead disable Include sub-folders and Skip File
        /// when the look-in text equals Resource1.CurrentDoc and the manager lists it as a valid
        /// name. Either way UpdateUIFromLookIn refines the result, and UIChanged is raised last.
        /// </summary>
        private void UpdateUI()
        {
            switch (m_UIState)
            {
                case CyAutoFwkFindReplaceState.QuickFind:
                case CyAutoFwkFindReplaceState.QuickReplace:
                    if (m_findComboBox.Text.Length == 0 || String.IsNullOrEmpty(m_lookInComboBox.Text))
                    {
                        SetButtonEnabledStatus(false);
                    }
                    else
                    {
                        SetButtonEnabledStatus(true);
                    }
                    break;
                case CyAutoFwkFindReplaceState.FindInFiles:
                case CyAutoFwkFindReplaceState.ReplaceInFiles:

                    m_includeSubFoldersCheckBox.Enabled = true;
                    m_skipFileButton.Enabled = true;

                    foreach (string name in m_mgr.ValidModuleNames(m_UIState))
                    {
                        if (name == Resource1.CurrentDoc && name == m_lookInComboBox.Text)
                        {
                            m_includeSubFoldersCheckBox.Enabled = false;
                            m_skipFileButton.Enabled = false;
                            break;
                        }
                    }
                    break;
            }

            UpdateUIFromLookIn();

            OnUIChanged(EventArgs.Empty);
        }

        /// <summary>
        /// Sets Bookmark All from the manager, then forces it off when either text is empty; the
        /// quick modes stop here. In file modes the look-in text chooses which filters apply, and
        /// the remaining action buttons are enabled only when both texts are non-empty.
        /// </summary>
        private void UpdateUIFromLookIn()
        {
            string dir = m_lookInComboBox.Text;

            bool b = m_mgr.BookmarkValid(dir);

            m_bookmarkAllButton.Enabled = b;

            if (m_findComboBox.Text.Length == 0 || string.IsNullOrEmpty(m_lookInComboBox.Text))
            {
                m_bookmarkAllButton.Enabled = false;
            }

            if (m_UIState == CyAutoFwkFindReplaceState.QuickFind ||
                m_UIState == CyAutoFwkFindReplaceState.QuickReplace)
            {
                return;
            }

            List<Control> list = new List<Control>();
            list.AddRange(new Control[] { m_findNextButton, m_FindAllButton, m_replaceButton,
                m_replaceAllButton, m_skipFileButton});

            // With the current document as the target, sub-folders and file filters do not apply,
            // and Skip File is taken out of the list so the enable pass below cannot turn it back
            // on.
            if (dir == Resource1.CurrentDoc)
            {
                m_includeSubFoldersCheckBox.Enabled = false;
                m_fileFilterComboBox.Enabled = false;
                list.Remove(m_skipFileButton);
                m_skipFileButton.Enabled = false;
            }
            else if (dir == Resource1.AllOpenDoc)
            {
                m_includeSubFoldersCheckBox.Enabled = false;
                m_fileFilterComboBox.Enabled = false;
            }
            else
            {
                // Project and workspace targets keep file filtering but disable the sub-folder
                // option; any other text, such as a folder path, enables both.
                if (dir == Resource1.CurrPrj || dir == Resource1.EntireWrkSpc)
                    m_includeSubFoldersCheckBox.Enabled = false;
                else
                    m_includeSubFoldersCheckBox.Enabled = true;

                if (m_skipFileButton.Visible)
                    m_skipFileButton.Enabled = true;

                m_fileFilterComboBox.Enabled = true;
            }


            if (m_findComboBox.Text.Length > 0 && dir.Length > 0)
            {
                SetButtonEnabledStatus(true, list);
            }
            else
            {
                SetButtonEnabledStatus(false, list);
            }

            // Applied after the enable pass so that a running search keeps its buttons disabled.
            if (m_blocking)
            {
                BlockForSearching();
            }

            if (m_mgr.BookmarkValid(dir))
            {
                m_bookmarkAllButton.Enabled = true;
            }
        }

        /// <summary>
        /// Resizes the find options group to its preferred size; when the group is collapsed
        /// nothing happens.
        /// </summary>
        private void CalcOptsHeight()
        {
            if (m_findOptions.Collapsed)
                return;

            Size size;
            size = new Size();
            size = m_findOptions.GetPreferredSize(m_findOptions.Size);
            m_findOptions.Size= size;
        }
        #endregion

        #region Events

        /// <summary>
        /// Handlers are added and removed under m_lock, the same lock handed to the raise call
        /// below.
        /// </summary>
        public event EventHandler UIChanged
        {
            add
            {
                lock (m_lock)
                {
                    m_uiChanged += value;
                }
            }

            remove
            {
                lock (m_lock)
                {
                    m_uiChanged -= value;
                }
            }
        }

        protected virtual void OnUIChanged(EventArgs e)
        {
            CyBasic.RaiseEvent(m_uiChanged, this, e, m_lock);
        }

        private EventHandler m_uiChanged;

        /// <summary>
        /// Writing the text fires the look-in TextChanged handler, which refreshes the buttons for
        /// the new folder.
        /// </summary>
        private void m_cyEllipsisFolderBrowseButton_PathSelected(object sender, CySelectedEventArgs e)
        {
            m_lookInComboBox.Text = e.Selected;
        }

        /// <summary>
        /// The menu is chosen by comparing the combo text with these literals; any other text opens
        /// no menu. The menu appears at the button's top-right corner.
        /// </summary>
        private void m_findExpressionBuilderButton_Click(object sender, EventArgs e)
        {
            switch (m_expressionsComboBox.Text)
            {
                case "Regular Expressions":
                    m_findRegExMenu.Show(m_findExpressionBuilderButton, new Point(
                        m_findExpressionBuilderButton.ClientRectangle.Right,
                        m_findExpressionBuilderButton.ClientRectangle.Top));
                    break;
                case "Wildcards":
                    m_findWildcardMenu.Show(m_findExpressionBuilderButton, new Point(
                        m_findExpressionBuilderButton.ClientRectangle.Right,
                        m_findExpressionBuilderButton.ClientRectangle.Top));
                    break;
            }
        }

        /// <summary>
        /// The replace menu is the same whether regular expressions or wildcards are selected.
        /// </summary>
        private void m_replaceExpressionBuilderButton_Click(object sender, EventArgs e)
        {
            m_replaceExpressionMenu.Show(m_replaceExpressionBuilderButton, new Point(
                m_replaceExpressionBuilderButton.ClientRectangle.Right,
                m_replaceExpressionBuilderButton.ClientRectangle.Top));
        }

        private void findNextButton_Click(object sender, EventArgs e)
        {
            m_findNext(false);
        }

        private void replaceButton_Click(object sender, EventArgs e)
        {
            m_replace();
        }

        private void replaceAllButton_Click(object sender, EventArgs e)
        {
            m_replaceAll();
        }

        private void m_FindAllButton_Click(object sender, EventArgs e)
        {
            m_findAll();
        }

        private void m_bookmarkAllButton_Click(object sender, EventArgs e)
        {
            m_bookmarkAll();
        }

        /// <summary>
        /// Skip File runs the find-next callback with its skip flag set.
        /// </summary>
        private void m_skipFileButton_Click(object sender, EventArgs e)
        {
            m_findNext(true);
        }

        private void m_useCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            RegexOptsAvailability();
        }

        /// <summary>
        /// Replaces the current selection with the clicked item's Tag, or inserts the Tag at the
        /// caret when nothing is selected. For example, with text "abc", selection start 1, length
        /// 1 and Tag "xy", the result is "axyc".
        /// </summary>
        private void findExprItem_Click(object sender, EventArgs e)
        {
            string temp = m_findComboBox.Text;
            int pos = m_findComboBox.SelectionStart;

            if (m_findComboBox.SelectionLength > 0)
            {
                int length = m_findComboBox.SelectionLength;
                temp = temp.Remove(pos, length);
            }

            temp = temp.Insert(pos, ((OwnerDrawMenuItem) sender).Tag.ToString());
            m_findComboBox.Text = temp;
        }

        /// <summary>
        /// Same insertion as the find version, applied to the replace text; for a non-negative
        /// length, != 0 and &gt; 0 are equivalent.
        /// </summary>
        private void replaceExprItem_Click(object sender, EventArgs e)
        {
            string temp = m_replaceComboBox.Text;
            int pos = m_replaceComboBox.SelectionStart;

            if (m_replaceComboBox.SelectionLength != 0)
            {
                int length = m_replaceComboBox.SelectionLength;
                temp = temp.Remove(pos, length);
            }

            temp = temp.Insert(pos, ((OwnerDrawMenuItem) sender).Tag.ToString());
            m_replaceComboBox.Text = temp;
        }

        #endregion

        #region Event Functions

        /// <summary>
        /// Every keystroke re-runs the full enable logic and raises UIChanged.
        /// </summary>
        private void m_findComboBox_TextChanged(object sender, EventArgs e)
        {
            UpdateUI();
        }

        /// <summary>
        /// Sets all visible action buttons from the two texts, then lets UpdateUIFromLookIn apply
        /// the per-target rules; this path does not raise UIChanged.
        /// </summary>
        private void m_lookInComboBox_TextChanged(object sender, EventArgs e)
        {
            if (m_lookInComboBox.Text.Length > 0 && m_findComboBox.Text.Length > 0)
            {
                SetButtonEnabledStatus(true);
            }
            else
            {
                SetButtonEnabledStatus(false);
            }
            UpdateUIFromLookIn();
        }

        /// <summary>
        /// Leaving the look-in box empty falls back to its first entry, when one exists.
        /// </summary>
        private void m_lookInComboBox_Validated(object sender, EventArgs e)
        {
            if(m_lookInComboBox.Text.Length == 0 && m_lookInComboBox.Items.Count > 0)
                m_lookInComboBox.SelectedIndex = 0;
        }

        private void m_lookInComboBox_SelectedValueChanged(object sender, EventArgs e)
        {
            UpdateUIFromLookIn();
        }

        #endregion

        #region ICyFindReplaceControl Interface

        /// <summary>
        /// Reflects m_UIState, which SetConext and SetSearchOptions both set.
        /// </summary>
        public CyAutoFwkFindReplaceState CurrentUIState
        {
            get
            {
                return m_UIState;
            }
        }

        #endregion
    }
}
