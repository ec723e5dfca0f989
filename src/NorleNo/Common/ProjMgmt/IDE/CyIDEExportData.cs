using System;
using System.IO;
using System.Xml;
using System.Collections.Generic;
using System.Diagnostics;
using NorleNo.Common.Base;

namespace NorleNo.Common.ProjMgmt.IDE
{
    /// <summary>
    /// This class stores functions that are used to support the functionality
    /// of the CyIDEExportData class.
    /// </summary>
    internal class CyIdeExportDataUtils
    {
        internal static string BUILD = "BUILD";
        internal static string EXCLUDE = "EXCLUDE";
        internal static string STRICT = "STRICT";
        internal static string UNKNOWN = "UNKNOWN";

        public const int XmlVersion = 1;

        // The latest version of the export data XML
        public const Int32 XmlVersionOne = 1;

        public const string CreatorExport = "PrivoNoCreatorIdeExport";
        public const string Version = "Version";


        public const string Toolchains = "Toolchains";
        public const string Toolchain = "Toolchain";
        public const string Device = "Device";
        public const string Part = "Part";
        public const string Processor = "Processor";
        public const string DeviceID = "DeviceID";
        public const string Name = "Name";
        public const string Selected = "Selected";
        public const string Tools = "Tools";
        public const string Folder = "Folder";
        public const string File = "File";
        public const string Path = "Path";
        public const string BuildType = "BuildType";
        public const string Tool = "Tool";
        public const string Command = "Command";
        public const string Options = "Options";
        public const string Project = "Project";
        public const string LinkerFile = "LinkerFile";
        public const string SVDFile = "CMSIS_SVD_File";
        public const string DatasheetFile = "Datasheet";
        public const string Folders = "Folders";
        public const string Files = "Files";
        public const string Root = "Root";
        public const string ProjectType = "Type";
        public const string LinkerFiles = "LinkerFiles";

        /// <summary>
        /// Gets/sets the XML file path to be used in error messages
        /// </summary>
        internal static string XMLFilePath { get; set; }

        /// <summary>
        /// Attempts to read the specified attribute from the node.
        /// The out parameter value is only updated if the attribute exists
        /// and has a non-empty value, and only if canBeNull is false.
        /// If the attribute is missing a value or does not exist, then
        /// an error is reported. If canBeNull is false then the attribute
        /// must exist and have a non-empty value.
        /// </summary>
        /// <param name="node"></param>
        /// <param name="name"></param>
        /// <param name="value"></param>
        internal static bool ReadAttribute(XmlNode node, String name,
            out String value, bool canBeNull)
        {
            bool sts = true;
            value = String.Empty;
            if (node.Attributes[name] != null)
            {
                String attrVal = node.Attributes[name].Value;
                if (!String.IsNullOrEmpty(attrVal))
                {
                    value = node.Attributes[name].Value;
                }
                else if (!canBeNull)
                {
                    sts = false;
                    ReportError(name + " node is missing a value for the " + name + " attribute");
                }
            }
            else
            {
                sts = false;
                if (String.IsNullOrEmpty(value))
                {
                    ReportError(name + " node is missing a " + name + " attribute");
                }
            }
            return sts;
        }

        /// <summary>
        /// Converts the provided CyIDEExportFileBuildTypeEnum to the
        /// corresponding string that is written to the XML file.
        /// </summary>
        /// <param name="val">The value to convert</param>
        /// <returns>The converted value</returns>
        internal static string BuildTypeToString(CyIDEExportFileBuildTypeEnum val)
        {
            if (val == CyIDEExportFileBuildTypeEnum.BUILD)
            {
                return BUILD;
            }
            else if (val == CyIDEExportFileBuildTypeEnum.EXCLUDE)
            {
                return EXCLUDE;
            }
            else if (val == CyIDEExportFileBuildTypeEnum.STRICT)
            {
                return STRICT;
            }
            else
            {
                return UNKNOWN;
            }
        }

