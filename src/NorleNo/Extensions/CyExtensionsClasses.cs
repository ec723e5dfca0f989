namespace NorleNo.Extensions.Common {
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Text;
    using System.Runtime.InteropServices;

    [Guid("6A8B5EF0-DE2D-4563-8E96-126EDB5ADE3E")]
    [DebuggerDisplay("Count={Count}")]
    public abstract class CyStorableList<T> : List<T>, ICyStorable {
        /// <summary>
        /// This number is written into every stream and checked on load; FromBytes reads items only
        /// when it is 1.
        /// </summary>
        const int m_version = 1;

        protected CyStorableList() { }
        protected CyStorableList(IEnumerable<T> collection) : base(collection) { }
        protected CyStorableList(int capacity) : base(capacity) { }

        /// <summary>
        /// Subclasses must implement this method for writing a list <t>.
        /// </summary>
        /// <param name="bWriter">Byte stream to write to.</param>
        /// <param name="obj">Object to convert to bytes.</param>
        protected abstract CyCustErr Encode(CyBinaryWriter bWriter, T obj);

        /// <summary>
        /// Subclasses must implement this method for reading a list<t>.
        /// </summary>
        /// <param name="bReader">Byte stream to read from.</param>
        /// <param name="value">Object to extract.</param>
        protected abstract CyCustErr Extract(CyBinaryReader bReader, out T value);

        #region ICyStorable Members

        public CyCustErr ToBytes(CyBinaryWriter bWriter) {
            // The layout is type header, version, count, then each item through Encode; FromBytes
            // reads these back in the same order.
            CyCustErr err = bWriter . WriteTypeHeader(GetType());
            if (err . IsNotOk) {
                return err;
            }

            err = bWriter.Write(m_version);
            if (err.IsNotOk) {
                return err;
            }

            err = bWriter.Write(Count);
            if (err.IsNotOk) {
                return err;
            }

            // Items are written in list order, and writing stops at the first failure, so a
            // partial stream may remain in the writer.
            for (int i = 0; i < Count; ++i) {
                err = Encode(bWriter, this[i]);
                if (err.IsNotOk) {
                    return err;
                }
            }
            
            return CyCustErr.Ok;
        }

        public CyCustErr FromBytes(CyBinaryReader bReader) {
            CyCustErr err = bReader . CheckTypeHeader(GetType());
            if (err . IsNotOk) {
                return err;
            }

            int ver;
            err = bReader.ReadInt32(out ver);
            if (err.IsNotOk) {
                return err;
            }

            // Only version 1 is read. Any other version number returns Ok with nothing more read,
            // and the list is left as it was.
            if (ver == 1) {
                int count;
                // Items are appended with Add, so loading into a list that already holds items
                // keeps those items and puts the loaded ones after them.
                err = bReader.ReadInt32(out count);
                if (err.IsNotOk) {
                    return err;
                }

                // With a count of zero or less the loop does not run.
                for (int i = 0; i < count; ++i) {
                    T obj;
                    // On a failed item the error is returned at once, leaving the items read so
                    // far in the list.
                    err = Extract(bReader, out obj);
                    if (err.IsNotOk) {
                        return err;
                    }

                    Add(obj);
                }
            }

            return CyCustErr.Ok;
        }

        #endregion
    }

    /// <summary>
    /// Stores a list of <see cref="String"/> values in the TopDesign.cydwr file.
    /// </summary>
    [Guid("973E555D-5B36-41ca-AB96-81F7F963F5D0")]
    [DebuggerDisplay("Count={Count}")]
    public sealed class CyStorableStringList : CyStorableList<string> {
        public CyStorableStringList() { }
        public CyStorableStringList(IEnumerable<string> collection) : base(collection) { }
        public CyStorableStringList(int capacity) : base(capacity) { }

        #region CyStorableList<string> Members

        /// <summary>
        /// Each element is written with the writer's string encoding and read back with ReadString.
        /// </summary>
        protected override CyCustErr Encode(CyBinaryWriter bWriter, string obj) {
            return bWriter . Write(obj);
        }

        protected override CyCustErr Extract(CyBinaryReader bReader, out string value) {
            return bReader.ReadString(out value);
        }

        #endregion
    }

    /// <summary>
    /// Stores a list of <see cref="Int32"/> values in the TopDesign.cydwr file.
    /// </summary>
    [DebuggerDisplay("Count={Count}")]
    [Guid("E5F406FF-EF7E-4657-86B8-825B76CBA770")]
    public sealed class CyStorableInt32List : CyStorableList<int> {
        /// <summary>
        /// Each element is written and read as one Int32.
        /// </summary>
        public CyStorableInt32List() { }
        public CyStorableInt32List(IEnumerable<int> collection) : base(collection) { }
        public CyStorableInt32List(int capacity) : base(capacity) { }

        #region CyStorableList<int> Members

        protected override CyCustErr Encode(CyBinaryWriter bWriter, int obj) {
            return bWriter.Write(obj);
        }

        protected override CyCustErr Extract(CyBinaryReader bReader, out int value) {
            return bReader.ReadInt32(out value);
        }

        #endregion
    }
    ///<summary>
    /// Stores a list of <see cref="ICyStorable"/> values in the TopDesign.cydwr file.
    ///</summary>
    [Guid("D1D6A5F7-4985-4bf5-9282-ABD8428EBB94")]
    [DebuggerDisplay("Count={Count}")]
    public sealed class CyStorableObjList<T> : CyStorableList<T> where T : ICyStorable, new() {
        public CyStorableObjList() { }
        public CyStorableObjList(IEnumerable<T> collection) : base(collection) { }
        public CyStorableObjList(int capacity) : base(capacity) { }

        /// <summary>
        /// Calls to this method are removed from builds that do not define DEBUG.
        /// </summary>
        [Conditional("DEBUG")]
        void ValidateType(System.Type t) {
        }

        #region CyStorableList<T> Members

        protected override CyCustErr Encode(CyBinaryWriter bWriter, T obj) {
            return obj.ToBytes(bWriter);
        }

        protected override CyCustErr Extract(CyBinaryReader bReader, out T value) {
            // A new T is created for every item, so each loaded item is a separate instance built
            // with the parameterless constructor before FromBytes fills it.
            value = new T();
            return value.FromBytes(bReader);
        }

        #endregion
    }
}
namespace NorleNo.Extensions.Common {
    using System;
    using System.Collections.Generic;
    using System.Text;

