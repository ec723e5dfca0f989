/*
 * Holds the syntax-tree nodes for C type names, parameters, pointers and declarators. Each node
 * can print itself back as C text through Code and can send a visitor to the matching visit
 * method. Printing is a recursive concatenation: a node renders its own symbols and asks its child
 * nodes for their text, passing the same print style down. Direct declarators form a singly linked
 * chain through m_next, so a[2][3] is an identifier node followed by two array nodes, and each
 * node's Code ends with the text of the rest of the chain. Accept only calls the visitor method
 * for the node's own type; going into children is left to AcceptChildren.
 */
using System.Diagnostics;

// Abstract Declarator
namespace NorleNo.Common.Base.CParser
{
    /// <summary>
    /// Pairs a specifier-qualifier list with an optional abstract declarator. Code joins the two
    /// with no space, so a list printing int followed by a pointer printing * gives int*.
    /// </summary>
    [DebuggerDisplay("{Code()}")]				// Enabling this slows down the debugger horribly
    public class CyCTypeName : CyCASTNode
    {
        /// <summary>
        /// Required. Code and AcceptChildren call it directly, so a null here throws
        /// NullReferenceException.
        /// </summary>
        public CyCTypeSpecQualList m_specQualList;
        /// <summary>
        /// Null when the one-argument constructor is used. AcceptChildren tests for that, and Code
        /// passes the field through ToCodeNullSafe.
        /// </summary>
        public CyCAbstractDeclarator m_abstractDecl;

        // specQualList
        public CyCTypeName(CyCTypeSpecQualList specQualList)
            :
            this(specQualList, null)
        {
        }

        // specQualList abstractDecl
        public CyCTypeName(CyCTypeSpecQualList specQualList, CyCAbstractDeclarator abstractDecl)
        {
            m_specQualList = specQualList;
            m_abstractDecl = abstractDecl;
        }

        override public string Code(CyPrintStyle style)
        {
            return (m_specQualList.Code(style) + ToCodeNullSafe(style, m_abstractDecl));
        }
        
        override public void Accept(CyCVisitor visitor)
        {
            visitor.VisitTypeName(this);
        }
        
        /// <summary>
        /// Visits children in printed order: the list first, then the declarator if one is present.
        /// </summary>
        override public void AcceptChildren(CyCVisitor visitor)
        {
            m_specQualList.Accept(visitor);
            if (m_abstractDecl != null) m_abstractDecl.Accept(visitor);
        }
    }

    /// <summary>
    /// One function parameter: declaration specifiers, then either a named declarator or an
    /// abstract one. The public constructors set at most one of the two and leave the other null;
    /// only the protected constructor can set both. Code puts a space before each declarator that
    /// is present, so specifiers printing int and a declarator printing x give int x.
    /// </summary>
    [DebuggerDisplay("{Code()}")]				// Enabling this slows down the debugger horribly
    public class CyCParamDecl : CyCASTNode
    {
        /// <summary>
        /// Required, because Code and AcceptChildren read it without a null check.
        /// </summary>
        public CyCDeclSpecifiers m_specifiers;
        public CyCDeclarator m_declarator;
        public CyCAbstractDeclarator m_abstractDeclarator;

        // specifiers
        public CyCParamDecl(CyCDeclSpecifiers specifiers)
            :
            this(specifiers, null, null)
        {
        }

        // specifiers declarator
        public CyCParamDecl(CyCDeclSpecifiers specifiers, CyCDeclarator declarator)
            :
            this(specifiers, declarator, null)
        {
        }

        // specifiers abstractDeclarator
        public CyCParamDecl(CyCDeclSpecifiers specifiers, CyCAbstractDeclarator abstractDeclarator)
            :
            this(specifiers, null, abstractDeclarator)
        {
        }

        // specifiers declarator abstractDeclarator
        protected CyCParamDecl(CyCDeclSpecifiers specifiers, CyCDeclarator declarator, CyCAbstractDeclarator abstractDeclarator)
        {
            m_specifiers = specifiers;
            m_declarator = declarator;
            m_abstractDeclarator = abstractDeclarator;
        }

