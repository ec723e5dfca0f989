/*
 * Immutable pairing of a toolchain GUID with a processor type. Contexts are compared by value, so
 * two contexts with the same pair are equal and hash alike.
 */
using NorleNo.Common.Db.DeviceDb.Catalog;
using System;

namespace NorleNo.Common.ProjMgmt.Model
{
    public class CyToolchainContext :
        object
    {
        // Members
        public readonly Guid ToolchainID;
        public readonly CyDcProcessorType Processor;

        // Constructor
        public CyToolchainContext(Guid toolchainId, CyDcProcessorType processor)
        {
            ToolchainID = toolchainId;
            Processor = processor;
        }

        // Equality methods
        public static bool operator==(CyToolchainContext a, CyToolchainContext b)
        {
            // Two nulls are equal, and a null never equals an instance.
            if (ReferenceEquals(a, null))
                return ReferenceEquals(b, null);
            if (ReferenceEquals(b, null))
                return false;

            return ((a.ToolchainID == b.ToolchainID) && (a.Processor == b.Processor));
        }
        public static bool operator!=(CyToolchainContext a, CyToolchainContext b)
        {
            return !(a == b);
        }
        public override bool Equals(object obj)
        {
            return (this == obj as CyToolchainContext);
        }
        public override int GetHashCode()
        {
            // Adding the two hashes gives equal pairs equal hashes, which matches the operator.
            // The order of the fields does not change the sum.
            return this.ToolchainID.GetHashCode() + this.Processor.GetHashCode();
        }
    }
}
