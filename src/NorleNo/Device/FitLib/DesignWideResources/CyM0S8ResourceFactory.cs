using System;
using System.Collections.Generic;
using System.Drawing;
using NorleNo.Common.Db.DeviceDb.Catalog;
using NorleNo.Device.FitLib.DesignWideResources.Clocks;
using NorleNo.Device.FitLib.DesignWideResources.GlobalSignals;
using NorleNo.Device.FitLib.DesignWideResources.Pins;
using NorleNo.Device.FitLib.DesignWideResources.Systems;
using NorleNo.Framework;

namespace NorleNo.Device.FitLib.DesignWideResources
{
    /// <summary>
    /// The design-wide resources of an M0S8 device: the common ones and the M0S8 pins, clocks,
    /// system settings, voltage references and chip use, with the pin, clock and system editors
    /// first.
    /// </summary>
    public class CyM0S8ResourceFactory : CyDWRResourceFactory
    {
        public CyM0S8ResourceFactory(WellaTo fwk)
            : base(fwk)
        {
        }

        protected override IList<Tuple<string, Image, CyDwrEditorCreator>> GetEditorInfos(ICyDcDevice device)
        {
            var infos = new List<Tuple<string, Image, CyDwrEditorCreator>>
            {
                CyPinEditor.SetupInfo,
                CyM0S8ClockEditor.SetupInfo,
            };
            infos.AddRange(base.GetEditorInfos(device));
            infos.Add(CySystemEditor.SetupInfo);
            return infos;
        }

        protected override IEnumerable<CyResourceModel> ResourceModels(ICyResourceModelMgr dwrMgr)
        {
            // The system and clock models come first: the pin model asks them for reserved pins.
            var models = new List<CyResourceModel>
            {
                new CyM0S8SystemModel(dwrMgr, Framework),
                new CyM0S8ClockModel(dwrMgr, Framework),
                new CyM0S8PinModel(dwrMgr, Framework),
                new CyM0S8VRefModel(dwrMgr, Framework),
            };
            models.AddRange(base.ResourceModels(dwrMgr));
            models.Add(new CyM0S8ChipModel(dwrMgr, Framework));
            return models;
        }
    }
}