        override public string Code(CyPrintStyle style)
        {
            return (m_specifiers.Code(style) + ToCodeNullSafe(style, " ", m_declarator)
                + ToCodeNullSafe(style, " ", m_abstractDeclarator));
        }
        
        override public void Accept(CyCVisitor visitor)
        {
            visitor.VisitParamDecl(this);
        }
        
        /// <summary>
        /// Same order as Code: specifiers, then whichever declarator is set.
        /// </summary>
        override public void AcceptChildren(CyCVisitor visitor)
        {
            m_specifiers.Accept(visitor);
            if (m_declarator != null) m_declarator.Accept(visitor);
            if (m_abstractDeclarator != null) m_abstractDeclarator.Accept(visitor);
        }
    }

    /// <summary>
    /// A parameter list with an optional comma and ellipsis after it. Code prints the comma with no
    /// space before it and the ellipsis after a space. So a list printing int a, with both symbols
    /// set, gives int a, ...
    /// </summary>
    [DebuggerDisplay("{Code()}")]				// Enabling this slows down the debugger horribly
    public class CyCParamTypeList : CyCASTNode
    {
        public CyCParamDeclList m_paramDecls;
        /// <summary>
        /// Set, together with m_ellipsis, only through the three-argument constructor; the
        /// one-argument form leaves both null.
        /// </summary>
        public CyCSymbol	m_comma;
        public CyCSymbol	m_ellipsis;

        // paramList
        public CyCParamTypeList(CyCParamDeclList paramDecls)
            :
            this(paramDecls, null, null)
        {
        }

        // paramList, comma, ellipsis
        public CyCParamTypeList(CyCParamDeclList paramDecls, CyCSymbol comma, CyCSymbol ellipsis)
        {
            m_paramDecls = paramDecls;
            m_comma = comma;
            m_ellipsis = ellipsis;
        }

        override public string Code(CyPrintStyle style)
        {
            return (m_paramDecls.Code(style) + ToCodeNullSafe(style, m_comma) + ToCodeNullSafe(style, " ", m_ellipsis));
        }
        
        override public void Accept(CyCVisitor visitor)
        {
            visitor.VisitParamTypeList(this);
        }
        
        /// <summary>
        /// Only the declaration list is passed to the visitor; like the other nodes here, this one
        /// does not hand CyCSymbol fields to the visitor.
        /// </summary>
        override public void AcceptChildren(CyCVisitor visitor)
        {
            m_paramDecls.Accept(visitor);
        }
    }


    /// <summary>
    /// A single * used as an abstract declarator. The subclasses add a qualifier list, a nested
    /// pointer, or both. Each subclass builds its text by calling base.Code first, so the asterisk
    /// comes first.
    /// </summary>
    [DebuggerDisplay("{Code()}")]				// Enabling this slows down the debugger horribly
    public class CyCPointer : CyCAbstractDeclarator
    {
        /// <summary>
        /// Required, because Code reads it directly.
        /// </summary>
        public CyCSymbol	m_asterisk;

        // *
        public CyCPointer(CyCSymbol asterisk)
        {
            m_asterisk = asterisk;
        }

        override public string Code(CyPrintStyle style)
        {
            return (m_asterisk.Code(style));
        }
        
        override public void Accept(CyCVisitor visitor)
        {
            visitor.VisitPointer(this);
        }
        
        /// <summary>
        /// Empty because the asterisk symbol is the node's only field.
        /// </summary>
        override public void AcceptChildren(CyCVisitor visitor)
        {
        }
    }

    /// <summary>
    /// An asterisk followed by qualifiers with no space between them. If the qualifier list prints
    /// const, Code gives *const.
    /// </summary>
    [DebuggerDisplay("{Code()}")]				// Enabling this slows down the debugger horribly
    public class CyCPointerTypeQualList : CyCPointer
    {
        public CyCTypeQualList		m_typeQuals;

        // * typequail
        public CyCPointerTypeQualList(CyCSymbol asterisk, CyCTypeQualList typeQuals)
            :
        base(asterisk)
        {
            m_typeQuals = typeQuals;
        }

        override public string Code(CyPrintStyle style)
        {
            return (base.Code(style) + m_typeQuals.Code(style));
        }

