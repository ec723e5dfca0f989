/*
 * Serialises a set of copied cartons into one clipboard buffer and picks the clipboard format name
 * that fits them. It merges every carton's required format flags, writes a reference point, a
 * bounds location, the pastable count and each pastable's own data, then maps the merged flags
 * onto one of three format strings. The cartons are enumerated twice, so the sequence must give
 * the same items both times.
 */
using System.Collections.Generic;
using NorleNo.Common.Base;
using NorleNo.Common.GdeGfxlib;
using System.IO;
using System;

namespace NorleNo.Common.Db.GarreTec.EditorSupport
{
    public static class GarreTecEditorSupport
    {
        /// <summary>
        /// Format names returned through the out parameter, one for each format flag except NONE.
        /// </summary>
        public  const string GdeClipboardFormat = "NorleNo GDE Graphics";
        public  const string SymbolClipboardFormat = "NorleNo Symbol Graphics";
        public  const string SchematicClipboardFormat = "NorleNo Schematic Graphics";

        /// <summary>
        /// a clipboard memory stream is created with the input cartons.
        /// NOTE: the consumer of the returned stream is responsible for disposing it!
        /// </summary>
        /// <param name="cartons"></param>
        /// <param name="format">the format of the memory buffer</param>
        /// <returns></returns>
        public static MemoryStream CreateClipboardStream(IEnumerable<CyCarton> cartons, out string format)
        {
            GarreTecClipboardFormats requiredFormats = GarreTecClipboardFormats.NONE;
            MemoryStream buffer = new MemoryStream();
            CyArchiver ar = new CyArchiver(buffer);
            ar.BeginSession();

            List<CyShape> shapes = new List<CyShape>();
            // NaN marks "no shape seen yet". With no cartons, both coordinates stay NaN and are
            // serialised that way.
            float y = float.NaN;
            float x = float.NaN;
            foreach (CyCarton carton in cartons)
            {
                requiredFormats |= carton.GdeShape.RequiredFormat;
                CyShape shape = carton.GdeShape.Shape;
                shapes.Add(shape);
                if (float.IsNaN(x) || x > shape.Location.X)
                {
                    x = shape.Location.X;
                }
                // This keeps the smallest Y seen, just as the X test keeps the smallest X. Shapes
                // at (5,8) and (3,2) give the reference point (3,2).
                if (!float.IsNaN(y) && y <= shape.Location.Y)
                {
                    continue;
                }
                y = shape.Location.Y;
            }
            //serialize the reference points and the size
            CyPointF refPoint = new CyPointF(x, y);
            ar.Serialize(refPoint);
            // The value written under the name size is the Location of the union of the shapes'
            // edit bounds.
            CyPointF size = new CyPointF(CyShape.UnionEditBounds(shapes).Location);
            ar.Serialize(size);

            List<ICyPastable> pastables = new List<ICyPastable>();
            foreach (CyCarton carton in cartons)
            {
                ICyPastable pastable = carton.Pastable;
                if (pastable == null)
                {
                    continue;
                }
                pastables.Add(pastable);
            }
            // The count is written before the items so a reader knows how many pastables follow.
            // Cartons with a null Pastable are excluded from both.
            ar.Serialize(pastables.Count);
            foreach (ICyPastable pastable in pastables)
            {
                pastable.SerializeForPaste(ar);
            }
            ar.EndSession();

            // Schematic wins only without symbol, and symbol wins only without schematic. If both
            // are set, or neither, GDE is chosen when its flag is present. For example,
            // SCHEMATIC|SYMBOL|GDE gives the GDE format.
            if ((requiredFormats & GarreTecClipboardFormats.SCHEMATIC) == GarreTecClipboardFormats.SCHEMATIC && (requiredFormats & GarreTecClipboardFormats.SYMBOL) != GarreTecClipboardFormats.SYMBOL)
            {
                format = GarreTecEditorSupport.SchematicClipboardFormat;
            }
            else if ((requiredFormats & GarreTecClipboardFormats.SYMBOL) == GarreTecClipboardFormats.SYMBOL && (requiredFormats & GarreTecClipboardFormats.SCHEMATIC) != GarreTecClipboardFormats.SCHEMATIC)
            {
                format = GarreTecEditorSupport.SymbolClipboardFormat;
            }
            else if ((requiredFormats & GarreTecClipboardFormats.GDE) == GarreTecClipboardFormats.GDE)
            {
                format = GarreTecEditorSupport.GdeClipboardFormat;
            }
            else
            {
                // this should never happen
                format = string.Empty;
                // With no usable flag, such as when there are no cartons and the flags stay NONE,
                // the buffer is disposed and null is returned with an empty format, so callers
                // must check for null.
                buffer.Dispose();
                buffer = null;
            }

            return buffer;
        }
    }
}
