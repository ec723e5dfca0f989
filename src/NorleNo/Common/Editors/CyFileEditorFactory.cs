/*
 * Creates text editor documents for one file type in three ways: opening an existing file, making
 * a blank file, or making a file from a template's text. It also supplies find/replace targets for
 * files whether or not they are open. Every editor is built from the factory's stored mode,
 * language definition path, default extension, filter and outlining flag. Each editor gets its
 * line-number margin bound to shared settings and a Closed handler that removes itself. The line,
 * column and overwrite status panels are static, so all factory instances share them and write to
 * the same text.
 */
using System;
using System.Collections.Generic;
using ActiproSoftware.UIStudio.Bar;
using System.Windows.Forms;
using NorleNo.Common.ProjMgmt.Model;
using CyBuildType = NorleNo.Common.ProjMgmt.Model.CyBuildType;
using NorleNo.Common.Base;
using NorleNo.Common.Editors.Properties;
using NorleNo.Framework;
using NorleNo.Framework.FindReplace;
using System.IO;
using ActiproSoftware.UIStudio.Dock;

namespace NorleNo.Common.Editors
{
	public class CyFileEditorFactory : ICyEditorFactory, IDisposable
	{
    // ReSharper disable InconsistentNaming
		public delegate ICyFindReplaceDoc FRDocCreator(string pathName);

	  private readonly bool m_defaultFilter;
	  protected readonly bool m_collapseOutliningByDefault;
		protected readonly string m_mode;
		protected readonly WellaTo m_framework;
		private readonly CyBuildType m_buildType;
		protected readonly string m_langDefPath;
		protected readonly string m_defaultExtension;
		protected readonly string m_fileFilter;

		private readonly string m_fileTypeHandled;
		private event EventHandler m_extensionsHandledChanged;

		/// <summary>
		/// Shared by every factory and exposed through StatusPanels; the static properties below
		/// store their values only as panel text.
		/// </summary>
		private static readonly StatusBarLabelPanel m_linePanel = new StatusBarLabelPanel{AutoSize = StatusBarPanelAutoSize.Contents};
		private static readonly StatusBarLabelPanel m_columnPanel = new StatusBarLabelPanel{AutoSize = StatusBarPanelAutoSize.Contents};
		private static readonly StatusBarLabelPanel m_overwritePanel = new StatusBarLabelPanel{AutoSize = StatusBarPanelAutoSize.Contents};
	  private static readonly List<ActiproSoftware.UIStudio.Bar.StatusBarPanel> m_panels = new List<ActiproSoftware.UIStudio.Bar.StatusBarPanel>{m_linePanel, m_columnPanel, m_overwritePanel};

		public static int LineNumber
		{
			// Reverses the setter's format: "Ln 12 " loses "Ln", is trimmed to "12" and parses to
			// 12, so the text must hold that form when read.
			get { return int.Parse(m_linePanel.Text.Replace("Ln", "").Trim()); }
			set { m_linePanel.Text = "Ln " + value.ToString() + " "; }
		}

		public static int ColumnNumber
		{
			get { return int.Parse(m_columnPanel.Text.Replace("Col", "").Trim()); }
			set { m_columnPanel.Text = "Col " + value.ToString() + " "; }
		}

		public static bool OverwriteMode
		{
			// Any text other than exactly "OVR", including an unset panel, reads as false.
			get { return m_overwritePanel.Text == "OVR"; }
			set { m_overwritePanel.Text = value ? "OVR" : "INS"; }
		}

		public static IEnumerable<ActiproSoftware.UIStudio.Bar.StatusBarPanel> StatusPanels
		{
			get { return m_panels; }
		}

		private readonly object m_lock = new object();

		public CyFileEditorFactory(string fileTypeHandled, string[] extensions, string mode, WellaTo framework,
		  string defaultExtension, string fileFilter, bool collapseOutlinginByDefault)
			: this(fileTypeHandled, extensions, mode, framework, null, defaultExtension, fileFilter, CyBuildType.NONE, collapseOutlinginByDefault, false)
		{
		}

