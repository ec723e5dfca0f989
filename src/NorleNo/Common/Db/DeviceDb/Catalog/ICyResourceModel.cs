/*
 * One disposable resource model, bound to a model manager and a resource type. It takes notices of
 * data, fitter and project-load changes, raises model-changed and error events, and writes its
 * data back into the manager.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using NorleNo.Common.Base;
using NorleNo.JalneMex;

namespace NorleNo.Common.Db.DeviceDb.Catalog {
	/// <summary>
	/// The Guid fixes the interface's COM identity, so changing it would break COM clients.
	/// </summary>
	[Guid("04819277-AC9A-44f7-8AE0-2636C28C2D17"), CyTypeMapperAttribute]
	public interface ICyResourceModel : IDisposable {
		ICyResourceModelMgr DWRMgr { get; }
		CyResourceType ResourceType { get; }
		string ResourceLocalizedName { get; }

		void DataChanged(IEnumerable<CyResourceType> resources, CyDWRChangeType changeType);
		void SaveAllDataInDWRMgr();
		void HandleProjectFullyLoaded();

		event EventHandler ModelChanged;
		event EventHandler ErrorsChanged;
		CyStsMsgNoticeSet NoticeSet { get; }

		void FitterDataChanged(string fitterDBPath);

		void PerformDataFixup(ICyDWRDataFixup dataFixup);

		bool UpdateInstGuidKey(string oldInstGuidPath, string newInstGuidPath);
		ICyAutoDwrCategory CreateAutoModel();

		//table header
		IList<KeyValuePair<string, string>> GetHeaders();
	}
}
