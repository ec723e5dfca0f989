/*
 * Stores named, typed property values for one bundle and hands them out through a typed read.
 * CyPropertyBundleData is filled through its Add overloads, which accept scalars and List or
 * string-keyed Dictionary collections of common primitive types. CyPropertyBundle wraps such a
 * data object together with an instance name, a component name and an origin, and forwards reads
 * to it. Values come back out only through GetProperty<T>, which logs a message and returns
 * default(T) on a missing name or a wrong type instead of throwing.
 */
using System;
using System.Collections.Generic;
using NorleNo.Common.Base;

namespace NorleNo.Extensions.Gde
{
    public class CyPropertyBundleData
    {
        public readonly string BundleID;
        /// <summary>
        /// Maps each name to a boxed value or a copied collection; names are unique, because
        /// Dictionary.Add throws ArgumentException when a name is added twice.
        /// </summary>
        private Dictionary<string, object> m_properties;

        /// <summary>
        /// Every bundle starts empty, and BundleID stays fixed for the object's lifetime.
        /// </summary>
        public CyPropertyBundleData(string bundleID)
        {
            BundleID = bundleID;
            m_properties = new Dictionary<string, object>();
        }

        /// <summary>
        /// Scalar overloads box the value into the map, and the overload the compiler picks fixes
        /// the stored runtime type, which GetProperty must later ask for exactly.
        /// </summary>
        public void Add(string name, int value)
        {
            m_properties.Add(name, value);
        }

        public void Add(string name, UInt32 value)
        {
            m_properties.Add(name, value);
        }

        public void Add(string name, Int16 value)
        {
            m_properties.Add(name, value);
        }

        public void Add(string name, UInt16 value)
        {
            m_properties.Add(name, value);
        }

        public void Add(string name, SByte value)
        {
            m_properties.Add(name, value);
        }

        public void Add(string name, Byte value)
        {
            m_properties.Add(name, value);
        }

        public void Add(string name, String value)
        {
            m_properties.Add(name, value);
        }

        public void Add(string name, Char value)
        {
            m_properties.Add(name, value);
        }

        public void Add(string name, Boolean value)
        {
            m_properties.Add(name, value);
        }

        public void Add(string name, Single value)
        {
            m_properties.Add(name, value);
        }

        public void Add(string name, Double value)
        {
            m_properties.Add(name, value);
        }

        public void Add(string name, Decimal value)
        {
            m_properties.Add(name, value);
        }

        /// <summary>
        /// Collection overloads store a shallow copy, so later changes to the caller's list do not
        /// reach the bundle; the elements are copied as values or string references.
        /// </summary>
        public void Add(string name, List<Int32> value)
        {
            List<Int32> valueCopy = new List<int>(value);
            m_properties.Add(name, valueCopy);
        }

        public void Add(string name, List<UInt32> value)
        {
            List<UInt32> valueCopy = new List<UInt32>(value);
            m_properties.Add(name, valueCopy);
        }

        public void Add(string name, List<Int16> value)
        {
            List<Int16> valueCopy = new List<Int16>(value);
            m_properties.Add(name, valueCopy);
        }

        public void Add(string name, List<UInt16> value)
        {
            List<UInt16> valueCopy = new List<UInt16>(value);
            m_properties.Add(name, valueCopy);
        }

        public void Add(string name, List<SByte> value)
        {
            List<SByte> valueCopy = new List<SByte>(value);
            m_properties.Add(name, valueCopy);
        }

        public void Add(string name, List<String> value)
        {
            List<String> valueCopy = new List<String>(value);
            m_properties.Add(name, valueCopy);
        }

        public void Add(string name, List<Byte> value)
        {
            List<Byte> valueCopy = new List<Byte>(value);
            m_properties.Add(name, valueCopy);
        }

        public void Add(string name, List<Char> value)
        {
            List<Char> valueCopy = new List<Char>(value);
            m_properties.Add(name, valueCopy);
        }

        public void Add(string name, List<Boolean> value)
        {
            List<Boolean> valueCopy = new List<Boolean>(value);
            m_properties.Add(name, valueCopy);
        }

        public void Add(string name, List<Single> value)
        {
            List<Single> valueCopy = new List<Single>(value);
            m_properties.Add(name, valueCopy);
        }

        public void Add(string name, List<Double> value)
        {
            List<Double> valueCopy = new List<Double>(value);
            m_properties.Add(name, valueCopy);
        }

        public void Add(string name, List<Decimal> value)
        {
            List<Decimal> valueCopy = new List<Decimal>(value);
            m_properties.Add(name, valueCopy);
        }

