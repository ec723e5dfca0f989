/*
 * Represents a build target as a toolchain GUID, a configuration name and a processor, with value
 * equality, ordering and a string round trip. Equality, hashing and comparison all use those same
 * three fields, so instances can act as keys in hashed or sorted collections. Serialize joins the
 * fields with '@' in a fixed order, and DeSerialize splits them back in that order.
 */
using System;
using NorleNo.Common.Base;
using NorleNo.Common.Db.DeviceDb.Catalog;

namespace NorleNo.Common.ProjMgmt.Model
{
    [System.Diagnostics.DebuggerDisplay("Config={Configuration} Processor={Processor} Guid={ToolchainID}")]
    public class CyBuildContext : IComparable<CyBuildContext>
    {
        public const char SERIALIZATION_SEPERATOR = '@';

        public readonly Guid ToolchainID;
        public readonly CyDcProcessor Processor;
        public readonly string Configuration;

        public static readonly CyBuildContext GlobalContext = new CyBuildContext(Guid.Empty, CyDcProcessor.GetGenericProcessorForType(CyDcProcessorType.M8C), String.Empty);

        public CyBuildContext(Guid toolchainId, CyDcProcessor processor, string configuration)
        {
            ToolchainID = toolchainId;
            Processor = processor;
            Configuration = configuration;
        }

        public static bool operator ==(CyBuildContext a, CyBuildContext b)
        {
            if (ReferenceEquals(a, null))
            {
                return ReferenceEquals(b, null);
            }

            if (ReferenceEquals(b, null))
            {
                return false;
            }

            return a.ToolchainID == b.ToolchainID &&
                a.Configuration == b.Configuration &&
                a.Processor == b.Processor;
        }

        public static bool operator !=(CyBuildContext a, CyBuildContext b)
        {
            return !(a == b);
        }

        public override bool Equals(object obj)
        {
            // The 'as' cast yields null for a non-CyBuildContext argument, so the operator returns
            // false for it because this is never null here.
            return (this == obj as CyBuildContext);
        }

        public override int GetHashCode()
        {
            // XOR of the same three fields that == compares, so contexts that compare equal hash
            // equally.
            return ToolchainID.GetHashCode() ^
                Processor.GetHashCode() ^
                Configuration.GetHashCode();
        }

        #region IComparable<CyBuildContext> Members

        /// <summary>
        /// Orders by toolchain GUID, then configuration (string CompareTo, which is
        /// culture-sensitive), then processor; a later key is consulted only on a tie.
        /// </summary>
        public int CompareTo(CyBuildContext other)
        {
            int result = ToolchainID.CompareTo(other.ToolchainID);
            if (result == 0)
            {
                result = Configuration.CompareTo(other.Configuration);
            }

            if (result == 0)
            {
                result = Processor.CompareTo(other.Processor);
            }

            return result;
        }

        #endregion

        public string Serialize()
        {
            // For configuration "Debug" and a processor whose serialization name is N, this
            // produces "<guid>@Debug@N".
            return ToolchainID.ToString() + SERIALIZATION_SEPERATOR + Configuration + SERIALIZATION_SEPERATOR + Processor.GetSerializationName();
        }

        public static CyRsltOrErr<CyBuildContext> DeSerialize(string value)
        {
            try
            {
                // DeSerialize expects the same part order Serialize writes: GUID, configuration,
                // processor name.
                string[] values = value.Split(new[] {SERIALIZATION_SEPERATOR});

                Guid toolchainId = new Guid(values[0]);
                string config = values[1];
                CyDcProcessor processor = CyDcProcessor.CreateFromName(values[2]).Value;

                return new CyRsltOrErr<CyBuildContext>(new CyBuildContext(toolchainId, processor, config));
            }
            catch (Exception e)
            {
                // Any exception from GUID parsing, indexing or processor lookup is returned as the
                // result's error instead of being thrown.
                return new CyRsltOrErr<CyBuildContext>(e);
            }
        }
    }
}
