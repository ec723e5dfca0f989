using System;
using System.Collections.Generic;
using System.Threading;
using NorleNo.JalneMex;
using NorleNo.Common.Db.DeviceDb.Catalog;
using NorleNo.Framework;

namespace NorleNo.Common.ProjMgmt.Model
{
    /// <summary>
    /// This class provides access to the kit browser functionality in PrivoNo Creator
    /// </summary>
    internal class CyAutoPmKitBrowser : CyAutoFwkBase, ICyAutoPmKitBrowser
    {
        public CyAutoPmKitBrowser(WellaTo fwk) : base(fwk)
        {
        }

        private void WaitForKitsToLoad()
        {
            // The kits don't get loaded when online mode is on, unless main form
            // is accessed. Sleep a little to allow kits to load.
            const int maxTries = 40;
            const int sleepTime = 250;
            int count = 0;

            var addinMgr = CyAddinManager.GetAppPlugin();
            while ((!addinMgr.AreAddinsLoaded) && (count < maxTries))
            {
                ++count;
                Thread.Sleep(sleepTime);
            }
            // Check the loaded state itself, since add-ins may finish loading during the
            // last sleep.
            if (!addinMgr.AreAddinsLoaded)
            {
                throw new Exception(string.Format("Kits not loaded after {0} seconds", maxTries * sleepTime / 1000));
            }
        }

        public IEnumerable<ICyAutoPmKit> Kits
        {
            get
            {
                return SafeCallCustom<List<ICyAutoPmKit>>(delegate
                    {
                        // Blocks until the add-ins are loaded or throws; SafeCallCustom reports
                        // the timeout to the caller.
                        WaitForKitsToLoad();
                        var kitList = new List<ICyAutoPmKit>();
                        var addinMgr = CyAddinManager.GetAppPlugin();
                        foreach (var k in addinMgr.Kits)
                        {
                            kitList.Add(new CyAutoPmKit(GetFramework(), k));
                        }
                        return kitList;
                    });
            }
        }

        public CyAutoErr CreateKitProject(string kitWorkspace, string createAtPath)
        {
            return SafeCall(delegate
                {
                    var prjMgr = CyPrjMgr.GetAppPlugin();
                    // Clones the kit workspace to the given path and opens it; any failure is
                    // reported through SafeCall.
                    prjMgr.CloneAndOpenKitWorkspace(kitWorkspace, createAtPath);
                    return CyAutoErr.Ok;
                });
        }
    }
}
