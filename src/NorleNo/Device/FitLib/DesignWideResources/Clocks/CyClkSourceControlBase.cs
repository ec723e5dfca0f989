/*
 * Draws a clock-source box as a WinForms user control: a title row holding an enable checkbox, a
 * title label and an error icon, above a gradient body with a drop shadow. Initialize binds an
 * ICyClockModel, and from then on each ModelChanged copies model state into the editor with
 * UpdatingFromModel set. User edits raise EditorDataChanged and, unless that flag is set, call
 * PutEditorDataInModel. Toggling the clock by the checkbox, a title click or ClockEnabled
 * recolours the box and shows or removes a text overlay that takes tab focus away from the
 * children. Subclasses supply SignalName, SignalId, Disablable and EnabledColor.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using NorleNo.Common.Base;
using NorleNo.Common.Db.DeviceDb.Catalog;
using NorleNo.Common.Base.Controls;

namespace NorleNo.Device.FitLib.DesignWideResources.Clocks
{
    public class CyClkSourceControlBase : UserControl, ICyClkMuxInputControl
    {
        private const int m_shadowOffset = 5;
        bool m_useGradient = true;
        bool m_updatingFromModel;
        /// <summary>
        /// Holds the TabStop value of each child, indexed by its position in Controls at the moment
        /// ShowDisabledText ran. It is null until the overlay has been shown once.
        /// </summary>
        bool[] m_controlTabStop;
        /// <summary>
        /// Guards add and remove on both event handler fields, so subscriptions from different
        /// threads do not lose each other's delegates.
        /// </summary>
        private readonly object m_lock = new object();
        private EventHandler m_editorDataChanged;
        private EventHandler m_clockEnabledChanged;
        /// <summary>
        /// Set only inside the ClockEnabled setter, so the checkbox's own CheckedChanged handler
        /// stays silent and the events fire once, not twice.
        /// </summary>
        bool m_updatingEnabledState;

        public event System.EventHandler EditorDataChanged
        {
            add
            {
                lock (m_lock)
                {
                    m_editorDataChanged += value;
                }
            }
            remove
            {
                lock (m_lock)
                {
                    m_editorDataChanged -= value;
                }
            }
        }

        protected virtual void OnEditorDataChanged(EventArgs e)
        {
            // Subscribers are notified first. The model write-back is skipped while the change
            // comes from the model, which stops a model-to-editor-to-model loop.
            CyBasic.RaiseEvent(m_editorDataChanged, this, e);
            if (m_model != null && !UpdatingFromModel)
            {
                PutEditorDataInModel();
            }
        }

        public event System.EventHandler ClockEnabledChanged
        {
            add
            {
                lock (m_lock)
                {
                    m_clockEnabledChanged += value;
                }
            }
            remove
            {
                lock (m_lock)
                {
                    m_clockEnabledChanged -= value;
                }
            }
        }

        protected virtual void OnClockEnabledChanged(EventArgs e)
        {
            CyBasic.RaiseEvent(m_clockEnabledChanged, this, e);
            if (!ClockEnabled)
            {
                ShowDisabledText();
            }
            else
            {
                RemoveDisabledText();
            }
        }

        public void RaiseEditorDataChangedEvent()
        {
            OnEditorDataChanged(EventArgs.Empty);
        }

        public CyClkSourceControlBase()
        {
            InitializeComponent();
            // These three subscriptions are undone in PerformDispose.
            m_enabledCheckBox.CheckedChanged += m_enabledCheckBox_CheckedChanged;
            m_titleLabel.MouseClick += m_titleLabel_MouseClick;
            m_titleTableLayoutPanel.MouseClick += m_titleTableLayoutPanel_MouseClick;
        }

        private void PerformDispose()
        {
            m_errControl.Dispose();
            m_enabledCheckBox.CheckedChanged -= m_enabledCheckBox_CheckedChanged;
            m_titleLabel.MouseClick -= m_titleLabel_MouseClick;
            m_titleTableLayoutPanel.MouseClick -= m_titleTableLayoutPanel_MouseClick;

            // Detaching here stops the model's ModelChanged delegate from keeping this disposed
            // control reachable and calling into it.
            if (m_model != null)
            {
                m_model.ModelChanged -= m_model_ModelChanged;
            }
        }

        void m_enabledCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            // A user click on the checkbox takes this path. A programmatic change through
            // ClockEnabled sets the flag and does the same three steps itself.
            if (!m_updatingEnabledState)
            {
                UpdateColor();
                OnClockEnabledChanged(EventArgs.Empty);
                OnEditorDataChanged(EventArgs.Empty);
            }
        }

        private void ToggleClockEnabled()
        {
            // For a box that cannot be disabled, a title click does nothing beyond focusing the
            // checkbox.
            if (Disablable)
            {
                ClockEnabled = !ClockEnabled;
            }
        }

        private void m_titleTableLayoutPanel_MouseClick(object sender, MouseEventArgs e)
        {
            m_enabledCheckBox.Focus();
            ToggleClockEnabled();
        }

        private void m_titleLabel_MouseClick(object sender, MouseEventArgs e)
        {
            m_enabledCheckBox.Focus();
            ToggleClockEnabled();
        }

        void UpdateColor()
        {
            if (ClockEnabled)
            {
                m_titlePanel.BackColor = BackColor = EnabledColor;
            }
            else
            {
                m_titlePanel.BackColor = BackColor = DisabledColor;
            }
        }

        private bool m_spanTitle;
        public bool DrawBackgroundGradient
        {
            get
            {
                return m_useGradient;
            }
            set
            {
                m_useGradient = value;
            }
        }

        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        [System.ComponentModel.Browsable(false)]
        public override Color BackColor
        {
            get
            {
                return base.BackColor;
            }
            set
            {
                base.BackColor = value;
            }
        }

        /// <summary>
        /// Background erasing is skipped, and OnPaint draws the gradient and the shadow instead.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs e)
        {
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            if (DrawBackgroundGradient)
            {
                // The gradient area leaves out the 5-pixel shadow strip on the right and at the
                // bottom. For a 144x124 control it is (0,0,139,119), shaded from BackColor at the
                // top left to white at the bottom right.
                Rectangle bounds = new Rectangle(0, 0, Width - m_shadowOffset, Height - m_shadowOffset);

                using (LinearGradientBrush brush = new LinearGradientBrush(bounds.Location,
                                                                           new Point(bounds.Right, bounds.Bottom),
                                                                           BackColor,
                                                                           Color.White))
                {
                    e.Graphics.FillRectangle(brush, Rectangle.Intersect(bounds, e.ClipRectangle));
                }
            }

            {
                // Bottom shadow strip, shifted 5 pixels right. At 144x124 it is (5,119,144,5).
                Rectangle bounds = new Rectangle(m_shadowOffset, Height - m_shadowOffset, Width, m_shadowOffset);
                e.Graphics.FillRectangle(Brushes.DarkGray, Rectangle.Intersect(bounds, e.ClipRectangle));
            }
            {
                // Right shadow strip, shifted 5 pixels down. At 144x124 it is (139,5,5,124).
                Rectangle bounds = new Rectangle(Width - m_shadowOffset, m_shadowOffset, m_shadowOffset, Height);
                e.Graphics.FillRectangle(Brushes.DarkGray, Rectangle.Intersect(bounds, e.ClipRectangle));

                // The two 5x5 corners at (139,0) and (0,119) are painted in the parent's colour,
                // so the shadow looks offset instead of forming a full border.
                if (Parent != null)
                {
                    using (SolidBrush brush = new SolidBrush(Parent.BackColor))
                    {
                        e.Graphics.FillRectangle(brush, Rectangle.Intersect(new Rectangle(Width - m_shadowOffset, 0, m_shadowOffset, m_shadowOffset), e.ClipRectangle));
                        e.Graphics.FillRectangle(brush, Rectangle.Intersect(new Rectangle(0, Height - m_shadowOffset, m_shadowOffset, m_shadowOffset), e.ClipRectangle));
                    }

                }

                base.OnPaint(e);
            }
        }

        protected virtual string DisabledText
        {
            get
            {
                return ralrilor.SysClkEditorDisabedText;
            }
        }

        private Control m_disabledTextControl;
        private void RemoveDisabledText()
        {
            if (m_disabledTextControl != null)
            {
                // The overlay is removed before the restore loop, so Controls.Count and the child
                // indexes line up again with m_controlTabStop, which was filled before the overlay
                // was added.
                Controls.Remove(m_disabledTextControl);
                m_disabledTextControl.Dispose();
                m_disabledTextControl = null;

                // Every child is restored, matching the loop in ShowDisabledText.
                for (int i = 0; i < Controls.Count; i++)
                {
                    Controls[i].TabStop = m_controlTabStop[i];
                }
            }
        }

        private void ShowDisabledText()
        {
            // Repeated calls while the overlay is already shown do nothing, so the saved TabStop
            // values are not overwritten with false.
            if (m_disabledTextControl == null)
            {
                m_disabledTextControl = new CyCenteredTextControl();
                m_disabledTextControl.Text = DisabledText;
                m_disabledTextControl.Dock = DockStyle.None;
                m_disabledTextControl.Font = Font;
                m_disabledTextControl.TabStop = false;
                m_disabledTextControl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;

                // The overlay covers the body below the title row, minus the shadow. With
                // m_titlePanel.Bottom at 27 on a 144x124 control, it is (0,27,139,92).
                m_disabledTextControl.Bounds = new Rectangle(0, m_titlePanel.Bottom, Width - m_shadowOffset, Height - m_shadowOffset - m_titlePanel.Bottom);
                m_controlTabStop = new bool[Controls.Count];
                for (int i = 0; i < Controls.Count; i++)
                {
                    m_controlTabStop[i] = Controls[i].TabStop;
                    // Clearing TabStop keeps keyboard focus off the inputs hidden behind the
                    // overlay.
                    Controls[i].TabStop = false;
                }
                Controls.Add(m_disabledTextControl);
                m_disabledTextControl.BringToFront();
            }
        }

        public bool SpanTitle
        {
            get
            {
                return m_spanTitle;
            }
            set
            {
                m_spanTitle = value;
                if (value)
                {
                    // Column 2 holds the error icon. Setting it to 0 absolute hides that column
                    // and leaves column 0 as the only percent column; false restores the 50
                    // percent split used at design time.
                    m_titleTableLayoutPanel.ColumnStyles[2].Width = 0;
                    m_titleTableLayoutPanel.ColumnStyles[2].SizeType = SizeType.Absolute;
                }
                else
                {
                    m_titleTableLayoutPanel.ColumnStyles[2].Width = 50;
                    m_titleTableLayoutPanel.ColumnStyles[2].SizeType = SizeType.Percent;
                }
            }
        }

        #region Controls
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Panel m_titlePanel;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel2;
        private System.Windows.Forms.TableLayoutPanel m_titleTableLayoutPanel;
        private System.Windows.Forms.Label m_titleLabel;
        private System.Windows.Forms.CheckBox m_enabledCheckBox;
        protected NorleNo.Common.Base.Controls.CyErrControl m_errControl;
        #endregion

        protected bool UpdatingFromModel
        {
            get
            {
                return m_updatingFromModel;
            }
            set
            {
                m_updatingFromModel = value;
            }
        }

        public bool ClockEnabled
        {
            get
            {
                return m_enabledCheckBox.Checked;
            }
            set
            {
                // Only a real change has any effect, so setting the current value raises no
                // events.
                if (value != m_enabledCheckBox.Checked)
                {
                    m_updatingEnabledState = true;
                    m_enabledCheckBox.Checked = value;
                    UpdateColor();
                    OnClockEnabledChanged(EventArgs.Empty);
                    OnEditorDataChanged(EventArgs.Empty);
                    m_updatingEnabledState = false;
                }
            }
        }

        public Color DisabledColor
        {
            get
            {
                return Color.Gray;
            }
        }

        public Color CurrentColor
        {
            get
            {
                Color retVal = DisabledColor;
                if (ClockEnabled)
                {
                    retVal = EnabledColor;
                }

                return retVal;
            }
        }

        public string PrettyString
        {
            get
            {
                return ToString();
            }
        }

        protected void SetErrorText(string msg, bool isError)
        {
            SetErrorText(m_errControl, msg, isError);
        }

        /// <summary>
        /// isError selects the tooltip title and icon: error when true, warning when false.
        /// </summary>
        public static void SetErrorText(NorleNo.Common.Base.Controls.CyErrControl errControl, string msg, bool isError)
        {
            if (isError)
            {
                errControl.ToolTipTitle = "Error";
                errControl.ImageIcon = CyCmBaseResources.ErrorImage;
            }
            else
            {
                errControl.ToolTipTitle = "Warning";
                errControl.ImageIcon = CyCmBaseResources.WarningImage;
            }
            errControl.ErrorText = msg;
        }

        private void SetErrorText()
        {
            SetErrorText(m_model, SignalId, m_errControl);
        }

        public static void SetErrorText(ICyClockModel model, string clkId, NorleNo.Common.Base.Controls.CyErrControl errControl)
        {
            // Messages take priority in the order error, warning, info. If the model has none of
            // them, the icon gets empty text with the warning style.
            string msg = model.GetErrorMsg(clkId);
            if (!String.IsNullOrEmpty(msg))
            {
                SetErrorText(errControl, msg, true);
            }
            else if (!String.IsNullOrEmpty(msg = model.GetWarningMsg(clkId)))
            {
                SetErrorText(errControl, msg, false);
            }
            else if (!String.IsNullOrEmpty(msg = model.GetInfoMsg(clkId)))
            {
                SetToolTip(errControl, msg);
            }
            else
            {
                SetErrorText(errControl, string.Empty, false);
            }
        }

        protected void SetToolTip(string msg)
        {
            SetToolTip(m_errControl, msg);
        }

        public static void SetToolTip(NorleNo.Common.Base.Controls.CyErrControl errControl, string msg)
        {
            errControl.ToolTipTitle = "Information";
            errControl.ImageIcon = CyCmBaseResources.QuestionInvertedImage;
            errControl.ErrorText = msg;
        }

        public override string ToString()
        {
            CyFrequency freq = null;
            if (m_model != null && m_model.IsKnownClockID(SignalId))
            {
                freq = m_model.GetClockActualFreq(SignalId);
            }
            else
            {
                freq = CyFrequency.UndefinedFreq;
            }

            // A missing model, an unknown ID, or a null or undefined frequency all give "? MHz",
            // for example "CLK (? MHz)".
            return String.Format("{0} ({1})", SignalName, (freq != null && !freq.Undefined) ? freq.ToString() : "? MHz");
        }

        public virtual string SignalName
        {
            get
            {
                return string.Empty;
            }
        }

        public virtual string SignalId
        {
            get
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// With the default false, the checkbox is hidden and disabled, title clicks do not toggle,
        /// and PutModelDataInEditor keeps the clock enabled.
        /// </summary>
        public virtual bool Disablable
        {
            get
            {
                return false;
            }
        }

        public virtual Color EnabledColor
        {
            get
            {
                return Color.Yellow;
            }
        }

        protected virtual string Title
        {
            get
            {
                return SignalName;
            }
        }

        private ICyClockModel m_model;

        protected virtual void PutModelDataInEditor()
        {
            // The model is asked only when the box can be disabled; otherwise the clock is forced
            // on.
            ClockEnabled = !Disablable || m_model.GetClockEnabled(SignalId);
            SetErrorText();
            m_titleLabel.Text = Title;
        }

        protected virtual void PutEditorDataInModel()
        {
            SetErrorText();
        }

        protected void Initialize(ICyClockModel modelClone)
        {
            m_model = modelClone;

            m_titleLabel.Text = Title;

            // The checkbox is both disabled and hidden for boxes that cannot be disabled, so only
            // ClockEnabled can change them.
            m_enabledCheckBox.Enabled = Disablable;
            m_enabledCheckBox.Visible = Disablable;

            UpdateColor();

            if (m_model != null)
            {
                m_model.ModelChanged += m_model_ModelChanged;
                // Calling the handler directly loads the current model state at once. Because it
                // runs under UpdatingFromModel, EditorDataChanged still reaches subscribers, but
                // nothing is written back to the model.
                m_model_ModelChanged(null, null);
            }
        }

        void m_model_ModelChanged(object sender, EventArgs e)
        {
            // The flag must stay set for the whole of PutModelDataInEditor, since setting
            // ClockEnabled there raises OnEditorDataChanged.
            UpdatingFromModel = true;
            PutModelDataInEditor();
            UpdatingFromModel = false;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            // NOTE: Either call the base first or last
            if (disposing)
            {
                // PerformDispose runs only when disposing is true, because it touches other
                // managed objects: the error control, the child controls and the model.
                PerformDispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

		/// <summary>
		/// The layout is an outer table docked at the top, whose 5-pixel second column leaves room
		/// for the shadow. Its first cell holds the title panel, and the title row inside is
		/// checkbox, label and error icon. The error icon starts hidden, and the checkbox starts
		/// checked.
		/// </summary>
		private void InitializeComponent() {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CyClkSourceControlBase));
            this.m_titlePanel = new System.Windows.Forms.Panel();
            this.m_titleTableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this.m_errControl = new NorleNo.Common.Base.Controls.CyErrControl();
            this.m_titleLabel = new System.Windows.Forms.Label();
            this.m_enabledCheckBox = new System.Windows.Forms.CheckBox();
            this.tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
            this.m_titlePanel.SuspendLayout();
            this.m_titleTableLayoutPanel.SuspendLayout();
            this.tableLayoutPanel2.SuspendLayout();
            this.SuspendLayout();
            // 
            // m_titlePanel
            // 
            this.m_titlePanel.BackColor = System.Drawing.Color.DarkGray;
            this.m_titlePanel.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.m_titlePanel.Controls.Add(this.m_titleTableLayoutPanel);
            this.m_titlePanel.Dock = System.Windows.Forms.DockStyle.Top;
            this.m_titlePanel.Location = new System.Drawing.Point(3, 3);
            this.m_titlePanel.Name = "m_titlePanel";
            this.m_titlePanel.Size = new System.Drawing.Size(133, 24);
            this.m_titlePanel.TabIndex = 0;
            // 
            // m_titleTableLayoutPanel
            // 
            this.m_titleTableLayoutPanel.ColumnCount = 3;
            this.m_titleTableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 49.99999F));
            this.m_titleTableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.m_titleTableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50.00001F));
            this.m_titleTableLayoutPanel.Controls.Add(this.m_errControl, 2, 0);
            this.m_titleTableLayoutPanel.Controls.Add(this.m_titleLabel, 1, 0);
            this.m_titleTableLayoutPanel.Controls.Add(this.m_enabledCheckBox, 0, 0);
            this.m_titleTableLayoutPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.m_titleTableLayoutPanel.Location = new System.Drawing.Point(0, 0);
            this.m_titleTableLayoutPanel.Name = "m_titleTableLayoutPanel";
            this.m_titleTableLayoutPanel.RowCount = 1;
            this.m_titleTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.m_titleTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.m_titleTableLayoutPanel.Size = new System.Drawing.Size(129, 20);
            this.m_titleTableLayoutPanel.TabIndex = 0;
            // 
            // m_errControl
            // 
            this.m_errControl.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this.m_errControl.BackColor = System.Drawing.Color.Transparent;
            this.m_errControl.ErrorText = "";
            this.m_errControl.Location = new System.Drawing.Point(110, 3);
            this.m_errControl.MaximumSize = new System.Drawing.Size(16, 16);
            this.m_errControl.MinimumSize = new System.Drawing.Size(16, 16);
            this.m_errControl.Name = "m_errControl";
            this.m_errControl.Size = new System.Drawing.Size(16, 16);
            this.m_errControl.TabIndex = 2;
            this.m_errControl.Visible = false;
            // 
            // m_titleLabel
            // 
            this.m_titleLabel.AutoSize = true;
            this.m_titleLabel.ForeColor = System.Drawing.Color.Black;
            this.m_titleLabel.Location = new System.Drawing.Point(46, 0);
            this.m_titleLabel.Name = "m_titleLabel";
            this.m_titleLabel.Size = new System.Drawing.Size(35, 17);
            this.m_titleLabel.TabIndex = 0;
            this.m_titleLabel.Text = "Title";
            // 
            // m_enabledCheckBox
            // 
            this.m_enabledCheckBox.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.m_enabledCheckBox.AutoSize = true;
            this.m_enabledCheckBox.BackColor = System.Drawing.Color.Transparent;
            this.m_enabledCheckBox.Checked = true;
            this.m_enabledCheckBox.CheckState = System.Windows.Forms.CheckState.Checked;
            this.m_enabledCheckBox.Location = new System.Drawing.Point(3, 3);
            this.m_enabledCheckBox.Name = "m_enabledCheckBox";
            this.m_enabledCheckBox.Size = new System.Drawing.Size(18, 14);
            this.m_enabledCheckBox.TabIndex = 1;
            this.m_enabledCheckBox.UseVisualStyleBackColor = false;
            // 
            // tableLayoutPanel2
            // 
            this.tableLayoutPanel2.BackColor = System.Drawing.Color.Transparent;
            this.tableLayoutPanel2.ColumnCount = 2;
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 5F));
            this.tableLayoutPanel2.Controls.Add(this.m_titlePanel, 0, 0);
            this.tableLayoutPanel2.Dock = System.Windows.Forms.DockStyle.Top;
            this.tableLayoutPanel2.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel2.Name = "tableLayoutPanel2";
            this.tableLayoutPanel2.RowCount = 1;
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tableLayoutPanel2.Size = new System.Drawing.Size(144, 31);
            this.tableLayoutPanel2.TabIndex = 1;
            // 
            // CyClkSourceControl
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.Controls.Add(this.tableLayoutPanel2);
            this.Name = "CyClkSourceControl";
            this.Size = new System.Drawing.Size(144, 124);
            this.m_titlePanel.ResumeLayout(false);
            this.m_titleTableLayoutPanel.ResumeLayout(false);
            this.m_titleTableLayoutPanel.PerformLayout();
            this.tableLayoutPanel2.ResumeLayout(false);
            this.ResumeLayout(false);

		}
		#endregion
    }
}