    /// <summary>
    /// Writes out a Verilog instantiation of the component
    /// </summary>
    public class CyVerilogWriter {
        private string m_componentName;
        private string m_instanceName;
        Dictionary<string, string> m_generics = new Dictionary<string, string>();
        Dictionary<string, string> m_ports = new Dictionary<string, string>();
        Dictionary<string, string> m_wires = new Dictionary<string, string>();
        Dictionary<string, string> m_electricals = new Dictionary<string, string>();
        Dictionary<string, string> m_assigns = new Dictionary<string, string>();
        Dictionary<string, Dictionary<bool,string>> m_preES3CondAssigns = new Dictionary<string, Dictionary<bool,string>>();

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="componentName">name of the component to be instantiated</param>
        /// <param name="instanceName">name of the instance</param>
        public CyVerilogWriter(string componentName, string instanceName) {
            m_componentName = componentName;
            m_instanceName = instanceName;
        }

        /// <summary>
        /// Adds a Generic
        /// </summary>
        /// <param name="name">Generic name</param>
        /// <param name="value">Value to set the generic to</param>
        public void AddGeneric(string name, string value) {
            // Each name may be added only once; a duplicate makes Add throw ArgumentException.
            m_generics.Add(name, value);
        }

        /// <summary>
        /// Adds a Port mapping
        /// </summary>
        /// <param name="name">Port name</param>
        /// <param name="value">Value to set the port to</param>
        public void AddPort(string name, string value) {
            m_ports.Add(name, value);
        }

        /// <summary>
        /// Adds a Verilog wire
        /// </summary>
        /// <param name="name">Wire name</param>
        /// <param name="segLeft">bound range</param>
        /// <param name="segRight">bound range</param>
        public void AddWire(string name, int segLeft, int segRight) {
            // The range is stored already formatted, for example 7 and 0 give "[7:0]". A duplicate
            // wire name makes Add throw ArgumentException.
            m_wires.Add(name, String.Format("[{0}:{1}]", segLeft, segRight));
        }

        public void AddElectrical(string name, int segLeft, int segRight) {
            m_electricals.Add(name, String.Format("[{0}:{1}]", segLeft, segRight));
        }

        /// <summary>
        /// Assigns a wire to a signal
        /// </summary>
        /// <param name="wireName">Name of the wire to be assigned</param>
        public void AssignWire(String wireName, String sigName)
        {
            // This lookup throws KeyNotFoundException unless AddWire was called for wireName
            // first. A second assign for the same wire makes Add throw ArgumentException.
            String tmp = m_wires[wireName];
            m_assigns.Add(wireName, sigName);
        }

