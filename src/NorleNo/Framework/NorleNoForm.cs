/*
 * Persists a main window's position, size and state in user-scoped settings and joins the form to
 * the Win32 clipboard viewer chain. The constructor reads NorleNoFormSettings to place the window,
 * and the move, resize and close handlers write the geometry back. WndProc receives the clipboard
 * chain messages, raises ClipboardContentsChanged and passes each message on to the next viewer.
 * Dispose takes the form out of the chain. ClipboardContentsChanged and InterceptHelpRequested
 * keep their handler lists behind a single lock object.
 */
using System;
using System.Windows.Forms;
using NorleNo.Common.Base;
using System.ComponentModel;
using NorleNo.Framework.Properties;

namespace NorleNo.Framework.Properties
{
  /// <summary>
  /// User-scoped window settings that live in a local file through CyLocalFileSettingsProvider.
  /// NorleNoForm reaches them through DesignerFormSettings.
  /// </summary>
  [System.Configuration.SettingsProvider(typeof(CyLocalFileSettingsProvider))]
  internal sealed class NorleNoFormSettings : CyApplicationSettingsBase
  {
    public NorleNoFormSettings()
    {
      // UpgradeRequired defaults to true, so Upgrade runs the first time these settings are built.
      // Clearing the flag afterwards makes later constructions skip it.
      if (UpgradeRequired)
      {
        Upgrade();
        UpgradeRequired = false;
      }
    }

    [System.Configuration.UserScopedSetting()]
    [System.Configuration.DefaultSettingValue("true")]
    public bool UpgradeRequired
    {
      get
      {
        return ((bool)(this["UpgradeRequired"]));
      }
      set
      {
        this["UpgradeRequired"] = value;
      }
    }

    [System.Configuration.UserScopedSetting()]
    [System.Configuration.DefaultSettingValue("Normal")]
    public System.Windows.Forms.FormWindowState WindowState
    {
      get
      {
        return ((System.Windows.Forms.FormWindowState)(this["WindowState"]));
      }
      set
      {
        this["WindowState"] = value;
      }
    }

    [System.Configuration.DefaultSettingValueAttribute("true")]
    [System.Configuration.UserScopedSettingAttribute()]
    public bool FreshStart {
      get {
          return ((bool)(this["FreshStart"]));
      }
      set {
          this["FreshStart"] = value;
      }
    }
    /// <summary>
    /// While FreshStart is still true, the NorleNoForm constructor writes computed bounds here, so
    /// this default is never used to place the window.
    /// </summary>
    [System.Configuration.DefaultSettingValueAttribute("-1, -1, -1, -1")]
    [System.Configuration.UserScopedSettingAttribute()]
    public global::System.Drawing.Rectangle Bounds {
        get {
          return ((global::System.Drawing.Rectangle)(this["Bounds"]));
        }
        set {
          this["Bounds"] = value;
        }
    }
  }
}

namespace NorleNo.Framework
{
  public class NorleNoForm : Form
  {
    #region NorleNoFormSettings

    /// <summary>
    /// Each access calls CyApp.AquireSettings. The form keeps no settings reference of its own.
    /// </summary>
    private NorleNo.Framework.Properties.NorleNoFormSettings DesignerFormSettings
    {
      get
      {
        return NorleNo.Common.Base.CyApp.AquireSettings<NorleNo.Framework.Properties.NorleNoFormSettings>();
      }
    }

    #endregion

    #region ClipboardContentsChanged

    /// <summary>
    /// One lock guards subscription to both custom events.
    /// </summary>
    private readonly object m_lock = new object();
    private event EventHandler m_clipboardContentsChanged;
    public event EventHandler ClipboardContentsChanged
    {
      add
      {
        lock (m_lock)
        {
          m_clipboardContentsChanged += value;
        }
      }
      remove
      {
        lock (m_lock)
        {
          m_clipboardContentsChanged -= value;
        }
      }
    }
    protected virtual void OnClipbaordContentsChanged(EventArgs e)
    {
      CyBasic.RaiseEvent(m_clipboardContentsChanged, this, e);
    }

    #endregion

    #region Constructor and Destructor

    const float m_ratio = 0.666666666666667f;
    /// <summary>
    /// Handle of the next window in the clipboard viewer chain, as returned by SetClipboardViewer.
    /// WM_CHANGECBCHAIN can replace it.
    /// </summary>
    IntPtr m_nextClipboardViewer;
    public NorleNoForm()
    {
      InitializeComponent();
      // Creates the control so that Handle is available for the clipboard registration and the
      // native calls below.
      CreateControl();
      SuspendLayout();
      // Adds this window to the clipboard viewer chain. From here on WndProc must forward the
      // chain messages.
      m_nextClipboardViewer = NativeMethods.SetClipboardViewer(Handle);
      if (DesignerFormSettings.FreshStart)
      {
        System.Drawing.Rectangle workArea = Screen.PrimaryScreen.WorkingArea;
        // Centers the window at two thirds of the primary work area, with one sixth margin on each
        // side. For a 1920x1080 work area at 0,0 this gives X=320, Y=180, W=1280, H=720.
        Bounds = System.Drawing.Rectangle.Round(new System.Drawing.RectangleF(workArea.X + workArea.Width * 0.166666667f, workArea.Y + workArea.Height * 0.166666667f,
                                                                              workArea.Width * m_ratio, workArea.Height * m_ratio));
        DesignerFormSettings.Bounds = Bounds;
      }
      else
      {
        // Stored bounds pass through CyBasic.GetPreferredBounds before they are applied.
        Bounds = CyBasic.GetPreferredBounds(DesignerFormSettings.Bounds);
      }
      ResumeLayout();
      // The saved state is applied after the bounds, so the bounds are set on the window first.
      WindowState = DesignerFormSettings.WindowState;
      // Every later start takes the stored-bounds branch.
      DesignerFormSettings.FreshStart = false;
    }

