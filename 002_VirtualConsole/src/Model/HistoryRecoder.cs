/*
 * Keeps a rolling list of recent values for each key, capped at the count given to the
 * constructor, with the oldest value dropped first. Keys must be registered with AddKey before
 * values are recorded. Last reads the newest value, and IsValid checks a candidate against every
 * stored one.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Virtual_Console.Model
{
    public class HistoryRecoder<TKey>
    {

        // Dic = VID power : Value List 
        private Dictionary<TKey, List<Double>> _Dict_History;
        private int _MaxHistoryCount = 1;


        public HistoryRecoder(int maxHistoryCount)
        {
            this._MaxHistoryCount = maxHistoryCount;
            _Dict_History = new Dictionary<TKey, List<Double>>();
        }

        public void AddKey(TKey key)
        {
            // Dictionary.Add throws ArgumentException if the key is already registered.
            _Dict_History.Add(key, new List<Double>());
        }

        public Dictionary<TKey, HashSet<Double>> Dict { get; set; }

        /// <summary>
        /// Values for a key that was never added are ignored, since v stays null. With a cap of 3,
        /// [1, 2, 3] plus 4 becomes [2, 3, 4].
        /// </summary>
        public void AddKeyHistory(TKey key, Double value)
        {
            List<Double> v;

            // key가 속한 List를 찾는다.
            if(_Dict_History.TryGetValue(key, out v))
            {
                v.Add(value);
            }

            // 관리하는 리스트의 숫자를 넘을때 가장 오래된 값 삭제
            while (v != null && v.Count > this._MaxHistoryCount)
            {
                v.RemoveAt(0);
            }
        }

        public Boolean Last(TKey key, out Double last)
        {
            last = 0.0;

            try
            {
                List<Double> value;

                // An empty list makes Last() throw; the catch turns that into false with last at
                // 0.
                if (_Dict_History.TryGetValue(key, out value))
                {
                    last = value.Last();
                    return true;
                }
            }
            catch (Exception)
            {

            }

            return false;
        }

        /// <summary>
        /// Returns false for an unknown key and true for a key with no history. Otherwise last is
        /// the newest value, and the result is false if newValue lies farther than maxSubValue from
        /// any stored value: history [10, 11], newValue 12 and maxSubValue 1.5 fail on 10.
        /// </summary>
        public Boolean IsValid(TKey key, Double newValue, Double maxSubValue, out Double last)
        {
            last = 0.0;

            try
            {
                List<Double> value;

                if (_Dict_History.TryGetValue(key, out value) == false)
                    return false;

                if (value.Count==0)
                {
                    last = 0.0;
                    return true;
                }

                last = value.Last();

                foreach(var v in value)
                {
                    if (Math.Abs(newValue - v) > maxSubValue)
                        return false;
                }

            }
            catch (Exception)
            {

            }

            return true;
        }
    }
}
