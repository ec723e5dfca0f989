/*
 * Parses register-map XML whose root element is deviceData into a CyComponentDebugRegMap. It
 * reuses the base class parser, passing caller-supplied aliases and an address resolver. Its
 * private constructors mirror the base ones and start from an empty map.
 */
namespace NorleNo.Common.Base
{
    using System;
    using System.IO;
    using System.Runtime.InteropServices;
    using System.Xml;

    [CyTypeMapper]
    [Guid("D19FC938-3F6C-4910-ADD0-FDA38513E3A3")]
    [CyXmlElementName("deviceData")]
    [CyXmlUseDefaultAttrMapper]
    [CyXmlChildTypes(new Type[] { typeof(CyBlockInst) })]
    [CySerializable]
    public sealed class CyComponentDebugRegMap : CyBlockRegMap
    {
        [CyNonSerializable]
        public const string ELEMENT_NAME = "deviceData";

        // Passing this type makes the parser build a CyComponentDebugRegMap root, although the
        // result is still typed as the base class.
        public static CyBlockRegMap Parse(TextReader src, ICyTryGet<string, string> aliases, Converter<string, CyBlockElement> addrResolver, out CyErr err) =>
            ParseInternal(typeof(CyComponentDebugRegMap), src, aliases, addrResolver, out err);

        private CyComponentDebugRegMap()
        {
        }

        private CyComponentDebugRegMap(CyArchiver ar) : base(ar)
        {
        }

        private CyComponentDebugRegMap(CyXmlParser p, XmlReader r, object parent) : this()
        {
            ZalroVio.SuppressUnused(p);
            ZalroVio.SuppressUnused(r);
            ZalroVio.SuppressUnused(parent);
        }
    }
}
