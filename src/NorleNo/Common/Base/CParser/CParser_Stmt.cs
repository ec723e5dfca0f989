/*
 * Represents C statements and function definitions as tree nodes that keep every token they were
 * parsed from, including keywords, parentheses, colons and semicolons, as CyCSymbol fields. Code
 * rebuilds C text by joining those parts in source order, putting a space after a keyword and
 * Environment.NewLine before each sub-statement; nested statements print through their own
 * recursive Code calls. Optional parts are null, and ToCodeNullSafe turns a null part into
 * nothing. Accept calls the visitor's handler for the node's class. AcceptChildren passes the
 * visitor to the child expressions and statements in source order, skips null optional parts, and
 * never passes it to the token fields.
 */
using System;

namespace NorleNo.Common.Base.CParser
{
    // block-item: a declaration or a statement
    public abstract class CyCBlockItem : CyCASTNode
    {
    }

    /// <summary>
    /// Root of every statement node; because it derives from CyCBlockItem, a statement can sit in a
    /// CyCBlockItemList beside declarations.
    /// </summary>
    public abstract class CyCStmt : CyCBlockItem
    {
    }

    // goto identifier ;
    public class CyCGotoStmt : CyCStmt
    {
        /// <summary>
        /// The token fields hold the scanned symbols, so printing returns their exact source text
        /// rather than fixed keywords.
        /// </summary>
        public CyCSymbol m_goto;
        public CyCSymbol m_label;
        public CyCSymbol m_semi;

        public CyCGotoStmt(CyCSymbol gotoKwd, CyCSymbol label, CyCSymbol semi)
        {
            m_goto = gotoKwd;
            m_label = label;
            m_semi = semi;
        }

        /// <summary>
        /// No space goes before the semicolon: a label token "done" prints as "goto done;".
        /// </summary>
        override public string Code(CyPrintStyle style) { return (m_goto.Code(style) + " " + m_label.Code(style) + m_semi.Code(style)); }
        /// <summary>
        /// There is no AcceptChildren override, so the base method visits nothing here; the label
        /// is a token, not a child node.
        /// </summary>
        override public void Accept(CyCVisitor visitor) { visitor.VisitGotoStmt(this); }
    }

    // continue ;
    public class CyCContinueStmt : CyCStmt
    {
        public CyCSymbol m_continue;
        public CyCSymbol m_semi;

        public CyCContinueStmt(CyCSymbol continueKwd, CyCSymbol semi)
        {
            m_continue = continueKwd;
            m_semi = semi;
        }

        /// <summary>
        /// The keyword and semicolon are printed with nothing between them, giving "continue;".
        /// </summary>
        override public string Code(CyPrintStyle style) { return (m_continue.Code(style) + m_semi.Code(style)); }
        override public void Accept(CyCVisitor visitor) { visitor.VisitContinueStmt(this); }
    }

    // break ;
    public class CyCBreakStmt : CyCStmt
    {
        public CyCSymbol m_break;
        public CyCSymbol m_semi;

        public CyCBreakStmt(CyCSymbol breakKwd, CyCSymbol semi)
        {
            m_break = breakKwd;
            m_semi = semi;
        }

        /// <summary>
        /// Printed the same way as continue, giving "break;".
        /// </summary>
        override public string Code(CyPrintStyle style) { return (m_break.Code(style) + m_semi.Code(style)); }
        override public void Accept(CyCVisitor visitor) { visitor.VisitBreakStmt(this); }
    }

    // return [expression] ;
    public class CyCReturnStmt : CyCStmt
    {
        public CyCSymbol m_return;
        /// <summary>
        /// Null for a bare "return;".
        /// </summary>
        public CyCExpr m_expr;
        public CyCSymbol m_semi;

        public CyCReturnStmt(CyCSymbol returnKwd, CyCExpr expr, CyCSymbol semi)
        {
            m_return = returnKwd;
            m_expr = expr;
            m_semi = semi;
        }

