/*
 * Abstract context-menu entry: a subclass supplies the click action, while the text, image and
 * enabled state are fixed once by a constructor.
 */
using System.Drawing;
using NorleNo.Extensions.Common;

namespace NorleNo.Extensions.Gde
{
    public abstract class CyContextMenuItem_v1
    {
        public string Text { get; private set; }
        public Image Image { get; private set; }
        public bool Enabled { get; private set; }
        public abstract CyCustErr OnClicked(ICyContextMenuItemArgs_v1 args);
        
        /// <summary>
        /// Short form: the entry has no image and starts enabled.
        /// </summary>
        protected CyContextMenuItem_v1(string text) : this(text, null, true)
        {
        }

        protected CyContextMenuItem_v1(string text, Image image, bool enabled)
        {
            Text = text;
            Image = image;
            Enabled = enabled;
        }
    }
}