        override public void Accept(CyCVisitor visitor)
        {
            visitor.VisitPointerTypeQualList(this);
        }

        /// <summary>
        /// base.AcceptChildren visits nothing, so the qualifier list is the only child that reaches
        /// the visitor.
        /// </summary>
        override public void AcceptChildren(CyCVisitor visitor)
        {
            base.AcceptChildren(visitor);
            m_typeQuals.Accept(visitor);
        }
    }

    /// <summary>
    /// Pointer to pointer: this node's asterisk followed by the nested pointer's text. Two plain
    /// pointers nested this way print **. Deeper levels just add more nodes.
    /// </summary>
    [DebuggerDisplay("{Code()}")]				// Enabling this slows down the debugger horribly
    public class CyCPointerPointer : CyCPointer
    {
        public CyCPointer		m_pointer;

        // * pointer
        public CyCPointerPointer(CyCSymbol asterisk, CyCPointer ptr)
            :
            base(asterisk)
        {
            m_pointer = ptr;
        }

        override public string Code(CyPrintStyle style)
        {
            return (base.Code(style) + m_pointer.Code(style));
        }

        override public void Accept(CyCVisitor visitor)
        {
            visitor.VisitPointerPointer(this);
        }

        override public void AcceptChildren(CyCVisitor visitor)
        {
            base.AcceptChildren(visitor);
        }
    }

    /// <summary>
    /// Asterisk, qualifiers, then a nested pointer, joined without spaces. With qualifiers printing
    /// const and a plain nested pointer, Code gives *const*.
    /// </summary>
    [DebuggerDisplay("{Code()}")]				// Enabling this slows down the debugger horribly
    public class CyCPointerTypeQualListPointer : CyCPointer
    {
        public CyCTypeQualList	m_typeQuals;
        public CyCPointer		m_pointer;

        // * typequall pointer
        public CyCPointerTypeQualListPointer(CyCSymbol asterisk, CyCTypeQualList typeQuals, CyCPointer ptr)
        :
        base(asterisk)
        {
            m_typeQuals = typeQuals;
            m_pointer = ptr;
        }

        override public string Code(CyPrintStyle style)
        {
            return (base.Code(style) + m_typeQuals.Code(style) + m_pointer.Code(style));
        }

        override public void Accept(CyCVisitor visitor)
        {
            visitor.VisitPointerTypeQualListPointer(this);
        }

        override public void AcceptChildren(CyCVisitor visitor)
        {
            base.AcceptChildren(visitor);
            m_typeQuals.Accept(visitor);
        }
    }


// Declarators
    [DebuggerDisplay("{Code()}")]				// Enabling this slows down the debugger horribly
    public abstract class CyCDirectDeclarator : CyCASTNode
    {
        /// <summary>
        /// Next suffix in the direct-declarator chain, or null at the tail. For a[2][3], the head
        /// is the identifier a; its m_next is the [2] node, and that node's m_next is [3]. Printing
        /// the head gives the whole text because each node adds TrailingText.
        /// </summary>
        public CyCDirectDeclarator m_next;

        /// <summary>
        /// Returns the rest of the chain's text with no separator, which fits suffixes such as [ ]
        /// and ( ). It recurses through every later node, since each node's Code ends with its own
        /// TrailingText.
        /// </summary>
        public string TrailingText(CyPrintStyle style)
        {
            if (m_next != null)
                return m_next.Code(style);
            else
                return "";
        }

        /// <summary>
        /// Walks from this node to the current tail and links newTail there, so the cost grows with
        /// the chain length. newTail keeps its own m_next, so a whole chain can be spliced on.
        /// Appending a node that is already in the chain forms a loop, after which Code and
        /// AcceptChildren never return.
        /// </summary>
        public void Append(CyCDirectDeclarator newTail)
        {
            CyCDirectDeclarator a = this;

            while (a.m_next != null)
            {
                a = a.m_next;
            }

            a.m_next = newTail;
        }
        
        /// <summary>
        /// Visits the next node, which then visits its own successor, so one call covers the rest
        /// of the chain. Subclasses call this after their own children to keep printed order.
        /// </summary>
        override public void AcceptChildren(CyCVisitor visitor)
        {
            if (m_next != null) m_next.Accept(visitor);
        }
    }

