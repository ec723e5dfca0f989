/*
 * Describes when a file takes part in a build: a file type plus optional lists of processor types,
 * cores, toolchain generic names and configuration names, where a null list means no restriction.
 * Instances compare by content, and they can be tested against a processor, a toolchain name or a
 * whole build context, or checked for overlap with each other. The archiver keeps only one
 * ';'-separated text: BeforeSerializeV2 fills it from ToString, AfterSerializeV2 clears it, and
 * DeserializationFixUpV2 rebuilds the fields through ParseWithDefault. Factories map file
 * extensions, template types, library template settings and legacy CyCustBuildTypeEnum codes to
 * instances. GetCustBuildTypeFromType searches those codes in reverse.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using NorleNo.Common.Base;
using NorleNo.Common.Db.DeviceDb.Catalog;
using NorleNo.Common.ProjMgmt.Toolchains;
using NorleNo.Extensions.Common;

namespace NorleNo.Common.ProjMgmt.Model
{
    [Guid("F73A6498-E177-49FE-879D-F5C7BB26E28D")]
    [CySerializable(Version = 1u)]
    [CyTypeMapper]
    public class CyBuildType
    {
        /// <summary>
        /// The element delimiter separates the five fields of the saved text, and the list
        /// delimiter separates entries within a field. Neither may appear inside a saved value.
        /// </summary>
        internal const string DELIMINATOR_ELEMENT = ";";
        internal const string DELIMINATOR_LIST = ",";

        /// <summary>
        /// Sentinel toolchain name for build types with no supported toolchain. It is saved as
        /// TOOLCHAIN_NOT_SUPPORTED_ID, and the two are translated into each other before any
        /// catalogue lookup, so the sentinel needs no entry in ALL_GENERIC_TOOLCHAINS.
        /// </summary>
        private const string TOOLCHAIN_NOT_SUPPORTED_NAME = "NOT SUPPORTED";
        private static readonly System.Guid TOOLCHAIN_NOT_SUPPORTED_ID = Guid.Empty;

        /// <summary>
        /// Shared instances returned from several factories. They cannot be changed through public
        /// members, because the lists are read-only and there are no setters.
        /// </summary>
        public static readonly CyBuildType NONE = new CyBuildType(CyFileType.OTHER);
        /// <summary>
        /// SOURCE_C, HEADER and DOC carry no restrictions either and differ from NONE only in file
        /// type. Content equality therefore makes any unrestricted C source type equal SOURCE_C,
        /// whether it was parsed, freshly built or expanded from a legacy code.
        /// </summary>
        public static readonly CyBuildType SOURCE_C = new CyBuildType(CyFileType.SOURCE_C);
        public static readonly CyBuildType HEADER = new CyBuildType(CyFileType.HEADER);
        /// <summary>
        /// DOC is neither buildable nor compilable, and GetCommentStyle gives it no comment style.
        /// </summary>
        public static readonly CyBuildType DOC = new CyBuildType(CyFileType.DOC);
        /// <summary>
        /// The four assembler instances restrict only the toolchain name; processors, cores and
        /// configurations stay null. They differ from each other only in that one name, which is
        /// what lets TemplateTypeFromBuildType tell them apart.
        /// </summary>
        public static readonly CyBuildType SOURCE_ASM_ARM_GCC = new CyBuildType(CyFileType.SOURCE_ASM,
                                                                                toolchains: new string[] { "ARM GCC Generic" });
        public static readonly CyBuildType SOURCE_ASM_ARM_MDK = new CyBuildType(CyFileType.SOURCE_ASM,
                                                                                toolchains: new string[] { "ARM MDK Generic" });
        public static readonly CyBuildType SOURCE_ASM_ARM_IAR = new CyBuildType(CyFileType.SOURCE_ASM,
                                                                                toolchains: new string[] { "ARM IAR Generic" });
        public static readonly CyBuildType SOURCE_ASM_8051_PK51 = new CyBuildType(CyFileType.SOURCE_ASM,
                                                                                  toolchains: new string[] { "DP8051 Keil Generic" });

        public CyFileType FileType { get { return m_fileType; } }
        /// <summary>
        /// Each of the four list properties returns either null or a non-empty read-only
        /// collection, so callers must test for null before counting or enumerating. Calling Add or
        /// Remove through the IList interface throws NotSupportedException.
        /// </summary>
        public IList<CyDcProcessorType> Processors { get { return m_processors; } }
        public IList<CyDcProcessor> Cores { get { return m_cores; } }
        public IList<string> Toolchains { get { return m_toolchains; } }
        public IList<string> Configurations { get { return m_configurations; } }

        /// <summary>
        /// Null and empty lists are both stored as null, so "no restriction" has only one
        /// representation. Equality, overlap and serialization all depend on this. Non-empty lists
        /// are copied into read-only collections, so later changes to the caller's list do not
        /// reach this instance.
        /// </summary>
        public CyBuildType(CyFileType fileType, IList<CyDcProcessorType> processors = null, IList<CyDcProcessor> cores = null, IList<string> toolchains = null, IList<string> configurations = null)
        {
            m_fileType = fileType;
            // Example: an empty List<CyDcProcessorType> and a null argument both leave
            // m_processors null. So new CyBuildType(CyFileType.SOURCE_C, new
            // List<CyDcProcessorType>()) equals SOURCE_C, and ToString writes an empty processor
            // field for it.
            m_processors = (null != processors && 0 < processors.Count) ? new System.Collections.ObjectModel.ReadOnlyCollection<CyDcProcessorType>(processors.ToArray<CyDcProcessorType>()) : null;
            m_cores = (null != cores && 0 < cores.Count) ? new System.Collections.ObjectModel.ReadOnlyCollection<CyDcProcessor>(cores.ToArray<CyDcProcessor>()) : null;
            m_toolchains = (null != toolchains && 0 < toolchains.Count) ? new System.Collections.ObjectModel.ReadOnlyCollection<string>(toolchains.ToArray<string>()) : null;
            // Configuration names are kept exactly as given, including case and duplicates.
            // {Debug, Debug} keeps a Count of 2 and so is not equal to {Debug}.
            m_configurations = (null != configurations && 0 < configurations.Count) ? new System.Collections.ObjectModel.ReadOnlyCollection<string>(configurations.ToArray<string>()) : null;
        }

        /// <summary>
        /// Used by the archiver. All fields keep their default values until DeserializationFixUpV2
        /// runs.
        /// </summary>
        public CyBuildType(CyArchiver a)
        {
            ZalroVio.SuppressUnused(a);
        }

        /// <summary>
        /// Object and library files count as buildable but not compilable.
        /// </summary>
        public bool IsCompilableFileType
        {
            get
            {
                // A header, linker script, document or OTHER type is neither compilable nor
                // buildable. Every compilable type is also buildable, because both SOURCE_ASM and
                // SOURCE_C also appear in IsBuildableFileType.
                return (CyFileType.SOURCE_ASM == FileType || CyFileType.SOURCE_C == FileType);
            }
        }
        public bool IsBuildableFileType
        {
            get
            {
                return (CyFileType.SOURCE_ASM == FileType || 
                        CyFileType.SOURCE_C == FileType || 
                        CyFileType.OBJECT == FileType  ||
                        CyFileType.LIBRARY == FileType);
            }
        }

        /// <summary>
        /// A null toolchain list accepts any toolchain. Otherwise the generic name must match
        /// exactly.
        /// </summary>
        public bool IsValidFor(string toolchainGenericName)
        {
            // Contains on a string list uses ordinal, case-sensitive equality. Example:
            // SOURCE_ASM_ARM_GCC accepts "ARM GCC Generic" but rejects "arm gcc generic" and "ARM
            // MDK Generic", while SOURCE_C accepts all three because its list is null.
            return (null == this.Toolchains || this.Toolchains.Contains(toolchainGenericName));
        }
        /// <summary>
        /// Checks only processor type and core. Toolchain and configuration are not considered.
        /// </summary>
        public bool IsValidFor(CyDcProcessor processor)
        {
            // Both tests must pass, and processor.Type is read only when Processors is non-null.
            // Example: a type with Processors {DP8051} and null Cores accepts any processor whose
            // Type is DP8051 and rejects every other one. A type with both lists null accepts any
            // processor at all.
            return (
                (null == Processors || Processors.Contains(processor.Type)) &&
                (null == Cores || Cores.Contains(processor))
              );
        }
        /// <summary>
        /// The toolchain manager is consulted only after the processor, core and configuration
        /// checks have passed. A null list on this side accepts any value.
        /// </summary>
        public bool IsValidFor(CyBuildContext context)
        {
            // The && short-circuit means context.Processor.Type is read only when Processors is
            // non-null, and context.Processor is passed to Contains only when Cores is non-null.
            if (null != Processors && !Processors.Contains(context.Processor.Type))
                return false;

            if (null != Cores && !Cores.Contains(context.Processor))
                return false;

            // Configuration names are compared as exact, case-sensitive text. Example: a list
            // {Debug} rejects a context whose configuration is "debug".
            if (null != Configurations && !Configurations.Contains(context.Configuration))
                return false;

            // The lookup runs on every call that gets this far, but toolchain.GenericName is read
            // only when Toolchains is non-null. An unrestricted build type therefore never
            // dereferences the lookup result. The comparison uses the same generic name that
            // IsValidFor(string) takes.
            var toolchain = CyToolchainMgr.GetAppPlugin().GetToolchain(context.ToolchainID);
            if (null != Toolchains && !Toolchains.Contains(toolchain.GenericName))
                return false;

            return true;
        }

        /// <summary>
        /// Two build types overlap when some context could satisfy both, so each of the four
        /// conditions must share at least one value. A null list is unrestricted and overlaps any
        /// non-empty list.
        /// </summary>
        public bool ConditionsOverlap(CyBuildType other)
        {
            // FileType is not compared, so two types with different file types and matching lists
            // still overlap. Example: SOURCE_ASM_ARM_GCC against SOURCE_ASM_ARM_MDK passes the
            // processor and core tests because both sides are null there. It then fails on
            // toolchains, since "ARM GCC Generic" and "ARM MDK Generic" do not compare equal, and
            // the && chain stops before configurations.
            return (
                ConditionsOverlap(Processors, other.Processors) &&
                ConditionsOverlap(Cores, other.Cores) &&
                ConditionsOverlap(Toolchains, other.Toolchains) &&
                ConditionsOverlap(Configurations, other.Configurations)
              );
        }

        /// <summary>
        /// null stands for "any value". Example: {PRIVONO_5} against null overlaps, while {PRIVONO_5}
        /// against {DP8051} does not. Values are matched with CompareTo, not Equals.
        /// </summary>
        private static bool ConditionsOverlap<T>(System.Collections.Generic.IList<T> first, System.Collections.Generic.IList<T> second) where T : IComparable
        {
            // Lists held by this class are never empty, because the constructor turns empty lists
            // into null. For them the Count tests are therefore always true, and only a pair of
            // non-null lists reaches the loop. An empty list from another source overlaps nothing,
            // not even null.
            if (null == first)
            {
                return (null == second || 0 < second.Count);
            }
            else if (null == second)
            {
                return (0 < first.Count);
            }
            else
            {
                // Every pair is compared, and the method returns on the first match, so the cost
                // grows with the product of the two counts. Example: {CortexM3, CortexM4} against
                // {CortexM4} matches on the second element of first.
                foreach (var t in first)
                    foreach (var tt in second)
                        if (0 == t.CompareTo(tt))
                            return true;
                return false;
            }
        }

        /// <summary>
        /// Order is ignored. The lists must have the same length, and each element of first must
        /// occur in second. null equals only null.
        /// </summary>
        private static bool ListsEqual<T>(IList<T> first, IList<T> second)
        {
            // Elements are matched here with Contains, which uses Equals, whereas
            // ConditionsOverlap uses CompareTo. Example: {Debug, Release} equals {Release, Debug},
            // while {Debug} does not equal {Debug, Release}, because the counts differ.
            if (null == first)
                return (null == second);

            if (null == second || first.Count != second.Count)
                return false;

            foreach (var t in first)
                if (!second.Contains(t))
                    return false;
            return true;
        }

        /// <summary>
        /// The null checks use ReferenceEquals because == here would call this operator again.
        /// Equality is by content, so a parsed or freshly built instance compares equal to the
        /// matching static instance.
        /// </summary>
        public static bool operator==(CyBuildType a, CyBuildType b)
        {
            if (Object.ReferenceEquals(a, null))
                return Object.ReferenceEquals(b, null);
            if (Object.ReferenceEquals(b, null))
                return false;
            // FileType is checked first, so types with different file types are unequal whatever
            // their lists hold. Example: Parse("SOURCE_C;;;;") builds a new object with FileType
            // SOURCE_C and four null lists, and this returns true against the static SOURCE_C.
            return a.FileType == b.FileType &&
                ListsEqual(a.Processors, b.Processors) &&
                ListsEqual(a.Cores, b.Cores) &&
                ListsEqual(a.Toolchains, b.Toolchains) &&
                ListsEqual(a.Configurations, b.Configurations);
        }

        public static bool operator!=(CyBuildType a, CyBuildType b)
        {
            // Defined through == so the two operators cannot disagree.
            return !(a == b);
        }

        /// <summary>
        /// A non-CyBuildType argument becomes null through 'as' and so compares unequal, since this
        /// is never null.
        /// </summary>
        public override bool Equals(object obj)
        {
            return this == obj as CyBuildType;
        }

        public override int GetHashCode()
        {
            // Example: SOURCE_C hashes as its FileType hash alone. A type with one processor and
            // one toolchain also XORs in (1+1)<<4 = 32 and (1+1)<<16 = 131072. Equal instances
            // have equal file types and equal list counts, so they always hash alike.
            int r = FileType.GetHashCode();
            // Only list sizes are mixed in: ListsEqual ignores order and repeats, so the
            // element values cannot be hashed consistently with it.
            if (null != Processors) r ^= (Processors.Count + 1) << 4;
            if (null != Cores) r ^= (Cores.Count + 1) << 10;
            if (null != Toolchains) r ^= (Toolchains.Count + 1) << 16;
            if (null != Configurations) r ^= (Configurations.Count + 1) << 22;
            return r;
        }

        /// <summary>
        /// Maps saved GUIDs back to toolchain names through CyToolchainMgr.ALL_GENERIC_TOOLCHAINS.
        /// A GUID with no entry adds no name, and a GUID listed more than once adds one name per
        /// entry. null passes through as null.
        /// </summary>
        private static IList<string> TransformToolchainGuidToName(IList<Guid> guids)
        {
            if (null == guids)
                return null;

            // For non-null input the result is never null, but it can be empty when no GUID has a
            // catalogue entry, and the CyBuildType constructor then stores null. Names come out in
            // the order of the GUIDs.
            List<string> names = new List<string>();
            foreach (var guid in guids)
            {
                if (guid == TOOLCHAIN_NOT_SUPPORTED_ID)
                {
                    names.Add(TOOLCHAIN_NOT_SUPPORTED_NAME);
                }
                else
                {
                    // Item1 holds the GUID and Item2 the generic name; both transforms read the
                    // tuples this way. The loop has no break, so every matching catalogue entry is
                    // visited.
                    foreach (var generic_chains in CyToolchainMgr.ALL_GENERIC_TOOLCHAINS)
                        if (generic_chains.Item1 == guid)
                            names.Add(generic_chains.Item2);
                }
            }
            return names;
        }
        /// <summary>
        /// Inverse of TransformToolchainGuidToName. Names are matched exactly and case-sensitively.
        /// </summary>
        private static IList<Guid> TransformToolchainNameToGuid(IList<string> names)
        {
            if (null == names)
                return null;

            // A name with no catalogue entry adds nothing, so the GUID list can be shorter than
            // the name list or even empty.
            List<Guid> guids = new List<Guid>();
            foreach (var name in names)
            {
                // String == is ordinal and case-sensitive, so only the exact
                // TOOLCHAIN_NOT_SUPPORTED_NAME text maps to the sentinel ID.
                if (name == TOOLCHAIN_NOT_SUPPORTED_NAME)
                {
                    guids.Add(TOOLCHAIN_NOT_SUPPORTED_ID);
                }
                else
                {
                    foreach (var generic_chains in CyToolchainMgr.ALL_GENERIC_TOOLCHAINS)
                        if (generic_chains.Item2 == name)
                            guids.Add(generic_chains.Item1);
                }
            }
            return guids;
        }

        /// <summary>
        /// Writes the element delimiter first, then the list. A null list leaves the field empty,
        /// and Deserialize reads that back as null. The final Remove strips the trailing ',' and
        /// relies on at least one element having been written.
        /// </summary>
        private static void Serialize<T>(IList<T> elements, System.Text.StringBuilder sb)
        {
            // Example: Processors {DP8051} appends ";DP8051", Configurations {Debug, Release}
            // appends ";Debug,Release", and a null list appends ";" alone. The leading element
            // delimiter is what gives every field, even an empty one, its place in the five-part
            // text.
            sb.Append(DELIMINATOR_ELEMENT);
            if (null != elements)
            {
                foreach (var e in elements)
                {
                    // Each element is written with its ToString, so the converter that Parse
                    // passes to Deserialize must accept exactly that text. A Guid's default
                    // ToString is the hyphenated form that new Guid(string) reads back.
                    sb.Append(e.ToString());
                    sb.Append(DELIMINATOR_LIST);
                }
                sb.Remove(sb.Length - 1, 1);
            }
        }
        /// <summary>
        /// An empty field means "no restriction" and gives null, never an empty list. Entries are
        /// split on ',' with empty entries kept, so a configuration name containing ',' or ';' does
        /// not come back as written.
        /// </summary>
        private static IList<T> Deserialize<T>(string value, Func<string, T> converter)
        {
            if (String.IsNullOrEmpty(value))
                return null;
            List<T> elements = new List<T>();
            // Example: "Debug,Release" gives two entries. "Debug,,Release" gives three, the middle
            // one empty; the configuration converter keeps that entry as "", while new Guid("")
            // and Enum.Parse on "" throw.
            var values = value.Split(new string[] { DELIMINATOR_LIST }, StringSplitOptions.None);
            foreach (var v in values)
                elements.Add(converter(v));
            return elements;
        }


        /// <summary>
        /// The text built here is what BeforeSerializeV2 stores, so this is the saved format. It
        /// has five fields joined by ';': file type, processor types, cores, toolchain GUIDs and
        /// configurations. Each field is a ','-separated list, or empty for "no restriction".
        /// Example: SOURCE_C gives "SOURCE_C;;;;", which splits back into exactly
        /// five parts.
        /// </summary>
        public override string ToString()
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            // The enum name is written here, and Parse reads it back with Enum.Parse.
            sb.Append(FileType.ToString());
            // These four calls must stay in this order, because Parse reads field 1 as processor
            // types, field 2 as cores, field 3 as toolchain GUIDs and field 4 as configurations.
            Serialize<CyDcProcessorType>(Processors, sb);
            Serialize<CyDcProcessor>(Cores, sb);
            // Toolchains are saved by GUID, not by name. A name with no entry in
            // CyToolchainMgr.ALL_GENERIC_TOOLCHAINS adds no GUID and so is not written.
            Serialize<Guid>(TransformToolchainNameToGuid(this.Toolchains), sb);
            Serialize<string>(Configurations, sb);
            // Example: SOURCE_ASM with Processors {DP8051}, Configurations {Debug} and the other
            // lists null gives "SOURCE_ASM;DP8051;;;Debug".
            return sb.ToString();
        }
        /// <summary>
        /// Accepts two forms. One is a single CyCustBuildTypeEnum token with no ';', which is
        /// expanded through GetBuildType. The other is the five-field text from ToString. Any other
        /// field count gives the error result, as does an exception from a converter (bad enum
        /// name, bad GUID, core name). value must not be null, because the Split runs before the
        /// try.
        /// </summary>
        public static CyRsltOrErr<CyBuildType> Parse(string value)
        {
            // Splitting with StringSplitOptions.None keeps empty fields, so the part count alone
            // decides which form is meant. Example: "" gives one part that is not a
            // CyCustBuildTypeEnum value, and "a;b" gives two parts, so both end in the error
            // result.
            var values = value.Split(new string[] { CyBuildType.DELIMINATOR_ELEMENT }, StringSplitOptions.None);
            try
            {
                CyCustBuildTypeEnum temp;
                // Enum.TryParse also accepts a numeric string, so the legacy code may be stored
                // either by name or by number.
                if (1 == values.Length && Enum.TryParse(values[0], out temp))
                {
                    // Any integer text passes TryParse, even one that matches no named value. Such
                    // a code falls to the default branch of each table in GetBuildType and gives
                    // OTHER with all lists null, which equals NONE.
                    return new CyRsltOrErr<CyBuildType>(CyBuildType.GetBuildType(temp));
                }
                else if (5 == values.Length)
                {
                    // Any of these converters may throw on bad text, and the catch below turns
                    // that exception into the error result instead of letting it reach the caller.
                    var fileType = (CyFileType)Enum.Parse(typeof(CyFileType), values[0]);
                    var processorTypes = Deserialize<CyDcProcessorType>(values[1], (s) => (CyDcProcessorType)Enum.Parse(typeof(CyDcProcessorType), s));
                    var deviceProcessorTypes = Deserialize<CyDcProcessor>(values[2], (s) => CyDcProcessor.CreateFromName(s).Value);
                    // The GUIDs go back to names through the catalogue. If none of them has an
                    // entry, the name list is empty, the constructor stores null, and the parsed
                    // type has no toolchain restriction.
                    var toolchains = TransformToolchainGuidToName(Deserialize<Guid>(values[3], (s) => new Guid(s)));
                    // Configuration names pass through unchanged, so any name without ',' or ';'
                    // survives a save and load as written.
                    var configurationDefineds = Deserialize<string>(values[4], (s) => s);
                    // Building through the constructor applies its null-for-empty rule and its
                    // read-only copies to parsed data as well.
                    return new CyRsltOrErr<CyBuildType>(new CyBuildType(fileType, processorTypes, deviceProcessorTypes, toolchains, configurationDefineds));
                }
            }
            catch (Exception)
            {
                //don't need to throw here.. at the end we are going to return not found anyway..
            }
            return new CyRsltOrErr<CyBuildType>(new CyErr("Unable to convert '{0}' to BuildType", value));
        }
        public static CyBuildType ParseWithDefault(string value)
        {
            var r = Parse(value);
            // Any parse failure gives the shared NONE instance instead of an error.
            if (!r.IsOk) return CyBuildType.NONE;
            return r.Value;
        }

        /// <summary>
        /// Fills m_serialized just before the archiver writes this object. AfterSerializeV2 clears
        /// it again, so the text is not kept between saves.
        /// </summary>
        [CyOnBeforeSerializationV2]
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        private void BeforeSerializeV2(CyArchiver ar)
        {
            ZalroVio.SuppressUnused(ar);
            // ToString always produces the five-field text, so a saved object is stored in the
            // long form even when it was built from a legacy code.
            m_serialized = ToString();
        }

        [CyOnAfterSerializationV2]
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        private void AfterSerializeV2(CyArchiver ar)
        {
            ZalroVio.SuppressUnused(ar);
            // Clearing the text means m_serialized holds a value only while the archiver is
            // writing this object.
            m_serialized = null;
        }

        /// <summary>
        /// Rebuilds all five fields from the archived text. Text that does not parse loads as the
        /// values of NONE instead of failing the load.
        /// </summary>
        [CyOnDeserializationFixupV2]
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        private void DeserializationFixUpV2(CyInstanceDesc id, CyClassDesc cd)
        {
            ZalroVio.SuppressUnused(id);
            ZalroVio.SuppressUnused(cd);

            // temp may be the shared NONE instance. Copying its list references does no harm,
            // because every list is null or read-only and cannot be changed through this object.
            var temp = ParseWithDefault(m_serialized);
            m_fileType = temp.FileType;
            m_processors = temp.Processors;
            m_cores = temp.Cores;
            m_toolchains = temp.Toolchains;
            m_configurations = temp.Configurations;

            // Cleared once the fields are rebuilt, so the archived text is not kept next to the
            // live values.
            m_serialized = null;
        }

        /// <summary>
        /// Only m_serialized is archived. The five fields below are rebuilt from it in
        /// DeserializationFixUpV2.
        /// </summary>
        [CyNonSerializable]
        private CyFileType m_fileType;
        [CyNonSerializable]
        private System.Collections.Generic.IList<CyDcProcessorType> m_processors;
        [CyNonSerializable]
        private System.Collections.Generic.IList<CyDcProcessor> m_cores;
        [CyNonSerializable]
        private System.Collections.Generic.IList<string> m_toolchains;
        [CyNonSerializable]
        private System.Collections.Generic.IList<string> m_configurations;

        /// <summary>
        /// Only BeforeSerializeV2, AfterSerializeV2 and DeserializationFixUpV2 touch this field.
        /// The first sets it, and the other two clear it.
        /// </summary>
        private string m_serialized;


        /// <summary>
        /// toolchainGenericName is consulted only for linker files. Any toolchain or file type not
        /// listed gets no comment style.
        /// </summary>
        public static CyCommentStyle GetCommentStyle(CyFileType fileType, string toolchainGenericName)
        {
            // Example: LINKER_SCRIPT with "ARM MDK Generic" gives BLOCK, and with "ARM GCC
            // Generic" gives LINE. With null the inner switch falls to its default and gives NONE,
            // because a switch on a null string matches no case label.
            switch(fileType)
            {
                case CyFileType.HEADER:
                case CyFileType.SOURCE_C:
                    return CyCommentStyle.CUST_TOOLCHAIN_COMMENT_STYLE_LINE;
                case CyFileType.SOURCE_ASM:
                    return CyCommentStyle.CUST_TOOLCHAIN_COMMENT_STYLE_BLOCK;
                case CyFileType.LINKER_SCRIPT:
                    switch (toolchainGenericName)
                    {
                        // The names are matched exactly, as in IsValidFor(string), so a
                        // differently cased name gets no comment style.
                        case "ARM GCC Generic":
                            return CyCommentStyle.CUST_TOOLCHAIN_COMMENT_STYLE_LINE;
                        case "ARM IAR Generic":
                            return CyCommentStyle.CUST_TOOLCHAIN_COMMENT_STYLE_LINE;
                        case "ARM MDK Generic":
                            return CyCommentStyle.CUST_TOOLCHAIN_COMMENT_STYLE_BLOCK;
                        default:
                            return CyCommentStyle.CUST_TOOLCHAIN_COMMENT_STYLE_NONE;
                    }
                // These explicit labels share the default branch, so listing them changes no
                // result.
                case CyFileType.OTHER:
                case CyFileType.OBJECT:
                case CyFileType.LIBRARY:
                case CyFileType.DOC:
                default:
                    return CyCommentStyle.CUST_TOOLCHAIN_COMMENT_STYLE_NONE;
            }
        }

        /// <summary>
        /// extention must include the leading dot and must not be null. Lower-casing makes ".C" and
        /// ".c" the same, and unknown extensions give NONE. ".s", ".o" and ".a" have no toolchain
        /// restriction, while ".asm", ".obj" and ".lib" are tied to DP8051 and "DP8051 Keil
        /// Generic".
        /// </summary>
        public static CyBuildType GetDefaultBuildTypeForFileExtention(string extention)
        {
            // ToLower runs first, so every case label below is written in lower case. Example:
            // ".ASM" and ".Asm" both reach the ".asm" branch.
            var ext = extention.ToLower();

            switch (ext)
            {
                // Only .c and .h return shared static instances. Every other known extension
                // builds a new instance on each call, so callers must compare results with == or
                // Equals, not by reference.
                case ".c": return SOURCE_C;
                case ".h": return HEADER;
                case ".s": return new CyBuildType(CyFileType.SOURCE_ASM);
                // Restricting processors to DP8051 as well as the toolchain makes this result
                // unequal to SOURCE_ASM_8051_PK51, which restricts only the toolchain.
                // TemplateTypeFromBuildType therefore gives CY_AUTO_PM_TPL_TYPE_INVALID for it.
                case ".asm": return new CyBuildType(CyFileType.SOURCE_ASM,
                                                    new List<CyDcProcessorType>() { CyDcProcessorType.DP8051 },
                                                    toolchains: new string[] { "DP8051 Keil Generic" });
                // Each of the three linker-script extensions restricts only the toolchain name.
                // These are the same three names that GetCommentStyle recognises for
                // LINKER_SCRIPT.
                case ".ld": return new CyBuildType(CyFileType.LINKER_SCRIPT, toolchains: new string[] { "ARM GCC Generic" });
                case ".scat": return new CyBuildType(CyFileType.LINKER_SCRIPT, toolchains: new string[] { "ARM MDK Generic" });
                case ".icf": return new CyBuildType(CyFileType.LINKER_SCRIPT, toolchains: new string[] { "ARM IAR Generic" });
                case ".o": return new CyBuildType(CyFileType.OBJECT);
                case ".a": return new CyBuildType(CyFileType.LIBRARY);
                case ".obj": return new CyBuildType(CyFileType.OBJECT,
                                                    new List<CyDcProcessorType>() { CyDcProcessorType.DP8051 },
                                                    toolchains: new string[] { "DP8051 Keil Generic" });
                case ".lib": return new CyBuildType(CyFileType.LIBRARY,
                                                    new List<CyDcProcessorType>() { CyDcProcessorType.DP8051 },
                                                    toolchains: new string[] { "DP8051 Keil Generic" });
                // Unknown extensions return the shared NONE instance. This includes "" and text
                // without the leading dot, such as "c".
                default: return NONE;
            }
        }

        /// <summary>
        /// For the six template types handled here, this method and TemplateTypeFromBuildType are
        /// inverses, because each type maps to a distinct static instance and back again.
        /// </summary>
        public static CyBuildType BuildTypeFromTemplateType(NorleNo.JalneMex.CyAutoPmTplType templateType)
        {
            switch (templateType)
            {
                // Only assembler, C source and header templates map here; any other template gives
                // NONE. Library templates are handled by GetBuildType(template, config).
                case NorleNo.JalneMex.CyAutoPmTplType.CY_AUTO_PM_TPL_TYPE_ASM_8051_PK51: return SOURCE_ASM_8051_PK51;
                case NorleNo.JalneMex.CyAutoPmTplType.CY_AUTO_PM_TPL_TYPE_ASM_ARM_GCC: return SOURCE_ASM_ARM_GCC;
                case NorleNo.JalneMex.CyAutoPmTplType.CY_AUTO_PM_TPL_TYPE_ASM_ARM_MDK: return SOURCE_ASM_ARM_MDK;
                case NorleNo.JalneMex.CyAutoPmTplType.CY_AUTO_PM_TPL_TYPE_ASM_ARM_IAR: return SOURCE_ASM_ARM_IAR;

                case NorleNo.JalneMex.CyAutoPmTplType.CY_AUTO_PM_TPL_TYPE_SOURCE_C: return SOURCE_C;
                case NorleNo.JalneMex.CyAutoPmTplType.CY_AUTO_PM_TPL_TYPE_HEADER: return HEADER;

                default: return NONE;
            }
        }
        /// <summary>
        /// Relies on content equality with the static instances, so the toolchain list must match
        /// exactly. Example: the result of GetDefaultBuildTypeForFileExtention(".s") has no
        /// toolchain restriction. It therefore equals none of the SOURCE_ASM_* instances and maps
        /// to CY_AUTO_PM_TPL_TYPE_INVALID.
        /// </summary>
        public static CyAutomation.CyAutoPmTplType TemplateTypeFromBuildType(CyBuildType buildType)
        {
            if (buildType == SOURCE_C) return NorleNo.JalneMex.CyAutoPmTplType.CY_AUTO_PM_TPL_TYPE_SOURCE_C;
            if (buildType == HEADER) return NorleNo.JalneMex.CyAutoPmTplType.CY_AUTO_PM_TPL_TYPE_HEADER;

            // The tests can run in any order. SOURCE_C and HEADER differ in file type, and the
            // four assembler instances differ only in toolchain name, so at most one of the six
            // tests is true.
            if (buildType == SOURCE_ASM_ARM_GCC) return NorleNo.JalneMex.CyAutoPmTplType.CY_AUTO_PM_TPL_TYPE_ASM_ARM_GCC;
            if (buildType == SOURCE_ASM_ARM_MDK) return NorleNo.JalneMex.CyAutoPmTplType.CY_AUTO_PM_TPL_TYPE_ASM_ARM_MDK;
            if (buildType == SOURCE_ASM_ARM_IAR) return NorleNo.JalneMex.CyAutoPmTplType.CY_AUTO_PM_TPL_TYPE_ASM_ARM_IAR;
            if (buildType == SOURCE_ASM_8051_PK51) return NorleNo.JalneMex.CyAutoPmTplType.CY_AUTO_PM_TPL_TYPE_ASM_8051_PK51;

            else return NorleNo.JalneMex.CyAutoPmTplType.CY_AUTO_PM_TPL_TYPE_INVALID;
        }

        /// <summary>
        /// Always returns a library build type with no core restriction. A template with no
        /// processor or toolchain entry leaves that property unrestricted.
        /// </summary>
        public static CyBuildType GetBuildType(CyAutomation.CyAutoPmTplType template, CyAutomation.CyAutoPmLibTplConfig config)
        {
            // Example: CY_AUTO_PM_TPL_TYPE_LIB_ARM_GCC_MD with
            // CY_AUTO_PM_LIB_TPL_CONFIG_CONFIG_DEBUG gives LIBRARY, processors {CortexM3},
            // toolchains {ARM GCC Generic} and configurations {Debug}. A template listed in
            // neither table, such as CY_AUTO_PM_TPL_TYPE_SOURCE_C, still gives LIBRARY, with those
            // two lists null.
            var processors = GetBuildTypeProcessors(template);
            var toolchains = GetBuildTypeToolchain(template);
            var configs = GetBuildTypeConfigs(config);
            return new CyBuildType(CyFileType.LIBRARY, processors, toolchains: toolchains, configurations: configs);
        }
        private static string[] GetBuildTypeConfigs(CyAutomation.CyAutoPmLibTplConfig config)
        {
            // Only DEBUG and RELEASE restrict the configuration. The names written here are
            // compared as exact text with context.Configuration in IsValidFor(context).
            switch (config)
            {
                case CyAutomation.CyAutoPmLibTplConfig.CY_AUTO_PM_LIB_TPL_CONFIG_CONFIG_DEBUG: return new string[] { "Debug" };
                case CyAutomation.CyAutoPmLibTplConfig.CY_AUTO_PM_LIB_TPL_CONFIG_CONFIG_RELEASE: return new string[] { "Release" };
                // Both configurations are expressed as no configuration restriction (null).
                case CyAutomation.CyAutoPmLibTplConfig.CY_AUTO_PM_LIB_TPL_CONFIG_CONFIG_BOTH:
                default: return null;
            }
        }
        /// <summary>
        /// Apart from the 8051 template, the templates come in groups of three, one per toolchain,
        /// and each group shares one processor type. GetBuildTypeToolchain groups the same
        /// templates by toolchain instead, and the two results combine into one build type.
        /// </summary>
        private static CyDcProcessorType[] GetBuildTypeProcessors(CyAutomation.CyAutoPmTplType template)
        {
            switch (template)
            {
                case CyAutomation.CyAutoPmTplType.CY_AUTO_PM_TPL_TYPE_LIB_8051_PK51_MLIB: return new CyDcProcessorType[] { CyDcProcessorType.DP8051 };

                case CyAutomation.CyAutoPmTplType.CY_AUTO_PM_TPL_TYPE_LIB_ARM_MDK:
                case CyAutomation.CyAutoPmTplType.CY_AUTO_PM_TPL_TYPE_LIB_ARM_GCC:
                case CyAutomation.CyAutoPmTplType.CY_AUTO_PM_TPL_TYPE_LIB_ARM_IAR: return new CyDcProcessorType[] { CyDcProcessorType.Arm };

                case CyAutomation.CyAutoPmTplType.CY_AUTO_PM_TPL_TYPE_LIB_ARM_MDK_MD:
                case CyAutomation.CyAutoPmTplType.CY_AUTO_PM_TPL_TYPE_LIB_ARM_GCC_MD:
                case CyAutomation.CyAutoPmTplType.CY_AUTO_PM_TPL_TYPE_LIB_ARM_IAR_MD: return new CyDcProcessorType[] { CyDcProcessorType.CortexM3 };

                case CyAutomation.CyAutoPmTplType.CY_AUTO_PM_TPL_TYPE_LIB_PRS_MDK:
                case CyAutomation.CyAutoPmTplType.CY_AUTO_PM_TPL_TYPE_LIB_PRS_GCC:
                case CyAutomation.CyAutoPmTplType.CY_AUTO_PM_TPL_TYPE_LIB_PRS_IAR: return new CyDcProcessorType[] { CyDcProcessorType.CortexM0p };

                case CyAutomation.CyAutoPmTplType.CY_AUTO_PM_TPL_TYPE_LIB_ARM_MDK_MDP:
                case CyAutomation.CyAutoPmTplType.CY_AUTO_PM_TPL_TYPE_LIB_ARM_GCC_MDP:
                case CyAutomation.CyAutoPmTplType.CY_AUTO_PM_TPL_TYPE_LIB_ARM_IAR_MDP: return new CyDcProcessorType[] { CyDcProcessorType.CortexM7 };

                case CyAutomation.CyAutoPmTplType.CY_AUTO_PM_TPL_TYPE_LIB_PRS_MDK_MD:
                case CyAutomation.CyAutoPmTplType.CY_AUTO_PM_TPL_TYPE_LIB_PRS_GCC_MD:
                case CyAutomation.CyAutoPmTplType.CY_AUTO_PM_TPL_TYPE_LIB_PRS_IAR_MD: return new CyDcProcessorType[] { CyDcProcessorType.CortexM4 };
                
                // Templates not listed here, including every non-library template, leave
                // processors unrestricted.
                default: return null;
            }
        }
        /// <summary>
        /// Example: CY_AUTO_PM_TPL_TYPE_LIB_PRS_IAR_MD gets "ARM IAR Generic" here and {CortexM4}
        /// from GetBuildTypeProcessors.
        /// </summary>
        private static string[] GetBuildTypeToolchain(CyAutomation.CyAutoPmTplType template)
        {
            switch (template)
            {
                // This is the only template that names "DP8051 Keil Generic", which matches the
                // DP8051 processor type that GetBuildTypeProcessors gives it.
                case CyAutomation.CyAutoPmTplType.CY_AUTO_PM_TPL_TYPE_LIB_8051_PK51_MLIB: return new string[] { "DP8051 Keil Generic" };

                case CyAutomation.CyAutoPmTplType.CY_AUTO_PM_TPL_TYPE_LIB_ARM_GCC:
                case CyAutomation.CyAutoPmTplType.CY_AUTO_PM_TPL_TYPE_LIB_ARM_GCC_MD:
                case CyAutomation.CyAutoPmTplType.CY_AUTO_PM_TPL_TYPE_LIB_PRS_GCC:
                case CyAutomation.CyAutoPmTplType.CY_AUTO_PM_TPL_TYPE_LIB_ARM_GCC_MDP:
                case CyAutomation.CyAutoPmTplType.CY_AUTO_PM_TPL_TYPE_LIB_PRS_GCC_MD: return new string[] { "ARM GCC Generic" };

                case CyAutomation.CyAutoPmTplType.CY_AUTO_PM_TPL_TYPE_LIB_ARM_MDK:
                case CyAutomation.CyAutoPmTplType.CY_AUTO_PM_TPL_TYPE_LIB_ARM_MDK_MD:
                case CyAutomation.CyAutoPmTplType.CY_AUTO_PM_TPL_TYPE_LIB_PRS_MDK:
                case CyAutomation.CyAutoPmTplType.CY_AUTO_PM_TPL_TYPE_LIB_ARM_MDK_MDP:
                case CyAutomation.CyAutoPmTplType.CY_AUTO_PM_TPL_TYPE_LIB_PRS_MDK_MD: return new string[] { "ARM MDK Generic" };

                case CyAutomation.CyAutoPmTplType.CY_AUTO_PM_TPL_TYPE_LIB_ARM_IAR:
                case CyAutomation.CyAutoPmTplType.CY_AUTO_PM_TPL_TYPE_LIB_ARM_IAR_MD:
                case CyAutomation.CyAutoPmTplType.CY_AUTO_PM_TPL_TYPE_LIB_PRS_IAR:
                case CyAutomation.CyAutoPmTplType.CY_AUTO_PM_TPL_TYPE_LIB_ARM_IAR_MDP:
                case CyAutomation.CyAutoPmTplType.CY_AUTO_PM_TPL_TYPE_LIB_PRS_IAR_MD:
                    return new string[] { "ARM IAR Generic" };

                default: return null;
            }
        }

        /// <summary>
        /// A legacy code is expanded through four separate tables, one per property. A code missing
        /// from a table gets that table's default. Legacy codes never restrict cores.
        /// </summary>
        public static CyBuildType GetBuildType(NorleNo.Extensions.Common.CyCustBuildTypeEnum value)
        {
            // Example: CY_CUST_BUILD_TYPE_13_LIB_ARM_GCC gives LIBRARY from GetFileType,
            // {CortexM0p} from GetBuildTypeProcessors, {ARM GCC Generic} from
            // GetBuildTypeToolchain and {Debug} from GetBuildTypeConfigs. The four tables are read
            // independently, so changing one case in one table alters only that property of that
            // code.
            var fileType = GetFileType(value);
            var processors = GetBuildTypeProcessors(value);
            var toolchains = GetBuildTypeToolchain(value);
            var configs = GetBuildTypeConfigs(value);
            return new CyBuildType(fileType, processors, toolchains: toolchains, configurations: configs);
        }

        
        /// <summary>
        /// This table produces only OTHER, SOURCE_ASM, SOURCE_C, LIBRARY and LINKER_SCRIPT. HEADER,
        /// DOC and OBJECT never come out of it, so no legacy code can equal HEADER or DOC.
        /// </summary>
        private static CyFileType GetFileType(NorleNo.Extensions.Common.CyCustBuildTypeEnum value)
        {
            switch (value)
            {
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_0: return CyFileType.OTHER;

                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_1_ASM_ARM_8051_PK51:
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_2_ASM_ARM_GCC:
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_3_ASM_ARM_MDK:
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_9_ASM_ARM_IAR:
                    return CyFileType.SOURCE_ASM;

                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_4_SOURCE_C:
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_5_SOURCE_C_CUSTOMIZER:
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_6_SOURCE_C_EXTENDED:
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_7_SOURCE_C_TESTFAWXURE:
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_8_SOURCE_C_COMP:
                    return CyFileType.SOURCE_C;
    
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_10_LIB_8051_PK51_MLIB:
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_11_LIB_8051_PK51_MLIB_DEBUG:
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_12_LIB_8051_PK51_MLIB_RELEASE:
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_13_LIB_ARM_GCC:
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_14_LIB_ARM_GCC_DEBUG:
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_15_LIB_ARM_GCC_RELEASE:
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_16_LIB_ARM_MDK:
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_17_LIB_ARM_MDK_DEBUG:
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_18_LIB_ARM_MDK_RELEASE:
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_19_LIB_ARM_IAR:
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_20_LIB_ARM_IAR_DEBUG:
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_21_LIB_ARM_IAR_RELEASE:
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_22_LIB_PRS_IAR:
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_23_LIB_PRS_IAR_DEBUG:
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_24_LIB_PRS_IAR_RELEASE:
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_25_LIB_PRS_MDK:
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_26_LIB_PRS_MDK_DEBUG:
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_27_LIB_PRS_MDK_RELEASE:
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_28_LIB_8051_PK51_MLIB_MDP:
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_29_LIB_8051_PK51_MLIB_MDP_DEBUG:
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_30_LIB_8051_PK51_MLIB_MDP_RELEASE:
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_31_LIB_ARM_GCC_MDP:
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_32_LIB_ARM_GCC_MDP_DEBUG:
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_33_LIB_ARM_GCC_MDP_RELEASE:
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_34_LIB_ARM_MDK_MDP:
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_35_LIB_ARM_MDK_MDP_DEBUG:
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_36_LIB_ARM_MDK_MDP_RELEASE:
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_37_LIB_ARM_IAR_MDP:
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_38_LIB_ARM_IAR_MDP_DEBUG:
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_39_LIB_ARM_IAR_MDP_RELEASE:
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_40_LIB_PRS_IAR_MDP:
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_41_LIB_PRS_IAR_MDP_DEBUG:
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_42_LIB_PRS_IAR_MDP_RELEASE:
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_43_LIB_PRS_MDK_MDP:
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_44_LIB_PRS_MDK_MDP_DEBUG:
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_45_LIB_PRS_MDK_MDP_RELEASE:
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_46_LIB_8051_PK51_MLIB_MD:
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_47_LIB_8051_PK51_MLIB_MD_DEBUG:
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_48_LIB_8051_PK51_MLIB_MD_RELEASE:
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_49_LIB_ARM_GCC_MD:
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_50_LIB_ARM_GCC_MD_DEBUG:
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_51_LIB_ARM_GCC_MD_RELEASE:
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_52_LIB_ARM_MDK_MD:
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_53_LIB_ARM_MDK_MD_DEBUG:
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_54_LIB_ARM_MDK_MD_RELEASE:
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_55_LIB_ARM_IAR_MD:
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_56_LIB_ARM_IAR_MD_DEBUG:
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_57_LIB_ARM_IAR_MD_RELEASE:
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_58_LIB_PRS_IAR_MD:
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_59_LIB_PRS_IAR_MD_DEBUG:
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_60_LIB_PRS_IAR_MD_RELEASE:
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_61_LIB_PRS_MDK_MD:
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_62_LIB_PRS_MDK_MD_DEBUG:
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_63_LIB_PRS_MDK_MD_RELEASE:
                    return CyFileType.LIBRARY;

                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_64_LINKER_ARM_GCC:
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_65_LINKER_ARM_MDK:
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_66_LINKER_ARM_IAR:
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_67_LINKER_ARM_GCC_MDP:
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_68_LINKER_ARM_MDK_MDP:
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_69_LINKER_ARM_IAR_MDP:
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_70_LINKER_ARM_GCC_MD:
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_71_LINKER_ARM_MDK_MD:
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_72_LINKER_ARM_IAR_MD:
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_73_LINKER_ARM_GCC_RELEASE:
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_74_LINKER_ARM_MDK_RELEASE:
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_75_LINKER_ARM_IAR_RELEASE:
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_76_LINKER_ARM_GCC_COMP:
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_77_LINKER_ARM_MDK_COMP:
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_78_LINKER_ARM_IAR_COMP:
                    return CyFileType.LINKER_SCRIPT;

                // Values not listed, such as an unnamed integer accepted by Parse, become OTHER.
                default:
                    return CyFileType.OTHER;
            }
        }

        /// <summary>
        /// Every code from CY_CUST_BUILD_TYPE_0 to CY_CUST_BUILD_TYPE_78 has a case in this table,
        /// and only CY_CUST_BUILD_TYPE_0 and CY_CUST_BUILD_TYPE_4_SOURCE_C are left unrestricted.
        /// Example: CY_CUST_BUILD_TYPE_16_LIB_ARM_MDK is listed under CortexM0p, so its build type
        /// accepts only processors of that type.
        /// </summary>
        private static CyDcProcessorType[] GetBuildTypeProcessors(NorleNo.Extensions.Common.CyCustBuildTypeEnum value)
        {
            switch (value)
            {
                //unspecified
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_0:
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_4_SOURCE_C:
                    return null;

                //DP8051
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_2_ASM_ARM_GCC:
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_5_SOURCE_C_CUSTOMIZER:
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_7_SOURCE_C_TESTFAWXURE:
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_10_LIB_8051_PK51_MLIB:
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_11_LIB_8051_PK51_MLIB_DEBUG:
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_12_LIB_8051_PK51_MLIB_RELEASE: 
                    // A one-element list: only a processor whose Type is DP8051 satisfies these
                    // codes.
                    return new CyDcProcessorType[] { CyDcProcessorType.DP8051 };

                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_1_ASM_ARM_8051_PK51:
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_3_ASM_ARM_MDK:
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_8_SOURCE_C_COMP:
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_9_ASM_ARM_IAR:
                    // Restricts to these five processor types. Unlike null, this makes a processor
                    // of any other type fail IsValidFor.
                    return new CyDcProcessorType[] { CyDcProcessorType.Arm, CyDcProcessorType.CortexM3, CyDcProcessorType.CortexM0p, CyDcProcessorType.CortexM7, CyDcProcessorType.CortexM4 };

                //PRIVONO_ARM
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_25_LIB_PRS_MDK:
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_26_LIB_PRS_MDK_DEBUG:
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_27_LIB_PRS_MDK_RELEASE:
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_28_LIB_8051_PK51_MLIB_MDP:
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_29_LIB_8051_PK51_MLIB_MDP_DEBUG:
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_30_LIB_8051_PK51_MLIB_MDP_RELEASE:
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_31_LIB_ARM_GCC_MDP:
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_32_LIB_ARM_GCC_MDP_DEBUG:
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_33_LIB_ARM_GCC_MDP_RELEASE:
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_34_LIB_ARM_MDK_MDP:
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_35_LIB_ARM_MDK_MDP_DEBUG:
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_36_LIB_ARM_MDK_MDP_RELEASE:
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_67_LINKER_ARM_GCC_MDP:
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_68_LINKER_ARM_MDK_MDP:
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_69_LINKER_ARM_IAR_MDP:
                    // A single Arm entry, so processors of the Cortex types listed in the
                    // five-type branch above do not satisfy these codes.
                    return new CyDcProcessorType[] { CyDcProcessorType.Arm };

                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_37_LIB_ARM_IAR_MDP:
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_38_LIB_ARM_IAR_MDP_DEBUG:
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_39_LIB_ARM_IAR_MDP_RELEASE:
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_40_LIB_PRS_IAR_MDP:
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_41_LIB_PRS_IAR_MDP_DEBUG:
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_42_LIB_PRS_IAR_MDP_RELEASE:
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_43_LIB_PRS_MDK_MDP:
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_44_LIB_PRS_MDK_MDP_DEBUG:
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_45_LIB_PRS_MDK_MDP_RELEASE:
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_70_LINKER_ARM_GCC_MD:
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_71_LINKER_ARM_MDK_MD:
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_72_LINKER_ARM_IAR_MD:
                    return new CyDcProcessorType[] { CyDcProcessorType.CortexM3 };

                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_6_SOURCE_C_EXTENDED:
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_13_LIB_ARM_GCC:
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_14_LIB_ARM_GCC_DEBUG:
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_15_LIB_ARM_GCC_RELEASE:
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_16_LIB_ARM_MDK:
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_17_LIB_ARM_MDK_DEBUG:
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_18_LIB_ARM_MDK_RELEASE:
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_19_LIB_ARM_IAR:
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_20_LIB_ARM_IAR_DEBUG:
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_21_LIB_ARM_IAR_RELEASE:
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_22_LIB_PRS_IAR:
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_23_LIB_PRS_IAR_DEBUG:
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_24_LIB_PRS_IAR_RELEASE:
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_64_LINKER_ARM_GCC:
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_65_LINKER_ARM_MDK:
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_66_LINKER_ARM_IAR:
                    return new CyDcProcessorType[] { CyDcProcessorType.CortexM0p };
                
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_46_LIB_8051_PK51_MLIB_MD:
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_47_LIB_8051_PK51_MLIB_MD_DEBUG:
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_48_LIB_8051_PK51_MLIB_MD_RELEASE: 
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_49_LIB_ARM_GCC_MD:
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_50_LIB_ARM_GCC_MD_DEBUG:
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_51_LIB_ARM_GCC_MD_RELEASE: 
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_52_LIB_ARM_MDK_MD:
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_53_LIB_ARM_MDK_MD_DEBUG:
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_54_LIB_ARM_MDK_MD_RELEASE: 
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_73_LINKER_ARM_GCC_RELEASE:
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_74_LINKER_ARM_MDK_RELEASE:
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_75_LINKER_ARM_IAR_RELEASE:
                    return new CyDcProcessorType[] { CyDcProcessorType.CortexM7, };

                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_55_LIB_ARM_IAR_MD:
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_56_LIB_ARM_IAR_MD_DEBUG:
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_57_LIB_ARM_IAR_MD_RELEASE: 
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_58_LIB_PRS_IAR_MD:
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_59_LIB_PRS_IAR_MD_DEBUG:
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_60_LIB_PRS_IAR_MD_RELEASE:
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_61_LIB_PRS_MDK_MD:
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_62_LIB_PRS_MDK_MD_DEBUG:
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_63_LIB_PRS_MDK_MD_RELEASE:
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_76_LINKER_ARM_GCC_COMP:
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_77_LINKER_ARM_MDK_COMP:
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_78_LINKER_ARM_IAR_COMP:
                    return new CyDcProcessorType[] { CyDcProcessorType.CortexM4, };
                
                default: return null;
            }
        }
        
        /// <summary>
        /// Example: CY_CUST_BUILD_TYPE_16_LIB_ARM_MDK falls in the last group and gets
        /// TOOLCHAIN_NOT_SUPPORTED_NAME. ToString then saves TOOLCHAIN_NOT_SUPPORTED_ID in its
        /// toolchain field, and Parse turns that back into the same name.
        /// </summary>
        private static string[] GetBuildTypeToolchain(NorleNo.Extensions.Common.CyCustBuildTypeEnum value)
        {
            switch (value)
            {
                //unspecified
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_0:
                //source c
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_4_SOURCE_C:
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_5_SOURCE_C_CUSTOMIZER:
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_6_SOURCE_C_EXTENDED:
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_7_SOURCE_C_TESTFAWXURE:
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_8_SOURCE_C_COMP:
                    // These codes leave the toolchain unrestricted, although their processor lists
                    // still differ from code to code.
                    return null;
                
                // DP8051 Keil Generic
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_2_ASM_ARM_GCC:
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_10_LIB_8051_PK51_MLIB:
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_11_LIB_8051_PK51_MLIB_DEBUG:
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_12_LIB_8051_PK51_MLIB_RELEASE: 
                    return new string[] { "DP8051 Keil Generic" };

                // ARM GCC Generic
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_1_ASM_ARM_8051_PK51:
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_13_LIB_ARM_GCC:
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_17_LIB_ARM_MDK_DEBUG:
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_21_LIB_ARM_IAR_RELEASE:
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_25_LIB_PRS_MDK:
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_29_LIB_8051_PK51_MLIB_MDP_DEBUG:
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_33_LIB_ARM_GCC_MDP_RELEASE:
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_37_LIB_ARM_IAR_MDP:
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_40_LIB_PRS_IAR_MDP: 
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_43_LIB_PRS_MDK_MDP:
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_46_LIB_8051_PK51_MLIB_MD:
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_49_LIB_ARM_GCC_MD:
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_52_LIB_ARM_MDK_MD:
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_55_LIB_ARM_IAR_MD:
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_58_LIB_PRS_IAR_MD:
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_61_LIB_PRS_MDK_MD:
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_64_LINKER_ARM_GCC: 
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_67_LINKER_ARM_GCC_MDP:
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_70_LINKER_ARM_GCC_MD: 
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_73_LINKER_ARM_GCC_RELEASE:
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_76_LINKER_ARM_GCC_COMP:
                    return new string[] { "ARM GCC Generic" };

                // ARM MDK Generic
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_3_ASM_ARM_MDK:
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_15_LIB_ARM_GCC_RELEASE:
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_19_LIB_ARM_IAR:
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_23_LIB_PRS_IAR_DEBUG:
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_27_LIB_PRS_MDK_RELEASE:
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_31_LIB_ARM_GCC_MDP:
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_35_LIB_ARM_MDK_MDP_DEBUG:
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_39_LIB_ARM_IAR_MDP_RELEASE:
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_42_LIB_PRS_IAR_MDP_RELEASE: 
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_45_LIB_PRS_MDK_MDP_RELEASE:
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_48_LIB_8051_PK51_MLIB_MD_RELEASE:
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_51_LIB_ARM_GCC_MD_RELEASE:
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_54_LIB_ARM_MDK_MD_RELEASE:
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_57_LIB_ARM_IAR_MD_RELEASE:
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_60_LIB_PRS_IAR_MD_RELEASE: 
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_63_LIB_PRS_MDK_MD_RELEASE:
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_66_LINKER_ARM_IAR: 
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_69_LINKER_ARM_IAR_MDP:
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_72_LINKER_ARM_IAR_MD: 
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_75_LINKER_ARM_IAR_RELEASE:
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_78_LINKER_ARM_IAR_COMP:
                    return new string[] { "ARM MDK Generic" };

                // ARM IAR Generic
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_9_ASM_ARM_IAR:
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_14_LIB_ARM_GCC_DEBUG:
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_18_LIB_ARM_MDK_RELEASE:
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_22_LIB_PRS_IAR:
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_26_LIB_PRS_MDK_DEBUG:
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_30_LIB_8051_PK51_MLIB_MDP_RELEASE:
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_34_LIB_ARM_MDK_MDP:
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_38_LIB_ARM_IAR_MDP_DEBUG:
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_41_LIB_PRS_IAR_MDP_DEBUG:
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_44_LIB_PRS_MDK_MDP_DEBUG:
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_47_LIB_8051_PK51_MLIB_MD_DEBUG:
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_50_LIB_ARM_GCC_MD_DEBUG:
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_53_LIB_ARM_MDK_MD_DEBUG:
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_56_LIB_ARM_IAR_MD_DEBUG:
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_59_LIB_PRS_IAR_MD_DEBUG:
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_62_LIB_PRS_MDK_MD_DEBUG:
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_65_LINKER_ARM_MDK:
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_68_LINKER_ARM_MDK_MDP:
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_71_LINKER_ARM_MDK_MD:
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_74_LINKER_ARM_MDK_RELEASE:
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_77_LINKER_ARM_MDK_COMP:
                    return new string[] { "ARM IAR Generic" };


                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_16_LIB_ARM_MDK:
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_20_LIB_ARM_IAR_DEBUG:
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_24_LIB_PRS_IAR_RELEASE:
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_28_LIB_8051_PK51_MLIB_MDP:
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_32_LIB_ARM_GCC_MDP_DEBUG:
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_36_LIB_ARM_MDK_MDP_RELEASE:
                    // Yields the TOOLCHAIN_NOT_SUPPORTED_NAME entry, which is saved as
                    // TOOLCHAIN_NOT_SUPPORTED_ID. IsValidFor(string) passes only for a generic
                    // name equal to that text.
                    return new string[] { TOOLCHAIN_NOT_SUPPORTED_NAME };

                default: return null;
            }
        }

        /// <summary>
        /// Example: CY_CUST_BUILD_TYPE_10_LIB_8051_PK51_MLIB gets {Debug}, so its build type
        /// accepts only contexts whose configuration is exactly "Debug".
        /// CY_CUST_BUILD_TYPE_64_LINKER_ARM_GCC gets null and accepts every configuration.
        /// </summary>
        private static string[] GetBuildTypeConfigs(NorleNo.Extensions.Common.CyCustBuildTypeEnum value)
        {
            switch (value)
            {
                //unconfigured
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_0:
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_1_ASM_ARM_8051_PK51:
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_2_ASM_ARM_GCC:
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_3_ASM_ARM_MDK:
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_4_SOURCE_C:
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_5_SOURCE_C_CUSTOMIZER:
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_6_SOURCE_C_EXTENDED:
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_7_SOURCE_C_TESTFAWXURE:
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_8_SOURCE_C_COMP:
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_9_ASM_ARM_IAR:
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_12_LIB_8051_PK51_MLIB_RELEASE:
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_21_LIB_ARM_IAR_RELEASE:
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_22_LIB_PRS_IAR:
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_23_LIB_PRS_IAR_DEBUG:
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_24_LIB_PRS_IAR_RELEASE:
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_33_LIB_ARM_GCC_MDP_RELEASE:
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_34_LIB_ARM_MDK_MDP:
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_35_LIB_ARM_MDK_MDP_DEBUG:
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_36_LIB_ARM_MDK_MDP_RELEASE:
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_43_LIB_PRS_MDK_MDP:
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_44_LIB_PRS_MDK_MDP_DEBUG:
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_45_LIB_PRS_MDK_MDP_RELEASE:
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_52_LIB_ARM_MDK_MD:
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_53_LIB_ARM_MDK_MD_DEBUG:
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_54_LIB_ARM_MDK_MD_RELEASE:
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_61_LIB_PRS_MDK_MD:
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_62_LIB_PRS_MDK_MD_DEBUG:
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_63_LIB_PRS_MDK_MD_RELEASE:
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_64_LINKER_ARM_GCC:
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_65_LINKER_ARM_MDK:
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_66_LINKER_ARM_IAR:
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_67_LINKER_ARM_GCC_MDP:
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_68_LINKER_ARM_MDK_MDP:
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_69_LINKER_ARM_IAR_MDP:
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_70_LINKER_ARM_GCC_MD:
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_71_LINKER_ARM_MDK_MD:
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_72_LINKER_ARM_IAR_MD:
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_73_LINKER_ARM_GCC_RELEASE:
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_74_LINKER_ARM_MDK_RELEASE:
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_75_LINKER_ARM_IAR_RELEASE:
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_76_LINKER_ARM_GCC_COMP:
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_77_LINKER_ARM_MDK_COMP:
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_78_LINKER_ARM_IAR_COMP:
                    // Null here means IsValidFor(context) skips the configuration test for these
                    // codes, and ToString leaves their last field empty.
                    return null;

                //lib debug
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_10_LIB_8051_PK51_MLIB:
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_13_LIB_ARM_GCC:
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_14_LIB_ARM_GCC_DEBUG:
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_15_LIB_ARM_GCC_RELEASE:
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_16_LIB_ARM_MDK:
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_25_LIB_PRS_MDK:
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_26_LIB_PRS_MDK_DEBUG:
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_27_LIB_PRS_MDK_RELEASE:
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_28_LIB_8051_PK51_MLIB_MDP:
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_37_LIB_ARM_IAR_MDP:
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_38_LIB_ARM_IAR_MDP_DEBUG:
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_39_LIB_ARM_IAR_MDP_RELEASE:
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_46_LIB_8051_PK51_MLIB_MD:
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_47_LIB_8051_PK51_MLIB_MD_DEBUG:
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_48_LIB_8051_PK51_MLIB_MD_RELEASE:
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_55_LIB_ARM_IAR_MD:
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_56_LIB_ARM_IAR_MD_DEBUG:
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_57_LIB_ARM_IAR_MD_RELEASE:
                    // The exact text "Debug" is compared case-sensitively with
                    // context.Configuration in IsValidFor(context).
                    return new string[] { "Debug" };

                //lib release
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_11_LIB_8051_PK51_MLIB_DEBUG:
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_17_LIB_ARM_MDK_DEBUG:
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_18_LIB_ARM_MDK_RELEASE:
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_19_LIB_ARM_IAR:
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_20_LIB_ARM_IAR_DEBUG:
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_29_LIB_8051_PK51_MLIB_MDP_DEBUG:
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_30_LIB_8051_PK51_MLIB_MDP_RELEASE:
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_31_LIB_ARM_GCC_MDP:
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_32_LIB_ARM_GCC_MDP_DEBUG:
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_40_LIB_PRS_IAR_MDP:
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_41_LIB_PRS_IAR_MDP_DEBUG:
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_42_LIB_PRS_IAR_MDP_RELEASE:
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_49_LIB_ARM_GCC_MD:
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_50_LIB_ARM_GCC_MD_DEBUG:
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_51_LIB_ARM_GCC_MD_RELEASE:
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_58_LIB_PRS_IAR_MD:
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_59_LIB_PRS_IAR_MD_DEBUG:
                case NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_60_LIB_PRS_IAR_MD_RELEASE:
                    return new string[] { "Release" };

                default: return null;
            }
        }
        /// <summary>
        /// Reverse lookup. It rebuilds the build type of every enum value in declared order and
        /// returns the first one that is equal. When several codes give equal build types, the
        /// earliest wins; with no match the result is CY_CUST_BUILD_TYPE_0. Example: SOURCE_C
        /// equals the result for CY_CUST_BUILD_TYPE_4_SOURCE_C, whose processor, toolchain and
        /// configuration lists are all null. Every call rebuilds every code.
        /// </summary>
        public static NorleNo.Extensions.Common.CyCustBuildTypeEnum GetCustBuildTypeFromType(CyBuildType buildType)
        {
            // Enum.GetValues returns the values sorted by numeric value, not by their position in
            // the source. When several codes give equal build types, the one with the lowest value
            // wins.
            foreach (var v in Enum.GetValues(typeof(NorleNo.Extensions.Common.CyCustBuildTypeEnum)))
            {
                // Each pass builds a new instance through the four tables and compares it by
                // content. Example: HEADER matches no code, because GetFileType never yields
                // HEADER, so the loop runs to the end.
                if (GetBuildType((NorleNo.Extensions.Common.CyCustBuildTypeEnum)v) == buildType)
                    return (NorleNo.Extensions.Common.CyCustBuildTypeEnum)v;
            }
            // NONE also maps to CY_CUST_BUILD_TYPE_0, since that code gives OTHER with all lists
            // null. From the result alone, a caller cannot tell a failed lookup from NONE.
            return NorleNo.Extensions.Common.CyCustBuildTypeEnum.CY_CUST_BUILD_TYPE_0;
        }
    }
}
