/*
 * Models a catalog of parcels and the rules that decide which catalog items apply to the running
 * tool and a given device. A parcel holds its components, examples and device sets through
 * internal Add methods. Each item receives requirements through ICyWcdRequirementHost, a
 * description through ICyWcdDescriptionHost and, for examples and placements, documentation paths
 * through ICyWcdDocumentationHost. Nestable requirements form a tree: the Any and All hosts
 * combine their children with OR and AND, and each item treats its own top-level list as an AND.
 * The public IsValid overloads use PrivoNoCreator as the tool name and the running application's
 * major, minor and revision numbers as the tool version. A null family, series or base die makes
 * the matching check pass.
 */
using System;
using System.Collections.Generic;

using NorleNo.Common.Base;

namespace NorleNo.Common.Db.DeviceDb.Catalog {
    /// <summary>
    /// Equality and hashing look only at Name, so two parcels with the same name but different base
    /// URLs count as equal and hash alike. The item lists play no part in equality.
    /// </summary>
    [System.Diagnostics.DebuggerDisplay("Parcel: {Name,nq} Components={Components.Count,nq} Examples={Examples.Count,nq} Devices={Devices.Count,nq}")]
    public class CyWcdParcel : IEquatable<CyWcdParcel> {
        public readonly string Name;
        public readonly Uri ParcelUrl;
        public readonly Uri ContentsUrl;

        /// <summary>
        /// Both URLs are resolved against parcelBaseUrl using standard relative URI rules. For a
        /// base ending in a slash, name "abc" gives the base plus "abc.cyparcel" and the base plus
        /// "abc". Without the trailing slash, the base's last path segment is replaced.
        /// </summary>
        public CyWcdParcel(string name, Uri parcelBaseUrl) {
            Name = name;
            ParcelUrl = new Uri(parcelBaseUrl, name + ".cyparcel");
            ContentsUrl = new Uri(parcelBaseUrl, name);
        }

        /// <summary>
        /// The getter hands back the backing vector itself, so items added later are visible
        /// through a reference taken earlier.
        /// </summary>
        public ICyEnumerable<CyWcdComponent> Components {
            get { return m_components; }
        }

        public ICyEnumerable<CyWcdExample> Examples {
            get { return m_examples; }
        }

        public ICyEnumerable<CyWcdDevices> Devices {
            get { return m_devices; }
        }

        /// <summary>
        /// There is no duplicate check, so adding the same component twice lists it twice.
        /// </summary>
        internal void AddComponent(CyWcdComponent comp) {
            m_components.Add(comp);
        }

        internal void AddExample(CyWcdExample example) {
            m_examples.Add(example);
        }

        internal void AddDevices(CyWcdDevices devices) {
            m_devices.Add(devices);
        }

        private readonly CyVector<CyWcdComponent> m_components = new CyVector<CyWcdComponent>();
        private readonly CyVector<CyWcdExample> m_examples = new CyVector<CyWcdExample>();
        private readonly CyVector<CyWcdDevices> m_devices = new CyVector<CyWcdDevices>();

        #region Equality

        public override int GetHashCode() {
            return Name.GetHashCode();
        }

        /// <summary>
        /// Anything that is null or not a CyWcdParcel becomes null through the as cast, and the
        /// typed Equals then returns false.
        /// </summary>
        public override bool Equals(object obj) {
            var other = obj as CyWcdParcel;
            return Equals(other);
        }

        #endregion Equality

        #region IEquatable<CyWcdParcel> Members

        public bool Equals(CyWcdParcel other) {
            return (other != null) && (Name == other.Name);
        }

        #endregion IEquatable<CyWcdParcel> Members
    }

    /// <summary>
    /// Passes only when the current tool name matches ToolName exactly and the current version
    /// compares at or above MinVersion. For example, a minimum of 3.1 accepts 3.1 and 3.2, and
    /// rejects 3.0 or any other tool at any version.
    /// </summary>
    [System.Diagnostics.DebuggerDisplay("Require: {ToolName,nq} >= {MinVersion.AsNumber,nq}")]
    public class CyWcdToolRequirement : ICyWcdNestableRequirement {
        public readonly CyWcdToolName ToolName;
        public readonly CyVersion MinVersion;

        public CyWcdToolRequirement(CyWcdToolName toolName, CyVersion minVersion) {
            ToolName = toolName;
            MinVersion = minVersion;
        }

