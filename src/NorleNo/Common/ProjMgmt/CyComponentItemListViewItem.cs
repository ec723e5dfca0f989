/*
 * Describes one kind of component item that can be created from a template, added from an existing
 * file, or both, along with the text, icon and naming rules used to offer it. Every constructor
 * chains into the widest one, which stores all settings and derives CreationMode from which of the
 * create and add-existing delegates are non-null. CreateInfo builds the per-type info object that
 * CreateNewComponentItem accepts, and CreateNewComponentItem passes it on to the stored create
 * delegate together with the stored file template. ThereCanBeOnlyOne is an optional add-ability
 * check that one constructor installs.
 */
using System;
using System.Diagnostics;
using System.IO;
using NorleNo.Common.Base;
using NorleNo.Common.ProjMgmt.Model;
namespace NorleNo.Common.ProjMgmt {
	/// <summary>Feature: Project Lifecycle; User's Methodology: All Methodologies.</summary>
	public class CyComponentItemListViewItem : ICyComponentItemListViewItem, ICyListViewItem {
		/// <summary>
		/// Signature of the routine that creates a new item: it receives the chosen name, the
		/// template file path, the manager, the target container and the per-type info from
		/// CreateInfo, and reports success as a Boolean.
		/// </summary>
		public delegate Boolean CreateNewDelegate(String name, String templateFile, ICyComponentManager manager, ICyFileContainer container, CyAutomation.CyAutoPmNewComponentItemInfo info);
		/// <summary>
		/// Signature of the routine that copies an existing source item, given by srcCanonicalName,
		/// into the destination name, with an optional library configuration.
		/// </summary>
		public delegate Boolean AddExistingDelegate(String dstCanonicalName, String srcCanonicalName, ICyComponentManager manager, ICyFileContainer container, CyAutomation.CyAutoPmLibTplConfig config);
		/// <summary>
		/// Signature of a check that decides whether this item kind may be placed in a given
		/// canonical directory of a component.
		/// </summary>
		public delegate Boolean CanBeAddedToDelegate(CyPrjMgmtComponent component, String canonicalDir);

		/// <summary>
		/// Subclasses may swap the creation routine after construction because the setter is
		/// protected, but CreationMode is computed only once, in the constructor.
		/// </summary>
		public CreateNewDelegate CreateNewMethod { get; protected set; }
		public AddExistingDelegate AddExistingMethod { get; protected set; }
		/// <summary>
		/// Agrees with CreationMode being AddExisting or Both, because both are decided only by
		/// whether the add-existing delegate is non-null.
		/// </summary>
		public Boolean SupportsAddExisting() { return AddExistingMethod != null; }
		/// <summary>
		/// Ready-made predicate that callers can pass as the canBeAddedTo constructor argument when
		/// placement needs no check.
		/// </summary>
		public static CanBeAddedToDelegate AlwaysAddable { get { return CanAlwaysBeAdded; } }
		private static Boolean CanAlwaysBeAdded(CyPrjMgmtComponent component, String canonicalDir) { return true; }
		/// <summary>
		/// Holds the placement check. It is null unless a caller supplies one, or unless the
		/// constructor taking a file template installs ThereCanBeOnlyOne.
		/// </summary>
		private CanBeAddedToDelegate m_canBeAddedTo;

		/// <summary>
		/// Rejects the directory when it already holds any item whose extension matches the
		/// extension of any name template. For example, templates "main.c" and "main.h" against a
		/// folder that contains "Foo.C" give false, because ".C" equals ".c" when case is ignored.
		/// </summary>
		private Boolean ThereCanBeOnlyOne(CyPrjMgmtComponent component, String canonicalDir) {
			foreach (String nameTemplate in m_nameTemplates) {
				String extension = System.IO.Path.GetExtension(nameTemplate);
				// The folder lookup does not depend on the template, so it gives the same result
				// on every pass. A directory that is not found as a physical folder counts as no
				// conflict for that template.
				var dir = component.FindItemByCanonicalName<CyPrjMgmtPhyFolder>(CyAbsPath.Convert(canonicalDir).Value, true);
				if (dir != null) {
					foreach (var item in dir.Items) {
						if (System.IO.Path.GetExtension(item.VirtualName).Equals(extension, StringComparison.OrdinalIgnoreCase)) return false;
					}
				}
			}
			// Also reached when there are no name templates at all, so an empty template set never
			// blocks placement.
			return true;
		}