        /// <summary>
        /// The space is added only when an expression exists, so the output is "return;" when
        /// m_expr is null and "return x;" when it is not.
        /// </summary>
        override public string Code(CyPrintStyle style) { return (m_return.Code(style) + ToCodeNullSafe(style, " ", m_expr) + m_semi.Code(style)); }
        override public void Accept(CyCVisitor visitor) { visitor.VisitReturnStmt(this); }
        /// <summary>
        /// The null check matches the optional expression; m_return and m_semi are tokens and are
        /// not visited.
        /// </summary>
        override public void AcceptChildren(CyCVisitor visitor) { if (m_expr != null) m_expr.Accept(visitor); }
    }

    // while ( expression ) statement
    public class CyCWhileStmt : CyCStmt
    {
        public CyCSymbol m_while;
        public CyCSymbol m_openParen;
        public CyCExpr m_cond;
        public CyCSymbol m_closeParen;
        public CyCStmt m_body;

        public CyCWhileStmt(CyCSymbol whileKwd, CyCSymbol openParen, CyCExpr cond, CyCSymbol closeParen, CyCStmt body)
        {
            m_while = whileKwd;
            m_openParen = openParen;
            m_cond = cond;
            m_closeParen = closeParen;
            m_body = body;
        }

        override public string Code(CyPrintStyle style)
        {
            // The body always starts on a new line, even a single simple statement: "while (i <
            // n)", a newline, then "i++;".
            return (m_while.Code(style) + " " + m_openParen.Code(style) + m_cond.Code(style) + m_closeParen.Code(style)
                + Environment.NewLine + m_body.Code(style));
        }

        override public void Accept(CyCVisitor visitor) { visitor.VisitWhileStmt(this); }

        override public void AcceptChildren(CyCVisitor visitor)
        {
            // The condition is visited before the body, in source order.
            m_cond.Accept(visitor);
            m_body.Accept(visitor);
        }
    }

    // do statement while ( expression ) ;
    public class CyCDoWhileStmt : CyCStmt
    {
        public CyCSymbol m_do;
        public CyCStmt m_body;
        public CyCSymbol m_while;
        public CyCSymbol m_openParen;
        public CyCExpr m_cond;
        public CyCSymbol m_closeParen;
        public CyCSymbol m_semi;

        public CyCDoWhileStmt(CyCSymbol doKwd, CyCStmt body, CyCSymbol whileKwd, CyCSymbol openParen, CyCExpr cond,
            CyCSymbol closeParen, CyCSymbol semi)
        {
            m_do = doKwd;
            m_body = body;
            m_while = whileKwd;
            m_openParen = openParen;
            m_cond = cond;
            m_closeParen = closeParen;
            m_semi = semi;
        }

        override public string Code(CyPrintStyle style)
        {
            // Prints "do", a newline, the body, another newline, then "while (c);" with the
            // semicolon written right after the closing parenthesis.
            return (m_do.Code(style) + Environment.NewLine + m_body.Code(style) + Environment.NewLine + m_while.Code(style) + " "
                + m_openParen.Code(style) + m_cond.Code(style) + m_closeParen.Code(style) + m_semi.Code(style));
        }

        override public void Accept(CyCVisitor visitor) { visitor.VisitDoWhileStmt(this); }

        override public void AcceptChildren(CyCVisitor visitor)
        {
            // The body is visited before the condition, which matches their order in the source.
            m_body.Accept(visitor);
            m_cond.Accept(visitor);
        }
    }

    // for ( expression-statement|declaration expression-statement [expression] ) statement
    public class CyCForStmt : CyCStmt
    {
        public CyCSymbol m_for;
        public CyCSymbol m_openParen;
        /// <summary>
        /// Typed as a block item so the first clause can be either a declaration or an expression
        /// statement; the condition clause carries its own semicolon.
        /// </summary>
        public CyCBlockItem m_init;
        /// <summary>
        /// An expression statement rather than an expression, so "for (;;)" keeps its second
        /// semicolon; the expression inside it may be null.
        /// </summary>
        public CyCExprStmt m_cond;
        /// <summary>
        /// Null when the third clause is empty.
        /// </summary>
        public CyCExpr m_incr;
        public CyCSymbol m_closeParen;
        public CyCStmt m_body;