		public CyFileEditorFactory(string fileTypeHandled, string[] extensions, string mode, WellaTo framework,
		  string langDefPath, string defaultExtension, string fileFilter, CyBuildType buildType, bool collapseOutlinginByDefault, bool defaultFilter)
		{
		  m_defaultFilter = defaultFilter;
		  m_collapseOutliningByDefault = collapseOutlinginByDefault;
			m_fileTypeHandled = fileTypeHandled;
			// The array is copied into a new list, so later changes to the caller's array do not
			// alter Extensions.
			m_extensions = new List<string>(extensions);

			m_mode = mode;
			m_framework = framework;
			m_langDefPath = langDefPath;
			m_defaultExtension = defaultExtension;
			m_fileFilter = fileFilter;
			m_buildType = buildType;

		  // A null or empty mode skips registration with the framework.
		  if (!string.IsNullOrEmpty(m_mode))
		  {
		    m_framework.RegisterNewMode(m_mode);
		  }
		}

		public bool SupportsFindReplace
		{
			get { return true; }
		}

	    public ICyFindReplaceDoc CreateFindReplaceProxyDoc(string canonicalFileName)
	    {
	        ICyDocument doc;
            // An open document is returned itself, so the search runs on the live editor. If it
            // does not implement ICyFindReplaceDoc, the cast gives null rather than falling back
            // to a proxy.
            if (m_framework.DocumentManager.IsOpen(canonicalFileName) && m_framework.DocumentManager.TryGetDocument(canonicalFileName, out doc))
            {
                return doc as ICyFindReplaceDoc;
            }

	        // Files that are not open get a text proxy built from the path and the document
	        // manager.
	        return new NorleNo.Framework.FindReplace.CyFindReplaceTextProxy( canonicalFileName, m_framework.DocumentManager);
	    }

	    public string Filter
		{
			get { return m_fileFilter; }
		}

		public string LanguageDefinitionPath
		{
			get { return m_langDefPath; }
		}

		public event EventHandler ExtensionsHandledChanged
		{
			add
			{
				// Adding and removing handlers both lock on m_lock, so concurrent subscribers do
				// not lose each other's changes to the delegate field.
				lock (m_lock)
				{
					m_extensionsHandledChanged += value;
				}
			}
			remove
			{
				lock (m_lock)
				{
					m_extensionsHandledChanged -= value;
				}
			}
		}

		public string FileTypeHandled
		{
			get { return m_fileTypeHandled; }
		}

		private readonly List<string> m_extensions;
		public IEnumerable<string> Extensions
		{
			get { return m_extensions; }
		}

    /// <summary>
    /// Uses the factory's own language definition and the enhanced editor; subclasses can call the
    /// protected overload to vary either.
    /// </summary>
    public virtual bool OpenFile(string canonicalName, out ICyDocument document, out CyErr err)
		{
			return OpenFile(canonicalName, m_langDefPath, true, out document, out err);
		}

		public bool NewFileFromTemplate(string filename, string templateFile, out ICyDocument document, out CyErr err)
		{
		  return NewFileFromTemplate(filename, templateFile, m_langDefPath, true, out document, out err);
		}

		protected bool OpenFile(string canonicalName, string langDefPath, bool useEnhancedEditor, out ICyDocument document, out CyErr err)
		{
			CyFileEditor editor = null;
			try
			{
				// The document title is the file name without directory, while the full canonical
				// name is kept for loading.
				editor = new CyFileEditor(Path.GetFileName(canonicalName), canonicalName, m_framework, m_mode,
					langDefPath, m_defaultExtension, m_fileFilter, m_collapseOutliningByDefault, useEnhancedEditor);
				ApplyBindings(editor);
				editor.LoadFile(canonicalName);

				editor.HelpProvider.ChangeHelpTopic("understanding_norleno/framework/Text_Editor.htm");

				editor.Closed += editor_Closed;
				document = editor;
				err = CyErr.Ok;
				return true;
			}
			catch (Exception e)
			{
				// The editor is null if its constructor threw. Otherwise the binding added by
				// ApplyBindings is cleared before the editor is disposed, and the exception
				// becomes the returned error.
				if (editor != null)
				{
					editor.SyntaxEditor.DataBindings.Clear();
					editor.Dispose();
				}
				document = null;
				err = new CyErr(e, e.Message);
				return false;
			}
		}