        /// <summary>
        /// Converts the provided string from the Build Type attribute in the
        /// XML to the enum value.
        /// </summary>
        /// <param name="val">The string to convert</param>
        /// <returns>The converted value</returns>
        internal static CyIDEExportFileBuildTypeEnum StringToBuildType(String val)
        {
            String buildType = val.ToUpper();
            if (buildType == BUILD)
            {
                return CyIDEExportFileBuildTypeEnum.BUILD;
            }
            else if (buildType == EXCLUDE)
            {
                return CyIDEExportFileBuildTypeEnum.EXCLUDE;
            }
            else if (buildType == STRICT)
            {
                return CyIDEExportFileBuildTypeEnum.STRICT;
            }
            else
            {
                return CyIDEExportFileBuildTypeEnum.UNKNOWN;
            }
        }

        /// <summary>
        /// Reports an XML validation error about the specified error.
        /// </summary>
        /// <param name="msg"></param>
        internal static void ReportError(String msg)
        {
            CyApp app = CyApp.GetCurrentApp();
            app.MessageManager.WriteLine("XML validation error in \"{0}\": {1}", XMLFilePath, msg);
        }

    }

    /// <summary>
    /// This class is used to store the data that will be written as XML when the IDE
    /// export feature is used.
    /// </summary>
    public class CyIdeExportData
    {
        /// <summary>
        /// Gets the device information for the IDE export
        /// </summary>
        public NorleNo.Common.ProjMgmt.IDE.CyIdeExportDataDevice Device { get; set; }
        
        /// <summary>
        /// Gets the project information for the IDE export.
        /// </summary>
        public NorleNo.Common.ProjMgmt.IDE.CyIdeExportDataProject Project { get; set; }

        /// <summary>
        /// Creates a new CyIdeExportData object with empty data.
        /// </summary>
        public CyIdeExportData()
        {
            Toolchains = new List<CyIdeExportDataToolchain>();
            Project = new CyIdeExportDataProject();
            Device = new CyIdeExportDataDevice();
        }

        public List<CyIdeExportDataToolchain> Toolchains;

        /// <summary>
        /// Compares the data of this instance to the data of the specified
        /// data instance to determine if all of the data is the same.
        /// </summary>
        /// <param name="that"></param>
        /// <returns></returns>
        public bool pvt_Equals(CyIdeExportData that)
        {
            bool rtn = true;
            rtn &= Device.pvt_Equals(that.Device);
            rtn &= Project.pvt_Equals(that.Project);
            if (rtn)
            {
                IList<CyIdeExportDataToolchain> toolchains = GetToolchains();
                IList<CyIdeExportDataToolchain> toolchains_that = that.GetToolchains();
                if (toolchains.Count != toolchains_that.Count)
                {
                    rtn = false;
                }
                else
                {
                    for (int i = 0; i < toolchains.Count; i++)
                    {
                        rtn &= toolchains[i].pvt_Equals(toolchains_that[i]);
                    }
                }
            }
            return rtn;
        }

        /// <summary>
        /// Adds the specified toolchain information
        /// </summary>
        /// <param name="tc"></param>
        public void AddToolchain(CyIdeExportDataToolchain tc)
        {
            Toolchains.Add(tc);
        }

        /// <summary>
        /// Returns the stored toolchain data
        /// </summary>
        /// <returns></returns>
        public IList<CyIdeExportDataToolchain> GetToolchains()
        {
            return Toolchains;
        }

        /// <summary>
        /// Writes the stored IDE export data to the specified XML writer.
        /// The file path is not written to the XML explicitly, but is stored
        /// internally in this class to be included in error messages.
        /// </summary>
        /// <param name="w"></param>
        /// <param name="filePath">The path of the file being written to</param>
        public void WriteXml(XmlWriter w, string filePath)
        {
            CyIdeExportDataUtils.XMLFilePath = filePath;

            w.WriteStartDocument();
            w.WriteComment("DO NOT EDIT. This document is generated by PrivoNo Creator design builds.");

            w.WriteStartElement(CyIdeExportDataUtils.CreatorExport);
            w.WriteAttributeString(CyIdeExportDataUtils.Version, CyIdeExportDataUtils.XmlVersionOne.ToString());

            Device.WriteXml(w);

            var toolchains = GetToolchains();
            w.WriteStartElement(CyIdeExportDataUtils.Toolchains);
            foreach (CyIdeExportDataToolchain tc in toolchains)
            {
                tc.WriteXml(w);
            }
            w.WriteEndElement();

            Project.WriteXml(w);

            w.WriteEndElement(); // CyIdeExportDataUtils.CreatorExport

            CyIdeExportDataUtils.XMLFilePath = "";
        }

