/*
 * Inner node of the catalog tree. It holds child elements keyed by name, searches its descendants
 * breadth-first by type, and answers device queries over them. Devices are found by part number or
 * silicon ID, and most queries go through GetDevices, which drops devices failing
 * CyDcCatalog.DeviceIsValid. Default and largest devices are worked out on demand, cached, and
 * cleared when a child is added. The largest is picked by CompareDevices, which ranks by
 * architecture, revision, then resource kinds in CompareResources order. The tree can also be
 * flattened to its architecture, die and family nodes.
 */
using System.Collections.Generic;

namespace NorleNo.Common.Db.DeviceDb.Catalog
{
    internal class CyDcElementContainer : CyDcElement, ICyDcContainer
    {
        /// <summary>
        /// Part number named as the default; when null or empty, the largest device is used
        /// instead.
        /// </summary>
        private readonly string m_defaultDeviceName;
        /// <summary>
        /// Caches filled by DefaultDevice and LargestDevice and cleared by AddChild. A null result
        /// is not kept, so it is recomputed on every read.
        /// </summary>
        private ICyDcDevice m_calculatedDefaultDevice;
        private ICyDcDevice m_calculatedLargestDevice;
        /// <summary>
        /// Keyed by element Name, so sibling names must be unique.
        /// </summary>
        private Dictionary<string, CyDcElement> m_children = new Dictionary<string, CyDcElement>();

        protected internal CyDcElementContainer(string name, CyDcElementContainer parent,
            IDictionary<CyDevCatRsc, CyDcResource> resources, string defaultDevice = null)
            : base(name, parent, resources)
        {
            m_defaultDeviceName = defaultDevice;
        }

        /// <summary>
        /// Gives this container an empty resource table of its own, so all of its resources come
        /// from its ancestors.
        /// </summary>
        protected internal CyDcElementContainer(string name, CyDcElementContainer parent, string defaultDevice = null)
            : this(name, parent, new Dictionary<CyDevCatRsc, CyDcResource>(), defaultDevice)
        {
        }

        /// <summary>
        /// Gets all descendants of the given type without filters for revisions, invalid devices, 
        /// device filter.
        /// </summary>
        /// <summary>The name shown to the user: the container's name.</summary>
        public virtual string DisplayName
        {
            get { return Name; }
        }

        /// <summary>
        /// Breadth-first and lazy. A child that is a T is yielded and not searched further, so a T
        /// nested inside another T is not returned. Other containers are queued and searched, and
        /// non-container children that are not T are dropped.
        /// </summary>
        internal IEnumerable<T> GetChildren<T>() where T : class
        {
            var containers = new Queue<CyDcElementContainer>();
            containers.Enqueue(this);
            while (containers.Count > 0)
            {
                var currentContainer = containers.Dequeue();
                foreach (var child in currentContainer.Children)
                {
                    if (child is T)
                        yield return child as T;
                    else
                    {
                        var childContainer = child as CyDcElementContainer;
                        if(childContainer != null)
                            containers.Enqueue(childContainer);
                    }
                }
            }
        }

        /// <summary>
        /// Among descendants of type T, containers match on Name and devices on PartNumber. The
        /// first match in breadth-first order wins; otherwise null.
        /// </summary>
        protected T GetChild<T>(string name) where T : class
        {
            foreach (var child in GetChildren<T>())
            {
                var container = child as ICyDcContainer;
                if (container != null && container.Name == name)
                    return container as T;
                var device = child as ICyDcDevice;
                if (device != null && device.PartNumber == name)
                    return device as T;
            }
            return default(T);
        }

        internal IEnumerable<CyDcElement> Children
        {
            get { return m_children.Values; }
        }

        public int ChildCount
        {
            get { return m_children.Count; }
        }

        /// <summary>
        /// Dictionary.Add throws ArgumentException on a name already present. Only this container's
        /// caches are reset; ancestors keep theirs.
        /// </summary>
        internal void AddChild(CyDcElement child)
        {
            m_children.Add(child.Name, child);
            m_calculatedDefaultDevice = null;
            m_calculatedLargestDevice = null;
        }

        /// <summary>
        /// The largest valid device is used when there is no default name or when that part is
        /// unknown or invalid. GetDevice searches all descendants, not just direct children.
        /// </summary>
        public virtual ICyDcDevice DefaultDevice
        {
            get 
            {
                if (m_calculatedDefaultDevice != null)
                    return m_calculatedDefaultDevice;
                m_calculatedDefaultDevice = string.IsNullOrEmpty(m_defaultDeviceName) ? LargestDevice : GetDevice(m_defaultDeviceName);
                m_calculatedDefaultDevice = m_calculatedDefaultDevice ?? LargestDevice;
                return m_calculatedDefaultDevice;
            }
        }

