/*
 * Registers a helper with the hidden automation host under a fixed name and finds it again through
 * the current app domain's data slot. Its public methods wrap static workers in SafeCall or
 * SafeCallCustom. Together they write PDSC XML into a string, build pack-relative paths for
 * examples and datasheets, collect static libraries and application files of a design project,
 * copy design files for each kit example, verify a PDSC file and create the pack file. A CyDfpKit
 * owns its CyDfpExample objects, creates each one through AddExample, and exposes them through a
 * read-only view over that same list.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.IO;
using NorleNo.Framework;
using NorleNo.JalneMex;
using NorleNo.Common.ProjMgmt.Model;
using NorleNo.Common.Base;
using System.Xml;

namespace NorleNo.Common.ProjMgmt.IDE.CmsisPack
{
    /// <summary>
    /// This class contains APIs that will be needed by the DFP Exporter (CmsisPackExporter.detag)
    /// </summary>
    public class CyDfpHelper : CyAutoBase
    {
        /// <summary>
        /// Register stores the instance under this key and GetAppPlugin looks it up with it, so
        /// both must keep the same value.
        /// </summary>
        const string NAME = "UV5_DFP_HELPER";

        internal static void Register()
        {
            WellaTo.MainFramework.AutomationHost.Hidden.Register(NAME, new CyDfpHelper());
        }

        public static CyDfpHelper GetAppPlugin()
        {
            // The object stored in the app domain slot must be a CyAutoHiddenApis for this cast to
            // succeed.
            var apis = (CyAutoHiddenApis)AppDomain.CurrentDomain.GetData("CY_AUTOMATION_HIDDEN");
            var api = apis.GetHiddenAutomationApi<CyDfpHelper>(NAME);

            return api;
        }

        static XmlWriter GetXmlWriter(out StringWriter str)
        {
            // The StringWriter goes back through the out parameter so the caller can read the text
            // after the XmlWriter is disposed.
            str = new StringWriter();
            var settings = new XmlWriterSettings();
            // UTF8Encoding(false) is set so that no byte order mark is emitted; the output is
            // indented with two spaces.
            settings.Encoding = new UTF8Encoding(false);
            settings.Indent = true;
            settings.IndentChars = "  ";

            var output = XmlWriter.Create(str, settings);
            return output;
        }

        public string GeneratePDSC(CyPackName dfpName, IEnumerable<CyReadOnlyPair<string, CyPackName>> kitExamples, IEnumerable<CyDfpKit> kits)
        {
            return SafeCallCustom(() => _GeneratePDSC(dfpName, kitExamples, kits));
        }

        static string _GeneratePDSC(CyPackName dfpName, IEnumerable<CyReadOnlyPair<string, CyPackName>> kitExamples, IEnumerable<CyDfpKit> kits)
        {
            StringWriter str;
            // The using block disposes, and so flushes, the XmlWriter before str.ToString runs;
            // reading earlier could miss buffered output.
            using (XmlWriter output = GetXmlWriter(out str))
            {
                CyPackXmlGenerator.GeneratePdsc(output, dfpName, kitExamples, kits);
            }

            return str.ToString();
        }

        /// <summary>
        /// Given the project's source path, compute the relative path where the example project will appear in the pack
        /// </summary>
        /// <param name="prjPath">absolute path to the personality file</param>
        /// <returns>Relative path where the example would be found in the CmsisPack</returns>
        public string GetExamplePackPath(string prjPath)
        {
            var prj = CySysPath.Convert(prjPath);
            // If the path cannot be converted, the method returns an empty string.
            if (prj.IsOk)
            {
                //Examples will reside under Examples/{Device Family}/{KitName}/{PrjName}
                var path = CySysPath.Convert("Examples")
                                    .Value.Append(prj.Value.DirectoryName
                                                     .DirectoryName
                                                     .DirectoryName
                                                     .FileName)
                                    .Value.Append(prj.Value.DirectoryName
                                                     .DirectoryName
                                                     .FileName)
                                    .Value.Append(prj.Value.DirectoryName
                                                     .FileName);
                return path.Value.ToString();
            }

            return string.Empty;
        }
        public string GetDatasheetPackPath(string prjPath, string pdfPack)
        {
            // The datasheet file name goes inside the example folder. If GetExamplePackPath
            // returned empty, Path.Combine yields just the file name, e.g. "ds.pdf".
            string datasheetPackPath = Path.Combine(GetExamplePackPath(prjPath), Path.GetFileName(pdfPack));

            return datasheetPackPath;
        }

        public IEnumerable<string> GetStaticLibraries(ICyAutoPmDsnPrj dsn, string toolchainName)
        {
            return SafeCallCustom(() =>
                {
                    // dsn must be a CyAutoPmDsnPrj whose project is a CyPrjMgmtProjectPrivoNoExe.
                    // With any other types the as casts give null, and the member access that
                    // follows throws inside SafeCallCustom.
                    var prj = dsn as CyAutoPmDsnPrj;
                    var privono = prj.GetProject() as CyPrjMgmtProjectPrivoNoExe;
                    return CyPackUtils.GetStaticLibraries(privono, CyPackUtils.GetContext(toolchainName, null));
                });
        }

        #region Pack API

        /// <summary>
        /// Copy all bootable design files for all indicated kits and their examples into the indicated pack path
        /// </summary>
        /// <param name="packRoot">Root path of where to place files</param>
        /// <param name="kits">Kits and their examples whose design should be incorporated into the pack</param>
        /// <returns>Error status of the copy</returns>
        public CyAutoErr CopyAllDesignsFiles(string packRoot, IEnumerable<CyDfpKit> kits)
        {
            return SafeCall(() => _CopyAllDesignsFiles(packRoot, kits));
        }

        static CyAutoErr _CopyAllDesignsFiles(string packRoot, IEnumerable<CyDfpKit> kits)
        {
            // err starts as Ok, so an empty kits list or kits with no examples report success.
            CyErr err = CyErr.Ok;
            var man = CyPrjMgmtPrjFactory.GetAppPlugin();
            foreach (var kit in kits)
            {
                foreach (var ex in kit.Examples)
                {
                    var prj = man.GetProjectInstance(ex.ProjectSrcPath, false);
                    if (prj.IsOk)
                    {
                        var privono = prj.Value as CyPrjMgmtProjectPrivoNoExe;
                        var name = privono.DisplayName;
                        // The whole kits collection is passed, not only the current kit.
                        err = CyPackUtils.CopyAllDesignFilesDfp(packRoot, name, privono, kits); 
                    }

                    // The first failure ends the copy for all kits and is reported.
                    if (prj.IsNotOk)
                    {
                        err = prj.Error;
                    }
                    if (err.IsNotOk)
                    {
                        return CyAutoHost.CreateAutoErr(err);
                    }
                }
            }

            // This line is reached only when every example succeeded or none existed, so err is Ok
            // here.
            return CyAutoHost.CreateAutoErr(err);
        }
        #endregion


        public CyAutoErr VerifyPdscFile(string pdscPath)
        {
            return SafeCall(() => 
                {
                    // The CyErr from verification is turned into the automation error type that
                    // callers of this helper receive.
                    var err = CyPackUtils.VerifyPdscFile(pdscPath);
                    return CyAutoHost.CreateAutoErr(err);
                });
        }

        public CyAutoErr CreatePackFile(string packRoot, string dst, CyPackName name)
        {
            return SafeCall(() =>
                {
                    // Packing runs inside SafeCall, so an exception becomes an error result
                    // instead of escaping to the caller.
                    var err = CyPackUtils.CreatePackFileDfp(packRoot, dst, name);
                    return CyAutoHost.CreateAutoErr(err);
                });
        }

        public IEnumerable<string> GetApplicationFiles(ICyAutoPmDsnPrj dsn)
        {
            return SafeCallCustom(() =>
                {
                    // The same type requirements as in GetStaticLibraries apply here.
                    var prj = dsn as CyAutoPmDsnPrj;
                    var privono = prj.GetProject() as CyPrjMgmtProjectPrivoNoExe;
                    return CyIDEExportManager.GetAppFiles(privono, null);
                });
        }
    }

    public class CyDfpExample : MarshalByRefObject
    {
        public override object InitializeLifetimeService()
        {
            // Returning null gives the remoting object an unlimited lease, so its proxy stays
            // usable while it is held.
            return null;
        }
        
        public readonly CyDfpKit Kit;
        public readonly string Name;
        public readonly string RealPrivoNoPartNumber;
        public readonly string Folder;
        public readonly string Datasheet;
        public readonly string Description;
        public readonly string EnvironmentName;
        public readonly string EnvironmentLoad;
        public readonly string ProjectSrcPath;
        /// <summary>
        /// Unlike the other fields this one is not readonly. The constructor copies libs into a new
        /// list, so later changes to the caller's sequence do not show here.
        /// </summary>
        public ReadOnlyCollection<string> StaticLibraries;

        public CyDfpExample(CyDfpKit kit, string partName, string prjPackPath, string dsPackPath, IEnumerable<string> libs)
        {
            Kit = kit;
            // Name is the project file name without extension, e.g. PrjC for
            // Examples\FamA\KitB\PrjC.cyprj; Folder is then Examples\{kit name}\PrjC.
            Name = Path.GetFileNameWithoutExtension(prjPackPath);
            RealPrivoNoPartNumber = partName;
            Folder = Path.Combine("Examples", kit.Name, Name);
            Datasheet = dsPackPath;
            Description = string.Format("Example {0} for kit {1}.", Name, kit.Name);
            EnvironmentName = "uv";
            // Only the extension changes and the directory is kept: ...\PrjC.cyprj becomes
            // ...\PrjC.gpdsc.
            EnvironmentLoad = Path.ChangeExtension(prjPackPath, ".gpdsc");
            ProjectSrcPath = prjPackPath;
            StaticLibraries = new ReadOnlyCollection<string>(new List<string>(libs));
        }
    }

    public class CyDfpKit : MarshalByRefObject
    {
        public override object InitializeLifetimeService()
        {
            return null;
        }

        public readonly string Name;
        public readonly string Doc;
        public readonly string Description;
        public readonly string VendorId;
        public readonly string VendorName;
        /// <summary>
        /// InternalExamples backs the Examples view, so each AddExample shows up in Examples at
        /// once while outside code cannot change the list.
        /// </summary>
        private readonly List<CyDfpExample> InternalExamples;
        public readonly ReadOnlyCollection<CyDfpExample> Examples;

        public CyDfpKit(ICyAutoPmKit kit)
        {
            InternalExamples = new List<CyDfpExample>();
            // The list must exist before it is wrapped, which is why it is created first.
            Examples = new ReadOnlyCollection<CyDfpExample>(InternalExamples);
            Name = kit.Name;
            Doc = kit.DocFile;
            Description = kit.Name;
            VendorId = "Galdenia:19";
            VendorName = "Galdenia";
        }

        /// <summary>
        /// When examples exist, the result has one more entry than Examples: the first example's
        /// part number, then one pack device name per example. With two examples this gives [part0,
        /// dev(ex0), dev(ex1)]; with none the list is empty.
        /// </summary>
        public ReadOnlyCollection<string> GetDeviceNames()
        {
            var devices = new List<string>();

            // Add the master part - the first example in the list
            // Note the master part is the real foo262A even though the others are noX10foo262A
            if (Examples.Count > 0)
            {
                devices.Add(Examples[0].RealPrivoNoPartNumber);
            }

            foreach (var ex in Examples)
            {
                devices.Add(CyPackUtils.GetPackDeviceName(ex.Name, ex.RealPrivoNoPartNumber));
            }

            return new ReadOnlyCollection<string>(devices);
        }

        public void AddExample(string partNumber, string prjPackPath, string dsPackPath, IEnumerable<string> libs)
        {
            // The new example keeps a reference back to this kit and takes its Folder and
            // Description from the kit's name.
            var es = new CyDfpExample(this, partNumber, prjPackPath, dsPackPath, libs);
            InternalExamples.Add(es);
        }
    }
}