        /// <summary>
        /// Reads the XML from the specified document into the internal
        /// data. A file is not loaded by this method, but the XML in
        /// the specified document object will be loaded into the object.
        /// </summary>
        /// <param name="doc"></param>
        internal bool ReadXml(XmlDocument doc)
        {
            bool sts = true;

            foreach (XmlNode rootNode in doc)
            {
                if (rootNode.Name == CyIdeExportDataUtils.CreatorExport)
                {
                    String versionStr = String.Empty;
                    bool attrExists = CyIdeExportDataUtils.ReadAttribute(rootNode,
                        CyIdeExportDataUtils.Version, out versionStr, false);
                    if (attrExists)
                    {
                        int version = -1;
                        try
                        {
                            version = Convert.ToInt32(versionStr);
                        }
                        catch (FormatException) { }
                        catch (OverflowException) { }
                        switch (version)
                        {
                            case 1:
                                sts &= ReadXml_v1(rootNode);
                                break;
                            default:
                                sts = false;
                                CyIdeExportDataUtils.ReportError("XML file contains an unsupported " +
                                    CyIdeExportDataUtils.Version + " attribute value: " + versionStr);
                                break;
                        }
                    }
                    else
                    {
                        sts = false;
                        CyIdeExportDataUtils.ReportError("XML file is missing the " +
                            CyIdeExportDataUtils.Version + " attribute");
                    }
                }
            }
            return sts;
        }

        /// <summary>
        /// Reads in the XML data for version 1 of the IDE export XML file.
        /// </summary>
        /// <param name="node">The root node of the XML document</param>
        private bool ReadXml_v1(XmlNode node)
        {
            bool sts = true;

            foreach (XmlNode child in node.ChildNodes)
            {
                switch (child.Name)
                {
                    case CyIdeExportDataUtils.Device:
                        sts &= Device.ReadXml_v1(child);
                        break;
                    case CyIdeExportDataUtils.Toolchains:
                        sts &= ReadXml_Toolchains_v1(child, this.Toolchains);
                        break;
                    case CyIdeExportDataUtils.Project:
                        sts &= Project.ReadXml_Project_v1(child);
                        break;
                    default:
                        sts = false;
                        break;
                }
            }
            return sts;
        }

        private bool ReadXml_Toolchains_v1(XmlNode node,
            IList<CyIdeExportDataToolchain> toolchains)
        {
            bool sts = true;
            foreach (XmlNode tcNode in node.ChildNodes)
            {
                switch (tcNode.Name)
                {
                    case CyIdeExportDataUtils.Toolchain:
                        var tc = new CyIdeExportDataToolchain();
                        bool tcSts = tc.ReadXml_v1(tcNode);
                        if (tcSts)
                        {
                            toolchains.Add(tc);
                        }
                        sts &= tcSts;
                        break;
                    default:
                        sts = false;
                        break;
                }
            }
            return sts;
        }
    }

    /// <summary>
    /// Stores the device specific information about the project.
    /// </summary>
    [DebuggerDisplay("Device Part={PartNumber} Processor={Processor}")]
    public class CyIdeExportDataDevice
    {
        /// <summary>
        /// Gets/sets the part number of the project
        /// </summary>
        public String PartNumber { get; set; }

        /// <summary>
        /// Gets/sets the processor of the project
        /// </summary>
        public String Processor { get; set; }

        /// <summary>
        /// Gets/sets the device identifier of the project
        /// </summary>
        public String DeviceID { get; set; }

