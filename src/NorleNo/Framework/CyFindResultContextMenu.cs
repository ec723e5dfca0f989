using System;
using ActiproSoftware.WinUICore;
using System.Windows.Forms;

namespace NorleNo.Framework
{
    /// <summary>
    /// Context menu for the result window of the Find Replace "Find All"
    /// </summary>
    public class CyFindResultContextMenu : OwnerDrawContextMenu
    {
        private OwnerDrawMenuItem m_currLineItem;
        private OwnerDrawMenuItem m_nextLineItem;
        private OwnerDrawMenuItem m_previousLineItem;
        private OwnerDrawMenuItem m_clearAllItem;
        private OwnerDrawMenuItem m_stopBackgroudItem;

        /// <summary>
        /// Constructor, create contextual menu item
        /// </summary>
        /// <param name="currentLine">Provide for the event handler</param>
        /// <param name="previousLine">Provide for the event handler</param>
        /// <param name="nextLine">Provide for the event handler</param>
        /// <param name="clearAll">Provide for the event handler</param>
        /// <param name="stopSearch">Provide for the event handler</param>
        public CyFindResultContextMenu(EventListener currentLine, EventListener previousLine, EventListener nextLine, EventListener clearAll, EventListener stopSearch)
        {
            // Image order sets the indexes 0 to 4 used by the items below; reordering the images
            // changes which icon each item shows.
            ImageList list = new ImageList();
            list.Images.Add(Resource1.goto_current_line);
            list.Images.Add(Resource1.goto_previous);
            list.Images.Add(Resource1.goto_next);
            list.Images.Add(Resource1.clear_all);
            list.Images.Add(Resource1.stop_find);
            ImageList = list;

            m_currLineItem = new OwnerDrawMenuItem(Resource1.FRCurrentLine, 0, currentLine.Invoke, Shortcut.None, string.Empty);
            m_previousLineItem = new OwnerDrawMenuItem(Resource1.FRPreviousLine, 1, previousLine.Invoke, Shortcut.None, string.Empty);
            m_nextLineItem = new OwnerDrawMenuItem(Resource1.FRNextLine, 2, nextLine.Invoke, Shortcut.None, string.Empty);
            m_clearAllItem = new OwnerDrawMenuItem(Resource1.FRCLearAll, 3, clearAll.Invoke, Shortcut.None, string.Empty);
            m_stopBackgroudItem = new OwnerDrawMenuItem(Resource1.FRStopBackground, 4, stopSearch.Invoke, Shortcut.None, string.Empty);
            // Display order differs from creation order: clear and stop first, then a separator,
            // then current, next and previous line.
            MenuItems.Add(m_clearAllItem);
            MenuItems.Add(m_stopBackgroudItem);
            MenuItems.Add(new OwnerDrawMenuItem("-"));
            MenuItems.Add(m_currLineItem);
            MenuItems.Add(m_nextLineItem);
            MenuItems.Add(m_previousLineItem);
        }

        /// <summary>
        /// Set Current Line menu item state
        /// </summary>
        public bool CurrentLineState
        {
            set
            {
                // The item is looked up by reference, so the setters keep working if the menu
                // order changes.
                int pos = MenuItems.IndexOf(m_currLineItem);
                MenuItems[pos].Enabled = value;
            }
        }

        /// <summary>
        /// Set Next Line menu item state
        /// </summary>
        public bool NextLineState
        {
            set
            {
                int pos = MenuItems.IndexOf(m_nextLineItem);
                MenuItems[pos].Enabled = value;
            }
        }

        /// <summary>
        /// Set Previous Line menu item state
        /// </summary>
        public bool PreviosLineState
        {
            set
            {
                int pos = MenuItems.IndexOf(m_previousLineItem);
                MenuItems[pos].Enabled = value;
            }
        }

        /// <summary>
        /// Set Clear All menu item state
        /// </summary>
        public bool ClearAllState
        {
            set
            {
                int pos = MenuItems.IndexOf(m_clearAllItem);
                MenuItems[pos].Enabled = value;
            }
        }

        /// <summary>
        /// Set StopBackground menu item state
        /// </summary>
        public bool StopBackgroundState
        {
            set
            {
                int pos = MenuItems.IndexOf(m_stopBackgroudItem);
                MenuItems[pos].Enabled = value;
            }
        }
    }
}
