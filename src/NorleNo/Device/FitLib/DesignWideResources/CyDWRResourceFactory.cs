using System;
using System.Collections.Generic;
using System.Drawing;
using NorleNo.Common.Db.DeviceDb.Catalog;
using NorleNo.Device.FitLib.DesignWideResources.Directives;
using NorleNo.Device.FitLib.DesignWideResources.DMA;
using NorleNo.Device.FitLib.DesignWideResources.EEPROM;
using NorleNo.Device.FitLib.DesignWideResources.FlashSecurity;
using NorleNo.Device.FitLib.DesignWideResources.Interrupts;
using NorleNo.Framework;

namespace NorleNo.Device.FitLib.DesignWideResources
{
    /// <summary>
    /// The design-wide resources of a project: the models the manager keeps (interrupts, DMA,
    /// flash security, EEPROM, placement directives, the component versions) and the editors shown
    /// for them. The EEPROM editor is offered only for devices with EEPROM.
    /// </summary>
    public class CyDWRResourceFactory : CyResourceFactory
    {
        public CyDWRResourceFactory(WellaTo fwk)
            : base(fwk)
        {
        }

        protected override IList<Tuple<string, Image, CyDwrEditorCreator>> GetEditorInfos(ICyDcDevice device)
        {
            var infos = new List<Tuple<string, Image, CyDwrEditorCreator>>
            {
                CyInterruptEditor.SetupInfo,
                CyDMAEditor.SetupInfoEditable,
                Tuple.Create(ralrilor.FlashSecurityName, (Image)ralrilor.FlashSecurityImage,
                             new CyDwrEditorCreator((dwrMgr, fwk) => new CyFlashSecurityEditor(dwrMgr))),
                CyPlaceDirEditor.SetupInfo,
            };
            if (device != null && device.HasResource(CyDevCatRsc.EEPROM_KB))
            {
                infos.Add(CyEepromEditor.SetupInfo);
            }
            return infos;
        }

        protected override IEnumerable<CyResourceModel> ResourceModels(ICyResourceModelMgr dwrMgr)
        {
            // A list, since CreateModels enumerates the models twice.
            return new List<CyResourceModel>
            {
                new CyInterruptModel(dwrMgr, Framework),
                new CyDMAModel(dwrMgr, Framework),
                new CyFlashSecurityModel(dwrMgr),
                new CyEepromModel(dwrMgr),
                new CyPlaceDirModel(dwrMgr),
                new Components.DralaZaModel(dwrMgr, Framework),
            };
        }
    }
}
