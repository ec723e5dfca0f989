/*
 * An immutable description of what a block targets: a selector kind plus name, device, family and
 * architecture strings. The public constructors build device, family and architecture selectors
 * from catalog objects. Three static instances cover the kinds without target data, and every path
 * ends in the first private constructor. Fields a kind does not use hold string.Empty.
 */
using NorleNo.Common.Db.DeviceDb.Catalog;

namespace NorleNo.Common.ProjMgmt.Library
{
    public class CyBlockSelector
    {
        /// <summary>
        /// Shared instances: no public constructor makes these three kinds.
        /// </summary>
        public static readonly CyBlockSelector EXIST_SELECTOR = new CyBlockSelector(CyBlockSelectorEnum.EXIST);
        public static readonly CyBlockSelector GENERIC_SELECTOR = new CyBlockSelector(CyBlockSelectorEnum.GENERIC);
        public static readonly CyBlockSelector INVALID_SELECTOR = new CyBlockSelector(CyBlockSelectorEnum.NOT_VALID);

        CyBlockSelector(string name, CyBlockSelectorEnum type, string device, string deviceFamily, string architecture)
        {
            Name = name;
            Type = type;
            Device = device;
            DeviceFamily = deviceFamily;
            Architecture = architecture;
        }

        /// <summary>
        /// The part number serves as both Name and Device.
        /// </summary>
        public CyBlockSelector(ICyDcDevice device)
            :
            this(device.PartNumber, CyBlockSelectorEnum.DEVICE, device.PartNumber, device.DeviceFamily, device.HardwareArchitecture.Name)
        {

        }

        /// <summary>
        /// The family becomes the Name, and Device is left empty.
        /// </summary>
        public CyBlockSelector(string deviceFamily, ICyDcHardwareArchitecture architecture)
            :
            this(deviceFamily, CyBlockSelectorEnum.DEVICE_FAMILY, string.Empty, deviceFamily, architecture.Name)
        {

        }

        /// <summary>
        /// The architecture name fills both Name and Architecture.
        /// </summary>
        public CyBlockSelector(ICyDcHardwareArchitecture architecture)
            :
            this(architecture.Name, CyBlockSelectorEnum.ARCHITECTURE, string.Empty, string.Empty, architecture.Name)
        {

        }

        /// <summary>
        /// Name is the member's text, so EXIST_SELECTOR gets the Name "EXIST".
        /// </summary>
        CyBlockSelector(CyBlockSelectorEnum type)
            :
            this(type.ToString(), type, string.Empty, string.Empty, string.Empty)
        {

        }

        public readonly CyBlockSelectorEnum Type;
        public readonly string Name;
        public readonly string Device;
        public readonly string DeviceFamily;
        public readonly string Architecture;
    }
}
