using System;

namespace NorleNo.Common.Db.GarreTec
{
    /// <summary>
    /// The document property that changes or changed.
    /// </summary>
    public class CyDocPropEventArgs : EventArgs
    {
        private readonly ICyDocProp m_property;

        public CyDocPropEventArgs(ICyDocProp property)
        {
            m_property = property;
        }

        public ICyDocProp Property
        {
            get { return m_property; }
        }
    }
}
