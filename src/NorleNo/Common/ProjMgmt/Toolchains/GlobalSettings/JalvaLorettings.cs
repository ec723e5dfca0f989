/*
 * Builds and reads the global build settings pages for code generation, the customizer, PDL,
 * target IDE export and debugging. Each page is a JalvaLorettings built from a page enum, a page
 * name, a help path and a list of CyToolChainSetting objects, each with a string ID, group,
 * default, edit style and format callback. Typed properties read stored strings through GetValue,
 * parse them with TryParse and fall back to a default on bad text. They write back strings through
 * SetValue under the GENERAL category. Custom controls are created on first use and cached; Clone
 * copies each setting but not the control.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using NorleNo.Common.Base;
using NorleNo.Common.Db.DeviceDb.Catalog;
using NorleNo.Common.ProjMgmt.GUI;
using NorleNo.Common.ProjMgmt.IDE.CmsisPack;
using NorleNo.Common.ProjMgmt.Model;
using NorleNo.Common.ProjMgmt.PDL;
using NorleNo.Common.ProjMgmt.Toolchains;
using NorleNo.JalneMex;

namespace NorleNo.Common.ProjMgmt.Toolchains.GlobalSettings
{
    /// <summary>
    /// Code generation page; the only value this class reads back is the skip flag.
    /// </summary>
    public class EvreRenSettings : JalvaLorettings
    {
        /// <summary>
        /// ID_SkipCodeGen is both the ID given to the setting in CreateSkipCodeGenSetting and the
        /// key ShouldSkipCodeGen passes to GetValue; the other two IDs are not read in this class.
        /// </summary>
        public const String ID_SkipCodeGen = "Skip Code Generation";
        public const String ID_CustFitterOpt = "Custom Fitter Options";
        public const String ID_CustCodeGenOpt = "Custom Code Gen Options";

        /// <summary>
        /// Hands the base the code generation page enum, its tool name, the caller's settings list
        /// and the help page path.
        /// </summary>
        public EvreRenSettings(IList<CyToolChainSetting> settings) : 
            base (
                  CyPropertyPagesEnums.CodeGen,
                  CyPrjMgmtResource.CodeGenToolName, 
                  settings, 
                  "build/Code_Generation_Properties.htm"
                 )
        {
        }

        /// <summary>
        /// Boolean.TryParse ignores case and surrounding white space, so "True" or " true " gives
        /// true; null, empty or any other text leaves skip at its default of false.
        /// </summary>
        public bool ShouldSkipCodeGen()
        {
            Boolean skip;
            var s = GetValue(ID_SkipCodeGen);
            Boolean.TryParse(s, out skip);
            return skip;
        }

        /// <summary>
        /// Builds the skip flag as a True/False combo list whose default is the localized false
        /// text and whose format callback yields nothing for any value.
        /// </summary>
        public static CyToolChainSetting CreateSkipCodeGenSetting()
        {
			var values = new Dictionary<String, String>
			                   	{
			                   		{"True", CyPrjMgmtResource.BooleanValueTrue},
			                   		{"False", CyPrjMgmtResource.BooleanValueFalse}
			                   	}; ;
			var dispValues = new Dictionary<string, String>
			{
				{"True", CyPrjMgmtResource.BooleanValueTrue },
				{"False", CyPrjMgmtResource.BooleanValueFalse}
			};
                                        
            var result = new CyToolChainSettingComboList(
                ID_SkipCodeGen,
                CyToolChainSetting.Group.CODE_GEN,
                CyPrjMgmtResource.CodeGenSkipName,
                CyPrjMgmtResource.CodeGenSkipDesc,
                dispValues, 
                CyPrjMgmtResource.BooleanValueFalse, 
                FormatReturnEmptyString,
                values);

            return result;
        }

        /// <summary>
        /// Because this is an iterator, yield break produces a sequence with zero items for every
        /// project and value, including null.
        /// </summary>
        protected static IEnumerable<String> FormatReturnEmptyString(CyPrjMgmtProject proj, String value)
        {
            yield break; // this is the way to return empty list from an iterator
        }

    }

    /// <summary>
    /// Not a subclass: Create returns a plain JalvaLorettings holding the three customizer
    /// settings.
    /// </summary>
    internal class CyGlobalCustomizerSettings
    {
        public const String ID_CmdLine = "Command Line Options";
        public const String ID_AssemblyReferences = "Assembly References";
        /// <summary>
        /// The two build mode value constants are the stored values; the localized texts are only
        /// what the user sees.
        /// </summary>
        public const String ID_BuildMode = "Customizer Build Mode";
        public const String ID_BuildModeValueDebug = "Debug";
        public const String ID_BuildModeValueRelease = "Release";
        
        /// <summary>
        /// Builds the settings in a fixed order: assembly references as a file list with a
        /// validator, command line options as a list, then the build mode combo with Release as
        /// default. All three are in the GENERAL group.
        /// </summary>
        internal static JalvaLorettings Create()
        {
            var settings = new List<CyToolChainSetting>();
            
            var asmsSetting = new CyToolChainSetting(
                ID_AssemblyReferences,
                CyToolChainSetting.Group.GENERAL,
                CyPrjMgmtResource.CustomizerAssemblyReferences,
                CyPrjMgmtResource.CustomizerAssemblyReferencesDescr,
                String.Empty,
                CyToolChainEditStyle.FILE_LIST,
                FormatNoFormat);
            // The validator is attached before the setting is added, so the setting enters the
            // list already carrying it.
            asmsSetting.Validator = ValidateAssemblies;
            settings.Add(asmsSetting);
            
            settings.Add(new CyToolChainSetting(
                ID_CmdLine,
                CyToolChainSetting.Group.GENERAL,
                CyPrjMgmtResource.CustomizerCmdLine,
                CyPrjMgmtResource.CustomizerCmdLineDescr,
                String.Empty,
                CyToolChainEditStyle.LIST,
                FormatNoFormat));
            
            // Maps localized display text to the stored Debug or Release value, while
            // buildModeDispValues maps the other way. If both localized texts were equal, the
            // collection initializer's second Add would throw ArgumentException.
            var buildModeValues = new Dictionary<String, String>
			                   	{
			                   		{CyPrjMgmtResource.CustomizerBuildModeValue_Debug, ID_BuildModeValueDebug},
			                   		{CyPrjMgmtResource.CustomizerBuildModeValue_Release, ID_BuildModeValueRelease}
			                   	};
            var buildModeDispValues = new Dictionary<String, String>
			{
				{ID_BuildModeValueDebug, CyPrjMgmtResource.CustomizerBuildModeValue_Debug},
				{ID_BuildModeValueRelease, CyPrjMgmtResource.CustomizerBuildModeValue_Release}
			};
            settings.Add(new CyToolChainSettingComboList(
                ID_BuildMode,
                CyToolChainSetting.Group.GENERAL,
                CyPrjMgmtResource.CustomizerBuildMode,
                CyPrjMgmtResource.CustomizerBuildModeDescr,
                buildModeValues,
                CyPrjMgmtResource.CustomizerBuildModeValue_Release, 
                FormatNoFormat,
                buildModeDispValues));

            return new JalvaLorettings(CyPropertyPagesEnums.Customizer, CyPrjMgmtResource.CustomizerToolName, settings, "build/Customizer_Properties.htm");
        }

        /// <summary>
        /// Yields the value unchanged as a single element; a null value yields one null element
        /// rather than an empty sequence.
        /// </summary>
        private static IEnumerable<String> FormatNoFormat(
            CyPrjMgmtProject proj, 
            String value)
        {
            yield return value;
        }

        /// <summary>
        /// The value must not be null, since it is converted with ToString. The method only warns
        /// and never rejects. For each non-empty path with a .dll extension, it compares the file
        /// name without extension to the name of the folder holding it. For example,
        /// "libs\Foo\Foo.dll" gives "Foo" and "Foo", so a warning is raised, while "libs\Foo.dll"
        /// gives "Foo" and "libs", so none is.
        /// </summary>
        private static Boolean ValidateAssemblies(PropertyDescriptor pd, Object value, out String msg)
        {
            msg = String.Empty;
            var assemblyPaths = CyBasic.ConvertStringToList(value.ToString());
            // A null list skips the whole check.
            if (assemblyPaths != null)
            {
                foreach (var path in assemblyPaths)
                {
                    if (!String.IsNullOrEmpty(path) && CyBasic.StringEqual(Path.GetExtension(path), ".dll")) 
                    {
                        String asmName = Path.GetFileNameWithoutExtension(path);
                        // For a bare file name such as "Foo.dll" this is empty, and for a root
                        // path it is null; either way the folder comparison is skipped.
                        var dirName = Path.GetDirectoryName(path);
                        if (!String.IsNullOrEmpty(dirName))
                        {
                            String parentDir;
                            try
                            {
                                // DirectoryInfo.Name is just the last path segment and does not
                                // need the folder to exist; the constructor can throw on a
                                // malformed path, which skips only that entry.
                                var pDirInfo = new DirectoryInfo(dirName);
                                parentDir = pDirInfo.Name;
                            }
                            catch
                            {
                                continue; // cant get dir info - move to the next path
                            }
                            
                            if (CyBasic.StringEqual(parentDir, asmName))
                            {
                                prj.CustomizerExtAssemblyDirWarning(CyApp.GetCurrentApp().MessageManager, path);
                            }
                        }
                    }
                }
            }

            // Always reports success with an empty message, whatever the paths held.
            msg = String.Empty;
            return true;
        }
    }

    /// <summary>
    /// PDL page with three settings: whether to use the default PDL, a custom PDL folder, and the
    /// selected software packages.
    /// </summary>
    public class CyGlobalPdlSettings : JalvaLorettings
    {
        public const String ID_USE_DEFAULT_PDL = "Use Default PDL";
        public const String ID_CUSTOM_PDL_PATH = "Custom PDL";
        public const String ID_SELECTED_PDL_PACKAGES = "PDL Packages";

        /// <summary>
        /// Passed to the custom control and kept so Clone can give the copy the same query.
        /// </summary>
        private readonly Func<string, CyRsltOrErr<CyPdlMgr.MiddlewareSet>> m_middlewareQuery;
        private readonly ICyDcDevice m_device;
        /// <summary>
        /// Stays null until CustomControl is first read.
        /// </summary>
        private CyBuildSettingCustomControl m_customControl;

        /// <summary>
        /// Private, so instances come only from Create and Clone.
        /// </summary>
        private CyGlobalPdlSettings(ICyDcDevice device, IList<CyToolChainSetting> settings, Func<String, CyRsltOrErr<CyPdlMgr.MiddlewareSet>> middlewareQuery) : 
            base(
                    CyPropertyPagesEnums.PDL,
                    CyPrjMgmtResource.PdlPageName, 
                    settings, 
                    "build/PDL_Properties.htm"
                )
        {
            m_middlewareQuery = middlewareQuery;
            m_device = device;
        }

        public override CyBuildSettingCustomControl CustomControl
        {
            // Creates the control on first read and returns that same instance on every later
            // read.
            get { return m_customControl ?? (m_customControl = new CyBuildSettingPdlControl(this, m_middlewareQuery, m_device)); }
        }


        /// <summary>
        /// Defaults are "True" for using the default PDL, an empty custom path and an empty package
        /// list; names and descriptions are empty strings.
        /// </summary>
        public static CyGlobalPdlSettings Create(ICyDcDevice device, Func<string, CyRsltOrErr<CyPdlMgr.MiddlewareSet>> middlewareQuery)
        {
            var settings = new List<CyToolChainSetting>();

            settings.Add (new CyToolChainSetting(ID_USE_DEFAULT_PDL, CyToolChainSetting.Group.GENERAL, "", "", true.ToString(), CyToolChainEditStyle.TEXT, FormatNoFormat));
            settings.Add (new CyToolChainSetting(ID_CUSTOM_PDL_PATH, CyToolChainSetting.Group.GENERAL, "", "", "", CyToolChainEditStyle.DIRECTORY, FormatNoFormat));
            settings.Add (new CyToolChainSetting(ID_SELECTED_PDL_PACKAGES, CyToolChainSetting.Group.GENERAL, "", "", "", CyToolChainEditStyle.LIST, FormatNoFormat));

            var result = new CyGlobalPdlSettings(device, settings, middlewareQuery);

            return result;
        }

        private static IEnumerable<String> FormatNoFormat(CyPrjMgmtProject proj, String value)
        {
            yield return value;
        }
        
        /// <summary>
        /// Missing or unparsable text counts as true, matching the default. The setter stores
        /// bool.ToString output, "True" or "False".
        /// </summary>
        internal Boolean UseDefaultPdl
        {
            get
            {
                var val = GetValue(ID_USE_DEFAULT_PDL);
                bool ret;
                if (Boolean.TryParse(val, out ret))
                    return ret;

                return true;
            }
            set
            {
                SetValue(CyToolChainSettings.ConvertCategory(CyToolChainSetting.Group.GENERAL), ID_USE_DEFAULT_PDL, value.ToString());
            }
        }

        /// <summary>
        /// Stored and returned as raw text with no path checks.
        /// </summary>
        internal String CustomPdlPath
        {
            get
            {
                return GetValue(ID_CUSTOM_PDL_PATH);
            }
            set
            {
                SetValue(CyToolChainSettings.ConvertCategory(CyToolChainSetting.Group.GENERAL), ID_CUSTOM_PDL_PATH, value);
            }
        }

        /// <summary>
        /// The getter drops entries that fail CyPdlSwPackage.Parse without reporting them, and
        /// entries equal under the package type's equality are kept once. The setter needs a
        /// non-null set; it writes each package's SerializeableString into an array sized to Count,
        /// then joins the array into one stored string.
        /// </summary>
        internal ISet<CyPdlSwPackage> SelectedPdlSwPackages
        {
            get
            {
                var strs = CyBasic.ConvertStringToList(GetValue(ID_SELECTED_PDL_PACKAGES));
                ISet<CyPdlSwPackage> packages = new HashSet<CyPdlSwPackage>();
                foreach (var str in strs)
                {
                    var r = CyPdlSwPackage.Parse(str);
                    if (r.IsOk)
                    {
                        packages.Add(r.Value);
                    }
                }
                
                return packages;
            }
            set
            {
                String[]  result = new string[value.Count];
                var i = 0;
                foreach(var s in value)
                {
                    result[i++] = s.SerializeableString;
                }
                
                SetValue(CyToolChainSettings.ConvertCategory(CyToolChainSetting.Group.GENERAL), ID_SELECTED_PDL_PACKAGES, CyBasic.ConvertStrListToString(result));
            }
        }

        /// <summary>
        /// Clones each setting, then builds a new instance sharing the device and middleware query.
        /// m_customControl is not copied, so the clone creates its own control on first use.
        /// </summary>
        internal override JalvaLorettings Clone()
        {
            var settings = new List<CyToolChainSetting>();

            foreach(var set in Settings)
            {
                settings.Add(set.Clone());
            }

            var r = new CyGlobalPdlSettings(m_device, settings, m_middlewareQuery);
            // there are no values to transfer

            return r;
        }

    }

    /// <summary>
    /// Target IDE page: one list of per-IDE export flags, plus the vendor, name and three version
    /// numbers of a CMSIS pack.
    /// </summary>
    public class CyGlobalTargetIdesSettings : JalvaLorettings
    {
        public const String ID_TARGET_IDES = "Target IDEs";
        public const String ID_PACK_VENDOR = "CMSIS Pack Vendor";
        public const String ID_PACK_NAME = "CMSIS Pack Name";
        public const String ID_PACK_MAJOR = "CMSIS Pack Major";
        public const String ID_PACK_MINOR = "CMSIS Pack Minor";
        public const String ID_PACK_REVISION = "CMSIS Pack Revision";

        /// <summary>
        /// Stays null until CustomControl is first read.
        /// </summary>
        private CyBuildSettingCustomControl m_customControl;

        internal CyGlobalTargetIdesSettings(IList<CyToolChainSetting> settings) : 
            base(
                    CyPropertyPagesEnums.TargetIdes,
                    CyPrjMgmtResource.TargetIdesPageName, 
                    settings, 
                    "build/Target_IDE_Properties.htm"
                )
        {
        }

        public override CyBuildSettingCustomControl CustomControl 
        {
            // Created on first read and reused afterwards.
            get { return m_customControl ?? (m_customControl = new CyBuildSettingTargetIdesControl(this)); }
        }

        /// <summary>
        /// The target IDE list defaults to NUM_TARGET_IDES entries of "0", so with three IDEs it
        /// would hold three zeros. The pack version defaults to major 1, minor 0, revision 0.
        /// </summary>
        public static JalvaLorettings Create()
        {
            var settings = new List<CyToolChainSetting>();

            var s = new List<String>();
            for (int i = 0; i < CyAutoPmInternalExport.NUM_TARGET_IDES; i++)
            {
                s.Add("0");
            }
            settings.Add(new CyToolChainSetting(ID_TARGET_IDES, CyToolChainSetting.Group.GENERAL, "", "", CyBasic.ConvertStrListToString(s), CyToolChainEditStyle.LIST, FormatNoFormat));
            settings.Add(new CyToolChainSetting(ID_PACK_VENDOR, CyToolChainSetting.Group.GENERAL, "", "", "Galdenia", CyToolChainEditStyle.TEXT, FormatNoFormat));
            settings.Add(new CyToolChainSetting(ID_PACK_NAME, CyToolChainSetting.Group.GENERAL, "", "", "Pack", CyToolChainEditStyle.TEXT, FormatNoFormat));
            settings.Add(new CyToolChainSetting(ID_PACK_MAJOR, CyToolChainSetting.Group.GENERAL, "", "", "1", CyToolChainEditStyle.TEXT, FormatNoFormat));
            settings.Add(new CyToolChainSetting(ID_PACK_MINOR, CyToolChainSetting.Group.GENERAL, "", "", "0", CyToolChainEditStyle.TEXT, FormatNoFormat));
            settings.Add(new CyToolChainSetting(ID_PACK_REVISION, CyToolChainSetting.Group.GENERAL, "", "", "0", CyToolChainEditStyle.TEXT, FormatNoFormat));

            var result = new CyGlobalTargetIdesSettings(settings);

            return result;
        }

        internal static IEnumerable<String> FormatNoFormat(CyPrjMgmtProject proj, String value)
        {
            yield return value;
        }

        /// <summary>
        /// The getter returns the parsed list only when it has exactly NUM_TARGET_IDES entries and
        /// every entry parses. With three IDEs, entries "1", "x", "2" stop at index 1, so j ends at
        /// 1 and an all-zero array is returned; a list of the wrong length also gives zeros. The
        /// setter ignores an array of the wrong length without any error.
        /// </summary>
        private int[] ExportSettingsArr
        {
            get
            {
                var s = CyBasic.ConvertStringToList(GetValue(ID_TARGET_IDES));
                if (s.Count == CyAutoPmInternalExport.NUM_TARGET_IDES)
                {
                    var result = new int[CyAutoPmInternalExport.NUM_TARGET_IDES];// init to 0
                    int v;
                    int j = 0;
                    // j is declared outside the loop so that, afterwards, j equal to the array
                    // length proves every entry parsed.
                    for (; j < result.Length; j++)
                    {
                        if (!Int32.TryParse(s[j], out v))
                        {
                            break;
                        }
                        result[j] = v;
                    }
                    if (j == result.Length)
                    {
                        return result;
                    }
                }
                
                // rest is mismatch or exception
                return new int[CyAutoPmInternalExport.NUM_TARGET_IDES]; // init to 0

            }
            set
            {
                if (value.Length == CyAutoPmInternalExport.NUM_TARGET_IDES)
                {
                    var strs = new List<String>();
                    foreach (var v in value)
                    {
                        strs.Add(v.ToString());
                    }
                    var settingStr = CyBasic.ConvertStrListToString(strs);
                    SetValue(CyToolChainSettings.ConvertCategory(CyToolChainSetting.Group.GENERAL), ID_TARGET_IDES, settingStr);
                }
            }
        }

        internal String PackVendor
        {
            get
            {
                return GetValue(ID_PACK_VENDOR);
            }
            set
            {
                SetValue(CyToolChainSettings.ConvertCategory(CyToolChainSetting.Group.GENERAL), ID_PACK_VENDOR, value);
            }
        }

        internal String PackName
        {
            get
            {
                return GetValue(ID_PACK_NAME);
            }
            set
            {
                SetValue(CyToolChainSettings.ConvertCategory(CyToolChainSetting.Group.GENERAL), ID_PACK_NAME, value);
            }
        }

        /// <summary>
        /// Unparsable text reads as 0; PackMinor and PackRevision work the same way.
        /// </summary>
        internal int PackMajor
        {
            get
            {
                int ret = 0;
                Int32.TryParse(GetValue(ID_PACK_MAJOR), out ret);
                return ret;
            }
            set
            {
                SetValue(CyToolChainSettings.ConvertCategory(CyToolChainSetting.Group.GENERAL), ID_PACK_MAJOR, value.ToString());
            }
        }

        internal int PackMinor
        {
            get
            {
                int ret = 0;
                Int32.TryParse(GetValue(ID_PACK_MINOR), out ret);
                return ret;
            }
            set
            {
                SetValue(CyToolChainSettings.ConvertCategory(CyToolChainSetting.Group.GENERAL), ID_PACK_MINOR, value.ToString());
            }
        }

        internal int PackRevision
        {
            get
            {
                int ret = 0;
                Int32.TryParse(GetValue(ID_PACK_REVISION), out ret);
                return ret;
            }
            set
            {
                SetValue(CyToolChainSettings.ConvertCategory(CyToolChainSetting.Group.GENERAL), ID_PACK_REVISION, value.ToString());
            }
        }

        /// <summary>
        /// The getter wraps a new array on each read, so SetSetting on the result changes only that
        /// array until it is assigned back here. The setter accepts only CyExportSettings
        /// instances; any other ISettings implementation is ignored.
        /// </summary>
        public CyAutoPmInternalExport.ISettings ExportSettings
        {
            get
            {
                return new CyExportSettings(ExportSettingsArr);
            }
            set
            {
                var v = value as CyExportSettings;
                if (v != null)
                {
                    ExportSettingsArr = v.IntArray;
                }
            }
        }

        /// <summary>
        /// The getter combines the five stored pack values into one CyPackName. The setter needs a
        /// non-null value and writes the vendor, name and three version parts one SetValue call at
        /// a time.
        /// </summary>
        public CyPackName PackExportSettings
        {
            get
            {
                return new CyPackName(PackVendor, PackName, Convert.ToInt32(PackMajor), Convert.ToInt32(PackMinor), Convert.ToInt32(PackRevision));
            }
            set
            {
                var v = value;
                PackVendor = v.Vendor;
                PackName = v.UserPackName;
                PackMajor = v.Major;
                PackMinor = v.Minor;
                PackRevision = v.Revision;
            }
        }

        /// <summary>
        /// Every entry is zero, the same as the default Create stores.
        /// </summary>
        public static CyAutoPmInternalExport.ISettings GetEmptyExportSettings()
        {
            return new CyExportSettings(new int[CyAutoPmInternalExport.NUM_TARGET_IDES]);
        }

        /// <summary>
        /// Clones each setting into a new instance; the cached control is not copied, so the clone
        /// builds its own.
        /// </summary>
        internal override JalvaLorettings Clone()
        {
            var settings = new List<CyToolChainSetting>();

            foreach (var set in Settings)
            {
                settings.Add(set.Clone());
            }

            var r = new CyGlobalTargetIdesSettings(settings);
            // there are no values to transfer

            return r;
        }

        /// <summary>
        /// Wraps the given array without copying it, so IntArray returns the same array that
        /// SetSetting changes.
        /// </summary>
        private class CyExportSettings : CyAutoPmInternalExport.ISettings
        {
            private int[] m_array;

            public CyExportSettings(int[] arr)
            {
                m_array = arr;
            }

            public int[] IntArray
            {
                get
                {
                    return m_array;
                }
            }

            /// <summary>
            /// An IDE index at or past NUM_TARGET_IDES reads as DONT_EXPORT instead of indexing the
            /// array.
            /// </summary>
            public CyAutoPmInternalExport.Setting GetSetting(CyAutoPmInternalExport.TargetIde ide)
            {
                if (CyAutoPmInternalExport.NUM_TARGET_IDES <= (int)ide)
                {
                    return CyAutoPmInternalExport.Setting.DONT_EXPORT;
                }

                return (CyAutoPmInternalExport.Setting)m_array[(int)ide];
            }

            /// <summary>
            /// An IDE index at or past NUM_TARGET_IDES is ignored without error.
            /// </summary>
            public void SetSetting(CyAutoPmInternalExport.TargetIde ide, CyAutoPmInternalExport.Setting setting)
            {
                if ((int)ide < CyAutoPmInternalExport.NUM_TARGET_IDES)
                {
                    m_array[(int)ide] = (int)setting;
                }
            }
        }
    }

    /// <summary>
    /// Debug page with one setting: the debug target, picked from three fixed choices with
    /// ACD_TARGET as default.
    /// </summary>
    public static class CyGlobalDebugSettings
    {
        public const String ID_DebugTarget = "Debug Target";

        public const String ACD_TARGET    = "Application Code and Data";
        public const String ACD2_TARGET   = "Application Code and Data 2";
        public const String BOOTLOADER_TARGET = "Bootloader";

        public static JalvaLorettings Create()
        {
            var settings = new List<CyToolChainSetting>();

            // Keys and values are the same text, so the stored value and the shown choice match.
            IDictionary<String, String> debugTargets = new Dictionary<string, string>
            {
                {ACD_TARGET, ACD_TARGET},
                {ACD2_TARGET, ACD2_TARGET},
                {BOOTLOADER_TARGET, BOOTLOADER_TARGET},
            };

			settings.Add(new CyToolChainSettingDynamicComboList(
                 ID_DebugTarget,
                 CyToolChainSetting.Group.GENERAL,
                 CyPrjMgmtResource.DebugTargetName,
                 CyPrjMgmtResource.DebugTargetDesc,
				 debugTargets));

			return new JalvaLorettings(CyPropertyPagesEnums.Debug, CyPrjMgmtResource.DebugPageName,
				settings, "build/Debug_Properties.htm");
        }

        /// <summary>
        /// Combo list whose choices are the dictionary's values and which yields no command-line
        /// text.
        /// </summary>
        private class CyToolChainSettingDynamicComboList : CyToolChainSettingComboList
        {
            private IDictionary<String, String> m_values;

            /// <summary>
            /// Returns the dictionary's live Values collection, so changes to the dictionary show
            /// up here.
            /// </summary>
            public override ICollection<String> Values
            {
                get
                {
                    return m_values.Values;
                }
            }

            /// <summary>
            /// The same dictionary is passed as both maps, and the default is fixed to ACD_TARGET.
            /// </summary>
            public CyToolChainSettingDynamicComboList(string id, CyToolChainSetting.Group category, 
                string name, string desc, 
                IDictionary<String, String> values) 
                : base (id, category, name, desc, values, ACD_TARGET, FormatNoFormat, values)
            {
                m_values = values;
            }


            /// <summary>
            /// Overrides the base to yield nothing for any project.
            /// </summary>
            public override IEnumerable<string> GetCommandLine(CyPrjMgmtProject proj)
            {
                yield break;
            }
            
            /// <summary>
            /// The copy shares the original's dictionary rather than a copy of it, and takes over
            /// the current value through SetValue.
            /// </summary>
            public override CyToolChainSetting Clone()
            {
                var r = new CyToolChainSettingDynamicComboList(ID, Category, Name, Description, m_values);
                r.SetValue(CurrentValue);
                return r;
            }

            private static IEnumerable<string> FormatNoFormat(CyPrjMgmtProject proj, string value)
            {
                yield return value;
            }
        }
    }




}
