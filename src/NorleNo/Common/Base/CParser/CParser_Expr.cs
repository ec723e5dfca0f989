/*
 * Models C expressions as syntax-tree nodes, one class per grammar form, each keeping its form's
 * token symbols beside its child expressions. Each node prints itself back as C text through Code,
 * which joins the parts in source order with fixed spacing. Each node also takes part in a visitor
 * walk: Accept calls the visitor method for its node kind, and AcceptChildren passes the visitor
 * to the child nodes while skipping operator and punctuation symbols. Every level from assignment
 * down to primary derives from CyCAssignExpr, so any of them fits a lower-level slot; only
 * CyCCommaExpr and CyCConstExpr sit outside it.
 */
namespace NorleNo.Common.Base.CParser
{
    // expression: assignment expressions joined by commas
    public abstract class CyCExpr : CyCASTNode
    {
    }

    // assignment-expression and every level under it
    public abstract class CyCAssignExpr : CyCExpr
    {
    }

    // expression , assignment-expression
    public class CyCCommaExpr : CyCExpr
    {
        /// <summary>
        /// Only the left side can itself be a comma expression, so "a, b, c" nests to the left as
        /// ((a, b), c) with c as m_right.
        /// </summary>
        public CyCExpr m_left;
        public CyCSymbol m_comma;
        public CyCAssignExpr m_right;

        public CyCCommaExpr(CyCExpr left, CyCSymbol comma, CyCAssignExpr right)
        {
            m_left = left;
            m_comma = comma;
            m_right = right;
        }

        override public string Code(CyPrintStyle style)
        {
            // No space goes before the comma and one goes after, so the pair prints as "a, b".
            return (m_left.Code(style) + m_comma.Code(style) + " " + m_right.Code(style));
        }

        override public void Accept(CyCVisitor visitor) { visitor.VisitCommaExpr(this); }

        /// <summary>
        /// Visits left then right in source order; the comma symbol is not visited.
        /// </summary>
        override public void AcceptChildren(CyCVisitor visitor)
        {
            m_left.Accept(visitor);
            m_right.Accept(visitor);
        }
    }

    // constant-expression: a conditional expression where the grammar wants a constant
    public class CyCConstExpr : CyCExpr
    {
        /// <summary>
        /// Typed as an assignment-level node, so the field itself does not limit it to the
        /// conditional level the grammar names.
        /// </summary>
        public CyCAssignExpr m_expr;

        public CyCConstExpr(CyCAssignExpr expr)
        {
            m_expr = expr;
        }

        /// <summary>
        /// Adds no text of its own, so a constant expression prints exactly as its inner
        /// expression.
        /// </summary>
        override public string Code(CyPrintStyle style) { return m_expr.Code(style); }
        override public void Accept(CyCVisitor visitor) { visitor.VisitConstExpr(this); }
        override public void AcceptChildren(CyCVisitor visitor) { m_expr.Accept(visitor); }
    }

    // left operator right: an assignment or a binary expression
    public abstract class CyCWithOpExpr<TFlavor> : CyCAssignExpr where TFlavor : struct
    {
        /// <summary>
        /// Both operands are CyCAssignExpr, so any precedence level fits either side. Grouping
        /// comes only from the tree shape: in "a + b * c", the + node's right child is the * node.
        /// </summary>
        public CyCAssignExpr m_left;
        public CyCOp<TFlavor> m_op;
        public CyCAssignExpr m_right;

        protected CyCWithOpExpr(CyCAssignExpr left, CyCOp<TFlavor> op, CyCAssignExpr right)
        {
            m_left = left;
            m_op = op;
            m_right = right;
        }

        override public string Code(CyPrintStyle style)
        {
            // One space goes on each side of the operator, so "x += 1" prints as written. No
            // parentheses are added, so grouping in the output depends on CyCParenExpr nodes in
            // the tree.
            return (m_left.Code(style) + " " + m_op.Code(style) + " " + m_right.Code(style));
        }

        /// <summary>
        /// The operator is not visited, only the two operands, left first.
        /// </summary>
        override public void AcceptChildren(CyCVisitor visitor)
        {
            m_left.Accept(visitor);
            m_right.Accept(visitor);
        }
    }

    // unary-expression assignment-operator assignment-expression
    public class CyCAssignWithOpExpr : CyCWithOpExpr<CyCAssignOpFlavor>
    {
        public CyCAssignWithOpExpr(CyCAssignExpr left, CyCOp<CyCAssignOpFlavor> op, CyCAssignExpr right)
            : base(left, op, right)
        {
        }

        /// <summary>
        /// The shared base also serves binary operators, so the subclass alone decides that this
        /// node is visited as an assignment.
        /// </summary>
        override public void Accept(CyCVisitor visitor) { visitor.VisitAssignExpr(this); }
    }

