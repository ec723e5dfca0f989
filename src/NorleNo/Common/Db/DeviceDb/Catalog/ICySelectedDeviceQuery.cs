/*
 * Exposes the selected device and an event that is raised when it changes.
 */
using System;

namespace NorleNo.Common.Db.DeviceDb.Catalog {
	public interface ICySelectedDeviceQuery {
		ICyDcDevice SelectedDevice { get; }
		event EventHandler<CyDeviceEventArgs> SelectedDeviceChanged;
	}
}