        /// <summary>
        /// Assigns a wire to a true or false signal with a 3A ES3 conditional preprocessor wrapper
        /// </summary>
        /// <param name="wireName">Name of the wire to be assigned</param>
        /// <param name="sigTrue">Signal if in 3A ES3</param>
        /// <param name="sigFalse">Signal if not in 3A ES3</param>
        public void AssignPreES3CondWire(String wireName, String sigTrue, String sigFalse) {
            // Same rule as AssignWire: the wire must already be added, and it may be given only
            // one conditional assignment.
            String tmp = m_wires[wireName];
            m_preES3CondAssigns.Add(wireName, new Dictionary<bool, string>());
            m_preES3CondAssigns[wireName].Add(true, sigTrue);
            m_preES3CondAssigns[wireName].Add(false, sigFalse);
        }

        /// <summary>
        /// Gets a string representation of the verilog
        /// </summary>
        /// <returns>Verilog text</returns>
        public override string ToString() {
            StringBuilder sb = new StringBuilder();
            foreach (KeyValuePair<string, string> kvp in m_wires) {
                sb.AppendFormat("\twire {0} {1};{2}", kvp.Value, kvp.Key, Environment.NewLine);
            }
            foreach (KeyValuePair<string, string> kvp in m_electricals) {
                sb.AppendFormat("\telectrical {0} {1};{2}", kvp.Value, kvp.Key, Environment.NewLine);
            }
            sb.AppendFormat("{0}", Environment.NewLine);
            sb.AppendFormat("\t{0}{1}", m_componentName, Environment.NewLine);
            if (m_generics.Count > 0) {
                // The parameter list is written only when at least one generic was added.
                sb.AppendFormat("\t\t#{0}{1}", GetList(m_generics), Environment.NewLine);
            }
            sb.AppendFormat("\t\t{0}{1}", m_instanceName, Environment.NewLine);
            // The port list is always written. With no ports, GetList returns an empty string and
            // the line holds only the semicolon.
            sb.AppendFormat("\t\t {0};{1}", GetList(m_ports), Environment.NewLine);
            sb.AppendFormat("{0}", Environment.NewLine);
            foreach (KeyValuePair<string, string> kvp in m_assigns) {
                sb.AppendFormat("\tassign {0} = {1};{2}", kvp.Key, kvp.Value, Environment.NewLine);
            }
            // The blank separator line appears only when both plain and conditional assignments
            // are present.
            if ((m_assigns.Count > 0) && (m_preES3CondAssigns.Count > 0)) {
                sb.AppendFormat("{0}", Environment.NewLine);
            }
            foreach (KeyValuePair<string, Dictionary<bool, string>> kvp in m_preES3CondAssigns) {
                // Each conditional assignment becomes one Verilog ternary that picks sigTrue when
                // the chip macros select the 3A member below revision ES3, and sigFalse otherwise.
                sb.AppendFormat("\tassign {0} = (`CYDEV_CHIP_MEMBER_USED == `CYDEV_CHIP_MEMBER_3A && `CYDEV_CHIP_REVISION_USED < `CYDEV_CHIP_REVISION_3A_ES3) ? {1} : {2};{3}", kvp.Key, kvp.Value[true], kvp.Value[false], Environment.NewLine);
            }
            return sb.ToString();
        }

        /// <summary>
        /// Builds a parenthesised list of named connections in the order the dictionary enumerates
        /// them. For example, one entry gives "(.a(x))", and three entries give "(.a(x)," then "
        /// .b(y)," then "  .c(z))" on separate lines. An empty dictionary gives "".
        /// </summary>
        private string GetList(Dictionary<string, string> items) {
            StringBuilder sb = new StringBuilder();
            int ii = 0;
            foreach (KeyValuePair<string, string> kvp in items) {
                // A single entry has to open and close the parenthesis on one line, so it is
                // handled before the first-entry case.
                if (items.Count == 1) {
                    sb.AppendFormat("(.{0}({1}))", kvp.Key, kvp.Value);
                } else if (ii == 0) {
                    sb.AppendFormat("(.{0}({1}),{2}", kvp.Key, kvp.Value, Environment.NewLine);
                } else if (ii != items.Count - 1) {
                    sb.AppendFormat("\t\t  .{0}({1}),{2}", kvp.Key, kvp.Value, Environment.NewLine);
                } else {
                    sb.AppendFormat("\t\t  .{0}({1}))", kvp.Key, kvp.Value);
                }
                ii++;
            }
            return sb.ToString();
        }
    }
}
namespace NorleNo.Extensions.Common {
    /// <summary>
    /// Version 1 of the bootloader data.
    /// </summary>
    public class CyBootloaderData_v1 {
        /// <param name="ver">The version of this class for cydwr persistence.</param>
        /// <param name="chksum">Communication checksum.</param>
        /// <param name="commComp">Path of selected communication component.</param>
        public CyBootloaderData_v1(ushort ver, CyBootloaderChecksumType_v1 chksum, string commComp)
            : this(ver, chksum, commComp, CyBootloaderType_v1.NotSet) { }

