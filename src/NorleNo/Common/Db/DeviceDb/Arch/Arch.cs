using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using NorleNo.Common;
using NorleNo.Common.Base;
using Xml=System.Xml;
using System.Runtime.InteropServices;
using System.Diagnostics;

namespace NorleNo.Common.Db.DeviceDb.Arch
{
    /////////////////////////////////////////////////////////////////////////////////////////

    // --------------------------------------------------
    // Intersil DSRFF version 1.0
    //
    [Guid("42276007-9695-43DF-b37c-93d7acd5f50c"), DebuggerDisplay("Name={Name}")]
    [CySerializable(Version=1),CyTypeMapper]
    public class CyCompDefDsrffe : CyCompDef
    {

        public const string RAW_NAME = "cy_dsrffe";

        public readonly CyPortDef d;
        public readonly CyPortDef s;
        public readonly CyPortDef r;
        public readonly CyPortDef e;
        public readonly CyPortDef clk;
        public readonly CyPortDef q;

        /// <summary>
        /// for deserialization only
        /// </summary>
        /// <param name="ar"></param>
        protected CyCompDefDsrffe(CyArchiver ar) : base(ar)
        {
        }

        public CyCompDefDsrffe(DralaLix design)
            : base(design, RAW_NAME)
        {
            d = AddPortDef("d", CyDirection.IN, CySignalType.DIGITAL);
            s = AddPortDef("s", CyDirection.IN, CySignalType.DIGITAL);
            r = AddPortDef("r", CyDirection.IN, CySignalType.DIGITAL);
            e = AddPortDef("e", CyDirection.IN, CySignalType.DIGITAL);
            clk = AddPortDef("clk", CyDirection.IN, CySignalType.DIGITAL);
            q = AddPortDef("q", CyDirection.OUT, CySignalType.DIGITAL);
        }
    }

    /////////////////////////////////////////////////////////////////////////////////////////

    // --------------------------------------------------
    // Intersil TSRFF version 1.0
    //
    [Guid("a9a8e28a-02c3-445b-a248-cc59520e29a4"), CySerializable(Version = 1), DebuggerDisplay("Name={Name}")]
    [CyTypeMapper]
    public class CyCompDefTsrff : CyCompDef
    {

        public const string RAW_NAME = "cy_tsrff";

        public readonly CyPortDef t;
        public readonly CyPortDef s;
        public readonly CyPortDef r;
        public readonly CyPortDef clk;
        public readonly CyPortDef q;


        protected CyCompDefTsrff(CyArchiver ar) : base(ar)
        {
        }

        public CyCompDefTsrff(DralaLix design)
            : base(design, RAW_NAME)
        {
            t = AddPortDef("t", CyDirection.IN, CySignalType.DIGITAL);
            s = AddPortDef("s", CyDirection.IN, CySignalType.DIGITAL);
            r = AddPortDef("r", CyDirection.IN, CySignalType.DIGITAL);
            clk = AddPortDef("clk", CyDirection.IN, CySignalType.DIGITAL);
            q = AddPortDef("q", CyDirection.OUT, CySignalType.DIGITAL);
        }
    }

    /////////////////////////////////////////////////////////////////////////////////////////

    /// <summary>
    /// Configuration bits is, most generally, a group of sections.
    /// Each section is a group of numbers that must be programmed consecutively.
    /// Once a Rom is assigned an address, adjacent Rom's can be added to a section
    /// and they will get compacted and assigned sequential addresses.
    ///
    /// This use of the term 'section' comes from 'extended' config bits linkers.
    /// The traditional form of config bits is a single group, one Rom after
    /// another, sequentially.  Attribution is expected to use the sectioned form.
    /// The different sections are then assigned to different locations.
    ///
    /// This type is the base for more specific, semantic types and is
    /// only used to track where a piece of logic must be put.  The LogicUnit
    /// has this type returned if it is given to groups.  Then the projectgenerator
    /// will query the CyConfigBits to merge them all together.
    /// </summary>
    public class CyConfigBitsBase
    {
        protected CyConfigBitsBase(ConfigBitsWordSize wordSize, int numWords)
        {
            WordSize = wordSize;
            NumWords = numWords;
        }

