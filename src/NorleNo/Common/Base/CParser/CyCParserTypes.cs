/*
 * Shared vocabulary for a C parser. Enums tag each kind of assignment, binary, unary, literal,
 * member-access, storage-class, qualifier and type-specifier node, and CyCParserSyms numbers the
 * token kinds. Two interfaces let a syntax node print itself as C text and accept a CyCVisitor.
 * Members without an explicit value take their position as their number, so reordering them
 * changes the stored integers.
 */
namespace NorleNo.Common.Base.CParser
{
	/// <summary>
	/// ASSIGN is member 0, so it is the default of an unset field. The compound forms follow it.
	/// </summary>
	public enum CyCAssignOpFlavor
	{
		ASSIGN,
		MUL_ASSIGN,
		DIV_ASSIGN,
		MOD_ASSIGN,
		ADD_ASSIGN,
		SUB_ASSIGN,
		LEFT_ASSIGN,
		RIGHT_ASSIGN,
		AND_ASSIGN,
		XOR_ASSIGN,
		OR_ASSIGN
	}

	/// <summary>
	/// Members run from the loosest-binding C binary operator (||) to the tightest (*, /, %), so
	/// the ordinal grows with C precedence. Operators of equal precedence, such as EQ and NE, sit
	/// side by side but still get different numbers.
	/// </summary>
	public enum CyCBinaryOpFlavor
	{
		LOG_OR,
		LOG_AND,
		BIT_OR,
		BIT_XOR,
		BIT_AND,
		EQ,
		NE,
		LT,
		GT,
		LE,
		GE,
		SHIFT_R,
		SHIFT_L,
		ADD,
		SUB,
		MUL,
		DIV,
		MOD
	}

	public enum CyCLiteralExprFlavor
	{
		IDENTIFIER,
		CONSTANT,
		STRING
	}

	public enum CyCMemberSelectorFlavor
	{
		PERIOD,
		ARROW
	}

	public enum CyCStorageClassSpecifierFlavor
	{
		TYPEDEF,
		EXTERN,
		STATIC,
		AUTO,
		REGISTER
	}

	/// <summary>
	/// Qualifiers use 200–202 and type specifiers use 100–111, so the two ranges never overlap once
	/// cast to int. NONE and INVALID both sit at 0 as the default.
	/// </summary>
	public enum CyCTypeQualFlavor
	{
		NONE = 0,
		CONST = 200,
		VOLATILE = 201,
		RESTRICT = 202
	}

	public enum CyCTypeSpecifierFlavor
	{
		INVALID = 0,
		VOID = 100,
		CHAR = 101,
		SHORT = 102,
		INT = 103,
		LONG = 104,
		FLOAT = 105,
		DOUBLE = 106,
		SIGNED = 107,
		UNSIGNED = 108,
		BOOL = 109,
		COMPLEX = 110,
		IMAGINARY = 111
	}

	/// <summary>
	/// The prefix operators come first and the two postfix forms come last, so POST_INC and
	/// POST_DEC hold 9 and 10.
	/// </summary>
	public enum CyCUnaryOpFlavor
	{
		ADDRESS_OF,
		DEREFERENCE,
		PLUS,
		NEGATE,
		BIT_COMPLEMENT,
		LOG_COMPLEMENT,
		PRE_INC,
		PRE_DEC,
		SIZEOF,
		POST_INC,
		POST_DEC
	}

	/// <summary>
	/// Token kinds are consecutive ints from 0 to 89 with no gaps. EOF and error take 0 and 1,
	/// keywords take 2–38, multi-character operators take 39–60 and single punctuation takes 61–84.
	/// TYPEDEF_NAME is a kind separate from IDENTIFIER.
	/// </summary>
	public static class CyCParserSyms
	{
		public const int EOF = 0;
		public const int error = 1;
		public const int AUTO = 2;
		public const int BOOL = 3;
		public const int BREAK = 4;
		public const int CASE = 5;
		public const int CHAR = 6;
		public const int COMPLEX = 7;
		public const int CONST = 8;
		public const int CONTINUE = 9;
		public const int DEFAULT = 10;
		public const int DO = 11;
		public const int DOUBLE = 12;
		public const int ELSE = 13;
		public const int ENUM = 14;
		public const int EXTERN = 15;
		public const int FLOAT = 16;
		public const int FOR = 17;
		public const int GOTO = 18;
		public const int IF = 19;
		public const int IMAGINARY = 20;
		public const int INLINE = 21;
		public const int INT = 22;
		public const int LONG = 23;
		public const int REGISTER = 24;
		public const int RESTRICT = 25;
		public const int RETURN = 26;
		public const int SHORT = 27;
		public const int SIGNED = 28;
		public const int SIZEOF = 29;
		public const int STATIC = 30;
		public const int STRUCT = 31;
		public const int SWITCH = 32;
		public const int TYPEDEF = 33;
		public const int UNION = 34;
		public const int UNSIGNED = 35;
		public const int VOID = 36;
		public const int VOLATILE = 37;
		public const int WHILE = 38;
		public const int ELLIPSIS = 39;
		public const int RIGHT_ASSIGN = 40;
		public const int LEFT_ASSIGN = 41;
		public const int ADD_ASSIGN = 42;
		public const int SUB_ASSIGN = 43;
		public const int MUL_ASSIGN = 44;
		public const int DIV_ASSIGN = 45;
		public const int MOD_ASSIGN = 46;
		public const int AND_ASSIGN = 47;
		public const int XOR_ASSIGN = 48;
		public const int OR_ASSIGN = 49;
		public const int RIGHT_OP = 50;
		public const int LEFT_OP = 51;
		public const int INC_OP = 52;
		public const int DEC_OP = 53;
		public const int PTR_OP = 54;
		public const int AND_OP = 55;
		public const int OR_OP = 56;
		public const int LE_OP = 57;
		public const int GE_OP = 58;
		public const int EQ_OP = 59;
		public const int NE_OP = 60;
		public const int SEMI = 61;
		public const int OPEN_BRACE = 62;
		public const int CLOSE_BRACE = 63;
		public const int COMMA = 64;
		public const int COLON = 65;
		public const int EQUALS = 66;
		public const int OPEN_PAREN = 67;
		public const int CLOSE_PAREN = 68;
		public const int OPEN_SQUARE = 69;
		public const int CLOSE_SQUARE = 70;
		public const int PERIOD = 71;
		public const int AMPR = 72;
		public const int EXCLAIM = 73;
		public const int TILDE = 74;
		public const int MINUS = 75;
		public const int PLUS = 76;
		public const int ASTERISK = 77;
		public const int FWD_SLASH = 78;
		public const int PERCENT = 79;
		public const int LT = 80;
		public const int GT = 81;
		public const int CARET = 82;
		public const int PIPE = 83;
		public const int QMARK = 84;
		public const int IDENTIFIER = 85;
		public const int CONSTANT = 86;
		public const int STRING_LITERAL = 87;
		public const int TYPEDEF_NAME = 88;
		public const int UNKNOWN = 89;
	}

	public interface ICyCCode
	{
		string Code();
		string Code( CyPrintStyle style );
	}

	/// <summary>
	/// Visiting is split from printing. Accept takes the visitor for this node, and AcceptChildren
	/// passes it on to the children, so a walk can either stop at a node or go deeper.
	/// </summary>
	public interface ICyCASTNode : ICyCCode
	{
		void Accept( CyCVisitor visitor );
		void AcceptChildren( CyCVisitor visitor );
	}
}
