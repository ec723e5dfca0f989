/*
 * Splits character input into parser tokens with a table-driven finite automaton, behind the
 * yyInput interface a parser uses through token(), yyval() and yyloc(). token() calls get_token(),
 * which fills a growable char buffer from a TextReader through zzRefill(), walks the automaton
 * from the current lexical state, keeps the longest accepted match and maps its final state
 * through ZZ_ACTION to a yytokentype. All buffer positions (zzStartRead, zzMarkedPos,
 * zzCurrentPos, zzEndRead) are shared state that zzRefill() shifts together and get_token() caches
 * in locals. The static tables are decoded once from run-length-packed ushort arrays when the type
 * initializes. A reader must be bound by a constructor, Reset or yyreset before the first
 * get_token() call.
 */
using System;
using System.IO;

namespace NorleNo.Common.Base
{
    public sealed class CyExprLexerNew : yyInput
    {
        /// <summary>
        /// Returns the text of the token most recently returned by token(); it reads the live
        /// buffer, so it must be called before the next token() call moves the match bounds.
        /// </summary>
        public object yyval() { return yytext(); }

        /// <summary>
        /// Builds a new location from loc, which token() updated with the last token's start line
        /// and column and its end column.
        /// </summary>
        public location yyloc() { return new location(loc); }

        /// <summary>
        /// Scans one token and then records where it lies; get_token() has already advanced yyline
        /// and yycolumn to the start of the returned match.
        /// </summary>
        public int token()
        {
            // This must run before the location is filled, because get_token() is what moves
            // yyline, yycolumn, zzStartRead and zzMarkedPos to the new match.
            yytokentype retval = get_token();

            // The end line is set to the start line, so a token spanning a line break still
            // reports a single line.
            loc.begin.line = yyline;
            loc.begin.column = yycolumn;
            loc.end.line = yyline;
            // End column is the start column plus the match length; a three-character token
            // starting at column 4 gives begin 4 and end 7.
            loc.end.column = yycolumn + (zzMarkedPos - zzStartRead);

            // The enum value is handed to the parser as its integer token code.
            return (int)retval;
        }

        /// <summary>
        /// This character denotes the end of file
        /// </summary>
        public const int YYEOF = -1;

        /// <summary>
        /// initial size of the lookahead buffer
        /// </summary>
        private const int ZZ_BUFFERSIZE = 16384;

        /// <summary>
        /// this buffer contains the current text to be matched and is the 
        /// source of the YyText() string
        /// </summary>
        private char[] zzBuffer = new char[ZZ_BUFFERSIZE];

        // lexical states
        public const int YYINITIAL = 0;

        // error codes
        private const int ZZ_UNKNOWN_ERROR = 0;
        /// <summary>
        /// Index into ZZ_ERROR_MSG used when the automaton finds no accepting state for input that
        /// is not at end of file.
        /// </summary>
        private const int ZZ_NO_MATCH = 1;
        /// <summary>
        /// Index into ZZ_ERROR_MSG used by yypushback() when asked to push back more characters
        /// than the current match holds.
        /// </summary>
        private const int ZZ_PUSHBACK_2BIG = 2;

        /* error messages for the codes above */
        private static readonly string[] ZZ_ERROR_MSG = {
			"Unknown internal scanner error",
			"Error: could not match input",
			"Error: pushback value was too large"
		};

        /// <summary>
        /// the input device
        /// </summary>
        private System.IO.TextReader zzReader;

        /// <summary>
        /// the current state of the DFA
        /// </summary>
        private int zzState;

        /// <summary>
        /// the current lexical state
        /// </summary>
        private int zzLexicalState;

        /// <summary>
        /// the textposition at the last accepting state
        /// </summary>
        private int zzMarkedPos;

        /// <summary>
        /// Kept in step with the other buffer positions: zzRefill() shifts it when compacting and
        /// yyreset() zeroes it.
        /// </summary>
        private int zzPushbackPos;

        /// <summary>
        /// the current text position in the buffer
        /// </summary>
        private int zzCurrentPos;

        /// <summary>
        /// startRead marks the beginning of the YyText() string in the buffer
        /// </summary>
        private int zzStartRead;

        /// <summary>
        /// endRead marks the last character in the buffer, that has been read
		/// from input
        /// </summary>
        private int zzEndRead;

        /// <summary>
        /// number of newlines encountered up to the start of the matched text 
        /// </summary>
        private int yyline;

        /// <summary>
        /// the number of characters up to the start of the matched text 
        /// </summary>
        private int yychar;

        /// <summary>
        /// the number of characters from the last newline up to the start
        /// of the matched text
        /// </summary>
        private int yycolumn;

        /// <summary>
        /// zzAtBOL == true <=> the scanner is currently at the beginning of a line
        /// </summary>
        private bool zzAtBOL = true;

        /// <summary>
        /// zzAtEOF == true <=> the scanner is at the EOF
        /// </summary>
        private bool zzAtEOF;

        /// <summary>
        /// zzEOFDone == true <=> the scanner EOF has already been reached and
		/// the file closed
        /// </summary>
        private bool zzEOFDone;

        /// <summary>
        /// Holds the file name set by SetLoc() and the span of the last token, rewritten on each
        /// token() call.
        /// </summary>
        private location loc = new location();

        /// <summary>
        /// this constant leads R# to believe that all warnings about dead
		/// code are bogus
        /// </summary>
        public static readonly bool ZZ_SPURIOUS_WARNINGS_SUCK = true;

        /// <summary>
        /// Run-length packed as (count, value) pairs; zzUnpackCMap() expands it into one character
        /// class per UTF-16 code unit.
        /// </summary>
        private static readonly ushort[] ZZ_CMAP_PACKED = {
			0x0009,    0x0000, 0x0001, 0x0007, 0x0001, 0x000f, 0x0001, 0x0000, 
			0x0001, 0x0007, 0x0001, 0x000f, 0x0012, 0x0000, 0x0001, 0x0007, 
			0x0001, 0x001e, 0x0001, 0x000e, 0x0001, 0x0000, 0x0001, 0x000d, 
			0x0001, 0x0016, 0x0001, 0x001a, 0x0001, 0x0000, 0x0001, 0x0011, 
			0x0001, 0x0012, 0x0001, 0x0014, 0x0001, 0x0013, 0x0001, 0x0017, 
			0x0001, 0x000c, 0x0001, 0x0004, 0x0001, 0x0015, 0x0001, 0x0009, 
			0x0007, 0x0006, 0x0002, 0x0001, 0x0001, 0x0019, 0x0001, 0x0021, 
			0x0001, 0x001f, 0x0001, 0x0022, 0x0001, 0x0020, 0x0001, 0x0018, 
			0x0001, 0x0000, 0x0004, 0x0005, 0x0001, 0x000b, 0x0001, 0x0005, 
			0x000e, 0x0002, 0x0001, 0x0008, 0x0002, 0x0002, 0x0001, 0x000a, 
			0x0002, 0x0002, 0x0001, 0x0000, 0x0001, 0x0010, 0x0001, 0x0000, 
			0x0001, 0x001c, 0x0001, 0x0003, 0x0001, 0x0000, 0x0001, 0x002a, 
			0x0001, 0x0005, 0x0001, 0x0029, 0x0001, 0x0005, 0x0001, 0x0023, 
			0x0001, 0x002e, 0x0001, 0x0028, 0x0004, 0x0002, 0x0001, 0x0026, 
			0x0001, 0x0002, 0x0001, 0x0025, 0x0002, 0x0002, 0x0001, 0x0024, 
			0x0001, 0x002c, 0x0001, 0x002b, 0x0001, 0x0027, 0x0001, 0x002d, 
			0x0002, 0x0002, 0x0001, 0x000a, 0x0002, 0x0002, 0x0001, 0x0000, 
			0x0001, 0x001b, 0x0001, 0x0000, 0x0001, 0x001d, 0xff81, 0x0000, 
			0x0000
		};