        /// <param name="ver">The version of this class for cydwr persistence.</param>
        /// <param name="chksum">Communication checksum.</param>
        /// <param name="commComp">Path of selected communication component.</param>
        /// <param name="type">bootloader type</param>
        public CyBootloaderData_v1(ushort ver, CyBootloaderChecksumType_v1 chksum, string commComp, 
            CyBootloaderType_v1 type)
            : this(ver, chksum, commComp, type, false) { }

        /// <param name="ver">The version of this class for cydwr persistence.</param>
        /// <param name="chksum">Communication checksum.</param>
        /// <param name="commComp">Path of selected communication component.</param>
        /// <param name="type">bootloader type</param>
        /// <param name="copierEnabled">application copier enabled</param>
        public CyBootloaderData_v1(ushort ver, CyBootloaderChecksumType_v1 chksum, string commComp, 
            CyBootloaderType_v1 type, bool copierEnabled) {
            Version = ver;
            CommunicationChecksum = chksum;
            SelectedCommunicationComponent = commComp;
            BootloaderType = type;
            CopierEnabled = copierEnabled;
        }

        /// <summary>
        /// The version of this class for cydwr persistence.
        /// </summary>
        public ushort Version {
            get;
            protected set;
        }
        
        /// <summary>
        /// Communication checksum.
        /// </summary>
        public CyBootloaderChecksumType_v1 CommunicationChecksum {
            get;
            protected set;
        }
        
        /// <summary>
        /// Path of selected communication component.
        /// </summary>
        public string SelectedCommunicationComponent {
            get;
            protected set;
        }

        /// <summary>
        /// Bootloader type.
        /// </summary>
        public CyBootloaderType_v1 BootloaderType {
            get;
            protected set;
        }

        /// <summary>
        /// Copier enabled.
        /// </summary>
        public bool CopierEnabled {
            get;
            protected set;
        }
    }
}
namespace NorleNo.Extensions.Common {
    /// <summary>
    /// Version 1 of the bootloadable data (what firmware was selected to be bootloadable).
    /// </summary>
    public class CyBootloadableData_v1 {
        /// <param name="hex">Bootloader hex path.</param>
        /// <param name="elf">Bootloader elf path.</param>
        /// <param name="useAddr">Use the default address.</param>
        /// <param name="startAddr">Custom start address.</param>
        /// <param name="id">Loadable ID.</param>
        /// <param name="ver">Application version.</param>
        /// <param name="custID">Application custom ID.</param>
        public CyBootloadableData_v1(string hex, string elf, bool useAddr, uint startAddr, ushort id,
            ushort ver, uint custID) {
            BootloaderHexFilePath = hex;
            BootloaderElfFilePath = elf;
            UseDefaultStartAddress = useAddr;
            CustomStartAddress = startAddr;
            ID = id;
            Version = ver;
            CustomID = custID;
        }

        /// <summary>
        /// Bootloader hex path.
        /// </summary>
        public string BootloaderHexFilePath {
            get;
            protected set;
        }

        /// <summary>
        /// Bootloader elf path.
        /// </summary>
        public string BootloaderElfFilePath {
            get;
            protected set;
        }

        /// <summary>
        /// Use the default address.
        /// </summary>
        public bool UseDefaultStartAddress {
            get;
            protected set;
        }

        /// <summary>
        /// Custom start address.
        /// </summary>
        public uint CustomStartAddress {
            get;
            protected set;
        }

        /// <summary>
        /// Loadable ID.
        /// </summary>
        public ushort ID {
            get;
            protected set;
        }

        /// <summary>
        /// Application version.
        /// </summary>
        public ushort Version {
            get;
            protected set;
        }

