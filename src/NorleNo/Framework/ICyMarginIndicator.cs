using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Xml.Serialization;

using NorleNo.Common.Base;

namespace NorleNo.Framework
{
    /// <summary>
    /// A mark on one line of a document, drawn in the document's indicator margin (bookmarks,
    /// breakpoints, the current line of the debugger). CyDocumentManager keeps them and attaches
    /// them to the open document whose canonical name matches.
    /// </summary>
    public interface ICyMarginIndicator
    {
        /// <summary>Full name of the document the indicator belongs to.</summary>
        string CanonicalDocName { get; }

        /// <summary>Name of the document as stored: relative to CanonicalAnchor when it has one.</summary>
        string PersistentName { get; set; }

        /// <summary>Folder that PersistentName is relative to.</summary>
        string CanonicalAnchor { get; set; }

        /// <summary>One-based line of the indicator.</summary>
        int LineNumber { get; set; }

        /// <summary>The open document showing the indicator, or null.</summary>
        ICyMarginIndicatorDocument Document { get; set; }

        /// <summary>Indicators of higher precedence are drawn over the others on the same line.</summary>
        int Precedence { get; }

        bool HasGlyph { get; }

        Image GetDisplayImage();
    }

    /// <summary>A margin indicator saved with the project (see CyBookmarkData).</summary>
    public interface ICySerializableMarginIndicator : ICyMarginIndicator, IXmlSerializable
    {
    }

    /// <summary>A document that shows margin indicators.</summary>
    public interface ICyMarginIndicatorDocument : ICyDocument
    {
        /// <summary>Raised when the user clicks the indicator margin.</summary>
        event EventHandler<CyMarginClickedEventArgs> MarginClicked;

        /// <summary>One-based line of the caret.</summary>
        int CurrentLine { get; }

        void AddIndicator(ICyMarginIndicator indicator);

        void RemoveIndicator(ICyMarginIndicator indicator);

        void Refresh(ICyMarginIndicator indicator);

        IEnumerable<T> GetIndicatorsAt<T>(int line) where T : ICyMarginIndicator;
    }

    /// <summary>Keeps the margin indicators of all documents (the document manager).</summary>
    public interface ICyMarginIndicatorManager
    {
        void AddIndicator(ICyMarginIndicatorDocument doc, ICyMarginIndicator indicator);

        void RemoveIndicator(ICyMarginIndicator indicator);

        void MoveIndicator(ICyMarginIndicator indicator, int newLineLocation);

        void GotoIndicator(ICyMarginIndicator indicator);
    }

    /// <summary>A click in the indicator margin of a document.</summary>
    public class CyMarginClickedEventArgs : MouseEventArgs
    {
        public ICyMarginIndicatorDocument Document { get; private set; }

        /// <summary>One-based line that was clicked (0 when below the last line).</summary>
        public int LineClicked { get; private set; }

        public CyMarginClickedEventArgs(ICyMarginIndicatorDocument document, int lineClicked,
            MouseButtons button, int clicks, int x, int y, int delta)
            : base(button, clicks, x, y, delta)
        {
            Document = document;
            LineClicked = lineClicked;
        }
    }

    /// <summary>
    /// Base of the margin indicators. The document name is kept whole; PersistentName gives it
    /// relative to CanonicalAnchor, and a relative name given before the anchor is resolved
    /// against the anchor once it is set.
    /// </summary>
    public abstract class CyMarginIndicator : ICyMarginIndicator
    {
        private string m_docName;
        private string m_anchor;
        private ICyMarginIndicatorDocument m_document;

        protected CyMarginIndicator(int lineNumber)
        {
            LineNumber = lineNumber;
        }

        public string CanonicalDocName
        {
            get { return m_docName; }
        }

        public string PersistentName
        {
            get
            {
                if (m_docName != null && !string.IsNullOrEmpty(m_anchor))
                {
                    string anchor = m_anchor.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
                    if (m_docName.StartsWith(anchor, StringComparison.OrdinalIgnoreCase))
                        return m_docName.Substring(anchor.Length);
                }
                return m_docName;
            }
            set
            {
                m_docName = (value != null && !string.IsNullOrEmpty(m_anchor) && !Path.IsPathRooted(value))
                    ? Path.Combine(m_anchor, value)
                    : value;
            }
        }

        public string CanonicalAnchor
        {
            get { return m_anchor; }
            set
            {
                m_anchor = value;
                if (m_docName != null && !string.IsNullOrEmpty(value) && !Path.IsPathRooted(m_docName))
                    m_docName = Path.Combine(value, m_docName);
            }
        }

        public int LineNumber { get; set; }

        /// <summary>
        /// Attaching the indicator to a document gives a nameless indicator that document's name, so
        /// it finds its document again when the file is reopened.
        /// </summary>
        public ICyMarginIndicatorDocument Document
        {
            get { return m_document; }
            set
            {
                m_document = value;
                if (value != null && string.IsNullOrEmpty(m_docName))
                    m_docName = value.CanonicalName;
            }
        }

        public virtual int Precedence
        {
            get { return 0; }
        }

        public virtual bool HasGlyph
        {
            get { return true; }
        }

        public abstract Image GetDisplayImage();
    }
}

namespace NorleNo.Framework.DocumentManager
{
    /// <summary>Kinds of span indicators; each is drawn in the span layer of the same index.</summary>
    public enum CySpanIndicatorType
    {
        INDICATOR_PASSIVE = 0,
        StackElement = 1,
        CurrentStack = 2,
        Execution = 3,
        C_SPAN_INDICATOR_DEBUGGER = 4
    }

    /// <summary>A margin indicator that also colours the text of its line.</summary>
    public interface ICySpanIndicator : ICyMarginIndicator
    {
        CySpanIndicatorType Type { get; }

        Color ForeGround { get; }

        Color BackGround { get; }
    }
}
