/*
 * Holds the syntax-tree nodes for C declarations: specifier chains, type qualifiers and
 * specifiers, enum and struct or union bodies, init declarators and whole declarations. Specifiers
 * form a singly linked chain through m_next. Each specifier's Code prints its own keyword and then
 * the rest of the chain with single spaces between, so a chain of static, const and int prints
 * static const int. Enum and struct specifiers also print brace-delimited bodies; they raise the
 * indent of the shared print style before the body and lower it around the closing brace. CyCDecl
 * joins a specifier chain to an optional list of init declarators, and it derives through
 * CyCExternalDecl from CyCBlockItem.
 */
using System;
using System.Diagnostics;


namespace NorleNo.Common.Base.CParser
{
	//
	// Declarations
	//
    [DebuggerDisplay("{Code()}")]				// Enabling this slows down the debugger horribly
    public abstract class CyCDeclSpecifiers : CyCASTNode
    {
        /// <summary>
        /// Next specifier in the chain, or null at the tail. CyCDecl.m_specifiers and
        /// CyCParamDecl.m_specifiers hold the head.
        /// </summary>
        public CyCDeclSpecifiers m_next;

        /// <summary>
        /// Unlike the direct-declarator version, this puts a space before the following node, since
        /// keywords in a row need separating. Recursion through each node's Code prints the whole
        /// remainder. It is protected, so only subclasses call it.
        /// </summary>
        protected string TrailingText(CyPrintStyle style)
        {
            if (m_next != null)
                return " " + m_next.Code(style);
            else
                return "";
        }

        /// <summary>
        /// The same tail walk as for direct declarators. The cost grows with chain length,
        /// newTail's own successors are kept, and appending a node already in the chain makes Code
        /// and AcceptChildren loop forever.
        /// </summary>
        public void Append(CyCDeclSpecifiers newTail)
        {
            CyCDeclSpecifiers a = this;

            while (a.m_next != null)
            {
                a = a.m_next;
            }

            a.m_next = newTail;
        }
        
        /// <summary>
        /// Visits the successor, which visits its own, so a subclass that calls this covers the
        /// rest of the chain after its own children.
        /// </summary>
        override public void AcceptChildren(CyCVisitor visitor)
        {
            if (m_next != null) m_next.Accept(visitor);
        }
    }
    
    // Function specifier
    [DebuggerDisplay("{Code()}")]				// Enabling this slows down the debugger horribly
    public class CyCFunctionSpecifier : CyCDeclSpecifiers
    {
        /// <summary>
        /// Required, because Code reads it without a null check.
        /// </summary>
        public CyCSymbol m_inline;

        public CyCFunctionSpecifier(CyCSymbol inlineKwd)
        {
            m_inline = inlineKwd;
        }
        
        override public string Code(CyPrintStyle style)
        {
            return (m_inline.Code(style) + TrailingText(style));
        }
        
        override public void Accept(CyCVisitor visitor)
        {
            visitor.VisitFunctionSpecifier(this);
        }
        
        override public void AcceptChildren(CyCVisitor visitor)
        {
            base.AcceptChildren(visitor);
        }
    }

	// Type Qualifiers and Specifiers
    [DebuggerDisplay("{Code()}")]				// Enabling this slows down the debugger horribly
    public abstract class CyCTypeSpecQual : CyCDeclSpecifiers
    {
        // These allow us to test if a type spec qual is any type of specifier
        // in a single comparison
        public const int SPECIFIER_BASE = 100;
        public const int QUALIFIER_BASE = 200;
    }

    /// <summary>
    /// One qualifier keyword. The keyword symbol alone supplies the printed text; the flavor is
    /// kept for code that needs to tell the kinds apart.
    /// </summary>
    [DebuggerDisplay("{Code()}")]				// Enabling this slows down the debugger horribly
    public class CyCTypeQual : CyCTypeSpecQual
    {
        /// <summary>
        /// Stored as the int value of the CyCTypeQualFlavor passed in. CyCStorageClassSpecifier, by
        /// contrast, keeps its flavor as the enum type.
        /// </summary>
        public int m_flavor;
        public CyCSymbol m_symbol;

        // ('const'|'volatile'|'restrict')
        public CyCTypeQual(CyCTypeQualFlavor flavor, CyCSymbol symbol)
        {
            m_flavor = (int)flavor;
            m_symbol = symbol;
        }
        
        override public string Code(CyPrintStyle style)
        {
            return (m_symbol.Code(style) + TrailingText(style));
        }
        
