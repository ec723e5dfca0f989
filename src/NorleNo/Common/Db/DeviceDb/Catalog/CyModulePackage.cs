/*
 * Builds a module package that wraps an inner basic package: external pins sit at given positions
 * and map to pins of the inner package, while internal pins are numbered after the physical grid
 * and keep only the fixed functions named in their required-connection list. CreatePinPackage
 * reads the module XML with XmlDocument and XPath, builds the inner package through
 * CyBasicPinPackage.CreatePinPackage, collects external and internal pin descriptions, and hands
 * them to the constructor. The constructor builds and freezes the pins and exposes them as
 * read-only lists; Initialize runs after it. Overridden GetPinSide methods give internal pins no
 * side and split perimeter pins on non-square packages by the X and Y counts.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Xml;
using NorleNo.Common.Base;
using NorleNo.Common.Db.DeviceDb;

namespace NorleNo.Common.Db.DeviceDb.Catalog
{
    /// <summary>
    /// Instances come only from CreatePinPackage, since the constructor is private.
    /// </summary>
    [DebuggerDisplay("{PackageName}")]
    public class CyModulePackage : CyPinPackage
    {
        /// <summary>
        /// Keyed by pin ID string, so Pins enumerates in ID order rather than by pin number.
        /// </summary>
        private readonly SortedList<string, CyPin> m_allPins;
        public readonly IList<CyPin> ExposedPins;
        public readonly IList<CyPin> InternalPins;
        /// <summary>
        /// Equals X * Y; internal pins are numbered from this value upward, and GetPinSide uses it
        /// to tell internal pins from external ones.
        /// </summary>
        public readonly int FirstInternalPinNumber;

        public override ICollection<CyPin> Pins
        {
            get { return m_allPins.Values; }
        }

        #region CyDcModulePin

        [DebuggerDisplay("{Name}")]
        internal class CyDcModulePin
        {
            public readonly string Name;
            public readonly string ID;
            public readonly IList<string> InnerPinIds;

            public CyDcModulePin(string name, string id, IList<string> innerPinIds)
            {
                Name = name;
                ID = id;
                InnerPinIds = innerPinIds;
            }
        }

        internal class CyDcModuleExternalPin : CyDcModulePin
        {
            /// <summary>
            /// Used as the pin number of the external pin.
            /// </summary>
            public readonly uint PinPosition;

            public CyDcModuleExternalPin(string name, string id, uint pinPosition, IList<string> innerPinIds)
                : base(name, id, innerPinIds)
            {
                PinPosition = pinPosition;
            }
        }

        #endregion CyDcModulePin

        private CyModulePackage(string packageName, CyPackageType packageType, CyPinPackage basePackage, uint xPins, uint yPins, CyDcDevice device, IList<CyDcModuleExternalPin> exposedPins, IList<Tuple<CyDcModulePin, string>> internalPins)
            : base(packageType, packageName, device, xPins, yPins)
        {
            m_allPins = new SortedList<string, CyPin>();
            ExposedPins = new List<CyPin>();
            InternalPins = new List<CyPin>();

            var numPhysicalPins = xPins * yPins;
            // Running counter for internal pins, e.g. a 5 by 5 package numbers its internal pins
            // 25, 26 and so on in XML order.
            var pinNumber = (int)numPhysicalPins;
            FirstInternalPinNumber = (int)numPhysicalPins;

            // Populate our pin data structures from our XML file

            foreach (var exposedPin in exposedPins)
            {
                // External pins use their XML Position as pin number.
                AddOrUpdatePin(exposedPin, basePackage, ExposedPins, (int)exposedPin.PinPosition);
            }

            foreach (var intPin in internalPins)
            {
                AddOrUpdatePin(intPin.Item1, basePackage, InternalPins, pinNumber++, intPin.Item2);
            }

            foreach (var pin in Pins)
            {
                // Pins are frozen before the lists are wrapped, so no later step can change their
                // pads.
                pin.Freeze();
            }

            // A readonly field can still be assigned in the constructor; wrapping the lists stops
            // callers from adding or removing pins.
            ExposedPins = new ReadOnlyCollection<CyPin>(ExposedPins);
            InternalPins = new ReadOnlyCollection<CyPin>(InternalPins);
        }

        /// <summary>
        /// Creates the module pin the first time one of its inner pins is found in the base package
        /// and adds each inner pin's pads to it, so several inner pins merge into one module pin.
        /// If every listed inner ID is missing from the base package, no pin is added for this
        /// module pin.
        /// </summary>
        private void AddOrUpdatePin(CyDcModulePin modulePin, CyPinPackage basePackage, IList<CyPin> list, int number, string requiredConn = null)
        {
            CyPinLocation side;
            CyPin newPin;
            // An empty inner list yields a no-connect pin, whatever requiredConn holds.
            if (modulePin.InnerPinIds.Count == 0)
            {
                // No inner pins for this module pin; add "NoConnect"
                side = GetPinSide(number);
                newPin = CyPin.CreateNoConnect(modulePin.ID, number, side);
                list.Add(newPin);
                m_allPins.Add(newPin.ID, newPin);
                return;
            }

            var rcReq = CyIOCapabilitys.NONE;
            // The list is comma-separated; each entry that parses case-insensitively as a
            // capability is OR-ed into rcReq, and all entries stay in rcReqList for matching
            // fixed-function names. E.g. "DIGITAL,foo" sets rcReq to DIGITAL and keeps both
            // strings.
            var rcReqList = !string.IsNullOrEmpty(requiredConn) ? requiredConn.Split(new[] { ',' }) : new string[0];
            foreach (var s in rcReqList)
            {
                CyIOCapabilitys cap;
                if (Enum.TryParse(s, true, out cap))
                {
                    rcReq = rcReq | cap;
                }
            }

            foreach (string innerPinId in modulePin.InnerPinIds)
            {
                var innerPkgPin = basePackage.GetPinFromId(innerPinId);
                if (innerPkgPin == null)
                {
                    continue;
                }

                CyPin modulePkgPin;
                // Keyed by module pin ID, so a second inner pin reuses the pin created for the
                // first.
                if (!m_allPins.TryGetValue(modulePin.ID, out modulePkgPin))
                {
                    side = GetPinSide(number);
                    modulePkgPin = new CyPin(modulePin.ID, number, modulePin.Name, side);
                    list.Add(modulePkgPin);
                    m_allPins.Add(modulePkgPin.ID, modulePkgPin);
                }

                foreach (var pad in innerPkgPin.Pads)
                {
                    if (rcReqList.Length == 0)
                    {
                        // With no required connections the base package's pad object itself is
                        // shared, not copied.
                        modulePkgPin.Pads.Add(pad);
                    }
                    else
                    {
                        // A copy is needed because the base pads are frozen and also belong to the
                        // inner package.
                        var newRc = new CyPad(pad.Number, pad.Port, pad.PortPin, pad.Name, pad.Function, pad.IOSupply);
                        foreach (var ff in pad.FixedFunctions)
                        {
                            // Matching compares each fixed function's string form with the raw
                            // list entries.
                            if (rcReqList.Contains(ff.ToString()))
                            {
                                newRc.FixedFunctions.Add(ff);
                            }
                        }
                        newRc.PopulateCapabilities(basePackage.Device);
                        // Analog, digital and routable are cleared before rcReq is enabled, so
                        // those three come back only if named in the list.
                        newRc.DisableIOCapability(CyIOCapabilitys.ANALOG);
                        newRc.DisableIOCapability(CyIOCapabilitys.DIGITAL);
                        newRc.DisableIOCapability(CyIOCapabilitys.ROUTABLE);
                        newRc.EnableIOCapability(rcReq);
                        newRc.Freeze();
                        modulePkgPin.Pads.Add(newRc);
                    }
                }
            }
        }

        internal static CyRsltOrErr<CyModulePackage> CreatePinPackage(CyDcDevice device)
        {
            // Any exception, such as a missing attribute or a failing read, is returned as an
            // error result rather than thrown.
            try
            {
                var packageName = device.GetResource(CyDevCatRsc.PACKAGE).StringValue;
                var xmlFile = device.MiscArchData.PinPackages[device.Revision][packageName];
                using (Stream stream = CyDcDeviceParams.OpenCyDataFileStream(xmlFile))
                {
                    var xmlDoc = new XmlDocument();
                    // A null XmlResolver stops the document from resolving external resources
                    // while loading.
                    xmlDoc.XmlResolver = null;
                    var nsmgr = new XmlNamespaceManager(xmlDoc.NameTable);
                    nsmgr.AddNamespace("ns", "http://galdenia.com/xsd/cymodulepackage");

                    xmlDoc.Load(stream);

                    // Element lookups need the ns prefix registered in nsmgr, since the elements
                    // live in the module package namespace.
                    var nodeModulePackage = xmlDoc.SelectSingleNode("//ns:ModulePackage", nsmgr);
                    var pkgName = nodeModulePackage.Attributes["Name"].Value;
                    // InnerPackage names the basic package built first; module pins refer to its
                    // pins by ID.
                    var innerPin = nodeModulePackage.Attributes["InnerPackage"].Value;
                    var pkgType = (CyPackageType)Enum.Parse(typeof(CyPackageType), nodeModulePackage.Attributes["PackageType"].Value);
                    var pkgX = Convert.ToUInt32(nodeModulePackage.Attributes["X"].Value);
                    var pkgY = Convert.ToUInt32(nodeModulePackage.Attributes["Y"].Value);

                    // A failure building the inner package is passed back as this method's error.
                    var res = CyBasicPinPackage.CreatePinPackage(device, innerPin);
                    if (!res.IsOk)
                    {
                        return new CyRsltOrErr<CyModulePackage>(res.Error);
                    }
                    var basePackage = res.Value;

                    var internalPins = new List<Tuple<CyDcModulePin, string>>();
                    var externalPins = new List<CyDcModuleExternalPin>();
                    var pinPositions = new HashSet<uint>();

                    // The // XPath searches the whole document from its root, not only below
                    // nodeModulePackage.
                    foreach (XmlNode nodeMp in nodeModulePackage.SelectNodes("//ns:ExternalPin", nsmgr))
                    {
                        var name = nodeMp.Attributes["Name"].Value;
                        var id = nodeMp.Attributes["ID"].Value;
                        var position = Convert.ToUInt32(nodeMp.Attributes["Position"].Value);
                        var innerIds = new List<string>();

                        // Each child node must carry an ID attribute naming one inner pin.
                        foreach (XmlNode nodeIp in nodeMp.ChildNodes)
                        {
                            innerIds.Add(nodeIp.Attributes["ID"].Value);
                        }

                        if (!pinPositions.Contains(position))
                        {
                            pinPositions.Add(position);
                        }
                        externalPins.Add(new CyDcModuleExternalPin(name, id, position, innerIds));
                    }

                    foreach (XmlNode nodeIp in nodeModulePackage.SelectNodes("//ns:InternalPin", nsmgr))
                    {
                        var name = nodeIp.Attributes["Name"].Value;
                        var id = nodeIp.Attributes["ID"].Value;
                        // RequiredConnection must be present on every internal pin; it becomes the
                        // requiredConn passed to AddOrUpdatePin.
                        var rc = nodeIp.Attributes["RequiredConnection"].Value;
                        var innerIds = new List<string>();

                        foreach (XmlNode childNode in nodeIp.ChildNodes)
                        {
                            innerIds.Add(childNode.Attributes["ID"].Value);
                        }

                        internalPins.Add(Tuple.Create(new CyDcModulePin(name, id, innerIds), rc));
                    }

                    // The constructor builds, freezes and wraps all pins; Initialize runs only
                    // after that.
                    var package = new CyModulePackage(pkgName, pkgType, basePackage, pkgX, pkgY, device, externalPins, internalPins);
                    package.Initialize();
                    
                    return new CyRsltOrErr<CyModulePackage>(package);
                }
            }
            catch (Exception e)
            {
                return new CyRsltOrErr<CyModulePackage>(new CyErr(e));
            }

        }

        /// <summary>
        /// Internal pins have no side. External pins use the largest count the package shape
        /// allows: e.g. a 4 by 6 perimeter package gives 2 * (4 + 6) = 20, a grid gives 24.
        /// </summary>
        public override CyPinLocation GetPinSide(int pinNumber)
        {
            if (pinNumber >= FirstInternalPinNumber)
                return CyPinLocation.NONE;

            var maxPos = MaxPossibleExternalPinCount(PackageType, XPins, YPins);
            return GetPinSide(pinNumber, maxPos);
        }

        private static int MaxPossibleExternalPinCount(CyPackageType packageType, uint x, uint y)
        {
            switch (packageType)
            {
                case CyPackageType.Perimeter4SideOuter:
                case CyPackageType.Perimeter4SideInner:
                case CyPackageType.Perimeter2SideInner:
                case CyPackageType.Perimeter2SideOuter:
                    return (int)(2 * (x + y));
                case CyPackageType.Grid:
                    return (int)(x * y);
                default:
                    // Unlisted package types give a count of 0.
                    return 0;
            }
        }

        /// <summary>
        /// Only non-square packages other than Perimeter2SideInner and Grid use the split below;
        /// every other case, and the pinCount argument, goes to the base class.
        /// </summary>
        protected override CyPinLocation GetPinSide(int pinNumber, int pinCount)
        {
            // M-P Grid Packages: External Ports Distributed Pattern:
            //
            // +-----+-----+-----+-----+-----+
            // |PRIVONO |     | PRIVONO|     |     |
            // |Top  |     |Bot  |     |     |
            // +-----+-----+-----+-----+-----+
            // | GND |     | PRIVONO| PClk|     |
            // |     |     |     | Top |     |
            // +-----+-----+-----+-----+-----+
            // | PClk|     |     | PRIVONO| VDD |
            // |Bot  |     |     |     |     |
            // +-----+-----+-----+-----+-----+
            // | USBC|     |     | USB |     |
            // |     |     |     | Dm  |     |
            // +-----+-----+-----+-----+-----+
            // | USBC|     | VTER| USB |     |
            // |     |     |     | Dp  |     |
            // +-----+-----+-----+-----+-----+

            // IF NOT SQUARE, CY5F-M-P needs a special side-assignment algorithm, so that PRIVONO Supply Pads
            // can be routed to the end of the sides. This is because naming convention will result in supply
            // pads being at the 0, M, M+N, 2M, 2M+N, and 2M+2N positions
            // (where M = Y-Dimension of Grid and N = X-Dimension of Grid)
            // (This does not apply to single-side 2-Side packaging types)

            if ((XPins != YPins) && (PackageType != CyPackageType.Perimeter2SideInner) && (PackageType != CyPackageType.Grid))
            {
                // Example with X = 4 and Y = 6: pins up to 6 are WEST, up to 10 SOUTH, up to 16
                // EAST, up to 20 NORTH, and anything above 20 is NONE.
                if (pinNumber <= (YPins))
                {
                    return CyPinLocation.WEST;
                }
                if (pinNumber <= (YPins + XPins))
                {
                    return CyPinLocation.SOUTH;
                }
                if (pinNumber <= (YPins + XPins + YPins))
                {
                    return CyPinLocation.EAST;
                }
                if (pinNumber <= (2 * (YPins + XPins)))
                {
                    return CyPinLocation.NORTH;
                }
                else
                {
                    return CyPinLocation.NONE;
                }
            }

            //M0S8QFN48 NOTE: This device has keepaway pins that are not outside ring
            return base.GetPinSide(pinNumber, pinCount);
        }
    }
}
