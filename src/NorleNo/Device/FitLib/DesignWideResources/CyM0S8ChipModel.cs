/*
 * Builds the device-use table of an M0S8 design. For IO pins, interrupts and DMA channels, the
 * used count comes from counts cached from the fit result when FitterDataChanged found one.
 * Otherwise it comes from the pin, interrupt and DMA models looked up in the manager. Each count
 * is set against a capacity read from the manager's selected device on every call, so capacities
 * follow a device change at once. The cached counts change only when FitterDataChanged runs again.
 * Clock dividers always come from the clock model, whether or not there is a fit.
 */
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
    /// The use of an M0S8 device's hardware by the design, counted against the device's resources:
    /// from the fit result of the last build (the pins, interrupt vectors and DMA channels the
    /// fitter placed) where there is one, else from the other design-wide resource models (pins,
    /// interrupts, DMA channels); clock dividers always from the clock model.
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

        /// <summary>The pins, interrupt vectors and DMA channels the fitter placed; null without a fit result.</summary>
        private int[] m_mappedUse;

        /// <summary>Reads the placement of the project's fit result (its .cyfit file).</summary>
        public override void FitterDataChanged(string fitterDBPath)
        {
            // Cleared first, so that when all three sections fail to read the model has no mapped
            // data instead of counts from an older fit.
            m_mappedUse = null;
            var pins = CyFitFile.ReadPins(fitterDBPath);
            var interrupts = CyFitFile.ReadInterrupts(fitterDBPath);
            var dma = CyFitFile.ReadDma(fitterDBPath);
            // One readable section is enough to count as mapped data; an unreadable section then
            // counts 0 used, while the others carry real counts.
            if (pins.IsOk || interrupts.IsOk || dma.IsOk)
            {
                // The index order is fixed: [0] pins, [1] interrupts, [2] DMA channels, as
                // CalculateTotalResourceUsage reads them. Pins count distinct pad (First, Second)
                // pairs over all bits, so two signals on one pad count once: pads (1,2), (1,2) and
                // (3,0) give 2. DMA counts distinct channel numbers.
                m_mappedUse = new[]
                {
                    pins.IsOk ? pins.Value.Values.SelectMany(bits => bits.Values).Select(pad => System.Tuple.Create(pad.First, pad.Second)).Distinct().Count() : 0,
                    interrupts.IsOk ? interrupts.Value.Values.Distinct().Count() : 0,
                    dma.IsOk ? dma.Value.Values.Select(channel => channel.First).Distinct().Count() : 0,
                };
            }
            base.FitterDataChanged(fitterDBPath);
        }

        private ICyDcDevice Device
        {
            get { return DWRMgr.SelectedDevice; }
        }

        /// <summary>
        /// Gives 0 when no device is selected or the device lacks the resource, so a missing count
        /// reads as no capacity.
        /// </summary>
        private int GetDeviceCount(CyDevCatRsc rsc)
        {
            ICyDcDevice device = Device;
            return (device != null && device.HasResource(rsc)) ? device.GetResource(rsc).IntValue : 0;
        }

        #region ICyChipModel

        public List<CyUsedResourceData> CalculateTotalResourceUsage(out bool hasMappedData)
        {
            // When mapped data exists it replaces the model counts for pins, interrupts and DMA
            // together, and those rows are flagged HAS_MAPPED_DATA.
            hasMappedData = m_mappedUse != null;
            CyStaleFactor stale = hasMappedData ? CyStaleFactor.HAS_MAPPED_DATA : CyStaleFactor.NONE;
            var usage = new List<CyUsedResourceData>();

            var pinModel = DWRMgr.GetResourceModel<ICyPinModel>(CyResourceType.Pin) as CyPinModel;
            if (hasMappedData || pinModel != null)
            {
                // Without a fit, the pins used are the summed widths of the pin model's contiguous
                // logical segments: one segment 4 wide and one 1 wide give 5. Because of the as
                // cast, a pin model of another type gives no row unless mapped data exists.
                int pinsUsed = hasMappedData ? m_mappedUse[0] : pinModel.ContiguousLogicalSegments.Sum(segment => segment.Width);
                usage.Add(new CyUsedResourceData("Digital/Analog IO", CyUsedResourceCategory.SYSTEM, pinsUsed, GetDeviceCount(CyDevCatRsc.IO_COUNT), stale, null));
            }

            var interruptModel = DWRMgr.GetResourceModel<ICyInterruptModel>(CyResourceType.Interrupt);
            if (hasMappedData || interruptModel != null)
            {
                usage.Add(new CyUsedResourceData("Interrupts", CyUsedResourceCategory.SYSTEM, hasMappedData ? m_mappedUse[1] : interruptModel.NumInterruptsUsed, NumInterruptVectors, stale, null));
            }

            var dmaModel = DWRMgr.GetResourceModel<ICyDMAModel>(CyResourceType.DMA);
            // The DMA row is left out on a device with no DMA channels, even when the fit reported
            // channel use.
            if ((hasMappedData || dmaModel != null) && NumDmaChannels > 0)
            {
                usage.Add(new CyUsedResourceData("DMA Channels", CyUsedResourceCategory.SYSTEM, hasMappedData ? m_mappedUse[2] : dmaModel.NumDmaUsed, NumDmaChannels, stale, null));
            }

            var clockModel = DWRMgr.GetResourceModel<ICyClockModel>(CyResourceType.Clock) as CyM0S8ClockModel;
            // Dividers are counted over all domains, and a device with no dividers gets no row.
            // The fit does not change this row, so its stale factor stays NONE.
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
            // Only port pads are looked at; the pin number is filled whether or not a port pad
            // exists.
            CyPad pad = pin.Pads.FirstOrDefault(p => p.IsPortPin);
            pinNumber = pin.Number.ToString(CultureInfo.InvariantCulture);
            // The port name is "P" plus the port number, so port 3 gives "P3".
            portName = pad == null ? string.Empty : "P" + pad.Port.ToString(CultureInfo.InvariantCulture);
            portBit = pad == null ? string.Empty : pad.PortPin.ToString(CultureInfo.InvariantCulture);
            // Routing select and ADC mask are always empty here.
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
                // Gives 0 when there is no device or no device parameters; the count of interrupt
                // mux inputs serves as the vector count.
                return (device == null || device.DeviceParams == null) ? 0 : device.DeviceParams.NumInterruptMuxInputs;
            }
        }

        public int NumDmaChannels
        {
            // Besides giving the capacity, this gates whether the DMA row appears at all in
            // CalculateTotalResourceUsage.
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
                // Gives NaN when there is no device or no device parameters, so arithmetic on it
                // yields NaN instead of a plausible voltage.
                return (device == null || device.DeviceParams == null) ? double.NaN : device.DeviceParams.BandgapVoltage;
            }
        }

        #endregion
    }
}
