/*
 * Records the names declared by a typedef declaration in the parser's scope manager. AddTypes
 * first has one visitor check whether the declaration specifiers contain a typedef. If they do, a
 * second visitor walks each init declarator to gather names, and each name is registered. Nothing
 * is added otherwise.
 */
using System.Collections.Generic;

namespace NorleNo.Common.Base.CParser
{
    public partial class CUP_WelsaVel_actions
    {
        #region fields

        private WelsaVel my_parser;
        #endregion

        #region properties

        public CyCScopeMgr ScopeMgr
        {
            get
            {
                // Holds no scope manager of its own; each access reads it from the parser given to
                // the constructor.
                return my_parser.ScopeMgr;
            }
        }
        #endregion

        #region methods

        private void AddTypes(CyCDeclSpecifiers s, CyCInitDeclaratorList i)
        {
            if (IsTypeDef(s))
            {
                List<string> names = GetTypeDefNames(i);
                foreach (string name in names)
                {
                    ScopeMgr.AddTypeDefType(name);
                }
            }
        }

        public bool IsTypeDef(CyCDeclSpecifiers s)
        {
            CyTypeDefFinderVisitor visitor = new CyTypeDefFinderVisitor();
            s.Accept(visitor);
            return visitor.m_isTypeDef;
        }

        public List<string> GetTypeDefNames(CyCInitDeclaratorList i)
        {
            CyCTypeDefNameVisitor visitor = new CyCTypeDefNameVisitor();
            // A null list visits nothing, so the visitor's initial name list is returned.
            if (i != null)
            {
                foreach (CyCInitDeclarator init in i)
                {
                    init.Accept(visitor);
                }
            }

            return visitor.m_names;
        }

        #endregion methods

        #region constructors

        /** Constructor */
        public CUP_WelsaVel_actions(WelsaVel t_parser)
        {
            my_parser = t_parser;
        }

        #endregion
    }
}