        /* Translates characters to character classes */
        private static readonly char[] ZZ_CMAP = zzUnpackCMap(ZZ_CMAP_PACKED);

        /// <summary>
        /// Packed as (count, value) pairs, one expanded value per automaton state, consumed by
        /// zzUnpackAction().
        /// </summary>
        private static readonly ushort[] ZZ_ACTION_PACKED_0 = {
			0x0001,    0x0000, 0x0001, 0x0001, 0x0001, 0x0002, 0x0001, 0x0003, 
			0x0001, 0x0004, 0x0001, 0x0005, 0x0001, 0x0006, 0x0001, 0x0002, 
			0x0001, 0x0007, 0x0001, 0x0008, 0x0001, 0x0001, 0x0001, 0x0009, 
			0x0001, 0x000a, 0x0001, 0x000b, 0x0001, 0x000c, 0x0001, 0x000d, 
			0x0001, 0x000e, 0x0001, 0x000f, 0x0001, 0x0010, 0x0001, 0x0011, 
			0x0001, 0x0012, 0x0001, 0x0013, 0x0001, 0x0014, 0x0001, 0x0015, 
			0x0001, 0x0016, 0x0001, 0x0017, 0x0001, 0x0018, 0x0001, 0x0019, 
			0x0001, 0x0001, 0x0007, 0x0003, 0x0001, 0x001a, 0x0001, 0x001b, 
			0x0001, 0x0002, 0x0001, 0x001a, 0x0001, 0x001c, 0x0001, 0x001d, 
			0x0002, 0x001e, 0x0001, 0x001f, 0x0003, 0x001e, 0x0001, 0x0020, 
			0x0001, 0x0000, 0x0001, 0x0021, 0x0001, 0x0000, 0x0001, 0x0022, 
			0x0001, 0x0023, 0x0001, 0x0024, 0x0001, 0x0025, 0x0001, 0x0026, 
			0x0001, 0x0027, 0x0001, 0x0028, 0x0001, 0x0029, 0x0001, 0x002a, 
			0x0001, 0x002b, 0x0001, 0x002c, 0x0001, 0x002d, 0x0001, 0x002e, 
			0x0001, 0x0003, 0x0001, 0x002f, 0x0001, 0x0030, 0x0002, 0x0003, 
			0x0002, 0x0031, 0x0001, 0x0032, 0x0001, 0x0000, 0x0002, 0x0033, 
			0x0002, 0x0034, 0x0001, 0x001f, 0x0001, 0x0034, 0x0001, 0x0035, 
			0x0001, 0x0036, 0x0001, 0x0021, 0x0003, 0x0003, 0x0001, 0x001b, 
			0x0001, 0x0000, 0x0001, 0x0037, 0x0001, 0x001d, 0x0001, 0x0000, 
			0x0001, 0x0038, 0x0001, 0x0035, 0x0001, 0x0039, 0x0001, 0x003a, 
			0x0001, 0x0003, 0x0001, 0x003b, 0x0000
		};

        /// <summary>
        /// Maps an automaton state number to the action number chosen by the switch in get_token().
        /// </summary>
        private static readonly int[] ZZ_ACTION = zzUnpackAction();

        /// <summary>
        /// Wraps the packed decoder with a result sized for the 97 states that ZZ_ROWMAP and
        /// ZZ_ATTRIBUTE also cover.
        /// </summary>
        private static int[] zzUnpackAction() {
            int[] result = new int[97];
            int offset = 0;
            // The returned offset is the next free index, which lets further packed chunks
            // continue filling the same array.
            offset = zzUnpackAction(ZZ_ACTION_PACKED_0, offset, result);
            return result;
        }

        /// <summary>
        /// Run-length decodes (count, value) pairs into result starting at offset and returns the
        /// index after the last written entry.
        /// </summary>
        private static int zzUnpackAction(ushort[] packed, int offset, int[] result) {
            int i = 0;       /* index in packed string  */
            int j = offset;  /* index in unpacked array */
            int l = packed.Length;
            // The i + 1 < l test skips a lone trailing element that has no partner.
            while (i + 1 < l) {
                // A pair (3, 7) writes 7 into three consecutive entries; the do-while writes at
                // least once, so a count of 0 still yields one entry.
                int count = packed[i++];
                int value = packed[i++];
                do result[j++] = value; while (--count > 0);
            }
            return j;
        }


        /// <summary>
        /// Each pair of elements holds the high and low 16 bits of one row offset; zzUnpackRowMap()
        /// joins them.
        /// </summary>
        private static readonly ushort[] ZZ_ROWMAP_PACKED_0 = {
			0x0000,    0x0000, 0x0000, 0x002f, 0x0000, 0x005e, 0x0000, 0x008d, 
			0x0000, 0x002f, 0x0000, 0x00bc, 0x0000, 0x002f, 0x0000, 0x00eb, 
			0x0000, 0x011a, 0x0000, 0x0149, 0x0000, 0x0178, 0x0000, 0x002f, 
			0x0000, 0x002f, 0x0000, 0x01a7, 0x0000, 0x002f, 0x0000, 0x002f, 
			0x0000, 0x002f, 0x0000, 0x002f, 0x0000, 0x002f, 0x0000, 0x002f, 
			0x0000, 0x01d6, 0x0000, 0x0205, 0x0000, 0x002f, 0x0000, 0x002f, 
			0x0000, 0x0234, 0x0000, 0x0263, 0x0000, 0x0292, 0x0000, 0x002f, 
			0x0000, 0x02c1, 0x0000, 0x02f0, 0x0000, 0x031f, 0x0000, 0x034e, 
			0x0000, 0x037d, 0x0000, 0x03ac, 0x0000, 0x03db, 0x0000, 0x040a, 
			0x0000, 0x002f, 0x0000, 0x0439, 0x0000, 0x0468, 0x0000, 0x0497, 
			0x0000, 0x04c6, 0x0000, 0x04f5, 0x0000, 0x005e, 0x0000, 0x002f, 
			0x0000, 0x0524, 0x0000, 0x0468, 0x0000, 0x0553, 0x0000, 0x0497, 
			0x0000, 0x002f, 0x0000, 0x0178, 0x0000, 0x002f, 0x0000, 0x0582, 
			0x0000, 0x002f, 0x0000, 0x002f, 0x0000, 0x002f, 0x0000, 0x002f, 
			0x0000, 0x002f, 0x0000, 0x002f, 0x0000, 0x002f, 0x0000, 0x002f, 
			0x0000, 0x002f, 0x0000, 0x008d, 0x0000, 0x008d, 0x0000, 0x008d, 
			0x0000, 0x008d, 0x0000, 0x05b1, 0x0000, 0x008d, 0x0000, 0x008d, 
			0x0000, 0x05e0, 0x0000, 0x060f, 0x0000, 0x002f, 0x0000, 0x063e, 
			0x0000, 0x066d, 0x0000, 0x069c, 0x0000, 0x002f, 0x0000, 0x06cb, 
			0x0000, 0x005e, 0x0000, 0x002f, 0x0000, 0x06fa, 0x0000, 0x0497, 
			0x0000, 0x0729, 0x0000, 0x002f, 0x0000, 0x0178, 0x0000, 0x0758, 
			0x0000, 0x0787, 0x0000, 0x07b6, 0x0000, 0x07e5, 0x0000, 0x0814, 
			0x0000, 0x002f, 0x0000, 0x0843, 0x0000, 0x0872, 0x0000, 0x002f, 
			0x0000, 0x08a1, 0x0000, 0x008d, 0x0000, 0x008d, 0x0000, 0x08d0, 
			0x0000, 0x008d, 0x0000
		};

