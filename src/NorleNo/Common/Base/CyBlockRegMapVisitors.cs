/*
 * Models the named values of a register field and walks a register map with visitors: each map
 * element's Visit calls back visitor.Visit(this), so the overload for its own type runs. The
 * abstract walker descends from the map through blocks, their elements, register fields and field
 * values. Subclasses override the overloads they need and call the base overload to keep
 * descending. The short-name visitor gathers registers and memories during the walk and names them
 * afterwards. The XML, SVD and DDF visitors write output as they go, and a small generator writes
 * C #define lines.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using System.Xml;

namespace NorleNo.Common.Base
{
    /// <summary>
    /// A named value of a register field (element "value": name, value, desc).
    /// </summary>
    [Guid("947E922D-A35E-479E-910D-10607351C859"),
    DebuggerDisplay("Name={Name} Value={Value}"),
    CySerializable,
    CyTypeMapper,
    CyXmlElementName("value")]
    public class CyRegFieldValue : ICyXmlAttrMapper, ICyBlockRegMapVisitable
    {
        /// <summary>
        /// Element name used when the XML visitor writes a value back out.
        /// </summary>
        [CyNonSerializable]
        public const string XML_ELEMENT = "value";

        /// <summary>
        /// Set either by the three-argument constructor or, during parsing, by MapXmlAttribute.
        /// </summary>
        private string m_name;
        private string m_value;
        private string m_desc;

        /// <summary>
        /// Leaves all three fields null; the archiver argument is not read.
        /// </summary>
        protected CyRegFieldValue(CyArchiver ar)
        {
            ZalroVio.SuppressUnused(ar);
        }

        public CyRegFieldValue(string name, string value, string desc)
        {
            m_name = name;
            m_value = value;
            m_desc = desc;
        }

        /// <summary>
        /// Starts with name and value null and desc empty, so a value element missing one of these
        /// attributes keeps that default.
        /// </summary>
        protected CyRegFieldValue(CyXmlParser p, XmlReader r, object parent)
            : this(null, null, string.Empty)
        {
            ZalroVio.SuppressUnused(p);
            ZalroVio.SuppressUnused(r);
            ZalroVio.SuppressUnused(parent);
        }

        public string Name { get { return m_name; } }

        /// <summary>
        /// The value as written in the map (a number, usually binary or hexadecimal text).
        /// </summary>
        public string Value { get { return m_value; } }
        public string Desc { get { return m_desc; } }

        /// <summary>
        /// Returns true for a known attribute; an unknown one aborts the parser with its name and
        /// returns false.
        /// </summary>
        [CyXmlAttrMapper]
        bool ICyXmlAttrMapper.MapXmlAttribute(CyXmlParser p, XmlReader r)
        {
            switch (r.Name)
            {
                case "name": m_name = r.Value; break;
                case "value": m_value = r.Value; break;
                case "desc": m_desc = r.Value; break;
                // Attribute names match case-sensitively, so "Name" would reach this branch.
                default:
                    CyXmlParser.AbortParser(r, String.Format("Unexpected attribute '{0}'.", r.Name));
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Builds the starting instance through the parser constructor; its attributes are then
        /// mapped one by one.
        /// </summary>
        [CyXmlCreateHandler, SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        private static object CreateHandler(CyXmlParser p, XmlReader r, object parent)
        {
            return new CyRegFieldValue(p, r, parent);
        }

        /// <summary>
        /// Passing this selects the CyRegFieldValue overload of the visitor, which is a leaf in the
        /// walker.
        /// </summary>
        public void Visit(ICyBlockRegMapVisitor visitor)
        {
            visitor.Visit(this);
        }
    }

    /// <summary>
    /// Walks a whole register map: every block, register, field, value and memory in order.
    /// Subclasses act on the elements they care about.
    /// </summary>
    internal abstract class CyBlockRegMapWalker : ICyBlockRegMapVisitor
    {
        /// <summary>
        /// The map that Run starts from; the walk itself never changes which map is used.
        /// </summary>
        protected readonly CyBlockRegMap m_map;

        protected CyBlockRegMapWalker(CyBlockRegMap map)
        {
            m_map = map;
        }

        /// <summary>
        /// Subclasses override this to write a header before the walk or to post-process after it.
        /// </summary>
        public virtual void Run()
        {
            m_map.Visit(this);
        }

        /// <summary>
        /// Each block's own Visit chooses the matching overload, so blocks reach
        /// Visit(CyBlockInst).
        /// </summary>
        public virtual void Visit(CyBlockRegMap blockRegMap)
        {
            foreach (CyBlockInst b in blockRegMap.Blocks)
            {
                b.Visit(this);
            }
        }

        public virtual void Visit(CyBlockInst blockInst)
        {
            foreach (CyBlockElement e in blockInst.Elements)
            {
                e.Visit(this);
            }
        }

        /// <summary>
        /// A null Fields list is walked as empty rather than throwing.
        /// </summary>
        public virtual void Visit(CyRegister register)
        {
            foreach (CyRegField f in register.Fields ?? new CyRegField[0])
            {
                f.Visit(this);
            }
        }

        /// <summary>
        /// A null value list is walked as empty, like register fields above.
        /// </summary>
        public virtual void Visit(CyRegField regField)
        {
            foreach (CyRegFieldValue v in regField.RegFieldValues ?? new CyRegFieldValue[0])
            {
                v.Visit(this);
            }
        }

        /// <summary>
        /// Leaves by default: values and memories have no children to descend into.
        /// </summary>
        public virtual void Visit(CyRegFieldValue regFieldValue)
        {
        }

        public virtual void Visit(CyMemory memory)
        {
        }

        /// <summary>
        /// Always eight uppercase hex digits, e.g. 4096 gives "0x00001000".
        /// </summary>
        protected static string Hex(uint value)
        {
            return "0x" + value.ToString("X8", CultureInfo.InvariantCulture);
        }
    }

    /// <summary>
    /// Gives every register and memory the shortest name that no other one has: the last parts
    /// of its full name (split at '_'), adding parts until it is unique.
    /// </summary>
    internal class CyBlockRegMapShortNameVisitor : CyBlockRegMapWalker
    {
        /// <summary>
        /// Registers and memories in walk order, filled by the Visit overrides below while base.Run
        /// walks the map.
        /// </summary>
        private readonly List<CyBlockElement> m_elements = new List<CyBlockElement>();

        public CyBlockRegMapShortNameVisitor(CyBlockRegMap map) : base(map) { }

        /// <summary>
        /// Two passes are needed because uniqueness is only known once every element's suffixes are
        /// counted. Example: CPU_CTL, DMA_CTL and CPU_STATUS give CTL a count of 2, so the first
        /// two keep their full names and the third becomes STATUS.
        /// </summary>
        public override void Run()
        {
            base.Run();
            // Ordinal, so names differing only in case count as different.
            Dictionary<string, int> counts = new Dictionary<string, int>(StringComparer.Ordinal);
            foreach (CyBlockElement e in m_elements)
            {
                foreach (string candidate in Candidates(e.FullName))
                {
                    int n;
                    // A missing key leaves n at 0, so the first sighting stores 1.
                    counts.TryGetValue(candidate, out n);
                    counts[candidate] = n + 1;
                }
            }
            // Names already handed out; a unique suffix is still skipped if it was taken earlier
            // in this pass.
            HashSet<string> taken = new HashSet<string>(StringComparer.Ordinal);
            foreach (CyBlockElement e in m_elements)
            {
                // Fallback when no suffix is unique, e.g. two elements with identical full names;
                // it is kept even if already taken.
                string chosen = e.FullName;
                foreach (string candidate in Candidates(e.FullName))
                {
                    // Suffixes come shortest first, so the first match is the shortest unique
                    // name.
                    if (counts[candidate] == 1 && !taken.Contains(candidate))
                    {
                        chosen = candidate;
                        break;
                    }
                }
                taken.Add(chosen);
                e.ShortName = chosen;
            }
        }

        /// <summary>
        /// Yields suffixes of whole parts, shortest first: "A_B_C" gives "C", "B_C", "A_B_C". It is
        /// lazy and recomputed in each pass.
        /// </summary>
        private static IEnumerable<string> Candidates(string fullName)
        {
            string[] parts = fullName.Split('_');
            for (int k = 1; k <= parts.Length; k++)
            {
                yield return string.Join("_", parts, parts.Length - k, k);
            }
        }

        /// <summary>
        /// Does not call base, so register fields are not walked by this visitor.
        /// </summary>
        public override void Visit(CyRegister register)
        {
            m_elements.Add(register);
        }

        public override void Visit(CyMemory memory)
        {
            m_elements.Add(memory);
        }
    }

    /// <summary>
    /// Writes the map back in the register map XML format it is read from.
    /// </summary>
    internal class CyBlockRegMapXmlGenVisitor : CyBlockRegMapWalker
    {
        /// <summary>
        /// Each override opens its element, writes attributes, calls base so children nest inside,
        /// and then closes the element.
        /// </summary>
        private readonly XmlWriter m_writer;

        public CyBlockRegMapXmlGenVisitor(CyBlockRegMap map, XmlWriter writer) : base(map)
        {
            m_writer = writer;
        }

        /// <summary>
        /// The map's element wraps all blocks, so every later write lands inside it.
        /// </summary>
        public override void Visit(CyBlockRegMap blockRegMap)
        {
            m_writer.WriteStartElement(CyBlockRegMap.XML_ELEMENT_NAME);
            base.Visit(blockRegMap);
            m_writer.WriteEndElement();
        }

        public override void Visit(CyBlockInst blockInst)
        {
            m_writer.WriteStartElement("block");
            m_writer.WriteAttributeString("name", blockInst.Name);
            // Addresses and sizes are written through Hex; a null desc is written as an empty
            // attribute.
            m_writer.WriteAttributeString("BASE", Hex(blockInst.Address));
            m_writer.WriteAttributeString("SIZE", Hex(blockInst.Size));
            m_writer.WriteAttributeString("desc", blockInst.Desc ?? string.Empty);
            m_writer.WriteAttributeString("visible", blockInst.Visible ? "true" : "false");
            m_writer.WriteAttributeString("hidden", blockInst.Hidden ? "true" : "false");
            base.Visit(blockInst);
            m_writer.WriteEndElement();
        }

        public override void Visit(CyRegister register)
        {
            m_writer.WriteStartElement("register");
            m_writer.WriteAttributeString("name", register.Name);
            m_writer.WriteAttributeString("address", Hex(register.Address));
            m_writer.WriteAttributeString("bitWidth", register.BitWidth.ToString(CultureInfo.InvariantCulture));
            m_writer.WriteAttributeString("desc", register.Desc ?? string.Empty);
            m_writer.WriteAttributeString("hidden", register.Hidden ? "true" : "false");
            base.Visit(register);
            m_writer.WriteEndElement();
        }

        public override void Visit(CyRegField regField)
        {
            m_writer.WriteStartElement("field");
            m_writer.WriteAttributeString("name", regField.Name);
            m_writer.WriteAttributeString("from", regField.From.ToString(CultureInfo.InvariantCulture));
            m_writer.WriteAttributeString("to", regField.To.ToString(CultureInfo.InvariantCulture));
            // The access enum is written by its member name.
            m_writer.WriteAttributeString("access", regField.Access.ToString());
            // resetVal is left out entirely when null, instead of being written empty.
            if (regField.ResetValue != null)
            {
                m_writer.WriteAttributeString("resetVal", regField.ResetValue);
            }
            m_writer.WriteAttributeString("desc", regField.Desc ?? string.Empty);
            base.Visit(regField);
            m_writer.WriteEndElement();
        }

        public override void Visit(CyRegFieldValue regFieldValue)
        {
            m_writer.WriteStartElement(CyRegFieldValue.XML_ELEMENT);
            m_writer.WriteAttributeString("name", regFieldValue.Name);
            m_writer.WriteAttributeString("value", regFieldValue.Value ?? string.Empty);
            m_writer.WriteAttributeString("desc", regFieldValue.Desc ?? string.Empty);
            m_writer.WriteEndElement();
        }

        public override void Visit(CyMemory memory)
        {
            m_writer.WriteStartElement("memory");
            m_writer.WriteAttributeString("name", memory.Name);
            m_writer.WriteAttributeString("address", Hex(memory.Address));
            m_writer.WriteAttributeString("size", Hex(memory.Size));
            m_writer.WriteAttributeString("bitWidth", memory.BitWidth.ToString(CultureInfo.InvariantCulture));
            m_writer.WriteAttributeString("desc", memory.Desc ?? string.Empty);
            m_writer.WriteEndElement();
        }
    }

    /// <summary>
    /// Writes the map as a CMSIS system view description: one peripheral for each visible
    /// top-level block, with the included registers and fields below it.
    /// </summary>
    internal class CyBlockRegMapSvdGenVisitor : CyBlockRegMapWalker
    {
        /// <summary>
        /// The output needs the peripheral's base address and the current nesting, which are
        /// tracked in the fields below.
        /// </summary>
        private readonly XmlWriter m_writer;
        private readonly string m_deviceName;
        private readonly string m_deviceDesc;
        /// <summary>
        /// Address of the open top-level block; register offsets are taken relative to it.
        /// </summary>
        private uint m_peripheralBase;
        /// <summary>
        /// Number of included blocks currently open; 0 means no peripheral is open.
        /// </summary>
        private int m_depth;

        public CyBlockRegMapSvdGenVisitor(CyBlockRegMap map, XmlWriter writer, string deviceName, string deviceDesc) : base(map)
        {
            m_writer = writer;
            m_deviceName = deviceName;
            m_deviceDesc = deviceDesc;
        }

        /// <summary>
        /// Writes fixed device properties (8-bit address units, 32-bit width); a null description
        /// falls back to the device name.
        /// </summary>
        public override void Visit(CyBlockRegMap blockRegMap)
        {
            m_writer.WriteStartElement("device");
            m_writer.WriteElementString("name", m_deviceName);
            m_writer.WriteElementString("version", "1.0");
            m_writer.WriteElementString("description", m_deviceDesc ?? m_deviceName);
            m_writer.WriteElementString("addressUnitBits", "8");
            m_writer.WriteElementString("width", "32");
            m_writer.WriteStartElement("peripherals");
            base.Visit(blockRegMap);
            m_writer.WriteEndElement();
            m_writer.WriteEndElement();
        }

        /// <summary>
        /// A block that is not visible or not included is skipped together with everything under
        /// it.
        /// </summary>
        public override void Visit(CyBlockInst blockInst)
        {
            if (!blockInst.Visible || !blockInst.GenerateInclude)
            {
                return;
            }
            // Only a block reached at depth 0 opens a peripheral; included blocks nested deeper
            // add their registers to the enclosing peripheral.
            bool top = m_depth == 0;
            if (top)
            {
                m_peripheralBase = blockInst.Address;
                m_writer.WriteStartElement("peripheral");
                m_writer.WriteElementString("name", blockInst.FullName);
                m_writer.WriteElementString("description", string.IsNullOrEmpty(blockInst.Desc) ? blockInst.FullName : blockInst.Desc);
                m_writer.WriteElementString("baseAddress", Hex(blockInst.Address));
                m_writer.WriteStartElement("addressBlock");
                m_writer.WriteElementString("offset", "0");
                m_writer.WriteElementString("size", Hex(blockInst.Size));
                m_writer.WriteElementString("usage", "registers");
                m_writer.WriteEndElement();
                m_writer.WriteStartElement("registers");
            }
            // Raising depth around the base call lets nested blocks and registers see that a
            // peripheral is open.
            m_depth++;
            base.Visit(blockInst);
            m_depth--;
            if (top)
            {
                m_writer.WriteEndElement();
                m_writer.WriteEndElement();
            }
        }

        /// <summary>
        /// Registers reached while no peripheral is open, or not included, are skipped along with
        /// their fields.
        /// </summary>
        public override void Visit(CyRegister register)
        {
            if (m_depth == 0 || !register.GenerateInclude)
            {
                return;
            }
            m_writer.WriteStartElement("register");
            m_writer.WriteElementString("name", register.FullName);
            m_writer.WriteElementString("description", string.IsNullOrEmpty(register.Desc) ? register.FullName : register.Desc);
            // Offset from the peripheral base, e.g. 0x40001010 minus 0x40001000 gives 0x00000010.
            m_writer.WriteElementString("addressOffset", Hex(register.Address - m_peripheralBase));
            m_writer.WriteElementString("size", register.BitWidth.ToString(CultureInfo.InvariantCulture));
            m_writer.WriteElementString("resetValue", Hex(register.GetResetValue()));
            m_writer.WriteStartElement("fields");
            base.Visit(register);
            m_writer.WriteEndElement();
            m_writer.WriteEndElement();
        }

        /// <summary>
        /// Fields of a written register appear inside its fields element; excluded fields are
        /// skipped.
        /// </summary>
        public override void Visit(CyRegField regField)
        {
            if (!regField.GenerateInclude)
            {
                return;
            }
            m_writer.WriteStartElement("field");
            m_writer.WriteElementString("name", regField.Name);
            m_writer.WriteElementString("description", string.IsNullOrEmpty(regField.Desc) ? regField.Name : regField.Desc);
            m_writer.WriteElementString("bitOffset", regField.Offset.ToString(CultureInfo.InvariantCulture));
            m_writer.WriteElementString("bitWidth", regField.Width.ToString(CultureInfo.InvariantCulture));
            m_writer.WriteElementString("access", SvdAccess(regField.Access));
            m_writer.WriteEndElement();
        }

        /// <summary>
        /// R and RCLR map to read-only and W to write-only; every other access value becomes
        /// read-write.
        /// </summary>
        private static string SvdAccess(CyRegisterAccess access)
        {
            switch (access)
            {
                case CyRegisterAccess.R:
                case CyRegisterAccess.RCLR:
                    return "read-only";
                case CyRegisterAccess.W:
                    return "write-only";
                default:
                    return "read-write";
            }
        }
    }

    /// <summary>
    /// Writes the map as a device description for the IAR debugger: the registers and their
    /// fields as special function registers, and the given memories.
    /// </summary>
    internal class CyBlockRegMapDDFGenVisitor : CyBlockRegMapWalker
    {
        /// <summary>
        /// Lines go straight to the stream; Run flushes it at the end.
        /// </summary>
        private readonly StreamWriter m_writer;
        private readonly string m_deviceName;
        private readonly IEnumerable<CyBlockInst> m_virtualMemories;
        /// <summary>
        /// Register whose fields are being written; set only for included registers, whose fields
        /// are the only ones visited.
        /// </summary>
        private CyRegister m_register;

        public CyBlockRegMapDDFGenVisitor(CyBlockRegMap map, StreamWriter writer, string deviceName, IEnumerable<CyBlockInst> virtualMemories)
            : base(map)
        {
            m_writer = writer;
            m_deviceName = deviceName;
            m_virtualMemories = virtualMemories;
        }

        /// <summary>
        /// The [Memory] section is written before the walk and [Sfr] is then filled by it, so the
        /// order of these writes is the file's layout.
        /// </summary>
        public override void Run()
        {
            m_writer.WriteLine(";; Device description for {0}", m_deviceName);
            m_writer.WriteLine();
            m_writer.WriteLine("[Memory]");
            foreach (CyBlockInst mem in m_virtualMemories ?? new CyBlockInst[0])
            {
                // The end address is inclusive: address 0x20000000 with size 0x1000 ends at
                // 0x20000FFF, and size 0 is treated as one byte.
                m_writer.WriteLine("Memory = {0}, Memory, {1}, {2}, RW", mem.FullName, Hex(mem.Address),
                    Hex(mem.Address + Math.Max(mem.Size, 1u) - 1u));
            }
            m_writer.WriteLine();
            m_writer.WriteLine("[Sfr]");
            base.Run();
            m_writer.Flush();
        }

        /// <summary>
        /// Blocks that are hidden or not included are not descended into, so none of their
        /// registers are written.
        /// </summary>
        public override void Visit(CyBlockInst blockInst)
        {
            if (blockInst.Visible && blockInst.GenerateInclude)
            {
                base.Visit(blockInst);
            }
        }

        public override void Visit(CyRegister register)
        {
            if (!register.GenerateInclude)
            {
                return;
            }
            m_register = register;
            // Rounds the bit width up to whole bytes: 12 bits gives 2, 32 gives 4.
            uint bytes = (register.BitWidth + 7) / 8;
            m_writer.WriteLine("sfr = \"{0}\", \"Memory\", {1}, {2}, base=16", register.FullName, Hex(register.Address), bytes);
            base.Visit(register);
        }

        /// <summary>
        /// Skips excluded fields and any field reached before a register has been recorded.
        /// </summary>
        public override void Visit(CyRegField regField)
        {
            if (!regField.GenerateInclude || m_register == null)
            {
                return;
            }
            // A field is written as its register's address and byte size with a bit range: offset
            // 4 and width 3 give bitRange=4-6.
            uint bytes = (m_register.BitWidth + 7) / 8;
            m_writer.WriteLine("sfr = \"{0}.{1}\", \"Memory\", {2}, {3}, base=16, bitRange={4}-{5}", m_register.FullName, regField.Name,
                Hex(m_register.Address), bytes, regField.Offset, regField.Offset + regField.Width - 1);
        }
    }

    /// <summary>
    /// Writes the defines of a C header.
    /// </summary>
    public class CyIncludeFileGenerator
    {
        /// <summary>
        /// Writes one line per define to the given writer.
        /// </summary>
        private readonly TextWriter m_writer;

        public CyIncludeFileGenerator(TextWriter writer)
        {
            m_writer = writer;
        }

        /// <summary>
        /// Writes the value text exactly as given, so any suffix or parentheses must already be in
        /// it.
        /// </summary>
        public void GenerateDefine(string name, string value)
        {
            m_writer.WriteLine("#define {0} {1}", name, value);
        }

        /// <summary>
        /// Formats as eight hex digits with a u suffix: 255 gives "#define NAME 0x000000FFu".
        /// </summary>
        public void GenerateDefine(string name, uint value)
        {
            m_writer.WriteLine("#define {0} 0x{1:X8}u", name, value);
        }
    }
}
