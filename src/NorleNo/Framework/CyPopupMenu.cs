using System;
using System.Drawing;
using ActiproSoftware.UIStudio.Bar;
using System.Windows.Forms;

namespace NorleNo.Framework
{
    /// <summary>
    /// Popup menu that refreshes its commands' validity just before it is shown.
    /// </summary>
    public class CyPopupMenu : PopupMenu
    {
        private WellaTo m_framework;
        private CyUniqueID m_id;

        public CyPopupMenu(WellaTo framework, CyUniqueID id)
            : base(id.Id)
        {
            m_framework = framework;
            m_id = id;

            // Indirectly adds the command to the registry that manages arrow keys and access keys        
            framework.PopupMenus.Add(this);
        }


        public void UpdateAllCommandLinks()
        {
            UpdateAllCommandLinks(CommandLinks);
        }

        /// <summary>
        /// Walks submenus recursively, so nested commands are also refreshed.
        /// </summary>
        private void UpdateAllCommandLinks(BarCommandLinkCollection links)
        {
            foreach (BarCommandLink link in links)
            {
                // update the command
                m_framework.UpdateCommandValidity(link.CommandCore);

                // if the command link can have children, then update the children
                if (link is IBarPopupCommandLink)
                    UpdateAllCommandLinks(((IBarPopupCommandLink)link).CommandLinks);
            }
        }


        public void UpdateLinksAndShow(Point point)
        {
            UpdateAllCommandLinks();
            Show(point);
        }

        /// <summary>
        /// The owner control gets focus before commands are refreshed, so validity is checked
        /// against that control.
        /// </summary>
        public void UpdateLinksAndShow(Control ownerControl, Point point)
        {
            ownerControl.Focus();
            UpdateAllCommandLinks();
            Show(ownerControl, point);
        }

        public void UpdateLinksAndShow(Control ownerControl, Point point, bool isClientLocation)
        {
            ownerControl.Focus();
            UpdateAllCommandLinks();
            Show(ownerControl, point, isClientLocation);
        }

        /// <summary>
        /// Link images are disposed every time the menu closes, but only on the top level, and not
        /// after the menu itself has been disposed.
        /// </summary>
        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);

            // check if the popup menu had been disposed
            if(!IsDisposed)
            {
                // look at the upmost level of command links
                foreach (BarCommandLink link in CommandLinks)
                {
                    // check if the command link has an image
                    if (link.Image != null)
                    {
                        // dispose and null out the images
                        // This needs to be done to prevent memory build up because the CommandLink
                        // is not being disposed properly (which would result in a memory leak)
                        link.Image.Dispose();
                        link.Image = null;
                    }
                }
            }
        }

    }
}
