using System;
using ActiproSoftware.SyntaxEditor;

namespace NorleNo.Common.Base
{
    /// <summary>
    /// A place in a text file with zero-based line and column; -1 means not known.
    /// </summary>
    public class CyFileLocation0
    {
        public CyFileLocation0(string file, int line, int col)
        {
            File = file;
            Line = line;
            Column = col;
        }

        public CyFileLocation0(string file, DocumentPosition pos)
            : this(file, pos.Line, pos.Character)
        {
        }

        public string File { get; private set; }
        public int Line { get; private set; }
        public int Column { get; private set; }

        public CyFileLocation1 ConvertToBase1()
        {
            return new CyFileLocation1(File, (uint)(Line + 1), (uint)(Column + 1));
        }

        public DocumentPosition CreateDocumentPostion()
        {
            return new DocumentPosition(Math.Max(Line, 0), Math.Max(Column, 0));
        }

        public override string ToString()
        {
            return string.Format("{0}({1},{2})", File, Line, Column);
        }
    }

    /// <summary>
    /// A place in a text file with one-based line and column; 0 means not known.
    /// </summary>
    public class CyFileLocation1
    {
        public CyFileLocation1(string file, uint line, uint col)
        {
            File = file;
            Line = line;
            Column = col;
        }

        public string File { get; private set; }
        public uint Line { get; private set; }
        public uint Column { get; private set; }

        public CyFileLocation0 ConvertToBase0()
        {
            return new CyFileLocation0(File, (int)Line - 1, (int)Column - 1);
        }

        /// <summary>Two locations are equal when they name the same file, line and column.</summary>
        public override bool Equals(object obj)
        {
            CyFileLocation1 other = obj as CyFileLocation1;
            return other != null && string.Equals(File, other.File, StringComparison.Ordinal) && Line == other.Line && Column == other.Column;
        }

        public override int GetHashCode()
        {
            return (File == null ? 0 : StringComparer.Ordinal.GetHashCode(File)) ^ (int)(Line * 397) ^ (int)Column;
        }

        public override string ToString()
        {
            return string.Format("{0}({1},{2})", File, Line, Column);
        }
    }
}
