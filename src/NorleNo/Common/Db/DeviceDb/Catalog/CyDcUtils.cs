/*
 * Extension methods and helpers that classify a catalog device by comparing its hardware
 * architecture name, die name or part number with fixed strings. They also map processor and
 * flash-protection enum values to Resource1 text and pick the marketing container a device is
 * grouped under. The catalog is looked up through the application plugin on each access of
 * DeviceCatalog. GetMemSizeInBytes turns a kilobyte resource into a byte count using the IsUint
 * and IsDouble checks of CyDcResource. AllPrimaryContainersWithDevices walks the whole catalog to
 * collect the distinct containers that GetPrimaryContainer returns.
 */
using System;
using System.Collections.Generic;
using NorleNo.Common.Base;

namespace NorleNo.Common.Db.DeviceDb.Catalog
{
    public static class CyDcUtils
    {
        public static ICyDcCatalog DeviceCatalog
        {
            // Not cached: each read asks the application plugin again, so it follows whatever
            // catalog the plugin holds at that moment.
            get { return CyDcPlugin.GetAppPlugin().DeviceCatalog; }
        }

        #region Architectures

        // String constants defined in vendor-db-functions.json, if any of the below
        // ARCHITECTURE_NAME_X constants is not EXACTLY equal to the "Name" from vendor-db-functions.json file
        // then the failure will occur on devices filtering.
        public const string ARCHITECTURE_NAME_P35 = "P35";
        public const string ARCHITECTURE_NAME_M0S8 = "M0S8";
        public const string ARCHITECTURE_NAME_MXS40 = "MxS40";
        public const string ARCHITECTURE_NAME_FM0P = "FM0p";
        public const string ARCHITECTURE_NAME_FM3 = "FM3";
        public const string ARCHITECTURE_NAME_FM4 = "FM4";

        /// <summary>
        /// True when any of the three FM architecture checks matches.
        /// </summary>
        public static bool IsFM(this ICyDcDevice device)
        {
            return IsFM0(device) || IsFM3(device) || IsFM4(device);
        }

        public static bool IsP35(this ICyDcDevice device)
        {
            // String == is an ordinal, case-sensitive comparison, so the architecture name must
            // match the constant character for character; "mxs40" would not match
            // ARCHITECTURE_NAME_MXS40. The other architecture checks below work the same way.
            return device.HardwareDie.HardwareArchitecture.Name == ARCHITECTURE_NAME_P35;
        }

        public static bool IsM0S8(this ICyDcDevice device)
        {
            return device.HardwareDie.HardwareArchitecture.Name == ARCHITECTURE_NAME_M0S8;
        }

        public static bool IsMxS40(this ICyDcDevice device)
        {
            return device.HardwareDie.HardwareArchitecture.Name == ARCHITECTURE_NAME_MXS40;
        }

        public static bool IsFM0(this ICyDcDevice device)
        {
            return device.HardwareDie.HardwareArchitecture.Name == ARCHITECTURE_NAME_FM0P;
        }

        public static bool IsFM3(this ICyDcDevice device)
        {
            return device.HardwareDie.HardwareArchitecture.Name == ARCHITECTURE_NAME_FM3;
        }

        public static bool IsFM4(this ICyDcDevice device)
        {
            return device.HardwareDie.HardwareArchitecture.Name == ARCHITECTURE_NAME_FM4;
        }
        #endregion

        #region Processors

        public static string GetProcessorName(CyDcProcessorType processor)
        {
            switch (processor)
            {
                case CyDcProcessorType.DP8051:
                    return Resource1.dp8051;

                case CyDcProcessorType.CortexM0:
                    return Resource1.arm_cm0;

                case CyDcProcessorType.CortexM0p:
                    return Resource1.arm_cm0_plus;

                case CyDcProcessorType.CortexM3:
                    return Resource1.arm_cm3;

                case CyDcProcessorType.CortexM4:
                    return Resource1.arm_cm4;

                case CyDcProcessorType.CortexM7:
                    return Resource1.arm_cm7;

                // NoTarget and any value not listed fall through to the enum's own name instead of
                // a Resource1 string.
                case CyDcProcessorType.NoTarget:
                default:
                    return processor.ToString();
            }
        }

        #endregion

        #region PrivoNo Dice and families

        // String constants defined in vendor-db-functions.json, if any of the below
        // DIE_NAME_X constants is not EXACTLY equal to the "Name" from vendor-db-functions.json file
        // then the failure will occur on devices filtering.
        public const string DIE_NAME_PRIVONO3 = "Leopard";
        public const string DIE_NAME_PRIVONO5 = "PrivoNo5LP";
        public const string DIE_NAME_GEN4 = "TMA4";
        public const string DIE_NAME_PRIVONO4A = "PrivoNo4A";

        public const string FAMILY_NAME_PRIVONO4_GEN4 = "CY8CTMA4";
        public const string PART_FAMILY_PRIVONO3_CY8C32 = "CY8C32";
        public const string PART_FAMILY_PRIVONO3_CY8C34 = "CY8C34";

        public static bool IsPrivoNo3(this ICyDcDevice device)
        {
            // Die checks compare HardwareDie.Name with ordinal, case-sensitive equality.
            // IsPrivoNo4ABLE and IsPreHobto also use literal die names that are not held in
            // constants.
            return device.HardwareDie.Name == DIE_NAME_PRIVONO3;
        }

