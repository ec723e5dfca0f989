using System;
using System.Linq;

namespace NorleNo.JalneMex
{
    /// <summary>
    /// Object created when designer has a message. The object contains data about the message and 
    /// a way to send a response back to the designer.
    /// </summary>
    public class CyAutoStsMsgInfo : CyAutoMarshalByRefObject
    {
        /// <summary>
        /// A unique module string that identifies this module.
        /// </summary>
        public string MessageModule { get; private set; }
        /// <summary>
        /// A unique identifier that identifies this message.
        /// </summary>
        public string MessageID { get; private set; }
        /// <summary>
        /// Description of the message.
        /// </summary>
        public string Description { get; private set; }
        /// <summary>
        /// Detailed description of the message.
        /// </summary>
        public string Details { get; private set; }
        /// <summary>
        /// Type of the response from the automation plugin.
        /// 
        /// If this message is for informational purposes then the response type would be None.
        /// </summary>
        public CyAutoStsMsgResponseType ResponseType { get; private set; }
        /// <summary>
        /// Constructor for creating a message object.
        /// </summary>
        /// <param name="msgModule">Id of the module</param>
        /// <param name="msgID">Message Id</param>
        /// <param name="desc">Brief description of the message</param>
        /// <param name="details">Detailed description of the message.</param>
        /// <param name="respType">Response type of the message.</param>
        public CyAutoStsMsgInfo(string msgModule, string msgID, string desc, string details, CyAutoStsMsgResponseType respType)
        {
            // All values are set once here; the private setters keep the message fixed after
            // construction.
            MessageModule = msgModule;
            MessageID = msgID;
            Description = desc;
            Details = details;
            // A response type of None means the message is informational only.
            ResponseType = respType;
        }
    }
}