        #region ICyWcdNestableRequirement Members

        /// <summary>
        /// Splits the device into family, series and base die, all null when device is null, and
        /// forwards them. The tool check ignores all three.
        /// </summary>
        public bool IsValid(CyWcdToolName curTool, CyVersion curToolVer, ICyDcDevice device) {
            return IsValid(curTool, curToolVer, device == null ? null : device.MarketingSeries.MarketingFamily, device == null ? null : device.MarketingSeries, device == null ? null : device.HardwareDie);
        }

        public bool IsValid(CyWcdToolName curTool, CyVersion curToolVer, ICyDcMarketingFamily curFamily, ICyDcMarketingSeries curSeries, ICyDcHardwareDie curBaseDie) {
            return (ToolName == curTool) && (curToolVer.CompareTo(MinVersion) >= 0);
        }

        #endregion ICyWcdNestableRequirement Members
    }

    /// <summary>
    /// Not nestable: it has no IsValid. Any and All reject it, while components, examples and
    /// device sets keep it in a separate list exposed as ComponentRequirements.
    /// </summary>
    [System.Diagnostics.DebuggerDisplay("Require: {ComponentName,nq}")]
    public class CyWcdComponentRequirement {
        public readonly CyCompName ComponentName;
        public readonly CyVersion Version;

        public CyWcdComponentRequirement(CyCompName name, CyVersion version) {
            ComponentName = name;
            Version = version;
        }
    }

    /// <summary>
    /// A null family passes, so callers that supply no family, such as CyWcdDevices.IsValid, are
    /// not filtered by this check. Otherwise the names are compared with CyBasic.StringEqual.
    /// </summary>
    [System.Diagnostics.DebuggerDisplay("Require: Family == {Name}")]
    public class CyWcdFamilyRequirement : ICyWcdNestableRequirement {
        public readonly string Name;

        public CyWcdFamilyRequirement(string name) {
            Name = name;
        }

        #region ICyWcdNestableRequirement Members

        /// <summary>
        /// Same split-and-forward as the tool requirement: a null device yields null family, series
        /// and die.
        /// </summary>
        public bool IsValid(CyWcdToolName curTool, CyVersion curToolVer, ICyDcDevice device) {
            return IsValid(curTool, curToolVer, device == null ? null : device.MarketingSeries.MarketingFamily, device == null ? null : device.MarketingSeries, device == null ? null : device.HardwareDie);
        }

        public bool IsValid(CyWcdToolName curTool, CyVersion curToolVer, ICyDcMarketingFamily curFamily, ICyDcMarketingSeries curSeries, ICyDcHardwareDie curBaseDie) {
            return (curFamily == null) || CyBasic.StringEqual(curFamily.Name, Name);
        }

        #endregion ICyWcdNestableRequirement Members
    }

    /// <summary>
    /// Same rule as the family requirement, applied to the series: a null series passes, otherwise
    /// names must match through CyBasic.StringEqual.
    /// </summary>
    [System.Diagnostics.DebuggerDisplay("Require: Series == {Name}")]
    public class CyWcdSeriesRequirement : ICyWcdNestableRequirement {
        public readonly string Name;

        public CyWcdSeriesRequirement(string name) {
            Name = name;
        }

        #region ICyWcdNestableRequirement Members

        public bool IsValid(CyWcdToolName curTool, CyVersion curToolVer, ICyDcDevice device) {
            return IsValid(curTool, curToolVer, device == null ? null : device.MarketingSeries.MarketingFamily, device == null ? null : device.MarketingSeries, device == null ? null : device.HardwareDie);
        }

        public bool IsValid(CyWcdToolName curTool, CyVersion curToolVer, ICyDcMarketingFamily curFamily, ICyDcMarketingSeries curSeries, ICyDcHardwareDie curBaseDie) {
            return (curSeries == null) || CyBasic.StringEqual(curSeries.Name, Name);
        }

        #endregion ICyWcdNestableRequirement Members
    }

    /// <summary>
    /// Same rule applied to the hardware die: a null die passes, otherwise names must match through
    /// CyBasic.StringEqual.
    /// </summary>
    [System.Diagnostics.DebuggerDisplay("Require: BaseDie == {Name}")]
    public class CyWcdBaseDieRequirement : ICyWcdNestableRequirement {
        public readonly string Name;

