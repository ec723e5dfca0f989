using System;
using System.IO;
using System.Linq;
using Microsoft.Win32;
using NorleNo.Common.Base;
using NorleNo.Common.Db.DeviceDb.Catalog;

namespace NorleNo.Common.ProjMgmt.IDE
{
    /// <summary>
    /// Where a uVision installation is and which version it is.
    /// </summary>
    public class CyUVisionPathInfo
    {
        /// <summary>
        /// The installation folder (the one holding UV4\).
        /// </summary>
        public string Path { get; private set; }
        public CyVersion Version { get; private set; }

        public CyUVisionPathInfo(string path, CyVersion version)
        {
            Path = path;
            Version = version;
        }
    }

    /// <summary>
    /// Finds the uVision installation for a processor: the C51 product for the 8051, MDK for ARM,
    /// as the installer records them in the registry (HKLM\SOFTWARE\Keil\Products\C51 or MDK, values
    /// Path and Version).
    /// </summary>
    public static class CyUVisionInfo
    {
        private const string ProductsKey = @"SOFTWARE\Keil\Products\";
        private const string UVisionExe = @"UV4\Uv4.exe";

        private static string ProductFor(CyDcProcessorType type)
        {
            return type == CyDcProcessorType.DP8051 ? "C51" : "MDK";
        }

        /// <summary>
        /// The installation for the processor, or null when none is installed.
        /// </summary>
        public static CyUVisionPathInfo GetUVisionInstallPath(CyDcProcessorType type)
        {
            foreach (string root in new[] { ProductsKey, @"SOFTWARE\Wow6432Node\Keil\Products\" })
            {
                using (RegistryKey key = Registry.LocalMachine.OpenSubKey(root + ProductFor(type)))
                {
                    if (key == null)
                        continue;
                    string path = key.GetValue("Path") as string;
                    if (string.IsNullOrEmpty(path))
                        continue;
                    // Path names the product folder (C51 or ARM): the installation is its parent.
                    string installDir = Directory.GetParent(path.TrimEnd('\\', '/')) != null
                        ? Directory.GetParent(path.TrimEnd('\\', '/')).FullName : path;
                    string versionText = (key.GetValue("Version") as string ?? "0.0").TrimStart('V', 'v');
                    return new CyUVisionPathInfo(installDir, CyVersion.Create(versionText));
                }
            }
            return null;
        }

        /// <summary>
        /// The uVision program of the installation for the processor.
        /// </summary>
        public static CyRsltOrErr<CyUVisionPathInfo> GetUVisionExePath(CyDcProcessorType type)
        {
            CyUVisionPathInfo info = GetUVisionInstallPath(type);
            if (info == null)
                return new CyRsltOrErr<CyUVisionPathInfo>(new CyErr(CyPrjMgmtResource.UVisionNotFound));
            string exe = System.IO.Path.Combine(info.Path, UVisionExe);
            if (!File.Exists(exe))
                return new CyRsltOrErr<CyUVisionPathInfo>(new CyErr(CyPrjMgmtResource.UVisionNotFound));
            return new CyRsltOrErr<CyUVisionPathInfo>(new CyUVisionPathInfo(exe, info.Version));
        }

        /// <summary>
        /// The name the programmer's uVision driver is registered under.
        /// </summary>
        public const string DRIVER_DISPLAY_NAME = "MiniProg Debugger";

        /// <summary>
        /// The version of the installed MDK (ARM) product, or null when there is none.
        /// </summary>
        public static CyVersion GetMDKVersion()
        {
            CyUVisionPathInfo info = GetUVisionInstallPath(CyDcProcessorType.Arm);
            return info != null ? info.Version : null;
        }

        /// <summary>
        /// Where the uVision driver of that name is in the installation (bin folder), as a path
        /// the driver list of uVision takes ("path(display name)").
        /// </summary>
        public static void CalculateDriverPath(CyPathUtil pathUtil, string driver, string displayName, out string dest)
        {
            string path = System.IO.Path.Combine(System.IO.Path.Combine(CyApp.GetCurrentApp().InstallLocation, "bin"), driver);
            dest = string.Format("{0}({1})", CyPathUtil.MakeSlashesUniform(path), displayName);
        }

        /// <summary>
        /// Whether the programmer's driver is registered in the installation's TOOLS.INI;
        /// driverInstallPath is the installation folder, null when uVision is not installed.
        /// </summary>
        public static bool MiniProgHasBeenRegistered(CyDcProcessorType type, out string driverInstallPath)
        {
            CyUVisionPathInfo info = GetUVisionInstallPath(type);
            driverInstallPath = info != null ? info.Path : null;
            string toolsIni = info != null ? System.IO.Path.Combine(info.Path, "TOOLS.INI") : null;
            return toolsIni != null && File.Exists(toolsIni) &&
                File.ReadAllLines(toolsIni).Any(l => l.IndexOf("MiniProg", StringComparison.OrdinalIgnoreCase) >= 0);
        }
    }

    /// <summary>
    /// Adds the device database of this program to the CDB list of uVision's TOOLS.INI, so uVision
    /// knows the devices of exported projects.
    /// </summary>
    public class CyuVisionCDBRegister
    {
        private const string CdbSection = "[UV2]";
        private readonly CyDcProcessorType m_type;

        public CyuVisionCDBRegister(CyDcProcessorType type)
        {
            m_type = type;
        }

        /// <summary>
        /// The device database of the installation (dev/uv/devices.cdb).
        /// </summary>
        public static string GetPSoCCDBPath()
        {
            return Path.Combine(Path.Combine(Path.Combine(CyApp.GetCurrentApp().InstallLocation, "dev"), "uv"), "devices.cdb");
        }

        public CyErr RegisterDeviceDatabase()
        {
            CyUVisionPathInfo info = CyUVisionInfo.GetUVisionInstallPath(m_type);
            if (info == null)
                return new CyErr(CyPrjMgmtResource.UVisionNotFound);

            string toolsIni = Path.Combine(info.Path, "TOOLS.INI");
            string cdb = GetPSoCCDBPath();
            try
            {
                var lines = File.Exists(toolsIni) ? File.ReadAllLines(toolsIni).ToList() : new System.Collections.Generic.List<string>();
                if (lines.Any(l => l.IndexOf(cdb, StringComparison.OrdinalIgnoreCase) >= 0))
                    return CyErr.Ok;

                int section = lines.FindIndex(l => l.Trim().Equals(CdbSection, StringComparison.OrdinalIgnoreCase));
                if (section < 0)
                {
                    lines.Add(CdbSection);
                    section = lines.Count - 1;
                }
                int count = lines.Count(l => l.TrimStart().StartsWith("CDB", StringComparison.OrdinalIgnoreCase));
                lines.Insert(section + 1, string.Format("CDB{0}={1} ({2})", count, cdb, System.Windows.Forms.Application.ProductName));
                File.WriteAllLines(toolsIni, lines);
                return CyErr.Ok;
            }
            catch (Exception ex)
            {
                return new CyErr(ex.Message);
            }
        }
    }
}
