/*
 * Discovers installed kits, their library dependencies, device part-number tags and language-pack
 * folders by scanning machine-wide registry keys, and publishes the results as one snapshot for
 * other code to query. CyAddinManager runs the scan on a background thread. It fills a fresh
 * CyAddinInfo from the older and then the newer kit registry layout, resolves dependency strings,
 * adds language packs, and then swaps the result into m_info and raises AddinsRefreshed. Each
 * kit's description file is parsed by CyKitInfo, which flags itself as malformed or invalid and
 * gathers workspace files under the kit folder. CyLibraryToInstallerMap relates library paths to
 * the installers that provide them, and CyBaseDieKitCompatiblePartEntry picks a kit-compatible
 * part for each family, falling back to a default.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Xml.Schema;
using NorleNo.Common.Base;
using NorleNo.Framework;
using Microsoft.Win32;

namespace NorleNo.Common.Db.DeviceDb.Catalog
{
    /// <summary>
    /// Plugin that owns the addin snapshot. Readers always go through m_info, which the loader
    /// replaces as a whole rather than editing in place.
    /// </summary>
    public class CyAddinManager : ICyPlugin
    {
        #region Constructors/Initialization/Teardown
        public CyAddinManager()
        {
            // Identity is built from this type, the fixed m_guid, the assembly version and m_name.
            // The same guid later serves as the lookup key in GetAppPlugin.
            PluginInfo = new CyPluginInfo(GetType(), m_guid, CyPluginInfo.GetAssemblyVersion(System.Reflection.Assembly.GetAssembly(GetType())), m_name, "Example Devices Corp", "Discovers PrivoNo Creator addins (kits, language packs, etc)");
            // Created here so that PostPluginsLoadedInit and Closed always have a manager to start
            // and stop.
            WebContentMgr = new CyWcdMgr();
        }

        public CyWcdMgr WebContentMgr
        {
            get; private set;
        }

        /// <summary>
        /// Runs on the thread that RefreshAddins starts. Everything is built into a local
        /// CyAddinInfo and assigned to m_info only at the end, so readers see either the previous
        /// snapshot or the complete new one, never a half-filled one.
        /// </summary>
        private void _loadKitsFromDisk()
        {
            CyAddinInfo info = new CyAddinInfo();

            CyApp app = CyApp.GetCurrentApp();
            // In unit-test runs both registry kit scans are skipped, so the snapshot has no kits
            // or dependency strings, but language packs are still scanned.
            if (!app.IsUnitTest)
            {
                // Order matters here. The older layout runs first, so when both layouts name the
                // same kit directory, or the same subkey carries dependency strings, the newer
                // layout's entry overwrites the older one in the dictionaries.
                _loadKitsFromDisk_v0_1(info);
                _loadKitsFromDisk_v1_0(info);
            }
            // This must follow both kit scans, because it only turns the dependency strings they
            // collected into library entries.
            _loadDependencies(info);
            _loadLanguagePacks(info);

            System.Diagnostics.Trace.Assert(!Environment.Is64BitProcess);

            // Publication point. From here on AreAddinsLoaded is true, and PostPluginsLoadedInit
            // stops waiting.
            m_info = info;

            // Subscribers are invoked on this loading thread, not on the thread that called
            // RefreshAddins.
            OnAddinsRefreshed();
        }

        /// <summary>
        /// Newer layout: each subkey under the Creator registry path's kits key may carry
        /// kitdescription, the path of the kit's XML description, and partnumber, a comma list of
        /// device tags. The two values are read independently, so the tags are recorded even when
        /// the description is missing or malformed.
        /// </summary>
        private static void _loadKitsFromDisk_v1_0(CyAddinInfo info)
        {
            try
            {
                // Look for kits using the new method where they are located in registry value - kitdescription:
                string kitRoot = WellaTo.CreatorRegPath + "\\" + KIT_REGKEY;
                // The key is opened read-only. A missing key gives null, and the scan then adds
                // nothing.
                using (RegistryKey key = Registry.LocalMachine.OpenSubKey(kitRoot, false))
                {
                    if (key != null)
                    {
                        string[] subkeys = key.GetSubKeyNames();
                        foreach (string subkey in subkeys)
                        {
                            // A failure on one subkey is swallowed so the remaining kits still
                            // load. A failure opening the root key or listing its subkeys reaches
                            // the outer catch and is reported instead.
                            try
                            {
                                using (RegistryKey key2 = key.OpenSubKey(subkey))
                                {
                                    if (key2 != null)
                                    {
                                        object value = key2.GetValue("kitdescription");
                                        if (value != null)
                                        {
                                            string descriptionFile = value.ToString();
                                            CyErr err;

                                            if (CyFile.Exists(descriptionFile, out err))
                                            {
                                                // The kit's folder is the key in m_kitDict, and it
                                                // is also the base for the documentation path and
                                                // the workspace search.
                                                string infoDir = Path.GetDirectoryName(descriptionFile);
                                                // Passing the kits loaded so far lets the new kit
                                                // choose a display name that no earlier kit uses.
                                                var kitInfo = new CyKitInfo(descriptionFile, infoDir, info.m_kitDict.Values, CyKitInfo.KitVersion.V1_0);
                                                if (!kitInfo.MalformedKit)
                                                {
                                                    // Malformed kits are dropped entirely. Kits that are
                                                    // well formed but not valid are still stored, only
                                                    // without workspaces.
                                                    info.m_kitDict[infoDir] = kitInfo;
                                                    CyApp.CurrentLogFileMsgMgr.WriteLine(String.Format("Loaded kitinfo from {0}", key2.Name));

                                                    //Dependencies for this kit
                                                    if (!String.IsNullOrEmpty(kitInfo.Dependencies))
                                                    {
                                                        // Keyed by registry subkey name, which
                                                        // _loadDependencies later records as the installer
                                                        // name.
                                                        info.m_dependencyStrings[subkey] = kitInfo.Dependencies;
                                                    }
                                                }
                                            }
                                        }

                                        object partNumberValue = key2.GetValue("partnumber");
                                        if (partNumberValue != null)
                                        {
                                            // Example: "P1, P2,,P3" splits into "P1", " P2" and
                                            // "P3", because the empty piece from the doubled comma
                                            // is removed. Trimming then yields the tags P1, P2 and
                                            // P3.
                                            string[] partNumbers = partNumberValue.ToString().Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);

                                            foreach (string part in partNumbers)
                                            {
                                                string tagName = part.Trim();

                                                // The dictionary is used as a set. The value is
                                                // always true, repeated tags collapse into one, and
                                                // lookups are case-sensitive.
                                                info.m_kitDeviceTags[tagName] = true;
                                            }
                                        }
                                    }
                                }// else - ignore
                            }
                            catch (Exception)
                            {
                                // Ignore issues getting data about a given kit.
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                bse.UnableToAccessRegistryEntry(CyApp.CurrentMsgMgr, CyApp.LiveUpdateClientsRegPath, ex.Message);
            }
        }
            
        /// <summary>
        /// Older layout: subkeys of the LiveUpdate clients key. The kitdescription handling matches
        /// the newer scan, but the file is parsed as V0_1, and dependencies come from a separate
        /// defaultdeps registry value rather than from the description file.
        /// </summary>
        private static void _loadKitsFromDisk_v0_1(CyAddinInfo info)
        {
            try
            {
                // Look for kits using the old method where they are subkeys of the LiveUpdate section:
                using (RegistryKey key = Registry.LocalMachine.OpenSubKey(CyApp.LiveUpdateClientsRegPath, false))
                {
                    if (key != null)
                    {
                        string[] subkeys = key.GetSubKeyNames();
                        foreach (string subkey in subkeys)
                        {
                            try
                            {
                                using (RegistryKey key2 = key.OpenSubKey(subkey))
                                {
                                    if (key2 != null)
                                    {
                                        object value = key2.GetValue("kitdescription");
                                        if (value != null)
                                        {
                                            string descriptionFile = value.ToString();
                                            CyErr err;

                                            if (CyFile.Exists(descriptionFile, out err))
                                            {
                                                string infoDir = Path.GetDirectoryName(descriptionFile);
                                                // A V0_1 kit's Dependencies stays empty, so this
                                                // scan records its dependency string from the
                                                // registry below instead.
                                                var kitInfo = new CyKitInfo(descriptionFile, infoDir, info.m_kitDict.Values, CyKitInfo.KitVersion.V0_1);
                                                if (!kitInfo.MalformedKit)
                                                {
                                                    info.m_kitDict[infoDir] = kitInfo;
                                                    CyApp.CurrentLogFileMsgMgr.WriteLine(String.Format("Loaded kitinfo from {0}", key2.Name));
                                                }
                                            }
                                        }

                                        //Dependencies

                                        object depsValue = key2.GetValue("defaultdeps");
                                        if (depsValue != null)
                                        {
                                            string deps = depsValue.ToString();
                                            // Stored under the subkey name. A newer-layout kit
                                            // under the same subkey name overwrites this value,
                                            // since that scan runs afterwards.
                                            info.m_dependencyStrings[subkey] = deps;
                                            CyApp.CurrentLogFileMsgMgr.WriteLine(String.Format("Loaded default dependency string \"{0}\" from {1}", deps, key2.Name));
                                        }
                                    }
                                }// else - ignore
                            }
                            catch (Exception)
                            {
                                // Ignore issues getting data about a given kit.
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                bse.UnableToAccessRegistryEntry(CyApp.CurrentMsgMgr, CyApp.LiveUpdateClientsRegPath, ex.Message);
            }
        }
        
        /// <summary>
        /// Turns each installer's semicolon list into a reverse map from library to installers.
        /// Example: installer "kitA" with "libX;libY" and installer "kitB" with "libx" give libX →
        /// [kitA, kitB] and libY → [kitA]. The first two keys merge because m_deps compares keys
        /// case-insensitively, and every entry is tagged Registry.
        /// </summary>
        private static void _loadDependencies(CyAddinInfo info)
        {
            foreach (string installerName in info.m_dependencyStrings.Keys)
            {
                // Empty pieces, such as from a trailing or doubled semicolon, are discarded and
                // produce no library key.
                string[] entries = info.m_dependencyStrings[installerName].Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
                foreach (string softwareLib in entries)
                {
                    // A library's list is created the first time it is seen, so later installers
                    // append to the same list.
                    if (!info.m_deps.ContainsKey(softwareLib))
                    {
                        info.m_deps[softwareLib] = new List<CyLibraryToInstallerMap.InstalledLibraryEntry>();
                    }

                    info.m_deps[softwareLib].Add(new CyLibraryToInstallerMap.InstalledLibraryEntry(installerName, CyLibraryToInstallerMap.InstalledEntryType.Registry));
                }
            }
        }

        /// <summary>
        /// Each language-pack subkey's languagepacklocation value names a folder. The folder is
        /// kept only if it exists at scan time and has not already been added. List.Contains
        /// compares strings exactly, so the same path with different casing counts twice.
        /// </summary>
        private static void _loadLanguagePacks(CyAddinInfo info)
        {
            try
            {
                string pack_root = WellaTo.CreatorRegPath + "\\" + LANGPACK_REGKEY;
                using (RegistryKey key = Registry.LocalMachine.OpenSubKey(pack_root, false))
                {
                    if (key != null)
                    {
                        string[] subkeys = key.GetSubKeyNames();
                        foreach (string subkey in subkeys)
                        {
                            try
                            {
                                using (RegistryKey key2 = key.OpenSubKey(subkey))
                                {
                                    if (key2 != null)
                                    {
                                        object value = key2.GetValue("languagepacklocation");
                                        if (value != null)
                                        {
                                            string infoDir = value.ToString();
                                            if (Directory.Exists(infoDir) && !info.m_langPackLocations.Contains(infoDir))
                                            {
                                                info.m_langPackLocations.Add(infoDir);
                                                CyApp.CurrentLogFileMsgMgr.WriteLine(String.Format("Loaded language pack install location \"{0}\" from {1}", infoDir, key2.Name));
                                            }
                                        }
                                    }
                                }// else - ignore
                            }
                            catch (Exception)
                            {
                                // Ignore issues getting data about a given language pack.
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                bse.UnableToAccessRegistryEntry(CyApp.CurrentMsgMgr, CyApp.LiveUpdateClientsRegPath, ex.Message);
            }
        }
        #endregion

        #region Public access to kit info
        /// <summary>
        /// Each call starts a new background thread that rebuilds the snapshot, and the method
        /// returns at once. Callers that need the results wait for AddinsRefreshed or check
        /// AreAddinsLoaded. When calls overlap, the thread that finishes last publishes the
        /// snapshot that remains.
        /// </summary>
        public void RefreshAddins()
        {
            Thread thread = CyBasic.CreateThreadWithInvariantCulture(_loadKitsFromDisk);
            // As a background thread, it does not keep the process alive at exit.
            thread.IsBackground = true;
            thread.Name = "Addin Manager Loading";
            thread.Start();
        }

        public CyPluginInfo PluginInfo
        {
            get;
            private set;
        }

        /// <summary>
        /// The first asynchronous load starts before any menu work. A null framework only skips the
        /// menu entries; the load still runs.
        /// </summary>
        public void Init(WellaTo framework)
        {
            RefreshAddins();
            if (framework != null)
            {
                CyWcdSettings.AddMenuEntries(framework);
            }
        }

        /// <summary>
        /// Finds the registered instance in the application's data repository under this plugin's
        /// guid string. It returns null when there is no current app, no entry, or an entry of
        /// another type.
        /// </summary>
        public static CyAddinManager GetAppPlugin()
        {
            CyApp app = CyApp.GetCurrentApp();
            object plugin;
            if (app != null && app.DataRepository.TryGetValue(m_guid.ToString(), out plugin))
            {
                return plugin as CyAddinManager;
            }
            return null;
        }

        /// <summary>
        /// This plugin never vetoes application shutdown.
        /// </summary>
        public CyClosingResult Closing()
        {
            return CyClosingResult.ClosingOk;
        }

        public void Closed()
        {
            // Stops the web content manager that PostPluginsLoadedInit started.
            WebContentMgr.DisableForShutdown();
        }

        /// <summary>
        /// Blocks the calling thread, checking once per millisecond, until the first snapshot is
        /// published. This way the manifest update only begins once the installed addins are known.
        /// </summary>
        public void PostPluginsLoadedInit()
        {
            while (!AreAddinsLoaded)
            {
                System.Threading.Thread.Sleep(1);
            }
            WebContentMgr.BeginManifestUpdate();
        }

        #endregion
        
        #region Preparing example files for opening through Open with Examples

        /// <summary>
        /// Keyed by extension exactly as Path.GetExtension returns it, leading dot included.
        /// Registering the same extension again replaces the previous prepper.
        /// </summary>
        public void RegisterExampleFilePrepper(string ext, ICyExampleFilePrepper prepper)
        {
            m_examplePreppers[ext] = prepper;
        }
        /// <summary>
        /// Processes the files in order and stops at the first failure, returning that error; later
        /// files are not touched. An empty array returns Ok.
        /// </summary>
        public CyErr PrepExampleFiles(string[] fileNames)
        {
            CyErr err = CyErr.Ok;
            foreach (string filename in fileNames)
            {
                err = PrepExampleFile(filename);
                if (err.IsNotOk)
                {
                    break;
                }
            }
            return err;
        }
        /// <summary>
        /// A file whose extension has no registered prepper succeeds unchanged. Matching uses the
        /// dictionary's default comparer, so ".CYWRK" and ".cywrk" are different keys.
        /// </summary>
        public CyErr PrepExampleFile(string fileName)
        {
            string ext = Path.GetExtension(fileName);
            ICyExampleFilePrepper prepper;
            if (ext != null && m_examplePreppers.TryGetValue(ext, out prepper))
            {
                return prepper.PreProcessFile(fileName);
            }
            return CyErr.Ok;
        }
        #endregion

        #region Public interface for addin info
        /// <summary>
        /// Becomes true once the first load publishes and stays true for later refreshes, because
        /// m_info is never set back to null.
        /// </summary>
        public bool AreAddinsLoaded => m_info != null;

        /// <summary>
        /// Serializes only subscribing and unsubscribing. Raising the event does not take this
        /// lock.
        /// </summary>
        private readonly object m_eventLock = new object();
        public event EventHandler AddinsRefreshed
        {
            add
            {
                bool taken = false;
                try
                {
                    // The ref-taken form of Enter lets the finally block release the lock only if
                    // it was actually acquired.
                    System.Threading.Monitor.Enter(m_eventLock, ref taken);
                    m_eventAddinsRefreshed += value;
                }
                finally
                {
                    if (taken)
                    {
                        System.Threading.Monitor.Exit(m_eventLock);
                    }
                }
            }
            remove
            {
                bool taken = false;
                try
                {
                    System.Threading.Monitor.Enter(m_eventLock, ref taken);
                    m_eventAddinsRefreshed -= value;
                }
                finally
                {
                    if (taken)
                    {
                        System.Threading.Monitor.Exit(m_eventLock);
                    }
                }
            }
        }
        
        private event EventHandler m_eventAddinsRefreshed;
        private void OnAddinsRefreshed()
        {
            CyBasic.RaiseEvent(m_eventAddinsRefreshed, this, EventArgs.Empty);
        }

        /// <summary>
        /// Each call copies the kits into a new list sorted by display name, so callers cannot
        /// reorder the snapshot. Before the first load it returns an empty list.
        /// </summary>
        public IEnumerable<CyKitInfo> Kits
        {
            get
            {
                // Reading m_info once into a local makes the null check and the read use the same
                // snapshot, even if the loader publishes a new one in between. The other getters
                // follow the same pattern.
                CyAddinInfo info = m_info;
                if (info != null)
                {
                    var kits = new List<CyKitInfo>(info.m_kitDict.Values);
                    kits.Sort(CyKitInfo.CompareDisplayNames);
                    return kits;
                }
                return new List<CyKitInfo>();
            }
        }

        public int KitCount
        {
            get
            {
                CyAddinInfo info = m_info;

                int count = 0;

                if (info != null)
                {
                    count = info.m_kitDict.Count;
                }

                return count;
            }
        }

        /// <summary>
        /// Returns the snapshot's own dictionary, not a copy, keyed case-insensitively by library
        /// name. Before the first load it returns a fresh empty dictionary.
        /// </summary>
        public Dictionary<string, List<CyLibraryToInstallerMap.InstalledLibraryEntry>> KitInstalledDependencies
        {
            get
            {
                CyAddinInfo info = m_info;
                if (info != null)
                {
                    return info.m_deps;
                }
                
                return new Dictionary<string, List<CyLibraryToInstallerMap.InstalledLibraryEntry>>();
            }
        }

        /// <summary>
        /// Returns false before the first load. Otherwise it needs an exact, case-sensitive match
        /// against the trimmed part-number tags.
        /// </summary>
        public bool IsKitDeviceTagPresent(string tagName)
        {
            CyAddinInfo info = m_info;

            bool found = false;

            if (info != null)
            {
                found = info.m_kitDeviceTags.ContainsKey(tagName);
            }                      

            return found;
        }

        /// <summary>
        /// Returns the snapshot's list itself once loaded, and an empty list before that.
        /// </summary>
        public IEnumerable<string> LanguagePackLocations
        {
            get
            {
                CyAddinInfo info = m_info;
                if (info != null)
                {
                    return info.m_langPackLocations;
                }
                return new List<string>();
            }
        }
        #endregion

        #region Methods just for unit testing

        /// <summary>
        /// Paths only accumulate. Nothing in this class removes them.
        /// </summary>
        public void AllowPathInCustomizerSecurityCheckForThisUnitTest(string path)
        {
            m_tempCustPaths.Add(path);
        }

        public IEnumerable<string> CustomizerSecurityPathsForThisUnitTest
        {
            get { return m_tempCustPaths; }
        }

        #endregion

        #region Private Data
        private const string KIT_REGKEY = "kits";
        private const string LANGPACK_REGKEY = "language packs";
        private const string m_name = "Addin Discovery";
        private static readonly Guid m_guid = new Guid("{A3392F7F-E79D-4f9c-9865-89C68569D54B}");
        /// <summary>
        /// Null until the first load completes. Every reader copies it to a local before use.
        /// </summary>
        CyAddinInfo m_info;
        private readonly List<string> m_tempCustPaths = new List<string>();
        private readonly Dictionary<string, ICyExampleFilePrepper> m_examplePreppers = new Dictionary<string, ICyExampleFilePrepper>();
        #endregion
    }

    /// <summary>
    /// Parses one kit description in its constructor, and nothing reloads it afterwards.
    /// MalformedKit tells whether the file could be used at all; Valid tells whether it matches
    /// this product and version.
    /// </summary>
    public class CyKitInfo
    {
        #region Version and Constants
        public enum KitVersion
        {
            V0_1,
            V1_0
        }

        private const string m_startpageKitElement = "KitOnStartPage";
        private const string m_nonStartpageKitElement = "KitNotOnStartPage";

        private const string m_kitNameAttr = "KitName";
        private const string m_kitVersionAttr = "KitVersion";
        private const string m_productAttr = "Product";
        private const string m_productVersionAttr = "ProductVersion";
        private const string m_docAttr = "Documentation";

        private const string m_dependenciesAttr = "DefaultDependencies";
        #endregion

        #region Constructors
        public CyKitInfo(string infoFile, string dir, IEnumerable<CyKitInfo> loadedKits, KitVersion dataVersion)
        {
            m_infoFile = infoFile;
            m_dir = dir;
            m_dataVersion = dataVersion;
            // Version-specific parsing sets the fields, and both paths end in
            // ValidateAndLoadWorkspaces unless they return early as malformed.
            switch (dataVersion)
            {
                case KitVersion.V1_0:
                    LoadXML_v1_0(loadedKits);
                    break;
                case KitVersion.V0_1:
                    LoadXML_v0_1(loadedKits);
                    break;
                default:
                    // Reached only by enum values outside the two defined members, which are
                    // treated as malformed.
                    m_malformedKit = true;
                    break;
            }
        }

        /// <summary>
        /// Newer format: a schema-validated document whose kit data sits on one start-page or
        /// non-start-page element.
        /// </summary>
        private void LoadXML_v1_0(IEnumerable<CyKitInfo> loadedKits)
        {
            var doc = new System.Xml.XmlDocument();

            var settings = new System.Xml.XmlReaderSettings();
            try
            {
                CyApp app = CyApp.GetCurrentApp();
                // The schema file is found under the install folder's dtd directory. Any failure
                // during this setup, including one from the app lookup or from adding the schema,
                // marks the kit malformed before the description file is opened.
                string dtdDir = Path.Combine(app.InstallLocation, "dtd");
                string cykitinfo_schema = Path.Combine(dtdDir, "cykitinfo_v1.xsd");

                // Registers the schema under the same namespace that the root element is checked
                // against below.
                settings.Schemas.Add("http://galdenia.com/xsd/cykitinfo_v1", cykitinfo_schema);
                settings.Schemas.XmlResolver = new CyXmlResolver();
                settings.ValidationType = System.Xml.ValidationType.Schema;

            }
            catch (Exception)
            {
                m_malformedKit = true;
                return;
            }

            try
            {
                using (var reader = System.Xml.XmlReader.Create(m_infoFile, settings))
                {
                    doc.Load(reader);

                    // Validate with a null handler throws on the first schema error, and the catch
                    // turns that into a malformed kit.
                    doc.Validate(null);
                }
            }
            catch (Exception)
            {
                m_malformedKit = true;
                return;
            }

            // Rejects a document whose root element is not in the kit namespace, even if it
            // loaded.
            if (doc.DocumentElement.NamespaceURI != "http://galdenia.com/xsd/cykitinfo_v1")
            {
                m_malformedKit = true;
                return;
            }

            System.Xml.XmlElement kitElement = null;
            // Exactly one start-page element takes precedence; failing that, exactly one
            // non-start-page element is used. Having none, or several of each, leaves kitElement
            // null and the kit malformed.
            System.Xml.XmlNodeList elements = doc.GetElementsByTagName(m_startpageKitElement);
            if (elements.Count == 1 && elements[0] is System.Xml.XmlElement)
            {
                m_displayOnStartPage = true;
                kitElement = (System.Xml.XmlElement)elements[0];
            }
            else
            {
                elements = doc.GetElementsByTagName(m_nonStartpageKitElement);
                if (elements.Count == 1 && elements[0] is System.Xml.XmlElement)
                {
                    m_displayOnStartPage = false;
                    kitElement = (System.Xml.XmlElement)elements[0];
                }
            }

            if (kitElement == null)
            {
                m_malformedKit = true;
                return;
            }
            // GetAttribute returns an empty string for a missing attribute, so absent fields
            // become "" rather than null.
            m_kitName = kitElement.GetAttribute(m_kitNameAttr);
            m_kitVersionString = kitElement.GetAttribute(m_kitVersionAttr);
            m_product = kitElement.GetAttribute(m_productAttr);
            m_productVersionString = kitElement.GetAttribute(m_productVersionAttr);
            // The documentation path is resolved relative to the kit folder. An absolute attribute
            // value replaces the folder in Path.Combine.
            m_docFilePath = Path.Combine(m_dir, kitElement.GetAttribute(m_docAttr));
            m_dependencies = kitElement.GetAttribute(m_dependenciesAttr);

            // A start-page kit is rejected here only when all five fields are empty at once.
            // Non-start-page kits skip this check.
            if (m_displayOnStartPage && (m_kitName == String.Empty && m_kitVersionString == String.Empty
                && m_product == String.Empty && m_productVersionString == String.Empty && m_docFilePath == String.Empty))
            {
                m_malformedKit = true;
                return;
            }

            ValidateAndLoadWorkspaces(loadedKits);
        }

        /// <summary>
        /// Older format: data sits in attributes on the root element, with no schema, and the kit
        /// always shows on the start page.
        /// </summary>
        private void LoadXML_v0_1(IEnumerable<CyKitInfo> loadedKits)
        {
            m_displayOnStartPage = true;
            var doc = new System.Xml.XmlDocument();
            // With no resolver, external DTDs and entities are not fetched while loading.
            doc.XmlResolver = null;
            try
            {
                doc.Load(m_infoFile);
            }
            catch (Exception)
            {
                m_malformedKit = true;
                return;
            }

            m_kitName = doc.DocumentElement.GetAttribute(m_kitNameAttr);
            m_kitVersionString = doc.DocumentElement.GetAttribute(m_kitVersionAttr);
            m_product = doc.DocumentElement.GetAttribute(m_productAttr);
            m_productVersionString = doc.DocumentElement.GetAttribute(m_productVersionAttr);
            m_docFilePath = Path.Combine(m_dir, doc.DocumentElement.GetAttribute(m_docAttr));

            // Unlike the newer format, any one empty field rejects the kit.
            if (m_kitName == String.Empty || m_kitVersionString == String.Empty
                || m_product == String.Empty || m_productVersionString == String.Empty || m_docFilePath == String.Empty)
            {
                m_malformedKit = true;
                return;
            }

            ValidateAndLoadWorkspaces(loadedKits);
        }

        /// <summary>
        /// Gives the kit a display name unused among the already loaded kits, then decides
        /// validity, which controls whether workspaces are gathered.
        /// </summary>
        private void ValidateAndLoadWorkspaces(IEnumerable<CyKitInfo> loadedKits)
        {
            m_displayName = m_kitName;

            // Example: with "Foo" and "Foo (1)" already loaded, "Foo" is taken, then "Foo (1)" is
            // taken, so the kit becomes "Foo (2)".
            for (int uniqueNum = 1; ContainsDisplayName(loadedKits, m_displayName); uniqueNum++)
            {
                m_displayName = m_kitName + " (" + uniqueNum + ")";
            }

            m_valid = false;
            // Technically, both the kit name and the product name should be checked, but
            // that won't work for people who modified the installation - so just check the
            // product and don't give them an expected installed flag.
            if (String.Equals(m_product, System.Windows.Forms.Application.ProductName, StringComparison.OrdinalIgnoreCase))
            {
                try
                {
                    var kitVersion = new Version(m_productVersionString);
                    m_valid = kitVersion <= CyApp.GetCurrentApp().AppVersion;
                }
                catch (Exception)
                {
                    m_valid = false;
                }
            }

            if (m_valid)
            {
                // Only valid kits search the disk. Invalid ones get an empty array, so Workspaces
                // is never null for a kit that reached this point.
                m_wksps = GetWkspsInDir(m_dir);
            }
            else
            {
                m_wksps = new string[0];
            }
        }

        #endregion
        
        #region Internal utility routines
        private static IEnumerable<string> GetWkspsInDir(string dir)
        {
            var wkspList = new List<string>();
            _getWkspsInDir(dir, wkspList);
            return wkspList;
        }

        /// <summary>
        /// Depth-first recursion: a folder's own .cywrk files are added before those in its
        /// subfolders. The extension match is exact and case-sensitive, and if listing a folder's
        /// files fails, its subfolders are skipped too.
        /// </summary>
        private static void _getWkspsInDir(string dir, List<string> wksps)
        {
            CyErr err;
            string[] files;
            err = CyDirectory.GetFiles(dir, out files);
            if (err.IsOk)
            {
                foreach (var file in files)
                {
                    string ext = Path.GetExtension(file);
                    if (ext == ".cywrk")
                    {
                        // Stored normalized with the platform separator.
                        wksps.Add(CyPath.GetNormalizedPath(file, Path.DirectorySeparatorChar, false));
                    }
                }

                string[] dirs;
                err = CyDirectory.GetDirectories(dir, out dirs);
                if (err.IsOk)
                {
                    foreach (var directory in dirs)
                    {
                        _getWkspsInDir(directory, wksps);
                    }
                }
            }
        }

        /// <summary>
        /// Uses exact ordinal string equality, so "foo" and "Foo" are different display names.
        /// </summary>
        private static bool ContainsDisplayName(IEnumerable<CyKitInfo> kits, string name)
        {
            foreach (var info in kits)
            {
                if (info.DisplayName == name)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Culture-sensitive comparison, used by CyAddinManager.Kits to sort its copy.
        /// </summary>
        public static int CompareDisplayNames(CyKitInfo info1, CyKitInfo info2)
        {
            return String.Compare(info1.DisplayName, info2.DisplayName);
        }
        #endregion

        #region Public Routines
        /// <summary>
        /// Stays null for a malformed kit, because ValidateAndLoadWorkspaces, the only place that
        /// sets it, is then never reached.
        /// </summary>
        public IEnumerable<string> Workspaces
        {
            get
            {
                return m_wksps;
            }
        }

        public bool MalformedKit => m_malformedKit;

        public string DocFilePath => m_docFilePath;

        public bool Valid => m_valid;

        public string DisplayName => m_displayName;

        public string Directory => m_dir;

        public string ProductVersionString => m_productVersionString;

        public KitVersion DataVersion => m_dataVersion;

        /// <summary>
        /// Only the newer format fills this from the description file. Otherwise it keeps its ""
        /// default, and the older scan reads dependencies from the registry instead.
        /// </summary>
        public string Dependencies {
            get
            {
                return m_dependencies;
            }
            internal set
            {
                m_dependencies = value;
            }
        }

        public bool DisplayOnStartPage => m_displayOnStartPage;
        #endregion

        #region Members
        private string m_infoFile;
        private string m_kitName;
        private string m_displayName;
        private string m_kitVersionString;
        private string m_product;
        private string m_productVersionString;
        private string m_docFilePath;
        private string m_dependencies = "";
        private string m_dir;
        private bool m_valid;
        private bool m_malformedKit;
        KitVersion m_dataVersion;

        private bool m_displayOnStartPage;
        private IEnumerable<string> m_wksps;
        #endregion
    }

    /// <summary>
    /// A mutable bag filled only by the loading thread before CyAddinManager publishes it as
    /// m_info.
    /// </summary>
    class CyAddinInfo
    {

        public Dictionary<string, CyKitInfo> m_kitDict = new Dictionary<string, CyKitInfo>();
        /// <summary>
        /// Used as a set of device part-number tags. The values carry no meaning.
        /// </summary>
        public Dictionary<string, bool> m_kitDeviceTags = new Dictionary<string, bool>();

        public List<string> m_langPackLocations = new List<string>();
        /// <summary>
        /// Case-insensitive keys let library names that differ only in case share one installer
        /// list.
        /// </summary>
        public Dictionary<string, List<CyLibraryToInstallerMap.InstalledLibraryEntry>> m_deps
            = new Dictionary<string, List<CyLibraryToInstallerMap.InstalledLibraryEntry>>(StringComparer.OrdinalIgnoreCase);

        // Not needed to be saved in class state, we process those to generate m_deps entries
        public Dictionary<string, string> m_dependencyStrings = new Dictionary<string, string>();
    }

    /// <summary>
    /// Maps library paths, case-insensitively, to the installer entries that provide them, and
    /// answers lookups in both directions.
    /// </summary>
    public class CyLibraryToInstallerMap
    {
        public enum InstalledEntryType
        {
            Registry,
            SystemDefault
        }

        // unfortunately, Tuples aren't exactly good enough types with good names to replace the next class.
        public class InstalledLibraryEntry : Tuple<string, InstalledEntryType>
        {
            /// <summary>
            /// Deriving from Tuple gives value equality, so two entries with the same name and type
            /// compare equal.
            /// </summary>
            public InstalledLibraryEntry(string EntryName, InstalledEntryType EntryType) : base(EntryName, EntryType) { }
            public string EntryName => Item1;
            public InstalledEntryType EntryType => Item2;
        }

        private IDictionary<string, IEnumerable<InstalledLibraryEntry>> m_pathToApplicationsMap;

        public CyLibraryToInstallerMap()
        {
            m_pathToApplicationsMap = new Dictionary<string, IEnumerable<InstalledLibraryEntry>>(StringComparer.OrdinalIgnoreCase);
        }

        public IEnumerable<string> InstalledLibraries
        {
            get
            {
                return m_pathToApplicationsMap.Keys;
            }
        }

        /// <summary>
        /// Copies the given sequence into a new list, so later changes to the caller's collection
        /// do not show here. An existing entry for the same path is replaced.
        /// </summary>
        public void SetPathToApplicationsEntry(string canonicalPath, IEnumerable<InstalledLibraryEntry> applicationList)
        {
            m_pathToApplicationsMap[canonicalPath] = new List<InstalledLibraryEntry>(applicationList);
        }

        public void Clear()
        {
            m_pathToApplicationsMap.Clear();
        }

        /// <summary>
        /// Returns an empty array for an unknown path, so callers can enumerate the result without
        /// a null check.
        /// </summary>
        public IEnumerable<InstalledLibraryEntry> GetApplicationsForPath(string canonicalPath)
        {
            IEnumerable<InstalledLibraryEntry> result;
            if (!m_pathToApplicationsMap.TryGetValue(canonicalPath, out result))
            {
                return new InstalledLibraryEntry[] { };
            }
            return result;
        }

        /// <summary>
        /// A lazy filter: nothing is looked up until the result is enumerated, and only the names
        /// of entries of the given type are produced.
        /// </summary>
        public IEnumerable<string> GetApplicationsForPath(string canonicalPath, InstalledEntryType type)
        {
            foreach (var entry in GetApplicationsForPath(canonicalPath))
            {
                if (entry.EntryType == type)
                    yield return entry.EntryName;
            }
        }

        /// <summary>
        /// Each path is yielded at most once, since the inner loop breaks at its first matching
        /// Registry entry. Names are compared through CyBasic.StringEqual.
        /// </summary>
        public IEnumerable<string> GetPathsForRegistryEntry(string registryEntry)
        {
            foreach (var pair in m_pathToApplicationsMap)
            {
                foreach (var entry in pair.Value)
                {
                    if (entry.EntryType == InstalledEntryType.Registry && CyBasic.StringEqual(entry.EntryName, registryEntry))
                    {
                        yield return pair.Key;
                        break;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Holds a default kit-compatible part plus optional per-family replacements.
    /// </summary>
    class CyBaseDieKitCompatiblePartEntry
    {
        private readonly string m_defaultKitCompatiblePart;
        private readonly IDictionary<string, string> m_familyToKitCompatiblePartMap;

        public CyBaseDieKitCompatiblePartEntry(string defaultPart) : this(defaultPart, null)
        {
        }

        public CyBaseDieKitCompatiblePartEntry(string defaultPart, IDictionary<string, string> familyOverrides)
        {
            m_defaultKitCompatiblePart = defaultPart;
            // A null override map becomes an empty one, so every family falls back to the default.
            m_familyToKitCompatiblePartMap = familyOverrides ?? new Dictionary<string, string>();
        }

        public string GetKitCompatiblePart(string family)
        {
            string result;
            if (m_familyToKitCompatiblePartMap.TryGetValue(family, out result))
            {
                return result;
            }

            return m_defaultKitCompatiblePart;
        }

        /// <summary>
        /// Example: default "X" with two overrides gives "X(overrides = 2)", and with none it gives
        /// just "X".
        /// </summary>
        public override string ToString()
        {
            return string.Format("{0}{1}", m_defaultKitCompatiblePart, m_familyToKitCompatiblePartMap.Count == 0 ? "" : string.Format("(overrides = {0})", m_familyToKitCompatiblePartMap.Count));
        }
    }
}

namespace NorleNo.Common.Db.DeviceDb
{
    public static class CyTypeMapperTouch
    {
        /// <summary>
        /// The body is empty, so calling it performs no work.
        /// </summary>
        public static void Touch()
        {
        }
    }
}
