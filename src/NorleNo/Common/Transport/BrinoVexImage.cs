/*
 * Defines five static image descriptors that point into one shared bitmap strip by index, all
 * tagged with the same strip ID. AddImageStrips registers that bitmap under the ID in a
 * CyImageStripDirectory, so each descriptor's Id and Index can be looked up against the registered
 * strip. Each instance only holds the bitmap, ID and index it was given.
 */
using System.Drawing;
using System.Windows.Forms;

using NorleNo.Framework;
using NorleNo.Common.Base;
using System;

namespace NorleNo.Common.Transport
{
    /// <summary>
    /// This small class is to house the image and index necessary
    /// to display certain images in the transportation UI
    /// It will simply create the images once.
    /// </summary>
    public class BrinoVexImage
    {
        #region BrinoVexImage definitions

        private static readonly CyUniqueID TRANSPORT_ID = new CyUniqueID("Transport", new Guid("CA79DC8A-C7D5-4874-BE80-5EA55D41D6DA"), "Transport Images");
        private static Bitmap transportImage = resource.images;

        /// <summary>
        /// Static field initializers run in textual order, so these entries must stay below
        /// TRANSPORT_ID and transportImage; placed above them, they would capture null.
        /// </summary>
        public static readonly BrinoVexImage VisualIdentifyEnd = new BrinoVexImage(transportImage, TRANSPORT_ID, 0);
        public static readonly BrinoVexImage VisualIdentifyStart = new BrinoVexImage(transportImage, TRANSPORT_ID, 1);
        public static readonly BrinoVexImage DebugHWType = new BrinoVexImage(transportImage, TRANSPORT_ID, 2);
        public static readonly BrinoVexImage DebugChannel = new BrinoVexImage(transportImage, TRANSPORT_ID, 3);
        public static readonly BrinoVexImage DebugTarget = new BrinoVexImage(transportImage, TRANSPORT_ID, 4);
        #endregion

        public static void AddImageStrips(CyImageStripDirectory direct)
        {
            direct.Add(TRANSPORT_ID, transportImage);
        }

        public readonly Bitmap ImageList;
        public readonly CyUniqueID Id;
        public readonly int Index;

        public BrinoVexImage(Bitmap list, CyUniqueID id, int index)
        {
            ImageList = list;
            Id = id;
            Index = index;
        }
    }
}
