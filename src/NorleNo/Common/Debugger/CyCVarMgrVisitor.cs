/*
 * Decides whether a parsed C expression can be written to. The visitor starts with ReadOnly false,
 * and the overrides here only ever set it to true: for assignments, binary and conditional
 * expressions, constants, calls, sizeof, some literals, and unary or cast operators other than
 * address-of. Comma and parenthesised expressions pass the decision on to their inner expression.
 */
using NorleNo.Common.Base.CParser;

namespace NorleNo.Common.Debugger
{
    public class CyCVarMgrVisitor : CyCVisitor
    {
        /// <summary>
        /// Set back to false only by the constructor, so reusing one instance for a second
        /// expression carries over a true result from the first.
        /// </summary>
        private bool m_readonly;
        public bool ReadOnly { get { return m_readonly; } }

        public CyCVarMgrVisitor()
        {
            m_readonly = false;
        }
       
        public override void VisitAssignExpr(CyCAssignWithOpExpr node)
        {
            // this is always a set
            m_readonly = true;
        }

        public override void VisitBinaryExpr(CyCBinaryWithOpExpr node)
        {
            // this is always a calculation
            m_readonly = true;
        }

        public override void VisitCommaExpr(CyCCommaExpr node)
        {
            // Only the right operand is visited, because a comma expression's value is its right
            // operand.
            node.m_right.Accept(this);
        }

        public override void VisitCondExpr(CyCCondExpr node)
        {
            m_readonly = true;
        }

        public override void VisitConstExpr(CyCConstExpr node)
        {
            m_readonly = true;
        }

        public override void VisitFunctionCallExpr(CyCFunctionCallExpr node)
        {
            // could be anything
            m_readonly = true;
        }       

        /// <summary>
        /// Literal flavors other than CONSTANT and STRING leave the flag unchanged, so those
        /// literals still count as writable.
        /// </summary>
        public override void VisitLiteralExpr(CyCLiteralExpr node)
        {
            // strings and chars can't be set.  -- they are the only literals
            if (node.m_flavor == CyCLiteralExprFlavor.CONSTANT ||
                node.m_flavor == CyCLiteralExprFlavor.STRING)
            {
                m_readonly = true;
            }
        }

        public override void VisitParenExpr(CyCParenExpr node)
        {
            node.AcceptChildren(this);
        }

        /// <summary>
        /// Any operator flavor other than SIZEOF leaves the flag as it was.
        /// </summary>
        public override void VisitPreIncDecSizeofExpr(CyCPreIncDecSizeofExpr node)
        {
            // sizeof(variable) is a constant, making this read-only
            if (node.m_op.m_flavor == CyCUnaryOpFlavor.SIZEOF)
            {
                m_readonly = true;
            }
        }

        public override void VisitSizeofTypeExpr(CyCSizeofTypeExpr node)
        {
            m_readonly = true;
        }

        public override void VisitUnaryToCastExpr(CyCUnaryToCastExpr node)
        {
            // pointers are readonly since we don't dereference them
            if (node.m_op.m_flavor != CyCUnaryOpFlavor.ADDRESS_OF)
            {
                m_readonly = true;
            }
        }
    }
}
