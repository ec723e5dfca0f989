using System;
using System.Collections.Generic;

namespace NorleNo.JalneMex
{
    /// <summary>
    /// Deep resource save and restore for analog switches
    /// </summary>
    public interface ICyAutoDwrCategoryAnalog : ICyAutoDwrCategory
    {
        /// <summary>
        /// Get the switch key for the given register name and mask
        /// </summary>
        /// <param name="regName">The name of the analog routing register</param>
        /// <param name="mask">The mask for the switch's location in the register.</param>
        /// <param name="switchKey">The resulting switch key.</param>
        CyAutoErr GetSwitchKey(string regName, uint mask, out Object switchKey);
        /// <summary>
        /// Get the switch key for the given register name and mask
        /// </summary>
        /// <param name="regName">The name of the analog routing register</param>
        /// <param name="muxMask">The mask for the switch's location in the register.</param>
        /// <param name="muxCode">The code for the switch's that will be passed to the absolutemux configuration method.</param>
        CyAutoErr GetSwitchKey(string regName, uint muxMask, uint muxCode, out Object switchKey); 


        /// <summary>
        /// Set the "wanted" channels on an absolutemux, useful if you plan on writing to the mux
        /// later on and need some "spare" voltage branches.
        /// </summary>
        /// <param name="muxRtlName">The name of the absolutemux</param>
        /// <param name="activeChannels">The channel IDs should be - 0 to # channels</param>
        CyAutoErr SetActiveChannels(string muxRtlName, IEnumerable<int> activeChannels);

        /// <summary>
        /// Get the "wanted" channels on an absolutemux, useful if you plan on writing to the mux
        /// later on and need some "spare" voltage branches.
        /// </summary>
        /// <param name="muxRtlName">The name of the absolutemux</param>
        /// <param name="activeChannels">The wanted channels for the designated mux - values 0 to # channels</param>
        CyAutoErr GetActiveChannels(string muxRtlName, out List<int> activeChannels);

        /// <summary>
        /// Lock an analog component. returns a CyAutoErr.
        /// Useful if you will be ripping up lines connected to the componenent
        /// and want it to stick to a particular component
        /// </summary>
        CyAutoErr LockComponent(string rtlName);

        /// <summary>
        /// Lock an analog net
        /// </summary>
        /// <param name="netName">The name of the net to lock</param>
        CyAutoErr LockNet(string netName);

        /// <summary>
        /// Lock an absolutemux arm so that routing does not occur over that arm.
        /// Useful if you plan on writing to the mux.
        /// </summary>
        /// <param name="muxRtlName">The name of the absolutemux</param>
        /// <param name="armIndex">The arm index to lock</param>
        CyAutoErr LockMuxArm(string muxRtlName, int armIndex);

        /// <summary>
        /// Unlock a component so that any locks made by other designers 
        /// can stick on this component.Returns a CyAutoErr.
        /// </summary>
        CyAutoErr UnlockComponent(string rtlName);

        /// <summary>
        /// Unlock an analog net so that any locks made by other designers 
        /// can stick on this component.Returns a CyAutoErr.
        /// </summary>
        /// <param name="netName">The name of the net to unlock</param>
        CyAutoErr UnlockNet(string netName);

        /// <summary>
        /// Unlock an absolutemux arm
        /// </summary>
        /// <param name="muxRtlName">The absolutemux name</param>
        CyAutoErr UnlockMuxArm(string muxRtlName, int armIndex);

        /// <summary>
        /// Indicates if an analog component is locked. In this case, does not include locks done from this and other processes
        /// but only from the lock done as a part of creating the errata
        /// </summary>
        /// <param name="rtlName">The instance name to check against.</param>
        /// <param name="isLocked">The indication of the lock state.</param>
        CyAutoErr IsComponentLocked(string rtlName, out bool isLocked);

        /// <summary>
        /// Indicates if an analog net is locked. In this case, does not include locks done from this and other processes
        /// but only from the lock done as a part of creating the errata
        /// </summary>
        /// <param name="netName">The name of the net to check against.</param>
        /// <param name="lockedState">The state of the lock.</param>
        CyAutoErr IsNetLocked(string netName, out CyAutoLockedState lockedState);