        public CyCForStmt(CyCSymbol forKwd, CyCSymbol openParen, CyCBlockItem init, CyCExprStmt cond, CyCExpr incr,
            CyCSymbol closeParen, CyCStmt body)
        {
            m_for = forKwd;
            m_openParen = openParen;
            m_init = init;
            m_cond = cond;
            m_incr = incr;
            m_closeParen = closeParen;
            m_body = body;
        }

        override public string Code(CyPrintStyle style)
        {
            // For expression-statement clauses "i = 0;" and "i < n;" and increment "i++", this
            // builds "for (" + "i = 0;" + " " + "i < n;" + " i++" + ")", which is "for (i = 0; i <
            // n; i++)", followed by a newline and the body.
            return (m_for.Code(style) + " " + m_openParen.Code(style) + m_init.Code(style) + " " + m_cond.Code(style)
                + ToCodeNullSafe(style, " ", m_incr) + m_closeParen.Code(style) + Environment.NewLine + m_body.Code(style));
        }

        override public void Accept(CyCVisitor visitor) { visitor.VisitForStmt(this); }

        override public void AcceptChildren(CyCVisitor visitor)
        {
            // m_init and m_cond are visited without a null check, so both are expected to be
            // present; only m_incr is optional.
            m_init.Accept(visitor);
            m_cond.Accept(visitor);
            if (m_incr != null) m_incr.Accept(visitor);
            m_body.Accept(visitor);
        }
    }

    // if ( expression ) statement [else statement]
    public class CyCIfStmt : CyCStmt
    {
        public CyCSymbol m_if;
        public CyCSymbol m_openParen;
        public CyCExpr m_cond;
        public CyCSymbol m_closeParen;
        public CyCStmt m_then;
        /// <summary>
        /// m_else and m_elseStmt are both null when there is no else branch.
        /// </summary>
        public CyCSymbol m_else;
        public CyCStmt m_elseStmt;

        public CyCIfStmt(CyCSymbol ifKwd, CyCSymbol openParen, CyCExpr cond, CyCSymbol closeParen, CyCStmt thenStmt,
            CyCSymbol elseKwd, CyCStmt elseStmt)
        {
            m_if = ifKwd;
            m_openParen = openParen;
            m_cond = cond;
            m_closeParen = closeParen;
            m_then = thenStmt;
            m_else = elseKwd;
            m_elseStmt = elseStmt;
        }

        override public string Code(CyPrintStyle style)
        {
            // Each else part is preceded by a newline, so "else" sits on its own line and the else
            // statement starts on the next one; both print as nothing when null.
            return (m_if.Code(style) + " " + m_openParen.Code(style) + m_cond.Code(style) + m_closeParen.Code(style)
                + Environment.NewLine + m_then.Code(style) + ToCodeNullSafe(style, Environment.NewLine, m_else)
                + ToCodeNullSafe(style, Environment.NewLine, m_elseStmt));
        }

        override public void Accept(CyCVisitor visitor) { visitor.VisitIfStmt(this); }

        override public void AcceptChildren(CyCVisitor visitor)
        {
            // The else keyword is not visited; only the else statement is, and only when present.
            m_cond.Accept(visitor);
            m_then.Accept(visitor);
            if (m_elseStmt != null) m_elseStmt.Accept(visitor);
        }
    }

    // switch ( expression ) statement
    public class CyCSwitchStmt : CyCStmt
    {
        public CyCSymbol m_switch;
        public CyCSymbol m_openParen;
        public CyCExpr m_expr;
        public CyCSymbol m_closeParen;
        /// <summary>
        /// A single statement; case and default labels are statements nested somewhere inside it,
        /// not a separate list owned by the switch.
        /// </summary>
        public CyCStmt m_body;

