/*
 * Models C initializers, designations and abstract declarators as syntax-tree nodes. Like the
 * expression nodes, they print themselves back as C text through Code and take part in the same
 * visitor walk. An initializer may carry a designation, which the base class prints and visits
 * before the value. Direct abstract declarators form a singly linked chain through m_next. Each
 * node prints its own suffix and then the rest of the chain, and visits its own parts before
 * passing the visitor down the chain, so both output and visiting follow source order.
 */
namespace NorleNo.Common.Base.CParser
{
    // initializer, with the designation before it in an initializer list
    public abstract class CyCInitializer : CyCASTNode
    {
        /// <summary>
        /// No constructor sets this, so it stays null unless assigned after construction.
        /// DesignationText and AcceptChildren both allow for it being missing.
        /// </summary>
        public CyCDesignation m_designation;

        protected string DesignationText(CyPrintStyle style)
        {
            // The designation is optional, so it goes through ToCodeNullSafe, with a space
            // argument for the gap between its text, which ends at the equals sign, and the value.
            return ToCodeNullSafe(style, m_designation, " ");
        }

        /// <summary>
        /// Both subclasses call this before visiting their value, so a designation is visited ahead
        /// of what it applies to.
        /// </summary>
        override public void AcceptChildren(CyCVisitor visitor)
        {
            if (m_designation != null) m_designation.Accept(visitor);
        }
    }

    // assignment-expression
    public class CyCSingleInitializer : CyCInitializer
    {
        public CyCAssignExpr m_expr;

        public CyCSingleInitializer(CyCAssignExpr expr)
        {
            m_expr = expr;
        }

        override public string Code(CyPrintStyle style) { return (DesignationText(style) + m_expr.Code(style)); }
        override public void Accept(CyCVisitor visitor) { visitor.VisitSingleInitializer(this); }

        override public void AcceptChildren(CyCVisitor visitor)
        {
            base.AcceptChildren(visitor);
            m_expr.Accept(visitor);
        }
    }

    // { initializer-list [,] }
    public class CyCMultiInitializer : CyCInitializer
    {
        public CyCSymbol m_openBrace;
        public CyCInitializerList m_initializers;
        /// <summary>
        /// m_comma is the optional trailing comma and may be null; it is printed through
        /// ToCodeNullSafe and never visited.
        /// </summary>
        public CyCSymbol m_comma;
        public CyCSymbol m_closeBrace;

        public CyCMultiInitializer(CyCSymbol openBrace, CyCInitializerList initializers, CyCSymbol comma, CyCSymbol closeBrace)
        {
            m_openBrace = openBrace;
            m_initializers = initializers;
            m_comma = comma;
            m_closeBrace = closeBrace;
        }

        override public string Code(CyPrintStyle style)
        {
            return (DesignationText(style) + m_openBrace.Code(style) + m_initializers.Code(style) + ToCodeNullSafe(style, m_comma)
                + m_closeBrace.Code(style));
        }

        override public void Accept(CyCVisitor visitor) { visitor.VisitMultiInitializer(this); }

        override public void AcceptChildren(CyCVisitor visitor)
        {
            base.AcceptChildren(visitor);
            m_initializers.Accept(visitor);
        }
    }

    // designator-list =
    public class CyCDesignation : CyCASTNode
    {
        public CyCDesignatorList m_designators;
        public CyCSymbol m_equals;

        public CyCDesignation(CyCDesignatorList designators, CyCSymbol equals)
        {
            m_designators = designators;
            m_equals = equals;
        }

        /// <summary>
        /// Puts one space before the equals sign, giving "[2] =" or ".x =".
        /// </summary>
        override public string Code(CyPrintStyle style) { return (m_designators.Code(style) + " " + m_equals.Code(style)); }
        override public void Accept(CyCVisitor visitor) { visitor.VisitDesignation(this); }
        /// <summary>
        /// Only the designator list is visited; the equals symbol is not.
        /// </summary>
        override public void AcceptChildren(CyCVisitor visitor) { m_designators.Accept(visitor); }
    }

    public abstract class CyCDesignator : CyCASTNode
    {
    }

