/*
 * Holds the top level of a register map as blocks keyed by name, and provides loading, saving,
 * lookup and output generation over it. Maps come either from XML or from a binary V2 archive via
 * Deserialize. For XML, ParseInternal checks for the schema file, runs CyXmlParser with a
 * CyParserContext, then generates short names. Serialize writes the same archive format that
 * Deserialize reads. Lookups by name, define or address recurse into blocks, treating blocks whose
 * GenerateName is false as transparent containers. XML, SVD and DDF output and short-name
 * assignment each build a visitor over the map and run it.
 */
namespace NorleNo.Common.Base
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Globalization;
    using System.IO;
    using System.Runtime.InteropServices;
    using System.Text;
    using System.Xml;
    using System.Xml.Schema;

    [DebuggerDisplay("BlockCount={BlockCount}")]
    [Guid("FAB7CE90-9AD1-46b7-87A6-3CED57A2F74C")]
    [CyTypeMapper]
    [CyXmlElementName("blockRegMap")]
    [CySerializable]
    [CyXmlChildTypes(new Type[] { typeof(CyBlockInst) })]
    [CyXmlUseDefaultAttrMapper]
    public class CyBlockRegMap : ICyXmlChildAddedHandler, ICyBlockContainer, ICyBlockRegMapVisitable
    {
        [CyNonSerializable]
        public const string XML_ELEMENT_NAME = "blockRegMap";
        [CyNonSerializable]
        public const int DEFAULT_VERSION = 1;
        private readonly int m_version;
        // Blocks keyed by their Name; both AddSubBlock and the XML child handler insert here, so
        // names must be unique at this level.
        private CyDictionary<string, CyBlockInst> m_blocks;

        protected CyBlockRegMap(CyArchiver ar)
        {
            ZalroVio.SuppressUnused(ar);
        }

        // Starts an empty map at DEFAULT_VERSION, which is 1.
        public CyBlockRegMap() : this(1, new CyDictionary<string, CyBlockInst>())
        {
        }

        public CyBlockRegMap(int version, CyDictionary<string, CyBlockInst> blocks)
        {
            this.m_blocks = blocks;
            this.m_version = version;
        }

        // Reached through CreateHandler when the parser meets the root element; the map starts
        // empty, and blocks are added only through ChildAddedHandler.
        private CyBlockRegMap(CyXmlParser p, XmlReader r, object parent) : this()
        {
            ZalroVio.SuppressUnused(p);
            ZalroVio.SuppressUnused(r);
            ZalroVio.SuppressUnused(parent);
        }

        [CyXmlCreateHandler]
        private static object CreateHandler(CyXmlParser p, XmlReader r, object parent) =>
            new CyBlockRegMap(p, r, parent);

        // Reads a map from a binary V2 archive. On any exception the error is returned as a CyErr
        // and regMap is set to null, so callers must check the result before using the map. The
        // stream is not closed here.
        public static CyErr Deserialize(Stream s, out CyBlockRegMap regMap)
        {
            CyErr cyOk = CyErr.Ok;
            try
            {
                CyArchiver archiver = new CyArchiver(s, CyArchiveType.BINARY_V2);
                archiver.BeginSession();
                regMap = (CyBlockRegMap) archiver.Deserialize();
                archiver.EndSession();
            }
            catch (Exception exception)
            {
                cyOk = new CyErr(exception);
                regMap = null;
            }
            return cyOk;
        }

        // FileMode.Create replaces an existing file. Any failure, including opening the file,
        // comes back as a CyErr rather than an exception. The archive type matches the one
        // Deserialize reads.
        public CyErr Serialize(string file)
        {
            CyErr cyOk = CyErr.Ok;
            try
            {
                using (Stream stream = new FileStream(file, FileMode.Create, FileAccess.Write))
                {
                    CyArchiver archiver = new CyArchiver(stream, CyArchiveType.BINARY_V2);
                    archiver.BeginSession();
                    archiver.Serialize(this);
                    archiver.EndSession();
                }
            }
            catch (Exception exception)
            {
                cyOk = new CyErr(exception);
            }
            return cyOk;
        }

        public void Visit(ICyBlockRegMapVisitor visitor)
        {
            visitor.Visit(this);
        }

        // Adds a block under its Name; an ArgumentException from the insert, such as one for a
        // duplicate name, is returned as a CyErr instead of propagating.
        public CyErr AddSubBlock(CyBlockInst subBlock)
        {
            try
            {
                this.m_blocks.Add(subBlock.Name, subBlock);
                return CyErr.Ok;
            }
            catch (ArgumentException exception)
            {
                return new CyErr(exception);
            }
        }

        [CyXmlChildAddedHandler]
        bool ICyXmlChildAddedHandler.ChildAddedHandler(CyXmlParser p, object child, string childElement)
        {
            string str = childElement;
            // Only "block" children are accepted; any other child element aborts the parse through
            // the reader held in the parser context.
            if ((str != null) && (str == "block"))
            {
                CyBlockInst block = (CyBlockInst) child;
                this.m_blocks.Add(block.Name, block);
            }
            else
            {
                CyXmlParser.AbortParser(((CyParserContext) p.Context).Reader, string.Format("Unexpected child element '{0}'.", childElement));
                return false;
            }
            return true;
        }

        // Lazily flattens a list of elements. Non-block elements and blocks with GenerateName set
        // pass through unchanged, while a block without a generated name is replaced by its own
        // flattened contents, recursively. For an unnamed block holding named block B and register
        // R, the output is B then R.
        internal static IEnumerable<CyBlockElement> FlattenAnonBlocks<T>(IEnumerable<T> elements) where T: CyBlockElement
        {
            foreach (T element in elements)
            {
                CyBlockInst block = element as CyBlockInst;
                if (block == null)
                {
                    yield return element;
                    continue;
                }
                if (block.GenerateName)
                {
                    yield return block;
                    continue;
                }
                foreach (CyBlockElement subElem in FlattenAnonBlocks<CyBlockElement>(block.Elements))
                {
                    yield return subElem;
                }
            }
        }

        // Tries the exact key first. On a miss it asks each unnamed block in turn and stops at the
        // first hit; named blocks are not searched into here.
        public CyBlockInst GetBlockByName(string name)
        {
            CyBlockInst instance;
            if (!this.m_blocks.TryGetValue(name, out instance))
            {
                foreach (CyBlockInst inst2 in this.m_blocks.Values)
                {
                    if (inst2.GenerateName)
                    {
                        continue;
                    }
                    instance = inst2.GetBlockByName(name);
                    if (instance != null)
                    {
                        break;
                    }
                }
            }
            return instance;
        }

        // Strips a define prefix before the full-name lookup: "CYDEV_USB_BASE" becomes "USB",
        // "CYREG_USB_CR0" becomes "USB_CR0", and a name with neither prefix is used as given. The
        // _BASE suffix is removed only after a CYDEV_ prefix.
        public CyBlockElement GetElementByDefineAddress(string fullName)
        {
            if (fullName.StartsWith("CYDEV_", StringComparison.Ordinal))
            {
                fullName = fullName.Substring("CYDEV_".Length);
                if (fullName.EndsWith("_BASE", StringComparison.Ordinal))
                {
                    fullName = fullName.Substring(0, fullName.Length - "_BASE".Length);
                }
            }
            else if (fullName.StartsWith("CYREG_", StringComparison.Ordinal))
            {
                fullName = fullName.Substring("CYREG_".Length);
            }
            return this.GetElementByFullName(fullName);
        }

        // A named block is searched only when the target starts with its FullName, which prunes
        // whole subtrees: for block "USB", a search for "I2C_CR0" skips it. Unnamed blocks are
        // always searched, and the first match in iteration order wins.
        public CyBlockElement GetElementByFullName(string fullName)
        {
            foreach (CyBlockInst local in this.m_blocks.Values)
            {
                if (local.FullName == fullName)
                {
                    return local;
                }
                if (local.GenerateName && !fullName.StartsWith(local.FullName, StringComparison.Ordinal))
                {
                    continue;
                }
                CyBlockElement elementByFullName = local.GetElementByFullName(fullName);
                if (elementByFullName != null)
                {
                    return elementByFullName;
                }
            }
            return null;
        }

        // With stopAtBlock true, a block whose address equals the target is returned itself. With
        // false, the search goes on inside that block to find a non-block element at the address.
        public CyBlockElement GetElementByAddress(uint address, bool stopAtBlock) =>
            GetElementByAddressRecursive<CyBlockInst>(this.m_blocks.Values, address, stopAtBlock);

        // Walks the flattened elements in order. An exact address match is taken when it is a
        // non-block element or stopAtBlock allows blocks; otherwise a block whose range holds the
        // address is searched recursively. For a block at 0x100 of size 0x10, the range check
        // passes for 0x100 through 0x110. A containing block whose search finds nothing lets the
        // loop move on to the next element.
        private static CyBlockElement GetElementByAddressRecursive<T>(IEnumerable<T> elements, uint address, bool stopAtBlock) where T: CyBlockElement
        {
            CyBlockElement element = null;
            foreach (CyBlockElement element2 in FlattenAnonBlocks<T>(elements))
            {
                CyBlockInst inst = element2 as CyBlockInst;
                if ((element2.Address == address) && (stopAtBlock || (inst == null)))
                {
                    element = element2;
                }
                else if ((inst != null) && (inst.Address <= address) && ((inst.Address + inst.Size) >= address))
                {
                    element = GetElementByAddressRecursive<CyBlockElement>(inst.Elements, address, stopAtBlock);
                }
                if (element != null)
                {
                    break;
                }
            }
            return element;
        }

        // Builds a short-name visitor over this map and runs it; ParseInternal calls this after
        // each successful load.
        public void GenerateShortNames()
        {
            CyBlockRegMapShortNameVisitor visitor = new CyBlockRegMapShortNameVisitor(this);
            visitor.Run();
        }

        public void GenerateXML(string filename)
        {
            // UTF8Encoding(false) writes UTF-8 without a byte order mark.
            XmlWriterSettings settings = new XmlWriterSettings {
                Encoding = new UTF8Encoding(false)
            };
            using (XmlWriter writer = XmlWriter.Create(filename, settings))
            {
                this.GenerateXML(writer);
            }
        }

        public void GenerateXML(XmlWriter writer)
        {
            CyBlockRegMapXmlGenVisitor visitor = new CyBlockRegMapXmlGenVisitor(this, writer);
            visitor.Run();
        }

        public void GenerateSVD(XmlWriter writer, string deviceName, string deviceDesc)
        {
            CyBlockRegMapSvdGenVisitor visitor = new CyBlockRegMapSvdGenVisitor(this, writer, deviceName, deviceDesc);
            visitor.Run();
        }

        public void GenerateDDF(StreamWriter writer, string deviceName, IEnumerable<CyBlockInst> virtualMemories)
        {
            CyBlockRegMapDDFGenVisitor visitor = new CyBlockRegMapDDFGenVisitor(this, writer, deviceName, virtualMemories);
            visitor.Run();
        }

        // Reads NAME=VALUE lines and appends one CyHeaderDefine per line to extraContents, which
        // is not cleared first. Each line is split at its first '=' only, so "A=B=C" gives name
        // "A" and value "B=C". Lines without '=' are skipped.
        public static CyErr LoadRegisterAliases(string filename, IList<CyHeaderDefine> extraContents)
        {
            try
            {
                char[] separator = new char[] { '=' };
                using (Stream stream = CyDataFile.ReadFile(filename, out CyErr erra))
                {
                    int num;
                    // A file that cannot be opened is reported through the current message manager
                    // and its error returned; an IOException during reading is reported the same
                    // way.
                    if (erra.IsNotOk)
                    {
                        bse.UnableToOpenFileForRead(CyApp.CurrentMsgMgr, filename, "");
                        return erra;
                    }
                    using (StreamReader reader = new StreamReader(stream))
                    {
                        for (num = 1; reader.ReadLine() is string str; num++)
                        {
                            string[] strArray = str.Split(separator, 2);
                            if (strArray.Length == 2)
                            {
                                uint number;
                                string name = strArray[0];
                                string valueText = strArray[1];
                                // The value is tried as decimal first, then as hex after a 0x or
                                // 0X prefix, and is otherwise kept as text. "16" gives 16, "0x1F"
                                // gives 31, and "REG_A" stays a textual define.
                                if (uint.TryParse(valueText, out number))
                                {
                                    extraContents.Add(new CyHeaderDefine(name, number));
                                    continue;
                                }
                                if (valueText.StartsWith("0x", StringComparison.InvariantCultureIgnoreCase) && uint.TryParse(valueText.Substring(2), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out number))
                                {
                                    extraContents.Add(new CyHeaderDefine(name, number));
                                    continue;
                                }
                                extraContents.Add(new CyHeaderDefine(name, valueText));
                            }
                        }
                    }
                }
                return CyErr.Ok;
            }
            catch (IOException exception)
            {
                bse.UnableToOpenFileForRead(CyApp.CurrentMsgMgr, filename, exception.Message);
                return new CyErr(exception);
            }
        }

        public static CyBlockRegMap Parse(TextReader src, out CyErr err) =>
            ParseInternal(typeof(CyBlockRegMap), src, null, null, out err);

        // parseType chooses the root type the parser builds, which lets the subclass reuse this
        // method; the result is cast to CyBlockRegMap.
        protected static CyBlockRegMap ParseInternal(Type parseType, TextReader src, ICyTryGet<string, string> aliases, Converter<string, CyBlockElement> addrResolver, out CyErr err)
        {
            err = CyErr.Ok;
            CyBlockRegMap rootNode = null;
            // The schema must exist in the dtd folder under the install location; when it is
            // missing, null is returned with an error before any parsing.
            string filePath = CyApp.GetCurrentApp().InstallLocation + @"/dtd/cyblockregmap.xsd";
            if (!File.Exists(filePath))
            {
                err = new CyErr("Unable to find XML Schema '{0}'", new object[] { filePath });
                return null;
            }
            try
            {
                XmlSchemaSet set1 = new XmlSchemaSet {
                    XmlResolver = new CyXmlResolver()
                };
                set1.Add("http://galdenia.com/xsd/cyblockregmap", filePath);
                XmlReaderSettings settings = new XmlReaderSettings {
                    ValidationType = ValidationType.None,
                    Schemas = set1
                };
                using (XmlReader reader = XmlReader.Create(src, settings))
                {
                    // The context carries the reader, the caller's aliases and address resolver
                    // (both null when called from Parse), and a fresh expression evaluator to the
                    // parser and its handlers. ChildAddedHandler uses Reader from it to abort.
                    CyParserContext parseContext = new CyParserContext {
                        Reader = reader,
                        Aliases = aliases,
                        AddressResolver = addrResolver,
                        ExprEval = CyExprEval.Create(new CyExprTypeMgr(string.Empty))
                    };
                    CyXmlParser parser = new CyXmlParser(parseType, parseContext);
                    parser.Load(reader);
                    rootNode = (CyBlockRegMap) parser.RootNode;
                }
                // Short-name generation runs before the map is returned; an exception here or
                // during parsing yields null and an error.
                rootNode.GenerateShortNames();
            }
            catch (Exception exception)
            {
                err = new CyErr(exception);
                return null;
            }
            return rootNode;
        }

        // The map itself has no name, so its full name is the empty string.
        public string FullName =>
            string.Empty;

        public int BlockCount =>
            this.m_blocks.Count;

        public IEnumerable<CyBlockInst> Blocks =>
            this.m_blocks.Values;

        protected internal int Version =>
            this.m_version;

        // Per-parse state handed to CyXmlParser and read back from p.Context by the handlers.
        protected internal class CyParserContext
        {
            public XmlReader Reader { get; set; }

            public ICyTryGet<string, string> Aliases { get; set; }

            public Converter<string, CyBlockElement> AddressResolver { get; set; }

            public ICyExprEval ExprEval { get; set; }
        }
    }
}