    protected override void OnClosed(EventArgs e)
    {
      // A minimized window is saved as Normal, so the next start does not open minimized.
      DesignerFormSettings.WindowState = (WindowState == FormWindowState.Minimized) ? FormWindowState.Normal : WindowState;
      base.OnClosed(e);
    }

    #endregion

    /// <summary>
    /// Set in OnLoad. Until then, moves and resizes made in the constructor are not written to the
    /// settings.
    /// </summary>
    bool m_loaded;

    protected override void OnLocationChanged(EventArgs e)
    {
      base.OnLocationChanged(e);
      // Geometry is saved only in the Normal state, so maximized or minimized bounds never replace
      // the restore rectangle.
      if(m_loaded && WindowState == FormWindowState.Normal)
      {
        DesignerFormSettings.Bounds = Bounds;
      }
    }

    protected override void OnLoad(EventArgs e)
    {
      base.OnLoad(e);
      NativeMethods.SetForegroundWindow(Handle);
      m_loaded = true;
    }

    protected override void OnShown(EventArgs e)
    {
      WellaTo.LogAchievement(CyAchievement.OpenCreator);
      base.OnShown(e);
    }

    protected override void OnSizeChanged(EventArgs e)
    {
      base.OnSizeChanged(e);
      if (m_loaded && WindowState == FormWindowState.Normal)
      {
        DesignerFormSettings.Bounds = Bounds;
      }
    }

    protected override void WndProc(ref Message m)
    {
      // Win32 clipboard viewer chain messages.
      const int WM_DRAWCLIPBOARD = 0x0308;
      const int WM_CHANGECBCHAIN = 0x030D;
      switch (m.Msg)
      {
        case WM_DRAWCLIPBOARD:
          OnClipbaordContentsChanged(EventArgs.Empty);
          // Each viewer must pass WM_DRAWCLIPBOARD on to its successor so later viewers also hear
          // about the change.
          NativeMethods.SendMessage(m_nextClipboardViewer, (uint)m.Msg, m.WParam, m.LParam);
          break;
        case WM_CHANGECBCHAIN:
          // WParam is the window that leaves the chain and LParam is the window after it. If our
          // successor leaves, we link to its successor; otherwise the message goes down the chain.
          if (m.WParam == m_nextClipboardViewer)
          {
            m_nextClipboardViewer = m.LParam;
          }
          else
          {
            NativeMethods.SendMessage(m_nextClipboardViewer, (uint)m.Msg, m.WParam, m.LParam);
          }
          break;
        default:
          base.WndProc(ref m);
          break;
      }
    }

    #region Help

    public NorleNo.Common.Base.CyApp.CyHelpProvider HelpProvider
    {
      get
      {
        return m_helpProvider;
      }
      set
      {
        m_helpProvider = value;
      }
    }
    protected NorleNo.Common.Base.CyApp.CyHelpProvider m_helpProvider;

    private event EventHandler<HelpEventArgs> m_interceptHelpRequested;
    public event EventHandler<HelpEventArgs> InterceptHelpRequested
    {
      add
      {
        lock (m_lock)
        {
          m_interceptHelpRequested += value;
        }
      }
      remove
      {
        lock (m_lock)
        {
          m_interceptHelpRequested -= value;
        }
      }
    }

    protected virtual void OnInterceptHelpRequested(HelpEventArgs e)
    {
      CyBasic.RaiseEvent(m_interceptHelpRequested, this, e);
    }
        
    /// <summary>
    /// Intercept handlers get the same HelpEventArgs before the base handling runs.
    /// </summary>
    protected override void OnHelpRequested(HelpEventArgs hevent)
    {
      OnInterceptHelpRequested(hevent);
      base.OnHelpRequested(hevent);
    }

    #endregion

    private System.ComponentModel.IContainer components;

    bool m_isDisposed;
    protected override void Dispose(bool disposing)
    {
      // A repeated call returns at once, so the chain is left only once.
      if (m_isDisposed) return;
      m_isDisposed = true;
      if (disposing)
      {
        // Takes this window out of the clipboard chain and relinks its successor.
        NativeMethods.ChangeClipboardChain(Handle, m_nextClipboardViewer);
      }
      if (disposing && components != null)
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
    void InitializeComponent()
    {
      this.SuspendLayout();
      // 
      // NorleNoForm
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.ClientSize = new System.Drawing.Size(292, 260);
      this.MinimumSize = new System.Drawing.Size(300, 180);
      this.Name = "NorleNoForm";
      this.Text = "norlenoform";
      this.ResumeLayout(false);

    }
    #endregion
  }
}