        public virtual ICyDcDevice LargestDevice
        {
            get
            {
                // Ranks only valid devices. With none, the result is null and is not kept.
                if (m_calculatedLargestDevice == null)
                    m_calculatedLargestDevice = GetLargestDevice(GetDevices());
                return m_calculatedLargestDevice;
            }
        }

        /// <summary>
        /// Ranks only valid devices whose revision equals rev exactly; null if there are none.
        /// </summary>
        public virtual ICyDcDevice GetLargestDevice(CyDcSiliconRev rev)
        {
            IList<ICyDcDevice> list = new List<ICyDcDevice>();
            foreach (ICyDcDevice device in GetDevices())
            {
                if (device.Revision == rev)
                    list.Add(device);
            }
            return GetLargestDevice(list);
        }

        /// <summary>
        /// Keeps the first device and replaces it only when a later one compares strictly greater,
        /// so on ties the earliest in enumeration order stays. Each item is cast to CyDcDevice.
        /// </summary>
        private static ICyDcDevice GetLargestDevice(IEnumerable<ICyDcDevice> devices)
        {
            int result = 0;
            CyDcDevice current = null;
            foreach (CyDcDevice device in devices)
            {
                if (current == null)
                    current = device;
                else
                {
                    result = CompareDevices(device, current, CompareResources);
                    if (result > 0)
                        current = device;
                }
            }
            return current;
        }

        /// <summary>
        /// Looks the part up without the validity filter, so an invalid device is still found and
        /// its next-best-alternative part can be reported. An unknown part gives false and an empty
        /// string.
        /// </summary>
        public virtual bool DeviceIsValid(string part, out string nbaPartNumber)
        {
            var device = GetDeviceNoValidation(part);
            return CyDcCatalog.DeviceIsValid(device, out nbaPartNumber);
        }

        /// <summary>
        /// Order is priority: CompareDevices takes the first kind that separates two devices.
        /// IO_COUNT reaches the default branch there and decides nothing itself; IO counts are
        /// compared under PACKAGE instead.
        /// </summary>
        internal static readonly CyDevCatRsc[] CompareResources =
        {
            CyDevCatRsc.PACKAGE,
            CyDevCatRsc.IO_COUNT,
            CyDevCatRsc.SPEED_MHZ,
            CyDevCatRsc.FLASH_KB,
            CyDevCatRsc.TRACEBUFF_KB,
            CyDevCatRsc.SRAM_KB,
            CyDevCatRsc.EEPROM_KB,
            CyDevCatRsc.ETM,
            CyDevCatRsc.UAB_COUNT,
            CyDevCatRsc.UDB_COUNT,
            CyDevCatRsc.DSM12_COUNT,
            CyDevCatRsc.DSM20_COUNT,
            CyDevCatRsc.USB_TYPE,
            CyDevCatRsc.CAN20B_COUNT,
            CyDevCatRsc.DIRDRIVELCD,
            CyDevCatRsc.I2S,
            CyDevCatRsc.CAPSENSE,
            CyDevCatRsc.INDSENSE,
            CyDevCatRsc.SMIF,
            CyDevCatRsc.CRYPTO,
            CyDevCatRsc.AUTOMOTIVE_QUALIFIED,
            CyDevCatRsc.ANALOGBLOCKS_COUNT,
            CyDevCatRsc.COMP_COUNT,
            CyDevCatRsc.DAC8_COUNT,
            CyDevCatRsc.DAC12_COUNT,
            CyDevCatRsc.SAMPLEHOLD_COUNT,
            CyDevCatRsc.DFB_COUNT,
            CyDevCatRsc.DMACHANNELS_COUNT,
            CyDevCatRsc.I2C_COUNT,
            CyDevCatRsc.OPAMP_COUNT,
            CyDevCatRsc.PLL_COUNT,
            CyDevCatRsc.SAR12_COUNT,
            CyDevCatRsc.SCB_COUNT,
            CyDevCatRsc.BLUETOOTH,
            CyDevCatRsc.TIMERCOUNTERPWM_COUNT,
            CyDevCatRsc.TEMPMIN_CELSIUS,
            CyDevCatRsc.TEMPMAX_CELSIUS,
            CyDevCatRsc.VDDMIN_VOLTS,
            CyDevCatRsc.VDDAMIN_VOLTS,
            CyDevCatRsc.VDDDMIN_VOLTS,
            CyDevCatRsc.BOOSTCONVERTER_VOLTS,
            CyDevCatRsc.VDDMAX_VOLTS,
            CyDevCatRsc.VDDAMAX_VOLTS,
            CyDevCatRsc.VDDDMAX_VOLTS
        };

