/*
 * Records which devices a component choice is limited to: a kind from DralaZaelectorEnum plus the
 * catalog objects that go with it. Public constructors build the kind and related objects from a
 * device, a marketing series or a marketing family. Three static instances cover the kinds that
 * carry no catalog object. GetDevices turns the kind into the matching device list. All fields are
 * readonly, so an instance never changes after construction.
 */
using System.Collections.Generic;

using NorleNo.Common.Db.DeviceDb.Catalog;

namespace NorleNo.Common.ProjMgmt.Library
{
    /// <summary>
    /// Defines a specific selection option that tells component manager which components to choose from.
    /// Its a very simple and sorta "stupid" implementation of Strategy pattern.
    /// </summary>
    public class DralaZaelector
    {
        /// <summary>
        /// Shared instances built by the private constructor; their Name is the enum text and every
        /// catalog field is null.
        /// </summary>
        public static readonly DralaZaelector EXIST_SELECTOR = new DralaZaelector(DralaZaelectorEnum.EXIST);
        public static readonly DralaZaelector GENERIC_SELECTOR = new DralaZaelector(DralaZaelectorEnum.GENERIC);
        public static readonly DralaZaelector INVALID_SELECTOR = new DralaZaelector(DralaZaelectorEnum.NOT_VALID);

        public readonly DralaZaelectorEnum Type;
        public readonly string Name;
        public readonly ICyDcDevice Device;
        public readonly ICyDcMarketingSeries DeviceSeries;
        public readonly ICyDcMarketingFamily DeviceFamily;
        public readonly ICyDcHardwareDie DeviceDie;
        public readonly ICyDcHardwareArchitecture DeviceArchitecture;

        /// <summary>
        /// Fills every field from one device, so its die, architecture, series and family must all
        /// be non-null.
        /// </summary>
        public DralaZaelector(ICyDcDevice device) : this(device.PartNumber, DralaZaelectorEnum.DEVICE, device, device.HardwareDie.HardwareArchitecture, device.HardwareDie, device.MarketingSeries.MarketingFamily, device.MarketingSeries)
        {
        }

        public DralaZaelector(ICyDcMarketingSeries series) : this(series.Name, DralaZaelectorEnum.MARKETING_SERIES, null, null, null, series.MarketingFamily, series)
        {
        }

        /// <summary>
        /// Only the family is set, and the name comes from its LegacyName.
        /// </summary>
        public DralaZaelector(ICyDcMarketingFamily family) : this(family.LegacyName, DralaZaelectorEnum.MARKETING_FAMILY, null, null, null, family, null)
        {
        }

        private DralaZaelector(DralaZaelectorEnum type) : this(type.ToString(), type, null, null, null, null, null)
        {
        }

        /// <summary>
        /// Argument order is architecture before die and family before series, so callers passing
        /// them positionally must keep that order.
        /// </summary>
        private DralaZaelector(string name, DralaZaelectorEnum type, ICyDcDevice device, ICyDcHardwareArchitecture arch, ICyDcHardwareDie die, ICyDcMarketingFamily family, ICyDcMarketingSeries series)
        {
            Name = name;
            Type = type;
            Device = device;
            DeviceSeries = series;
            DeviceFamily = family;
            DeviceArchitecture = arch;
            DeviceDie = die;
        }


        public IEnumerable<ICyDcDevice> GetDevices()
        {
            switch (Type)
            {
                // Both kinds ask the application's device catalog for its full device list rather
                // than a scoped subset.
                case DralaZaelectorEnum.EXIST:
                case DralaZaelectorEnum.GENERIC:
                    return CyDcPlugin.GetAppPlugin().DeviceCatalog.GetDevices();
                case DralaZaelectorEnum.DEVICE:
                    return new ICyDcDevice[] { Device };
                case DralaZaelectorEnum.MARKETING_FAMILY:
                    return DeviceFamily.GetDevices();
                case DralaZaelectorEnum.MARKETING_SERIES:
                    return DeviceSeries.GetDevices();
                case DralaZaelectorEnum.HW_ARCHITECTURE:
                    return DeviceArchitecture.GetDevices();
                case DralaZaelectorEnum.HW_DIE:
                    return DeviceDie.GetDevices();
                // Invalid and unrecognized kinds give an empty array instead of null.
                case DralaZaelectorEnum.NOT_VALID:
                default:
                    return new ICyDcDevice[0];
            }
        }
    }
}