    // An identifier
    [DebuggerDisplay("{Code()}")]				// Enabling this slows down the debugger horribly
    public class CyCIdentifierDirectDeclarator : CyCDirectDeclarator
    {
        /// <summary>
        /// Chain head for a plain name. There is no AcceptChildren override here, so visiting this
        /// node's children reaches only the rest of the chain.
        /// </summary>
        public CyCSymbol	m_identifier;

        // identifer
        public CyCIdentifierDirectDeclarator(CyCSymbol identifier)
        {
            m_identifier = identifier;
        }

        override public string Code(CyPrintStyle style)
        {
            return (m_identifier.Code(style) + TrailingText(style));
        }
        
        override public void Accept(CyCVisitor visitor)
        {
            visitor.VisitIdentifierDirectDeclarator(this);
        }
    }

    // ( declarator )
    [DebuggerDisplay("{Code()}")]				// Enabling this slows down the debugger horribly
    public class CyCGroupedDirectDeclarator : CyCDirectDeclarator
    {
        public CyCSymbol	m_openParen;
        public CyCDeclarator m_declarator;
        public CyCSymbol	m_closeParen;

        /// <summary>
        /// A parenthesised declarator such as (*fp). Suffixes such as a parameter list hang off its
        /// m_next, which gives (*fp)(int).
        /// </summary>
        public CyCGroupedDirectDeclarator(CyCSymbol openParen, CyCDeclarator declarator, CyCSymbol closeParen)
        {
            m_openParen = openParen;
            m_declarator = declarator;
            m_closeParen = closeParen;
        }

        override public string Code(CyPrintStyle style)
        {
            return (m_openParen.Code(style) + m_declarator.Code(style) + m_closeParen.Code(style) + TrailingText(style));
        }
        
        override public void Accept(CyCVisitor visitor)
        {
            visitor.VisitGroupedDirectDeclarator(this);
        }
        
        /// <summary>
        /// Inner declarator first, then the suffix chain, matching the printed order.
        /// </summary>
        override public void AcceptChildren(CyCVisitor visitor)
        {
            m_declarator.Accept(visitor);
            base.AcceptChildren(visitor);
        }
    }


    // Arrays direct-declarator '[' [type-qualifier-list] [assignment-expression] ']'
    // Arrays direct-declarator '[' static [type-qualifier-list] assignment-expression ']'
    [DebuggerDisplay("{Code()}")]				// Enabling this slows down the debugger horribly
    public class CyCArrayDirectDeclarator : CyCDirectDeclarator
    {
        /// <summary>
        /// Required together with m_closeSquare; Code reads both brackets without a null check.
        /// </summary>
        public CyCSymbol		m_openSquare;
        public CyCSymbol		m_static;
        public CyCTypeQualList	m_typeQuals;
        public CyCAssignExpr	m_sizeExpr;				// This can be omitted in the C Grammar
        /// <summary>
        /// Set only by the constructors that take an asterisk, for the [*] form. No public
        /// constructor sets it together with a size expression.
        /// </summary>
        public CyCSymbol		m_asterisk;
        public CyCSymbol		m_closeSquare;

        /// <summary>
        /// Each public constructor matches one bracket form and writes all six fields, leaving
        /// unused parts null. This one is the empty [] form.
        /// </summary>
        public CyCArrayDirectDeclarator(CyCSymbol openSquare, CyCSymbol closeSquare)
        {
            m_openSquare = openSquare;
            m_static = null;
            m_typeQuals = null;
			m_sizeExpr = null;
			m_asterisk = null;
			m_closeSquare = closeSquare;
        }

        public CyCArrayDirectDeclarator(CyCSymbol openSquare, CyCAssignExpr sizeExpr, CyCSymbol closeSquare)
        {
            m_openSquare = openSquare;
            m_static = null;
            m_typeQuals = null;
			m_sizeExpr = sizeExpr;
			m_asterisk = null;
			m_closeSquare = closeSquare;
        }