        /// <summary>
        /// Returns a positive value when first ranks above second. Devices of different
        /// architectures are ordered by architecture name with string.Compare, and their resources
        /// are not looked at. Within one architecture, a PRODUCTION device beats one below ES0 in
        /// either argument order. Otherwise, devices on the same die are ordered by
        /// CompareRevision. Resources are compared, in the given order, only while the result is
        /// still 0.
        /// </summary>
        internal static int CompareDevices(CyDcDevice first, CyDcDevice second, IEnumerable<CyDevCatRsc> resources)
        {
            int result = 0;
            if (first.HardwareDie.HardwareArchitecture == second.HardwareDie.HardwareArchitecture)
            {
                if (first.Revision == CyDcSiliconRev.PRODUCTION
                    && second.Revision < CyDcSiliconRev.ES0)
                {
                    result = 1;
                }
                else if (first.Revision < CyDcSiliconRev.ES0
                    && second.Revision == CyDcSiliconRev.PRODUCTION)
                {
                    result = -1;
                }
                else if (first.HardwareDie == second.HardwareDie)
                {
                    result = first.CompareRevision(second.Revision);
                }
            }
            else
                return string.Compare(first.HardwareDie.HardwareArchitecture.Name, second.HardwareDie.HardwareArchitecture.Name);
            foreach (var rscType in resources)
            {
                // Stops at the first deciding kind, so a result already set by revision skips
                // every resource.
                if (result != 0)
                    break;
                var res1 = first.GetResource(rscType);
                var res2 = second.GetResource(rscType);
                switch ((rscType))
                {
                    case CyDevCatRsc.PACKAGE:
                        // Compares IO counts. Both devices need an IO_COUNT resource, on
                        // themselves or an ancestor, or IntValue is read on null and throws.
                        result = IOCompare(first, second);
                        break;

                    case CyDevCatRsc.ADCCHANNEL_COUNT:
                    case CyDevCatRsc.ANALOGBLOCKS_COUNT:
                    case CyDevCatRsc.BLUETOOTH:
                    case CyDevCatRsc.CAN20B_COUNT:
                    case CyDevCatRsc.COMP_COUNT:
                    case CyDevCatRsc.DAC8_COUNT:
                    case CyDevCatRsc.DAC12_COUNT:
                    case CyDevCatRsc.SAMPLEHOLD_COUNT:
                    case CyDevCatRsc.DFB_COUNT:
                    case CyDevCatRsc.DMACHANNELS_COUNT:
                    case CyDevCatRsc.EEPROM_KB:
                    case CyDevCatRsc.FLASH_KB:
                    case CyDevCatRsc.I2C_COUNT:
                    case CyDevCatRsc.LPCOMP_COUNT:
                    case CyDevCatRsc.OPAMP_COUNT:
                    case CyDevCatRsc.PLL_COUNT:
                    case CyDevCatRsc.SAR12_COUNT:
                    case CyDevCatRsc.SAR12SAMPLE_KSPS:
                    case CyDevCatRsc.SCB_COUNT:
                    case CyDevCatRsc.SPEED_MHZ:
                    case CyDevCatRsc.SRAM_KB:
                    case CyDevCatRsc.TIMERCOUNTERPWM_COUNT:
                    case CyDevCatRsc.TRACEBUFF_KB:
                    case CyDevCatRsc.UAB_COUNT:
                    case CyDevCatRsc.UDB_COUNT:
                        // A kind missing on either device decides nothing; otherwise the larger
                        // value ranks higher. Example: FLASH_KB 256 against 128 gives 1.
                        if (res1 != null && res2 != null)
                        {
                            if (res1.IntValue > res2.IntValue)
                                result = 1;
                            else if (res1.IntValue < res2.IntValue)
                                result = -1;
                        }
                        break;

                    case CyDevCatRsc.DSM12_COUNT:
                    case CyDevCatRsc.DSM20_COUNT:
                        // Both DSM entries run the same test: DSM20 counts first, then DSM12 as
                        // the tie-break, with a missing resource read as 0. Example: DSM20 of 1
                        // against 0 wins even if the other device has DSM12 of 2.
                        int first_val = 0, second_val = 0;
                        //favor larger DSM20_COUNT only, then
                        if (first.HasResource(CyDevCatRsc.DSM20_COUNT))
                            first_val = first.GetResource(CyDevCatRsc.DSM20_COUNT).IntValue;
                        if (second.HasResource(CyDevCatRsc.DSM20_COUNT))
                            second_val = second.GetResource(CyDevCatRsc.DSM20_COUNT).IntValue;
                        
                        if (first_val > second_val)
                            result = 1;
                        else if (first_val < second_val)
                            result = -1;
                        else if (result == 0)
                        {
                            first_val = 0;
                            second_val = 0;
                            if (first.HasResource(CyDevCatRsc.DSM12_COUNT))
                                first_val = first.GetResource(CyDevCatRsc.DSM12_COUNT).IntValue;
                            if (second.HasResource(CyDevCatRsc.DSM12_COUNT))
                                second_val = second.GetResource(CyDevCatRsc.DSM12_COUNT).IntValue;
                            if (first_val > second_val)
                                result = 1;
                            else if (first_val < second_val)
                                result = -1;

                        }
                        break;

                    case CyDevCatRsc.CAPSENSE:
                    case CyDevCatRsc.CRYPTO:
                    case CyDevCatRsc.DIRDRIVELCD:
                    case CyDevCatRsc.ETM:
                    case CyDevCatRsc.INDSENSE:
                    case CyDevCatRsc.I2S:
                    case CyDevCatRsc.SMIF:
                    case CyDevCatRsc.TMG:
                        // A feature that is present (true) ranks above one that is absent; a
                        // resource missing on either side decides nothing.
                        if (res1 != null && res2 != null)
                        {
                            if (res1.BoolValue && !res2.BoolValue)
                                result = 1;
                            else if (!res1.BoolValue && res2.BoolValue)
                                result = -1;
                        }
                        break;

                    case CyDevCatRsc.BOOSTCONVERTER_VOLTS:
                    case CyDevCatRsc.TEMPMIN_CELSIUS:
                    case CyDevCatRsc.VDDAMIN_VOLTS:
                    case CyDevCatRsc.VDDDMIN_VOLTS:
                    case CyDevCatRsc.VDDMIN_VOLTS:
                        // Lower minimum voltages and a lower minimum temperature rank higher.
                        // Example: VDDMIN 1.71 beats 1.8.
                        if (res1 != null && res2 != null)
                        {
                            if (res1.DoubleValue < res2.DoubleValue)
                                result = 1;
                            else if (res1.DoubleValue > res2.DoubleValue)
                                result = -1;
                        }
                        break;

                    case CyDevCatRsc.TEMPMAX_CELSIUS:
                        // A higher maximum temperature ranks higher.
                        if (res1 != null && res2 != null)
                        {
                            if (res1.DoubleValue > res2.DoubleValue)
                                result = 1;
                            else if (res1.DoubleValue < res2.DoubleValue)
                                result = -1;
                        }
                        break;

                    case CyDevCatRsc.VDDAMAX_VOLTS:
                    case CyDevCatRsc.VDDDMAX_VOLTS:
                    case CyDevCatRsc.VDDMAX_VOLTS:
                        // Higher maximum voltages rank higher.
                        if (res1 != null && res2 != null)
                        {
                            if (res1.DoubleValue > res2.DoubleValue)
                                result = 1;
                            else if (res1.DoubleValue < res2.DoubleValue)
                                result = -1;
                        }
                        break;

                    case CyDevCatRsc.USB_TYPE:
                        if (res1 != null && res2 != null)
                        {
                            // Compares by the underlying order of CyUsbSpeed; the larger value
                            // ranks higher.
                            var value1 = res1.EnumValue<CyUsbSpeed>();
                            var value2 = res2.EnumValue<CyUsbSpeed>();
                            if (value1 > value2)
                                result = 1;
                            else if (value2 > value1)
                                result = -1;
                        }
                        break;
                    case CyDevCatRsc.AUTOMOTIVE_QUALIFIED:
                        if (res1 != null && res2 != null)
                        {
                            // A device that is not automotive qualified ranks above one that is.
                            if (res1.BoolValue == false && res2.BoolValue)
                                result = 1;
                            else if (res1.BoolValue && res2.BoolValue == false)
                                result = -1;
                        }
                        break;
                    default:
                        break;
                }
            }
            return result;
        }

