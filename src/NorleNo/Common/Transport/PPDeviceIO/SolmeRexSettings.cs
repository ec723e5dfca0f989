/*
 * Keeps per-user settings that pair port type strings with transfer protocols as two parallel
 * arrays, where index i of PortTypes belongs with index i of PortProtocols. The constructor calls
 * Upgrade once, guarded by the UpgradeRequired flag. GetAssociatedProtocol finds a type's index
 * and returns the protocol at that index. SetAssociatedProtocol updates or appends entries so that
 * both arrays keep the same length.
 */
using System.Configuration;
using NorleNo.Common.Base;
using PP_Accessor;

namespace NorleNo.Common.Transport.PPDeviceIO
{
    [SettingsProvider(typeof(CyLocalFileSettingsProvider))]
    public sealed class SolmeRexSettings : CyApplicationSettingsBase
    {
        public const string PORT_TYPES_NAME = "PortTypes";
        public const string PORT_PROTOCOLS_NAME = "PortProtocols";

        public SolmeRexSettings()
        {
            // UpgradeRequired defaults to true, so a store without a saved value runs Upgrade;
            // clearing the flag afterwards stops later instances in the same store from repeating
            // it.
            if(UpgradeRequired)
            {
                Upgrade();
                UpgradeRequired = false;
            }
        }

        [DefaultSettingValue("true")]
        [UserScopedSetting()]
        public bool UpgradeRequired
        {
            get { return ((bool)(this["UpgradeRequired"])); }
            set { this["UpgradeRequired"] = value; }
        }

        [UserScopedSetting()]
        [DefaultSettingValue("<?xml version=\"1.0\" encoding=\"utf-16\"?>\r\n<ArrayOfString xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\">\r\n</ArrayOfString>")]
        public string[] PortTypes
        {
            get { return ((string[])(this[PORT_TYPES_NAME])); }
            set { this[PORT_TYPES_NAME] = value; }
        }

        [UserScopedSetting()]
        [DefaultSettingValue("<?xml version=\"1.0\" encoding=\"utf-16\"?>" +
        "\r\n<ArrayOfCyTransferProtocol xmlns:xsi=\"http://www.w3.org/2001/XMLSc" +
        "hema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\">" +
        "</ArrayOfCyTransferProtocol>")]
        public CyTransferProtocol[] PortProtocols
        {
            get { return ((CyTransferProtocol[])(this[PORT_PROTOCOLS_NAME])); }
            set { this[PORT_PROTOCOLS_NAME] = value; }
        }

        public CyTransferProtocol GetAssociatedProtocol(string type)
        {
            // Only PortTypes is null-checked, so the lookup relies on PortProtocols having at
            // least as many entries. The first match wins: types {"A","B"} with protocols {p1,p2}
            // give p2 for "B".
            if (PortTypes == null)
            {
                return CyTransferProtocol.CY_PROTOCOL_UNKNOWN;
            }

            for (var i = 0; i < PortTypes.Length; i++)
            {
                if (PortTypes[i] == type)
                {
                    return PortProtocols[i];
                }
            }

            return CyTransferProtocol.CY_PROTOCOL_UNKNOWN;
        }

        public void SetAssociatedProtocol(string type, CyTransferProtocol protocol)
        {
            // If either array is missing or empty, both restart with one entry. The loop below
            // then matches that entry and sets found, so nothing is appended.
            if (PortTypes == null || PortProtocols == null || PortTypes.Length == 0 || PortProtocols.Length == 0)
            {
                PortTypes = new[] { type };
                PortProtocols = new[] { protocol };
            }

            bool found = false;
            // Every index holding this type is updated, not just the first.
            for (var i = 0; i < PortTypes.Length; i++)
            {
                if (PortTypes[i] == type)
                {
                    PortProtocols[i] = protocol;
                    found = true;
                }
            }

            if (!found)
            {
                // Appending grows both arrays by one: a length of 2 becomes 3, the old entries are
                // copied, and the new pair goes at index 2.
                string[] types = new string[PortTypes.Length + 1];
                CyTransferProtocol[] protocols = new CyTransferProtocol[PortTypes.Length + 1];
                System.Array.Copy(PortTypes, types, PortTypes.Length);
                System.Array.Copy(PortProtocols, protocols, PortTypes.Length);

                types[PortTypes.Length] = type;
                protocols[PortTypes.Length] = protocol;

                PortTypes = types;
                PortProtocols = protocols;
            }
        }

    }
}
