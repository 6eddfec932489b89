/*
 * A key-value map with a size cap that drops the least recently used key. Values live in
 * _dictionary, while _linkedList holds the same keys from most recent (first) to least recent
 * (last). Set, TryGet and the indexer's getter move a key to the front. When the list grows past
 * the capacity, the last key is removed from both. ContainsKey, Count, Keys and Values read the
 * dictionary without touching the order.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Summoner {
    public class LRUDictionary<TKey, TValue>
    {
        private int _capacity;
        private IDictionary<TKey, TValue> _dictionary;

        private LinkedList<TKey> _linkedList;

        /// <summary>
        /// The capacity is not checked here; with 0, every Set adds a key and then at once evicts
        /// it.
        /// </summary>
        public LRUDictionary(int capacity = 100)
        {
            _capacity = capacity;
            _dictionary = new Dictionary<TKey, TValue>();
            _linkedList = new LinkedList<TKey>();

        }

        public void Set(TKey key, TValue value)
        {
            _dictionary[key] = value;
            // Removing before adding keeps an overwritten key from appearing twice in the list;
            // for a new key, Remove finds nothing and changes nothing.
            _linkedList.Remove(key);
            _linkedList.AddFirst(key);

            // Trace with capacity 2: Set a, b, c leaves the list c, b, a with Count 3, so a leaves
            // both collections.
            if (_linkedList.Count > _capacity)
            {
                _dictionary.Remove(_linkedList.Last.Value);
                _linkedList.RemoveLast();
            }
        }

        public bool TryGet(TKey key, out TValue value)
        {
            bool result = (_dictionary.TryGetValue(key, out value));
            if (result)
            {
                _linkedList.Remove(key);
                _linkedList.AddFirst(key);
            }
            return result;
        }

        public bool ContainsKey(TKey key)
        {
            return _dictionary.ContainsKey(key);
        }

        public void Remove(TKey key)
        {
            if (_dictionary.ContainsKey(key))
            {
                _linkedList.Remove(key);
                _dictionary.Remove(key);
            }
        }

        public int Count
        {
            get
            {
                return _dictionary.Count;
            }
        }

        public int Capacity
        {
            get
            {
                return _capacity;
            }
            set
            {
                // Zero or negative values are ignored. Shrinking evicts from the least recent end,
                // so 5 keys cut to capacity 3 lose the two oldest.
                if(value > 0 && _capacity != value)
                {
                    _capacity = value;
                    while(_linkedList.Count > _capacity)
                    {
                        _dictionary.Remove(_linkedList.Last.Value);
                        _linkedList.RemoveLast();
                    }
                }
            }
        }
        public TValue this[TKey key]
        {
            get
            {
                // A missing key throws from the dictionary before the order changes.
                TValue value = _dictionary[key];
                _linkedList.Remove(key);
                _linkedList.AddFirst(key);

                return value;
            }
            set
            {
                Set(key, value);
            }
        }


        public ICollection<TKey> Keys
        {
            get
            {
                // A view over the dictionary's keys in its own order, not in order of use.
                return _dictionary.Keys;
            }
        }

        public ICollection<TValue> Values
        {
            get 
            {
                return _dictionary.Values;
            }
        }
    }
}