        /// <summary>
        /// Translates a state to a row index in the transition table
        /// </summary>
        private static readonly int[] ZZ_ROWMAP = zzUnpackRowMap();

        /// <summary>
        /// Decodes one row offset per automaton state, 97 in all, matching the action and attribute
        /// tables.
        /// </summary>
        private static int[] zzUnpackRowMap() {
            int[] result = new int[97];
            int offset = 0;
            offset = zzUnpackRowMap(ZZ_ROWMAP_PACKED_0, offset, result);
            return result;
        }

        /// <summary>
        /// Pairs consecutive elements into 32-bit values instead of run-length expanding them.
        /// </summary>
        private static int zzUnpackRowMap(ushort[] packed, int offset, int[] result) {
            int i = 0;  /* index in packed string  */
            int j = offset;  /* index in unpacked array */
            int l = packed.Length;
            while (i + 1 < l) {
                // The pair (0x0001, 0x0002) becomes (1 << 16) | 2 = 65538; a lone trailing element
                // is ignored by the loop test.
                int high = packed[i++] << 16;
                result[j++] = high | packed[i++];
            }
            return j;
        }

        /// <summary>
        /// Run-length packed transition targets, each stored one higher than its real value so that
        /// a stored 0 can encode the missing transition.
        /// </summary>
        private static readonly ushort[] ZZ_TRANS_PACKED_0 = {
			0x0001,    0x0002, 0x0001, 0x0003, 0x0001, 0x0004, 0x0001, 0x0005, 
			0x0001, 0x0006, 0x0001, 0x0004, 0x0001, 0x0003, 0x0001, 0x0007, 
			0x0001, 0x0004, 0x0001, 0x0008, 0x0002, 0x0004, 0x0001, 0x0009, 
			0x0001, 0x000a, 0x0001, 0x000b, 0x0001, 0x0007, 0x0001, 0x0002, 
			0x0001, 0x000c, 0x0001, 0x000d, 0x0001, 0x000e, 0x0001, 0x000f, 
			0x0001, 0x0010, 0x0001, 0x0011, 0x0001, 0x0012, 0x0001, 0x0013, 
			0x0001, 0x0014, 0x0001, 0x0015, 0x0001, 0x0016, 0x0001, 0x0017, 
			0x0001, 0x0018, 0x0001, 0x0019, 0x0001, 0x001a, 0x0001, 0x001b, 
			0x0001, 0x001c, 0x0001, 0x001d, 0x0001, 0x001e, 0x0001, 0x0004, 
			0x0001, 0x001f, 0x0001, 0x0020, 0x0001, 0x0021, 0x0001, 0x0022, 
			0x0001, 0x0023, 0x0004, 0x0004, 0x0001, 0x0024, 0x0030, 0x0000, 
			0x0001, 0x0003, 0x0001, 0x0025, 0x0001, 0x0000, 0x0001, 0x0026, 
			0x0001, 0x0025, 0x0001, 0x0003, 0x0001, 0x0000, 0x0001, 0x0027, 
			0x0001, 0x0003, 0x0001, 0x0025, 0x0001, 0x0028, 0x0017, 0x0000, 
			0x0001, 0x0028, 0x0009, 0x0025, 0x0001, 0x0027, 0x0001, 0x0025, 
			0x0001, 0x0000, 0x0003, 0x0004, 0x0001, 0x0029, 0x0002, 0x0004, 
			0x0001, 0x0000, 0x0004, 0x0004, 0x0017, 0x0000, 0x000c, 0x0004, 
			0x0001, 0x0000, 0x0001, 0x002a, 0x0004, 0x0000, 0x0001, 0x002a, 
			0x0002, 0x0000, 0x0001, 0x002a, 0x0026, 0x0000, 0x0001, 0x002b, 
			0x0001, 0x002c, 0x0001, 0x0000, 0x0001, 0x0026, 0x0001, 0x002c, 
			0x0001, 0x002d, 0x0001, 0x0000, 0x0001, 0x002e, 0x0001, 0x002d, 
			0x0001, 0x002f, 0x0001, 0x0030, 0x0017, 0x0000, 0x0001, 0x0030, 
			0x0009, 0x002c, 0x0001, 0x002e, 0x0001, 0x002c, 0x000c, 0x0000, 
			0x0001, 0x0031, 0x0024, 0x0000, 0x0001, 0x0029, 0x0002, 0x0000, 
			0x0001, 0x0029, 0x0002, 0x0000, 0x0001, 0x0029, 0x0001, 0x0000, 
			0x0002, 0x0029, 0x0017, 0x0000, 0x000c, 0x0029, 0x000e, 0x0032, 
			0x0001, 0x0033, 0x0001, 0x0000, 0x0001, 0x0034, 0x001e, 0x0032, 
			0x0013, 0x0000, 0x0001, 0x0035, 0x0035, 0x0000, 0x0001, 0x0036, 
			0x002f, 0x0000, 0x0001, 0x0037, 0x0035, 0x0000, 0x0001, 0x0038, 
			0x002b, 0x0000, 0x0001, 0x0039, 0x0002, 0x0000, 0x0001, 0x003a, 
			0x002c, 0x0000, 0x0001, 0x003b, 0x0001, 0x0000, 0x0001, 0x003c, 
			0x002e, 0x0000, 0x0001, 0x003d, 0x000d, 0x0000, 0x0003, 0x0004, 
			0x0001, 0x0029, 0x0002, 0x0004, 0x0001, 0x0000, 0x0004, 0x0004, 
			0x0017, 0x0000, 0x0001, 0x0004, 0x0001, 0x003e, 0x000a, 0x0004, 
			0x0001, 0x0000, 0x0003, 0x0004, 0x0001, 0x0029, 0x0002, 0x0004, 
			0x0001, 0x0000, 0x0004, 0x0004, 0x0017, 0x0000, 0x0001, 0x003f, 
			0x000b, 0x0004, 0x0001, 0x0000, 0x0003, 0x0004, 0x0001, 0x0029, 
			0x0002, 0x0004, 0x0001, 0x0000, 0x0004, 0x0004, 0x0017, 0x0000, 
			0x0001, 0x0040, 0x0003, 0x0004, 0x0001, 0x0041, 0x0007, 0x0004, 
			0x0001, 0x0000, 0x0003, 0x0004, 0x0001, 0x0029, 0x0002, 0x0004, 
			0x0001, 0x0000, 0x0004, 0x0004, 0x0017, 0x0000, 0x0009, 0x0004, 
			0x0001, 0x0042, 0x0002, 0x0004, 0x0001, 0x0000, 0x0003, 0x0004, 
			0x0001, 0x0029, 0x0002, 0x0004, 0x0001, 0x0000, 0x0004, 0x0004, 
			0x0017, 0x0000, 0x0001, 0x0043, 0x0003, 0x0004, 0x0001, 0x0044, 
			0x0007, 0x0004, 0x0001, 0x0000, 0x0003, 0x0004, 0x0001, 0x0029, 
			0x0002, 0x0004, 0x0001, 0x0000, 0x0004, 0x0004, 0x0017, 0x0000, 
			0x0007, 0x0004, 0x0001, 0x0045, 0x0004, 0x0004, 0x0001, 0x0000, 
			0x0003, 0x0004, 0x0001, 0x0029, 0x0002, 0x0004, 0x0001, 0x0000, 
			0x0004, 0x0004, 0x0017, 0x0000, 0x0007, 0x0004, 0x0001, 0x0046, 
			0x0004, 0x0004, 0x0001, 0x0000, 0x0001, 0x002a, 0x0001, 0x0047, 
			0x0002, 0x0000, 0x0001, 0x0047, 0x0001, 0x002a, 0x0001, 0x0000, 
			0x0001, 0x0047, 0x0001, 0x002a, 0x0001, 0x0047, 0x0001, 0x0048, 
			0x0017, 0x0000, 0x0001, 0x0048, 0x000b, 0x0047, 0x0002, 0x0000, 
			0x0001, 0x0025, 0x0002, 0x0000, 0x0001, 0x0025, 0x0002, 0x0000, 
			0x0001, 0x0025, 0x0001, 0x0000, 0x0002, 0x0025, 0x0017, 0x0000, 
			0x000c, 0x0025, 0x0001, 0x0000, 0x0001, 0x0049, 0x0004, 0x0000, 
			0x0001, 0x0049, 0x0002, 0x0000, 0x0001, 0x0049, 0x0002, 0x0000, 
			0x0001, 0x004a, 0x0006, 0x0000, 0x0001, 0x004a, 0x001c, 0x0000, 
			0x0006, 0x0029, 0x0001, 0x0000, 0x0004, 0x0029, 0x0017, 0x0000, 
			0x000c, 0x0029, 0x0001, 0x0000, 0x0001, 0x002a, 0x0001, 0x004b, 
			0x0002, 0x0000, 0x0001, 0x004b, 0x0001, 0x002a, 0x0001, 0x0000, 
			0x0001, 0x004b, 0x0001, 0x002a, 0x0001, 0x004b, 0x0001, 0x004c, 
			0x0017, 0x0000, 0x0001, 0x004c, 0x000b, 0x004b, 0x0001, 0x0000, 
			0x0001, 0x004d, 0x0001, 0x004e, 0x0001, 0x0000, 0x0001, 0x0026, 
			0x0001, 0x004e, 0x0001, 0x002d, 0x0001, 0x0000, 0x0001, 0x004f, 
			0x0001, 0x002d, 0x0001, 0x004e, 0x0001, 0x0050, 0x0017, 0x0000, 
			0x0001, 0x0050, 0x0009, 0x004e, 0x0001, 0x004f, 0x0001, 0x004e, 
			0x0001, 0x0000, 0x0001, 0x0051, 0x0001, 0x0052, 0x0002, 0x0000, 
			0x0002, 0x0051, 0x0001, 0x0000, 0x0001, 0x0052, 0x0001, 0x0051, 
			0x0001, 0x0052, 0x0001, 0x0051, 0x0017, 0x0000, 0x0001, 0x0051, 
			0x0005, 0x0052, 0x0002, 0x0051, 0x0003, 0x0052, 0x0001, 0x0051, 
			0x000e, 0x0032, 0x0001, 0x0053, 0x0001, 0x0000, 0x0001, 0x0034, 
			0x001e, 0x0032, 0x0001, 0x0000, 0x0003, 0x0004, 0x0001, 0x0029, 
			0x0002, 0x0004, 0x0001, 0x0000, 0x0004, 0x0004, 0x0017, 0x0000, 
			0x000a, 0x0004, 0x0001, 0x0054, 0x0001, 0x0004, 0x0001, 0x0000, 
			0x0003, 0x0004, 0x0001, 0x0029, 0x0002, 0x0004, 0x0001, 0x0000, 
			0x0004, 0x0004, 0x0017, 0x0000, 0x0008, 0x0004, 0x0001, 0x0055, 
			0x0003, 0x0004, 0x0001, 0x0000, 0x0003, 0x0004, 0x0001, 0x0029, 
			0x0002, 0x0004, 0x0001, 0x0000, 0x0004, 0x0004, 0x0017, 0x0000, 
			0x0003, 0x0004, 0x0001, 0x0056, 0x0008, 0x0004, 0x0001, 0x0000, 
			0x0001, 0x0057, 0x0004, 0x0000, 0x0001, 0x0057, 0x0002, 0x0000, 
			0x0001, 0x0057, 0x0002, 0x0000, 0x0001, 0x0058, 0x0006, 0x0000, 
			0x0001, 0x0058, 0x001c, 0x0000, 0x0001, 0x0049, 0x0001, 0x0059, 
			0x0002, 0x0000, 0x0001, 0x0059, 0x0001, 0x0049, 0x0001, 0x0000, 
			0x0001, 0x0059, 0x0001, 0x0049, 0x0002, 0x0059, 0x0017, 0x0000, 
			0x000c, 0x0059, 0x0001, 0x0000, 0x0001, 0x0049, 0x0004, 0x0000, 
			0x0001, 0x0049, 0x0002, 0x0000, 0x0001, 0x0049, 0x0026, 0x0000, 
			0x0001, 0x005a, 0x0004, 0x0000, 0x0001, 0x005a, 0x0002, 0x0000, 
			0x0001, 0x005a, 0x0002, 0x0000, 0x0001, 0x005b, 0x0006, 0x0000, 
			0x0001, 0x005b, 0x001c, 0x0000, 0x0002, 0x004e, 0x0002, 0x0000, 
			0x0001, 0x004e, 0x0002, 0x0000, 0x0001, 0x004e, 0x0001, 0x0000, 
			0x0002, 0x004e, 0x0017, 0x0000, 0x000c, 0x004e, 0x0001, 0x0000, 
			0x0001, 0x0051, 0x0001, 0x005c, 0x0002, 0x0000, 0x0002, 0x0051, 
			0x0001, 0x0000, 0x0001, 0x005d, 0x0001, 0x0051, 0x0001, 0x005c, 
			0x0001, 0x0051, 0x0017, 0x0000, 0x0001, 0x0051, 0x0005, 0x005c, 
			0x0002, 0x0051, 0x0002, 0x005c, 0x0001, 0x005d, 0x0001, 0x0051, 
			0x0001, 0x0000, 0x0003, 0x0004, 0x0001, 0x0029, 0x0002, 0x0004, 
			0x0001, 0x0000, 0x0004, 0x0004, 0x0017, 0x0000, 0x0001, 0x005e, 
			0x000b, 0x0004, 0x0001, 0x0000, 0x0003, 0x0004, 0x0001, 0x0029, 
			0x0002, 0x0004, 0x0001, 0x0000, 0x0004, 0x0004, 0x0017, 0x0000, 
			0x0004, 0x0004, 0x0001, 0x005f, 0x0007, 0x0004, 0x0001, 0x0000, 
			0x0003, 0x0004, 0x0001, 0x0029, 0x0002, 0x0004, 0x0001, 0x0000, 
			0x0004, 0x0004, 0x0017, 0x0000, 0x0008, 0x0004, 0x0001, 0x0060, 
			0x0003, 0x0004, 0x0001, 0x0000, 0x0001, 0x0057, 0x0001, 0x0047, 
			0x0002, 0x0000, 0x0001, 0x0047, 0x0001, 0x0057, 0x0001, 0x0000, 
			0x0001, 0x0047, 0x0001, 0x0057, 0x0002, 0x0047, 0x0017, 0x0000, 
			0x000c, 0x0047, 0x0001, 0x0000, 0x0001, 0x0057, 0x0004, 0x0000, 
			0x0001, 0x0057, 0x0002, 0x0000, 0x0001, 0x0057, 0x0026, 0x0000, 
			0x0001, 0x005a, 0x0001, 0x004b, 0x0002, 0x0000, 0x0001, 0x004b, 
			0x0001, 0x005a, 0x0001, 0x0000, 0x0001, 0x004b, 0x0001, 0x005a, 
			0x0002, 0x004b, 0x0017, 0x0000, 0x000c, 0x004b, 0x0001, 0x0000, 
			0x0001, 0x005a, 0x0004, 0x0000, 0x0001, 0x005a, 0x0002, 0x0000, 
			0x0001, 0x005a, 0x0027, 0x0000, 0x0001, 0x005c, 0x0005, 0x0000, 
			0x0001, 0x005c, 0x0001, 0x0000, 0x0001, 0x005c, 0x0019, 0x0000, 
			0x0005, 0x005c, 0x0002, 0x0000, 0x0003, 0x005c, 0x0002, 0x0000, 
			0x0003, 0x0004, 0x0001, 0x0029, 0x0002, 0x0004, 0x0001, 0x0000, 
			0x0004, 0x0004, 0x0017, 0x0000, 0x0001, 0x0061, 0x000b, 0x0004, 
			0x0000
		};

