/*
 * Drives the C parser through its three entry points, ParseExpr for one expression, ParseTypeName
 * for a type name and Parse for a whole file, and checks each result's error count and the node
 * types of its tree. Nodes are inspected through their public m_ fields, and Code() turns a node
 * back into source text. One parser object is reused across calls in the first and last tests.
 */
using System.Linq;
using NorleNo.Common.Base.CParser;
using Xunit;

namespace NorleNo.Tests.Base
{
    public class CParserTests
    {
        [Fact]
        public void ExpressionTreeTellsAssignmentFromRead()
        {
            CyCParser parser = new CyCParser();

            // A compound assignment at the top makes the root an assign-with-op node, even though
            // its left side holds member access and indexing.
            CyCParserResult set = parser.ParseExpr("a.b[i] += f(x)");
            Assert.Equal(0, set.ErrorCount);
            Assert.IsType<CyCAssignWithOpExpr>(set.ParseTree);

            // With no assignment, the outermost operation is the final ".val", so the root is a
            // member selection.
            CyCParserResult read = parser.ParseExpr("p->next[2].val");
            Assert.Equal(0, read.ErrorCount);
            Assert.IsType<CyCMemberSelectExpr>(read.ParseTree);
            // Code() gives back the source text of the whole chain, arrow and index included.
            Assert.Equal("p->next[2].val", read.ParseTree.Code());
        }

        [Fact]
        public void BinaryOperatorsFollowPrecedenceAndAssociativity()
        {
            // Assignment groups to the right, so the root's right side is the "y = ..."
            // assignment; "<<" binds loosest of the rest, "-" groups to the left and "*" binds
            // tightest, giving ((a - b) - (c * d)) << 1.
            CyCAssignWithOpExpr e = (CyCAssignWithOpExpr)new CyCParser().ParseExpr("x = y = a - b - c * d << 1").ParseTree;

            CyCAssignWithOpExpr inner = Assert.IsType<CyCAssignWithOpExpr>(e.m_right);
            CyCBinaryWithOpExpr shift = Assert.IsType<CyCBinaryWithOpExpr>(inner.m_right);
            Assert.Equal(CyCBinaryOpFlavor.SHIFT_L, shift.m_op.m_flavor);
            CyCBinaryWithOpExpr sub = Assert.IsType<CyCBinaryWithOpExpr>(shift.m_left);
            Assert.Equal("a - b", sub.m_left.Code());
            Assert.Equal(CyCBinaryOpFlavor.MUL, Assert.IsType<CyCBinaryWithOpExpr>(sub.m_right).m_op.m_flavor);
        }

        [Fact]
        public void TypeNameGivesItsSpecifiersAndDeclarator()
        {
            CyCParserResult res = new CyCParser().ParseTypeName("const unsigned char *");
            Assert.Equal(0, res.ErrorCount);

            CyCTypeName type = (CyCTypeName)res.ParseTree;
            // The specifiers and qualifiers come back in source order, and the trailing "*" alone
            // becomes the abstract declarator.
            Assert.Equal(new[] { "const", "unsigned", "char" }, type.m_specQualList.Select(s => s.Code()).ToArray());
            Assert.IsType<CyCPointer>(type.m_abstractDecl);

            CyCTypeName array = (CyCTypeName)new CyCParser().ParseTypeName("int *[4]").ParseTree;
            // In "int *[4]" the pointer wraps a direct abstract declarator whose inner part is the
            // "[4]" array.
            CyCPointerToDirectAbstractDeclarator ptr = Assert.IsType<CyCPointerToDirectAbstractDeclarator>(array.m_abstractDecl);
            Assert.IsType<CyCArrayAbstractDeclarator>(ptr.m_directAbstractDeclarator);
        }

        [Fact]
        public void TypedefMakesTheNameATypeInItsScope()
        {
            // The typedef has to stay in force for the later declarations; g declares a local int
            // named u8 before reusing the name.
            CyCParserResult res = new CyCParser().Parse(
                "typedef unsigned char u8;\n" +
                "u8 buf[4];\n" +
                "void f(void) { u8 * p; }\n" +
                "void g(void) { int u8; u8 * p; }\n");
            Assert.Equal(0, res.ErrorCount);

            CyCExternalDecl[] decls = ((CyCExternalDeclList)res.ParseTree).ToArray();
            Assert.Equal(4, decls.Length);
            // "u8 buf[4]" is read as a declaration whose specifier is the typedef name.
            Assert.IsType<CyCTypeNameSpecifier>(((CyCDecl)decls[1]).m_specifiers);
            // in f "u8 * p" declares a pointer; in g, where a local int hides the type, it multiplies
            Assert.IsType<CyCDecl>(((CyCFunctionDef)decls[2]).m_body.m_items.Single());
            Assert.IsType<CyCExprStmt>(((CyCFunctionDef)decls[3]).m_body.m_items.Last());
        }

        [Fact]
        public void SyntaxErrorsAreCountedWithTheirLines()
        {
            CyCParser parser = new CyCParser();

            // A dangling operator gives one error and no tree.
            CyCParserResult expr = parser.ParseExpr("a + * ");
            Assert.Equal(1, expr.ErrorCount);
            Assert.Null(expr.ParseTree);

            CyCParserResult file = parser.Parse("int a = ;\nint b;\nint c = (1;\n");
            Assert.Equal(2, file.ErrorCount);
            Assert.Equal(new[] { 1, 3 }, file.Errors.Select(e => e.LineNum).ToArray());
            Assert.Equal("int b;", ((CyCExternalDeclList)file.ParseTree).Single().Code());
        }
    }
}