		protected bool NewFileFromTemplate(string filename, string templateFile, string langDefPath, bool useEnhancedEditor, out ICyDocument document, out CyErr err)
		{
			string contents;
			// If the template cannot be read, the method returns false with that read error and no
			// document.
			err = CyFile.ReadAllText(templateFile, out contents);
			if (err.IsNotOk)
			{
				document = null;
				return false;
			}

			// A filename that is not canonical is passed on as an empty canonical name, while its
			// file name part still becomes the title.
			string cname = CyPathUtil.IsCanonical(filename) ? filename : string.Empty;
			var editor = new CyFileEditor(Path.GetFileName(filename), cname, m_framework, m_mode, langDefPath,
				m_defaultExtension, m_fileFilter, m_collapseOutliningByDefault, useEnhancedEditor);
			ApplyBindings(editor);
			editor.DocumentText = contents;
			// Set after the text is assigned, so the new document starts as modified.
			editor.DocumentModified = true;
			editor.HelpProvider.ChangeHelpTopic("understanding_norleno/framework/Text_Editor.htm");
			editor.Closed += editor_Closed;
			document = editor;
			if (err.IsNotOk)
			{
				return false;
			}

			return true;
		}

		protected void editor_Closed(object sender, TabbedMdiWindowEventArgs e)
		{
			// Detaches from the window that raised the event, so each editor's subscription lasts
			// only until it closes.
			e.TabbedMdiWindow.Closed -= editor_Closed;
		}

		/// <summary>
		/// Always reports success, and unlike the other creation paths sets no help topic.
		/// </summary>
		public virtual ICyDocument NewFile(string filename, string canonicalName, out CyErr err)
		{
			err = CyErr.Ok;
			var editor = new CyFileEditor(filename, canonicalName, m_framework, m_mode, m_langDefPath, m_defaultExtension, m_fileFilter, m_collapseOutliningByDefault, true);
			ApplyBindings(editor);
			editor.DocumentModified = true;
			editor.Closed += editor_Closed;
			return editor;
		}

		public bool ProvidesDefaultFilter
		{
			get { return m_defaultFilter; }
		}


		#region IDisposable Members

		public void Dispose()
		{
			Dispose( true );
			GC.SuppressFinalize( this );
		}

		/// <summary>
		/// Empty hook for subclasses; wasUser is true from Dispose() and false from the finalizer.
		/// </summary>
		protected virtual void Dispose( bool wasUser )
		{
		}

		#endregion

		~CyFileEditorFactory()
		{
			Dispose( false );
		}

		protected void ApplyBindings( CyFileEditor editor )
		{
			// Each editor's LineNumberMarginVisible follows ShowLineNumbers on the settings object
			// returned by CyApp.AquireSettings.
			editor.SyntaxEditor.DataBindings.Add( new Binding( "LineNumberMarginVisible", CyApp.AquireSettings<CyFileEditorSettings>(), "ShowLineNumbers" ) );
		}

		protected void OnExtensionsHandledChanged(EventArgs e)
		{
			// Passes the current delegate to CyBasic.RaiseEvent, which receives this factory as
			// sender.
			CyBasic.RaiseEvent(m_extensionsHandledChanged, this, e);
		}

		internal struct CyFileEditorInfo
		{
			public string Mode;
			public string LangDefPath;
			public string FileFilter;
			public string DefaultExtension;
			public bool CollapseOutliningByDefault;
		}

		/// <summary>
		/// Returns a value copy of the settings used to build editors, for internal code that needs
		/// to construct a matching CyFileEditor.
		/// </summary>
		internal CyFileEditorInfo GetFileEditorInfo()
		{
			return new CyFileEditorInfo()
			{
				Mode = m_mode,
				LangDefPath = m_langDefPath,
				FileFilter = m_fileFilter,
				DefaultExtension = m_defaultExtension,
				CollapseOutliningByDefault = m_collapseOutliningByDefault
			};
		}
	}
// ReSharper restore InconsistentNaming
}