        /**
		* The transition table of the DFA
		*/
        private static readonly int[] ZZ_TRANS = zzUnpackTrans();

        /// <summary>
        /// Sizes the flat transition array that get_token() indexes as row offset plus character
        /// class.
        /// </summary>
        private static int[] zzUnpackTrans() {
            int[] result = new int[2303];
            int offset = 0;
            offset = zzUnpackTrans(ZZ_TRANS_PACKED_0, offset, result);
            return result;
        }

        /// <summary>
        /// Same run-length scheme as zzUnpackAction(), except that every value is decremented
        /// before it is written.
        /// </summary>
        private static int zzUnpackTrans(ushort[] packed, int offset, int[] result) {
            int i = 0;       /* index in packed string  */
            int j = offset;  /* index in unpacked array */
            int l = packed.Length;
            while (i + 1 < l) {
                int count = packed[i++];
                int value = packed[i++];
                // A stored 0 becomes -1, the value get_token() reads as no transition; a pair (2,
                // 5) writes 4 twice.
                value--;
                do result[j++] = value; while (--count > 0);
            }
            return j;
        }


        /// <summary>
        /// Packed (count, value) pairs giving one flag set per automaton state, read by get_token()
        /// through ZZ_ATTRIBUTE.
        /// </summary>
        private static readonly ushort[] ZZ_ATTRIBUTE_PACKED_0 = {
			0x0001,    0x0000, 0x0001, 0x0009, 0x0002, 0x0001, 0x0001, 0x0009, 
			0x0001, 0x0001, 0x0001, 0x0009, 0x0004, 0x0001, 0x0002, 0x0009, 
			0x0001, 0x0001, 0x0006, 0x0009, 0x0002, 0x0001, 0x0002, 0x0009, 
			0x0003, 0x0001, 0x0001, 0x0009, 0x0008, 0x0001, 0x0001, 0x0009, 
			0x0006, 0x0001, 0x0001, 0x0009, 0x0004, 0x0001, 0x0001, 0x0009, 
			0x0001, 0x0000, 0x0001, 0x0009, 0x0001, 0x0000, 0x0009, 0x0009, 
			0x0009, 0x0001, 0x0001, 0x0009, 0x0002, 0x0001, 0x0001, 0x0000, 
			0x0001, 0x0009, 0x0002, 0x0001, 0x0001, 0x0009, 0x0003, 0x0001, 
			0x0001, 0x0009, 0x0005, 0x0001, 0x0001, 0x0000, 0x0001, 0x0009, 
			0x0001, 0x0001, 0x0001, 0x0000, 0x0001, 0x0009, 0x0005, 0x0001, 
			0x0000
		};

