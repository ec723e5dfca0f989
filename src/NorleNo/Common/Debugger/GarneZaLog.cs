using System;
using System.IO;
using NorleNo.Common.Base;

namespace NorleNo.Common.Debugger
{
    /// <summary>
    /// Per-session debugger log written next to the application's log file as debugger-000.log,
    /// debugger-001.log and so on.
    /// </summary>
    public class GarneZaLog
    {
        private const string LOG_FILE_NM = "debugger-";

        /// <summary>
        /// Takes the first numbered file that can be opened for writing, truncating it; a file held
        /// open by another running instance throws and the next number is tried, so two instances
        /// get 000 and 001.
        /// </summary>
        public GarneZaLog()
        {
            // Set the logging file
            int i = 0;
            string dirPath = System.IO.Path.GetDirectoryName(CyApp.GetCurrentApp().LogPath);
            // The program's log folder is made by its first log; the loop below waits for a file it can open.
            Directory.CreateDirectory(dirPath);
            do
            {
                string fileNm = LOG_FILE_NM + i.ToString("D3") + ".log";
                var path = Path.Combine(dirPath, fileNm);
                try
                {
                    // Overwrites an existing file of that name rather than appending, so an old
                    // log with a free number is lost.
                    m_writer = new System.IO.StreamWriter(path, false);
                }
                catch (System.Exception)
                {
                    // Can fail if file is in use; if a new file cannot be created either,
                    // no later number will succeed, so logging stays off.
                    if (!File.Exists(path))
                        break;
                }
                ++i;
            } while (m_writer == null);
        }
        /// <summary>
        /// Flushes after every message so the file stays current if the process ends without
        /// Dispose.
        /// </summary>
        public void Write(string msg)
        {
            if (m_writer != null)
            {
                m_writer.Write(msg);
                m_writer.Flush();
            }
        }
        public void WriteLine(string msg)
        {
            Write(msg + System.Environment.NewLine);
        }
        /// <summary>
        /// Safe to call more than once: the writer is cleared after the first close, and later
        /// Write calls become no-ops.
        /// </summary>
        public void Dispose()
        {
            if (m_writer != null)
                try
                {
                    m_writer.Close();
                    m_writer.Dispose();
                    m_writer = null;
                }
                catch (System.Exception)
                {
                    // Ignore exceptions
                }
        }
        private System.IO.StreamWriter m_writer;
    }
}
