// A stand-in for the Actipro library's SyntaxEditor event arguments, enums, renderer, print
// settings, column guides and code snippet folders, written from this program's callers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.Windows.Forms;

namespace ActiproSoftware.SyntaxEditor
{
    public enum WordWrapType { None, Word, Character, VisualAndDocument }
    public enum SyntaxEditorSplitType { None, DualVertical, DualHorizontal, FourWay }
    public enum SelectionModes { None, ContinuousStream, Block, Default = ContinuousStream }
    public enum CharClass { Any, AlphaNumeric, Letter, Digit, Whitespace, LineTerminator, NonLineTerminator, Punctuation }
    public enum ColumnGuideValueType { AbsoluteCharacter, Pixels }
    public enum CodeSnippetTypes { Expansion = 1, SurroundsWith = 2, Surround = SurroundsWith, Replacement = 4 }
    public enum IncrementalSearchEventType { Start, Update, Stop }
    public enum LocationToPositionAlgorithm { BestFit, Block, LastCharacter, WordBoundaries }

    public enum SyntaxEditorHitTestTarget
    {
        None, Text, IndicatorMarginArea, Margin = IndicatorMarginArea, LineNumberMarginArea, SelectionMarginArea, UserMarginArea, OutliningMarginArea, ScrollBar,
    }

    /// <summary>What is under a point of the editor.</summary>
    public class SyntaxEditorHitTestResult
    {
        internal SyntaxEditorHitTestResult(SyntaxEditorHitTestTarget target, int offset, DocumentLine line, int tokenIndex, IToken token, DocumentPosition position)
        {
            Target = target; Offset = offset; DocumentLine = line; TokenIndex = tokenIndex; Token = token; DocumentPosition = position;
        }
        public SyntaxEditorHitTestTarget Target { get; }
        public int Offset { get; }
        public DocumentLine DocumentLine { get; }
        public int TokenIndex { get; }
        public IToken Token { get; }
        public DocumentPosition DocumentPosition { get; }
        public int DisplayLineIndex { get { return DocumentPosition.Line; } }
        public EditPosition EditPosition { get { return new EditPosition(DocumentPosition.Line, DocumentPosition.Character); } }
    }

    public class EditorViewEventArgs : EventArgs
    {
        public EditorViewEventArgs(EditorView view) { View = view; }
        public EditorView View { get; }
    }

    public class EditorViewMouseEventArgs : MouseEventArgs
    {
        public EditorViewMouseEventArgs(EditorView view, MouseEventArgs e, SyntaxEditorHitTestResult hit)
            : base(e.Button, e.Clicks, e.X, e.Y, e.Delta)
        {
            View = view; HitTestResult = hit;
        }
        public EditorView View { get; }
        public SyntaxEditorHitTestResult HitTestResult { get; }
        public bool Cancel { get; set; }
        /// <summary>Set to make the next click count as a first click (no double click).</summary>
        public bool ResetClickCount { get; set; }
    }

    public delegate void EditorViewEventHandler(object sender, EditorViewEventArgs e);
    public delegate void EditorViewMouseEventHandler(object sender, EditorViewMouseEventArgs e);

    public class SelectionEventArgs : EventArgs
    {
        public SelectionEventArgs(Selection selection, DocumentPosition caret) { Selection = selection; DisplayCaretDocumentPosition = caret; }
        public Selection Selection { get; }
        public DocumentPosition DisplayCaretDocumentPosition { get; }
        public DocumentPosition CaretDocumentPosition { get { return DisplayCaretDocumentPosition; } }
    }

    public delegate void SelectionEventHandler(object sender, SelectionEventArgs e);

    /// <summary>A key is about to be typed; Cancel stops it.</summary>
    public class KeyTypingEventArgs : CancelEventArgs
    {
        public KeyTypingEventArgs(char keyChar, Keys keyData) { KeyChar = keyChar; KeyData = keyData; }
        public char KeyChar { get; }
        public Keys KeyData { get; }
    }

    public class KeyTypedEventArgs : EventArgs
    {
        public KeyTypedEventArgs(char keyChar, Keys keyData) { KeyChar = keyChar; KeyData = keyData; }
        public char KeyChar { get; }
        public Keys KeyData { get; }
    }

    public delegate void KeyTypingEventHandler(object sender, KeyTypingEventArgs e);
    public delegate void KeyTypedEventHandler(object sender, KeyTypedEventArgs e);

