/*============================================================================*/
/* CUP v0.10 parser actions file                                              */
/*============================================================================*/
/*=======================*/
/*  Start of action code */
/*=======================*/

using System.Collections.Generic;

namespace NorleNo.Common.Base.CParser
{
  public partial class CUP_CyCParserTypeName_actions 
  {
    /// <summary>
    /// Parser these actions serve. Every ScopeMgr access reads through it, so the constructor must
    /// set it before any action runs.
    /// </summary>
    private CyCParserTypeName my_parser;

    public CyCScopeMgr ScopeMgr 
    {
      get { return my_parser.ScopeMgr; }
    }
    /// <summary>
    /// Registers the declared names as typedef types in the parser's scope manager, but only when
    /// the specifiers mark the declaration as a typedef. Otherwise nothing is added.
    /// </summary>
    private void AddTypes(CyCDeclSpecifiers s, CyCInitDeclaratorList i) {
      if (IsTypeDef(s)) {
        List<string> names = GetTypeDefNames(i);
        foreach (string name in names)
        {
            ScopeMgr.AddTypeDefType(name);
        }
      }
    }

    public bool IsTypeDef(CyCDeclSpecifiers s) {
      CyTypeDefFinderVisitor td_finder = new CyTypeDefFinderVisitor();
      // The visitor walks the specifiers and records the typedef result in its m_isTypeDef field,
      // which is read back below.
      s.Accept(td_finder);
      return td_finder.m_isTypeDef;
    }

    public List<string> GetTypeDefNames(CyCInitDeclaratorList i){
      // One visitor is shared by all declarators, so their names collect in declarator order in a
      // single list.
      CyCTypeDefNameVisitor name_visitor = new CyCTypeDefNameVisitor();
      // A null declarator list skips visiting and returns the new visitor's list untouched.
      if (i != null) {
        foreach (CyCInitDeclarator decl in i)
        {
          decl.Accept(name_visitor);
        }
      }
      return name_visitor.m_names;
    }

    public CUP_CyCParserTypeName_actions(CyCParserTypeName t_parser) 
    {
      my_parser = t_parser;
    }
  } /* class */


  /*=====================*/
  /* End of action code  */
  /*=====================*/
} /* namespace */