        override public void Accept(CyCVisitor visitor)
        {
            visitor.VisitTypeQual(this);
        }
        
        override public void AcceptChildren(CyCVisitor visitor)
        {
            base.AcceptChildren(visitor);
        }
    }

	// Enumeration Specifiers
    [DebuggerDisplay("{Code()}")]				// Enabling this slows down the debugger horribly
    public class CyCEnumerator : CyCASTNode
    {
        /// <summary>
        /// The name is required. Code prints an enumerator with a value as RED = 1, with a space
        /// before the sign and before the value.
        /// </summary>
        public CyCSymbol m_name;
        /// <summary>
        /// Null together with m_initValue when the one-argument constructor is used.
        /// </summary>
        public CyCSymbol m_equals;
        public CyCConstExpr m_initValue;

        // a
        public CyCEnumerator(CyCSymbol name)
            :
            this(name, null, null)
        {
        }

        // a=b
        public CyCEnumerator(CyCSymbol name, CyCSymbol equals, CyCConstExpr initValue)
        {
            m_name = name;
            m_equals = equals;
            m_initValue = initValue;
        }

        override public string Code(CyPrintStyle style)
        {
            return (m_name.Code(style) + ToCodeNullSafe(style, " ", m_equals) + ToCodeNullSafe(style, " ", m_initValue));
        }
        
        override public void Accept(CyCVisitor visitor)
        {
            visitor.VisitEnumerator(this);
        }
        
        override public void AcceptChildren(CyCVisitor visitor)
        {
            // Only the value expression is visited; the name and the sign are symbols.
            if (m_initValue != null) m_initValue.Accept(visitor);
        }
    }

    /// <summary>
    /// Common base for the specifiers that name a type: simple keywords, typedef names, enums and
    /// structs or unions. It adds nothing to CyCTypeSpecQual.
    /// </summary>
    [DebuggerDisplay("{Code()}")]				// Enabling this slows down the debugger horribly
    public abstract class CyCTypeSpecifier : CyCTypeSpecQual
    {
    }

    /// <summary>
    /// Either a reference to a named enum or a full definition with a braced enumerator list. The
    /// constructors either set both brace symbols or leave both null, and Code relies on that to
    /// keep its indent changes balanced.
    /// </summary>
    [DebuggerDisplay("{Code()}")]				// Enabling this slows down the debugger horribly
    public class CyCEnumSpecifier : CyCTypeSpecifier
    {
        public CyCSymbol m_enum;
        public CyCSymbol m_name;
        public CyCSymbol m_openBrace;
        public CyCEnumeratorList		m_enumerators;
        /// <summary>
        /// Comma after the last enumerator; set only by the constructors that take it.
        /// </summary>
        public CyCSymbol m_comma;
        public CyCSymbol m_closeBrace;

        // 'enum' Identifer
        public CyCEnumSpecifier(CyCSymbol enumKwd, CyCSymbol name)
            :
            this(enumKwd, name, null, null, null, null)
        {
        }

        // 'enum' { enumerator list }
        public CyCEnumSpecifier(CyCSymbol enumKwd, CyCSymbol openBrace, CyCEnumeratorList enums, CyCSymbol closeBrace)
            :
            this(enumKwd, null, openBrace, enums, null, closeBrace)
        {
        }

        // 'enum' Identifier { enumerator list }
        public CyCEnumSpecifier(CyCSymbol enumKwd, CyCSymbol name, CyCSymbol openBrace, CyCEnumeratorList enums, CyCSymbol closeBrace)
            :
            this(enumKwd, name, openBrace, enums, null, closeBrace)
        {
        }

        // 'enum' { enumerator list, }
        public CyCEnumSpecifier(CyCSymbol enumKwd, CyCSymbol openBrace, CyCEnumeratorList enums, CyCSymbol comma,
                                   CyCSymbol closeBrace)
            :
            this(enumKwd, null, openBrace, enums, comma, closeBrace)
        {
        }

        // 'enum' Identifier { enumerator list, }
        public CyCEnumSpecifier(CyCSymbol enumKwd, CyCSymbol name, CyCSymbol openBrace, CyCEnumeratorList enums,
                                   CyCSymbol comma, CyCSymbol closeBrace)
        {
            m_enum = enumKwd;
            m_name = name;
            m_openBrace = openBrace;
            m_enumerators = enums;
            m_comma = comma;
            m_closeBrace = closeBrace;
        }

