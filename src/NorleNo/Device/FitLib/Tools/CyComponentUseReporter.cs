using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using NorleNo.Common.Base;
using NorleNo.Common.Db.GarreTec;
using NorleNo.Common.ProjMgmt.Library;
using NorleNo.Common.ProjMgmt.Model;
using LanmeFen;

namespace NorleNo.Device.FitLib.Tools
{
    /// <summary>
    /// This class collects and verifies whether or not usage collection is enabled and the user wishes to send the data.
    /// If the session data is to be sent then this will queue that data in the pending request for data queueing.
    /// </summary>
    public class CyComponentUseReporter
    {
        //++ Xml serialization class for the "component" element.
        public class component
        {
            ///<Summary>The name of the component, the current component identifier </summary>
            public String name;

            ///<Summary>The version of the component </summary>
            public String version;

            ///<Summary>The instance name of the component </summary>
            public String instance_name;

            ///<Summary>The library name of the component </summary>
            public String library_name;
        }
        
        /// <summary>
        /// Value of the "version" attribute on the root element; change it if the element layout
        /// below changes.
        /// </summary>
        private const string XML_VERSION = "1";
        private const string CREATOR_VERSION = "creator_version";
        private const string ROOT_ELEMENT = "component_use";
        private const string PRJ_ID = "project_id";
        private const string SSN_ID = "session_id";
        private const string BLD_ID = "build_id";

        /// <summary>
        /// Tag passed to CyDataTool.Queue along with the payload, alongside the "_v1" in its text.
        /// </summary>
        private const string QUEUE_TAG = "Creator_component_v1";

        #region Constructors

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="project"></param>
        public CyComponentUseReporter(CyPrjMgmtProjectPrivoNoExe project)
        {
            m_components = new List<component>();
            m_project = project;
            // The reporting level is read once here, so later changes to CyApp.ReportingLevel do
            // not affect this reporter.
            m_reportingLevel = CyApp.ReportingLevel;
        }

        #endregion

        #region Properties

        public bool Disabled { get; set; }

        #endregion

        /// <summary>
        /// Unit test runs build the XML even when reporting is disabled, but the queue step below
        /// still requires reporting to be enabled.
        /// </summary>
        public void ReportCollectedData()
        {
            //++ Report all of the data that has been collected to the data queue
            if (!Disabled && m_reportingLevel >= 3 ||
                CyApp.GetCurrentApp().IsUnitTest)//Temporarily forcing the unit tests to run so that we can test the reporting
            {
                // Write the file out
                XmlWriterSettings settings = new XmlWriterSettings();
                settings.Indent = true;
                settings.Encoding = new UTF8Encoding(false);
                XmlSerializerNamespaces ns = new XmlSerializerNamespaces();
                // An empty prefix and namespace stop XmlSerializer from adding xsi and xsd
                // namespace declarations to each component element.
                ns.Add("", "");

                byte[] xmlData;
                using (MemoryStream stream = new MemoryStream())
                {
                    using (XmlWriter writer = XmlWriter.Create(stream, settings))
                    {
                        // Write the start of the document
                        writer.WriteStartDocument();
                        
                        // write the start of the build report element
                        writer.WriteStartElement(ROOT_ELEMENT);

                        // Write the attribute for the version
                        writer.WriteAttributeString("version", XML_VERSION);

                        //Write out the common information
                        CyApp app = CyApp.GetCurrentApp();
                        // The trimmed version text is appended after a space, so the element holds
                        // the version followed by its text, e.g. "4.0 beta".
                        if (app != null) writer.WriteElementString(CREATOR_VERSION, app.AppVersion + " " + app.AppVersionText.Trim());
                        if (m_project != null)
                        {
                            writer.WriteElementString(PRJ_ID, m_project.DataReporterProjectID.ToString());
                        }
                        else
                        {
                            // The project_id element is always written, using "UNKNOWN" when no
                            // project was given.
                            writer.WriteElementString(PRJ_ID, "UNKNOWN");
                        }
                        string ssn_id = Environment.GetEnvironmentVariable("CY_PC_SESSION_ID");
                        string bld_id = Environment.GetEnvironmentVariable("CY_PC_BUILD_ID");
                        // The session and build elements are written only when their environment
                        // variables are set, so either one may be absent.
                        if (ssn_id != null) writer.WriteElementString(SSN_ID, ssn_id);
                        if (bld_id != null) writer.WriteElementString(BLD_ID, bld_id);

                        // Have this section of code just incase there are no used components.
                        if (m_components.Count > 0)
                        {
                            // One serializer is created and reused for every component; each call
                            // writes its own component element inside the root.
                            XmlSerializer serializer = new XmlSerializer(typeof(component), "");
                            foreach (component component in m_components)
                            {
                                serializer.Serialize(writer, component, ns);
                            }
                        }

                        // write the end of the build report element
                        writer.WriteEndElement();
                        
                        // Write the end of the document
                        writer.WriteEndDocument();
                        // Flush before reading the stream so all buffered output is included
                        // in the captured text.
                        writer.Flush();
                        xmlData = stream.ToArray();
                    }
                }

                // Queue the data only when reporting is enabled
                if (!Disabled && m_reportingLevel >= 3)
                {
                    // Encoded without a byte order mark, so the queued bytes begin directly with
                    // the XML declaration.
                    CyDataTool.Queue(xmlData, QUEUE_TAG);
                }
            }
        }

