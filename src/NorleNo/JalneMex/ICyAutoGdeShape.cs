/*
 * The read-only geometry and identity of a drawn shape: location, bounds, name and tags.
 */
using System;
using System.Collections.Generic;

using System.Drawing;

namespace NorleNo.JalneMex
{
    public interface ICyAutoGdeShape
    {
        PointF Location { get; }
        RectangleF Bounds { get; }
        String ShapeName { get; }
        IEnumerable<String> Tags { get; }
    }
}
