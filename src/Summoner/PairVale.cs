/*
 * Holds one serializable key and value as public fields Unity can save; the indexer ignores the
 * key it is given and always returns Value, whatever key was stored.
 */
using System;

namespace Summoner
{
    /// <summary>
    /// 可以存储和修改对象
    /// </summary>
    /// <typeparam name="TKey"></typeparam>
    /// <typeparam name="TValue"></typeparam>
    [Serializable]
    public class PairVale<TKey, TValue>
    {
        [UnityEngine.SerializeField]
        public TKey Key;

        [UnityEngine.SerializeField]
        public TValue Value;

        public PairVale(TKey key, TValue value)
        {
            Key = key;
            Value = value;
        }

        public TValue this[TKey key]
        {
            get 
            {
                return Value;
            }
        }
    }
}