    // logical-or-expression ? expression : conditional-expression
    public class CyCCondExpr : CyCAssignExpr
    {
        /// <summary>
        /// As in the C grammar, the true branch may be a full comma expression, while the condition
        /// and false branch are assignment-level nodes.
        /// </summary>
        public CyCAssignExpr m_cond;
        public CyCSymbol m_qmark;
        public CyCExpr m_true;
        public CyCSymbol m_colon;
        public CyCAssignExpr m_false;

        public CyCCondExpr(CyCAssignExpr cond, CyCSymbol qmark, CyCExpr trueExpr, CyCSymbol colon, CyCAssignExpr falseExpr)
        {
            m_cond = cond;
            m_qmark = qmark;
            m_true = trueExpr;
            m_colon = colon;
            m_false = falseExpr;
        }

        override public string Code(CyPrintStyle style)
        {
            // Every token is separated by one space: "a ? b : c".
            return (m_cond.Code(style) + " " + m_qmark.Code(style) + " " + m_true.Code(style) + " "
                + m_colon.Code(style) + " " + m_false.Code(style));
        }

        override public void Accept(CyCVisitor visitor) { visitor.VisitCondExpr(this); }

        /// <summary>
        /// Visits the three operands in source order, skipping the ? and : symbols.
        /// </summary>
        override public void AcceptChildren(CyCVisitor visitor)
        {
            m_cond.Accept(visitor);
            m_true.Accept(visitor);
            m_false.Accept(visitor);
        }
    }

    // the binary levels from logical-or down to multiplicative
    public class CyCBinaryWithOpExpr : CyCWithOpExpr<CyCBinaryOpFlavor>
    {
        public CyCBinaryWithOpExpr(CyCAssignExpr left, CyCOp<CyCBinaryOpFlavor> op, CyCAssignExpr right)
            : base(left, op, right)
        {
        }

        /// <summary>
        /// One class covers every binary precedence level; the level is carried only by the tree
        /// shape and the operator flavor.
        /// </summary>
        override public void Accept(CyCVisitor visitor) { visitor.VisitBinaryExpr(this); }
    }

    // ( type-name ) cast-expression
    public class CyCCastExpr : CyCAssignExpr
    {
        public CyCSymbol m_openParen;
        public CyCTypeName m_typeName;
        public CyCSymbol m_closeParen;
        public CyCAssignExpr m_expr;

        public CyCCastExpr(CyCSymbol openParen, CyCTypeName typeName, CyCSymbol closeParen, CyCAssignExpr expr)
        {
            m_openParen = openParen;
            m_typeName = typeName;
            m_closeParen = closeParen;
            m_expr = expr;
        }

        override public string Code(CyPrintStyle style)
        {
            // Joined with no spaces, giving "(int)x".
            return (m_openParen.Code(style) + m_typeName.Code(style) + m_closeParen.Code(style) + m_expr.Code(style));
        }

        override public void Accept(CyCVisitor visitor) { visitor.VisitCastExpr(this); }

        /// <summary>
        /// Visits the type name before the operand, matching source order.
        /// </summary>
        override public void AcceptChildren(CyCVisitor visitor)
        {
            m_typeName.Accept(visitor);
            m_expr.Accept(visitor);
        }
    }

    // ++ unary-expression, -- unary-expression, sizeof unary-expression
    public class CyCPreIncDecSizeofExpr : CyCAssignExpr
    {
        public CyCOp<CyCUnaryOpFlavor> m_op;
        public CyCAssignExpr m_expr;

        public CyCPreIncDecSizeofExpr(CyCOp<CyCUnaryOpFlavor> op, CyCAssignExpr expr)
        {
            m_op = op;
            m_expr = expr;
        }

        override public string Code(CyPrintStyle style)
        {
            // Adds a space only after sizeof, so "sizeof x" keeps the keyword apart from its
            // operand while "++x" and "--x" stay joined.
            return (m_op.Code(style) + (m_op.m_flavor == CyCUnaryOpFlavor.SIZEOF ? " " : "") + m_expr.Code(style));
        }

        override public void Accept(CyCVisitor visitor) { visitor.VisitPreIncDecSizeofExpr(this); }
        override public void AcceptChildren(CyCVisitor visitor) { m_expr.Accept(visitor); }
    }

    // unary-operator cast-expression
    public class CyCUnaryToCastExpr : CyCAssignExpr
    {
        public CyCOp<CyCUnaryOpFlavor> m_op;
        public CyCAssignExpr m_expr;

        public CyCUnaryToCastExpr(CyCOp<CyCUnaryOpFlavor> op, CyCAssignExpr expr)
        {
            m_op = op;
            m_expr = expr;
        }

