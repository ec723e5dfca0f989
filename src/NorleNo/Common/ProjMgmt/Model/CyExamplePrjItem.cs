/*
 * Models example projects for a browser: local items loaded from validated XML descriptors, kit
 * items found through installed kit workspaces, and online examples taken from the web content
 * parcel collection. CreateFromXmlFile builds a local item and resolves each DeviceFilter against
 * the device catalog into primary container names and optional default devices; an item with no
 * resolved container is discarded. CyBrowserItems gathers local and online items behind the shared
 * ICyExampleBrowserItem filter methods, and FilterResult narrows both lists in place by device,
 * keyword and component filters. CyNewProjectPrjPath copies a chosen project tree to a destination
 * and carries its start document along, and its Cleanup then removes one named file from the new
 * project.
 */
using System;
using System.Xml;
using System.Xml.Schema;
using System.IO;
using System.Collections.Generic;
using NorleNo.Common.Base;
using NorleNo.Common.Db.DeviceDb.Catalog;
using System.Linq;

namespace NorleNo.Common.ProjMgmt.Model
{
    /// <summary>
    /// Base for local example projects. The metadata properties have private setters, so apart from
    /// the constructor defaults they are filled only by CreateFromXmlFile.
    /// </summary>
    public abstract class CyExamplePrjItem : CyNewPrjItem, ICyExampleBrowserItem
    {
        /// <summary>
        /// Cached project type. ZZZ is the unresolved value that makes the PrjType getter probe the
        /// disk.
        /// </summary>
        private CyPrjType m_prjType;

        /// <summary>
        /// Returns the path of the document to show for this item and, through displayText, the
        /// text to show beside it. Either may be null or empty when nothing is found.
        /// </summary>
        internal abstract string GetDisplayDocFile(out string displayText);

        /// <summary>
        /// Returns the main source file contents, read by the subclass from main_cm4.c or, if that
        /// read fails, from main.c.
        /// </summary>
        public abstract string[] GetMainDotCText();

        protected CyExamplePrjItem()
        {
            // Collections start empty rather than null, so CreateFromXmlFile and the filter
            // methods can add to them and iterate them without checks.
            PrjDisplayedKeywords = new List<string>();
            PrjHiddenKeywords    = new List<string>();
            PrjPrimaryContainers = new HashSet<string>();
            MpnDefaults          = new Dictionary<string, ICyDcDevice>();
            StarterProject       = false;
            // ZZZ leaves the type to be detected lazily from the folders under PrjCanDir.
            PrjType = CyPrjType.ZZZ;
        }

        public string WrkspcName { get; private set; }

        public string PrjDescription { get; private set; }

        public string PrjStartDoc { get; private set; }

        public List<string> PrjDisplayedKeywords { get; private set; }

        public List<string> PrjHiddenKeywords { get; private set; }

        /// <summary>
        /// Names of catalog containers (marketing family or series) matched by DeviceFilter
        /// entries. PassesDeviceFilter tests membership by exact, case-sensitive name, and an empty
        /// set makes CreateFromXmlFile return null.
        /// </summary>
        public ISet<string> PrjPrimaryContainers { get; private set; }

        /// <summary>
        /// Default device per DeviceFilter text. It is filled only when the filter resolved and its
        /// MpnDefault attribute names a device in that container; GetBestDevice looks entries up by
        /// container name.
        /// </summary>
        public IDictionary<string, ICyDcDevice> MpnDefaults { get; private set; }

        public string MinToolVersion { get; private set; }

        public string PrjShortDescription { get; private set; }

        public string ExamplePrjVersion { get; private set; }

        public bool StarterProject { get; private set; }

        /// <summary>
        /// False when the descriptor's MinToolVersion is greater than the running application's
        /// version, true otherwise.
        /// </summary>
        public bool Compatible { get; private set; }

        public override CyPrjType PrjType
        {
            get
            {
                // Detection runs only while the type is still ZZZ and a directory is known, and a
                // <PrjName>.cydsn folder wins over a <PrjName>.cylib folder. If neither exists the
                // value stays ZZZ, so the disk is probed again on the next read. For PrjName
                // "Blink", the probed folders are Blink.cydsn and Blink.cylib under PrjCanDir.
                if ((m_prjType == CyPrjType.ZZZ) && (!string.IsNullOrEmpty(PrjCanDir)))
                {
                    CyErr errDir;
                    // Check for a PrivoNo Creator project
                    string privonoCreatorProjDir = Path.Combine(PrjCanDir, PrjName + ".cydsn");
                    string librayCreatorProjDir = Path.Combine(PrjCanDir, PrjName + ".cylib");
                    if (CyDirectory.Exists(privonoCreatorProjDir, out errDir))
                    {
                        m_prjType = CyPrjType.DESIGN;
                    }
                    else if (CyDirectory.Exists(librayCreatorProjDir, out errDir))
                    {
                        m_prjType = CyPrjType.LIBRARY;
                    }
                }
                return m_prjType;
            }

            protected set { m_prjType = value; }
        }

