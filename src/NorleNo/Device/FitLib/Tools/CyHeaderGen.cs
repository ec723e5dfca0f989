/*
 * Builds a dictionary of macro names and values that is used in generated header code. It holds
 * the tool's version string, the project name, the headers each resource model contributes, IP
 * block version macros and chip identification macros. GenerateFitterHeader wraps the result in a
 * read-only CyReadonlyCodeGenDict. Every helper writes into the same dictionary with Add, which
 * throws on a duplicate key, so no two steps may produce the same macro name.
 */
using System;
using System.Collections.Generic;
using NorleNo.Common.ProjMgmt.Model;
using NorleNo.Common.Db.DeviceDb.Catalog;
using System.Globalization;
using NorleNo.Device.FitLib.Models;
using NorleNo.Common.Base;


namespace NorleNo.Device.FitLib.Tools
{
    /// <summary>
    /// This class is responsible for generating the header information
    /// that goes into various parts of the generated code.
    /// </summary>
    public static class CyHeaderGen
    {
        /// <summary>
        /// Takes the device from the project's selected device and the models from its DWR manager,
        /// then freezes the filled dictionary.
        /// </summary>
        public static CyReadonlyCodeGenDict GenerateFitterHeader(CyPrjMgmtProjectPrivoNoExe proj)
        {
            Dictionary<string, string> cgDict = new Dictionary<string, string>();
            AddCommonHeaders(proj, proj.SelectedDevice, proj.DWRMgr.AllModels, cgDict);
            return new CyReadonlyCodeGenDict(cgDict);
        }

        /// <summary>
        /// proj may be null, in which case CY_PROJECT_NAME is skipped. device must not be null
        /// because the chip info step reads its hardware die and marketing series.
        /// </summary>
        public static void AddCommonHeaders(CyPrjMgmtProjectPrivoNoExe proj, ICyDcDevice device, IEnumerable<ICyResourceModel> models,
                                            Dictionary<string, string> cgDict)
        {
            // The value is wrapped in double quotes so the macro expands to a C string literal.
            cgDict.Add("CY_VERSION", "\"" + CyApp.GetCurrentApp().AppMarketingProductNameWithVersion + "\"");
            if (proj != null)
            {
                cgDict.Add("CY_PROJECT_NAME", "\"" + proj.DisplayName + "\"");
            }

            GenerateDWRModelData(models, cgDict);

            // Don't generate these macros for drivers with the new ADD
            if (!CyDcUtils.UsesDriverStyleApis(device))
            {
                GenerateIPBlockMacros(device, cgDict);
            }
            GenerateChipInfoHeaders(device, cgDict);
        }

        /// <summary>
        /// UNKNOWN takes 0u, so families and members are numbered from 1 in catalog order. For
        /// example, families A and B become CYDEV_CHIP_FAMILY_A = 1u and CYDEV_CHIP_FAMILY_B = 2u.
        /// The USED macros hold another macro's name rather than a number.
        /// </summary>
        private static void GenerateChipInfoHeaders(ICyDcDevice device, Dictionary<string, string> cgDict)
        {
            const string chipjtagID = "CYDEV_CHIP_JTAG_ID";
            const string chipRevisionPrefix = "CYDEV_CHIP_REVISION_";
            const string chipFamilyPrefix = "CYDEV_CHIP_FAMILY_";
            const string chipMemberPrefix = "CYDEV_CHIP_MEMBER_";

            int familyCount = 1;
            int memberCount = 1;
            cgDict.Add(chipFamilyPrefix + "UNKNOWN", "0u");
            cgDict.Add(chipMemberPrefix + "UNKNOWN", "0u");

            {
                CyDcPlugin plugin = CyDcPlugin.GetAppPlugin();
                ICyDcCatalog catalog = plugin.DeviceCatalog;
                foreach (ICyDcMarketingFamily family in catalog.MarketingFamilies)
                {
                    cgDict.Add(chipFamilyPrefix + family.LegacyName.ToUpper(), string.Format("{0}u", familyCount));
                    familyCount++;
                }
                foreach (ICyDcHardwareArchitecture arch in catalog.HardwareArchitectures)
                {
                    foreach (ICyDcHardwareDie die in arch.HardwareDies)
                    {
                        string chipMemberStr = chipMemberPrefix + die.MemberName.ToUpper();
                        // A member name that is shared by dies in several architectures is
                        // numbered once. Only the first die met with that name supplies the
                        // revision macros.
                        if (!cgDict.ContainsKey(chipMemberStr))
                        {
                            cgDict.Add(chipMemberStr, string.Format("{0}u", memberCount));
                            memberCount++;
                            foreach (CyDcSiliconRev rev in die.SiliconRevisions)
                            {
                                cgDict.Add(chipRevisionPrefix + die.MemberName.ToUpper() + "_" + rev, string.Format("{0}u", die.GetSiliconRevMapping(rev)));
                            }
                        }
                    }
                }
            }

            ICyDcHardwareDie hardwareDie = device.HardwareDie;
            {
                string family = device.MarketingSeries.MarketingFamily.LegacyName;
                cgDict.Add(chipFamilyPrefix + "USED", chipFamilyPrefix + family.ToUpper());
                cgDict.Add(chipMemberPrefix + "USED", chipMemberPrefix + hardwareDie.MemberName.ToUpper());
                // The key is built the same way as the revision keys above. The value therefore
                // names one of those macros when the device's member and revision were listed in
                // the catalog.
                cgDict.Add(chipRevisionPrefix + "USED", chipRevisionPrefix + hardwareDie.MemberName.ToUpper() + "_" + device.Revision);  // Revision property gives the silicon revision of the device

                // X8 pads to eight uppercase hex digits, so 0x1A2B becomes 0x00001A2Bu.
                cgDict.Add(chipjtagID, string.Format("0x{0:X8}u", device.GetSiliconID()));
            }
        }

        /// <summary>
        /// Emits CYIPBLOCK_&lt;type&gt;_VERSION only for block types that have at least one
        /// instance and a version other than -1. A null device or null block info adds nothing.
        /// </summary>
        private static void GenerateIPBlockMacros(ICyDcDevice dev, Dictionary<string, string> cgDict)
        {
           
            if (dev != null)
            {
                ICyDcIPBlockInfo ipBlockInfo = dev.IpBlocks;

                if (ipBlockInfo != null)
                {
                    foreach (string ipBlockType in ipBlockInfo.IPBlockTypes)
                    {
                        ICyHardwareIPBlock info = ipBlockInfo.GetIPBlockInfo(ipBlockType);

                        if (0 != info.DeviceCount && -1 != info.Version)
                        {
                            string macroName = CyBasic.MakeStringValidCCppIdentifier(string.Format(CultureInfo.InvariantCulture,
                                "CYIPBLOCK_{0}_VERSION", info.IPType));
                            string macroValue = info.Version.ToString(CultureInfo.InvariantCulture);

                            cgDict.Add(macroName, macroValue);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Copies the headers of every model in order, so two models that emit the same key make
        /// Add throw.
        /// </summary>
        private static void GenerateDWRModelData(IEnumerable<ICyResourceModel> models, Dictionary<string, string> cgDict)
        {
            foreach (ICyResourceModel mod in models)
            {
                foreach (KeyValuePair<string, string> kv in mod.GetHeaders())
                {
                    cgDict.Add(kv.Key, kv.Value);
                }
            }
        }
    }
}