        public CyCSwitchStmt(CyCSymbol switchKwd, CyCSymbol openParen, CyCExpr expr, CyCSymbol closeParen, CyCStmt body)
        {
            m_switch = switchKwd;
            m_openParen = openParen;
            m_expr = expr;
            m_closeParen = closeParen;
            m_body = body;
        }

        override public string Code(CyPrintStyle style)
        {
            // Printed in the same form as while: keyword, a space, the parenthesised expression,
            // then a newline and the body.
            return (m_switch.Code(style) + " " + m_openParen.Code(style) + m_expr.Code(style) + m_closeParen.Code(style)
                + Environment.NewLine + m_body.Code(style));
        }

        override public void Accept(CyCVisitor visitor) { visitor.VisitSwitchStmt(this); }

        override public void AcceptChildren(CyCVisitor visitor)
        {
            m_expr.Accept(visitor);
            m_body.Accept(visitor);
        }
    }

    // [expression] ;
    public class CyCExprStmt : CyCStmt
    {
        /// <summary>
        /// Null for the empty statement, which prints as a lone ";".
        /// </summary>
        public CyCExpr m_expr;
        public CyCSymbol m_semi;

        public CyCExprStmt(CyCExpr expr, CyCSymbol semi)
        {
            m_expr = expr;
            m_semi = semi;
        }

        /// <summary>
        /// The no-separator overload is used, so "x++" prints as "x++;" and a null expression
        /// prints as ";".
        /// </summary>
        override public string Code(CyPrintStyle style) { return (ToCodeNullSafe(style, m_expr) + m_semi.Code(style)); }
        override public void Accept(CyCVisitor visitor) { visitor.VisitExprStmt(this); }
        override public void AcceptChildren(CyCVisitor visitor) { if (m_expr != null) m_expr.Accept(visitor); }
    }

    // { [block-item-list] }
    public class CyCCompoundStmt : CyCStmt
    {
        public CyCSymbol m_openBrace;
        /// <summary>
        /// Read through Count during printing without a null check, so an empty block has an empty
        /// list rather than null.
        /// </summary>
        public CyCBlockItemList m_items;
        public CyCSymbol m_closeBrace;

        public CyCCompoundStmt(CyCSymbol openBrace, CyCBlockItemList items, CyCSymbol closeBrace)
        {
            m_openBrace = openBrace;
            m_items = items;
            m_closeBrace = closeBrace;
        }

        override public string Code(CyPrintStyle style)
        {
            // An empty block prints as "{", a newline, "}"; otherwise the items, joined by
            // newlines through the list's separator, sit on the lines between the braces.
            return (m_openBrace.Code(style) + (m_items.Count == 0 ? "" : Environment.NewLine + m_items.Code(style)) + Environment.NewLine
                + m_closeBrace.Code(style));
        }

        override public void Accept(CyCVisitor visitor) { visitor.VisitCompoundStmt(this); }
        /// <summary>
        /// The list's own Accept passes the visitor to each item in turn, since the visitor has no
        /// handler for lists.
        /// </summary>
        override public void AcceptChildren(CyCVisitor visitor) { m_items.Accept(visitor); }
    }

    // identifier : statement
    public class CyCLabelTgtStmt : CyCStmt
    {
        public CyCSymbol m_label;
        public CyCSymbol m_colon;
        public CyCStmt m_stmt;

        public CyCLabelTgtStmt(CyCSymbol label, CyCSymbol colon, CyCStmt stmt)
        {
            m_label = label;
            m_colon = colon;
            m_stmt = stmt;
        }

        /// <summary>
        /// The statement after the label starts on a new line: "done:", a newline, then the
        /// statement.
        /// </summary>
        override public string Code(CyPrintStyle style) { return (m_label.Code(style) + m_colon.Code(style) + Environment.NewLine + m_stmt.Code(style)); }
        override public void Accept(CyCVisitor visitor) { visitor.VisitLabelTgtStmt(this); }
        override public void AcceptChildren(CyCVisitor visitor) { m_stmt.Accept(visitor); }
    }

