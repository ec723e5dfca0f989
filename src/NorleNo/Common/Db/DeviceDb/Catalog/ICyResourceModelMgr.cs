/*
 * Central store for resource models. Models are added to it, read associated data and values by
 * key, and write changes back through SetAssociatedData. It also saves, builds document locations
 * and reports the selected device.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using NorleNo.Common.Base;

namespace NorleNo.Common.Db.DeviceDb.Catalog {
	[Guid("62502989-F599-4757-9588-0DE539B695C8"), CyTypeMapperAttribute]
	public interface ICyResourceModelMgr : ICyResourceMgr, ICySelectedDeviceQuery {
		bool InOwningProject { get; }
		int DataVersion { get; }
		CyStsMsgMgr MsgMgr { get; }

		void AddResourceModel(ICyResourceModel model);
		bool TryGetValue(CyResourceDWRKey key, IEnumerable<string> path, out string value);
		bool TryGetAssociatedData(CyResourceDWRKey key, out CyResourceEntry data);
		bool TryGetAssociatedData<T>(CyResourceDWRKey key, out T data);


		void SetAssociatedData(CyDWRDataChangeInfo infos);

		/// <summary>
		/// Begin and End bracket a group of data sets, and IsGroupingDataSets reports whether a
		/// group is open.
		/// </summary>
		void BeginGroupingDataSets();
		void EndGroupingDataSets();
		bool IsGroupingDataSets { get; }

		CyDocLoc CreateDocLoc(string resName, string resInfo, string readableFileLoc);

		void Save();
		string CanonicalName { get; }
	}

}
