/*
 * Token contract for the expression parser. yyInput reports each token as an int kind together
 * with its value and location, and yytokentype names those kinds.
 */
namespace NorleNo.Common.Base
{
	public interface yyInput
	{
		int token();
		object yyval();
		location yyloc();
	}

	public enum yytokentype
	{
		EOF = 0,
		/// <summary>
		/// Only EOF lies below 258. The named kinds run without gaps from 258 to 306.
		/// </summary>
		LPAREN = 258,
		RPAREN = 259,
		PLUS = 260,
		MINUS = 261,
		DOLLAR = 262,
		STAR = 263,
		FSLASH = 264,
		PERCENT = 265,
		COMMA = 266,
		USCORE = 267,
		QMARK = 268,
		COLON = 269,
		AMPR = 270,
		PIPE = 271,
		CARET = 272,
		TILDE = 273,
		EXLM = 274,
		LTHAN = 275,
		GTHAN = 276,
		OR = 277,
		AND = 278,
		LSH = 279,
		RSH = 280,
		LT_EQ = 281,
		GT_EQ = 282,
		EQUAL = 283,
		NOTEQUAL = 284,
		INC = 285,
		DEC = 286,
		SEMI = 287,
		STRCAT = 288,
		STR_EQ = 289,
		STR_NE = 290,
		STR_LT = 291,
		STR_GT = 292,
		STR_LE = 293,
		STR_GE = 294,
		CAST = 295,
		TRUE = 296,
		FALSE = 297,
		INTEGER = 298,
		FLOAT = 299,
		IDENT = 300,
		EXT_IDENT = 301,
		QSTRING = 302,
		ERROR = 303,
		UNARY = 304,
		DEC_PRE = 305,
		INC_PRE = 306
	}
}
