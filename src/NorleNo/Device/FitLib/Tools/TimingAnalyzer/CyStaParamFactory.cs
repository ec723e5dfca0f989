/*
 * Builds the delay tables for one Condition element of a timing parameters file. The result maps
 * each block type name to a dictionary from that block's delay key to a CyStaDelay. Subclasses
 * supply the block names and each block's key type. SetupDict first creates an empty typed
 * dictionary for every block, and LoadBlock then fills it from the Block children. A condition
 * with no Block elements but a Scale element reuses a sibling condition's data, multiplied by the
 * product of the scale factors along the chain. Fatal problems come back through the CyErr out
 * parameter; faults in a single delay are reported as warnings and that delay is skipped.
 */
using System;
using System.Xml;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

using NorleNo.Common.Base;

namespace NorleNo.Device.FitLib.Tools.TimingAnalyzer
{
    /// <summary>
    /// A factory that dispenses dictionaries of delays in combination with a condition
    /// to describe the operating environment.
    /// </summary>
    public abstract class CyStaParamFactory
    {
        private const string NAME = "name";
        private const string VALUE = "value";
        private const string MIN = "min";
        private const string MAX = "max";
        private const string DELAY = "Delay";

        /// <summary>
        /// Every name returned by GetBlockTypes must map to a non-null type in GetDelayKeyType,
        /// because SetupDict builds a generic dictionary type from it.
        /// </summary>
        protected abstract IEnumerable<string> GetBlockTypes();

        protected abstract Type GetDelayKeyType(string block);

        internal IDictionary<string, IDictionary> LoadParamDictionary(XmlNode condition, out CyErr err) {
            // The condition's name attribute is passed as the name that scale chains must not
            // return to.
            XmlElement condElem = condition as XmlElement;
            // When the node is not an element, its node name is used as the name the scale chain
            // must not return to. Scaling starts at 1.0.
            return LoadParamDictionaryRecursive(condition, condElem != null ? condElem.GetAttribute(NAME) : condition.Name, 1.0, out err);
        }

        private IDictionary<string, IDictionary> LoadParamDictionaryRecursive(XmlNode condition, string origName, double scaleFactor, out CyErr err) {
            err = CyErr.Ok;

            int blockCount = 0;
            XmlElement scaleElem = null;

            // The dictionary is created before any data is read, so a block type that the file
            // never mentions still has an empty entry.
            IDictionary<string, IDictionary> paramDict = SetupDict();
            foreach(XmlNode blk in condition.ChildNodes) {
                if(blk.NodeType == XmlNodeType.Element) {
                    
                    switch (blk.Name) {
                        case "Block":
                            // The first block that fails aborts the whole load, returning null
                            // with that block's error.
                            LoadBlock(blk, paramDict, scaleFactor, out err);
                            if(err.IsNotOk) {
                                return null;
                            }
                            ++blockCount;
                            break;
                        case "Scale":
                            // Only the last Scale element is kept.
                            scaleElem = blk as XmlElement;
                            break;
                    }
                }
            }
            // Block data takes precedence; the Scale element is consulted only when no Block
            // element was loaded.
            if(blockCount == 0) {
                if(scaleElem != null) {
                    paramDict = null;
                    string baseName = scaleElem.GetAttribute("base");
                    // A base equal to the original condition's name stops the chain and leaves the
                    // result null.
                    if(!string.Equals(baseName, origName, StringComparison.OrdinalIgnoreCase)) {
                        string scaleStr = scaleElem.GetAttribute("scalefactor");
                        double scaleFactorVal;
                        // The scalefactor is parsed with the invariant culture, like the delay
                        // values.
                        if(!string.IsNullOrEmpty(baseName) && double.TryParse(scaleStr, NumberStyles.Float, CultureInfo.InvariantCulture, out scaleFactorVal)) {
                            CyStaCondition cond = new CyStaCondition(baseName);
                            XmlElement baseElem = null;
                            // The base is searched among the sibling elements under the same
                            // parent, and the first Condition whose name matches ignoring case is
                            // used.
                            foreach(XmlNode cnd in condition.ParentNode.ChildNodes) {
                                if (cnd.NodeType == XmlNodeType.Element && cnd.Name == "Condition") {
                                    XmlElement condElem = cnd as XmlElement;
                                    if (cond.IsMatch(condElem)) {
                                        baseElem = condElem;
                                        break;
                                    }
                                }
                            }
                            if(baseElem != null) {
                                // Factors multiply down the chain. For example, if A scales B by
                                // 1.1 and B scales C by 1.2, and C has blocks, then A receives C's
                                // delays times 1.32.
                                paramDict = LoadParamDictionaryRecursive(baseElem, origName, scaleFactor * scaleFactorVal, out err);
                            }
                        }
                    }
                }
                else {
                    // A condition with neither Block nor Scale elements yields null.
                    paramDict = null;
                }
            }
            return paramDict;
        }

        protected IDictionary<string, IDictionary> SetupDict()
        {
            IDictionary<string, IDictionary> dict = new CyDictionary<string, IDictionary>();
            foreach (string blockStr in GetBlockTypes())
            {
                Type[] keyValTypes = new[] {GetDelayKeyType(blockStr), typeof (CyStaDelay)};
                // The key type is known only at run time, so the closed generic type is built
                // through reflection. It is stored as a non-generic IDictionary, which
                // GetParamDict later casts back to IDictionary<U, CyStaDelay>.
                IDictionary enumDict =
                    (IDictionary)
                    Activator.CreateInstance(
                        typeof (CyDictionary<,>).MakeGenericType(keyValTypes));

                dict.Add(blockStr, enumDict);
            }
            return dict;
        }

