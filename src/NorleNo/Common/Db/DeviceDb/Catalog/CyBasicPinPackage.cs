/*
 * Builds a pin package for a device by reading its pin-package XML data file into pins, pads and
 * fixed functions, then trimming and annotating them from device resources. CreatePinPackage runs
 * the steps in a fixed order. ParseXML builds the package and its pin list keyed by pin number.
 * Cleanup removes USB pads, fixed functions for resources the device has removed, and unwanted SWD
 * functions. Initialize runs next, then PopulateCapabilities sets pad capabilities and disables
 * port interrupts and routing where the device lacks a matching location. Freeze locks every pin,
 * and it runs even when PopulateCapabilities reports an error.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Xml;
using NorleNo.Common.Base;

namespace NorleNo.Common.Db.DeviceDb.Catalog
{
    /// <summary>
    /// Instances come only from CreatePinPackage, since the constructor is protected and m_pins is
    /// first assigned in ParseXML.
    /// </summary>
    [DebuggerDisplay("{PackageName}")]
    public class CyBasicPinPackage : CyPinPackage
    {
        #region Private Data

        /// <summary>
        /// Pins keyed by pin number, so Pins enumerates in ascending number order; it stays null
        /// until ParseXML assigns it after the whole file has been read.
        /// </summary>
        private SortedList<int, CyPin> m_pins;

        #endregion Private Data

        public override ICollection<CyPin> Pins
        {
            // Returns the live value collection of m_pins, so a pin replaced in RemoveUSBPins is
            // visible through it.
            get { return m_pins.Values; }
        }

        protected CyBasicPinPackage(CyPackageType packageType, string packageName, ICyDcDevice device, uint xPins, uint yPins)
            : base(packageType, packageName, device, xPins, yPins)
        {
        }

        internal static CyRsltOrErr<CyBasicPinPackage> CreatePinPackage(CyDcDevice device)
        {
            // Passing null makes ParseXML take the package name from the device's PACKAGE
            // resource.
            return CreatePinPackage(device, null);
        }

        internal static CyRsltOrErr<CyBasicPinPackage> CreatePinPackage(CyDcDevice device, string packageName)
        {
            var rc = ParseXML(device, packageName);
            // On a parse error the error result is returned as is and none of the later steps run.
            if (rc.IsOk)
            {
                // Cleanup runs first so PopulateCapabilities only walks the pads and fixed
                // functions that remain.
                var package = rc.Value;
                package.Cleanup();
                package.Initialize();
                var err = package.PopulateCapabilities();
                // An error replaces the result, but the package is still frozen below.
                if (err.IsNotOk)
                    rc = new CyRsltOrErr<CyBasicPinPackage>(err);
                package.Freeze();
            }

            return rc;
        }

        /// <summary>
        /// For each pad of each pin, computes its capabilities from the device and then takes two
        /// away when the device lacks support: port interrupt when the pad's physical port is not
        /// in the PICU set, and routable when no DSI output location exists for the port and pin.
        /// Returns CyErr.Ok once every pad is done.
        /// </summary>
        private CyErr PopulateCapabilities()
        {
            var isP35 = CyDcUtils.IsP35(Device);
            var isPrivoNo4A = CyDcUtils.IsPrivoNo4A(Device);
            // Need a list of PICUS that exist on this part.
            var picuSet = GetPicuSet();
            // Sorted so the per-pad lookup below can use BinarySearch, which needs ascending
            // order.
            picuSet.Sort();

            foreach (var pin in Pins)
            {
                foreach (var pad in pin.Pads)
                {
                    pad.PopulateCapabilities(Device);
                    // Pad ports are logical; the PICU set and DSI lookups use physical port
                    // numbers, and the mapping depends on the P35 flag.
                    var physicalPort = LogicalToPhysicalPort(pad.Port, isP35);
                    // A negative BinarySearch result means the port is absent from the set.
                    if (picuSet.BinarySearch(physicalPort) < 0)
                    {
                        pad.DisableIOCapability(CyIOCapabilitys.PORT_INTERRUPT);
                    }

                    // Pads with no DSI output location cannot be routed; on PrivoNo4A, port 4 is
                    // never routable.
                    if (Device.DeviceParams.LocationOnDSI("IO", physicalPort, "out", pad.PortPin) == null || (isPrivoNo4A && pad.Port == 4))
                    {
                        pad.DisableIOCapability(CyIOCapabilitys.ROUTABLE);
                    }
                }
            }

            return CyErr.Ok;
        }

        /// <summary>
        /// Collects the physical port numbers that have a port interrupt block, from two sources:
        /// IRQ locations whose FFB name starts with "PICU", and every port from 0 up to the highest
        /// bonded GPIO physical port that has a PICU interrupt location on the DSI.
        /// </summary>
        private List<int> GetPicuSet()
        {
            var result = new List<int>();
            var map = Device.DeviceParams;

            for (var i = 0; i < map.IrqLocations.Count; i++)
            {
                var info = map.IrqLocations[i];
                if (info != null && info.FFB != null &&
                    info.FFB.StartsWith("PICU"))
                {
                    // Drops the first five characters and the last one, e.g. a seven-character
                    // name "PICU[3]" yields 3; int.Parse throws if what remains is not a number.
                    result.Add(int.Parse(info.FFB.Substring(5, info.FFB.Length - 6)));
                }
            }

            // -1 means no bonded port pin was found, which leaves the second loop empty.
            var maxGpioPhysPort = -1;
            foreach(CyPad p in BondedPads)
            {
                if(p.IsPortPin)
                {
                    var physPort = CyPinPackage.LogicalToPhysicalPort(p.Port, CyDcUtils.IsP35(Device));
                    if(physPort > maxGpioPhysPort)
                    {
                        maxGpioPhysPort = physPort;
                    }
                }
            }

            // Covers every port up to the highest bonded one, including ports that have no bonded
            // pins.
            for (var port = 0; port <= maxGpioPhysPort; port++)
            {
                if (map.LocationOnDSI("PICU", port, "interrupt") == null)
                {
                    continue;
                }

                // Keeps each port once when both sources report it.
                if (!result.Contains(port))
                {
                    result.Add(port);
                }
            }

            return result;
        }

        /// <summary>
        /// Freezes each pin; CreatePinPackage calls it last so all edits to pads are finished
        /// first.
        /// </summary>
        private void Freeze()
        {
            foreach (var pin in Pins)
            {
                pin.Freeze();
            }
        }

        private void Cleanup()
        {
            // FM devices skip all cleanup, keeping every pad and fixed function from the file.
            if (CyDcUtils.IsFM(Device))
            {
                return;
            }

            var usbType = Device.GetResource(CyDevCatRsc.USB_TYPE);
            var usbEnabled = Device.GetResource(CyDevCatRsc.USBIO_ENABLED);
            // USB pads are removed only when a USB_TYPE resource exists, its speed is NA, and USB
            // IO is not enabled; a missing USBIO_ENABLED resource counts as disabled.
            if (usbType != null)
            {
                if (usbType.EnumValue<CyUsbSpeed>() == CyUsbSpeed.NA)
                {
                    if ((usbEnabled == null) || !usbEnabled.BoolValue)
                    {
                        RemoveUSBPins();
                    }
                }
            }

            foreach (var pin in Pins)
            {
                foreach (var pad in pin.Pads)
                {
                    // Iterates backwards so RemoveAt does not shift the indexes still to be
                    // visited.
                    for (var i = pad.FixedFunctions.Count - 1; i >= 0; i--)
                    {
                        var ff = pad.FixedFunctions[i];
                        var rsc = CyResourceMap.MapFFBTypeToDevCatWoundingResource(ff.FFB);

                        // Fixed functions with no mapped device resource are always kept.
                        if (CyDevCatRsc.ZZZ_INVALID != rsc)
                        {
                            var state = Device.GetResource(rsc);

                            if (CyResourceMap.IsResourceRemoved(state, ff.Inst))
                            {
                                pad.FixedFunctions.RemoveAt(i);
                            }
                        }
                    }
                }
            }

            // On M0S8 devices only SWD functions for the selected debug option are kept.
            if (CyDcUtils.IsM0S8(Device))
            {
                CleanupPrivoNo4SwdPins();
            }
        }

        /// <summary>
        /// Removes every USB IO pad from every pin; a pin left with no pads is replaced in m_pins
        /// by a no-connect pin with the same ID, number and side.
        /// </summary>
        private void RemoveUSBPins()
        {
            // Keys are copied so that writing m_pins inside the loop does not disturb the
            // enumeration.
            var keys = new List<int>(m_pins.Keys);

            foreach (var pinKey in keys)
            {
                var pin = m_pins[pinKey];
                // Pads are enumerated from a copy because pin.Pads is changed inside the loop.
                var lst = new List<CyPad>(pin.Pads);
                foreach (var pad in lst)
                {
                    if (pad.IsUSBIO)
                    {
                        pin.Pads.Remove(pad);
                        if (pin.Pads.Count == 0)
                        {
                            var np = CyPin.CreateNoConnect(pin.ID, pin.Number, pin.Side);
                            // pin.Number is the same key the pin was stored under in ParseXML, so
                            // this replaces the old pin.
                            m_pins[pin.Number] = np;
                        }
                    }
                }
            }
        }

        // The altId parameter indicates the alt id of the SWD function to keep, remove everything else
        private static void RemoveDebugCapability(CyPad pad, int altIdToKeep)
        {
            // Remove SWD FFBs that don't correspond to selected debug port option
            for (var i = pad.FixedFunctions.Count - 1; i >= 0; --i)
            {
                var ff = pad.FixedFunctions[i];
                // An SWD function, or a CPUSS signal starting with "swd", is removed when its
                // AltID differs from altIdToKeep; other functions are untouched. Example:
                // altIdToKeep 1 removes an SWD function with AltID 0 and keeps one with AltID 1.
                if ((ff.FFB == "SWD" && altIdToKeep != ff.AltID) || (ff.FFB == "CPUSS" && ff.Signal.StartsWith("swd") && ff.AltID != altIdToKeep))
                {
                    pad.FixedFunctions.RemoveAt(i);
                }
            }
        }

        private void CleanupPrivoNo4SwdPins()
        {
            bool alternateDebugFlag = CyDcUtils.IsPrivoNo4Gen4(Device);
            foreach (var pin in Pins)
            {
                foreach (var pad in pin.Pads)
                {
                    // Gen4 devices keep alt id 1 when Gen4DeviceUsesAlternateDebug is true and 0
                    // otherwise; other devices keep 0.
                    RemoveDebugCapability(pad, alternateDebugFlag ? (Gen4DeviceUsesAlternateDebug() ? 1 : 0) : 0);
                }
            }
        }

        /// <summary>
        /// Streams the data file with XmlReader and builds the object tree in document order: a
        /// Package element creates the package, and each Pin, Pad and FixedFunction is attached to
        /// the most recent Pin or Pad seen. The file must list Package before its pins and each Pad
        /// after its Pin; otherwise a null reference throws and becomes the error result.
        /// </summary>
        private static CyRsltOrErr<CyBasicPinPackage> ParseXML(CyDcDevice device, string packageName = null)
        {
            CyPin currentPin = null;
            CyPad currentPad = null;
            if (string.IsNullOrEmpty(packageName))
            {
                packageName = device.GetResource(CyDevCatRsc.PACKAGE).StringValue;
            }
            var dataFile = device.MiscArchData.PinPackages[device.Revision][packageName];
            CyBasicPinPackage currentPkg = null;
            var pinCount = 0U;
            // Pins are collected by number here and copied into the package at the end; a
            // duplicate pin number makes Add throw.
            var map = new Dictionary<int, CyPin>();

            CyErr err;
            // A read failure is reported through err and skips parsing; it becomes the error
            // result after the using block.
            using( var stream = CyDataFile.ReadFile( dataFile, out err ) )
            {
                if( err.IsOk )
                {
                    var rdrSettings = new System.Xml.XmlReaderSettings {IgnoreComments = true, IgnoreWhitespace = true};
                    var rdr = XmlReader.Create(stream, rdrSettings);

                    try
                    {
                        if (rdr == null)
                            return new CyRsltOrErr<CyBasicPinPackage>(new CyErr("Unable to load data file: " + dataFile));

                        while (rdr.Read())
                        {
                            // EndElement nodes are skipped so a closing tag is not dispatched by
                            // its name a second time.
                            if (rdr.NodeType == XmlNodeType.Whitespace || rdr.NodeType == XmlNodeType.EndElement)
                                continue;

                            switch (rdr.Name)
                            {
                                case "xml":
                                    continue;
                                case "Package":
                                    var rc = ParsePackage(rdr, device, packageName);
                                    currentPkg = rc.First;
                                    pinCount = rc.Second;
                                    continue;
                                case "Pin":
                                    currentPin = ParsePin(rdr, currentPkg, pinCount);
                                    map.Add(currentPin.Number, currentPin);
                                    continue;
                                case "Pad":
                                    currentPad = ParsePad(rdr);
                                    currentPin.Pads.Add(currentPad);
                                    continue;
                                case "FixedFunction":
                                    var currentFixedFunction = ParseFixedFunction(rdr);
                                    currentPad.FixedFunctions.Add(currentFixedFunction);
                                    continue;
                                default:
                                    continue;
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        // Any parse exception, such as a missing attribute or a non-numeric value,
                        // is returned as the error result.
                        return err.IsOk
                            ? new CyRsltOrErr<CyBasicPinPackage>(e)
                            : new CyRsltOrErr<CyBasicPinPackage>(err);
                    }
                    finally
                    {
                        if (rdr != null)
                            rdr.Dispose();
                    }
                }
            }

            if (err.IsNotOk)
                return new CyRsltOrErr<CyBasicPinPackage>(err);

            // The SortedList orders pins by number regardless of their order in the file.
            currentPkg.m_pins = new SortedList<int, CyPin>(map);
            return new CyRsltOrErr<CyBasicPinPackage>(currentPkg);
        }

        /// <summary>
        /// Reads pin count, package type and X/Y dimensions; the package name comes from the
        /// caller. PinCount is returned with the package so ParsePin can assign sides.
        /// </summary>
        private static CyPair<CyBasicPinPackage, uint> ParsePackage(XmlReader rdr, ICyDcDevice device, string pkgName)
        {
            rdr.GetAttribute( "Name" );
            var pin_count = uint.Parse(rdr.GetAttribute("PinCount"));
            var pkgType = (CyPackageType)Enum.Parse(typeof(CyPackageType), rdr.GetAttribute("PackageType"));
            var x = uint.Parse(rdr.GetAttribute("X"));
            var y = uint.Parse(rdr.GetAttribute("Y"));

            var pkg = new CyBasicPinPackage(pkgType, pkgName, device, x, y);

            return new CyPair<CyBasicPinPackage, uint>(pkg, pin_count);
        }

        private static CyPin ParsePin(XmlReader rdr, CyBasicPinPackage pkg, uint pinCount)
        {
            // "Number" is either an integer (like "42") or a string
            // denoting a position (like "A1" or "D18")
            var id = rdr.GetAttribute("Number");
            int number;
            // A non-numeric Number is turned into a grid number by the base class; the side is
            // then derived from that number and the package's pin count.
            if (!int.TryParse(id, out number))
                number = CyPinPackage.GetGridPinNumberFromPosition(pkg, id);
            var name = rdr.GetAttribute("Name");

            return new CyPin(id, number, name, pkg.GetPinSide(number, (int)pinCount));
        }

        private static CyPad ParsePad(XmlReader rdr)
        {
            // may not have port/pin info

            var number = int.Parse(rdr.GetAttribute("Number"));
            var name = rdr.GetAttribute("Name");
            var type = (CyPadType)Enum.Parse(typeof(CyPadType), rdr.GetAttribute("Type"));

            int port;
            int portPin;
            var portAttr = rdr.GetAttribute("Port");
            var portPinAttr = rdr.GetAttribute("PortPin");
            // Pads missing Port or PortPin, or with a non-integer value in either, get -1 for
            // both, so a pad never has only one of the two set.
            if (portAttr == null || portPinAttr == null || !int.TryParse(portAttr, out port) || !int.TryParse(portPinAttr, out portPin))
            {
                port = -1;
                portPin = -1;
            }
            var ioSupplyName = rdr.GetAttribute("IOSupply");
            return new CyPad(number, port, portPin, name, type, ioSupplyName);
        }

        private static CyFixedFunction ParseFixedFunction(XmlReader rdr)
        {
            var ffb = rdr.GetAttribute("Block");
            var inst = int.Parse(rdr.GetAttribute("Inst"));
            var sig = rdr.GetAttribute("Signal");
            var wire = int.Parse(rdr.GetAttribute("Wire"));
            var alt = uint.Parse(rdr.GetAttribute("Alt"));

            // LCD functions and CSD signals starting with "csd_tx" count as outputs; the last
            // constructor argument is the negation, so every other function passes true.
            var isOutput = ffb == "LCD" || (ffb == "CSD" && sig.StartsWith("csd_tx"));
            return new CyFixedFunction(ffb, inst, sig, wire, alt, !isOutput);
        }
    }
}
