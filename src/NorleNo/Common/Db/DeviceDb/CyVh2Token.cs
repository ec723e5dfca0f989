/*
 * Wraps one lexical token of the text read by the device-database parser, keeping its id, source
 * text, position and a value resolved when the token is built. The constructor picks that value by
 * token id: it asks the CyBuildDB for name nodes or directions, or parses numbers and literals.
 * Callers test the value's runtime type with the Is* properties before reading it through the
 * matching As* cast. A single shared end-of-input token is compared by reference.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using NorleNo.Common.Db.DeviceDb.Parse;
using NorleNo.Common.Db.DeviceDb.Arch;

[SuppressMessage("Microsoft.Design", "CA1050:DeclareTypesInNamespaces")]
[System.Diagnostics.DebuggerDisplay("Text={Text} TokenId={TokenId} Line={Line} Offset={Offset}")]
public class CyVh2Token
{
    /// <summary>
    /// Can differ from the id passed to the constructor, because direction keywords are stored as
    /// DIRECTION.
    /// </summary>
    private CyVh2TokenId m_tokId;
    private string m_text;
    /// <summary>
    /// The token's value; only the constructor sets it, and its runtime type decides which Is*
    /// property returns true.
    /// </summary>
    private object m_obj;
    private int m_line;
    private int m_offset;
    public CyVh2Token(CyBuildDB db, CyVh2TokenId id, string text, int line, int offset)
    {
        m_tokId = id;
        m_text = text;
        m_line = line + 1;
        m_offset = offset;
        switch (id)
        {
            case CyVh2TokenId.ARCHITECTURE:
            case CyVh2TokenId.ATTRIBUTE:
            case CyVh2TokenId.BEGINX:
            case CyVh2TokenId.COMPONENT:
            case CyVh2TokenId.END:
            case CyVh2TokenId.ENTITY:
            case CyVh2TokenId.GENERIC:
            case CyVh2TokenId.IS:
            case CyVh2TokenId.LABEL:
            case CyVh2TokenId.MAP:
            case CyVh2TokenId.OF:
            case CyVh2TokenId.OTHERS:
            case CyVh2TokenId.PACKAGE:
            case CyVh2TokenId.PORT:
            case CyVh2TokenId.SIGNAL:
            case CyVh2TokenId.TERMINAL:
            case CyVh2TokenId.USE:
            case CyVh2TokenId.NAME:
            case CyVh2TokenId.OR:
            case CyVh2TokenId.AND:
                // Keywords, identifiers and the OR/AND operators all resolve through the same db
                // name lookup, so a token's value is its name node.
                m_obj = db.FindName(text).NameNode;
                break;
            case CyVh2TokenId.BUFFER:
                // The four direction keywords collapse to the DIRECTION id; which direction it was
                // is kept only in the value from ToDirection, which gets both the spelling and the
                // enum member.
                m_tokId = CyVh2TokenId.DIRECTION;
                m_obj = db.ToDirection(text, CyDirection.BUFFER);
                break;
            case CyVh2TokenId.IN:
                m_tokId = CyVh2TokenId.DIRECTION;
                m_obj = db.ToDirection(text, CyDirection.IN);
                break;
            case CyVh2TokenId.INOUT:
                m_tokId = CyVh2TokenId.DIRECTION;
                m_obj = db.ToDirection(text, CyDirection.INOUT);
                break;
            case CyVh2TokenId.OUT:
                m_tokId = CyVh2TokenId.DIRECTION;
                m_obj = db.ToDirection(text, CyDirection.OUT);
                break;
            case CyVh2TokenId.INTEGER:
                // Int32.Parse uses the current culture and throws on text outside the int range,
                // such as "3000000000".
                m_obj = Int32.Parse(text);
                break;
            case CyVh2TokenId.REAL:
                // The invariant culture makes "1.5" parse the same whatever the machine's locale
                // is.
                m_obj = Single.Parse(text, System.Globalization.CultureInfo.InvariantCulture);
                break;
            case CyVh2TokenId.BITLIT:
                // Drops the first and last characters, so a five-character literal passes its
                // inner three characters to BitLitToInt.
                text = text.Substring(1, text.Length - 2);
                m_obj = CyBuildDB.BitLitToInt(text);
                break;
            case CyVh2TokenId.QSTRING:
                // "\"ab\"" counts as terminated, while "\"ab" and a lone "\"" do not.
                bool unterminated = text.Length < 2 || text[text.Length - 1] != '"';
                if (unterminated)
                {
                    db.ErrorParsing("Unterminated quoted string", text);
                    db.BumpLineCountAndIncrOffset(text.Length - 1);
                }
                text = text.Substring(1, text.Length - (unterminated ? 1 : 2));
                // Only the opening quote is stripped when unterminated, so an unterminated string
                // keeps its last character; a one-character token ("\"") yields an empty name.
                m_obj = db.FindName(text).NameNode;
                break;
            case CyVh2TokenId.UNKNOWN:
                // UNKNOWN, like the default branch, leaves the value null, so every Is* property
                // returns false.
                break;
            default:
                m_obj = null;
                break;
        }
    }
    /// <summary>
    /// Built with a null db, which works only because EOF reaches the default branch that never
    /// touches db; moving EOF into a branch that calls db would throw during type initialization.
    /// </summary>
    private static readonly CyVh2Token m_eof = new CyVh2Token(null, CyVh2TokenId.EOF, null, 0, 0);
    public CyVh2TokenId TokenId
    {
        get { return m_tokId; }
    }
    public String Text
    {
        get { return m_text; }
    }
    public int Line
    {
        get { return m_line; }
    }
    public int Offset
    {
        get { return m_offset; }
    }
    public bool IsReal
    {
        get { return (m_obj is float); }
    }
    public float AsReal
    {
        // The As* accessors cast without checking, so call the matching Is* first; AsReal, AsChar
        // and AsInt throw on a null value, while the reference-type casts return null.
        get { return (float)m_obj; }
    }
    public bool IsChar
    {
        get { return (m_obj is Char); }
    }
    public Char AsChar
    {
        get { return (Char)m_obj; }
    }
    public bool IsInt
    {
        get { return (m_obj is int); }
    }
    public int AsInt
    {
        get { return (int)m_obj; }
    }
    public bool IsName
    {
        get { return (m_obj is CyNameNode); }
    }
    public CyNameNode AsName
    {
        get { return (CyNameNode)m_obj; }
    }
    public bool IsProp
    {
        get { return (m_obj is CyProp); }
    }
    public CyProp AsProp
    {
        get { return (CyProp)m_obj; }
    }
    public bool IsEqn
    {
        get { return (m_obj is CyEqn); }
    }
    public CyEqn AsEqn
    {
        get { return (CyEqn)m_obj; }
    }
    public bool IsPterm
    {
        get { return (m_obj is CyPterm); }
    }
    public CyPterm AsPterm
    {
        get { return (CyPterm)m_obj; }
    }
    public bool IsPropSet
    {
        get { return (m_obj is CyPropSet); }
    }
    public CyPropSet AsPropSet
    {
        get { return (CyPropSet)m_obj; }
    }
    public bool IsDirName
    {
        get { return (m_obj is CyDirName); }
    }
    public CyDirName AsDirName
    {
        get { return (CyDirName)m_obj; }
    }
    public static CyVh2Token Eof
    {
        get { return m_eof; }
    }
    public bool IsEof
    {
        // Uses reference equality, so only the shared Eof instance counts; a separately
        // constructed token with the EOF id reports false.
        get { return this == m_eof; }
    }
}
