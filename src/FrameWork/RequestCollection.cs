/*
 * Ordered key/value store that builds and parses URL-encoded key=value&... strings in a chosen
 * encoding. A repeated key keeps its first position and takes the last value, so adding a=1, b=2,
 * then a=3 serializes as a=3&b=2.
 */
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Text;
using System.Web;

namespace com.alrato.zalrilor.FrameWork
{
    /// <summary>
    /// 请求参数集合，按加入顺序保存
    /// </summary>
    public class RequestCollection
    {
        private readonly List<string> _keys = new List<string>();
        private readonly Dictionary<string, string> _values = new Dictionary<string, string>();
        private readonly Encoding _encoding;

        public RequestCollection()
            : this("utf-8")
        {
        }

        public RequestCollection(string encoding)
        {
            _encoding = Encoding.GetEncoding(encoding);
        }

        public RequestCollection(NameValueCollection form)
            : this()
        {
            // Null keys are skipped; a form key with several values arrives as
            // NameValueCollection's comma-joined string.
            foreach (string key in form.AllKeys.Where(k => k != null))
            {
                Add(key, form[key]);
            }
        }

        public string this[string key]
        {
            get { return GetString(key); }
        }

        public int Count
        {
            get { return _keys.Count; }
        }

        public string[] Keys
        {
            // Returns a copy, so callers cannot reorder the collection.
            get { return _keys.ToArray(); }
        }

        public void Add(string key, object value)
        {
            if (!_values.ContainsKey(key))
            {
                _keys.Add(key);
            }
            // A null value is kept as null and serialized as an empty value, e.g. a=.
            _values[key] = value == null ? null : value.ToString();
        }

        public string GetString(string key)
        {
            string value;
            // A null or unknown key gives null instead of throwing.
            return key != null && _values.TryGetValue(key, out value) ? value : null;
        }

        public string ToQueryString()
        {
            return string.Join("&", _keys.Select(k => HttpUtility.UrlEncode(k, _encoding) + "=" + HttpUtility.UrlEncode(_values[k] ?? "", _encoding)));
        }

        /// <summary>
        /// 解析 key=value&amp;… 格式的应答串
        /// </summary>
        public void ToCollectionList(string queryString)
        {
            foreach (string pair in queryString.Split('&'))
            {
                int index = pair.IndexOf('=');
                // Pairs without '=' or with an empty key are skipped; a value keeps any later '=',
                // so y=a=b gives y the value "a=b".
                if (index > 0)
                {
                    Add(HttpUtility.UrlDecode(pair.Substring(0, index), _encoding), HttpUtility.UrlDecode(pair.Substring(index + 1), _encoding));
                }
            }
        }
    }
}
