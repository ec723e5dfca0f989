/*
 * Immutable event data holding a link's new text and image index, both set only by the
 * constructor.
 */
using System;

namespace NorleNo.Framework
{
    public class CyLinkChangedEventArgs : EventArgs
    {
        public readonly string Text;
        public readonly int ImageIndex;

        public CyLinkChangedEventArgs(string text, int imageIndex)
        {
            this.Text = text;
            this.ImageIndex = imageIndex;
        }
    }
}