        public override string ProjectCanonicalName
        {
            get 
            {
                CyErr err;
                // The name is computed on each read from the directory, the name and the lazily
                // resolved PrjType. The error from MakeProjectName is discarded, so callers such
                // as CyNewProjectPrjPath.Validate find problems by checking the returned path on
                // disk.
                string prjCanonName = CyPrjMgmtPrjFactory.MakeProjectName(PrjCanDir, PrjName, PrjType, out err);
                return prjCanonName;
            }
        }

        /// <summary>
        /// Resolves the start document to a full path. With no PrjStartDoc it returns null.
        /// Otherwise it returns PrjCanDir combined with the relative path, or, when that path
        /// doesn't exist, the first file of the same name found anywhere below PrjCanDir. If the
        /// search finds nothing, the unverified combined path is returned; if the search throws,
        /// null is returned. Example: PrjStartDoc "doc\ds.pdf" that is absent from doc but present
        /// as "src\ds.pdf" yields the src path.
        /// </summary>
        internal string GetDatasheet()
        {
            string datasheetPath = null;

            if (!string.IsNullOrEmpty(PrjStartDoc))
            {
                datasheetPath = Path.Combine(PrjCanDir, PrjStartDoc);

                /* 
                 * Verify the relative path in a start doc element, and if the relative path fails, then
                 * search the project directory for the named file. This should cover the case where some PmEx 
                 * project authors put the document into an unusual directory or forget to move it to the 
                 * documentation directory. 
                 */
                if (!File.Exists(datasheetPath))
                {
                    try
                    {
                        string[] arFileNames = Directory.GetFiles(PrjCanDir, Path.GetFileName(PrjStartDoc), SearchOption.AllDirectories);
                        if (null != arFileNames && 
                             arFileNames.Length > 0)
                        {
                              datasheetPath = arFileNames[0];
                        }
                    }
                    // If they directory does not exist or we did not have permissions to access it, then return null
                    catch(Exception) 
                    {
                        return null;
                    }
                }
            }
            return datasheetPath;
        }

