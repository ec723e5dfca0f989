using System;
using System.Drawing;
using NorleNo.Common.Base;

namespace NorleNo.Gde.Common
{
    /// <summary>
    /// Property descriptor for the fill of a shape. The value is a <see cref="Brush"/>; null means
    /// no fill.
    /// </summary>
    public class CyBrushTypePropertyDescriptor : CyPropDescriptor
    {
        public CyBrushTypePropertyDescriptor(Brush brush, string category, string name, string insensitiveName)
            : base(typeof(Brush), name, brush ?? new SolidBrush(Color.White), string.Empty, category, SETTING_ID: insensitiveName)
        {
        }
    }
}
