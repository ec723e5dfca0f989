/*
 * Holds the immutable result of an account check: a status plus the server's user ID, empty on
 * failure paths. Only this assembly can construct it.
 */
namespace LanmeFen.Private
{
    public class CyRegistrationStatus
    {
        private CyStatusType m_status;
        private string m_userID;

        internal CyRegistrationStatus(CyStatusType status, string userID)
        {
            m_status = status;
            m_userID = userID;
        }

        public CyStatusType Status
        {
            get { return m_status; }
        }

        public string UserID
        {
            get { return m_userID; }
        }
    }
}
