/*
 * Reads a table of extra command-line flags, grouped by toolchain and then by tool, from an XML
 * data file and answers lookups against it. Load opens the file and may check it against an
 * installed schema. It then walks the Toolchain, Tool and Setting elements into a two-level
 * dictionary, which the constructor stores. GetFlags reads that dictionary by toolchain name and
 * tool name. Load never throws: any failure comes back as an error result instead.
 */
#region

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Schema;
using NorleNo.Common.Base;

#endregion

namespace NorleNo.Common.Db.DeviceDb.Catalog
{
    public class CyAdditionalToolChainFlags
    {
        /// <summary>
        /// The outer key is the toolchain name and the inner key is the tool name; the value holds
        /// the flags in document order. A tool with no Setting is never stored, and neither is a
        /// toolchain with no stored tool.
        /// </summary>
        private Dictionary<string, Dictionary<string, List<string>>> AdditionalFlags;

        public CyAdditionalToolChainFlags(Dictionary<string, Dictionary<string, List<string>>> flags)
        {
            AdditionalFlags = flags;
        }

        public static CyRsltOrErr<CyAdditionalToolChainFlags> Load(string file)
        {
            try
            {
                using (Stream stream = CyDcDeviceParams.OpenCyDataFileStream(file))
                {
                    var doc = new XmlDocument();
                    doc.XmlResolver = null;
                    doc.Load(stream);

                    var nsmgr = new XmlNamespaceManager(doc.NameTable);
                    nsmgr.AddNamespace("ns", "http://galdenia.com/xsd/ToolchainFlags");

                    // Schema checking runs only when an application instance exists; without one
                    // the document is parsed unvalidated. Each validation message is appended with
                    // no separator, and any message at all turns the whole load into an error.
                    if (CyApp.Current != null)
                    {
                        StringBuilder errs = new StringBuilder();
                        string dtdLocation = Path.Combine(CyApp.Current.InstallLocation, "dtd", "toolchainflags.xsd");
                        doc.Schemas.Add("http://galdenia.com/xsd/ToolchainFlags", dtdLocation);
                        doc.Validate((s, e) => { errs.Append("Validation error: " + e.Message); });
                        if (errs.Length > 0)
                        {
                            return new CyRsltOrErr<CyAdditionalToolChainFlags>(new CyErr(errs.ToString()));
                        }
                    }

                    var allFlags = new Dictionary<string, Dictionary<string, List<string>>>();
                    // Element names must be in the namespace bound to the ns prefix above;
                    // unqualified elements match nothing and yield an empty table.
                    foreach (XmlNode chainNode in doc.SelectNodes("/ns:Settings/ns:Toolchain", nsmgr))
                    {
                        var tools = new Dictionary<string, List<string>>();
                        XmlAttribute chainName = chainNode.Attributes["name"];
                        foreach (XmlNode toolNode in chainNode.SelectNodes("ns:Tool", nsmgr))
                        {
                            var flags = new List<string>();
                            XmlAttribute toolName = toolNode.Attributes["name"];
                            foreach (XmlNode flagNode in toolNode.SelectNodes("ns:Setting", nsmgr))
                            {
                                XmlAttribute flag = flagNode.Attributes["value"];
                                flags.Add(flag.Value);
                            }
                            if (flags.Count > 0)
                            {
                                // A repeated tool name within one toolchain makes Add throw, and
                                // so does a repeated toolchain name below; the catch turns this
                                // into an error result. A missing name or value attribute fails
                                // the same way.
                                tools.Add(toolName.Value, flags);
                            }
                        }
                        if (tools.Count > 0)
                        {
                            allFlags.Add(chainName.Value, tools);
                        }
                    }

                    return new CyRsltOrErr<CyAdditionalToolChainFlags>(new CyAdditionalToolChainFlags(allFlags));
                }
            }
            catch (Exception e)
            {
                return new CyRsltOrErr<CyAdditionalToolChainFlags>(new CyErr(e));
            }
        }

        /// <summary>
        /// An unknown toolchain or tool gives a fresh empty list. A hit returns the stored list
        /// itself, so a caller that modifies it changes what later calls see.
        /// </summary>
        public List<string> GetFlags(string toolChain, string tool)
        {
            var flags = new List<string>();
            if (AdditionalFlags.ContainsKey(toolChain) && AdditionalFlags[toolChain].ContainsKey(tool))
            {
                flags = AdditionalFlags[toolChain][tool];
            }
            return flags;
        }
    }
}
