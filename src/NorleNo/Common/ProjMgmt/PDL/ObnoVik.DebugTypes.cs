/*
 * Reads and writes the XML elements of a device pack description that cover a processor, compile
 * settings, debug variables, debug configuration, debug ports, data patches and debug sequences.
 * Apart from ProcessorType, each nested type keeps read-only fields set once in its constructor.
 * Its internal static Parse builds an instance from an XmlElement, reading optional attributes
 * only when present and leaving absent ones null. Its GenerateXml writes the element back,
 * emitting optional attributes only when they are set. DebugPortType, SequenceControlType,
 * SequenceType and SequencesType parse their child elements through the child types' Parse, and
 * they write those children after their own attributes through the children's GenerateXml.
 */
using System;

using System.Collections.Generic;
using System.Xml;
using NorleNo.Common.Base;

namespace NorleNo.Common.ProjMgmt.PDL
{
    public partial class ObnoVik
    {
        #region ProcessorType
        /// <summary>
        /// Represents the Pack.zip Processor element
        /// name of the processor in this pack or family
        /// </summary>
        public partial class ProcessorType
        {
            /// <summary>
            /// Writes the processor as one element whose name the caller picks. Nullable properties
            /// are tested with HasValue and references against null, so an unset property leaves no
            /// attribute at all rather than an empty one. The enum properties go through the
            /// matching Convert...EnumToString helper of ObnoVik. Units and Clock are written with
            /// ToString, which gives the number's digits, so a Clock of 48000000 becomes
            /// "48000000".
            /// </summary>
            public void GenerateXml(string elementName, XmlWriter writer)
            {
                // Opens the start tag; every attribute below has to be written before the closing
                // WriteEndElement, because XmlWriter accepts attributes only while the tag is
                // open.
                writer.WriteStartElement(elementName);
                if (Name != null)
                {
                    // Name is a RestrictedString, so its Value text is written, not the wrapper
                    // object.
                    writer.WriteAttributeString(ATTRIBUTE_Pname, Name.Value);
                }
                if (Units.HasValue)
                {
                    writer.WriteAttributeString(ATTRIBUTE_Punits,
                        Units.Value.ToString());
                }
                if (Core.HasValue) 
                {
                    writer.WriteAttributeString(ATTRIBUTE_Dcore,
                        ConvertDcoreEnumToString(Core.Value));
                }
                if (FPU.HasValue)
                {
                    writer.WriteAttributeString(ATTRIBUTE_Dfpu,
                        ConvertDfpuEnumToString(FPU.Value));
                }
                if (MPU.HasValue)
                {
                    writer.WriteAttributeString(ATTRIBUTE_Dmpu,
                        ConvertDmpuEnumToString(MPU.Value));
                }
                if (TZ.HasValue)
                {
                    writer.WriteAttributeString(ATTRIBUTE_Dtz,
                        ConvertDtzEnumToString(TZ.Value));
                }
                if (DSP.HasValue)
                {
                    writer.WriteAttributeString(ATTRIBUTE_Ddsp,
                        ConvertDdspEnumToString(DSP.Value));
                }
                if (Endian.HasValue)
                {
                    writer.WriteAttributeString(ATTRIBUTE_Dendian,
                        ConvertDendianEnumToString(Endian.Value));
                }
                if (Clock.HasValue)
                {
                    // Clock is nullable; ToString on a nullable that has a value yields the same
                    // text as the underlying uint.
                    writer.WriteAttributeString(ATTRIBUTE_Dclock,
                        Clock.ToString());
                }
                // CoreVersion is already a string and is written verbatim, with no conversion.
                if (CoreVersion != null)
                {
                    writer.WriteAttributeString(ATTRIBUTE_DcoreVersion,
                        CoreVersion);
                }
                writer.WriteEndElement();
            }
        }
        #endregion

