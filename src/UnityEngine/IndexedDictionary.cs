/*
 * Stores pairs in two parallel lists kept at the same length, so index i in Keys matches index i
 * in Values and pairs keep insertion order. Every key lookup is a linear IndexOf scan with default
 * equality, so lookups take time in proportion to Count.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// the object contains a list of parallel keys and values allowing access via
    /// a numeric index as well as dictionary-generic key. 
    /// </summary>
    public class IndexedDictionary<K, V> : IEnumerable<KeyValuePair<K, V>>
    {
        public IndexedDictionary()
        {
            Keys = new List<K>();
            Values = new List<V>();
        }

        public IndexedDictionary(int capacity)
        {
            Keys = new List<K>(capacity);
            Values = new List<V>(capacity);
        }

        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }     

        public V this[K key]
        {
            get
            { 
                // For a missing key, IndexOf gives -1, and reading Values[-1] throws
                // ArgumentOutOfRangeException, not KeyNotFoundException.
                return Values[Keys.IndexOf(key)]; 
            }

            set
            {
                // Setting adds a new pair at the end for an unknown key and replaces the value in
                // place for a known one, unlike Add, which throws on a known key.
                int index = Keys.IndexOf(key);
                if (index == -1)
                {
                    Keys.Add(key);
                    Values.Add(value);
                }
                else
                {
                    Values[index] = value;
                }
            }
        }  

        /// <summary>
        /// Both lists are exposed and mutable; adding to or removing from one alone breaks the
        /// pairing that all other members rely on.
        /// </summary>
        public List<K> Keys { get; private set; }
        public List<V> Values { get; private set; }

        public int Count
        {
            get { return Keys.Count; }
        }

        public IEnumerator<KeyValuePair<K, V>> GetEnumerator()
        {
            for (int i = 0; i < Keys.Count; i++)
            {
                yield return new KeyValuePair<K, V>(Keys[i], Values[i]);
            }
        }

        public bool ContainsKey(K key)
        {
            return Keys.Contains(key);
        }

        public int IndexOfKey(K key)
        {
            return Keys.IndexOf(key);
        }

        public bool Remove(K key)
        {
            int index = Keys.IndexOf(key);
            if (index == -1)
            {
                return false;
            }
            // Removing from both lists shifts every later pair down by one, so indices taken
            // earlier from IndexOfKey no longer hold: removing index 1 of three pairs moves the
            // old index 2 to 1.
            Keys.RemoveAt(index);
            Values.RemoveAt(index);
            return true;
        }

        public void RemoveAt(int index)
        {
            Keys.RemoveAt(index);
            Values.RemoveAt(index);
        }

        public bool TryGetValue(K key, out V value)
        {
            int index = Keys.IndexOf(key);
            if (index > -1)
            {
                value = Values[index];
                return true;
            }
            value = default(V);
            return false;
        }

        public void Add(K key, V value)
        {
            int index = Keys.IndexOf(key);
            if (index == -1)
            {
                Keys.Add(key);
                Values.Add(value);
            }
            else
            {
                throw new ArgumentException("An element with the same key already exists", "key");
            }
        }

        public void Add(KeyValuePair<K, V> item)
        {
            int index = Keys.IndexOf(item.Key);
            if (index == -1)
            {
                Keys.Add(item.Key);
                Values.Add(item.Value);
            }
            else
            {
                throw new ArgumentException("An element with the same key already exists", "item");
            }
        }

        public void Clear()
        {
            Keys.Clear();
            Values.Clear();
        }
    }
}
