/*
 * Reads every line of a file stream into memory when it is constructed. ReadLine then hands the
 * lines back last line first, one per call, and returns null once they run out.
 */
using System;
using System.IO;

namespace NorleNo.Common.Base {
    public class CyReverseReader {
        private CyVector<string> m_lines;
        private StreamReader m_stream;
        private int m_currentLine;

        public CyReverseReader(FileStream s) {
            m_lines = new CyVector<string>();
            try {
                m_stream = new StreamReader(s);
                while (!m_stream.EndOfStream) {
                    m_lines.Add(m_stream.ReadLine());
                }
                m_currentLine = m_lines.Count - 1;
                // Closing the StreamReader also closes the FileStream that was passed in.
                m_stream.Close();
            }
            catch (Exception) {
                // If reading throws, the lines read so far are still served in reverse order.
                m_currentLine = m_lines.Count - 1;
                m_stream.Close();
            }
        }

        public string ReadLine() {
            if (m_currentLine < 0) {
                return null;
            }
            string line = m_lines[m_currentLine];
            m_currentLine--;
            return line;
        }

        public bool EOF {
            get { return m_currentLine < 0; }
        }

        /// <summary>
        /// Count minus one, which is the index of the last line: 3 lines give 2, and an empty file
        /// gives -1.
        /// </summary>
        public int Lines {
            get { return m_lines.Count - 1; }
        }
    }
}
