/*
 * A read-only text view whose active display can be switched and cleared.
 */
namespace NorleNo.JalneMex
{
    public interface ICyAutoFwkOutputWindow : ICyAutoFwkReadOnlyTextDoc
    {
        CyAutoFwkOutputDisplay ActiveDisplay { get; set; }
        CyAutoErr ClearActiveDisplay();
    }
}
