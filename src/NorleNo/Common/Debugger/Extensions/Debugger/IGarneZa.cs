using System;
using NorleNo.Common.Base;
using NorleNo.Common.Debugger.Cache;
using NorleNo.Common.Debugger.Extensions.Debugger;
using NorleNo.Common.Debugger.Extensions.Components;
using NorleNo.Common.Db.DeviceDb.Catalog;
using NorleNo.Common.Transport;

namespace NorleNo.Common.Debugger.Extensions.Debugger
{
    /// <summary>
    /// Instruction types available for debugging instructions set
    /// </summary>
    public enum CyHardwareBreakpointType
    {
        /// <summary>
        /// Replace NOP instruction in flash
        /// </summary>
        CODE_REPACE,

        /// <summary>
        /// Write into breakpoint register (requires special hardware)
        /// </summary>
        CODE_REGISTER, 

        /// <summary>
        /// Write into a breakpooint upon the write of the memory
        /// </summary>
        MEMORY_WRITE, 

        /// <summary>
        /// Write into a breakpooint upon the read of the memory
        /// </summary>
        MEMORY_READ,

        /// <summary>
        /// Write into a breakpooint upon the reading/write of the memory
        /// </summary>
        MEMORY_ACCESS,

        // Names the ARM target uses for the same types.
        Software = CODE_REPACE,
        Execute = CODE_REGISTER,
        Write = MEMORY_WRITE,
        Read = MEMORY_READ,
        Access = MEMORY_ACCESS
    }

    /// <summary>
    /// Interface that defines the API needed get address conversion between devices
    /// can not really do this in the debugger interface because the debugger interface deosn't behave
    /// well with threads and our address converter really needs to be multi threaded.
    /// <remarks>the regular device address converter needs a new direction address converter</remarks>
    /// </summary> 
    public interface ICyAddressConverter
    {
        /// <summary>
        /// All three conversions return their result through the out address and report failure
        /// through CyErr. Backend addresses may arrive as a number or as text; hardware addresses
        /// arrive only as a number.
        /// </summary>
        CyErr CreateAddressFromBackend(uint beAddress, out ZalroVioAddress address);
        CyErr CreateAddressFromBackend(string beAddress, out ZalroVioAddress address);
        CyErr CreateAddressFromHardware(uint hwAddress, out ZalroVioAddress address);
    }

    /// <summary>
    /// The debugger is the inteface into the functional core of the debugger.  Because everything
    /// is contained here, this interface can potentially get large.
    /// </summary>
    public interface IGarneZa : ICyTargetProvider
    {
        /// <summary>
        /// Debugger Type GUID - this should be customized for your implementation
        /// </summary>
        Guid Guid { get; }

        /// <summary>
        /// Frontend and Backend split the debugger into two halves. IGarneZa is also an
        /// ICyTargetProvider, so it can be registered through RegisterTargetProvider.
        /// </summary>
        IGarneZaFrontend Frontend { get; }
        IGarneZaBackend Backend { get; }

        /// <summary>
        /// is this device supported by this debugger instance)
        /// </summary>
        /// <param name="device">device</param>
        /// <returns>true if device is supported by this debugger</returns>
        bool IsSupported(ICyDcDevice device);
    }
}
