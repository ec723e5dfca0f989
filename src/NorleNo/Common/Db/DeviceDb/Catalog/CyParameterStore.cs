#region

using System.Collections.Generic;
using System.Linq;
using System.Xml.XPath;
using NorleNo.Common.Base;

#endregion

namespace NorleNo.Common.Db.DeviceDb.Catalog
{
    /// <summary>
    /// Per-device copies of the architecture parameters and data-file names for the device's
    /// silicon revision.
    /// </summary>
    public class CyParameterStore
    {
        private Dictionary<string, string> m_parameters;
        private Dictionary<string, string> m_dataFiles;

        /*!
         * \brief Initialize parameters based on device.
         * The device must already be initialized via ICyDcServices.InitDevice.
         * 
         * This function copies the device's parameters and data files for its
         * silicon revision from the device's architecture data.
         *
         * \param device The device with which to initialize parameters.
         * \return True.
         */
        protected internal virtual bool Initialize(ICyDcDevice device)
        {
            CyDcSiliconRev rev = device.Revision;
            var archData = ((CyDcDevice)device).MiscArchData;
            // The maps are copied so that AddParameters changes only this store and not the shared
            // architecture data. The cast throws if the device is not a CyDcDevice.
            m_parameters = new Dictionary<string, string>(archData.Parameters[rev]);
            m_dataFiles = new Dictionary<string, string>(archData.DataFiles[rev]);

            return true;
        }

        /// <summary>
        /// A name that already exists makes Add throw. Entries added before it remain.
        /// </summary>
        protected void AddParameters(Dictionary<string,string> additionalParams)
        {
            foreach (var kv in additionalParams)
            {
                m_parameters.Add(kv.Key, kv.Value);
            }
        }

        /*!
         * \brief Get a specific parameter's value.
         *
         * \param name The parameter name.
         * \return The parameter value as a string.
         */
        protected string GetParameter(string name)
        {
            // Throws KeyNotFoundException for an unknown name. Use HasParameter first when the
            // name may be absent.
            return m_parameters[name];
        }

        /// <summary>
        /// Returns null when no file of that type is listed.
        /// </summary>
        protected string GetDataFile(string type)
        {
            string value;
            m_dataFiles.TryGetValue(type, out value);
            return value;
        }

        /*!
         * \brief Check if a parameter is supported.
         *
         * \param name The parameter name.
         * \return True if the parameter exists, false otherwise.
         */
        protected bool HasParameter(string name)
        {
            return m_parameters.ContainsKey(name);
        }

        /// <summary>
        /// Each processor gets the parameter named by name plus the processor's text if that
        /// exists, otherwise the plain name's value. For example, "Foo" with a processor whose text
        /// is "P1" checks "FooP1" first. The fallback is null when the plain name is absent too.
        /// </summary>
        protected Dictionary<CyDcProcessor,string> GetParameterProcessorType(ICyDcDevice device, string name)
        {
            string binvalue, value;
            m_parameters.TryGetValue(name, out binvalue);

            var dic = new Dictionary<CyDcProcessor, string>();
            foreach (CyDcProcessor p in device.HardwareDie.AllProcessors)
            {
                if (m_parameters.TryGetValue(name + p.ToString(), out value))
                {
                    dic[p] = value;
                }
                else
                {
                    dic.Add(p, binvalue);
                }
            }
            return dic;
        }
    }
}
