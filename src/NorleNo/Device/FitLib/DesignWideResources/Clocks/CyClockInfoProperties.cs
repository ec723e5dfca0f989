/*
 * Stores named clock settings in a resource dictionary, one typed value per key, and reads them
 * back. Each subclass supplies only the string-to-value parser; writing goes through the
 * GetResourceEntry delegate, which defaults to a generic formatter and is swapped by the
 * derive-type and scope subclasses for fixed name tables. InitValueFromStoredValue reads a value
 * by Key, StoreValue writes Value under the same Key, and the TrySetValue overloads copy or
 * convert values in memory without touching the dictionary. Any failed read leaves Value at
 * DefaultValue, which the constructor also sets at the start.
 */
using NorleNo.Common.Db.DeviceDb.Catalog;
using System;
using NorleNo.Common.Db.GarreTec;
using NorleNo.Common.ProjMgmt.Library;
using System.Globalization;
using NorleNo.Common.Base;

namespace NorleNo.Device.FitLib.DesignWideResources.Clocks
{
	/// <summary>
	/// This class wraps all the data needed for a CyClockInfo instance to represent a Design Wide Resource record
	/// </summary>
    public abstract class CyClockInfoProperty<T> : ICyClockInfoProperty
    {
		/// <summary>
		/// Takes the value boxed as object so one delegate type serves every T; the target must
		/// unbox it back to the type it expects.
		/// </summary>
		protected delegate CyResourceEntry CyGetResourceEntryDelegate(object value);

		private readonly string m_key = null;
		/// <summary>
		/// Replaceable serializer used by StoreValue; subclasses assign it after the base
		/// constructor runs.
		/// </summary>
		private CyGetResourceEntryDelegate  m_getResourceEntry;

		public T Value
		{ get; set; }

		public T DefaultValue
		{ get; private set; }

		public string Key
		{ get { return m_key; } }

		protected CyGetResourceEntryDelegate GetResourceEntry
		{
			get { return m_getResourceEntry; }
			set { m_getResourceEntry = value; }
		}

		/// <summary>
		/// Copies the delegate as well as the values, so copies of the derive-type and scope
		/// subclasses keep their own serializer even though their copy constructors do not set it.
		/// </summary>
		protected CyClockInfoProperty(CyClockInfoProperty<T> other)
		{
			m_key = other.m_key;
			Value = other.Value;
			DefaultValue = other.DefaultValue;
			GetResourceEntry = other.GetResourceEntry;
		}

		protected CyClockInfoProperty(string key, T defaultValue)
		{
			m_key = key;
			Value = defaultValue;
			DefaultValue = defaultValue;
			// The generic formatter is the default; subclasses that need fixed names overwrite
			// this in their own constructor body.
			GetResourceEntry = GetDWREntry;
		}


        public void InitValueFromStoredValue(CyDictionary<string, CyResourceEntry> config)
        {
            InitValueFromStoredValue(config, null);
        }

        /// <summary>
        /// Safely recvocer state of this CyClockInfoProperty instance from dwr values (which may be incomplete.)
        /// 
        /// If the resource is not found or if the value fails to parse or fails validity check
        /// fall back to the default value.
        /// </summary>
        /// <param name="checkValidity">Optional test function, send T, return true if T is valid, false if T is invalid.</param>
        public void InitValueFromStoredValue(CyDictionary<string, CyResourceEntry> config, Func<T, bool> checkValidity)
        {
            // A null dictionary, a missing key, a parse exception, a throwing check and a value
            // the check rejects all end at the DefaultValue assignment below.
            if (null != config)
            {
                CyResourceEntry resEntry;
                if (config.TryGetValue(m_key, out resEntry))
                {
                    try
                    {
                        // Exceptions from reading the entry as a string and from the subclass
                        // parser both land in the catch, e.g. "abc" for an int property throws and
                        // the default is used.
                        T value = GetValueFromString(resEntry.GetValueAs<string>());

                        //Check value
                        if (null == checkValidity || checkValidity(value))
                        {
                            Value = value;

                            return; //Success convert dwr resource to value
                        }
                    }
                    catch
                    {
                        //Failed to parse dwr value, use default value below
                    }
                }
            }

            // Also resets any earlier Value, so calling this on an instance that already holds a
            // value does not keep it when the stored record is bad.
            Value = DefaultValue; //fall back to default value

            return;
        }