        public CyCArrayDirectDeclarator(CyCSymbol openSquare, CyCTypeQualList typeQuals, CyCSymbol closeSquare)
        {
            m_openSquare = openSquare;
            m_static = null;
            m_typeQuals = typeQuals;
			m_sizeExpr = null;
			m_asterisk = null;
			m_closeSquare = closeSquare;
        }

        public CyCArrayDirectDeclarator(CyCSymbol openSquare, CyCTypeQualList typeQuals, CyCAssignExpr sizeExpr, CyCSymbol closeSquare)
        {
            m_openSquare = openSquare;
            m_static = null;
            m_typeQuals = typeQuals;
			m_sizeExpr = sizeExpr;
			m_asterisk = null;
			m_closeSquare = closeSquare;
        }

        public CyCArrayDirectDeclarator(CyCSymbol openSquare, CyCSymbol staticKwd, CyCAssignExpr sizeExpr, CyCSymbol closeSquare)
        {
            m_openSquare = openSquare;
            m_static = staticKwd;
            m_typeQuals = null;
			m_sizeExpr = sizeExpr;
			m_asterisk = null;
			m_closeSquare = closeSquare;
        }

        public CyCArrayDirectDeclarator(CyCSymbol openSquare, CyCSymbol staticKwd, CyCTypeQualList typeQuals, CyCAssignExpr sizeExpr, CyCSymbol closeSquare)
        {
            m_openSquare = openSquare;
            m_static = staticKwd;
            m_typeQuals = typeQuals;
			m_sizeExpr = sizeExpr;
			m_asterisk = null;
			m_closeSquare = closeSquare;
        }

        public CyCArrayDirectDeclarator(CyCSymbol openSquare, CyCSymbol asterisk, CyCSymbol closeSquare)
        {
            m_openSquare = openSquare;
            m_static = null;
            m_typeQuals = null;
			m_sizeExpr = null;
			m_asterisk = asterisk;
			m_closeSquare = closeSquare;
        }

        public CyCArrayDirectDeclarator(CyCSymbol openSquare, CyCTypeQualList typeQuals, CyCSymbol asterisk, CyCSymbol closeSquare)
        {
            m_openSquare = openSquare;
            m_static = null;
            m_typeQuals = typeQuals;
			m_sizeExpr = null;
			m_asterisk = asterisk;
			m_closeSquare = closeSquare;
        }

        /// <summary>
        /// Sets every field exactly as given, so subclasses can build combinations the public
        /// constructors exclude, such as a size expression together with an asterisk.
        /// </summary>
        protected CyCArrayDirectDeclarator(CyCSymbol openSquare, CyCSymbol staticKwd, CyCTypeQualList typeQuals, 
													CyCAssignExpr sizeExpr, CyCSymbol asterisk, CyCSymbol closeSquare)
        {
            m_openSquare = openSquare;
            m_static = staticKwd;
            m_typeQuals = typeQuals;
			m_sizeExpr = sizeExpr;
			m_asterisk = asterisk;
			m_closeSquare = closeSquare;
        }

        /// <summary>
        /// Prints the qualifier list and the static keyword, each followed by a space, then the
        /// size and the asterisk with no space. Qualifiers printing const and a size printing 10
        /// give [const 10], and the asterisk form gives [*]. The suffix chain follows the closing
        /// bracket.
        /// </summary>
        override public string Code(CyPrintStyle style)
        {
            return (m_openSquare.Code(style) + ToCodeNullSafe(style, m_typeQuals, " ") 
                + ToCodeNullSafe(style, m_static, " ") + ToCodeNullSafe(style, m_sizeExpr) + ToCodeNullSafe(style, m_asterisk) 
                + m_closeSquare.Code(style) + TrailingText(style));
        }
        
        override public void Accept(CyCVisitor visitor)
        {
            visitor.VisitArrayDirectDeclarator(this);
        }
        
        /// <summary>
        /// Visits the qualifiers and the size expression when present, then the rest of the chain.
        /// </summary>
        override public void AcceptChildren(CyCVisitor visitor)
        {
            if (m_typeQuals != null) m_typeQuals.Accept(visitor);
            if (m_sizeExpr != null) m_sizeExpr.Accept(visitor);
            base.AcceptChildren(visitor);
        }
    }