        #region CompileType
        /// <summary>
        /// Represents the Pack.zip Compile element
        /// </summary>
        public class CompileType
        {
            /// <summary>
            /// Parse and GenerateXml share these attribute names, so a value read under a name is
            /// written back under the same name.
            /// </summary>
            private const string ATTRIBUTE_Pname = "Pname";
            private const string ATTRIBUTE_header = "header";
            private const string ATTRIBUTE_define = "define";
            private const string ATTRIBUTE_Pdefine = "Pdefine";
            /// <summary>
            /// Each field is null when its attribute was missing from the parsed element, and
            /// GenerateXml then leaves that attribute out.
            /// </summary>
            public readonly RestrictedString PName;
            public readonly string Header;
            public readonly string Define;
            public readonly string PDefine;

            /// <summary>
            /// Stores the values as given without any checks; any of them may be null.
            /// </summary>
            public CompileType(RestrictedString pName, string header, string define, string pdefine)
            {
                PName = pName;
                Header = header;
                Define = define;
                PDefine = pdefine;
            }

            /// <summary>
            /// Tests HasAttribute before each read because the Attributes indexer returns null for
            /// a missing name, and reading .Value on that null would throw NullReferenceException.
            /// Pname is wrapped in a RestrictedString, while header, define and Pdefine stay plain
            /// strings. For example, an element with only header="a.h" gives Header "a.h" and null
            /// PName, Define and PDefine.
            /// </summary>
            internal static CompileType Parse(XmlElement element)
            {
                RestrictedString pName = element.HasAttribute(ATTRIBUTE_Pname) ?
                    new RestrictedString(element.Attributes[ATTRIBUTE_Pname].Value) : null;
                string header = element.HasAttribute(ATTRIBUTE_header) ?
                    element.Attributes[ATTRIBUTE_header].Value : null;
                string define = element.HasAttribute(ATTRIBUTE_define) ?
                    element.Attributes[ATTRIBUTE_define].Value : null;
                string pdefine = element.HasAttribute(ATTRIBUTE_Pdefine) ?
                    element.Attributes[ATTRIBUTE_Pdefine].Value : null;

                return new CompileType(pName, header, define, pdefine);
            }

            /// <summary>
            /// Writes the attributes in the order Pname, header, define, Pdefine and skips null
            /// ones. Attributes other than these four are never read by Parse, so a
            /// parse-then-write round trip drops them.
            /// </summary>
            public void GenerateXml(string elementName, XmlWriter writer)
            {
                writer.WriteStartElement(elementName);
                if (PName != null)
                {
                    writer.WriteAttributeString(ATTRIBUTE_Pname, PName.Value);
                }
                if (Header != null)
                {
                    writer.WriteAttributeString(ATTRIBUTE_header, Header);
                }
                if (Define != null)
                {
                    writer.WriteAttributeString(ATTRIBUTE_define, Define);
                }
                if (PDefine != null)
                {
                    writer.WriteAttributeString(ATTRIBUTE_Pdefine, PDefine);
                }

                writer.WriteEndElement();
            }
        }
        #endregion

        #region DebugVarsType
        /// <summary>
        /// Holds a debug-variables element made of three optional attributes: configfile, version
        /// and Pname.
        /// </summary>
        public class DebugVarsType
        {
            private const string ATTRIBUTE_configfile = "configfile";
            private const string ATTRIBUTE_version = "version";
            private const string ATTRIBUTE_Pname = "Pname";
            public readonly string ConfigFile;
            /// <summary>
            /// The version text is wrapped in a ComponentVersionType on parse, and its Value is
            /// what GenerateXml writes back.
            /// </summary>
            public readonly ComponentVersionType Version;
            public readonly string PName; 
            public DebugVarsType(string configfile, ComponentVersionType version, string pName)
            {
                ConfigFile = configfile;
                Version = version;
                PName = pName;
            }

            /// <summary>
            /// Reads each of the three attributes only when present, so an element with no
            /// attributes yields an instance whose fields are all null.
            /// </summary>
            internal static DebugVarsType Parse(XmlElement element)
            {
                string configFile = element.HasAttribute(ATTRIBUTE_configfile) ?
                    element.Attributes[ATTRIBUTE_configfile].Value: null;
                ComponentVersionType version = element.HasAttribute(ATTRIBUTE_version) ? 
                    new ComponentVersionType(element.Attributes[ATTRIBUTE_version].Value) : null;
                string pName = element.HasAttribute(ATTRIBUTE_Pname) ?
                    element.Attributes[ATTRIBUTE_Pname].Value : null;
                return new DebugVarsType(configFile, version, pName);
            }

