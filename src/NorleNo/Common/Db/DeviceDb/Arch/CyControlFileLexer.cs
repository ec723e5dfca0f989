/*
 * Splits control file text into tokens one character at a time, using a stack of pushed-back
 * characters for lookahead. Every character read is also appended to the statement text, and
 * pushing a character back removes it, so StatementText holds exactly what the current statement
 * consumed until NewStatement clears it. GetToken skips whitespace, chooses a token kind from the
 * first character, and leaves the token's text in TokenText. LineNumber counts the newlines passed
 * while skipping whitespace and reading comments.
 */
using System;
using System.IO;
using System.Text;
using NorleNo.Common.Base;

namespace NorleNo.Common.Db.DeviceDb.Arch
{
  public class CyControlFileLexer
  {
    public enum TokenType
    {
      Eof, Error, Comment, Attribute, CAttribute, FAttribute, Ident, Extended, Semi,
      Is, Of, Colon, String, Integer
    }

    /// <summary>
    /// TextReader.Read returns this value at end of input; GetChar also returns it after a read
    /// error.
    /// </summary>
    protected const int EOF = -1;

    public CyControlFileLexer(TextReader input)
    {
      m_input = input;
      m_nLineNumber = 1U;
      m_text = new StringBuilder();
      m_putbacks = new CyVector<int>();
      m_token = new StringBuilder();
    }

    /// <summary>
    /// Clears only the statement text; pending pushed-back characters and the line count are kept.
    /// </summary>
    public void NewStatement()
    {
      m_text.Length = 0;
    }

    public string StatementText { get { return m_text.ToString(); } }
    public string TokenText { get { return m_token.ToString(); } }
    public UInt32 LineNumber { get { return m_nLineNumber; } }

    public TokenType GetToken()
    {
      SkipSpace();

      int ch = GetChar();

      if (EOF == ch) return TokenType.Eof;
      // A '-' starts a comment when doubled and a negative integer when a digit follows; any other
      // following character is an error. Because this test comes first, the '-' allowed by
      // IsSpecial can continue an identifier but never start one.
      if ('-' == ch)
      {
        ch = GetChar();
        if ('-' == ch)
        {
          // Both dashes are pushed back so the comment token's text starts with --.
          PushBackChar('-'); PushBackChar('-');
          return ParseCommentToken();
        }
        else if (Char.IsDigit((Char)ch))
        {
          // Only the digit is pushed back. The '-' is already consumed and is put in front of the
          // token text after the digits are read.
          PushBackChar(ch);
          TokenType t = ParseIntegerToken();
          m_token.Insert(0, '-');
          return t;
        }
        else return TokenType.Error;
      }
      else if (';' == ch)
      {
        m_token.Length = 0;
        m_token.Append((Char)ch);
        return TokenType.Semi;
      }
      else if (':' == ch)
      {
        m_token.Length = 0;
        m_token.Append((Char)ch);
        return TokenType.Colon;
      }

      else if (Char.IsLetter((Char)ch) || '_' == ch || '/' == ch || IsSpecial(ch))
      {
        PushBackChar(ch);
        return ParseIdentToken();
      }
      else if (Char.IsDigit((Char)ch))
      {
        PushBackChar(ch);
        return ParseIntegerToken();
      }
      else if ('"' == ch)
      {
        PushBackChar(ch);
        return ParseStringToken();
      }
      else if ('\\' == ch)
      {
        PushBackChar(ch);
        return ParseExtendedIdentToken();
      }

      return TokenType.Error;
    }

    protected int GetChar()
    {
      int ch;

      // Pushed-back characters are returned last-in first-out before any new input is read.
      if (0 < m_putbacks.Count)
      {
        ch = m_putbacks[m_putbacks.MaxIndex];

        m_putbacks.RemoveAt(m_putbacks.MaxIndex);
      }
      else
      {
        try
        {
          ch = m_input.Read();
        }
        catch (Exception)
        {
          return EOF;
        }
      }

      // Every real character is recorded in the statement text; PushBackChar depends on this.
      if (EOF != ch) m_text.Append((Char)ch);

      return ch;
    }

    /// <summary>
    /// Only the last recorded character can be pushed back. Anything else, including EOF, is
    /// refused and returns false; e.g. after reading ab, pushing back b works, but pushing back x
    /// does not.
    /// </summary>
    protected bool PushBackChar(int ch)
    {
      int n = m_text.Length;
      if (0 == n) return false;

      if (m_text[n - 1] != ch) return false;

      m_text.Length = m_text.Length - 1;

      m_putbacks.Add(ch);

      return true;
    }

    protected void SkipSpace()
    {
      int ch;

      do
      {
        ch = GetChar();
        if (EOF == ch) return;
        if ('\n' == ch) m_nLineNumber++;
      } while (Char.IsWhiteSpace((Char)ch));

      // The first non-white character goes back for the token parser; at end of input nothing is
      // pushed back.
      PushBackChar(ch);
    }

