// A stand-in for the ANTLR 2 C# runtime: tokens, the token buffer with lookahead, mark and rewind,
// the LL(k) parser base class and the recognition exceptions, as the generated parser calls them.
using System;
using System.Collections.Generic;

namespace antlr.collections
{
    /// <summary>A node of a parse tree (the expression parser builds none).</summary>
    public interface AST
    {
        int Type { get; }
        string getText();
    }
}

namespace antlr
{
    public static class Token
    {
        public const int INVALID_TYPE = 0;
        public const int EOF_TYPE = 1;
        public const int SKIP = -1;
    }

    public interface IToken
    {
        int Type { get; set; }
        string getText();
        void setText(string text);
        int getLine();
        int getColumn();
    }

    public class CommonToken : IToken
    {
        string m_text;

        public CommonToken(int type, string text)
            : this(type, text, 1, 1)
        {
        }

        public CommonToken(int type, string text, int line, int column)
        {
            Type = type;
            m_text = text;
            Line = line;
            Column = column;
        }

        public int Type { get; set; }
        public int Line { get; set; }
        public int Column { get; set; }

        public string getText() { return m_text; }
        public void setText(string text) { m_text = text; }
        public int getLine() { return Line; }
        public int getColumn() { return Column; }

        public override string ToString()
        {
            return "[\"" + m_text + "\",<" + Type + ">,line=" + Line + ",col=" + Column + "]";
        }
    }

    /// <summary>A source of tokens: a lexer.</summary>
    public interface TokenStream
    {
        IToken nextToken();
    }

    /// <summary>
    /// Lookahead over a token stream. Tokens stay buffered from the last reset, so a mark can be
    /// rewound to while guessing.
    /// </summary>
    public class TokenBuffer
    {
        readonly TokenStream m_input;
        readonly List<IToken> m_tokens = new List<IToken>();
        int m_pos;

        public TokenBuffer(TokenStream input)
        {
            m_input = input;
        }

        void Fill(int i)
        {
            while (m_tokens.Count < m_pos + i) {
                m_tokens.Add(m_input.nextToken());
            }
        }

        public int LA(int i)
        {
            return LT(i).Type;
        }

        public IToken LT(int i)
        {
            Fill(i);
            return m_tokens[m_pos + i - 1];
        }

        public void consume()
        {
            Fill(1);
            // Consumed tokens are never dropped here, only cleared by reset, so the list grows
            // with the whole input. ANTLR 2's TokenBuffer discards consumed tokens whenever no
            // mark is open and keeps them only between mark and rewind, which it counts.
            m_pos++;
        }

        public int mark()
        {
            return m_pos;
        }

        public void rewind(int mark)
        {
            m_pos = mark;
        }

        public void reset()
        {
            m_tokens.Clear();
            m_pos = 0;
        }
    }

    public class ParserSharedInputState
    {
        public TokenBuffer input;
        public int guessing;
        public string filename;

        public void reset()
        {
            guessing = 0;
            filename = null;
            if (input != null) input.reset();
        }
    }

    public class LexerSharedInputState
    {
        public int line = 1;
        public int column = 1;
        public int guessing;
        public string filename;
    }

    public abstract class Parser
    {
        protected ParserSharedInputState inputState;
        protected string[] tokenNames;

        protected Parser(ParserSharedInputState state)
        {
            inputState = state;
        }

        public abstract int LA(int i);
        public abstract IToken LT(int i);
        public abstract void consume();

        public string getFilename()
        {
            return inputState.filename;
        }

        public void setFilename(string f)
        {
            inputState.filename = f;
        }

        public string[] getTokenNames()
        {
            return tokenNames;
        }

        public virtual void resetState()
        {
            inputState.reset();
        }

        public int mark()
        {
            return inputState.input.mark();
        }

        public void rewind(int pos)
        {
            inputState.input.rewind(pos);
        }

        /// <summary>Consumes the next token if it is of type t, else throws.</summary>
        public void match(int t)
        {
            if (LA(1) != t) {
                throw new MismatchedTokenException(tokenNames, LT(1), t, false, getFilename());
            }
            consume();
        }
    }

