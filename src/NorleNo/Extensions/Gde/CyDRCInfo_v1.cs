using System;
using System.Collections.Generic;

namespace NorleNo.Extensions.Gde
{
    /// <summary>
    /// Rule Checker Info v1
    /// </summary>
    public class CyDRCInfo_v1
    {
        #region Member Variables
        private CyDRCType_v1 m_type;
        private string m_msg;
        private IEnumerable<string> m_origin;
        private Boolean m_includeComponetUpdateToolInOrigin;
        #endregion

        #region Public Properties
        /// <summary>
        /// Origin of PrivoNo Designer Errors
        /// </summary>
        public IEnumerable<string> Origin { get { return m_origin; } }
        
        /// <summary>
        /// Should the rule checker include the component
        /// update tool in the list of origins when adding 
        /// the error to the list
        /// </summary>
        public bool IncludeComponentUpdateToolInOrigin { get { return m_includeComponetUpdateToolInOrigin; } }
        /// <summary>
        /// Error/Warning/Info Type
        /// </summary>
        public CyDRCType_v1 Type { get { return m_type; } }
        /// <summary>
        /// Error/Warning/Info Message
        /// </summary>
        public string Message { get { return m_msg; } }
        #endregion

        #region Constructors
        /// <summary>
        /// Rule Checker Info Constructor
        /// </summary>
        /// <param name="type">Info Type</param>
        /// <param name="message">Info Message</param>
        public CyDRCInfo_v1(CyDRCType_v1 type, string message)
            :this(type, message, new string[0])
        {
        }

        /// <summary>
        /// Rule Checker Info Constructor
        /// </summary>
        /// <param name="type">Info Type</param>
        /// <param name="message">Info Message</param>
        /// <param name="origin">Originating Contributor</param>
        public CyDRCInfo_v1(CyDRCType_v1 type, string message, IEnumerable<string> origin)
            :this(type, message, origin, false)
        {
        }

        /// <summary>
        /// Rule Checker Info Constructor
        /// </summary>
        /// <param name="type">Info Type</param>
        /// <param name="message">Info Message</param>
        /// <param name="origin">Originating Contributor</param>
        /// <param name="includeComponetUpdateToolInOrigin">Should the rule checker include the component
        /// update tool in the list of origins when adding 
        /// the error to the list</param>
        public CyDRCInfo_v1(CyDRCType_v1 type, string message, IEnumerable<string> origin, bool includeComponetUpdateToolInOrigin)
        {
            m_type = type;
            m_msg = message;
            // Copies the origin list so later changes to the caller's collection do not affect
            // this message. A null origin throws ArgumentNullException.
            List<String> originList = new List<string>(origin);
            m_origin = originList;
            m_includeComponetUpdateToolInOrigin = includeComponetUpdateToolInOrigin;
        }
        #endregion

        #region CyDRCType_v1
        /// <summary>
        /// Rule Checker Error/Warning Types
        /// </summary>
        public enum CyDRCType_v1 : int
        {
            /// <summary>
            /// Error
            /// </summary>
            Error = 0,
            /// <summary>
            /// Warning
            /// </summary>
            Warning = 1,
            /// <summary>
            /// Info
            /// </summary>
            Info = 2
        }
        #endregion
    }
}
