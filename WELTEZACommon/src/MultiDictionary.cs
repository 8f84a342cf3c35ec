using System.Collections.Generic;

namespace ZENRATOR
{
    /// <summary>
    /// A dictionary holding a list of values for each key.
    /// </summary>
    public class MultiDictionary<TKey, TValue> : Dictionary<TKey, List<TValue>>
    {
        /// <summary>
        /// Adds the value to the key's list, creating the list when the key is new.
        /// </summary>
        public void AddValue(TKey key, TValue value)
        {
            List<TValue> values;
            if (!TryGetValue(key, out values))
                this[key] = values = new List<TValue>();
            values.Add(value);
        }

        /// <summary>
        /// Removes the value from the key's list, and the key once its list is empty.
        /// </summary>
        public void RemoveValue(TKey key, TValue value)
        {
            List<TValue> values;
            if (TryGetValue(key, out values) && values.Remove(value) && values.Count == 0)
                Remove(key);
        }
    }
}
