/*
 * Holds the parcels read from one catalog, keyed by parcel name, along with a map from component
 * name to the parcel that supplies it. The parser adds parcels through Add, and Validate must then
 * run to build the component map; until it does, GetComponentByName and GetParcelByComponent find
 * nothing. Components, Examples and Devices flatten every parcel's contents in the order the
 * parcel dictionary yields them. Date and the parent of the manifest URL are fixed when the
 * collection is built.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Xml;
using NorleNo.Common.Base;

namespace NorleNo.Common.Db.DeviceDb.Catalog
{
    [DebuggerDisplay("ParcelCollection (Date={Date.ToString(),nq})")]
    public class CyWcdParcelCollection
    {
        public readonly DateTime Date;
        public readonly Uri TopManifestUrl;

        /// <summary>
        /// Keyed by parcel name and filled only by Add.
        /// </summary>
        private readonly Dictionary<string, CyWcdParcel> m_parcels = new Dictionary<string, CyWcdParcel>();
        /// <summary>
        /// Maps each component name to the one parcel that supplies it; it stays empty until
        /// Validate runs.
        /// </summary>
        private readonly Dictionary<CyCompName, CyWcdParcel> m_componentToParcel = new Dictionary<CyCompName, CyWcdParcel>();

        /// <summary>
        /// Only the parent of the manifest URI is kept, not the manifest itself.
        /// </summary>
        public CyWcdParcelCollection(DateTime date, Uri topManifestUrl)
        {
            Date = date;
            TopManifestUrl = CyUri.GetParentUri(topManifestUrl);
        }

        public IEnumerable<CyWcdParcel> Parcels { get { return m_parcels.Values; } }

        /// <summary>
        /// Returns null until Validate has filled the component map.
        /// </summary>
        public CyWcdComponent GetComponentByName(string name)
        {
            CyWcdParcel parcel;
            // Lookup takes two steps: the map gives the parcel, and that parcel's component list
            // is then scanned for the matching name.
            var compName = new CyCompName(name);
            if (m_componentToParcel.TryGetValue(compName, out parcel))
            {
                foreach (var comp in parcel.Components)
                {
                    if (comp.Name == compName)
                    {
                        return comp;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Builds a new list on every call, so the result is a snapshot, unlike the lazy Examples
        /// and Devices.
        /// </summary>
        public IEnumerable<CyWcdComponent> Components (bool showHiddenComponents)
        {
            var compList = new List<CyWcdComponent>();
            foreach (var parcel in Parcels)
            {
                foreach (var comp in parcel.Components)
                {
                    // Hidden components are included only when the caller asks for them.
                    if (comp.Visible || showHiddenComponents)
                    {
                        compList.Add(comp);
                    }
                }
            }
            return compList;
        }

        /// <summary>
        /// A lazy iterator that reads Parcels again on each enumeration; calling Add while one is
        /// running makes the dictionary throw InvalidOperationException.
        /// </summary>
        public IEnumerable<CyWcdExample> Examples
        {
            get
            {
                foreach (var parcel in Parcels)
                {
                    foreach (var example in parcel.Examples)
                    {
                        yield return example;
                    }
                }
            }
        }

        public IEnumerable<CyWcdDevices> Devices
        {
            get
            {
                foreach (var parcel in Parcels)
                {
                    foreach (var devices in parcel.Devices)
                    {
                        yield return devices;
                    }
                }
            }
        }

        public CyWcdParcel GetParcelByComponent(CyCompName compName)
        {
            // The null check comes first because Dictionary.TryGetValue throws
            // ArgumentNullException for a null key.
            if (compName == null)
            {
                return null;
            }

            CyWcdParcel parcel;
            if (!m_componentToParcel.TryGetValue(compName, out parcel))
            {
                return null;
            }

            return parcel;
        }

        public CyWcdParcel GetParcelByName(string parcelName)
        {
            CyWcdParcel parcel = null;
            // Guarded for the same reason: a null key would make TryGetValue throw.
            if (parcelName != null)
            {
                m_parcels.TryGetValue(parcelName, out parcel);
            }

            return parcel;
        }

        /// <summary>
        /// Returns at the first duplicate it finds, which leaves the map holding only the
        /// components seen before that one; CyErr.Ok means every component name is unique across
        /// parcels.
        /// </summary>
        public CyErr Validate()
        {
            m_componentToParcel.Clear();
            foreach (var parcel in Parcels)
            {
                foreach (var comp in parcel.Components)
                {
                    CyWcdParcel otherParcel;
                    // A name already in the map counts as a duplicate. The map is cleared at the
                    // start of each call and filled only by this loop.
                    if (m_componentToParcel.TryGetValue(comp.Name, out otherParcel))
                    {
                        return new CyErr("Component '{0}' available from more that one parcel ({1}, and {2}).", comp.Name, otherParcel.Name, comp.Parcel.Name);
                    }
                    m_componentToParcel[comp.Name] = comp.Parcel;
                }
            }
            return CyErr.Ok;
        }

        #region Internal

        /// <summary>
        /// The reader is used only to report a duplicate parcel name through Abort.
        /// </summary>
        internal void Add(XmlReader xml, CyWcdParcel parcel)
        {
            if (m_parcels.ContainsKey(parcel.Name))
            {
                // Abort is expected to stop parsing. If it returns, the later parcel replaces the
                // earlier one.
                CyWcdParser.Abort(xml, string.Format("More than one parcel is named '{0}'", parcel.Name));
            }
            m_parcels[parcel.Name] = parcel;
        }
        #endregion
    }
}
