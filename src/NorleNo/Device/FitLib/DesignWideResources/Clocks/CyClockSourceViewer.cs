/*
 * A modal dialog that lets the user pick a source clock and enter its frequency and its plus and
 * minus accuracy. The clock list comes from a pluggable ICyClockSourceControl: a signal list built
 * from the project's elaborated design, or a pin list built from the pin resource model. The
 * constructor wires the text boxes, puts the control's DisplayControl in the middle of the form
 * and registers with the background elaborator. After that, each new elaboration result for the
 * same project is passed to the control through Run. When the selection changes, each field shows
 * the value the caller's delegate gives for that clock, or else the last value the user typed.
 * Closing with OK is refused while the frequency box is empty.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using NorleNo.Common.Base;
using NorleNo.Common.Base.Controls;
using NorleNo.Common.Db.GarreTec;
using NorleNo.Common.Db.DeviceDb;
using NorleNo.Common.Db.DeviceDb.Catalog;
using NorleNo.Common.ProjMgmt.Model;
using NorleNo.Device.FitLib.DesignWideResources.Pins;


namespace NorleNo.Device.FitLib.DesignWideResources.Clocks
{
    public class CyClockSourceViewer : CyDialog, ICyBGElabClient
    {
        #region Creation

        /// <summary>
        /// Gets the owning project's virtual name and hands it to the path-based overload.
        /// </summary>
        public static CyClockSourceViewer CreateSignalViewer(ICyResourceModelMgr mgr)
        {
            var prj = mgr.GetOwningProject<CyPrjMgmtProjectPrivoNoExe>();
            return CreateSignalViewer(prj.VirtualName);
        }

        /// <summary>
        /// If there is no elaborator plugin, or it has no results with a design for this path yet,
        /// CySignalClockSource is built with a null root.
        /// </summary>
        public static CyClockSourceViewer CreateSignalViewer(string prjPath)
        {
            CySchematic elaboratedRoot = null;
            CyBGElaborator bgEa = CyBGElaborator.GetAppPlugin();
            if (bgEa != null)
            {
                CyElabInfo elabInfo = bgEa.GetElabResultsForProject(prjPath);
                if (elabInfo != null && elabInfo.Design != null)
                {
                    elaboratedRoot = elabInfo.Design.ElabRoot;
                }
            }
            var sigClkSrc = new CySignalClockSource(elaboratedRoot);
            var result = new CyClockSourceViewer(prjPath, sigClkSrc, "GDE/Signal_Viewer.htm");
            return result;
        }

        /// <summary>
        /// Builds the clock list from the pin resource model, not from elaboration results. The
        /// project path is still passed, so later elaboration runs for that project also reach this
        /// control through Run.
        /// </summary>
        public static CyClockSourceViewer CreatePinViewer(ICyResourceModelMgr mgr)
        {
            var prj = mgr.GetOwningProject<CyPrjMgmtProjectPrivoNoExe>();
            var pinModel = mgr.GetResourceModel<CyPinModel>(CyResourceType.Pin);

            var pinClkSrc = new CyPinClockSource(pinModel);
            var result = new CyClockSourceViewer(prj.VirtualName, pinClkSrc, "GDE/Select_Source_Clock_from_Pin.htm");
            return result;
        }

        #endregion

        /// <summary>
        /// Compared with the project virtual name of each elaboration result in Run, so results for
        /// other projects are ignored.
        /// </summary>
        private readonly string m_prjPath;
        private ICyClockSourceControl m_control;
        /// <summary>
        /// NaN means the user has not yet typed a value that parses; UpdateAccuracyDisplayedFor
        /// checks IsNaN to skip it.
        /// </summary>
        private double m_userTypedPlusAccuracy = double.NaN;
        private double m_userTypedMinusAccuracy = double.NaN;
        private CyPercentTextBoxHelper m_plusAccuracy;
        private CyPercentTextBoxHelper m_minusAccuracy;
        /// <summary>
        /// Raw text of the last edit the user made while the frequency box had focus. It is null
        /// until then and is kept across selection changes.
        /// </summary>
        private string m_userTypedFreq;

        /// <summary>
        /// Builds only the designer layout and the help link; the other constructor adds the
        /// control and all the wiring.
        /// </summary>
        protected CyClockSourceViewer(string helpTopic)
        {
            InitializeComponent();

            this.AddHelp(helpTopic);
        }

        /// <summary>
        /// The percent helpers are created before UpdateElabResultsFromPrj and SourceClockChanged,
        /// because SourceClockChanged writes through them. That includes a call made by the control
        /// during UpdateDisplay.
        /// </summary>
        protected CyClockSourceViewer(string prjPath, ICyClockSourceControl control, string helpTopic)
            : this(helpTopic)
        {
            m_prjPath = prjPath;
            m_control = control;
            m_control.SelectedSourceClockChanged = SourceClockChanged;

            m_plusAccuracy = new CyPercentTextBoxHelper(m_plusAccuracyTextBox, null, false);
            m_minusAccuracy = new CyPercentTextBoxHelper(m_minusAccuracyTextBox, null, false);

            UpdateElabResultsFromPrj();

            // These handlers record only edits made while the box has focus, so the values filled
            // in programmatically here are not taken as user input.
            m_plusAccuracyTextBox.TextChanged += m_plusAccuracyTextBox_TextChanged;
            m_minusAccuracyTextBox.TextChanged += m_minusAccuracyTextBox_TextChanged;

            m_frequencyTextBox.TextChanged += m_frequencyTextBox_TextChanged;
            m_frequencyTextBox.Validating += m_frequencyTextBox_Validating;
            m_frequencyTextBox.Validated += m_frequencyTextBox_Validated;

            m_tooltip.SetToolTip(m_collapseAllButton, "Collapse all (Ctrl + Left Arrow)");
            m_tooltip.SetToolTip(m_expandAllButton, "Expand all (Ctrl + Right Arrow)");
            m_collapseAllButton.Click += m_collapseAllToolStripButton_Click;
            m_expandAllButton.Click += m_expandAllToolStripButton_Click;
            // Both buttons are hidden when the control cannot expand or collapse its contents.
            m_collapseAllButton.Visible = m_control.SupportsExpandingCollapsing;
            m_expandAllButton.Visible = m_control.SupportsExpandingCollapsing;

            // The control's UI fills the middle table row, which takes all the extra height.
            m_controlPanel.Controls.Add(m_control.DisplayControl);

            // Caller delegates are not set yet at this point, so the first fill shows 0%
            // accuracies and an empty frequency. The inputs and OK are enabled only if the control
            // already has a selection.
            SourceClockChanged();

            // Register with BG Elaborator
            CyBGElaborator bgEa = CyBGElaborator.GetAppPlugin();
            // Without registration, Run would be reached only once, through
            // UpdateElabResultsFromPrj in this constructor.
            if (bgEa != null)
            {
                bgEa.AddClient(this);
            }
        }

        /// <summary>
        /// Reverses the constructor's wiring. It also drops the caller's delegates and the
        /// control's callback, then disposes the helpers and the control. It is called only from
        /// Dispose(true).
        /// </summary>
        private void PerformDispose()
        {
            // Unregister from BG Elaborator
            CyBGElaborator bgEa = CyBGElaborator.GetAppPlugin();
            if (bgEa != null)
            {
                bgEa.RemoveClient(this);
            }

            m_plusAccuracyTextBox.TextChanged -= m_plusAccuracyTextBox_TextChanged;
            m_minusAccuracyTextBox.TextChanged -= m_minusAccuracyTextBox_TextChanged;

            m_frequencyTextBox.TextChanged -= m_frequencyTextBox_TextChanged;
            m_frequencyTextBox.Validating -= m_frequencyTextBox_Validating;
            m_frequencyTextBox.Validated -= m_frequencyTextBox_Validated;

            m_collapseAllButton.Click -= m_collapseAllToolStripButton_Click;
            m_expandAllButton.Click -= m_expandAllToolStripButton_Click;
            
            m_plusAccuracy.Dispose();
            m_minusAccuracy.Dispose();

            TryGetPlusAccuracy = null;
            TryGetMinusAccuracy = null;
            TryGetFreqDelegate = null;
            m_control.SelectedSourceClockChanged = null;
            m_control.Dispose();
        }

        #region Expand/Collapse buttons

        private void m_expandAllToolStripButton_Click(object sender, EventArgs e)
        {
            m_control.ExpandAll();
        }

        private void m_collapseAllToolStripButton_Click(object sender, EventArgs e)
        {
            m_control.CollapseAll();
        }

        #endregion

        #region Source Clock Selection

        /// <summary>
        /// The setter only forwards to the control; whether that raises SelectedSourceClockChanged
        /// depends on the control.
        /// </summary>
        public string SourceClockID
        {
            get { return m_control.SelectedSourceClockID; }
            set { m_control.SelectedSourceClockID = value; }
        }
        public string SourceClockName
        {
            get { return m_control.SelectedSourceClockName; }
        }
        public string SourceClockNetlistName
        {
            get { return m_control.SelectedSourceClockNetListName; }
        }

        public bool GetSourceClkInfoFromName(string srcClkName, out string srcClkId, out string srcClkNetlistName)
        {
            return m_control.GetSourceClkInfoFromName(srcClkName, out srcClkId, out srcClkNetlistName);
        }


        /// <summary>
        /// Picks each field's value in this order: the caller's delegate for the selected clock,
        /// then the user's remembered entry, then 0% or an empty frequency. For example, if the
        /// delegate returns false for the selected clock and the user earlier typed 5 into the plus
        /// box, the plus box shows 5%. An empty-string ID still reaches the delegates, because only
        /// null is excluded.
        /// </summary>
        private void SourceClockChanged()
        {
            string clkID = m_control.SelectedSourceClockID;
            UpdateAccuracyDisplayedFor(clkID, m_plusAccuracy, TryGetPlusAccuracy, m_userTypedPlusAccuracy);
            UpdateAccuracyDisplayedFor(clkID, m_minusAccuracy, TryGetMinusAccuracy, m_userTypedMinusAccuracy);

            CyFrequency freq;
            if (TryGetFreqDelegate != null && (clkID != null) && TryGetFreqDelegate(clkID, out freq))
            {
                m_frequencyTextBox.Text = freq.ToString();
            }
            else if (!string.IsNullOrEmpty(m_userTypedFreq))
            {
                m_frequencyTextBox.Text = m_userTypedFreq;
            }
            else
            {
                m_frequencyTextBox.Text = String.Empty;
            }
            // The inputs are disabled for both a null and an empty ID.
            m_frequencyTextBox.Enabled = !string.IsNullOrEmpty(clkID);
            m_plusAccuracyTextBox.Enabled = !string.IsNullOrEmpty(clkID);
            m_minusAccuracyTextBox.Enabled = !string.IsNullOrEmpty(clkID);

            UpdateOkButtonStatus();
        }

        /// <summary>
        /// Only the selection is checked here; an empty frequency is caught later in OnClosing.
        /// </summary>
        private void UpdateOkButtonStatus()
        {
            string srcClkId = m_control.SelectedSourceClockID;
            cyOkButton1.Enabled = !string.IsNullOrEmpty(srcClkId);
        }

        /// <summary>
        /// Runs the base first, then blocks an OK close whose frequency text is empty. It shows the
        /// message, moves focus back to the frequency box and cancels, so the dialog stays open.
        /// </summary>
        protected override void OnClosing(CancelEventArgs e)
        {
            base.OnClosing(e);
            if (DialogResult == DialogResult.OK)
            {
                if (CyFrequency.UndefinedFreq == SourceClockFreq)
                {
                    fit.ClockFreqencyRange(CyApp.GetCurrentApp().MessageManager);
                    m_frequencyTextBox.Focus();
                    e.Cancel = true;
                    return;
                }
            }
        }
        #endregion

        #region Accuracy
        /// <summary>
        /// Programmatic writes from UpdateAccuracyDisplayedFor happen without focus and do not
        /// overwrite the remembered value. Text that fails ConvertToPercent keeps the previous
        /// remembered value.
        /// </summary>
        private void m_plusAccuracyTextBox_TextChanged(object sender, EventArgs e)
        {
            if (!m_plusAccuracyTextBox.Focused)
            {
                // could be getting called programmatically
            }
            else
            {
                double pct;
                var err = CyPercentTextBoxHelper.ConvertToPercent(m_plusAccuracyTextBox.Text, out pct);
                if (err.IsOk)
                {
                    m_userTypedPlusAccuracy = pct;
                }
            }
        }

        private void m_minusAccuracyTextBox_TextChanged(object sender, EventArgs e)
        {
            if (!m_minusAccuracyTextBox.Focused)
            {
                // could be getting called programmatically
            }
            else
            {
                double pct;
                var err = CyPercentTextBoxHelper.ConvertToPercent(m_minusAccuracyTextBox.Text, out pct);
                if (err.IsOk)
                {
                    m_userTypedMinusAccuracy = pct;
                }
            }
        }

        /// <summary>
        /// userEnteredValue is a copy taken at call time, so both boxes are decided from the
        /// remembered values as they stood before this update.
        /// </summary>
        private void UpdateAccuracyDisplayedFor(string clkID, CyPercentTextBoxHelper helper, CyTryGetAccuracyDelegate accGetter, double userEnteredValue)
        {
            double pct;
            if (accGetter != null && clkID != null && accGetter(clkID, out pct))
            {
                // Device or user specified value is used here if present
                helper.Percent = pct;
                return;
            }
            if (!double.IsNaN(userEnteredValue))
            {
                helper.Percent = userEnteredValue;
                return;
            }
            helper.Percent = 0;
        }

        /// <summary>
        /// A delegate returns true and sets the accuracy when a known value exists for the clock
        /// ID. Returning false lets the user's entry or 0 be shown.
        /// </summary>
        public CyTryGetAccuracyDelegate TryGetPlusAccuracy { get; set; }
        public CyTryGetAccuracyDelegate TryGetMinusAccuracy { get; set; }
        public delegate bool CyTryGetAccuracyDelegate(string clkId, out double accuracy);
        
        /// <summary>
        /// Reads whatever the helper currently holds, whether a delegate supplied it or the user
        /// typed it.
        /// </summary>
        public double PlusAccuracyPercent
        {
            get { return m_plusAccuracy.Percent; }
            set { m_plusAccuracy.Percent = value; }
        }

        public double MinusAccuracyPercent
        {
            get { return m_minusAccuracy.Percent; }
            set { m_minusAccuracy.Percent = value; }
        }
        #endregion

        #region Frequency

        /// <summary>
        /// Empty text maps to UndefinedFreq, which OnClosing checks. The parse error is ignored
        /// here; bad text is rejected earlier by the Validating handler.
        /// </summary>
        public CyFrequency SourceClockFreq
        {
            get
            {
                if (string.IsNullOrEmpty(m_frequencyTextBox.Text))
                {
                    return CyFrequency.UndefinedFreq;
                }

                CyFrequency freq;
                CyFrequency.TryParse(m_frequencyTextBox.Text, out freq);

                return freq;
            }
        }

        /// <summary>
        /// Optional bounds. Null means no limit, and they are used only by the clamp in the
        /// Validated handler.
        /// </summary>
        public CyFrequency MinFreq
        {
            get;
            set;
        }
        public CyFrequency MaxFreq
        {
            get; 
            set;
        }

        /// <summary>
        /// Returns true with a frequency when one is known for the clock ID; it is consulted on
        /// every selection change.
        /// </summary>
        public CyTryGetFreqDelegate TryGetFreqDelegate { get; set; }
        public delegate bool CyTryGetFreqDelegate(string clkId, out CyFrequency freq);

        /// <summary>
        /// Like the accuracy boxes, only focused edits are remembered, so text set by
        /// SourceClockChanged is not kept as user input.
        /// </summary>
        private void m_frequencyTextBox_TextChanged(object sender, EventArgs e)
        {
            if(m_frequencyTextBox.Focused)
            {
                m_userTypedFreq = m_frequencyTextBox.Text;
            }
        }

        /// <summary>
        /// Empty text is allowed here. Text that does not parse cancels validation, which keeps
        /// focus in the box, and reports the parser's message.
        /// </summary>
        private void m_frequencyTextBox_Validating(object sender, CancelEventArgs e)
        {
            string strFreq = m_frequencyTextBox.Text;
            if (!string.IsNullOrEmpty(strFreq))
            {
                CyFrequency freq;
                CyErr err = CyFrequency.TryParse(strFreq, out freq);
                if (err.IsNotOk)
                {
                    e.Cancel = true;
                    fit.InvalidFrequency(CyApp.CurrentMsgMgr, err.Message);
                    return;
                }
            }
        }

        /// <summary>
        /// Clamping runs only once the user has typed something, and each bound is converted into
        /// the unit of the entered value. For example, "500 kHz" with a minimum of 1 MHz compares
        /// 500 against 1000 and rewrites the text as 1000 in kHz. Both checks use the value read
        /// before either rewrite.
        /// </summary>
        private void m_frequencyTextBox_Validated(object sender, EventArgs e)
        {
            if (!string.IsNullOrEmpty(m_userTypedFreq))
            {
                CyFrequency freq = this.SourceClockFreq;
                if (this.MinFreq != null)
                {
                    double minFreqInFreqUnit = this.MinFreq.GetFrequencyIn(freq.Unit);
                    if (freq.FreqValue < minFreqInFreqUnit)
                    {
                        var tempFreq = new CyFrequency(minFreqInFreqUnit, freq.Unit);
                        this.m_frequencyTextBox.Text = tempFreq.ToString();
                    }
                }
                if (this.MaxFreq != null)
                {
                    double maxFreqInFreqUnit = this.MaxFreq.GetFrequencyIn(freq.Unit);
                    if (maxFreqInFreqUnit < freq.FreqValue)
                    {
                        var tempFreq = new CyFrequency(maxFreqInFreqUnit, freq.Unit);
                        this.m_frequencyTextBox.Text = tempFreq.ToString();
                    }
                }
            }
        }
        #endregion

        #region ICyBGElabClient

        /// <summary>
        /// Explicit interface member, called by the elaborator and by UpdateElabResultsFromPrj. A
        /// result without a design leaves the current display unchanged.
        /// </summary>
        void ICyBGElabClient.Run(CyElabInfo eInfo)
        {
            // Ensure the info is for same project
            if (eInfo.Project.VirtualName == m_prjPath && eInfo.Design != null)
            {
                m_control.UpdateDisplay(eInfo.Design.ElabRoot);
            }
        }

        /// <summary>
        /// Asks the elaborator to drop this client when the workspace closes.
        /// </summary>
        public bool UnhookOnWkspClose { get { return true; } }

        #endregion

        #region Opening
        /// <summary>
        /// Run is an explicit interface member, so it is reached through an ICyBGElabClient
        /// reference.
        /// </summary>
        private void UpdateElabResultsFromPrj()
        {
            CyBGElaborator bgEa = CyBGElaborator.GetAppPlugin();
            if (bgEa != null)
            {
                CyElabInfo elabInfo = bgEa.GetElabResultsForProject(m_prjPath);
                if (elabInfo != null)
                {
                    ICyBGElabClient curClient = this;
                    curClient.Run(elabInfo);
                }
            }
        }
        #endregion

        #region IDisposable

        /// <summary>
        /// PerformDispose runs only for managed disposal, before the designer components and the
        /// base form are released.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                PerformDispose();
            }
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion

        #region Windows Form Designer generated code

        private IContainer components;
        private CyCancelButton cyCancelButton1;
        private CyOkButton cyOkButton1;
        private Panel m_controlPanel;
        private FlowLayoutPanel m_topPanel;
        private Label m_lblFreq;
        private TextBox m_frequencyTextBox;
        private Label m_lblAccuracy;
        private Label m_lblPlusAccuracy;
        private TextBox m_plusAccuracyTextBox;
        private Label m_lblMinusAccuracy;
        private TextBox m_minusAccuracyTextBox;
        private Button m_collapseAllButton;
        private Button m_expandAllButton;
        private ToolTip m_tooltip;
        private TableLayoutPanel m_table;
        private FlowLayoutPanel m_buttonPanel;

        /// <summary>
        /// The Cancel button and its panel have CausesValidation false, so Cancel can close the
        /// dialog while the frequency text does not parse. OK keeps validation, so bad text blocks
        /// it. The table has three rows: the top panel and the button panel size to their content,
        /// and the control row takes the rest.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();
            this.cyCancelButton1 = new CyCancelButton();
            this.cyOkButton1 = new CyOkButton();
            this.m_controlPanel = new Panel();
            this.m_topPanel = new FlowLayoutPanel();
            this.m_lblFreq = new Label();
            this.m_frequencyTextBox = new TextBox();
            this.m_lblAccuracy = new Label();
            this.m_lblPlusAccuracy = new Label();
            this.m_plusAccuracyTextBox = new TextBox();
            this.m_lblMinusAccuracy = new Label();
            this.m_minusAccuracyTextBox = new TextBox();
            this.m_collapseAllButton = new Button();
            this.m_expandAllButton = new Button();
            this.m_tooltip = new ToolTip(this.components);
            this.m_table = new TableLayoutPanel();
            this.m_buttonPanel = new FlowLayoutPanel();
            this.m_topPanel.SuspendLayout();
            this.m_table.SuspendLayout();
            this.m_buttonPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // cyCancelButton1
            // 
            this.cyCancelButton1.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.cyCancelButton1.AutoSize = true;
            this.cyCancelButton1.CausesValidation = false;
            this.cyCancelButton1.DialogResult = DialogResult.Cancel;
            this.cyCancelButton1.FlatStyle = FlatStyle.System;
            this.cyCancelButton1.Location = new Point(109, 3);
            this.cyCancelButton1.Name = "cyCancelButton1";
            this.cyCancelButton1.Size = new Size(100, 28);
            this.cyCancelButton1.TabIndex = 1;
            this.cyCancelButton1.Text = "Cancel";
            this.cyCancelButton1.UseVisualStyleBackColor = true;
            // 
            // cyOkButton1
            // 
            this.cyOkButton1.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.cyOkButton1.AutoSize = true;
            this.cyOkButton1.DialogResult = DialogResult.OK;
            this.cyOkButton1.FlatStyle = FlatStyle.System;
            this.cyOkButton1.Location = new Point(3, 3);
            this.cyOkButton1.Name = "cyOkButton1";
            this.cyOkButton1.Size = new Size(100, 28);
            this.cyOkButton1.TabIndex = 0;
            this.cyOkButton1.Text = "OK";
            this.cyOkButton1.UseVisualStyleBackColor = true;
            // 
            // m_controlPanel
            // 
            this.m_controlPanel.Dock = DockStyle.Fill;
            this.m_controlPanel.Location = new Point(0, 29);
            this.m_controlPanel.Margin = new Padding(0);
            this.m_controlPanel.Name = "m_controlPanel";
            this.m_controlPanel.Size = new Size(598, 348);
            this.m_controlPanel.TabIndex = 0;
            // 
            // m_topPanel
            // 
            this.m_topPanel.AutoSize = true;
            this.m_topPanel.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.m_topPanel.Controls.Add(this.m_lblFreq);
            this.m_topPanel.Controls.Add(this.m_frequencyTextBox);
            this.m_topPanel.Controls.Add(this.m_lblAccuracy);
            this.m_topPanel.Controls.Add(this.m_lblPlusAccuracy);
            this.m_topPanel.Controls.Add(this.m_plusAccuracyTextBox);
            this.m_topPanel.Controls.Add(this.m_lblMinusAccuracy);
            this.m_topPanel.Controls.Add(this.m_minusAccuracyTextBox);
            this.m_topPanel.Controls.Add(this.m_collapseAllButton);
            this.m_topPanel.Controls.Add(this.m_expandAllButton);
            this.m_topPanel.Location = new Point(0, 0);
            this.m_topPanel.Margin = new Padding(0);
            this.m_topPanel.Name = "m_topPanel";
            this.m_topPanel.Size = new Size(478, 29);
            this.m_topPanel.TabIndex = 2;
            this.m_topPanel.WrapContents = false;
            // 
            // m_lblFreq
            // 
            this.m_lblFreq.AutoSize = true;
            this.m_lblFreq.Dock = DockStyle.Left;
            this.m_lblFreq.Location = new Point(3, 0);
            this.m_lblFreq.Name = "m_lblFreq";
            this.m_lblFreq.Size = new Size(79, 29);
            this.m_lblFreq.TabIndex = 0;
            this.m_lblFreq.Text = "Frequency:";
            this.m_lblFreq.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // m_frequencyTextBox
            // 
            this.m_frequencyTextBox.Location = new Point(88, 3);
            this.m_frequencyTextBox.Name = "m_frequencyTextBox";
            this.m_frequencyTextBox.Size = new Size(100, 22);
            this.m_frequencyTextBox.TabIndex = 1;
            // 
            // m_lblAccuracy
            // 
            this.m_lblAccuracy.AutoSize = true;
            this.m_lblAccuracy.Dock = DockStyle.Left;
            this.m_lblAccuracy.Location = new Point(194, 0);
            this.m_lblAccuracy.Name = "m_lblAccuracy";
            this.m_lblAccuracy.Size = new Size(70, 29);
            this.m_lblAccuracy.TabIndex = 2;
            this.m_lblAccuracy.Text = "Accuracy:";
            this.m_lblAccuracy.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // m_lblPlusAccuracy
            // 
            this.m_lblPlusAccuracy.AutoSize = true;
            this.m_lblPlusAccuracy.Dock = DockStyle.Left;
            this.m_lblPlusAccuracy.Location = new Point(270, 0);
            this.m_lblPlusAccuracy.Name = "m_lblPlusAccuracy";
            this.m_lblPlusAccuracy.Size = new Size(16, 29);
            this.m_lblPlusAccuracy.TabIndex = 3;
            this.m_lblPlusAccuracy.Text = "+";
            this.m_lblPlusAccuracy.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // m_plusAccuracyTextBox
            // 
            this.m_plusAccuracyTextBox.Location = new Point(292, 3);
            this.m_plusAccuracyTextBox.Name = "m_plusAccuracyTextBox";
            this.m_plusAccuracyTextBox.Size = new Size(50, 22);
            this.m_plusAccuracyTextBox.TabIndex = 4;
            // 
            // m_lblMinusAccuracy
            // 
            this.m_lblMinusAccuracy.AutoSize = true;
            this.m_lblMinusAccuracy.Dock = DockStyle.Left;
            this.m_lblMinusAccuracy.Location = new Point(348, 0);
            this.m_lblMinusAccuracy.Name = "m_lblMinusAccuracy";
            this.m_lblMinusAccuracy.Size = new Size(13, 29);
            this.m_lblMinusAccuracy.TabIndex = 5;
            this.m_lblMinusAccuracy.Text = "-";
            this.m_lblMinusAccuracy.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // m_minusAccuracyTextBox
            // 
            this.m_minusAccuracyTextBox.Location = new Point(367, 3);
            this.m_minusAccuracyTextBox.Name = "m_minusAccuracyTextBox";
            this.m_minusAccuracyTextBox.Size = new Size(50, 22);
            this.m_minusAccuracyTextBox.TabIndex = 6;
            // 
            // m_collapseAllButton
            // 
            this.m_collapseAllButton.FlatStyle = FlatStyle.Flat;
            this.m_collapseAllButton.Image = ralrilor.CollapseAllImage;
            this.m_collapseAllButton.Location = new Point(423, 3);
            this.m_collapseAllButton.Name = "m_collapseAllButton";
            this.m_collapseAllButton.Size = new Size(23, 23);
            this.m_collapseAllButton.TabIndex = 7;
            this.m_collapseAllButton.UseVisualStyleBackColor = true;
            // 
            // m_expandAllButton
            // 
            this.m_expandAllButton.FlatStyle = FlatStyle.Flat;
            this.m_expandAllButton.Image = ralrilor.ExpandAllImage;
            this.m_expandAllButton.Location = new Point(452, 3);
            this.m_expandAllButton.Name = "m_expandAllButton";
            this.m_expandAllButton.Size = new Size(23, 23);
            this.m_expandAllButton.TabIndex = 8;
            this.m_expandAllButton.UseVisualStyleBackColor = true;
            // 
            // m_table
            // 
            this.m_table.ColumnCount = 1;
            this.m_table.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            this.m_table.Controls.Add(this.m_topPanel, 0, 0);
            this.m_table.Controls.Add(this.m_controlPanel, 0, 1);
            this.m_table.Controls.Add(this.m_buttonPanel, 0, 2);
            this.m_table.Dock = DockStyle.Fill;
            this.m_table.Location = new Point(12, 12);
            this.m_table.Name = "m_table";
            this.m_table.RowCount = 3;
            this.m_table.RowStyles.Add(new RowStyle());
            this.m_table.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            this.m_table.RowStyles.Add(new RowStyle());
            this.m_table.Size = new Size(598, 411);
            this.m_table.TabIndex = 0;
            // 
            // m_buttonPanel
            // 
            this.m_buttonPanel.AutoSize = true;
            this.m_buttonPanel.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.m_buttonPanel.CausesValidation = false;
            this.m_buttonPanel.Controls.Add(this.cyOkButton1);
            this.m_buttonPanel.Controls.Add(this.cyCancelButton1);
            this.m_buttonPanel.Dock = DockStyle.Right;
            this.m_buttonPanel.Location = new Point(386, 377);
            this.m_buttonPanel.Margin = new Padding(0);
            this.m_buttonPanel.Name = "m_buttonPanel";
            this.m_buttonPanel.Size = new Size(212, 34);
            this.m_buttonPanel.TabIndex = 1;
            this.m_buttonPanel.WrapContents = false;
            // 
            // CyClockSourceViewer
            // 
            this.AcceptButton = this.cyOkButton1;
            this.AutoScaleDimensions = new SizeF(8F, 16F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = this.cyCancelButton1;
            this.ClientSize = new Size(622, 435);
            this.Controls.Add(this.m_table);
            this.MinimumSize = new Size(516, 201);
            this.Name = "CyClockSourceViewer";
            this.Padding = new Padding(12);
            this.Text = "Select source clock";
            this.m_topPanel.ResumeLayout(false);
            this.m_topPanel.PerformLayout();
            this.m_table.ResumeLayout(false);
            this.m_table.PerformLayout();
            this.m_buttonPanel.ResumeLayout(false);
            this.m_buttonPanel.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion
    }
}
