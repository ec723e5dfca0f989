/*
 * Builds a fresh linked list of catalog resource identifiers for this device family, holding 31
 * entries in one fixed order.
 */
using NorleNo.Common.Base;

namespace NorleNo.Common.Db.DeviceDb.Catalog
{
    public partial class CyDcDeviceData
    {
        /// <summary>
        /// Takes no input and has no failure path; each call returns a new list, so a caller that
        /// edits its copy leaves later calls unaffected.
        /// </summary>
        private static CyLinkedList<CyDevCatRscs> CreatePrivoNo4Gen4Display()
        {
            // The list starts empty and every entry is appended with AddLast, so its order is
            // exactly the order of these statements.
            CyLinkedList<CyDevCatRscs> resourceList = new CyLinkedList<CyDevCatRscs>();
            resourceList.AddLast(CyDevCatRscs.SPEED_MHZ);
            resourceList.AddLast(CyDevCatRscs.FLASH_BYTES);
            resourceList.AddLast(CyDevCatRscs.SRAM_BYTES);
            resourceList.AddLast(CyDevCatRscs.UDB_COUNT);
            resourceList.AddLast(CyDevCatRscs.GPIO_COUNT);
            resourceList.AddLast(CyDevCatRscs.SIO_COUNT);
            resourceList.AddLast(CyDevCatRscs.SENSE_IO_COUNT);
            // VDDAMIN through VDDDMAX come as pairs, each minimum directly before its maximum.
            resourceList.AddLast(CyDevCatRscs.VDDAMIN_VOLTS);
            resourceList.AddLast(CyDevCatRscs.VDDAMAX_VOLTS);
            resourceList.AddLast(CyDevCatRscs.VDDDMIN_VOLTS);
            resourceList.AddLast(CyDevCatRscs.VDDDMAX_VOLTS);
            resourceList.AddLast(CyDevCatRscs.BUILT_IN_GESTURE_DECODING);
            resourceList.AddLast(CyDevCatRscs.GHOST_FREE_TRACKING);
            resourceList.AddLast(CyDevCatRscs.HAPTICS);
            resourceList.AddLast(CyDevCatRscs.HOVER);
            resourceList.AddLast(CyDevCatRscs.INTERSECTIONS_MAX_COUNT);
            resourceList.AddLast(CyDevCatRscs.SCREEN_SIZE_MAX_INCHES);
            resourceList.AddLast(CyDevCatRscs.PROXIMITY_GESTURES);
            resourceList.AddLast(CyDevCatRscs.CAPSENSE_BUTTONS);
            resourceList.AddLast(CyDevCatRscs.PROX_SENSING_IR_REP);
            resourceList.AddLast(CyDevCatRscs.REGISTER_CONFIG);
            resourceList.AddLast(CyDevCatRscs.REPORTED_FINGER_TOUCH_MAX_COUNT);
            resourceList.AddLast(CyDevCatRscs.RESISTIVE_STYLUS_REP);
            resourceList.AddLast(CyDevCatRscs.WATER_REJECTION);
            resourceList.AddLast(CyDevCatRscs.WET_FINGER_TRACKING);
            resourceList.AddLast(CyDevCatRscs.CHARGER_ARMOR);
            resourceList.AddLast(CyDevCatRscs.COMMUNICATION_INTERFACE);
            resourceList.AddLast(CyDevCatRscs.COMM_INTERFACE_MIN_VOLTS);
            resourceList.AddLast(CyDevCatRscs.FORCE_SENSING);
            resourceList.AddLast(CyDevCatRscs.AUTOMOTIVE_QUALIFIED);
            // PACKAGE is appended last, making 31 entries; inserting or removing a line shifts the
            // position of every later entry.
            resourceList.AddLast(CyDevCatRscs.PACKAGE);
            return resourceList;
        }
    }
}
