/*
 * Hosts a parameter tree in the top pane of a horizontal split and a read-only rich text box in
 * the bottom pane that describes the tree's current selection. The tree's
 * SelectedParamsInfoChanged event triggers a full rebuild of the description, which appends bold
 * titles and coloured body text through two helpers that set the selection font and colour before
 * each append. Validation, value refreshes and error queries are passed straight to the tree. The
 * two fonts made in the constructor belong to this control and are disposed with it.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Collections;
using NorleNo.Common.Base;
using NorleNo.Common.Db.GarreTec;
using NorleNo.Extensions.Common;
using NorleNo.Extensions.Gde;
using System.Drawing;
using NorleNo.Common;
using System.Runtime.InteropServices;

namespace NorleNo.Gde.Schematic
{
    public class CyParamTVWithDesc : UserControl, ICyParamEditingControl
    {
        /// <summary>
        /// Win32 import that hides the caret of the window with the given handle; because
        /// SetLastError is true, the Win32 error code can be read after a false return.
        /// </summary>
        [DllImport("user32.dll", SetLastError = true)]
        public static extern bool HideCaret(IntPtr hwnd);
 
        private System.ComponentModel.IContainer components;
        private GroupBox m_descGroupBox;
        private RichTextBox m_descRichTextBox;
        private SplitContainer m_splitContainer;
        private CyParamTV m_tv;

        private Font m_regular;
        private Font m_bold;

        /// <summary>
        /// Designer components are released first, then the base control, then the two fonts; the
        /// fonts stay null when the parameterless constructor is used, hence the null checks.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
            if (disposing)
            {
                if (m_regular != null) m_regular.Dispose();
                if (m_bold != null) m_bold.Dispose();
            }
        }

        /// <summary>
        /// Panel2 holds the description box and is the fixed panel, so when the control resizes the
        /// tree pane gains or loses the height; the splitter starts at 237 of the 311 pixels.
        /// </summary>
        private void InitializeComponent()
        {
            this.m_descGroupBox = new System.Windows.Forms.GroupBox();
            this.m_descRichTextBox = new System.Windows.Forms.RichTextBox();
            this.m_splitContainer = new System.Windows.Forms.SplitContainer();
            this.m_descGroupBox.SuspendLayout();
            this.m_splitContainer.Panel2.SuspendLayout();
            this.m_splitContainer.SuspendLayout();
            this.SuspendLayout();
            //
            // m_descGroupBox
            //
            this.m_descGroupBox.Controls.Add(this.m_descRichTextBox);
            this.m_descGroupBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.m_descGroupBox.Location = new System.Drawing.Point(0, 0);
            this.m_descGroupBox.Name = "m_descGroupBox";
            this.m_descGroupBox.Size = new System.Drawing.Size(412, 70);
            this.m_descGroupBox.TabIndex = 1;
            this.m_descGroupBox.TabStop = false;
            this.m_descGroupBox.Text = "Parameter Information";
            //
            // m_descRichTextBox
            //
            this.m_descRichTextBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.m_descRichTextBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.m_descRichTextBox.Location = new System.Drawing.Point(3, 18);
            this.m_descRichTextBox.Name = "m_descRichTextBox";
            this.m_descRichTextBox.ReadOnly = true;
            this.m_descRichTextBox.Size = new System.Drawing.Size(406, 49);
            this.m_descRichTextBox.TabIndex = 0;
            this.m_descRichTextBox.TabStop = false;
            this.m_descRichTextBox.Text = "";
            //
            // m_splitContainer
            //
            this.m_splitContainer.BackColor = System.Drawing.Color.Transparent;
            this.m_splitContainer.Dock = System.Windows.Forms.DockStyle.Fill;
            this.m_splitContainer.FixedPanel = System.Windows.Forms.FixedPanel.Panel2;
            this.m_splitContainer.Location = new System.Drawing.Point(0, 0);
            this.m_splitContainer.Name = "m_splitContainer";
            this.m_splitContainer.Orientation = System.Windows.Forms.Orientation.Horizontal;
            //
            // m_splitContainer.Panel2
            //
            this.m_splitContainer.Panel2.Controls.Add(this.m_descGroupBox);
            this.m_splitContainer.Size = new System.Drawing.Size(412, 311);
            this.m_splitContainer.SplitterDistance = 237;
            this.m_splitContainer.TabIndex = 2;
            this.m_splitContainer.TabStop = false;
            //
            // CyParamTLVWithDesc
            //
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.m_splitContainer);
            this.Name = "CyParamTLVWithDesc";
            this.Size = new System.Drawing.Size(412, 311);
            this.m_descGroupBox.ResumeLayout(false);
            this.m_splitContainer.Panel2.ResumeLayout(false);
            this.m_splitContainer.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        /// <summary>
        /// This constructor never creates m_tv. The tree-based members need one of the other
        /// constructors.
        /// </summary>
        public CyParamTVWithDesc()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Passes null for both filters to the four-argument constructor.
        /// </summary>
        public CyParamTVWithDesc(ICyInstEdit_v1 accessObj, IEnumerable<string> paramTabNames)
            : this(accessObj, paramTabNames, null, null)
        {
        }
        
        /// <summary>
        /// Passes null for the pick-list filter.
        /// </summary>
        public CyParamTVWithDesc(ICyInstEdit_v1 accessObj, IEnumerable<string> paramTabNames, CyParamTV.CyShouldBeDisplayedDelegate paramsDisplayedFilter)
            : this(accessObj, paramTabNames, paramsDisplayedFilter, null)
        {
        }

        /// <summary>
        /// Passes null for the display filter.
        /// </summary>
        public CyParamTVWithDesc(ICyInstEdit_v1 accessObj, IEnumerable<string> paramTabNames, CyParamTV.CyShouldBeOptionDelegate pickListFilter)
            : this(accessObj, paramTabNames, null, pickListFilter)
        {
        }

        public CyParamTVWithDesc(ICyInstEdit_v1 accessObj, IEnumerable<string> paramTabNames, CyParamTV.CyShouldBeDisplayedDelegate paramsDisplayedFilter, CyParamTV.CyShouldBeOptionDelegate pickListFilter)
        {
            InitializeComponent();

            // The tree is built after InitializeComponent because it is added to
            // m_splitContainer.Panel1, which only exists once the designer code has run.
            this.m_tv = new CyParamTV(accessObj, paramTabNames);
            m_tv.ParamsDisplayedFilter = paramsDisplayedFilter;
            m_tv.PickListFilter = pickListFilter;
            m_tv.SetupColumns();
            m_tv.Dock = DockStyle.Fill;
            // This subscription is the only link between the tree's selection and the description
            // box.
            m_tv.SelectedParamsInfoChanged += new EventHandler(m_dgv_SelectedParamsInfoChanged);
            this.m_splitContainer.Panel1.Controls.Add(m_tv);

            // Keeps the arrow cursor over the read-only box instead of the text I-beam.
            this.m_descRichTextBox.Cursor = Cursors.Default;
            // The fonts derive from the box's default font, so they must be created after
            // InitializeComponent.
            this.m_regular = new Font(this.m_descRichTextBox.SelectionFont, FontStyle.Regular);
            this.m_bold = new Font(this.m_descRichTextBox.SelectionFont, FontStyle.Bold);
        }

        /// <summary>
        /// Rebuilds the box from empty on every selection change, in this order: a red error line
        /// if any, then "name: description", "Value: ...", and a "Type: ..." line that is always
        /// added. With no selected name, only the error and the type appear.
        /// </summary>
        private void m_dgv_SelectedParamsInfoChanged(object sender, EventArgs e)
        {
            m_descRichTextBox.Clear();
            string tmp = m_tv.SelectedParamsErrorMsg;
            if (string.IsNullOrEmpty(tmp) == false)
            {
                AddToDesc(ValleRixResource.ParamDesc_ErrorMessage, tmp, Color.Red);
            }

            tmp = m_tv.SelectedParamsDescription;
            if (string.IsNullOrEmpty(tmp))
            {
                // A missing description is shown as the placeholder text rather than left blank.
                tmp = ValleRixResource.ParamDesc_NoDesc;
            }
            string paramName = m_tv.SelectedParamName;
            if (string.IsNullOrEmpty(paramName) == false)
            {
                // The parameter name is the bold title, so the line reads as "name: description".
                AddToDesc(paramName, tmp + Environment.NewLine, SystemColors.WindowText);

                // A null evaluated value is shown as an empty string on the Value line.
                tmp = m_tv.SelectedParamsEvaluatedValue(true);
                AddToDesc(ValleRixResource.ParamDesc_Value, (tmp ?? string.Empty) + Environment.NewLine, SystemColors.WindowText);
            }

            tmp = m_tv.SelectedParamTypeName;
            // The type line comes last and adds no trailing newline. A null type shows as an empty
            // value.
            AddToDesc(ValleRixResource.ParamDesc_Type, (tmp ?? string.Empty), SystemColors.WindowText);
        }

        private void AddToDesc(string title, string text, Color color)
        {
            // Titles always use the window text colour in bold. Only the body text takes the given
            // colour.
            _addToDesc(title + ": ", SystemColors.WindowText, m_bold);
            // For example, AddToDesc("Value", "5" plus a newline, WindowText) appends "Value: " in
            // bold and then "5" in regular, each in its own run.
            _addToDesc(text, color, m_regular);
        }

        private void _addToDesc(string text, Color color, Font font)
        {
            // Colour and font are set on the selection before appending, so the appended text
            // takes them.
            m_descRichTextBox.SelectionColor = color;
            m_descRichTextBox.SelectionFont = font;
            // AppendText adds at the end of the box, so successive calls build the lines in call
            // order.
            m_descRichTextBox.AppendText(text);
        }

        public CyCustErr ValidateDisplayedParams()
        {
            // Returns whatever error result the tree gives back when it updates its displayed
            // errors.
            return m_tv.UpdateErrorsDisplayed();
        }

        #region ICyParamEditingControl implementation

        public CyParamTV TV { get { return m_tv; } }

        public void RefreshParamValue(CyCompDevParam param)
        {
            m_tv.RefreshParamValue(param);
        }

        public void RefreshParamValues(IEnumerable<CyCompDevParam> parameters)
        {
            m_tv.RefreshParamValues(parameters);
        }

        /// <summary>
        /// Returns the whole panel, so the tree and the description box are hosted together.
        /// </summary>
        public Control DisplayControl
        {
            get
            {
                return this;
            }
        }
        #endregion

        #region ICyControl Members

        public IEnumerable<CyCustErr> GetErrors()
        {
            // Reads through the TV property, which returns the same m_tv field.
            return TV.GetErrors();
        }

        #endregion
    }
}