        public static bool IsPrivoNo5(this ICyDcDevice device)
        {
            return device.HardwareDie.Name == DIE_NAME_PRIVONO5;
        }

        public static bool IsPrivoNo4Gen4(this ICyDcDevice device)
        {
            return device.HardwareDie.Name == DIE_NAME_GEN4;
        }

        public static bool IsPrivoNo4A(this ICyDcDevice device)
        {
            return device.HardwareDie.Name == DIE_NAME_PRIVONO4A;
        }

        public static bool IsPrivoNo4ABLE(this ICyDcDevice device)
        {
            return device.HardwareDie.Name == "PrivoNo4ABLE";
        }

        public static bool IsPreHobto(this ICyDcDevice device)
        {
            // True for FM and P35 architectures and for the TMA4, PrivoNo4A and PrivoNo4U dies.
            return IsFM(device) || IsP35(device) || device.HardwareDie.Name == DIE_NAME_GEN4
                                || device.HardwareDie.Name == DIE_NAME_PRIVONO4A
                                || device.HardwareDie.Name == "PrivoNo4U";
        }

        public static bool IsFAKE(this ICyDcDevice device)
        {
            // Substring test anywhere in the part number, case-sensitive, so "FAKE" can appear as
            // a prefix, a suffix or in the middle; "fake" does not match.
            return device.PartNumber.Contains("FAKE");
        }

        public static bool IsPSVP(this ICyDcDevice device)
        {
            return device.PartNumber.Contains("PSVP");
        }

        #endregion

        #region APIs

        public const string PDL_FM4_TYPE3 = "PDL_FM4_TYPE3";
        
        public static bool UsesDriverStyleApis(this ICyDcDevice device)
        {
            // True for every FM architecture and for MxS40; all other architectures return false.
            return IsFM(device) || IsMxS40(device);
        }

        #endregion

        #region Flash protection (security)

        public static string GetFlashSecurityName(CyFlashProtectionLevel level)
        {
            switch (level)
            {
                case CyFlashProtectionLevel.Unprotected:
                    return Resource1.FS_UnprotectedName;
                case CyFlashProtectionLevel.ReadProtected:
                    return Resource1.FS_FactoryUpgradeName;
                case CyFlashProtectionLevel.DisableExternalWrite:
                    return Resource1.FS_FieldUpgradeName;
                case CyFlashProtectionLevel.DisableInternalWrite:
                    return Resource1.FS_FullProtectionName;
                // Any level not listed, including an integer cast to the enum, yields an empty
                // string instead of an exception.
                default:
                    return String.Empty;
            }
        }
        #endregion

        #region GUI Categories

        public static ICyDcContainer GetPreferredMarketingCategory(this ICyDcDevice device)
        {
            // Shows the series unless its family asks to hide series, in which case the family
            // stands in. GetPrimaryContainer below applies the same rule.
            if (!device.MarketingSeries.MarketingFamily.ShyAwayFromShowingSeries)
            {
                return device.MarketingSeries;
            }
            return device.MarketingSeries.MarketingFamily;
        }

        #endregion GUI Categories

        public static uint GetMemSizeInBytes(this ICyDcDevice dev, CyDevCatRsc rsc)
        {
            // Starts at zero, so a missing resource, or one whose text is neither an unsigned
            // integer nor a double, yields 0 bytes.
            uint numBytes = 0;
            var res = dev.GetResource(rsc);
            if (res != null)
            {
                // IsUint is tried first so that whole numbers stay in integer arithmetic; "256"
                // gives 256 × 1024 = 262144.
                if (res.IsUint)
                {
                    numBytes = res.UintValue * 1024;
                }
                else if (res.IsDouble)
                {
                    // Fractional sizes take the double path, and the cast truncates: "0.5" gives
                    // 512, and "1.3" gives 1331.2, which is stored as 1331.
                    numBytes = (uint)(res.DoubleValue * 1024.0);
                }
            }

            return numBytes;
        }

        public static IEnumerable<ICyDcContainer> AllPrimaryContainersWithDevices
        {
            get
            {
                // The hash set drops repeats, so a container shared by many devices appears once,
                // and a container with no device never appears. The set is rebuilt by enumerating
                // every catalog device on each read.
                HashSet<ICyDcContainer> cats = new HashSet<ICyDcContainer>();           
                foreach (ICyDcDevice device in DeviceCatalog.GetDevices())
                {
                    ICyDcContainer cat = GetPrimaryContainer(device);
                    cats.Add(cat);
                }

                return cats;
            }
        }

        public static ICyDcContainer GetPrimaryContainer(this ICyDcDevice device)
        {
            if (!device.MarketingSeries.MarketingFamily.ShyAwayFromShowingSeries)
            {
                return device.MarketingSeries;
            }
            else
            {
                return device.MarketingSeries.MarketingFamily;
            }
        }

        public static bool IsUdbArrayHidden(this ICyDcDevice device)
        {
            // Compares the device's silicon revision with the NO_UDB value and nothing else.
            return device.Revision == CyDcSiliconRev.NO_UDB;
        }
    }
}
