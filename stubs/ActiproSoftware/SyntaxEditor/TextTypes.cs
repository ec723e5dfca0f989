// A stand-in for the Actipro library's SyntaxEditor text primitives (TextRange, DocumentPosition,
// EditPosition ranges, modification arguments), written from this program's callers. Offsets count
// characters of the document text, whose line terminator is a single '\n'.
using System;

namespace ActiproSoftware.SyntaxEditor
{
    /// <summary>A span of offsets; StartOffset may be after EndOffset (a backwards selection).</summary>
    public struct TextRange
    {
        public TextRange(int offset) : this(offset, offset) { }
        public TextRange(int startOffset, int endOffset) { StartOffset = startOffset; EndOffset = endOffset; }
        public int StartOffset { get; set; }
        public int EndOffset { get; set; }
        public int FirstOffset { get { return Math.Min(StartOffset, EndOffset); } }
        public int LastOffset { get { return Math.Max(StartOffset, EndOffset); } }
        public int Length { get { return LastOffset - FirstOffset; } }
        public bool IsZeroLength { get { return StartOffset == EndOffset; } }
        public TextRange Normalized { get { return new TextRange(FirstOffset, LastOffset); } }
        public bool Contains(int offset) { return offset >= FirstOffset && offset < LastOffset; }
        public bool Contains(TextRange range) { return range.FirstOffset >= FirstOffset && range.LastOffset <= LastOffset; }
        public bool OverlapsWith(TextRange range) { return range.FirstOffset < LastOffset && range.LastOffset > FirstOffset; }
        public static bool operator ==(TextRange a, TextRange b) { return a.StartOffset == b.StartOffset && a.EndOffset == b.EndOffset; }
        public static bool operator !=(TextRange a, TextRange b) { return !(a == b); }
        public override bool Equals(object obj) { return obj is TextRange r && r == this; }
        public override int GetHashCode() { return StartOffset * 397 ^ EndOffset; }
        public override string ToString() { return "{" + StartOffset + "-" + EndOffset + "}"; }
    }

    /// <summary>A line index and a character index in it (both from 0).</summary>
    public struct DocumentPosition : IComparable<DocumentPosition>
    {
        public DocumentPosition(int line, int character) { Line = line; Character = character; }
        public int Line { get; set; }
        public int Character { get; set; }
        /// <summary>No position (-1, -1).</summary>
        public static DocumentPosition Empty { get { return new DocumentPosition(-1, -1); } }
        public int CompareTo(DocumentPosition other) { return Line != other.Line ? Line.CompareTo(other.Line) : Character.CompareTo(other.Character); }
        public static bool operator ==(DocumentPosition a, DocumentPosition b) { return a.Line == b.Line && a.Character == b.Character; }
        public static bool operator !=(DocumentPosition a, DocumentPosition b) { return !(a == b); }
        public static bool operator <(DocumentPosition a, DocumentPosition b) { return a.CompareTo(b) < 0; }
        public static bool operator >(DocumentPosition a, DocumentPosition b) { return a.CompareTo(b) > 0; }
        public override bool Equals(object obj) { return obj is DocumentPosition p && p == this; }
        public override int GetHashCode() { return Line * 397 ^ Character; }
        public override string ToString() { return "(" + Line + "," + Character + ")"; }
    }

    /// <summary>A position on screen columns (tabs expanded); here equal to the document position.</summary>
    public struct EditPosition
    {
        public EditPosition(int line, int character) { Line = line; Character = character; }
        public int Line { get; set; }
        public int Character { get; set; }
        public override string ToString() { return "(" + Line + "," + Character + ")"; }
        public static implicit operator DocumentPosition(EditPosition p) { return new DocumentPosition(p.Line, p.Character); }
        public static implicit operator EditPosition(DocumentPosition p) { return new EditPosition(p.Line, p.Character); }
    }

