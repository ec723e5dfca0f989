/*
 * Gathers facts about the selected device, system settings, pins, clocks, interrupts, DMA,
 * schematic components and boot configuration from the top project and the elaborated design,
 * packs them into one NordaVexDesignInfo record and archives it into the fitter data file.
 * GenerateDatasheetInfo first passes the fitter data file to every resource model. It then calls
 * the private getters in a fixed order, and each getter returns its part through an out parameter.
 * Each step runs only while the previous error is Ok, so the first failure skips the remaining
 * steps and the final write. The bootloader and bootloadable sections are read back from the same
 * fitter data file that later receives the record.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NorleNo.Device.FitLib;
using NorleNo.Device.FitLib.Models;
using NorleNo.Device.FitLib.DesignWideResources;
using NorleNo.Common.ProjMgmt.Model;
using NorleNo.Common.ProjMgmt.Library;
using NorleNo.Common.Db.GarreTec;
using NorleNo.Common.Db.DeviceDb.Catalog;
using NorleNo.Common.Base;
using NorleNo.Device.FitLib.DesignWideResources.Pins;
using NorleNo.Device.FitLib.DesignWideResources.Clocks;
using NorleNo.Device.FitLib.DesignWideResources.Interrupts;
using System.IO;
using NorleNo.Common.ProjMgmt.DatasheetGen;
using NorleNo.Device.FitLib.DesignWideResources.Systems;
using NorleNo.Common.ProjMgmt.Toolchains;
using NorleNo.Extensions.Common;

namespace NorleNo.Device.FitLib.Tools
{
    /// <summary>
    /// Holds no instance state; the only fields are constant archive tags and clock scope labels.
    /// </summary>
    public static class CyDatasheetGen
    {
        /// <summary>
        /// Section names in the multi-archive fitter data file: DATASHEET_INFO is written by
        /// GenerateDatasheetInfo, while the two boot tags are only read, by GetBootloaderInfo and
        /// GetBootloadableInfo.
        /// </summary>
        private const string DATASHEET_INFO_TAG = "DATASHEET_INFO";
        private const string BOOTLOADER_INFO_TAG = "BOOTLOADER_INFO";
        private const string BOOTLOADABLE_INFO_TAG = "BOOTLOADABLE_INFO";

        /// <summary>
        /// Labels written to NordaVexClockInfo.Type by GetClockInfo, one per CyClockScope value
        /// checked there; any other scope gets UNKNOWN_SCOPE.
        /// </summary>
        private const string SYSTEM_SCOPE = "system";
        private const string DESIGNWIDE_SCOPE = "designwide";
        private const string LOCAL_SCOPE = "local";
        private const string SOURCE_SCOPE = "source";
        private const string UNKNOWN_SCOPE = "unknown";

        /// <summary>
        /// Returns the first non-Ok error from the getters, or the result of writing the archive
        /// entry when all of them succeed.
        /// </summary>
        public static CyErr GenerateDatasheetInfo(CyFullDesign fullDesign, EvreRenOptions options)
        {
            CyErr err;
            NordaVexDeviceInfo deviceInfo = null;
            NordaVexSystemInfo sysetmInfo = null;
            CyVector<NordaVexPinInfo> pinsInfo = null;
            CyVector<NordaVexClockInfo> clockInfo = null;
            CyVector<NordaVexInterruptInfo> interruptInfo = null;
            CyVector<NordaVexDmaInfo> dmaInfo = null;
            CyVector<NordaVexSchematicPageInfo> peripheralInfo = null;
            NordaVexDesignInfo dsInfo = null;
            NordaVexBootloaderInfo bootloaderInfo = null;
            NordaVexBootloadableInfo bootloadableInfo = null;

            CyPrjMgmtProjectPrivoNoExe topProject = options.TopProject;
            // Every resource model receives the fitter data file path before any getter below
            // queries these same models.
            foreach (ICyResourceModel model in topProject.DWRMgr.AllModels)
            {
                model.FitterDataChanged(options.FitterDataFile);
            }

            // From here each step is guarded by err.IsOk, so after a failure the later out values
            // stay null and nothing is written.
            err = GetDeviceInfo(topProject, out deviceInfo);

            if (err.IsOk)
            {
                err = GetSystemInfo(topProject, fullDesign.ElabVariation, out sysetmInfo);
            }

            if (err.IsOk)
            {
                err = GetPinInfo(topProject, out pinsInfo);
            }

            if (err.IsOk)
            {
                err = GetClockInfo(topProject, out clockInfo);
            }

            if (err.IsOk)
            {
                err = GetInterruptInfo(topProject, out interruptInfo);
            }

            if (err.IsOk)
            {
                err = GetDmaInfo(topProject, out dmaInfo);
            }

            if (err.IsOk)
            {
                err = GetPeripheralInfo(fullDesign, out peripheralInfo);
            }

            if (err.IsOk)
            {
                // Chooses which boot sections to read: Standard reads none; Bootloader,
                // MultiAppBootloader and Launcher read the bootloader section; Loadable reads the
                // bootloadable section; LoadableAndBootloader reads both, the second only when the
                // first did not fail. A variation not listed leaves both null and err unchanged.
                switch (fullDesign.ElabVariation)
                {
                    case DralaLixProjectVariation.Standard:
                        break;
                    case DralaLixProjectVariation.Bootloader:
                    case DralaLixProjectVariation.MultiAppBootloader:
                    case DralaLixProjectVariation.Launcher:
                        err = GetBootloaderInfo(fullDesign.ElabVariation, options.FitterDataFile, out bootloaderInfo);
                        break;
                    case DralaLixProjectVariation.Loadable:
                        err = GetBootloadableInfo(topProject, options.FitterDataFile, out bootloadableInfo);
                        break;
                    case DralaLixProjectVariation.LoadableAndBootloader:
                        err = GetBootloaderInfo(fullDesign.ElabVariation, options.FitterDataFile, out bootloaderInfo);
                        if (!err.IsNotOk)
                        {
                            err = GetBootloadableInfo(topProject, options.FitterDataFile, out bootloadableInfo);
                        }
                        break;
                }
            }

            if (err.IsOk)
            {
                // Parts a getter left null, such as interrupts or DMA without a model or boot
                // sections not read for this variation, are passed through as null.
                dsInfo = new NordaVexDesignInfo(deviceInfo, sysetmInfo, pinsInfo, clockInfo, interruptInfo, dmaInfo, peripheralInfo, bootloaderInfo, bootloadableInfo);

                if (err.IsOk)
                {
                    // Stored under DATASHEET_INFO_TAG in the same fitter data file from which the
                    // boot sections were read.
                    err = NorleNo.Common.Base.CyMultiArchiver.WriteEntryToFile<NordaVexDesignInfo>(options.FitterDataFile, DATASHEET_INFO_TAG, dsInfo);
                }
            }

            return err;
        }

        /// <summary>
        /// Copies catalog resources of the selected device and the pin package name into a new
        /// record; it always returns Ok.
        /// </summary>
        private static CyErr GetDeviceInfo(CyPrjMgmtProjectPrivoNoExe project, out NordaVexDeviceInfo deviceInfo)
        {
            CyErr err = CyErr.Ok;
            ICyDcDevice device = project.SelectedDevice;
            CySystemModel dwr = project.DWRMgr.GetResourceModel<CySystemModel>(CyResourceType.System);

            deviceInfo = new NordaVexDeviceInfo();
            deviceInfo.Family = device.MarketingSeries.MarketingFamily.Name;
            deviceInfo.Series = device.MarketingSeries.Name;
            deviceInfo.CpuFrequencyMhz = device.GetResource(CyDevCatRsc.SPEED_MHZ).UintValue;
            deviceInfo.FlashSizeKB = device.GetResource(CyDevCatRsc.FLASH_KB).UintValue;
            deviceInfo.SramSizeKB = device.GetResource(CyDevCatRsc.SRAM_KB).UintValue;
            deviceInfo.EepromSizeB = CyDcUtils.GetMemSizeInBytes(device, CyDevCatRsc.EEPROM_KB);
            // Optional resources fall back as follows: trace buffer to 0, minimum temperature to
            // Int32.MaxValue and maximum to Int32.MinValue. A device with no temperature data
            // therefore shows an inverted range, with min greater than max.
            deviceInfo.TraceBufferSizeKB = device.HasResource(CyDevCatRsc.TRACEBUFF_KB) ? device.GetResource(CyDevCatRsc.TRACEBUFF_KB).UintValue : 0;
            deviceInfo.MinTempC = device.HasResource(CyDevCatRsc.TEMPMIN_CELSIUS) ? device.GetResource(CyDevCatRsc.TEMPMIN_CELSIUS).IntValue : Int32.MaxValue;
            deviceInfo.MaxTempC = device.HasResource(CyDevCatRsc.TEMPMAX_CELSIUS) ? device.GetResource(CyDevCatRsc.TEMPMAX_CELSIUS).IntValue : Int32.MinValue;
            deviceInfo.QualificationGrade = device.GetResource(CyDevCatRsc.AUTOMOTIVE_QUALIFIED).StringValue;
            // When the device has no separate digital or analog supply limit, the shared VDD
            // minimum or maximum is used instead, so both rails then report the same value.
            deviceInfo.MinVdddV = device.HasResource(CyDevCatRsc.VDDDMIN_VOLTS) ? device.GetResource(CyDevCatRsc.VDDDMIN_VOLTS).DoubleValue : device.GetResource(CyDevCatRsc.VDDMIN_VOLTS).DoubleValue;
            deviceInfo.MaxVdddV = device.HasResource(CyDevCatRsc.VDDDMAX_VOLTS) ? device.GetResource(CyDevCatRsc.VDDDMAX_VOLTS).DoubleValue : device.GetResource(CyDevCatRsc.VDDMAX_VOLTS).DoubleValue;
            deviceInfo.MinVddaV = device.HasResource(CyDevCatRsc.VDDAMIN_VOLTS) ? device.GetResource(CyDevCatRsc.VDDAMIN_VOLTS).DoubleValue : device.GetResource(CyDevCatRsc.VDDMIN_VOLTS).DoubleValue;
            deviceInfo.MaxVddaV = device.HasResource(CyDevCatRsc.VDDAMAX_VOLTS) ? device.GetResource(CyDevCatRsc.VDDAMAX_VOLTS).DoubleValue : device.GetResource(CyDevCatRsc.VDDMAX_VOLTS).DoubleValue;
            // ECC is reported only when the system model implements ICyBootConfigurationQuery;
            // otherwise it is false.
            ICyBootConfigurationQuery bootModel = dwr as ICyBootConfigurationQuery;
            deviceInfo.EccEnabled = bootModel != null ? bootModel.EccEnabled : false;
            // An empty string stands for a device with no datasheet resource.
            deviceInfo.DatasheetGoLink = device.HasResource(CyDevCatRsc.DATASHEET) ? device.GetResource(CyDevCatRsc.DATASHEET).StringValue : string.Empty;
            deviceInfo.PartNumber = device.PartNumber;
            deviceInfo.PackageName = device.PinPackage.PackageName;

            return err;
        }

        /// <summary>
        /// Builds the system record from four resource models. It sorts valid system items into
        /// three labelled lists, merges flash protection rows into address runs, and adds EEPROM
        /// contents and hardware usage. It always returns Ok.
        /// </summary>
        private static CyErr GetSystemInfo(CyPrjMgmtProjectPrivoNoExe project, DralaLixProjectVariation variation, out NordaVexSystemInfo systemInfo)
        {
            CyErr err = CyErr.Ok;
            CySystemModel dwr = project.DWRMgr.GetResourceModel<CySystemModel>(CyResourceType.System);
            ICyFlashSecurityModel  flashSecurityModel = project.DWRMgr.GetResourceModel<ICyFlashSecurityModel>(CyResourceType.FlashSecurity);
            ICyEepromModel epromeModel = project.DWRMgr.GetResourceModel<ICyEepromModel>(CyResourceType.EEPROM);
            ICyChipModel chipModel = project.DWRMgr.GetResourceModel<ICyChipModel>(CyResourceType.Chip);
            CyLinkedList<CyPair<string, string>> configurationSettings = new CyLinkedList<CyPair<string, string>>();
            CyLinkedList<CyPair<string, string>> debugSettings = new CyLinkedList<CyPair<string, string>>();
            CyLinkedList<CyPair<string, string>> operatingConditions = new CyLinkedList<CyPair<string, string>>();

            foreach (CySystemDataInfo item in dwr.Data)
            {
                if (item.IsValid)
                {
                    string[] displayItems = item.DisplayInfo;
                    // DisplayInfo[0] is compared case-insensitively with three category strings,
                    // and DisplayInfo[1] becomes the label paired with the item value. Items in no
                    // category, or not valid, are dropped.
                    if (string.Compare(displayItems[0], ralrilor.DatasheetDWRConfig, true) == 0)
                    {
                        configurationSettings.AddLast(new CyPair<string, string>(displayItems[1], item.Value));
                    }
                    else if (string.Compare(displayItems[0], ralrilor.DatasheetDWRDebug, true) == 0)
                    {
                        debugSettings.AddLast(new CyPair<string, string>(displayItems[1], item.Value));
                    }
                    else if (string.Compare(displayItems[0], ralrilor.DatasheetDWRConditions, true) == 0)
                    {
                        operatingConditions.AddLast(new CyPair<string, string>(displayItems[1], item.Value));
                    }
                }
            }

            uint flashRowSize = project.SelectedDevice.DeviceParams.FlashRowSizeBytes;
            uint protectionRowSize = 0;
            uint protectionAddrStart = 0;
            CyLinkedList<NordaVexSystemInfo.ProtectionData> protectiondatas = null;
            // Consecutive rows with the same protection level are merged into one run of start
            // address, byte size and level name. For example, with a 256-byte row and levels A, A,
            // B, the runs are (0, 512, A) and (512, 256, B). Without a flash security model,
            // Protection stays null.
            if (flashSecurityModel != null)
            {
                protectiondatas = new CyLinkedList<NordaVexSystemInfo.ProtectionData>();
                Dictionary<uint, CyFlashProtectionLevel> data = flashSecurityModel.GetProtectionLevels();
                CyFlashProtectionLevel curlevel = data[0];
                for (uint i = 0; i < flashSecurityModel.NumRows; ++i)
                {
                    CyFlashProtectionLevel level = data[i];
                    if (level == curlevel)
                    {
                        // The run continues, so it grows by one row.
                        protectionRowSize += flashRowSize;
                    }
                    else
                    {
                        // A level change closes the current run; the new run starts at row i's
                        // byte address with one row already counted.
                        string levelName = flashSecurityModel.GetDisplayName(curlevel);
                        protectiondatas.AddLast(new NordaVexSystemInfo.ProtectionData(protectionAddrStart, protectionRowSize, levelName));
                        protectionAddrStart = i * flashRowSize;
                        protectionRowSize = flashRowSize;

                        curlevel = level;
                    }
                }

                // The loop only closes a run when the level changes, so the last open run is added
                // here.
                string name = flashSecurityModel.GetDisplayName(curlevel);
                protectiondatas.AddLast(new NordaVexSystemInfo.ProtectionData(protectionAddrStart, protectionRowSize, name));
            }

            systemInfo = new NordaVexSystemInfo();
            // EEPROM is null when there is no EEPROM model, an empty array when its contents are
            // not stored in the hex file, and otherwise the hex line bytes joined end to end.
            systemInfo.EEPROM = epromeModel == null ? null : epromeModel.StoreInHexFile ? Convert(epromeModel.GetHexLinesData()) : new byte[0];
            systemInfo.Protection = protectiondatas;
            systemInfo.ProjectVariation = variation;
            systemInfo.OperatingConditions = operatingConditions;
            systemInfo.ConfigurationSettings = configurationSettings;
            systemInfo.DebugSettings = debugSettings;
            // The nested usage tree from the chip model is flattened into a depth-tagged list.
            systemInfo.ResourceUsage = PopulateUsedResources(chipModel.CalculateHardwareResourceUsage().Usage);

            return CyErr.Ok;
        }

        /// <summary>
        /// Concatenates the arrays in enumeration order into one array; an empty input gives an
        /// empty array.
        /// </summary>
        private static byte[] Convert(IEnumerable<byte[]> data)
        {
            List<byte> bytes = new List<byte>();
            foreach (byte[] d in data)
            {
                bytes.AddRange(d);
            }

            return bytes.ToArray();
        }

        /// <summary>
        /// Entry point of the flattening: starts the recursion at depth 0 into a new list.
        /// </summary>
        private static CyVector<CyDatasheetResourceUsage> PopulateUsedResources(IEnumerable<CyUsedResourceData> datas)
        {
            CyVector<CyDatasheetResourceUsage> usages = new CyVector<CyDatasheetResourceUsage>();
            PopulateUsedResources(usages, datas, 0);
            return usages;
        }

        /// <summary>
        /// Depth-first, parent before children. Each parent is followed by all of its descendants,
        /// one level deeper, before its next sibling: a parent at depth 0 with two children yields
        /// entries at depths 0, 1 and 1.
        /// </summary>
        private static void PopulateUsedResources(CyVector<CyDatasheetResourceUsage> usages, IEnumerable<CyUsedResourceData> datas, int depth)
        {
            foreach (CyUsedResourceData item in datas)
            {
                usages.Add(new CyDatasheetResourceUsage(item.DisplayName, item.LogTextUsed, item.LogTextFree, item.LogTextMax, item.LogTextPercentUsed, depth));
                PopulateUsedResources(usages, item.SubData, depth + 1);
            }
        }

        /// <summary>
        /// Produces one entry per pin of the pin model's package, in package order, with port
        /// details looked up from the chip model.
        /// </summary>
        private static CyErr GetPinInfo(CyPrjMgmtProjectPrivoNoExe project, out CyVector<NordaVexPinInfo> pinsInfo)
        {
            CyErr err = CyErr.Ok;
            ICyPinModel pinModel = project.DWRMgr.GetResourceModel<ICyPinModel>(CyResourceType.Pin);
            ICyChipModel chipModel = project.DWRMgr.GetResourceModel<ICyChipModel>(CyResourceType.Chip);

            pinsInfo = new CyVector<NordaVexPinInfo>();
            CyPinPackage pinPackage = pinModel.PinPackage;
            foreach (CyPin pin in pinPackage.Pins)
            {
                string portName;
                string pinNumber;
                string portBit;
                string routingSelect;
                string adcMask;

                chipModel.GetPinDetails(pin, out portName, out pinNumber, out portBit, out routingSelect, out adcMask);

                // hasGpioPad is true when any pad is a port pin. isAssigned is true only when such
                // a pad exists and the chip model returned a null or empty port name. isDedicated
                // is true when every pad is a power or dedicated pad; LINQ All returns true for a
                // pin with no pads.
                bool hasGpioPad = pin.Pads.Any(pad => pad.IsPortPin);
                bool isAssigned = hasGpioPad && string.IsNullOrEmpty(portName);
                bool isDedicated = pin.Pads.All(pad => pad.IsPowerPad || pad.IsDedicatedPad);

                NordaVexPinInfo info = new NordaVexPinInfo(pin.Name, portName, pinNumber, portBit, routingSelect, pin.Number, adcMask, hasGpioPad, isAssigned, isDedicated, pin.IsNCPin);

                pinsInfo.Add(info);
            }

            return err;
        }

        /// <summary>
        /// Produces one entry per configurable clock ID, in the order the clock model lists them;
        /// it always returns Ok.
        /// </summary>
        private static CyErr GetClockInfo(CyPrjMgmtProjectPrivoNoExe project, out CyVector<NordaVexClockInfo> clockInfo)
        {
            CyErr err = CyErr.Ok;
            ICyClockModel dwr = project.DWRMgr.GetResourceModel<ICyClockModel>(CyResourceType.Clock);

            clockInfo = new CyVector<NordaVexClockInfo>();

            foreach (string clkID in dwr.ConfigurableClockIDs)
            {
                NordaVexClockInfo data = new NordaVexClockInfo();
                ICyClockInfoQuery query = dwr.GetClockInfoQueryByID(clkID);
                // Periods are turned into frequencies and expressed in MHz. The desired value goes
                // to DesiredFrequencyMHz and the actual value to NominalFrequencyMHz.
                CyFrequency desiredFreq = CyFrequency.PeriodToFreq(query.DesiredPeriod);
                double desiredFreqMHz = desiredFreq.GetFrequencyIn(CyFrequency.FRQ_MHZ);
                CyFrequency actualFreq = CyFrequency.PeriodToFreq(query.ActualPeriod);
                double actualFreqMHz = actualFreq.GetFrequencyIn(CyFrequency.FRQ_MHZ);

                if (query.Scope == CyClockScope.Sys)
                {
                    data.Type = SYSTEM_SCOPE;
                }
                else if (query.Scope == CyClockScope.Design)
                {
                    data.Type = DESIGNWIDE_SCOPE;
                }
                else if (query.Scope == CyClockScope.Local)
                {
                    data.Type = LOCAL_SCOPE;
                }
                else if (query.Scope == CyClockScope.Source)
                {
                    data.Type = SOURCE_SCOPE;
                }
                else
                {
                    data.Type = UNKNOWN_SCOPE;
                }
                data.Name = query.DisplayName;
                // The domain is stored as the text of its ToString value.
                data.Domain = dwr.GetClockDomain(clkID).ToString();
                data.Source = query.SrcClkName;
                data.DesiredFrequencyMHz = desiredFreqMHz;
                data.NominalFrequencyMHz = actualFreqMHz;
                data.AccuracyPlusPct = query.PlusAccuracyPercent;
                data.AccuracyMinusPct = query.MinusAccuracyPercent;
                data.StartAtReset = query.StartOnReset;
                data.IsEnabled = query.Enabled;
                clockInfo.Add(data);
            }

            return err;
        }

        /// <summary>
        /// Without an interrupt model the list is null and Ok is still returned. Otherwise
        /// processors form the outer loop, so entries are grouped by processor, and only instances
        /// assigned on that processor are included.
        /// </summary>
        private static CyErr GetInterruptInfo(CyPrjMgmtProjectPrivoNoExe project, out CyVector<NordaVexInterruptInfo> interruptInfo)
        {
            CyErr err = CyErr.Ok;
            ICyInterruptModel dwr = project.DWRMgr.GetResourceModel<ICyInterruptModel>(CyResourceType.Interrupt);

            if (dwr != null)
            {
                // The full interrupt table is fetched once and then looked up for each processor
                // and instance pair.
                Dictionary<string, Dictionary<CyDcProcessor, CyInterruptData>> interruptData = dwr.GetInterruptData();
                interruptInfo = new CyVector<NordaVexInterruptInfo>();

                foreach (CyDcProcessor proc in project.DWRMgr.SelectedDevice.UsableProcessors)
                {
                    foreach (string id in dwr.InstIDs)
                    {
                        CyInst inst = dwr.GetInstance(id);
                        CyInterruptData intrData = dwr.GetInterruptData(interruptData, proc, id);

                        if (intrData.Assigned)
                        {
                            string intrName = inst.HierName;
                            CyPriority priority = intrData.Priority;
                            int vector = intrData.Vector;
                            bool deepSleepCapable = dwr.IsDeepSleepCapable(proc, vector);

                            int intrNum = dwr.GetInterruptNumber(inst);
                            bool interruptDeepSleepCapable = dwr.IsInterruptNumberDeepSleepCapable(intrNum);

                            // The capability is encoded as 0 when the vector cannot wake from deep
                            // sleep on this processor, 1 when the vector can but the interrupt
                            // number cannot, and 2 when both can.
                            int deepSleepCapability = 0;

                            if (deepSleepCapable)
                            {
                                deepSleepCapability = interruptDeepSleepCapable ? 2 : 1;
                            }

                            interruptInfo.Add(new NordaVexInterruptInfo(intrName, proc.ToString(), priority.Priority, vector, intrNum, deepSleepCapability));
                        }
                    }
                }
            }
            else
            {
                interruptInfo = null;
            }

            return err;
        }

        /// <summary>
        /// Produces one entry per DMA instance with its hierarchical name, priority and channel;
        /// without a DMA model the list is null and Ok is returned.
        /// </summary>
        private static CyErr GetDmaInfo(CyPrjMgmtProjectPrivoNoExe project, out CyVector<NordaVexDmaInfo> dmaInfo)
        {
            CyErr err = CyErr.Ok;
            ICyDMAModel dwr = project.DWRMgr.GetResourceModel<ICyDMAModel>(CyResourceType.DMA);

            if (dwr != null)
            {
                dmaInfo = new CyVector<NordaVexDmaInfo>();

                foreach (string id in dwr.InstIDs)
                {
                    CyInst inst = dwr.GetInstance(id);

                    string dmaName = inst.HierName;
                    CyPriority priority = dwr.GetPriority(id);
                    string channel = dwr.GetChannel(id);

                    dmaInfo.Add(new NordaVexDmaInfo(dmaName, priority.Priority, channel));
                }
            }
            else
            {
                dmaInfo = null;
            }

            return err;
        }

        /// <summary>
        /// Returns null when the symbol, its parameter definitions or the named definition is
        /// missing, or when the definition has no simple type name; otherwise it returns the enum
        /// set named by that type.
        /// </summary>
        private static CySimpleEnumSet GetEnumValueSet(CySymbol sharedMaster, string paramName)
        {
            CySimpleEnumSet retVal = null;

            if (sharedMaster != null)
            {
                CyParamDefSet parms = sharedMaster.ParamDefSet;
                if (parms != null)
                {
                    CyParamDef def = parms[paramName];
                    if (def != null && def.HasSimpleTypeName())
                    {
                        retVal = sharedMaster.FindEnumSet(def.SimpleTypeName);
                    }
                }
            }

            return retVal;
        }

        /// <summary>
        /// Returns an empty string when the symbol has no parameter definitions or none with this
        /// name. Unlike GetEnumValueSet, it reads sharedMaster.ParamDefSet directly, so
        /// sharedMaster must be non-null.
        /// </summary>
        private static string GetParamDescription(CySymbol sharedMaster, string paramName)
        {
            CyParamDefSet parms = sharedMaster.ParamDefSet;
            CyParamDef def = parms == null ? null : parms[paramName];
            if (def == null)
            {
                return string.Empty;
            }

            return def.Description;
        }

        /// <summary>
        /// Builds one page record per enabled sheet of the root source schematic. Each record lists
        /// the sheet's qualifying component instances with their visible formal parameters. It
        /// always returns Ok.
        /// </summary>
        private static CyErr GetPeripheralInfo(CyFullDesign fullDesign, out CyVector<NordaVexSchematicPageInfo> peripheralInfo)
        {
            CyErr err = CyErr.Ok;

            peripheralInfo = new CyVector<NordaVexSchematicPageInfo>();

            CySchematic topLevelSchem = fullDesign.ElabRoot;
            // Follows the SourceSchematic chain from the elaborated root to the last schematic
            // that has no source; sheets and instances are taken from that one.
            while (topLevelSchem.SourceSchematic != null)
            {
                topLevelSchem = topLevelSchem.SourceSchematic;
            }

            string installLocation = CyApp.GetCurrentApp().InstallLocation;
            // Full path of the primitives library under the install location, compared as a file
            // name prefix of each symbol's file.
            string primLibName = Path.Combine(installLocation, "privono\\content\\cyprimitives\\CyPrimitives.cylib");

            CyElabInstBindContext context = fullDesign.CreateInstBindContext();

            foreach (CySheet sheet in topLevelSchem.SheetMgr.Sheets)
            {
                // Disabled sheets produce no page record at all.
                if (sheet.Disabled)
                {
                    continue;
                }

                CyLinkedList<NordaVexComponentInfo> compInfo = new CyLinkedList<NordaVexComponentInfo>();
                IEnumerable<CyInst> instances = topLevelSchem.GetInstsForSheet(sheet);
                foreach (CyInst inst in instances)
                {
                    // Instances that render as disabled are left out of the page.
                    if (CyInst.ShouldRenderDisabled(inst))
                    {
                        continue;
                    }

                    CySymbol def = inst.SharedMaster;
                    CyComponentMaster master = context.Library.GetComponentMaster(inst.ComponentName, context.ComponentSelector);
                    // Annotations are never listed, and other non-system components always are. A
                    // non-annotation system component counts only when its master has a schematic
                    // or schematic-macro representation and its name is not in any of the excluded
                    // sets listed below.
                    bool isPeripheral = !def.IsAnnotation;
                    CySystemComponents.Set set;
                    bool systemComponent = CySystemComponents.TryGetSystemComponentType(inst.ComponentName, out set);

                    if (isPeripheral && systemComponent)
                    {
                        bool isPrimLibComp = def.FileName.StartsWith(primLibName);
                        if (isPrimLibComp)
                        {
                            string name = inst.ComponentName;
                            isPeripheral = name.StartsWith("mux") || name.StartsWith("demux");
                        }
                        isPeripheral = (master.HasRepresentation(CyComponentRepTypeEnums.SCHEMATIC) || master.HasRepresentation(CyComponentRepTypeEnums.SCHEMATIC_MACRO))
                            && !CySystemComponents.IsValidSystemComponent(inst.ComponentName, CySystemComponents.Set.LOGIC_GATE, CySystemComponents.Set.CLOCK , CySystemComponents.Set.MARS_OTHER,
                            CySystemComponents.Set.VIRTUAL_MUX, CySystemComponents.Set.DMA, CySystemComponents.Set.PIN, CySystemComponents.Set.MARS_RESERVE, CySystemComponents.Set.CONSTANT_TERMINAL, CySystemComponents.Set.ANALOG_VIRTUAL_MUX);
                    }

                    if (isPeripheral)
                    {
                        CyLinkedList<NordaVexParamInfo> paraminfo = new CyLinkedList<NordaVexParamInfo>();
                        foreach (CyParam param in inst.Params)
                        {
                            // A parameter is kept only when it is formal and visible under a new
                            // binding context built for the top project.
                            if (inst.IsParamVisible(new CyElabInstBindContext(topLevelSchem.Project.Project as CyPrjMgmtProjectPrivoNoExe), param.CanonicalName, null)
                                && param.IsFormal)
                            {
                                string paramValueStr = param.ValueAsString;
                                string paramDesc = GetParamDescription(def, param.CanonicalName);
                                CySimpleEnumSet value_set = GetEnumValueSet(def, param.CanonicalName);
                                // A known enum integer is mapped back to its enum name, and that
                                // name's display name is shown when one exists. Unknown values and
                                // non-enum parameters keep their plain string value.
                                if (value_set != null && value_set.IsKnownValue(param.ValueAsInt))
                                {
                                    string back = value_set.BackMap(param.ValueAsInt);
                                    string display;
                                    paramValueStr = value_set.GetDisplayName(back, out display) ? display : back;
                                }

                                NordaVexParamInfo info = new NordaVexParamInfo(param.CanonicalName, param.DisplayName, paramValueStr, paramDesc);
                                paraminfo.AddLast(info);
                            }

                        }
                        // Only non-system components with an empty summary get the default
                        // description; system components keep their summary even when it is empty.
                        string description = def.Summary;
                        if (!systemComponent && string.IsNullOrEmpty(description))
                        {
                            description = ralrilor.CustomComponentDefaultDescription;
                        }
                        NordaVexComponentInfo dataInfo = new NordaVexComponentInfo(inst.HierName, inst.ComponentName, description, def.URL, paraminfo);
                        compInfo.AddLast(dataInfo);
                    }
                }

                // A page record is added even when no component on the sheet qualified, so its
                // list may be empty.
                peripheralInfo.Add(new NordaVexSchematicPageInfo(sheet.SheetIndex, sheet.TabName, compInfo));
            }


            return err;
        }

        /// <summary>
        /// Reads the bootloader section from the fitter data file. On any read error, the out value
        /// is null and the error is returned unchanged.
        /// </summary>
        private static CyErr GetBootloaderInfo(DralaLixProjectVariation variation, string fitterDataFile, out NordaVexBootloaderInfo bootloaderInfo)
        {
            CyErr err;
            CyBootloaderBuildData data;
            err = CyMultiArchiver.GetFileSection<CyBootloaderBuildData>(fitterDataFile, BOOTLOADER_INFO_TAG, out data);

            if (err.IsOk)
            {
                // Only LoadableAndBootloader and Launcher are marked as applications; Bootloader
                // and MultiAppBootloader are not.
                bool isApplication = (variation == DralaLixProjectVariation.LoadableAndBootloader) || (variation == DralaLixProjectVariation.Launcher);
                string checksum = data.CommunicationChecksum.ToString();

                bootloaderInfo = new NordaVexBootloaderInfo(data.Version, checksum, data.CommunicationComponent, isApplication);
            }
            else
            {
                bootloaderInfo = null;
            }

            return err;
        }

        /// <summary>
        /// Reads the bootloadable section and combines it with the bootloader data stored for this
        /// project's virtual directory. On a read error, the out value is null and the error is
        /// returned.
        /// </summary>
        private static CyErr GetBootloadableInfo(CyPrjMgmtProjectPrivoNoExe project, string fitterDataFile, out NordaVexBootloadableInfo bootloadableInfo)
        {
            CyErr err;
            CyBootloadableBuildData data;
            err = CyMultiArchiver.GetFileSection<CyBootloadableBuildData>(fitterDataFile, BOOTLOADABLE_INFO_TAG, out data);

            if (err.IsOk)
            {
                CyBootloaderData bootData = data.GetBootloaderData(project.VirtualDirectoryName);
                int imageCount = bootData.ApplicationImages;
                uint[] startAddresses = new uint[imageCount];
                uint[] reservedSize = new uint[imageCount];

                // Each application image gets its start address and reserved size from the
                // project. For example, two images fill two array slots each; zero images give
                // empty arrays.
                for (int i = 0; i < imageCount; i++)
                {
                    project.GetIndexedLoadableApplicationFlashMemoryRange(data, i, out startAddresses[i], out reservedSize[i]);
                }

                string checksum = bootData.ChecksumType.ToString();

                // The custom-address flag is the inverse of UseDefaultStartAddress, and the last
                // argument is true only when there is more than one application image.
                bootloadableInfo = new NordaVexBootloadableInfo(data.ID, data.Version, data.CustomID, !data.UseDefaultStartAddress, startAddresses, reservedSize, bootData.Size, bootData.Version, checksum, bootData.ApplicationImages > 1);
            }
            else
            {
                bootloadableInfo = null;
            }

            return err;
        }   
    }
}