        /// <summary>
        /// Indicates if an absolutemux arm is locked. In this case, does not include locks done from this and other processes
        /// but only from the lock done as a part of creating the errata
        /// </summary>
        /// <param name="muxRtlName">The name of the absolutemux.</param>
        /// <param name="armIndex">The arm index to check against.</param>
        /// <param name="lockedState">The state of the lock.</param>
        CyAutoErr IsMuxArmLocked(string muxRtlName, int armIndex, out CyAutoLockedState lockedState);

        /// <summary>
        /// Indicates if an analog component is locked.
        /// </summary>
        /// <param name="rtlName">The instance name to check against.</param>
        /// <param name="isLocked">The indication of the lock state.</param>
        CyAutoErr IsComponentLockedExternally(string rtlName, out bool isLocked);

        /// <summary>
        /// Indicates if an analog net is locked.
        /// </summary>
        /// <param name="netName">The name of the net to check against.</param>
        /// <param name="lockedState">The state of the lock.</param>
        CyAutoErr IsNetLockedExternally(string netName, out CyAutoLockedState lockedState);

        /// <summary>
        /// Indicates if an absolutemux arm is locked.
        /// </summary>
        /// <param name="muxRtlName">The name of the absolutemux.</param>
        /// <param name="armIndex">The arm index to check against.</param>
        /// <param name="lockedState">The state of the lock.</param>
        CyAutoErr IsMuxArmLockedExternally(string muxRtlName, int armIndex, out CyAutoLockedState lockedState);

        /// <summary>
        /// Get the associated mux net name for the given absolutemux rtl name
        /// </summary>
        /// <param name="muxRtlName">The absolutemux name</param>
        /// <param name="muxNetName">The resulting net name</param>
        CyAutoErr GetMuxNetName(string muxRtlName, out string muxNetName);

        /// <summary>
        /// Get the number of arms on the given mux instance
        /// </summary>
        /// <param name="muxRtlName">The absolutemux name</param>
        /// <param name="count">The count of arms</param>
        CyAutoErr GetMuxArmCount(string muxRtlName, out int count);

        /// <summary>
        /// Lock the given FFB component to the given location.
        /// </summary>
        /// <param name="rtlName">The instance name to lock.</param>
        /// <param name="ffbLocation">The location to lock the component to. The type of this argument can be found using <see cref="ICyAutoDwrCategory.GetLocationObjectType">GetLocationObjectType</see></param>
        CyAutoErr LockFfbComponentTo(string rtlName, object ffbLocation);

        /// <summary>
        /// Get the location of the given FFB component
        /// </summary>
        /// <param name="rtlName">The instance name to get the location of.</param>
        /// <param name="ffbLocation">The location of the FFB component. The type of this argument can be found using <see cref="ICyAutoDwrCategory.GetLocationObjectType">GetLocationObjectType</see></param>
        CyAutoErr GetLocationOfFfbComponent(string rtlName, out object ffbLocation);

        /// <summary>
        /// Get the FFB component at the given location
        /// </summary>
        /// <param name="ffbLocation">The location to get the FFB component at. The type of this argument can be found using <see cref="ICyAutoDwrCategory.GetLocationObjectType">GetLocationObjectType</see></param>
        /// <param name="rtlName">The FFB instance name at the given location.</param>
        CyAutoErr GetFfbComoponentAt(object ffbLocation, out string rtlName);

        /// <summary>
        /// Get the location (port id, pin index) of the given pin instance.
        /// </summary>
        /// <param name="rtlName">The name of the instance</param>
        /// <param name="port">The resulting port id.</param>
        /// <param name="index">The resulting pin index.</param>
        CyAutoErr GetLocationOfPin(string rtlName, out int port, out int index);

        /// <summary>
        /// Get the possible access points indside the chip (if pins on a net
        /// runs outside the chip, they will not be returned).
        /// The access point returned isn't predictble as it might be any point
        /// on the net.
        /// </summary>
        /// <param name="netName">The name of the net to retrieve the connected terminals.</param>
        /// <param name="accessPoints">The list of access points on the net. Each element type can be determined by <see cref="ICyAutoDwrCategory.GetLocationObjectType">GetLocationObjectType</see>.</param>
        CyAutoErr GetConnectedTerminals(string netName, out List<Object> accessPoints);

