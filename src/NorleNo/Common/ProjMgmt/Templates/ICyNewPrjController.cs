/*
 * Interfaces for the new-project UI: a container owner is told of device combo box state changes,
 * and a controller exposes its control, action, device and a state reset.
 */
using System;

using NorleNo.Common.Db.DeviceDb.Catalog;

namespace NorleNo.Common.ProjMgmt.Templates
{
    internal interface ICyDcContainerOwner
    {
        void StateChanged(CyDeviceComboBox.CyState state);
    }

    public interface ICyNewPrjController
    {
        System.Windows.Forms.Control Control { get; }

        CyWkspAction Action { get; }

        ICyDcDevice Device { get; }

        void ResetState(CyWkspAction restrictedAction);
    }
}