        private void LoadBlock(XmlNode block, IDictionary<string, IDictionary> paramDict, double scaleFactor, out CyErr err)
        {
            CyApp app = CyApp.GetCurrentApp();
            err = CyErr.Ok;
            try
            {
                // A comma in the block name is fatal for the load. A missing name attribute
                // throws, and the outer catch turns that into the error.
                if (block.Attributes[NAME].Value.IndexOf(',') != -1)
                {
                    err = new CyErr(cystares.InvalidBlockName, block.Attributes[NAME].Value);
                    return;
                }

                string blockStr;
                try
                {
                    blockStr = block.Attributes[NAME].Value;
                } catch (ArgumentException)
                {
                    sta.ParamFileWarn(EvreRen.DsFitMsgMgr, app.ExecutableName,
                                      string.Format(cystares.UnrecognizedBlock, block.Attributes[NAME].Value));
                    return;
                }

                // A block name with no registered key type is also fatal.
                Type type = GetDelayKeyType(blockStr);
                if (type == null)
                {
                    err = new CyErr(cystares.DeviceSpecificFactoryCouldntFindDelayBlock, blockStr);
                    return;
                }

                IDictionary enums = paramDict[blockStr];
                // Only child nodes named Delay are read; all other children are ignored.
                foreach (XmlNode delay in block.ChildNodes)
                {
                    string attribVal;

                    if (delay.Name.Equals(DELAY))
                    {
                        string name = delay.Attributes[NAME].Value;
                        // A bad delay name is reported and skipped. The error assigned here is
                        // overwritten at the end, so it does not fail the block.
                        if (name.IndexOf(',') != -1)
                        {
                            err = new CyErr(cystares.InvalidDelayName, name);
                            sta.ParamFileWarn(EvreRen.DsFitMsgMgr, app.ExecutableName, err.Message);
                            continue;
                        }

                        object key;
                        try
                        {
                            // A string key type takes the name as written. Otherwise Enum.Parse
                            // matches it case-sensitively, and an unknown member throws
                            // ArgumentException, which skips the delay.
                            key = type == typeof(string) ? name : Enum.Parse(type, name);
                        }
                        catch (ArgumentException)
                        {
                            err = new CyErr(string.Format(cystares.UnknownDelayForBlock, blockStr.ToString(), name));
                            sta.ParamFileWarn(EvreRen.DsFitMsgMgr, app.ExecutableName, err.Message);
                            continue;
                        }
                        // The first occurrence of a key wins; later duplicates are reported and
                        // skipped.
                        if (enums.Contains(key)) {
                            err = new CyErr("Duplicate delay {1} for block {0}", blockStr.ToString(), name);
                            sta.ParamFileWarn(EvreRen.DsFitMsgMgr, app.ExecutableName, err.Message);
                            continue;
                        }

                        XmlElement attr = (XmlElement)delay;
                        double min = double.NaN;
                        double max = double.NaN;
                        // value sets both bounds, and min or max then override one side. For
                        // example, value="2" max="3" gives 2:3, and min="1" alone gives 1:1.
                        if (!string.IsNullOrEmpty(attribVal = attr.GetAttribute(VALUE))) {
                            min = max = double.Parse(attribVal, CultureInfo.InvariantCulture);
                        }
                        if (!string.IsNullOrEmpty(attribVal = attr.GetAttribute(MIN))) {
                            min = double.Parse(attribVal, CultureInfo.InvariantCulture);
                        }
                        if (!string.IsNullOrEmpty(attribVal = attr.GetAttribute(MAX))) {
                            max = double.Parse(attribVal, CultureInfo.InvariantCulture);
                        }
                        if (double.IsNaN(min)) {
                            min = max;
                        }
                        if(double.IsNaN(max)) {
                            max = min;
                        }

                        // A delay with none of value, min or max is reported and skipped.
                        if(double.IsNaN(min) || double.IsNaN(max)) {
                            err = new CyErr("Missing value for delay {0} in block {1}", name, blockStr);
                            sta.ParamFileWarn(EvreRen.DsFitMsgMgr, app.ExecutableName, err.Message);
                            continue;
                        }

                        // Reversed bounds are swapped after a warning, so min="5" max="3" is
                        // stored as 3:5.
                        if(CyBasic.CompareDoubles(min, max) > 0) {
                            sta.ParamFileWarn(EvreRen.DsFitMsgMgr, app.ExecutableName, 
                                String.Format("max > min for parameter {0} of {1}", name, blockStr));
                            double tmp = max;
                            max = min;
                            min = tmp;
                        }

                        // Only scale="false" exempts a delay from scaling. With a factor of 1.32,
                        // a delay of 2:3 becomes 2.64:3.96.
                        if(attr.GetAttribute("scale") != "false") {
                            min *= scaleFactor;
                            max *= scaleFactor;
                        }

                        enums.Add(key, new CyStaDelay(min,max));
                    }
                }
                // Reset so that warnings from skipped delays do not make the block fail.
                err = CyErr.Ok;
            }
            catch (Exception se)
            {
                // Any other exception, such as an unparsable number, becomes the block's error and
                // aborts the load.
                err = new CyErr(se);
            }
        }

    }
}