    // Functions direct-declarator '(' [parameter-type-list | identifier-list] ')'
    [DebuggerDisplay("{Code()}")]				// Enabling this slows down the debugger horribly
    public class CyCFunctionDirectDeclarator : CyCDirectDeclarator
    {
        public CyCSymbol			m_openParen;
        public CyCParamTypeList		m_paramTypes;
        public CyCSymbolList		m_identifiers;
        public CyCSymbol			m_closeParen;

        /// <summary>
        /// Empty parentheses, as in f(). Both list fields stay null. The other public constructors
        /// set exactly one list.
        /// </summary>
        public CyCFunctionDirectDeclarator(CyCSymbol openParen, CyCSymbol closeParen)
        {
            m_openParen = openParen;
            m_paramTypes = null;
            m_identifiers = null;
            m_closeParen = closeParen;
        }

        public CyCFunctionDirectDeclarator(CyCSymbol openParen, CyCParamTypeList paramList, CyCSymbol closeParen)
        {
            m_openParen = openParen;
            m_paramTypes = paramList;
            m_identifiers = null;
            m_closeParen = closeParen;
        }

        public CyCFunctionDirectDeclarator(CyCSymbol openParen, CyCSymbolList identifiers, CyCSymbol closeParen)
        {
            m_openParen = openParen;
            m_paramTypes = null;
            m_identifiers = identifiers;
            m_closeParen = closeParen;
        }

        /// <summary>
        /// Only this protected constructor can set both the parameter types and the identifier
        /// list.
        /// </summary>
        protected CyCFunctionDirectDeclarator(CyCSymbol openParen, CyCParamTypeList paramList, CyCSymbolList identifiers, CyCSymbol closeParen)
        {
            m_openParen = openParen;
            m_paramTypes = paramList;
            m_identifiers = identifiers;
            m_closeParen = closeParen;
        }

        /// <summary>
        /// Prints any list that is present between the parentheses with no padding, then the suffix
        /// chain. A head f followed by a parameter list printing int x gives f(int x).
        /// </summary>
        override public string Code(CyPrintStyle style)
        {
            return (m_openParen.Code(style) + ToCodeNullSafe(style, m_paramTypes) + ToCodeNullSafe(style, m_identifiers) + m_closeParen.Code(style) + TrailingText(style));
        }
        
        override public void Accept(CyCVisitor visitor)
        {
            visitor.VisitFunctionDirectDeclarator(this);
        }
        
        /// <summary>
        /// Visits the parameter list if one is present, then the rest of the chain.
        /// </summary>
        override public void AcceptChildren(CyCVisitor visitor)
        {
            if (m_paramTypes != null) m_paramTypes.Accept(visitor);
            base.AcceptChildren(visitor);
        }
    }

    // A declarator with a pointer
    [DebuggerDisplay("{Code()}")]				// Enabling this slows down the debugger horribly
    public class CyCDeclarator : CyCASTNode
    {
        /// <summary>
        /// Optional; the one-argument constructor leaves it null.
        /// </summary>
        public CyCPointer			m_pointer;
        /// <summary>
        /// Required, because Code and AcceptChildren read it directly.
        /// </summary>
        public CyCDirectDeclarator	m_directDeclarator;

        // directDecl
        public CyCDeclarator(CyCDirectDeclarator directDecl)
            :
            this(null, directDecl)
        {
        }

        // pointer directDecl
        public CyCDeclarator(CyCPointer ptr, CyCDirectDeclarator directDecl)
        {
            m_pointer = ptr;
            m_directDeclarator = directDecl;
        }

        /// <summary>
        /// Pointer and direct declarator are joined without a space. A pointer printing * and a
        /// chain printing argv[] give *argv[].
        /// </summary>
        override public string Code(CyPrintStyle style)
        {
            return (ToCodeNullSafe(style, m_pointer) + m_directDeclarator.Code(style));
        }
        
        override public void Accept(CyCVisitor visitor)
        {
            visitor.VisitDeclarator(this);
        }
        
        override public void AcceptChildren(CyCVisitor visitor)
        {
            m_directDeclarator.Accept(visitor);
        }
    }
}