        /// <summary>
        /// Prints the keyword and the optional name. For a definition it then adds a new line and
        /// the opening brace, the list on its own line after the indent is raised, and a new line
        /// and the closing brace after the indent is lowered. The indent lives on the shared style
        /// object, so these calls change it for everything rendered in between. If only the opening
        /// brace were set, the style would stay one level deeper after this returns.
        /// </summary>
        override public string Code(CyPrintStyle style)
        {
            System.Text.StringBuilder s = new System.Text.StringBuilder();
            s.Append(m_enum.Code(style));
            s.Append(ToCodeNullSafe(style, " ", m_name));

            if (m_openBrace != null)
            {
                s.Append(Environment.NewLine);
                s.Append(m_openBrace.Code(style));
                style.IncrIndent();
            }

            s.Append(ToCodeNullSafe(style, Environment.NewLine, m_enumerators));

            if (m_closeBrace != null)
            {
                s.Append(Environment.NewLine);
                style.DecrIndent();
                s.Append(m_closeBrace.Code(style));
            }

            // The rest of the specifier chain follows the body, with a space before it.
            s.Append(TrailingText(style));

            return s.ToString();
        }
        
        override public void Accept(CyCVisitor visitor)
        {
            visitor.VisitEnumSpecifier(this);
        }
        
        override public void AcceptChildren(CyCVisitor visitor)
        {
            if (m_enumerators != null) m_enumerators.Accept(visitor);
            base.AcceptChildren(visitor);
        }
    }


	// Struct and union specifiers
    [DebuggerDisplay("{Code()}")]				// Enabling this slows down the debugger horribly
    public class CyCStructDeclarator : CyCASTNode
    {
        /// <summary>
        /// Optional; the two-argument constructor leaves it null for an unnamed bit-field such as :
        /// 3.
        /// </summary>
        public CyCDeclarator m_declarator;
        /// <summary>
        /// Supplied together with m_numBits by the constructors that take a width; a plain member
        /// leaves both null.
        /// </summary>
        public CyCSymbol m_colon;
        public CyCConstExpr m_numBits;

        // declarator
        public CyCStructDeclarator(CyCDeclarator declarator)
            :
            this(declarator, null, null)
        {
        }

        // : bits
        public CyCStructDeclarator(CyCSymbol colon, CyCConstExpr numBits)
            :
            this(null, colon, numBits)
        {
        }

        // declarator : bits
        public CyCStructDeclarator(CyCDeclarator declarator, CyCSymbol colon, CyCConstExpr numBits)
        {
            m_declarator = declarator;
            m_colon = colon;
            m_numBits = numBits;
        }

        override public string Code(CyPrintStyle style)
        {
            // Puts a space before the colon and before the width, so a declarator x with width 3
            // prints x : 3.
            return (ToCodeNullSafe(style, m_declarator) + ToCodeNullSafe(style, " ", m_colon) + ToCodeNullSafe(style, " ", m_numBits));
        }
        
        override public void Accept(CyCVisitor visitor)
        {
            visitor.VisitStructDeclarator(this);
        }
        
        override public void AcceptChildren(CyCVisitor visitor)
        {
            if (m_declarator != null) m_declarator.Accept(visitor);
            if (m_numBits != null) m_numBits.Accept(visitor);
        }
    }

    /// <summary>
    /// One member declaration in a struct or union body, such as int x, y;. All three fields are
    /// required, because Code reads them without null checks.
    /// </summary>
    [DebuggerDisplay("{Code()}")]				// Enabling this slows down the debugger horribly
    public class CyCStructDecl : CyCASTNode
    {
        public CyCTypeSpecQualList		m_specsAndQuals;
        public CyCStructDeclaratorList	m_declarators;
        public CyCSymbol m_semi;

        // struct-specifier-qualifier list struct-declarator-list ;
        public CyCStructDecl(CyCTypeSpecQualList specsAndQuals, CyCStructDeclaratorList declarators, CyCSymbol semi)
        {
            m_specsAndQuals = specsAndQuals;
            m_declarators = declarators;
            m_semi = semi;
        }

        /// <summary>
        /// A single space separates the specifier list from the declarators, and the semicolon
        /// follows with no space. A list printing int and declarators printing x give int x;.
        /// </summary>
        override public string Code(CyPrintStyle style)
        {
            return (m_specsAndQuals.Code(style) + " " + m_declarators.Code(style) + m_semi.Code(style));
        }
        
        override public void Accept(CyCVisitor visitor)
        {
            visitor.VisitStructDecl(this);
        }
        