        /// <summary>
        /// Application custom ID.
        /// </summary>
        public uint CustomID {
            get;
            protected set;
        }
    }
}
namespace NorleNo.Extensions.Gde {
    public class CyResourceRequest : System.IComparable<CyResourceRequest>, System.IComparable {
        private string m_rqtType;
        private bool m_required;
        private bool m_user;
        private bool m_satisfied;
        private object m_tag;

        public CyResourceRequest(string rqtType, bool isRequired, bool isUser) {
            m_rqtType = rqtType;
            m_required = isRequired;
            m_user = isUser;
            m_satisfied = false;
        }

        /// <summary>
        /// Returns the resource type that was specified by the original GDE request.  The original caller must know how to interpret 
        /// this string.
        /// </summary>
        public string Type {
            get {
                return m_rqtType;
            }
        }

        /// <summary>
        /// Callers may set this to any kind of reference they want to as a way to associate this object with their own bookkeeping.  
        /// The CyResourceRequestSet will treat this member strictly as opaque.
        /// </summary>
        public object Tag {
            get {
                return m_tag;
            }
            set {
                m_tag = value;
            }
        }

        /// <summary>
        /// Will return 'true' if this request was made mandatory in the call to CyGlobal::RequestResources().  It will return 'false' if this
        /// request was made in the 'optional' section.
        /// </summary>
        public bool Required {
            get {
                return m_required;
            }
        }

        /// <summary>
        /// Indicates whether this request was generated on behalf of the user via a fitter command.  Requests from fitter commands will be 
        /// allocated before requests from build commands.
        /// </summary>
        public bool User {
            get {
                return m_user;
            }
        }

        /// <summary>
        /// Indicates whether this request was satisfied.
        /// </summary>
        public bool Satisfied {
            get {
                return m_satisfied;
            }
        }

        /// <summary>
        /// Used by CyGlobal to mark a request as satisfied.
        /// </summary>
        public void pvt_SetSatisfied(bool wasSatisfied) {
            // This is the only way to change Satisfied after construction, and every request
            // starts unsatisfied.
            m_satisfied = wasSatisfied;
        }

        #region IComparable<CyResourceRequest> Members

        /// <summary>
        /// This sorting orders requests as "User", then "Required", then "Optional".
        /// </summary>
        public int CompareTo(CyResourceRequest other) {
            // Every request sorts after null.
            if (object.ReferenceEquals(other, null))
                return 1;

            // Categories are 0 for User, 1 for Required and 2 for the rest, and User wins even
            // when Required is also set. The result is a small difference, from -2 to 2, so it
            // cannot overflow.
            int myCatIdx = ((this.User) ? (0) : ((this.Required) ? (1) : (2)));
            int otherCatIdx = ((other.User) ? (0) : ((other.Required) ? (1) : (2)));

            // Requests in the same category compare equal, so their relative order after a sort
            // depends on the sort used; List.Sort is not stable.
            return myCatIdx - otherCatIdx;
        }

        int System.IComparable.CompareTo(object obj) {
            // A non-null object that is not a CyResourceRequest makes this cast throw
            // InvalidCastException.
            return this.CompareTo((CyResourceRequest)obj);
        }

        #endregion
    }

    /// <summary>
    /// An instance of this type is passed to CyGlobal implementations in the 
    /// CyGlobalBase.RequestResources() method.
    /// </summary>
    public class CyResourceRequestSet : System.Collections.Generic.ICollection<CyResourceRequest> {
        /// <summary>
        /// This method is called by a CyGlobal implementation to add an optional resource in its request.
        /// </summary>
        public void AddOptionalRequest(string resourceType) {
            // Requests are kept in the order they are added; the set itself never sorts them, so
            // callers that need the User, Required, Optional order must sort a copy.
            m_resources.Add(new CyResourceRequest(resourceType, false, false));
        }

        /// <summary>
        /// This method is called by a CyGlobal implementation to add a required resource in its request.
        /// </summary>
        public void AddRequiredRequest(string resourceType) {
            m_resources.Add(new CyResourceRequest(resourceType, true, false));
        }

        /// <summary>
        /// This method is called by a CyGlobal implementation to add a user resource in its request.
        /// </summary>
        public void AddUserRequest(string resourceType) {
            // User requests are created with Required false, but they still sort first through
            // CompareTo.
            m_resources.Add(new CyResourceRequest(resourceType, false, true));
        }

        /// <summary>
        /// This indexer method is provided as a convenience for CyGlobal implementations to iterate over the resource requests. 
        /// 
        /// This would typically be used in a for loop.
        /// </summary>
        public CyResourceRequest this[int idx] {
            get {
                return m_resources[idx];
            }
        }

