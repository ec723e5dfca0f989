/*
 * Writes an error entry to the Windows Application event log under a source named after the
 * running application's product name, registering that source first if it is missing. A
 * SecurityException from checking or creating the source is swallowed; other exceptions reach the
 * caller.
 */
using System.Diagnostics;
using System.Security;
using System.Windows.Forms;
using LanmeFen.Private;

namespace LanmeFen
{
    public static class CyUtils
    {
        public static void LogError(string message)
        {
            string eventSource = Application.ProductName;
            string logName = "Application";
            string eventMessage = message;

            try
            {
                if (!EventLog.SourceExists(eventSource))
                {
                    EventLog.CreateEventSource(eventSource, logName);
                }

                EventLog.WriteEntry(eventSource, eventMessage, EventLogEntryType.Error, 0);

            }
            catch (SecurityException)
            {
                // Do nothing
            }
        }
    }
}
