using System.Windows.Forms;
using System.Linq;
using System.Runtime.InteropServices;

namespace NorleNo.Common.ProjMgmt.GUI
{
    /// <summary>
    /// Call-backs from javascript need to be defined in a ComVisible object.
    /// @see DesignerScript.SetObjectArgs()
    /// This class wraps the WebControl in a ComVisible way.
    /// </summary>
    [System.Runtime.InteropServices.ComVisibleAttribute(true)]
    public class BrowserObjectWrapper
    {
        private WebBrowser m_wb;
        
        /// <summary>
        /// Only code in this assembly can wrap an existing browser; COM callers get the public
        /// constructor, which creates its own.
        /// </summary>
        internal BrowserObjectWrapper(WebBrowser wb)
        {
            m_wb = wb;
        }

        /// <summary>Construct a new BrowserObjectWrapper which wraps a new WebBrowser.</summary>
        public BrowserObjectWrapper() 
            : this(new WebBrowser())
        {
        }

        /// <summary>Passes through to wrapped WebBrowser.</summary>
        /// <param name="to">URL to navigate to.</param>
        public void Navigate(string to)
        {
            // No checks are made here, so the URL string goes straight to the wrapped WebBrowser.
            m_wb.Navigate(to);
        }
    }
}