            /// <summary>
            /// Writes configfile, version and Pname in that order, skipping any that are null.
            /// </summary>
            public void GenerateXml(string elementName, XmlWriter writer)
            {
                writer.WriteStartElement(elementName);
                if (ConfigFile != null)
                {
                    writer.WriteAttributeString(ATTRIBUTE_configfile, ConfigFile);
                }
                if (Version != null)
                {
                    writer.WriteAttributeString(ATTRIBUTE_version, Version.Value);
                }
                if (PName != null)
                {
                    writer.WriteAttributeString(ATTRIBUTE_Pname, PName);
                }
                writer.WriteEndElement();
            }
        }
        #endregion

        #region DebugConfigType
        /// <summary>
        /// Holds a debug configuration made of a default protocol, a clock, an swj flag and an sdf
        /// value, each optional in the XML.
        /// </summary>
        public class DebugConfigType
        {
            private const string ATTRIBUTE_default = "default";
            private const string ATTRIBUTE_clock = "clock";
            private const string ATTRIBUTE_swj = "swj";
            private const string ATTRIBUTE_sdf = "sdf";

            /// <summary>
            /// _default records whether the default attribute was present at all. The public
            /// Default property hides that distinction, but GenerateXml still needs it.
            /// </summary>
            private readonly DebugProtocolEnum? _default;
            /// <summary>
            /// Falls back to SWD when no default attribute was parsed or null was passed to the
            /// constructor. GenerateXml tests _default and not this property, so a missing default
            /// stays missing on output instead of being written out as SWD.
            /// </summary>
            public DebugProtocolEnum Default { get { return _default ?? DebugProtocolEnum.SWD; } }
            public readonly uint? Clock;
            public readonly bool? SWJ;
            public readonly string SDF;

            public DebugConfigType(DebugProtocolEnum? def, uint? clock, bool? swj, string sdf)
            {
                this._default = def;
                this.Clock = clock;
                this.SWJ = swj;
                this.SDF = sdf;
            }

            /// <summary>
            /// Converts default with ConvertStringToDebugProtocolEnum, clock with ParseUInt and swj
            /// with CyBasic.ParseBool, while sdf stays text. Each conversion runs only when its
            /// attribute exists, and an absent attribute becomes null.
            /// </summary>
            internal static DebugConfigType Parse(XmlElement element)
            {
                DebugProtocolEnum? def = element.HasAttribute(ATTRIBUTE_default) ?
                    ConvertStringToDebugProtocolEnum(element.Attributes[ATTRIBUTE_default].Value ): null;
                uint? clock = element.HasAttribute(ATTRIBUTE_clock) ?
                    ParseUInt(element.Attributes[ATTRIBUTE_clock].Value) : null;
                bool? swj = element.HasAttribute(ATTRIBUTE_swj) ?
                    CyBasic.ParseBool(element.Attributes[ATTRIBUTE_swj].Value) : null;
                string sdf = element.HasAttribute(ATTRIBUTE_sdf) ? 
                    element.Attributes[ATTRIBUTE_sdf].Value : null;
                return new DebugConfigType(def, clock, swj, sdf);
            }

            public void GenerateXml(string elementName, XmlWriter writer)
            {
                writer.WriteStartElement(elementName);
                if (_default.HasValue)
                {
                    // The enum is turned back into text by ConvertDebugProtocolEnumToString, the
                    // writer's counterpart of the converter used in Parse.
                    writer.WriteAttributeString(ATTRIBUTE_default, ConvertDebugProtocolEnumToString(_default.Value));
                }
                if (Clock.HasValue)
                {
                    writer.WriteAttributeString(ATTRIBUTE_clock, Clock.ToString());
                }
                if (SWJ.HasValue)
                {
                    // ToString on a bool gives "True" or "False", with a capital first letter.
                    writer.WriteAttributeString(ATTRIBUTE_swj, SWJ.ToString());
                }
                if (SDF != null)
                {
                    // SDF is already a string, so ToString returns the same text.
                    writer.WriteAttributeString(ATTRIBUTE_sdf, SDF.ToString());
                }
                writer.WriteEndElement();
            }
        }
        #endregion