        /// <summary>
        /// Initializes all values to empty strings. This constructor must
        /// be present even if all values will be set manually in code.
        /// </summary>
        public CyIdeExportDataDevice()
        {
            PartNumber = String.Empty;
            Processor = String.Empty;
            DeviceID = String.Empty;
        }

        /// <summary>
        /// Initializes this instance with the provided values
        /// </summary>
        /// <param name="part">The part number of the project</param>
        /// <param name="proc">The processor of the project</param>
        /// <param name="id">The device identifier</param>
        public CyIdeExportDataDevice(String part, String proc, String id)
        {
            this.PartNumber = part;
            this.Processor = proc;
            this.DeviceID = id;
        }

        public bool pvt_Equals(CyIdeExportDataDevice that)
        {
            return this.PartNumber.Equals(that.PartNumber)
                && this.Processor.Equals(that.Processor)
                && this.DeviceID.Equals(that.DeviceID);
        }

        internal void WriteXml(XmlWriter w)
        {
            w.WriteStartElement(CyIdeExportDataUtils.Device);
            w.WriteAttributeString(CyIdeExportDataUtils.Part, this.PartNumber);
            w.WriteAttributeString(CyIdeExportDataUtils.Processor, this.Processor);
            w.WriteAttributeString(CyIdeExportDataUtils.DeviceID, this.DeviceID);
            w.WriteEndElement(); // CyIdeExportDataUtils.Device
        }

        internal bool ReadXml_v1(XmlNode node)
        {
            bool sts = true;
            String tmp = String.Empty;

            bool exists = CyIdeExportDataUtils.ReadAttribute(node, CyIdeExportDataUtils.Processor,
                out tmp, false);
            if (exists) { this.Processor = tmp; }

            exists = CyIdeExportDataUtils.ReadAttribute(node, CyIdeExportDataUtils.Part, 
                out tmp, false);
            if (exists) { this.PartNumber = tmp; }

            exists = CyIdeExportDataUtils.ReadAttribute(node, CyIdeExportDataUtils.DeviceID,
                out tmp, false);
            if (exists) { this.DeviceID = tmp; }

            return sts;
        }
    }        

    /// <summary>
    /// This class stores the data associated with a Toolchain.
    /// </summary>
    [DebuggerDisplay("Name={Name} Selected={Selected}")]
    public class CyIdeExportDataToolchain
    {
        /// <summary>
        /// Gets/sets the name of this
        /// </summary>
        public String Name { get; set; }

        /// <summary>
        /// Gets/sets whether or not the Toolchain is selected in the design.
        /// </summary>
        public Boolean Selected { get; set; }

        // Allows us to manage the internal list of tools associated
        // with this instance.
        public List<CyIdeExportDataTool> Tools;

        /// <summary>
        /// Constructs a new CyIDEToolchain object with empty name
        /// and list of tools.
        /// </summary>
        public CyIdeExportDataToolchain()
        {
            Tools = new List<CyIdeExportDataTool>();
            Name = String.Empty;
            Selected = false;
        }

        /// <summary>
        /// Constructs a new CyIdeExportDataToolchain instance with the specified
        /// name and selected state.
        /// </summary>
        /// <param name="name">The name of the toolchain</param>
        /// <param name="sel">Select state of the toolchain</param>
        public CyIdeExportDataToolchain(String name, bool sel)
        {
            this.Name = name;
            this.Selected = sel;
            this.Tools = new List<CyIdeExportDataTool>();
        }

        /// <summary>
        /// Determines if all of the data in the provided object is the same.
        /// </summary>
        /// <param name="that"></param>
        /// <returns></returns>
        public bool pvt_Equals(CyIdeExportDataToolchain that)
        {
            bool rtn = this.Name.Equals(that.Name) && this.Selected.Equals(that.Selected);
            if (rtn)
            {
                IList<CyIdeExportDataTool> tools = GetTools();
                IList<CyIdeExportDataTool> tools_that = that.GetTools();
                if (tools.Count != tools_that.Count)
                {
                    rtn = false;
                }
                else
                {
                    for (int i = 0; i < tools.Count; i++)
                    {
                        rtn &= tools[i].pvt_Equals(tools_that[i]);
                    }
                }
            }
            return rtn;
        }