        public CyWcdBaseDieRequirement(string name) {
            Name = name;
        }

        #region ICyWcdNestableRequirement Members

        public bool IsValid(CyWcdToolName curTool, CyVersion curToolVer, ICyDcDevice device) {
            return IsValid(curTool, curToolVer, device == null ? null : device.MarketingSeries.MarketingFamily, device == null ? null : device.MarketingSeries, device == null ? null : device.HardwareDie);
        }

        public bool IsValid(CyWcdToolName curTool, CyVersion curToolVer, ICyDcMarketingFamily curFamily, ICyDcMarketingSeries curSeries, ICyDcHardwareDie curBaseDie) {
            return (curBaseDie == null) || CyBasic.StringEqual(curBaseDie.Name, Name);
        }

        #endregion ICyWcdNestableRequirement Members
    }

    /// <summary>
    /// Returns true at the first nested requirement that passes, so later ones are not evaluated.
    /// An Any with no children returns false.
    /// </summary>
    [System.Diagnostics.DebuggerDisplay("Require: Any (of {m_nested.Count})")]
    public class CyWcdAnyRequirement : ICyWcdRequirementHost, ICyWcdNestableRequirement {
        /// <summary>
        /// The field is typed as List but built as CyVector, which by the language rules must
        /// derive from List of the same element type.
        /// </summary>
        private readonly List<ICyWcdNestableRequirement> m_nested = new CyVector<ICyWcdNestableRequirement>();

        #region ICyWcdNestableRequirement Members

        public bool IsValid(CyWcdToolName curTool, CyVersion curToolVer, ICyDcDevice device) {
            return IsValid(curTool, curToolVer, device == null ? null : device.MarketingSeries.MarketingFamily, device == null ? null : device.MarketingSeries, device == null ? null : device.HardwareDie);
        }

        public bool IsValid(CyWcdToolName curTool, CyVersion curToolVer, ICyDcMarketingFamily curFamily, ICyDcMarketingSeries curSeries, ICyDcHardwareDie curBaseDie) {
            foreach (var req in m_nested) {
                if (req.IsValid(curTool, curToolVer, curFamily, curSeries, curBaseDie))
                    return true;
            }
            return false;
        }

        #endregion ICyWcdNestableRequirement Members

        #region ICyWcdRequirementHost Members

        /// <summary>
        /// Reachable only through the ICyWcdRequirementHost interface, which is how nested
        /// requirements get attached.
        /// </summary>
        void ICyWcdRequirementHost.AddNestableRequirement(ICyWcdNestableRequirement req) {
            m_nested.Add(req);
        }

        /// <summary>
        /// Any, All and Devices hosts hold only nestable requirements, so Any and All reject a
        /// component requirement with a plain Exception.
        /// </summary>
        void ICyWcdRequirementHost.AddComponentRequirement(CyWcdComponentRequirement comp) {
            throw new Exception("Component requirements are not nestable.");
        }

        #endregion ICyWcdRequirementHost Members
    }

    /// <summary>
    /// Returns false at the first failing child; an All with no children returns true. For example,
    /// All{Family X, Any{Tool A ≥ 1, Tool B ≥ 2}} passes for family X under tool B version 2 even
    /// though the Tool A branch fails.
    /// </summary>
    [System.Diagnostics.DebuggerDisplay("Require: All (of {m_nested.Count})")]
    public class CyWcdAllRequirement : ICyWcdRequirementHost, ICyWcdNestableRequirement {
        private readonly List<ICyWcdNestableRequirement> m_nested = new CyVector<ICyWcdNestableRequirement>();

        #region ICyWcdNestableRequirement Members

        public bool IsValid(CyWcdToolName curTool, CyVersion curToolVer, ICyDcDevice device) {
            return IsValid(curTool, curToolVer, device == null ? null : device.MarketingSeries.MarketingFamily, device == null ? null : device.MarketingSeries, device == null ? null : device.HardwareDie);
        }

        public bool IsValid(CyWcdToolName curTool, CyVersion curToolVer, ICyDcMarketingFamily curFamily, ICyDcMarketingSeries curSeries, ICyDcHardwareDie curBaseDie) {
            foreach (var req in m_nested) {
                if (!req.IsValid(curTool, curToolVer, curFamily, curSeries, curBaseDie))
                    return false;
            }
            return true;
        }

