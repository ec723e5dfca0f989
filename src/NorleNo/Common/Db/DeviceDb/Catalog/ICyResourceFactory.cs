/*
 * Lists the editor names and images available for a device, creates models into a model manager,
 * and creates editors from an editor manager.
 */
using System;
using System.Collections.Generic;


namespace NorleNo.Common.Db.DeviceDb.Catalog{
	public interface ICyResourceFactory {
		IList<Tuple<string, System.Drawing.Image>> GetAvailableEditors(ICyDcDevice device);
		void CreateModels(ICyResourceModelMgr dwrMgr);
		IEnumerable<ICyResourceEditor> CreateEditors(ICyResourceEditorMgr dwrMgr);
	}

}
