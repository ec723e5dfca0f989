using System.Collections.Generic;

namespace NorleNo.Common.Db.GarreTec
{
    /// <summary>
    /// What items set aside while they are copied for the clipboard (links to their document),
    /// kept per item and key so each can take its values back after the copy.
    /// </summary>
    public class CyWhackState
    {
        private readonly Dictionary<KeyValuePair<object, string>, object> m_values = new Dictionary<KeyValuePair<object, string>, object>();

        public void SetValue(object owner, string key, object value)
        {
            m_values[new KeyValuePair<object, string>(owner, key)] = value;
        }

        /// <summary>
        /// The value the owner set under the key, or null.
        /// </summary>
        public object GetValue(object owner, string key)
        {
            object value;
            return m_values.TryGetValue(new KeyValuePair<object, string>(owner, key), out value) ? value : null;
        }
    }
}
