using System;
using System.Drawing;
using System.Drawing.Text;
using NorleNo.Common.Base;

namespace NorleNo.Common.GdeGfxlib
{
    /// <summary>
    /// Archives an enum of the drawing library (which carries no guid) by its name, so that the
    /// text shapes' fonts and string formats can be saved in documents.
    /// </summary>
    public abstract class CyDrawingEnumArchiver<T> : ICyEnumArchiver where T : struct
    {
        public Type ForType { get { return typeof(T); } }

        public ushort Version { get { return 1; } }

        public string Serialize(object obj)
        {
            return obj.ToString();
        }

        public object DeSerialize(string str, ushort version)
        {
            return Enum.Parse(typeof(T), str);
        }
    }

    [CyTypeMapper, CyEnumTypeArchiverAttribute]
    public sealed class CyFontStyleArchiver : CyDrawingEnumArchiver<FontStyle> { }

    [CyTypeMapper, CyEnumTypeArchiverAttribute]
    public sealed class CyGraphicsUnitArchiver : CyDrawingEnumArchiver<GraphicsUnit> { }

    [CyTypeMapper, CyEnumTypeArchiverAttribute]
    public sealed class CyStringAlignmentArchiver : CyDrawingEnumArchiver<StringAlignment> { }

    [CyTypeMapper, CyEnumTypeArchiverAttribute]
    public sealed class CyStringFormatFlagsArchiver : CyDrawingEnumArchiver<StringFormatFlags> { }

    [CyTypeMapper, CyEnumTypeArchiverAttribute]
    public sealed class CyStringTrimmingArchiver : CyDrawingEnumArchiver<StringTrimming> { }

    [CyTypeMapper, CyEnumTypeArchiverAttribute]
    public sealed class CyHotkeyPrefixArchiver : CyDrawingEnumArchiver<HotkeyPrefix> { }
}
