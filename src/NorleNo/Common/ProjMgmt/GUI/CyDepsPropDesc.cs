/*
 * Property descriptor that passes all its settings to the CyPropDescriptor constructor and returns
 * its stored value from GetValue, whatever component is passed in.
 */
using System;
using System.ComponentModel;

using NorleNo.Common.Base;

namespace NorleNo.Common.ProjMgmt.GUI
{
    internal class CyDepsPropDesc : CyPropDescriptor
    {
        public CyDepsPropDesc(Type   propType, string name, object defVal, string descr,  string category,    object editor,
                              TypeConverter converter, string insenName)
            : base(propType, name, defVal, descr, category, editor, converter, insenName)
        {

        }

        public override object GetValue(object component)
        {
            return m_value;
        }
    }
}