        /// <summary>
        /// Adds the specified tool information
        /// </summary>
        /// <param name="t"></param>
        public void AddTool(CyIdeExportDataTool t)
        {
            this.Tools.Add(t);
        }

        /// <summary>
        /// Returns the stored tool data
        /// </summary>
        /// <returns></returns>
        public IList<CyIdeExportDataTool> GetTools()
        {
            return this.Tools;
        }

        internal void WriteXml(XmlWriter w)
        {
            w.WriteStartElement(CyIdeExportDataUtils.Toolchain);
            w.WriteAttributeString(CyIdeExportDataUtils.Name, this.Name);
            w.WriteAttributeString(CyIdeExportDataUtils.Selected, this.Selected.ToString());

            var tools = GetTools();
            foreach (CyIdeExportDataTool t in tools)
            {
                t.WriteXml(w);
            }

            w.WriteEndElement(); // CyIdeExportDataUtils.Toolchain
        }

        internal bool ReadXml_v1(XmlNode node)
        {
            bool sts = true;
            String tmp = String.Empty;

            bool exists = CyIdeExportDataUtils.ReadAttribute(node, CyIdeExportDataUtils.Name,
                out tmp, false);
            if (exists) { this.Name = tmp; }

            exists = CyIdeExportDataUtils.ReadAttribute(node, CyIdeExportDataUtils.Selected,
                out tmp, false);
            if (exists)
            {
                this.Selected = (tmp.ToLower() == "true");
            }

            foreach (XmlNode toolNode in node.ChildNodes)
            {
                switch (toolNode.Name)
                {
                    case CyIdeExportDataUtils.Tool:
                        var td = new CyIdeExportDataTool();
                        bool toolSts = td.ReadXml_v1(toolNode);
                        if (toolSts) { this.AddTool(td); }
                        sts &= toolSts;
                        break;
                    default:
                        sts = false;
                        break;
                }
            }
            return sts;
        }

    }

    [DebuggerDisplay("Path={Path}")]
    public class CyIdeExportDataFile
    {
        private const char DELIMITER = ';';

        public string Path { get; set; }
        public CyIDEExportFileBuildTypeEnum BuildType { get; set; }
        public IList<string> Toolchains { get; set; }

        public CyIdeExportDataFile()
            : this(String.Empty, CyIDEExportFileBuildTypeEnum.UNKNOWN, new String[0])
        {
        }

        public CyIdeExportDataFile(string path, CyIDEExportFileBuildTypeEnum buildType, IList<string> toolchains)
        {
            Path = path;
            BuildType = buildType;
            Toolchains = toolchains;
        }

        public bool pvt_Equals(CyIdeExportDataFile that)
        {
            bool rtn = this.BuildType.Equals(that.BuildType) && this.Path.Equals(that.Path)
                && this.Toolchains.Count == that.Toolchains.Count;
            if (rtn)
            {
                for (int i = 0; i < this.Toolchains.Count; i++)
                {
                    rtn &= this.Toolchains[i] == that.Toolchains[i];
                }
            }
            return rtn;
        }

        internal void WriteXml(XmlWriter w)
        {
            w.WriteStartElement(CyIdeExportDataUtils.File);

            String str = CyIdeExportDataUtils.BuildTypeToString(this.BuildType);
            w.WriteAttributeString(CyIdeExportDataUtils.BuildType, str);
            w.WriteAttributeString(CyIdeExportDataUtils.Toolchain, string.Join(DELIMITER.ToString(), Toolchains));
            w.WriteString(this.Path);

            w.WriteEndElement(); // CyIdeExportDataUtils.File
        }

        internal bool ReadXml_v1(XmlNode node)
        {
            bool sts = true;
            string str = String.Empty;
            this.Path = node.InnerText;

            bool exists = CyIdeExportDataUtils.ReadAttribute(node, CyIdeExportDataUtils.BuildType,
                out str, false);
            if (exists)
            {
                this.BuildType = CyIdeExportDataUtils.StringToBuildType(str);
            }
            else
            {
                sts = false;
            }

            exists = CyIdeExportDataUtils.ReadAttribute(node, CyIdeExportDataUtils.Toolchain,
                out str, true);
            if (exists)
            {
                this.Toolchains = str.Split(new[] { DELIMITER }, StringSplitOptions.RemoveEmptyEntries);
            }
            else
            {
                sts = false;
            }

            return sts;
        }