        bool ICyClockInfoProperty.ValuesEqual(ICyClockInfoProperty other)
        {
            if (null == other)
            {
                return false;
            }

            // Requires the exact runtime class, so a scope property and a generic enum property
            // over the same enum never compare equal even with the same key and value.
            if (GetType() != other.GetType())
            {
                return false;
            }

            CyClockInfoProperty<T> typedOther = (CyClockInfoProperty<T>)other;

            if (Key != typedOther.Key)
				return false;

            // Uses static object.Equals, so two null string values count as equal and boxed value
            // types compare by value.
            return Equals(Value, typedOther.Value);
        }

        public void StoreValue(CyDictionary<string, CyResourceEntry> config)
		{
			// Overwrites any existing entry under the key; the value is boxed before it reaches
			// the delegate.
			config[m_key] = GetResourceEntry(Value);
		}

		bool ICyClockInfoProperty.TrySetValue(ICyClockInfoProperty other)
		{
			// Accepts any property with the same T regardless of its key or concrete subclass, and
			// copies only Value, not DefaultValue.
			CyClockInfoProperty<T> typedOther = other as CyClockInfoProperty<T>;

			if (null != typedOther)
			{
				Value = typedOther.Value;

				return true;
			}

			return false;
		}
		bool ICyClockInfoProperty.TrySetValue(object value)
		{
			if (value is T)
			{
				Value = (T)value;

				return true;
			}
			else
			{
				try
				{
					// Converts between compatible types, e.g. int 5 into a double property gives
					// 5.0; a failed conversion such as "x" into an int throws, is caught and
					// returns false, leaving Value unchanged.
					Value = (T)System.Convert.ChangeType(value, typeof(T));

					return true;
				}
				catch
				{ }
			}
			return false;
		}	

        protected abstract T GetValueFromString(string value);

        private static CyResourceEntry GetDWREntry(object o)
        {
            if (o is float)
            {
                // The "r" round-trip format with the invariant culture writes a string that
                // Double.Parse with the invariant culture reads back to the same value, e.g. 0.1
                // becomes "0.1" and not a comma form.
                return new CyResourceEntry(((float)o).ToString("r", CultureInfo.InvariantCulture));
            }

            if (o is double)
            {
                return new CyResourceEntry(((double)o).ToString("r", CultureInfo.InvariantCulture));
            }

            if (o is decimal)
            {
                return new CyResourceEntry(((decimal)o).ToString(CultureInfo.InvariantCulture));
            }

            // If this returns null, a runtime exception will occur later when we attempt to 
			// call GetDWREntry(null). See LLR: GE.SFR.00533
			if (o == null)
			{
				return new CyResourceEntry(String.Empty);
			}
			// Other types, including bool, ints and enums, use their own ToString, so an enum is
			// written by its name, which Enum.Parse accepts on read.
			return new CyResourceEntry(o.ToString());
        }

        public override string ToString()
        {
            return string.Format("{0} = {1}", Key, Value);
        }
	}

	public class CyClockInfoStringProperty : CyClockInfoProperty<string>
	{
		public CyClockInfoStringProperty(CyClockInfoStringProperty other)
			: base(other)
		{ }
		public CyClockInfoStringProperty(string key, string defaultValue)
			: base(key, defaultValue)
		{ }
		protected override string GetValueFromString(string value)
		{
			return value;
		}
	}

	public class CyClockInfoBoolProperty : CyClockInfoProperty<bool>
	{
		public CyClockInfoBoolProperty(CyClockInfoBoolProperty other)
			: base(other)
		{ }
		public CyClockInfoBoolProperty(string key, bool defaultValue)
			: base(key, defaultValue)
		{ }
		protected override bool GetValueFromString(string value)
		{
			// Boolean.Parse accepts "True" or "false" in any case with surrounding whitespace and
			// throws on anything else, so "1" falls back to the default.
			return Boolean.Parse(value);
		}
	}

