/*
 * A provider receives instance, terminal and device queries plus a process starter in one args
 * object and returns context menu items.
 */
using System.Collections.Generic;

namespace NorleNo.Extensions.Gde
{
    public interface ICyContextMenuItemArgs_v1
    {
        ICyInstQuery_v1 InstQueryV1 { get; }
        ICyTerminalQuery_v1 TermQueryV1 { get; }
        ICyDeviceQuery_v1 DeviceQueryV1 { get; }
        ICyProcessStart_v1 Run { get; }
    }

    public interface ICyContextMenuItemProvider_v1
    {
        IEnumerable<CyContextMenuItem_v1> GetContextMenuItems(ICyContextMenuItemArgs_v1 args);
    }
}