        override public void AcceptChildren(CyCVisitor visitor)
        {
            m_specsAndQuals.Accept(visitor);
            m_declarators.Accept(visitor);
        }
    }

    /// <summary>
    /// One class covers both struct and union; the keyword symbol decides which word is printed.
    /// </summary>
    [DebuggerDisplay("{Code()}")]				// Enabling this slows down the debugger horribly
    public class CyCStructUnionSpecifier : CyCTypeSpecifier
    {
        public CyCSymbol m_structOrUnionKwd;
        public CyCSymbol m_name;
        public CyCSymbol m_openBrace;
        public CyCStructDeclList m_decls;
        public CyCSymbol m_closeBrace;

        // 'struct' Identifier
        public CyCStructUnionSpecifier(CyCSymbol structOrUnionKwd, CyCSymbol name)
            :
            this(structOrUnionKwd, name, null, null, null)
        {
        }

        // 'struct' { struct declaration list }
        public CyCStructUnionSpecifier(CyCSymbol structOrUnionKwd, CyCSymbol openBrace, CyCStructDeclList decls, CyCSymbol closeBrace)
            :
            this(structOrUnionKwd, null, openBrace, decls, closeBrace)
        {
        }

        // 'struct' Identifier { struct declaration list }
        public CyCStructUnionSpecifier(CyCSymbol structOrUnionKwd, CyCSymbol name, CyCSymbol openBrace, CyCStructDeclList decls, CyCSymbol closeBrace)
        {
            m_structOrUnionKwd = structOrUnionKwd;
            m_name = name;
            m_openBrace = openBrace;
            m_decls = decls;
            m_closeBrace = closeBrace;
        }

        /// <summary>
        /// Same layout as the enum body, except that here DecrIndent runs before the new line is
        /// appended rather than after. The rest of the specifier chain is added once the body is
        /// complete.
        /// </summary>
        override public string Code(CyPrintStyle style)
        {
            System.Text.StringBuilder s = new System.Text.StringBuilder();
            s.Append(m_structOrUnionKwd.Code(style));
            s.Append(ToCodeNullSafe(style, " ", m_name));

            if (m_openBrace != null)
            {
                s.Append(Environment.NewLine);
                s.Append(m_openBrace.Code(style));
                style.IncrIndent();
            }

            s.Append(ToCodeNullSafe(style, Environment.NewLine, m_decls));

            if (m_closeBrace != null)
            {
                style.DecrIndent();
                s.Append(Environment.NewLine);
                s.Append(m_closeBrace.Code(style));
            }

            return (s.ToString() + TrailingText(style));
        }
        
        override public void Accept(CyCVisitor visitor)
        {
            visitor.VisitStructUnionSpecifier(this);
        }
        
        override public void AcceptChildren(CyCVisitor visitor)
        {
            if (m_decls != null) m_decls.Accept(visitor);
            base.AcceptChildren(visitor);
        }
    }

    /// <summary>
    /// A built-in type keyword. m_specifier keeps the int value of the flavor, and the keyword
    /// symbol gives the printed text.
    /// </summary>
    [DebuggerDisplay("{Code()}")]				// Enabling this slows down the debugger horribly
    public class CyCSimpleTypeSpecifier : CyCTypeSpecifier
    {
        public int m_specifier;
        public CyCSymbol m_keyword;

        public CyCSimpleTypeSpecifier(CyCTypeSpecifierFlavor specifier, CyCSymbol kwd)
        {
            m_specifier = (int)specifier;
            m_keyword = kwd;
        }

        override public string Code(CyPrintStyle style)
        {
            return (m_keyword.Code(style) + TrailingText(style));
        }
        
        override public void Accept(CyCVisitor visitor)
        {
            visitor.VisitSimpleTypeSpecifier(this);
        }
        
        override public void AcceptChildren(CyCVisitor visitor)
        {
            base.AcceptChildren(visitor);
        }
    }

    /// <summary>
    /// A type given by a single identifier symbol. It prints that symbol and then the rest of the
    /// chain.
    /// </summary>
    [DebuggerDisplay("{Code()}")]				// Enabling this slows down the debugger horribly
    public class CyCTypeNameSpecifier : CyCTypeSpecifier
    {
        public CyCSymbol m_typeName;

        public CyCTypeNameSpecifier(CyCSymbol typeName)
        {
            m_typeName = typeName;
        }

        override public string Code(CyPrintStyle style)
        {
            return (m_typeName.Code(style) + TrailingText(style));
        }
        
        override public void Accept(CyCVisitor visitor)
        {
            visitor.VisitTypeNameSpecifier(this);
        }
        
