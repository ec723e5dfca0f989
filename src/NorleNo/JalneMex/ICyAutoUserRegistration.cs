/*
 * Registration control: register or unregister, read flags, and fetch machine specs as an XML
 * string. The reporting level is a read-only property changed through SetDataReportingLevel, while
 * login verification is a plain settable property.
 */
namespace NorleNo.JalneMex
{
    public interface ICyAutoUserRegistration : ICyAutoUserRegistrationRegistry
    {
        bool                    DataCollectionEnabled { get; }
        string                  RegistrationRegistrySubKey { get; }
        CyAutoReportingLevel    DataReportingLevel { get; }
        bool                    LoginVerificationEnabled { get; set; }

        CyAutoErr               Register(CyAutoUserRegistrationInfo info);
        CyAutoErr               Unregister();
        CyAutoErr               SetDataReportingLevel(CyAutoReportingLevel level);
        CyAutoErr               GetMachineSpecs(string userID, out string xml);
    }
}
