using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

using NorleNo.Common.Base;
using LanmeFen;

namespace NorleNo.Framework
{
    /// <summary>
    /// Collects the times of one run of the program (start, close, debug sessions per project)
    /// and queues them for the usage-data service when the program closes, following the
    /// reporting level the user chose.
    /// </summary>
    public class CyLaunchDataReporter
    {
        private const string QUEUE_TAG = "launch";
        private const string XML_VERSION = "1";
        private const string DATE_FORMAT = "yyyy-MM-dd HH:mm:ss";

        private readonly List<Tuple<DateTime, DateTime, Guid>> m_debuggerTimes = new List<Tuple<DateTime, DateTime, Guid>>();
        private readonly object m_lock = new object();

        /// <summary>UTC time the framework was created.</summary>
        public DateTime LaunchStTime { get; set; }

        /// <summary>UTC time the framework closed.</summary>
        public DateTime CloseTime { get; set; }

        /// <summary>Records one debug session of the project with the given data-reporter ID.</summary>
        public void AddToDebuggerTimes(DateTime start, DateTime end, Guid projectId)
        {
            lock (m_lock)
            {
                m_debuggerTimes.Add(Tuple.Create(start, end, projectId));
            }
        }

        /// <summary>
        /// Queues the launch packet; nothing is queued when reporting is off (level 0). Project IDs
        /// of the debug sessions are sent from level 1.
        /// </summary>
        public void ReportCollectedData()
        {
            if (CyApp.ReportingLevel < 1)
                return;

            var sw = new MemoryStream();
            using (XmlWriter writer = XmlWriter.Create(sw, new XmlWriterSettings { Indent = true, Encoding = new System.Text.UTF8Encoding(false) }))
            {
                writer.WriteStartDocument();
                writer.WriteStartElement("launch");
                writer.WriteAttributeString("version", XML_VERSION);
                CyApp app = CyApp.GetCurrentApp();
                if (app != null)
                {
                    writer.WriteElementString("creator_version", app.AppVersion.ToString() + " " + app.AppVersionText.Trim());
                }
                writer.WriteElementString("start", LaunchStTime.ToUniversalTime().ToString(DATE_FORMAT));
                writer.WriteElementString("close", CloseTime.ToUniversalTime().ToString(DATE_FORMAT));
                lock (m_lock)
                {
                    foreach (var session in m_debuggerTimes)
                    {
                        writer.WriteStartElement("debug");
                        writer.WriteAttributeString("prj_id", session.Item3.ToString());
                        writer.WriteAttributeString("start", session.Item1.ToUniversalTime().ToString(DATE_FORMAT));
                        writer.WriteAttributeString("end", session.Item2.ToUniversalTime().ToString(DATE_FORMAT));
                        writer.WriteEndElement();
                    }
                }
                writer.WriteEndElement();
            }
            CyDataTool.Queue(sw.ToArray(), QUEUE_TAG);
        }
    }
}
