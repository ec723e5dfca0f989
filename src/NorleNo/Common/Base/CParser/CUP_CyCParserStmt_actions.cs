using System.Collections.Generic;

namespace NorleNo.Common.Base.CParser
{
	/// <summary> CUP generated class containing user actions.</summary>
	public partial class CUP_CyCParserStmt_actions
	{
		private CyCParserStmt my_parser;

#region HelperFunctions
		/// <summary>
		/// Scope state belongs to the parser; these actions only forward to it.
		/// </summary>
		public CyCScopeMgr ScopeMgr
		{
			get
			{
				return my_parser.ScopeMgr;
			}
		}

		/// <summary>
		/// Adds types to scope
		/// </summary>
		/// <param name="s"></param>
		/// <param name="i"></param>
		void AddTypes(CyCDeclSpecifiers s, CyCInitDeclaratorList i)
		{
			// Only declarations whose specifiers contain typedef add names; every declarator in
			// such a declaration is registered as a type name in the current scope.
			if (IsTypeDef(s))
			{
				List<string> names = GetTypeDefNames(i);
				foreach (string name in names)
				{
					ScopeMgr.AddTypeDefType(name);
				}
			}
		}

		/// <summary>
		/// Goes through the CyCDeclSpecifiers to see if anything a 'typedef' in it
		/// </summary>
		public bool IsTypeDef(CyCDeclSpecifiers s)
		{
			// A fresh visitor per call, so no result carries over between declarations.
			CyTypeDefFinderVisitor visitor = new CyTypeDefFinderVisitor();
			s.Accept(visitor);
			return visitor.m_isTypeDef;
		}

		/// <summary>
		/// Goes through the initdeclarator to see get the names of the typedef types
		/// </summary>
		public List<string> GetTypeDefNames(CyCInitDeclaratorList i)
		{
			CyCTypeDefNameVisitor visitor = new CyCTypeDefNameVisitor();
			// A declaration without declarators (null list) yields an empty list, so AddTypes
			// registers nothing.
			if (i != null )
			{
	            foreach (CyCInitDeclarator d in i)
			    {
				    d.Accept(visitor);
			    }
			}
			return visitor.m_names;
		}
#endregion

#region ParserCode_actions

		public CUP_CyCParserStmt_actions(CyCParserStmt t_parser) 
		{
			my_parser = t_parser;
		}
#endregion
    }

}
