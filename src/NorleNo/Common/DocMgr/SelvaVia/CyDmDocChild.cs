namespace NorleNo.Common.DocMgr.SelvaVia
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;

    using ActiproSoftware.UIStudio.Dock;

    /// <summary>
    /// Child window for doc viewer that contains the viewer
    /// </summary>
    public class CyDmDocChild : DocumentWindow
    {
        /// <summary>
        /// default components
        /// </summary>
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// the document class that stores info such as title and location of the document
        /// </summary>
        private CyDmDocument m_doc;

        /// <summary>
        /// the webbrowser used for viewing html pages
        /// </summary>
        private WebBrowser m_wb;

        /// <summary>
        /// the names of the tabs going back
        /// </summary>
        private Stack<string> m_backTabNames;

        /// <summary>
        /// the names of the tabs going forward
        /// </summary>
        private Stack<string> m_foreTabNames;

        /// <summary>
        /// the enum type containing where navigation to the page came from
        /// </summary>
        private enum NavSource
        {
            NONE,
            FORWARD,
            BACK,
            EXTERNAL   
        }

        /// <summary>
        /// where navigation came from
        /// </summary>
        private NavSource m_navSource;

        /// <summary>
        /// if the document was just opened
        /// </summary>
        private bool m_firstLoad;

        /// <summary>
        /// contains the name of the previous window
        /// </summary>
        private string m_previousName;

        /// <summary>
        /// the current url of the document
        /// </summary>
        private string m_url;

        /// <summary>
        /// dispose function clean up
        /// </summary>
        /// <param name="disposing">true if disposing</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// initialize the control
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // CyDmDocChild
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "CyDmDocChild";
            this.Size = new System.Drawing.Size(347, 247);
            this.ResumeLayout(false);
        }

        /// <summary>
        /// accessor for the document
        /// </summary>
        public CyDmDocument Document
        {
            get { return m_doc; }
            set { m_doc = value; }
        }

        /// <summary>
        /// accessor for the webbrowser
        /// </summary>
        public WebBrowser Browser
        {
            get { return m_wb; }
        }

        /// <summary>
        /// constructor for the doc child
        /// </summary>
        /// <param name="_doc">the document pointer</param>
        public CyDmDocChild(CyDmDocument _doc)
        {
            m_doc = _doc;
            m_wb = null;
            m_url = null;
            m_backTabNames = new Stack<string>();
            m_foreTabNames = new Stack<string>();
            m_previousName = string.Empty;
            InitializeComponent();


        }

        /// <summary>
        /// initialize and setup the display window
        /// </summary>
        public void DocReaderSetup(bool newTab, List<WebBrowserDocumentCompletedEventHandler> handlers)
        {
            // Every call treats the next page as navigated from outside, so its completion
            // retitles the tab from the page title.
            m_navSource = NavSource.EXTERNAL;

            // The browser and its handlers are only made for a new tab; when newTab is false on
            // the first call, m_wb stays null and the Dock assignment below throws.
            if (newTab)
            {
                m_wb = new WebBrowser();
                // This handler is added before the caller's handlers, so the tab text and current
                // url are updated before they run.
                m_wb.DocumentCompleted += new WebBrowserDocumentCompletedEventHandler(wb_DocumentCompleted);

                if (handlers != null)
                {
                    foreach (WebBrowserDocumentCompletedEventHandler handler in handlers)
                    {
                        m_wb.DocumentCompleted += handler;
                    }
                }

                m_wb.Navigating += new WebBrowserNavigatingEventHandler(wb_navigating);
                // The first navigation of a fresh browser records no history, so the opening page
                // never lands on the back stack.
                m_firstLoad = true;
            }

            // Only CHM and HTML documents fill the window; other types leave the browser docked as
            // it was.
            if (m_doc.DocumentType == DocType.CHM || m_doc.DocumentType == DocType.HTML)
            {
                m_wb.Dock = DockStyle.Fill;
            }
        }

        /// <summary>
        /// test to see if the url should be added
        /// </summary>
        /// <param name="url">the url of the page</param>
        /// <returns>true if the operation went well</returns>
        private bool TestURL(string url)
        {
            bool success = true;

            // External http pages, blank pages and script urls are skipped, so they never change
            // the url, title or tab history; only links under the remote server count.
            if (url.StartsWith("http") && !url.StartsWith(CyDmDocument.REMOTE_SERVER_LOCATION))
            {
                success = false;
            }
            else if (url.Equals("about:blank"))
            {
                success = false;
            }
            else if (url.StartsWith("javascript:"))
            {
                success = false;
            }

            return success;
        }

        /// <summary>
        /// called if the document has completed
        /// </summary>
        private void wb_DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
        {
            if (!TestURL(e.Url.ToString()))
            {
                return;
            }

            m_url = e.Url.ToString();

            // After a back or forward move the tab text was already taken from a stack while
            // navigating, so only a plain link click or an external open takes the page title.
            if (m_navSource == NavSource.NONE || m_navSource == NavSource.EXTERNAL)
            {
                this.Text = m_wb.DocumentTitle;
            }

            // Resetting here makes the next navigation count as a plain link unless GoBack or
            // GoForward sets it again.
            m_navSource = NavSource.NONE;
            // The name is kept so the next plain navigation can push the title of the page being
            // left.
            m_previousName = this.Text;
        }

        /// <summary>
        /// called in the document is navigating to create the history
        /// </summary>
        private void wb_navigating(Object sender, WebBrowserNavigatingEventArgs e)
        {
            if (!TestURL(e.Url.ToString()))
            {
                return;
            }

            // Only clears the flag; the first page's url is then set when loading completes.
            if (m_firstLoad)
            {
                m_firstLoad = false;
                return;
            }

            m_url = e.Url.ToString();

            switch (m_navSource)
            {
                // Stepping forward moves the current title onto the back stack and restores the
                // saved forward title, mirroring the browser's own history.
                case NavSource.FORWARD:
                    // save the tab name
                    m_backTabNames.Push(this.Text);

                    // The stacks can be shorter than the browser history, for example pages
                    // skipped by TestURL, so an empty stack leaves the title as is.
                    if (m_foreTabNames.Count > 0)
                    {
                        this.Text = m_foreTabNames.Pop();
                    }

                    break;

                case NavSource.BACK:
                    m_foreTabNames.Push(this.Text);

                    if (m_backTabNames.Count > 0)
                    {
                        this.Text = m_backTabNames.Pop();
                    }

                    break;

                // A new link starts a new branch: the page being left goes on the back stack and
                // any forward titles are dropped, as a browser drops forward history.
                case NavSource.NONE:
                    m_backTabNames.Push(m_previousName);
                    m_foreTabNames.Clear();
                    break;
            }
        }

        /// <summary>
        /// opens the document next in the history
        /// </summary>
        public void GoBack()
        {
            // The source is only set when the browser can really go back; otherwise a stale BACK
            // would change the next plain navigation.
            if (m_wb != null && m_wb.CanGoBack)
            {
                m_navSource = NavSource.BACK;
                m_wb.GoBack();
            }
        }

        /// <summary>
        /// opens the document next in the forward queue
        /// </summary>
        public void GoForward()
        {
            if (m_wb != null && m_wb.CanGoForward)
            {
                m_navSource = NavSource.FORWARD;
                m_wb.GoForward();
            }
        }

        /// <summary>
        /// get the name of the doc page selected
        /// </summary>
        public string GetSelectedDocName()
        {
            // This is the title stored after the last load completed, not necessarily the current
            // tab text.
            return m_previousName;
        }

        /// <summary>
        /// push the current name onto the back stack
        /// </summary>
        public void PushCurrentName()
        {
            m_backTabNames.Push(this.Text);
        }

        public string GetURL()
        {
            return m_url;
        }
    }
}
