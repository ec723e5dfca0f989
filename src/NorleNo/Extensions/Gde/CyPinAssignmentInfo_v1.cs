/*
 * Holds one pin's placement as a port number, a pin number within that port, and a lock flag; -1
 * in either number means there is no placement. ToString and FromString give a comma-separated
 * text form that round-trips. For example, (2, 5, true) becomes "2, 5, True" and parses back to an
 * equal value.
 */
using System;
using NorleNo.Extensions.Common;
using NorleNo.Extensions.Gde;
using System.Diagnostics.CodeAnalysis;
using System.Diagnostics;

namespace NorleNo.Extensions.Gde
{
    [DebuggerDisplay("P{PortNumber}[{PortPinNumber}] IsLocked={IsLocked}")]
    public class CyPinAssignmentInfo_v1 : IEquatable<CyPinAssignmentInfo_v1>
    {
        private int m_portNumber;
        private int m_portPinNumber;
        private bool m_isLocked;

        /// <summary>
        /// Unplaced and unlocked: both numbers are -1, so IsAssigned is false.
        /// </summary>
        public CyPinAssignmentInfo_v1()
            :this(-1,-1,false)
        {
        }

        public CyPinAssignmentInfo_v1(int portNumber, int portPinNumber, bool isLocked)
        {
            m_portNumber = portNumber;
            m_portPinNumber = portPinNumber;
            m_isLocked = isLocked;
        }

        public int PortNumber
        {
            get { return m_portNumber; }
        }

        public int PortPinNumber
        {
            get { return m_portPinNumber; }
        }

        public bool IsLocked
        {
            get { return m_isLocked; }
        }

        public bool IsAssigned
        {
            // Both numbers must be set, so a half-filled pair such as (2, -1) still counts as
            // unassigned.
            get { return PortNumber != -1 && PortPinNumber != -1; }
        }

        public bool Equals(CyPinAssignmentInfo_v1 other)
        {
            // Compares all three fields, so the same pin locked and unlocked is not equal.
            return other.m_isLocked == this.m_isLocked &&
                other.m_portNumber == this.m_portNumber &&
                other.m_portPinNumber == this.m_portPinNumber;
        }

        public override string ToString()
        {
            string retVal = String.Format("{0}, {1}, {2}", PortNumber.ToString(), PortPinNumber.ToString(), IsLocked.ToString());
            return retVal;
        }

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        public static CyPinAssignmentInfo_v1 FromString(string value)
        {
            CyPinAssignmentInfo_v1 retVal;
            try
            {
                // Empty pieces are dropped, so "2,,5,True" still yields three items, and each
                // piece is trimmed before parsing.
                String[] items = value.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                if (items.Length == 3)
                {
                    int portNumber = int.Parse(items[0].Trim());
                    int portPinNumber = int.Parse(items[1].Trim());
                    bool isLocked = bool.Parse(items[2].Trim());
                    retVal = new CyPinAssignmentInfo_v1(portNumber, portPinNumber, isLocked);
                }
                else
                {
                    retVal = null;
                }
                return retVal;
            }
            catch (Exception)
            {
                // A non-numeric port, a flag other than true or false, or a null input ends here
                // and gives null, just as a wrong item count does.
                retVal = null;
            }
            return retVal;
        }
    }
}
