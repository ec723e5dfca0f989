/*
 * Clock-tree access for a third family, using info objects plus management of design-wide clocks.
 * AddDesignWideClock creates a clock and returns it through an out parameter. That object is then
 * the handle for RemoveDesignWideClock, ConfigureDesignWideClock, ConfigureDomain and
 * GetLegalDomains.
 */
using System;

namespace NorleNo.JalneMex
{
    public interface ICyAutoDwrCategoryClockP35 : ICyAutoDwrCategoryClock, ICyAutoDwrCategory
    {
        ICyAutoDwrClockP35Xtal Xtal { get; }
        CyAutoErr ConfigureXtal(CyAutoDwrClockP35XtalInfo info);
        
        ICyAutoDwrClockP35Imo Imo { get; }
        CyAutoErr ConfigureImo(CyAutoDwrClockP35ImoInfo info);
        
        /// <summary>
        /// DigSig is a single property here, with no index.
        /// </summary>
        ICyAutoDwrClockP35DigSig DigSig { get; }
        CyAutoErr ConfigureDigSig(CyAutoDwrClockP35DigSigInfo info);

        ICyAutoDwrClockP35Xtal32kHz Xtal32kHz { get; }
        CyAutoErr ConfigureXtal32kHz(CyAutoDwrClockP35Xtal32kHzInfo info);
        
        ICyAutoDwrClockP35Pll Pll { get; }
        CyAutoErr ConfigurePll(CyAutoDwrClockP35PllInfo info);

        ICyAutoDwrClockP35Master Master { get; }
        CyAutoErr ConfigureMasterClock(CyAutoDwrClockP35MasterInfo info);

        ICyAutoDwrClockP35Ilo Ilo { get; }
        CyAutoErr ConfigureIlo(CyAutoDwrClockP35IloInfo info);

        ICyAutoDwrClockP35Usb Usb { get; }
        CyAutoErr ConfigureUsb(CyAutoDwrClockP35UsbInfo info);

        ICyAutoDwrClockP35Bus Bus { get; }
        CyAutoErr ConfigureBusClock(CyAutoDwrClockP35BusInfo info);

        CyAutoErr AddDesignWideClock(String name, CyAutoDwrClockP35DesignWideInfo info, out ICyAutoDwrClock clock);
        CyAutoErr RemoveDesignWideClock(ICyAutoDwrClock clock);
        CyAutoErr ConfigureDesignWideClock(ICyAutoDwrClock clock, String name, CyAutoDwrClockP35DesignWideInfo info);
        CyAutoErr ConfigureDomain(ICyAutoDwrClock clock, CyAutoDwrClockDomains domain);
        /// <summary>
        /// CyAutoDwrClockDomains is a flags enum, so the result may combine bits; for example, 3
        /// means DIGITAL and ANALOG.
        /// </summary>
        CyAutoErr GetLegalDomains(ICyAutoDwrClock clock, out CyAutoDwrClockDomains legalDomains);
    }
}