        /// <summary>
        /// Builds an example item of type T from a descriptor XML file and validates it against
        /// cyexampleproject.xsd under the application install location. Any exception, including a
        /// schema validation error, a missing file or a missing Name attribute, yields default(T).
        /// A descriptor whose DeviceFilter entries resolve no catalog container also yields
        /// default(T). The descriptor's folder becomes PrjCanDir.
        /// </summary>
        public static T CreateFromXmlFile<T>(string xmlFile, ICyDcCatalog catalog) where T : CyExamplePrjItem, new()
        {
            try
            {
                T obj = new T();
                CyErr err = CyErr.Ok;

                CyApp instance = CyApp.GetCurrentApp();
                string schemaFile = string.Empty;
                if (instance != null)
                {
                    string appInstallLoc = instance.InstallLocation;
                    CyPathUtil pathUtil = instance.PathUtil;
                    schemaFile = pathUtil.CreateCanonical(@"dtd\cyexampleproject.xsd", appInstallLoc, out err);
                }

                using (var fp = System.IO.File.OpenRead(xmlFile))
                {
                    XmlSchemaSet xmlSchemaSet = new XmlSchemaSet();
                    xmlSchemaSet.XmlResolver = new CyXmlResolver();
                    xmlSchemaSet.Add(null, schemaFile);

                    XmlReaderSettings xmlReaderSettings = new XmlReaderSettings();
                    // With schema validation and no validation event handler, Load throws on a
                    // non-conforming descriptor, and the outer catch turns that into default(T).
                    xmlReaderSettings.ValidationType = ValidationType.Schema;
                    xmlReaderSettings.Schemas = xmlSchemaSet;
                    xmlReaderSettings.IgnoreWhitespace = true;

                    using (XmlReader reader = XmlReader.Create(fp, xmlReaderSettings))
                    {
                        XmlDocument xmlDoc = new XmlDocument();
                        xmlDoc.Load(reader);

                        // Only top-level nodes are scanned, so just a root element named Project
                        // is read. Any other root leaves obj without a container, and it is
                        // discarded below.
                        foreach (XmlNode node in xmlDoc)
                        {
                            if (node.Name == "Project")
                            {
                                obj.PrjName = node.Attributes["Name"].Value;
                                obj.PrjCanDir = Path.GetDirectoryName(xmlFile);

                                // StarterProject is true only for the exact attribute text "true";
                                // an absent attribute or any other value gives false.
                                bool isStarterPrj = node.Attributes["StarterProject"] == null ? false : node.Attributes["StarterProject"].Value == "true";
                                obj.StarterProject = isStarterPrj;

                                if (node.Attributes["WorkspaceName"] != null)
                                {
                                    obj.WrkspcName = node.Attributes["WorkspaceName"].Value;
                                }

                                // Compatibility starts true, and only a MinToolVersion above the
                                // app version clears it.
                                obj.Compatible = true;

                                foreach (XmlNode child in node.ChildNodes)
                                {
                                    string text = child.InnerText;
                                    switch (child.Name)
                                    {
                                        case "Version":
                                            obj.ExamplePrjVersion = text;
                                            break;
                                        case "MinToolVersion":
                                            obj.MinToolVersion = text;
                                            // Version parses dotted text such as "4.2"; if that is
                                            // greater than the running app version, say 4.1, the
                                            // item is marked incompatible. Unparsable text throws,
                                            // and the whole load returns default(T).
                                            Version minVersion = string.IsNullOrEmpty(text) ? null : new Version(text);
                                            if (minVersion != null && 
                                                minVersion > instance.AppVersion)
                                            {
                                                obj.Compatible = false;
                                            }
                                            break;
                                        case "Keyword":
                                            // Hidden keywords still count in SearchKeyword but are
                                            // kept apart from the displayed list. Only
                                            // Hidden="true", exactly, marks a keyword hidden.
                                            XmlAttribute hiddenAttribute = child.Attributes["Hidden"];
                                            if (hiddenAttribute != null && hiddenAttribute.Value == "true")
                                            {
                                                obj.PrjHiddenKeywords.Add(text);
                                            }
                                            else
                                            {
                                                obj.PrjDisplayedKeywords.Add(text);
                                            }
                                            break;
                                        case "DeviceFilter":
                                            {
                                                // The filter text is first tried as a marketing
                                                // family name, then as a series name within each
                                                // family, stopping at the first family that has it.
                                                // An unresolved filter is only logged and adds
                                                // nothing.
                                                string filter = text ?? "";
                                                // Check for marketing family
                                                ICyDcContainer primaryContainer = catalog.GetMarketingFamily(filter);
                                                if (primaryContainer == null)
                                                {
                                                    // Check for marketing series
                                                    foreach (var family in catalog.MarketingFamilies)
                                                    {
                                                        primaryContainer = family.GetMarketingSeries(filter);

                                                        if (primaryContainer != null)
                                                        {
                                                            break;
                                                        }
                                                    }
                                                }

                                                if (primaryContainer == null)
                                                {
                                                    CyApp.CurrentLogFileMsgMgr.WriteLine("{0}: DeviceFilter not found: \"{1}\"", xmlFile, filter);
                                                }
                                                else
                                                {
                                                    // A default device is recorded only if the container
                                                    // knows the MpnDefault value. Dictionary.Add throws
                                                    // on repeated filter text, so two DeviceFilter
                                                    // entries with the same text and an MpnDefault make
                                                    // the whole load return default(T).
                                                    XmlAttribute mpnDefault = child.Attributes["MpnDefault"];
                                                    if (mpnDefault != null)
                                                    {
                                                        ICyDcDevice mpnDevice = primaryContainer.GetDevice(mpnDefault.Value);
                                                        if (mpnDevice != null)
                                                        {
                                                            obj.MpnDefaults.Add(filter, mpnDevice);
                                                        }
                                                    }

                                                    // The set stores the resolved container's Name, not
                                                    // the filter text, and ignores duplicates.
                                                    obj.PrjPrimaryContainers.Add(primaryContainer.Name);
                                                }
                                            }
                                            break;
                                        case "Description":
                                            obj.PrjDescription = text;
                                            break;
                                        case "ShortDescription":
                                            obj.PrjShortDescription = text;
                                            break;
                                        case "Document":
                                            obj.PrjStartDoc = text;
                                            break;
                                        default:
                                            break;
                                    }
                                }
                            }
                        }
                    }

                    // A descriptor with no resolvable DeviceFilter produces no item, so callers
                    // must expect null even for a readable file.
                    if (obj.PrjPrimaryContainers.Count == 0)
                    {
                        obj = default(T);
                    }
                }

                return obj;
            }
            catch (Exception)
            {
                return default(T);
            }
        }

        /// <summary>
        /// Picks the device for a container: the MpnDefault device stored under the container's
        /// name, or else the container's own default. MpnDefaults is keyed by DeviceFilter text, so
        /// an entry is found only when the filter was written as the container name.
        /// </summary>
        public ICyDcDevice GetBestDevice(ICyDcContainer container)
        {
            ICyDcDevice device;

            if (!MpnDefaults.TryGetValue(container.Name, out device))
            {
                device = container.DefaultDevice;
            }

            return device;
        }