        public int NumWords { get; protected set; }
        public ConfigBitsWordSize WordSize { get; protected set; }

        public int NumBits
        {
            // For example, 10 words of SHORT give 10 * 16 = 160 bits. An unknown word size gives 0
            // bits per word, and so 0 bits in all.
            get { return NumWords * BitsPerWord; }
        }

        public int BitsPerWord
        {
            get { return 8 * BytesPerWord; }
        }

        public int BytesPerWord
        {
            get
            {
                switch (WordSize)
                {
                    case ConfigBitsWordSize.BYTE: return 1;
                    case ConfigBitsWordSize.SHORT: return 2;
                    case ConfigBitsWordSize.INT: return 4;
                    default: return 0;
                }
            }
        }
    }

    /// <summary>
    /// The class stores the bits for a single section. A section is module programming region and may
    /// contain merged programming for multiple logical resources in the module.
    /// </summary>
    [DebuggerDisplay("Name={Name}")]
    public class CyConfigBitsSection : CyConfigBitsBase
    {
        #region InitType Enum

        public enum InitType
        {
            OPTIMIZED,
            ORDERED,
            POST,
            CUSTOM,
            FORCE8BIT,
            FORCE8BITPOST,
            INLINE16,
            INLINE32,
            FORCEINLINE16,
            FORCEINLINE32,
            INLINE32POST
        }

        #endregion
        private InitType m_initializationType;

        public CyConfigBitsSection(string name, CyBlockElement startElement, CyDevSection section, ConfigBitsWordSize wordSize, int numWords)
            : this(name, startElement, section, wordSize, numWords, null)
        { }

        public CyConfigBitsSection(string name, CyBlockElement startElement, CyDevSection section, ConfigBitsWordSize wordSize, int numWords, CyCarrier car1)
            : this(name, startElement, 0, section, wordSize, numWords, car1)
        { }

        public CyConfigBitsSection(string name, CyBlockElement startElement, uint offset, CyDevSection section, ConfigBitsWordSize wordSize, int numWords, CyCarrier car1)
            : base(wordSize, numWords)
        {
            StartElement = startElement;
            Offset = offset;
            Section = section;
            Carrier1 = car1;
            Name = name;

            // Allocate bit storage for the section. 
            m_bits = new CyBitSet(NumBits);

            // In theory the initial clearing of the bitset for 'numWords' should 
            // be enough, but the point of isolating 'numWords' from the expectation 
            // that it fills up the allocated storage is defeated unless the rest of
            // the storage is cleared out. To be safe, clear one bit at the end of the
            // storage.
            // The overhead of the memory clear is not seen as significant.
            m_bits.ClearAt(NumBits - 1);
        }

        public string Name { get; private set; }
        public CyCarrier Carrier1 { get; private set; }
        public CyBlockElement StartElement { get; private set; }
        public CyDevSection Section { get; private set; }
        public uint Offset { get; private set; }
        protected CyBitSet m_bits;

        public string AddressWithOffset
        {
            get
            {
                if (Offset > 0)
                {
                    // The offset is formatted as an unsigned hex literal appended to the start
                    // element's define. An offset of 0x10 gives "DEF + 0x00000010u".
                    return String.Format("{0} + 0x{1:X8}u", StartElement.DefineAddress, Offset);
                }
                // When the offset is 0, the plain define is returned so that no "+ 0x0" is
                // printed.
                return StartElement.DefineAddress;
            }
        }

        public int Order { get; set; }

