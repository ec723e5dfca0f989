/*
 * Holds pin guidance, which pairs a pad collection with guided pin data, and keeps the entries in
 * insertion order along with two sorted views. Each sorted view is a lazily built copy that orders
 * entries first by CompareDisplayValues on their data, then by port and port pin, or by first pin
 * number. Adding an entry replaces any view already computed, so it is rebuilt on its next read.
 * SetPhases builds a new collection with every entry's data re-created for a given phase.
 */
using System.Collections.Generic;
using NorleNo.Common.Db;
using NorleNo.Common.Db.DeviceDb.Catalog;

namespace NorleNo.Device.FitLib.DesignWideResources.Pins
{
    internal static class CyOrderedGuidedPinStates
    {
        public static int GetOrder(CyGuidedPinState state)
        {
            // The order is the enum's underlying integer, so states compare by their declared
            // values.
            return (int)state;
        }
    }

    public class CyPinGuidance
    {
        public readonly CyPadCollection Pins;
        public readonly CyGuidedPinData Data;

        public CyPinGuidance(CyPadCollection pins, CyGuidedPinData data)
        {
            Pins = pins;
            Data = data;
        }

        public override string ToString()
        {
            // Yields "pins (state, details)" with ", Preferred" added before the closing
            // parenthesis for preferred entries.
            return string.Format("{0} ({1}, {2}{3})", Pins, Data.State, Data.Details, Data.IsPreferred ? ", Preferred" : "");
        }
    }

    public class CyPinGuidanceCollection
    {
        private System.Lazy<List<CyPinGuidance>> m_guidanceSortedByPort;
        private System.Lazy<List<CyPinGuidance>> m_guidanceSortedByPin;
        private readonly List<CyPinGuidance> m_guidance;
        
        /// <summary>
        /// Set only in the constructor. SetPhases carries it into the collection it returns.
        /// </summary>
        public readonly bool IsFallback;

        public CyPinGuidanceCollection(bool isFallback)
            : this(new CyPinGuidance[0], isFallback)
        {
        }
        public CyPinGuidanceCollection(IEnumerable<CyPinGuidance> guidance, bool isFallback)
        {
            m_guidance = new List<CyPinGuidance>(guidance);
            ResetSortedData();
            IsFallback = isFallback;
        }

        private void ResetSortedData()
        {
            // A Lazy that has not been evaluated will sort the current list on first read, so it
            // is kept. Only a computed or missing view is replaced.
            if (m_guidanceSortedByPort == null || m_guidanceSortedByPort.IsValueCreated)
                m_guidanceSortedByPort = new System.Lazy<List<CyPinGuidance>>(GetGuidanceSortedByPort);
            if (m_guidanceSortedByPin == null || m_guidanceSortedByPin.IsValueCreated)
                m_guidanceSortedByPin = new System.Lazy<List<CyPinGuidance>>(GetGuidanceSortedByPin);
        }

        private List<CyPinGuidance> GetGuidanceSortedByPin()
        {
            // Sorts a copy, so the unsorted list keeps insertion order.
            var items = new List<CyPinGuidance>(m_guidance);
            items.Sort(CompareGuidanceByPin);
            return items;
        }

        private List<CyPinGuidance> GetGuidanceSortedByPort()
        {
            var items = new List<CyPinGuidance>(m_guidance);
            items.Sort(CompareGuidanceByPort);
            return items;
        }

        public void AddGuidance(CyPinGuidance guidance)
        {
            m_guidance.Add(guidance);
            ResetSortedData();
        }

        /// <summary>
        /// Ties on display values are broken by the first pad. An entry with no pads sorts before
        /// one with pads, because the subtraction gives -1 when only the first is empty and 0 when
        /// both are. After that, entries are ordered by Port, then by PortPin.
        /// </summary>
        private static int CompareGuidanceByPort(CyPinGuidance guidance0, CyPinGuidance guidance1)
        {
            int result = CyGuidedPinData.CompareDisplayValues(guidance0.Data, guidance1.Data);
            if (result == 0)
            {
                CyPad pin0 = guidance0.Pins.Count > 0 ? guidance0.Pins[0] : null;
                CyPad pin1 = guidance1.Pins.Count > 0 ? guidance1.Pins[0] : null;

                if (pin0 == null || pin1 == null)
                    result = (pin0 == null ? 0 : 1) - (pin1 == null ? 0 : 1);
                else
                {
                    result = pin0.Port.CompareTo(pin1.Port);
                    if (result == 0)
                        result = pin0.PortPin.CompareTo(pin1.PortPin);
                }
            }
            return result;
        }

        private static int CompareGuidanceByPin(CyPinGuidance guidance0, CyPinGuidance guidance1)
        {
            int result = CyGuidedPinData.CompareDisplayValues(guidance0.Data, guidance1.Data);
            if (result == 0)
            {
                int pinNum0 = guidance0.Pins.GetFirstPinNumber();
                int pinNum1 = guidance1.Pins.GetFirstPinNumber();
                result = pinNum0.CompareTo(pinNum1);
            }
            return result;
        }

        public IEnumerable<CyPinGuidance> UnsortedGuidance
        {
            // Returns the live list, so it reflects entries added after the call.
            get { return m_guidance; }
        }

        public IEnumerable<CyPinGuidance> GuidanceSortedByPort
        {
            get { return m_guidanceSortedByPort.Value; }
        }

        public IEnumerable<CyPinGuidance> GuidanceSortedByPin
        {
            get { return m_guidanceSortedByPin.Value; }
        }

        /// <summary>
        /// The input collection's list is not changed. Each entry keeps its Pins, and its data is
        /// built by the CyGuidedPinData constructor from the old data and phase. Sorted views of
        /// the result are built lazily on first read.
        /// </summary>
        public static CyPinGuidanceCollection SetPhases(CyPinGuidanceCollection collection, CyGuidedPinPhase phase)
        {
            var result = new CyPinGuidanceCollection(collection.IsFallback);
            foreach (CyPinGuidance pair in collection.UnsortedGuidance)
            {
                var guidance = new CyPinGuidance(pair.Pins, new CyGuidedPinData(pair.Data, phase));
                result.AddGuidance(guidance);
            }
            return result;
        }
    }
}
