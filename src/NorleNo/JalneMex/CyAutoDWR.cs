/*
 * Defines the resource types of a device and the interfaces for working with them. A manager
 * interface hands out a model for a given resource type, and the caller picks the model type
 * through a type argument. The pins model locks a pin to a port and index. The analog model works
 * with switches, mux channels, locks, fixed-function block locations, net routing and debug
 * breakpoints. Two further interfaces extend the analog model in turn, adding lists of valid block
 * locations.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace NorleNo.JalneMex
{
    #region Enumeration Types

    /// <summary>
    /// Enumeration of device resource types.
    /// </summary>
    public enum CyAutoDWRType
    {
        /// <summary>
        /// Analog is the only distinct value, so AMux is the same value and compares equal to it.
        /// </summary>
        Analog,                         // 0
        // Names other parts use for the same values.
        AMux = Analog
    }

    #endregion

    #region Interface Types - managers

    /// <summary>
    /// Root of the device resource model interface hierarchy
    /// </summary>
    public interface ICyAutoDWRMgr
    {
        /// <summary>
        /// Gets an interface to work with the resource state model for a given device 
        /// resource type.
        /// </summary>
        /// <typeparam name="T">The model type</typeparam>
        /// <param name="type">The device resource type.</param>
        /// <param name="model">Receives the returned interface on success.</param>
        /// <returns>CYRET_SUCCESS on success or CYRET_NOT_IMPLEMENTED.</returns>
        CyAutoErr GetResourceModel<T>(CyAutoDWRType type, out T model) where T : class, ICyAutoDWRModel;
    }
    #endregion

    #region Interface Types - models

    /// <summary>
    /// Model for placing pins, used once it has been obtained through GetResourceModel.
    /// </summary>
    public interface ICyAutoDWRModelPins : ICyAutoDWRModel
    {
        CyAutoErr LockPinTo(string rtlName, int port, int index);
    }

    /// <summary>
    /// Switches are named by opaque key objects from GetSwitchKey. The same keys are then passed to
    /// WriteSwitchState, ReadSwitchState and AddBreakpoint.
    /// </summary>
    public interface ICyAutoDWRModelAnalog : ICyAutoDWRModel
    {
        /// <summary>
        /// One overload picks a switch by register name and bit mask. The other adds a mux code
        /// under a mux mask.
        /// </summary>
        CyAutoErr GetSwitchKey(string regName, byte mask, out object switchKey);
        CyAutoErr GetSwitchKey(string regName, byte muxMask, byte muxCode, out object switchKey);
        CyAutoErr SetActiveChannels(string muxRtlName, IEnumerable<int> activeChannels);
        CyAutoErr GetActiveChannels(string muxRtlName, out List<int> activeChannels);
        /// <summary>
        /// Each lock call has an unlock partner that takes the same arguments: components and nets
        /// by name, mux arms by mux name and arm index.
        /// </summary>
        CyAutoErr LockComponent(string rtlName);
        CyAutoErr LockNet(string netName);
        CyAutoErr LockMuxArm(string muxRtlName, int armIndex);
        CyAutoErr UnlockComponent(string rtlName);
        CyAutoErr UnlockNet(string netName);
        CyAutoErr UnlockMuxArm(string muxRtlName, int armIndex);
        /// <summary>
        /// Component queries give a plain bool, while net and mux-arm queries give a
        /// CyAutoLockedState. The Externally variants ask the same questions on their own calls.
        /// </summary>
        CyAutoErr IsComponentLocked(string rtlName,          out bool isLocked);
        CyAutoErr IsNetLocked(      string netName,          out CyAutoLockedState lockedState);
        CyAutoErr IsMuxArmLocked(   string muxRtlName, int armIndex, out CyAutoLockedState lockedState);
        CyAutoErr IsComponentLockedExternally(string rtlName, out bool isLocked);
        CyAutoErr IsNetLockedExternally(string netName, out CyAutoLockedState lockedState);
        CyAutoErr IsMuxArmLockedExternally(string muxRtlName, int armIndex, out CyAutoLockedState lockedState);
        CyAutoErr GetMuxNetName(string muxRtlName, out string muxNetName);
        CyAutoErr GetMuxArmCount(string muxRtlName, out int count);
        /// <summary>
        /// FFB locations travel as untyped objects, so a value from GetLocationOfFfbComponent can
        /// be passed back to LockFfbComponentTo or GetFfbComoponentAt.
        /// </summary>
        CyAutoErr LockFfbComponentTo(string rtlName, object ffbLocation);
        CyAutoErr GetLocationOfFfbComponent(string rtlName, out object ffbLocation);
        CyAutoErr GetFfbComoponentAt(object ffbLocation, out string rtlName);
        CyAutoErr GetLocationOfPin(string rtlName, out int port, out int index);
        CyAutoErr GetConnectedTerminals(string netName, out List<object> accessPoints);
        /// <summary>
        /// Lets a caller find out whether WriteSwitchState is supported before calling it.
        /// </summary>
        CyAutoErr IsWritingSwitchStateSupported(out bool result);
        CyAutoErr WriteSwitchState(object switchKey, bool closed);
        CyAutoErr ReadSwitchState(object switchKey, out CySwitchState state);
        CyAutoErr AddBreakpoint(object switchKey, CyAutoDbgSwitchBreakOnState breakOn);
        CyAutoErr RipupNet(string netName);
        CyAutoErr EditComplete();
        CyAutoErr ReRouteNet(string netName);
        CyAutoErr ReRouteMuxArm(string instanceName, int arm);
        /// <summary>
        /// Unlike WriteSwitchState, this takes a name rather than a switch key and reports the
        /// switch state after the toggle.
        /// </summary>
        CyAutoErr ToggleSwitch(string advName, out bool isNowOn);
    }

    /// <summary>
    /// Adds typed location and access-point providers, plus one list of valid locations for each
    /// block kind, all returned as untyped objects.
    /// </summary>
    public interface ICyAutoDWRModelPrivoNo3Analog : ICyAutoDWRModelAnalog
    {
        ICyAutoPrivoNo3FfbLocations PrivoNo3FfbLocations { get; }
        ICyAutoPrivoNo3AccessPoints PrivoNo3AccessPoints { get; }
        CyAutoErr GetValidLpfLocations(out List<object> locations);
        CyAutoErr GetValidCompLocations(out List<object> locations);
        CyAutoErr GetValidCapsLocations(out List<object> locations);
        CyAutoErr GetValidScLocations(out List<object> locations);
        CyAutoErr GetValidDacLocations(out List<object> locations);
        CyAutoErr GetValidDsmLocations(out List<object> locations);
        CyAutoErr GetValidOpampLocations(out List<object> locations);
    }

    /// <summary>
    /// Extends the PrivoNo3 model, so every PrivoNo3 query also applies here, with SAR locations added.
    /// </summary>
    public interface ICyAutoDWRModelPrivoNo5Analog : ICyAutoDWRModelPrivoNo3Analog
    {
        ICyAutoPrivoNo5FfbLocations PrivoNo5FfbLocations { get; }
        ICyAutoPrivoNo5AccessPoints PrivoNo5AccessPoints { get; }
        CyAutoErr GetValidSarLocations(out List<object> locations);
    }

    #endregion
}