        override public void AcceptChildren(CyCVisitor visitor)
        {
            base.AcceptChildren(visitor);
        }
    }

	// Storage specifiers
    [DebuggerDisplay("{Code()}")]				// Enabling this slows down the debugger horribly
    public class CyCStorageClassSpecifier : CyCDeclSpecifiers
    {
        /// <summary>
        /// Kept as CyCStorageClassSpecifierFlavor itself, not converted to int as the type
        /// specifier and qualifier flavors are.
        /// </summary>
        public CyCStorageClassSpecifierFlavor m_flavor;
        public CyCSymbol m_keyword;

        public CyCStorageClassSpecifier(CyCStorageClassSpecifierFlavor flavor, CyCSymbol kwd)
        {
            m_flavor = flavor;
            m_keyword = kwd;
        }

        override public string Code(CyPrintStyle style)
        {
            return (m_keyword.Code(style) + TrailingText(style));
        }
        
        override public void Accept(CyCVisitor visitor)
        {
            visitor.VisitStorageClassSpecifier(this);
        }
        
        override public void AcceptChildren(CyCVisitor visitor)
        {
            base.AcceptChildren(visitor);
        }
    }

    /// <summary>
    /// One declarator of a declaration, with an optional = and initializer, each printed after a
    /// space, as in x = 5.
    /// </summary>
    [DebuggerDisplay("{Code()}")]				// Enabling this slows down the debugger horribly
    public class CyCInitDeclarator : CyCASTNode
    {
        public CyCDeclarator m_declarator;
        public CyCSymbol m_equals;
        public CyCInitializer m_initValue;

        // declarator
        public CyCInitDeclarator(CyCDeclarator declarator)
            :
            this(declarator, null, null)
        {
        }

        // declarator = initializer
        public CyCInitDeclarator(CyCDeclarator declarator, CyCSymbol equals, CyCInitializer initValue)
        {
            m_declarator = declarator;
            m_equals = equals;
            m_initValue = initValue;
        }

        override public string Code(CyPrintStyle style)
        {
            return (m_declarator.Code(style) + ToCodeNullSafe(style, " ", m_equals) + ToCodeNullSafe(style, " ", m_initValue));
        }
        
        override public void Accept(CyCVisitor visitor)
        {
            visitor.VisitInitDeclarator(this);
        }
        
        override public void AcceptChildren(CyCVisitor visitor)
        {
            // Declarator first, then the initializer, in printed order.
            m_declarator.Accept(visitor);
            if (m_initValue != null) m_initValue.Accept(visitor);
        }
    }


	// Declarations appearing outside of a function
    [DebuggerDisplay("{Code()}")]				// Enabling this slows down the debugger horribly
    public abstract class CyCExternalDecl : CyCBlockItem
    {
    }

    // external-declaration
    [DebuggerDisplay("{Code()}")]				// Enabling this slows down the debugger horribly
    public class CyCDecl : CyCExternalDecl
    {
        public CyCDeclSpecifiers m_specifiers;				// Used for both declarator lists and simple specifiers
        /// <summary>
        /// Null for declarations that have only specifiers, such as struct S;.
        /// </summary>
        public CyCInitDeclaratorList m_initializers;
        public CyCSymbol m_semi;

        // declaration-specifiers ;
        public CyCDecl(CyCDeclSpecifiers specifiers, CyCSymbol semi)
            :
            this(specifiers, null, semi)
        {
        }

        // declaration-specifiers init-declarator-list ;
        public CyCDecl(CyCDeclSpecifiers specifiers, CyCInitDeclaratorList initializers, CyCSymbol semi)
        {
            m_specifiers = specifiers;
            m_initializers = initializers;
            m_semi = semi;
        }
        
        /// <summary>
        /// Specifiers, then a space and the declarator list when one is present, then the semicolon
        /// with no space. A chain printing static int and a list printing x = 1 give static int x =
        /// 1;.
        /// </summary>
        override public string Code(CyPrintStyle style)
        {
            return (m_specifiers.Code(style) + ToCodeNullSafe(style, " ", m_initializers) + m_semi.Code(style));
        }
        
        override public void Accept(CyCVisitor visitor)
        {
            visitor.VisitDecl(this);
        }

        override public void AcceptChildren(CyCVisitor visitor)
        {
            // Specifier chain first, then the declarators if there are any.
            m_specifiers.Accept(visitor);
            if (m_initializers != null) m_initializers.Accept(visitor);
        }
    }
}
