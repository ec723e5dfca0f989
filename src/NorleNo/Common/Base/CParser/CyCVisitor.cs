/*
 * Base visitor for the C syntax tree, with one virtual method per node kind: expressions,
 * statements, initializers and designators, abstract and direct declarators, and specifiers and
 * declarations. Every method is empty, so a subclass overrides only the kinds it cares about, and
 * all other kinds are silently ignored. The base never descends into child nodes. An override must
 * call Accept on each child it wants visited, as the typedef-name collector does for declarators.
 */
namespace NorleNo.Common.Base.CParser
{
    /// <summary>
    /// Concrete rather than abstract, so it can be created directly, but an instance with no
    /// overrides has no effect on any node.
    /// </summary>
    public class CyCVisitor
    {    
        /// <summary>
        /// Expression handlers. A visitor that evaluates or rewrites expressions must override
        /// every kind it can meet, because an unhandled kind does nothing and reports nothing.
        /// </summary>
        public virtual void VisitConstExpr (CyCConstExpr node) {}
        public virtual void VisitCommaExpr (CyCCommaExpr node) {}
        public virtual void VisitAssignExpr (CyCAssignWithOpExpr node) {}
        public virtual void VisitCondExpr (CyCCondExpr node) {}
        public virtual void VisitBinaryExpr (CyCBinaryWithOpExpr node) {}
        public virtual void VisitCastExpr (CyCCastExpr node) {}
        public virtual void VisitPreIncDecSizeofExpr (CyCPreIncDecSizeofExpr node) {}
        public virtual void VisitUnaryToCastExpr (CyCUnaryToCastExpr node) {}
        public virtual void VisitSizeofTypeExpr (CyCSizeofTypeExpr node) {}
        public virtual void VisitSubscriptExpr (CyCSubscriptExpr node) {}
        public virtual void VisitFunctionCallExpr (CyCFunctionCallExpr node) {}
        public virtual void VisitMemberSelectExpr (CyCMemberSelectExpr node) {}
        public virtual void VisitPostIncDecExpr (CyCPostIncDecExpr node) {}
        public virtual void VisitCastedInitListExpr (CyCCastedInitListExpr node) {}
        public virtual void VisitLiteralExpr (CyCLiteralExpr node) {}
        public virtual void VisitParenExpr (CyCParenExpr node) {}
        
        /// <summary>
        /// Statement handlers. Loops, if statements and compound statements contain nested
        /// statements, which are reached only if the override visits them.
        /// </summary>
        public virtual void VisitGotoStmt (CyCGotoStmt node) {}
        public virtual void VisitContinueStmt (CyCContinueStmt node) {}
        public virtual void VisitBreakStmt (CyCBreakStmt node) {}
        public virtual void VisitReturnStmt (CyCReturnStmt node) {}
        public virtual void VisitWhileStmt (CyCWhileStmt node) {}
        public virtual void VisitDoWhileStmt (CyCDoWhileStmt node) {}
        public virtual void VisitForStmt (CyCForStmt node) {}
        public virtual void VisitIfStmt (CyCIfStmt node) {}
        public virtual void VisitSwitchStmt (CyCSwitchStmt node) {}
        public virtual void VisitExprStmt (CyCExprStmt node) {}
        public virtual void VisitCompoundStmt (CyCCompoundStmt node) {}
        public virtual void VisitLabelTgtStmt (CyCLabelTgtStmt node) {}
        public virtual void VisitCaseStmt (CyCCaseStmt node) {}
        public virtual void VisitDefaultStmt (CyCDefaultStmt node) {}
        
        /// <summary>
        /// Initializer and designator handlers, covering brace lists such as { [2] = 1, .x = 3 }.
        /// </summary>
        public virtual void VisitArrayDesignator (CyCArrayDesignator node) {}
        public virtual void VisitMemberDesignator (CyCMemberDesignator node) {}
        public virtual void VisitDesignation (CyCDesignation node) {}
        public virtual void VisitSingleInitializer (CyCSingleInitializer node) {}
        public virtual void VisitMultiInitializer (CyCMultiInitializer node) {}
        
        /// <summary>
        /// Abstract declarators describe a type without naming anything, as in a cast or a sizeof
        /// operand.
        /// </summary>
        public virtual void VisitGroupedAbstractDeclarator(CyCGroupedAbstractDeclarator node) {}
        public virtual void VisitArrayAbstractDeclarator(CyCArrayAbstractDeclarator node) {}
        public virtual void VisitFunctionAbstractDeclarator(CyCFunctionAbstractDeclarator node) {}
        public virtual void VisitPointerToDirectAbstractDeclarator (CyCPointerToDirectAbstractDeclarator node) {}
        public virtual void VisitTypeName (CyCTypeName node) {}
        public virtual void VisitParamDecl (CyCParamDecl node) {}
        public virtual void VisitParamTypeList (CyCParamTypeList node) {}
        public virtual void VisitPointer (CyCPointer node) {}
        public virtual void VisitPointerTypeQualList (CyCPointerTypeQualList node) {}
        public virtual void VisitPointerPointer (CyCPointerPointer node) {}
        public virtual void VisitPointerTypeQualListPointer (CyCPointerTypeQualListPointer node) {}
        /// <summary>
        /// Reached only through a visitor whose declarator, grouped and init-declarator methods
        /// forward to it, since the base versions of those forward nothing.
        /// </summary>
        public virtual void VisitIdentifierDirectDeclarator (CyCIdentifierDirectDeclarator node) {}
        public virtual void VisitGroupedDirectDeclarator (CyCGroupedDirectDeclarator node) {}
        public virtual void VisitArrayDirectDeclarator (CyCArrayDirectDeclarator node) {}
        public virtual void VisitFunctionDirectDeclarator (CyCFunctionDirectDeclarator node) { }        
        public virtual void VisitDeclarator (CyCDeclarator node) {}
        public virtual void VisitFunctionSpecifier (CyCFunctionSpecifier node) {}
        public virtual void VisitTypeQual (CyCTypeQual node) {}
        public virtual void VisitEnumerator (CyCEnumerator node) {}
        public virtual void VisitEnumSpecifier (CyCEnumSpecifier node) {}
        public virtual void VisitStructDeclarator (CyCStructDeclarator node) {}
        public virtual void VisitStructDecl (CyCStructDecl node) {}
        public virtual void VisitStructUnionSpecifier (CyCStructUnionSpecifier node) {}
        public virtual void VisitSimpleTypeSpecifier (CyCSimpleTypeSpecifier node) {}
        public virtual void VisitTypeNameSpecifier (CyCTypeNameSpecifier node) {}
        /// <summary>
        /// The typedef detector overrides only this method and keeps every other default.
        /// </summary>
        public virtual void VisitStorageClassSpecifier (CyCStorageClassSpecifier node) {}
        public virtual void VisitInitDeclarator (CyCInitDeclarator node) {}
        /// <summary>
        /// Whole declarations and function definitions. As elsewhere, their defaults visit none of
        /// the specifiers or declarators inside them.
        /// </summary>
        public virtual void VisitDecl (CyCDecl node) {}
        public virtual void VisitFunctionDef (CyCFunctionDef node) {}
    }

}
