/*
 * Models a hardware block and register map read from XML as a tree: blocks hold sub-blocks,
 * memories and registers in one dictionary keyed by name, registers hold fields, and fields hold
 * named values. For each element the XML parser calls the static method marked as create handler
 * to build an empty node. It then passes each attribute to MapXmlAttribute and hands each finished
 * child to the parent's ChildAddedHandler, which files it under its Name. When a block takes a
 * child it sets the child's BaseName from its own names. Blocks whose names are not generated act
 * as see-through levels: lookups by name descend into them. Every node accepts an
 * ICyBlockRegMapVisitor through Visit.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;
using System.Xml;
using System.Xml.Serialization;

namespace NorleNo.Common.Base
{
    /// <summary>
    /// A block node: sub-blocks, registers and memories share one dictionary keyed by each child's
    /// Name, so a sub-block and a register with the same name cannot both be stored.
    /// </summary>
    [CyXmlElementName("block"),
    CySerializable,
    CyTypeMapper,
    Guid("A81F1CCF-FB33-4c06-80C3-249F18619698"),
    DebuggerDisplay("Name={GenerateName?ShortDefineAddress:Name} ElementCount={ElementCount}"),
    CyXmlChildTypes(typeof(CyBlockInst), typeof(CyMemory), typeof(CyRegister))]
    public class CyBlockInst : CyBlockElement, ICyBlockContainer
    {
        protected CyBlockInst(CyArchiver ar)
            : base(ar)
        {
        }

        /// <summary>
        /// The dictionary passed in is stored as this block's own collection, so later adds through
        /// ChildAddedHandler or AddSubBlock go into the caller's dictionary object.
        /// </summary>
        public CyBlockInst(
            string baseName,
            string name, 
            string unnumberedName,
            CyDictionary<string, CyBlockElement> elements,
            string desc, uint baseAddr, uint size, bool visible, bool hidden,
            bool uniquedNameSpace, bool generateName)
            : base(baseName, name, desc, baseAddr, size, hidden)
        {
            m_elements = elements;
            m_visible = visible;
            m_unique_name_space = uniquedNameSpace;
            m_generate_name = generateName;
            UnnumberedName = unnumberedName;
        }

        /// <summary>
        /// Defaults for a node built by the parser: visible, names generated, no unique name space,
        /// and a null name and unnumbered name until the "name" attribute is mapped.
        /// </summary>
        protected CyBlockInst()
            : this(String.Empty, null, null, new CyDictionary<string, CyBlockElement>(), String.Empty, 0, 0, true, false, false, true)
        {
            m_elements = new CyDictionary<string, CyBlockElement>();
        }

        public bool UniqueNameSpace { get { return m_unique_name_space; } }
        public bool GenerateName { get { return m_generate_name; } }
        /// <summary>
        /// With generate_name off the block takes only its parent's prefix as its full name, so its
        /// own name never shows up in the names built for its children.
        /// </summary>
        public override string FullName { get { return GenerateName ? base.FullName : BaseName; } }

        [CyNonSerializable]
        internal const string BASE_DEFINE_TAG = "_BASE";
        [CyNonSerializable]
        internal const string SIZE_DEFINE_TAG = "_SIZE";

        public string UnnumberedName { get; private set; }

        /// <summary>
        /// Used in place of a real define name when the block has no generated name, so any output
        /// that refers to such a block shows the marker and the block name.
        /// </summary>
        private string ErrorName { get { return String.Format("(<error: unprefixed block \"{0}\">)", Name); } }
        /// <summary>
        /// With GenerateName on and FullName "X", AddressName is "X_BASE" and SizeName is "X_SIZE";
        /// otherwise both give the error marker.
        /// </summary>
        public override string AddressName { get { return GenerateName ? FullName + BASE_DEFINE_TAG : ErrorName; } }
        public override string SizeName { get { return GenerateName ? FullName + SIZE_DEFINE_TAG : ErrorName; } }
        /// <summary>
        /// The short defines are the long names with CyDevPrefix in front, so they inherit the
        /// error marker when names are not generated.
        /// </summary>
        public override string ShortDefineAddress { get { return CyDevPrefix + AddressName; } }
        public override string ShortDefineSize { get { return CyDevPrefix + SizeName; } }

        public int ElementCount { get { return m_elements.Count; } }
        public IEnumerable<CyBlockElement> Elements { get { return m_elements.Values; } }

        /// <summary>
        /// These three filters are lazy: each enumeration walks the dictionary again and yields the
        /// matching types in the dictionary's value order.
        /// </summary>
        public IEnumerable<CyBlockInst> Blocks { get { foreach(var b in m_elements.Values) { if (b is CyBlockInst) { yield return (CyBlockInst)b; } } } }
        public IEnumerable<CyRegister> Registers { get { foreach (var r in m_elements.Values) { if (r is CyRegister) { yield return (CyRegister)r; } } } }
        public IEnumerable<CyMemory> Memories { get { foreach (var m in m_elements.Values) { if (m is CyMemory) { yield return (CyMemory)m; } } } }

        [CyNonSerializable]
        public const string XML_ELEMENT = "block";

        public bool Visible { get { return m_visible; } }
        /// <summary>
        /// Set only from the constructor or the "visible" attribute; an invisible block silently
        /// drops every child handed to it.
        /// </summary>
        bool m_visible;
        bool m_unique_name_space = false;
        bool m_generate_name = true;

        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        private CyBlockInst(CyXmlParser p, XmlReader r, object parent)
            : this()
        {
            // The parser arguments are not needed here because attributes arrive later through
            // MapXmlAttribute.
            ZalroVio.SuppressUnused(p);
            ZalroVio.SuppressUnused(r);
            ZalroVio.SuppressUnused(parent);
        }

        public override void Visit(ICyBlockRegMapVisitor visitor)
        {
            visitor.Visit(this);
        }

        [CyXmlChildAddedHandler]
        public override bool ChildAddedHandler(CyXmlParser p, object child, string childElement)
        {
            // The parser context supplies the reader used to abort parsing on a bad child.
            CyBlockRegMap.CyParserContext ctx = (CyBlockRegMap.CyParserContext)p.Context;

            // When this block is not visible, children of any element name are ignored and the
            // method still returns true, so parsing goes on without storing them.
            if (Visible)
            {
                switch (childElement)
                {
                    case CyBlockInst.XML_ELEMENT:
                        CyBlockInst b = (CyBlockInst)child;
                        // FullName already returns BaseName when names are not generated, so in
                        // both cases the child gets this block's FullName as its prefix.
                        b.BaseName = GenerateName ? FullName : BaseName;
                        // The child's BaseName is set even when it turns out invisible, but only
                        // visible sub-blocks are stored.
                        if (b.Visible)
                        {
                            m_elements.Add(b.Name, b);
                        }
                        break;

                    case CyRegister.XML_ELEMENT:
                        CyRegister r = (CyRegister)child;
                        // A register records a bad address in ParseError instead of aborting while
                        // its attributes are read, so the abort happens here, when the register is
                        // added to its block.
                        if (r.ParseError != null)
                        {
                            CyXmlParser.AbortParser(ctx.Reader, r.ParseError);
                            return false;
                        }

                        r.BaseName = GenerateName ? FullName : BaseName;
                        m_elements.Add(r.Name, r);
                        break;

                    // Memories follow the same rule as registers: a recorded address error aborts
                    // the parse here before the memory is stored.
                    case CyMemory.XML_ELEMENT:
                        CyMemory m = (CyMemory)child;
                        if (m.ParseError != null)
                        {
                            CyXmlParser.AbortParser(ctx.Reader, m.ParseError);
                            return false;
                        }

                        m.BaseName = GenerateName ? FullName : BaseName;
                        m_elements.Add(m.Name, m);
                        break;

                    default:
                        CyXmlParser.AbortParser(((CyBlockRegMap.CyParserContext)p.Context).Reader,
                                                String.Format("Unexpected child element '{0}'.", childElement));
                        return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Each attribute of a block element is handled on its own; any name not listed aborts the
        /// parse and returns false.
        /// </summary>
        [CyXmlAttrMapper]
        public override bool MapXmlAttribute(CyXmlParser p, XmlReader r)
        {
            switch (r.Name)
            {
                case "name":
                    m_name = r.Value;
                    // A "basename" attribute wins whatever the order: if it came first, "name"
                    // does not overwrite it, and if it comes later it replaces the copied name.
                    // For name="U0" and basename="U", UnnumberedName ends up "U".
                    if (UnnumberedName == null) UnnumberedName = m_name;
                    break;

                case "basename":
                    UnnumberedName = r.Value;
                    break;

                // The uppercase BASE and SIZE attributes must be strict unsigned integers; a bad
                // value aborts at once.
                case "BASE":
                    if (!CyBasic.ParseUnsignedIntegerStrict(r.Value, out m_baseAddr))
                    {
                        CyXmlParser.AbortParser(r, String.Format("invalid integer '{0}'", r.Value));
                        return false;
                    }
                    break;

                case "SIZE":
                    if (!CyBasic.ParseUnsignedIntegerStrict(r.Value, out m_size))
                    {
                        CyXmlParser.AbortParser(r, String.Format("invalid integer '{0}'", r.Value));
                        return false;
                    }
                    break;

                case "desc":
                    m_desc = r.Value;
                    break;

                case "visible":
                    {
                        // When the context has an expression evaluator, "visible" is evaluated as
                        // a boolean expression, and an error result aborts with the evaluator's
                        // message. Without an evaluator the value is read as a plain XML boolean.
                        ICyExprEval eval = ((CyBlockRegMap.CyParserContext)p.Context).ExprEval;
                        if (eval != null)
                        {
                            CyExprItem result = eval.Evaluate(eval.TypeMgr.BoolType, r.Value, null);
                            if (result.ValueType.IsErrorType)
                            {
                                CyXmlParser.AbortParser(r, String.Format("Error evaluating '{0}': {1}", r.Value, result.GetValueAsError().Message));
                                return false;
                            }
                            m_visible = result.GetValueAsBool();
                        }
                        else m_visible = ParseXmlBool(r.Value);
                    }
                    break;

                // privono_creator="true" forces the element out of generated includes. False restores
                // the default, which follows the hidden flag.
                case "privono_creator":
                    m_allowInclude = ParseXmlBool(r.Value) ? CyAllowInclude.FORCE_DENY : CyAllowInclude.DEFAULT;
                    break;

                case "hidden":
                    m_hidden = ParseXmlBool(r.Value);
                    break;

                case "unique_name_space":
                    m_unique_name_space = ParseXmlBool(r.Value);
                    break;

                case "generate_name":
                    m_generate_name = ParseXmlBool(r.Value);
                    break;

                default:
                    CyXmlParser.AbortParser(r, String.Format("Unexpected attribute '{0}'.", r.Name));
                    return false;
            }
            return true;
        }

        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        [CyXmlCreateHandler]
        private static object CreateHandler(CyXmlParser p, XmlReader r, object parent)
        {
            // Builds an empty block; its fields are filled in afterwards by the attribute mapper
            // and the child handler.
            return new CyBlockInst(p, r, parent);
        }

        /// <summary>
        /// Depth-first search in dictionary order that returns the first element whose FullName
        /// matches exactly.
        /// </summary>
        public override CyBlockElement GetElementByFullName(string fullName)
        {
            foreach (CyBlockElement elem in m_elements.Values)
            {
                if (elem.FullName == fullName) return elem;

                CyBlockInst block = elem as CyBlockInst;
                // The search descends into a child when fullName starts with the child's FullName
                // (ordinal compare), or when the child is a block without generated names, because
                // such a block adds nothing of its own to its children's prefix. For example, a
                // search for "A_B_C" enters a child named "A_B" and keeps looking if nothing there
                // matches.
                if ((block != null && !block.GenerateName) || fullName.StartsWith(elem.FullName, StringComparison.Ordinal))
                {
                    CyBlockElement element = elem.GetElementByFullName(fullName);
                    if (element != null) return element;
                }
            }

            return null;
        }

        public CyBlockElement GetElementByName(string name)
        {
            CyBlockElement elem;
            // An exact key in this block's own dictionary is checked first.
            if (m_elements.TryGetValue(name, out elem)) return elem;

            foreach (CyBlockElement parent_elem in m_elements.Values)
            {
                CyBlockInst block = parent_elem as CyBlockInst;
                // Only blocks without generated names are searched further, since their children
                // are addressed as if they belonged to this block. Named sub-blocks are not
                // searched, and the first match found ends the loop.
                if (block != null && !block.GenerateName)
                {
                    if ((elem = block.GetElementByName(name)) != null) break;
                }
            }
            return elem;
        }

        public CyBlockInst GetBlockByName(string name)
        {
            // The typed lookups use the same search and give null when the name is found but
            // belongs to another kind of element.
            return GetElementByName(name) as CyBlockInst;
        }

        public CyRegister GetRegisterByName(string name)
        {
            return GetElementByName(name) as CyRegister;
        }

        public CyMemory GetMemoryByName(string name)
        {
            return GetElementByName(name) as CyMemory;
        }

        /// <summary>
        /// Adds the sub-block under its Name without setting its BaseName, unlike
        /// ChildAddedHandler. An ArgumentException from the add is returned as a CyErr instead of
        /// being thrown.
        /// </summary>
        public CyErr AddSubBlock(CyBlockInst subBlock)
        {
            try
            {
                m_elements.Add(subBlock.Name, subBlock);
                return CyErr.Ok;
            }
            catch (ArgumentException ex)
            {
                return new CyErr(ex);
            }
        }

        /// <summary>
        /// Looks for the field in each register directly inside this block and in blocks without
        /// generated names, in dictionary order, and returns the first match. Registers inside
        /// named sub-blocks are not searched.
        /// </summary>
        public CyRegField GetFieldByName(string fieldName)
        {
            foreach (var elem in m_elements.Values)
            {
                CyRegister register = elem as CyRegister;
                CyBlockInst block = elem as CyBlockInst;

                if (register != null)
                {
                    CyRegField fld = register.GetFieldByName(fieldName);
                    if (fld != null) return fld;
                }

                if (block != null && !block.GenerateName)
                {
                    CyRegField fld = block.GetFieldByName(fieldName);
                    if (fld != null) return fld;
                }
            }

            return null;
        }

        /// <summary>
        /// Same search as GetFieldByName, but each register checks all of its fields for a value
        /// with this name.
        /// </summary>
        public CyRegFieldValue GetFieldValueByName(string valueName)
        {
            foreach (var elem in m_elements.Values)
            {
                CyRegister register = elem as CyRegister;
                CyBlockInst block = elem as CyBlockInst;

                if (register != null)
                {
                    CyRegFieldValue val = register.GetFieldValueByName(valueName);
                    if (val != null) return val;
                }

                if (block != null && !block.GenerateName)
                {
                    CyRegFieldValue val = block.GetFieldValueByName(valueName);
                    if (val != null) return val;
                }
            }

            return null;
        }

        CyDictionary<string, CyBlockElement> m_elements;
    }

    /// <summary>
    /// A memory region: a leaf with base address, size in bytes and bit width. Any child element
    /// aborts the parse.
    /// </summary>
    [DebuggerDisplay("Name={Name} Address={Address} Size={Size}"),
    CySerializable,
    CyTypeMapper,
    Guid("AC2CC92B-093D-45ac-B778-EF5D8D063103"),
    CyXmlElementName("memory")]
    public class CyMemory : CyBlockElement
    {
        protected CyMemory(CyArchiver ar) : base(ar) { }

        public CyMemory(string baseName, string name, uint address, uint size, uint bitWidth, string desc, bool hidden)
            : base(baseName, name, desc, address, size, hidden)
        {
            m_bitWidth = bitWidth;
        }

        protected CyMemory()
            : this(String.Empty, null, 0, 0, 0, String.Empty, false)
        { }

        /// <summary>
        /// With FullName "X" the defines are "X_MBASE" and "X_MSIZE", which keeps them apart from a
        /// block's "_BASE" and "_SIZE" names.
        /// </summary>
        public override string AddressName { get { return FullName + "_MBASE"; } }
        public override string AddressShortName { get { return ShortName + "_MBASE"; } }
        public override string SizeName { get { return FullName + "_MSIZE"; } }
        public override string SizeShortName { get { return ShortName + "_MSIZE"; } }
        public uint BitWidth { get { return m_bitWidth; } }

        [CyNonSerializable]
        public const string XML_ELEMENT = "memory";

        /// <summary>
        /// Holds the message for an address that could not be resolved. The parent block checks it
        /// when the memory is added and aborts there.
        /// </summary>
        internal string ParseError { get; private set; }

        public override void Visit(ICyBlockRegMapVisitor visitor)
        {
            visitor.Visit(this);
        }

        protected CyMemory(CyXmlParser p, XmlReader r, object parent)
            : this()
        {
            ZalroVio.SuppressUnused(p);
            ZalroVio.SuppressUnused(r);
            ZalroVio.SuppressUnused(parent);
        }

        [CyXmlChildAddedHandler]
        public override bool ChildAddedHandler(CyXmlParser p, object child, string childElement)
        {
            // Memories allow no child elements, so any child aborts the parse.
            CyXmlParser.AbortParser(((CyBlockRegMap.CyParserContext)p.Context).Reader,
                                    String.Format("Unexpected child element '{0}'.", childElement));
            return false;
        }

        [CyXmlAttrMapper]
        public override bool MapXmlAttribute(CyXmlParser p, XmlReader r)
        {
            CyBlockRegMap.CyParserContext ctx = (CyBlockRegMap.CyParserContext)p.Context;

            switch (r.Name)
            {
                case "name":
                    m_name = r.Value;
                    break;

                case "address":
                    {
                        string alias;
                        // An address is first mapped through the context's alias table when one
                        // exists; without a match the raw value is used.
                        if (ctx.Aliases == null || !ctx.Aliases.TryGetValue(r.Value, out alias)) alias = r.Value;

                        // The resolver is called only when an alias table exists. If it finds an
                        // element, the memory takes that element's address; otherwise the text
                        // must be a strict unsigned integer.
                        CyBlockElement element = ctx.Aliases != null ? ctx.AddressResolver(alias) : null;
                        if (element != null)
                        {
                            m_baseAddr = element.Address;
                        }
                        else if (!CyBasic.ParseUnsignedIntegerStrict(alias, out m_baseAddr))
                        {
                            // A bad address does not abort here: the message keeps the original
                            // attribute text, the address is zeroed and the method returns true.
                            // This also applies when there is no alias table, which differs from
                            // how CyRegister handles the same case.
                            ParseError = String.Format("invalid address '{0}'", r.Value);
                            m_baseAddr = 0;
                        }
                    }
                    break;

                // Unlike "address", a bad BASE value aborts at once.
                case "BASE":
                    if (!CyBasic.ParseUnsignedIntegerStrict(r.Value, out m_baseAddr))
                    {
                        CyXmlParser.AbortParser(r, String.Format("invalid integer '{0}'", r.Value));
                        return false;
                    }
                    break;

                // Both spellings of the size attribute are accepted; the value is a byte count
                // taken as written.
                case "size":
                case "SIZE":
                    if (!CyBasic.ParseUnsignedIntegerStrict(r.Value, out m_size))
                    {
                        CyXmlParser.AbortParser(r, String.Format("invalid integer '{0}'", r.Value));
                        return false;
                    }
                    break;

                case "bitWidth":
                    if (!CyBasic.ParseUnsignedIntegerStrict(r.Value, out m_bitWidth))
                    {
                        CyXmlParser.AbortParser(r, String.Format("invalid integer '{0}'", r.Value));
                        return false;
                    }
                    break;

                case "privono_creator":
                    m_allowInclude = ParseXmlBool(r.Value) ? CyAllowInclude.FORCE_DENY : CyAllowInclude.DEFAULT;
                    break;

                case "hidden":
                    m_hidden = ParseXmlBool(r.Value);
                    break;

                case "desc":
                    m_desc = r.Value;
                    break;

                default:
                    CyXmlParser.AbortParser(r, String.Format("Unexpected attribute '{0}'.", r.Name));
                    return false;
            }
            return true;
        }

        [CyXmlCreateHandler, SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        private static object CreateHandler(CyXmlParser p, XmlReader r, object parent)
        {
            return new CyMemory(p, r, parent);
        }

        uint m_bitWidth;
    }

    /// <summary>
    /// A register: its address is its offset, and its size in bytes is its bit width rounded up to
    /// whole bytes. Its fields are kept in a dictionary keyed by field name.
    /// </summary>
    [Guid("6624558F-F861-4aab-ACAA-AD3AB4463DC1"),
    DebuggerDisplay("Name={Name} Address={Address} FieldCount={FieldCount}"),
    CySerializable,
    CyTypeMapper,
    CyXmlElementName("register"),
    CyXmlChildTypes(typeof(CyRegField))]
    public class CyRegister : CyBlockElement
    {
        protected CyRegister(CyArchiver ar) : base(ar) { }

        /// <summary>
        /// Rounds the bit width up to bytes: a width of 12 gives (12 + 7) / 8 = 2 bytes.
        /// </summary>
        public CyRegister(string baseName, string name, uint offset, uint bitWidth, CyDictionary<string, CyRegField> fields, string desc = "", bool hidden = false)
            : base(baseName, name, desc, offset, (bitWidth + 7) / BITS_PER_BYTE, hidden)
        {
            m_fields = fields;
            m_bitWidth = bitWidth;
        }

        protected CyRegister()
            : this(String.Empty, null, 0, 0, new CyDictionary<string, CyRegField>(), String.Empty, false)
        { }

        /// <summary>
        /// The address define is the full name itself, with no suffix; only the size define gets
        /// "_SIZE".
        /// </summary>
        public override string AddressName { get { return FullName; } }
        public override string AddressShortName { get { return ShortName; } }
        public override string SizeName { get { return FullName + "_SIZE"; } }
        public override string SizeShortName { get { return ShortName + "_SIZE"; } }

        public uint BitWidth { get { return m_bitWidth; } }

        public int FieldCount { get { return m_fields.Count; } }
        /// <summary>
        /// Gives null, not an empty sequence, when no field dictionary is set.
        /// </summary>
        public IEnumerable<CyRegField> Fields { get { return m_fields == null ? null : m_fields.Values; } }

        [CyNonSerializable]
        private const int BITS_PER_BYTE = 8;
        [CyNonSerializable]
        public const string XML_ELEMENT = "register";

        uint m_bitWidth;
        internal string ParseError { get; private set; }

        CyDictionary<string, CyRegField> m_fields;

        public CyRegField GetFieldByName(string name)
        {
            CyRegField field;
            // Direct lookup in this register's own fields only.
            return m_fields.TryGetValue(name, out field) ? field : null;
        }

        /// <summary>
        /// Matches a field whose bits, from its low bit (Offset) up through its width, hold
        /// startBit, whichever way round From and To are declared. The first matching field in
        /// dictionary order is returned.
        /// </summary>
        public CyRegField GetFieldByStartBit(int startBit)
        {
            foreach (CyRegField field in m_fields.Values)
            {
                // For a field declared from 7 to 4, Offset is 4 and Width is 4, so start bits 4
                // through 7 match.
                if (startBit >= field.Offset && startBit < field.Offset + field.Width)
                    return field;
            }

            return null;
        }

        /// <summary>
        /// Despite the parameter name, this looks up a field value name in each field in turn and
        /// returns the first match.
        /// </summary>
        public CyRegFieldValue GetFieldValueByName(string fieldName)
        {
            foreach (CyRegField field in m_fields.Values)
            {
                CyRegFieldValue val = field.GetRegFieldValue(fieldName);
                if (val != null) return val;
            }

            return null;
        }

        /// <summary>
        /// Builds the register's reset word from each field's resetVal bit string. The string is
        /// read with its last character as the lowest bit, placed at the field's low bit (Offset),
        /// whichever of From and To that is. For example, an offset of 2 and "101" set bits 2 and
        /// 4, giving 0x14. Any character other than '1' leaves its bit clear.
        /// </summary>
        public uint GetResetValue()
        {
            uint val = 0;
            foreach (CyRegField field in m_fields.Values)
            {
                // Each field starts at its own low bit, and the bits of all fields are ORed into
                // one word, so overlapping fields combine their set bits.
                uint bitVal = 1u << (int)field.Offset;
                // A field with no resetVal string gives a loop count of zero and adds no bits.
                for (int i = field.ResetValue == null ? 0 : field.ResetValue.Length; i > 0; i--)
                {
                    char c = field.ResetValue[i - 1];
                    if (c == '1') val |= bitVal;
                    bitVal <<= 1;
                }
            }

            return val;
        }

        /// <summary>
        /// Clears the field's bits in curVal, then ORs in fieldVal shifted to the field's offset
        /// and masked to its width. For Offset 2 and Width 3 the mask is 0x1C; with curVal 0xFF and
        /// fieldVal 5 this gives 0xE3 | 0x14 = 0xF7. Bits of fieldVal past the field width are
        /// dropped by the mask.
        /// </summary>
        public byte SetField(byte curVal, CyRegField field, byte fieldVal)
        {
            return (byte)((curVal & (byte)~field.Mask) | (((byte)field.Mask) & (fieldVal << (byte)field.Offset)));
        }

        /// <summary>
        /// Same operation with the mask cut to 16 bits, so a field above bit 15 leaves the value
        /// unchanged.
        /// </summary>
        public ushort SetField(ushort curVal, CyRegField field, ushort fieldVal)
        {
            return (ushort)((curVal & (ushort)~field.Mask) | (((ushort)field.Mask) & (fieldVal << (byte)field.Offset)));
        }

        public uint SetField(uint curVal, CyRegField field, uint fieldVal)
        {
            // Full 32-bit form of SetField; the offset is taken as a byte before shifting.
            return (curVal & ~field.Mask) | (field.Mask & (fieldVal << (byte)field.Offset));
        }

        public override void Visit(ICyBlockRegMapVisitor visitor)
        {
            visitor.Visit(this);
        }

        protected CyRegister(CyXmlParser p, XmlReader r, object parent)
            : this()
        {
            ZalroVio.SuppressUnused(p);
            ZalroVio.SuppressUnused(r);
            ZalroVio.SuppressUnused(parent);
        }

        [CyXmlChildAddedHandler]
        public override bool ChildAddedHandler(CyXmlParser p, object child, string childElement)
        {
            // Only field elements are accepted, and each is stored under its name.
            switch (childElement)
            {
                case CyRegField.XML_ELEMENT:
                    CyRegField fld = (CyRegField)child;
                    m_fields.Add(fld.Name, fld);
                    break;

                default:
                    CyXmlParser.AbortParser(((CyBlockRegMap.CyParserContext)p.Context).Reader,
                                            String.Format("Unexpected child element '{0}'.", childElement));
                    return false;
            }
            return true;
        }

        [CyXmlAttrMapper]
        public override bool MapXmlAttribute(CyXmlParser p, XmlReader r)
        {
            switch (r.Name)
            {
                case "name":
                    m_name = r.Value;
                    break;

                // With an alias table, the address is resolved like a memory address, and a
                // failure is stored in ParseError for the parent block to report. Without one, the
                // value must be a strict integer or the parse aborts here.
                case "address":
                    CyBlockRegMap.CyParserContext ctx = (CyBlockRegMap.CyParserContext)p.Context;
                    if (ctx.Aliases != null)
                    {
                        string alias;
                        if (!ctx.Aliases.TryGetValue(r.Value, out alias)) alias = r.Value;

                        CyBlockElement element = ctx.AddressResolver(alias);
                        if (element != null)
                        {
                            m_baseAddr = element.Address;
                        }
                        else if (!CyBasic.ParseUnsignedIntegerStrict(alias, out m_baseAddr))
                        {
                            ParseError = String.Format("invalid address '{0}'", r.Value);
                            m_baseAddr = 0;
                        }
                    }
                    else
                    {
                        if (!CyBasic.ParseUnsignedIntegerStrict(r.Value, out m_baseAddr))
                        {
                            CyXmlParser.AbortParser(r, String.Format("invalid integer '{0}'", r.Value));
                            return false;
                        }
                    }
                    break;

                case "bitWidth":
                    if (!CyBasic.ParseUnsignedIntegerStrict(r.Value, out m_bitWidth))
                    {
                        CyXmlParser.AbortParser(r, String.Format("invalid integer '{0}'", r.Value));
                        return false;
                    }
                    else m_size = (m_bitWidth + BITS_PER_BYTE - 1) / BITS_PER_BYTE;
                    break;

                case "privono_creator":
                    m_allowInclude = ParseXmlBool(r.Value) ? CyAllowInclude.FORCE_DENY : CyAllowInclude.DEFAULT;
                    break;

                case "hidden":
                    m_hidden = ParseXmlBool(r.Value);
                    break;

                case "desc":
                    m_desc = r.Value;
                    break;

                default:
                    CyXmlParser.AbortParser(r, String.Format("Unexpected attribute '{0}'.", r.Name));
                    return false;
            }
            return true;
        }

        [CyXmlCreateHandler, SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        private static object CreateHandler(CyXmlParser p, XmlReader r, object parent)
        {
            return new CyRegister(p, r, parent);
        }
    }

    /// <summary>
    /// A bit field of a register, given by From and To bit numbers in either order, with optional
    /// named values and a reset bit string. It is not a CyBlockElement, but it uses that class's
    /// include setting and XML boolean parsing, and it implements the parser interfaces explicitly.
    /// </summary>
    [Guid("35756C70-98AD-4c10-B8F2-0C5E1B48E1E3"),
    DebuggerDisplay("Name={Name} From={From} To={To} RegFieldValueCount={RegFieldValueCount}"),
    CySerializable,
    CyTypeMapper,
    CyXmlElementName("field"),
    CyXmlChildTypes(typeof(CyRegFieldValue))]
    public class CyRegField : ICyXmlChildAddedHandler, ICyXmlAttrMapper, ICyBlockRegMapVisitable
    {
        protected CyRegField(CyArchiver ar)
        {
            ZalroVio.SuppressUnused(ar);
        }

        /// <summary>
        /// New fields start not hidden, with DEFAULT include, and with no reset string, so they add
        /// nothing to a register's reset value.
        /// </summary>
        public CyRegField(string name, uint from, uint to, CyRegisterAccess access, CyDictionary<string, CyRegFieldValue> values, string desc)
        {
            m_desc = desc;
            m_name = name;
            m_from = from;
            m_to = to;
            m_access = access;
            m_values = values;
            m_hidden = false;
            m_allowInclude = CyBlockElement.CyAllowInclude.DEFAULT;
        }

        /// <summary>
        /// Parser default: read-write access and no name until the "name" attribute is mapped.
        /// </summary>
        protected CyRegField()
            : this(null, 0u, 0u, CyRegisterAccess.RW, new CyDictionary<string, CyRegFieldValue>(), String.Empty)
        { }

        public CyRegField(string name, uint from, uint to, CyRegisterAccess access)
            : this(name, from, to, access, new CyDictionary<string, CyRegFieldValue>(), String.Empty)
        { }

        public string Name { get { return m_name; } }
        public uint From { get { return m_from; } }
        public uint To { get { return m_to; } }
        public string ResetValue { get { return m_reset; } }
        public CyRegisterAccess Access { get { return m_access; } }

        private bool TRMHidden { get { return m_hidden; } }
        /// <summary>
        /// With DEFAULT, the hidden attribute decides. Otherwise only FORCE_ALLOW includes the
        /// field, so FORCE_DENY (set by privono_creator="true") always excludes it.
        /// </summary>
        public bool GenerateInclude
        {
            get 
            {
                if (AllowInclude == CyBlockElement.CyAllowInclude.DEFAULT)
                    return !TRMHidden;

                return AllowInclude == CyBlockElement.CyAllowInclude.FORCE_ALLOW;
            }
        }
        private CyBlockElement.CyAllowInclude AllowInclude { get { return m_allowInclude; } }

        /// <summary>
        /// Offset is the lower of From and Width the inclusive count of bits between them. From 7
        /// and To 4 give Offset 4, Width 4 and Mask 0xF0.
        /// </summary>
        public uint Offset { get { return Math.Min(m_from, m_to); } }
        /// <summary>
        /// The all-ones pattern is built in 64 bits, so a width of 32 gives 0xFFFFFFFF. It is then
        /// cast to uint before shifting, so any bits shifted above bit 31 are lost.
        /// </summary>
        public uint Mask { get { return (uint)((1L << (int)Width) - 1L) << (int)Offset; } }
        public string Desc { get { return m_desc; } }
        public uint Width { get { return m_from >= m_to ? m_from - m_to + 1 : m_to - m_from + 1; } }

        public int RegFieldValueCount { get { return m_values.Count; } }
        /// <summary>
        /// Gives null, not an empty sequence, when no value dictionary is set.
        /// </summary>
        public IEnumerable<CyRegFieldValue> RegFieldValues { get { return m_values == null ? null : m_values.Values; } }

        public CyRegFieldValue GetRegFieldValue(string name)
        {
            CyRegFieldValue val;
            return m_values.TryGetValue(name, out val) ? val : null;
        }

        string m_name;
        uint m_from;
        uint m_to;
        /// <summary>
        /// Stays null until a "resetVal" attribute is read; CyRegister.GetResetValue reads it as a
        /// bit string.
        /// </summary>
        string m_reset;
        CyRegisterAccess m_access;
        CyDictionary<string, CyRegFieldValue> m_values;
        string m_desc;
        bool m_hidden;
        /// <summary>
        /// Uses the block element include setting; GenerateInclude reads it together with the
        /// hidden flag.
        /// </summary>
        protected CyBlockElement.CyAllowInclude m_allowInclude;

        [CyNonSerializable]
        public const string XML_ELEMENT = "field";

        protected CyRegField(CyXmlParser p, XmlReader r, object parent)
            : this()
        {
            ZalroVio.SuppressUnused(p);
            ZalroVio.SuppressUnused(r);
            ZalroVio.SuppressUnused(parent);
        }

        [CyXmlChildAddedHandler]
        bool ICyXmlChildAddedHandler.ChildAddedHandler(CyXmlParser p, object child, string childElement)
        {
            // Only value elements are accepted, and each is stored under its name.
            switch (childElement)
            {
                case CyRegFieldValue.XML_ELEMENT:
                    CyRegFieldValue val = (CyRegFieldValue)child;
                    m_values.Add(val.Name, val);
                    break;

                default:
                    CyXmlParser.AbortParser(((CyBlockRegMap.CyParserContext)p.Context).Reader,
                                            String.Format("Unexpected child element '{0}'.", childElement));
                    return false;
            }
            return true;
        }

        [CyXmlAttrMapper]
        bool ICyXmlAttrMapper.MapXmlAttribute(CyXmlParser p, XmlReader r)
        {
            switch (r.Name)
            {
                // From and To must be strict unsigned integers; either order is allowed because
                // Offset and Width handle both.
                case "from":
                    if (!CyBasic.ParseUnsignedIntegerStrict(r.Value, out m_from))
                    {
                        CyXmlParser.AbortParser(r, String.Format("invalid integer '{0}'", r.Value));
                        return false;
                    }
                    break;

                case "to":
                    if (!CyBasic.ParseUnsignedIntegerStrict(r.Value, out m_to))
                    {
                        CyXmlParser.AbortParser(r, String.Format("invalid integer '{0}'", r.Value));
                        return false;
                    }
                    break;

                case "name":
                    m_name = r.Value;
                    break;

                case "desc":
                    m_desc = r.Value;
                    break;

                case "resetVal":
                    // Stored as written; its characters are read later as bits, last character
                    // lowest.
                    m_reset = r.Value;
                    break;

                case "privono_creator":
                    m_allowInclude = CyBlockElement.ParseXmlBool(r.Value) ? CyBlockElement.CyAllowInclude.FORCE_DENY : CyBlockElement.CyAllowInclude.DEFAULT;
                    break;

                case "hidden":
                    m_hidden = CyBlockElement.ParseXmlBool(r.Value);
                    break;

                case "access":
                    // Access names are matched exactly and case-sensitively against the listed
                    // spellings; any other value calls AbortParser.
                    switch (r.Value)
                    {
                        case "R": m_access = CyRegisterAccess.R; break;
                        case "W": m_access = CyRegisterAccess.W; break;
                        case "RW": m_access = CyRegisterAccess.RW; break;
                        case "RCLR": m_access = CyRegisterAccess.RCLR; break;
                        case "RCLRW": m_access = CyRegisterAccess.RCLRW; break;
                        case "RWCLR": m_access = CyRegisterAccess.RWCLR; break;
                        case "RWOCLR": m_access = CyRegisterAccess.RWOCLR; break;
                        case "RWOSET": m_access = CyRegisterAccess.RWOSET; break;
                        case "RWZCLR": m_access = CyRegisterAccess.RWZCLR; break;

                        default:
                            CyXmlParser.AbortParser(r, String.Format("unrecognized access '{0}'", r.Value));
                            break;
                    }
                    break;

                default:
                    CyXmlParser.AbortParser(r, String.Format("Unexpected attribute '{0}'.", r.Name));
                    return false;
            }
            return true;
        }

        [CyXmlCreateHandler, SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        private static object CreateHandler(CyXmlParser p, XmlReader r, object parent)
        {
            return new CyRegField(p, r, parent);
        }

        public void Visit(ICyBlockRegMapVisitor visitor)
        {
            // Double dispatch: the visitor's overload for CyRegField handles the field.
            visitor.Visit(this);
        }
    }
}