        #region IRequestedComponents Members

        private System.Collections.Generic.List<CyResourceRequest> m_resources = new System.Collections.Generic.List<CyResourceRequest>();

        #endregion

        #region IEnumerable<CyResourceRequest> Members

        public System.Collections.Generic.IEnumerator<CyResourceRequest> GetEnumerator() {
            return m_resources.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() {
            return m_resources.GetEnumerator();
        }

        #endregion

        #region ICollection<CyResourceRequest> Members

        /// <summary>
        /// Add, Clear, Contains, CopyTo and Remove are reachable only through the ICollection
        /// interface; the public surface offers the three typed Add methods, the indexer, Count and
        /// enumeration.
        /// </summary>
        void System.Collections.Generic.ICollection<CyResourceRequest>.Add(CyResourceRequest item) {
            m_resources.Add(item);
        }

        void System.Collections.Generic.ICollection<CyResourceRequest>.Clear() {
            m_resources.Clear();
        }

        bool System.Collections.Generic.ICollection<CyResourceRequest>.Contains(CyResourceRequest item) {
            return m_resources.Contains(item);
        }

        void System.Collections.Generic.ICollection<CyResourceRequest>.CopyTo(CyResourceRequest[] array, int arrayIndex) {
            m_resources.CopyTo(array, arrayIndex);
        }

        /// <summary>
        /// This is the number of resource requests.  Implementers of CyGlobal may use this to easily iterate over their requests.
        /// </summary>
        public int Count {
            get { return m_resources.Count; }
        }

        bool System.Collections.Generic.ICollection<CyResourceRequest>.IsReadOnly {
            get { return false; }
        }

        bool System.Collections.Generic.ICollection<CyResourceRequest>.Remove(CyResourceRequest item) {
            return m_resources.Remove(item);
        }

        #endregion
    }
}
namespace NorleNo.Extensions.Gde {
    using System;
    using System.Diagnostics;
    using NorleNo.Extensions.Common;

    [DebuggerDisplay("{ToString()}")]
    public sealed class CyClockData : Common.ICyStorable {
        /// <summary>
        /// Stored in every stream; FromBytes accepts this version and any lower one.
        /// </summary>
        private const int VERSION = 2;
        /// <summary>
        /// This is a marker value, not a frequency; whether a frequency is known is taken from the
        /// FREQ flag, not from this number.
        /// </summary>
        private const double UNKNOWN_FREQ = -1;
        private double m_freq;
        private CyClockUnit m_unit;

        //version2
        private double m_plusAccuracyPct;
        private double m_minusAccuracyPct;
        private uint m_divider;
        private string m_displayName;
        private string m_id;

        private CyClockDataInfo m_infoSet;

        public CyClockData() {
            // A default clock has frequency -1 and only NONE in its info set, so IsFrequencyKnown
            // is false and ToString gives "<unknown frequency>".
            m_freq = UNKNOWN_FREQ;
            m_unit = CyClockUnit.Hz;

            m_plusAccuracyPct = 0.0;
            m_minusAccuracyPct = 0.0;
            m_divider = 0;
            m_displayName = String.Empty;
            m_infoSet = CyClockDataInfo.NONE;
        }

        public CyClockData(double freq, CyClockUnit unit) {
            m_freq = freq;
            m_unit = unit;

            m_plusAccuracyPct = 0.0;
            m_minusAccuracyPct = 0.0;
            m_divider = 0;
            m_displayName = String.Empty;
            m_infoSet = CyClockDataInfo.FREQ;
        }

        public CyClockData(double freq, byte exp) {
            m_freq = freq;
            // The exponent byte is cast straight to CyClockUnit, so UnitAsExponent gives the same
            // byte back; no check is made that it matches a defined unit.
            m_unit = (CyClockUnit)exp;

            m_plusAccuracyPct = 0.0;
            m_minusAccuracyPct = 0.0;
            m_divider = 0;
            m_displayName = String.Empty;
            m_infoSet = CyClockDataInfo.FREQ;
        }

        internal CyClockData(string id) : this() {
            m_id = id;
        }

        internal CyClockData(string id, double freq, CyClockUnit unit) : this(freq, unit) {
            m_id = id;
        }

