/*
 * Dictionary wrapper marked Serializable: every IDictionary member forwards to one private
 * Dictionary, so its behaviour on missing or duplicate keys is that of Dictionary.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace TemplateObjet
{
    /// <summary>
    /// Dictionnaire sérialisable champ par champ : les champs d'une classe dérivée sont sérialisés avec lui
    /// </summary>
    [Serializable]
    public class DictionaryBis<TKey, TValue> : IDictionary<TKey, TValue>
    {
        private readonly Dictionary<TKey, TValue> _Datas = new Dictionary<TKey, TValue>();

        /// <summary>
        /// The getter throws KeyNotFoundException for a missing key; the setter adds the key or
        /// replaces its value.
        /// </summary>
        public TValue this[TKey key] { get { return _Datas[key]; } set { _Datas[key] = value; } }
        public ICollection<TKey> Keys => _Datas.Keys;
        public ICollection<TValue> Values => _Datas.Values;
        public int Count => _Datas.Count;
        public bool IsReadOnly => false;

        /// <summary>
        /// Throws ArgumentException if the key already exists, unlike the indexer setter.
        /// </summary>
        public void Add(TKey key, TValue value) => _Datas.Add(key, value);
        public void Add(KeyValuePair<TKey, TValue> item) => _Datas.Add(item.Key, item.Value);
        public void Clear() => _Datas.Clear();
        /// <summary>
        /// Dictionary implements the pair-based members explicitly, hence the casts; Contains and
        /// Remove of a pair check the value as well as the key.
        /// </summary>
        public bool Contains(KeyValuePair<TKey, TValue> item) => ((ICollection<KeyValuePair<TKey, TValue>>)_Datas).Contains(item);
        public bool ContainsKey(TKey key) => _Datas.ContainsKey(key);
        public void CopyTo(KeyValuePair<TKey, TValue>[] array, int arrayIndex) => ((ICollection<KeyValuePair<TKey, TValue>>)_Datas).CopyTo(array, arrayIndex);
        public bool Remove(TKey key) => _Datas.Remove(key);
        public bool Remove(KeyValuePair<TKey, TValue> item) => ((ICollection<KeyValuePair<TKey, TValue>>)_Datas).Remove(item);
        public bool TryGetValue(TKey key, out TValue value) => _Datas.TryGetValue(key, out value);
        /// <summary>
        /// Enumeration follows the inner Dictionary and fails if the dictionary is changed during
        /// the loop.
        /// </summary>
        public IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator() => _Datas.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => _Datas.GetEnumerator();
    }
}
