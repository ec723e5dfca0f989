using System.IO;
using System.Threading;

namespace NorleNo.Common.Base
{
    /// <summary>
    /// Copies a reader to a writer on a thread of its own, line by line, so that a process's
    /// second output stream is drained while the first is read. Join waits until the reader ends.
    /// </summary>
    public class CyStreamProxy
    {
        private readonly TextReader m_src;
        private readonly TextWriter m_dst;
        private readonly Thread m_thread;

        public CyStreamProxy(TextReader src, TextWriter dst)
        {
            m_src = src;
            m_dst = dst;
            m_thread = CyBasic.CreateThreadWithInvariantCulture(Copy);
            m_thread.IsBackground = true;
            m_thread.Start();
        }

        public void Join()
        {
            m_thread.Join();
        }

        private void Copy()
        {
            string line;
            while ((line = m_src.ReadLine()) != null)
            {
                m_dst.WriteLine(line);
            }
            m_dst.Flush();
        }
    }
}