        /// <summary>
        /// No space goes between operator and operand, so a negation prints as "-x".
        /// </summary>
        override public string Code(CyPrintStyle style) { return (m_op.Code(style) + m_expr.Code(style)); }
        override public void Accept(CyCVisitor visitor) { visitor.VisitUnaryToCastExpr(this); }
        override public void AcceptChildren(CyCVisitor visitor) { m_expr.Accept(visitor); }
    }

    // sizeof ( type-name )
    public class CyCSizeofTypeExpr : CyCAssignExpr
    {
        public CyCSymbol m_sizeof;
        public CyCSymbol m_openParen;
        public CyCTypeName m_typeName;
        public CyCSymbol m_closeParen;

        public CyCSizeofTypeExpr(CyCSymbol sizeofKwd, CyCSymbol openParen, CyCTypeName typeName, CyCSymbol closeParen)
        {
            m_sizeof = sizeofKwd;
            m_openParen = openParen;
            m_typeName = typeName;
            m_closeParen = closeParen;
        }

        override public string Code(CyPrintStyle style)
        {
            // Joined with no spaces: "sizeof(int)".
            return (m_sizeof.Code(style) + m_openParen.Code(style) + m_typeName.Code(style) + m_closeParen.Code(style));
        }

        override public void Accept(CyCVisitor visitor) { visitor.VisitSizeofTypeExpr(this); }
        /// <summary>
        /// Only the type name is a child node; the keyword and parentheses are symbols and are not
        /// visited.
        /// </summary>
        override public void AcceptChildren(CyCVisitor visitor) { m_typeName.Accept(visitor); }
    }

    // postfix-expression [ expression ]
    public class CyCSubscriptExpr : CyCAssignExpr
    {
        public CyCAssignExpr m_expr;
        public CyCSymbol m_openSquare;
        /// <summary>
        /// The index is a full expression, so a comma expression may appear inside the brackets.
        /// </summary>
        public CyCExpr m_index;
        public CyCSymbol m_closeSquare;

        public CyCSubscriptExpr(CyCAssignExpr expr, CyCSymbol openSquare, CyCExpr index, CyCSymbol closeSquare)
        {
            m_expr = expr;
            m_openSquare = openSquare;
            m_index = index;
            m_closeSquare = closeSquare;
        }

        override public string Code(CyPrintStyle style)
        {
            // Printed without spaces: "a[i]".
            return (m_expr.Code(style) + m_openSquare.Code(style) + m_index.Code(style) + m_closeSquare.Code(style));
        }

        override public void Accept(CyCVisitor visitor) { visitor.VisitSubscriptExpr(this); }

        override public void AcceptChildren(CyCVisitor visitor)
        {
            m_expr.Accept(visitor);
            m_index.Accept(visitor);
        }
    }

    // postfix-expression ( [argument-expression-list] )
    public class CyCFunctionCallExpr : CyCAssignExpr
    {
        public CyCAssignExpr m_function;
        public CyCSymbol m_openParen;
        /// <summary>
        /// Null when the call has no arguments; Code and AcceptChildren both allow for that.
        /// </summary>
        public CyCArgExprList m_args;
        public CyCSymbol m_closeParen;

        public CyCFunctionCallExpr(CyCAssignExpr function, CyCSymbol openParen, CyCArgExprList args, CyCSymbol closeParen)
        {
            m_function = function;
            m_openParen = openParen;
            m_args = args;
            m_closeParen = closeParen;
        }

        override public string Code(CyPrintStyle style)
        {
            // The argument list is optional, so it goes through ToCodeNullSafe instead of a direct
            // Code call.
            return (m_function.Code(style) + m_openParen.Code(style) + ToCodeNullSafe(style, m_args) + m_closeParen.Code(style));
        }

        override public void Accept(CyCVisitor visitor) { visitor.VisitFunctionCallExpr(this); }

        override public void AcceptChildren(CyCVisitor visitor)
        {
            m_function.Accept(visitor);
            if (m_args != null) m_args.Accept(visitor);
        }
    }

    // postfix-expression . identifier, postfix-expression -> identifier
    public class CyCMemberSelectExpr : CyCAssignExpr
    {
        /// <summary>
        /// m_member is a symbol, not an expression node, so the visitor walk reaches only m_expr.
        /// </summary>
        public CyCAssignExpr m_expr;
        public CyCOp<CyCMemberSelectorFlavor> m_selector;
        public CyCSymbol m_member;

        public CyCMemberSelectExpr(CyCAssignExpr expr, CyCOp<CyCMemberSelectorFlavor> selector, CyCSymbol member)
        {
            m_expr = expr;
            m_selector = selector;
            m_member = member;
        }

