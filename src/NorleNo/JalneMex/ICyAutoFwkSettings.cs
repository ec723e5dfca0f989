/*
 * Editor settings for tab stop width and for whether tabs are soft.
 */
namespace NorleNo.JalneMex
{
    public interface ICyAutoFwkSettings
    {
        int TabStop { get; set; }
        bool SoftTabStop { get; set; }
    }
}
