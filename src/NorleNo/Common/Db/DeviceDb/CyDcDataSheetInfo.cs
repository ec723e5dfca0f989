/*
 * Reads a datasheet XML file into an immutable CyDcDataSheetInfo. Overview and ClockInfo become
 * string trees built recursively from "value" attributes. The two clock image paths are resolved
 * against the plugin's device data directory, and the TRM URLs are chosen by the device's
 * marketing series. Parse is the only code that calls the private constructor; any failure is
 * reported to the current app's message manager, and Parse then returns null.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using NorleNo.Common.Base;
using NorleNo.Common.Db.DeviceDb.Catalog;

namespace NorleNo.Common.Db.DeviceDb
{
    public class CyDcDataSheetInfo
    {
        /// <summary>
        /// A plain value-plus-children node; Children is stored by reference, not copied.
        /// </summary>
        public class Tree<T>
        {
            public readonly T Value;
            public readonly IList<Tree<T>> Children;
            public Tree(T value, IList<Tree<T>> children)
            {
                Value = value;
                Children = children;
            }
        }
        public readonly Tree<string> Overview;
        public readonly Tree<string> ClockInfo;
        public readonly string SystemClockImagePath;
        public readonly string LocalClockImagePath;
        public readonly string BusClockName;
        public readonly string TrmUrl;
        public readonly string TrmUrlRegisters;
        public readonly string PDLUrl;
        /// <summary>
        /// Private, so instances come only from Parse.
        /// </summary>
        private CyDcDataSheetInfo(Tree<string> overview, Tree<string> clockInfo,
            string systemClockImagePath,
            string localClockImagePath,
            string trmUrl,
            string trmUrlRegs,
            string busClockName,
            string pdlUrl)
        {
            Overview = overview;
            ClockInfo = clockInfo;
            SystemClockImagePath = systemClockImagePath;
            LocalClockImagePath = localClockImagePath;
            TrmUrl = trmUrl;
            TrmUrlRegisters = trmUrlRegs;
            BusClockName = busClockName;
            PDLUrl = pdlUrl;
        }

        /// <summary>
        /// Returns null after reporting a message on any failure, including a missing required
        /// element or "value" attribute, since every such access below throws.
        /// </summary>
        internal static CyDcDataSheetInfo Parse(string xmlFile, ICyDcDevice device)
        {
            // The single try covers opening, loading and every element access, so any I/O, XML or
            // missing-node error ends in the catch below.
            try
            {
                // use OpenCyDataFileStream instead of simple Open
                using (var stream = CyDcDeviceParams.OpenCyDataFileStream(xmlFile))
                {
                    var doc = new XmlDocument();
                    doc.Load(stream);
                    var node = doc.SelectSingleNode("/Datasheet");
                    var overviewNode = node.SelectSingleNode("Overview");
                    var overview = ReadTree(overviewNode);
                    var clockNode = node.SelectSingleNode("ClockInfo");
                    var clockInfo = ReadTree(clockNode);
                    var systemClockFileNode = node.SelectSingleNode("SystemClockFile");
                    // Path.Combine joins the device data directory with the attribute value, e.g.
                    // "clk.png" becomes that directory plus "clk.png"; if the value is a rooted
                    // path, Path.Combine returns it unchanged.
                    var systemClockImagePath = Path.Combine(CyDcPlugin.GetAppPlugin().DeviceDataPath.ToString(), systemClockFileNode.Attributes["value"].Value);
                    var localClockFileNode = node.SelectSingleNode("LocalClockFile");
                    var localClockImagePath = Path.Combine(CyDcPlugin.GetAppPlugin().DeviceDataPath.ToString(), localClockFileNode.Attributes["value"].Value);
                    // Stays empty when no TrmUrl element is selected.
                    string trmUrl = string.Empty;
                    var trmNodeList = node.SelectNodes("TrmUrl");
                    // Each selected node overwrites the earlier choice: a lone untagged node is
                    // taken, and a node whose series equals the device's series replaces whatever
                    // was chosen before it. With tagged nodes for series S1 and S2 and a device in
                    // S2, the S2 node's value is kept.
                    foreach (XmlNode trmNode in trmNodeList)
                    {
                        XmlAttribute ser = trmNode.Attributes["series"];
                        // there is only one trmnode when series is null
                        // otherwise find the matching one or use the first one if we are finding multiple trmnodes
                        if (ser == null && string.IsNullOrEmpty(trmUrl) || device.MarketingSeries.Name == ser.Value)
                        {
                            trmUrl = trmNode.Attributes["value"].Value;
                        }
                    }
                    // Stays empty when no TrmUrlRegisters element is selected.
                    var trmRegistersUrl = string.Empty;
                    var trmRegisterNodes = node.SelectNodes("TrmUrlRegisters");
                    foreach (XmlNode trmRegisterNode in trmRegisterNodes)
                    {
                        var ser = trmRegisterNode.Attributes["series"];
                        // Same selection rule as for the TRM URL above.
                        if (ser == null && string.IsNullOrEmpty(trmRegistersUrl) || device.MarketingSeries.Name == ser.Value)
                        {
                            trmRegistersUrl = trmRegisterNode.Attributes["value"].Value;
                        }
                    }
                    // The CpuClockName element supplies the BusClockName field.
                    var busClockNode = node.SelectSingleNode("CpuClockName");
                    var busClockName = busClockNode.Attributes["value"].Value;
                    var pdlUrlNode = node.SelectSingleNode("PDLUrl");
                    var pdlUrl = pdlUrlNode.Attributes["value"].Value;
                    return new CyDcDataSheetInfo(overview, clockInfo, systemClockImagePath, localClockImagePath, trmUrl, trmRegistersUrl, busClockName, pdlUrl);
                }
            }
            catch (Exception ex)
            {
                var app = CyApp.GetCurrentApp();
                ddb.DataFileParseError(app.MessageManager, string.Format("File: {0} Error: {1}", xmlFile, ex.Message));
            }
            return null;
        }

        /// <summary>
        /// Every node in the subtree, text and comments included, must have a "value" attribute or
        /// this throws.
        /// </summary>
        private static Tree<string> ReadTree(XmlNode node)
        {
            var children = new List<Tree<string>>();
            // The node is created before its children are read, and filling the same list
            // afterwards still shows up in Children because the list is held by reference. The
            // recursion goes as deep as the XML nesting.
            var tree = new Tree<string>(node.Attributes["value"].Value, children);
            foreach (XmlNode child in node.ChildNodes)
            {
                children.Add(ReadTree(child));
            }
            return tree;
        }
    }
}
