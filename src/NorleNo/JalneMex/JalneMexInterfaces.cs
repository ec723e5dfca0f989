using System.Diagnostics.CodeAnalysis;
using System.Windows.Forms;
using System;

namespace NorleNo.JalneMex
{
    #region Delegate Types
    /// <summary>
    /// FMK Automation status bar handler.
    /// The AM implements events that use this type.
    /// </summary>
    public delegate void CyAutoStsBarHandler<T>(T obj, CyAutoStsBarInfo info);
    #endregion


    #region Interface Types - addressing
    /// <summary>
    /// FMK Automation address base interface. Used to setup addresses for adding breakpoints.
    /// </summary>
    public interface ICyAutoDbgAddr
    {
        /// <summary>
        /// Represents the address space to which the address belongs.
        /// </summary>
        ICyAutoDbgAddrSpace AddressSpace { get; }

        /// <summary>
        /// Represents the offset of the address.
        /// </summary>
        uint Offset { get; }
    }
    #endregion

    #region Enumeration Types
    /// <summary>
    /// Indicates if a project is single app or a bootloader-related application type.
    /// </summary>
    public enum CyAutoPmAppType
    {
        /// <summary>
        /// Explicit values keep each type's number fixed, so values stored or passed as integers
        /// keep their meaning if members are reordered.
        /// </summary>
        Normal = 0,
        Bootloader = 1,
        MultiAppBootloader = 2,
        Bootloadable = 3,
        // Names other parts use for the same values.
        Standard = Normal,
        Loadable = Bootloadable
    }
    #endregion
}