        /* isFinal list */
        private static readonly int[] ZZ_ATTRIBUTE = zzUnpackAttribute();

        /// <summary>
        /// Decodes 97 flag entries; bit 1 marks a state that accepts a match and bit 8 makes
        /// get_token() stop scanning once it enters that state.
        /// </summary>
        private static int[] zzUnpackAttribute() {
            int[] result = new int[97];
            int offset = 0;
            offset = zzUnpackAttribute(ZZ_ATTRIBUTE_PACKED_0, offset, result);
            return result;
        }

        /// <summary>
        /// Plain run-length expansion with no adjustment of values, returning the next free index.
        /// </summary>
        private static int zzUnpackAttribute(ushort[] packed, int offset, int[] result) {
            int i = 0;       /* index in packed string  */
            int j = offset;  /* index in unpacked array */
            int l = packed.Length;
            while (i + 1 < l) {
                int count = packed[i++];
                int value = packed[i++];
                do result[j++] = value; while (--count > 0);
            }
            return j;
        }
        /* user code: */


        public CyExprLexerNew() {
            // No reader is bound here; zzRefill() calls Read on zzReader, so Reset or yyreset must
            // supply one before get_token() runs.
            this.zzReader = null;
            this.zzAtBOL = zzAtBOL;
        }

        /// <summary>
        /// Binds the reader through the single-argument constructor first, then replaces loc so
        /// both ends of every location carry the file name.
        /// </summary>
        public CyExprLexerNew(TextReader reader, string filename) : this(reader) {
            SetLoc(filename);
        }

