/*
 * Declares the contracts that ARM debug hardware exposes: a debug control register, a
 * transfer-size register and a silicon revision register. It also declares small register
 * interfaces, most of which pair an address with a raw byte value and decode bytes through a parse
 * method that returns a bool.
 */
using NorleNo.Common.Base;
using NorleNo.Common.Debugger.Extensions.Debugger;

namespace NorleNo.Common.Debugger.ARM
{
    public interface ICyArmHardware : ICyDeviceHardware, ICyAddressConverter
    {
        IZalroVioControlRegister DebugControlRegister { get; }
        IZalroVioXferSizeRegister DebugTransferSizeRegister { get; }
        CyRegister SiliconRevisionRegister { get; }
    }

    /// <summary>
    /// Members take C# default values 0 through 3, so ONE_PERIOD is 0 and FOUR_PERIOD is 3.
    /// </summary>
    public enum CyTurnAroundTime
    {
        ONE_PERIOD,
        TWO_PERIOD,
        THREE_PERIOD,
        FOUR_PERIOD
    }

    /// <summary>Defines a debug component interface register.</summary>
    public interface IZalroVioInterfaceRegister
    {
        /// <summary>
        /// In ARM debug interface terms, true selects an access port register and false selects a
        /// debug port register.
        /// </summary>
        bool APnDP { get; }

        byte Address { get; }

        byte[] Value { get; }

        void Reset();

        bool ParseValue(byte[] value);
    }

    /// <summary>
    /// A debug transfer size register.
    /// </summary>
    public interface IZalroVioXferSizeRegister : IZalroVioInterfaceRegister
    {
        /// <summary>
        /// Settable, unlike every member inherited from the base register interface.
        /// </summary>
        CyDataTransferSize TransferSize { get; set; }
    }

    public interface IZalroVioResetRegister
    {
        /// <summary>
        /// Unlike IZalroVioInterfaceRegister, these use full 32-bit memory-mapped addresses.
        /// </summary>
        uint Address { get; }

        byte[] ResetValue { get; }

        byte[] ResumeValue { get; }
    }

    public interface IZalroVioControlRegister
    {
        uint Address { get; }

        byte[] Value { get; }

        bool Step { get; set; }

        bool Halt { get; set; }

        bool Enable { get; set; }

        bool ParseValue(byte[] data);
    }

    public interface ICyPowerModeControlRegister
    {
        uint Address { get; }

        byte[] Value { get; }

        bool Clock { get; }

        uint Size { get; }

        bool IsSleeping { get; }

        bool IsTransitioning { get; }

        /// <summary>
        /// Wake, Halt and Reset are the only settable members here; Clock, Size, IsSleeping and
        /// IsTransitioning are read-only.
        /// </summary>
        bool Wake { get; set; }

        bool Halt { get; set; }

        bool Reset { get; set; }

        bool Parse(byte[] data);
    }
}