        public InitType InitializationType
        {
            get { return m_initializationType; }
            set
            {
                m_initializationType = value;
                switch (m_initializationType)
                {
                    case InitType.INLINE16:
                    case InitType.FORCEINLINE16:
                        if ((StartElement.Address % 2) != 0)
                        {
                            break;
                        }
                        break;
                    case InitType.INLINE32:
                    case InitType.FORCEINLINE32:
                        if (StartElement.Address % 4 != 0)
                        {
                        }
                        break;
                    case InitType.INLINE32POST:
                        if (StartElement.Address % 4 != 0)
                        {
                        }
                        break;
                }
            }
        }

        public void SetBit(int wordix, int bit, bool val)
        {
            m_bits[wordix * BitsPerWord + bit] = val;
        }

        public bool GetBit(int bit)
        {
            return m_bits.GetAt(bit);
        }

        public bool GetBit(int wordix, int bit)
        {
            return m_bits.GetAt((wordix * BitsPerWord) + bit);
        }

        public uint GetWord(int wordix)
        {
            int start = wordix * BitsPerWord;
            int stop = start + BitsPerWord;
            uint val = 0;
            for (int src = start, bit = 0; src < stop; ++src, ++bit)
            {
                if (m_bits.GetAt(src))
                {
                    // Bit 0 of the word is the lowest-numbered bit in storage, so words are
                    // little-endian at the bit level.
                    val |= (1u << bit);
                }
            }
            return val;
        }

        /// <summary>
        /// Get a word of width &lt; WordSize
        /// </summary>
        /// <param name="wordix">word index</param>
        /// <param name="valSize">size of the selected word, must be less than WordSize</param>
        /// <returns></returns>
        public ushort GetShortWord(int wordix, ConfigBitsWordSize valSize)
        {
            int start = wordix * BitsPerWord;
            int stop = start + BitsPerWord;
            // Both the ConfigBitsWordSize values and BitsPerWord are compared and shifted as raw
            // enum values. The shift 8 << (int)valSize gives the width in bits only if BYTE=0,
            // SHORT=1 and INT=2.
            if (valSize > WordSize) // fetch the bits that fit
            {
                // Here the bit count comes from valSize and not from this section's word size.
                // Bits above 16 are lost when the result is cast to ushort.
                stop = start + (8 << (int)valSize);
            }
            ushort val = 0;
            for (int src = start, bit = 0; src < stop; ++src, ++bit)
            {
                if (m_bits.GetAt(src))
                {
                    val |= (ushort)(1 << bit);
                }
            }
            return val;
        }

        public int GetIntWord(int wordix)
        {
            // The stride is a fixed 32 bits whatever WordSize is, so wordix counts 32-bit units.
            // In a BYTE section, word 1 here covers bits 32..63.
            int start = wordix * 32;
            int stop = start + 32;
            int val = 0;
            for (int src = start, bit = 0; src < stop; ++src, ++bit)
            {
                if (m_bits.GetAt(src))
                {
                    val |= (1 << bit);
                }
            }
            return val;
        }

        public void SetWord(int wordix, uint val)
        {
            int start = wordix * BitsPerWord;
            int stop = start + BitsPerWord;
            int bit = 0;
            for (int dst = start; dst < stop; ++dst, ++bit)
            {
                // The mask is 1UL so that a shift of up to 31 stays in unsigned range. Bits of val
                // above BitsPerWord are ignored, and bits of the word not set in val are cleared.
                m_bits[dst] = ((val & (1UL << bit)) != 0);
            }
        }

        public void SetWords(int wordix, uint val, ConfigBitsWordSize valSize)
        {
            int start = wordix * BitsPerWord;
            int stop = start + BitsPerWord;
            if (valSize > WordSize) // fetch the bits that fit
            {
                stop = start + (8 << (int)valSize);
            }
            int bit = 0;
            for (int dst = start; dst < stop; ++dst, ++bit)
            {
                m_bits[dst] = ((val & (1UL << bit)) != 0);
            }
        }

