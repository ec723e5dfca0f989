using System;
using System.IO;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using System.Collections.Generic;

using ActiproSoftware.ComponentModel;
using ActiproSoftware.UIStudio.Bar;
using ActiproSoftware.UIStudio.Dock;
using ActiproSoftware.SyntaxEditor;
using ActiproSoftware.SyntaxEditor.Addons.Dynamic;

using NorleNo.Framework;
using NorleNo.Framework.DocumentManager;
using NorleNo.Common.Base;
using NorleNo.Common.Base.Controls;
using System.Collections;
using NorleNo.Common.Editors.Properties;
using NorleNo.Common.Editors;
using NorleNo.Framework.FindReplace;
using ActiproSoftware.SyntaxEditor.Addons.DotNet;
using ActiproSoftware.SyntaxEditor.Addons.DotNet.Dom;
using NorleNo.JalneMex;
using System.ComponentModel;
namespace NorleNo.Common
{
  /// <summary> A designer window for editing text documents. </summary>
  public class CyFileEditor : CyDocumentWindow, ICyMarginIndicatorDocument, IGarneZaClient, ICyLocDocument, NorleNo.Framework.FindReplace.ICyFindReplaceDoc
  {
    string m_mode;
    string m_defaultExtension;
    string m_fileFilter;
    WellaTo m_framework;
    CySyntaxEditor m_editor;
    private readonly object m_lock = new object();
    private readonly string m_snippetLocation = "\\conf\\snippets";
    private CyDictionary<CyCommandID, CyIsValidDispatch> m_dispatchMap = new CyDictionary<CyCommandID, CyIsValidDispatch>();

    public override void RestrictionsUpdated(bool clearCache)
    {
      CyDocRestrictions r = base.Framework.DocumentManager.GetRestrictions(this, clearCache);    
      // Any restriction at all makes the editor read-only, not just the read-only flag.
      m_editor.Document.ReadOnly = r != CyDocRestrictions.NONE;
      base.RestrictionsUpdated(clearCache);      
    }

    private CyPopupMenu m_popupMenu;
    private DateTime m_lastModifiedTime = new DateTime();
    private LineTerminator m_lineTerminator = LineTerminator.CarriageReturnLineFeed;
    private Encoding m_encoding;
    private bool m_encodingSetToDefault;
    List<CyLineIndicator> m_line_indicators = new List<CyLineIndicator>();
    /// <summary> List of span indicators in the document. </summary>
    List<CySpanIndicator> m_span_indicators = new List<CySpanIndicator>();
    /// <summary> Do the indicators need a refresh? </summary>
    bool m_indicatorsMayBeDirty = false;
    static readonly CyCommandID DebugAddWatch = CyCommandID.ObtainID("FileEdit", "AddWatch");
    static readonly CyCommandID DebugAddWatchPoint = CyCommandID.ObtainID("FileEdit", "AddWatchPoint");
    static readonly CyCommandID DebugAddReadWatchPoint = CyCommandID.ObtainID("FileEdit", "AddWatchPointRead");
    static readonly CyCommandID DebugAddWriteWatchPoint = CyCommandID.ObtainID("FileEdit", "AddWatchPointWrite");
    static readonly CyCommandID DebugAddAccessWatchPoint = CyCommandID.ObtainID("FileEdit", "AddWatchPointAccess");

    static readonly CyCommandID DebugRunToCursor = CyCommandID.ObtainID("FileEdit", "RunToCursor");
    static readonly CyCommandID DebugSetNextInstruction = CyCommandID.ObtainID("FileEdit", "SetNextInstruction");

    static readonly CyCommandID DebugInsertBreakpoint = CyCommandID.ObtainID("FileEdit", "InsertBreakpoint");
    static readonly CyCommandID DebugInsertTempBreakpoint = CyCommandID.ObtainID("FileEdit", "InsertTempBreakpoint");
    static CyButtonCommand m_debugAddWatchCmd;
    static CyButtonCommand m_debugRunToCursorCmd;
    static CyButtonCommand m_debugSetNextInstructionCmd;
    static CyButtonCommand m_debugInsertBreakpointCmd;
    static CyButtonCommand m_debugInsertTempBreakpointCmd;
    static CyPopupButtonCommand m_debugWatchPointMenuCmd;
    static CyButtonCommand m_debugAddReadWatchPtCmd;
    static CyButtonCommand m_debugAddWriteWatchPtCmd;
    static CyButtonCommand m_debugAddAccessWatchPtCmd;

    static BarCommandLink m_debugAddWatchLink;
    static BarCommandLink m_debugRunToCursorLink;
    static BarCommandLink m_debugSetNextInstructionLink;
    static BarCommandLink m_debugInsertBreakpointLink;
    static BarCommandLink m_debugInsertTempBreakpointLink;
    static BarPopupButtonLink m_debugWatchPointMenu;
    static BarCommandLink m_debugAddReadWatchPtLink;
    static BarCommandLink m_debugAddWriteWatchPtLink;
    static BarCommandLink m_debugAddAccessWatchPtLink;

    IGarneZaProvider m_debuggerProvider;
    ICyIntelliPromptControl m_popup;
    CyStatusBarMessageSection m_incrementalSearchMessage;
    /// <summary> Holds attributes about the search to perform </summary>
    CyAutoFwkFindInfo m_cfg = null;
    EditPosition m_previosCursorPos;
    DotNetProjectResolver m_prjResolver;
    CodeSnippetFolder m_cSharpSnippetFolder, m_commonSnippetFolder;
    private bool m_collapseOutliningByDefault;
    private int m_startOffset;
    private int m_endOffset;

    #region Public Fields
    public override IEnumerable<ActiproSoftware.UIStudio.Bar.StatusBarPanel> StatusPanels { get { return Editors.CyFileEditorFactory.StatusPanels; } }

    internal SyntaxEditor pvt_SyntaxEditor
    {
      get
      {
        return m_editor;
      }
    }

    /// <summary> DocumentText </summary>
    public string DocumentText
    {
      get
      {
        return m_editor.Document.Text;
      }
      set
      {
        m_editor.Document.Text = value;
      }
    }

    public bool DocumentModified
    {
      get
      {
        return m_editor.Document.Modified;
      }
      set
      {
        // The setter marks the document modified or clean as requested.
        m_editor.Document.Modified = value;
      }
    }

    private CyFileEditorSettings FileEditorSettings { get { return NorleNo.Common.Base.CyApp.AquireSettings<CyFileEditorSettings>(); } }

    #endregion Public Fields
    #region Methods

    /// <summary> The folder of the code snippets (conf/snippets of the install). </summary>
    public static string SNIPPET_LOC
    {
      get { return Path.Combine(Path.Combine(CyApp.GetCurrentApp().InstallLocation, "conf"), "snippets"); }
    }

    /// <summary> The editor control. </summary>
    public SyntaxEditor SyntaxEditor { get { return m_editor; } }

    /// <summary> Raised on the first idle moment after the text changed. </summary>
    public event EventHandler UserInterfaceUpdate;
    private bool m_userInterfaceUpdatePending;

    /// <summary> An editor whose C language, when useEnhancedEditor is set, gets code intelligence
    /// (diagnostics, completion, greyed inactive code) from the clang wrapper. </summary>
    public CyFileEditor(string filename, string canonicalName, WellaTo framework,
      string mode, string langDefPath, string defaultExtension, string fileFilter, bool collapseOutliningByDefault,
      bool useEnhancedEditor)
      : this(filename, canonicalName, framework, mode, langDefPath, defaultExtension, fileFilter, collapseOutliningByDefault)
    {
      CyCDynamicOutliningLanguage cLang = m_editor.Document.Language as CyCDynamicOutliningLanguage;
      if (useEnhancedEditor && cLang != null && FileEditorSettings.EnableSemanticParsing)
      {
        cLang.InitializeAdvancedFeatures(m_editor, framework);
      }
    }

    public CyFileEditor(string filename, string canonicalName, WellaTo framework,
      string mode, string langDefPath, string defaultExtension, string fileFilter, bool collapseOutliningByDefault)
      : base(framework)
    {
      m_lastModifiedTime = default(DateTime);
      m_collapseOutliningByDefault = collapseOutliningByDefault;
      m_editor = new CySyntaxEditor();
      SetFontSize();

      m_editor.Dock = System.Windows.Forms.DockStyle.Fill;
      m_editor.DefaultContextMenuEnabled = false;
      ShortName = filename;
      CanonicalName = canonicalName;
      m_framework = framework;
      m_mode = mode;
      m_defaultExtension = defaultExtension;
      m_fileFilter = fileFilter;

      // A UTF-8 encoding with no BOM and no throwing on invalid bytes is the default until a load
      // detects the real encoding.
      m_encoding = new UTF8Encoding(false, false);
      m_encodingSetToDefault = true;
      m_previosCursorPos = m_editor.Caret.EditPosition;

      m_prjResolver = new DotNetProjectResolver();
      // Snippet folders sit under the install location, so they move with the install.
      m_commonSnippetFolder = new CodeSnippetFolder(CyEditorResources.Common, Path.Combine(SNIPPET_LOC, CyEditorResources.Common));
      m_cSharpSnippetFolder = new CodeSnippetFolder(CyEditorResources.CSharp, Path.Combine(SNIPPET_LOC, CyEditorResources.CSharp));
  
      m_framework.RegisterCommandHandler(CyCommandIDs.EditUndo, this, UndoClicked, true);
      m_framework.RegisterCommandHandler(CyCommandIDs.EditRedo, this, RedoClicked, true);
      m_framework.RegisterCommandHandler(CyCommandIDs.EditCut, this, CutClicked, true);
      m_framework.RegisterCommandHandler(CyCommandIDs.EditCopy, this, CopyClicked, true);
      m_framework.RegisterCommandHandler(CyCommandIDs.EditPaste, this, PasteClicked, true);
      m_framework.RegisterCommandHandler(CyCommandIDs.EditDelete, this, DeleteClicked, true);
      m_framework.RegisterCommandHandler(CyCommandIDs.EditSelectAll, this, SelectAllClicked, true);
      m_framework.RegisterCommandHandler(CyCommandIDs.EditGoTo, this, GoToClicked, true);
      m_framework.RegisterCommandHandler(CyCommandIDs.EditAdvIncreaseLineIndent, this, IncreaseLineIndent, true);
      m_framework.RegisterCommandHandler(CyCommandIDs.EditAdvDecreaseLineIndent, this, DecreaseLineIndent, true);
      m_framework.RegisterCommandHandler(CyCommandIDs.EditAdvUnTabifySelection, this, UnTabifyDocument, true);
      m_framework.RegisterCommandHandler(CyCommandIDs.EditAdvTabifySelection, this, TabifySelection, true);
      m_framework.RegisterCommandHandler(CyCommandIDs.EditAdvMakeUpperCase, this, SelectionToUppercase, true);
      m_framework.RegisterCommandHandler(CyCommandIDs.EditAdvMakeLowerCase, this, SelectionToLowercase, true);
      m_framework.RegisterCommandHandler(CyCommandIDs.EditAdvViewWhiteSpace, this, ViewWhiteSpace, true);
      m_framework.RegisterCommandHandler(CyCommandIDs.EditAdvIncrementalSearch, this, IncrementalSearch, true);
      m_framework.RegisterCommandHandler(CyCommandIDs.EditAdvCommentSelection, this, CommentSelection, true);
      m_framework.RegisterCommandHandler(CyCommandIDs.EditAdvUncommentSelection, this, UncommentSelection, true);
      m_framework.RegisterCommandHandler(CyCommandIDs.EditAdvInsertSnippetID, this, InsertSnippet, true);
      m_framework.RegisterCommandHandler(CyCommandIDs.EditAdvSurroundSnippetID, this, SurroundSnippet, true);
      m_framework.RegisterCommandHandler(CyCommandIDs.EditOutToggleOutlining, this, ToggleOutliningExpansion, true);
      m_framework.RegisterCommandHandler(CyCommandIDs.EditOutToggleAllOutlining, this, ToggleAllOutlining, true);
      m_framework.RegisterCommandHandler(CyCommandIDs.EditOutStopOutling, this, StopOutlining, true);
      m_framework.RegisterCommandHandler(CyCommandIDs.EditOutStartOutlining, this, StartOutlining, true);
      m_framework.RegisterCommandHandler(CyCommandIDs.FilePrint, this, FilePrintClicked, true);
      m_framework.RegisterCommandHandler(CyCommandIDs.FilePrintPreview, this, FilePrintPreviewClicked, true);
      m_framework.RegisterCommandHandler(CyCommandIDs.PrintPageSetup, this, PrintPageSetupClicked, true);
      m_framework.RegisterCommandHandler(Editors.CyFileEditorFactoryPlugin.EditGotoDefinitionId, this, GotoDefinitionClicked, true);
      m_framework.RegisterCommandHandler(Editors.CyFileEditorFactoryPlugin.EditGotoDeclarationId, this, GotoDeclarationClicked, true);
      m_framework.RegisterCommandHandler(Editors.CyFileEditorFactoryPlugin.EditFindAllReferences, this, FindAllReferencesClicked, true);
      m_framework.RegisterCommandHandler(Editors.CyFileEditorFactoryPlugin.EditGoBack, this, GoBackClicked, true);
      m_framework.RegisterCommandHandler(Editors.CyFileEditorFactoryPlugin.EditGoForward, this, GoForwardClicked, true);
      m_framework.RegisterCommandHandler(WellaTo.EditAdvancedId, this, null, true);
      m_framework.RegisterCommandHandler(WellaTo.EditOutliningId, this, null, true);
      m_framework.RegisterCommandHandler(WellaTo.EditIntellisenseId, this, null, true);

      
      // A missing or empty language definition leaves plain-text editing, with no outlining mode
      // set and no language data.
      if (!string.IsNullOrEmpty(langDefPath) && File.Exists(langDefPath))
      {
        DynamicSyntaxLanguage lang = DynamicSyntaxLanguage.LoadFromXml(langDefPath, XmlLoadOptions.None);
        m_editor.Document.Language = lang;
        m_editor.Document.Outlining.Mode = OutliningMode.Automatic;
        AfterSyntaxLanguageLoaded(lang);
      }
      this.Controls.Add(m_editor);

      CyDocumentationPlugin doc = CyDocumentationPlugin.GetAppPlugin();
      CyApp app = CyApp.GetCurrentApp();
      if (app != null && doc != null)
      {
        AddHelp(CyHelpTopics.Default);
      }

      m_editor.AllowDrag = true;
      m_editor.AllowDrop = true;
      m_editor.Document.LineModificationMarkingEnabled = true;
      m_editor.CutCopyBlankLineWhenNoSelection = false;
      m_editor.IndicatorMarginVisible = true;
      /// Add extra layers for click tracking of margin indicators.
      m_editor.Document.SpanIndicatorLayers.Add(new SpanIndicatorLayer("StackFrameElement", 1));
      m_editor.Document.SpanIndicatorLayers.Add(new SpanIndicatorLayer("Breakpoint", 0));
      m_editor.Document.SpanIndicatorLayers.Add(new SpanIndicatorLayer("CurrentStackFrame", 2));
      m_editor.Document.SpanIndicatorLayers.Add(new SpanIndicatorLayer("CurrentLine", 3));
      m_editor.BracketHighlightingVisible = true;

      m_editor.Document.TabSize = FileEditorSettings.TabSize;
      m_editor.Document.AutoConvertTabsToSpaces = FileEditorSettings.SoftTabs_v1;

      if(FileEditorSettings.ColumnGuideEnabled)
        m_editor.ColumnGuides.Add(new ColumnGuide(ColumnGuideValueType.AbsoluteCharacter, FileEditorSettings.ColumnGuideLoocation, System.Drawing.SystemColors.ControlDark));

      m_editor.CurrentLineHighlightingVisible = FileEditorSettings.HighlightLineEnabled_v1;
      m_editor.RendererResolved.LineModificationMarkingSavedColor = FileEditorSettings.SavedLineModificationColor;
      m_editor.RendererResolved.LineModificationMarkingUnsavedColor = FileEditorSettings.UnsavedLineModificationColor;

      SetVisibleWhiteSpace(FileEditorSettings.ViewWhiteSpace);

      m_editor.DocumentTextChanged += new DocumentModificationEventHandler(m_editor_DocumentTextChanged);

      m_framework.Idle += new EventHandler(m_framework_Idle);
      m_editor.IncrementalSearch += new IncrementalSearchEventHandler(m_editor_IncrementalSearch);
      m_editor.ViewMouseDown += new EditorViewMouseEventHandler(m_editor_ViewMouseDown);
      m_editor.ViewMouseHover += new EditorViewMouseEventHandler(m_editor_ViewMouseHover);
      m_editor.MouseMove += new MouseEventHandler(m_editor_MouseMove);
      m_editor.ViewVerticalScroll += new EditorViewEventHandler(m_editor_ViewVerticalScroll);

      m_debuggerProvider = null;
      m_popup = null;

      FileEditorSettings.PropertyChanged += Default_PropertyChanged;

      CyPluginInfo info = Editors.CyFileEditorFactoryPlugin.GetAppPlugin().PluginInfo;
      m_popupMenu = new CyPopupMenu(m_framework, new CyUniqueID(info.Name, info.Guid, "File Editor Context Menu"));
      m_popupMenu.CommandLinks.AddRange(Editors.CyFileEditorFactoryPlugin.GetAppPlugin().CommonCommandLinks);
    }

