// A stand-in for the maker's parcel tool, bin/cymkparcel.exe, as the program runs it after Tools >
// Find new devices has downloaded a device parcel: `cymkparcel -install "parcel" ...`. It unpacks
// the device data of each parcel (the folder its parcel.cywcd names in <devices path="...">) into
// the user's pendingDevices folder of this release, which the program takes in at its next start.
using System;
using System.IO;
using System.IO.Compression;
using System.Reflection;
using System.Xml;

namespace WcdService
{
    public static class CyParcelInstaller
    {
        public static int Run(string[] args)
        {
            try
            {
                for (int i = 0; i + 1 < args.Length; i += 2)
                {
                    if (args[i] != "-install")
                        throw new ArgumentException("Unknown option " + args[i]);
                    Install(args[i + 1], PendingDevices());
                }
                return 0;
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("cymkparcel: " + e.Message);
                return 1;
            }
        }

        /// <summary>
        /// &lt;application data&gt;/NorleNo/&lt;major.minor&gt;/pendingDevices, the release being the
        /// program's beside this tool.
        /// </summary>
        public static string PendingDevices()
        {
            string exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "NorleNo.exe");
            Version version = AssemblyName.GetAssemblyName(exe).Version;
            return Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "NorleNo"),
                Path.Combine(version.Major + "." + version.Minor, "pendingDevices"));
        }

        public static void Install(string parcel, string target)
        {
            using (ZipArchive zip = ZipFile.OpenRead(parcel))
            {
                ZipArchiveEntry description = zip.GetEntry(CyWcdServiceStandIn.ParcelFile);
                if (description == null)
                    throw new InvalidDataException(parcel + " holds no " + CyWcdServiceStandIn.ParcelFile + ".");
                XmlDocument doc = new XmlDocument();
                using (Stream s = description.Open())
                    doc.Load(s);
                foreach (XmlElement devices in doc.GetElementsByTagName("devices", doc.DocumentElement.NamespaceURI))
                {
                    string prefix = devices.GetAttribute("path").Replace('\\', '/').TrimEnd('/') + "/";
                    if (Directory.Exists(target))
                        Directory.Delete(target, true);
                    foreach (ZipArchiveEntry entry in zip.Entries)
                    {
                        if (!entry.FullName.StartsWith(prefix, StringComparison.Ordinal) || entry.Name.Length == 0)
                            continue;
                        string file = Path.Combine(target, entry.FullName.Substring(prefix.Length).Replace('/', Path.DirectorySeparatorChar));
                        Directory.CreateDirectory(Path.GetDirectoryName(file));
                        entry.ExtractToFile(file, true);
                    }
                }
            }
        }
    }
}
