/*
 * Maps placement directive types to the attribute name and the class that are written into control
 * file lines.
 */
namespace NorleNo.Device.FitLib.DesignWideResources.Directives
{
    public static class CyCtlAttrUtils
    {
        /// <summary>
        /// The first four members mirror the directive types, and ToAttributeType depends on that
        /// order.
        /// </summary>
        public enum AttributeType { ForceSignal, ForceComponentFixed, ForceComponentUDB, Group, LockedMuxRoute, LockedRoute, LockedSuperRoute, ClockDriver, SynthesisOff }

        /// <summary>
        /// A plain numeric cast: each directive type becomes the AttributeType with the same
        /// underlying value, so the mapping holds only while both enums list those members in the
        /// same order and with the same values.
        /// </summary>
        public static AttributeType ToAttributeType(CyPlaceDirectiveType dirType) { return (AttributeType)dirType; }

        public const string PLACEMENT_FORCE_ATTRIBUTE_NAME = "placement_force";

        public const string PORT_LOCATION_ATTRIBUTE_NAME = "port_location";

        public const string PLACEMENT_GROUP_ATTRIBUTE_NAME = "placement_group";

        public const string LOCKED_MUX_ROUTE_ATTRIBUTE_NAME = "locked_mux_route";

        public const string LOCKED_ROUTE_ATTRIBUTE_NAME = "locked_route";

        public const string LOCKED_SUPER_ROUTE_ATTRIBUTE_NAME = "locked_superroute";

        public const string CLOCK_DRIVER_ATTRIBUTE_NAME = "clock_driver";

        public const string SYNTHESIS_OFF_ATTRIBUTE_NAME = "synthesis_off";

        /// <summary>
        /// All three Force types share the placement_force name; they differ only in the class from
        /// GetClassName and in the value text. Unlisted values return null.
        /// </summary>
        public static string GetAttributeName(AttributeType type)
        {
            switch (type)
            {
                case AttributeType.ForceComponentFixed:
                    return PLACEMENT_FORCE_ATTRIBUTE_NAME;
                case AttributeType.ForceComponentUDB:
                    return PLACEMENT_FORCE_ATTRIBUTE_NAME;
                case AttributeType.ForceSignal:
                    return PLACEMENT_FORCE_ATTRIBUTE_NAME;
                case AttributeType.Group:
                    return PLACEMENT_GROUP_ATTRIBUTE_NAME;
                case AttributeType.LockedMuxRoute:
                    return LOCKED_MUX_ROUTE_ATTRIBUTE_NAME;
                case AttributeType.LockedRoute:
                    return LOCKED_ROUTE_ATTRIBUTE_NAME;
                case AttributeType.LockedSuperRoute:
                    return LOCKED_SUPER_ROUTE_ATTRIBUTE_NAME;
                case AttributeType.ClockDriver:
                    return CLOCK_DRIVER_ATTRIBUTE_NAME;
                case AttributeType.SynthesisOff:
                    return SYNTHESIS_OFF_ATTRIBUTE_NAME;
                default:
                    return null;
            }
        }

        /// <summary>
        /// Signal-class attributes target net names and label-class ones target component labels.
        /// For example, ForceComponentUDB gives placement_force with class label, while ForceSignal
        /// gives placement_force with class signal. Unlisted values return null.
        /// </summary>
        public static string GetClassName(AttributeType type)
        {
            switch (type)
            {
                case AttributeType.ForceSignal:
                case AttributeType.Group:
                case AttributeType.LockedRoute:    // must be signal because net names are globally scoped
                case AttributeType.LockedSuperRoute:   // must be signal because net names are globally scoped
                case AttributeType.ClockDriver:
                case AttributeType.SynthesisOff:
                    return "signal";
                case AttributeType.ForceComponentFixed:
                case AttributeType.ForceComponentUDB:
                case AttributeType.LockedMuxRoute:
                    return "label";
                default:
                    return null;
            }
        }
    }
}