    // case constant-expression : statement
    public class CyCCaseStmt : CyCStmt
    {
        public CyCSymbol m_case;
        /// <summary>
        /// A constant expression node, visited as a child, unlike the case and colon tokens.
        /// </summary>
        public CyCConstExpr m_value;
        public CyCSymbol m_colon;
        public CyCStmt m_stmt;

        public CyCCaseStmt(CyCSymbol caseKwd, CyCConstExpr value, CyCSymbol colon, CyCStmt stmt)
        {
            m_case = caseKwd;
            m_value = value;
            m_colon = colon;
            m_stmt = stmt;
        }

        override public string Code(CyPrintStyle style)
        {
            // Prints "case 1:" and a newline before the one statement the label wraps; consecutive
            // labels therefore nest, each case wrapping the next.
            return (m_case.Code(style) + " " + m_value.Code(style) + m_colon.Code(style) + Environment.NewLine + m_stmt.Code(style));
        }

        override public void Accept(CyCVisitor visitor) { visitor.VisitCaseStmt(this); }

        override public void AcceptChildren(CyCVisitor visitor)
        {
            // The label value is visited before the wrapped statement, in source order.
            m_value.Accept(visitor);
            m_stmt.Accept(visitor);
        }
    }

    // default : statement
    public class CyCDefaultStmt : CyCStmt
    {
        public CyCSymbol m_default;
        public CyCSymbol m_colon;
        public CyCStmt m_stmt;

        public CyCDefaultStmt(CyCSymbol defaultKwd, CyCSymbol colon, CyCStmt stmt)
        {
            m_default = defaultKwd;
            m_colon = colon;
            m_stmt = stmt;
        }

        /// <summary>
        /// Printed like a case label without a value: "default:", a newline, then the statement.
        /// </summary>
        override public string Code(CyPrintStyle style) { return (m_default.Code(style) + m_colon.Code(style) + Environment.NewLine + m_stmt.Code(style)); }
        override public void Accept(CyCVisitor visitor) { visitor.VisitDefaultStmt(this); }
        override public void AcceptChildren(CyCVisitor visitor) { m_stmt.Accept(visitor); }
    }

    // declaration-specifiers declarator [declaration-list] compound-statement
    public class CyCFunctionDef : CyCExternalDecl
    {
        public CyCDeclSpecifiers m_specifiers;
        public CyCDeclarator m_declarator;
        /// <summary>
        /// Null unless declarations appear between the declarator and the body, as the grammar
        /// comment above the class allows.
        /// </summary>
        public CyCDeclList m_declList;
        public CyCCompoundStmt m_body;

        public CyCFunctionDef(CyCDeclSpecifiers specifiers, CyCDeclarator declarator, CyCDeclList declList, CyCCompoundStmt body)
        {
            m_specifiers = specifiers;
            m_declarator = declarator;
            m_declList = declList;
            m_body = body;
        }

        override public string Code(CyPrintStyle style)
        {
            // "int" + " " + "f(a)", then a newline and the declarations only when there are any,
            // then a newline and the body, whose opening brace therefore starts its own line.
            return (m_specifiers.Code(style) + " " + m_declarator.Code(style) + ToCodeNullSafe(style, Environment.NewLine, m_declList)
                + Environment.NewLine + m_body.Code(style));
        }

        override public void Accept(CyCVisitor visitor) { visitor.VisitFunctionDef(this); }

        override public void AcceptChildren(CyCVisitor visitor)
        {
            // Parts are visited in source order; only m_declList is optional.
            m_specifiers.Accept(visitor);
            m_declarator.Accept(visitor);
            if (m_declList != null) m_declList.Accept(visitor);
            m_body.Accept(visitor);
        }
    }
}
