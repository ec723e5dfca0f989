/*
 * Loads the timing parameters for one operating condition from an XML stream. The first Condition
 * element under the Timing_Parameters root whose name matches the requested condition is selected;
 * when no condition is given, the root's default attribute names it. The condition is then re-read
 * in full from that element, and the factory builds the per-block delay tables into Parameters.
 * Callers then fetch a block's typed table with GetParamDict.
 */
using System.IO;
using System.Xml;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;

using NorleNo.Common.Base;

namespace NorleNo.Device.FitLib.Tools.TimingAnalyzer
{
    public class CyStaTimingInfo
    {
        /// <summary>Conversion factor: megahertz / terahertz</summary>
        public const double THZ_TO_MHZ = 1000000d;
        /// <summary>Conversion factor: megahertz / gigahertz</summary>
        public const double GHZ_TO_MHZ = 1000d;
        /// <summary>Conversion factor: nanoseconds / femtoseconds</summary>
        public const double FS_TO_NS = 1d / 1000000d;

        /// <summary>Minimum non-zero period</summary>
        public const double MIN_NONZERO_PERIOD = FS_TO_NS;

        /// <summary>The parameters loaded in LoadTiming().</summary>
        public IDictionary<string, IDictionary> Parameters {
            get; private set;
        }

        public CyStaCondition Condition {
            get; private set;
        }

        /// <summary>
        /// When several Condition elements match, the first one is used. Condition is replaced by
        /// an instance read from the element, so it carries the voltages, temperature and display
        /// values.
        /// </summary>
        public CyErr LoadTiming(Stream xmlStream, CyStaCondition condition, CyStaParamFactory factory) 
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(xmlStream);
            XmlNode matchedNode = null;
            string defaultCond = doc.DocumentElement.GetAttribute("default");
            if(condition == null && !string.IsNullOrEmpty(defaultCond)) {
                condition = new CyStaCondition(defaultCond);
            }
            foreach (XmlNode node in doc["Timing_Parameters"].ChildNodes) {
                if (node.NodeType == XmlNodeType.Element && node.Name == "Condition") {
                    XmlElement el = node as XmlElement;
                    if (condition.IsMatch(el)) {
                        matchedNode = el;
                        Condition = new CyStaCondition(el);
                        break;
                    }
                }
            }
            if(matchedNode == null) {
                // On no match, the previous Parameters value is left as it was.
                return new CyErr("No match for condition \"{0}\" in parameter file", condition);
            }

            CyErr err;
            // Parameters can be null with an Ok error when the condition has no blocks and no
            // resolvable scale chain.
            Parameters = factory.LoadParamDictionary(matchedNode, out err);
            return err;
        }

        /// <summary>
        /// Needs Parameters to be set first. The result is null when the block is absent or when U
        /// is not the block's key type, because the as cast fails.
        /// </summary>
        public IDictionary<U, CyStaDelay> GetParamDict<U>(string block)
        {
            IDictionary dict;
            Parameters.TryGetValue(block, out dict);
            return dict as IDictionary<U, CyStaDelay>;
        }

        /// <summary>
        /// Allowed only in unit-test mode. It creates the dictionary on first use, and adding the
        /// same block twice throws.
        /// </summary>
        internal void Test_Add(string block, IDictionary dict) {
            Trace.Assert(CyApp.Current.IsUnitTest);
            if (Parameters == null) {
                Parameters = new Dictionary<string, IDictionary>();  
            }
            Parameters.Add(block, dict);
        }
    }
}