        private static int IOCompare(CyDcDevice first, CyDcDevice second)
        {
            var firstIO = first.GetResource(CyDevCatRsc.IO_COUNT).IntValue;
            var secondIO = second.GetResource(CyDevCatRsc.IO_COUNT).IntValue;
            return firstIO.CompareTo(secondIO);
        }

        /// <summary>
        /// Every device descendant, valid or not, in breadth-first order.
        /// </summary>
        protected internal IEnumerable<ICyDcDevice> GetAllDevices()
        {
            return this.GetChildren<ICyDcDevice>();
        }
        
        /// <summary>
        /// Gets the list of devices based on filters. It filters out invalid devices.
        /// </summary>
        public IEnumerable<ICyDcDevice> GetDevices()
        {
            // Filters lazily, so each enumeration reruns the validity check on every device.
            foreach (var devCandidate in GetAllDevices())
            {
                string nbaPartNumber;
                if (CyDcCatalog.DeviceIsValid(devCandidate, out nbaPartNumber) == false)
                    continue;
                yield return devCandidate;
            }
        }

        public bool HasValidDevices
        {
            get
            {
                // Returns on the first valid device without scanning the rest.
                foreach (var device in GetDevices())
                {
                    return true;
                }
                return false;
            }
        }

        public virtual ICyDcDevice GetDevice(uint siliconId, CyDcSiliconRev rev)
        {
            // Returns the first valid device, in breadth-first order, that IsEquivilant accepts
            // for this silicon ID and revision; null if none does.
            foreach (CyDcDevice devCandidate in GetDevices())
            {
                if (devCandidate.IsEquivilant(siliconId, rev))
                    return devCandidate;
            }
            return null;
        }