        /// <summary>
        /// IsWritingSwitchStateSupported
        /// </summary>
        /// <param name="result">p-result</param>
        CyAutoErr IsWritingSwitchStateSupported(out bool result);

        /// <summary>
        /// Write switch states for debugging, the switchKey is the value retrieved by GetSwitchKey in ICyAutoDwrAnalog
        /// and can be retrieved by CyAutoDwrNetSwitch (see GetNetInfo).
        /// </summary>
        /// <param name="switchKey">The switch key to control, use <see cref="GetSwitchKey">GetSwitchKey</see> to get this from ICyAutoDwrAnalogColumn or use GetNetInfo method to get this value</param>
        /// <param name="closed">Whether to close or open the switch</param>
        CyAutoErr WriteSwitchState(Object switchKey, bool closed);

        /// <summary>
        /// Read switch states for debugging, the switchKey is the value retrieved by GetSwitchKey in ICyAutoDwrAnalog
        /// and can be retrieved by CyAutoDwrNetSwitch (see GetNetInfo).
        /// </summary>
        /// <param name="switchKey">The switch key to query, use <see cref="GetSwitchKey">GetSwitchKey</see> to get this from ICyAutoDwrAnalog or use GetNetInfo method to get this value</param>
        /// <param name="state">The state of the switch. Unused means that hardware is not connected.</param>
        CyAutoErr ReadSwitchState(Object switchKey, out CySwitchState state);

        /// <summary>
        /// Add a switch breakpoint.
        /// </summary>
        /// <param name="switchKey">The switch key to break on changes to. Use <see cref="GetSwitchKey">GetSwitchKey</see> to get this from ICyAutoDwrAnalogColumn or use GetComponentByName method to get this value</param >
        /// <param name="breakOn">What to break on.</param>
        CyAutoErr AddBreakpoint(Object switchKey, CyAutoDbgSwitchBreakOnState breakOn);

        /// <summary>
        /// Ripup a net (turn all switches off)
        /// </summary>
        /// <param name="netName">The net name to ripup.</param>
        CyAutoErr RipupNet(string netName);

        /// <summary>
        /// Some operations including RipupNet don't restore the resource database to the proper state.
        /// Call this to return the database to the proper state. This does not incur a rebuild.
        /// </summary>
        CyAutoErr EditComplete();

        /// <summary>
        /// Rip and reroute a net as necessary to satisfy routing requests, wants, locks, etc.
        /// </summary>
        /// <param name="netName">The name of the net to reroute.</param>
        CyAutoErr ReRouteNet(string netName);

        /// <summary>
        /// Rip and reroute an absolutemux arm as neccessary to satisfy routing requests, locks, etc.(even if the mux arm is not related to a net,
        /// which ReRouteNet cannot handle.
        /// </summary>
        /// <param name="instanceName">The absolutemux instance name</param>
        /// <param name="arm">The arm index.</param>
        CyAutoErr ReRouteMuxArm(string instanceName, int arm);

        /// <summary>
        /// Toggle a switch (all values in ISSC).
        /// </summary>
        /// <param name="advName">advn_sio_buf_ctrl name</param>
        /// <param name="isNowOn">Bool indicating whether the switch has gone from an off state to an on state as a result of the call.</param>
        /// <remarks>For all ISSC (SC) parts and a few PrivoNo 4 parts (those that are not CY8C42), the advanced sio buffers that need the switch toggle
        /// as of late January 2015 are labeled:
        /// <ol><li>fsus_sel_com</li>
        /// <li>fsus_sio_ctrl</li>
        /// <li>hsio_ctrl</li>
        /// <li>hsio_ctrl_fb_5v_tol</li></ol>
        /// But this may change in the future and this list is not complete; always use the schematic or
        /// datasheet of the device in question to determine the correct advn_sio_buf_ctrl resource name.</remarks>
        CyAutoErr ToggleSwitch(string advName, out bool isNowOn);
    }
}
