/*
 * Event data that hands a newly registered ICyEditorFactory to handlers.
 */
using System;

namespace NorleNo.Framework
{
    public class CyFactoryRegisteredEventArgs : EventArgs
    {
        private ICyEditorFactory m_factory;

        public ICyEditorFactory Factory
        {
            get { return m_factory; }
        }

        public CyFactoryRegisteredEventArgs(ICyEditorFactory factory)
        {
            m_factory = factory;
        }
    }
}