    /// <summary> Opens a file for reading and writing and returns the text.
    /// If there is a problem a CyException is thrown /// </summary>
    /// <param name="canonicalName"></param>
    public void LoadFile(string canonicalName)
    {
      try
      {
        // Loading may be requested from a worker thread; the call is marshalled onto the UI
        // thread, and the rest of the method then runs only once, on that thread.
        if (m_editor.InvokeRequired)
        {
          this.Invoke(new Action<string>(LoadFile), new object[] { canonicalName });
        }
        else
        {
          using (FileStream fs = new FileStream(canonicalName, FileMode.Open, FileAccess.Read))
          {
            // Encoding is detected from the file contents only while it is still the constructor
            // default. After a load or Save As it is fixed, so a reload keeps the encoding the
            // user picked.
            if (m_encodingSetToDefault)
            {
              m_encoding = CyFile.GetEncoding(fs);
              m_encodingSetToDefault = false;
            }
          }

          CanonicalName = canonicalName;

          // The line terminator found in the file is kept so that a later save writes the same
          // terminator back.
          m_lineTerminator = m_editor.Document.LoadFile(canonicalName, m_encoding);
          CyFile.GetLastWriteTime(canonicalName, out m_lastModifiedTime);

          foreach (CyLineIndicator indicator in m_line_indicators)
          {
            // The indicators are added back because loading replaces the document text. Line
            // numbers are one-based, so line 10 goes to document line index 9.
            m_editor.Document.LineIndicators.Add(indicator, indicator.MarginIndicator.LineNumber - 1);
          }

          foreach (CySpanIndicator indicator in m_span_indicators)
          {
            AddIndicatorToDoc(indicator);
          }

          if (m_collapseOutliningByDefault)
          {
              /// Collapse all of the outlining nodes that were created by default when the file was loaded.
              m_editor.Document.Outlining.RootNode.CollapseDescendants();
              /// Expand and display the start default expansion nodes and start default position of the snippet.

              /// Get the language and check to see if the snippet is a debuggee implementing the interface.
              SyntaxLanguage lang = m_editor.Document.Language;
              if (lang is ICyStartDefaultPositionLanguage)
              {
                  DocumentPosition docPos = ((ICyStartDefaultPositionLanguage)lang).DefaultOpeningPosition;
                  // Guards against a default opening position beyond the end of a shorter file.
                  // Note that the test rejects a line equal to the line count.
                  if (docPos.Line < m_editor.Document.Lines.Count)
                  {
                      int offset = m_editor.Document.PositionToOffset(new DocumentPosition(docPos.Line, docPos.Character));

                      /// Expand up to the root from the offset of the default position.
                      OutliningNode node = m_editor.Document.Outlining.RootNode.FindNodeRecursive(offset);
                      // With no outlining node at the default position, nothing is expanded here
                      // and the default-expansion step below still runs.
                      if (node != null) node.Expanded = true;

                      /// Expand all parent nodes.
                      while (node != null && node.ParentNode != null)
                      {
                          node = node.ParentNode;
                          node.Expanded = true;
                      }

                      /// Place the caret and scroll the nodes title into view
                      m_editor.Caret.Offset = offset;
                      m_editor.SelectedView.ScrollLineToVisibleTop();
                  }
              }
              if (lang is ICyStartDefaultExpansionLanguage)
              {
                  foreach (OutliningNode node in ((ICyStartDefaultExpansionLanguage)lang).DefaultExpansionNodes)
                  {
                      /// Expand up to the root from the expansion nodes.
                      OutliningNode nodeTop = node;
                      nodeTop.Expanded = true;

                      /// Expand all parent nodes.
                      while (nodeTop.ParentNode != null)
                      {
                          nodeTop = nodeTop.ParentNode;
                          nodeTop.Expanded = true;
                      }
                  }
              }
          }
          else
          {
              m_editor.Document.Outlining.RootNode.ExpandDescendants();
          }
        }
      }
      catch (OutOfMemoryException) { edt.CannotLoadBigFile(CyApp.CurrentMsgMgr); throw; }
    }
    
    public void AppendText(string text)
    {
      m_editor.Document.AppendText(text);
    }
    #endregion Methods
    #region Private methods
    /// <summary> Sets up the snippet folders and language data for the loaded syntax language. </summary>
    /// <param name="lang">The language that was loaded</param>
    private void AfterSyntaxLanguageLoaded(DynamicSyntaxLanguage lang)
    {
      m_prjResolver.CodeSnippetFolders.Clear();
      m_prjResolver.CodeSnippetFolders.Add(m_commonSnippetFolder);

      // Only C# gets the C# snippet folder added; C and C++ share the resolver with the common
      // snippets only, and other languages get no language data.
      switch (lang.Key)
      {
        case "C#":
          m_prjResolver.CodeSnippetFolders.Add(m_cSharpSnippetFolder);
          m_editor.Document.LanguageData = m_prjResolver;
          break;
        case "C++":
          m_editor.Document.LanguageData = m_prjResolver; break;
        case "C":
          m_editor.Document.LanguageData = m_prjResolver; break;
        default:
          m_editor.Document.LanguageData = null; break;
      }
    }

    protected void m_editor_ViewMouseDown(object sender, EditorViewMouseEventArgs e)
    {
      // Painting is resumed on every mouse-down, before anything else is checked.
      m_editor.ResumePainting();
      if (e.HitTestResult.Target == SyntaxEditorHitTestTarget.IndicatorMarginArea)
      {
        // get line number to send, make user feel it was clicked.
        int line = e.HitTestResult.DocumentLine != null ? e.HitTestResult.DocumentLine.Index : -1;
        // fire off top event
        OnMarginClicked(new CyMarginClickedEventArgs(this, line + 1, e.Button, e.Clicks, e.X, e.Y, e.Delta));
      }
      if (e.HitTestResult.Target == SyntaxEditorHitTestTarget.Text)
      {
        if (e.Button == MouseButtons.Right)
        {
          // The debug items are shown only for the duration of the menu and then hidden again, so
          // they appear only while the debugger is ready.
          ShowDebugMenuOptions(e.Location);
          m_popupMenu.Show(m_editor, e.Location);
          HideDebugMenuOptions();
        }
        else if (e.Button == MouseButtons.Left && e.Clicks % 3 == 0) // Triple click
        {
          e.ResetClickCount = true;
          e.Cancel = true;

          int line = m_editor.Caret.EditPosition.Line;
          // On every line but the last, the selection ends at the start of the next line and so
          // includes the line break. The last line has no next line, so the selection ends at its
          // final character.
          if (line < m_editor.Document.Lines.Count - 1)
          {
            m_editor.SelectedView.Selection.SelectRange(new EditPositionRange(line, 0, line + 1, 0),
              SelectionModes.Default);
          }
          else
          {
            m_editor.SelectedView.Selection.SelectRange(new EditPositionRange(line, 0, line, m_editor.Document.Lines[line].Length),
              SelectionModes.Default);
          }
        }
      }
    }

    /// <summary> Raises the <see cref="MarginClicked"/> event. </summary>
    /// <param name="e"></param>
    protected virtual void OnMarginClicked(CyMarginClickedEventArgs e)
    {
      CyBasic.RaiseEvent(m_marginClicked, this, e, m_lock);
    }

    /// <summary> An event that is raised whenever the document's text changes. </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void m_editor_DocumentTextChanged(object sender, DocumentModificationEventArgs e)
    {
      m_indicatorsMayBeDirty = true;
      m_userInterfaceUpdatePending = true;
    }

