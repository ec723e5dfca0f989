using System.Collections.Generic;

namespace NorleNo.JalneMex
{
    /// <summary>
    /// Pin assignment category; every pin is addressed by its display name in the top design.
    /// </summary>
    public interface ICyAutoDwrCategoryPins : ICyAutoDwrCategory
    {
        // Lock, unlock, or unassign a pin as specified by the display name. Note that setting
        // the state of one pin may impact which options are available for other pins, but setting 
        // the state of one pin will not impact whether other pins are assigned or locked.
        CyAutoErr LockPin(string dispName);
        /// <summary>
        /// Unlocking keeps the current assignment; UnAssignPin clears it.
        /// </summary>
        CyAutoErr UnlockPin(string dispName);
        CyAutoErr UnAssignPin(string dispName);

        // Lock, unlock, and unAssign all pins.
        CyAutoErr LockAll();
        /// <summary>
        /// Unlike LockPin, the bulk calls change the lock or assignment state of every pin at once.
        /// </summary>
        CyAutoErr UnlockAll();
        CyAutoErr UnassignAll();

        // Return the current assignment of the pin, whether the pin is locked or not, and optionally
        // text of the error that occured if the pin assignment failed (null if not). 
        // The CyAutoDWRPhysicalPinInfo struct is defined in ICyAutoFwkTopDesignPinsEditor.cs
        // (i.e. this is the same info as in the FW_Schematic_Pin_Assignment file.)
        CyAutoErr GetPinAssignment(string dispName, out CyAutoDWRPhysicalPinInfo assignment, out string errMsg, out bool isLocked);

        // Return the location information information on all pins that a specified pin could
        // be placed given settings in other pins. List may be empty if the pin cannot be placed based 
        // on settings made on topdeig.cysch.
        CyAutoErr GetAllPossiblePinAssignementsFor(string dispName, out IEnumerable<CyAutoDWRPhysicalPinInfo> pins);

        // Lock a pin to a physical pin location. Acceptable parameter values depend on the
        // target device and package. Some examples for assignment are "P0.2", "PC.(2V)", "IO.E3", etc.
        // String format is validated before telling the DWR to lock the pin. Invalid
        // formats return an error.
        CyAutoErr LockPinToPortPin(string dispName, string assignment);

        // This function is used to lock a Top Design pin into a user-specified physical pin location.
        // The physical pin locations are defined as u8PinIdx in cache.cyd.
        // The testbench uses this function to make sure that all possible physical pins combinations are tested with this device.
        // See FB 402836 for more details.
        // We want to be make this testbench independent from P0.2, IO.E3, etc.
        CyAutoErr LockPinToPinID(string dispName, string assignment);

        // The tool may take an int time to update the guidance after changing device settings.
        bool IsGuidanceUpdateComplete { get; }
    }
}
