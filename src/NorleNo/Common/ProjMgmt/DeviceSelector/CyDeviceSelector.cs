/*
 * A modal device-picking dialog: the caller loads devices with LoadCatalog or LoadDevices, shows
 * it, and reads SelectedDevice after OK. It can also run an automatic device selector, which gets
 * this dialog as its client, reads candidate devices from it, and reports a fit result per device
 * back into the device list. Messages from that run flow through one status message manager into a
 * Notices pane and a Log pane. When a close is not refused here, any running selection is
 * cancelled and the bounds plus the device control's state are saved into State, which
 * RestoreState can reapply later.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Design;
using NorleNo.Common.Base.Controls;
using NorleNo.Common.Db.DeviceDb.Catalog;
using NorleNo.Common.ProjMgmt.Model;
using NorleNo.Common.Base;
using NorleNo.Framework;

namespace NorleNo.Common.ProjMgmt.DeviceSelector
{
    /// <summary>
    /// A dialog to select a device.
    /// To use this dialog, follow the following sequence:
    /// 
    /// CyDeviceSelector ds = new CyDeviceSelector();
    ///    ...Maybe do something to set the fit stuff here
    /// ds.LoadCatalog();
    /// if (ds.ShowDialog() == DialogResult.OK)
    ///     CyDcDevice d = ds.SelectedDevice;
    ///     
    /// In this sequence you could also, instead of calling LoadCatalog, call LoadDevices
    /// to load from the set of devices created by some filter.
    /// </summary>
    public class CyDeviceSelector : CyBigDialog, ICyAutoDevSelClient
    {
        /// <summary>
        /// Delegate types used only to re-post the ICyAutoDevSelClient callbacks through
        /// BeginInvoke onto the application's UI thread.
        /// </summary>
        private delegate void CyUpdateAutoDeviceSelectionResults(ICyDcDevice device, CyAutoDevSelectorResult result);

        private delegate void CyFinishedAutoDeviceSelection();

        /// <summary>
        /// Key of the serialized dialog rectangle in the state dictionary; the device control's
        /// SaveState writes into the same dictionary.
        /// </summary>
        private const string State_DialogBounds = "Dialog Bounds";

        public CyDeviceSelector() : base("understanding_norleno/framework/device_selector.htm")
        {
            InitializeComponent();
            DoubleBuffered = true;
            this.ClientSize = ClientSize;
            // Designer-sized bounds, kept as the fallback whenever a restore has no saved
            // rectangle or an empty one.
            m_defaultBounds = Bounds;

            m_tabStrip.SingleTabVisible = false;
            m_tabStrip.PageValidationEnabled = true;
            
            CyDcPlugin appPlugin = CyDcPlugin.GetAppPlugin();
            if (appPlugin != null)
            {
                m_catalog = appPlugin.DeviceCatalog;
            }
            // Always start up with a device selected, so that we don't have to
            // put checks in the device user control for the null case.
            ICyDcDevice defaultDevice = m_catalog.DefaultDevice;
            m_devSelControl.SelectedDevice = defaultDevice;
            m_devSelControl.SelectedDeviceChanged += m_devSelControl_SelectedDeviceChanged;
            // Called once directly so the OK button's enabled state matches the default device
            // before any change event fires.
            m_devSelControl_SelectedDeviceChanged(null, null);
            // A double-click goes through the accept button, so it takes the same closing path and
            // checks as pressing it.
            m_devSelControl.DeviceDoubleClicked += m_devSelControl_DeviceDoubleClicked;
            

            m_autoSelectButton.Text = CyPrjMgmtResource.StartAutoSelectText;
            m_autoSelectButton.Enabled = true;
            m_autoSelectButton.Click += m_autoSelectButton_Click;

            // Both displays are registered on this one manager, so any message posted to it (the
            // selector gets it through MessageManager) appears in the notice control and in the
            // log pane.
            m_msgMgr = new CyStsMsgMgr(CyStsMsgLevel.Normal,CyStsMsgType.AllMsg);

            m_noticeControl = new CyNoticeControl(false);
            m_noticeControl.Dock = DockStyle.Fill;
            m_noticeTabStripPage.Controls.Add(m_noticeControl);
            m_noticeAdapter = new CyStsMsgDispNoticeAdapter(m_noticeControl);
            m_msgMgr.AddUnattenedDisplay(m_noticeAdapter);

            m_logControl = new CyOutputWindowPane("Device Selector");

            m_logTabStripPage.Controls.Add(m_logControl.Pane);

            m_logAdapter = new CyStsMsgDispOutputLog(m_logControl);
            m_msgMgr.AddUnattenedDisplay(m_logAdapter);

            // Off by default; the setter removes the Notices and Log pages that the designer
            // added, so only the Devices tab shows until a caller sets this to true.
            EnableAutoDevSel = false;
        }

        void m_devSelControl_DeviceDoubleClicked(object sender, EventArgs e)
        {
            AcceptButton.PerformClick();
        }

        #region Public Properties

        /// <summary>
        /// Used by TrySaveProjectAndWorkspace to find the project that must be saved before an
        /// automatic selection starts.
        /// </summary>
        public string ProjectFileName
        {
            get { return m_prjToSelect; }
            set { m_prjToSelect = value; }
        }

        /// <summary>
        /// The auto-select button's visibility is the only backing store for this flag.
        /// </summary>
        public bool EnableAutoDevSel
        {
            get
            {
                return m_autoSelectButton.Visible;
            }

            set
            {
                m_devSelControl.AutoDeviceSelectionSupported = value;
                m_autoSelectButton.Visible = value;
                if (value)
                {
                    // A null TabStrip means the log page is not in the strip, so setting true
                    // twice does not add the pages twice; the Notices page is always added before
                    // the Log page.
                    if(m_logTabStripPage.TabStrip == null)
                    {
                        this.m_tabStrip.Pages.Add(m_noticeTabStripPage);
                        this.m_tabStrip.Pages.Add(m_logTabStripPage);
                    }
                }
                else
                {
                    this.m_tabStrip.Pages.Remove(m_logTabStripPage);
                    this.m_tabStrip.Pages.Remove(m_noticeTabStripPage);
                }
            }
        }


        private void m_devSelControl_SelectedDeviceChanged(object sender, EventArgs e)
        {
            // OnFormClosing also refuses an OK close with no device, in case this button is
            // pressed by other means.
            cyOkButton1.Enabled = (m_devSelControl.SelectedDevice != null);
        }

        public ICyDcDevice SelectedDevice
        {
            get
            {
                return m_devSelControl.SelectedDevice;
            }
            set
            {
                m_devSelControl.SelectedDevice = value;
            }
        }

        public void LoadCatalog()
        {
            m_devSelControl.LoadDevices(m_catalog.GetDevices());
        }

        public delegate bool CyDevicePreFilterDelegate(ICyDcDevice device);

        /// <summary>
        /// Each catalog device is passed to filterDelegate and kept when it returns true, in
        /// catalog order; if none pass, the control is loaded with an empty list.
        /// </summary>
        public void LoadDevices(CyDevicePreFilterDelegate filterDelegate)
        {
            List<ICyDcDevice> devices = new List<ICyDcDevice>();
            foreach (ICyDcDevice device in m_catalog.GetDevices())
            {
                if (filterDelegate(device))
                {
                    devices.Add(device);
                }
            }
            m_devSelControl.LoadDevices(devices);
        }

        /// <summary>
        /// Snapshot taken at the last close that this class did not refuse; null until then.
        /// </summary>
        public CyDeviceSelectorState State
        {
            get
            {
                return m_state;
            }
        }

        #endregion

        #region form closing and not cancelled event

        /// <summary>
        /// Guards the event field both for add/remove and for the snapshot read when raising.
        /// </summary>
        private object m_lock = new Object();
        private event FormClosingEventHandler m_formClosingAndNotCanceled;
        public event FormClosingEventHandler FormClosingAndNotCanceled
        {
            add
            {
                lock (m_lock)
                {
                    m_formClosingAndNotCanceled += value;
                }
            }
            remove
            {
                lock (m_lock)
                {
                    m_formClosingAndNotCanceled -= value;
                }
            }
        }
        /// <summary>
        /// The handler list is copied under the lock and invoked outside it, so subscribers
        /// changing during the raise don't affect it and handlers never run while holding the lock.
        /// </summary>
        protected virtual void OnFormClosingAndNotCanceled(FormClosingEventArgs e)
        {
            FormClosingEventHandler eh;
            lock (m_lock)
            {
                eh = m_formClosingAndNotCanceled;
            }
            if (eh != null)
                eh(this, e);
        }

        /// <summary>
        /// An OK close with no device is refused, and then no state is saved and no event is
        /// raised; base.OnFormClosing runs in both cases.
        /// </summary>
        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            if (DialogResult == DialogResult.OK && SelectedDevice == null)
            {
                e.Cancel = true;
            }
            else
            {
                if (m_autoDevSel != null)
                {
                    // Unsubscribing before Cancel keeps m_state_AutoSelectStopped from running for
                    // this closing selector; the button is reset here instead.
                    m_autoDevSel.AutoSelectStateStopped -= m_state_AutoSelectStopped;
                    m_autoDevSel.Cancel();
                    m_autoDevSel = null;
                    m_autoSelectButton.Text = CyPrjMgmtResource.StartAutoSelectText;
                    m_autoSelectButton.Enabled = true;
                }

                // Save the state of the device selection tool, so that we don't
                // lose device filters just because we closed the tool.
                m_state = SaveState();

                // Only this method's own check has passed at this point: regular FormClosing
                // handlers run later in base.OnFormClosing and can still cancel the close.
                OnFormClosingAndNotCanceled(e);
            }
            base.OnFormClosing(e);
        }
        #endregion

        #region state

        public CyDeviceSelectorState SaveState()
        {
            // The bounds entry goes in first and the device control then adds its own entries to
            // the same dictionary.
            Dictionary<string, string> state = new Dictionary<string, string>();
            state[State_DialogBounds] = SaveDialogBounds();

            m_devSelControl.SaveState(state);

            return new CyDeviceSelectorState(state);
        }

        /// <summary>
        /// Returns the RectangleConverter string form of the bounds; while hidden it stores
        /// Rectangle.Empty, which RestoreDialogSize treats as "use the default bounds".
        /// </summary>
        private string SaveDialogBounds()
        {
            RectangleConverter conv = new RectangleConverter();
            Rectangle r = Bounds;
            // Make sure we don't cache the x,y coordinates if we're not visible.
            if (!Visible)
            {
                r = Rectangle.Empty;
            }
            return conv.ConvertToString(r);
        }

        /// <summary>
        /// Fit results and the log are cleared on every restore, even for a null state; a null
        /// state resets bounds to the preferred form of the defaults and passes null to the
        /// control.
        /// </summary>
        public void RestoreState(CyDeviceSelectorState state)
        {
            // Manually clear all fit results before restoring.
            m_devSelControl.SetAllFitResults(CyAutoDevSelectorResult.NONE);
            m_logControl.Clear();
            
            if (state == null)
            {
                Bounds = CyBasic.GetPreferredBounds(m_defaultBounds);
                m_devSelControl.RestoreState(null);
                return;
            }

            // Without a bounds entry the current bounds stay as they are.
            if (state.State.ContainsKey(State_DialogBounds))
            {
                RestoreDialogSize(state.State[State_DialogBounds]);
            }
            m_devSelControl.RestoreState(state.State);
        }

        /// <summary>
        /// A string that fails to parse is swallowed and leaves the bounds unchanged. Before the
        /// form is visible, a non-empty rectangle is only cached and OnLoad applies it.
        /// </summary>
        private void RestoreDialogSize(string state)
        {
            RectangleConverter conv = new RectangleConverter();
            try
            {
                Rectangle r = (Rectangle)conv.ConvertFromString(state);
                if (r == Rectangle.Empty)
                {
                    Bounds = CyBasic.GetPreferredBounds(m_defaultBounds);
                }
                else
                {
                    if (Visible)
                        Bounds = CyBasic.GetPreferredBounds(r);
                    else
                    {
                        m_cachedBounds = r;
                        m_boundsCached = true;
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Applies a cached rectangle once, after the base load, then clears the flag so later
        /// loads don't reapply it.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            if (m_boundsCached)
            {
                Bounds = CyBasic.GetPreferredBounds(m_cachedBounds);
                m_boundsCached = false;
            }
        }
        #endregion

        #region auto select button handling
        /// <summary>
        /// May be raised off the UI thread; it re-posts itself with BeginInvoke and then re-enables
        /// the button that the cancel branch of the click handler disabled.
        /// </summary>
        void m_state_AutoSelectStopped(object sender, EventArgs e)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new EventHandler(m_state_AutoSelectStopped), new object[] { sender, e });
                return;
            }

            m_autoSelectButton.Enabled = true;
            m_autoSelectButton.Text = CyPrjMgmtResource.StartAutoSelectText;
            if (m_autoDevSel != null)
            {
                m_autoDevSel.AutoSelectStateStopped -= m_state_AutoSelectStopped;
                m_autoDevSel = null;
            }
        }

        /// <summary>
        /// The button toggles: with a run in progress it disables itself, subscribes to the stopped
        /// event and cancels; otherwise it clears old fits, saves, and starts a new run.
        /// </summary>
        private void m_autoSelectButton_Click(object sender, EventArgs e)
        {
            if (m_autoDevSel != null)
            {
                m_autoSelectButton.Enabled = false;
                m_autoDevSel.AutoSelectStateStopped += m_state_AutoSelectStopped;
                m_autoDevSel.Cancel();
            }
            else
            {
                SuspendBoundsUpdates();

                // Clear the fits that might already have happened
                m_devSelControl.SetAllFitResults(CyAutoDevSelectorResult.NONE);

                ResumeBoundsUpdates();

                // If saving fails, no selector starts and the button keeps its start text, though
                // the earlier fit results are already cleared.
                if (!TrySaveProjectAndWorkspace())
                {
                    return;
                }

                // The selector comes from the app plugin's catalog fetched again here, not from
                // m_catalog.
                m_autoDevSel = CyDcPlugin.GetAppPlugin().DeviceCatalog.CreateAutoDeviceSelector();
                // The dialog is passed as the client, so the selector can reach CandidateDevices,
                // MessageManager and CurrentBuildConfig and call back with results.
                m_autoDevSel.Start(this);
                m_autoSelectButton.Text = CyPrjMgmtResource.CancelAutoSelectText;
            }
        }


        /// <summary>
        /// Only the devices currently visible in the device control are offered, grouped by
        /// container.
        /// </summary>
        Dictionary<ICyDcContainer, List<ICyDcDevice>> ICyAutoDevSelClient.CandidateDevices
        {
            get { return m_devSelControl.GetVisibleDevicesByMarketingCategory(); }
        }
        CyStsMsgMgr ICyAutoDevSelClient.MessageManager
        {
            get { return m_msgMgr; }
        }
        string ICyAutoDevSelClient.CurrentBuildConfig
        {
            get { return CyPrjMgr.GetAppPlugin().CurrentWrkspc.CurrentConfig; }
        }

        /// <summary>
        /// Off the UI thread, BeginInvoke followed by EndInvoke blocks the calling thread until the
        /// application's thread has stored the result.
        /// </summary>
        void ICyAutoDevSelClient.UpdateAutoDeviceSelectionResults(ICyDcDevice dev, CyAutoDevSelectorResult result)
        {
            CyApp currApp = CyApp.GetCurrentApp();
            if (currApp.InvokeRequired)
            {
                IAsyncResult res = currApp.BeginInvoke(new CyUpdateAutoDeviceSelectionResults(((ICyAutoDevSelClient) this).UpdateAutoDeviceSelectionResults), new object[]  { dev, result });
                currApp.EndInvoke(res);
                return;
            }

            m_devSelControl.SetFitResults(dev, result);
        }

        /// <summary>
        /// Marshalled the same blocking way; it clears the running selector and restores the start
        /// text, but does not change the button's enabled state.
        /// </summary>
        void ICyAutoDevSelClient.FinishedAutoSelection()
        {
            CyApp currApp = CyApp.GetCurrentApp();
            if (currApp.InvokeRequired)
            {
                IAsyncResult res = currApp.BeginInvoke(new CyFinishedAutoDeviceSelection(((ICyAutoDevSelClient) this).FinishedAutoSelection), new object[0]);
                currApp.EndInvoke(res);
                return;
            }
            m_autoDevSel = null;
            m_autoSelectButton.Text = CyPrjMgmtResource.StartAutoSelectText;
        }
      

        /// <summary>
        /// Build-related files are saved first, then the project must resolve; a project or
        /// workspace that still reports modified after Save makes this return false, and a null
        /// workspace is skipped.
        /// </summary>
        private bool TrySaveProjectAndWorkspace()
        {
            CyPrjMgmtPrjFactory fact = CyPrjMgmtPrjFactory.GetAppPlugin();

            CyRsltOrErr<CyPrjMgmtProject> projRslt = fact.GetProjectInstance(ProjectFileName, false);
            if (!CyPrjMgr.GetAppPlugin().SaveBuildRelatedFiles())
            {
                return false;
            }

            if (projRslt.IsNotOk)
            {
                return false;
            }
            if (projRslt.Value.IsModified)
            {
                projRslt.Value.Save();
            }

            if (projRslt.Value.IsModified)
            {
                return false;
            }
            
            CyPrjMgmtWrkspc wkspc = projRslt.Value.Workspace;
            if (wkspc != null)
            {
                if (wkspc.IsModified)
                {
                    wkspc.Save();
                }
                if (wkspc.IsModified)
                {
                    return false;
                }
            }

            return true;
        }
        #endregion

        /// <summary>
        /// Pass-through to the device control; the click handler brackets the clearing of fit
        /// results with this and ResumeBoundsUpdates.
        /// </summary>
        internal void SuspendBoundsUpdates()
        {
            m_devSelControl.SuspendBoundsUpdates();
        }

        internal void ResumeBoundsUpdates()
        {
            m_devSelControl.ResumeBoundsUpdates();
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The log pane is built in the constructor rather than by the designer, so it is
                // disposed here explicitly along with the tab strip.
                m_logControl.Dispose();
                m_tabStrip.Dispose();
            }

            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            ActiproSoftware.UIStudio.TabStrip.VisualStudio2005DocumentWindowTabStripRenderer renderer1 =
                new ActiproSoftware.UIStudio.TabStrip.VisualStudio2005DocumentWindowTabStripRenderer();
            ActiproSoftware.Drawing.MultiColorLinearGradient multiColorLinearGradient8 =
                new ActiproSoftware.Drawing.MultiColorLinearGradient();
            ActiproSoftware.Drawing.MultiColorLinearGradient multiColorLinearGradient9 =
                new ActiproSoftware.Drawing.MultiColorLinearGradient();
            this.cyCancelButton1 = new NorleNo.Common.Base.Controls.CyCancelButton();
            this.cyOkButton1 = new NorleNo.Common.Base.Controls.CyOkButton();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.m_devSelControl = new CyDevSelControl();
            this.m_autoSelectButton = new NorleNo.Common.Base.Controls.CyButton();
            this.m_tabStrip = new NorleNo.Common.Base.Controls.CyTabStrip();
            this.m_deviceTabStripPage = new ActiproSoftware.UIStudio.TabStrip.TabStripPage();
            this.m_noticeTabStripPage = new ActiproSoftware.UIStudio.TabStrip.TabStripPage();
            this.m_logTabStripPage = new ActiproSoftware.UIStudio.TabStrip.TabStripPage();
            ((System.ComponentModel.ISupportInitialize)(this.m_tabStrip)).BeginInit();
            this.m_tabStrip.SuspendLayout();
            this.m_deviceTabStripPage.SuspendLayout();
            this.SuspendLayout();
            // 
            // cyCancelButton1
            // 
            this.cyCancelButton1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.cyCancelButton1.AutoSize = true;
            this.cyCancelButton1.CausesValidation = false;
            this.cyCancelButton1.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cyCancelButton1.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.cyCancelButton1.Location = new System.Drawing.Point(680, 520);
            this.cyCancelButton1.Name = "cyCancelButton1";
            this.cyCancelButton1.Size = new System.Drawing.Size(100, 28);
            this.cyCancelButton1.TabIndex = 3;
            this.cyCancelButton1.Text = "Cancel";
            this.cyCancelButton1.UseVisualStyleBackColor = true;
            // 
            // cyOkButton1
            // 
            this.cyOkButton1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.cyOkButton1.AutoSize = true;
            this.cyOkButton1.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.cyOkButton1.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.cyOkButton1.Location = new System.Drawing.Point(574, 520);
            this.cyOkButton1.Name = "cyOkButton1";
            this.cyOkButton1.Size = new System.Drawing.Size(100, 28);
            this.cyOkButton1.TabIndex = 2;
            this.cyOkButton1.Text = "OK";
            this.cyOkButton1.UseVisualStyleBackColor = true;
            // 
            // groupBox1
            // 
            this.groupBox1.Anchor =
                ((System.Windows.Forms.AnchorStyles)
                    (((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
                      | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox1.Location = new System.Drawing.Point(12, 512);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(768, 2);
            this.groupBox1.TabIndex = 2;
            this.groupBox1.TabStop = false;
            // 
            // m_devSelControl
            // 
            this.m_devSelControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.m_devSelControl.Location = new System.Drawing.Point(0, 0);
            this.m_devSelControl.Name = "m_devSelControl";
            this.m_devSelControl.Size = new System.Drawing.Size(768, 472);
            this.m_devSelControl.TabIndex = 1;
            // 
            // m_autoSelectButton
            // 
            this.m_autoSelectButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.m_autoSelectButton.AutoSize = true;
            this.m_autoSelectButton.Enabled = false;
            this.m_autoSelectButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.m_autoSelectButton.Location = new System.Drawing.Point(12, 520);
            this.m_autoSelectButton.Name = "m_autoSelectButton";
            this.m_autoSelectButton.Size = new System.Drawing.Size(158, 28);
            this.m_autoSelectButton.TabIndex = 5;
            this.m_autoSelectButton.UseVisualStyleBackColor = true;
            // 
            // m_tabStrip
            // 
            this.m_tabStrip.Anchor = (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top |
                                                                         System.Windows.Forms.AnchorStyles.Bottom |
                                                                         System.Windows.Forms.AnchorStyles.Left |
                                                                         System.Windows.Forms.AnchorStyles.Right);
            this.m_tabStrip.AutoSetFocusOnClick = true;
            this.m_tabStrip.Controls.Add(this.m_deviceTabStripPage);
            this.m_tabStrip.Controls.Add(this.m_noticeTabStripPage);
            this.m_tabStrip.Controls.Add(this.m_logTabStripPage);
            this.m_tabStrip.Location = new System.Drawing.Point(12, 12);
            this.m_tabStrip.Name = "m_tabStrip";
            multiColorLinearGradient8.Angle = 90F;
            multiColorLinearGradient8.EndColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))),
                                                                               ((int)(((byte)(203)))),
                                                                               ((int)(((byte)(136)))));
            multiColorLinearGradient8.IntermediateColors =
                new ActiproSoftware.Drawing.LinearGradientColorPosition[]
                    {
                        new ActiproSoftware.Drawing.LinearGradientColorPosition(
                            System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(225)))),
                                                          ((int)(((byte)(172)))))
                        , ((float)(0.5F)))
                    };
            multiColorLinearGradient8.StartColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))),
                                                                                 ((int)(((byte)(255)))),
                                                                                 ((int)(((byte)(222)))));
            renderer1.TabStripButtonHotBackgroundFill = multiColorLinearGradient8;
            multiColorLinearGradient9.Angle = 90F;
            multiColorLinearGradient9.EndColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))),
                                                                               ((int)(((byte)(223)))),
                                                                               ((int)(((byte)(154)))));
            multiColorLinearGradient9.IntermediateColors =
                new ActiproSoftware.Drawing.LinearGradientColorPosition[]
                    {
                        new ActiproSoftware.Drawing.LinearGradientColorPosition(
                            System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(177)))),
                                                          ((int)(((byte)(109)))))
                        , ((float)(0.5F)))
                    };
            multiColorLinearGradient9.StartColor = System.Drawing.Color.FromArgb(((int)(((byte)(254)))),
                                                                                 ((int)(((byte)(128)))),
                                                                                 ((int)(((byte)(62)))));
            renderer1.TabStripButtonHotPressedBackgroundFill = multiColorLinearGradient9;
            this.m_tabStrip.Renderer = renderer1;
            this.m_tabStrip.Size = new System.Drawing.Size(768, 494);
            this.m_tabStrip.TabIndex = 6;
            this.m_tabStrip.TabOverflowStyle = ActiproSoftware.UIStudio.TabStrip.TabStripTabOverflowStyle.MenuWithImage;
            this.m_tabStrip.Text = "cyTabStrip1";
            // 
            // m_deviceTabStripPage
            // 
            this.m_deviceTabStripPage.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.m_deviceTabStripPage.Controls.Add(this.m_devSelControl);
            this.m_deviceTabStripPage.Key = "TabStripPage";
            this.m_deviceTabStripPage.Location = new System.Drawing.Point(0, 22);
            this.m_deviceTabStripPage.Name = "m_deviceTabStripPage";
            this.m_deviceTabStripPage.Size = new System.Drawing.Size(768, 472);
            this.m_deviceTabStripPage.TabIndex = 0;
            this.m_deviceTabStripPage.Text = "Devices";
            // 
            // m_noticeTabStripPage
            // 
            this.m_noticeTabStripPage.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.m_noticeTabStripPage.Key = "TabStripPage";
            this.m_noticeTabStripPage.Location = new System.Drawing.Point(0, 22);
            this.m_noticeTabStripPage.Name = "m_noticeTabStripPage";
            this.m_noticeTabStripPage.Size = new System.Drawing.Size(768, 472);
            this.m_noticeTabStripPage.TabIndex = 1;
            this.m_noticeTabStripPage.Text = "Notices";
            // 
            // m_logTabStripPage
            // 
            this.m_logTabStripPage.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.m_logTabStripPage.Key = "TabStripPage";
            this.m_logTabStripPage.Location = new System.Drawing.Point(0, 22);
            this.m_logTabStripPage.Name = "m_logTabStripPage";
            this.m_logTabStripPage.Size = new System.Drawing.Size(768, 472);
            this.m_logTabStripPage.TabIndex = 2;
            this.m_logTabStripPage.Text = "Log";
            // 
            // CyDeviceSelector
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(792, 560);
            this.Controls.Add(this.m_tabStrip);
            this.Controls.Add(this.m_autoSelectButton);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.cyOkButton1);
            this.Controls.Add(this.cyCancelButton1);
            this.MaximumSize = new System.Drawing.Size(800, 600);
            this.MinimumSize = new System.Drawing.Size(401, 128);
            this.Name = "CyDeviceSelector";
            this.Text = "Device Selector";
            ((System.ComponentModel.ISupportInitialize)(this.m_tabStrip)).EndInit();
            this.m_tabStrip.ResumeLayout(false);
            this.m_deviceTabStripPage.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        #region Private Fields

        /// <summary>
        /// Set only in OnFormClosing and exposed through State.
        /// </summary>
        private CyDeviceSelectorState m_state;

        /// <summary>
        /// Stays unset if no app plugin exists, yet the constructor reads DefaultDevice from it.
        /// </summary>
        private ICyDcCatalog m_catalog;
        private Rectangle m_defaultBounds;

        private CyStsMsgMgr m_msgMgr;
        private CyNoticeControl m_noticeControl;
        private CyStsMsgDispNoticeAdapter m_noticeAdapter;

        private CyStsMsgDispOutputLog m_logAdapter;
        private CyOutputWindowPane m_logControl;

        /// <summary>
        /// Non-null while a run is in progress; the click handler uses it to choose between start
        /// and cancel.
        /// </summary>
        private ICyAutoDevSelector m_autoDevSel;

        private string m_prjToSelect;

        /// <summary>
        /// Rectangle restored while hidden, applied in OnLoad when m_boundsCached is true.
        /// </summary>
        private Rectangle m_cachedBounds;
        private bool m_boundsCached;

        private System.ComponentModel.IContainer components = null;
        private NorleNo.Common.Base.Controls.CyCancelButton cyCancelButton1;
        private NorleNo.Common.Base.Controls.CyOkButton cyOkButton1;
        private System.Windows.Forms.GroupBox groupBox1;
        private CyDevSelControl m_devSelControl;
        private NorleNo.Common.Base.Controls.CyButton m_autoSelectButton;
        private NorleNo.Common.Base.Controls.CyTabStrip m_tabStrip;
        private ActiproSoftware.UIStudio.TabStrip.TabStripPage m_deviceTabStripPage;
        private ActiproSoftware.UIStudio.TabStrip.TabStripPage m_noticeTabStripPage;
        private ActiproSoftware.UIStudio.TabStrip.TabStripPage m_logTabStripPage;
        #endregion
    }
}