        #region JtagType
        /// <summary>
        /// Represents the Pack.zip Jtag element
        /// </summary>
        public class JtagType
        {
            private const string ATTRIBUTE_tapindex = "tapindex";
            private const string ATTRIBUTE_idcode = "idcode";
            private const string ATTRIBUTE_targetsel = "targetsel";
            private const string ATTRIBUTE_irlen = "irlen";

            /// <summary>
            /// Each of the four values is null when its attribute was absent, and only non-null
            /// values are written back.
            /// </summary>
            public readonly uint? TapIndex;
            public readonly uint? IdCode;
            public readonly uint? TargetSel;
            public readonly uint? IrLen;

            public JtagType(uint? tapIndex, uint? idCode, uint? targetSel, uint? irLen)
            {
                TapIndex = tapIndex;
                IdCode = idCode;
                TargetSel = targetSel;
                IrLen = irLen;
            }

            /// <summary>
            /// Every attribute goes through ParseUInt, and only when it is present; an element with
            /// no attributes gives a JtagType whose four values are all null.
            /// </summary>
            internal static JtagType Parse(XmlElement element)
            {
                uint? tapIndex = element.HasAttribute(ATTRIBUTE_tapindex) ?
                    ParseUInt(element.Attributes[ATTRIBUTE_tapindex].Value) : null;
                uint? idCode = element.HasAttribute(ATTRIBUTE_idcode) ? 
                    ParseUInt(element.Attributes[ATTRIBUTE_idcode].Value) : null;
                uint? targetSel = element.HasAttribute(ATTRIBUTE_targetsel) ?
                    ParseUInt(element.Attributes[ATTRIBUTE_targetsel].Value) : null;
                uint? irLen = element.HasAttribute(ATTRIBUTE_irlen) ?
                    ParseUInt(element.Attributes[ATTRIBUTE_irlen].Value) : null;
                return new JtagType(tapIndex, idCode, targetSel, irLen);
            }

            /// <summary>
            /// Writes tapindex, idcode, targetsel and irlen in that order, each as the decimal text
            /// from ToString and only when set.
            /// </summary>
            public void GenerateXml(string elementName, XmlWriter writer)
            {
                writer.WriteStartElement(elementName);
                if (TapIndex.HasValue)
                {
                    writer.WriteAttributeString(ATTRIBUTE_tapindex, TapIndex.ToString());
                }
                if (IdCode.HasValue)
                {
                    writer.WriteAttributeString(ATTRIBUTE_idcode, IdCode.ToString());
                }
                if (TargetSel.HasValue)
                {
                    writer.WriteAttributeString(ATTRIBUTE_targetsel, TargetSel.ToString());
                }
                if (IrLen.HasValue)
                {
                    writer.WriteAttributeString(ATTRIBUTE_irlen, IrLen.ToString());
                }
                writer.WriteEndElement();
            }
        }
        #endregion

        #region SwdType
        /// <summary>
        /// Represents the Pack.zip Swd element 
        /// </summary>
        public class SwdType
        {
            private const string ATTRIBUTE_idcode = "idcode";
            private const string ATTRIBUTE_targetsel = "targetsel";

            public readonly uint? IdCode;
            public readonly uint? TargetSel;

            /// <summary>
            /// Either value may be null, meaning its attribute is not written.
            /// </summary>
            public SwdType(uint? idCode, uint? targetSel)
            {
                IdCode = idCode;
                TargetSel = targetSel;
            }

            /// <summary>
            /// Reads idcode and targetsel through ParseUInt when present and leaves them null
            /// otherwise.
            /// </summary>
            internal static SwdType Parse(XmlElement element)
            {
                uint? idCode = element.HasAttribute(ATTRIBUTE_idcode) ?
                    ParseUInt(element.Attributes[ATTRIBUTE_idcode].Value) : null;
                uint? targetSel = element.HasAttribute(ATTRIBUTE_targetsel) ?
                    ParseUInt(element.Attributes[ATTRIBUTE_targetsel].Value) : null;
                return new SwdType(idCode, targetSel);
            }

