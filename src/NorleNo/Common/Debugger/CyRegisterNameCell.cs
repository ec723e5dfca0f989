/*
 * Draws a register-name table cell: the name is shown with every '=' turned into a space and then
 * trimmed, and a single '=' is drawn at the far edge of the same bounds.
 */
using System;
using System.Drawing;

using NorleNo.Common.Base;
using NorleNo.Common.Base.Controls;
using NorleNo.Common.Debugger;

namespace NorleNo.Common.Debugger
{
    class CyRegisterNameCell : CyTableViewTextCell
    {
        public CyRegisterNameCell(string name)
            : base(false, name)
        {
        }

        protected override void _drawContents(Graphics g, string text, Font font, SolidBrush brush, Rectangle bounds, StringFormat fmt)
        {
            string str = text.Replace('=', ' ');
            str = str.Trim();
            g.DrawString(str, font, brush, bounds, fmt);

            // The caller's format is copied so that changing Alignment here does not alter the
            // format used for the name.
            StringFormat rfmt = new StringFormat(fmt);
            rfmt.Alignment = StringAlignment.Far;
            g.DrawString("=", font, brush, bounds, rfmt);
            rfmt.Dispose();
        }
    }
}