        public override string ToString()
        {
            if (!String.IsNullOrEmpty(Path))
            {
                return System.IO.Path.GetFileName(Path);
            }
            else
            {
                return Path;
            }
        }
    }

    [DebuggerDisplay("Path={Path}")]
    public class CyIdeExportDataLinkerFile
    {
        public CyIdeExportDataLinkerFile()
        {
            Path = string.Empty;
            Toolchain = string.Empty;
        }

        public CyIdeExportDataLinkerFile(string path, string toolchain)
        {
            Path = path;
            Toolchain = toolchain;
        }

        public String Path { get; set; }
        public String Toolchain { get; set; }

        public bool pvt_Equals(CyIdeExportDataLinkerFile that)
        {
            return Path.Equals(that.Path) && Toolchain.Equals(that.Toolchain);
        }

        internal void WriteXml(XmlWriter w)
        {
            w.WriteStartElement(CyIdeExportDataUtils.LinkerFile);
            w.WriteAttributeString(CyIdeExportDataUtils.Toolchain, this.Toolchain);
            w.WriteString(Path);
            w.WriteEndElement(); // CyIdeExportDataUtils.LinkerFile
        }

        internal bool ReadXml_v1(XmlNode node)
        {
            bool sts = true;
            String attr = String.Empty;
            this.Path = node.InnerText;

            bool exists = CyIdeExportDataUtils.ReadAttribute(node, CyIdeExportDataUtils.Toolchain,
                out attr, true);
            if (exists)
            {
                this.Toolchain = attr;
            }
            else
            {
                sts = false;
            }

            return sts;
        }
    }

    [DebuggerDisplay("Name={Name}")]
    public class CyIdeExportDataTool
    {
        public CyIdeExportDataTool()
        {
            Name = string.Empty;
            Command = string.Empty;
            Options = string.Empty;
        }

        public CyIdeExportDataTool(string name, string command, string options)
        {
            Name = name;
            Command = command;
            Options = options;
        }

        public String Name { get; set; }
        public String Command { get; set; }
        public String Options { get; set; }

        public bool pvt_Equals(CyIdeExportDataTool that)
        {
            return Name.Equals(that.Name) && Command.Equals(that.Command)
                && Options.Equals(that.Options);
        }

        internal void WriteXml(XmlWriter w)
        {
            w.WriteStartElement(CyIdeExportDataUtils.Tool);
            w.WriteAttributeString(CyIdeExportDataUtils.Name, Name);
            w.WriteAttributeString(CyIdeExportDataUtils.Command, Command);
            w.WriteAttributeString(CyIdeExportDataUtils.Options, Options);
            w.WriteEndElement(); // CyIdeExportDataUtils.Tool
        }

        internal bool ReadXml_v1(XmlNode node)
        {
            bool sts = true;
            var value = String.Empty;

            bool exists = CyIdeExportDataUtils.ReadAttribute(node,
                CyIdeExportDataUtils.Name, out value, false);
            if (exists)
            {
                Name = value;
            }
            else
            {
                sts = false;
            }

            exists = CyIdeExportDataUtils.ReadAttribute(node,
                CyIdeExportDataUtils.Command, out value, true);
            if (exists)
            {
                Command = value;
            }
            else
            {
                sts = false;
            }

            exists = CyIdeExportDataUtils.ReadAttribute(node,
                CyIdeExportDataUtils.Options, out value, true);
            if (exists)
            {
                Options = value;
            }
            else
            {
                sts = false;
            }

            return sts;
        }
    }

    [DebuggerDisplay("Path={Path}")]
    public class CyIdeExportDataFolder
    {
        #region Properties

        public String Path { get; set; }
        public CyIDEExportFileBuildTypeEnum BuildType { get; set; }

        #endregion