        /// <summary>
        /// Returns the index of the first word at or after startIx whose value is non-zero, or -1
        /// if there is none. A negative start is clamped to 0.
        /// </summary>
        public int NextNonZeroWord(int startIx)
        {
            if (startIx < 0)
                startIx = 0;
            while (startIx < NumWords)
            {
                if (GetWord(startIx) != 0)
                    return startIx;
                startIx++;
            }
            return -1;
        }

        /// <summary>
        /// Prints 16 bytes per line, lowest byte of each word first. baseaddr goes up by one per
        /// word, not per byte, so with 4-byte words each line covers 4 addresses.
        /// </summary>
        public void Print(TextWriter strm, int baseaddr)
        {
            string name = Name;
            if (String.IsNullOrEmpty(name))
                name = "*unnamed section*";
            if (Offset > 0)
            {
                strm.WriteLine("# {0} + 0x{1:X8} (count={2})", name, Offset, NumWords);
            }
            else
            {
                strm.WriteLine("# {0} (count={1})", name, NumWords);
            }

            int bytesPerWord = BytesPerWord;
            int curLine = 0;

            for (int wix = 0; wix < NumWords; ++wix)
            {
                uint val = GetWord(wix);
                // beginning of line
                if (curLine == 0)
                {
                    // The address prefix is written only at the start of a line. With 4-byte
                    // words, a line holds 4 words and the prefix shows the first word's address.
                    strm.Write("{0:x8}:", baseaddr);
                }
                // the body of the line
                for (int byt = 0; byt < bytesPerWord; ++byt)
                {
                    strm.Write(" {0:x2}", (val & 0xff));
                    val = val >> 8;
                    curLine++;
                }
                // end of line
                if (curLine >= 16)
                {
                    strm.WriteLine();
                    curLine = 0;
                }
                baseaddr++;
            }

            // if curLine==0 then the last line was completely full, so don't
            // print another line.
            // if curLine > 0 then we have an incomplete line.
            if (curLine > 0)
            {
                strm.WriteLine();
            }
        }
    }

    /// <summary>
    /// CyConfigBits is the larger scale of sectioning concept where each section is a vector of bits
    /// that go consecutively. The sections provide the insight into which module regions are covered by
    /// the individual blocks or section of a block. For example, each logical block may have a set of routing
    /// bits that are not co-located with other bits for the block. Also, the different blocks covered by a
    /// single module may be merged together. The sectional concept makes this all work.
    /// </summary>
    public class CyConfigBits : CyConfigBitsBase, IEnumerable<CyConfigBitsSection>
    {
        protected CyVector<CyConfigBitsSection> Sections { get; set; }

        public CyConfigBits()
            : base(ConfigBitsWordSize.BYTE, 0)
        {
            Sections = new CyVector<CyConfigBitsSection>();
        }

        public CyConfigBits(CyConfigBitsSection sec)
            : this()
        {
            Append(sec);
        }

        public void Append(CyConfigBitsSection sec)
        {
            if (sec == null)
                return;
            if (Sections.Count == 0)
            {
                // Only the first appended section sets the word size. Sections appended later keep
                // their own sizes, but the address lookups below divide by this one value.
                WordSize = sec.WordSize;
            }
            // NumWords is a running total over all sections. It stays correct only if every
            // section is removed through Remove and never changed after it is appended.
            NumWords += sec.NumWords;
            Sections.Add(sec);
        }

        public void Append(CyConfigBits sections)
        {
            foreach (CyConfigBitsSection sec in sections)
            {
                Append(sec);
            }
        }

        public void Remove(CyConfigBitsSection sec)
        {
            if (sec == null)
                return;
            // The word count is subtracted even if the section was never in the list. Removing a
            // stranger section therefore makes NumWords wrong.
            NumWords -= sec.NumWords;
            Sections.Remove(sec);
        }

        public void Remove(CyConfigBits sections)
        {
            foreach (CyConfigBitsSection sec in sections)
            {
                Remove(sec);
            }
        }

        public int Count { get { return Sections.Count; } }

        public CyConfigBitsSection this[int ix]
        {
            get { return Sections[ix]; }
        }