        /// <summary>
        /// Allows the scanner to be reused with a new reader and file name.
        /// </summary>
        public void Reset(TextReader reader, string filename) {
            // Positions, counters and lexical state are cleared first; the buffer array is kept,
            // including any growth from earlier input.
            yyreset(reader);
            // loc is replaced separately because yyreset() does not touch it.
            SetLoc(filename);
        }

        /// <summary>
        /// Replaces loc with a fresh location whose begin and end both carry the given name.
        /// </summary>
        void SetLoc(string filename) {
            this.loc = new location();
            // A null name is stored as "<unknown>" so locations never hold a null file name.
            if (filename == null)
                filename = "<unknown>";
            this.loc.begin.filename = this.loc.end.filename = filename;
        }

        /// <summary>
        /// Uses the initial buffer size and YYINITIAL; zzAtBOL keeps its field initializer.
        /// </summary>
        public CyExprLexerNew(System.IO.TextReader reader) {
            this.zzReader = reader;
        }


        /// <summary>
        /// Wraps the stream in a StreamReader; yyclose() later closes that reader, and closing a
        /// StreamReader also closes the stream it wraps.
        /// </summary>
        public CyExprLexerNew(System.IO.Stream reader)
            : this(new System.IO.StreamReader(reader)) {
        }

        /// <summary>
        /// Unpacks the compressed character translation table.
        /// </summary>
        /// <param name="packed">packed The packed character translation table</param>
        /// <returns>The unpacked character translation table</returns>
        private static char[] zzUnpackCMap(ushort[] packed) {
            // One entry per UTF-16 code unit, so any char read from the buffer indexes it
            // directly.
            char[] map = new char[0x10000];
            int i = 0;  /* index in packed string  */
            int j = 0;  /* index in unpacked array */

            // Consumes exactly the first 144 packed elements, that is 72 (count, value) pairs;
            // code units past the last written entry keep the default value 0.
            while (i < 144) {
                int count = packed[i++];
                char value = (char)packed[i++];
                // Each pair fills count consecutive code units with the same class; a pair (5, 2)
                // gives five code units class 2.
                do map[j++] = value; while (--count > 0);
            }
            return map;
        }


        /// <summary>
        /// Refills the input buffer.
        /// </summary>
        /// <returns><c>true</c>, if EOF was reached, otherwise <c>false</c>.</returns>
        private bool zzRefill() {

            /* first: make room (if you can) */
            if (zzStartRead > 0) {
                // Moves the unfinished match to the front of the buffer so the space before it can
                // be reused; with zzStartRead 100 and zzEndRead 150, 50 chars move to indexes 0
                // through 49.
                Array.Copy(zzBuffer, zzStartRead,
								 zzBuffer, 0,
								 zzEndRead - zzStartRead);

                /* translate stored positions */
                zzEndRead -= zzStartRead;
                // Every cached position shifts by the same amount so that they keep pointing at
                // the same characters; in that example zzCurrentPos 130 becomes 30.
                zzCurrentPos -= zzStartRead;
                zzMarkedPos -= zzStartRead;
                zzPushbackPos -= zzStartRead;
                // After compaction the match starts at 0, which is what yytext() and yylength()
                // depend on.
                zzStartRead = 0;
            }

            /* is the buffer big enough? */
            if (zzCurrentPos >= zzBuffer.Length) {
                /* if not: blow it up */
                char[] newBuffer = new char[zzCurrentPos * 2];
                // Growth happens only when the current match alone fills the buffer, for example
                // 16384 chars grows the buffer to 32768; the old contents are copied so positions
                // stay valid.
                Array.Copy(zzBuffer, 0, newBuffer, 0, zzBuffer.Length);
                // The array may be replaced, so get_token() reloads its cached buffer reference
                // after every refill.
                zzBuffer = newBuffer;
            }

            /* finally: fill the buffer with new input */
            int numRead = zzReader.Read(zzBuffer, zzEndRead,
											zzBuffer.Length - zzEndRead);

            // TextReader.Read returns 0 once input is exhausted, which is reported as end of file;
            // zzEndRead stays unchanged in that case.
            if (numRead <= 0) {
                return true;
            } else {
                // New characters are appended after those already buffered, and false tells the
                // caller scanning can go on.
                zzEndRead += numRead;
                return false;
            }
        }

        /// <summary>
        /// Closes the input stream.
        /// </summary>
        public void yyclose() {
            // Marking end of file makes the next get_token() call see YYEOF without reading again.
            zzAtEOF = true;            /* indicate end of file */
            // Pulling zzEndRead back to the match start drops any buffered characters not yet
            // scanned.
            zzEndRead = zzStartRead;  /* invalidate buffer    */

            // The null check allows closing a scanner built with the parameterless constructor
            // that never received a reader.
            if (zzReader != null)
                zzReader.Close();
        }

        /// <summary>
        /// Resets the scanner to read from a new input stream.
        /// Does not close the old reader.
        /// </summary>
        /// <param name="reader">the new input stream</param>
        public void yyreset(System.IO.TextReader reader) {
            // The previous reader is left open; the caller keeps ownership of it.
            zzReader = reader;
            zzAtBOL = true;
            zzAtEOF = false;
            zzEOFDone = false;
            // Zeroing the positions discards buffered text from the old reader, so nothing from it
            // leaks into the next token.
            zzEndRead = zzStartRead = 0;
            zzCurrentPos = zzMarkedPos = zzPushbackPos = 0;
            // Line and column counting restarts at 0 for the new input.
            yyline = yychar = yycolumn = 0;
            // Scanning restarts in the only lexical state declared here.
            zzLexicalState = YYINITIAL;
        }

        /// <summary>
        /// Returns the current lexical state.
        /// </summary>
        public int yystate() {
            // This value is also the automaton state that each new match starts from, as
            // get_token() copies it into zzState.
            return zzLexicalState;
        }

        /// <summary>
        /// Enters a new lexical state
        /// </summary>
        /// <param name="newState">the new lexical state</param>
        public void yybegin(int newState) {
            // No check is made that newState is a start state with a row in ZZ_ROWMAP.
            zzLexicalState = newState;
        }

        /// <summary>
        /// Returns the text matched by the current regular expression.
        /// </summary>
        public string yytext() {
            // Builds a new string from the match region, so the result stays valid after the
            // buffer is compacted or refilled.
            return (new string(zzBuffer, zzStartRead, zzMarkedPos - zzStartRead));
        }