            /// <summary>
            /// Writes idcode and then targetsel, each only when it has a value.
            /// </summary>
            public void GenerateXml(string elementName, XmlWriter writer)
            {
                writer.WriteStartElement(elementName);

                if (IdCode.HasValue)
                {
                    writer.WriteAttributeString(ATTRIBUTE_idcode, IdCode.ToString());
                }
                if (TargetSel.HasValue)
                {
                    writer.WriteAttributeString(ATTRIBUTE_targetsel, TargetSel.ToString());
                }

                writer.WriteEndElement();
            }
        }
        #endregion

        #region DebugPortType
        public class DebugPortType
        {
            /// <summary>
            /// Parse compares child element names against "jtag" exactly, and GenerateXml uses
            /// these names when writing the children.
            /// </summary>
            private const string ELEMENT_NAME_JTAG = "jtag";
            private const string ELEMENT_NAME_SWD = "swd";
            private const string ATTRIBUTE_dp = "__dp";

            public readonly JtagType Jtag;
            public readonly SwdType Swd;
            /// <summary>
            /// The __dp attribute value; it is null when the attribute is absent.
            /// </summary>
            public readonly uint? _DP;

            public DebugPortType(JtagType jtag, SwdType swd, uint? _dp)
            {
                Jtag = jtag;
                Swd = swd;
                _DP = _dp;
            }

            /// <summary>
            /// Walks the direct child nodes. The as-cast yields null for text, whitespace or
            /// comment nodes, so only elements are handled. A child named "jtag" becomes Jtag, and
            /// any other element child is parsed as Swd. If several children map to the same field,
            /// each later one replaces the earlier, so the last one wins.
            /// </summary>
            internal static DebugPortType Parse(XmlElement element)
            {
                JtagType jtag = null;
                SwdType swd = null;
                foreach (XmlNode child in element.ChildNodes)
                {
                    XmlElement childElement = child as XmlElement;
                    if (childElement != null)
                    {
                        if (childElement.Name == ELEMENT_NAME_JTAG)
                        {
                            jtag = JtagType.Parse(childElement);
                        }
                        else
                        {
                            swd = SwdType.Parse(childElement);
                        }
                    }
                }

                // Reading __dp after the children has no effect on the result, because attribute
                // lookup does not depend on child order.
                uint? _dp = element.HasAttribute(ATTRIBUTE_dp) ?
                    ParseUInt(element.Attributes[ATTRIBUTE_dp].Value) : null;

                return new DebugPortType(jtag, swd, _dp);
            }

            /// <summary>
            /// Writes __dp first because a child element closes the start tag, and a later
            /// WriteAttributeString would throw InvalidOperationException. The jtag child then
            /// comes before swd, whatever their order was in the parsed input.
            /// </summary>
            public void GenerateXml(string elementName, XmlWriter writer)
            {
                writer.WriteStartElement(elementName);
                if (_DP.HasValue)
                {
                    writer.WriteAttributeString(ATTRIBUTE_dp, _DP.ToString());
                }
                if (Jtag != null)
                {
                    Jtag.GenerateXml(ELEMENT_NAME_JTAG, writer);
                }
                if (Swd != null)
                {
                    Swd.GenerateXml(ELEMENT_NAME_SWD, writer);
                }
                writer.WriteEndElement();
            }
        }
        #endregion

        #region DataPatchType
        public class DataPatchType
        {
            private const string ATTRIBUTE_type = "type";
            private const string ATTRIBUTE_address = "address";
            private const string ATTRIBUTE_dp = "__dp";
            private const string ATTRIBUTE_ap = "__ap";
            private const string ATTRIBUTE_value = "value";
            private const string ATTRIBUTE_mask = "mask";
            private const string ATTRIBUTE_info = "info";

            /// <summary>
            /// Type, __dp, __ap, mask and info are optional and nullable, while Address and Value
            /// are plain uints that every instance carries.
            /// </summary>
            public readonly DataPatchAccessTypeEnum? Type;
            public readonly uint Address;
            public readonly uint? _DP;
            public readonly uint? _AP;
            public readonly uint Value;
            public readonly uint? Mask;
            public readonly string Info;

