/*
 * Dictionary addressed by two keys through nested dictionaries.
 */
using System.Collections.Generic;

public class MultiKeyDictionary<T1, T2, T3> : Dictionary<T1, Dictionary<T2, T3>>
    {
        /// <summary>
        /// Reading a missing outer key adds an empty inner dictionary, so m[a][b] = c works without
        /// setup, but plain reads also grow the map.
        /// </summary>
        public new Dictionary<T2, T3> this[T1 key]
        {
            get
            {
                if (!base.ContainsKey(key))
                {
                    base.Add(key, new Dictionary<T2, T3>());
                }

                Dictionary<T2, T3> val;

                base.TryGetValue(key, out val);

                return val;
            }
        }

        public bool ContainsKey(T1 key1, T2 key2)
        {
            Dictionary<T2, T3> val;

            // TryGetValue leaves val null on a missing key, so the result is false and nothing is
            // added.
            base.TryGetValue(key1, out val);

            if (val == null)
            {
                return false;
            }
            return val.ContainsKey(key2);
        }
    }