    /// <summary>
    /// Reads until whitespace, ':', ';' or end of input, so a:b gives the identifier a followed by
    /// a colon token. Keywords match case-insensitively, e.g. IS gives Is.
    /// </summary>
    protected TokenType ParseIdentToken()
    {
      m_token.Length = 0;

      int ch;

      for (; ; )
      {
        ch = GetChar();
        if (EOF == ch || Char.IsWhiteSpace((Char)ch) || ':' == ch || ';' == ch)
        {
          PushBackChar(ch);
          break;
        }
        m_token.Append((Char)ch);
      }

      string ls = TokenText.ToLowerInvariant();

      foreach (string w in keywords.Keys)
      {
        if (0 == w.CompareTo(ls)) return keywords[w];
      }

      return TokenType.Ident;
    }

    protected TokenType ParseCommentToken()
    {
      m_token.Length = 0;
      for (; ; )
      {
        int ch = GetChar();
        if (EOF == ch) break;
        // The newline that ends a comment is counted and kept as part of the comment text.
        if ('\n' == ch)
        {
          m_nLineNumber++;
          m_token.Append((Char)ch);
          break;
        }
        m_token.Append((Char)ch);
      }

      return TokenType.Comment;
    }

    protected TokenType ParseIntegerToken()
    {
      m_token.Length = 0;
      for (; ; )
      {
        int ch = GetChar();
        // EOF cast to char is not a digit, so end of input ends the number; pushing that EOF back
        // is then refused.
        if (!Char.IsDigit((Char)ch))
        {
          PushBackChar(ch);
          break;
        }
        m_token.Append((Char)ch);
      }

      return TokenType.Integer;
    }

    /// <summary>
    /// Quoted pieces joined by '&amp;' form one string, e.g. "ab" &amp; "cd" gives abcd. A newline
    /// or end of input inside the quotes, or an '&amp;' not followed by a quote, is an error.
    /// </summary>
    protected TokenType ParseStringToken()
    {
      int ch;

      ch = GetChar();  // eat the first quote

      m_token.Length = 0;
      for (; ; )
      {
        for (; ; )
        {
          ch = GetChar();
          if ('\n' == ch || EOF == ch) return TokenType.Error;
          if ('"' == ch) break;
          m_token.Append((Char)ch);
        }

        SkipSpace();

        ch = GetChar();

        if ('&' != ch)
        {
          PushBackChar(ch);
          break;
        }

        SkipSpace();

        ch = GetChar();

        if ('"' == ch) continue;

        return TokenType.Error;
      }

      return TokenType.String;
    }

    /// <summary>
    /// Reads a backslash-delimited identifier; a doubled backslash inside it is kept as two
    /// characters and does not end it. b copies the token only up to the first whitespace.
    /// </summary>
    protected TokenType ParseExtendedIdentToken()
    {
      int n = EOF;

      StringBuilder b = new StringBuilder();
      int ch = GetChar();

      m_token.Length = 0; m_token.Append((Char)ch); // grab the first backslash
      b.Append('\\');

      for (; ; )
      {
        ch = GetChar();

        if (EOF == ch) return TokenType.Error;

        if ('\\' == ch)
        {
          m_token.Append('\\');
          if (EOF == n) b.Append('\\');

          ch = GetChar();

          if ('\\' != ch)
          {
            PushBackChar(ch);
            break;
          }

          m_token.Append('\\');
          continue;
        }

        if ('\n' == ch)
        {
          // A newline before the closing backslash ends the token at the first whitespace.
          // Everything from that whitespace on is pushed back and reread in order, since pushbacks
          // are popped last-first, and the token becomes the part before it plus a closing
          // backslash; e.g. \foo bar followed by a newline gives \foo\ and then bar.
          if (EOF != n)
          {
            while (m_text.Length > n)
              PushBackChar(m_text[m_text.Length - 1]);
          }

          m_token = b;
          m_token.Append('\\');
          break;
        }

        // n records the position of the first whitespace in the statement text.
        if (Char.IsWhiteSpace((Char)ch) && (EOF == n)) n = m_text.Length - 1;
        m_token.Append((Char)ch);
        if (EOF == n) b.Append((Char)ch);
      }

      return TokenType.Extended;
    }

    protected static bool IsSpecial(int ch)
    {
      return  ('*' == ch || '[' == ch || '-' == ch || '?' == ch);
    }

    /// <summary>
    /// Keys are lowercase, to match the lowercased text compared in ParseIdentToken.
    /// </summary>
    private static readonly System.Collections.Generic.Dictionary<string, TokenType> keywords = new System.Collections.Generic.Dictionary<string, TokenType>
      { 
        { "attribute", TokenType.Attribute }, 
        { "csattribute", TokenType.CAttribute }, 
        { "fixedattribute", TokenType.FAttribute },
        { "is", TokenType.Is }, 
        { "of", TokenType.Of }
      }; 

    private TextReader m_input;
    private UInt32 m_nLineNumber;
    private StringBuilder m_text;
    private CyVector<int> m_putbacks;
    private StringBuilder m_token;

  }
}
