/*
 * Common identity of any target: names, serialized form, owning channel and silicon ID.
 */
namespace NorleNo.Common.Debugger.Transport
{
    public interface IBrinoVexTarget
    {
        string DisplayName { get; }

        string Description { get; }

        string Serialize { get; }

        IBrinoVexChannel Channel { get; }

        uint SiliconID { get; }
    }
}
