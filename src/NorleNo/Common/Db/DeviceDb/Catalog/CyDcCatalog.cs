/*
 * Serves as the root of the device catalog. It keeps hardware architectures in a name-keyed lookup
 * and holds marketing families as tree children, and device searches descend from those families.
 * A display name is resolved by matching a silicon ID against catalog devices and merging the part
 * numbers of all matches into one pattern with '*' wildcards. Validity comes from the
 * next-best-alternative part resource, and container lookups call the static check here. An auto
 * device selector factory can be registered once and invoked later.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NorleNo.Common.Base;

namespace NorleNo.Common.Db.DeviceDb.Catalog
{
    internal class CyDcCatalog : CyDcElementContainer, ICyDcCatalog
    {
        /// <summary>
        /// Factory kept by the first RegisterAutoDeviceSelector call and invoked by
        /// CreateAutoDeviceSelector.
        /// </summary>
        private CyAutoDeviceSelectorCreator m_autoDevSelCreator;
        private readonly Dictionary<string, ICyDcHardwareArchitecture> m_architectures;

        /// <summary>
        /// Builds the root with an empty name and no parent. Architectures are held only in the
        /// lookup, not as children, so device searches from the catalog go through the families.
        /// Dictionary.Add throws on a duplicate architecture name, and AddChild throws on a
        /// duplicate family name.
        /// </summary>
        internal CyDcCatalog(ICollection<CyDcArchitecture> architectures,
            ICollection<CyDcMarketingFamily> families)
            : base("", null)
        {
            m_architectures = new Dictionary<string, ICyDcHardwareArchitecture>();
            foreach (var architecture in architectures)
            {
                m_architectures.Add(architecture.Name, architecture);
            }
            foreach (var family in families)
            {
                AddChild(family);
            }
        }

        public IEnumerable<ICyDcHardwareArchitecture> HardwareArchitectures
        {
            get { return m_architectures.Values; }
        }

        public IEnumerable<ICyDcMarketingArchitecture> MarketingArchitectures
        {
            // Collects the dies of every architecture and keeps those that also implement
            // ICyDcMarketingArchitecture.
            get { return HardwareArchitectures.SelectMany(arch => arch.HardwareDies).OfType<ICyDcMarketingArchitecture>(); }
        }

        public ICyDcMarketingArchitecture GetMarketingArchitecture(string displayName)
        {
            // Linear scan in which the first match wins; null when no architecture has that
            // display name.
            return MarketingArchitectures.FirstOrDefault(march => march.DisplayName == displayName);
        }

        public ICyDcHardwareArchitecture GetHardwareArchitecture(string name)
        {
            ICyDcHardwareArchitecture architecture;
            // Leaves architecture null when the name is unknown, so callers get null rather than
            // an exception.
            m_architectures.TryGetValue(name, out architecture);
            return architecture;
        }

        public IEnumerable<ICyDcMarketingFamily> MarketingFamilies
        {
            get
            {
                // Breadth-first search; once a family is found, no search is made for families
                // nested below it.
                return this.GetChildren<ICyDcMarketingFamily>();
            }
        }

        public ICyDcMarketingFamily GetMarketingFamily(string name)
        {
            // Only direct children are checked, and each is cast to ICyDcMarketingFamily. A match
            // on either the current or the legacy name is accepted, and the first in enumeration
            // order wins.
            foreach (ICyDcMarketingFamily fam in Children)
            {
                if (fam.Name == name || fam.LegacyName == name)
                    return fam;
            }
            return null;
        }

        public void RegisterAutoDeviceSelector(CyAutoDeviceSelectorCreator d)
        {
            // The first registered factory is kept and later calls are ignored.
            if (m_autoDevSelCreator == null)
                m_autoDevSelCreator = d;
        }

        public ICyAutoDevSelector CreateAutoDeviceSelector()
        {
            // Throws NullReferenceException if no factory was registered beforehand.
            return m_autoDevSelCreator();
        }

        public string LookupDeviceDisplayName(uint siliconID, bool includeInvalidDevices)
        {
            var matchingDevices = new List<string>();
            // With includeInvalidDevices false, devices whose next-best-alternative part is set,
            // other than to "none", are skipped.
            var devicesToCompare = includeInvalidDevices ? GetAllDevices() : GetDevices();
            foreach (CyDcDevice device in devicesToCompare)
            {
                // Passes each device its own revision, so unlike the overload below no single
                // revision is imposed on all devices.
                if (device.IsEquivilant(siliconID, device.Revision))
                    matchingDevices.Add(device.PartNumber);
            }
            return GetSharedName(matchingDevices);
        }

        public string LookupDeviceDisplayName(uint siliconID, CyDcSiliconRev rev, bool includeInvalidDevices)
        {
            var matchingDevices = new List<string>();
            var devicesToCompare = includeInvalidDevices ? GetAllDevices() : GetDevices();
            foreach (CyDcDevice device in devicesToCompare)
            {
                if (device.IsEquivilant(siliconID, rev))
                    matchingDevices.Add(device.PartNumber);
            }
            return GetSharedName(matchingDevices);
        }

        /// <summary>
        /// Merges part numbers into one pattern. Positions that differ become '*'. A longer later
        /// name adds a trailing '*', and a shorter one cuts the pattern to its length with '*' at
        /// the new end. Example: "ABC1" then "ABD12" gives "ABC1*" and then "AB*1*"; "ABC12" then
        /// "ABD1" gives "ABC*" and then "AB**". An empty list yields an empty string.
        /// </summary>
        private static string GetSharedName(List<string> matchingDevices)
        {
            var name = new System.Text.StringBuilder();
            if (matchingDevices.Count > 0)
            {
                name.Append(matchingDevices[0]);

                for (int partIndex = 1; partIndex < matchingDevices.Count; partIndex++)
                {
                    // this is the extending case
                    if (matchingDevices[partIndex].Length > name.Length && name[name.Length - 1] != '*')
                    {
                        name.Append('*'); // add a wild card and then it will be matched by continuous code
                    }
                    // this is the truncating case
                    else if (matchingDevices[partIndex].Length < name.Length)
                    {
                        int newEnd = matchingDevices[partIndex].Length;
                        name[Math.Max(newEnd - 1, 0)] = '*';
                        name.Remove(newEnd, name.Length - newEnd);
                    }

                    // After the length step the pattern is never longer than the current part, so
                    // indexing the part by i stays in range.
                    for (int i = 0; i < name.Length; i++)
                    {
                        if (matchingDevices[partIndex][i] != name[i])
                            name[i] = '*';
                    }
                }
            }
            return name.ToString();
        }

        /// <summary>
        /// A null device is invalid. A device with a next-best-alternative part, set on it or on
        /// any ancestor since GetResource walks up, is invalid. The exception is a value of "none"
        /// in any letter case: that device is valid and reports an empty part number.
        /// </summary>
        protected internal static bool DeviceIsValid(ICyDcDevice dvc, out string nbaPartNumber)
        {
            bool isValid = false;

            nbaPartNumber = string.Empty;

            // check if device has any valid resource
            // assume if a NBA part number is listed, 
            // that it is because the device is invalid
            // so mark as not valid
            if (dvc != null)
            {
                if (dvc.HasResource(CyDevCatRsc.NEXT_BEST_ALT_PART))
                {
                    nbaPartNumber = dvc.GetResource(CyDevCatRsc.NEXT_BEST_ALT_PART).StringValue;
                    if (nbaPartNumber.ToLower() == "none")
                    {
                        nbaPartNumber = string.Empty;
                        isValid = true;
                    }
                }
                else
                {
                    isValid = true;
                }
            }
            return isValid;
        }
    }
}