		private System.Drawing.Icon m_displayIcon;
		private String m_iconCaption;
		private String m_description;
		private String m_group;
		private Boolean m_mustTargetGeneric;
		private Boolean m_mustNotTargetGeneric;
		private Boolean m_userCanName;
		private String m_fileTemplate;
		private String m_alreadyExistsText;
		/// <summary>
		/// Candidate file names for the new item. Their extensions drive ThereCanBeOnlyOne, and the
		/// first one is exposed as NameTemplate.
		/// </summary>
		private ICyEnumerable<String> m_nameTemplates;
		private Boolean m_mustUseTemplateName;
		private CyAutomation.CyAutoPmTplType m_tplType;

		public ICyEnumerable<String> NameTemplates { get { return m_nameTemplates; } }
		/// <summary>
		/// Returns the icon caption, the same value as IconCaption.
		/// </summary>
		public String DisplayName { get { return m_iconCaption; } }
		public String FileTemplate { get { return m_fileTemplate; } }
		/// <summary>
		/// Takes the first template from a fresh enumerator, and gives an empty string rather than
		/// null when there are no templates.
		/// </summary>
		public String NameTemplate { get {
				var enu = m_nameTemplates.GetEnumerator();
				if (enu.MoveNext()) return enu.Current;
				else return String.Empty;
			}
		}
		public Boolean UserCanName { get { return m_userCanName; } }
		public Boolean MustTargetGeneric { get { return m_mustTargetGeneric; } }
		public Boolean MustNotTargetGeneric { get { return m_mustNotTargetGeneric; } }
		public Boolean MustUseTemplateName { get { return m_mustUseTemplateName; } }
		/// <summary>
		/// Forwards to the create delegate, inserting FileTemplate as the second argument so that
		/// callers never pass the template themselves.
		/// </summary>
		public Boolean CreateNewComponentItem(String canonicalName, ICyComponentManager manager, ICyFileContainer container, CyAutomation.CyAutoPmNewComponentItemInfo info) {
			return CreateNewMethod(canonicalName, FileTemplate, manager, container, info);
		}
		/// <summary>
		/// Returns false when no add-existing delegate was supplied, so a caller sees the same
		/// result for "not supported" as for a failed add.
		/// </summary>
		public Boolean AddExistingComponentItem(String dstCanonicalName, String srcCanonicalName, ICyComponentManager manager, ICyFileContainer container, CyAutomation.CyAutoPmLibTplConfig config)
        {
			return AddExistingMethod == null ? false : AddExistingMethod(dstCanonicalName, srcCanonicalName, manager, container, config);
		}
		public System.Drawing.Icon DisplayIcon { get { return m_displayIcon; } }
		public String IconCaption { get { return m_iconCaption; } }
		public String Description { get { return m_description; } }
		public String Group { get { return m_group; } }
		public CyAutomation.CyAutoPmTplType TemplateType { get { return m_tplType; } }
		public enum CyCompItemCreateMode { Create, AddExisting, Both }
		/// <summary>
		/// Set once in the constructor from the two delegates: both non-null gives Both, only
		/// create gives Create, and only add-existing gives AddExisting.
		/// </summary>
		public CyCompItemCreateMode CreationMode { get; private set; }
		/// <summary>
		/// Can be true only through the widest constructor, because every shorter constructor
		/// passes false.
		/// </summary>
		public Boolean UsesConfig { get; private set; }

