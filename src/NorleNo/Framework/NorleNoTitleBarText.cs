using System;

namespace NorleNo.Framework
{
    /// <summary>
    /// Disposable so that using(...) { set titlebar text } can be used to do temporary changes to the main form
    /// title bar text, but still be sure to get reset afterwards.
    /// </summary>
    public class NorleNoTitleBarText : IDisposable
    {
        public enum CyTextPriority { Primary, Secondary };

        private WellaTo m_framework;
        private string m_text;
        private CyTextPriority m_type;
        private bool m_isDisposed;

        /// <summary>
        /// Text this set with
        /// </summary>
        public string Text
        {
            get { return m_text; }
        }

        /// <summary>
        /// True if this object has been disposed of 
        /// </summary>
        public bool IsDisposed
        {
            get { return m_isDisposed; }
        }

        public CyTextPriority TextPriority
        {
            get { return m_type; }
        }

        /// <summary>
        /// Constructor - 
        /// </summary>
        /// <param name="framework">Framework to bind with.  Cannot be null</param>
        /// <param name="text">Text to set the title bar to </param>
        /// <param name="type">Type of text</param>
        public NorleNoTitleBarText(WellaTo framework, string text, CyTextPriority type)
        {
            // Registration comes last, so the framework already sees Text and TextPriority set. A
            // null framework throws here, and nothing gets registered.
            m_framework = framework;
            m_text = text;
            m_type = type;
            m_isDisposed = false;
            m_framework.pvt_RegisterTitlebarText(this);
        }

        /// <summary>
        /// Dispose of this entry and stop affecting the titlebar
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool wasUser)
        {
            // Only an explicit Dispose unregisters, because the finalizer passes false and changes
            // nothing. The flag makes repeated Dispose calls do nothing.
            if (wasUser && !m_isDisposed)
            {
                m_framework.pvt_UnregisterTitlebarText(this);
                m_framework = null;
                m_isDisposed = true;
            }
        }

        /// <summary>
        /// Runs only if Dispose was never called, and it leaves the text registered.
        /// </summary>
        ~NorleNoTitleBarText()
        {
            Dispose(false);
        }
    }
}