        internal CyClockData(string id, string displayName, double freq, CyClockUnit unit, uint divider, double plusAccuracyPct, double minusAccuracyPct)
            :
            this(freq, unit) {
            m_id = id;
            m_displayName = displayName;
            m_divider = divider;
            m_plusAccuracyPct = plusAccuracyPct;
            m_minusAccuracyPct = minusAccuracyPct;
            // The four extra flags are added on top of FREQ set by the chained constructor, so
            // instances built here report all five pieces of information as available.
            m_infoSet |= CyClockDataInfo.DISPLAY_NAME;
            m_infoSet |= CyClockDataInfo.DIVIDER;
            m_infoSet |= CyClockDataInfo.PLUS_ACCURACY;
            m_infoSet |= CyClockDataInfo.MINUS_ACCURACY;
        }

        internal CyClockData(string id, string displayName, double freq, byte exp, uint divider, double plusAccuracyPct, double minusAccuracyPct)
            :
            this(freq, exp) {
            m_id = id;
            m_displayName = displayName;
            m_divider = divider;
            m_plusAccuracyPct = plusAccuracyPct;
            m_minusAccuracyPct = minusAccuracyPct;
            m_infoSet |= CyClockDataInfo.DISPLAY_NAME;
            m_infoSet |= CyClockDataInfo.DIVIDER;
            m_infoSet |= CyClockDataInfo.PLUS_ACCURACY;
            m_infoSet |= CyClockDataInfo.MINUS_ACCURACY;
        }

        public bool IsAvailable(CyClockDataInfo info) {
            // Every bit in info must be set for this to return true, so passing several flags at
            // once asks whether all of them are available. Passing NONE always returns true.
            return (m_infoSet & info) == info;
        }

        /// <summary>
        /// The percentage from nominal frequency that the clock accuracy can degrade in the positive sense (frequency increases from nominal).
        /// </summary>
        public double PlusAccuracyPct {
            get {
                return m_plusAccuracyPct;
            }
        }

        /// <summary>
        /// The percentage from nominal frequency that the clock accuracy can degrade in the negative sense (frequency decreases from nominal).
        /// </summary>
        public double MinusAccuracyPct {
            get {
                return m_minusAccuracyPct;
            }
        }

        /// <summary>
        /// The divider value required on this to meet the desired TargetFreq, TargetClockUnit of the component.  This is an integer.  If it is a fraction,
        /// then this field represents the numerator.
        /// 
        /// The type of divided is determined by the comparison of the incoming DividerMode field to the value of the FSLCR_DIVIDE_MODE_FIXED constant.
        /// </summary>
        public uint Divider {
            get {
                return m_divider;
            }
        }

        /// <summary>
        /// A user friendly name for this component.
        /// </summary>
        public string DisplayName {
            get {
                return m_displayName;
            }
        }

        /// <summary>
        /// A unique identifier for this reference.
        /// </summary>
        internal string Id {
            get {
                return m_id;
            }
        }

        /// <summary>
        /// The frequency component.
        /// </summary>
        public double Frequency {
            get {
                return m_freq;
            }
        }

        /// <summary>
        /// The clock frequency unit of measure.
        /// </summary>
        public CyClockUnit Unit {
            get {
                return m_unit;
            }
        }

        /// <summary>
        /// A shortcut to get at the numeric exponent version of the clock units.
        /// </summary>
        public byte UnitAsExponent {
            get {
                return (byte)m_unit;
            }
        }

        /// <summary>
        /// This is true only when the FREQ flag is set, whatever value m_freq holds.
        /// </summary>
        public bool IsFrequencyKnown {
            get {
                return IsAvailable(CyClockDataInfo.FREQ);
            }
        }

        public static CyClockData GetUnknownClock() {
            return new CyClockData();
        }

        #region ICyStorable Members

        public NorleNo.Extensions.Common.CyCustErr ToBytes(NorleNo.Extensions.Common.CyBinaryWriter bWriter) {
            CyCustErr err = bWriter . WriteTypeHeader(GetType());
            if (err . IsNotOk) {
                return err;
            }

            err = bWriter . Write(VERSION);
            if (err . IsNotOk) {
                return err;
            }

            // Version 2 fields.
            err = bWriter.Write((int)m_infoSet);
            if (err.IsNotOk) {
                return err;
            }

            // A null id is written as an empty string, so after a round trip Id is empty rather
            // than null, and ToString then never shows "<no id>" for it.
            err = bWriter . Write(m_id ?? String.Empty);
            if (err.IsNotOk) {
                return err;
            }

            err = bWriter.Write(m_plusAccuracyPct);
            if (err.IsNotOk) {
                return err;
            }

            err = bWriter.Write(m_minusAccuracyPct);
            if (err.IsNotOk) {
                return err;
            }

            err = bWriter.Write(m_divider);
            if (err.IsNotOk) {
                return err;
            }

            err = bWriter.Write(m_displayName);
            if (err.IsNotOk) {
                return err;
            }

            // Version 1 fields stored last.
            err = bWriter . Write(m_freq);
            if (err . IsNotOk) {
                return err;
            }

            // The unit is stored as its numeric value, the same number UnitAsExponent returns;
            // FromBytes casts it back without checking that it names a defined unit.
            err = bWriter . Write((int)m_unit);
            if (err . IsNotOk) {
                return err;
            }

            return CyCustErr.Ok;
        }