        #endregion ICyWcdNestableRequirement Members

        #region ICyWcdRequirementHost Members

        void ICyWcdRequirementHost.AddNestableRequirement(ICyWcdNestableRequirement req) {
            m_nested.Add(req);
        }

        void ICyWcdRequirementHost.AddComponentRequirement(CyWcdComponentRequirement comp) {
            throw new Exception("Component requirements are not nestable.");
        }

        #endregion ICyWcdRequirementHost Members
    }

    /// <summary>
    /// Path is the only public field here that is not readonly. Nestable requirements, component
    /// requirements and catalog placements are kept in three separate lists.
    /// </summary>
    [System.Diagnostics.DebuggerDisplay("Component: {Name.ComponentName,nq} ({m_nested.Count} requirements, {m_comps.Count} components, {m_placements.Count} placements)")]
    public class CyWcdComponent : ICyWcdRequirementHost, ICyWcdDescriptionHost {
        public readonly CyWcdParcel Parcel;
        public readonly CyCompName Name;
        public readonly CyVersion Version;
        public CySysPath Path;
        public readonly bool Visible;
        public string Description { get; private set; }
        private readonly CyVector<ICyWcdNestableRequirement> m_nested = new CyVector<ICyWcdNestableRequirement>();
        private readonly CyVector<CyWcdComponentRequirement> m_comps = new CyVector<CyWcdComponentRequirement>();
        private readonly CyVector<CyWcdCatalogPlacement> m_placements = new CyVector<CyWcdCatalogPlacement>();

        public CyWcdComponent(CyWcdParcel parcel, CyCompName compName, CyVersion version, CySysPath path, bool visible) {
            Parcel = parcel;
            Name = compName;
            Version = version;
            Path = path;
            Visible = visible;
        }

        #region ICyWcdRequirementHost Members

        void ICyWcdRequirementHost.AddNestableRequirement(ICyWcdNestableRequirement req) {
            m_nested.Add(req);
        }

        void ICyWcdRequirementHost.AddComponentRequirement(CyWcdComponentRequirement comp) {
            m_comps.Add(comp);
        }

        #endregion ICyWcdRequirementHost Members

        /// <summary>
        /// True when at least one device satisfies every top-level requirement; an empty sequence
        /// returns false. With devices [d1, d2], if d1 fails the family check, its inner loop stops
        /// there and the result stays false. Then d2 passes everything, sets the result to true and
        /// ends the outer loop. Component requirements are not checked here.
        /// </summary>
        public bool IsValid(IEnumerable<ICyDcDevice> devices) {
            bool retVal = false;
            foreach (var device in devices) {
                bool singleDeviceVal = true;
                foreach (var req in OtherRequirements) {
                    // Because the loop breaks on the first false, singleDeviceVal only ever holds
                    // the latest result. The tool version is rebuilt from the application's major,
                    // minor and revision for each requirement.
                    singleDeviceVal &= req.IsValid(CyWcdToolName.PrivoNoCreator, new CyVersion(CyApp.Current.AppVersion.Major, CyApp.Current.AppVersion.Minor, CyApp.Current.AppVersion.Revision), device);
                    if (!singleDeviceVal)
                        break;
                }
                retVal |= singleDeviceVal;
                if (retVal)
                    break;
            }
            return retVal;
        }

