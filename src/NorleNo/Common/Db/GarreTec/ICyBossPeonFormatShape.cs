/*
 * Lets a shape expose its own local format property descriptors, check whether a
 * PropertyDescriptorCollection differs from them, and apply those changes.
 */
using System.ComponentModel;
using System.Runtime.InteropServices;
using NorleNo.Common.Base;

namespace NorleNo.Common.Db.GarreTec
{
    [CyTypeMapper]
    [Guid("F7D9599C-2EB7-415f-BF76-C5AB051DA96B")]
    public interface ICyBossPeonFormatShape
    {
        System.Collections.Generic.IEnumerable<CyPropDescriptor> LocalFormatDescriptors { get; }

        bool HaveLocalFormatDescriptorsChanged(PropertyDescriptorCollection descriptors);
        void ApplyLocalFormatDescriptorsChanges(PropertyDescriptorCollection descriptors);
    }
}