    // [ constant-expression ]
    public class CyCArrayDesignator : CyCDesignator
    {
        public CyCSymbol m_openSquare;
        /// <summary>
        /// A constant expression prints as its inner expression, so this designator prints as, for
        /// example, "[3]".
        /// </summary>
        public CyCConstExpr m_index;
        public CyCSymbol m_closeSquare;

        public CyCArrayDesignator(CyCSymbol openSquare, CyCConstExpr index, CyCSymbol closeSquare)
        {
            m_openSquare = openSquare;
            m_index = index;
            m_closeSquare = closeSquare;
        }

        override public string Code(CyPrintStyle style) { return (m_openSquare.Code(style) + m_index.Code(style) + m_closeSquare.Code(style)); }
        override public void Accept(CyCVisitor visitor) { visitor.VisitArrayDesignator(this); }
        override public void AcceptChildren(CyCVisitor visitor) { m_index.Accept(visitor); }
    }

    // . identifier
    public class CyCMemberDesignator : CyCDesignator
    {
        public CyCSymbol m_period;
        public CyCSymbol m_member;

        public CyCMemberDesignator(CyCSymbol period, CyCSymbol member)
        {
            m_period = period;
            m_member = member;
        }

        /// <summary>
        /// No space goes between the period and the member name: ".x".
        /// </summary>
        override public string Code(CyPrintStyle style) { return (m_period.Code(style) + m_member.Code(style)); }
        override public void Accept(CyCVisitor visitor) { visitor.VisitMemberDesignator(this); }
    }

    // abstract-declarator: a pointer, a direct abstract declarator, or a pointer to one
    public abstract class CyCAbstractDeclarator : CyCASTNode
    {
    }

    /// <summary>
    /// Like CyCDirectDeclarator, a chain of suffixes: "[4](int)" is an array node whose m_next is
    /// the function node.
    /// </summary>
    public abstract class CyCDirectAbstractDeclarator : CyCAbstractDeclarator
    {
        /// <summary>
        /// Next suffix in the chain, or null at the tail; every subclass prints it after its own
        /// text through TrailingText.
        /// </summary>
        public CyCDirectAbstractDeclarator m_next;

        public string TrailingText(CyPrintStyle style)
        {
            return ToCodeNullSafe(style, m_next);
        }

        /// <summary>
        /// Walks from this node to the current tail and links newTail there, so appending "[2]" to
        /// the chain "[4](int)" gives "[4](int)[2]". The walk takes longer as the chain grows, and
        /// any nodes already linked after newTail come along with it.
        /// </summary>
        public void Append(CyCDirectAbstractDeclarator newTail)
        {
            CyCDirectAbstractDeclarator a = this;

            while (a.m_next != null)
            {
                a = a.m_next;
            }

            a.m_next = newTail;
        }

        /// <summary>
        /// Subclasses call this after visiting their own parts, so the chain is visited head to
        /// tail.
        /// </summary>
        override public void AcceptChildren(CyCVisitor visitor)
        {
            if (m_next != null) m_next.Accept(visitor);
        }
    }

    // ( abstract-declarator )
    public class CyCGroupedAbstractDeclarator : CyCDirectAbstractDeclarator
    {
        public CyCSymbol m_openParen;
        /// <summary>
        /// Holds a full abstract declarator, so a pointer can be grouped and then followed by
        /// further suffixes.
        /// </summary>
        public CyCAbstractDeclarator m_abstractDecl;
        public CyCSymbol m_closeParen;

        public CyCGroupedAbstractDeclarator(CyCSymbol openParen, CyCAbstractDeclarator abstractDecl, CyCSymbol closeParen)
        {
            m_openParen = openParen;
            m_abstractDecl = abstractDecl;
            m_closeParen = closeParen;
        }

        override public string Code(CyPrintStyle style)
        {
            // The rest of the chain prints right after the closing parenthesis, with no space.
            return (m_openParen.Code(style) + m_abstractDecl.Code(style) + m_closeParen.Code(style) + TrailingText(style));
        }