        override public string Code(CyPrintStyle style)
        {
            // Joined without spaces, giving "s.x" or "p->x" depending on the selector.
            return (m_expr.Code(style) + m_selector.Code(style) + m_member.Code(style));
        }

        override public void Accept(CyCVisitor visitor) { visitor.VisitMemberSelectExpr(this); }
        override public void AcceptChildren(CyCVisitor visitor) { m_expr.Accept(visitor); }
    }

    // postfix-expression ++, postfix-expression --
    public class CyCPostIncDecExpr : CyCAssignExpr
    {
        public CyCAssignExpr m_expr;
        public CyCOp<CyCUnaryOpFlavor> m_op;

        public CyCPostIncDecExpr(CyCAssignExpr expr, CyCOp<CyCUnaryOpFlavor> op)
        {
            m_expr = expr;
            m_op = op;
        }

        /// <summary>
        /// Operand then operator with no space: "i++".
        /// </summary>
        override public string Code(CyPrintStyle style) { return (m_expr.Code(style) + m_op.Code(style)); }
        override public void Accept(CyCVisitor visitor) { visitor.VisitPostIncDecExpr(this); }
        override public void AcceptChildren(CyCVisitor visitor) { m_expr.Accept(visitor); }
    }

    // ( type-name ) { initializer-list [,] }
    public class CyCCastedInitListExpr : CyCAssignExpr
    {
        public CyCSymbol m_openParen;
        public CyCTypeName m_typeName;
        public CyCSymbol m_closeParen;
        public CyCSymbol m_openBrace;
        /// <summary>
        /// m_comma is the optional trailing comma and may be null. The other parts must be set,
        /// since Code and AcceptChildren use them without null checks.
        /// </summary>
        public CyCInitializerList m_initializers;
        public CyCSymbol m_comma;
        public CyCSymbol m_closeBrace;

        public CyCCastedInitListExpr(CyCSymbol openParen, CyCTypeName typeName, CyCSymbol closeParen,
            CyCSymbol openBrace, CyCInitializerList initializers, CyCSymbol comma, CyCSymbol closeBrace)
        {
            m_openParen = openParen;
            m_typeName = typeName;
            m_closeParen = closeParen;
            m_openBrace = openBrace;
            m_initializers = initializers;
            m_comma = comma;
            m_closeBrace = closeBrace;
        }

        override public string Code(CyPrintStyle style)
        {
            return (m_openParen.Code(style) + m_typeName.Code(style) + m_closeParen.Code(style) + m_openBrace.Code(style)
                + m_initializers.Code(style) + ToCodeNullSafe(style, m_comma) + m_closeBrace.Code(style));
        }

        override public void Accept(CyCVisitor visitor) { visitor.VisitCastedInitListExpr(this); }

        /// <summary>
        /// Visits the type name, then the initializer list; the symbols, including the optional
        /// comma, are not visited.
        /// </summary>
        override public void AcceptChildren(CyCVisitor visitor)
        {
            m_typeName.Accept(visitor);
            m_initializers.Accept(visitor);
        }
    }

    // identifier, constant or string literal (adjacent strings are one literal)
    public class CyCLiteralExpr : CyCAssignExpr
    {
        /// <summary>
        /// Records which kind of primary expression this is; Code ignores it and prints only the
        /// literal symbol.
        /// </summary>
        public CyCLiteralExprFlavor m_flavor;
        public CyCSymbol m_literal;

        public CyCLiteralExpr(CyCLiteralExprFlavor flavor, CyCSymbol literal)
        {
            m_flavor = flavor;
            m_literal = literal;
        }

        override public string Code(CyPrintStyle style) { return m_literal.Code(style); }
        override public void Accept(CyCVisitor visitor) { visitor.VisitLiteralExpr(this); }
    }

    // ( expression )
    public class CyCParenExpr : CyCAssignExpr
    {
        public CyCSymbol m_openParen;
        /// <summary>
        /// Holds a full expression, so this is the way a comma expression can sit in an
        /// assignment-level slot.
        /// </summary>
        public CyCExpr m_expr;
        public CyCSymbol m_closeParen;

        public CyCParenExpr(CyCSymbol openParen, CyCExpr expr, CyCSymbol closeParen)
        {
            m_openParen = openParen;
            m_expr = expr;
            m_closeParen = closeParen;
        }

        override public string Code(CyPrintStyle style)
        {
            // Parentheses in the printed output come only from this node, so a tree whose grouping
            // differs from plain precedence must contain it.
            return (m_openParen.Code(style) + m_expr.Code(style) + m_closeParen.Code(style));
        }

        override public void Accept(CyCVisitor visitor) { visitor.VisitParenExpr(this); }
        override public void AcceptChildren(CyCVisitor visitor) { m_expr.Accept(visitor); }
    }
}
