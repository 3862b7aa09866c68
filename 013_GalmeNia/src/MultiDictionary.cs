/*
 * Maps each key to the list of values added under it, keys and values in the order they came.
 */
using System.Collections;
using System.Collections.Generic;

namespace GalmeNia
{
    public class MultiDictionary
    {
        private readonly List<string> m_keys = new List<string>();
        private readonly Dictionary<string, List<string>> m_values = new Dictionary<string, List<string>>();

        public void Add(string key, string value)
        {
            List<string> values;
            if (!m_values.TryGetValue(key, out values))
            {
                values = new List<string>();
                m_values.Add(key, values);
                m_keys.Add(key);
            }
            values.Add(value);
        }

        public void Clear()
        {
            m_keys.Clear();
            m_values.Clear();
        }

        public IEnumerator GetKeys()
        {
            return m_keys.GetEnumerator();
        }

        public IEnumerator GetValues(string key)
        {
            List<string> values;
            return m_values.TryGetValue(key, out values) ? values.GetEnumerator() : new List<string>().GetEnumerator();
        }
    }
}