        #region Constructors

        public CyIdeExportDataFolder()
        {
            Files = new List<CyIdeExportDataFile>();
            Path = "";
            BuildType = CyIDEExportFileBuildTypeEnum.UNKNOWN;
        }

        public CyIdeExportDataFolder(String path, CyIDEExportFileBuildTypeEnum buildType)
        {
            Files = new List<CyIdeExportDataFile>();
            this.Path = path;
            this.BuildType = buildType;
        }

        #endregion

        private List<CyIdeExportDataFile> Files;

        public void AddFile(CyIdeExportDataFile f)
        {
            Files.Add(f);
        }

        public IList<CyIdeExportDataFile> GetFiles()
        {
            return Files;
        }

        public bool pvt_Equals(CyIdeExportDataFolder that)
        {
            bool rtn = this.Path.Equals(that.Path)
                && this.BuildType.Equals(that.BuildType);
            if (rtn)
            {
                IList<CyIdeExportDataFile> theseFiles = GetFiles();
                IList<CyIdeExportDataFile> thoseFiles = that.GetFiles();
                if (theseFiles.Count != thoseFiles.Count)
                {
                    rtn = false;
                }
                else
                {
                    for (int i = 0; i < theseFiles.Count; i++)
                    {
                        rtn &= theseFiles[i].pvt_Equals(thoseFiles[i]);
                    }
                }
            }
            return rtn;
        }

        internal void WriteXml(XmlWriter w, String projPath)
        {
            w.WriteStartElement(CyIdeExportDataUtils.Folder);

            String str = CyIdeExportDataUtils.BuildTypeToString(this.BuildType);
            w.WriteAttributeString(CyIdeExportDataUtils.BuildType, str);
            w.WriteAttributeString(CyIdeExportDataUtils.Path, this.Path);

            w.WriteStartElement(CyIdeExportDataUtils.Files);
            w.WriteAttributeString(CyIdeExportDataUtils.Root, projPath);

            var files = GetFiles();
            foreach (CyIdeExportDataFile f in files)
            {
                f.WriteXml(w);
            }

            w.WriteEndElement(); // CyIdeExportDataUtils.Files
            w.WriteEndElement(); // CyIdeExportDataUtils.Folder
        }

        internal bool ReadXml_v1(XmlNode node)
        {
            bool sts = true;
            string attr = String.Empty;

            bool exists = CyIdeExportDataUtils.ReadAttribute(node, CyIdeExportDataUtils.BuildType,
                out attr, false);
            if (exists)
            {
                BuildType = CyIdeExportDataUtils.StringToBuildType(attr);
            }
            else
            {
                sts = false;
            }

            exists = CyIdeExportDataUtils.ReadAttribute(node, CyIdeExportDataUtils.Path,
                out attr, false);
            if (exists)
            {
                Path = attr;
            }
            else
            {
                sts = false;
            }

            foreach (XmlNode child in node.ChildNodes)
            {
                switch (child.Name)
                {
                    case CyIdeExportDataUtils.Files:
                        exists = CyIdeExportDataUtils.ReadAttribute(child,
                            CyIdeExportDataUtils.Root, out attr, false);
                        if (!exists)
                        {
                            sts = false;
                        }

                        sts &= ReadXml_ProjectFiles_v1(child, this);
                        break;
                    default:
                        sts = false;
                        break;
                }
            }
            return sts;
        }

        private bool ReadXml_ProjectFiles_v1(XmlNode node,
            CyIdeExportDataFolder folder)
        {
            bool sts = true;
            foreach (XmlNode child in node.ChildNodes)
            {
                switch (child.Name)
                {
                    case CyIdeExportDataUtils.File:
                        CyIdeExportDataFile CyIdeExportDataFile = new CyIdeExportDataFile();
                        bool tmp = CyIdeExportDataFile.ReadXml_v1(child);
                        if (tmp)
                        {
                            folder.AddFile(CyIdeExportDataFile);
                        }
                        sts &= tmp;
                        break;
                    default:
                        sts = false;
                        break;
                }
            }
            return sts;
        }
    }
}
