/*
 * Defines a named enumerated type whose name and values must all be C identifiers, and stores it
 * in a versioned binary form. SetName and AddValue validate through IsLegalCIdentifier before
 * changing state and return an error instead of storing a bad name. ToBytes writes a type header,
 * the version, the name and the value list, and FromBytes checks the header and reads the same
 * sequence. Equals and GetHashCode use the name alone, while AreEquivalent also compares the value
 * sets.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using NorleNo.Extensions.Common;
using NorleNo.Extensions.Gde;
using System.Diagnostics;
using System.Text.RegularExpressions;

namespace NorleNo.Extensions.Gde
{
    /// <summary>
    /// Type Definition
    /// </summary>
    [DebuggerDisplay("{ToString()}")]
    [Guid("DE4262CE-065D-4a6b-A5CC-55BD522BCBAB")]
    public sealed class CyVarType : ICyStorable
    {
        /// <summary>
        /// int8_t
        /// </summary>
        public const string Int8Name = "int8_t";
        /// <summary>
        /// int16_t
        /// </summary>
        public const string Int16Name = "int16_t";
        /// <summary>
        /// int32_t
        /// </summary>
        public const string Int32Name = "int32_t";
        /// <summary>
        /// uint8_t
        /// </summary>
        public const string UInt8Name = "uint8_t";
        /// <summary>
        /// uint16_t
        /// </summary>
        public const string UInt16Name = "uint16_t";
        /// <summary>
        /// uint32_t
        /// </summary>
        public const string UInt32Name = "uint32_t";

        /// <summary>
        /// Written after the type header; FromBytes reads the name and values only when the stored
        /// version is at least 1.
        /// </summary>
        private const int m_version = 1;
        private string m_name;
        private CyStorableStringList m_values;
        /// <summary>
        /// A letter or underscore followed by letters, digits or underscores: "_x1" passes, while
        /// "1x" and "a-b" fail.
        /// </summary>
        private static readonly Regex m_cIdentifer = new Regex(@"^[a-zA-Z_][a-zA-Z0-9_]*$");

        /// <summary>
        /// Constructor
        /// </summary>
        public CyVarType()
        {
            // The type has no name until SetName succeeds and starts with an empty value list.
            m_name = null;
            m_values = new CyStorableStringList();
        }

        /// <summary>
        /// Checks for equality
        /// </summary>
        /// <param name="other">Other CyVarType</param>
        /// <returns>bool if equal or not</returns>
        public bool AreEquivalent(CyVarType other)
        {
            // Order is ignored, so [a, b] and [b, a] are equivalent. Equal counts plus one-way
            // containment decide, so with repeats [a, a, b] against [a, b, b] also passes.
            if ( this.m_name != other.m_name )
                return false;
            if ( this.m_values.Count != other.m_values.Count )
                return false;
            foreach ( string value in this.m_values )
                if ( ! other.m_values.Contains(value) )
                    return false;
            return true;
        }

        /// <summary>
        /// Name Property
        /// </summary>
        public string Name { get { return m_name; } }
        /// <summary>
        /// Set Name Method
        /// </summary>
        /// <param name="name">Name</param>
        /// <returns>Error</returns>
        public CyCustErr SetName(string name)
        {
            // A rejected name leaves the current name unchanged.
            if (! IsLegalCIdentifier(name))
                return new CyCustErr("'{0}' is not a legal identifier name.", name);
            m_name = name;
            return CyCustErr.Ok;
        }
        /// <summary>
        /// Value Count
        /// </summary>
        public int ValueCount { get { return m_values.Count; } }
        /// <summary>
        /// Values Array Property
        /// </summary>
        public IEnumerable<string> Values { get { return m_values; } }
        /// <summary>
        /// Is Valid Value Method
        /// </summary>
        /// <param name="valueName">Value Name</param>
        /// <returns>bool</returns>
        public bool IsValidValue(string valueName)
        {
            return m_values.Contains(valueName);
        }
        /// <summary>
        /// Add Value Method
        /// </summary>
        /// <param name="valueName">Value</param>
        /// <returns>Error</returns>
        public CyCustErr AddValue(string valueName)
        {
            // Only the identifier rule is checked here; this method does not itself look for a
            // value that is already present.
            if (!IsLegalCIdentifier(valueName))
                return new CyCustErr("'{0}' is not a legal identifier name.", valueName);
            m_values.Add(valueName);
            return CyCustErr.Ok;
        }
        /// <summary>
        /// Check if C Identifier
        /// </summary>
        /// <param name="value">Value</param>
        /// <returns>true if identifier</returns>
        public static bool IsLegalCIdentifier(string value)
        {
            return m_cIdentifer.IsMatch(value);
        }

        /// <summary>
        /// Writes to bytes
        /// </summary>
        /// <param name="bWriter">binary writer</param>
        public CyCustErr ToBytes(CyBinaryWriter bWriter)
        {
            // The header lets FromBytes reject a stream written for another type before it reads
            // any fields.
            CyCustErr err = bWriter.WriteTypeHeader(GetType());
            if (err.IsNotOk) return err;

            err = bWriter.Write(m_version);
            if (err.IsNotOk) return err;

            err = bWriter.Write(m_name);
            if (err.IsNotOk) return err;

            // The value list serializes itself after the name, so the list's own format is nested
            // inside this one.
            err = m_values.ToBytes(bWriter);
            if (err.IsNotOk) return err;

            return CyCustErr.Ok;
        }

        /// <summary>
        /// Reads from bytes
        /// </summary>
        /// <param name="bReader">binary reader</param>
        public CyCustErr FromBytes(CyBinaryReader bReader)
        {
            CyCustErr err = bReader.CheckTypeHeader(GetType());
            if (err.IsNotOk) return err;

            int storedVersion;
            err = bReader.ReadInt32(out storedVersion);
            if (err.IsNotOk) return err;

            // A stored version of 0 leaves the name and values as they were.
            if (storedVersion >= 1)
            {
                err = bReader.ReadString(out m_name);
                if (err.IsNotOk) return err;
                // A fresh list replaces the old one, so values already held are not merged with
                // the stored ones.
                m_values = new CyStorableStringList();
                err = m_values.FromBytes(bReader);
                if (err.IsNotOk) return err;
            }

            return CyCustErr.Ok;
        }

        public sealed override string ToString()
        {
            // The values are left out of the text.
            return "Name=" + m_name;
        }

        public override bool Equals(object obj)
        {
            if (obj is CyVarType)
            {
                CyVarType rhs = obj as CyVarType;
                // Compares the name only, consistent with GetHashCode; AreEquivalent compares the
                // values as well.
                return this.Name == rhs.Name;
            }
            else
                return false;
        }

        public override int GetHashCode()
        {
            return Name.GetHashCode();
        }
    }
}
