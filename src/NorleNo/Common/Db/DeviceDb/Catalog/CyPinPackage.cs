/*
 * Describes a chip package as a set of pins and the pads bonded to them, and answers lookups
 * between pin numbers, names, IDs, pads and port/pin positions. A derived class supplies Pins and
 * calls Initialize once they are ready. Initialize builds the pad-to-pins and port/pin-to-pad maps
 * that BondedPads, GetPins, GetPad and NumBondedPadsInPort read; those members hit a null
 * reference before it runs. Grid packages map 1-based pin numbers to row-letter and column labels,
 * and perimeter packages map pin numbers to a side of the package.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using NorleNo.Common.Base;

namespace NorleNo.Common.Db.DeviceDb.Catalog
{
    [DebuggerDisplay("{PackageName}")]
    public abstract class CyPinPackage
    {
        public readonly string PackageName;
        public readonly CyPackageType PackageType;
        public readonly ICyDcDevice Device;
        public readonly uint XPins;
        public readonly uint YPins;

        public abstract ICollection<CyPin> Pins { get; }

        /// <summary>
        /// Row labels for grid packages, with row 0 first. The letters I, O, Q, S, X and Z are not
        /// used, so there are at most 20 rows.
        /// </summary>
        public static readonly char[] GridChipRowTags = { 'A', 'B', 'C', 'D', 'E', 'F', 'G', 'H', 'J', 'K', 'L', 'M', 'N', 'P', 'R', 'T', 'U', 'V', 'W', 'Y' };

        private Dictionary<CyPad, ReadOnlyCollection<CyPin>> m_padToPins;
        private Dictionary<Tuple<int, int>, CyPad> m_portPinIndexToPad;
        /// <summary>
        /// Cache for NumBondedPadsInPort, keyed by port and filled on first request. It is never
        /// cleared, which relies on the pad maps staying unchanged after Initialize.
        /// </summary>
        private Dictionary<int, int> m_numBondedPadsInPort = new Dictionary<int, int>();

        protected CyPinPackage(CyPackageType packageType, string packageName, ICyDcDevice device, uint xPins, uint yPins)
        {
            PackageType = packageType;
            PackageName = packageName;
            Device = device;
            XPins = xPins;
            YPins = yPins;
        }

        /// <summary>
        /// Not called from the base constructor because Pins is abstract, and the derived class's
        /// pin data may not be set when the base constructor runs.
        /// </summary>
        protected void Initialize()
        {
            m_portPinIndexToPad = new Dictionary<Tuple<int, int>, CyPad>();
            Dictionary<CyPad, List<CyPin>> padToPins = new Dictionary<CyPad, List<CyPin>>();
            foreach(CyPin pin in Pins)
            {
                foreach(CyPad pad in pin.Pads)
                {
                    // A pad bonded to several pins collects all of them, in the order Pins
                    // enumerates them.
                    padToPins.AddToList(pad, pin);
                    if (pad.IsPortPin)
                    {
                        // Uses indexer assignment, so when two pads share a port and port pin the
                        // later one wins instead of throwing.
                        m_portPinIndexToPad[new Tuple<int,int>(pad.Port, pad.PortPin)] = pad;
                    }
                }
            }

            m_padToPins = new Dictionary<CyPad, ReadOnlyCollection<CyPin>>();
            foreach (var pair in padToPins)
            {
                // Wrapped read-only so that callers of GetPins cannot change the shared lists.
                m_padToPins.Add(pair.Key, pair.Value.AsReadOnly());
            }
        }

        public ICollection<CyPad> BondedPads
        {
            // Only pads that appear on at least one pin are keys, so unbonded pads are absent.
            get { return m_padToPins.Keys; }
        }

        public bool IsValidPin(int pinNum)
        {
            return GetPin(pinNum) != null;
        }

        public CyPin GetPin(int number)
        {
            // Linear scan that returns the first pin with that number, or null; IsValidPin relies
            // on the null.
            foreach (var pin in Pins)
            {
                if (pin.Number == number)
                {
                    return pin;
                }
            }
            return null;
        }

        public CyPin GetPinFromName(string name)
        {
            return Pins.FirstOrDefault(pin => pin.Name == name);
        }

        public CyPin GetPinFromId(string id)
        {
            return Pins.FirstOrDefault(pin => string.Equals(pin.ID, id, StringComparison.InvariantCultureIgnoreCase));
        }

        public IList<CyPin> GetPins(CyPad pad)
        {
            ReadOnlyCollection<CyPin> pinsForPad;
            // A null pad, or a pad not bonded in this package, gives an empty array rather than
            // null.
            if (pad == null || !m_padToPins.TryGetValue(pad, out pinsForPad))
            {
                return new CyPin[0];
            }
            return pinsForPad;
        }

        public CyPad GetPad(int portNum, int pinNum)
        {
            CyPad pad;
            m_portPinIndexToPad.TryGetValue(Tuple.Create(portNum, pinNum), out pad);
            return pad;
        }

        public int NumBondedPadsInPort(int port)
        {
            int numBondedPads;
            if (!m_numBondedPadsInPort.TryGetValue(port, out numBondedPads))
            {
                HashSet<CyPin> unionOfPinsInPort = new HashSet<CyPin>();
                // Counts distinct pins over pad indices 0 to NumIoBoxesPerPort − 1, so a pin
                // carrying two pads of the port counts once. For example, pads (2,0) and (2,1)
                // both on pin 5 plus pad (2,3) on pin 7 give 2.
                for (int i = 0; i < Device.DeviceParams.NumIoBoxesPerPort; i++)
                {
                    CyPad pad = GetPad(port, i);
                    if (pad != null)
                    {
                        var pinsInPad = GetPins(pad);
                        unionOfPinsInPort.UnionWith(pinsInPad);
                    }
                }
                numBondedPads = m_numBondedPadsInPort[port] = unionOfPinsInPort.Count;
            }
            return numBondedPads;
        }

        public string GetGridPositionFromPinNumber(CyPin pin)
        {
            // Pins are numbered from 1 in row-major order with XPins columns. With XPins = 10, pin
            // 23 gives i = 22, which is row 2 ('C') and column 2, so the label is "C3".
            int i = pin.Number - 1;
            int yCoord = (int)(i / XPins);
            int xCoord = (int)(i % XPins);

            return GridChipRowTags[yCoord] + (xCoord + 1).ToString();
        }

        public static int GetGridPinNumberFromPosition(CyPinPackage pkg, string locStr)
        {
            // Inverse of GetGridPositionFromPinNumber: "C3" with XPins = 10 gives 1 + 2 × 10 + (3
            // − 1) = 23. The first character is the row letter, and the rest must parse as an
            // integer.
            return 1 + (int)(Array.IndexOf(GridChipRowTags, locStr[0]) * pkg.XPins) + (int.Parse(locStr.Substring(1)) - 1);
        }

        public virtual CyPinLocation GetPinSide(int pinNumber)
        {
            return GetPinSide(pinNumber, Pins.Count);
        }

        protected virtual CyPinLocation GetPinSide(int pinNumber, int pinCount)
        {
            switch (this.PackageType)
            {
                case CyPackageType.Perimeter4SideOuter:
                case CyPackageType.Perimeter4SideInner:
                    {
                        // Sides run WEST, SOUTH, EAST, NORTH in pin order. With 48 pins there are
                        // 12 per side, so pin 13 gives (13 − 1) / 12 = 1, which is SOUTH.
                        var pinsPerSide = pinCount / 4;
                        return GetSide((pinNumber - 1) / pinsPerSide);
                    }

                case CyPackageType.Perimeter2SideOuter:
                case CyPackageType.Perimeter2SideInner:
                    {
                        var pinsPerSide = pinCount / 2;
                        // Doubling the side index maps the two halves to 0 and 2, so a two-sided
                        // package only uses WEST and EAST. With 20 pins, pin 15 gives (14 / 10) ×
                        // 2 = 2, which is EAST.
                        return GetSide(((pinNumber - 1) / pinsPerSide) * 2);
                    }

                case CyPackageType.Grid:
                    return CyPinLocation.NONE;

                default:
                    return CyPinLocation.NONE;
            }
        }

        private static CyPinLocation GetSide(int side)
        {
            switch (side)
            {
                case 0:
                    return CyPinLocation.WEST;
                case 1:
                    return CyPinLocation.SOUTH;
                case 2:
                    return CyPinLocation.EAST;
                case 3:
                    return CyPinLocation.NORTH;
                default: 
                    return CyPinLocation.NONE;
            } 
        }

        public bool Gen4DeviceUsesAlternateDebug()
        {
            // NOTE: This is a workaround to not use SWD for Gen4 devices with small numbers of pins.
            return !this.Device.PartNumber.StartsWith("CY8CTMA1036") &&
                   !this.Device.PartNumber.StartsWith("CY8CTMA768") &&
                   !this.Device.PartNumber.StartsWith("CY8CTMA460A");
        }

        protected static int LogicalToPhysicalPort(int logicalPortNumber, bool isPrivoNo3or5)
        {
            int physicalPortNumber = logicalPortNumber;

            // The UI doesn't show a port 10 but has ports 12 and 15.
            // The physical port for 12 is 7 and the physical port for 15 is 8.
            // This is corrected for PrivoNo3 and PrivoNo5 and things work correctly
            // due to pinGenerator being correct. But pinGenerator is wrong
            // for privoNo4 which is why the correct number needs to be passed here.
            if (isPrivoNo3or5)
            {
                // This only applies for PrivoNo3/5. Logical ports 12 and 15 map to physical ports 7
                // and 8, and every other port is unchanged.
                if (logicalPortNumber == 12)
                {
                    physicalPortNumber = 7;
                }
                else if (logicalPortNumber == 15)
                {
                    physicalPortNumber = 8;
                }
            }

            return physicalPortNumber;
        }
    }
}