        /// <summary>
        /// Returns the character at position <tt>pos</tt> from the
        /// matched text.
        /// </summary>
        /// It is equivalent to yytext().CharAt(pos), but faster
        /// <param name="pos">the position of the character to fetch. 
		/// A value from 0 to yylength()-1.</param>
        public char yycharat(int pos) {
            // No bounds check is made against yylength(), so the caller must keep pos within the
            // matched text.
            return zzBuffer[zzStartRead + pos];
        }

        /// <summary>
        /// Returns the length of the matched text region.
        /// </summary>
        public int yylength() {
            // Shrinks after yypushback(), since that moves zzMarkedPos back.
            return zzMarkedPos - zzStartRead;
        }


        /// <summary>
        /// Reports an error that occured while scanning.
        /// </summary>
        /// <description>
        /// In a wellformed scanner (no or only correct usage of 
        /// yypushback(int) and a match-all fallback rule) this method 
        /// will only be called with things that "Can't Possibly Happen".
        /// If this method is called, something is seriously wrong
        /// (e.g. a JFlex bug producing a faulty scanner etc.).
        ///
        /// Usual syntax/scanner level error handling should be done
        /// in error fallback rules.
        /// </description>
        /// <param name="errorCode">the code of the errormessage to display</param>
        private void zzScanError(int errorCode) {
            // Codes outside the message table fall back to the unknown-error message instead of
            // failing on the lookup.
            string message;
            try {
                message = ZZ_ERROR_MSG[errorCode];
            } catch (System.IndexOutOfRangeException) {
                // Negative codes also land here, because array indexing with them throws the same
                // IndexOutOfRangeException.
                message = ZZ_ERROR_MSG[ZZ_UNKNOWN_ERROR];
            }
            // A plain Exception is thrown, so callers of token() and get_token() see scanner
            // failures as that type.
            throw new Exception(message);
        }



        /// <summary>
        /// Pushes the specified amount of characters back into the input
        /// stream.
        /// 
        /// They will be read again by then next call of the scanning
        /// method
        /// </summary>
        /// <param name="number">the number of characters to be read again.
		/// This number must not be greater than yylength()!</param>
        public void yypushback(int number) {
            // Pushing back more than the current match would move zzMarkedPos before zzStartRead,
            // so it raises ZZ_PUSHBACK_2BIG instead.
            if (number > yylength())
                zzScanError(ZZ_PUSHBACK_2BIG);

            // The next get_token() call starts at the new zzMarkedPos; after matching "abc",
            // pushing back 1 leaves yytext() as "ab" and rescans from "c".
            zzMarkedPos -= number;
        }
        /// <summary>
        /// Closes the stream at the end of file
        /// </summary>
        private void zzDoEOF() {
            // The flag makes the close happen once, even though get_token() keeps returning EOF on
            // later calls.
            if (!zzEOFDone) {
                zzEOFDone = true;
                yyclose();
            }
        }