        /// <summary>
        /// The dictionary copy uses the default string comparer, not any comparer the source was
        /// built with, so a case-insensitive source becomes case-sensitive here.
        /// </summary>
        public void Add(string name, Dictionary<String, Int32> value)
        {
            Dictionary<String, Int32> valueCopy = new Dictionary<string, int>(value);
            m_properties.Add(name, valueCopy);
        }

        public void Add(string name, Dictionary<String, UInt32> value)
        {
            Dictionary<String, UInt32> valueCopy = new Dictionary<string, uint>(value);
            m_properties.Add(name, valueCopy);
        }

        public void Add(string name, Dictionary<String, Int16> value)
        {
            Dictionary<String, Int16> valueCopy = new Dictionary<string, short>(value);
            m_properties.Add(name, valueCopy);
        }

        public void Add(string name, Dictionary<String, UInt16> value)
        {
            Dictionary<String, UInt16> valueCopy = new Dictionary<string, ushort>(value);
            m_properties.Add(name, valueCopy);
        }

        public void Add(string name, Dictionary<String, SByte> value)
        {
            Dictionary<String, SByte> valueCopy = new Dictionary<string, sbyte>(value);
            m_properties.Add(name, valueCopy);
        }

        public void Add(string name, Dictionary<String, String> value)
        {
            Dictionary<String, String> valueCopy = new Dictionary<string, string>(value);
            m_properties.Add(name, valueCopy);
        }

        public void Add(string name, Dictionary<String, Byte> value)
        {
            Dictionary<String, Byte> valueCopy = new Dictionary<string, byte>(value);
            m_properties.Add(name, valueCopy);
        }

        public void Add(string name, Dictionary<String, Char> value)
        {
            Dictionary<String, Char> valueCopy = new Dictionary<string, char>(value);
            m_properties.Add(name, valueCopy);
        }

        public void Add(string name, Dictionary<String, Boolean> value)
        {
            Dictionary<String, Boolean> valueCopy = new Dictionary<string, bool>(value);
            m_properties.Add(name, valueCopy);
        }

        public void Add(string name, Dictionary<String, Single> value)
        {
            Dictionary<String, Single> valueCopy = new Dictionary<string, float>(value);
            m_properties.Add(name, valueCopy);
        }

        public void Add(string name, Dictionary<String, Double> value)
        {
            Dictionary<String, Double> valueCopy = new Dictionary<string, double>(value);
            m_properties.Add(name, valueCopy);
        }

        public void Add(string name, Dictionary<String, Decimal> value)
        {
            Dictionary<String, Decimal> valueCopy = new Dictionary<string, decimal>(value);
            m_properties.Add(name, valueCopy);
        }

        /// <summary>
        /// Internal, so outside callers read through CyPropertyBundle. A missing name is treated as
        /// a stored null, and null never passes the `is T` test, so both cases write a message and
        /// return default(T).
        /// </summary>
        internal T GetProperty<T>(String name)
        {
            object value;
            if (!m_properties.TryGetValue(name, out value))
                value = null;
            // The test needs the exact boxed type or one it implements: a value added as Int32 and
            // read as Int64 fails and returns 0 rather than a widened number.
            if (value is T)
                return (T)value;
            // For example, a String added as null and read as string reports type NULL and returns
            // null.
            CyApp.CurrentMsgMgr.WriteLine("Invalid cast. {0} is of type {1}. It cannot be cast to type {2}.", 
                name,
                value != null ? value.GetType().FullName : "NULL",
                typeof(T).FullName);
            // The result alone cannot tell a genuine zero, false or null from a failed read; the
            // message is the only signal this method gives.
            return default(T);
        }
    }

    /// <summary>
    /// Read-only view of one bundle's data plus where it came from, constructible only inside this
    /// assembly.
    /// </summary>
    public class CyPropertyBundle
    {
        public readonly string InstName;
        public readonly string CompName;
        public readonly string Origin;
        private readonly CyPropertyBundleData m_data;

        /// <summary>
        /// The data object is held by reference, not copied, so entries added to it afterwards are
        /// visible through this bundle.
        /// </summary>
        internal CyPropertyBundle(string instName, string compName, string origin, CyPropertyBundleData data)
        {
            InstName = instName;
            CompName = compName;
            Origin = origin;
            m_data = data;
        }

        /// <summary>
        /// Taken from the wrapped data rather than stored a second time.
        /// </summary>
        public string BundleID { get { return m_data.BundleID; } }

        public T GetProperty<T>(String name)
        {
            return m_data.GetProperty<T>(name);
        }
    }
}
