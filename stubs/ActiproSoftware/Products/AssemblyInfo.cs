// A stand-in for the Actipro library's ActiproSoftware.Products.Docking assembly information
// (AssemblyInfo.Instance.GetImage), written from this program's callers: it gives the small
// images of the docking windows, drawn here.
using System.Collections.Generic;
using System.Drawing;

namespace ActiproSoftware.Products.Docking
{
    public enum ImageResource { WarningSmall, ErrorSmall, InformationSmall, CloseSmall }

    public class AssemblyInfo
    {
        private static readonly AssemblyInfo s_instance = new AssemblyInfo();
        private readonly Dictionary<ImageResource, Image> m_images = new Dictionary<ImageResource, Image>();

        public static AssemblyInfo Instance { get { return s_instance; } }

        /// <summary>A 16x16 image of the given kind.</summary>
        public Image GetImage(ImageResource resource)
        {
            lock (m_images)
            {
                if (m_images.TryGetValue(resource, out var img)) return img;
                var bmp = new Bitmap(16, 16);
                using (var g = Graphics.FromImage(bmp))
                {
                    g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
                    switch (resource)
                    {
                        case ImageResource.WarningSmall:
                            g.FillPolygon(Brushes.Gold, new[] { new Point(8, 1), new Point(15, 14), new Point(1, 14) });
                            g.DrawPolygon(Pens.DarkGoldenrod, new[] { new Point(8, 1), new Point(15, 14), new Point(1, 14) });
                            g.FillRectangle(Brushes.Black, 7, 5, 2, 5);
                            g.FillRectangle(Brushes.Black, 7, 11, 2, 2);
                            break;
                        case ImageResource.ErrorSmall:
                            g.FillEllipse(Brushes.Red, 1, 1, 14, 14);
                            g.DrawLine(new Pen(Color.White, 2), 5, 5, 11, 11);
                            g.DrawLine(new Pen(Color.White, 2), 11, 5, 5, 11);
                            break;
                        case ImageResource.InformationSmall:
                            g.FillEllipse(Brushes.RoyalBlue, 1, 1, 14, 14);
                            g.FillRectangle(Brushes.White, 7, 7, 2, 6);
                            g.FillRectangle(Brushes.White, 7, 3, 2, 2);
                            break;
                        default:
                            g.DrawLine(new Pen(Color.Black, 2), 4, 4, 12, 12);
                            g.DrawLine(new Pen(Color.Black, 2), 12, 4, 4, 12);
                            break;
                    }
                }
                m_images[resource] = bmp;
                return bmp;
            }
        }
    }
}