    /// <summary>A new line was started; IndentAmount is the indent (in columns) it gets.</summary>
    public class SmartIndentEventArgs : EventArgs
    {
        public SmartIndentEventArgs(int indentAmount) { IndentAmount = indentAmount; }
        public int IndentAmount { get; set; }
    }

    public class IncrementalSearchEventArgs : EventArgs
    {
        public IncrementalSearchEventArgs(IncrementalSearchEventType type, FindReplaceResultSet results) { EventType = type; ResultSet = results; }
        public IncrementalSearchEventType EventType { get; }
        public FindReplaceResultSet ResultSet { get; }
    }

    public delegate void IncrementalSearchEventHandler(object sender, IncrementalSearchEventArgs e);

    /// <summary>Colours of the editor's parts.</summary>
    public class SyntaxEditorRenderer
    {
        /// <summary>
        /// This stub only stores the flag: nothing resets the renderer's colours when the system
        /// colours change, unlike the library's renderer, which resets its properties on such a
        /// change when the flag is set.
        /// </summary>
        public bool ResetAllPropertiesOnSystemColorChange { get; set; }
        public Color LineModificationMarkingSavedColor { get; set; } = Color.LimeGreen;
        public Color LineModificationMarkingUnsavedColor { get; set; } = Color.Gold;
        public Color CurrentLineHighlightingBackColor { get; set; } = Color.FromArgb(232, 242, 254);
        public Color IndicatorMarginBackColor { get; set; } = SystemColors.Control;
        public Color LineNumberMarginForeColor { get; set; } = Color.Teal;
        /// <summary>The border drawn around the editor (null: none).</summary>
        public ActiproSoftware.Drawing.Border Border { get; set; }
    }

    public class VisualStudio2005SyntaxEditorRenderer : SyntaxEditorRenderer { }

    /// <summary>A vertical line drawn at a column.</summary>
    public class ColumnGuide
    {
        public ColumnGuide(ColumnGuideValueType type, int value, Color color) { ValueType = type; Value = value; Color = color; }
        public ColumnGuideValueType ValueType { get; set; }
        public int Value { get; set; }
        public Color Color { get; set; }
    }

    public class ColumnGuideCollection : List<ColumnGuide>
    {
        internal event EventHandler Changed;
        public new void Add(ColumnGuide g) { base.Add(g); Changed?.Invoke(this, EventArgs.Empty); }
        public new void Clear() { base.Clear(); Changed?.Invoke(this, EventArgs.Empty); }
    }

    /// <summary>Printing of the editor's document.</summary>
    public class PrintSettings
    {
        private readonly SyntaxEditor m_editor;
        private PrintDocument m_printDocument;
        private int m_nextLine;

        internal PrintSettings(SyntaxEditor editor) { m_editor = editor; }

        public string DocumentTitle { get; set; }
        public bool LineNumberMarginVisible { get; set; }

        /// <summary>The print document that prints the editor's text page by page.</summary>
        public PrintDocument PrintDocument
        {
            get
            {
                if (m_printDocument != null) return m_printDocument;
                m_printDocument = new PrintDocument();
                m_printDocument.BeginPrint += (s, e) => { m_nextLine = 0; m_printDocument.DocumentName = DocumentTitle ?? m_editor.Document.Filename ?? "Document"; };
                m_printDocument.PrintPage += PrintPage;
                // Mono's preview draws each page as tall as the paper, whatever its orientation: a landscape page is
                // previewed on the paper turned.
                m_printDocument.QueryPageSettings += (s, e) =>
                {
                    if (!m_printDocument.PrintController.IsPreview || !e.PageSettings.Landscape) return;
                    e.PageSettings.PaperSize = new PaperSize(e.PageSettings.PaperSize.PaperName, e.PageSettings.PaperSize.Height, e.PageSettings.PaperSize.Width);
                    e.PageSettings.Landscape = false;
                };
                return m_printDocument;
            }
        }

