/*
 * Stores tuner parameters as string name-value pairs in a serializable dictionary: SetParameter
 * adds or overwrites, GetParameter reads with an empty-string fallback, and GetAllParameterNames
 * copies out the current keys.
 */
using System;
using System.Collections.Generic;

namespace NorleNo.Extensions.Tuner
{
    [Serializable]
    public class CyTunerParams_v1
    {
        private Dictionary<string, string> m_dict;

        public CyTunerParams_v1()
        {
            m_dict = new Dictionary<string, string>();
        }

        public void SetParameter(string param, string value)
        {
            if (!m_dict.ContainsKey(param))
            {
                m_dict.Add(param, value);
            }
            // For an existing name this overwrites, so the last value set wins.
            m_dict[param] = value;
        }

        public string GetParameter(string param)
        {
            // An unset name also yields an empty string, so use ParamExists to tell it apart from
            // a stored empty value.
            string value = string.Empty;

            if (m_dict.ContainsKey(param))
            {
                value = m_dict[param];
            }
            return value;
        }

        public bool ParamExists(string param)
        {
            bool result = false;
            result = m_dict.ContainsKey(param);
            return result;
        }

        public List<String> GetAllParameterNames()
        {
            // A new list each call, so changing it leaves the stored parameters untouched.
            List<string> result = new List<string>();
            foreach (string key in m_dict.Keys)
            {
                result.Add(key);
            }
            return result;
        }
    }
}
