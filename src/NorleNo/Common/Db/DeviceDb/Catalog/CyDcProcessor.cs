/*
 * Identifies a processor by its type and a numeric ID, plus a flag saying whether the ID is part
 * of its identity. CreateFromName accepts either a bare type name or a type name, an underscore
 * and an ID, and GetSerializationName writes those same forms back. Generic per-type instances are
 * cached in a shared static dictionary. Equality and hashing use all three fields, while ordering
 * uses type, then ID only.
 */
using System;
using System.Collections.Generic;
using NorleNo.Common.Base;

namespace NorleNo.Common.Db.DeviceDb.Catalog
{
    public class CyDcProcessor: IComparable<CyDcProcessor>, IComparable
    {
        /// <summary>
        /// Filled lazily by GetGenericProcessorForType, so after the first request each type maps
        /// to one reused instance.
        /// </summary>
        private static readonly Dictionary<CyDcProcessorType, CyDcProcessor> GenericProcessors = new Dictionary<CyDcProcessorType, CyDcProcessor>();

        public const string ALL_TYPE = "All Processor Types";
        public const int GENERIC_PROCESSOR_ID = 0;

        public readonly CyDcProcessorType Type;
        public readonly int ID;
        /// <summary>
        /// When false, the processor stands for the whole type, and the ID is left out of every
        /// name.
        /// </summary>
        private readonly bool m_useId;

        public static CyDcProcessor GetGenericProcessorForType(CyDcProcessorType type)
        {
            CyDcProcessor result;
            if (!GenericProcessors.TryGetValue(type, out result))
            {
                GenericProcessors[type] = result = new CyDcProcessor(type, GENERIC_PROCESSOR_ID, false);
            }
            return result;
        }

        public static CyRsltOrErr<CyDcProcessor> CreateFromName(string name)
        {
            CyRsltOrErr<CyDcProcessor> actual;
            CyDcProcessorType processorType;
            // A whole name that parses as the enum gives the generic form: ID 0 without the ID
            // flag.
            if (Enum.TryParse(name, out processorType))
            {
                actual = new CyRsltOrErr<CyDcProcessor>(new CyDcProcessor(processorType, GENERIC_PROCESSOR_ID, false));
            }
            else
            {
                int processorId;
                // Otherwise a name like "<type>_7" splits into the type and "7", giving ID 7 with
                // the ID flag set. Empty pieces are dropped, so a doubled underscore still parses,
                // and any other piece count is an error.
                var parts = name.Split(new char[] {'_'}, StringSplitOptions.RemoveEmptyEntries);
                if (parts.Length == 2 && Enum.TryParse(parts[0], out processorType) && Int32.TryParse(parts[1], out processorId))
                {
                    actual = new CyRsltOrErr<CyDcProcessor>(new CyDcProcessor(processorType, processorId, true));
                }
                else
                {
                    actual = new CyRsltOrErr<CyDcProcessor>(new CyErr("Fail to parse processor: {0}", name));
                }
            }

            return actual;
        }


        public CyDcProcessor(CyDcProcessorType type, int id, bool useId)
        {
            Type = type;
            ID = id;
            m_useId = useId;
        }

        public string GetSerializationName()
        {
            // Matches the format CreateFromName reads, so a flagged processor with ID 7 serializes
            // as its type name followed by "_7".
            return Type + (m_useId ? "_" + ID : string.Empty);
        }

        public string GetShortName()
        {
            return Type.ToShortString(true) + (m_useId ? "_" + ID : string.Empty);
        }

        private string GetProcessorTypeName()
        {
            return Type.ToString();
        }

        public override string ToString()
        {
            // NoTarget with the generic ID stands for every type, and this check runs before the
            // ID flag is looked at.
            if (ID == GENERIC_PROCESSOR_ID && Type == CyDcProcessorType.NoTarget)
            {
                return ALL_TYPE;
            }

            if (m_useId)
            {
                return string.Format("{0}_{1}", GetProcessorTypeName(), ID);
            }

            return GetProcessorTypeName();
        }

        public string DisplayName
        {
            get
            {
                // Unlike ToString, this still appends the ID suffix after the all-types text when
                // the flag is set.
                var name = ID == GENERIC_PROCESSOR_ID && Type == CyDcProcessorType.NoTarget ? ALL_TYPE : CyDcUtils.GetProcessorName(Type);

                if (m_useId)
                {
                    name = string.Format("{0}_{1}", name, ID);
                }

                return name;
            }
        }

        public override bool Equals(object obj)
        {
            return this == (obj as CyDcProcessor);
        }

        public static bool operator ==(CyDcProcessor p1, CyDcProcessor p2)
        {
            // Two nulls are equal, and a single null never equals a processor.
            if (ReferenceEquals(p1, null))
                return ReferenceEquals(p2, null);

            if (ReferenceEquals(p2, null))
                return false;

            return (p1.Type == p2.Type && p1.ID == p2.ID && p1.m_useId == p2.m_useId);
        }

        public static bool operator !=(CyDcProcessor p1, CyDcProcessor p2)
        {
            return !(p1 == p2);
        }

        public override int GetHashCode()
        {
            // Sums the hashes of the same three fields that == compares, so equal processors hash
            // alike.
            return Type.GetHashCode() + ID.GetHashCode() + m_useId.GetHashCode();
        }

        #region IComparable<CyDcProcessor> Members

        public int CompareTo(CyDcProcessor other)
        {
            // A null, or through the object overload any non-processor, sorts before this
            // instance.
            if (other == null)
            {
                return 1;
            }
            // Ordering ignores the ID flag, so two processors that differ only in it compare as 0
            // while Equals returns false.
            var result = Type.CompareTo(other.Type);
            if (result == 0)
            {
                result = ID.CompareTo(other.ID);
            }
            return result;
        }

        #endregion

        #region IComparable Members

        public int CompareTo(object obj)
        {
            return CompareTo(obj as CyDcProcessor);
        }

        #endregion
    }
}
