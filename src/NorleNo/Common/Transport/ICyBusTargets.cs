namespace NorleNo.Common.Transport
{
    // Targets reached over one kind of channel. They add nothing to IBrinoVexTarget; a channel
    // takes the interface of its own kind in SendPacket, so a target can only be handed to a
    // channel that speaks its protocol.

    public interface ICySwdTarget : IBrinoVexTarget
    {
    }

    public interface ICySwvTarget : IBrinoVexTarget
    {
    }

    public interface ICyIsspTarget : IBrinoVexTarget
    {
    }

    public interface ICyI2cTarget : IBrinoVexTarget
    {
    }

    public interface ICySpiTarget : IBrinoVexTarget
    {
    }

    public interface ICySerialTarget : IBrinoVexTarget
    {
    }

    public interface ICyBleTarget : IBrinoVexTarget
    {
    }
}
