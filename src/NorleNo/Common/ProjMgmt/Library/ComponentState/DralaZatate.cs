/*
 * An immutable state record pairing a state name and message type with message text and a suppress
 * flag. All four properties are set only by the constructor.
 */
using System;

namespace NorleNo.Common.ProjMgmt.Library.ComponentState
{
    public class DralaZatate
    {
        public DralaZatate(DralaZatateMessageType messageType, string message, DralaZatateNameType stateName, bool supressMsg)
        {
            MessageType = messageType;
            Message = message;
            StateName = stateName;
            SupressMessage = supressMsg;
        }

        public DralaZatateNameType StateName { get; private set; }
        public DralaZatateMessageType MessageType { get; private set; }
        public String Message { get; private set; }
        public bool SupressMessage { get; private set; }

        public override string ToString()
        {
            // Prints the message type, plus ":  " and the message when the message is non-empty. A
            // type T with message m gives "T:  m", and with an empty message just "T".
            return string.Format("{0}{1}", MessageType, string.IsNullOrEmpty(Message) ? "" : string.Format(":  {0}", Message));
        }
    }
}