        /**
         * Resumes scanning until the next regular expression is matched,
         * the end of input is encountered or an I/O-Error occurs.
         */
        public yytokentype get_token() {
            // Starts at 0 so the default branch has a defined value to compare with YYEOF.
            int zzInput = 0;
            int zzAction;

            /* cached fields: */
            int zzCurrentPosL;
            // Local copies of fields and tables used in the inner loop; they must be written back
            // before zzRefill() and reloaded after it, because it shifts positions and can replace
            // the buffer.
            int zzMarkedPosL;
            int zzEndReadL = zzEndRead;
            char[] zzBufferL = zzBuffer;
            char[] zzCMapL = ZZ_CMAP;

            int[] zzTransL = ZZ_TRANS;
            int[] zzRowMapL = ZZ_ROWMAP;
            int[] zzAttrL = ZZ_ATTRIBUTE;

            // The loop repeats only when a match is skipped (action 6); every other outcome
            // returns a token or throws.
            while (true) {
                // On entry zzStartRead through zzMarkedPos still bound the previous match, which
                // is counted below before a new match begins.
                zzMarkedPosL = zzMarkedPos;

                // zzR records that the last char counted was a carriage return, so a following
                // line feed is not counted as a second line break.
                bool zzR = false;
                // Advancing yyline and yycolumn over the previous match leaves them at the start
                // of the match about to be scanned.
                for (zzCurrentPosL = zzStartRead; zzCurrentPosL < zzMarkedPosL; zzCurrentPosL++) {
                    switch (zzBufferL[zzCurrentPosL]) {
                        // These terminators each start a new line and reset the column.
                        case '\u000B':
                        case '\u000C':
                        case '\u0085':
                        case '\u2028':
                        case '\u2029':
                            yyline++;
                            yycolumn = 0;
                            zzR = false;
                            break;
                        // A carriage return counts as a line break by itself; the flag lets a line
                        // feed right after it join the same break.
                        case '\r':
                            yyline++;
                            yycolumn = 0;
                            zzR = true;
                            break;
                        case '\n':
                            // The line feed of a carriage return and line feed pair adds nothing,
                            // so the pair counts once.
                            if (zzR)
                                zzR = false;
                            else {
                                yyline++;
                                yycolumn = 0;
                            }
                            break;
                        // Every other char, tab included, advances the column by one.
                        default:
                            zzR = false;
                            yycolumn++;
                            break;
                    }
                }

                // When the previous match ended on a carriage return, the next char decides
                // whether the following scan will count a line feed as an extra line.
                if (zzR) {
                    bool zzPeek;
                    // The next char is already buffered and can be read directly.
                    if (zzMarkedPosL < zzEndReadL)
                        zzPeek = zzBufferL[zzMarkedPosL] == '\n';
                    else if (zzAtEOF)
                        zzPeek = false;
                    else {
                        // Reading more input here can compact or replace the buffer, so the cached
                        // marked position, buffer and end are reloaded.
                        bool eof = zzRefill();
                        zzMarkedPosL = zzMarkedPos;
                        zzBufferL = zzBuffer;
                        zzEndReadL = zzEndRead;
                        if (eof)
                            zzPeek = false;
                        else
                            zzPeek = zzBufferL[zzMarkedPosL] == '\n';
                    }
                    // The line feed will be counted when its own match is processed, since zzR
                    // starts false there; lowering yyline now makes the pair count once, for
                    // example 4 to 5 at the carriage return, back to 4, then 5 at the line feed.
                    if (zzPeek) yyline--;
                }
                // -1 stands for no accepting state reached yet; it sends the switch below to its
                // default branch.
                zzAction = -1;

                // The new match starts where the previous one was marked to end, which includes
                // any pushback.
                zzCurrentPosL = zzCurrentPos = zzStartRead = zzMarkedPosL;

                // The lexical state number is used directly as the starting automaton state.
                zzState = zzLexicalState;

                // The constant is true, so this is an unbounded loop left only by break.
                while (ZZ_SPURIOUS_WARNINGS_SUCK) {
                    // Reads the next buffered char and advances the scan position.
                    if (zzCurrentPosL < zzEndReadL)
                        zzInput = zzBufferL[zzCurrentPosL++];
                    else if (zzAtEOF) {
                        zzInput = YYEOF;
                        break;
                    } else {
                        // store back cached positions
                        zzCurrentPos = zzCurrentPosL;
                        zzMarkedPos = zzMarkedPosL;
                        bool eof = zzRefill();
                        // get translated positions and possibly new buffer
                        zzCurrentPosL = zzCurrentPos;
                        zzMarkedPosL = zzMarkedPos;
                        zzBufferL = zzBuffer;
                        zzEndReadL = zzEndRead;
                        // When nothing more can be read the scan stops with YYEOF, and the last
                        // accepting state found so far decides the token.
                        if (eof) {
                            zzInput = YYEOF;
                            break;
                        } else
                            zzInput = zzBufferL[zzCurrentPosL++];
                    }
                    // The transition is looked up at the state's row offset plus the char's class;
                    // a row offset of 141 and class 5 gives index 146.
                    int zzNext = zzTransL[zzRowMapL[zzState] + zzCMapL[zzInput]];
                    // -1 means no longer match can exist, so the longest match recorded so far is
                    // the result.
                    if (zzNext == -1) break;
                    zzState = zzNext;

                    // Bit 1 marks an accepting state; its match end is recorded but scanning
                    // continues, so a longer match can replace it.
                    int zzAttributes = zzAttrL[zzState];
                    if ((zzAttributes & 1) == 1) {
                        zzAction = zzState;
                        zzMarkedPosL = zzCurrentPosL;
                        // Bit 8 stops the scan at once, as no transition from such a state can
                        // lead to a longer match.
                        if ((zzAttributes & 8) == 8) break;
                    }
                }

                // store back cached position
                zzMarkedPos = zzMarkedPosL;

                // Accepting states map through ZZ_ACTION to action numbers; several action numbers
                // give the same token, such as 2, 31 and 53 all giving INTEGER.
                switch (zzAction < 0 ? zzAction : ZZ_ACTION[zzAction]) {
                    // Each case returns its token with zzStartRead and zzMarkedPos bounding the
                    // match, which is what yytext() and token() read.
                    case 28: {
                        return yytokentype.EXT_IDENT;
                    }
                    case 25: {
                        return yytokentype.SEMI;
                    }
                    case 16: {
                        return yytokentype.QMARK;
                    }
                    case 56: {
                        return yytokentype.ERROR;
                    }
                    case 4: {
                        return yytokentype.USCORE;
                    }
                    case 5: {
                        return yytokentype.STRCAT;
                    }
                    case 9: {
                        return yytokentype.LPAREN;
                    }
                    case 21: {
                        return yytokentype.TILDE;
                    }
                    case 44: {
                        return yytokentype.STR_NE;
                    }
                    case 35: {
                        return yytokentype.AND;
                    }
                    case 48: {
                        return yytokentype.STR_GT;
                    }
                    case 45: {
                        return yytokentype.STR_LE;
                    }
                    case 7: {
                        return yytokentype.MINUS;
                    }
                    case 50: {
                        return yytokentype.FLOAT;
                    }
                    case 24: {
                        return yytokentype.GTHAN;
                    }
                    case 17: {
                        return yytokentype.COLON;
                    }
                    case 53: {
                        return yytokentype.INTEGER;
                    }
                    case 2: {
                        return yytokentype.INTEGER;
                    }
                    case 22: {
                        return yytokentype.EXLM;
                    }
                    case 10: {
                        return yytokentype.RPAREN;
                    }
                    case 19: {
                        return yytokentype.PIPE;
                    }
                    case 3: {
                        return yytokentype.IDENT;
                    }
                    case 13: {
                        return yytokentype.FSLASH;
                    }
                    case 29: {
                        return yytokentype.FLOAT;
                    }
                    case 42: {
                        return yytokentype.EQUAL;
                    }
                    case 30: {
                        return yytokentype.ERROR;
                    }
                    case 38: {
                        return yytokentype.LSH;
                    }
                    case 40: {
                        return yytokentype.RSH;
                    }
                    case 27: {
                        return yytokentype.FLOAT;
                    }
                    case 55: {
                        return yytokentype.ERROR;
                    }
                    case 18: {
                        return yytokentype.AMPR;
                    }
                    case 11: {
                        return yytokentype.PLUS;
                    }
                    case 26: {
                        return yytokentype.ERROR;
                    }
                    case 23: {
                        return yytokentype.LTHAN;
                    }
                    // The match is skipped: the outer loop counts its chars into yyline and
                    // yycolumn and starts the next match after it.
                    case 6: {
                        break;
                    }
                    case 20: {
                        return yytokentype.CARET;
                    }
                    case 57: {
                        return yytokentype.TRUE;
                    }
                    case 49: {
                        return yytokentype.ERROR;
                    }
                    case 41: {
                        return yytokentype.GT_EQ;
                    }
                    case 37: {
                        return yytokentype.NOTEQUAL;
                    }
                    case 8: {
                        return yytokentype.DOLLAR;
                    }
                    case 33: {
                        return yytokentype.QSTRING;
                    }
                    case 36: {
                        return yytokentype.OR;
                    }
                    case 32: {
                        return yytokentype.DEC;
                    }
                    case 15: {
                        return yytokentype.COMMA;
                    }
                    case 59: {
                        return yytokentype.FALSE;
                    }
                    case 51: {
                        return yytokentype.ERROR;
                    }
                    case 31: {
                        return yytokentype.INTEGER;
                    }
                    case 47: {
                        return yytokentype.STR_GE;
                    }
                    case 43: {
                        return yytokentype.STR_EQ;
                    }
                    case 12: {
                        return yytokentype.STAR;
                    }
                    case 52: {
                        return yytokentype.ERROR;
                    }
                    case 39: {
                        return yytokentype.LT_EQ;
                    }
                    case 58: {
                        return yytokentype.CAST;
                    }
                    case 14: {
                        return yytokentype.PERCENT;
                    }
                    case 54: {
                        return yytokentype.ERROR;
                    }
                    case 46: {
                        return yytokentype.STR_LT;
                    }
                    case 34: {
                        return yytokentype.INC;
                    }
                    case 1: {
                        return yytokentype.ERROR;
                    }
                    default:
                    // End of input with the scan position still at the match start ends scanning;
                    // later calls take this path again and keep returning EOF.
                    if (zzInput == YYEOF && zzStartRead == zzCurrentPos) {
                        zzAtEOF = true;
                        // zzDoEOF() closes the reader only on the first arrival here.
                        zzDoEOF();
                        if (ZZ_SPURIOUS_WARNINGS_SUCK) {
                            return yytokentype.EOF;
                        }
                    } else {
                        // Any other case with no accepting state, for unmatched input, throws via
                        // ZZ_NO_MATCH.
                        zzScanError(ZZ_NO_MATCH);
                    }
                        // zzScanError() always throws, so this break is not reached through that
                        // branch.
                        break;
                }
            }
        }
    }
}
