/*
 * Holds the design-wide list of placement directives, keeps it in step with the resource manager's
 * stored data, validates each entry and turns the entries into control file attribute lines. The
 * in-memory vector is rebuilt from stored data on construction and on every reload. Each edit
 * rewrites the whole stored dictionary at once. UpdateErrors, GetErrorMsg and
 * GetDocLocsForControlFileAttribute all identify a directive by its position written as a string,
 * so those indices must stay aligned with the vector's order.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using NorleNo.Common.Base;
using NorleNo.Common.Db.GarreTec;
using NorleNo.Common.Db.DeviceDb.Arch;
using NorleNo.Common.Db.DeviceDb.Catalog;
using NorleNo.JalneMex;
using NorleNo.Framework;

namespace NorleNo.Device.FitLib.DesignWideResources.Directives
{
    public class CyPlaceDirModel : CyResourceModel, ICyControlFileGenerator, ICyPlaceDirModel
    {
        /// <summary>
        /// Stored layout is one entry per directive under keys 0, 1, 2 and so on, plus this count
        /// entry; the other three keys name fields inside each directive's own dictionary.
        /// </summary>
        private const string CountKey = "count";
        public const string TypeKey = "type";
        public const string NameKey = "name";
        public const string ValueKey = "value";

        private CyVector<CyPlaceDirective> m_directives;
        /// <summary>
        /// Validation messages keyed by directive index as a string; only UpdateErrors fills this.
        /// </summary>
        private Dictionary<string, string> m_errors = new Dictionary<string, string>();

        /// <summary>
        /// Accepts text such as F(abc,0): a block name of letters, digits or underscores and an
        /// integer, case-insensitive and with no spaces. Values have their whitespace stripped when
        /// read, so F(abc, 0) also passes.
        /// </summary>
        protected readonly Regex ComponentFixedRegex = new Regex("^F\\([a-z0-9_]+,\\d+\\)$", RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.CultureInvariant);
        /// <summary>
        /// Accepts U(x,y) with two integers, for example U(2,3); U(2) and U(a,3) fail.
        /// </summary>
        protected readonly Regex ComponentUDBRegex = new Regex(@"^U\(\d+,\d+\)$", RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.CultureInvariant);

        public CyPlaceDirModel(ICyResourceModelMgr mgr)
            : base(mgr)
        {
            // Loads the stored directives so that m_directives is populated as part of
            // construction.
            ReloadDWRInfo(CyDWRChangeType.DeviceUpdated);
        }

        protected override void Dispose(bool wasUser) { base.Dispose(wasUser); }

        protected override ICyAutoDwrCategory CreateAutoModel()
        {
            return new CyAutoDwrCategoryDirective(WellaTo.MainFramework, this);
        }

        /// <summary>
        /// Rebuilds directives from stored data ordered by numeric key, so keys 0, 2 and 10 come
        /// back in that order rather than the string order 0, 10, 2. The count entry, non-numeric
        /// keys and values that are not dictionaries are skipped.
        /// </summary>
        IEnumerable<CyPlaceDirective> GetStoredPlaceData()
        {
            var storedData = GetStoredData(CyResourceDWRKey.PlaceDir);

            var sortedDir = new SortedList<int, CyPlaceDirective>();
            foreach (var item in storedData)
            {
                int i;
                if (item.Key == CyPlaceDirModel.CountKey) continue;
                if (!int.TryParse(item.Key, out i)) continue;
                if (!item.Value.IsType<CyDictionary<string, CyResourceEntry>>()) continue;
                var place = new CyPlaceDirective();
                place.LoadFromDict(item.Value.GetValueAs<CyDictionary<string, CyResourceEntry>>());
                sortedDir.Add(i, place);
            }

            return sortedDir.Values;
        }

        /// <summary>
        /// Rewrites the whole stored dictionary from the sequence, renumbering from zero. For three
        /// directives the keys are 0, 1 and 2 and count is 3, so gaps left by removals disappear.
        /// </summary>
        void SetStoredData(IEnumerable<CyPlaceDirective> directives)
        {
            var storedData = new CyDictionary<string, CyResourceEntry>();

            int i = 0;
            foreach (var item in directives)
            {
                var itemDict = item.SaveToDict();
                storedData[i.ToString()] = new CyResourceEntry(itemDict);
                i++;
            }

            storedData[CyPlaceDirModel.CountKey] = new CyResourceEntry(i.ToString());

            SetDataInDWRMgr(CyResourceDWRKey.PlaceDir, storedData, new Dictionary<string,string>());
        }

        public override void SaveAllDataInDWRMgr()
        {
            SetStoredData(m_directives);
        }

        #region ICyPlaceDirModel Members
        public IEnumerable<CyPlaceDirective> Directives { get { return m_directives; } }
        public int DirectiveCount { get { return m_directives.Count; } }

        /// <summary>
        /// Edits one field of the directive at index, chosen by column name. An unchanged value
        /// returns before anything is stored; an unrecognised column name changes nothing but still
        /// rewrites stored data.
        /// </summary>
        public void SetDirectiveValue(int index, string colName, string value)
        {
            if (colName == CyPlaceDirTV.TypeColName)
            {
                // The parse ignores case, so forcesignal sets ForceSignal; text that names no
                // member makes Enum.Parse throw.
                var type = (CyPlaceDirectiveType)Enum.Parse(typeof(CyPlaceDirectiveType), value, true);
                if (m_directives[index].Type == type) return;
                m_directives[index].Type = type;
            }
            else if (colName == CyPlaceDirTV.ComponentColName)
            {
                // Compares against the whitespace-stripped name, so setting a b when the name is
                // ab counts as unchanged.
                if (m_directives[index].Name == value) return;
                m_directives[index].Name = value;

            }
            else if (colName == CyPlaceDirTV.ValueColName)
            {
                if (m_directives[index].Value == value) return;
                m_directives[index].Value = value;
            }

            SetStoredData(m_directives);
        }
        public void AddDirective()
        {
            AddDirective(new CyPlaceDirective());
        }
        /// <summary>
        /// Every change to the vector is followed by SetStoredData so that stored data matches the
        /// in-memory list.
        /// </summary>
        public void AddDirective(CyPlaceDirective directive)
        {
            m_directives.Add(directive);

            SetStoredData(m_directives);
        }
        public void RemoveDirective(CyPlaceDirective directive)
        {
            m_directives.Remove(directive);

            SetStoredData(m_directives);
        }
        /// <summary>
        /// Looks up the instance at the index, then removes it through the instance overload.
        /// </summary>
        public void RemoveDirective(int dirIndex)
        {
            CyPlaceDirective directive = m_directives[dirIndex];
            RemoveDirective(directive);
        }

        /// <summary>
        /// Lists every enum name, so INVALID appears alongside the real types.
        /// </summary>
        public static IEnumerable<string> ValidTypes { get { return Enum.GetNames(typeof(CyPlaceDirectiveType)); } }

        #endregion

        public override CyResourceType ResourceType { get { return CyResourceType.PlaceDir; } }

        public override String ResourceLocalizedName { get { return ralrilor.PlaceDir; } }

        protected override void InitializeDeviceInfo(ICyDcDevice device) { }

        protected override bool DoRequireReload(List<CyResourceType> resources) { return false; }

        /// <summary>
        /// Replaces the vector with a fresh copy of the stored data, then raises the model-changed
        /// event for listeners.
        /// </summary>
        protected override void ReloadDWRInfo(CyDWRChangeType changeType)
        {
            m_directives = new CyVector<CyPlaceDirective>(GetStoredPlaceData());

            OnModelChanged(EventArgs.Empty);
        }

        protected override void ReloadDesignInfo(CyFullDesign design) { }

        public override bool UpdateInstGuidKey(string oldInstGuidPath, string newInstGuidPath) { return false; }

        /// <summary>
        /// Ids are directive indices as strings; an index with no validation error yields an empty
        /// string.
        /// </summary>
        public override string GetErrorMsg(string id)
        {
            if (m_errors.ContainsKey(id)) return m_errors[id];

            return string.Empty;
        }

        /// <summary>
        /// Clears earlier messages and notices, then validates each directive in vector order and
        /// records a message and a notice for each failure under its index.
        /// </summary>
        protected override void UpdateErrors()
        {
            m_errors.Clear();
            NoticeSet.Purge(null, null, null);

            var errIndex = 0; // assume the ordering of the list is the same as the ordering of the vector
            foreach (var directive in m_directives)
            {
                var err = Validate(directive);
                if (err.IsNotOk)
                {
                    m_errors[errIndex.ToString()] = err.Message;

                    var docLoc = DWRMgr.CreateDocLoc(ResourceLocalizedName, errIndex.ToString(), directive.Name);
                    fit.DirectiveError(NoticeSet, CyResourceModel.GetProjectId(DWRMgr), this, new List<CyDocLoc> { docLoc }, err.Message);
                }
                errIndex++;

            }

        }

        internal static int NAME_ERROR = 0;
        internal static int TYPE_ERROR = 1;
        internal static int VALUE_ERROR = 2;

        /// <summary>
        /// Classifies a Validate message by case-sensitive marker text. The empty-name message
        /// contains name error: and gives NAME_ERROR, the invalid-type message gives TYPE_ERROR,
        /// and a message with none of the markers falls back to VALUE_ERROR.
        /// </summary>
        internal static int GetErrorLocation(string msg)
        {
            if (msg.Contains("name error:")) return NAME_ERROR;
            if (msg.Contains("type error:")) return TYPE_ERROR;
            if (msg.Contains("value error:")) return VALUE_ERROR;

            return VALUE_ERROR;
        }

        /// <summary>
        /// Returns the first problem found. An empty name, including one that held only whitespace
        /// before stripping, is reported without checking type or value. Otherwise the type selects
        /// the value check, and INVALID or any other unlisted type gives a type error.
        /// </summary>
        internal CyErr Validate(CyPlaceDirective dir)
        {
            // Validate the name
            var err = CyErr.Ok;
            if (string.IsNullOrEmpty(dir.Name))
            {
                err = new CyErr("Component(Signal) name error: Null or empty signal/component name. Directive must refer to a valid name.");
                return err;
            }

            switch (dir.Type)
            {
                case CyPlaceDirectiveType.ForceSignal:
                    err = ValidateForceSignal(dir.Value);
                    break;
                case CyPlaceDirectiveType.ForceComponentFixed:
                    err = ValidateForceComponentFixed(dir.Value);
                    break;
                case CyPlaceDirectiveType.ForceComponentUDB:
                    err = ValidateForceComponentUDB(dir.Value);
                    break;
                case CyPlaceDirectiveType.Group:
                    err = ValidateGroup(dir.Value);
                    break;
                default:
                    err = new CyErr("Directive type error: Invalid placement directive type.");
                    break;
            }

            return err;
        }

        #region Validation
        /// <summary>
        /// Virtual so a derived model can add checks; here ForceSignal and Group values are
        /// accepted unchecked.
        /// </summary>
        protected virtual CyErr ValidateForceSignal(string value)
        {
            return CyErr.Ok;
        }

        protected virtual CyErr ValidateForceComponentFixed(string value)
        {
            var m = ComponentFixedRegex.Match(value);
            if (!m.Success)
            {
                return new CyErr("Directive value error: Malformed fixed function block spec. Must be F(x, i) where x is a block type and i is an integer");
            }
            return CyErr.Ok;
        }

        protected virtual CyErr ValidateForceComponentUDB(string value)
        {
            var m = ComponentUDBRegex.Match(value);
            if (m.Success) return CyErr.Ok;

            return new CyErr("Directive value error: Malformed UDB spec. Must be U(x,y) where x, y are integers");
        }

        protected virtual CyErr ValidateGroup(string value)
        {
            return CyErr.Ok;
        }
        #endregion

        #region ICyControlFileGenerator Members

        string ICyControlFileGenerator.EditorName { get { return "Directives Editor"; } }
        int ICyControlFileGenerator.Priority { get { return 100; } }
        IEnumerable<CyControlFileAttributeLine> ICyControlFileGenerator.GenerateCtlFileEntries(CyElabInfoDB db)
        {
            List<CyControlFileAttributeLine> attributes = new List<CyControlFileAttributeLine>();
            if (DWRMgr != null)
            {
                var placeDirModel = DWRMgr.GetResourceModel<CyPlaceDirModel>(CyResourceType.PlaceDir);
                if (placeDirModel != null)
                {
                    foreach (var dir in placeDirModel.Directives)
                    {
                        if (dir.Name == "" || dir.Type == CyPlaceDirectiveType.INVALID) continue; // ignore invalid directives

                        var type = CyCtlAttrUtils.ToAttributeType(dir.Type);
                        var attrib = new CyControlFileAttributeLine(
                            (uint)attributes.Count,
                            CyControlFileAttributeLine.MatchType.NoCase,
                            CyCtlAttrUtils.GetAttributeName(type),
                            CyRTLUtils.CreateRTLName(CyRTLUtils.SplitRTLName(dir.Name)),
                            CyCtlAttrUtils.GetClassName(type))
                        {
                            StringValue = dir.Value
                        };
                        attributes.Add(attrib);

                    }
                }
            }

            return attributes;
        }

        /// <summary>
        /// Lazily yields a location for each directive whose attribute name, class and directive
        /// name match the attribute, using the same index key as UpdateErrors so both refer to the
        /// same directive.
        /// </summary>
        IEnumerable<CyDocLoc> ICyControlFileGenerator.GetDocLocsForControlFileAttribute(CyControlFileAttributeLine attribute)
        {
            for (int i = 0; i < m_directives.Count; ++i)
            {
                var directive = m_directives[i];
                var attrName = CyCtlAttrUtils.GetAttributeName(CyCtlAttrUtils.ToAttributeType(directive.Type));
                var attrType = CyCtlAttrUtils.GetClassName(CyCtlAttrUtils.ToAttributeType(directive.Type));
                var attrValue = directive.Name;
                if (!attribute.IsEqual(attrName, attrValue, attrType)) continue;

                var loc = DWRMgr.CreateDocLoc(ResourceLocalizedName, i.ToString(), directive.Name);
                yield return loc;
            }
        }

        #endregion
    }
}
