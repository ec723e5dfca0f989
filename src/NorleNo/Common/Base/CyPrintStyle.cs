using System;
using System.IO;

namespace NorleNo.Common.Base
{
    /// <summary>
    /// How a debug dump is printed: how much detail (Level) and how far the current line is
    /// indented (Indent nesting steps of a fixed width).
    /// </summary>
    public class CyPrintStyle
    {
        private readonly int m_indentWidth;

        public CyPrintStyle(int indentWidth)
        {
            m_indentWidth = indentWidth;
            Level = CyPrintStyleLevel.VERBOSE;
        }

        public CyPrintStyle(CyPrintStyle other)
        {
            m_indentWidth = other.m_indentWidth;
            Indent = other.Indent;
            Level = other.Level;
        }

        public CyPrintStyleLevel Level { get; set; }

        /// <summary>
        /// The nesting depth.
        /// </summary>
        public int Indent { get; set; }

        public void IncrIndent()
        {
            Indent++;
        }

        public void DecrIndent()
        {
            if (Indent > 0)
            {
                Indent--;
            }
        }

        public void PrintIndent(TextWriter dst)
        {
            dst.Write(new string(' ', Indent * m_indentWidth));
        }

        public static void PrintIndent(TextWriter dst, CyPrintStyle style)
        {
            style.PrintIndent(dst);
        }

        /// <summary>
        /// A section title on its own line at the current indent, underlined.
        /// </summary>
        public static void PrintHeader(TextWriter dst, CyPrintStyle style, string title)
        {
            style.PrintIndent(dst);
            dst.WriteLine(title);
            style.PrintIndent(dst);
            dst.WriteLine(new string('-', title.Length));
        }
    }
}
