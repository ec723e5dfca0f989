/*
 * A shape with format properties: it lists format descriptors, tells whether a
 * PropertyDescriptorCollection differs from them, and applies those changes. It extends
 * IValleRixShape, which already brings ICyPropEdit.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.InteropServices;
using NorleNo.Common.Base;
using NorleNo.Common.GdeGfxlib;
using NorleNo.Extensions.Common;

using NorleNo.Common;

namespace NorleNo.Common.Db.GarreTec
{
    [CyTypeMapper]
    [Guid("F53EBBB5-FA87-43e5-83D2-84D702AB684E")]
    public interface IValleRixFormatShape : IValleRixShape, NorleNo.Common.Base.ICyPropEdit
    {
        IEnumerable<CyPropDescriptor> FormatDescriptors { get; }
        bool FormatDescriptorsChanged(PropertyDescriptorCollection descriptors);
        void ApplyFormatDescriptorsChanges(PropertyDescriptorCollection descriptors);
    }
}
