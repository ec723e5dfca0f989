/*
 * Hosts an instance's parameter-editing control in a dialog, lets the user rename the instance,
 * and hands help, apply, datasheet and commit events to delegates set by the caller. The
 * three-argument constructor titles the window, puts the editing control into the scrolling panel
 * and wires the name box and buttons, and PerformDispose unhooks them when the designer's Dispose
 * runs with disposing true. Each keystroke in the name box sets the INSTANCE_NAME expression, and
 * leaving the box commits all expressions and keeps focus there if that parameter has errors.
 * Apply and closing with OK both check the hosted control's errors first. The dialog size is
 * restored on load and saved on close under the component name, in two parallel settings arrays.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using NorleNo.Common.Base;
using NorleNo.Common.Base.Controls;
using NorleNo.Common.Db.GarreTec.Properties;
using NorleNo.Extensions.Common;
using NorleNo.Extensions.Gde;
using NorleNo.Framework;


namespace NorleNo.Common.Db.GarreTec
{
    public partial class CyParamEditor : CyBigDialog, ICyExtendedParamEditor
    {
        /// <summary>
        /// Backing field for InterceptHelpRequest; while null, help requests go straight to the
        /// base handling.
        /// </summary>
        private CyHelpDelegate m_helpIntercepter;
        /// <summary>
        /// The hosted editor that CanCommitChanges asks for errors; only the three-argument
        /// constructor sets it.
        /// </summary>
        private ICyParamEditingControl m_control;
        /// <summary>
        /// Edited instance: receives the name expression, supplies committed parameters, and its
        /// component name is the size-settings key.
        /// </summary>
        private ICyInstEdit_v1 m_editObj;
        private ICyTerminalQuery_v1 m_termQuey;
        private MethodInvoker m_applyButtonDelegate;
        private MethodInvoker m_viewDataSheetDelegate;
        /// <summary>
        /// Backing flag for UseBigEditor; the setter also resizes the form.
        /// </summary>
        private bool m_useBigEditor;
        
        public CyParamEditor()
            : base("GDE/Editing_Instance_Parameters.htm")
        {
            InitializeComponent();
            // Apply starts disabled and stays so until ParamDataChanged(true) is reported.
            ParamDataChanged(false);
            StartPosition = FormStartPosition.CenterParent;
        }

        /// <summary>
        /// Chains to the parameterless constructor first, so the designer controls exist before the
        /// panel and name box are used here.
        /// </summary>
        public CyParamEditor(ICyInstEdit_v1 editObj, ICyTerminalQuery_v1 termQuery, ICyParamEditingControl controlToDisplay)
            : this()
        {
            CyCompName compname = new CyCompName(editObj.ComponentName);
            string basename = compname.BaseName;
            
            //<param id="CY_CONFIG_TITLE" name="Config_Title"/>
            CyCompDevParam configTitleParam = editObj.GetCommittedParam("CY_CONFIG_TITLE");
            // The configured title wins unless it is empty or the "<:default:>" marker; e.g. an
            // empty title gives "Configure 'X'" with X the base name of the component.
            string configTitle = configTitleParam.GetValueAs<string>();
            if (String.IsNullOrEmpty(configTitle) || configTitle == "<:default:>")
            {
                Text = string.Format("Configure '{0}'", basename);
            }
            else
            {
                Text = string.Format("Configure '{0}'", configTitle);
            }
            
            m_control = controlToDisplay;
            // Takes the panel's tab position (9 in the designer), so tabbing goes name box (8),
            // hosted control, then the datasheet button (10).
            controlToDisplay.DisplayControl.TabIndex = m_panel.TabIndex;
            m_panel.Controls.Add(controlToDisplay.DisplayControl);
            m_editObj = editObj;
            m_termQuey = termQuery;

            // Set before TextChanged is subscribed, so loading the current name does not push it
            // back through SetParamExpr.
            m_instNameTextBox.Text = m_editObj.InstanceName;
            
            m_instNameTextBox.TextChanged += new EventHandler(m_instNameTextBox_TextChanged);
            m_instNameTextBox.Validating += new CancelEventHandler(m_instNameTextBox_Validating);
            m_applyButton.Click += new EventHandler(m_applyButton_Click);
            m_dataSheetButton.Click += m_dataSheetButton_Click;
        }

        /// <summary>
        /// Removing with new delegate instances works because delegates compare equal when target
        /// and method match.
        /// </summary>
        private void PerformDispose()
        {
            m_instNameTextBox.TextChanged -= new EventHandler(m_instNameTextBox_TextChanged);
            m_instNameTextBox.Validating -= new CancelEventHandler(m_instNameTextBox_Validating);
            m_applyButton.Click -= new EventHandler(m_applyButton_Click);
            m_dataSheetButton.Click -= m_dataSheetButton_Click;
        }

        #region ICyExtendedParamEditor Members

        public CyParamExprDelegate ParamExprCommittedDelegate
        {
            get;set;
        }

        public Action<CyParamExprsCommittedArgs> ParamExprsCommittedDelegate
        {
            get;set;
        }

        /// <summary>
        /// Allows a client to intercept a help request
        /// <see cref="NorleNo.Extensions.Common.ICyExtendedParamEditor.InterceptHelpRequest"/>
        /// </summary>
        public CyHelpDelegate InterceptHelpRequest
        {
            get
            {
                return m_helpIntercepter;
            }
            set
            {
                m_helpIntercepter = value;
            }
        }

        /// <summary>
        /// Override the OnHelpRequested so that a help delegate can intercept the request.
        /// <see href="http://msdn.microsoft.com/en-us/library/system.windows.forms.form.onhelprequested.aspx"/>
        /// </summary>
        /// <param name="hevent"></param>
        protected override void OnHelpRequested(System.Windows.Forms.HelpEventArgs hevent)
        {
            if (InterceptHelpRequest != null)
            {
                // The interceptor's return value becomes Handled; the base handler is still called
                // either way.
                hevent.Handled = InterceptHelpRequest();
            }
            base.OnHelpRequested(hevent);
        }

        public MethodInvoker ApplyButtonPressedDelegate
        {
            get
            {
                return m_applyButtonDelegate;
            }
            set
            {
                m_applyButtonDelegate = value;
            }
        }
        
        public MethodInvoker ViewDataSheetPressedDelegate
        {
            get
            {
                return m_viewDataSheetDelegate;
            }
            set
            {
                m_viewDataSheetDelegate = value;
            }
        }

        public bool UseBigEditor
        {
            get { return m_useBigEditor; }
            set { m_useBigEditor = value;
                if (m_useBigEditor)
                {
                    // Clearing MaximumSize first lets the form grow to the larger default size
                    // without being capped.
                    MaximumSize = Size.Empty;
                    Size = GetMaxDefaultSize();
                }
                else
                {
                    SizeToMaxDefault();
                }
            }
        }

        public void AddControl(Control control)
        {
            //The TabStripPanel in the editor is fake.  It's the only control that has the border, so we have to give
            //it some padding to avoid control overlap.  This should result in the border being visible.
            m_outerpanel.Padding = new Padding(0, 3, 0, 0);
            // Goes into the form's own Controls, beside the outer panel, not inside it.
            Controls.Add(control);
        }

        public void ParamDataChanged(bool anyDataDiffFromOriginal)
        {
            // Apply is enabled only while some value differs from the original.
            m_applyButton.Enabled = anyDataDiffFromOriginal;
        }

        public void HandleParamsCommitted(ICyInstQuery_v1 instQuery, HashSet<string> committedParamNames)
        {
            // Both delegates may fire: the per-parameter one once for each committed name, then
            // the batch one once with the whole set.
            if (ParamExprCommittedDelegate != null)
            {
                foreach (string paramname in committedParamNames)
                {
                    CyCompDevParam param = instQuery.GetCommittedParam(paramname);
                    ParamExprCommittedDelegate(this, param);
                }
            }
            if (ParamExprsCommittedDelegate != null)
            {
                ParamExprsCommittedDelegate(new CyParamExprsCommittedArgs(instQuery, this, committedParamNames));
            }
        }

        void m_dataSheetButton_Click(object sender, EventArgs e)
        {
            if (ViewDataSheetPressedDelegate != null)
            {
                ViewDataSheetPressedDelegate();
            }
        }
        
        void m_applyButton_Click(object sender, EventArgs e)
        {
            // On errors CanCommitChanges has already shown them, and the apply delegate is
            // skipped.
            bool proceed = CanCommitChanges();
            if (proceed && ApplyButtonPressedDelegate != null )
            {
                ApplyButtonPressedDelegate();
            }
        }
        
        void m_instNameTextBox_Validating(object sender, CancelEventArgs e)
        {
            string trimmed = m_instNameTextBox.Text.Trim();
            if (trimmed.Length != m_instNameTextBox.Text.Length)
            {
                // Assigning the trimmed text raises TextChanged, so the trimmed name becomes the
                // expression before it is committed below.
                m_instNameTextBox.Text = trimmed;
            }
            // Commits all pending expressions, then reads back the committed INSTANCE_NAME; if it
            // has errors they are shown and e.Cancel keeps focus in the name box.
            m_editObj.CommitParamExprs();
            CyCompDevParam param = m_editObj.GetCommittedParam("INSTANCE_NAME");
            if (param.ErrorCount > 0)
            {
                sdb.InValidParameter(CyApp.CurrentMsgMgr, param.ErrorMsgs);
                e.Cancel = true;
            }
        }

        void m_instNameTextBox_TextChanged(object sender, EventArgs e)
        {
            // Only sets the expression; it is committed when the box is validated.
            m_editObj.SetParamExpr("INSTANCE_NAME", m_instNameTextBox.Text);
        }

        private bool CanCommitChanges()
        {
            // Builds a message starting with a blank line, then one line per error; with format
            // "{1}{0}: {2}" and arguments (++errorCount, "Error ", message) the first line reads
            // "Error 1: message".
            StringBuilder buf = new StringBuilder();
            buf.AppendLine();
            int errorCount = 0;
            foreach (CyCustErr err in m_control.GetErrors())
            {
                buf.AppendLine(string.Format("{1}{0}: {2}",
                         ++errorCount,"Error ","" + err.Message)); 
            }
            // Any error shows the whole list at once and returns false; an empty error list
            // returns true.
            if (errorCount > 0)
            {
                sdb.InValidParameter(CyApp.CurrentMsgMgr, buf.ToString());
                return false;
            }
            return true;
        }
        

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            if (DialogResult == DialogResult.OK) //This check will only be true if OK was pressed or form was closed with the X
            {
                //Validate
                e.Cancel = !CanCommitChanges();
            }
            base.OnFormClosing(e);
        }

        internal ICyInstEdit_v1 EditObj
        {
            get { return m_editObj; }
        }

        internal ICyTerminalQuery_v1 TermQuery
        {
            get { return m_termQuey; }
        }

        bool ICyExtendedParamEditor.Visible
        {
            get { return Visible; }
        }

        DialogResult ICyParamEditor.ShowDialog()
        {
            return ShowDialog();
        }

        #endregion

        #region Customizer Dialog Size Management
        protected override void OnLoad(EventArgs e)
        {
            // Set the form size if there is an entry
            GarreTecSettings settings = CyApp.AquireSettings<GarreTecSettings>();
            // Restoring happens only when remembering is on and keys have been saved before.
            if (settings.RememberCustomizerDialogSizes && settings.CustomizerDialogSizeKeys != null)
            {
                // check that the lists are the same length
                if (settings.CustomizerDialogSizeKeys.Length != settings.CustomizerDialogSizeValues.Length)
                    settings.ResetSetting(new string[]{"CustomizerDialogSizeKeys", "CustomizerDialogSizeValues"});
                for (int i = 0; i < settings.CustomizerDialogSizeKeys.Length; i++)
                {
                    // find our key
                    string key = GetDialogSizeSettingsKey();
                    if (settings.CustomizerDialogSizeKeys[i] == key)
                    {
                        // This code is typically only executed when UseBigEditor is set, but just in case...
                        MaximumSize = Size.Empty;
                        Size savedSize = settings.CustomizerDialogSizeValues[i];
                        // The saved size is clamped to the working area of the screen holding the
                        // main window; e.g. 2000x1200 saved on a 1920x1040 area gives 1920x1040.
                        Rectangle workArea = Screen.GetWorkingArea(WellaTo.MainFramework.Form);
                        this.Size = new Size(Math.Min(savedSize.Width, workArea.Width),
                                             Math.Min(savedSize.Height, workArea.Height));
                        break;
                    }
                }
            }
            
            base.OnLoad(e);
        }
        
        protected override void OnClosed(EventArgs e)
        {
            // Remember the size when closing
            GarreTecSettings settings = CyApp.AquireSettings<GarreTecSettings>();
            if (settings.RememberCustomizerDialogSizes) {
                // Keys are copied into a list so the key can be looked up by index and appended
                // without touching the stored array.
                List<string> sizeKeys = (settings.CustomizerDialogSizeKeys == null) ?
                new List<string>() : new List<string>(settings.CustomizerDialogSizeKeys);
                string key = GetDialogSizeSettingsKey();
                int index = sizeKeys.IndexOf(key);
                if (index != -1) // if not -1, from above set the size 
                {
                    // Find the key and change the value
                    Size[] sizeValues = settings.CustomizerDialogSizeValues;
                    // An existing key overwrites the value at the same index, relying on the
                    // arrays staying parallel.
                    sizeValues[index] = this.Size;
                    settings.CustomizerDialogSizeValues = sizeValues;
                }
                else // otherwise, add it and store it
                {
                    // add this entry and store the settings
                    List<Size> sizeValues = (settings.CustomizerDialogSizeValues == null) ?
                        new List<Size>() : new List<Size>(settings.CustomizerDialogSizeValues);
                    // A new key and its size are appended together, keeping both arrays the same
                    // length.
                    sizeKeys.Add(key);
                    sizeValues.Add(this.Size);
                    settings.CustomizerDialogSizeKeys = sizeKeys.ToArray();
                    settings.CustomizerDialogSizeValues = sizeValues.ToArray();
                }

            }
            
            base.OnClosed(e);           
        }
            
        private string GetDialogSizeSettingsKey()
        {            
            // The full component name is the key, so all instances of one component share one
            // saved size.
            return m_editObj.ComponentName;
        }
        #endregion Customizer Dialog Size Management
    }
}
