/*
 * Watchpoint on a raw hardware memory address, with a count of low address bits to ignore and an
 * access type. GetMaskedIgnoreBits turns a byte size into that bit count. GetHardwareAddress
 * returns the stored address directly instead of relying on backend data as the base class does.
 * The location text tries to convert the address through the application plugin's device hardware
 * and falls back to the raw number when a link in that chain is missing or the conversion fails.
 * XML persistence writes address, mask and access as attributes and uses version 2 only when a
 * filter is attached.
 */
using System;
using System.Xml;
using System.Runtime.InteropServices;
using NorleNo.Common.Debugger.Extensions.Debugger;
using NorleNo.JalneMex;
using NorleNo.Common.Base;
using NorleNo.Framework;

namespace NorleNo.Common.Debugger
{
    /// <summary>
    /// Describes a breakpoint based on the access of a memory location.
    /// </summary>
    [CyTypeMapper]
    [Guid("5EB82038-62AA-4242-81CE-871D50758EFA")]
    public class CyMemoryWatchpoint : CyBreakpoint
    {
        private const string AddressTag = "address";
        private const string AccessTag = "access";
        private const string MaskBitsTag = "mask";

        /// <summary>
        /// Starts at address 0 with no ignored bits, write access, not temporary, hit count 0 and
        /// an empty condition.
        /// </summary>
        public CyMemoryWatchpoint()
            : this(0, 0, CyAutoDbgWatchType.Write, false, 0, string.Empty)
        { }

        /// <summary>
        /// ignoreBits is stored as the bit count as given; a size in bytes can be turned into this
        /// count with GetMaskedIgnoreBits.
        /// </summary>
        public CyMemoryWatchpoint(ulong address, byte ignoreBits, CyAutoDbgWatchType access, bool temp, uint hitCount,
                                  string condition)
            : base(condition, hitCount, temp)
        {
            m_hardwareAddr = address;
            m_maskBits = ignoreBits;
            m_access = access;
        }

        public CyMemoryWatchpoint(CyAutoDbgMemWatchPtInfo info)
            : this(info.HardwareAddress, info.MaskBits, info.WatchType, info.Temporary, info.HitCount, info.Condition)
        {
            // Applied after the chained constructors because the base constructor always starts a
            // breakpoint as enabled.
            Enabled = info.Enabled;
        }


        /// <summary>
        /// Returns the smallest n for which 2 to the n is at least size, stopping at 64. Size 4
        /// gives 2, because 1 and 2 are below 4 and 4 is not. Size 5 gives 3. Sizes 0 and 1 give 0.
        /// </summary>
        public static byte GetMaskedIgnoreBits(ulong size)
        {
            byte bitsIgnored = 0;
            // The bound is tested first, so the shift never reaches 64; at 63 the long shift is
            // negative, but the ulong cast yields 2 to the 63, which keeps the comparison correct.
            while (bitsIgnored < 64 && (ulong)(1L << bitsIgnored) < size)
            {
                bitsIgnored++;
            }
            return bitsIgnored;
        }

        /// <summary>
        /// The absolute hardware location for a point that triggers on memory access.
        /// </summary>
        public ulong HardwareAddress
        {
            get { return m_hardwareAddr; }
            set { m_hardwareAddr = value; }
        }

        /// <summary>
        /// The number of least significant bits in the hardware address that are ignored 
        /// in the comparison for breakpoint hits.
        /// </summary>
        public byte IgnoreBits
        {
            get { return m_maskBits; }
            set { m_maskBits = value; }
        }

        public override CyErr GetHardwareAddress(out ulong addr)
        {
            // Always succeeds, because the address is held in this object rather than taken from
            // BackendData.
            addr = HardwareAddress;
            return CyErr.Ok;
        }

        /// <summary>
        /// The access type of the variable - read, write, or read-write.
        /// </summary>
        public CyAutoDbgWatchType AccessType
        {
            get { return m_access; }
            set { m_access = value; }
        }

        protected override string GetLocation()
        {
            // Prefers the device's own address form; when none can be built, the raw value is
            // shown in decimal after the star, for example *4096.
            ZalroVioAddress addr = TryGetDebugAddress();
            if (addr == null)
                return "*" + m_hardwareAddr;
            return "*" + addr;
        }

        public override string CanonicalAnchor
        {
            get { return String.Empty; }
            set
            {
                // No op.
            }
        }

