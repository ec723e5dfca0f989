/*
 * Describes a state variable by name, type name, an instance flag and an array size, and stores it
 * in a versioned binary form. ToBytes writes a version number followed by the fields, and
 * FromBytes reads them back in the same order, filling any fields the stored version lacks with
 * defaults. Equality through Equals and GetHashCode looks at the name alone, while AreEquivalent
 * compares every field.
 */
using System;
using System.Runtime.InteropServices;
using System.Diagnostics;
using NorleNo.Extensions.Common;

namespace NorleNo.Extensions.Gde
{
    /// <summary>
    /// State Variable
    /// </summary>
    [Guid("42CEDAD5-88A1-4665-BB78-6E57EA43AF1F")]
    [DebuggerDisplay("{ToString()}")]
    public sealed class CyStateVar : ICyStorable
    {
        /// <summary>
        /// Written ahead of the fields; FromBytes uses the stored copy to decide which fields
        /// follow, so appended fields need a matching version check there.
        /// </summary>
        private const int m_version = 2;
        private string m_varName = null;
        private string m_typeName = null;
        private bool m_isInst;
        private int m_arraySize = 0;

        /// <summary>
        /// Constructor
        /// </summary>
        public CyStateVar() { }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="varName">Variable Name</param>
        /// <param name="typeName">Type Name</param>
        public CyStateVar(string varName, string typeName)
        {
            m_varName = varName;
            m_typeName = typeName;
        }

        /// <summary>
        /// Checks for equality
        /// </summary>
        /// <param name="other">Other CyStateVar</param>
        /// <returns>bool if equal or not</returns>
        public bool AreEquivalent(CyStateVar other)
        {
            // Full comparison, unlike Equals: two variables named x with types int32_t and uint8_t
            // are equal but not equivalent.
            if (this.m_varName == other.m_varName &&
                this.m_typeName == other.m_typeName &&
                this.m_isInst == other.m_isInst &&
                this.m_arraySize == other.m_arraySize)
                return true;
            return false;
        }

        /// <summary>
        /// VarName Property
        /// </summary>
        public string Name { get { return m_varName; } set { m_varName = value; } }
        /// <summary>
        /// TypeName Property
        /// </summary>
        public string TypeName { get { return m_typeName; } set { m_typeName = value; } }
        /// <summary>
        /// IsInst Property
        /// </summary>
        public bool IsInst { get { return m_isInst; } set { m_isInst = value; } }
        /// <summary>
        /// ArraySize Property
        /// </summary>
        public int ArraySize { get { return m_arraySize; } set { m_arraySize = value; } }

        /// <summary>
        /// Writes to bytes
        /// </summary>
        /// <param name="bWriter"></param>
        public CyCustErr ToBytes(CyBinaryWriter bWriter)
        {
            // The field order here must match the reads in FromBytes, and no type header is
            // written, unlike CyVarType.
            CyCustErr err = bWriter.Write(m_version);
            if (err.IsNotOk) return err;

            err = bWriter.Write(m_varName);
            if (err.IsNotOk) return err;

            err = bWriter.Write(m_typeName);
            if (err.IsNotOk) return err;

            err = bWriter.Write(m_isInst);
            if (err.IsNotOk) return err;

            err = bWriter.Write(m_arraySize);
            if (err.IsNotOk) return err;

            return CyCustErr.Ok;
        }

        /// <summary>
        /// Reads from bytes
        /// </summary>
        /// <param name="bReader"></param>
        public CyCustErr FromBytes(CyBinaryReader bReader)
        {
            int storedVersion;
            CyCustErr err = bReader.ReadInt32(out storedVersion);
            if (err.IsNotOk) return err;


            // Version 1 streams hold only the name.
            if (storedVersion >= 1)
            {
                err = bReader.ReadString(out m_varName);
                if (err.IsNotOk) return err;
            }

            // Version 2 streams add the type name, the instance flag and the array size.
            if (storedVersion >= 2)
            {
                err = bReader.ReadString(out m_typeName);
                if (err.IsNotOk) return err;

                err = bReader.ReadBoolean(out m_isInst);
                if (err.IsNotOk) return err;

                err = bReader.ReadInt32(out m_arraySize);
                if (err.IsNotOk) return err;
            }
            else
            {
                // Older streams get the defaults int32_t, instance true and size 0; for a version
                // below 1 the name is not read either and keeps its current value.
                this.m_typeName = CyVarType.Int32Name;
                this.m_isInst = true;
                this.m_arraySize = 0;
            }

            return CyCustErr.Ok;
        }

        /// <summary>
        /// TypeName is left out of the text.
        /// </summary>
        public override string ToString()
        {
            return String.Format("Name={0} IsInst={1} ArraySize={2}", this.Name, this.IsInst, this.ArraySize);
        }

        public override bool Equals(object obj)
        {
            if (obj is CyStateVar)
            {
                CyStateVar rhs = obj as CyStateVar;
                // Compares the name only, matching GetHashCode, so a hash set keeps one entry per
                // name even when the types differ.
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
