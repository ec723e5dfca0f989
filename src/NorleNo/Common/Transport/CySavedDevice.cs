using System;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using System.Globalization;
using System.Runtime.InteropServices;

using NorleNo.Common.Base;
using CyXmlST      = NorleNo.Common.Base.CyXmlSerializableTools;

namespace NorleNo.Common.Transport
{
    /// <summary>A device saved by the user, which can be persisted in XML format.</summary>
    [CyTypeMapper]
    [Guid("595DDB7C-EDEA-4cb8-9DBD-DE8644D7C996")]
    public class CySavedDevice : IXmlSerializable
    {
        #region Names for serialization
        /// <summary>Current Expected Serialization Version</summary>
        private const int SERIALIZATION_VERSION = 1;
        /// <summary>XML Attribute name of the device name.</summary>
        private const string NAME_TAG = "name";
        /// <summary>XML Attribute name of the device ID.</summary>
        private const string ID_TAG = "id";
        /// <summary>XML Attribute name of the JTAG options (IR Size and Chain)</summary>
        private const string JTAG_TAG = "jtag";
        #endregion

        #region Saved Device options
        /// <summary>Stores options for configuring a JTAG channel to talk to a device.</summary>
        public class CyJtagOptions
        {
            /// <summary>Options that show no available JTAG configuration.</summary>
            public static readonly CyJtagOptions NOT_AVAILABLE = new CyJtagOptions(0);

            /// <summary>IRSize for the device with this ID</summary>
            public readonly UInt32 IrSize = 0;

            /// <summary>Constructor that does not set the available JTAG configuration options.</summary>
            public CyJtagOptions() { }

            /// <summary>Constructor that assigns the JTAG configuration options.</summary>
            /// <param name="irSize">The IrSize for the device with this ID.</param>
            public CyJtagOptions(uint irSize)
            {
                IrSize = irSize;
            }

            /// <summary>Converts the CyJtagOptions into string format.</summary>
            /// <returns>Returns the IRSize together with the chainpos in hex format.</returns>
            public override string ToString()
            {
                // The chain position is always written as 1, whatever was parsed. For example,
                // IrSize 18 gives "12:1".
                return IrSize.ToString("x") + ":1";
            }

            /// <summary>Cast the string into the CyJtagOption.</summary>
            /// <param name="s">The string to be converted into CyJtagOption.</param>
            /// <returns>Returns the CyJtagOption</returns>
            public static explicit operator CyJtagOptions(string s)
            {
                // Expects "irsize:chainpos" in hex. A string without ':' makes IndexOf return -1,
                // and Substring then throws.
                UInt32 irSize = UInt32.Parse(s.Substring(0, s.IndexOf(':')), NumberStyles.HexNumber);
                UInt32 chainPos = UInt32.Parse(s.Substring(s.IndexOf(':') + 1), NumberStyles.HexNumber);
                // "0:0" maps to the shared NOT_AVAILABLE instance. Otherwise only the IR size is
                // kept and the chain position is dropped.
                return (irSize != 0 || chainPos != 0) ? new CyJtagOptions(irSize) : NOT_AVAILABLE;
            }
        }
        #endregion

        /// <summary>
        /// Default Saved Device Constructor
        /// </summary>
        public CySavedDevice() { }

        /// <summary>
        /// Set all members through the constructor.
        /// </summary>
        /// <param name="name">Name of device.</param>
        /// <param name="id">ID of device.</param>
        /// <param name="jtag">JTAG Config of device</param>
        public CySavedDevice(string name, uint id, CyJtagOptions jtag)
        {
            Name = name;
            ID = id;
            JTAG = jtag;
        }

        /// <summary>Name of the device(s) to create, defaults to null.</summary>
        public string Name { get; set; }
        /// <summary>Device ID of the device(s) to create, defaults to zero</summary>
        public uint ID { get; set; }
        /// <summary>JTAG options for the device(s) to create</summary>
        public CyJtagOptions JTAG { get; set; }

        /// <summary>Converts the description of a CyDevice to a string</summary>
        /// <returns>A string with an explanation of what the CyDevice represents</returns>
        public override string ToString()
        {
            // The ID is shown as eight hex digits, e.g. "0x2e100069 : name".
            return "0x" + ID.ToString("x8") + " : " + Name;
        }

        #region IXmlSerializable Members

        public XmlSchema GetSchema()
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public void ReadXml(XmlReader reader)
        {
            CyXmlST.ReadToContent(reader);

            int version;
            string tmpName;
            if (CyXmlST.ReadTypeStartElement(reader, typeof(CySavedDevice), out tmpName, out version))
            {
                switch (version)
                {
                    case SERIALIZATION_VERSION:
                        Name = reader[NAME_TAG];
                        // The ID is stored in decimal, as WriteXml writes it, not in the hex form
                        // ToString shows.
                        ID = UInt32.Parse(reader[ID_TAG]);
                        JTAG = (CyJtagOptions)reader[JTAG_TAG];
                        break;
                    default: // UNEXPECTED VERSION!!!!
                        // Only version 1 can be read; any other version stops the load with an
                        // exception.
                        throw new CyXmlIllFormedVersionException(GetType().ToString(),version.ToString(),reader.Depth);
                }
                // Read "object" Type 
                CyXmlST.ReadToContent(reader);

                // EndElement 
                CyXmlST.ReadToContent(reader);
            }
        }

        public void WriteXml(XmlWriter writer)
        {
            // The version written here must stay equal to the case that ReadXml accepts.
            CyXmlST.WriteTypeStartElement(writer, typeof(CySavedDevice), SERIALIZATION_VERSION);
            writer.WriteAttributeString(NAME_TAG, Name);
            writer.WriteAttributeString(ID_TAG, ID.ToString());
            writer.WriteAttributeString(JTAG_TAG, JTAG.ToString());
            writer.WriteEndElement();
        }

        #endregion
    }
}
