using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using NorleNo.Common.Base;

namespace NorleNo.Gde.Common
{
    /// <summary>
    /// Property descriptors for the line of a shape (colour, width, dash style), as shown in the
    /// shape formatting dialog.
    /// </summary>
    public static class CyPenPropDescriptor
    {
        public const string LineColorName = "Line color";
        public const string LineWidthName = "Line width";
        public const string LineStyleName = "Line style";

        const string LineColorId = LineColorName;
        const string LineWidthId = LineWidthName;
        const string LineStyleId = LineStyleName;

        static readonly string[] s_ids = { LineColorId, LineWidthId, LineStyleId };

        /// <summary>Gets descriptors for the parts of <paramref name="pen"/> (defaults when null).</summary>
        public static IEnumerable<CyPropDescriptor> GetPenDescriptors(Pen pen, string category)
        {
            Color color = (pen != null) ? pen.Color : Color.Black;
            float width = (pen != null) ? pen.Width : 1f;
            DashStyle dash = (pen != null) ? pen.DashStyle : DashStyle.Solid;

            yield return new CyPropDescriptor(typeof(Color), LineColorName, color, string.Empty, category, SETTING_ID: LineColorId);
            yield return new CyPropDescriptor(typeof(float), LineWidthName, width, string.Empty, category, SETTING_ID: LineWidthId);
            yield return new CyPropDescriptor(typeof(DashStyle), LineStyleName, dash, string.Empty, category,
                isExclusive: true, values: new DashStyle[] { DashStyle.Solid, DashStyle.Dash, DashStyle.Dot, DashStyle.DashDot, DashStyle.DashDotDot },
                SETTING_ID: LineStyleId);
        }

        /// <summary>Reads the line settings back from <paramref name="bag"/>; parts the shapes disagree on are null.</summary>
        public static CyPenInfo GetPenInfo(CyMetaPropBag bag)
        {
            return new CyPenInfo(Read<Color>(bag, LineColorId), Read<float>(bag, LineWidthId), Read<DashStyle>(bag, LineStyleId));
        }

        /// <summary>Makes the line descriptors in <paramref name="bag"/> read-only or editable.</summary>
        public static void SetReadOnlyOnProps(CyMetaPropBag bag, bool readOnly)
        {
            foreach (string id in s_ids)
            {
                CyMetaPropDescriptor meta;
                if (bag.TryGetMetaDesciptor(id, out meta)) meta.SetReadonlyForAllPropDescriptors(readOnly);
            }
        }

        static T? Read<T>(CyMetaPropBag bag, string id) where T : struct
        {
            CyMetaPropDescriptor meta;
            if (!bag.TryGetMetaDesciptor(id, out meta)) return null;
            object value = meta.GetValue(null);
            if (value is T) return (T)value;
            return null;
        }
    }
}