		/// <summary>
		/// Chains through the next-but-one constructor with no placement check and no file
		/// template, so FileTemplate stays null. MustNotTargetGeneric and UsesConfig end up false.
		/// </summary>
		public CyComponentItemListViewItem(System.Drawing.Icon displayIcon, String iconCaption, ICyEnumerable<String> nameTemplates, String description, CyComponentItemGroup group, CreateNewDelegate createNewDelegate, AddExistingDelegate addExistingDelegate, Boolean mustTargetGeneric, Boolean userCanName, Boolean mustUseTemplateName, String alreadyExistsErrMsg, CyAutomation.CyAutoPmTplType tplType)
			: this(displayIcon, iconCaption, nameTemplates, description, group, createNewDelegate, addExistingDelegate, null, mustTargetGeneric, userCanName, mustUseTemplateName, null, alreadyExistsErrMsg, tplType) {
		}
		/// <summary>
		/// Takes a file template but forces mustUseTemplateName to false. The chained call passes a
		/// null placement check, which the body then replaces.
		/// </summary>
		public CyComponentItemListViewItem(System.Drawing.Icon displayIcon, String iconCaption, ICyEnumerable<String> nameTemplates, String description, CyComponentItemGroup group, CreateNewDelegate createNewDelegate, AddExistingDelegate addExistingDelegate, Boolean mustTargetGeneric, Boolean userCanName, String fileTemplate, String alreadyExistsErrMsg, CyAutomation.CyAutoPmTplType tplType)
			: this(displayIcon, iconCaption, nameTemplates, description, group, createNewDelegate, addExistingDelegate, null, mustTargetGeneric, userCanName, false, fileTemplate, alreadyExistsErrMsg, tplType) {
			// Has to run after the chained constructor, which has already stored null in
			// m_canBeAddedTo. Any item built this way therefore uses the one-item-per-extension
			// rule.
			m_canBeAddedTo = ThereCanBeOnlyOne;
		}
		/// <summary>
		/// Chains to the widest constructor with mustNotTargetGeneric and usesConfig fixed to
		/// false.
		/// </summary>
		public CyComponentItemListViewItem(System.Drawing.Icon displayIcon, String iconCaption, ICyEnumerable<String> nameTemplates, String description, CyComponentItemGroup group, CreateNewDelegate createNewDelegate, AddExistingDelegate addExistingDelegate, CanBeAddedToDelegate canBeAddedTo, Boolean mustTargetGeneric, Boolean userCanName, Boolean mustUseTemplateName, String fileTemplate, String alreadyExistsErrMsg, CyAutomation.CyAutoPmTplType tplType)
            : this(displayIcon, iconCaption, nameTemplates, description, group, createNewDelegate, addExistingDelegate, canBeAddedTo, mustTargetGeneric, false, userCanName, mustUseTemplateName, false, fileTemplate, alreadyExistsErrMsg, tplType) {
		}

		/// <summary>
		/// Only this constructor can set mustNotTargetGeneric and usesConfig. The remaining
		/// parameters are stored as given, apart from the group.
		/// </summary>
		public CyComponentItemListViewItem(System.Drawing.Icon displayIcon, String iconCaption, ICyEnumerable<String> nameTemplates, String description, CyComponentItemGroup group, CreateNewDelegate createNewDelegate, AddExistingDelegate addExistingDelegate, CanBeAddedToDelegate canBeAddedTo, Boolean mustTargetGeneric, Boolean mustNotTargetGeneric, Boolean userCanName, Boolean mustUseTemplateName, Boolean usesConfig, String fileTemplate, String alreadyExistsErrMsg, CyAutomation.CyAutoPmTplType tplType) {
			m_displayIcon = displayIcon;
			m_iconCaption = iconCaption;
			m_nameTemplates = nameTemplates;
			m_description = description;
			// Stores the display text for the group, not the group value itself, so Group returns
			// text.
			m_group = CyPrjMgr.GetGroupText(group);
			this.CreateNewMethod = createNewDelegate;
			this.AddExistingMethod = addExistingDelegate;
			m_canBeAddedTo = canBeAddedTo;
			m_mustTargetGeneric = mustTargetGeneric;
			m_mustNotTargetGeneric = mustNotTargetGeneric;
			m_userCanName = userCanName;
			m_mustUseTemplateName = mustUseTemplateName;
			m_fileTemplate = fileTemplate;
			m_alreadyExistsText = alreadyExistsErrMsg;
			m_tplType = tplType;
            UsesConfig = usesConfig;

			// Both delegates are tested first, so an item with both gets Both rather than Create.
			if (createNewDelegate != null && addExistingDelegate != null) this.CreationMode = CyCompItemCreateMode.Both;
			else if (createNewDelegate != null) this.CreationMode = CyCompItemCreateMode.Create;
			else if (addExistingDelegate != null) this.CreationMode = CyCompItemCreateMode.AddExisting;
		}