            public DataPatchType(DataPatchAccessTypeEnum? type, uint address, uint? _dp, uint? _ap, uint value, uint? mask, string info)
            {
                Type = type;
                Address = address;
                _DP = _dp;
                _AP = _ap;
                Value = value;
                Mask = mask;
                Info = info;
            }

            /// <summary>
            /// Only type, __dp, __ap, mask and info are guarded by HasAttribute. Every other
            /// attribute is read directly, so the element must carry address and value.
            /// </summary>
            internal static DataPatchType Parse(XmlElement element)
            {
                DataPatchAccessTypeEnum? type = element.HasAttribute(ATTRIBUTE_type) ?
                    ConvertStringToDataPatchAccessTypeEnum(element.Attributes[ATTRIBUTE_type].Value) : null;
                // With no address attribute the indexer returns null and .Value throws
                // NullReferenceException, so Parse fails instead of defaulting to zero.
                uint address = ParseUInt(element.Attributes[ATTRIBUTE_address].Value);
                uint? _dp = element.HasAttribute(ATTRIBUTE_dp) ?
                    ParseUInt(element.Attributes[ATTRIBUTE_dp].Value) : null;
                uint? _ap = element.HasAttribute(ATTRIBUTE_ap) ?
                    ParseUInt(element.Attributes[ATTRIBUTE_ap].Value) : null;
                // The value attribute is required in the same way as address.
                uint value = ParseUInt(element.Attributes[ATTRIBUTE_value].Value);
                uint? mask = element.HasAttribute(ATTRIBUTE_mask) ?
                    ParseUInt(element.Attributes[ATTRIBUTE_mask].Value) : null;
                string info = element.HasAttribute(ATTRIBUTE_info) ? element.Attributes[ATTRIBUTE_info].Value : null;

                return new DataPatchType(type, address, _dp, _ap, value, mask, info);
            }

            /// <summary>
            /// Writes address and value on every call because they are not nullable. Each optional
            /// attribute is written only when set, in the order type, address, __dp, __ap, value,
            /// mask, info.
            /// </summary>
            public void GenerateXml(string elementName, XmlWriter writer)
            {
                writer.WriteStartElement(elementName);
                if (Type.HasValue)
                {
                    // ToString on the nullable enum writes the name of the enum member it holds.
                    writer.WriteAttributeString(ATTRIBUTE_type, Type.ToString());
                }
                writer.WriteAttributeString(ATTRIBUTE_address, Address.ToString());
                if (_DP.HasValue)
                {
                    writer.WriteAttributeString(ATTRIBUTE_dp, _DP.ToString());
                }
                if (_AP.HasValue)
                {
                    writer.WriteAttributeString(ATTRIBUTE_ap, _AP.ToString());
                }
                writer.WriteAttributeString(ATTRIBUTE_value, Value.ToString());
                if (Mask.HasValue)
                {
                    writer.WriteAttributeString(ATTRIBUTE_mask, Mask.ToString());

                }
                if (Info != null)
                {
                    writer.WriteAttributeString(ATTRIBUTE_info, Info);
                }
                writer.WriteEndElement();
            }
        }
        #endregion

        #region SequenceBlockType
        /// <summary>
        /// Holds a sequence block element with an optional atomic flag and optional info text.
        /// </summary>
        public class SequenceBlockType
        {
            private const string ATTRIBUTE_atomic = "atomic";
            private const string ATTRIBUTE_info = "info";

            public readonly bool? Atomic;
            public readonly string Info;

            public SequenceBlockType(bool? atomic, string info)
            {
                Atomic = atomic;
                Info = info;
            }

            /// <summary>
            /// atomic goes through CyBasic.ParseBool when present; info is kept as text.
            /// </summary>
            internal static SequenceBlockType Parse(XmlElement element)
            {
                bool? atomic = element.HasAttribute(ATTRIBUTE_atomic) ?
                    CyBasic.ParseBool(element.Attributes[ATTRIBUTE_atomic].Value) : null;
                string info = element.HasAttribute(ATTRIBUTE_info) ? element.Attributes[ATTRIBUTE_info].Value : null;

                return new SequenceBlockType(atomic, info);
            }

