/*
 * Maps each key to an ArrayList of items in one Hashtable, so a key can carry several values. Add
 * creates a key's list on first use and appends to it afterwards. The indexer, enumerator and
 * Clone expose or copy those lists directly. Count and ContainsKey work on keys, not on the items
 * stored under them.
 */
using System;
using System.Collections;

namespace Pelmemex.VelnoRia.Common
{
    public class MultiMap
    {
        private Hashtable map = new Hashtable();
        public MultiMap()
        {
        }

        /// <summary>
        /// Returns the stored list itself, so changes to it change the map. A missing key yields
        /// null, and the setter replaces the whole list.
        /// </summary>
        public ArrayList this[object key]
        {
            get { return ((ArrayList)map[key]); }
            set { map[key] = value; }
        }

        public void Add(object key, object item)
        {
            AddSingleMap(key, item);
        }
        public void Clear()
        {
            map.Clear();
        }
        public int Count
        {
            get { return map.Count; }
        }
        public bool ContainsKey(object key)
        {
            return map.ContainsKey(key);
        }
        /// <summary>
        /// A null item counts as present when some key maps to an empty list, which is what Add
        /// stores for a new key given a null item.
        /// </summary>
        public bool ContainsValue(object item)
        {
            // To handle the null item.
            if (item == null)
            {
                foreach (DictionaryEntry pair in map)
                {
                    if (((ArrayList)pair.Value).Count == 0)
                    { return true; }
                }
            }
            else
            {
                foreach (DictionaryEntry pair in map)
                {
                    if (((ArrayList)pair.Value).Contains(item))
                    { return true; }
                }
            }
            return false;
        }
        public IEnumerator GetEnumerator()
        {
            return map.GetEnumerator();
        }
        public void Remove(object key)
        {
            RemoveSingleMap(key);
        }
        /// <summary>
        /// Each list is copied with ArrayList.Clone, which is a shallow copy, so the two maps share
        /// the item objects but not the lists.
        /// </summary>
        public object Clone()
        {
            MultiMap mm = new MultiMap();
            foreach (DictionaryEntry item in this.map)
                mm[item.Key] = (ArrayList)(((ArrayList)item.Value).Clone());

            return mm;
        }

        /// <summary>
        /// Virtual so subclasses can change how an item is attached. A null item is accepted only
        /// for a new key, which then gets an empty list; on an existing key it throws.
        /// </summary>
        protected virtual void AddSingleMap(object key, object item)
        {
            if (map.ContainsKey(key))
            {
                if (item == null)
                {
                    throw new ArgumentNullException("value", "Cannot map a null to this key");
                }
                else
                {
                    ((ArrayList)map[key]).Add(item);
                }
            }
            else
            { // ok, brand new item
                if (item == null)
                {
                    map.Add(key, new ArrayList());
                }
                else
                {
                    ArrayList vals = new ArrayList();
                    vals.Add(item);
                    map.Add(key, vals);
                }

            }
        }

        /// <summary>
        /// Removes the key together with its whole list; an absent key throws instead of being
        /// ignored.
        /// </summary>
        protected virtual void RemoveSingleMap(object key)
        {
            if (ContainsKey(key))
            {
                map.Remove(key);
            }
            else
            {
                throw new ArgumentOutOfRangeException("key", key.ToString(), "This key does not exists in the map.");
            }
        }
    }
}