	public class CyClockInfoDoubleProperty : CyClockInfoProperty<double>
	{
		public CyClockInfoDoubleProperty(CyClockInfoDoubleProperty other)
			:base(other)
		{ }
		public CyClockInfoDoubleProperty(string key, double defaultValue)
			:base(key, defaultValue)
		{ }
		protected override double GetValueFromString(string value)
		{
			return Double.Parse(value, CultureInfo.InvariantCulture);
		}
	}

	public class CyClockInfoDecimalProperty : CyClockInfoProperty<decimal>
	{
		public CyClockInfoDecimalProperty(CyClockInfoDecimalProperty other)
			: base(other)
		{ }
		public CyClockInfoDecimalProperty(string key, decimal defaultValue)
			: base(key, defaultValue)
		{ }
		protected override decimal GetValueFromString(string value)
		{
			return Decimal.Parse(value, CultureInfo.InvariantCulture);
		}
	}
	public class CyClockInfoUIntProperty : CyClockInfoProperty<UInt32>
	{
		public CyClockInfoUIntProperty(CyClockInfoUIntProperty other)
			: base(other)
		{ }
		public CyClockInfoUIntProperty(string key, UInt32 defaultValue)
			: base(key, defaultValue)
		{ }
		protected override UInt32 GetValueFromString(string value)
		{
			// Uses the current culture; a negative or oversized text such as "-1" throws and the
			// caller falls back to the default.
			return UInt32.Parse(value);
		}
	}
	public class CyClockInfoIntProperty : CyClockInfoProperty<int>
	{
		public CyClockInfoIntProperty(CyClockInfoIntProperty other)
			: base(other)
		{ }
		public CyClockInfoIntProperty(string key, int defaultValue)
			: base(key, defaultValue)
		{ }
		protected override int GetValueFromString(string value)
		{
			return int.Parse(value);
		}
	}
	public class CyClockInfoByteProperty : CyClockInfoProperty<byte>
	{
		public CyClockInfoByteProperty(CyClockInfoByteProperty other)
			: base(other)
		{ }
		public CyClockInfoByteProperty(string key, byte defaultValue)
			: base(key, defaultValue)
		{ }
		protected override byte GetValueFromString(string value)
		{
			return byte.Parse(value);
		}
	}

	public class CyClockInfoDerivedTypeProperty : CyClockInfoProperty<CyClockDeriveType>
	{
		public CyClockInfoDerivedTypeProperty(CyClockInfoDerivedTypeProperty other)
			: base(other)
		{ }
		public CyClockInfoDerivedTypeProperty(string key, CyClockDeriveType defaultValue)
			: base(key, defaultValue)
		{
			GetResourceEntry = GetDeriveTypeDWREntry;
		}

		static private CyResourceEntry GetDeriveTypeDWREntry(object value)
		{
			// Unboxing cast; the caller always passes Value, which is already this enum type.
			CyClockDeriveType clkDerive= (CyClockDeriveType) value;

			switch (clkDerive) {
				case CyClockDeriveType.AUTO:
					return new CyResourceEntry("AUTO");
				case CyClockDeriveType.BUILTIN:
					return new CyResourceEntry("BUILTIN");
				case CyClockDeriveType.NAMED_DIVIDER:
					return new CyResourceEntry("NAMED_DIVIDER");
				case CyClockDeriveType.NAMED_FREQ:
					return new CyResourceEntry("NAMED_FREQ");
				case CyClockDeriveType.NONE:
					return new CyResourceEntry("NONE");
			}
			// A numeric value with no matching name is written as "NONE".
			return new CyResourceEntry("NONE");
		}

