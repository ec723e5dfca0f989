/*
 * Describes a debug target's hardware to the debugger: its general registers, address spaces and
 * default space, the code region, architecture name, program counter index, default byte order and
 * port-acquire data, with address conversion inherited from ICyAddressConverter.
 */
using NorleNo.Common.Base;
using NorleNo.Common.Db.DeviceDb.Catalog;
using NorleNo.Common.Transport;

namespace NorleNo.Common.Debugger.Extensions.Debugger {

    public interface ICyDeviceHardware : ICyAddressConverter {

        CyRegister[] GeneralRegisters { get; }
        CyAddressSpace[] AddressSpaces { get; }
        CyAddressSpace DefaultAddressSpace { get; }
        /// <summary>
        /// Pairs the address space that holds code with the address range the code occupies within
        /// that space.
        /// </summary>
        CyPair<CyAddressSpace, CyAddrRange> CodeSpace { get; }
        string Architecture { get; }
        uint ProgramCounterIndex { get; }
        CyDataEncoding DefaultEndian { get; }
        CyPortAcquireData PortAcquireData { get; }
        void LoadRdlLimits(uint siliconID, CyDcSiliconRev version, bool cord);
        void UnLoadRdlLimits();

    }
}