        public NorleNo.Extensions.Common.CyCustErr FromBytes(NorleNo.Extensions.Common.CyBinaryReader bReader) {
            CyCustErr err = bReader . CheckTypeHeader(GetType());
            if (err . IsNotOk) {
                return err;
            }

            int ver;
            err = bReader . ReadInt32(out ver);
            if (err . IsNotOk) {
                return err;
            }

            // Rejecting only versions newer than VERSION lets data written by any older version
            // still load; a stream from a later format stops here before any field is read.
            if (ver > VERSION) {
                return new CyCustErr("Unknown '{0}' version: {1}", this.GetType().Name, ver);
            }

            // The version 2 fields come first in the stream, so they must be read before the
            // version 1 fields; the read order has to match the write order in ToBytes exactly.
            if (ver >= 2) {
                // Version 2 fields.
                int infoVal;
                err = bReader.ReadInt32(out infoVal);
                if (err.IsNotOk) {
                    return err;
                }

                // The bit set is taken as stored, so IsAvailable and ToString afterwards reflect
                // what the writer had set, not what the constructor set.
                m_infoSet = (CyClockDataInfo)infoVal;

                err = bReader.ReadString(out m_id);
                if (err.IsNotOk) {
                    return err;
                }

                err = bReader.ReadDouble(out m_plusAccuracyPct);
                if (err.IsNotOk) {
                    return err;
                }

                err = bReader.ReadDouble(out m_minusAccuracyPct);
                if (err.IsNotOk) {
                    return err;
                }

                err = bReader.ReadUInt32(out m_divider);
                if (err.IsNotOk) {
                    return err;
                }

                err = bReader.ReadString(out m_displayName);
                if (err.IsNotOk) {
                    return err;
                }
            }

            // Version 1 fields.
            if (ver >= 1) {
                err = bReader . ReadDouble(out m_freq);
                if (err . IsNotOk) {
                    return err;
                }

                int rawUnit;
                err = bReader . ReadInt32(out rawUnit);
                if (err . IsNotOk) {
                    return err;
                }

                m_unit = (CyClockUnit)rawUnit;

                if (ver < 2 && m_freq != UNKNOWN_FREQ) {
                    m_infoSet |= CyClockDataInfo.FREQ;
                }
            }

            return CyCustErr.Ok;
        }

        #endregion

        public override string ToString() {
            if (IsFrequencyKnown == false) {
                return "<unknown frequency>";
            }

            // The long form is used only when all four of these extra flags are set; with any one
            // missing, only the bare frequency is printed.
            if (IsAvailable(CyClockDataInfo.PLUS_ACCURACY | CyClockDataInfo.MINUS_ACCURACY 
                            | CyClockDataInfo.DIVIDER | CyClockDataInfo.DISPLAY_NAME) == true) {
                return String.Format("{0} {1} {2} {3} +{4}% -{5}% /{6}", 
                    this.Id ?? "<no id>", this.DisplayName, this.Frequency.ToString(), 
                                  this.Unit.ToString(), this.PlusAccuracyPct, 
                    this.MinusAccuracyPct, this.Divider);
            }

            return String.Format("{0}", this.Frequency.ToString());
        }
    }
}
namespace NorleNo.Extensions {
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Globalization;
    using System.Resources;

    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    // This class was auto-generated by the StronglyTypedResourceBuilder
    // class via a tool like ResGen or Visual Studio.
    // To add or remove a member, edit your .ResX file then rerun ResGen
    // with the /str option, or rebuild your VS project.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    internal class cyvoro {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal cyvoro() {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                // The manager is created once, on first use, and then reused; two threads arriving
                // together may each create one, and the last one written is kept.
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("NorleNo.Extensions.cyvoro", typeof(cyvoro).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Overrides the current thread's CurrentUICulture property for all
        ///   resource lookups using this strongly typed resource class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                // When this is null, lookups use the current thread's CurrentUICulture.
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
    }
}