        /// <summary>
        /// Every filter must match the name or a keyword as a case-insensitive substring, and the
        /// first filter that doesn't match returns false. Null or empty arrays pass. Example:
        /// filters {"uart","dma"} pass for a project named "UART_DMA" but fail for "UART_Basic"
        /// when it has no "dma" keyword.
        /// </summary>
        public bool PassesKeywordFilter(string[] keywordFilters)
        {
            if (keywordFilters != null)
            {
                foreach (string filter in keywordFilters)
                {
                    bool matched = false;
                    // A fresh false for each filter keeps one filter's match from carrying over to
                    // the next.
                    matched = SearchKeyword(matched, filter);

                    if (!matched)
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Passes when any component name matches the item, and null compNames pass. The matched
        /// names are reduced to one through FindBestStringMatch and returned in matchedCompName;
        /// with null compNames the list handed to it is empty.
        /// </summary>
        public bool PassesComponentFilter(string[] compNames, out string matchedCompName)
        {
            List<string> matchedCompNames = new List<string>();
            if (compNames != null)
            {
                bool matched = false;
                foreach (string filter in compNames)
                {
                    matched = SearchKeyword(matched, filter);
                    if (matched)
                    {
                        matchedCompNames.Add(filter);
                    }
                }

                if (!matched)
                {
                    matchedCompName = null;
                    return false;
                }
            }

            matchedCompName = CyExamplePrjMgr.FindBestStringMatch(matchedCompNames);
            return true;
        }

        /// <summary>
        /// Returns true when matched is already true, or when the filter occurs, ignoring case, in
        /// the project name, a displayed keyword or a hidden keyword. These are checked in that
        /// order, and the first hit ends the search. Example: filter "Adc" matches the name
        /// "ADC_Sampler" without any keyword being scanned.
        /// </summary>
        public bool SearchKeyword(bool matched, string filter)
        {
            string filterLower = filter.ToLowerInvariant();
            if (PrjName.ToLowerInvariant().Contains(filterLower))
            {
                matched = true;
            }
            else
            {
            foreach (string keyword in PrjDisplayedKeywords)
            {
                if (keyword.ToLowerInvariant().Contains(filterLower))
                {
                    matched = true;
                    break;
                }
            }
            }

            if (!matched)
            {
                foreach (string keyword in PrjHiddenKeywords)
                {
                    if (keyword.ToLowerInvariant().Contains(filterLower))
                    {
                        matched = true;
                        break;
                    }
                }
            }

            return matched;
        }

        public bool PassesDeviceFilter(string primaryContainerFilter)
        {
            // A null or empty filter passes every item; otherwise the filter must equal one of the
            // resolved container names exactly.
            return !string.IsNullOrEmpty(primaryContainerFilter) ? PrjPrimaryContainers.Contains(primaryContainerFilter) : true;
        }

    }

    /// <summary>
    /// Local example whose project lives in a &lt;PrjName&gt;.cydsn folder beside its descriptor.
    /// </summary>
    public class CyExampleProject : CyExamplePrjItem
    {
        public CyExampleProject()
            : base()
        {
        }

        internal override string GetDisplayDocFile(out string displayText)
        {
            // Shows the descriptor's description and the start document resolved by GetDatasheet.
            displayText = PrjDescription;
            return GetDatasheet();
        }

        public override string[] GetMainDotCText()
        {
            string[] contents;
            string dsnDir = Path.Combine(PrjCanDir, PrjName + ".cydsn");
            CyErr err;

            // main_cm4.c is tried first, and main.c only if that read reports an error. The second
            // result is returned as it is, even if that read also failed.
            contents = CyFile.ReadAllText(Path.Combine(dsnDir, "main_cm4.c"), out err);
            
            if (err.IsNotOk)
            {
                contents = CyFile.ReadAllText(Path.Combine(dsnDir, "main.c"), out err);
            }
            return contents;
        }
    }

    /// <summary>
    /// Example whose files come from an installed kit: its project folder is located by name among
    /// the kit workspaces, not under PrjCanDir.
    /// </summary>
    public class CyKitExampleProject : CyExamplePrjItem
    {
        public CyKitExampleProject()
            : base()
        {
        }

        internal override string GetDisplayDocFile(out string displayText)
        {
            string datasheetPath = null;

            displayText = string.Empty;

            // Both the text and the path come from the kit's info; with no matching kit project
            // they stay empty and null.
            var kitProject = GetKitExampleProject(PrjName);
            if (kitProject != null)
            {
                displayText = kitProject.Item1.DisplayName;
                datasheetPath = kitProject.Item1.DocFilePath;
            }

            return datasheetPath;
        }

        public override string[] GetMainDotCText()
        {
            string[] contents = null;

            var kitProject = GetKitExampleProject(PrjName);
            if (kitProject != null)
            {
                CyErr err;

                string projDir = kitProject.Item2;
                // Same main_cm4.c then main.c order as CyExampleProject, but in the kit's project
                // folder. The result is null when the kit project isn't found.
                contents = CyFile.ReadAllText(Path.Combine(projDir, "main_cm4.c"), out err);
                if (err.IsNotOk)
                {
                    contents = CyFile.ReadAllText(Path.Combine(projDir, "main.c"), out err);
                }
            }

            return contents;
        }

        /// <summary>
        /// Refreshes the add-ins on every call, then scans each kit's workspace folders for a
        /// .cydsn directory whose name equals examplePrjName exactly, by ordinal and case-sensitive
        /// comparison. The first match returns the kit and the full project folder path; no match
        /// gives null. Example: workspace "K\W.cywrk" and name "Blink" match the folder
        /// "K\Blink.cydsn".
        /// </summary>
        public Tuple<CyKitInfo, string> GetKitExampleProject(string examplePrjName)
        {
            CyAddinManager addinMgr = CyAddinManager.GetAppPlugin();
            addinMgr.RefreshAddins();
            foreach (var kitInfo in addinMgr.Kits)
            {
                foreach (var wkspc in kitInfo.Workspaces)
                {
                    var projs = Directory.GetDirectories(Path.GetDirectoryName(wkspc), "*.cydsn");
                    foreach (var proj in projs)
                    {
                        if (string.Equals(examplePrjName, Path.GetFileNameWithoutExtension(proj)))
                        {
                            return Tuple.Create(kitInfo, proj);
                        }
                    }
                }
            }

            return null;
        }
    }

    /// <summary>
    /// Source path for creating a new project from a local example: Validate checks the source,
    /// CopyTo copies it, and Cleanup removes one named file from the created project.
    /// </summary>
    public class CyNewProjectPrjPath : ICyArchivedPrjPath
    {
        private readonly CyExamplePrjItem m_proj ;
        /// <summary>
        /// File name, relative to the new project's folder, that Cleanup removes; null or empty
        /// disables removal.
        /// </summary>
        private readonly string m_prjFileToDelete;

        public CyNewProjectPrjPath(CyExamplePrjItem proj, string prjFileToDelete)
        {
            m_proj = proj;
            m_prjFileToDelete = prjFileToDelete;
        }

        public CyErr Validate()
        {
            // Validation only checks that the canonical project file exists on disk.
            string file = m_proj.ProjectCanonicalName;
            CyErr err = CyErr.Ok;

            if (!File.Exists(file))
            {
                err = new CyErr("Cannot find project to copy. '{0}'", file);
            }
            return err;
        }

        public CyRsltOrErr<string> CopyTo(string dst, out string datasheetPath)
        {
            datasheetPath = null;
            // Paths are derived so the source folder keeps its name under dst. For a canonical
            // name "S\Blink\P.ext" and dst "D", prjCanDir is "S\Blink" and the returned project
            // path is "D\Blink\P.ext".
            string prjCanDir = Path.GetDirectoryName(m_proj.ProjectCanonicalName);
            string prjFileName = Path.GetFileName(m_proj.ProjectCanonicalName);
            string prjDirName  = Path.GetFileName(prjCanDir);
            string dstPrjCorral = dst;
            string dstCanProjName = Path.Combine(dstPrjCorral, prjDirName, prjFileName);
            string dstCanDir      = Path.GetDirectoryName(dstCanProjName);

            // The whole project folder is copied first. A failure skips the datasheet step and is
            // returned as the error.
            CyErr err = CyDirectory.Copy(prjCanDir, dstCanDir);

            if (err.IsOk)
            {
                string datasheet = m_proj.GetDatasheet();
                CyRsltOrErr<CyAbsPath> datasheetAbsPathR = null;
                CyRsltOrErr<CyAbsPath> prjAbsPathR = null;
                CyRsltOrErr<CyPerPath> datasheetPerPathR = null;
                CyRsltOrErr<CyAbsPath> dstPrjAbsPathR = null;
                CyRsltOrErr<CyAbsPath> dstDatasheetAbsPathR = null;
                // The start document is mapped into the copy by expressing it relative to the
                // source project folder and then re-rooting that relative path at the destination
                // folder. Each step runs only if the previous ones succeeded, and the first error
                // is kept.
                if (!string.IsNullOrEmpty(datasheet))
                {
                    // Convert the datasheet path to an absolute path
                    datasheetAbsPathR = CyAbsPath.Convert(datasheet);
                    err = datasheetAbsPathR.Error;

                    if (err.IsOk)
                    {
                        // Convert the project canonical path to an absolute path
                        prjAbsPathR = CyAbsPath.Convert(prjCanDir);
                        err = prjAbsPathR.Error;
                    }

                    if (err.IsOk)
                    {
                        // Create a persistent path object using withincorral to force the datasheets into the 'doc' folder
                        datasheetPerPathR = CyPerPath.Convert(datasheetAbsPathR.Value, prjAbsPathR.Value, CyPersistentFlags.ForceRelativePath | CyPersistentFlags.DefaultWithinCorral);
                        err = datasheetPerPathR.Error;
                    }

                    if (err.IsOk)
                    {
                        // Convert the destination canonical path to an absolute path
                        dstPrjAbsPathR = CyAbsPath.Convert(dstCanDir);
                        err = dstPrjAbsPathR.Error;
                    }

                    if (err.IsOk)
                    {
                        // Get the destination datasheet absolute path
                        dstDatasheetAbsPathR = CyAbsPath.Convert(datasheetPerPathR.Value, dstPrjAbsPathR.Value);
                        err = dstDatasheetAbsPathR.Error;
                    }

                    // If all the  conversions succeeded and the destination datasheet does not exist, then copy the
                    // datasheet to the destination project
                    if (err.IsOk && !File.Exists(dstDatasheetAbsPathR.Value.ToString()))
                    {
                        err = CyFile.Copy(datasheetAbsPathR.Value.ToString(), dstDatasheetAbsPathR.Value.ToString());

                        if (err.IsOk)
                        {
                            // datasheetPath is set only when this method copied the document
                            // itself. If the destination file already exists, for example because
                            // it sat inside the copied folder, datasheetPath stays null.
                            datasheetPath = dstDatasheetAbsPathR.Value.ToString();
                        }
                    }
                }
            }

            // Any error from the folder copy, a path conversion or the document copy replaces the
            // result, and the folder copy is not undone.
            if (err.IsNotOk)
            {
                return new CyRsltOrErr<string>(err);
            }

            return new CyRsltOrErr<string>(dstCanProjName);
        }
        
        /// <summary>
        /// Runs after the new project exists. The file is removed from the project first, then
        /// deleted from disk, and the project is saved so its file list matches the disk. The file
        /// is located relative to the folder of the project's VirtualName.
        /// </summary>
        public void Cleanup(CyPrjMgmtProject newProj)
        {
            if (!string.IsNullOrEmpty(m_prjFileToDelete))
            {
                string prjDir = Path.GetDirectoryName(newProj.VirtualName);
                string deleteFile = Path.Combine(prjDir, m_prjFileToDelete);
                newProj.RemoveFile(deleteFile);
                CyFile.Delete(deleteFile);
                newProj.Save();
            }
        }
    }

    /// <summary>
    /// Immutable record of the chosen example, a custom path, the workspace action, the marketing
    /// container name and an optional device, which defaults to null.
    /// </summary>
    public class CyExamplePrjInfo
    {
        private readonly CyExamplePrjItem m_currentProject;
        private readonly string m_customSelectedPath;
        private readonly CyWkspAction m_wkspAction;
        private readonly string m_marketingDisplayName;
        private readonly ICyDcDevice m_device;

        public CyExamplePrjInfo(CyExamplePrjItem selectedProject, string customPath, CyWkspAction wkspAction, string marketingContainer, ICyDcDevice device = null)
        {
            m_currentProject = selectedProject;
            m_customSelectedPath = customPath;
            m_wkspAction = wkspAction;
            m_marketingDisplayName = marketingContainer;
            m_device = device;
        }

        public CyExamplePrjItem SelectedProject
        {
            get { return m_currentProject; }
        }

        public string CustomSelectedPath
        {
            get { return m_customSelectedPath; }
        }

        public CyWkspAction WkspAction
        {
            get { return m_wkspAction; }
        }

        public string MarketingDisplayName
        {
            get { return m_marketingDisplayName; }
        }

        public ICyDcDevice Device
        {
            get { return m_device; }
        }
    }
    
    /// <summary>
    /// Holds the browser's local items, grouped by a directory key, together with the online
    /// examples, and narrows both with the same filters.
    /// </summary>
    public class CyBrowserItems
    {
        /// <summary>
        /// Parcel collection read from the web content manager; the manifest-check handler
        /// refreshes it while the constructor is subscribed.
        /// </summary>
        private CyWcdParcelCollection m_parcels;

        internal Dictionary<string, List<CyExamplePrjItem>> LocalItems { get; private set; }

        internal IEnumerable<CyWcdBrowserExample> OnlineItems { get; private set; }

        public CyBrowserItems(Dictionary<string, List<CyExamplePrjItem>> wrkDict) 
        {
            // The handler is attached before the wait, so a manifest check that finishes during
            // the wait updates m_parcels. The wait lasts at most 10 seconds and its outcome isn't
            // checked, so after a timeout the online list is built from whatever collection is
            // available, possibly none.
            var wcdMgr = CyAddinManager.GetAppPlugin().WebContentMgr;
            wcdMgr.ManifestCheckComplete += WcdMgr_ManifestCheckComplete;
            LocalItems = wrkDict;

            wcdMgr.Initialized.WaitOne(TimeSpan.FromSeconds(10));

            OnlineItems = GetNewExampleParcels();

            // Detaching here limits the handler to the constructor's lifetime.
            CyAddinManager.GetAppPlugin().WebContentMgr.ManifestCheckComplete -= WcdMgr_ManifestCheckComplete;      
        }

        /// <summary>
        /// Runs the full filter chain over every local and online item only to gather matched
        /// component names, leaving the item lists unchanged. Returns the best match, or an empty
        /// string when FindBestStringMatch gives null.
        /// </summary>
        internal string SetUpKeywordFilter(NorleNo.JalneMex.CyAutoPmExPrjFilterInfo filterInfo, string[] compNames)
        {
            List<string> matchedCompNames = new List<string>();
            foreach (var dirLocal in LocalItems.Keys)
            {
                foreach (var local in LocalItems[dirLocal])
                {
                    PassesFilters(filterInfo, compNames, local, matchedCompNames);
                }
            }

            foreach (CyWcdBrowserExample example in OnlineItems)
            {
                PassesFilters(filterInfo, compNames, example, matchedCompNames);
            }

            return CyExamplePrjMgr.FindBestStringMatch(matchedCompNames) ?? string.Empty;
        }

        /// <summary>
        /// Replaces LocalItems and OnlineItems with the items that pass all filters, drops
        /// directory keys left with no items, and returns the best matched component name. Because
        /// the lists are replaced, a later call filters the already narrowed set, not the original
        /// one.
        /// </summary>
        internal void FilterResult(NorleNo.JalneMex.CyAutoPmExPrjFilterInfo filterInfo, string[] compNames,
            out string matchedString)
        {
            Dictionary<string, List<CyExamplePrjItem>> localToAdd = new Dictionary<string, List<CyExamplePrjItem>>();
            List<CyWcdBrowserExample> parcelsToAdd = new List<CyWcdBrowserExample>();
            List<string> matchedCompNames = new List<string>();
            foreach (var dirLocal in LocalItems.Keys)
            {
                List<CyExamplePrjItem> localListToAdd = new List<CyExamplePrjItem>();
                foreach (var local in LocalItems[dirLocal])
                {
                    if (PassesFilters(filterInfo, compNames, local, matchedCompNames))
                    {
                        localListToAdd.Add(local);
                    }
                }
                if (localListToAdd.Count > 0)
                {
                    localToAdd[dirLocal] = localListToAdd;
                }
            }

            foreach (CyWcdBrowserExample example in OnlineItems)
            {
                if (PassesFilters(filterInfo, compNames, example, matchedCompNames))
                {
                    parcelsToAdd.Add(example);
                }
            }

            matchedString = CyExamplePrjMgr.FindBestStringMatch(matchedCompNames);
            OnlineItems = parcelsToAdd;
            LocalItems = localToAdd;
        }

        private static bool PassesFilters(NorleNo.JalneMex.CyAutoPmExPrjFilterInfo filterInfo,
            string[] compNames, ICyExampleBrowserItem item, List<string> matchedCompNames)
        {
            string matchedCompName = null;
            // The && chain short-circuits, so the component filter, and with it matchedCompName,
            // is evaluated only for items that pass the device and keyword filters. Each name is
            // collected once.
            bool passed = item.PassesDeviceFilter(filterInfo.PrimaryContainerFilter) &&
                item.PassesKeywordFilter(filterInfo.KeywordsFilter) &&
                item.PassesComponentFilter(compNames, out matchedCompName);
            if (matchedCompName != null && !matchedCompNames.Contains(matchedCompName))
            {
                matchedCompNames.Add(matchedCompName);
            }

            return passed;
        }

        /// <summary>
        /// Selects the online examples worth showing: a valid parcel is kept only when no local
        /// item has its name, or when its version is higher than the best version seen so far for
        /// that name. Example: local Blink 1.0 with parcels Blink 1.2 and then Blink 1.1 yields
        /// only Blink 1.2, because 1.1 is not above the updated 1.2.
        /// </summary>
        private IEnumerable<CyWcdBrowserExample> GetNewExampleParcels()
        {
            var parcelDict = new Dictionary<string, CyVersion>();
            foreach(var localGroup in LocalItems.Values)
            {
                foreach(var local in localGroup)
                {
                    // A later local item with the same name overwrites an earlier one, so the last
                    // version read is the one compared.
                    parcelDict[local.PrjName] = CyVersion.Create(local.ExamplePrjVersion);
                }
            }

            Dictionary<string, CyWcdBrowserExample> exes = new Dictionary<string, CyWcdBrowserExample>();
            m_parcels = CyAddinManager.GetAppPlugin().WebContentMgr.ParcelCollection;
            //Adding this check because the manifest was not initialized, but we are trying to access the parcels
            if (m_parcels != null)
            {
                foreach (var example in m_parcels.Examples)
                {
                    // Parcels that fail IsValid with no family, series or device are skipped.
                    if (example.IsValid(null, null, null))
                    {
                        CyVersion version;
                        if (!parcelDict.TryGetValue(example.Name, out version) || example.Version > version)
                        {
                            exes[example.Name] = new CyWcdBrowserExample(example);
                            parcelDict[example.Name] = example.Version;
                        }
                    }
                }
            }
            return exes.Values;
        }

        private void WcdMgr_ManifestCheckComplete(object sender, CyValueEventArgs<CyErr> e)
        {
            // The refreshed collection is taken only when the manifest check reported success.
            if (e.Value.IsOk)
            {
                m_parcels = CyAddinManager.GetAppPlugin().WebContentMgr.ParcelCollection;
            }
        }
    }

    /// <summary>
    /// Adapts an online example to the browser item interface. Matching uses only the example's
    /// name and description, and device checks ask the example itself through IsValid.
    /// </summary>
    public class CyWcdBrowserExample : ICyExampleBrowserItem
    {
        internal readonly CyWcdExample Example;

        public CyWcdBrowserExample(CyWcdExample example)
        {
            Example = example;
        }

        /// <summary>
        /// Passes when the name contains every non-empty filter, ignoring case. Otherwise the
        /// description decides, and it fails only if it is non-empty and lacks some filter, so an
        /// example with no description passes any keyword filter. Example: filter {"led"} with name
        /// "Blinky" and description "Blinks an LED" passes through the description.
        /// </summary>
        public bool PassesKeywordFilter(string[] keywordFilters)
        {
            bool passesKeywordFilter   = true;
            bool passesDescriptorFilter = true;
            if (keywordFilters != null && keywordFilters.Any())
            {
                var name = Example.Name.ToLowerInvariant();
                var desc = Example.Description != null ? Example.Description.ToLowerInvariant() : string.Empty;
                foreach (string filter in keywordFilters)
                {
                    if (!string.IsNullOrEmpty(filter))
                    {
                        if (passesKeywordFilter && !name.Contains(filter.ToLowerInvariant()))
                        {
                            passesKeywordFilter = false;
                        }
                        if (passesDescriptorFilter && !string.IsNullOrEmpty(desc) && !desc.Contains(filter.ToLowerInvariant()))
                        {
                            passesDescriptorFilter = false;
                        }

                    }
                }
            }
            return passesKeywordFilter ? true : passesDescriptorFilter;
        }

        /// <summary>
        /// Same rule as the local item's component filter, except that SearchKeyword here checks
        /// only the example name.
        /// </summary>
        public bool PassesComponentFilter(string[] compNames, out string matchedCompName)
        {
            List<string> matchedCompNames = new List<string>();
            if (compNames != null)
            {
                bool matched = false;
                foreach (string filter in compNames)
                {
                    matched = SearchKeyword(matched, filter);
                    if (matched)
                    {
                        matchedCompNames.Add(filter);
                    }
                }

                if (!matched)
                {
                    matchedCompName = null;
                    return false;
                }
            }

            matchedCompName = CyExamplePrjMgr.FindBestStringMatch(matchedCompNames);
            return true;
        }

        /// <summary>
        /// Returns true if matched is already true or if the name contains the filter, ignoring
        /// case.
        /// </summary>
        public bool SearchKeyword(bool matched, string filter)
        {
            string filterLower = filter.ToLowerInvariant();
            if (Example.Name.ToLowerInvariant().Contains(filterLower))
            {
                matched = true;
            }

            return matched;
        }

        /// <summary>
        /// An empty filter passes. Otherwise the filter is resolved as a family name, or as a
        /// series name, with family then set to the series' owner. For a family, the example must
        /// be valid for every series in it and for the family with no series; for a series, it must
        /// be valid for that family and series. An unresolved filter leaves both null, and the
        /// result is IsValid with no family or series.
        /// </summary>
        public bool PassesDeviceFilter(string primaryContainerFilter)
        {
            if (string.IsNullOrEmpty(primaryContainerFilter))
            {
                return true;
            }

            ICyDcMarketingFamily family = null;
            ICyDcMarketingSeries series = null;
            ICyDcCatalog catalog = CyDcPlugin.GetAppPlugin().DeviceCatalog;
            family = catalog.GetMarketingFamily(primaryContainerFilter);
            bool willRun = true;
            if (family == null)
            {
                foreach (var fam in catalog.MarketingFamilies)
                {
                    series = fam.GetMarketingSeries(primaryContainerFilter);
                    if (series != null)
                    {
                        family = fam;
                        break;
                    }
                }
            } 
            else
            {
                foreach (var ser in family.MarketingSeries)
                {
                    willRun = willRun && Example.IsValid(family, ser, null);
                }
            }

            if (Example.IsValid(family, series, null))
            {
                return willRun;
            }
            else
            {
                return false;
            }
        }
    }
}