		/// <summary>
		/// Gets value sure that it will only return a valid enum (NONE).
		/// <remarks>This requirement was originally not enforced.  The NONE type was just a side effect and is always used as a initialization/error value.</remarks>
		/// </summary>
		protected override CyClockDeriveType GetValueFromString(string value)
		{
			CyClockDeriveType retVal;
			switch (value)
			{
				case "AUTO":
					retVal = CyClockDeriveType.AUTO;
					break;
				case "BUILTIN":
					retVal = CyClockDeriveType.BUILTIN;
					break;
				case "NAMED_DIVIDER":
					retVal = CyClockDeriveType.NAMED_DIVIDER;
					break;
				case "NAMED_FREQ":
					retVal = CyClockDeriveType.NAMED_FREQ;
					break;
				case "NONE":
					retVal = CyClockDeriveType.NONE;
					break;
				// Names outside the explicit cases are matched against the enum's names; an
				// unmatched string yields NONE rather than throwing, so InitValueFromStoredValue
				// keeps NONE instead of DefaultValue.
				default:					
					if(Enum.IsDefined(typeof(CyClockDeriveType), value))
					{
						retVal = ((CyClockDeriveType)Enum.Parse(typeof(CyClockDeriveType), value));
					}
					else
					{
						retVal = CyClockDeriveType.NONE;
					}
					break;						   
			}
			return retVal;
		}
	}

	public class CyClockInfoScopeProperty : CyClockInfoProperty<CyClockScope>
	{
		public CyClockInfoScopeProperty(CyClockInfoScopeProperty other)
			: base(other)
		{ }
		public CyClockInfoScopeProperty(string key, CyClockScope defaultValue)
			: base(key, defaultValue)
		{
			GetResourceEntry = GetScopeDWREntry;
		}

		/// <summary>
		/// Gets value sure that it will only return a valid value (UNKNOWN).
		/// <remarks>Legacy clock records may contain enum values besides LOCAL and GLOBAL.
		/// These other values should behave like LOCAL. (Reference: GE.SFR.00536)</remarks>
		/// </summary>
		/// <param name="value">value from catalog </param>
		protected override CyClockScope GetValueFromString(string value)
		{
			CyClockScope retVal;
			switch (value)
			{
				case "BUILTIN":
					retVal = CyClockScope.BUILTIN;
					break;				
				case "GLOBAL":
					retVal = CyClockScope.GLOBAL;
					break;
				case "LOCAL":				
					retVal = CyClockScope.LOCAL;
					break;
				case "SOURCE":
					retVal = CyClockScope.SOURCE;
					break;
				default:
					// A null string makes Enum.IsDefined throw, which InitValueFromStoredValue
					// catches and turns into DefaultValue; any other unmatched name yields
					// UNKNOWN.
					if (Enum.IsDefined(typeof(CyClockScope), value))
					{
						retVal = ((CyClockScope)Enum.Parse(typeof(CyClockScope), value));
					}
					else
					{
						retVal = CyClockScope.UNKNOWN;
					}
					break;
			}
			return retVal;

		}

		/// <summary>
		/// Legacy clock records may contain enum values besides LOCAL and GLOBAL.
		/// These other values should behave like LOCAL.  (see reference: GE.SFR.00536)
		/// </summary>
		static protected CyResourceEntry GetScopeDWREntry(object value)
		{
			CyClockScope clkScope = (CyClockScope)value;

			switch (clkScope)
			{
				case CyClockScope.BUILTIN:
					return new CyResourceEntry("BUILTIN");
				
				case CyClockScope.GLOBAL:
					return new CyResourceEntry("GLOBAL");

				case CyClockScope.LOCAL:					
					return new CyResourceEntry("LOCAL");

				case CyClockScope.SOURCE:
					return new CyResourceEntry("SOURCE");

				// Any scope without its own case, including undefined numeric values, is written
				// as "UNKNOWN", which GetValueFromString reads back as UNKNOWN.
				case CyClockScope.UNKNOWN:
				default:
					return new CyResourceEntry("UNKNOWN");
			}
		}
	}

	public class CyClockInfoEnumProperty<TEnum> : CyClockInfoProperty<TEnum>
	{
		public CyClockInfoEnumProperty(CyClockInfoEnumProperty<TEnum> other)
			: base(other)
		{ }
		public CyClockInfoEnumProperty(string key, TEnum defaultValue)
			: base(key, defaultValue)
		{	}

		protected override TEnum GetValueFromString(string value)
		{
			// Case-sensitive and also accepts numeric text, e.g. "2" gives the member with value 2
			// even if none is defined; unknown names throw and fall back to the default.
			return (TEnum)Enum.Parse(typeof(TEnum), value);
		}
	}
}
