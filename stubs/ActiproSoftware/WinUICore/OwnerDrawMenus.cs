// A stand-in for the Actipro library's ActiproSoftware.WinUICore owner-drawn menus
// (OwnerDrawContextMenu, OwnerDrawMenuItem), written from this program's callers: classic context
// menu items that draw an image of the menu's image list beside their text.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace ActiproSoftware.WinUICore
{
    public class OwnerDrawContextMenu : ContextMenu
    {
        public ImageList ImageList { get; set; }
    }

    public class OwnerDrawMenuItem : MenuItem
    {
        public OwnerDrawMenuItem(string text) : base(text) { ImageIndex = -1; OwnerDraw = text != "-"; }

        /// <summary>An item with an image of the menu's image list, a click handler, a shortcut and a tag string.</summary>
        public OwnerDrawMenuItem(string text, int imageIndex, EventHandler onClick, Shortcut shortcut, string tag)
            : base(text, onClick, shortcut)
        {
            ImageIndex = imageIndex;
            Tag = tag;
            OwnerDraw = true;
        }

        public int ImageIndex { get; set; }
        public object Tag { get; set; }

        private ImageList Images
        {
            get
            {
                for (Menu m = Parent; m != null; m = (m as MenuItem)?.Parent)
                    if (m is OwnerDrawContextMenu c) return c.ImageList;
                return null;
            }
        }

        protected override void OnMeasureItem(MeasureItemEventArgs e)
        {
            var size = TextRenderer.MeasureText(Text.Replace("&", ""), SystemInformation.MenuFont);
            e.ItemWidth = size.Width + 24 + 8;
            e.ItemHeight = Math.Max(20, size.Height + 4);
        }

        protected override void OnDrawItem(DrawItemEventArgs e)
        {
            bool selected = (e.State & DrawItemState.Selected) != 0;
            e.Graphics.FillRectangle(selected ? SystemBrushes.Highlight : SystemBrushes.Menu, e.Bounds);
            var images = Images;
            if (images != null && ImageIndex >= 0 && ImageIndex < images.Images.Count)
                images.Draw(e.Graphics, e.Bounds.X + 2, e.Bounds.Y + (e.Bounds.Height - images.ImageSize.Height) / 2, ImageIndex);
            var color = !Enabled ? SystemColors.GrayText : selected ? SystemColors.HighlightText : SystemColors.MenuText;
            TextRenderer.DrawText(e.Graphics, Text, SystemInformation.MenuFont, new Rectangle(e.Bounds.X + 24, e.Bounds.Y, e.Bounds.Width - 24, e.Bounds.Height), color,
                TextFormatFlags.VerticalCenter | TextFormatFlags.Left);
        }
    }
}
