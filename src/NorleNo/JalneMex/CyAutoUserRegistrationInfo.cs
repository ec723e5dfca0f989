using System;
using System.Linq;

namespace NorleNo.JalneMex
{
    /// <summary>
    /// User Credentials Object to accompany the ICyAutoDataCollectionService during messaging.
    /// </summary>
    public class CyAutoUserRegistrationInfo : MarshalByRefObject
    {
        /// <summary>
        /// Is data collection in use by the user.  Populated during the instatiation of the object.
        /// </summary>
        public bool DataCollectionEnabled { get { return m_dataCollectionEnabled; } }
        /// <summary>
        /// The User ID.  Populated during the instatiation of the object.
        /// </summary>
        public string UserID { get { return m_userID; } }
        /// <summary>
        /// The User's password.  Populated during the instatiation of the object.
        /// </summary>
        public string Password { get { return m_passwd; } }
        /// <summary>
        /// The reporting level.  Populated during the instatiation of the object.
        /// </summary>
        public CyAutoReportingLevel ReportingLevel { get { return m_reportingLevel; } }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="userID">The ID of the user registering with a Vendor Data Collection tool.</param>
        /// <param name="passwd">The password of the user.</param>
        public CyAutoUserRegistrationInfo(string userID, string passwd)
            : this(userID, passwd, CyAutoReportingLevel.NONE)
        {
            // m_reportingLevel set below.
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="userID">The ID of the user registering with a Vendor Data Collection tool.</param>
        /// <param name="passwd">The password of the user.</param>
        /// <param name="reportingLevel">Reporting levels for crash reporting or full reporting of messages with vendor</param>
        public CyAutoUserRegistrationInfo(string userID, string passwd, CyAutoReportingLevel reportingLevel)
        {
            // Values are stored as given, with no validation of the ID or password.
            m_userID = userID;
            m_passwd = passwd;
            // The reporting level decides whether data collection is on; NONE leaves it off.
            m_reportingLevel = reportingLevel;

            // Bug 3679.
            // We now assume that if "reportingLevel" is something other than NONE it means that the user is opted-in from data collection.
            //
            if (m_reportingLevel != CyAutoReportingLevel.NONE)
                m_dataCollectionEnabled = true;
        }

        /// <summary>
        /// Internal member variables.
        /// </summary>
        private string m_userID;
        /// <summary>
        /// The password is held in a plain string and returned as is by the Password property.
        /// </summary>
        private string m_passwd;
        /// <summary>
        /// Stays false unless the reporting level is other than NONE.
        /// </summary>
        private bool m_dataCollectionEnabled;
        private CyAutoReportingLevel m_reportingLevel;

        /// <summary>
        /// MarshalByRef override.
        /// </summary>
        /// <returns>NULL</returns>
        public override object InitializeLifetimeService()
        {     
            // Life-time of this object is completely dependent on the client since it is not expected
            // to make remoting channel calls through this remoted or/and serialized object.
            return null;
        }
    }
}