        /// <summary>
        /// Chooses the info type from the template type fixed at construction. Each branch uses
        /// only the arguments its type needs, and selectedConfig reaches only the library-template
        /// branches near the end.
        /// </summary>
        public CyAutomation.CyAutoPmNewComponentItemInfo CreateInfo(String componentName, String itemName, String selectedArch, String selectedFamily, String selectedDevice, String existingPath, CyAutomation.CyAutoPmLibTplConfig selectedConfig) {
            switch (m_tplType) {
                case CyAutomation.CyAutoPmTplType.SYMBOL:
                        // Symbol info uses only the component name and the existing path. The item
                        // name and the device selection are ignored.
                        return new CyAutomation.CyAutoPmNewSymbolInfo(componentName, existingPath);
                case CyAutomation.CyAutoPmTplType.DISPLAYWIZARD:
                        return new GUI.CyDisplayWizardSymbolWizardInfo(componentName);

                case CyAutomation.CyAutoPmTplType.Keil8051Asm:
                    return new CyAutomation.CyAutoPmNew8051KeilAsmInfo(componentName, itemName, selectedArch, selectedFamily, selectedDevice, existingPath);
                case CyAutomation.CyAutoPmTplType.GNUArmAsm:
                    return new CyAutomation.CyAutoPmNewGnuArmAsmInfo(componentName, itemName, selectedArch, selectedFamily, selectedDevice, existingPath);
                case CyAutomation.CyAutoPmTplType.RVArmAsm:
                    return new CyAutomation.CyAutoPmNewRvArmAsmInfo(componentName, itemName, selectedArch, selectedFamily, selectedDevice, existingPath);
                case CyAutomation.CyAutoPmTplType.IAR8051Asm:
                    // This template type yields no info object, so the create delegate receives
                    // null for it. The same holds for two further types below.
                    return null;
                case CyAutomation.CyAutoPmTplType.APIC:
                    return new CyAutomation.CyAutoPmNewApiCInfo(componentName, itemName, selectedArch, selectedFamily, selectedDevice, existingPath);
                case CyAutomation.CyAutoPmTplType.APIH:
                    return new CyAutomation.CyAutoPmNewApiHInfo(componentName, itemName, selectedArch, selectedFamily, selectedDevice, existingPath);
                case CyAutomation.CyAutoPmTplType.IAR8051C:
                    return null;
                case CyAutomation.CyAutoPmTplType.CSharpFile:
                    return new CyAutomation.CyAutoPmNewCSharpInfo(componentName, itemName, selectedArch, selectedFamily, selectedDevice, existingPath);
                case CyAutomation.CyAutoPmTplType.RESXFile:
                    return new CyAutomation.CyAutoPmNewResxInfo(componentName, itemName, selectedArch, selectedFamily, selectedDevice, existingPath);
                case CyAutomation.CyAutoPmTplType.VerilogSource:
                    // This branch and the control, exclusion, capture, tuner, hardware, schematic
                    // and debug branches drop itemName and pass only the component name, the
                    // device selection and the existing path.
                    return new CyAutomation.CyAutoPmNewVerilogInfo(componentName, selectedArch, selectedFamily, selectedDevice, existingPath);
                case CyAutomation.CyAutoPmTplType.VerilogTestbench:
                    return null;
                case CyAutomation.CyAutoPmTplType.Documentation:
                    // Documentation info ignores the architecture, family and device selection.
                    return new CyAutomation.CyAutoPmNewDocInfo(componentName, itemName, existingPath);
                case CyAutomation.CyAutoPmTplType.ControlFile:
                    return new CyAutomation.CyAutoPmNewControlInfo(componentName, selectedArch, selectedFamily, selectedDevice, existingPath);
                case CyAutomation.CyAutoPmTplType.ExDevCtrlFile:
                    return new CyAutomation.CyAutoPmNewExcludeInfo(componentName, selectedArch, selectedFamily, selectedDevice, existingPath);
                case CyAutomation.CyAutoPmTplType.DmaCaptureDLLProj:
                    return new CyAutomation.CyAutoPmNewDmaCapInfo(componentName, selectedArch, selectedFamily, selectedDevice, existingPath);
                case CyAutomation.CyAutoPmTplType.TunerDLLProj:
                    return new CyAutomation.CyAutoPmNewTunerDllInfo(componentName, selectedArch, selectedFamily, selectedDevice, existingPath);
                case CyAutomation.CyAutoPmTplType.UDB:
                    return new CyAutomation.CyAutoPmNewUdbInfo(componentName, selectedArch, selectedFamily, selectedDevice, existingPath);
                case CyAutomation.CyAutoPmTplType.SCHEMATIC:
                    return new CyAutomation.CyAutoPmNewSchInfo(componentName, selectedArch, selectedFamily, selectedDevice, existingPath);
                case CyAutomation.CyAutoPmTplType.MISC:
                    return new CyAutomation.CyAutoPmNewMiscInfo(componentName, itemName, selectedArch, selectedFamily, selectedDevice, existingPath);
                case CyAutomation.CyAutoPmTplType.SchematicMacro:
                    return new CyAutomation.CyAutoPmNewSchMacroInfo(componentName, itemName, selectedArch, selectedFamily, selectedDevice, existingPath);
                case CyAutomation.CyAutoPmTplType.DebugXML:
                    return new CyAutomation.CyAutoPmNewDbgXmlInfo(componentName, selectedArch, selectedFamily, selectedDevice, existingPath);
                case CyAutomation.CyAutoPmTplType.TunerXGen5V3Config:
                    // All library-template types from here down share one info class. They differ
                    // only in the toolchain value, which is passed along with selectedConfig.
                    return new CyAutomation.CyAutoPmNewCompLibInfo(componentName, itemName, selectedArch, selectedFamily, selectedDevice, existingPath, CyAutomation.CyAutoPmLibTplToolchain.TunerV3, selectedConfig);
                case CyAutomation.CyAutoPmTplType.GaldeniaPrivoNoIspXmlConfig:
                    return new CyAutomation.CyAutoPmNewCompLibInfo(componentName, itemName, selectedArch, selectedFamily, selectedDevice, existingPath, CyAutomation.CyAutoPmLibTplToolchain.GaldeniaPrivoNoIspXml, selectedConfig);
                case CyAutomation.CyAutoPmTplType.GaldeniaPrivoNoIspConfig:
                    return new CyAutomation.CyAutoPmNewCompLibInfo(componentName, itemName, selectedArch, selectedFamily, selectedDevice, existingPath, CyAutomation.CyAutoPmLibTplToolchain.GaldeniaPrivoNoIsp, selectedConfig);
                case CyAutomation.CyAutoPmTplType.ProgrammerXMLFile:
                    return new CyAutomation.CyAutoPmNewCompLibInfo(componentName, itemName, selectedArch, selectedFamily, selectedDevice, existingPath, CyAutomation.CyAutoPmLibTplToolchain.TinyProg, selectedConfig);
                case CyAutomation.CyAutoPmTplType.AliasConfigurationFile:
                    return new CyAutomation.CyAutoPmNewCompLibInfo(componentName, itemName, selectedArch, selectedFamily, selectedDevice, existingPath, CyAutomation.CyAutoPmLibTplToolchain.Alias, selectedConfig);
                case CyAutomation.CyAutoPmTplType.TunerXGen5V2Config:
                    return new CyAutomation.CyAutoPmNewCompLibInfo(componentName, itemName, selectedArch, selectedFamily, selectedDevice, existingPath, CyAutomation.CyAutoPmLibTplToolchain.TunerV2, selectedConfig);
                case CyAutomation.CyAutoPmTplType.TunerXGenAbidesignConfig:
                    return new CyAutomation.CyAutoPmNewCompLibInfo(componentName, itemName, selectedArch, selectedFamily, selectedDevice, existingPath, CyAutomation.CyAutoPmLibTplToolchain.TunerAbiDesign, selectedConfig);
                case CyAutomation.CyAutoPmTplType.StimSequenceConfig:
                    return new CyAutomation.CyAutoPmNewCompLibInfo(componentName, itemName, selectedArch, selectedFamily, selectedDevice, existingPath, CyAutomation.CyAutoPmLibTplToolchain.Stimulus, selectedConfig);
                case CyAutomation.CyAutoPmTplType.Kitprog2MiscXML:
                    return new CyAutomation.CyAutoPmNewCompLibInfo(componentName, itemName, selectedArch, selectedFamily, selectedDevice, existingPath, CyAutomation.CyAutoPmLibTplToolchain.KitProg2MiscXML, selectedConfig);
                case CyAutomation.CyAutoPmTplType.TunerXGenOspreyConfig:
                    return new CyAutomation.CyAutoPmNewCompLibInfo(componentName, itemName, selectedArch, selectedFamily, selectedDevice, existingPath, CyAutomation.CyAutoPmLibTplToolchain.TunerSerial, selectedConfig);
                case CyAutomation.CyAutoPmTplType.TunerXGenOspreyConfigEx:
                    return new CyAutomation.CyAutoPmNewCompLibInfo(componentName, itemName, selectedArch, selectedFamily, selectedDevice, existingPath, CyAutomation.CyAutoPmLibTplToolchain.TunerSerialEx, selectedConfig);
                case CyAutomation.CyAutoPmTplType.TunerXGen5V3SysCfg:
                    return new CyAutomation.CyAutoPmNewCompLibInfo(componentName, itemName, selectedArch, selectedFamily, selectedDevice, existingPath, CyAutomation.CyAutoPmLibTplToolchain.TunerSystemEeprom, selectedConfig);
                case CyAutomation.CyAutoPmTplType.DrcCapturesVendor:
                    return new CyAutomation.CyAutoPmNewCompLibInfo(componentName, itemName, selectedArch, selectedFamily, selectedDevice, existingPath, CyAutomation.CyAutoPmLibTplToolchain.LibraryVendor, selectedConfig);
                case CyAutomation.CyAutoPmTplType.DrcCustomRulesVendor:
                    return new CyAutomation.CyAutoPmNewCompLibInfo(componentName, itemName, selectedArch, selectedFamily, selectedDevice, existingPath, CyAutomation.CyAutoPmLibTplToolchain.DrcCustomRules, selectedConfig);
				case CyAutomation.CyAutoPmTplType.VirtualHardware:
					return new CyAutomation.CyAutoPmNewCompLibInfo( componentName, itemName, selectedArch, selectedFamily, selectedDevice, existingPath, CyAutomation.CyAutoPmLibTplToolchain.VCD2, selectedConfig );
                case CyAutomation.CyAutoPmTplType.TunerXGenConfig:
                    return new CyAutomation.CyAutoPmNewCompLibInfo(componentName, itemName, selectedArch, selectedFamily, selectedDevice, existingPath, CyAutomation.CyAutoPmLibTplToolchain.Tuner, selectedConfig);
				// Unlisted template types trip the assertion in debug builds only (Debug.Assert is
				// conditional on DEBUG). In other builds they quietly return null.
				default:
                    System.Diagnostics.Debug.Assert(false, "Add new CyAutoPmNewComponentItemInfo for component item type");
                    return null;
            }
        }
	}
}
