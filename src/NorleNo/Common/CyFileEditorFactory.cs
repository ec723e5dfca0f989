/*
 * Creates text editor documents for one file type and hands them back as ICyDocument values,
 * opened from disk, seeded from a template, or started empty. Each path builds a CyFileEditor from
 * settings fixed at construction. It then binds its line-number margin to the shared editor
 * settings, points its help at the text editor topic and subscribes to its Closed event, which the
 * handler later removes. A static set of three status bar panels for line, column and
 * insert/overwrite state is shared by all factories and updated through the static setters. When a
 * mode name is given, the constructor registers it with the framework before any editor exists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using ActiproSoftware.UIStudio.Bar;
using ActiproSoftware.UIStudio.Dock;

using NorleNo.Common.Base;
using NorleNo.Common.Properties;
using NorleNo.Framework;
using System.Windows.Forms;
using StatusBarPanel = ActiproSoftware.UIStudio.Bar.StatusBarPanel;

namespace NorleNo.Common
{
  public class CyFileEditorFactory : ICyEditorFactory, IDisposable
  {
    /// <summary>
    /// Builds the find/replace document for a path; passing null for it turns find/replace off for
    /// this factory.
    /// </summary>
    public delegate ICyFindReplaceDoc FRDocCreator(string pathName);

    /// <summary>
    /// Serializes subscribing, unsubscribing and raising of the extensions-changed event across
    /// threads.
    /// </summary>
    private readonly object m_lock = new object();
    
    /// <summary>
    /// Passes null as the language definition path, CyBuildTypeMgr.NONE as build type and false for
    /// the default filter flag.
    /// </summary>
    public CyFileEditorFactory(FRDocCreator searchDelegate, string fileTypeHandled, string[] extensions, string mode, WellaTo framework, string defaultExtension, string fileFilter, bool collapseOutlinginByDefault)
      : this(searchDelegate, fileTypeHandled, extensions, mode, framework, null, defaultExtension, fileFilter, CyBuildTypeMgr.NONE, collapseOutlinginByDefault, false)
    {
    }

    public CyFileEditorFactory(FRDocCreator searchDelegate, string fileTypeHandled, string[] extensions, string mode, WellaTo framework, string langDefPath, string defaultExtension, string fileFilter, CyBuildType buildType, bool collapseOutlinginByDefault, bool defaultFilter)
    {
      m_defaultFilter = defaultFilter;
      m_collapseOutliningByDefault = collapseOutlinginByDefault;

      m_frDelegate = searchDelegate;
      m_fileTypeHandled = fileTypeHandled;
      // Copies the array into a new list, so later changes to the caller's array do not reach
      // Extensions; a null array throws here.
      m_extensions = new List<string>(extensions);
      m_mode = mode;
      m_framework = framework;
      m_langDefPath = langDefPath;
      m_defaultExtension = defaultExtension;
      m_fileFilter = fileFilter;
      m_buildType = buildType;
      
      // Registration is skipped for a null or empty mode; otherwise framework must not be null.
      if (!string.IsNullOrEmpty(m_mode)) {
        m_framework.RegisterNewMode(m_mode);
      }
    }

    /// <summary>
    /// A value of 12 shows as "Ln 12 " on the static panel shared by every factory, so the most
    /// recent setter call wins.
    /// </summary>
    public static int LineNumber { set { m_linePanel.Text = "Ln " + value + " "; } }
    public static int ColumnNumber { set { m_columnPanel.Text = "Col " + value + " "; } }
    /// <summary>
    /// True shows "OVR", false shows "INS".
    /// </summary>
    public static bool OverwriteMode { set { m_overwritePanel.Text = (value ? "OVR" : "INS"); } }

    public static IEnumerable<StatusBarPanel> StatusPanels
    {
      get { return m_panels; }
    }

    /// <summary>
    /// True exactly when a find/replace delegate was supplied.
    /// </summary>
    public bool SupportsFindReplace
    {
      get { return m_frDelegate != null; }
    }

    /// <summary>
    /// Returns null without a delegate, so callers should check SupportsFindReplace first.
    /// </summary>
    public ICyFindReplaceDoc CreateFindReplaceDoc(string pathName)
    {
      if (m_frDelegate != null)
      {
        return m_frDelegate(pathName);
      }
      else
      {
        return null;
      }
    }

    public string Filter
    {
      get { return m_fileFilter; }
    }

    /// <summary>
    /// Both accessors take m_lock, the same lock used when the event is raised.
    /// </summary>
    public event EventHandler ExtensionsHandledChanged
    {
      add { lock (m_lock) { m_extensionsHandledChanged += value; } }
      remove { lock (m_lock) { m_extensionsHandledChanged -= value; } }
    }

    private event EventHandler m_extensionsHandledChanged;

    public string FileTypeHandled
    {
      get { return m_fileTypeHandled; }
    }

    /// <summary>
    /// Hands out the factory's own list, so adding or removing through this collection changes the
    /// extensions it reports.
    /// </summary>
    public ICollection<string> Extensions
    {
      get { return m_extensions; }
    }

    /// <summary>
    /// Passes -1 for both x and y on to GoTo.
    /// </summary>
    public virtual bool OpenFile(string canonicalName, out ICyDocument document, out CyErr err)
    {
      return OpenFile(canonicalName, -1, -1, out document, out err);
    }

    /// <summary>
    /// Any exception is caught: a partly built editor is cleaned up, document becomes null, err
    /// carries the exception message and false is returned instead of throwing.
    /// </summary>
    public virtual bool OpenFile(string canonicalName, int x, int y, out ICyDocument document, out CyErr err)
    {
      CyFileEditor editor = null;
      try
      {
        editor = new CyFileEditor(Path.GetFileName(canonicalName), canonicalName, m_framework, m_mode, m_langDefPath, m_defaultExtension, m_fileFilter, m_collapseOutliningByDefault);
        ApplyBindings(editor);
        editor.LoadFile(canonicalName);

        // Do the line specify after the editor is opened so that it does not get overwritten later.
        editor.GoTo(x, y);
        CyDocumentationPlugin cp = CyDocumentationPlugin.GetAppPlugin();
        editor.HelpProvider.ChangeHelpTopic(cp.Topics.TextEditor);
        editor.Closed += editor_Closed;
        document = editor;
        err = CyErr.Ok;

        return true;
      }
      catch (Exception e)
      {
        // editor is still null only when the CyFileEditor constructor itself threw.
        if (editor != null)
        {
          // Removing the bindings before disposing detaches the editor from the shared settings
          // object.
          editor.pvt_SyntaxEditor.DataBindings.Clear();
          editor.Dispose();
        }
        document = null;
        err = new CyErr(e.Message);
        return false;
      }
    }

    public bool NewFileFromTemplate(string filename, string templateFile, out ICyDocument document, out CyErr err)
    {
      // A non-canonical name yields an empty canonical name, so the document shows the file name
      // but has no backing path yet.
      string canonicalName = (CyPathUtil.IsCanonical(filename) ? filename : String.Empty);
      CyFileEditor editor = new CyFileEditor(Path.GetFileName(filename), canonicalName, m_framework, m_mode, m_langDefPath, m_defaultExtension, m_fileFilter, m_collapseOutliningByDefault);
      ApplyBindings(editor);
      editor.DocumentText = string.Join("\n", CyFile.ReadAllText(templateFile, out err));
      // Marking it modified makes the template-filled document count as unsaved.
      editor.DocumentModified = true;
      CyDocumentationPlugin cp = CyDocumentationPlugin.GetAppPlugin();
      editor.HelpProvider.ChangeHelpTopic(cp.Topics.TextEditor);
      editor.Closed += editor_Closed;
      document = editor;
      // The editor is still returned through document when reading the template failed; only the
      // result is false.
      if (err.IsNotOk)
      {
        return false;
      }
      return true;
    }

    /// <summary>
    /// Removes this handler from the window that closed, so each subscription lasts for one close.
    /// </summary>
    private void editor_Closed(object sender, TabbedMdiWindowEventArgs e)
    {
      e.TabbedMdiWindow.Closed -= editor_Closed;      
    }

    /// <summary>
    /// Takes the display name and canonical name separately, loads nothing and always reports
    /// CyErr.Ok.
    /// </summary>
    public virtual ICyDocument NewFile(string filename, string canonicalName, out CyErr err)
    {
      err = CyErr.Ok;
      CyFileEditor editor = new CyFileEditor(filename, canonicalName, m_framework, m_mode, m_langDefPath, m_defaultExtension, m_fileFilter, m_collapseOutliningByDefault);
      ApplyBindings(editor);
      editor.DocumentModified = true;
      CyDocumentationPlugin cp = CyDocumentationPlugin.GetAppPlugin();
      editor.HelpProvider.ChangeHelpTopic(cp.Topics.TextEditor);
      editor.Closed += editor_Closed;

      return editor;
    }

    /// <summary>
    /// The filename is ignored; the build type fixed at construction is returned for every file.
    /// </summary>
    public CyBuildType GetBuildType(string filename)
    {
      return m_buildType;
    }

    public bool ProvidesDefaultFilter
    {
      get { return m_defaultFilter; }
    }

    private bool m_defaultFilter;
    private bool m_collapseOutliningByDefault;

    #region IDisposable Members

    public void Dispose()
    {
      this.Dispose(true);
      GC.SuppressFinalize(this);
    }

    #endregion

    #region Properties

    private string m_mode;
    private FRDocCreator m_frDelegate;
    private string m_fileTypeHandled;
    private List<string> m_extensions;
    private WellaTo m_framework;

    #endregion

    // This code added to correctly implement the disposable pattern.
    protected virtual void Dispose(bool wasUser)
    {
    }

    /// <summary>
    /// Calls Dispose(false) so overrides can tell finalization apart from an explicit Dispose call.
    /// </summary>
    ~CyFileEditorFactory()
    {
      this.Dispose(false);
    }

    /// <summary>
    /// Binds LineNumberMarginVisible to ShowLineNumbers on the shared settings object, so changing
    /// that setting reaches each bound editor.
    /// </summary>
    private void ApplyBindings(CyFileEditor editor)
    {
      var sharedSettings = CyApp.AquireSettings<CyFileEditorSettings>();
      editor.pvt_SyntaxEditor.DataBindings.Add(new Binding("LineNumberMarginVisible", sharedSettings, "ShowLineNumbers"));
    }

    private string m_langDefPath;
    private string m_defaultExtension;
    private string m_fileFilter;
    private CyBuildType m_buildType;

    /// <summary>
    /// Raising goes through CyBasic.RaiseEvent with m_lock, the lock the accessors use.
    /// </summary>
    protected void OnExtensionsHandledChanged(EventArgs e)
    {
      CyBasic.RaiseEvent(m_extensionsHandledChanged, this, e, m_lock);
    }

    private static StatusBarLabelPanel m_linePanel = new StatusBarLabelPanel();
    private static StatusBarLabelPanel m_columnPanel = new StatusBarLabelPanel();
    private static StatusBarLabelPanel m_overwritePanel = new StatusBarLabelPanel();
    private static List<StatusBarPanel> m_panels = new List<StatusBarPanel>();

    /// <summary>
    /// Panels size to their text and are listed in line, column, overwrite order for StatusPanels.
    /// </summary>
    static CyFileEditorFactory()
    {
      m_linePanel.AutoSize = System.Windows.Forms.StatusBarPanelAutoSize.Contents;
      m_columnPanel.AutoSize = System.Windows.Forms.StatusBarPanelAutoSize.Contents;
      m_overwritePanel.AutoSize = System.Windows.Forms.StatusBarPanelAutoSize.Contents;
      m_panels.Add(m_linePanel);
      m_panels.Add(m_columnPanel);
      m_panels.Add(m_overwritePanel);
    }

  }
}