        public virtual ICyDcDevice GetDevice(uint siliconId)
        {
            CyDcDevice returnDevice = null;

            foreach (CyDcDevice devCandidate in GetDevices())
            {
                // Each candidate is tested with its own revision. Among matches, the greatest
                // Revision value is kept, and on equal revisions the earlier device stays.
                if (devCandidate.IsEquivilant(siliconId, devCandidate.Revision))
                {
                    if (returnDevice == null || returnDevice.Revision < devCandidate.Revision)
                        returnDevice = devCandidate;
                }
            }
            return returnDevice;
        }

        public virtual ICyDcDevice GetDevice(string part)
        {
            string dummyNBAPartNumber;
            var device = GetDeviceNoValidation(part);
            // An unknown part gives a null device, which DeviceIsValid rejects, so both cases
            // return null.
            if (CyDcCatalog.DeviceIsValid(device, out dummyNBAPartNumber) == false)
                return null;
            return device;
        }

        /// <summary>
        /// A null or empty part gives null. The method first tries this container's own key, which
        /// matches only when a device's Name equals the part number. If that finds nothing, or
        /// finds a non-device, it recurses depth-first into child containers in dictionary order
        /// and returns the first hit. Unlike GetDevices, this ignores validity.
        /// </summary>
        private ICyDcDevice GetDeviceNoValidation(string partNumber)
        {
            ICyDcDevice returnDevice = null;
            if (m_children != null)
            {
                if (string.IsNullOrEmpty(partNumber) == false)
                {
                    CyDcElement dummyChild;
                    if (m_children.TryGetValue(partNumber, out dummyChild))
                        returnDevice = dummyChild as ICyDcDevice;
                    if (returnDevice == null)
                    {
                        foreach (var child in m_children.Values)
                        {
                            if (child is CyDcElementContainer)
                            {
                                returnDevice = ((CyDcElementContainer)child).GetDeviceNoValidation(partNumber);
                                if (returnDevice != null)
                                    break;
                            }
                        }
                    }
                }
            }
            return returnDevice;
        }

        /// <summary>
        /// Pre-order walk. The container itself is yielded if it is a hardware architecture,
        /// hardware die or marketing family, then each child container is flattened in turn.
        /// Containers of other types are not yielded, but their descendants still are. An
        /// ICyDcContainer that is not a CyDcElementContainer ends the walk at itself.
        /// </summary>
        protected static IEnumerable<ICyDcContainer> FlattenContainerToDeviceTreeNodes(ICyDcContainer container)
        {
            if (container is ICyDcHardwareArchitecture || container is ICyDcHardwareDie || container is ICyDcMarketingFamily)
            {
                yield return container;
            }
            var deviceContainer = container as CyDcElementContainer;
            if (deviceContainer == null)
                yield break;
            // Every CyDcElementContainer is an ICyDcContainer, so this yields only the direct
            // child containers; the recursion covers the deeper levels.
            foreach (var child in deviceContainer.GetChildren<ICyDcContainer>())
            {
                foreach (var unflattenedChild in FlattenContainerToDeviceTreeNodes(child))
                {
                    yield return unflattenedChild;
                }
            }
        }
    }
}