    public struct DocumentPositionRange
    {
        public DocumentPositionRange(DocumentPosition start, DocumentPosition end) { StartPosition = start; EndPosition = end; }
        public DocumentPositionRange(int startLine, int startCharacter, int endLine, int endCharacter)
            : this(new DocumentPosition(startLine, startCharacter), new DocumentPosition(endLine, endCharacter)) { }
        public DocumentPosition StartPosition { get; set; }
        public DocumentPosition EndPosition { get; set; }
        public DocumentPosition Start { get { return StartPosition; } }
        public DocumentPosition End { get { return EndPosition; } }
        public DocumentPosition FirstPosition { get { return StartPosition < EndPosition ? StartPosition : EndPosition; } }
        public DocumentPosition LastPosition { get { return StartPosition < EndPosition ? EndPosition : StartPosition; } }
        /// <summary>How many lines the range touches.</summary>
        public int Lines { get { return System.Math.Abs(EndPosition.Line - StartPosition.Line) + 1; } }
    }

    public struct EditPositionRange
    {
        public EditPositionRange(EditPosition start, EditPosition end) { StartPosition = start; EndPosition = end; }
        public EditPositionRange(int startLine, int startCharacter, int endLine, int endCharacter)
            : this(new EditPosition(startLine, startCharacter), new EditPosition(endLine, endCharacter)) { }
        public EditPosition StartPosition { get; set; }
        public EditPosition EndPosition { get; set; }
        public EditPosition Start { get { return StartPosition; } }
        public EditPosition End { get { return EndPosition; } }
        public EditPosition FirstPosition { get { return Before(StartPosition, EndPosition) ? StartPosition : EndPosition; } }
        /// <summary>How many lines the range touches.</summary>
        public int Lines { get { return Math.Abs(EndPosition.Line - StartPosition.Line) + 1; } }
        public EditPosition LastPosition { get { return Before(StartPosition, EndPosition) ? EndPosition : StartPosition; } }
        private static bool Before(EditPosition a, EditPosition b) { return a.Line < b.Line || (a.Line == b.Line && a.Character <= b.Character); }
    }

    public enum LineTerminator { CarriageReturnNewline, Newline, CarriageReturn, CarriageReturnLineFeed = CarriageReturnNewline, LineFeed = Newline }

    /// <summary>Why the text changed (typing, a paste, a change made by code ...).</summary>
    public enum DocumentModificationType
    {
        Custom, Default = Custom, Typing, Delete, Backspace, Paste, Cut, Replace, ReplaceAll, Undo, Redo, Indent, Outdent,
        Programmatic, ProgrammaticViewSide, UserTypedText, AutoComplete, AutoReplace, ChangeCase, DragAndDrop, Comment, Uncomment,
    }

    [Flags]
    public enum DocumentModificationOptions { None = 0, CheckReadOnly = 1, RetainSelection = 2, NoCaretMove = 4 }

    /// <summary>One change: at Offset, DeletedText was replaced by InsertedText.</summary>
    public class DocumentModification
    {
        internal DocumentModification(DocumentModificationType type, int offset, string deleted, string inserted)
        {
            Type = type; Offset = offset; DeletedText = deleted; InsertedText = inserted;
        }
        public DocumentModificationType Type { get; }
        public int Offset { get; }
        public string DeletedText { get; }
        public string InsertedText { get; }
        public int DeletedLength { get { return DeletedText.Length; } }
        public int InsertedLength { get { return InsertedText.Length; } }
        public int InsertionEndOffset { get { return Offset + InsertedText.Length; } }
        public int DeletionEndOffset { get { return Offset + DeletedText.Length; } }
        public bool IsUndo { get { return Type == DocumentModificationType.Undo; } }
        public bool IsRedo { get { return Type == DocumentModificationType.Redo; } }
        public int LinesInsertedCount { get { return Count(InsertedText); } }
        public int LinesDeletedCount { get { return Count(DeletedText); } }
        private static int Count(string s) { int n = 0; foreach (char c in s) if (c == '\n') n++; return n; }
    }

    public class DocumentModificationEventArgs : EventArgs
    {
        public DocumentModificationEventArgs(Document document, DocumentModification modification) { Document = document; Modification = modification; }
        public Document Document { get; }
        public DocumentModification Modification { get; }
    }

    public class TextRangeEventArgs : EventArgs
    {
        public TextRangeEventArgs(TextRange textRange) { TextRange = textRange; }
        public TextRange TextRange { get; }
    }

    public delegate void DocumentModificationEventHandler(object sender, DocumentModificationEventArgs e);
}
