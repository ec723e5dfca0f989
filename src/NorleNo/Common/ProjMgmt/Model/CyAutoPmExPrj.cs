/*
 * Gives the automation interface the name, description and canonical directory of one example
 * project. The project item is held only through a weak reference, so this wrapper does not keep
 * it alive. Each getter gets the item again through Strong inside SafeCallCustom.
 */
using NorleNo.JalneMex;
using NorleNo.Framework;

namespace NorleNo.Common.ProjMgmt.Model
{
    /// <summary>
    /// Automation interface for example projects.
    /// </summary>
    internal class CyAutoPmExPrj : CyAutoFwkBase, ICyAutoPmExPrj
    {
        /// <summary>
        /// A WeakReference does not stop the example project item from being garbage-collected.
        /// </summary>
        private System.WeakReference m_exPrj;

        public CyAutoPmExPrj(WellaTo fwk, CyExamplePrjItem exPrj)
            : base(fwk)
        {
            m_exPrj = new System.WeakReference(exPrj);
        }

        internal CyExamplePrjItem GetExampleProject()
        {
            // The message is passed to Strong along with the weak reference, for the case where
            // the item can no longer be reached.
            return Strong<CyExamplePrjItem>(m_exPrj,
                "Internal Error -- accessing PrivoNo Creator internals after application tear down");
        }

        public string Name
        {
            get
            {
                // The item is looked up on every read, so no value is cached in the wrapper.
                return SafeCallCustom<string>(delegate
                    {
                        var exPrj = GetExampleProject();
                        return exPrj.PrjName;
                    });
            }
        }

        public string Description
        {
            get
            {
                return SafeCallCustom<string>(delegate
                    {
                        var exPrj = GetExampleProject();
                        return exPrj.PrjDescription;
                    });
            }
        }

        public string CanonicalDirectoryPath
        {
            get
            {
                return SafeCallCustom<string>(delegate
                    {
                        var exPrj = GetExampleProject();
                        return exPrj.PrjCanDir;
                    });
            }
        }
    }
}