        private void PrintPage(object sender, PrintPageEventArgs e)
        {
            var doc = m_editor.Document;
            var font = m_editor.Font;
            // In hundredths of an inch, as the margins: the printer's and the preview's graphics measured it otherwise.
            float lineHeight = font.GetHeight(100);
            // Mono's printer graphics draw a unit, a hundredth of an inch, as a point (1/72 inch): the page fell off the paper.
            // They keep their transform from one page to the next: it is set anew for each page.
            if (!m_printDocument.PrintController.IsPreview && Environment.OSVersion.Platform != PlatformID.Win32NT) { e.Graphics.ResetTransform(); e.Graphics.ScaleTransform(0.72f, 0.72f); }
            float y = e.MarginBounds.Top;
            if (!string.IsNullOrEmpty(DocumentTitle))
            {
                e.Graphics.DrawString(DocumentTitle, font, Brushes.Black, e.MarginBounds.Left, y);
                y += lineHeight * 2;
            }
            // NoClip: Mono's printer graphics clip a line drawn in its rectangle away altogether.
            var format = new StringFormat(StringFormatFlags.NoWrap | StringFormatFlags.NoClip);
            while (m_nextLine < doc.Lines.Count && y + lineHeight <= e.MarginBounds.Bottom)
            {
                string text = doc.Lines[m_nextLine].Text.Replace("\t", new string(' ', doc.TabSize));
                if (LineNumberMarginVisible) text = (m_nextLine + 1).ToString().PadLeft(5) + "  " + text;
                e.Graphics.DrawString(text, font, Brushes.Black, new RectangleF(e.MarginBounds.Left, y, e.MarginBounds.Width, lineHeight), format);
                y += lineHeight;
                m_nextLine++;
            }
            e.HasMorePages = m_nextLine < doc.Lines.Count;
        }
    }

    /// <summary>A snippet file (.snippet) with its title and shortcut.</summary>
    public class CodeSnippet
    {
        public string Title { get; set; }
        public string Shortcut { get; set; }
        public string Description { get; set; }
        public string CodeText { get; set; }
        public string Path { get; set; }

        public static CodeSnippet Load(string path)
        {
            var snippet = new CodeSnippet { Path = path, Title = System.IO.Path.GetFileNameWithoutExtension(path) };
            try
            {
                var x = new System.Xml.XmlDocument();
                x.Load(path);
                foreach (System.Xml.XmlElement e in x.GetElementsByTagName("*"))
                {
                    switch (e.LocalName)
                    {
                        case "Title": snippet.Title = e.InnerText; break;
                        case "Shortcut": snippet.Shortcut = e.InnerText; break;
                        case "Description": snippet.Description = e.InnerText; break;
                        case "Code": snippet.CodeText = e.InnerText; break;
                    }
                }
            }
            catch (System.Xml.XmlException) { }
            return snippet;
        }
    }

    /// <summary>A folder of snippet files and its sub-folders.</summary>
    public class CodeSnippetFolder
    {
        private List<CodeSnippet> m_snippets;
        private CodeSnippetFolderCollection m_children;

        public CodeSnippetFolder(string name, string path) { Name = name; Path = path; }

        public string Name { get; set; }
        public string Path { get; set; }

        public IList<CodeSnippet> CodeSnippets
        {
            get
            {
                if (m_snippets == null)
                {
                    m_snippets = new List<CodeSnippet>();
                    if (Directory.Exists(Path)) foreach (var f in Directory.GetFiles(Path, "*.snippet")) m_snippets.Add(CodeSnippet.Load(f));
                }
                return m_snippets;
            }
        }

        public CodeSnippetFolderCollection ChildFolders
        {
            get
            {
                if (m_children == null)
                {
                    m_children = new CodeSnippetFolderCollection();
                    if (Directory.Exists(Path)) foreach (var d in Directory.GetDirectories(Path)) m_children.Add(new CodeSnippetFolder(System.IO.Path.GetFileName(d), d));
                }
                return m_children;
            }
        }
    }

    public class CodeSnippetFolderCollection : List<CodeSnippetFolder> { }

    /// <summary>Settings of a find or replace.</summary>
    [Serializable]
    public class FindReplaceOptions
    {
        public string FindText { get; set; } = string.Empty;
        public string ReplaceText { get; set; } = string.Empty;
        public bool MatchCase { get; set; }
        public bool MatchWholeWord { get; set; }
        public bool SearchUp { get; set; }
        public bool SearchInSelection { get; set; }
        public bool SearchHiddenText { get; set; } = true;
        public FindReplaceSearchType SearchType { get; set; }
    }

    public enum FindReplaceSearchType { Normal, Wildcard, RegularExpression }

    public class FindReplaceResult
    {
        internal FindReplaceResult(TextRange range) { TextRange = range; }
        public TextRange TextRange { get; }
    }

    public class FindReplaceResultSet : List<FindReplaceResult>
    {
        public bool PastDocumentEnd { get; internal set; }
        public int ReplaceCount { get; internal set; }
    }
}
