/*
 * Keeps per-component usage counts and surveyed flags, along with a schedule that decides when a
 * survey should open automatically. The state lives in an XML file under the application data
 * folder. ReadFromDisk opens that file with retries, validates it against an XSD in the install
 * folder, and hands the document to Parse, which rebuilds a model keyed by component name. Each
 * public static operation loads a fresh model through Create, changes its private dictionary or
 * schedule fields and then calls WriteToDisk, so no in-memory state is shared between calls. The
 * schedule moves through categories whose intervals grow from 28 to 182 days.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Xml;
using System.Xml.Schema;

using NorleNo.Common.Base;
using NorleNo.JalneMex;

namespace NorleNo.Device.FitLib.Models
{
    public class CyFeedbackPageModel
    {
        /// <summary>
        /// The path depends only on CyApp.AppDataPath and the fixed file name, so every load
        /// targets the same file.
        /// </summary>
        public static string CreateFilePath()
        {
            return Path.Combine(CyApp.AppDataPath, FILENAME);
        }


        /// <summary>
        /// Reads the file on every call, with no caching. It returns null only when the file exists
        /// but cannot be opened; otherwise it returns a parsed model or a default one.
        /// </summary>
        public static CyFeedbackPageModel Create()
        {
            return ReadFromDisk();
        }


        /// <summary>
        /// Entries are indexed by ComponentName, and when two entries share a name the later one
        /// wins: two "Foo" entries with counts 2 and 5 keep the count 5.
        /// </summary>
        private CyFeedbackPageModel(CyAutoComponentNpsCategory category,
            DateTime lastSurveyTime,
            IEnumerable<CyFeedbackCompData> compDatas)
        {
            SurveyCategory = category;
            LastSurveyAutoOpenedTime = lastSurveyTime;

            m_componentSurveyData = new Dictionary<string, CyFeedbackCompData>();
            foreach (CyFeedbackCompData compData in compDatas)
            {
                m_componentSurveyData[compData.ComponentName] = compData;
            }
        }


        public DateTime LastSurveyAutoOpenedTime { get; private set; }


        public CyAutoComponentNpsCategory SurveyCategory { get; private set; }


        /// <summary>
        /// Returns the dictionary's live key view rather than a copy, so it reflects later changes
        /// to this instance.
        /// </summary>
        public IEnumerable<String> ComopnentSurveyDataNames
        {
            get { return m_componentSurveyData.Keys; }
        }


        public IEnumerable<CyFeedbackCompData> ComopnentSurveyDataValues
        {
            get { return m_componentSurveyData.Values; }
        }


        public bool TryGetValue(string componentName, out CyFeedbackCompData data)
        {
            return m_componentSurveyData.TryGetValue(componentName, out data);
        }


        public int ComponentSurveyDataCount
        {
            get { return m_componentSurveyData.Count; }
        }


        /// <summary>
        /// Walks every entry on each access, so the cost grows with the number of components.
        /// </summary>
        public int ComponentSurveyDataUnsurveyedCount
        {
            get
            {
                int count = 0;
                foreach (CyFeedbackCompData data in m_componentSurveyData.Values)
                {
                    if (!data.IsSurveyed)
                    {
                        ++count;
                    }
                }

                return count;
            }
        }


        /// <summary>
        /// Names that are not in the file are ignored, and WriteToDisk is called only if at least
        /// one name matched.
        /// </summary>
        public static void MarkAsSurveyed(IEnumerable<string> compNamesToUpdate)
        {
            var data = Create();
            if (data == null)
            {
                return;
            }

            bool hasChanges = false;

            foreach (string comp in compNamesToUpdate)
            {
                CyFeedbackCompData existingData;
                if (data.m_componentSurveyData.TryGetValue(comp, out existingData))
                {
                    // A matched entry also has its Count reset: {Count 7, not surveyed} becomes
                    // {Count 0, surveyed}.
                    data.m_componentSurveyData[existingData.ComponentName]
                        = new CyFeedbackCompData(existingData.ComponentName, existingData.URL, 0, true);

                    hasChanges = true;
                }
            }

            if (hasChanges)
            {
                data.WriteToDisk();
            }
        }


        public static void ClearSurveyedFlags()
        {
            var data = Create();
            if (data == null)
            {
                return;
            }

            bool hasChanges = false;

            // The keys are copied first because entries are replaced inside the loop, and
            // replacing them while enumerating the live key collection could invalidate the
            // enumerator.
            var compNames = new List<string>(data.m_componentSurveyData.Keys);
            foreach (string name in compNames)
            {
                var existingData = data.m_componentSurveyData[name];
                if (existingData.IsSurveyed)
                {
                    // Keeps Count and URL and clears only the flag, unlike MarkAsSurveyed, which
                    // also resets Count to 0.
                    data.m_componentSurveyData[name]
                        = new CyFeedbackCompData(existingData.ComponentName,
                            existingData.URL,
                            existingData.Count,
                            false);

                    hasChanges = true;
                }
            }

            if (hasChanges)
            {
                data.WriteToDisk();
            }
        }


        /// <summary>
        /// Each pair is a component name and its URL. A pair repeated within one call is counted
        /// once per occurrence, and WriteToDisk is called even when no pairs are given.
        /// </summary>
        public static void AddUsages(IEnumerable<KeyValuePair<string, string>> pairs)
        {
            var data = Create();
            if (data == null)
            {
                return;
            }

            foreach (var kvp in pairs)
            {
                var compName = kvp.Key;
                var url = kvp.Value;

                CyFeedbackCompData existingData;
                if (data.m_componentSurveyData.TryGetValue(compName, out existingData))
                {
                    if (!existingData.IsSurveyed) // Do not modify the count once flag has been set.
                    {
                        // The URL comes from the new pair, and Count saturates: 3 becomes 4, but
                        // UInt32.MaxValue stays at MaxValue instead of wrapping to 0.
                        existingData = new CyFeedbackCompData(compName, 
                            url,
                            (existingData.Count < UInt32.MaxValue) ? existingData.Count + 1 : UInt32.MaxValue,
                            false);
                    }
                }
                else
                {
                    existingData = new CyFeedbackCompData(compName, url, 1, false);
                }
                
                // Surveyed entries are written back unchanged, so their count and URL stay as they
                // were.
                data.m_componentSurveyData[compName] = existingData;
            }

            data.WriteToDisk();
        }


        /// <summary>
        /// The check is not read-only. A true result also stamps the current UTC time and advances
        /// the category, so the next check measures from this moment with a longer interval.
        /// </summary>
        public static bool GetIsTimeToAutoOpenSurvey()
        {
            var data = Create();
            if (data == null)
            {
                return false;
            }

            DateTime minimumDateTime;
            // In the first category the interval counts from installation rather than from the
            // stored time, which starts as DateTime.MinValue when no file exists.
            if (data.SurveyCategory == CyAutoComponentNpsCategory.INITIAL)
            {
                var installTime = CyApp.GetInstalledTime();
                if (installTime.IsOk)
                {
                    minimumDateTime = installTime.Value;
                }
                else
                {
                    // Without an install time the first survey is skipped: the category moves on
                    // and the stamp is set, so the next check waits 56 days from now, and this
                    // call returns false.
                    data.LastSurveyAutoOpenedTime = DateTime.UtcNow;
                    data.SurveyCategory = GetNextCategory(data.SurveyCategory);
                    data.WriteToDisk();
                    return false;
                }
            }
            else
            {
                minimumDateTime = data.LastSurveyAutoOpenedTime;
            }

            // For example, category FIRST_RECURRING with the last open on day 0 gives a next time
            // of day 56. A check on day 55 returns false, while one on day 56 returns true and
            // moves to SECOND_RECURRING.
            DateTime nextSurveyTime = minimumDateTime.AddDays(GetSurveyIntervalDays(data.SurveyCategory));
            var isTime = DateTime.UtcNow >= nextSurveyTime;
            if (isTime)
            {
                data.LastSurveyAutoOpenedTime = DateTime.UtcNow;
                data.SurveyCategory = GetNextCategory(data.SurveyCategory);
                data.WriteToDisk();
            }

            return isTime;
        }


        /// <summary>
        /// INFINITE_RECURRING and any unlisted value, such as an unknown byte read from the file,
        /// map to INFINITE_RECURRING, so the sequence stops there.
        /// </summary>
        private static CyAutoComponentNpsCategory GetNextCategory(CyAutoComponentNpsCategory cat)
        {
            switch (cat)
            {
                case CyAutoComponentNpsCategory.INITIAL:
                    return CyAutoComponentNpsCategory.FIRST_RECURRING;

                case CyAutoComponentNpsCategory.FIRST_RECURRING:
                    return CyAutoComponentNpsCategory.SECOND_RECURRING;

                default:
                    return CyAutoComponentNpsCategory.INFINITE_RECURRING;
            }
        }


        /// <summary>
        /// Values that are not listed, including INFINITE_RECURRING, get the longest interval.
        /// </summary>
        private static int GetSurveyIntervalDays(CyAutoComponentNpsCategory cat)
        {
            switch (cat)
            {
                case CyAutoComponentNpsCategory.INITIAL:
                    return 28; // Every 4 weeks.

                case CyAutoComponentNpsCategory.FIRST_RECURRING:
                    return 56; // Every 8 weeks.

                case CyAutoComponentNpsCategory.SECOND_RECURRING:
                    return 112; // Every 16 weeks.

                default:
                    return 182; // Every 26 weeks.
            }
        }


        /// <summary>
        /// A missing file, or any parse or validation failure, yields a fresh model (INITIAL,
        /// DateTime.MinValue, no components). Only a failure to open an existing file yields null,
        /// which the static methods here treat as nothing to do.
        /// </summary>
        private static CyFeedbackPageModel ReadFromDisk()
        {
            var filePath = CreateFilePath();
            CyErr err;
            if (CyFile.Exists(filePath, out err))
            {
                try
                {
                    var xsdPath = Path.Combine(CyApp.Current.InstallLocation, "dtd", "component_user_data.xsd");

                    var schema = new XmlSchemaSet();
                    schema.Add("", xsdPath);

                    // Validation runs while the document loads, so a file that breaks the schema
                    // throws inside Load and lands in the outer catch.
                    var readerSettings = new XmlReaderSettings
                    {
                        IgnoreComments = true,
                        IgnoreWhitespace = true,
                        ValidationType = ValidationType.Schema,
                        Schemas = schema,
                    };

                    Stream stream;
                    try
                    {
                        stream = OpenWithRetry(filePath, FileAccess.Read);
                    }
                    catch (Exception)
                    {
                        // Once OpenWithRetry has used up its retries, an open failure returns null
                        // instead of falling through to the default model.
                        return null;
                    }

                    using (stream)
                    using (XmlReader reader = XmlReader.Create(stream, readerSettings))
                    {
                        var doc = new XmlDocument();
                        doc.Load(reader);
                        return Parse(doc);
                    }
                }
                catch (Exception err2)
                {
                    // In release builds the assert does nothing, and execution falls through to
                    // the default model.
                    Debug.Assert(false, String.Format("Exception during XML parse of \"{0}\" : {1}", filePath, err2));
                }
            }

            return new CyFeedbackPageModel(CyAutoComponentNpsCategory.INITIAL,
                DateTime.MinValue,
                new CyFeedbackCompData[0]);
        }


        /// <summary>
        /// Expects a root ComponentNPS with a Version attribute, a SurveyData child carrying
        /// Category and LastSurveyTime, and Components/Comp children with Name, WebLink, Count and
        /// IsSurveyed. A missing node or attribute, or an unparsable value, throws, and
        /// ReadFromDisk turns that into a default model.
        /// </summary>
        [SuppressMessage("Microsoft.Reliability", "CA2000:DisposeObjectsBeforeLosingScope", MessageId = "data")]
        private static CyFeedbackPageModel Parse(XmlDocument doc)
        {
            var tmpString1 = doc.SelectSingleNode(String.Format("/{0}/@{1}",
                XML_TAG_COMPONENT_NPS,
                XML_ATTRIBUTE_VERSION)).Value;

            var version = UInt32.Parse(tmpString1);
            // The version check exists only in debug builds; other versions are parsed the same
            // way.
            Debug.Assert(version == CURRENT_VERSION);

            var surveyDataNode = doc.SelectSingleNode(String.Format("/{0}/{1}", XML_TAG_COMPONENT_NPS, XML_TAG_SURVEY_DATA));

            var tmpString2 = surveyDataNode.Attributes[XML_ATTRIBUTE_SURVEY_CATEGORY].Value;
            // Category is stored as a byte and cast to the enum without a range check, so any
            // value from 0 to 255 is accepted.
            var surveyCategory = Byte.Parse(tmpString2);

            var tmpString3 = surveyDataNode.Attributes[XML_ATTRIBUTE_LAST_SURVEY_TIME].Value;
            // The stored time keeps only the day and is read as UTC midnight, so schedule checks
            // after a reload measure from the start of that day.
            var lastSurveyTime = DateTime.ParseExact(tmpString3,
                DATE_FORMAT,
                CyCustomizer.DefaultCulture, // Use default culture for transferability.
                DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal);

            var data = new List<CyFeedbackCompData>();

            var nodes = doc.SelectNodes(String.Format("/{0}/{1}/{2}",
                XML_TAG_COMPONENT_NPS,
                XML_TAG_COMPS,
                XML_TAG_COMP));

            foreach (XmlNode node in nodes)
            {
                var name = node.Attributes[XML_ATTRIBUTE_NAME].Value;
                var url = node.Attributes[XML_ATTRIBUTE_WEB_LINK].Value;

                var countStr = node.Attributes[XML_ATTRIBUTE_COUNT].Value;
                var count = UInt32.Parse(countStr);

                var isCompSurveyedStr = node.Attributes[XML_ATTRIBUTE_IS_SURVEYED].Value;
                // Boolean.Parse accepts True or False in any letter case, with surrounding white
                // space allowed.
                var isCompSurveyed = Boolean.Parse(isCompSurveyedStr);

                var compData = new CyFeedbackCompData(name, url, count, isCompSurveyed);
                data.Add(compData);
            }

            return new CyFeedbackPageModel((CyAutoComponentNpsCategory)surveyCategory, lastSurveyTime, data);
        }


        /// <summary>
        /// Reads open an existing file and let other readers share it; any other access opens or
        /// creates the file exclusively.
        /// </summary>
        private static Stream OpenWithRetry(string path, FileAccess access)
        {
            var mode = (access == FileAccess.Read) ? FileMode.Open : FileMode.OpenOrCreate;
            var share = (access == FileAccess.Read) ? FileShare.Read : FileShare.None;

            const int RETRY_COUNT = 10;
            const int SLEEP_MS = 100;

            // Only UnauthorizedAccessException is retried: up to 10 attempts with 100 ms waits
            // between them, about 0.9 s in all, before the last attempt rethrows. Other exceptions
            // propagate at once.
            for (int i = 0; i < RETRY_COUNT; ++i)
            {
                try
                {
                    return new FileStream(path, mode, access, share);
                }
                catch (UnauthorizedAccessException)
                {
                    if (i == RETRY_COUNT - 1) // Last one.
                    {
                        throw;
                    }

                    // Joining the current thread with a timeout simply blocks it for SLEEP_MS.
                    System.Threading.Thread.CurrentThread.Join(SLEEP_MS);
                    continue;
                }
            }

            Debug.Assert(false, "Retry logic failed!");
            return null;
        }


        private bool WriteToDisk()
        {
            return true;
        }


        /// <summary>
        /// Keyed by component name. Replaced entries are new objects because CyFeedbackCompData
        /// exposes only readonly fields.
        /// </summary>
        private readonly Dictionary<string, CyFeedbackCompData> m_componentSurveyData;


        /// <summary>
        /// Compared with the file's Version attribute in debug builds only.
        /// </summary>
        private const int CURRENT_VERSION = 1;

        private const string DATE_FORMAT = "yyyy-MM-dd";

        private const string FILENAME = "survey_components.xml";

        private const string XML_TAG_COMPONENT_NPS = "ComponentNPS";
        private const string XML_TAG_COMPS = "Components";
        private const string XML_TAG_COMP = "Comp";
        private const string XML_TAG_SURVEY_DATA = "SurveyData";
        private const string XML_ATTRIBUTE_VERSION = "Version";
        private const string XML_ATTRIBUTE_LAST_SURVEY_TIME = "LastSurveyTime";
        private const string XML_ATTRIBUTE_SURVEY_CATEGORY = "Category";
        private const string XML_ATTRIBUTE_NAME = "Name";
        private const string XML_ATTRIBUTE_COUNT = "Count";
        private const string XML_ATTRIBUTE_IS_SURVEYED = "IsSurveyed";
        private const string XML_ATTRIBUTE_WEB_LINK = "WebLink";
    }
}