    /// <summary> This method validates that indicators are still in the correct position. It is called when the
    /// application has been idle for a certain amount of time. It may be optimal to run this only when the document
    /// is modified, but as of right now this seems to be the only way to keep indicators in the correct position.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void m_framework_Idle(object sender, EventArgs e)
    {
      // Status-bar line, column and overwrite mode are published only for the document that is
      // currently selected, so a background editor never overwrites them.
      if (object.ReferenceEquals(this, m_framework.SelectedDocument))
      {
        EditPosition ePos = m_editor.Caret.EditPosition;
        int line = ePos.Line;
        int column = m_editor.Caret.EditPosition.Character;

        Editors.CyFileEditorFactory.LineNumber = line + 1;
        Editors.CyFileEditorFactory.ColumnNumber = column + 1;
        Editors.CyFileEditorFactory.OverwriteMode = m_editor.OverwriteMode;

        // The find/replace manager is told about caret moves only when line or column actually
        // changed since the last idle tick, not on every tick.
        if (m_previosCursorPos.Line != line || m_previosCursorPos.Character != column)
        {
          OnSelectionInfoChanged(EventArgs.Empty);
          m_previosCursorPos = new EditPosition(line, column);
        }
      }

      if (m_userInterfaceUpdatePending)
      {
        m_userInterfaceUpdatePending = false;
        CyBasic.RaiseEvent(UserInterfaceUpdate, this, EventArgs.Empty);
      }

      // The flag is cleared before the scan, so an edit made during the scan sets it again and
      // triggers one more pass on the next idle tick.
      if (m_indicatorsMayBeDirty == true)
      {
        m_indicatorsMayBeDirty = false;
        List<CyPair<ICyMarginIndicator, int>> moves = new List<CyPair<ICyMarginIndicator, int>>();

        List<CyLineIndicator> removes = new List<CyLineIndicator>();
        CyDictionary<CySpanIndicator, bool> removesMap = new CyDictionary<CySpanIndicator, bool>();
       
        // Rebuilds indicator state after text edits, at most once per idle tick. Each line
        // indicator is either dropped, when the editor no longer holds it, or moved to its current
        // one-based line. Each span indicator is dropped when it is in no layer or its range has
        // shrunk to zero length, and otherwise moved when its line differs. Moves are applied
        // first, then removals, so a move never acts on an indicator that has already been removed
        // from the lists.
        foreach(CyLineIndicator lineIndicator in m_line_indicators)
        {
          LineIndicator line_ind = lineIndicator;
          
          ICyMarginIndicator ind = lineIndicator.MarginIndicator;
          
          // The editor keeps zero-based line indexes and the margin indicators use one-based line
          // numbers, so an indicator on document line index 4 is reported as line 5.
          int actual_line = line_ind.DocumentLineIndex + 1;
          
          // An indicator that the editor no longer holds, for example because its line was
          // deleted, is removed from the document manager at once. It is removed from the local
          // list only after the loop, since the list cannot change while it is being enumerated.
          if (!m_editor.Document.LineIndicators.Contains(line_ind) )
          {
            m_framework.DocumentManager.RemoveIndicator(ind);
            removes.Add(lineIndicator);
          }
          else if(lineIndicator.MarginIndicator.LineNumber != actual_line)
            moves.Add(new CyPair<ICyMarginIndicator, int>(ind, actual_line));
        }

        /// This has special logic because the Acitpro editor does not include a way to get the line
        /// number of a a span indicator. To get around this we have to track of document line index and document line offset.
        /// If the document line index is not the same it implies that text has been inserted or removed above the indicator,
        /// which necessitates a remove and an add at the new line number. The same logic applies to the document line offset,
        /// but it is performed for removing text below the indicator. Finally, since both cases must be performed the
        /// spans must be removed last, otherwise if you move the on indicator so that it is on the same line as the other
        /// you will remove them both.
        foreach(CySpanIndicator spanIndicator in m_span_indicators)
        {
          ICyMarginIndicator ind = spanIndicator.SpanIndicator;          
      
          // A span counts as removed unless at least one span indicator layer still holds it.
          bool indicatorRemoved = true;
          /// First, make sure the indicator is still in one of the span indicator
          /// layers of the document. If it is not this new span will need to be
          /// removed from the list of cyspanindicatorlayers
          foreach(SpanIndicatorLayer layer in m_editor.Document.SpanIndicatorLayers)
          {
            if(layer.Contains(spanIndicator))
              indicatorRemoved = false;
          }

          if(indicatorRemoved == true) removesMap.Add(spanIndicator, true);
          else
          {
            /// Resolve how the indicator is detected to move to a new line, when relevant.
            TextRange range = spanIndicator.TextRange;
            // A range of zero length means the text under the span was deleted, so the indicator
            // is treated as gone rather than moved.
            if (range.IsZeroLength) removesMap.Add(spanIndicator, true);
            else
            {
              int lineNumber = spanIndicator.SpanIndicator.LineNumber;
              // The span's line is derived from the line holding the first offset of its range,
              // converted to one-based numbering.
              int actual_line = m_editor.Document.Lines.IndexOf(spanIndicator.TextRange.FirstOffset) + 1;

              if(lineNumber != actual_line)
              {
                  moves.Add(new CyPair<ICyMarginIndicator, int>(ind, actual_line));
              }
            }
          }
        }
        
        foreach(CyPair<ICyMarginIndicator, int> move in moves)
        {
          m_framework.DocumentManager.MoveIndicator(move.First, move.Second);
        }

        foreach(CyLineIndicator remove in removes)
        {
          m_line_indicators.Remove(remove);
        }

        /// Now we remove the span indicators that were found to be no longer relevant.
        foreach(CySpanIndicator spanIndicator in removesMap.Keys)
        {
          // Every entry is added with the value true, so this branch always runs and removes the
          // indicator from both the document manager and the local list.
          if(removesMap[spanIndicator] == true)
          {
            m_framework.DocumentManager.RemoveIndicator(spanIndicator.SpanIndicator);
            if(m_span_indicators.Contains(spanIndicator))
              m_span_indicators.Remove(spanIndicator);
          }
          else
          {
            m_span_indicators.Remove(spanIndicator);
          }
        }
      }
    }

    
    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        if (m_incrementalSearchMessage != null) m_incrementalSearchMessage.Dispose();
        if(m_prjResolver != null) m_prjResolver.Dispose();
        m_editor.ViewMouseHover -= new EditorViewMouseEventHandler(m_editor_ViewMouseHover);
        m_editor.MouseMove -= new MouseEventHandler(m_editor_MouseMove);
        m_editor.ViewVerticalScroll -= new EditorViewEventHandler(m_editor_ViewVerticalScroll);
        m_editor.DocumentTextChanged -= new DocumentModificationEventHandler(m_editor_DocumentTextChanged);
        m_framework.Idle -= new EventHandler(m_framework_Idle);
        FileEditorSettings.PropertyChanged -= Default_PropertyChanged;
        m_editor.ViewMouseDown -= new EditorViewMouseEventHandler(m_editor_ViewMouseDown);
        m_editor.IncrementalSearch -= new IncrementalSearchEventHandler(m_editor_IncrementalSearch);
        m_framework.UnregisterAllCommandHandlers(this);
        m_popupMenu.Dispose();
        m_editor.Dispose();
        m_debuggerProvider = null;
      }
      base.Dispose(disposing);
    }

    #region View Settings
    /// <summary> Sets editor to show whitespace or not depending on settings </summary>
    /// <param name="setting">a boolean that signifies whether or not to show the whitespace</param>
    private void SetVisibleWhiteSpace(bool setting)
    {
      m_editor.WhitespaceSpacesVisible = setting;
      m_editor.WhitespaceTabsVisible = setting;
      FileEditorSettings.ViewWhiteSpace = setting;
    }

    /// <summary> Shows and updates the incremental search string on the documents status bar </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void m_editor_IncrementalSearch(object sender, IncrementalSearchEventArgs e)
    {
      switch (e.EventType)
      {
        case IncrementalSearchEventType.Start:
          // A status section is created when the search starts and disposed when it stops, so
          // Update assumes that Start has already run.
          m_incrementalSearchMessage = new CyStatusBarMessageSection(m_framework, "Incremental Search: ");
          break;
        case IncrementalSearchEventType.Update:
          // An empty search text shows no "not found" note, even with no results.
          if (m_editor.SelectedView.FindReplace.IncrementalSearch.FindText.Length == 0 ||
            e.ResultSet.Count > 0)
            m_incrementalSearchMessage.Text = "Incremental Search: " + m_editor.SelectedView.FindReplace.IncrementalSearch.FindText;
          else
            m_incrementalSearchMessage.Text = "Incremental Search: " + m_editor.SelectedView.FindReplace.IncrementalSearch.FindText + " (not found)";
          break;
        case IncrementalSearchEventType.Stop:
          m_incrementalSearchMessage.Dispose();
          break;
      }
    }

    /// <summary> Translates the current id (int) and offset, according to find conditions. </summary>
    /// <param name="curId">the current id</param>
    /// <param name="curOffset">the current offset</param>
    /// <param name="id">the id to return</param>
    /// <param name="startOffset">the offset to return</param>
    private void TranslateHiddenText(object curId, int curOffset, out object id, out int startOffset)
    {
      id = curId;
      startOffset = curOffset;
      // Search rows are zero-based line numbers. When hidden text is excluded, a start inside a
      // collapsed node is moved past the node in a downward search, or to its start in an upward
      // one.
      if (!m_cfg.SearchHiddenEnabled)
      {
        /// Translation to hidden outlining text occurs here
        int line = (int)id;
        OutliningNode node;
        DocumentPosition pos = new DocumentPosition((int)id, startOffset);
        if (m_cfg.Direction == CyAutoFwkFindReplaceDirection.Up)
          pos = m_editor.Document.OffsetToPosition(m_editor.Document.Lines[(int)id].StartOffset);
        int checkOff = m_editor.Document.PositionToOffset(pos);
        if (m_editor.Document.Outlining.RootNode.TextRange.Contains(checkOff))
        {
          var passedNodeOffset = m_editor.Document.PositionToOffset(pos);
          node = m_editor.Document.Outlining.RootNode.FindNodeRecursive(passedNodeOffset);
          if (node != null)
          {
            if (node.Expanded == false)
            {
              if (m_cfg.Direction == CyAutoFwkFindReplaceDirection.Down)
              {
                DocumentPosition endPos = m_editor.Document.OffsetToPosition(node.EndOffset);
                id = endPos.Line;
                startOffset = endPos.Character;
                return;
              }
              else
              {
                DocumentPosition startPos = m_editor.Document.OffsetToPosition(node.StartOffset);
                id = startPos.Line;
                startOffset = startPos.Character;
                return;
              }
            }
          }
        }

        // Rows wrap: past the last line goes to line 0, and below 0 goes to the last line.
        if (m_cfg.Direction == CyAutoFwkFindReplaceDirection.Down)
        {
          if (line >= m_editor.Document.Lines.Count)
            line = 0;
        }
        else if (line < 0)
          line = m_editor.Document.Lines.Count - 1;

        id = line;
      }
    }

    /// <summary> All settings properties changed will call this method </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void Default_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      switch (e.PropertyName)
      {
          case "TabSize":
              pvt_SyntaxEditor.Document.TabSize = FileEditorSettings.TabSize;
              break;
          case "ShowLineNumbers":
              pvt_SyntaxEditor.LineNumberMarginVisible = FileEditorSettings.ShowLineNumbers;
              break;
          case "ColumnGuideEnabled":
          case "ColumnGuideLoocation":
        pvt_SyntaxEditor.ColumnGuides.Clear();
        if (FileEditorSettings.ColumnGuideEnabled)
          pvt_SyntaxEditor.ColumnGuides.Add(new ColumnGuide(ColumnGuideValueType.AbsoluteCharacter, FileEditorSettings.ColumnGuideLoocation, SystemColors.ControlDark));
        pvt_SyntaxEditor.Invalidate();
        break;
          case "SoftTabs_v1":
              pvt_SyntaxEditor.Document.AutoConvertTabsToSpaces = FileEditorSettings.SoftTabs_v1;
              break;
          case "HighlightLineEnabled_v1":
              pvt_SyntaxEditor.CurrentLineHighlightingVisible = FileEditorSettings.HighlightLineEnabled_v1;
        pvt_SyntaxEditor.Invalidate();
        break;
      case "SavedLineModificationColor":
        pvt_SyntaxEditor.RendererResolved.LineModificationMarkingSavedColor = FileEditorSettings.SavedLineModificationColor;
        pvt_SyntaxEditor.Invalidate();
        break;
      case "UnsavedLineModificationColor":
        pvt_SyntaxEditor.RendererResolved.LineModificationMarkingUnsavedColor = FileEditorSettings.UnsavedLineModificationColor;
        pvt_SyntaxEditor.Invalidate();
        break;
      case "FontSize":
        SetFontSize();
        break;
      }
    }

    /// <summary> Sets the font size </summary>
    private void SetFontSize()
    {
      // Only the size changes; the font family stays as it is.
      m_editor.Font = new Font(m_editor.Font.FontFamily, FileEditorSettings.FontSize);
      m_editor.Invalidate();
    }
    #endregion

    #region Edit Menu functions
    # region Edit Command Functions
    /// <summary> Handles the event raised when the command UndoClicked is activated. This method
    /// undoes the last edit. </summary>
    /// <param name="sender">The object that invoked this method.</param>
    /// <param name="e">The arguments used to evaluate the command.</param>
    private void UndoClicked(object sender, CyCommandClickedEventArgs e)
    {
      Undo();
    }

    /// <summary> Handles the event raised when the command RedoClicked is activated. This method
    /// redoes the last undone edit. </summary>
    /// <param name="sender">The object that invoked this method.</param>
    /// <param name="e">The arguments used to evaluate the command.</param>
    private void RedoClicked(object sender, CyCommandClickedEventArgs e)
    {
      Redo();
    }

    /// <summary> Handles the event raised when the command CutClicked is activated. This method
    /// cuts selected text for later pasting. </summary>
    /// <param name="sender">The object that invoked this method.</param>
    /// <param name="e">The arguments used to evaluate the command.</param>
    private void CutClicked(object sender, CyCommandClickedEventArgs e)
    {
      Cut();
    }

    /// <summary> Handles the event raised when the command Print is activated. This method
    /// opens a modal printing dialog to print the current file </summary>
    /// <param name="sender">The object that invoked this method.</param>
    /// <param name="e">The arguments used to evaluate the command.</param>
    private void FilePrintClicked(object sender, CyCommandClickedEventArgs e)
    {
      PrintFile(true, true);
    }

    /// <summary> Handles the event raised when the command PrintPreview is activated. This method
    /// opens up a print preview of the current file </summary>
    /// <param name="sender">The object that invoked this method.</param>
    /// <param name="e">The arguments used to evaluate the command.</param>
    private void FilePrintPreviewClicked(object sender, CyCommandClickedEventArgs e)
    {
      PrintPreview();
    }

    /// <summary> Handles the event raised when the command PrintPageSetup is activated. This method
    /// opens up a print page setup window </summary>
    /// <param name="sender">The object that invoked this method.</param>
    /// <param name="e">The arguments used to evaluate the command.</param>
    private void PrintPageSetupClicked(object sender, CyCommandClickedEventArgs e)
    {
      if (CyPrintDocumentHelper.CanPerformPrinterAction(m_editor.PrintSettings.PrintDocument))
      {
        using (PageSetupDialog pageWindow = new PageSetupDialog())
        {
          m_editor.PrintSettings.PrintDocument.DocumentName = this.FileName;
          pageWindow.Document = m_editor.PrintSettings.PrintDocument;
          pageWindow.ShowDialog();
        }
      }
    }

    /// <summary> Handles the event raised when the command CopyClicked is activated. This methods
    /// copies selected text. </summary>
    /// <param name="sender">The object that invoked this method.</param>
    /// <param name="e">The arguments used to evaluate the command.</param>
    private void CopyClicked(object sender, CyCommandClickedEventArgs e)
    {
      Copy();
    }

    /// <summary> Handles the event raised when the command PasteClicked is activated. This methods
    /// pastes text from the clipboard into the document. </summary>
    /// <param name="sender">The object that invoked this method.</param>
    /// <param name="e">The arguments used to evaluate the command.</param>

    private void PasteClicked(object sender, CyCommandClickedEventArgs e)
    {
      Paste();
    }

    /// <summary> Handles the event raised when the command DeleteClicked is activated. This methods
    /// deletes the selected text </summary>
    /// <param name="sender">The object that invoked this method.</param>
    /// <param name="e">The arguments used to evaluate the command.</param>
    private void DeleteClicked(object sender, CyCommandClickedEventArgs e)
    {
      Delete();
    }

    /// <summary> Handles the event raised when the command SelectAllClicked is activated. This methods
    /// selects all of the text in the document. </summary>
    /// <param name="sender">The object that invoked this method.</param>
    /// <param name="e">The arguments used to evaluate the command.</param>
    private void SelectAllClicked(object sender, CyCommandClickedEventArgs e)
    {
      SelectAll();
    }

    /// <summary> Handles the event raised when the command GoToClicked is activated. This methods
    /// opens up the go to dialog to go to a line </summary>
    /// <param name="sender">The object that invoked this method.</param>
    /// <param name="e">The arguments used to evaluate the command.</param>
    private void GoToClicked(object sender, CyCommandClickedEventArgs e)
    {
        int lineNumber;
        if (CyDocumentManager.DisplayGoToUI(this.pvt_SyntaxEditor.Caret.DocumentPosition.Line + 1, pvt_SyntaxEditor.Document.Lines.Count, out lineNumber))
        {
            // Entries beyond the end go to the last line, and 0 goes to line 1.
            if (lineNumber > pvt_SyntaxEditor.Document.Lines.Count)
            {
                GoTo(0, pvt_SyntaxEditor.Document.Lines.Count);
            }
            else if (lineNumber == 0)
                GoTo(0, 1);
            else
                GoTo(0, lineNumber);
        }
    }

    /// <summary> Handles the event raised when the command IncreaseLineIndent is activated. This methods
    /// Increases the indentation of the current line </summary>
    /// <param name="sender">The object that invoked this method.</param>
    /// <param name="e">The arguments used to evaluate the command.</param>
    private void IncreaseLineIndent(object sender, CyCommandClickedEventArgs e)
    {
      IncreaseLineIndent();
    }

    /// <summary> Handles the event raised when the command DecreaseLineIndent is activated. This methods
    /// decreases the indentation of the current line </summary>
    /// <param name="sender">The object that invoked this method.</param>
    /// <param name="e">The arguments used to evaluate the command.</param>
    private void DecreaseLineIndent(object sender, CyCommandClickedEventArgs e)
    {
      DecreaseLineIndent();
    }

    /// <summary> Handles the event raised when the command UnTabifyDocument is activated. This methods
    /// untabifies the selected lines </summary>
    /// <param name="sender">The object that invoked this method.</param>
    /// <param name="e">The arguments used to evaluate the command.</param>
    private void UnTabifyDocument(object sender, CyCommandClickedEventArgs e)
    {
      UntabifySelectedLines();
    }

    /// <summary> Handles the event raised when the command TabifySelection is activated. This methods
    /// tabifies the selected lines </summary>
    /// <param name="sender">The object that invoked this method.</param>
    /// <param name="e">The arguments used to evaluate the command.</param>
    private void TabifySelection(object sender, CyCommandClickedEventArgs e)
    {
      TabifySelectedLines();
    }

    /// <summary> Handles the event raised when the command SelectionToUppercase is activated. This methods
    /// changes the selected text to uppercase </summary>
    /// <param name="sender">The object that invoked this method.</param>
    /// <param name="e">The arguments used to evaluate the command.</param>
    private void SelectionToUppercase(object sender, CyCommandClickedEventArgs e)
    {
      MakeSelectedTextUppercase();
    }

    /// <summary> Handles the event raised when the command SelectionToLowercase is activated. This methods
    /// changes the selected text to lowercase </summary>
    /// <param name="sender">The object that invoked this method.</param>
    /// <param name="e">The arguments used to evaluate the command.</param>
    private void SelectionToLowercase(object sender, CyCommandClickedEventArgs e)
    {
      MakeSelectedTextLowercase();
    }

    /// <summary> Handles the event raised when the command ViewWhiteSpace is activated. This methods
    /// toggles the view of the whitespace indicators in the document </summary>
    /// <param name="sender">The object that invoked this method.</param>
    /// <param name="e">The arguments used to evaluate the command.</param>
    private void ViewWhiteSpace(object sender, CyCommandClickedEventArgs e)
    {
      if (FileEditorSettings.ViewWhiteSpace)
        SetVisibleWhiteSpace(false);
      else
        SetVisibleWhiteSpace(true);
    }

    /// <summary> Sets the editor into incremental search mode </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void IncrementalSearch(object sender, CyCommandClickedEventArgs e)
    {
      m_editor.SelectedView.FindReplace.IncrementalSearch.PerformSearch(false);
    }

    /// <summary> Toggles the display highlightment of the current line </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void HighlightCurrentLine(object sender, CyCommandClickedEventArgs e)
    {
      m_editor.CurrentLineHighlightingVisible = !m_editor.CurrentLineHighlightingVisible;
    }

    /// <summary> Comments the selected text in the document </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void CommentSelection(object sender, CyCommandClickedEventArgs e)
    {
      CommentSelectedText();
    }

    /// <summary> Uncomments the selected text in the document </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void UncommentSelection(object sender, CyCommandClickedEventArgs e)
    {
      UncommentSelectedText();
    }

    /// <summary> Inserts a snippet from intellisense</summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void InsertSnippet(object sender, CyCommandClickedEventArgs e)
    {
      if (m_editor.SelectedView.GetCurrentLanguageForContext().IntelliPromptCodeSnippetsSupported)
        m_editor.SelectedView.GetCurrentLanguageForContext().ShowIntelliPromptInsertSnippetPopup
          (m_editor, "Insert Snippet:", CodeSnippetTypes.Replacement);
    }

    /// <summary> Surrounds text with a snippet</summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void SurroundSnippet(object sender, CyCommandClickedEventArgs e)
    {
      if (m_editor.SelectedView.GetCurrentLanguageForContext().IntelliPromptCodeSnippetsSupported)
        m_editor.SelectedView.GetCurrentLanguageForContext().ShowIntelliPromptInsertSnippetPopup
          (m_editor, "Insert Snippet:", CodeSnippetTypes.Surround);
    }

    /// <summary> Toggles the outlining expansion of the current outline node </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void ToggleOutliningExpansion(object sender, CyCommandClickedEventArgs e)
    {
      OutliningNode node = m_editor.Document.Outlining.RootNode.FindNodeRecursive(m_editor.Caret.Offset);
      if (node != null)
        node.ToggleExpansion();
    }

    /// <summary> Collapses or expands all outline nodes of the document </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void ToggleAllOutlining(object sender, CyCommandClickedEventArgs e)
    {
      bool rootExpanded = true;
      // A file with no outlining nodes counts as expanded, so toggling collapses everything.
      if (m_editor.Document.Outlining.RootNode.Count > 0)
        rootExpanded = m_editor.Document.Outlining.RootNode[0].Expanded;
      // The node at the caret decides the direction when there is one; otherwise the first
      // top-level node decides.
      OutliningNode node = m_editor.Document.Outlining.RootNode.FindNodeRecursive(m_editor.Caret.Offset);
      if (node != null)
        rootExpanded = node.Expanded;

      if (rootExpanded == true)
        m_editor.Document.Outlining.RootNode.CollapseDescendants();
      else
        m_editor.Document.Outlining.RootNode.ExpandDescendants();
    }

    /// <summary> Stops outlining </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void StopOutlining(object sender, CyCommandClickedEventArgs e)
    {
      m_editor.Document.Outlining.Clear();
      m_editor.Document.Outlining.Mode = OutliningMode.Manual;
      m_editor.RefreshOutlining();
    }

    /// <summary> Starts outlining </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void StartOutlining(object sender, CyCommandClickedEventArgs e)
    {
        m_editor.Document.Outlining.Mode = OutliningMode.Automatic;
    }
    # endregion Edit Command Functions


    #endregion

    #endregion

    #region ICyLocDocument Members

    /// <summary> This function retieves all the lines in a document </summary>
    /// <returns>a list os strings that together makes up the entire document</returns>
    public DocumentLineCollection GetLines()
    {
      return m_editor.Document.Lines;
    }
    /// <summary> Replaces the text starting at the given offset with the given text. </summary>
    /// <param name="startOffset"></param>
    /// <param name="replaceText"></param>

    public void Replace(int startOffset, string replaceText)
    {
      // The range replaced is exactly as long as the new text, so this overwrites characters in
      // place and does not insert.
      m_editor.Document.ReplaceText(DocumentModificationType.Paste,
        new TextRange(startOffset, startOffset + replaceText.Length), replaceText);
    }
    #endregion
    #region ICyDocument Members
    /// <summary> A factory method to create an automation proxy instance </summary>
    /// <returns></returns>
    protected override ICyAutoFwkDoc CreateAutomationProxy()
    {
      return new Editors.CyAutoFwkTextDoc(m_framework, this);
    }

    /// <summary> Goes to the given column at the given row </summary>
    /// <param name="column"></param>
    /// <param name="row"></param>
    public override void GoTo(int column, int row)
    {
      // Rows are one-based and clamped to the last line; row 0 or a negative column does nothing.
      if (row > m_editor.Document.Lines.Count)
      {
        row = m_editor.Document.Lines.Count;
      }
      if (column >= 0 && row > 0)
        m_editor.Caret.Offset = m_editor.Document.PositionToOffset(new DocumentPosition(row - 1, column));
    }

    /// <summary> Saves the document if it has been modified. </summary>
    public override void Save()
    {
      // A document that was never written to disk is saved even when unmodified, so its file gets
      // created.
      if (IsModified || !File.Exists(this.CanonicalName))
      {
        if (!string.IsNullOrEmpty(this.CanonicalName))
        {
          CyErr err = SaveFile(false);
          if (err.IsNotOk)
          {
            edt.CannotSaveFile(CyApp.CurrentMsgMgr, this.CanonicalName, err.Message);
          }
        }
        else
        {
          m_framework.DocumentManager.SaveAs(this);
        }
      }
    }

    /// <summary> Fills the proper fields of the CyAutoFwkSaveAsInfo structure </summary>
    /// <returns></returns>
    public override CyAutoFwkSaveAsInfo GetSaveAsInfo()
    {
      CyAutoFwkSaveAsInfo info = null;

      SaveFileDialogWithEncoding dlg = new SaveFileDialogWithEncoding();
      dlg.DefaultExt = m_defaultExtension;
      // An "All files" choice is always appended after the mode-specific filter.
      dlg.Filter = m_fileFilter + "|All files (*.*)|*.*";
      dlg.FileName = this.FileName != null ? ShortName : "*" + m_defaultExtension;
      // The dialog falls back to UTF-8 when the current text cannot be written in the file's
      // present encoding.
      dlg.FileEncoding = CanSaveInEncoding(m_encoding) ? m_encoding : System.Text.Encoding.UTF8;

      if (dlg.ShowDialog() == DialogResult.OK)
      {
        info = new CyAutoFwkSaveAsInfo()
        {
          FileName = dlg.FileName,
          FileEncoding = dlg.FileEncoding
        };
      }

      return info;
    }

    /// <summary> The save-as information for a given name, in the file's present encoding. </summary>
    public override CyAutoFwkSaveAsInfo GetSaveAsInfo(string canonicalName)
    {
      return new CyAutoFwkSaveAsInfo()
      {
        FileName = canonicalName,
        FileEncoding = CanSaveInEncoding(m_encoding) ? m_encoding : System.Text.Encoding.UTF8
      };
    }

    /// <summary> Saves the file with a new name </summary>
    public override CyAutoErr SaveAs(CyAutoFwkSaveAsInfo info)
    {
      CyErr err;
      CyApp app = CyApp.GetCurrentApp();
      string canonical = app.PathUtil.CreateCanonical(info.FileName, app.InstallLocation, out err);

      // A new path marks the document modified, so the save below writes it even if the text is
      // unchanged.
      if (canonical != this.CanonicalName)
      {
        this.CanonicalName = canonical;
        m_editor.Document.Modified = true;
      }

      bool reload = false;
      // A changed encoding forces a reload after saving, so the displayed text matches the bytes
      // written in the new encoding.
      if (!m_encoding.Equals(info.FileEncoding))
      {
        m_encoding = info.FileEncoding;
        m_editor.Document.Modified = true;
        reload = true;
      }

      m_encodingSetToDefault = false;

      err = SaveFile(reload);
      if (err.IsNotOk)
      {
        edt.CannotSaveFile(app.MessageManager, this.CanonicalName, err.Message);
      }

      // Save errors are reported to the user here, and the automation result is Ok regardless of
      // the outcome.
      return CyAutoErr.Ok;
    }

    private CyErr SaveFile(bool forceReload)
    {
      CyErr err = CyErr.OK;
      try
      {
        bool editorUnableToSave = false;
        bool editorSavedWithChangedEncoding = false;

        // UTF-8 can encode every character, so the prompt appears only for other encodings that
        // cannot represent the current text. YES switches to UTF-8 without a BOM, NO saves anyway
        // in the chosen encoding and then reloads, and CANCEL or any other answer skips the save.
        if (!CanSaveInEncoding(m_encoding) && m_encoding.CodePage != Encoding.UTF8.CodePage)
        {
          CyStsMsgDisp.CyDialogResult result = edt.InsufficientCharset(CyApp.CurrentMsgMgr, m_encoding.EncodingName, CanonicalName);            

          if (result == CyStsMsgDisp.CyDialogResult.YES)
          {
            m_encoding = new UTF8Encoding(false, false);
          }
          else if (result == CyStsMsgDisp.CyDialogResult.CANCEL)
          {
            editorUnableToSave = true;
          }
          else if (result == CyStsMsgDisp.CyDialogResult.NO)
          {
            editorSavedWithChangedEncoding = true;
          }
          else
          {
            editorUnableToSave = true;
          }
        }

        if (!editorUnableToSave)
        {
          // Modified is cleared and the write time is recorded only after a successful write, so a
          // failed save leaves the document dirty.
          m_editor.Document.SaveFile(CanonicalName, m_encoding, m_lineTerminator);
          m_editor.Document.Modified = false;
          err = CyFile.GetLastWriteTime(CanonicalName, out m_lastModifiedTime);

          // A reload after an encoding change re-reads the file as it now sits on disk, so
          // characters replaced during encoding become visible in the editor.
          if (editorSavedWithChangedEncoding || forceReload)
          {
            /// This is done so that the outlining nodes expand and collapse correctly.
            LoadFile(CanonicalName);
          }
        }
      }
      catch (Exception ex)
      {
        err = new CyErr(ex);
      }

      return err;
    }

    private bool CanSaveInEncoding(Encoding encoding)
    {
      // The encoding is cloned with a throwing fallback, so characters that cannot be represented
      // raise an error instead of being silently replaced. The clone leaves the stored encoding
      // unchanged.
      Encoding encoding1 = (Encoding)encoding.Clone();
      encoding1.EncoderFallback = EncoderFallback.ExceptionFallback;

      try
      {
        // A trial save to Stream.Null runs the full encoding without touching the disk. The cost
        // grows with document size.
        m_editor.Document.SaveFile(Stream.Null, encoding1, m_lineTerminator);
        return true;
      }
      catch (EncoderFallbackException)
      {
        return false;
      }
    }

    /// <summary> A property that returns the modified status of the text editor </summary>
    public override bool IsModified { get { return m_editor != null && m_editor.Document != null && m_editor.Document.Modified; } }
    public override bool ValidAsRecentFile() { return true; }
    /// <summary> A property that returns the mode of the text editor </summary>
    public override string Mode { get { return m_mode; } }
    /// <summary> Reloads the file into the text editor </summary>
    public override void ReloadFile()
    {
      LoadFile(CanonicalName);
    }
    /// <summary> A property that returns the timestamp on the file </summary>
    public override DateTime TimeStamp { get { return m_lastModifiedTime; } }
    #endregion

    #region ICyLocDocument Region
    private void ParseDocLoc(CyDocLoc location, out int line, out int col)
    {
      // The language resolves locations of its own kind (report sections by name).
      CyDynamicOutliningLanguage lang = m_editor.Document.Language as CyDynamicOutliningLanguage;
      if (lang != null)
      {
        CyFileLocation0 loc = lang.FindDocLoc(location, m_editor.Document);
        line = loc.Line + 1;
        col = loc.Column;
        return;
      }
      CyDocLoc.ParseTextFileDocLoc(location, out line, out col);
    }

    /// <summary> Goto the selected locations </summary>
    /// <param name="locations"></param>
    public void GoToLocs(IList<CyDocLoc> locations)
    {
      // Only the first location is used, and an empty list does nothing.
      if (locations.Count < 1)
        return;
      CyDocLoc doc = locations[0];
      int line, col;
      ParseDocLoc(doc, out line, out col);
      GoTo(col, line);
    }

    /// <summary> Show the selected locations </summary>
    /// <param name="locations"></param>
    public void ShowLocs(IList<CyDocLoc> locations)
    {
    }

    /// <summary> Hide the selected locations </summary>
    /// <param name="locations"></param>
    public void HideLocs(IList<CyDocLoc> locations)
    {
    }

    /// <summary> Goes to the range of locations that are given </summary>
    /// <param name="begin"></param>
    /// <param name="end"></param>
    public void GoToLocRange(CyDocLoc begin, CyDocLoc end)
    {
      int lineB, colB, lineE, colE;
      ParseDocLoc(begin, out lineB, out colB);
      ParseDocLoc(end, out lineE, out colE);

      m_editor.SelectedView.Selection.SelectRange(new EditPositionRange(lineB, colB, lineE, colE));
    }

    /// <summary> Clears the selections made page </summary>
    public void ClearSelections()
    {
    }
    #endregion

    #region IZalroViogingClient members
    void IGarneZaClient.AttachProvider(IGarneZaProvider provider)
    {
      CyApp app = CyApp.GetCurrentApp();
      if (!app.IsGraphical)
        return;
      // Attaching the same provider again, or a provider that rejects this file's extension, does
      // nothing, so the links cannot be inserted twice.
      if ((m_debuggerProvider != provider) && provider.ValidExtension(this.CanonicalName))
      {
        m_debuggerProvider = provider;
        
        // The commands and links are static and shared by every editor, so they are built once, on
        // the first attach. Later editors only insert the shared links into their own menu.
        if (m_debugAddWatchCmd == null)
        {
          m_debugAddWatchCmd = CyButtonCommand.Obtain(m_framework, DebugAddWatch, CyEditorResources.DebugAddWatch,
            m_debuggerProvider.AddWatchIcon.Second, m_debuggerProvider.AddWatchIcon.First);
          m_debugAddWatchCmd.CanCustomizeCreate = false;

          m_debugRunToCursorCmd = CyButtonCommand.Obtain(m_framework, DebugRunToCursor, CyEditorResources.DebugRunCursor,
          m_debuggerProvider.RunToInstrIcon.Second, m_debuggerProvider.RunToInstrIcon.First);
          m_debugRunToCursorCmd.CanCustomizeCreate = false;

          m_debugSetNextInstructionCmd = CyButtonCommand.Obtain(m_framework, DebugSetNextInstruction, CyEditorResources.DebugSetNextInsn,
            m_debuggerProvider.SetNextInstrIcon.Second, m_debuggerProvider.SetNextInstrIcon.First);
          m_debugSetNextInstructionCmd.CanCustomizeCreate = false;

          m_debugInsertBreakpointCmd = CyButtonCommand.Obtain(m_framework, DebugInsertBreakpoint, CyEditorResources.DebugInsBreak,
            m_debuggerProvider.SetBreakpointIcon.Second, m_debuggerProvider.SetBreakpointIcon.First);
          m_debugInsertBreakpointCmd.CanCustomizeCreate = false;

          m_debugInsertTempBreakpointCmd = CyButtonCommand.Obtain(m_framework, DebugInsertTempBreakpoint, CyEditorResources.DebugTempBreak,
            m_debuggerProvider.SetTempBreakpointIcon.Second, m_debuggerProvider.SetTempBreakpointIcon.First);
          m_debugInsertTempBreakpointCmd.CanCustomizeCreate = false;

          m_debugWatchPointMenuCmd = CyPopupButtonCommand.Obtain(m_framework, DebugAddWatchPoint, CyEditorResources.DebugAddWatchPoint,
            m_debuggerProvider.WatchpointIcon.Second, m_debuggerProvider.WatchpointIcon.First);
          m_debugWatchPointMenuCmd.CanCustomizeCreate = false;

          m_debugAddReadWatchPtCmd = CyButtonCommand.Obtain(m_framework, DebugAddReadWatchPoint, CyEditorResources.DebugAddReadWatchPoint,
            m_debuggerProvider.WatchpointReadIcon.Second, m_debuggerProvider.WatchpointReadIcon.First);
          m_debugAddReadWatchPtCmd.CanCustomizeCreate = false;

          m_debugAddWriteWatchPtCmd = CyButtonCommand.Obtain(m_framework, DebugAddWriteWatchPoint, CyEditorResources.DebugAddWriteWatchPoint,
            m_debuggerProvider.WatchpointWriteIcon.Second, m_debuggerProvider.WatchpointWriteIcon.First);
          m_debugAddWriteWatchPtCmd.CanCustomizeCreate = false;

          m_debugAddAccessWatchPtCmd = CyButtonCommand.Obtain(m_framework, DebugAddAccessWatchPoint, CyEditorResources.DebugAddAccessWatchPoint,
            m_debuggerProvider.WatchpointAccessIcon.Second, m_debuggerProvider.WatchpointAccessIcon.First);
          m_debugAddAccessWatchPtCmd.CanCustomizeCreate = false;

          m_debugInsertBreakpointLink = m_debugInsertBreakpointCmd.CreateCommandLink(true);
          m_debugInsertTempBreakpointLink = m_debugInsertTempBreakpointCmd.CreateCommandLink(false);
          m_debugAddWatchLink = m_debugAddWatchCmd.CreateCommandLink(false);
          m_debugRunToCursorLink = m_debugRunToCursorCmd.CreateCommandLink(false);
          m_debugSetNextInstructionLink = m_debugSetNextInstructionCmd.CreateCommandLink(false);
          m_debugWatchPointMenu = new BarPopupButtonLink(m_debugWatchPointMenuCmd);
          m_debugAddReadWatchPtLink = m_debugAddReadWatchPtCmd.CreateCommandLink(false);
          m_debugAddWriteWatchPtLink = m_debugAddWriteWatchPtCmd.CreateCommandLink(false);
          m_debugAddAccessWatchPtLink = m_debugAddAccessWatchPtCmd.CreateCommandLink(false);

          m_debugWatchPointMenu.CommandLinks.Add(m_debugAddReadWatchPtLink);
          m_debugWatchPointMenu.CommandLinks.Add(m_debugAddWriteWatchPtLink);
          m_debugWatchPointMenu.CommandLinks.Add(m_debugAddAccessWatchPtLink);
          m_debugWatchPointMenu.MergeAction = BarMergeAction.Append;

          // Hidden until a right-click finds the debugger ready; the right-click handler shows
          // them and hides them again.
          this.HideDebugMenuOptions();
        }

        // Debug items go at the top of the context menu in a fixed order, and the first common
        // item after them starts a new group.
        m_popupMenu.CommandLinks.Insert(0, m_debugInsertBreakpointLink);
        m_popupMenu.CommandLinks.Insert(1, m_debugInsertTempBreakpointLink);
        m_popupMenu.CommandLinks.Insert(2, m_debugWatchPointMenu);
        m_popupMenu.CommandLinks.Insert(3, m_debugAddWatchLink);
        m_popupMenu.CommandLinks.Insert(4, m_debugRunToCursorLink);
        m_popupMenu.CommandLinks.Insert(5, m_debugSetNextInstructionLink);
        m_popupMenu.CommandLinks[6].BeginAGroup = true;

        m_framework.RegisterCommandHandler(DebugAddWatch, this, DebugAddWatchClicked, true);
        m_framework.RegisterCommandHandler(DebugAddWatchPoint, this, DebugAddWatchPointClicked, true);
        m_framework.RegisterCommandHandler(DebugAddReadWatchPoint, this, DebugAddWatchPointClicked, true);
        m_framework.RegisterCommandHandler(DebugAddWriteWatchPoint, this, DebugAddWatchPointClicked, true);
        m_framework.RegisterCommandHandler(DebugAddAccessWatchPoint, this, DebugAddWatchPointClicked, true);
        m_framework.RegisterCommandHandler(DebugRunToCursor, this, DebugRunToCursorClicked, true);
        m_framework.RegisterCommandHandler(DebugSetNextInstruction, this, DebugSetNextInstructionClicked, true);
        m_framework.RegisterCommandHandler(DebugInsertBreakpoint, this, DebugInsertBreakpointClicked, true);
        m_framework.RegisterCommandHandler(DebugInsertTempBreakpoint, this, DebugInsertTempBreakpointClicked, true);
      }
    }

    void IGarneZaClient.DetachProvider()
    {
      CyApp app = CyApp.GetCurrentApp();
      if (!app.IsGraphical)
        return;
      m_framework.UnregisterCommandHandler(DebugAddWatch, this);
      m_framework.UnregisterCommandHandler(DebugAddWatchPoint, this);
      m_framework.UnregisterCommandHandler(DebugAddReadWatchPoint, this);
      m_framework.UnregisterCommandHandler(DebugAddWriteWatchPoint, this);
      m_framework.UnregisterCommandHandler(DebugAddAccessWatchPoint, this);
      m_framework.UnregisterCommandHandler(DebugRunToCursor, this);
      m_framework.UnregisterCommandHandler(DebugSetNextInstruction, this);
      m_framework.UnregisterCommandHandler(DebugInsertBreakpoint, this);
      m_framework.UnregisterCommandHandler(DebugInsertTempBreakpoint, this);

      // Removing by reference leaves the common menu items in place. The group flag set on the
      // first common item during attach stays set.
      m_popupMenu.CommandLinks.Remove(m_debugRunToCursorLink);
      m_popupMenu.CommandLinks.Remove(m_debugInsertBreakpointLink);
      m_popupMenu.CommandLinks.Remove(m_debugInsertTempBreakpointLink);
      m_popupMenu.CommandLinks.Remove(m_debugAddWatchLink);
      m_popupMenu.CommandLinks.Remove(m_debugWatchPointMenu);
      m_popupMenu.CommandLinks.Remove(m_debugSetNextInstructionLink);
      m_debuggerProvider = null;
    }

    ICyAutoDbgClient IGarneZaClient.CreateAutomationDbgClientProxy()
    {
      return new CyAutoDbgTextDocClient(m_framework, this);
    }

    /// <summary> Given a TokenIndex, grab the expression of which this token is one portion. </summary>
    /// <param name="token"></param>
    /// <param name="var"></param>
    private void GetVariable(ref int token, out string var)
    {
      var = String.Empty;

      // Returns early with an empty result unless the hovered token is an identifier or a closing
      // bracket, which can end an indexed expression.
      if (token < 0 || ("IdentifierToken" != m_editor.Document.Tokens[token].Key && m_editor.Document.GetTokenText(m_editor.Document.Tokens[token]) != "]"))
        return;

      int bracketCounter = 0;
      bool arrow = false;
      m_endOffset = m_editor.Document.Tokens[token].EndOffset;
      var = String.Empty;
      // Walks backward from the token, gathering identifiers, dots, the "->" pair and balanced
      // brackets. For a[i].b it collects "a[i].b". An opening bracket with no matching closing
      // bracket ends the walk.
      while (token >= 0)
      {
        string tokenstring = m_editor.Document.GetTokenText(m_editor.Document.Tokens[token]);

        if (tokenstring == "]")
          bracketCounter++;
        else if (tokenstring == "[")
        {
          if (bracketCounter > 0)
            bracketCounter--;
          else
            break;
        }
        else if (tokenstring == ">")
          arrow = true;
        else if (tokenstring == "-" && arrow != false)
          arrow = false;
        else if (tokenstring != "." && "IdentifierToken" != m_editor.Document.Tokens[token].Key)
        {
          break;
        }

        var = tokenstring + var;
        // Walking stops at token -1 when the expression begins at the very first token of the
        // document.
        token--;
      }
      // After the loop, token points one before the first collected token, so token + 1 is where
      // the expression starts. The start and end offsets bound the hover target used by the
      // mouse-move check.
      m_startOffset = m_editor.Document.Tokens[token + 1].StartOffset;
      // A trailing "[]", as in "arr[]", is stripped so that only the array name is evaluated.
      if (var.EndsWith("[]"))
        var = var.Substring(0, var.Length - 2);
    }

    private void m_editor_ViewMouseHover(object sender, EditorViewMouseEventArgs args)
    {

      /// Several checks to determine if the variable can be clicked and a new
      /// control shown
      if (m_debuggerProvider != null && m_debuggerProvider.DebuggerReady)
      {
        String var;
        int token = args.HitTestResult.TokenIndex;

        /// This call grabs the complete token.
        GetVariable(ref token, out var);

        /// This token is the one to index into.
        String check = m_editor.Document.GetTokenText(m_editor.Document.Tokens[token+1]);
        
        /// Check to see if the thing being hovered over is the right type to 
        /// display information about.
        if (m_debuggerProvider.IsVariable(check))
        {
          // Only one popup exists at a time; the old one is unhooked and cleared before a new one
          // is requested.
          if (m_popup != null) DisposePopup();

          /// Get the control created by the debug provider.
          CyErr err = m_debuggerProvider.GetControl(check, out m_popup);

          if (err.IsOk)
          {
            /// Convert the most recent mouse location to a cursor location.
            EditPosition pos = m_editor.SelectedView.LocationToPosition
              (args.Location,LocationToPositionAlgorithm.WordBoundaries); 

            /// If one of the members doesn't exist don't show it.
            if(pos.Line >= 0 && pos.Character >= 0)
            {

              /// Find the intersection between the control and the scrolling area
              Rectangle containedArea = Rectangle.Intersect(
                this.RectangleToClient(Screen.GetWorkingArea(this)),
                this.ClientRectangle);
             
              /// Set the maximum size to a ratio of the current height to make them
              /// re-sizable bound to a certain height
              int maxHeight = (int)(m_editor.Size.Height * 0.8);  
              m_popup.MaximumSize = new Size(containedArea.Width, maxHeight); 
              
              /// Make sure that the popup will all be visible, 
              /// at this time we only limit it in the +x dimension
              int tooltipx = Math.Min(args.Location.X, containedArea.Right - m_popup.Size.Width);

              /// Make sure that the popup will all be visible, 
              /// at this time we only limit it in the -x dimension
              tooltipx = Math.Max(tooltipx, containedArea.Left);
              
              /// Find the position of the bottom so that we can place the control, can't 
              /// rely on the Mouse location
              int tooltipy = m_editor.SelectedView.GetCharacterBounds(pos).Bottom;

              /// Give the pop up the location of the mouse
              m_popup.Location = new Point(tooltipx, tooltipy);

              /// Add the control as a child of this class
              this.Controls.Add(m_popup as Control);

              /// Show the popup control
              m_popup.Show();
              
              /// Since the size can change every once and awhile we subscribe to this event
              /// and reevaluate the location whenever the control changes size.
              /// This results in smoother behavior when hovering over something that
              /// isn't fully resolved when the popup displays, i.e. Contains=...
              m_popup.SizeChanged += new EventHandler(m_popup_SizeChanged);
              // The handler is called once by hand to correct the first placement; after that it
              // runs on every size change.
              m_popup_SizeChanged(this, EventArgs.Empty);
            }
          }
        }
      }
    }
    private void m_popup_SizeChanged(object sender, EventArgs e)
    {
      if (!this.EditorContains(m_popup.Location, m_popup.Size))
      {

        // The overlap is how far the popup's right and bottom edges extend past the editor's; only
        // positive values need a shift. A popup ending at x 620 over an editor ending at 600
        // shifts left by 20.
        int overlapX = (m_popup.Location.X + m_popup.Size.Width) -
                (m_editor.Location.X + m_editor.Size.Width);
        int overlapY = (m_popup.Location.Y + m_popup.Size.Height) -
          (m_editor.Location.Y + m_editor.Size.Height);

        Boolean moved = false;

        // A shift is applied only if the popup then fits entirely inside the editor; otherwise it
        // stays where it is.
        if (overlapX > 0 && overlapY > 0)
        {
          if (this.EditorContains(new Point(m_popup.Location.X - overlapX, m_popup.Location.Y - overlapY), m_popup.Size))
          {
            m_popup.Location = new Point(m_popup.Location.X - overlapX, m_popup.Location.Y - overlapY);
            moved = true;
          }
        }
        else if (overlapX > 0)
        {
          if (this.EditorContains(new Point(m_popup.Location.X - overlapX, m_popup.Location.Y), m_popup.Size))
          {
            m_popup.Location = new Point(m_popup.Location.X - overlapX, m_popup.Location.Y);
            moved = true;
          }
        }
        else if (overlapY > 0)
        {
          if (this.EditorContains(new Point(m_popup.Location.X, m_popup.Location.Y - overlapY), m_popup.Size))
          {
            m_popup.Location = new Point(m_popup.Location.X, m_popup.Location.Y - overlapY);
            moved = true;
          }
        }
      }
    }
    /// <summary> This method checks to see if the editor contains the 
    /// rectangle specified by the inner location and size</summary>
    /// <param name="innerLocation"></param>
    /// <param name="innerSize"></param>
    /// <returns></returns>
    private Boolean EditorContains(Point innerLocation, Size innerSize)
    {
      if (innerLocation.X >= m_editor.Location.X
       && innerLocation.Y >= m_editor.Location.Y
       && innerLocation.X + innerSize.Width <= m_editor.Location.X + m_editor.Size.Width
       && innerLocation.Y + innerSize.Height <= m_editor.Location.Y + m_editor.Size.Height)
        return true;

      return false;
    }
    private void m_editor_MouseMove(object sender, MouseEventArgs args)
    {
      /// Dispose of popup if the mouse moves outside the bounds of both hover point-popup and hover point-target.
      if (m_popup != null && m_popup.Visible == true)
      {
        // The popup is kept open while the mouse is over either the popup or the hovered
        // expression, and is closed once it leaves both.
        bool hoverPopup = (args.X >= m_popup.Location.X && args.X <= m_popup.Location.X + m_popup.Size.Width &&
          args.Y >= m_popup.Location.Y && args.Y <= m_popup.Location.Y + m_popup.Size.Height);
        int hoverOffset = m_editor.SelectedView.LocationToOffset(args.Location, LocationToPositionAlgorithm.WordBoundaries);
        // The end offset is exclusive, so a mouse on the character just past the expression counts
        // as leaving the target.
        bool hoverTarget = hoverOffset >= m_startOffset && hoverOffset < m_endOffset;
        if (!hoverPopup && !hoverTarget)
          DisposePopup();
      }
    }    
    private void m_editor_ViewVerticalScroll(object sender, EditorViewEventArgs e)
    {
      if (m_popup != null)
        DisposePopup();
    }
    private void DisposePopup()
    {
      /// Remove the control from being displayed
      m_popup.SizeChanged -= new EventHandler(m_popup_SizeChanged);
      m_popup.Hide();
      this.Controls.Remove(m_popup as Control);

      /// Remove the control's properties
      m_popup.Clear();
      m_popup = null;
    }

    /// <summary> Shows the debug options on the right click page if there is a debugging process running.</summary>
    /// <param name="location"></param>
    private void ShowDebugMenuOptions(System.Drawing.Point location)
    {
      if (m_debuggerProvider != null && m_debuggerProvider.DebuggerReady)
      {
        String variable = null;
        SyntaxEditorHitTestResult result = m_editor.HitTest(location);
        // Selected text is used as the variable only when the right-click falls inside the
        // selection and on the selection's first line; otherwise the token under the mouse is
        // used.
        if (m_editor.SelectedView.Selection.StartOffset <= result.Offset
        && m_editor.SelectedView.Selection.EndOffset >= result.Offset)
          if (m_editor.SelectedView.Selection.FirstEditPosition.Line == result.DisplayLineIndex)
            variable = m_editor.SelectedView.SelectedText;
        bool validBreakMenu;
        bool validWatchMenu;
        if (String.IsNullOrEmpty(variable))
        {
          int token = result.TokenIndex;
          GetVariable(ref token, out variable);
          validBreakMenu = validWatchMenu = m_debuggerProvider != null && m_debuggerProvider.DebuggerReady && m_debuggerProvider.IsVariable(variable);
        }
        else
        {
          // With explicit selected text, Add Watch is always enabled while the debugger is ready,
          // but watchpoints still require that the provider recognise the text as a variable.
          validWatchMenu = (m_debuggerProvider != null && m_debuggerProvider.DebuggerReady && m_debuggerProvider.IsVariable(variable));
          validBreakMenu = m_debuggerProvider != null && m_debuggerProvider.DebuggerReady;
        }       

        // Add Watch follows the break-menu flag, and the watchpoint menu follows the watch flag.
        m_debugAddWatchCmd.Enabled = validBreakMenu;
        m_debugWatchPointMenuCmd.Enabled = validWatchMenu;

        m_debugAddWatchLink.Visible = true;
        m_debugSetNextInstructionLink.Visible = true;
        m_debugRunToCursorLink.Visible = true;
        m_debugWatchPointMenu.Visible = true;

        if (m_debuggerProvider.CanAddWatchPoint)
          m_debugWatchPointMenu.Enabled = DefaultableBoolean.True;
        else
          m_debugWatchPointMenu.Enabled = DefaultableBoolean.False;
      }
    }

    /// <summary> Hides the debug options on the right click up. </summary>
    private void HideDebugMenuOptions()
    {
      if (m_debugAddWatchLink != null)
      {
        if (m_debuggerProvider == null || !m_debuggerProvider.DebuggerReady)
        {
          m_debugAddWatchLink.Visible = false;
          m_debugSetNextInstructionLink.Visible = false;
          m_debugRunToCursorLink.Visible = false;
          m_debugWatchPointMenu.Visible = false;
        }
      }
    }

    /// <summary> Cuts the string off at its first newline. </summary>
    /// <param name="s"></param>
    /// <returns></returns>
    private String RemoveNewlines(string s)
    {
      // "\r\n" is checked before "\n", so both terminator styles cut at the first break; "a\r\nb"
      // becomes "a".
      if (s.Contains("\r\n"))
      {
        s = s.Substring(0, s.IndexOf("\r\n"));
      }
      if (s.Contains("\n"))
      {
        s = s.Substring(0, s.IndexOf("\n"));
      }
      return s;
    }


    private void DebugAddWatchPointClicked(object sender, CyCommandClickedEventArgs args)
    {
      if (m_debuggerProvider != null && m_debuggerProvider.DebuggerReady)
      {
        /// Added to support both token text and selected text
        String variable = m_editor.SelectedView.SelectedText;
        if (String.IsNullOrEmpty(variable))
        {
          int index = m_editor.Document.Tokens.IndexOf(m_editor.Caret.Offset);
          GetVariable(ref index, out variable);
        }
        /// The addition of selected text can result in control characters added
        variable = RemoveNewlines(variable);
        if (variable != String.Empty)
        {
          // Only the write and read commands are mapped explicitly; every other command, including
          // the parent watchpoint command and the access command, adds a read-write watchpoint.
          if (args.CommandID == m_debugAddWriteWatchPtCmd.CommandID)
            m_debuggerProvider.AddWatchPoint(variable, CyAutoDbgWatchType.WRITE);
          else if (args.CommandID == m_debugAddReadWatchPtCmd.CommandID)
            m_debuggerProvider.AddWatchPoint(variable, CyAutoDbgWatchType.READ);
          else
            m_debuggerProvider.AddWatchPoint(variable, CyAutoDbgWatchType.ACCESS);
        }
      }
    }

    private void DebugAddWatchClicked(object sender, CyCommandClickedEventArgs args)
    {
      if (m_debuggerProvider != null && m_debuggerProvider.DebuggerReady)
      {
        /// Added to support both token text and selected text
        String variable = m_editor.SelectedView.SelectedText;
        if (String.IsNullOrEmpty(variable))
        {
          int index = m_editor.Document.Tokens.IndexOf(m_editor.Caret.Offset);
          GetVariable(ref index, out variable);
        }
        /// The addition of selected text can result in control characters added
        variable = RemoveNewlines(variable);
        if (variable != String.Empty)
          m_debuggerProvider.AddWatch(variable);
      }
    }

    private void DebugRunToCursorClicked(object sender, CyCommandClickedEventArgs args)
    {
      RunToCursor();
    }
    
    private void DebugSetNextInstructionClicked(object sender, CyCommandClickedEventArgs args)
    {
      SetNextInstruction();
    }
    
    private void DebugInsertBreakpointClicked(object sender, CyCommandClickedEventArgs args)
    {
      // Breakpoints are set only for files that exist on disk, and the caret's line is converted
      // to a one-based line number.
      if (m_debuggerProvider != null && File.Exists(CanonicalName))
        m_debuggerProvider.SetBreakpoint(CanonicalName, m_editor.Caret.EditPosition.Line + 1, false);
    }

    private void DebugInsertTempBreakpointClicked(object sender, CyCommandClickedEventArgs args)
    {
      if (m_debuggerProvider != null && File.Exists(CanonicalName))
        m_debuggerProvider.SetBreakpoint(CanonicalName, m_editor.Caret.EditPosition.Line + 1, true);
    }

    #endregion IZalroViogingClient members

    #region ICyMarginIndicatorDocument Members


    event System.EventHandler<CyMarginClickedEventArgs> m_marginClicked;

    /// <summary> Raised when the users clicks on the margin </summary>
    public event EventHandler<CyMarginClickedEventArgs> MarginClicked
    {
      add
      {
        lock(m_lock)
        {
          m_marginClicked += value;
        }
      }
      remove
      {
        lock(m_lock)
        {
          m_marginClicked -= value;
        }
      }
    }


    /// <summary> Add a margin indicator to the document </summary>
    /// <param name="indicator"></param>
    public void AddIndicator(ICyMarginIndicator indicator)
    {
      // A span indicator on a blank line has no text to cover, so it is stored as a line indicator
      // instead.
      if (indicator is ICySpanIndicator && !IsLineBlank(indicator.LineNumber))
      {
        CySpanIndicator span_ind = new CySpanIndicator(indicator as ICySpanIndicator);
        m_span_indicators.Add(span_ind);
        AddIndicatorToDoc(span_ind);
      }
      else
      {
        CyLineIndicator ln_ind = new CyLineIndicator(indicator);
        m_line_indicators.Add(ln_ind);
        m_editor.Document.LineIndicators.Add(ln_ind, indicator.LineNumber - 1);
      }
    }

    /// <summary> A convenience function that adds the indicator to the document </summary>
    /// <param name="ind"></param>
    private void AddIndicatorToDoc(CySpanIndicator ind)
    {
      // The indicator's Type value is used as an index into the document's span indicator layers.
      // The layer order is therefore fixed by the constructor: Breakpoint is added at position 0
      // and then StackFrameElement, CurrentStackFrame and CurrentLine follow.
      int typeInt = (int)ind.SpanIndicator.Type;
      TextRange range = m_editor.GetTextRange(ind.SpanIndicator.LineNumber);
      // The containment check stops a span from being added twice when the indicators are added
      // back after a load or a removal.
      if (!m_editor.Document.SpanIndicatorLayers[typeInt].Contains(ind))
        m_editor.Document.SpanIndicatorLayers[typeInt].Add(ind, range, false);   
    }

    /// <summary> Remove an indicator from the document </summary>
    /// <param name="indicator"></param>
    public void RemoveIndicator(ICyMarginIndicator indicator)
    {
      foreach (LineIndicator ln_ind in m_editor.Document.LineIndicators)
      {
        if (ln_ind is CyLineIndicator)
        {
          CyLineIndicator ind = (CyLineIndicator)ln_ind;
          if (indicator.Equals(ind.MarginIndicator))
          {
            m_editor.Document.LineIndicators.Remove(ln_ind);
            m_line_indicators.Remove(ind);
            break;
          }
        }
      }

      foreach (CySpanIndicator spanIndicator in m_span_indicators)
      {
        // Span indicators are matched by reference, and line indicators above by Equals.
        if (indicator == spanIndicator.SpanIndicator)
        {
          // Changing the list inside foreach is allowed here only because the loop breaks right
          // after the removal.
          m_span_indicators.Remove(spanIndicator);

          int typeInt = (int)spanIndicator.SpanIndicator.Type;
          if (!m_editor.Document.SpanIndicatorLayers[typeInt].Contains(spanIndicator))
            break;

          m_editor.Document.SpanIndicatorLayers[typeInt].Remove(spanIndicator);
          break;
        }
      }

      /// This code essentially removes the span indicators and adds them back in to
      /// make sure that any changes that affect the previous location of the span
      /// indicators are updated.

      foreach (CySpanIndicator spanIndicator in m_span_indicators)
      {
        AddIndicatorToDoc(spanIndicator);
      }
    }

    /// <summary> Refresh the drawing for the indicator so that it changes </summary>
    /// <param name="indicator"></param>
    public void Refresh(ICyMarginIndicator indicator)
    {
      // Only a strip of the editor's full height, as wide as the user margin, is repainted, not
      // the whole text area.
      Rectangle indicatorMargin = new Rectangle(0, 0, m_editor.UserMarginWidth, m_editor.Height);

      /// Populates an invalid region that is the indicator margin of the editor
      m_editor.Invalidate(indicatorMargin);
    }

    /// <summary> Gets a list of indicators at the line </summary>
    /// <param name="line"></param>
    /// <returns></returns>
    public IEnumerable<T> GetIndicatorsAt<T>(int line) where T:ICyMarginIndicator
    {
      List<T> list = new List<T>();
      // Lines are one-based at this interface and zero-based inside the editor.
      foreach (LineIndicator ln_ind in m_editor.Document.LineIndicators.GetIndicatorsForDocumentLine(line - 1))
      {
        CyLineIndicator cy_ind = ln_ind as CyLineIndicator;
        if (cy_ind != null && cy_ind.MarginIndicator is T)
          list.Add((T)cy_ind.MarginIndicator);
      }
      return list;
    }

    /// <summary> The one-based line number of the caret </summary>
    public int CurrentLine
    {
      get
      {
        return m_editor.Caret.DocumentPosition.Line + 1;
      }
    }

    /// <summary> Checks whether the given line holds no text </summary>
    /// <param name="line"></param>
    /// <returns></returns>
    private bool IsLineBlank(int line)
    {
      return m_editor.GetTextRange(line).IsZeroLength;
    }

    private bool BaseIsValid(CyCommandID commandId)
    {
      return base.IsValid(commandId);
    }

    /// <summary> Determines whether a command is currently available for this document.
    /// The way of deciding is cached per command. </summary>
    /// <param name="commandId"></param>
    /// <returns></returns>
    public override bool IsValid(CyCommandID commandId)
    {
      // How each command's validity is decided is worked out once and cached. The undo, paste and
      // similar delegates still read the current restrictions and editor state on every call.
      CyIsValidDispatch dispatch = null;
      m_dispatchMap.TryGetValue(commandId, out dispatch);
      if (dispatch == null)
      {
        if (commandId == CyCommandIDs.EditCopy || commandId == CyCommandIDs.EditGoTo ||
          commandId == CyCommandIDs.EditSelectAll || commandId == CyCommandIDs.EditAdvViewWhiteSpace ||
          commandId == CyCommandIDs.EditAdvIncrementalSearch || commandId == CyCommandIDs.EditOutToggleOutlining ||
          commandId == CyCommandIDs.EditOutToggleAllOutlining || commandId == CyCommandIDs.EditOutStopOutling ||
          commandId == CyCommandIDs.EditOutStartOutlining || commandId == CyCommandIDs.FilePrint ||
          commandId == CyCommandIDs.FilePrintPreview || commandId == CyCommandIDs.PrintPageSetup ||
          commandId == WellaTo.EditAdvancedId || commandId == WellaTo.EditOutliningId || commandId == WellaTo.EditIntellisenseId ||
          commandId == DebugAddAccessWatchPoint || commandId == DebugAddWriteWatchPoint || commandId == DebugAddReadWatchPoint)
        {
          dispatch = new CyIsValidDispatch(CyIsValidDispatch.CyDispatchOption.ALWAYS_VALID);
        }
        else if (commandId == CyCommandIDs.EditUndo)
        {
          dispatch = new CyIsValidDispatch(CyIsValidDispatch.CyDispatchOption.CALL_DELEGATE, () =>
          {
            if (m_editor.Document != null)
              return base.Framework.DocumentManager.GetRestrictions(this, false) == CyDocRestrictions.NONE &&
                m_editor.Document.UndoRedo.CanUndo;
            return BaseIsValid(commandId);
          });
        }
        else if (commandId == CyCommandIDs.EditRedo)
        {
          dispatch = new CyIsValidDispatch(CyIsValidDispatch.CyDispatchOption.CALL_DELEGATE, () =>
          {
            if (m_editor.Document != null)
              return base.Framework.DocumentManager.GetRestrictions(this, false) == CyDocRestrictions.NONE &&
                m_editor.Document.UndoRedo.CanRedo;
            return BaseIsValid(commandId);
          });
        }
        else if (commandId == CyCommandIDs.EditPaste)
        {
          dispatch = new CyIsValidDispatch(CyIsValidDispatch.CyDispatchOption.CALL_DELEGATE, () =>
          {
            if (m_editor.SelectedView != null)
              return base.Framework.DocumentManager.GetRestrictions(this, false) == CyDocRestrictions.NONE &&
                m_editor.SelectedView.CanPaste;
            return BaseIsValid(commandId);
          });
        }
        else if (commandId == CyCommandIDs.EditDelete)
        {
          dispatch = new CyIsValidDispatch(CyIsValidDispatch.CyDispatchOption.CALL_DELEGATE, () =>
          {
            if (m_editor.SelectedView != null)
              return base.Framework.DocumentManager.GetRestrictions(this, false) == CyDocRestrictions.NONE &&
                m_editor.SelectedView.CanDelete;
            return BaseIsValid(commandId);
          });
        }
        else if (commandId == CyCommandIDs.EditAdvIncreaseLineIndent || commandId == CyCommandIDs.EditAdvDecreaseLineIndent ||
          commandId == CyCommandIDs.EditAdvUnTabifySelection || commandId == CyCommandIDs.EditAdvTabifySelection ||
          commandId == CyCommandIDs.EditAdvMakeUpperCase || commandId == CyCommandIDs.EditAdvMakeLowerCase ||
          commandId == CyCommandIDs.EditAdvCommentSelection || commandId == CyCommandIDs.EditAdvUncommentSelection ||
          commandId == CyCommandIDs.EditCut || commandId == CyCommandIDs.EditToggleBookmarkId)
        {
          dispatch = new CyIsValidDispatch(CyIsValidDispatch.CyDispatchOption.CALL_DELEGATE, () =>
            base.Framework.DocumentManager.GetRestrictions(this, false) == CyDocRestrictions.NONE);
        }
        else if (commandId == CyCommandIDs.EditAdvInsertSnippetID || commandId == CyCommandIDs.EditAdvSurroundSnippetID)
        {
          dispatch = new CyIsValidDispatch(CyIsValidDispatch.CyDispatchOption.CALL_DELEGATE, () =>
            base.Framework.DocumentManager.GetRestrictions(this, false) == CyDocRestrictions.NONE &&
            m_editor.SelectedView.GetCurrentLanguageForContext().IntelliPromptCodeSnippetsSupported);
        }
        else if (commandId == DebugInsertBreakpoint || commandId == DebugInsertTempBreakpoint)
        {
          // Breakpoints need only a loaded debugger, but run-to-cursor and set-next-instruction
          // need it ready and the file to be one of its source files.
          dispatch = new CyIsValidDispatch(CyIsValidDispatch.CyDispatchOption.CALL_DELEGATE, () =>
            m_debuggerProvider != null && m_debuggerProvider.DebuggerLoaded && m_debuggerProvider.ValidExtension(CanonicalName));
        }
        else if (commandId == DebugRunToCursor || commandId == DebugSetNextInstruction)
        {
          dispatch = new CyIsValidDispatch(CyIsValidDispatch.CyDispatchOption.CALL_DELEGATE, () =>
            m_debuggerProvider != null && m_debuggerProvider.DebuggerReady && m_debuggerProvider.IsSourceFile(CanonicalName));
        }
        else if (commandId == Editors.CyFileEditorFactoryPlugin.EditGotoDefinitionId ||
                 commandId == Editors.CyFileEditorFactoryPlugin.EditGotoDeclarationId ||
                 commandId == Editors.CyFileEditorFactoryPlugin.EditFindAllReferences)
        {
          dispatch = new CyIsValidDispatch(CyIsValidDispatch.CyDispatchOption.CALL_DELEGATE, () => EnhancedEditorSupport != null);
        }
        else if (commandId == Editors.CyFileEditorFactoryPlugin.EditGoBack)
        {
          dispatch = new CyIsValidDispatch(CyIsValidDispatch.CyDispatchOption.CALL_DELEGATE, () => s_backLocations.Count > 0);
        }
        else if (commandId == Editors.CyFileEditorFactoryPlugin.EditGoForward)
        {
          dispatch = new CyIsValidDispatch(CyIsValidDispatch.CyDispatchOption.CALL_DELEGATE, () => s_forwardLocations.Count > 0);
        }
        else if (commandId == DebugAddWatch)
        {
          // Add Watch and watchpoint validity mirror the Enabled flags that the last right-click
          // set up.
          dispatch = new CyIsValidDispatch(CyIsValidDispatch.CyDispatchOption.CALL_DELEGATE, () => m_debugAddWatchCmd.Enabled);
        }
        else if (commandId == DebugAddWatchPoint)
        {
          dispatch = new CyIsValidDispatch(CyIsValidDispatch.CyDispatchOption.CALL_DELEGATE, () => m_debugWatchPointMenuCmd.Enabled);
        }
        else
        {
          dispatch = new CyIsValidDispatch(CyIsValidDispatch.CyDispatchOption.CALL_BASE);
        }
        m_dispatchMap.Add(commandId, dispatch);
      }

      bool valid;
      switch (dispatch.Option)
      {
        case CyIsValidDispatch.CyDispatchOption.ALWAYS_VALID:
          valid = true;
          break;
        case CyIsValidDispatch.CyDispatchOption.NEVER_VALID:
          valid = false;
          break;
        case CyIsValidDispatch.CyDispatchOption.CALL_BASE:
          valid = base.IsValid(commandId);
          break;
        case CyIsValidDispatch.CyDispatchOption.CALL_DELEGATE:
          valid = dispatch.Delegate();
          break;
        default:
          valid = false;
          break;
      }
      return valid;
    }

    public void CleanUp(bool ignoreChangesMade)
    {
    }

    public bool EndOfFile { get { return false; } }

    public bool ProxyInvalid { get { return false; } }

    public bool IsProxy { get { return false; } }
    #endregion

    #region ICyFindReplaceDoc (FindReplace) members
    public event EventHandler SelectionInfoChanged;

    protected virtual void OnSelectionInfoChanged(EventArgs e)
    {
      CyBasic.RaiseEvent(SelectionInfoChanged, this, e);
    }

    string NorleNo.Framework.FindReplace.ICyFindReplaceDoc.Name
    {
      get { return string.IsNullOrEmpty(CanonicalName) ? ShortName : CanonicalName; }
    }

    bool NorleNo.Framework.FindReplace.ICyFindReplaceDoc.IsFile
    {
      get { return !string.IsNullOrEmpty(CanonicalName); }
    }

    bool NorleNo.Framework.FindReplace.ICyFindReplaceDoc.IsReplaceSupported
    {
      get { return !m_editor.Document.ReadOnly; }
    }

    bool NorleNo.Framework.FindReplace.ICyFindReplaceDoc.HasAreaSelected
    {
      get { return CySyntaxEditorFindHelper.HasAreaSelected(m_editor); }
    }

    IEnumerable<CyFindReplaceBlock> NorleNo.Framework.FindReplace.ICyFindReplaceDoc.GetBlocksToSearch(bool includeHidden, bool reverse, bool justSelection)
    {
      return CySyntaxEditorFindHelper.GetBlocksToSearch(m_editor, includeHidden, reverse, justSelection);
    }

    CyErr NorleNo.Framework.FindReplace.ICyFindReplaceDoc.Replace(IDictionary<object, IList<CyFindReplaceLocation>> locations, string replacement)
    {
      CyDocRestrictions restrictions = base.Framework.DocumentManager.GetRestrictions(this, false);
      if ((restrictions & CyDocRestrictions.READONLY) == CyDocRestrictions.READONLY)
        return new CyErr(CyEditorResources.ReplaceInLockedFileError);
      return CySyntaxEditorFindHelper.Replace(m_editor, locations, replacement);
    }

    CyRsltOrErr<IList<CyDocLoc>> NorleNo.Framework.FindReplace.ICyFindReplaceDoc.GetDocLoc(CyFindReplaceBlock block, int startOffset, int len)
    {
      return CySyntaxEditorFindHelper.GetDocLoc(CanonicalName, block, startOffset, len);
    }

    Rectangle NorleNo.Framework.FindReplace.ICyFindReplaceDoc.DisplayResults(IList<CyDocLoc> docLocs)
    {
      CyFileLocation0 beginLoc = docLocs.Count > 0 ? CyDocLoc.ParseFileEditorDocLoc(docLocs[0]) : null;
      CyFileLocation0 endLoc = docLocs.Count > 1 ? CyDocLoc.ParseFileEditorDocLoc(docLocs[1]) : null;
      SetAsFocused();
      Rectangle bounds = CySyntaxEditorFindHelper.DisplayResults(m_editor, beginLoc, endLoc);
      // The caret moved to the match is no move of the user's: the idle pass must not report it
      // (the manager would start its search again).
      m_previosCursorPos = m_editor.Caret.EditPosition;
      return bounds;
    }
    #endregion

    #region ICyFindReplaceDoc members
    /// <summary> Sets the current FindInfo configuration based on passed parameters </summary>
    /// <param name="cfg"></param>
    /// <returns></returns>
    public CyErr SetFindReplaceCfg(CyAutoFwkFindInfo cfg)
    {
      m_cfg = cfg;
      return CyErr.Ok;
    }

    /// <summary> Gets the next line based on the given current parameters
    /// </summary>
    /// <param name="id"></param>
    /// <param name="text"></param>
    /// <param name="startOffset"></param>
    /// <param name="err"></param>
    public void GetNext(object prevID, out string text, out int startOffset, out object id, out CyErr err)
    {
      err = CyErr.OK;

      try
      {
        text = String.Empty; startOffset = -1; id = null;
        /// Get an IFr (find, or replace) doc, compare it to the current document
        /// (this), and find out the last module that searched in, and compare it
        /// to the find modules that are iterated in.
        ICyDocument doc;
        // A new search starts at the caret only when this document was the last one searched and
        // the caret is still valid. Otherwise it starts at the end for an upward search or at line
        // 0, column 0 for a downward one.
        if (prevID == null)
        {
          doc = m_framework.SelectedDocument;
          /// We don't want to change the cursor if this is a registered find module
          /// because it won't be able to detect replacements, since we bypass the CFM.
          if (doc != null && this == doc && m_cfg.ValidCaret == CyAutoFwkCaretValidity.Valid)
          {
            /// If this is the case then do not rewind the cursor, pass back the current location
            /// as the start to search.
            DocumentPosition pos = m_editor.Caret.DocumentPosition;
            id = pos.Line;
            startOffset = pos.Character;

            /// This could possibly refect a change in the default settings,
            /// in the case of a single-spotlighted int, for instance.
            Selection selection = m_editor.SelectedView.Selection;
            // An upward search from a one-line selection starts before the selection so it does
            // not find the same match again.
            if (m_cfg.Direction == CyAutoFwkFindReplaceDirection.Up && !selection.IsZeroLength)
            {
              if (selection.EditPositionRange.Lines == 1)
              {
                startOffset = startOffset - selection.TextRange.Length;
              }
            }
          }
          /// In either case, this is a registered module that didn't work or a non
          /// registered module, we need to decrement the search one position, depending
          /// on the direction of the search.
          else if (m_cfg.Direction == CyAutoFwkFindReplaceDirection.Up)
          {
            id = m_editor.Document.Lines.Count - 1;
            DocumentPosition pos = m_editor.Document.OffsetToPosition
              (m_editor.Document.Lines[(int)id].EndOffset);
            startOffset = pos.Character;
          }
          /// For down searching we can just reset to beginning of the first line.
          else
          {
            id = 0;
            startOffset = 0;
          }

          TranslateHiddenText(id, startOffset, out id, out startOffset);

          text = m_editor.Document.Lines[(int)id].Text;
        }
        /// If the prev is not null we know that we are extending from a previous search
        else
        {
          if (m_cfg.Direction == CyAutoFwkFindReplaceDirection.Up)
          {
            id = prevID;
            /// offset down
            id = (int)id - 1;
            // In an upward search, stepping back from line 0 wraps to the last line, and the
            // search starts at the end of the line's text.
            if ((int)id < 0) id = m_editor.Document.Lines.Count - 1;


            /// Reset the offset to the end of the searched line
            DocumentPosition pos = m_editor.Document.OffsetToPosition
              (m_editor.Document.Lines[(int)id].EndOffset);
            id = pos.Line;
            startOffset = pos.Character;


            startOffset = m_editor.Document.Lines[(int)id].Text.Length;
          }
          /// Conceivably the direction could be Both at this point, but it doesn't
          /// search up unless the initial search failed, and only one direction
          /// is considered.
          else if (m_cfg.Direction == CyAutoFwkFindReplaceDirection.Down)
          {
            id = prevID;
            /// offset up one
            id = (int)id + 1;
            if ((int)id >= m_editor.Document.Lines.Count)
              id = 0;
            startOffset = 0;
          }
          else
          {
            text = String.Empty; startOffset = 0; id = null;
            return;
          }

          if (id != null)
            TranslateHiddenText(id, startOffset, out id, out startOffset);

          text = m_editor.Document.Lines[(int)id].Text;
        }

      }
      catch (Exception e)
      {
        err = new CyErr(e);
        text = String.Empty; startOffset = 0; id = null;
      }
    }

    /// <summary> Replaces the given row with the given text </summary>
    /// <param name="id"></param>
    /// <param name="replacement"></param>
    /// <returns></returns>
    public CyErr Replace(object id, string replacement)
    {
      /// Error message, cannot replace in a locked file
      CyDocRestrictions restrictions = base.Framework.DocumentManager.GetRestrictions(this, false);
      if ((restrictions & CyDocRestrictions.READONLY) == CyDocRestrictions.READONLY)
        return new CyErr(CyEditorResources.ReplaceInLockedFileError);
      try
      {
        /// Replace on uneditable editor will throw an exception
        m_editor.Document.Lines[(int)id].Text = replacement;
        return CyErr.Ok;
      }
      catch (Exception e)
      {
        return new CyErr(e);
      }
    }

    /// <summary> Returns a document location for the text searched for from a given
    /// spot in the text and offset. </summary>
    /// <param name="id"></param>
    /// <param name="startOffset"></param>
    /// <param name="len"></param>
    /// <param name="cfg"></param>
    /// <param name="err"></param>
    /// <returns></returns>
    public IList<CyDocLoc> GetDocLoc(object id, int startOffset, int len,
      CyAutoFwkFindInfo cfg, out CyErr err)
    {
      err = CyErr.OK;
      try
      {
        List<CyDocLoc> retrunList = new List<CyDocLoc>();
        // Find rows are zero-based, but document locations are one-based "line.column"; row 4 at
        // column 7 with length 3 gives "5.7" and "5.10".
        id = (int)id + 1;
        int endOff = startOffset + len;
        retrunList.Add(new CyDocLoc(CanonicalName, "linecol",
          id.ToString() + "." + startOffset.ToString(),
          m_editor.Document.Lines[((int)id) - 1].Text));
        retrunList.Add(new CyDocLoc(CanonicalName, "linecol",
          id.ToString() + "." + endOff.ToString(),
          m_editor.Document.Lines[((int)id) - 1].Text));
        return retrunList;
      }
      catch (Exception e)
      {
        err = new CyErr(e);
        return null;
      }
    }

    /// <summary> Displays the found data in a way that the user can see it and recieve notice of it. </summary>
    /// <param name="list"></param>
    public CyErr DisplayFindResult(IList<CyDocLoc> list, out Rectangle screenMargin)
    {
      screenMargin = new Rectangle();

      int colB, colE, lineB;
      CyDocLoc.ParseTextFileDocLoc(list[0], out lineB, out colB);
      CyDocLoc.ParseTextFileDocLoc(list[1], out lineB, out colE);
      // Both locations are on the same line; the second parse only supplies the end column, and
      // the line is converted back to zero-based.
      lineB = lineB - 1;
      
      /// Move the editor to this document if it isn't already so it can be seen.
      CyErr err; if (this != m_framework.DocumentManager.GetSelectedDocument() &&
        !m_framework.DocumentManager.OpenFile(CanonicalName, out err)) return err;

      int startOffset = 0;
      EditPosition begin = new EditPosition(); EditPosition end = new EditPosition();
      /// Select each end of the range(if it is not the same range, i.e. eliminate empty selection cases, which 
      /// mean just set the caret and ensure visible 
      /// will display the begin position, depending on wheter or not it will fit).
      if (colB == colE)
      {
        m_editor.Caret.Offset = m_editor.Document.PositionToOffset(
          new DocumentPosition(lineB, colB));
        int beginOffset = m_editor.Caret.Offset;
        m_editor.SelectedView.EnsureVisible(beginOffset, true);
        begin = m_editor.SelectedView.OffsetToPosition(beginOffset);
        end = begin;
      }
      else
      {
        DocumentPositionRange range = new DocumentPositionRange(lineB, colB, lineB, colE);
        startOffset = m_editor.Document.PositionToOffset(range.FirstPosition);
        int endOffset = m_editor.Document.PositionToOffset(range.LastPosition);
        m_editor.SelectedView.EnsureVisible(startOffset, true);
        begin = m_editor.SelectedView.OffsetToPosition(startOffset);
        end = m_editor.SelectedView.OffsetToPosition(endOffset);
        EditPositionRange editRange = new EditPositionRange(begin, end);
        m_editor.SelectedView.Selection.EditPositionRange = editRange;
      }
      Rectangle beginRect = m_editor.SelectedView.GetCharacterBounds(begin);
      Rectangle endRect = m_editor.SelectedView.GetCharacterBounds(end);
      Point topLeft = new Point(beginRect.Left, beginRect.Top);
      Point bottomRight = new Point(endRect.Right, endRect.Bottom);
      topLeft = m_editor.PointToScreen(topLeft);
      bottomRight = m_editor.PointToScreen(bottomRight);
      // The returned rectangle spans the first character to the last one in screen coordinates, so
      // a dialog can avoid covering the match.
      screenMargin = new Rectangle(topLeft.X, topLeft.Y, bottomRight.X - topLeft.X,
        bottomRight.Y - topLeft.Y);
      return CyErr.Ok;
    }

    /// <summary> Returns the selection info for the CFM manager to use in different widgets </summary>
    /// <returns></returns>
    public CySelectionInfo<IComparable> SelectionInfo()
    {
      int startCol = m_editor.SelectedView.Selection.StartDocumentPosition.Character;
      int endCol = m_editor.SelectedView.Selection.EndDocumentPosition.Character;
      int startRow = m_editor.SelectedView.Selection.StartDocumentPosition.Line;
      int endRow = m_editor.SelectedView.Selection.EndDocumentPosition.Line;
      return new CySelectionInfo<IComparable>(startRow,
        startCol, endRow, endCol);
    }

    /// <summary> Gives information about the current selection if it is indeed a valid selection </summary>
    /// <param name="selStart"></param>
    /// <param name="selLength"></param>
    /// <param name="selID"></param>
    /// <param name="line"></param>
    /// <returns></returns>
    public bool HasValidSelection(out int selStart, out int selLength, out string line, out object selID)
    {
      bool retval;
      try
      {
        // A selection spanning several lines is not a valid search seed; the caret's line is still
        // returned.
        if (m_editor.SelectedView.Selection.DocumentPositionRange.Lines != 1)
        {
          selStart = 0;
          selLength = 0;
          selID = m_editor.Caret.DocumentPosition.Line;
          line = m_editor.Document.Lines[(int)selID].Text;
          retval = false;
        }
        else if (m_editor.SelectedView.Selection.TextRange.IsZeroLength)
        {
          selStart = m_editor.SelectedView.Selection.EditPositionRange.FirstPosition.Character;
          selLength = m_editor.SelectedView.SelectedText.Length;
          selID = m_editor.Caret.DocumentPosition.Line;
          line = m_editor.Document.Lines[(int)selID].Text;
          retval = false;
        }
        else
        {
          selStart = m_editor.SelectedView.Selection.EditPositionRange.FirstPosition.Character;
          selLength = m_editor.SelectedView.SelectedText.Length;
          selID = m_editor.Caret.DocumentPosition.Line;
          line = m_editor.Document.Lines[(int)selID].Text;
          retval = true;
        }

      }
      catch (Exception)
      {
        selStart = 0;
        selLength = 0;
        selID = 0;
        line = String.Empty;
        retval = false;
      }
      return retval;

    }

    /// <summary> Makes a selection and gets back the selection text if there is one </summary>
    /// <returns></returns>
    public string MakeSelection()
    {
      int startCol, selLen, line;
      string subStr, wholeLine;

      EditPositionRange selRange = m_editor.SelectedView.Selection.EditPositionRange;
      // Only a selection within one line can produce search text.
      if (selRange.Lines != 1)
        return String.Empty;

      try
      {
        startCol = m_editor.SelectedView.Selection.EditPositionRange.FirstPosition.Character;
        selLen = m_editor.SelectedView.SelectedText.Length;

        // get index of word under cursor
        line = m_editor.Caret.DocumentPosition.Line;
        wholeLine = m_editor.Document.Lines[line].Text;

        // With no selection, the word at the caret is selected, or failing that the word just
        // before it, so a caret at the end of a word still picks up that word.
        if (m_editor.SelectedView.Selection.TextRange.IsZeroLength)
        {
          if (m_editor.SelectedView.Selection.EditPositionRange.LastPosition.Character == wholeLine.Length)
          {
            // An empty line returns nothing before wholeLine[startCol - 1] is read. A caret at
            // column 0 of a non-empty line would index -1, and the catch below turns that into an
            // empty result.
            if (wholeLine.Length == 0 && selLen == 0)
            {
              subStr = String.Empty;
              return subStr;
            }

            else if (Char.IsLetterOrDigit(wholeLine[startCol - 1]))
            {
              m_editor.SelectedView.Selection.EditPositionRange =
                new EditPositionRange(line, startCol - 1, line, startCol - 1);
              m_editor.SelectedView.Selection.SelectWord();
            }
          }
          else if (Char.IsLetterOrDigit(wholeLine[startCol]))
          {
            m_editor.SelectedView.Selection.SelectWord();
          }
          else if (startCol > 0 && Char.IsLetterOrDigit(wholeLine[startCol - 1]))
          {
            m_editor.SelectedView.Selection.EditPositionRange =
                new EditPositionRange(line, startCol - 1, line, startCol - 1);
            m_editor.SelectedView.Selection.SelectWord();
          }
        }

        startCol = m_editor.SelectedView.Selection.EditPositionRange.FirstPosition.Character;
        selLen = m_editor.SelectedView.SelectedText.Length;

        // get index of word under cursor
        line = m_editor.Caret.DocumentPosition.Line;
        wholeLine = m_editor.Document.Lines[line].Text;

        subStr = wholeLine.Substring(startCol, selLen);
      }
      catch (Exception)
      {
        subStr = String.Empty;
      }
      return subStr;
    }
    #endregion

    #region Code navigation
    /// <summary> The places left by go to definition/declaration, for Navigate Backward and
    /// Forward; shared by all editors. </summary>
    static readonly Stack<CyDocLoc> s_backLocations = new Stack<CyDocLoc>();
    static readonly Stack<CyDocLoc> s_forwardLocations = new Stack<CyDocLoc>();

    /// <summary> The code intelligence of this file's kind (clang for C), or null. </summary>
    private ICyEnhancedEditorSupport EnhancedEditorSupport
    {
      get
      {
        return string.IsNullOrEmpty(CanonicalName) ? null :
          Editors.CyFileEditorFactoryPlugin.GetAppPlugin().GetEnhancedEditorSupporter(Path.GetExtension(CanonicalName));
      }
    }

    private CyFileLocation1 CaretLocation
    {
      get
      {
        DocumentPosition pos = m_editor.Caret.DocumentPosition;
        return new CyFileLocation1(CanonicalName, (uint)pos.Line + 1, (uint)pos.Character + 1);
      }
    }

    private CyDocLoc CaretDocLoc
    {
      get { return CyDocLoc.CreateFileEditorDocLoc(CaretLocation); }
    }

    private void GotoDefinitionClicked(object sender, CyCommandClickedEventArgs e)
    {
      EnhancedEditorSupport.GetDefinition(m_framework.DocumentManager, CaretLocation, System.Threading.SynchronizationContext.Current, NavigateTo);
    }

    private void GotoDeclarationClicked(object sender, CyCommandClickedEventArgs e)
    {
      EnhancedEditorSupport.GetDeclaration(m_framework.DocumentManager, CaretLocation, System.Threading.SynchronizationContext.Current, NavigateTo);
    }

    /// <summary> Goes to the place found, remembering the caret for Navigate Backward. </summary>
    private void NavigateTo(CyRsltOrErr<CyFileLocationResult> result)
    {
      if (result.IsNotOk)
      {
        CyApp.GetCurrentApp().MessageManager.WriteLine(result.Error.Message);
        return;
      }
      s_backLocations.Push(CaretDocLoc);
      s_forwardLocations.Clear();
      m_framework.DocLocMgr.GoTo(CyDocLoc.CreateFileEditorDocLoc(result.Value.Location));
    }

    private void GoBackClicked(object sender, CyCommandClickedEventArgs e)
    {
      s_forwardLocations.Push(CaretDocLoc);
      m_framework.DocLocMgr.GoTo(s_backLocations.Pop());
    }

    private void GoForwardClicked(object sender, CyCommandClickedEventArgs e)
    {
      s_backLocations.Push(CaretDocLoc);
      m_framework.DocLocMgr.GoTo(s_forwardLocations.Pop());
    }

    /// <summary> Lists every use of the symbol at the caret in the first Find Results window. </summary>
    private void FindAllReferencesClicked(object sender, CyCommandClickedEventArgs e)
    {
      CyFindResultsToolWindow results = m_framework.FindReplaceManager.GetResultsWindow(CyFindReplaceMgr.RESULT_WINDOW_1_ID);
      EnhancedEditorSupport.GetReferences(m_framework.DocumentManager, CaretLocation, System.Threading.SynchronizationContext.Current,
        delegate(CyRsltOrErr<CyFileLocationResult> start)
        {
          results.Clear();
          results.AddHeaderInfo(start.IsOk ? string.Format("{0} '{1}'", CyEditorResources.FindAllReferences, start.Value.Text) : start.Error.Message);
          results.ForceDisplay(false);
        },
        delegate(CyRsltOrErr<CyReferecncesResult> found)
        {
          if (found.IsNotOk)
          {
            results.AddText(found.Error.Message);
          }
          else
          {
            foreach (CyFileLocation1 loc in found.Value.Locations)
            {
              string line = ReadLine(loc.File, (int)loc.Line - 1);
              results.AddResult(line, (int)loc.Column - 1, found.Value.SearchInfo == null ? 0 : found.Value.SearchInfo.Text.Length,
                new CyDocLoc[] { CyDocLoc.CreateFileEditorDocLoc(loc) });
            }
          }
          results.ForceDisplay(false);
        });
    }

    /// <summary> A line of a file, from its open editor when there is one. </summary>
    private string ReadLine(string file, int line)
    {
      ICyDocument doc;
      string[] lines;
      if (m_framework.DocumentManager.TryGetDocument(file, out doc) && doc is CyFileEditor)
        lines = ((CyFileEditor)doc).DocumentText.Split('\n');
      else if (File.Exists(file))
        lines = File.ReadAllLines(file);
      else
        lines = new string[0];
      return line >= 0 && line < lines.Length ? lines[line].TrimEnd('\r') : string.Empty;
    }
    #endregion

    #region Text Editor Commands
    /// <summary> Undo's the last edit. </summary>
    internal void Undo()
    {
      m_editor.Document.UndoRedo.Undo();
    }

    /// <summary> Redo's the last edit. </summary>
    internal void Redo()
    {
      m_editor.Document.UndoRedo.Redo();
    }

    /// <summary> Cuts currently selected text from the document. </summary>
    internal void Cut()
    {
      m_editor.SelectedView.CutToClipboard();
    }

    /// <summary> Copies currently selected text from the document. </summary>
    internal void Copy()
    {
      m_editor.SelectedView.CopyToClipboard();
    }

    /// <summary> Pastes the clipboard text into the document. </summary>
    internal void Paste()
    {

      try
      {
        /// This is the only exception found when pasting text into the editor that needs to be caught.
        m_editor.SelectedView.PasteFromClipboard();
      }
      catch (OutOfMemoryException) { edt.CannotLoadBigFile(CyApp.CurrentMsgMgr); this.Close(); }
    }

    /// <summary> Deletes currently selected text from the document. </summary>
    internal void Delete()
    {
      m_editor.SelectedView.Delete();
    }

    /// <summary> Selects all the text of the document. </summary>
    internal void SelectAll()
    {
      m_editor.SelectedView.Selection.SelectAll();
    }

    /// <summary> Prints a document sets off a modal printing dialog. </summary>
    internal void PrintFile(bool showDialog, bool useExtendedDialog)
    {
      if (CyPrintDocumentHelper.CanPerformPrinterAction(m_editor.PrintSettings.PrintDocument))
      {
        m_editor.PrintSettings.DocumentTitle = this.FileName;
        m_editor.Print(showDialog, useExtendedDialog);
      }
    }

    /// <summary> Opens up a print preview. </summary>
    internal void PrintPreview()
    {
      if (CyPrintDocumentHelper.CanPerformPrinterAction(m_editor.PrintSettings.PrintDocument))
      {
        m_editor.PrintSettings.DocumentTitle = this.FileName;
        m_editor.PrintPreview();
      }
    }

    /// <summary> Increases the indentation levdel of the current line or selected lines. </summary>
    internal void IncreaseLineIndent()
    {
      m_editor.SelectedView.Indent();
    }

    /// <summary> Decreases the indentation levdel of the current line or selected lines. </summary>
    internal void DecreaseLineIndent()
    {
      m_editor.SelectedView.Outdent();
    }

    /// <summary> Untabifies the selected lines. </summary>
    internal void UntabifySelectedLines()
    {
      m_editor.SelectedView.UntabifySelectedLines();
    }

    /// <summary> Tabifies the selected lines. </summary>
    internal void TabifySelectedLines()

    {
      m_editor.SelectedView.TabifySelectedLines();
    }

    /// <summary> Changes selected text to uppercase text. </summary>
    internal void MakeSelectedTextUppercase()
    {
      m_editor.SelectedView.ChangeCharacterCasing(CharacterCasing.Upper);
    }

    /// <summary> Changes selected text to lowercase text. </summary>
    internal void MakeSelectedTextLowercase()
    {
      m_editor.SelectedView.ChangeCharacterCasing(CharacterCasing.Lower);
    }

    /// <summary> Comments selected text in the document. </summary>
    internal void CommentSelectedText()
    {
      // Comment toggling always uses "//", whatever the language.
      m_editor.SelectedView.CommentLines("//");
    }

    /// <summary> Uncomments selected text in the document. </summary>
    internal void UncommentSelectedText()
    {
      m_editor.SelectedView.UncommentLines("//");
    }
    #endregion Text Editor Commands
    /// <summary>
    /// Instruct the attached debug provider to set the instruction pointer to the instruction pointer where the cursor is currently
    /// </summary>
    /// <returns></returns>
    internal CyErr SetNextInstruction()
    {
      CyErr err = CyErr.OK;
      String error;
      // Without a ready debugger, an error is returned instead of a request being sent; the
      // command's validity check normally prevents this.
      if (m_debuggerProvider != null && m_debuggerProvider.DebuggerReady)
      {
        err = m_debuggerProvider.SetNextInstruction(this.CanonicalName, m_editor.Caret.EditPosition.Line + 1);

      }
      else
      {
        error = "Shouldn't be here";
        err = new CyErr(error);
      }

      return err;
    }

    internal CyErr RunToCursor()
    {
      CyErr err = CyErr.OK;
      String error;
      if (m_debuggerProvider != null && m_debuggerProvider.DebuggerReady)
      {
        err = m_debuggerProvider.RunToInstruction(this.CanonicalName, m_editor.Caret.EditPosition.Line + 1);

      }
      else
      {
        error = "Shouldn't be here";
        err = new CyErr(error);
      }

      return err;
    }

  }
}
