/*
 * Writes Liberty timing-library text for a design. Concrete subclasses emit one cell per component
 * through GenerateCell. ProcessStaticTemplate reads a static library file, located under the
 * device data path by the operating condition, expands it as a template and writes the result to
 * the caller's writer. During expansion the nested expression context supplies variable values
 * from the timing parameters and supports only the min and max functions. The generator, design
 * and timing parameters are set once by the constructor and then read by subclasses.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using NorleNo.Common.Base;
using NorleNo.Common.Db.DeviceDb.Catalog;

namespace NorleNo.Device.FitLib.Tools.TimingAnalyzer
{
    public abstract class CyStaLibertyModel : ICyStaLibertyModel
    {
        #region ICyStaLibertyModel Members

        public abstract void GenerateCell(CyStaComp comp);

        #endregion

        protected ICyLibertyGenerator LibGen { get; private set; }

        protected CyStaDesign Design { get; private set; }

        protected CyStaTimingInfo TimingParams { get; private set; }

        protected CyStaLibertyModel(ICyLibertyGenerator libGen, CyStaDesign design, CyStaTimingInfo timingParams)
        {
            LibGen = libGen;
            Design = design;
            TimingParams = timingParams;
        }

        public void ProcessStaticTemplate(TextWriter output)
        {
            // Read static library file
            string path = Path.Combine(CyDcPlugin.GetAppPlugin().DeviceDataPath.ToString(), TimingParams.Condition.StaticLibFile);
            string data;
            CyErr err;
            // If the read reports an error, the error message itself becomes the template text, so
            // the output gets that message instead of the library contents.
            using (Stream stream = CyDataFile.ReadFile(path, out err))
            {
                if (err.IsOk)
                {
                    using (StreamReader reader = new StreamReader(stream))
                        data = reader.ReadToEnd();
                }
                else
                    data = err.Message;
            }

            CyStaExprCtx ctx = new CyStaExprCtx(TimingParams);
            // An empty string dictionary is passed, so variable values reach the template through
            // ctx.Lookup.
            output.Write(CyTemplate.ExpandString(data, new CyDictionary<string, string>(), ctx));
        }

        /// <summary>
        /// Flattens the nested timing parameters into one name-to-number table when it is built,
        /// then answers template variable and function requests from that table.
        /// </summary>
        private class CyStaExprCtx : ICyExprContext
        {
            public IDictionary<string, double> Variables { get; private set; }

            public CyStaExprCtx(CyStaTimingInfo timingParams)
            {
                Variables = new Dictionary<string, double>();

                string compDef;
                string paramName;
                CyStaDelay delay;

                // Each component definition and parameter pair adds three keys. For example,
                // compDef "X" with parameter "tpd", Early 1.2 and Late 3.4 gives X_tpd_min = 1.2,
                // X_tpd_max = 3.4 and X_tpd = 3.4, so the bare name is the late value.
                // Dictionary.Add throws on a repeated key. Such a repeat can come from joined
                // names that coincide, such as "a_b" with "c" and "a" with "b_c".
                foreach (var kvp in timingParams.Parameters)
                {
                    compDef = kvp.Key;
                    foreach (DictionaryEntry kvpInner in kvp.Value)
                    {
                        paramName = kvpInner.Key.ToString();
                        // The inner collection is a non-generic dictionary, so each value must be
                        // a CyStaDelay, or the cast throws.
                        delay = (CyStaDelay)kvpInner.Value;

                        Variables.Add(compDef + "_" + paramName + "_min", delay.Early);
                        Variables.Add(compDef + "_" + paramName + "_max", delay.Late);
                        Variables.Add(compDef + "_" + paramName, delay.Late);
                    }
                }
            }

            #region ICyExprContext Members

            /// <summary>
            /// Lookup never switches contexts. A missing name does not throw: it returns an
            /// error-typed item whose value carries the message.
            /// </summary>
            public CyExprItem Lookup(string name, CyExprTypeMgr typeMgr, out ICyExprContext newCtx)
            {
                newCtx = this;

                double val;
                CyExprItem item;
                if (Variables.TryGetValue(name, out val))
                {
                    item = new CyExprItem(typeMgr.FloatType, string.Empty);
                    // Values go out as text rounded to two decimals with invariant culture, so 1.2
                    // becomes "1.20", and any finer precision is lost.
                    item.SetValue(val.ToString("0.00", CultureInfo.InvariantCulture));
                }
                else
                {
                    item = new CyExprItem(typeMgr.ErrorType, string.Empty);
                    item.SetValue("ERROR: Variable does not exist: " + name);
                }

                return item;
            }

            public CyExprItem CallFunction(string name, CyExprTypeMgr typeMgr, params CyExprItem[] args)
            {
                // The item starts as an error item, so a failed argument check can break out of
                // the switch and still return an error.
                CyExprItem item = new CyExprItem(typeMgr.ErrorType, string.Empty);

                double v0;
                double v1;

                switch (name)
                {
                    case "min":
                        // Both arguments must already be float-typed, and there must be exactly
                        // two.
                        if (args.Length != 2 || args[0].ExprType != typeMgr.FloatType || args[1].ExprType != typeMgr.FloatType)
                        {
                            item.SetValue("Invalid argument to min");
                            break;
                        }
                        v0 = args[0].GetValueAsFloat();
                        v1 = args[1].GetValueAsFloat();

                        item = new CyExprItem(typeMgr.FloatType, string.Empty);
                        item.SetValue(Math.Min(v0, v1));
                        break;

                    case "max":
                        if (args.Length != 2 || args[0].ExprType != typeMgr.FloatType || args[1].ExprType != typeMgr.FloatType)
                        {
                            item.SetValue("Invalid argument to max");
                            break;
                        }
                        v0 = args[0].GetValueAsFloat();
                        v1 = args[1].GetValueAsFloat();

                        item = new CyExprItem(typeMgr.FloatType, string.Empty);
                        item.SetValue(Math.Max(v0, v1));
                        break;

                    default:
                        item = new CyExprItem(typeMgr.ErrorType, string.Empty);
                        item.SetValue("ERROR: Unsupported function " + name);
                        break;
                }

                return item;
            }

            /// <summary>
            /// No template enum is supported, so every enum value maps to an empty string.
            /// </summary>
            public string GetEnumName(string enumType, int enumValue)
            {
                // No enums
                return string.Empty;
            }

            #endregion
        }
    }
}