        public CyConfigBitsSection GetSectionAt(int ix)
        {
            return Sections[ix];
        }

        /// <summary>
        /// Get the section with the given name. NULL if no such section exists
        /// </summary>
        /// <param name="secName">section name</param>
        /// <returns>section with the secName in the sections</returns>
        public CyConfigBitsSection GetSectionByName(string secName)
        {
            foreach (CyConfigBitsSection sec in Sections)
            {
                if (sec.Name == secName)
                    return sec;
            }
            return null;
        }

        /// <summary>
        /// Extract the word idx. 
        /// </summary>
        /// <param name="addr"></param>
        /// <returns></returns>
        public uint GetWord(uint addr)
        {
            foreach (CyConfigBitsSection sec in Sections)
            {
                // section ranges are half-open (go from start.addr up to, not including, start.addr+words)
                if (addr >= sec.StartElement.Address
                    && addr < (sec.StartElement.Address + (BytesPerWord * sec.NumWords)))
                {
                    // The byte offset from the section start is divided by BytesPerWord to get a
                    // word index. With 2-byte words, address start+6 gives word 3. BytesPerWord
                    // here is the container's, which is taken from the first appended section.
                    return sec.GetWord((int)((addr - sec.StartElement.Address) / BytesPerWord));
                }
            }
            // address not found.
            return 0;
        }

        public void SetBit(uint addr, int bit, bool val)
        {
            foreach (CyConfigBitsSection sec in Sections)
            {
                if (addr >= sec.StartElement.Address
                    && addr < sec.StartElement.Address + (BytesPerWord * sec.NumWords))
                {
                    sec.SetBit((int)((addr - sec.StartElement.Address) / BytesPerWord), bit, val);
                    return;
                }
            }
        }

        public void SetWord(uint addr, uint val)
        {
            foreach (CyConfigBitsSection sec in Sections)
            {
                // section ranges are half-open (go from start.addr up to, not including, start.addr+words)
                if (addr >= sec.StartElement.Address
                    && addr < (sec.StartElement.Address + (BytesPerWord * sec.NumWords)))
                {
                    sec.SetWord((int)((addr - sec.StartElement.Address) / BytesPerWord), val);
                    return;
                }
            }
        }

        /// <summary>
        /// The entire block is dumped. Printing is done one block at a time. The produced output is suitable for
        /// being an assembly language source. Each rom is fed verbatim to the file.
        /// </summary>
        /// <param name="strm">output text file</param>
        /// <param name="baseaddr">Rom address at the beginning of the block -- will continue to increase within block</param>
        public void Print(TextWriter strm, int baseaddr)
        {
            foreach (CyConfigBitsSection sec in Sections)
            {
                sec.Print(strm, baseaddr);
                // The next section's address continues in word units right after this one.
                // Sections are printed back to back in Append order, and no gaps are kept between
                // them.
                baseaddr += sec.NumWords;
            }
        }

        public void Print(TextWriter strm)
        {
            Print(strm, 0);
        }

        #region IEnumerable<CyConfigBitsSection> Members

        public IEnumerator<CyConfigBitsSection> GetEnumerator()
        {
            return Sections.GetEnumerator();
        }

        #endregion

        #region IEnumerable Members

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            IEnumerable e = Sections;
            return e.GetEnumerator();
        }

