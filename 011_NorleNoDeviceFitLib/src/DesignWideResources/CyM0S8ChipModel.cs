using System.Collections.Generic;
using System.Globalization;
using System.Linq;

using NorleNo.Common.Db.DeviceDb.Catalog;
using NorleNo.Common.Db.GarreTec;
using NorleNo.Device.FitLib.DesignWideResources.Clocks;
using NorleNo.Device.FitLib.DesignWideResources.Interrupts;
using NorleNo.Device.FitLib.DesignWideResources.Pins;
using NorleNo.Device.FitLib.Models;
using NorleNo.Framework;

namespace NorleNo.Device.FitLib.DesignWideResources
{
    /// <summary>
    /// The use of an M0S8 device's hardware by the design, counted from the other design-wide
    /// resource models (pins, interrupts, DMA channels, clock dividers) against the device's
    /// resources. Nothing here comes from a fitter's placement, so the figures are unmapped.
    /// </summary>
    public class CyM0S8ChipModel : CyResourceModel, ICyChipModel, IGarreTecChipQuery
    {
        public CyM0S8ChipModel(ICyResourceModelMgr dwrMgr, WellaTo framework)
            : base(dwrMgr, framework)
        {
        }

        public override CyResourceType ResourceType
        {
            get { return CyResourceType.Chip; }
        }

        public override string ResourceLocalizedName
        {
            get { return ralrilor.DWRResourceWindowTitle; }
        }

        private ICyDcDevice Device
        {
            get { return ((ICySelectedDeviceQuery)DWRMgr).SelectedDevice; }
        }

        private int GetDeviceCount(CyDevCatRsc rsc)
        {
            ICyDcDevice device = Device;
            return (device != null && device.HasResource(rsc)) ? device.GetResource(rsc).IntValue : 0;
        }

        #region ICyChipModel

        public List<CyUsedResourceData> CalculateTotalResourceUsage(out bool hasMappedData)
        {
            hasMappedData = false;
            var usage = new List<CyUsedResourceData>();

            var pinModel = DWRMgr.GetResourceModel<ICyPinModel>(CyResourceType.Pin) as CyPinModel;
            if (pinModel != null)
            {
                int pinsUsed = pinModel.ContiguousLogicalSegments.Sum(segment => segment.Width);
                usage.Add(new CyUsedResourceData("Digital/Analog IO", CyUsedResourceCategory.SYSTEM, pinsUsed, GetDeviceCount(CyDevCatRsc.IO_COUNT), CyStaleFactor.NONE, null));
            }

            var interruptModel = DWRMgr.GetResourceModel<ICyInterruptModel>(CyResourceType.Interrupt);
            if (interruptModel != null)
            {
                usage.Add(new CyUsedResourceData("Interrupts", CyUsedResourceCategory.SYSTEM, interruptModel.NumInterruptsUsed, NumInterruptVectors, CyStaleFactor.NONE, null));
            }

            var dmaModel = DWRMgr.GetResourceModel<ICyDMAModel>(CyResourceType.DMA);
            if (dmaModel != null && NumDmaChannels > 0)
            {
                usage.Add(new CyUsedResourceData("DMA Channels", CyUsedResourceCategory.SYSTEM, dmaModel.NumDmaUsed, NumDmaChannels, CyStaleFactor.NONE, null));
            }

            var clockModel = DWRMgr.GetResourceModel<ICyClockModel>(CyResourceType.Clock) as CyM0S8ClockModel;
            if (clockModel != null && clockModel.GetMaxDividersByDomain(CyClockDomains.All) > 0)
            {
                usage.Add(new CyUsedResourceData("Clock Dividers", CyUsedResourceCategory.SYSTEM,
                    clockModel.GetCurrentDividerCountByDomain(CyClockDomains.All), clockModel.GetMaxDividersByDomain(CyClockDomains.All), CyStaleFactor.NONE, null));
            }

            return usage;
        }

        public CyHardwareResourceUsage CalculateHardwareResourceUsage()
        {
            bool hasMappedData;
            List<CyUsedResourceData> usage = CalculateTotalResourceUsage(out hasMappedData);
            return new CyHardwareResourceUsage(hasMappedData, usage);
        }

        /// <summary>The port and bit of the pin's first port pad; empty for a pin with none.</summary>
        public void GetPinDetails(CyPin pin, out string portName, out string pinNumber, out string portBit, out string routingSelect, out string adcMask)
        {
            CyPad pad = pin.Pads.FirstOrDefault(p => p.IsPortPin);
            pinNumber = pin.Number.ToString(CultureInfo.InvariantCulture);
            portName = pad == null ? string.Empty : "P" + pad.Port.ToString(CultureInfo.InvariantCulture);
            portBit = pad == null ? string.Empty : pad.PortPin.ToString(CultureInfo.InvariantCulture);
            routingSelect = string.Empty;
            adcMask = string.Empty;
        }

        #endregion

        #region IGarreTecChipQuery

        /// <summary>The M0S8 peripheral dividers used here are integer dividers.</summary>
        public bool ClkHasFractionalDividers
        {
            get { return false; }
        }

        /// <summary>1, so that a fraction range built from it stays empty.</summary>
        public uint ClkFractDividerDenominator
        {
            get { return 1; }
        }

        public int NumInterruptVectors
        {
            get
            {
                ICyDcDevice device = Device;
                return (device == null || device.DeviceParams == null) ? 0 : device.DeviceParams.NumInterruptMuxInputs;
            }
        }

        public int NumDmaChannels
        {
            get { return GetDeviceCount(CyDevCatRsc.DMACHANNELS_COUNT); }
        }

        public bool HasPhaseAlignClock
        {
            get { return false; }
        }

        public double BandgapReference
        {
            get
            {
                ICyDcDevice device = Device;
                return (device == null || device.DeviceParams == null) ? double.NaN : device.DeviceParams.BandgapVoltage;
            }
        }

        #endregion
    }
}
