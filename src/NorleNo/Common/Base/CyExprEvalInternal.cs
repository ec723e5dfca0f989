/*
 * Parses an expression string with the antlr LLkParser base and works out its value during the
 * parse, with one rule for each precedence level from ?: down to a single term. Each rule takes
 * the CyExprItem returned by the level below and folds its operators into that item in place,
 * using the item's own methods, so the result travels back up the call chain. Evaluate loads new
 * text into the shared lexer, resets state and turns every exception into an error-typed item.
 * Identifiers are looked up first in the predefined table and then in the context. A value not yet
 * evaluated is worked out by a nested evaluator one level deeper.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using antlr.collections;

namespace NorleNo.Common.Base {
	public class CyExprEvalInternal : antlr.LLkParser {
		
		/// <summary>
		/// These are the token type numbers shared with the lexer, and they are also the indexes
		/// into tokenNames_. LA(1) is compared against them, and 1 (EOF) is why the follow-set
		/// cases below list a bare 1 for the end of input.
		/// </summary>
		public const int EOF = 1;
		public const int NULL_TREE_LOOKAHEAD = 3;
		public const int TRUE = 4;
		public const int FALSE = 5;
		public const int STR_EQ = 6;
		public const int STR_NE = 7;
		public const int STR_LT = 8;
		public const int STR_GT = 9;
		public const int STR_LE = 10;
		public const int STR_GE = 11;
		public const int CAST = 12;
		public const int QMARK = 13;
		public const int COLON = 14;
		public const int PIPE = 15;
		public const int AMPR = 16;
		public const int EQUAL = 17;
		public const int EXLM = 18;
		public const int LTHAN = 19;
		public const int GTHAN = 20;
		public const int LT_EQ = 21;
		public const int GT_EQ = 22;
		public const int LSH = 23;
		public const int RSH = 24;
		public const int PLUS = 25;
		public const int MINUS = 26;
		public const int STRCAT = 27;
		public const int STAR = 28;
		public const int FSLASH = 29;
		public const int PERCENT = 30;
		public const int COMMA = 31;
		public const int BASE_IDENT = 32;
		public const int LPAREN = 33;
		public const int RPAREN = 34;
		public const int NUMBER = 35;
		public const int QSTRING = 36;
		public const int EXT_IDENT = 37;
		public const int DOLLAR = 38;
		public const int USCORE = 39;
		public const int CARAT = 40;
		public const int TILDE = 41;
		public const int SEMI = 42;
		public const int QSTRING_ESC = 43;
		public const int QSTRING_TEXT = 44;
		public const int ALPHA_CHAR = 45;
		public const int HEX_PREFIX = 46;
		public const int HEX_DIGIT = 47;
		public const int DECIMAL_DIGIT = 48;
		public const int UNSIGNED_SUFFIX = 49;
		public const int FLOAT_EXPONENT = 50;
		public const int FLOAT_DECIMAL = 51;
		public const int OPTIONAL_FLOAT_SUFFIX = 52;
		public const int DOT = 53;
		public const int WS = 54;

        /// <summary>
        /// This is the deepest nesting allowed for evaluating named values, so a chain of values
        /// that refer to one another ends in a SemanticException instead of recursing without
        /// bound.
        /// </summary>
        private const int MAXIMUM_EVALUATION_DEPTH = 20;

        private CyExprTypeMgr        m_typeMgr;
        private CyExprLexer          m_lexer;
        private CyExprEvalPredefined m_predefined;
        /// <summary>
        /// Nesting level of this parser: 0 for a top-level evaluator, and one more for each nested
        /// evaluator that ExpandIdentifier creates.
        /// </summary>
        private int                  m_depth;

        public CyExprTypeMgr TypeMgr {
            get { return m_typeMgr; }
        }
        private int Depth {
            get { return m_depth; }
        }

        /// <summary>
        /// Uses one token of lookahead. The lexer is kept so that Evaluate can load new input into
        /// it, and the predefined-name table is built once per parser.
        /// </summary>
        public  CyExprEvalInternal(CyExprTypeMgr typeMgr, CyExprLexer lexer, antlr.LexerSharedInputState inputState, int depth)
          : base(lexer, 1) {
            initialize();
            m_typeMgr      = typeMgr;
            m_lexer        = lexer;
            m_predefined   = new CyExprEvalPredefined(m_typeMgr);
            m_depth        = depth;
        }

        /// <summary>
        /// Wraps expr in an item of the requested type and evaluates it in place, so the value is
        /// stored through that item's SetValue.
        /// </summary>
        public CyExprItem Evaluate(CyExprType type, string expr, ICyExprContext ctx) {
            CyExprItem result = new CyExprItem(type, expr);
            Evaluate(result, ctx);
            return result;
        }

        /// <summary>
        /// A null result, for example when the context's CallFunction returns null for a call, is
        /// replaced by an error value, so SetValue is called on every path.
        /// </summary>
        public void Evaluate(CyExprItem item, ICyExprContext ctx) {
            CyExprItem tmp = Evaluate(item.Expression, ctx);
            object obj;
            if (tmp != null) {
                obj = tmp.GetValueAsObject();
            }
            else {
                obj = new CyErr("Unable to evaluate {0} -- are you missing any function definitions?", item.Expression);
            }
            item.SetValue(obj);
        }

        /// <summary>
        /// Each parse or evaluation failure ends as an item of ErrorType that carries a CyErr and
        /// keeps expr as its expression, so callers test the value type instead of catching
        /// exceptions.
        /// </summary>
        public CyExprItem Evaluate(string expr, ICyExprContext ctx) {
            CyErr errFromAntlr = CyErr.Ok;
            CyExprItem result = null;

            try {
                // These are ok just to prevent an exception deep inside the evaluator
                if (string.IsNullOrEmpty(expr)) {
                    CyExprItem err = new CyExprItem(this.TypeMgr.ErrorType, expr);
                    err.SetValue(new CyErr("Invalid expression. Expressions can not be empty."));
                    return err;
                }

                // Both resets are needed because the same parser and lexer serve every call.
                // Without them, stale lookahead tokens or a guessing count left over from a
                // previous expression would carry into this one.
                resetState();
                m_lexer.resetState(new System.IO.StringReader(expr));
                result = start_expr(ctx);
            }
            catch (antlr.NoViableAltException ex) {
                errFromAntlr = new CyErr(ex, "Unexpected '{0}' at offset '{1}'", ex.token.getText(), ex.getColumn());
            }
            catch (antlr.NoViableAltForCharException ex) {
                errFromAntlr = new CyErr(ex, "Unexpected character '{0}' at offset '{1}'", ex.foundChar, ex.getColumn());
            }
            catch (antlr.SemanticException ex) {
                // Undefined identifiers, functions and types, and failures of nested evaluations,
                // arrive here as a SemanticException and are wrapped whole.
                errFromAntlr = new CyErr(ex);
            }
            catch (antlr.RecognitionException ex) {
                errFromAntlr = new CyErr(ex, "Internal expression evaluation error.");
            }
            catch (antlr.TokenStreamRecognitionException ex) {
                // A lexer failure arrives wrapped in TokenStreamRecognitionException. The
                // offending character is reported only when the wrapped error is a
                // NoViableAltForCharException; otherwise it stays empty.
                string foundChar = "";
                if (ex.recog is antlr.NoViableAltForCharException) {
                    antlr.NoViableAltForCharException tep = ex.recog as antlr.NoViableAltForCharException;
                    foundChar = tep.foundChar.ToString();
                }
                errFromAntlr = new CyErr("Unexpected character '{0}' at offset '{1}'", foundChar, ex.recog.column);
            }
            catch (Exception ex) {
                errFromAntlr = new CyErr(ex, "{0} : {1}", "Internal expression evaluation error.", ex.Message);
            }

            if (errFromAntlr.IsNotOk) {
                CyExprItem result2 = new CyExprItem(this.TypeMgr.ErrorType, expr);
                result2.SetValue(errFromAntlr);
                return result2;
            }
            else {
                return result;
            }
        }

        /// <summary>
        /// The literal's token text is kept as the value, and converting that text is left to
        /// SetValue.
        /// </summary>
        private CyExprItem CreateBool(string text) {
            CyExprItem res = new CyExprItem(m_typeMgr.BoolType, text);
            res.SetValue(text);
            return res;
        }
        /// <summary>
        /// The type follows the form of the literal. An INT literal ending in u or U, such as 10u,
        /// becomes UInt32Type, while 10 becomes IntType. A FLOAT literal becomes FloatType, and any
        /// other form becomes an error item.
        /// </summary>
        private CyExprItem CreateNumber(string text) {
            CyExprItem res;

            switch (CyExprType.GetStringType(text)) {
              case CyExprStringType.FLOAT:
                res = new CyExprItem(m_typeMgr.FloatType, text);
                res.SetValue(text);
                break;
              
              case CyExprStringType.INT:
                if (text[text.Length - 1] == 'u' || text[text.Length - 1] == 'U') {
                    res = new CyExprItem(m_typeMgr.UInt32Type, text);
                    res.SetValue(text);
                }
                else {
                    res = new CyExprItem(m_typeMgr.IntType, text);
                    res.SetValue(text);
                }
                break;
              
              default:
                res = new CyExprItem(m_typeMgr.ErrorType, text);
                res.SetValue(new CyErr("Internal error -- not a number"));
                break;
            }

            return res;
        }
        private CyExprItem CreateString(string text) {
            CyExprItem res = new CyExprItem(m_typeMgr.StringType, text);
            res.SetValue(text);
            return res;
        }
        /// <summary>
        /// Resolves a name to a value item, evaluating it first if needed. Any failure is thrown as
        /// a SemanticException, so the whole outer expression fails with that message.
        /// </summary>
        private CyExprItem ExpandIdentifier(string name, ICyExprContext ctx) {
            ICyExprContext dummy;

            // Predefined names are tried before the context, so they win over a context value with
            // the same name. The out context from this lookup is not used.
            CyExprItem tmp = m_predefined.Lookup(name, m_typeMgr, out dummy);
            if (tmp != null) {
                return tmp;
            }

            if (ctx == null) {
                throw new antlr.SemanticException(string.Format("Undefined identifier '{0}'", name));
            }
            // The context handed back through the out parameter is where the nested evaluation
            // below resolves the value's own names.
            tmp = ctx.Lookup(name, m_typeMgr, out dummy);
            if (tmp == null) {
                throw new antlr.SemanticException(string.Format("Undefined identifier '{0}'", name));
            }

            // An unevaluated value is worked out by a new evaluator at Depth + 1, because reusing
            // this parser would reset its lexer input in the middle of the current parse. A
            // top-level parser has depth 0, so nested evaluators run at depths 1 to 20, and a
            // parser at depth 20 that meets another unevaluated name throws.
            if (tmp.IsEvaluated == false) {
                if (this.Depth < MAXIMUM_EVALUATION_DEPTH) {
                    CyExprEvalOld e = new CyExprEvalOld(m_typeMgr, Depth + 1);
                    // A value flagged for interpolation is expanded as text by the `=...` rule and
                    // stored as a string. Otherwise its expression is evaluated into the item. In
                    // both cases an error is rethrown.
                    if (tmp.UseInterpolation) {
                        CyErr err;
                        tmp.SetValue(e.Interpolate(tmp.Expression, dummy, out err));
                        if (err.IsNotOk) {
                            throw new antlr.SemanticException(err.Message);
                        }
                    }
                    else {
                        e.Evaluate(tmp, dummy);
                        if (tmp.ValueType.IsErrorType) {
                            throw new antlr.SemanticException(tmp.GetValueAsError().Message);
                        }
                    }
                }
                else {
                    throw new antlr.SemanticException("Maximum evaluation depth exceeded");
                }
            }
            return tmp;
        }

		/// <summary>
		/// tokenNames is the table antlr error messages use to name tokens.
		/// </summary>
		protected void initialize() {
			tokenNames = tokenNames_;
		}
		
		protected CyExprEvalInternal(antlr.TokenBuffer tokenBuf, int k) : base(tokenBuf, k) {
			initialize();
		}
		
		public CyExprEvalInternal(antlr.TokenBuffer tokenBuf) : this(tokenBuf,1) {
		}
		
		protected CyExprEvalInternal(antlr.TokenStream lexer, int k) : base(lexer,k) {
			initialize();
		}

		public CyExprEvalInternal(antlr.TokenStream lexer) : this(lexer,1) {
		}
		
		public CyExprEvalInternal(antlr.ParserSharedInputState state) : base(state,1) {
			initialize();
		}
		
	/// <summary>
	/// Entry rule, called by Evaluate after the state resets.
	/// </summary>
	protected CyExprItem  start_expr(
		ICyExprContext ctx
	) //throws antlr.RecognitionException, antlr.TokenStreamException
{
		CyExprItem item;
		
		
		item=all_exprs(ctx);
		return item;
	}
	
	protected CyExprItem  all_exprs(
		ICyExprContext ctx
	) //throws antlr.RecognitionException, antlr.TokenStreamException
{
		CyExprItem item;
		
		
		item=qmcol_expr(ctx);
		return item;
	}
	
	/// <summary>
	/// The ?: operator is right-associative: the else part recurses into this rule while the then
	/// part is a logor_expr, so a ? b : c ? d : e groups as a ? b : (c ? d : e). Both branches are
	/// parsed and evaluated before QMarkColon combines them into item.
	/// </summary>
	protected CyExprItem  qmcol_expr(
		ICyExprContext ctx
	) //throws antlr.RecognitionException, antlr.TokenStreamException
{
		CyExprItem item;
		
		CyExprItem ife, else_expr;
		
		item=logor_expr(ctx);
		{
		switch ( LA(1) )
		{
		case QMARK:
		{
			match(QMARK);
			ife=logor_expr(ctx);
			match(COLON);
			else_expr=qmcol_expr(ctx);
			// Actions run only when guessing is 0, meaning not inside the syntactic-predicate
			// trial in term, whose tokens are rewound and then parsed again for real.
			if (0 == inputState.guessing)
			{
				item.QMarkColon(ife, else_expr);
			}
			break;
		}
		// These are the tokens that may follow a whole expression. Any other token raises
		// NoViableAltException, for example the second == in a == b == c, because eq_ne_expr takes
		// only one comparison.
		case RPAREN:
		case COMMA:
		case 1:
		{
			break;
		}
		default:
		{
			throw new antlr.NoViableAltException(LT(1), getFilename());
		}
		 }
		}
		return item;
	}
	
	/// <summary>
	/// The operator || reaches the parser as two PIPE tokens, so both are matched, and a lone |
	/// fails at the second match. The loop folds operands left to right into the first item. Every
	/// operand is parsed and evaluated whatever the left value is, so function calls on the right
	/// still run.
	/// </summary>
	protected CyExprItem  logor_expr(
		ICyExprContext ctx
	) //throws antlr.RecognitionException, antlr.TokenStreamException
{
		CyExprItem item;
		
		CyExprItem lhs;
		
		lhs = logand_expr(ctx);
		while (LA(1)==PIPE) {
			match(PIPE);
			match(PIPE);
			item=logand_expr(ctx);
			if (0 == inputState.guessing)
			{
				lhs.LogicalOr(item);
			}
		}
		return lhs;
	}
	
	/// <summary>
	/// Same shape as logor_expr, for &amp;&amp; written as two AMPR tokens. It binds tighter, so a
	/// || b &amp;&amp; c groups as a || (b &amp;&amp; c).
	/// </summary>
	protected CyExprItem  logand_expr(
		ICyExprContext ctx
	) //throws antlr.RecognitionException, antlr.TokenStreamException
{
		CyExprItem item;
		
		CyExprItem lhs;
		
		
		lhs = bitor_xor_expr(ctx);
		while (LA(1)==AMPR) {
			match(AMPR);
			match(AMPR);
			item=bitor_xor_expr(ctx);
			if (0 == inputState.guessing)
			{
				lhs.LogicalAnd(item);
			}
		}
		return lhs;
	}
	
	/// <summary>
	/// Passes straight through, as does bitand_expr, because no bitwise operators are parsed at
	/// these levels.
	/// </summary>
	protected CyExprItem  bitor_xor_expr(
		ICyExprContext ctx
	) //throws antlr.RecognitionException, antlr.TokenStreamException
{
		CyExprItem item;
		
		
		item = bitand_expr(ctx);
		return item;
	}
	
	protected CyExprItem  bitand_expr(
		ICyExprContext ctx
	) //throws antlr.RecognitionException, antlr.TokenStreamException
{
		CyExprItem item;
		
		
		item=eq_ne_expr(ctx);
		return item;
	}
	
	/// <summary>
	/// The numeric operators == and != are matched as two tokens each, EQUAL EQUAL and EXLM EQUAL,
	/// while eq and ne compare as strings. Only one comparison is taken, so chaining needs
	/// parentheses.
	/// </summary>
	protected CyExprItem  eq_ne_expr(
		ICyExprContext ctx
	) //throws antlr.RecognitionException, antlr.TokenStreamException
{
		CyExprItem item;
		
		CyExprItem rhs;
		
		item = lt_gt_expr(ctx);
		{
		switch ( LA(1) )
		{
		case EQUAL:
		{
			match(EQUAL);
			match(EQUAL);
			rhs=lt_gt_expr(ctx);
			if (0 == inputState.guessing)
			{
				item.NumericEq(rhs);
			}
			break;
		}
		case EXLM:
		{
			match(EXLM);
			match(EQUAL);
			rhs=lt_gt_expr(ctx);
			if (0 == inputState.guessing)
			{
				item.NumericNe(rhs);
			}
			break;
		}
		case STR_EQ:
		{
			match(STR_EQ);
			rhs=lt_gt_expr(ctx);
			if (0 == inputState.guessing)
			{
				item.StringEq(rhs);
			}
			break;
		}
		case STR_NE:
		{
			match(STR_NE);
			rhs=lt_gt_expr(ctx);
			if (0 == inputState.guessing)
			{
				item.StringNe(rhs);
			}
			break;
		}
		case RPAREN:
		case COMMA:
		case QMARK:
		case COLON:
		case PIPE:
		case AMPR:
		case 1:
		{
			break;
		}
		default:
		{
			throw new antlr.NoViableAltException(LT(1), getFilename());
		}
		 }
		}
		return item;
	}
	
	/// <summary>
	/// Takes at most one numeric or string ordering comparison. The follow set admits the equality
	/// tokens, so a &lt; b == c is read as (a &lt; b) == c.
	/// </summary>
	protected CyExprItem  lt_gt_expr(
		ICyExprContext ctx
	) //throws antlr.RecognitionException, antlr.TokenStreamException
{
		CyExprItem item;
		
		CyExprItem rhs;
		
		item = shift_expr(ctx);
		{
		switch ( LA(1) )
		{
		case LTHAN:
		{
			match(LTHAN);
			rhs=shift_expr(ctx);
			if (0 == inputState.guessing)
			{
				item.NumericLt(rhs);
			}
			break;
		}
		case GTHAN:
		{
			match(GTHAN);
			rhs=shift_expr(ctx);
			if (0 == inputState.guessing)
			{
				item.NumericGt(rhs);
			}
			break;
		}
		case LT_EQ:
		{
			match(LT_EQ);
			rhs=shift_expr(ctx);
			if (0 == inputState.guessing)
			{
				item.NumericLe(rhs);
			}
			break;
		}
		case GT_EQ:
		{
			match(GT_EQ);
			rhs=shift_expr(ctx);
			if (0 == inputState.guessing)
			{
				item.NumericGe(rhs);
			}
			break;
		}
		case STR_LT:
		{
			match(STR_LT);
			rhs=shift_expr(ctx);
			if (0 == inputState.guessing)
			{
				item.StringLt(rhs);
			}
			break;
		}
		case STR_GT:
		{
			match(STR_GT);
			rhs=shift_expr(ctx);
			if (0 == inputState.guessing)
			{
				item.StringGt(rhs);
			}
			break;
		}
		case STR_LE:
		{
			match(STR_LE);
			rhs=shift_expr(ctx);
			if (0 == inputState.guessing)
			{
				item.StringLe(rhs);
			}
			break;
		}
		case STR_GE:
		{
			match(STR_GE);
			rhs=shift_expr(ctx);
			if (0 == inputState.guessing)
			{
				item.StringGe(rhs);
			}
			break;
		}
		case STR_EQ:
		case STR_NE:
		case RPAREN:
		case COMMA:
		case QMARK:
		case COLON:
		case PIPE:
		case AMPR:
		case EQUAL:
		case EXLM:
		case 1:
		{
			break;
		}
		default:
		{
			throw new antlr.NoViableAltException(LT(1), getFilename());
		}
		 }
		}
		return item;
	}
	
	/// <summary>
	/// Folds zero or more shifts left to right into item. The default case ends the loop on any
	/// other token and leaves that token for the callers to check.
	/// </summary>
	protected CyExprItem  shift_expr(
		ICyExprContext ctx
	) //throws antlr.RecognitionException, antlr.TokenStreamException
{
		CyExprItem item;
		
		CyExprItem rhs;
		
		item = add_sub_expr(ctx);
		{    // ( ... )*
			bool more = true;
			while (more) {
				switch ( LA(1) )
				{
				case LSH:
				{
					match(LSH);
					rhs=add_sub_expr(ctx);
					if (0 == inputState.guessing)
					{
						item.LeftShift(rhs);
					}
					break;
				}
				case RSH:
				{
					match(RSH);
					rhs=add_sub_expr(ctx);
					if (0 == inputState.guessing)
					{
						item.RightShift(rhs);
					}
					break;
				}
				default:
				{
					more = false;
					break;
				}
				}
			}
		}    // ( ... )*
		return item;
	}
	
	/// <summary>
	/// STRCAT sits at the same level as + and -, so 1 - 2 - 3 groups as (1 - 2) - 3, and a mix of
	/// concatenation and arithmetic runs left to right.
	/// </summary>
	protected CyExprItem  add_sub_expr(
		ICyExprContext ctx
	) //throws antlr.RecognitionException, antlr.TokenStreamException
{
		CyExprItem item;
		
		CyExprItem rhs;
		
		item = mul_div_expr(ctx);
		{    // ( ... )*
			bool more = true;
			while (more) {
				switch ( LA(1) )
				{
				case PLUS:
				{
					match(PLUS);
					rhs=mul_div_expr(ctx);
					if (0 == inputState.guessing)
					{
						item.ArithAdd(rhs);
					}
					break;
				}
				case MINUS:
				{
					match(MINUS);
					rhs=mul_div_expr(ctx);
					if (0 == inputState.guessing)
					{
						item.ArithSub(rhs);
					}
					break;
				}
				case STRCAT:
				{
					match(STRCAT);
					rhs=mul_div_expr(ctx);
					if (0 == inputState.guessing)
					{
						item.StringConcat(rhs);
					}
					break;
				}
				default:
				{
					more = false;
					break;
				}
				}
			}
		}    // ( ... )*
		return item;
	}
	
	/// <summary>
	/// The same loop for *, / and %, one level tighter than + and -, so 1 + 2 * 3 groups as 1 + (2
	/// * 3).
	/// </summary>
	protected CyExprItem  mul_div_expr(
		ICyExprContext ctx
	) //throws antlr.RecognitionException, antlr.TokenStreamException
{
		CyExprItem item;
		
		CyExprItem rhs;
		
		item = lognot_unary_expr(ctx);
		{    // ( ... )*
			bool more = true;
			while (more) {
				switch ( LA(1) )
				{
				case STAR:
				{
					match(STAR);
					rhs=lognot_unary_expr(ctx);
					if (0 == inputState.guessing)
					{
						item.ArithMult(rhs);
					}
					break;
				}
				case FSLASH:
				{
					match(FSLASH);
					rhs=lognot_unary_expr(ctx);
					if (0 == inputState.guessing)
					{
						item.ArithDiv(rhs);
					}
					break;
				}
				case PERCENT:
				{
					match(PERCENT);
					rhs=lognot_unary_expr(ctx);
					if (0 == inputState.guessing)
					{
						item.ArithMod(rhs);
					}
					break;
				}
				default:
				{
					more = false;
					break;
				}
				}
			}
		}    // ( ... )*
		return item;
	}
	
	/// <summary>
	/// Takes at most one prefix operator and applies it to a term only, so -a * b is (-a) * b. Both
	/// --1 and !!x fail, because term does not accept another prefix. Unary plus is matched and
	/// then ignored.
	/// </summary>
	protected CyExprItem  lognot_unary_expr(
		ICyExprContext ctx
	) //throws antlr.RecognitionException, antlr.TokenStreamException
{
		CyExprItem item;
		
		
		switch ( LA(1) )
		{
		case TRUE:
		case FALSE:
		case CAST:
		case BASE_IDENT:
		case LPAREN:
		case NUMBER:
		case QSTRING:
		case EXT_IDENT:
		{
			item=term(ctx);
			break;
		}
		case EXLM:
		{
			match(EXLM);
			item=term(ctx);
			if (0 == inputState.guessing)
			{
				item.LogicalNot();
			}
			break;
		}
		case PLUS:
		{
			match(PLUS);
			item=term(ctx);
			break;
		}
		case MINUS:
		{
			match(MINUS);
			item=term(ctx);
			if (0 == inputState.guessing)
			{
				item.ArithNeg();
			}
			break;
		}
		default:
		{
			throw new antlr.NoViableAltException(LT(1), getFilename());
		}
		}
		return item;
	}
	
	/// <summary>
	/// Parses a single operand (a cast, literal, identifier, function call or parenthesized
	/// expression) into the item that the operator rules above combine.
	/// </summary>
	protected CyExprItem  term(
		ICyExprContext ctx
	) //throws antlr.RecognitionException, antlr.TokenStreamException
{
		CyExprItem item = null;
		
		antlr.IToken  l = null;
		antlr.IToken  dt = null;
		antlr.IToken  n = null;
		antlr.IToken  s = null;
		antlr.IToken  e = null;
		
		List<CyExprItem> args = new List<CyExprItem>();
		antlr.IToken t = null;
		
		switch ( LA(1) )
		{
		case CAST:
		{
			// The form is cast(T, expr), where T must be a plain identifier known to the type
			// manager. If it is not, an Undefined type error is thrown, but only after the inner
			// expression has already been evaluated.
			match(CAST);
			match(LPAREN);
			t = LT(1);
			match(BASE_IDENT);
			match(COMMA);
			item=all_exprs(ctx);
			match(RPAREN);
			if (0 == inputState.guessing)
			{
				CyExprType type = m_typeMgr.GetExprType(t.getText());
				if (type == null) {
					throw new antlr.SemanticException(string.Format("Undefined type '{0}'", t.getText()));
				}
				item.Cast(type);
			}
			break;
		}
		case TRUE:
		case FALSE:
		{
			item=boolean(ctx);
			break;
		}
		case NUMBER:
		{
			n = LT(1);
			match(NUMBER);
			if (0 == inputState.guessing)
			{
				item = CreateNumber(n.getText());
			}
			break;
		}
		case QSTRING:
		{
			s = LT(1);
			match(QSTRING);
			if (0 == inputState.guessing)
			{
				item = CreateString(s.getText());
			}
			break;
		}
		case EXT_IDENT:
		{
			e = LT(1);
			match(EXT_IDENT);
			// Extended identifiers are only looked up as names; they cannot start a function call.
			if (0 == inputState.guessing)
			{
				item = ExpandIdentifier(e.getText(), ctx);
			}
			break;
		}
		case LPAREN:
		{
			match(LPAREN);
			// Parentheses restart at all_exprs, so any expression, including ?:, can appear inside
			// them.
			item=all_exprs(ctx);
			match(RPAREN);
			break;
		}
		case BASE_IDENT:
		{
			{
				// One token of lookahead cannot tell f( from f. This trial therefore matches
				// BASE_IDENT and then '(' with guessing raised, rewinds to the mark, and its
				// outcome decides between a function call and a plain name.
				bool synPredMatched43 = false;
				if (((LA(1)==BASE_IDENT))) {
					int index545  = mark();
					synPredMatched43 = true;
					inputState.guessing++;
					try {
						{
							match(BASE_IDENT);
							match(LPAREN);
						}
					}
					catch (antlr.RecognitionException) {
						synPredMatched43 = false;
					}
					rewind(index545);
					inputState.guessing--;
				}
				if ( synPredMatched43 ) {
					l = LT(1);
					match(BASE_IDENT);
					match(LPAREN);
					// Arguments are evaluated left to right before the call. With no context there
					// is nothing to call, so the call fails as an undefined function.
					expr_list(ctx, args);
					match(RPAREN);
					if (0 == inputState.guessing)
					{
						if (ctx != null) {
							item = ctx.CallFunction(l.getText(), m_typeMgr, args.ToArray());
						}
						else {
							throw new antlr.SemanticException(string.Format("Undefined function '{0}'", l.getText()));
						}
					}
				}
				else if ((LA(1)==BASE_IDENT)) {
					dt = LT(1);
					match(BASE_IDENT);
					if (0 == inputState.guessing)
					{
						item = ExpandIdentifier(dt.getText(), ctx);
					}
				}
				else {
					throw new antlr.NoViableAltException(LT(1), getFilename());
				}
				
			}
			break;
		}
		default:
		{
			throw new antlr.NoViableAltException(LT(1), getFilename());
		}
		}
		return item;
	}
	
	/// <summary>
	/// Accepts either an empty list, when ')' follows at once, or comma-separated expressions added
	/// to items in order, so f(1, 2) gives two items. A trailing comma, as in f(1,), fails because
	/// no expression starts with ')'.
	/// </summary>
	protected void expr_list(
		ICyExprContext ctx, List<CyExprItem>items
	) //throws antlr.RecognitionException, antlr.TokenStreamException
{
		
		CyExprItem item;
		
		
		switch ( LA(1) )
		{
		// These are the tokens that can start an expression.
		case TRUE:
		case FALSE:
		case CAST:
		case BASE_IDENT:
		case LPAREN:
		case NUMBER:
		case QSTRING:
		case EXT_IDENT:
		case EXLM:
		case PLUS:
		case MINUS:
		{
			item=all_exprs(ctx);
			if (0 == inputState.guessing)
			{
				items.Add(item);
			}
			more_stuff(ctx,items);
			break;
		}
		case RPAREN:
		{
			break;
		}
		default:
		{
			throw new antlr.NoViableAltException(LT(1), getFilename());
		}
		}
	}
	
	protected void more_stuff(
		ICyExprContext ctx, List<CyExprItem>items
	) //throws antlr.RecognitionException, antlr.TokenStreamException
{
		
		CyExprItem item;
		
		{    // ( ... )*
			while (LA(1)==COMMA) {
				match(COMMA);
				item=all_exprs(ctx);
				if (0 == inputState.guessing)
				{
					items.Add(item);
				}
			}
		}    // ( ... )*
	}
	
	/// <summary>
	/// The literal's own text becomes the value, through CreateBool.
	/// </summary>
	protected CyExprItem  boolean(
		ICyExprContext ctx
	) //throws antlr.RecognitionException, antlr.TokenStreamException
{
		CyExprItem item = null;
		
		antlr.IToken  t = null;
		antlr.IToken  f = null;
		
		switch ( LA(1) )
		{
		case TRUE:
		{
			t = LT(1);
			match(TRUE);
			if (0 == inputState.guessing)
			{
				item = CreateBool(t.getText());
			}
			break;
		}
		case FALSE:
		{
			f = LT(1);
			match(FALSE);
			if (0 == inputState.guessing)
			{
				item = CreateBool(f.getText());
			}
			break;
		}
		default:
		{
			throw new antlr.NoViableAltException(LT(1), getFilename());
		}
		}
		return item;
	}
	
	
	private void initializeFactory()
	{
	}
		
		/// <summary>
		/// Display names indexed by token type, so entry 4 names TRUE. The order must match the
		/// constants above.
		/// </summary>
		public static readonly string[] tokenNames_ = new string[] {
			@"""<0>""",
			@"""EOF""",
			@"""<2>""",
			@"""NULL_TREE_LOOKAHEAD""",
			@"""true""",
			@"""false""",
			@"""eq""",
			@"""ne""",
			@"""lt""",
			@"""gt""",
			@"""le""",
			@"""ge""",
			@"""cast""",
			@"""a '?'""",
			@"""a ':'""",
			@"""a '|'""",
			@"""a '&'""",
			@"""a '='""",
			@"""a '!'""",
			@"""a '<'""",
			@"""a '>""",
			@"""a '<='""",
			@"""a '>='""",
			@"""a '<<'""",
			@"""a '>>""",
			@"""a '+'""",
			@"""a '-'""",
			@"""a '.'""",
			@"""a '*'""",
			@"""a '/'""",
			@"""a '%'""",
			@"""a ','""",
			@"""BASE_IDENT""",
			@"""a '('""",
			@"""a ')'""",
			@"""a number""",
			@"""text""",
			@"""an identifier""",
			@"""a '$'""",
			@"""a '_'""",
			@"""a '^'""",
			@"""a '~'""",
			@"""a ';'""",
			@"""QSTRING_ESC""",
			@"""QSTRING_TEXT""",
			@"""ALPHA_CHAR""",
			@"""HEX_PREFIX""",
			@"""HEX_DIGIT""",
			@"""DECIMAL_DIGIT""",
			@"""UNSIGNED_SUFFIX""",
			@"""FLOAT_EXPONENT""",
			@"""FLOAT_DECIMAL""",
			@"""a float suffix""",
			@"""a '.'""",
			@"""WS"""
		};
		
	}
	
}