        /// <summary>
        /// Takes the AND over the top-level requirements, so a component with none is valid. That
        /// differs from the device-list overload, which returns false for an empty list.
        /// </summary>
        internal bool IsValid(CyWcdToolName tool, CyVersion toolVersion, ICyDcMarketingFamily family, ICyDcMarketingSeries series, ICyDcHardwareDie baseDie) {
            foreach (var req in m_nested) {
                if (!req.IsValid(tool, toolVersion, family, series, baseDie))
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Supplies the running tool and version. Passing null for family, series or die skips
        /// those checks at every nesting level.
        /// </summary>
        public bool IsValid(ICyDcMarketingFamily family, ICyDcMarketingSeries series, ICyDcHardwareDie baseDie) {
            return IsValid(CyWcdToolName.PrivoNoCreator, new CyVersion(CyApp.Current.AppVersion.Major, CyApp.Current.AppVersion.Minor, CyApp.Current.AppVersion.Revision), family, series, baseDie);
        }

        internal ICyEnumerable<ICyWcdNestableRequirement> OtherRequirements {
            get { return m_nested; }
        }

        public ICyEnumerable<CyWcdComponentRequirement> ComponentRequirements {
            get { return m_comps; }
        }

        public ICyEnumerable<CyWcdCatalogPlacement> Placements {
            get { return m_placements; }
        }

        /// <summary>
        /// Adds without any duplicate check.
        /// </summary>
        internal void AddPlacement(CyWcdCatalogPlacement placement) {
            m_placements.Add(placement);
        }

        #region ICyWcdDescriptionHost Members

        void ICyWcdDescriptionHost.SetDescription(string descr) {
            Description = descr;
        }

        #endregion ICyWcdDescriptionHost Members
    }

    /// <summary>
    /// Documentation is kept per type. AddDocumentation silently overwrites an earlier path of the
    /// same type and ignores the reader, unlike CyWcdExample.
    /// </summary>
    [System.Diagnostics.DebuggerDisplay("CatalogPlacement: {Location,nq} ({m_docs.Count documents})")]
    public class CyWcdCatalogPlacement : ICyWcdDocumentationHost {
        public readonly string Location;
        public readonly CyWcdCatalogPlacementType Type;
        private readonly Dictionary<CyWcdDocumentationType, CyRelPath> m_docs;

        public CyWcdCatalogPlacement(string location, CyWcdCatalogPlacementType type) {
            Location = location;
            Type = type;
            m_docs = new Dictionary<CyWcdDocumentationType, CyRelPath>();
        }

        /// <summary>
        /// Returns the default CyRelPath value when no documentation of that type was added.
        /// </summary>
        public CyRelPath GetDocumentationPath(CyWcdDocumentationType type) {
            CyRelPath retVal;
            m_docs.TryGetValue(type, out retVal);
            return retVal;
        }

        #region ICyWcdDocumentationHost Members

        void ICyWcdDocumentationHost.AddDocumentation(System.Xml.XmlReader xml, CyWcdDocumentationType type, CyRelPath path) {
            m_docs[type] = path;
        }

        #endregion ICyWcdDocumentationHost Members
    }

    /// <summary>
    /// Validity depends only on the nestable requirements. Component requirements are kept for
    /// callers to read through ComponentRequirements.
    /// </summary>
    [System.Diagnostics.DebuggerDisplay("Example: {Name,nq} (Version={Version.AsNumber})")]
    public class CyWcdExample : ICyWcdDocumentationHost, ICyWcdRequirementHost, ICyWcdDescriptionHost {
        public readonly CyWcdParcel Parcel;
        public readonly string Name;
        public readonly CyVersion Version;
        public readonly CyRelPath Path;
        public string Description { get; private set; }
        private readonly Dictionary<CyWcdDocumentationType, CyRelPath> m_docs = new Dictionary<CyWcdDocumentationType, CyRelPath>();
        private readonly CyVector<ICyWcdNestableRequirement> m_nested = new CyVector<ICyWcdNestableRequirement>();
        private readonly CyVector<CyWcdComponentRequirement> m_comps = new CyVector<CyWcdComponentRequirement>();

        public CyWcdExample(CyWcdParcel parcel, string name, CyVersion version, CyRelPath path) {
            Parcel = parcel;
            Name = name;
            Version = version;
            Path = path;
        }

        public CyRelPath GetDocumentationPath(CyWcdDocumentationType type) {
            CyRelPath retVal;
            m_docs.TryGetValue(type, out retVal);
            return retVal;
        }

        /// <summary>
        /// Same AND over top-level requirements as CyWcdComponent; an example with no requirements
        /// is valid.
        /// </summary>
        internal bool IsValid(CyWcdToolName tool, CyVersion toolVer, ICyDcMarketingFamily family, ICyDcMarketingSeries series, ICyDcHardwareDie baseDie) {
            foreach (var req in m_nested) {
                if (!req.IsValid(tool, toolVer, family, series, baseDie))
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Supplies the running tool and version, and forwards the caller's family, series and die.
        /// </summary>
        public bool IsValid(ICyDcMarketingFamily family, ICyDcMarketingSeries series, ICyDcHardwareDie baseDie) {
            return IsValid(CyWcdToolName.PrivoNoCreator, new CyVersion(CyApp.Current.AppVersion.Major, CyApp.Current.AppVersion.Minor, CyApp.Current.AppVersion.Revision), family, series, baseDie);
        }

        #region Public properties

        public ICyEnumerable<CyWcdComponentRequirement> ComponentRequirements {
            get { return m_comps; }
        }

        #endregion Public properties

        #region ICyWcdDocumentationHost Members

        /// <summary>
        /// A second entry of the same type is reported through CyXmlParser.AbortParser, passing the
        /// reader and a message that names the type.
        /// </summary>
        void ICyWcdDocumentationHost.AddDocumentation(System.Xml.XmlReader xml, CyWcdDocumentationType type, CyRelPath path) {
            if (m_docs.ContainsKey(type))
                CyXmlParser.AbortParser(xml, string.Format("Already have documentation of type '{0}'", type));
            m_docs[type] = path;
        }

        #endregion ICyWcdDocumentationHost Members

        #region ICyWcdRequirementHost Members

        void ICyWcdRequirementHost.AddNestableRequirement(ICyWcdNestableRequirement req) {
            m_nested.Add(req);
        }

        void ICyWcdRequirementHost.AddComponentRequirement(CyWcdComponentRequirement comp) {
            m_comps.Add(comp);
        }

        #endregion ICyWcdRequirementHost Members

        #region ICyWcdDescriptionHost Members

        void ICyWcdDescriptionHost.SetDescription(string desc) {
            Description = desc;
        }

        #endregion ICyWcdDescriptionHost Members
    }

    /// <summary>
    /// Device sets carry no device context, so family, series and base-die requirements are refused
    /// at the top level. Validity depends on tool requirements and Any/All groups.
    /// </summary>
    [System.Diagnostics.DebuggerDisplay("Devices: (GenDateTime={GenDateTime.ToString()})")]
    public class CyWcdDevices : ICyWcdRequirementHost, ICyWcdDescriptionHost {
        public readonly CyWcdParcel Parcel;
        public readonly DateTime GenDateTime;
        public readonly CyRelPath Path;
        public string Description { get; private set; }
        private readonly CyVector<ICyWcdNestableRequirement> m_nested = new CyVector<ICyWcdNestableRequirement>();
        private readonly CyVector<CyWcdComponentRequirement> m_comps = new CyVector<CyWcdComponentRequirement>();

        public CyWcdDevices(CyWcdParcel parcel, DateTime dateTime, CyRelPath path) {
            Parcel = parcel;
            GenDateTime = dateTime;
            Path = path;
        }

        internal bool IsValid(CyWcdToolName tool, CyVersion toolVer, ICyDcMarketingFamily family, ICyDcMarketingSeries series, ICyDcHardwareDie baseDie) {
            foreach (var req in m_nested) {
                if (!req.IsValid(tool, toolVer, family, series, baseDie))
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Passes null family, series and die. Any family, series or die check nested inside an Any
        /// or All therefore passes.
        /// </summary>
        public bool IsValid() {
            return IsValid(CyWcdToolName.PrivoNoCreator, new CyVersion(CyApp.Current.AppVersion.Major, CyApp.Current.AppVersion.Minor, CyApp.Current.AppVersion.Revision), null, null, null);
        }

        #region Public properties

        public ICyEnumerable<CyWcdComponentRequirement> ComponentRequirements {
            get { return m_comps; }
        }

        #endregion Public properties

        #region ICyWcdRequirementHost Members

        void ICyWcdRequirementHost.AddNestableRequirement(ICyWcdNestableRequirement req) {
            // Only the requirement added directly is inspected; an Any or All containing such
            // checks is accepted. A rejection throws XmlException.
            if (req is CyWcdFamilyRequirement || req is CyWcdSeriesRequirement || req is CyWcdBaseDieRequirement)
                throw new System.Xml.XmlException("<devices> do not support family, series, or baseDie requirements.");
            m_nested.Add(req);
        }

        void ICyWcdRequirementHost.AddComponentRequirement(CyWcdComponentRequirement comp) {
            m_comps.Add(comp);
        }

        #endregion ICyWcdRequirementHost Members

        #region ICyWcdDescriptionHost Members

        void ICyWcdDescriptionHost.SetDescription(string desc) {
            Description = desc;
        }

        #endregion ICyWcdDescriptionHost Members
    }
}