            public void GenerateXml(string elementName, XmlWriter writer)
            {
                writer.WriteStartElement(elementName);
                if (Atomic.HasValue)
                {
                    // A set Atomic is written as "True" or "False" by bool's ToString.
                    writer.WriteAttributeString(ATTRIBUTE_atomic, Atomic.ToString());
                }
                if (Info != null)
                {
                    writer.WriteAttributeString(ATTRIBUTE_info, Info);
                }
                writer.WriteEndElement();
            }
        }
        #endregion

        #region SequenceControlType
        public class SequenceControlType
        {
            private const string ATTRIBUTE_if = "if";
            private const string ATTRIBUTE_while = "while";
            private const string ATTRIBUTE_timeout = "timeout";
            private const string ATTRIBUTE_info = "info";

            /// <summary>
            /// The child entries in document order, exposed through a read-only wrapper.
            /// </summary>
            public readonly IList<SequenceElementGroup> Elements;
            public readonly string If;
            public readonly string While;
            public readonly uint? Timeout;
            public readonly string Info;

            public SequenceControlType(IList<SequenceElementGroup> elements, string _if, string _while,
                                uint? timeout, string info)
            {
                // ReadOnlyCollection wraps the list rather than copying it, so callers cannot add
                // or remove items through Elements. Passing a null list throws
                // ArgumentNullException.
                Elements = new System.Collections.ObjectModel.ReadOnlyCollection<SequenceElementGroup>(elements);
                If = _if;
                While = _while;
                Timeout = timeout;
                Info = info;
            }

            /// <summary>
            /// Parses every element child, in document order and whatever its name, through
            /// SequenceElementGroup.Parse, skipping non-element nodes. It then reads the if, while,
            /// timeout and info attributes. An element with no children yields an empty list, not
            /// null.
            /// </summary>
            internal static SequenceControlType Parse(XmlElement element)
            {
                List<SequenceElementGroup> list = new List<SequenceElementGroup>();
                foreach (XmlNode node in element.ChildNodes)
                {
                    XmlElement xmlElement = node as XmlElement;
                    if (xmlElement != null)
                    {
                        list.Add(SequenceElementGroup.Parse(xmlElement));
                    }
                }

                string _if = element.HasAttribute(ATTRIBUTE_if) ? element.Attributes[ATTRIBUTE_if].Value : null;
                string _while = element.HasAttribute(ATTRIBUTE_while) ? element.Attributes[ATTRIBUTE_while].Value : null;
                uint? timeout = element.HasAttribute(ATTRIBUTE_timeout) ?
                    ParseUInt(element.Attributes[ATTRIBUTE_timeout].Value) : null;
                string info = element.HasAttribute(ATTRIBUTE_info) ? element.Attributes[ATTRIBUTE_info].Value : null;

                return new SequenceControlType(list, _if, _while, timeout, info);
            }

            /// <summary>
            /// All attributes are written before the loop over Elements, because writing a child
            /// closes the start tag. Each child writes itself through GenerateXml(writer), which
            /// takes no element name, so the children choose their own names.
            /// </summary>
            public void GenerateXml(string elementName, XmlWriter writer)
            {
                writer.WriteStartElement(elementName);
                if (If != null)
                {
                    writer.WriteAttributeString(ATTRIBUTE_if, If);
                }
                if (While != null)
                {
                    writer.WriteAttributeString(ATTRIBUTE_while, While);
                }
                if (Timeout.HasValue)
                {
                    writer.WriteAttributeString(ATTRIBUTE_timeout, Timeout.ToString());
                }
                if (Info != null)
                {
                    writer.WriteAttributeString(ATTRIBUTE_info, Info);
                }
                foreach (SequenceElementGroup elem in Elements)
                {
                    elem.GenerateXml(writer);
                }
                writer.WriteEndElement();
            }
        }
        #endregion

        #region SequenceType
        public class SequenceType
        {
            private const string ATTRIBUTE_name = "name";
            private const string ATTRIBUTE_Pname = "Pname";
            private const string ATTRIBUTE_disable = "disable";
            private const string ATTRIBUTE_info = "info";

            /// <summary>
            /// Read-only view of the child entries in document order; Parse always passes a fresh
            /// list, so the wrapper is never null.
            /// </summary>
            public readonly IList<SequenceElementGroup> Elements;
            public readonly string Name;
            public readonly RestrictedString PName;
            public readonly bool? Disable;
            public readonly string Info;

