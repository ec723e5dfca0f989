/*
 * Builds IntelliPrompt completion lists of the values a parameter definition allows. A bool-typed
 * parameter gets the literals false and true. Otherwise, if the parameter has a simple type name,
 * it gets the display names of the enum set with that name. Enum sets are looked up first in a
 * type vector chosen at construction, then in the project's design type cache.
 */
using ActiproSoftware.SyntaxEditor;
using System;
using System.Collections.Generic;
using NorleNo.Common.Base;
using NorleNo.Common.Base.Containers;

namespace NorleNo.Common.Db.GarreTec
{
    public class CyParamDefValueExtractor
    {
        #region Fields
        private CySymbol m_symbol;
        private CyUndoVector<CySimpleEnumSet> m_types;
        #endregion

        #region Constructors
        /// <summary>
        /// When proposedTypes is null, the symbol's own UndoTypes vector is searched, so a caller
        /// can pass another type list to search instead.
        /// </summary>
        public CyParamDefValueExtractor(CySymbol symbol, CyUndoVector<CySimpleEnumSet> proposedTypes = null)
        {
            m_symbol = symbol;
            if (null != proposedTypes)
            {
                m_types = proposedTypes;
            }
            else
            {
                m_types = m_symbol.UndoTypes;
            }
        }
        #endregion

        #region Methods

        public IntelliPromptMemberListItem[] GetBoolAndEnumValues(CyParamDef paramDef)
        {
            List<IntelliPromptMemberListItem> list = new List<IntelliPromptMemberListItem>();

            if (paramDef.ExprType.IsBoolType)
            {
                list.Add(new IntelliPromptMemberListItem("false", CyIImageProvider.ImageListItemIndex.BOOLEAN_LITERAL));
                list.Add(new IntelliPromptMemberListItem("true", CyIImageProvider.ImageListItemIndex.BOOLEAN_LITERAL));
            }
            else if (paramDef.HasSimpleTypeName())
            {
                // see if the enum type already exists
                CySimpleEnumSet enumSet = FindEnumSet(paramDef.SimpleTypeName);
                if (null != enumSet)
                {
                    // just add the item the enum values
                    foreach (CySimpleEnumItem item in enumSet.Items)
                    {
                        list.Add(new IntelliPromptMemberListItem(item.DisplayName, CyIImageProvider.ImageListItemIndex.CLASS));
                    }
                }
            }

            // An empty list yields null rather than an empty array, for example for a non-bool
            // parameter whose type name matches no enum set.
            if (list.Count > 0)
            {
                return list.ToArray();
            }
            else
            {
                return null;
            }
        }

        public CySimpleEnumSet FindEnumSet(String simpleTypeName)
        {
            CySimpleEnumSet enumSet = null;
            // first search for it in the symbol data
            foreach (CySimpleEnumSet set in m_types.Vector)
            {
                // The loop does not stop on a match, so if two sets share a name the last one in
                // the vector wins. The comparison is ordinal and case-sensitive.
                if (set.Name.Equals(simpleTypeName))
                {
                    enumSet = set;
                }
            }

            // if the type was not found in the symbol data then check the project design type cache
            if(null == enumSet)
            {
                // Reached only when no set in the vector matched the name.
                enumSet = m_symbol.Project.DesignTypeCache.GetEnum(simpleTypeName);
            }

            return enumSet;
         }
       

        #endregion
    }
}
