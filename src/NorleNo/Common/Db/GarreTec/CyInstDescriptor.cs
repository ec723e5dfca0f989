/*
 * Base property descriptor bound to one instance. GetValue and SetValue only raise a trace
 * failure, so derived descriptors override them. SetBaseValue lets those overrides still reach the
 * base descriptor's SetValue, which their own override would otherwise hide.
 */
using NorleNo.Common.Base;
using NorleNo.Common.GdeGfxlib;
using System.Diagnostics;

namespace NorleNo.Common.Db.GarreTec
{
    class CyInstDescriptor : CyPropDescriptor
    {
        CyInst m_inst;

        public CyInstDescriptor(CyInst inst, string name, object defValue, string descr, string category, string insenName) :
            base(name, defValue, descr, category, insenName)
        {
            m_inst = inst;
        }
        protected CyInst Inst
        {
            get
            {
                return m_inst;
            }
        }
        public override object GetValue(object component)
        {
            Trace.Fail("must be overridded by derived class");
            return null;
        }
        public override void SetValue(object component, object value)
        {
            Trace.Fail("must be overridded by derived class");
        }

        protected void SetBaseValue(object component, object value)
        {
            base.SetValue(component, value);
        }
    }
}
