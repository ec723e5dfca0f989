using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using NorleNo.Common.Base;
using NorleNo.Framework;
using NorleNo.Framework.FindReplace;
using NorleNo.JalneMex;

namespace NorleNo.Tests.Shell
{
    /// <summary>
    /// A plain text document in a text box, standing for the source editor (010, not yet in the
    /// build) where the shell's file and location jobs need a document window.
    /// </summary>
    internal sealed class TextDocument : CyDocumentWindow, ICyLocDocument
    {
        private readonly TextBox m_box = new TextBox { Multiline = true, Dock = DockStyle.Fill };
        private DateTime m_timeStamp;
        private bool m_modified;

        /// <summary>The name Save As "asks" the user for.</summary>
        public static string NextSaveAsName;

        public TextDocument(WellaTo framework, string canonicalName) : base(framework)
        {
            Controls.Add(m_box);
            CanonicalName = canonicalName;
            if (!string.IsNullOrEmpty(canonicalName))
                ReloadFile();
            m_box.TextChanged += (s, e) => m_modified = true;
        }

        public string Content { get { return m_box.Text; } set { m_box.Text = value; } }
        public List<CyDocLoc> ShownLocs { get; } = new List<CyDocLoc>();

        public override bool IsModified { get { return m_modified; } }
        public override string Mode { get { return "Text"; } }
        public override DateTime TimeStamp { get { return m_timeStamp; } }
        public override bool ValidAsRecentFile() { return true; }

        public override void Save()
        {
            File.WriteAllText(CanonicalName, m_box.Text);
            m_timeStamp = File.GetLastWriteTimeUtc(CanonicalName);
            m_modified = false;
        }

        public override void ReloadFile()
        {
            m_box.Text = File.ReadAllText(CanonicalName);
            m_timeStamp = File.GetLastWriteTimeUtc(CanonicalName);
            m_modified = false;
        }

        public override CyAutoFwkSaveAsInfo GetSaveAsInfo() { return GetSaveAsInfo(CanonicalName); }

        public override CyAutoFwkSaveAsInfo GetSaveAsInfo(string canonicalName)
        {
            return NextSaveAsName == null ? null : new CyAutoFwkSaveAsInfo { FileName = NextSaveAsName };
        }

        public void GoToLocs(IList<CyDocLoc> locations) { ShownLocs.Clear(); ShownLocs.AddRange(locations); }
        public void GoToLocRange(CyDocLoc begin, CyDocLoc end) { GoToLocs(new[] { begin, end }); }
        public void ShowLocs(IList<CyDocLoc> locations) { }
        public void HideLocs(IList<CyDocLoc> locations) { }
    }

    /// <summary>A file template of the New File dialog.</summary>
    internal sealed class TextTemplate : ICyListViewItem
    {
        public System.Drawing.Icon DisplayIcon { get { return null; } }
        public string IconCaption { get { return "Text File"; } }
        public string NameTemplate { get { return "Text#.txt"; } }
        public string FileTemplate { get { return string.Empty; } }
        public string Description { get { return "An empty text file."; } }
        public string Group { get { return "Text"; } }
    }

    /// <summary>Text files of a test, and the text editor stand-in registered once.</summary>
    internal static class TextFiles
    {
        private static bool s_registered;

        public static void Register(WellaTo framework)
        {
            if (s_registered)
                return;
            framework.RegisterEditorFactory(new TextDocumentFactory(framework));
            framework.RegisterFileListViewItem(new TextTemplate());
            s_registered = true;
        }

        public static string Create(string name, string text)
        {
            string dir = Path.Combine(Path.GetTempPath(), "norleno-shell-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            string path = Path.Combine(dir, name);
            File.WriteAllText(path, text);
            return path;
        }
    }

    /// <summary>Opens .txt files as TextDocuments.</summary>
    internal sealed class TextDocumentFactory : ICyEditorFactory
    {
        private readonly WellaTo m_framework;
        public TextDocumentFactory(WellaTo framework) { m_framework = framework; }

        public string FileTypeHandled { get { return "Text File"; } }
        public IEnumerable<string> Extensions { get { return new[] { ".txt" }; } }
        public event EventHandler ExtensionsHandledChanged { add { } remove { } }
        public bool ProvidesDefaultFilter { get { return false; } }
        public string Filter { get { return "Text File (*.txt)|*.txt"; } }
        public bool SupportsFindReplace { get { return false; } }
        public ICyFindReplaceDoc CreateFindReplaceProxyDoc(string canonicalFileName) { return null; }

        public bool OpenFile(string canonicalName, out ICyDocument document, out CyErr err)
        {
            document = new TextDocument(m_framework, canonicalName);
            err = CyErr.Ok;
            return true;
        }

        public bool NewFileFromTemplate(string filename, string templateFile, out ICyDocument document, out CyErr err)
        {
            File.WriteAllText(filename, templateFile == null ? string.Empty : File.ReadAllText(templateFile));
            return OpenFile(filename, out document, out err);
        }

        /// <summary>A new file without a name yet stays untitled until Save As.</summary>
        public ICyDocument NewFile(string filename, string canonicalName, out CyErr err)
        {
            err = CyErr.Ok;
            return new TextDocument(m_framework, canonicalName) { TabText = filename };
        }

        public void Dispose() { }
    }
}
