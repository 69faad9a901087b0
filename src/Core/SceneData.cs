/*
 * Holds string-keyed values for a scene, parsed from and written back to a query-string form such
 * as num=10&time=123456. SetData, Merge, Set and Add all fill one private dictionary, and the
 * typed getters read it back. Values parsed from text are stored as strings, so the numeric and
 * bool getters convert them through their string form. Clone and the copy constructor give an
 * independent dictionary that still shares the value objects.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Core
{
    public class SceneData : IEnumerable
    {
        public SceneData()
        {

        }

        public SceneData(string data)
        {
            SetData(data);
        }

        public SceneData(SceneData sceneData)
        {
            // Copies the entries into a new dictionary, so later changes to either object's keys
            // do not affect the other.
            _data = new Dictionary<string, object>(sceneData._data);
        }

        public IEnumerator GetEnumerator()
        {
            // Each item is a boxed KeyValuePair<string, object>.
            return _data.GetEnumerator();
        }

        /// <summary>
        /// 数据是否存在
        /// </summary>
        public bool Exist(string key)
        {
            return _data.ContainsKey(key);
        }

        /// <summary>
        /// 设置数据
        /// </summary>
        /// <param name="data">字符串形式的数据 示例 num=10&amp;time=123456</param>
        public void SetData(string data)
        {
            if (string.IsNullOrEmpty(data)) return;
            var split = data.Split('&');
            foreach (var s in split)
            {
                var values = s.Split('=').ToList();
                // A part without '=' is skipped.
                if (values.Count < 2) continue;
                var key = values[0];
                // Everything after the first '=' is rejoined, so "a=b=c" gives key "a" and value
                // "b=c".
                values.RemoveAt(0);
                // Only the value is unescaped, not the key; a repeated key keeps the last value.
                var value = System.Uri.UnescapeDataString(string.Join("=", values));
                Set(key, value);
            }
        }

        /// <summary>
        /// 合并数据 相同的键值会被覆盖
        /// </summary>
        public void Merge(SceneData sceneData)
        {
            if (sceneData == null) return;
            foreach (var pair in sceneData._data)
            {
                Set(pair.Key, pair.Value);
            }
        }

        public T Get<T>(string key, T defaultValue = default(T))
        {
            // Casts directly, so a parsed string read as Get<int> throws InvalidCastException; use
            // GetInt for that.
            return Exist(key) ? (T)_data[key] : defaultValue;
        }

        public string GetString(string key, string defaultValue = "")
        {
            return Exist(key) ? _data[key].ToString() : defaultValue;
        }

        public int GetInt(string key, int defaultValue = 0)
        {
            // A missing key yields "", which fails to parse and returns defaultValue.
            return int.TryParse(GetString(key), out int value) ? value : defaultValue;
        }

        public long GetLong(string key, long defaultValue = 0)
        {
            return long.TryParse(GetString(key), out long value) ? value : defaultValue;
        }

        public double GetDouble(string key, double defaultValue = 0)
        {
            return double.TryParse(GetString(key), out double value) ? value : defaultValue;
        }

        public float GetFloat(string key, float defaultValue = 0)
        {
            return float.TryParse(GetString(key), out float value) ? value : defaultValue;
        }

        public bool GetBool(string key, bool defaultValue = false)
        {
            return bool.TryParse(GetString(key), out bool value) ? value : defaultValue;
        }

        public void Add(string key, object value)
        {
            // Throws if the key already exists, unlike Set, which overwrites.
            _data.Add(key, value);
        }

        public void Set(string key, object value)
        {
            _data[key] = value;
        }

        public void Remove(string key)
        {
            _data.Remove(key);
        }

        public void Clear()
        {
            _data.Clear();
        }

        public SceneData Clone()
        {
            return new SceneData(this);
        }

        public override string ToString()
        {
            // Values are written unescaped via their ToString.
            return string.Join("&", _data.Select(pair => pair.Key + "=" + pair.Value));
        }

        private readonly Dictionary<string, object> _data = new Dictionary<string, object>();
    }
}