        private ZalroVioAddress TryGetDebugAddress()
        {
            // Each link from the plugin to its backend wrapper to the device hardware is checked
            // for null, and a gap at any link yields null.
            ZalroVioAddress addr = null;
            GarneZaPlugin root = GarneZaPlugin.GetAppPlugin();
            if (root != null)
            {
                if (root.BackendWrapper != null)
                {
                    if (root.BackendWrapper.DeviceHardware != null)
                    {
                        ICyDeviceHardware hard = GarneZaPlugin.GetAppPlugin().BackendWrapper.DeviceHardware;
                        // Because of the uint cast, only the low 32 bits of the stored address
                        // reach the conversion.
                        CyErr err = hard.CreateAddressFromHardware((uint)m_hardwareAddr, out addr);
                        // A failed conversion discards whatever was written to addr, so callers
                        // only ever see null or a converted address.
                        if (err.IsNotOk)
                            addr = null;
                    }
                }
            }
            return addr;
        }

        public override void ReadXml(XmlReader reader)
        {
            int version;
            string elementName;
            if (CyXmlSerializableTools.ReadTypeStartElement(reader, typeof(CyMemoryWatchpoint), out elementName,
                out version))
            {
                // Both versions share the attribute layout; version 2 adds filter child elements
                // after it.
                switch (version)
                {
                    case 1:
                        DeserializeVersion1(reader);
                        break;
                    case 2:
                        DeserializeVersion2(reader);
                        break;
                    default:
                        throw new CyXmlIllFormedVersionException(GetType().ToString(), version.ToString(), reader.Depth);
                }
                CyXmlSerializableTools.CheckEndElement(reader, elementName);
                CyXmlSerializableTools.ReadToContent(reader);
            }
        }

        public override void WriteXml(XmlWriter writer)
        {
            // A filter forces version 2; without one, the version-1 layout is kept.
            if (BreakpointFilter != null)
            {
                WriteXmlVersion2(writer);
            }
            else
            {
                WriteXmlVersion1(writer);
            }
        }

        private void WriteXmlVersion1(XmlWriter writer)
        {
            CyXmlSerializableTools.WriteTypeStartElement(writer, typeof(CyMemoryWatchpoint), 1);
            WriteXmlCommon(writer);
            writer.WriteEndElement();
        }

        private void WriteXmlVersion2(XmlWriter writer)
        {
            CyXmlSerializableTools.WriteTypeStartElement(writer, typeof(CyMemoryWatchpoint), 2);
            WriteXmlCommon(writer);
            // Filters are child elements and must come after all attributes written by
            // WriteXmlCommon.
            WriteBaseElements_v2(writer);
            writer.WriteEndElement();
        }

        private void WriteXmlCommon(XmlWriter writer)
        {
            WriteBaseAttributes(writer);
            // Address and mask are written in decimal, and the access type as its enum member
            // name, which Enum.Parse reads back on load.
            writer.WriteAttributeString(AddressTag, m_hardwareAddr.ToString());
            writer.WriteAttributeString(MaskBitsTag, m_maskBits.ToString());
            writer.WriteAttributeString(AccessTag, m_access.ToString());
        }

        private void DeserializeVersion1(XmlReader reader)
        {
            ReadBaseAttributes(reader);
            m_hardwareAddr = ulong.Parse(reader[AddressTag]);
            // byte.Parse rejects a missing attribute or any value above 255.
            m_maskBits = byte.Parse(reader[MaskBitsTag]);
            // Enum.Parse throws if the attribute is missing or does not name a member of the enum.
            m_access = (CyAutoDbgWatchType)Enum.Parse(typeof(CyAutoDbgWatchType), reader[AccessTag]);
        }

        private void DeserializeVersion2(XmlReader reader)
        {
            ReadBaseAttributes(reader);
            m_hardwareAddr = ulong.Parse(reader[AddressTag]);
            m_maskBits = byte.Parse(reader[MaskBitsTag]);
            m_access = (CyAutoDbgWatchType)Enum.Parse(typeof(CyAutoDbgWatchType), reader[AccessTag]);

            // Read after the attributes because it moves the reader into the element's child
            // content.
            ReadBaseElements_v2(reader);
        }

        public override object Clone()
        {
            // Copies address, mask, access, temporary flag, hit count, condition and enabled
            // state; filters and backend data are not passed on.
            CyBreakpoint bp =
                new CyMemoryWatchpoint(m_hardwareAddr, m_maskBits, m_access,
                                       Temporary, HitCount, Condition);
            bp.Enabled = Enabled;
            return bp;
        }

        #region Member Variables

        private ulong m_hardwareAddr;
        private byte m_maskBits;
        private CyAutoDbgWatchType m_access;

        #endregion
    }
}
