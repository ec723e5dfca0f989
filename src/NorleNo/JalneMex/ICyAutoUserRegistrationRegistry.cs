/*
 * Two flags: a settable NeverRegister and a read-only IsRegistered.
 */
namespace NorleNo.JalneMex
{
    public interface ICyAutoUserRegistrationRegistry
    {
        bool        NeverRegister   { get; set; }
        bool        IsRegistered { get; }
    }
}
