/*
 * Supplies an architecture diagram's drawing preferences by looking each one up by name among the
 * model's document properties. When that property is missing or holds a value of another type, the
 * inherited value is used instead. Every result, found or fallback, is kept in a per-key cache, so
 * later reads return it unchanged until ClearCache empties the cache.
 */
using System.Collections.Generic;
using System.Drawing;
using NorleNo.Common.Db.GarreTec;

namespace NorleNo.Gde.Arch
{
    /// <summary>
    /// Shape preferences of an architecture diagram: the colors, sizes and fonts its document
    /// properties set (see CySchematic.SetupArchSpecificDocProps), else the user's settings.
    /// Values are cached until ClearCache (a document property changed).
    /// </summary>
    public class CyArchPreferences : GarreTecShapePreferences
    {
        private readonly CySsModel m_model;
        /// <summary>
        /// Keyed by the same name each property getter passes to Get. Fallback values are stored
        /// too, so a change to the inherited settings is not seen until ClearCache runs.
        /// </summary>
        private readonly Dictionary<string, object> m_cache = new Dictionary<string, object>();

        public CyArchPreferences(CySsModel model)
        {
            m_model = model;
        }

        public override void ClearCache()
        {
            m_cache.Clear();
        }

        /// <summary>
        /// With no model or no document properties, every key resolves to its fallback. Example: if
        /// "TerminalFont" holds a Color, the "is T" test fails and base.TerminalFont is cached for
        /// that key. A null property value also fails the test and falls back.
        /// </summary>
        private T Get<T>(string key, T fallback)
        {
            object value;
            if (!m_cache.TryGetValue(key, out value))
            {
                ICyDocProp prop = m_model == null || m_model.DocProps == null ? null : m_model.DocProps.Lookup(key);
                value = prop != null && prop.Value is T ? prop.Value : fallback;
                m_cache[key] = value;
            }
            // The cast holds because each key is only ever read with one type, and the stored
            // value is either a T or the fallback of that T.
            return (T)value;
        }

        /// <summary>
        /// The base getter is evaluated as an argument on every read, but only its first result for
        /// the key is kept.
        /// </summary>
        public override Color CanvasBackColor { get { return Get("CanvasBackColor", base.CanvasBackColor); } }
        public override Color MajorGridColor { get { return Get("MajorGridColor", base.MajorGridColor); } }
        public override Color MinorGridColor { get { return Get("MinorGridColor", base.MinorGridColor); } }
        public override bool ShowGrid { get { return Get("ShowGrid", base.ShowGrid); } }
        public override bool ShowGridAsLines { get { return Get("ShowGridAsLines", base.ShowGridAsLines); } }
        public override bool OnlyShowSolderDotsOnWires { get { return Get("OnlyShowSolderDotsOnWires", base.OnlyShowSolderDotsOnWires); } }
        public override Color OwnerLineColor { get { return Get("OwnerLineColor", base.OwnerLineColor); } }
        public override float WireBusSize { get { return Get("WireBusSize", base.WireBusSize); } }
        public override float WireDotSize { get { return Get("WireDotSize", base.WireDotSize); } }
        public override float WireSize { get { return Get("WireSize", base.WireSize); } }
        public override Font TerminalFont { get { return Get("TerminalFont", base.TerminalFont); } }
        public override Font WireFont { get { return Get("WireFont", base.WireFont); } }
        public override Color WireFontColor { get { return Get("WireFontColor", base.WireFontColor); } }
        public override Color TerminalConnectColor { get { return Get("TerminalConnectColor", base.TerminalConnectColor); } }
    }
}