        #endregion
    }

    /// <summary>
    /// A control file stores attribute values in a line-oriented format. The syntax is:
    ///
    ///	  ObjectClass:[objectname].AttributeName = "value"
    ///	> ObjectClass:[objectname].AttributeName = "value"
    ///	# ---------------------------------------
    ///	-- set position (default='(unknown)')
    ///	> object1:[myname1].loc = "(15,30)"
    ///	-- set location (default='(unknown)')
    ///	> object1:[myname2].loc = "(76,34)"
    ///
    ///	#---------------------------------------
    /// </summary>
    public class CyControlFile
    {
        //////////////////////////////////////////////////////////////////////////////
        //          C L A S S   M E M B E R S
        //////////////////////////////////////////////////////////////////////////////
        // result code and error codes for file ops
        public const int CYCF_ALREADY_OPEN = 1;	/* action on open stream */
        public const int CYCF_NO_SUCH_FILE = 2;	/* non existant file     */
        public const int CYCF_PERM_DENIED = 4;	/* permissions err       */
        public const int CYCF_IO_ERROR = 5;	/* input output error    */
        public const int CYCF_NOT_OPEN = 6;		/* action on closed stream      */
        public const int CYCF_FILE_EXISTS = 7;	// creating control file which exists already
        public const int CYCF_DUPLICATE = 8;		// attribute already exists.  (existing will be replaced)

        public const int CYCF_BAD_STATEMENT = 10;	// suggests file corruption
        public const int CYCF_SYNTAX_ERROR = 11;	// syntax error in open control file
        public const int CYCF_REWIND_FAILED = 12;	/* can't rewind                 */
        public const int CYCF_BAD_INDEX = 13;	/* index out of bounds          */

        public const int CYCF_NO_SUCH_ATTRIBUTE = 14;// undefined attribute
        public const int CYCF_BAD_ATTR_REGEX = 15;	// attribute's pattern is not a valid regular expression.
        public const int CYCF_NO_GALDENIA_DIR = 16;	/* can't find directory where attributes are defined */
        public const int CYCF_INVALID_ATTRIBUTE_NAME = 17;
        public const int CYCF_INVALID_ATTRIBUTE_TYPE = 18;
        public const int CYCF_INVALID_ATTRIBUTE_VALUE = 19;

        public class SearchRslt
        {
            private CyVector<CyControlFileAttributeLine> m_attrs = new CyVector<CyControlFileAttributeLine>();

            public SearchRslt()
            { }

            public void Add(CyControlFileAttributeLine attr)
            {
                // Each result is a clone, so changing a search result does not change the control
                // file's own lines.
                m_attrs.Add((CyControlFileAttributeLine)attr.Clone());
            }

            public void RemoveByName(string name)
            {
                // The loop runs backwards so that RemoveAt does not skip the element that moves
                // into the freed slot.
                for (int ix = m_attrs.Count - 1; ix >= 0; --ix)
                {
                    if (m_attrs[ix].Name == name)
                        m_attrs.RemoveAt(ix);
                }
            }

            public void Clear()
            {
                m_attrs.Clear();
            }

            public CyControlFileAttributeLine this[int index]
            {
                get { return m_attrs[index]; }
            }

            public int Count
            {
                get { return m_attrs.Count; }
            }
        }

        //////////////////////////////////////////////////////////////////////////////
        //          I N S T A N C E   M E M B E R S
        //////////////////////////////////////////////////////////////////////////////
        private String m_filename;
        private Boolean m_bModified;

        private CyVector<CyControlFileLine> m_lines = new CyVector<CyControlFileLine>();
        private CyVector<CyControlFileAttributeLine> m_attrs = new CyVector<CyControlFileAttributeLine>();

        /// <summary>
        /// This is keyed by pattern, so attributes that share a pattern share one applied flag.
        /// Only lines added through AppendAttribute are tracked; lines that were parsed are not.
        /// </summary>
        private CyDictionary<string, bool> m_attrsApplied = new CyDictionary<string, bool>();  // index is pattern

        private ICyControlFileLog m_log;
        private String m_attrTableFilename;
        private bool m_bRunAttributeChecker = true;
        private CyControlFileChecker m_checker;
        private TextReader m_file;
        private bool m_bAttributeErrorsFatal;
        private bool m_bParseErrorsFatal;
        private bool m_replaceDuplicates;

        public CyControlFile(ICyControlFileLog log, String attrTableFilename, bool replaceDuplicates)
        {
            m_log = log;
            m_attrTableFilename = attrTableFilename;
            m_replaceDuplicates = replaceDuplicates;
        }

        public bool RunAttributeChecker
        {
            get { return m_bRunAttributeChecker; }
            set { m_bRunAttributeChecker = value; }
        }

        public bool ParseErrorsFatal
        {
            get { return m_bParseErrorsFatal; }
            set { m_bParseErrorsFatal = value; }
        }

        public bool NameValueErrorsFatal
        {
            get { return m_bAttributeErrorsFatal; }
            set { m_bAttributeErrorsFatal = value; }
        }

        public bool Modified
        {
            get { return m_bModified; }
            set { m_bModified = value; }
        }

        public int AttributeCount
        {
            get { return m_attrs.Count; }
        }

        /// <summary>
        /// This lazily yields the patterns that were appended but never flagged through
        /// FlagAppliedAttribute.
        /// </summary>
        public IEnumerable<string> AttributeNotApplied
        {
            get
            {
                foreach (var kvp in m_attrsApplied)
                {
                    if (!kvp.Value)
                        yield return kvp.Key;
                }
            }
        }

        public string Filename
        {
            get { return m_filename; }
        }

        public ICyControlFileLog Log
        {
            get { return m_log; }
            set { m_log = value; }
        }

        public int LineCount
        {
            get { return m_lines.Count; }
        }

        public CyControlFileAttributeLine this[int index]
        {
            get { return m_attrs[index]; }
        }

        internal CyControlFileChecker Checker
        {
            get { return m_checker; }
        }

        public CyErr Read(TextReader reader, string fileName = "")
        {
            m_filename = fileName;
            m_file = reader;

            try
            {
                return ParseContents();
            }
            catch (IOException e)
            {
                return m_log.LogError(new CyErr(CYCF_IO_ERROR, e));
            }
            catch (Exception e)
            {
                return m_log.LogError(new CyErr(-1, e));
            }
        }

        public CyErr Read(String filename)
        {
            if (!File.Exists(filename))
            {
                return new CyErr(CYCF_NO_SUCH_FILE, String.Format("{0} does not exist", filename));
            }
            try
            {
                using (StreamReader sr = new StreamReader(filename))
                {
                    // The reader is disposed when this returns, and m_file keeps a reference to it
                    // after it is closed.
                    return Read(sr, filename);
                }
            }
            catch (IOException e)
            {
                return m_log.LogError(new CyErr(CYCF_IO_ERROR, e));
            }
            catch (Exception e)
            {
                return m_log.LogError(new CyErr(-1, e));
            }
        }

        public int FindAttributes(SearchRslt rslt, String attrName, String attrClass, String pattern)
        {
            int count = 0;

            for (int ix = 0; ix < AttributeCount; ++ix)
            {
                CyControlFileAttributeLine l = m_attrs[ix];

                if (l.IsEqual(attrName, pattern, attrClass))
                {
                    rslt.Add(l);
                    count++;
                }
            }

            return count;
        }

        /// <summary>
        /// added for duplicate name checking on master lists
        /// </summary>
        /// <param name="rslt">An instance of a CyControlFile.SearchRslt, gets populated with the search results</param>
        /// <param name="objName">CyControlFileAttributeLine's attribute name, also used as the matching criteria</param>
        /// <param name="objClass">CyControlFileAttributeLine's class name</param>
        /// <returns>number of matches found</returns>
        public int Match(SearchRslt rslt, String objName, String objClass)
        {
            return Match(rslt, objName, objClass, false);
        }

        public int Match(SearchRslt rslt, String objName, String objClass, bool allowDups)
        {
            int count = 0;

            for (int ix = 0; ix < AttributeCount; ++ix)
            {
                CyControlFileAttributeLine l = m_attrs[ix];

                if (l.Matches(objClass, objName))
                {
                    // Unless dups are allowed, an earlier result with the same name is dropped, so
                    // the last matching line wins. The count still includes every match.
                    if (!allowDups)
                    {
                        rslt.RemoveByName(l.Name);
                    }
                    rslt.Add(l);
                    count++;
                }
            }

            return count;
        }

        public CyErr AppendComment(string comment)
        {
            // The "-- " prefix marks this line as a comment in the file syntax. The newline is
            // part of the stored text because Write adds no separators.
            m_lines.Add(new CyControlFileComment(String.Format("-- {0}{1}", comment, Environment.NewLine)));
            return CyErr.Ok;
        }

        public CyErr AppendAttribute(CyControlFileAttributeLine attr)
        {
            CyControlFileAttributeLine similar = null;
            // Without replaceDuplicates, identical attributes are kept as separate lines.
            // FindFirst is only consulted when replacing.
            if (m_replaceDuplicates)
            {
                similar = FindFirst(attr.Name, attr.Pattern, attr.Class);
            }

            if (similar != null)
            {
                // replace attribute value
                similar.SetValue(attr);
            }
            else
            {
                // add new
                m_lines.Add(attr);
                m_attrs.Add(attr);
                // A newly appended attribute starts as not applied until the checker or a consumer
                // flags it.
                m_attrsApplied[attr.Pattern] = false;
            }
            return CyErr.Ok;
        }

        /// <summary>
        /// The parser calls this for every line. It keeps both the ordered line list and the
        /// attribute index, but does not touch the applied flags.
        /// </summary>
        internal CyErr AddLine(CyControlFileLine line)
        {
            CyControlFileAttributeLine attr = line as CyControlFileAttributeLine;
            if (attr != null)
            {
                CyControlFileAttributeLine similar = null;
                if (m_replaceDuplicates)
                {
                    similar = FindFirst(attr.Name, attr.Pattern, attr.Class);
                }

                if (similar != null)
                {
                    // replace attribute value
                    similar.SetValue(attr);
                }
                else
                {
                    // add new
                    m_lines.Add(attr);
                    m_attrs.Add(attr);
                }
            }
            else
            {
                m_lines.Add(line);
            }
            return CyErr.Ok;
        }

        protected CyControlFileAttributeLine FindFirst(string name, string pattern, string mclass)
        {
            // check for the same attribute already existing
            foreach (CyControlFileAttributeLine attr in m_attrs)
            {
                if (attr.IsEqual(name, pattern, mclass))
                    return attr;
            }

            return null;
        }

        protected CyErr ParseContents()
        {
            // parse the entire file first
            CyControlFileParser parser = new CyControlFileParser(m_file, this);
            CyErr err = parser.Parse();

            // If parse errors are not fatal, checking still runs on whatever parsed. The parse
            // error is then lost unless checking fails fatally.
            if (m_bParseErrorsFatal && err.IsNotOk)
            {
                return err;
            }

            if (m_bRunAttributeChecker)
            {
                // attribute checking
                m_checker = new CyControlFileChecker(this, m_attrTableFilename);
                err = m_checker.Check();

                // When errors are not fatal, Ok is returned even if the checker reported problems.
                if (m_bAttributeErrorsFatal && err.IsNotOk) return err;
            }
            return CyErr.Ok;
        }

        internal void FlagAppliedAttribute(string pattern)
        {
            // Patterns that were never appended are ignored, so that parsed-only lines do not
            // create entries.
            if (m_attrsApplied.ContainsKey(pattern))
            {
                m_attrsApplied[pattern] = true;
            }
        }

        /////////////////////////////////////////////////////////
        // Writing/Appending
        //

        public void Write(TextWriter writer)
        {
            foreach (CyControlFileLine line in m_lines)
            {
                // The lines are written in stored order, and each one carries its own line ending.
                writer.Write(line.ToString());
            }
        }

        public bool ContainsAttribute(CyControlFileAttributeLine attribute)
        {
            return FindFirst(attribute.Name, attribute.Pattern, attribute.Class) != null;
        }

        private enum CFState
        {
            Closed = 0,
            Opened = 1
        }

    }
    /////////////////////////////////////////////////////////////////////////////////////////
}
