/*
 * Supplies the pieces every syntax tree node is built from: tokens from the lexer, operator tokens
 * tagged with what they do, an abstract node with printing and visitor hooks, and a generic list
 * node. Printing goes through Code(style), and the null-safe helpers let nodes leave optional
 * parts out. Visiting starts with Accept, which calls the visitor's handler for the node's class;
 * AcceptChildren goes one level down. A list has no handler of its own, so its Accept visits its
 * items directly, and the concrete lists at the end differ only in the separator used to print
 * them.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TUVienna.CS_CUP.Runtime;

namespace NorleNo.Common.Base.CParser
{
    /// <summary>
    /// A token of the C source as the lexer gives it: its terminal number, its text and where it
    /// starts (Line from 1, LineOffset from 0). Its value is the token itself.
    /// </summary>
    public class CyCSymbol : Symbol, ICyCCode
    {
        private string m_text;
        private int m_line;
        private int m_lineOffset;

        /// <summary>
        /// The base symbol's left and right positions are column offsets within the line, not
        /// absolute positions: "while" at offset 4 gives left 4 and right 9.
        /// </summary>
        public CyCSymbol(int id, string text, int line, int lineOffset)
            : base(id, lineOffset, lineOffset + text.Length, null)
        {
            // The base constructor is given a null value, so value is set afterwards to the token
            // itself; parser actions that read a symbol's value then receive this CyCSymbol.
            value = this;
            m_text = text;
            m_line = line;
            m_lineOffset = lineOffset;
        }

        public string Text { get { return m_text; } }
        public int Line { get { return m_line; } }
        public int LineOffset { get { return m_lineOffset; } }

        public string Code() { return m_text; }
        /// <summary>
        /// The style is ignored; a token always prints as its source text.
        /// </summary>
        public string Code(CyPrintStyle style) { return m_text; }
    }

    /// <summary>
    /// An operator token with what it does (a CyCUnaryOpFlavor, CyCBinaryOpFlavor, ...).
    /// </summary>
    public class CyCOp<TFlavor> : ICyCCode where TFlavor : struct
    {
        /// <summary>
        /// Tells the tree what the operator means, while m_symbol keeps the token it was written
        /// as.
        /// </summary>
        public TFlavor m_flavor;
        public CyCSymbol m_symbol;

        public CyCOp(TFlavor flavor, CyCSymbol symbol)
        {
            m_flavor = flavor;
            m_symbol = symbol;
        }

        public string Code() { return m_symbol.Text; }
        /// <summary>
        /// Only the token text is printed, so the flavor has no effect on output.
        /// </summary>
        public string Code(CyPrintStyle style) { return m_symbol.Text; }
    }

    /// <summary>
    /// Base of the tree nodes: Code prints the node back as C, Accept calls the visitor's handler
    /// for the node's class, AcceptChildren passes the visitor to the child nodes.
    /// </summary>
    public abstract class CyCASTNode : ICyCASTNode
    {
        public string Code()
        {
            // A new default style is built on each call; nodes inside the tree are printed with
            // the style passed down to them, not through this overload.
            return Code(new CyPrintStyle(4));
        }

        public abstract string Code(CyPrintStyle style);
        public abstract void Accept(CyCVisitor visitor);

        /// <summary>
        /// Does nothing by default, for nodes with no child nodes; nodes that have children
        /// override it.
        /// </summary>
        public virtual void AcceptChildren(CyCVisitor visitor)
        {
        }

        protected static string ToCodeNullSafe(CyPrintStyle style, ICyCCode node)
        {
            // This overload and the two after it return "" for a null node, so the separator is
            // never printed on its own: with " " before, a null expression gives "" and an
            // expression "x" gives " x".
            return (node == null) ? "" : node.Code(style);
        }

        protected static string ToCodeNullSafe(CyPrintStyle style, string before, ICyCCode node)
        {
            return (node == null) ? "" : before + node.Code(style);
        }

        protected static string ToCodeNullSafe(CyPrintStyle style, ICyCCode node, string after)
        {
            return (node == null) ? "" : node.Code(style) + after;
        }
    }

    /// <summary>
    /// A list of the grammar (declarators, parameters, block items ...). The visitor has no handler
    /// for lists: Accept passes it to each item in turn.
    /// </summary>
    public abstract class CyCList<T> : CyCASTNode, IEnumerable<T> where T : ICyCCode
    {
        /// <summary>
        /// Items are kept in the order they were added, which is the order they are printed and
        /// visited in.
        /// </summary>
        private List<T> m_items = new List<T>();
        private string m_separator;

        protected CyCList(string separator)
        {
            m_separator = separator;
        }

        public void Add(T item)
        {
            m_items.Add(item);
        }

        public int Count { get { return m_items.Count; } }

        override public string Code(CyPrintStyle style)
        {
            // An empty list prints as "". Two parameters "int a" and "char *b" in a
            // CyCParamDeclList print as "int a, char *b".
            return string.Join(m_separator, m_items.Select(item => item.Code(style)));
        }

        override public void Accept(CyCVisitor visitor)
        {
            // Forwards straight to AcceptChildren because the visitor has no handler for list
            // nodes.
            AcceptChildren(visitor);
        }

        override public void AcceptChildren(CyCVisitor visitor)
        {
            foreach (T item in m_items)
            {
                // Items that are not tree nodes are skipped; CyCSymbol implements only ICyCCode,
                // so a CyCSymbolList passes the visitor to nothing.
                ICyCASTNode node = item as ICyCASTNode;
                if (node != null) node.Accept(visitor);
            }
        }

        public IEnumerator<T> GetEnumerator() { return m_items.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return m_items.GetEnumerator(); }
    }

    /// <summary>
    /// The concrete lists differ only in separator: ", " for comma lists, " " for qualifiers, a
    /// newline for declarations and block items, a comma and newline for enumerators.
    /// </summary>
    public class CyCSymbolList : CyCList<CyCSymbol> { public CyCSymbolList() : base(", ") { } }
    public class CyCTypeSpecQualList : CyCList<CyCTypeSpecQual> { public CyCTypeSpecQualList() : base(" ") { } }
    public class CyCTypeQualList : CyCList<CyCTypeQual> { public CyCTypeQualList() : base(" ") { } }
    public class CyCParamDeclList : CyCList<CyCParamDecl> { public CyCParamDeclList() : base(", ") { } }
    public class CyCEnumeratorList : CyCList<CyCEnumerator> { public CyCEnumeratorList() : base("," + System.Environment.NewLine) { } }
    public class CyCStructDeclaratorList : CyCList<CyCStructDeclarator> { public CyCStructDeclaratorList() : base(", ") { } }
    public class CyCStructDeclList : CyCList<CyCStructDecl> { public CyCStructDeclList() : base(System.Environment.NewLine) { } }
    public class CyCInitDeclaratorList : CyCList<CyCInitDeclarator> { public CyCInitDeclaratorList() : base(", ") { } }
    public class CyCDeclList : CyCList<CyCDecl> { public CyCDeclList() : base(System.Environment.NewLine) { } }
    public class CyCExternalDeclList : CyCList<CyCExternalDecl> { public CyCExternalDeclList() : base(System.Environment.NewLine) { } }
    public class CyCBlockItemList : CyCList<CyCBlockItem> { public CyCBlockItemList() : base(System.Environment.NewLine) { } }
    public class CyCArgExprList : CyCList<CyCAssignExpr> { public CyCArgExprList() : base(", ") { } }
    public class CyCInitializerList : CyCList<CyCInitializer> { public CyCInitializerList() : base(", ") { } }
    /// <summary>
    /// An empty separator prints designators back to back, as in "[0].x".
    /// </summary>
    public class CyCDesignatorList : CyCList<CyCDesignator> { public CyCDesignatorList() : base("") { } }
}
