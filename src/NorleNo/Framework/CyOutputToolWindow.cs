/*
 * Hosts a docked output window that keeps one output pane per display category. It also defines
 * three status bar sections that build their own panels and expose them to the framework. The
 * window stores panes in m_boxes and lists each pane's Category text in the toolbar combo box. The
 * selected combo index is turned back into a category by parsing that text as an enum name, so
 * every copy, select-all, clear, double-click and enable check acts on the selected pane. Language
 * expressions are stored as well as applied, so panes added later receive the same ones. Two
 * status sections register with the framework when built, and the progress and message sections
 * unregister in Dispose.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

using ActiproSoftware.Drawing;
using ActiproSoftware.UIStudio;
using ActiproSoftware.UIStudio.Dock;
using ActiproSoftware.UIStudio.Bar;
using ActiproSoftware.WinUICore;

using System.Text.RegularExpressions;
using NorleNo.Common.Base;
using NorleNo.JalneMex;

using StatusBarPanel = ActiproSoftware.UIStudio.Bar.StatusBarPanel;

namespace NorleNo.Framework
{
    /// <summary>
    /// Tool window docked by default at the bottom outer edge. As an ICyCommandTarget it receives
    /// the category, clear, copy and select-all commands, and IsValid decides when they are
    /// enabled.
    /// </summary>
    public class CyOutputToolWindow : CyToolWindow, ICyCommandTarget
    {
        private static readonly CyCommandID m_outputCategoriesID = CyCommandID.ObtainID("Output","Category");
        private static readonly CyCommandID m_btnClearID = CyCommandID.ObtainID("Output","ClearAll");
        private static readonly Guid m_guid = new Guid("BF56A45C-4420-48a2-AFC3-605C8C0574A0");
        private static readonly CyUniqueID m_images = new CyUniqueID("Output Window", m_guid, "Images");

        /// <summary>
        /// Category-to-pane map. AddOutputLog adds each key here and the pane's Category text to
        /// the combo box together, so the two lists stay in step.
        /// </summary>
        private CyDictionary<CyAutoFwkOutputDisplay, CyOutputWindowPane> m_boxes;

        private CyToolBar                   m_toolbar;
        private CyComboBoxCommand           m_categoriesCmd;
        private CyButtonCommand             m_btnClear;


        private WellaTo m_framework;

        /// <summary>
        /// Expressions given to AddLanguageExpression, kept so AddOutputLog can replay them onto
        /// panes added afterwards.
        /// </summary>
        private List<Tuple<Regex, CyStsMsgType>> m_addedLanguageExpressions = new List<Tuple<Regex, CyStsMsgType>>();
#pragma warning disable 0067
        public CyOutputToolWindow(WellaTo framework, CyUniqueID id)
            : base(framework, id, "Output")
        {
            m_framework = framework;

            this.AddHelp("understanding_norleno/framework/Output_Window.htm");

            // Default dock position is the bottom outer edge of the framework's dock manager.
            this.GlobalDefaultDockInfo = new CyDefaultDockInfo(m_framework.DockManager, DockOperationType.BottomOuter);

            m_categoriesCmd = CyComboBoxCommand.Obtain(m_framework, m_outputCategoriesID, "Show output from: ");
            m_categoriesCmd.CanCustomizeCreate = false;
            m_categoriesCmd.Style = BarComboBoxCommandStyle.DropDownList;

            m_btnClear = CyButtonCommand.Obtain(m_framework, m_btnClearID, Resource1.FRCLearAll);
            m_btnClear.Image = Resource1.clear_all;
            m_btnClear.Text = Resource1.FRCLearAll;

            m_toolbar = new CyToolBar(m_framework);


            // A static label link is placed before the combo link, so the caption sits to the left
            // of the category list.
            m_toolbar.CommandLinks.Add(new BarLabelLink("Output", "CategoryLabel", "Show output from: ", -1, false));
            m_toolbar.CommandLinks.Add(m_categoriesCmd.CreateCommandLink(false));

            m_toolbar.CommandLinks.Add(m_btnClear.CreateCommandLink(false));

            m_toolbar.Dock = DockStyle.Top;
            // The toolbar is the only child at first, and OutputCategoryClicked rebuilds Controls
            // around it whenever the category changes.
            this.Controls.Add(m_toolbar);

            m_framework.RegisterCommandHandler(m_outputCategoriesID, this, new EventHandler<CyCommandClickedEventArgs>(OutputCategoryClicked));
            m_framework.RegisterCommandHandler(m_btnClearID, this, new EventHandler<CyCommandClickedEventArgs>(ClearAllClicked));
            // Copy and select-all are shared edit commands; the handlers act only when a category
            // is selected and its pane exists.
            m_framework.RegisterCommandHandler(CyCommandIDs.EditCopy, this, new EventHandler<CyCommandClickedEventArgs>(CopyClicked), true);
            m_framework.RegisterCommandHandler(CyCommandIDs.EditSelectAll, this, new EventHandler<CyCommandClickedEventArgs>(SelectAllClicked), true);
            
            m_boxes = new CyDictionary<CyAutoFwkOutputDisplay, CyOutputWindowPane>();
           
        }
#pragma warning restore 0067
        /// <summary>
        /// Parses the combo item's text as a CyAutoFwkOutputDisplay name. Enum.Parse throws if the
        /// text is not a member name, and Items[index] fails for an index out of range, so most
        /// callers check bounds before calling.
        /// </summary>
        private CyAutoFwkOutputDisplay GetOutputDisplayTypeFromIndex(int index)
        {
            return (CyAutoFwkOutputDisplay)Enum.Parse(typeof(CyAutoFwkOutputDisplay), m_categoriesCmd.Items[index].ToString());
        }

      
        /// <summary>
        /// Swaps the visible pane by clearing Controls, adding the selected pane and then adding
        /// the toolbar back. The event argument is never read, so SetSelectedoutputLog can pass
        /// null. If the index is out of range or no pane matches, the current view is left
        /// unchanged.
        /// </summary>
        private void OutputCategoryClicked(object sender, CyCommandClickedEventArgs e)
        {
             CyOutputWindowPane log;
             int index = m_categoriesCmd.SelectedIndex;
             if (index >= 0 && index < m_categoriesCmd.Items.Count
                 && m_boxes.TryGetValue(GetOutputDisplayTypeFromIndex(index), out log))
             {
                 this.Controls.Clear();
                 this.Controls.Add(log.Pane);
                 this.Controls.Add(m_toolbar);
             }

        }

        private void ClearAllClicked(object sender, CyCommandClickedEventArgs e)
        {
            ClearAll();
        }

        /// <summary>
        /// Clears only the pane of the selected category; panes of other categories keep their
        /// text. With no selection it does nothing.
        /// </summary>
        internal void ClearAll()
        {
            CyOutputWindowPane log; 
            int index = m_categoriesCmd.SelectedIndex;
            if (index >= 0 && index < m_categoriesCmd.Items.Count
               && m_boxes.TryGetValue(GetOutputDisplayTypeFromIndex(index), out log))
            {
                log.Clear();
            }
        }

        /// <summary>
        /// Copies from the selected pane's text box; with no valid selection the command is
        /// ignored.
        /// </summary>
        private void CopyClicked(object sender, CyCommandClickedEventArgs e)
        {
            CyOutputWindowPane log; 
            int index = m_categoriesCmd.SelectedIndex;
            if (index >= 0 && index < m_categoriesCmd.Items.Count
                && m_boxes.TryGetValue(GetOutputDisplayTypeFromIndex(index), out log))
            {
                log.Pane.Copy();
            }
        }

        private void SelectAllClicked(object sender, CyCommandClickedEventArgs e)
        {
            CyOutputWindowPane log;
            int index = m_categoriesCmd.SelectedIndex;
            if (index >= 0 && index < m_categoriesCmd.Items.Count
                && m_boxes.TryGetValue(GetOutputDisplayTypeFromIndex(index), out log))
            {
                log.Pane.SelectAll();
            }
        }

        /// <summary>
        /// Finds the pane's Category in the combo items, selects it and shows it. Panes added
        /// through AddOutputLog always have their Category in the list.
        /// </summary>
        private void SetSelectedoutputLog(CyOutputWindowPane log)
        {
            
            int index = m_categoriesCmd.Items.IndexOf (log.Category); 
            m_categoriesCmd.SelectedIndex = index;
            OutputCategoryClicked(this, null);

        }

        /// <summary>
        /// A display with no registered pane is ignored and the current view stays as it is.
        /// </summary>
        public void SetSelectedDisplay(CyAutoFwkOutputDisplay display)
        {
            CyOutputWindowPane tmp;
            if (m_boxes.TryGetValue(display, out tmp))
            {
                SetSelectedoutputLog(tmp);
            }
        }

        /// <summary>
        /// Uses the selected index without a bounds check, so a category must be selected before
        /// calling. With nothing selected the index is -1 and the item lookup fails.
        /// </summary>
        internal CyAutoFwkOutputDisplay GetSelectedDisplay()
        {
            return GetOutputDisplayTypeFromIndex(m_categoriesCmd.SelectedIndex);
        }

        /// <summary>
        /// Has the same precondition as GetSelectedDisplay and looks the pane up by that category.
        /// </summary>
        internal CyOutputWindowPane GetSelectedOutputLog()
        {
            CyAutoFwkOutputDisplay disp = GetSelectedDisplay();
            return m_boxes[disp];
        }

        /// <summary>
        /// Registers a pane under its category, adds its Category text to the combo box, hooks
        /// double-click navigation and replays every stored language expression. When isDefault is
        /// true the new category is selected and shown at once, through the same path as a user
        /// choosing it.
        /// </summary>
        public void AddOutputLog(CyAutoFwkOutputDisplay dispCategory,CyOutputWindowPane log, bool isDefault)
        {
            m_boxes.Add(dispCategory, log);
            m_categoriesCmd.Items.Add(log.Category);
            log.Pane.MouseDoubleClick += new MouseEventHandler(Pane_MouseDoubleClick);
            foreach (Tuple<Regex, CyStsMsgType> regexAndType in m_addedLanguageExpressions)
            {
                log.AddLanguageExpression(regexAndType.Item1, regexAndType.Item2);
            }

            if (isDefault)
            {
                m_categoriesCmd.SelectedIndex = m_categoriesCmd.Items.IndexOf(log.Category);
                OutputCategoryClicked(this, new CyCommandClickedEventArgs(null, null, null, m_outputCategoriesID));
            }
        }

        /// <summary>
        /// Turns the caret position set by the double-click into a zero-based line index of the
        /// pane's text and tries to navigate to the locations attached to that line.
        /// </summary>
        private void Pane_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            RichTextBox pane = (RichTextBox)sender;
            int lineNumber = pane.GetLineFromCharIndex(pane.SelectionStart);
           
            GoToError(lineNumber);
        }

        /// <summary>
        /// Asks the selected pane for the document locations on that line; a null result means none
        /// and returns false. Otherwise the locations are copied into a list and given to
        /// DocLocMgr, which calls back with each document and its locations so the document can go
        /// to them. It returns true once they are handed off.
        /// </summary>
        private bool GoToError(int docLine)
        {
            CyOutputWindowPane log;
            int index = m_categoriesCmd.SelectedIndex;
            if (index >= 0 && index < m_categoriesCmd.Items.Count
                && m_boxes.TryGetValue(GetOutputDisplayTypeFromIndex(index), out log))
            {

                IEnumerable<CyDocLoc> docLocs = log[docLine];
                if (docLocs != null)
                {

                    List<CyDocLoc> lst = new List<CyDocLoc>(docLocs);

                    m_framework.DocLocMgr.HandleDocLocs(lst, true, true, delegate(ICyLocDocument doc, List<CyDocLoc> fileLocs)
                        {
                            doc.GoToLocs(fileLocs);
                        });
                        
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Stores the expression and then applies it to every existing pane. Together with the
        /// replay in AddOutputLog, each pane gets every expression whichever order the calls come
        /// in.
        /// </summary>
        public  void AddLanguageExpression(Regex reg, CyStsMsgType type)
        {
            m_addedLanguageExpressions.Add(new Tuple<Regex, CyStsMsgType>(reg,type));
            foreach (var item in m_boxes.Values)
            {
                item.AddLanguageExpression(reg, type);
            }
     
        }

        /// <summary>
        /// The category command is always enabled. Copy, select-all and clear are enabled only when
        /// the selected pane has text, for example disabled while TextLength is 0. When no pane is
        /// selected, these commands fall through to the base class.
        /// </summary>
        public override bool IsValid(CyCommandID commandId)
        {
            if (commandId == m_outputCategoriesID)
                return true;

            CyOutputWindowPane log;
            int index = m_categoriesCmd.SelectedIndex;
            if (index >= 0 && index < m_categoriesCmd.Items.Count)
            {
                CyAutoFwkOutputDisplay disp = GetOutputDisplayTypeFromIndex(index);
                if (m_boxes.TryGetValue(disp, out log))
                {
                    if (commandId == CyCommandIDs.EditSelectAll ||
                                              commandId == CyCommandIDs.EditCopy ||
                                              commandId == m_btnClearID)
                        return (log != null && log.Pane != null && log.Pane.TextLength > 0);
                }
            }

            return base.IsValid(commandId);
        }


        /// <summary>
        /// Keeps only CyStsMsgDispOutputLog displays whose Log is, by reference, one of this
        /// window's panes, in input order. Other display kinds and panes from elsewhere are
        /// dropped, and a pane listed twice is returned twice.
        /// </summary>
        public List<CyOutputWindowPane> GetMyOutputLogs(IEnumerable<ICyStsMsgDisp> displays)
        {
            List<CyOutputWindowPane> outputLogs = new List<CyOutputWindowPane>();
            CyOutputWindowPane myOutputLog;
            foreach (var disp in displays)
            {
                if (disp is CyStsMsgDispOutputLog)
                {
                    CyStsMsgDispOutputLog mob =(CyStsMsgDispOutputLog)disp;
                    CyOutputWindowPane outputLog = mob.Log; 
                    foreach (CyOutputWindowPane ob in m_boxes.Values)
                    {
                        if (Object.ReferenceEquals(outputLog, ob))
                        {
                           myOutputLog = outputLog;
                             outputLogs.Add (myOutputLog);
                           break;
                        }

                    }
                }
            }
          
                return outputLogs;
            
        }
    }


    /// <summary>
    /// Status bar section made of a progress bar, a spring-sized description label and a tag label,
    /// returned by Panels in that order. It registers with the framework when built and unregisters
    /// on an explicit Dispose.
    /// </summary>
    public class CyStatusBarProgressSection : ICyStatusBarSection
    {
        /// <summary>
        /// Guards only subscribing to and unsubscribing from Updated; raising the event does not
        /// take this lock.
        /// </summary>
        private readonly Object m_lock = new Object();

        public event EventHandler Updated
        {
            add
            {
                lock (m_lock)
                {
                    m_updated += value;
                }
            }
            remove
            {
                lock (m_lock)
                {
                    m_updated -= value;
                }
            }
        }

        private event EventHandler m_updated;
        private StatusBarProgressBarPanel m_progressBar;
        private StatusBarLabelPanel m_tagPanel;
        private StatusBarLabelPanel m_descriptionPanel;

        private WellaTo m_framework;

        /// <summary>
        /// Raises Updated only when the text really changes. The tag panel is hidden for null or
        /// empty text, so a cleared tag takes no space.
        /// </summary>
        public string Tag
        {
            get { return m_tagPanel.Text; }
            set
            {
                if (!(m_tagPanel.Text.Equals(value)))
                {
                    m_tagPanel.Text = value;
                    m_tagPanel.Visible = !String.IsNullOrEmpty(value);
                    OnUpdate(EventArgs.Empty);
                }
            }
        }

        public string Description
        {
            get { return m_descriptionPanel.Text; }
            set
            {
                if (!(m_descriptionPanel.Text.Equals(value)))
                {
                    m_descriptionPanel.Text = value;
                    OnUpdate(EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Unlike Value and the other setters, changing Step does not raise Updated.
        /// </summary>
        public int Step
        {
            get { return m_progressBar.Step; }
            set { m_progressBar.Step = value; }
        }

        /// <summary>
        /// Builds a new array on each call; the panel objects inside are the same each time.
        /// </summary>
        public IEnumerable<StatusBarPanel> Panels
        {
            get { return new StatusBarPanel[] { m_progressBar, m_descriptionPanel, m_tagPanel }; }
        }

        public string ProgressBarText
        {
            get { return m_progressBar.Text; }
            set
            {
                m_progressBar.Text = value;
                OnUpdate(EventArgs.Empty);
            }
        }

        public int Value
        {
            get { return m_progressBar.Value; }
            set
            {
                m_progressBar.Value = value;
                OnUpdate(EventArgs.Empty);
            }
        }

        public CyStatusBarProgressSection(WellaTo framework, String description, int min, int max)
            : this(framework, description, min, max, null)
        {
        }

        public CyStatusBarProgressSection(WellaTo framework, String description, int min, int max, Image img)
        {
            m_framework = framework;

            // The tag starts as String.Empty rather than null, so the Equals check in the Tag
            // setter has a string to call on.
            m_tagPanel = new StatusBarLabelPanel();
            m_tagPanel.Text = String.Empty;
            m_tagPanel.AutoSize = StatusBarPanelAutoSize.Contents;
            m_tagPanel.Visible = false;

            m_descriptionPanel = new StatusBarLabelPanel();
            m_descriptionPanel.Text = description;
            m_descriptionPanel.AutoSize = StatusBarPanelAutoSize.Spring;
            m_descriptionPanel.Image = img;
            m_descriptionPanel.ImageLayoutStyle = StatusBarPanelImageLayoutStyle.Left;

            m_progressBar = new StatusBarProgressBarPanel();
            m_progressBar.Minimum = min;
            m_progressBar.Maximum = max;
            m_progressBar.Border = new SimpleBorder();

            // Registration comes last, after all three panels exist, so the framework receives
            // fully built panels.
            m_framework.pvt_RegisterStatusBarSection(this);
        }

        /// <summary>
        /// Both progress changes go through the progress bar and then raise Updated so listeners
        /// can refresh.
        /// </summary>
        public void Increment(int value)
        {
            m_progressBar.Increment(value);
            OnUpdate(EventArgs.Empty);
        }

        public void PerformStep()
        {
            m_progressBar.PerformStep();
            OnUpdate(EventArgs.Empty);
        }

        /// <summary>
        /// Set the minimum width for the tag panel based on the width of the passed in text
        /// </summary>
        /// <param name="text"></param>
        public void SetMinTagWidthFromText(string text)
        {
            // Measures the text in the framework's status bar font and rounds up. For example, a
            // width of 52.3 becomes 53, plus the panel's right padding.
            using (Graphics graphics = this.m_tagPanel.CreateGraphics())
            {
                SizeF textSize = graphics.MeasureString(text, m_framework.StatusBarFont);

                this.m_tagPanel.MinimumWidth = ((int)Math.Ceiling(textSize.Width)) + m_tagPanel.Padding.Right;
            }
        }

        /// <summary>
        /// Clears the minimum width, reverting it back to Auto
        /// </summary>
        public void ClearMinTagWidth()
        {
            // A minimum width of 0 lets the tag panel size to its contents again.
            this.m_tagPanel.MinimumWidth = 0;
        }

        protected void OnUpdate(EventArgs e)
        {
            CyBasic.RaiseEvent(m_updated, this, e);
        }

        #region Disposable Methods

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Releases panels and registration only on an explicit Dispose; the finalizer passes false
        /// and does nothing. Clearing m_framework makes a second Dispose skip unregistering.
        /// </summary>
        protected virtual void Dispose(bool userCalled)
        {
            if (userCalled)
            {
                this.m_tagPanel.Dispose();
                this.m_descriptionPanel.Dispose();
                this.m_progressBar.Dispose();

                if (m_framework != null)
                {
                    m_framework.pvt_UnRegisterStatusBarSection(this);
                    m_framework = null;
                }
            }
        }

        ~CyStatusBarProgressSection()
        {
            Dispose(false);
        }
        #endregion

        #region ICyStatusBarSection Members


        /// <summary>
        /// Showing or hiding this section needs no extra work.
        /// </summary>
        public void Displayed()
        {

        }

        public void Hidden()
        {

        }

        #endregion
    }

    /// <summary>
    /// Status bar section with one spring-sized label showing a message. Displayed and Hidden
    /// mirror that message to the framework's automatic status bar helper.
    /// </summary>
    public class CyStatusBarMessageSection : ICyStatusBarSection
    {
        private readonly Object m_lock = new Object();

        public event EventHandler Updated
        {
            add
            {
                lock (m_lock)
                {
                    m_updated += value;
                }
            }
            remove
            {
                lock (m_lock)
                {
                    m_updated -= value;
                }
            }
        }

        private event EventHandler m_updated;
        protected StatusBarLabelPanel m_messagePanel;

        private WellaTo m_framework;

        /// <summary>
        /// Raises Updated only when the text changes. Needs a section built with a non-null
        /// framework, since otherwise no panel exists.
        /// </summary>
        public string Text
        {
            get { return m_messagePanel.Text; }
            set
            {
                if (!(m_messagePanel.Text.Equals(value)))
                {
                    m_messagePanel.Text = value;
                    OnUpdate(EventArgs.Empty);
                }
            }
        }

        public IEnumerable<StatusBarPanel> Panels
        {
            get { return new StatusBarPanel[] { m_messagePanel }; }
        }

     
        /// <summary>
        /// With a null framework nothing is created or registered, and the section is left empty.
        /// </summary>
        public CyStatusBarMessageSection(WellaTo framework, String text)
        {
            if (framework != null)
            {
                m_framework = framework;
                m_messagePanel = new StatusBarLabelPanel();
                m_messagePanel.Text = text;
                m_messagePanel.AutoSize = StatusBarPanelAutoSize.Spring;
                m_framework.pvt_RegisterStatusBarSection(this);
            }
        }

        protected void OnUpdate(EventArgs e)
        {
            CyBasic.RaiseEvent(m_updated, this, e);
        }


        #region Disposable Methods

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Delegate used to send the panel's disposal to the application's thread.
        /// </summary>
        private delegate void DisposeMessagePanelDelegate();

        private void DisposeMessagePanel()
        {
            m_messagePanel.Dispose();
        }

        /// <summary>
        /// Unregisters first so the framework stops using the section, then disposes the panel.
        /// When the current app reports InvokeRequired, disposal is queued with BeginInvoke instead
        /// of running on the calling thread.
        /// </summary>
        protected virtual void Dispose(bool userCalled)
        {
            if (userCalled)
            {
                if (m_framework != null)
                {
                    m_framework.pvt_UnRegisterStatusBarSection(this);
                    m_framework = null;
                }

                if (m_messagePanel != null)
                {
                    CyApp app = CyApp.GetCurrentApp();
                    if (app.InvokeRequired)
                    {
                        app.BeginInvoke(new DisposeMessagePanelDelegate(DisposeMessagePanel));
                    }
                    else
                    {
                        DisposeMessagePanel();
                    }
                }
            }
        }

        ~CyStatusBarMessageSection()
        {
            Dispose(false);
        }
        #endregion

        #region ICyStatusBarSection Members

    
        /// <summary>
        /// Shows this section's text through the helper. Hidden passes null to clear it, and both
        /// do nothing when the framework or helper is missing.
        /// </summary>
        public void Displayed()
        {
            if ((m_framework != null) && (m_framework.AutoStsBarHelper != null))
            {
                m_framework.AutoStsBarHelper.UpdateMessage(this.Text);
            }
        }

        public void Hidden()
        {
            if ((m_framework != null) && (m_framework.AutoStsBarHelper != null))
            {
                m_framework.AutoStsBarHelper.UpdateMessage(null);
            }
        }

        #endregion
    }

    /// <summary>
    /// Creates a fixed number of content-sized label panels and adds each straight to the framework
    /// as a permanent status bar panel, rather than registering the section. The indexer returns a
    /// panel so callers can set its text.
    /// </summary>
    public class CyStatusBarPermanentMessageSection : ICyStatusBarSection
    {
        private readonly Object m_lock = new Object();

        public event EventHandler Updated
        {
            add
            {
                lock (m_lock)
                {
                    m_updated += value;
                }
            }
            remove
            {
                lock (m_lock)
                {
                    m_updated -= value;
                }
            }
        }

        private event EventHandler m_updated;
        protected List<StatusBarPanel> m_permanentMsgPanels;

        private WellaTo m_framework;

        public IEnumerable<StatusBarPanel> Panels
        {
            get { return m_permanentMsgPanels; }
        }

        /// <summary>
        /// Every panel is created as a StatusBarLabelPanel, so the cast holds; an index outside 0
        /// to numOfPanels-1 throws from the list.
        /// </summary>
        public StatusBarLabelPanel this[int index]
        {
            get { return (StatusBarLabelPanel) m_permanentMsgPanels[index]; }
        }
      
        /// <summary>
        /// A numOfPanels of zero or less gives an empty list. A null framework leaves the list
        /// null, so Panels returns null.
        /// </summary>
        public CyStatusBarPermanentMessageSection(WellaTo framework, int numOfPanels)
        {
            if (framework != null)
            {
                m_framework = framework;
                m_permanentMsgPanels = new List<StatusBarPanel>();

                for (int i = 0; i < numOfPanels; i++ )
                {
                    StatusBarLabelPanel panel = new StatusBarLabelPanel();
                    panel.AutoSize = StatusBarPanelAutoSize.Contents;
                    m_framework.AddPermanentStatusBarPanel(panel);
                    m_permanentMsgPanels.Add(panel);
                }
            }
        }

        protected void OnUpdate(EventArgs e)
        {
            CyBasic.RaiseEvent(m_updated, this, e);
        }


        #region Disposable Methods

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool userCalled)
        {
        }
        ~CyStatusBarPermanentMessageSection()
        {
            Dispose(false);
        }
        #endregion

        #region ICyStatusBarSection Members

     
        public void Displayed()
        {
          

        }

        public void Hidden()
        {
          

        }

        #endregion
    }
  
#pragma warning restore 0067
}