    public class LLkParser : Parser
    {
        protected int k;

        public LLkParser(int k_)
            : base(new ParserSharedInputState())
        {
            k = k_;
        }

        public LLkParser(ParserSharedInputState state, int k_)
            : base(state)
        {
            k = k_;
        }

        public LLkParser(TokenBuffer tokenBuf, int k_)
            : this(k_)
        {
            inputState.input = tokenBuf;
        }

        public LLkParser(TokenStream lexer, int k_)
            : this(new TokenBuffer(lexer), k_)
        {
        }

        public override int LA(int i)
        {
            return inputState.input.LA(i);
        }

        public override IToken LT(int i)
        {
            return inputState.input.LT(i);
        }

        public override void consume()
        {
            inputState.input.consume();
        }
    }

    public class ANTLRException : Exception
    {
        public ANTLRException() { }
        public ANTLRException(string message) : base(message) { }
        public ANTLRException(string message, Exception inner) : base(message, inner) { }
    }

    public class RecognitionException : ANTLRException
    {
        public string fileName;
        public int line;
        public int column;

        public RecognitionException()
            : base("parsing error")
        {
            line = -1;
            column = -1;
        }

        public RecognitionException(string s)
            : base(s)
        {
            line = -1;
            column = -1;
        }

        public RecognitionException(string s, string fileName_, int line_, int column_)
            : base(s)
        {
            fileName = fileName_;
            line = line_;
            column = column_;
        }

        public virtual int getColumn() { return column; }
        public virtual int getLine() { return line; }
        public virtual string getFilename() { return fileName; }
    }

    public class NoViableAltException : RecognitionException
    {
        public IToken token;

        public NoViableAltException(IToken t, string fileName_)
            : base("NoViableAlt", fileName_, t.getLine(), t.getColumn())
        {
            token = t;
        }

        public override string Message
        {
            get { return "unexpected token: " + token.getText(); }
        }
    }

    public class NoViableAltForCharException : RecognitionException
    {
        public char foundChar;

        public NoViableAltForCharException(char c, string fileName_, int line_, int column_)
            : base("NoViableAlt", fileName_, line_, column_)
        {
            foundChar = c;
        }

        public override string Message
        {
            // This stub always shows the character in quotes. ANTLR 2 quotes only printable ASCII,
            // from space to '~', and shows any other character as "0x" with its hexadecimal code.
            get { return "unexpected char: '" + foundChar + "'"; }
        }
    }

    public class MismatchedTokenException : RecognitionException
    {
        public IToken token;
        public int expecting;
        public bool inverted;
        readonly string[] m_tokenNames;

        public MismatchedTokenException(string[] tokenNames_, IToken token_, int expecting_, bool matchNot, string fileName_)
            : base("Mismatched Token", fileName_, token_.getLine(), token_.getColumn())
        {
            m_tokenNames = tokenNames_;
            token = token_;
            expecting = expecting_;
            inverted = matchNot;
        }

        public override string Message
        {
            get {
                string expected = m_tokenNames != null && expecting >= 0 && expecting < m_tokenNames.Length
                    ? m_tokenNames[expecting] : "<" + expecting + ">";
                return "expecting " + expected + ", found '" + token.getText() + "'";
            }
        }
    }

    public class SemanticException : RecognitionException
    {
        public SemanticException(string s)
            : base(s)
        {
        }

        public SemanticException(string s, string fileName_, int line_, int column_)
            : base(s, fileName_, line_, column_)
        {
        }
    }

    public class TokenStreamException : ANTLRException
    {
        public TokenStreamException() { }
        public TokenStreamException(string s) : base(s) { }
        public TokenStreamException(string s, Exception inner) : base(s, inner) { }
    }

    /// <summary>A lexer's recognition error, passed up through the token stream.</summary>
    public class TokenStreamRecognitionException : TokenStreamException
    {
        public RecognitionException recog;

        public TokenStreamRecognitionException(RecognitionException re)
            : base(re.Message, re)
        {
            recog = re;
        }
    }
}
