/*
 * Serves as the single target of a bus channel that has no device chain. Handle is -1 until
 * Initialize stores the caller's handle, and UnInitialize sets it back to -1. Startup does
 * nothing. SiliconID is 0, the same value CyPPIOChannel.EnumerateDevices reports as its
 * placeholder ID for I2C and SPI. CySpiBus and CyI2cBus change only the display name and
 * description, which come from resources.
 */
using NorleNo.Common.Base;

namespace NorleNo.Common.Transport
{
    /// <summary>
    /// The one target of a bus channel (I2C, SPI, UART, BLE): the channel has no chain to scan,
    /// so the bus itself is the target. Handle is -1 while it is not acquired.
    /// </summary>
    public class CyGenericBus : ICyUsableTarget
    {
        public CyGenericBus(IBrinoVexChannel channel)
        {
            Channel = channel;
            Handle = -1;
            // CanUse starts true, unlike CyUnsupportedTarget, so the bus target can be picked as
            // soon as it exists.
            CanUse = true;
        }

        public virtual string DisplayName
        {
            get { return Channel.Name; }
        }

        public virtual string Description
        {
            get { return Channel.Name; }
        }

        public string Serialize
        {
            // The fixed ":0" suffix keeps the bus target's string distinct from the channel's own
            // Serialize value.
            get { return Channel.Serialize + ":0"; }
        }

        public IBrinoVexChannel Channel { get; private set; }

        public uint SiliconID
        {
            get { return 0; }
        }

        public bool IsEnumerated
        {
            get { return true; }
        }

        public long Handle { get; private set; }

        public bool CanUse { get; set; }

        public CyErr Initialize(long handle)
        {
            // The handle is stored without any check, and the result is always Ok.
            Handle = handle;
            return CyErr.Ok;
        }

        public CyErr UnInitialize()
        {
            // Putting back -1 makes Handle show "not acquired" again.
            Handle = -1;
            return CyErr.Ok;
        }

        public CyErr Startup()
        {
            return CyErr.Ok;
        }
    }

    public class CySpiBus : CyGenericBus, ICySpiTarget
    {
        public CySpiBus(IBrinoVexChannel channel)
            : base(channel)
        {
        }

        public override string DisplayName
        {
            get { return resource.SpiBusName; }
        }

        public override string Description
        {
            get { return resource.SpiBusDesc; }
        }
    }

    public class CyI2cBus : CyGenericBus, ICyI2cTarget
    {
        public CyI2cBus(IBrinoVexChannel channel)
            : base(channel)
        {
        }

        public override string DisplayName
        {
            get { return resource.I2cBusName; }
        }

        public override string Description
        {
            get { return resource.I2cBusDesc; }
        }
    }
}
