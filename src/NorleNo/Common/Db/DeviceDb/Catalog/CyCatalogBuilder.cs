/*
 * Turns catalog XML nodes into three levels of catalog objects: architecture, base die and
 * marketing family. Each Build method takes the already built parent object. So a caller builds an
 * architecture first, then the dies under it, then their families. Each method reads named
 * attributes through the CyDcDeviceLoader helpers and passes the values to the matching
 * constructor. Base die creation goes through the virtual InstantiateBaseDie, which a subclass can
 * override to return a different die type while the attribute reading stays shared.
 */
using System;
using System.IO;
using System.Xml;
using NorleNo.Common.Base;

namespace NorleNo.Common.Db.DeviceDb.Catalog {
    internal class CyCatalogBuilder {
        /// <summary>
        /// XML attribute names looked up on catalog nodes; changing one changes which attribute
        /// every Build method reads.
        /// </summary>
        private const String XML_ATTRIBUTE_SYSTEM_NAME = "Name";
        private const String XML_ATTRIBUTE_DISPLAY_NAME = "DisplayName";
        private const String XML_ATTRIBUTE_MEMBER_NAME = "MemberName";
        private const String XML_ATTRIBUTE_ARCH_MEMBER_NAME = "ArchMemberName";
        private const String XML_ATTRIBUTE_ARCH_DEF_PATH = "ArchDefFilePath";
        private const String XML_ATTRIBUTE_BLOCK_DIGRAM_PATH = "BlockDiagramPath";
        private const String XML_ATTRIBUTE_PROCESSOR = "Processor";
        private const String XML_ATTRIBUTE_ALLOW_USER_CUST = "AllowUserCustomization";
        private const String XML_ATTRIBUTE_DEFAULT_DEVICE = "DefaultDevice";
        private const String XML_ATTRIBUTE_COMP_WHITELIST = "ComponentWhiteList";
        private const String XML_ATTRIBUTE_PRIMARY_CONTAINER = "PrimaryContainer";

        public CyDcArchitecture BuildArchitecture(XmlNode node, CyDcCatalog parent) {
            string name = CyDcDeviceLoader.GetAttribute(node, XML_ATTRIBUTE_SYSTEM_NAME);
            string displayName = CyDcDeviceLoader.GetAttribute(node, XML_ATTRIBUTE_DISPLAY_NAME);
            CyDcProcessorType type = CyDcDeviceLoader.GetEnumFromAttribute<CyDcProcessorType>(node, XML_ATTRIBUTE_PROCESSOR);
            // Passes an explicit null as the default argument, unlike the name and display name
            // reads above.
            string defaultDevice = CyDcDeviceLoader.GetAttribute(node, XML_ATTRIBUTE_DEFAULT_DEVICE, null);
            CyDcPrimaryContainer primary = CyDcDeviceLoader.GetEnumFromAttribute<CyDcPrimaryContainer>(node, XML_ATTRIBUTE_PRIMARY_CONTAINER);
            return new CyDcArchitecture(name, displayName, parent, type, primary, defaultDevice);
        }

        public CyDcBaseDie BuildBaseDie(XmlNode node, CyDcArchitecture parent) {
            String systemName = CyDcDeviceLoader.GetAttribute(node, XML_ATTRIBUTE_SYSTEM_NAME);
            String displayName = CyDcDeviceLoader.GetAttribute(node, XML_ATTRIBUTE_DISPLAY_NAME);
            String memberName = CyDcDeviceLoader.GetAttribute(node, XML_ATTRIBUTE_MEMBER_NAME);
            String archMemberName = CyDcDeviceLoader.GetAttribute(node, XML_ATTRIBUTE_ARCH_MEMBER_NAME);
            String archDefPath = CyDcDeviceLoader.GetAttribute(node, XML_ATTRIBUTE_ARCH_DEF_PATH);
            // An empty or missing arch definition path uses the shared CyDcMiscArch.EMPTY instead
            // of parsing; any other path is parsed here, when the die is built.
            CyDcMiscArch miscData = String.IsNullOrEmpty(archDefPath) ? CyDcMiscArch.EMPTY : CyDcMiscArch.Parse(archDefPath);
            String defaultDevice = CyDcDeviceLoader.GetAttribute(node, XML_ATTRIBUTE_DEFAULT_DEVICE, null);

            return InstantiateBaseDie(parent, systemName, displayName, memberName, archMemberName, miscData, defaultDevice);
        }

        /// <summary>
        /// Override point for creating the die object; by default it creates a plain CyDcBaseDie
        /// from the values already read.
        /// </summary>
        protected virtual CyDcBaseDie InstantiateBaseDie(CyDcArchitecture parent, String systemName, String displayName, String memberName,
            String archMemberName, CyDcMiscArch miscArch, String defaultDevice) {
            return new CyDcBaseDie(systemName, displayName, memberName, archMemberName, parent, miscArch, defaultDevice);
        }

        internal CyDcDeviceFamily BuildFamily(XmlNode node, CyDcBaseDie parent) {
            string marketingFamilyName = CyDcDeviceLoader.GetAttribute(node, XML_ATTRIBUTE_SYSTEM_NAME);
            string displayName = CyDcDeviceLoader.GetAttribute(node, XML_ATTRIBUTE_DISPLAY_NAME);
            string blockDiagram = CyDcDeviceLoader.GetAttribute(node, XML_ATTRIBUTE_BLOCK_DIGRAM_PATH);
            // A non-empty block diagram path is joined to the application install location; an
            // absolute value stays unchanged because Path.Combine returns it as is, and an empty
            // or null one is kept without joining.
            if (!String.IsNullOrEmpty(blockDiagram)) {
                blockDiagram = Path.Combine(CyApp.GetCurrentApp().InstallLocation, blockDiagram);
            }
            bool allowUserCustomization;
            // Customization is allowed by default whenever TryGetBoolFromAttribute reports that it
            // could not read a boolean.
            if (!CyDcDeviceLoader.TryGetBoolFromAttribute(node, XML_ATTRIBUTE_ALLOW_USER_CUST, out allowUserCustomization)) {
                allowUserCustomization = true;
            }
            String defaultDevice = CyDcDeviceLoader.GetAttribute(node, XML_ATTRIBUTE_DEFAULT_DEVICE, null);
            // An absent whitelist becomes an empty string, which the family reports as having no
            // whitelist support.
            String componentWhitelist = CyDcDeviceLoader.GetAttribute(node, XML_ATTRIBUTE_COMP_WHITELIST, String.Empty);
            return new CyDcDeviceFamily(marketingFamilyName, displayName, parent, blockDiagram, defaultDevice, allowUserCustomization, componentWhitelist);
        }
    }
}