            public SequenceType(IList<SequenceElementGroup> elements, string name, RestrictedString pName, bool? disable, string info)
            {
                Elements = new System.Collections.ObjectModel.ReadOnlyCollection<SequenceElementGroup>(elements);
                Name = name;
                PName = pName;
                Disable = disable;
                Info = info;
            }

            /// <summary>
            /// Collects the element children exactly as SequenceControlType.Parse does, then reads
            /// the attributes. Only name is required.
            /// </summary>
            internal static SequenceType Parse(XmlElement element)
            {
                List<SequenceElementGroup> list = new List<SequenceElementGroup>();
                foreach (XmlNode node in element.ChildNodes)
                {
                    XmlElement xmlElement = node as XmlElement;
                    if (xmlElement != null)
                    {
                        list.Add(SequenceElementGroup.Parse(xmlElement));
                    }
                }

                // name is read without a HasAttribute check, using the same text as
                // ATTRIBUTE_name. A sequence element without it makes the indexer return null, and
                // .Value throws NullReferenceException.
                string name = element.Attributes["name"].Value;
                RestrictedString pName = element.HasAttribute(ATTRIBUTE_Pname) ?
                    new RestrictedString(element.Attributes[ATTRIBUTE_Pname].Value) : null;
                bool? disable = element.HasAttribute(ATTRIBUTE_disable) ?
                    CyBasic.ParseBool(element.Attributes[ATTRIBUTE_disable].Value) : null;
                string info = element.HasAttribute(ATTRIBUTE_info) ? element.Attributes[ATTRIBUTE_info].Value : null;

                return new SequenceType(list, name, pName, disable, info);
            }

            public void GenerateXml(string elementName, XmlWriter writer)
            {
                writer.WriteStartElement(elementName);
                // name is written on every call, unlike the optional attributes that follow it.
                writer.WriteAttributeString("name", Name);
                if (PName != null)
                {
                    writer.WriteAttributeString(ATTRIBUTE_Pname, PName.Value);
                }
                if (Disable.HasValue)
                {
                    writer.WriteAttributeString(ATTRIBUTE_disable, Disable.ToString());
                }
                if (Info != null)
                {
                    writer.WriteAttributeString(ATTRIBUTE_info, Info);
                }
                // Children follow the attributes so that the start tag is still open while the
                // attributes are written.
                foreach (SequenceElementGroup elem in Elements)
                {
                    elem.GenerateXml(writer);
                }
                writer.WriteEndElement();
            }
        }
        #endregion

        #region SequencesType
        public class SequencesType
        {
            private const string ELEMENT_NAME_SEQUENCE = "sequence";

            /// <summary>
            /// The parsed sequences in document order, behind a read-only wrapper.
            /// </summary>
            public readonly IList<SequenceType> Elements;

            public SequencesType(IList<SequenceType> elements)
            {
                Elements = new System.Collections.ObjectModel.ReadOnlyCollection<SequenceType>(elements);
            }

            /// <summary>
            /// Parses every element child as a SequenceType whatever its name, and skips text and
            /// comment nodes. For example, a sequences element holding sequences named A and B
            /// yields Elements [A, B].
            /// </summary>
            internal static SequencesType Parse(XmlElement element)
            {
                List<SequenceType> list = new List<SequenceType>();
                foreach (XmlNode node in element.ChildNodes)
                {
                    XmlElement childElement = node as XmlElement;
                    if (childElement != null)
                    {
                        list.Add(SequenceType.Parse(childElement));
                    }
                }

                return new SequencesType(list);
            }

            /// <summary>
            /// Writes each entry under the fixed name "sequence", so a round trip renames any child
            /// that had a different element name. Writing A and B from the example above gives two
            /// sequence elements in the same order.
            /// </summary>
            public void GenerateXml(string elementName, XmlWriter writer)
            {
                writer.WriteStartElement(elementName);
                foreach (SequenceType elem in Elements)
                {
                    elem.GenerateXml(ELEMENT_NAME_SEQUENCE, writer);
                }
                writer.WriteEndElement();
            }
        }
        #endregion
    }
}
