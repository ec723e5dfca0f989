/*
 * Describes the individual build settings a toolchain exposes and links them to a property grid
 * and to persisted project data. CyToolChainSetting holds a default and a current value, and turns
 * the current value into command-line arguments through a formatting delegate supplied at
 * construction. CyToolChainSettingPropDescriptor builds a property descriptor chosen by the
 * setting's edit style, seeds it with the current value and routes later grid edits back through
 * SetValue. CyToolChainSettingComboList limits values to a fixed set of display keys and maps each
 * key to the text given to the formatter. It uses CyPersistedEnumValueConverter to translate
 * between those keys and the strings stored on disk.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using NorleNo.Common.Base;
using NorleNo.Common.ProjMgmt.Common;
using NorleNo.Common.ProjMgmt.Model;

namespace NorleNo.Common.ProjMgmt.Toolchains
{
	/// <summary>
	/// A single named toolchain option with its ID, display group, default and current value, edit
	/// style, and the delegate that formats it for the command line.
	/// </summary>
	[System.Diagnostics.DebuggerDisplay("{ID} Name={Name} Value={CurrentValue}")]
	public class CyToolChainSetting
	{
		// set these to get at a pre-defined setting in a toolchain plugin
		public const string ID_AddIncDirs = "Additional Include Directories";
		public const string ID_CmdLine = "Command Line";
		public const string ID_OptimizationPage = "Optimization;";
		public const string ID_OutputDir = "Output Directory";
		public const string ID_PreprocessorDefs = "Preprocessor Definitions";
		public const string ID_AddLibs = "Additional Libraries";
		public const string ID_AddLibDirs = "Additional Library Directories";
		public const string ID_AddLinkFiles = "Additional Link Files";
		public const string ID_CustomLinkerScript = "Custom Linker Script";
		public const string ID_OptimizationLevelProp = "Optimization Level";
		public const string ID_LinkTimeOptimizationProp = "Link Time Optimization";
		public const string ID_FatLtoObjectsProp = "Fat LTO objects";
	    public const string ID_PreBuildCommands = "Pre Build Commands";
        public const string ID_PostBuildCommands = "Post Build Commands";

        /// <summary>
        /// Text forms for boolean and optimization choices, since every setting value is held as a
        /// string.
        /// </summary>
        public const string ID_BooleanValueTrue = "True";
		public const string ID_BooleanValueFalse = "False";

		public const string ID_OptValueNone = "None";
		public const string ID_OptValueSize = "Size";
		public const string ID_OptValueSpeed = "Speed";
		public const string ID_OptValueMinimal = "Minimal";
		public const string ID_OptValueDebug = "Debug";
		public const string ID_OptValueHigh = "High";

		/// <summary>
		/// Display grouping; GetCategoryStr turns each member into the category heading shown in
		/// the property grid.
		/// </summary>
		public enum Group
		{
			GENERAL,
			DEBUG,
			COMMAND_LINE,
			OPTIMIZATION,
			CODE_GEN,
			LISTING,
			FITTER,
			SYNTHESIS,
            USER_COMMANDS,
		}

		/// <summary>
		/// Receives the project and a value string and yields the argument strings; the base class
		/// passes CurrentValue, while the combo subclass passes the command-line text mapped from
		/// it.
		/// </summary>
		protected readonly Func<CyPrjMgmtProject, string, IEnumerable<string>> m_cmdLineFormat;
		public readonly string ID;
		public readonly Group Category;
		public readonly string Name;
		public readonly string Description;
		public readonly string DefaultValue;
		public readonly CyToolChainEditStyle EditStyle;

		/// <summary>
		/// Changed only through SetValue, RestoreDefault, SetFromPersistedValue or cloning, so a
		/// subclass can refuse values by overriding SetValue.
		/// </summary>
		public string CurrentValue
		{
			get;
			private set;
		}
		/// <summary>
		/// Given to the property descriptor for combo, list, file-list, path-list, file and
		/// directory styles; TEXT and unlisted styles build a descriptor without it.
		/// </summary>
		public CyPropValidator Validator { get; set; }

		public CyToolChainSetting(string id, Group category, string name, string desc, string defaultVal,
			CyToolChainEditStyle editStyle, Func<CyPrjMgmtProject, String, IEnumerable<string>> cmdLineFormat)
		{
			ID = id;
			Category = category;
			Name = name;
			Description = desc;
			DefaultValue = defaultVal;
			// The current value starts equal to the default, so a new setting reports DefaultValue
			// until it is changed.
			CurrentValue = defaultVal;
			EditStyle = editStyle;
			m_cmdLineFormat = cmdLineFormat;
		}

		/// <summary>
		/// Virtual so subclasses can reject values; the ValueChanged handler wired in
		/// CreatePropDescriptor calls this for every grid edit.
		/// </summary>
		public virtual void SetValue(string value)
		{
			CurrentValue = value;
		}

		public void RestoreDefault()
		{
			CurrentValue = DefaultValue;
		}

	    public virtual IEnumerable<string> GetCommandLine(CyPrjMgmtProject proj)
		{
			return m_cmdLineFormat(proj, CurrentValue);
		}

		/// <summary>
		/// The base class persists the current value unchanged; CyToolChainSettingComboList
		/// overrides this to translate it.
		/// </summary>
		public virtual string GetPersistedValue()
		{
			return CurrentValue;
		}

		/// <summary>
		/// Assigns directly rather than calling SetValue, so a check in an overridden SetValue only
		/// applies if the override of this method calls SetValue itself.
		/// </summary>
		public virtual void SetFromPersistedValue(string value)
		{
			CurrentValue = value;
		}

		/// <summary>
		/// The copy shares the same formatting delegate and starts with the same current value;
		/// later SetValue calls on one do not change the other.
		/// </summary>
		public virtual CyToolChainSetting Clone()
		{
			var setting = new CyToolChainSetting(ID, Category, Name, Description, DefaultValue, EditStyle, m_cmdLineFormat);
			setting.CurrentValue = CurrentValue;
			return setting;
		}

		public virtual void PopulateParentData(CyToolChainSettings parent)
		{
			// no-op by default; derived settings override this when they need data from the parent
		}
	}

	/// <summary>
	/// Builds the property-grid descriptor for one setting.
	/// </summary>
	internal static class CyToolChainSettingPropDescriptor
	{
		/// <summary>
		/// Picks the descriptor constructor and editor from the edit style, and hands anchorDir to
		/// the list, file and folder editors. NO_EDIT returns null, so no descriptor exists for
		/// that setting. The descriptor receives DefaultValue as its default and is then set to
		/// CurrentValue.
		/// </summary>
		public static CyPropDescriptor CreatePropDescriptor(CyToolChainSetting setting, string anchorDir)
		{
			CyPropDescriptor propDescr = null;
			switch (setting.EditStyle)
			{
				case CyToolChainEditStyle.COMBO_SELECTION:
					var comboSetting = setting as CyToolChainSettingComboList;
					if (comboSetting != null)
					{
						// The choices come from the combo subclass's value keys, so the grid
						// offers only values its SetValue accepts.
						propDescr = new CyPropDescriptor(setting.Name, setting.DefaultValue, setting.Description, GetCategoryStr(setting.Category), setting.Validator, true,
							comboSetting.ValueCollection, SETTING_ID: setting.ID);
					}
					break;
				case CyToolChainEditStyle.TEXT:
					propDescr = new CyPropDescriptor(setting.Name, setting.DefaultValue, setting.Description,
						GetCategoryStr(setting.Category), SETTING_ID: setting.ID);
					break;
				case CyToolChainEditStyle.LIST:
					propDescr = new CyPropDescriptor(typeof (string), setting.Name, setting.DefaultValue,
						setting.Description,
						GetCategoryStr(setting.Category), Editor: new CyColonSepListEditor(anchorDir), Validator: setting.Validator, AtDesignTime: true, SETTING_ID: setting.ID);
					break;
				case CyToolChainEditStyle.FILE_LIST:
					propDescr = new CyPropDescriptor(typeof (string), setting.Name, setting.DefaultValue,
						setting.Description,
						GetCategoryStr(setting.Category), Editor: new CyColonSepListEditorWithFileFinder(anchorDir), Validator: setting.Validator, AtDesignTime: true, SETTING_ID: setting.ID);
					break;
				case CyToolChainEditStyle.PATH_LIST:
					propDescr = new CyPropDescriptor(typeof (string), setting.Name, setting.DefaultValue,
						setting.Description,
						GetCategoryStr(setting.Category), Editor: new CyColonSepListEditorWithDirFinder(anchorDir), Validator: setting.Validator, AtDesignTime: true, SETTING_ID: setting.ID);
					break;
				case CyToolChainEditStyle.FILE:
					// The file-browser filter uses the Windows dialog format of
					// description|pattern pairs, ending with an entry for all files.
					propDescr = new CyPropDescriptor(typeof (string), setting.Name, setting.DefaultValue,
						setting.Description, 
						GetCategoryStr(setting.Category),
                        Editor: new CyFileBrowserEditor(anchorDir, "GNU Linker script files (*.ld)|*.ld|MDK Scatter files (*.scat)|*.scat|All Files (*.*)|*.*"),
						Validator: setting.Validator,
						AtDesignTime: true, SETTING_ID: setting.ID);
					break;
				case CyToolChainEditStyle.DIRECTORY:
					propDescr = new CyPropDescriptor(typeof(string), setting.Name, setting.DefaultValue,
						setting.Description,
						GetCategoryStr(setting.Category), Editor: new CyFolderBrowserEditor(anchorDir), Validator: setting.Validator, AtDesignTime: true, SETTING_ID: setting.ID);
					break;
				case CyToolChainEditStyle.NO_EDIT:
					return null;
				default:
					propDescr = new CyPropDescriptor(setting.Name, setting.DefaultValue, setting.Description, GetCategoryStr(setting.Category), SETTING_ID: setting.ID);
					break;
			}

			// set the CurrentValue on descriptor
			propDescr.SetValue(null, setting.CurrentValue);

			// wire up our setter
			propDescr.ValueChanged += (sender, e) =>
			{
			                          	// Every grid edit goes through SetValue, so a combo
			                          	// setting keeps its old value when the new one is not one
			                          	// of its keys.
			                          	setting.SetValue((string) e.NewValue);
			};

			return propDescr;
		}

		/// <summary>
		/// Any group value not listed in the switch falls back to the General heading.
		/// </summary>
		private static string GetCategoryStr(CyToolChainSetting.Group category)
		{
			switch (category)
			{
				case CyToolChainSetting.Group.GENERAL:
					return "General";
				case CyToolChainSetting.Group.DEBUG:
					return "Debugging";
				case CyToolChainSetting.Group.COMMAND_LINE:
					return "Command Line";
				case CyToolChainSetting.Group.OPTIMIZATION:
					return "Optimization";
				case CyToolChainSetting.Group.CODE_GEN:
					return "Code Generation";
				case CyToolChainSetting.Group.LISTING:
					return "Listing Files";
				case CyToolChainSetting.Group.FITTER:
					return "Fitter";
				case CyToolChainSetting.Group.SYNTHESIS:
					return "Synthesis";
                case CyToolChainSetting.Group.USER_COMMANDS:
                    return "User Commands";
				default:
					return "General";
			}
		}
	}

	/// <summary>
	/// Two-way lookup between persisted strings, which are the keys of the given dictionary, and
	/// setting values, which are its values.
	/// </summary>
	internal class CyPersistedEnumValueConverter
	{
		private IDictionary<string, string> m_values1;
		/// <summary>
		/// Inverse of m_values1, built in the constructor; Dictionary.Add throws there if two
		/// persisted strings share one value.
		/// </summary>
		private IDictionary<string, string> m_values2;

		public CyPersistedEnumValueConverter(IDictionary<string, string> values)
		{
			m_values1 = values;
			m_values2 = new Dictionary<string, string>();
			foreach (var key in values.Keys)
			{
				m_values2.Add(values[key], key);
			}
		}

		internal IDictionary<string, string> Values()
		{
			return m_values1;
		}

		/// <summary>
		/// Maps a setting value back to its persisted string, or to an empty string when it has
		/// none; for example, with {"0": "None"}, ConvertTo("None") returns "0".
		/// </summary>
		public string ConvertTo(string value)
		{
			string result = null;
			if (!m_values2.TryGetValue(value, out result))
			{
				result = string.Empty;
			}
			return result;
		}

		/// <summary>
		/// Maps a persisted string to a setting value, again giving an empty string for an unknown
		/// input rather than null.
		/// </summary>
		public string ConvertFrom(string value)
		{
			string result = null;
			if (!m_values1.TryGetValue(value, out result))
			{
				result = string.Empty;
			}
			return result;
		}
	}

	/// <summary>
	/// A setting whose value must be one of a fixed set of display keys, each key mapping to the
	/// text handed to the command-line formatter.
	/// </summary>
	public class CyToolChainSettingComboList : CyToolChainSetting
	{
		/// <summary>
		/// Keys are the choices shown and accepted; values are what GetCommandLine passes to the
		/// formatter.
		/// </summary>
		private readonly IDictionary<string, string> m_values;
		private readonly CyPersistedEnumValueConverter m_enumConv;

		public virtual ICollection<string> Values
		{
			get
			{
				return m_values.Keys;
			}
		}

		/// <summary>
		/// A new list copy of the keys, in the untyped collection form the property descriptor
		/// takes for its choices.
		/// </summary>
		public ICollection ValueCollection
		{
			get
			{
				return new List<string>(Values);
			}
		}

		/// <summary>
		/// enumValues maps each persisted string to one of the keys of values; it is kept apart
		/// from values, which maps keys to command-line text.
		/// </summary>
		public CyToolChainSettingComboList(string id, Group category, string name, string desc,
			IDictionary<string, string> values, string defaultValue,
			Func<CyPrjMgmtProject, String, IEnumerable<string>> cmdLineFormat, IDictionary<string, string> enumValues)
			: base(id, category, name, desc, defaultValue, CyToolChainEditStyle.COMBO_SELECTION, cmdLineFormat)
		{
			m_enumConv = new CyPersistedEnumValueConverter(enumValues);
			m_values = values;
		}

		/// <summary>
		/// Ignores any value that is not a key, so grid edits, persisted loads and clones cannot
		/// move CurrentValue off the key set through this method.
		/// </summary>
		public override void SetValue(string value)
		{
			if (m_values.ContainsKey(value))
			{
				base.SetValue(value);
			}
		}

		public override IEnumerable<string> GetCommandLine(CyPrjMgmtProject proj)
		{
			// Looks up the command-line text for the current key; with values {"Size": "-Os"} and
			// CurrentValue "Size", the formatter receives "-Os".
			return m_cmdLineFormat(proj, m_values[CurrentValue]);
		}

		public override string GetPersistedValue()
		{
			// Stores the persisted form of the current key, or an empty string if enumValues has
			// no entry for it.
			return m_enumConv.ConvertTo(CurrentValue);
		}

		public override void SetFromPersistedValue(string value)
		{
			// An unknown persisted string converts to an empty string, which SetValue rejects
			// unless it is a key, so the previous value stays.
			SetValue(m_enumConv.ConvertFrom(value));
		}

		public override CyToolChainSetting Clone()
		{
			// Shares the values dictionary and passes the original enum dictionary, so the copy
			// builds its own reverse map.
			var copy = new CyToolChainSettingComboList(ID, Category, Name, Description, m_values, DefaultValue,
				m_cmdLineFormat, m_enumConv.Values());

			// Goes through SetValue, so the copy takes the current value only when it is a key;
			// otherwise it keeps the default.
			copy.SetValue(CurrentValue);

			return copy;
		}
	}
}