        override public void Accept(CyCVisitor visitor) { visitor.VisitGroupedAbstractDeclarator(this); }

        override public void AcceptChildren(CyCVisitor visitor)
        {
            m_abstractDecl.Accept(visitor);
            base.AcceptChildren(visitor);
        }
    }

    // [ ], [ assignment-expression ], [ * ]
    public class CyCArrayAbstractDeclarator : CyCDirectAbstractDeclarator
    {
        public CyCSymbol m_openSquare;
        /// <summary>
        /// m_sizeExpr and m_asterisk are both optional and go through ToCodeNullSafe, covering the
        /// forms "[]", "[n]" and "[*]".
        /// </summary>
        public CyCAssignExpr m_sizeExpr;
        public CyCSymbol m_asterisk;
        public CyCSymbol m_closeSquare;

        public CyCArrayAbstractDeclarator(CyCSymbol openSquare, CyCAssignExpr sizeExpr, CyCSymbol asterisk, CyCSymbol closeSquare)
        {
            m_openSquare = openSquare;
            m_sizeExpr = sizeExpr;
            m_asterisk = asterisk;
            m_closeSquare = closeSquare;
        }

        override public string Code(CyPrintStyle style)
        {
            return (m_openSquare.Code(style) + ToCodeNullSafe(style, m_sizeExpr) + ToCodeNullSafe(style, m_asterisk)
                + m_closeSquare.Code(style) + TrailingText(style));
        }

        override public void Accept(CyCVisitor visitor) { visitor.VisitArrayAbstractDeclarator(this); }

        override public void AcceptChildren(CyCVisitor visitor)
        {
            if (m_sizeExpr != null) m_sizeExpr.Accept(visitor);
            base.AcceptChildren(visitor);
        }
    }

    // ( [parameter-type-list] )
    public class CyCFunctionAbstractDeclarator : CyCDirectAbstractDeclarator
    {
        public CyCSymbol m_openParen;
        /// <summary>
        /// Null for an empty parameter list; Code and AcceptChildren both allow for that.
        /// </summary>
        public CyCParamTypeList m_paramTypes;
        public CyCSymbol m_closeParen;

        public CyCFunctionAbstractDeclarator(CyCSymbol openParen, CyCParamTypeList paramTypes, CyCSymbol closeParen)
        {
            m_openParen = openParen;
            m_paramTypes = paramTypes;
            m_closeParen = closeParen;
        }

        override public string Code(CyPrintStyle style)
        {
            return (m_openParen.Code(style) + ToCodeNullSafe(style, m_paramTypes) + m_closeParen.Code(style) + TrailingText(style));
        }

        override public void Accept(CyCVisitor visitor) { visitor.VisitFunctionAbstractDeclarator(this); }

        override public void AcceptChildren(CyCVisitor visitor)
        {
            if (m_paramTypes != null) m_paramTypes.Accept(visitor);
            base.AcceptChildren(visitor);
        }
    }

    // pointer direct-abstract-declarator
    public class CyCPointerToDirectAbstractDeclarator : CyCAbstractDeclarator
    {
        /// <summary>
        /// Both parts must be set, since Code and AcceptChildren use them without null checks.
        /// </summary>
        public CyCPointer m_pointer;
        public CyCDirectAbstractDeclarator m_directAbstractDeclarator;

        public CyCPointerToDirectAbstractDeclarator(CyCPointer pointer, CyCDirectAbstractDeclarator directAbstractDeclarator)
        {
            m_pointer = pointer;
            m_directAbstractDeclarator = directAbstractDeclarator;
        }

        /// <summary>
        /// Prints the pointer text directly before the direct declarator, with no space added.
        /// </summary>
        override public string Code(CyPrintStyle style) { return (m_pointer.Code(style) + m_directAbstractDeclarator.Code(style)); }
        override public void Accept(CyCVisitor visitor) { visitor.VisitPointerToDirectAbstractDeclarator(this); }

        override public void AcceptChildren(CyCVisitor visitor)
        {
            m_pointer.Accept(visitor);
            m_directAbstractDeclarator.Accept(visitor);
        }
    }
}
