using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;

namespace NorleNo.Framework
{
    /// <summary>
    /// A utility class that maps a unique ID to an image in a strip.
    /// The ID can be found via the Offset property and referenced in
    /// Images property
    /// </summary>
    public class CyImageStripDirectory
    {
        private ImageList m_images;
        private Dictionary<CyUniqueID, int> m_imageOffset;

        /// <summary>
        /// 32-bit colour depth keeps the alpha channel of the strip images.
        /// </summary>
        public CyImageStripDirectory()
        {
            m_images = new ImageList();
			m_images.ColorDepth = ColorDepth.Depth32Bit;
            m_imageOffset = new Dictionary<CyUniqueID, int>();
        }

        /// <summary>
        /// Adds a mapping of an ID to an image strip
        /// </summary>
        /// <param name="key"><see cref="CyUniqueID"/>  for an image</param>
        /// <param name="value">An image that has a child images</param>
        public void Add(CyUniqueID key, Image value)
        {
            // The offset is the image count before the strip is added. For example, after a
            // 3-image strip, the next key maps to 3. A duplicate key throws before any image is
            // added, so offsets stay aligned.
            m_imageOffset.Add(key, m_images.Images.Count);
            // AddStrip splits the image into pieces the width of ImageList.ImageSize, so a strip
            // of 48x16 with a 16x16 size adds three images.
            m_images.Images.AddStrip(value);
        }

        /// <summary>
        /// Queries if a key was already added
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public bool ContainsKey(CyUniqueID key)
        {
            return m_imageOffset.ContainsKey(key);
        }

        internal Dictionary<CyUniqueID, int> Offset
        {
            get { return m_imageOffset; }
        }

        internal ImageList Images
        {
            get { return m_images; }
        }
    }
}