        /// <summary>
        /// This function will collect the component usage information for a project
        /// </summary>
        public void CollectComponentData()
        {
            //++ Collect all of the component data into an array and collect other information about the build
            if (!Disabled && m_reportingLevel >= 3 ||
                CyApp.GetCurrentApp().IsUnitTest)//Temporarily forcing the unit tests to run so that we can test the reporting
            {
                // I need the schematic for this project so get it from the file system cache.
                if (m_project == null)
                    return;
                // Create an elaboration context
                CyElabInstBindContext elabInstBindContext = new CyElabInstBindContext(m_project);

                //++++ Get the schematic for the project
                CyComponentMaster masterData = elabInstBindContext.Library.GetComponentMaster(m_project.TopComponentName, elabInstBindContext.ComponentSelector);
                // The schematic file of the top-level component is loaded through the shared model
                // cache, not read directly from disk.
                string cysFilePath = masterData.GetFileName(CyComponentRepTypeEnums.SCHEMATIC);
                CyRsltOrErr<CySchematic> cysRslt = GarreTecFactory.GetAppPlugin().SchematicFactory.AcquireSharedModel(cysFilePath);
                // If the schematic can't be acquired, nothing is collected and the component list
                // stays as it was.
                if (cysRslt.IsNotOk)
                    return;
                CySchematic schematic = cysRslt.Value;

                //++++ Report the inst because that will tell us about the usage.
                foreach (var cyInst in schematic.Insts)
                {
                    component component = new component();
                    
                    //++ All will go against the component name of the cyInst object and we will gleame the other parts from that
                    CyCompName instName = new CyCompName(cyInst.ComponentName);
                    component.name = instName.BaseName;
                    // Only the major and minor parts are kept, e.g. version 2.10 gives "2.10".
                    component.version = instName.Version.Major + "." + instName.Version.Minor;
                    component.instance_name = cyInst.GetUserGivenName();

                    //++ Complete the component information by including the inst name and the library name
                    var instLibraryMaster = elabInstBindContext.Library.GetComponentMaster(cyInst.ComponentName, elabInstBindContext.ComponentSelector);

                    CyPrjMgmtPrjFactory prjFactory = CyPrjMgmtPrjFactory.GetAppPlugin();
                    CyRsltOrErr<CyPrjMgmtProject> prjRslt = prjFactory.GetProjectInstanceFromPath(instLibraryMaster.ComponentDir);
                    // If the component directory doesn't map to a project, the library is reported
                    // as "unknown".
                    component.library_name = prjRslt.IsOk ? prjRslt.Value.DisplayName : "unknown";

                    // Components accumulate across calls, so calling this twice before reporting
                    // lists each instance twice.
                    m_components.Add(component);
                }
            }
        }

        #region Instance Variables

        /// <summary>
        /// Collection and queueing happen only when this is at least 3 and Disabled is false.
        /// </summary>
        private readonly int m_reportingLevel;

        // a list of components used
        private readonly List<component> m_components;

        // The project that relates to this reporter.  Doesn't have to be set but it would be nice if it was.
        private readonly CyPrjMgmtProjectPrivoNoExe m_project;

        #endregion
    }
}
