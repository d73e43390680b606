/*
 * Wraps a value from MiniJSON's deserializer, or any object passed in, and classifies it once in
 * setValue as list, dictionary or scalar by its runtime type name. The flags and valueType set
 * there drive every accessor. The indexers, Keys, Values, Items and the enumerator return fresh
 * JsonParse wrappers around child values. The To* methods convert scalars, most of them by falling
 * back on ToInt through the text form. Trans fills %(key)s placeholders from a dictionary.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using MiniJSON;
using Str = System.String;
using Dict = System.Collections.IDictionary;
using Obj = System.Object;
using System.Text.RegularExpressions;

namespace JSON
{
    public class JsonParse : IEnumerable
    {
        /// <summary>
        /// 実体
        /// </summary>
        private object _value;

        /// <summary>
        /// Stays "Collection" when setValue gets null; otherwise holds "List", "Dictionary" or the
        /// runtime type name such as "String", "Int32" or "Double", which the conversion methods
        /// compare against.
        /// </summary>
        private string valueType = "Collection";

        /// <summary>
        /// setValue sets at most one of these three flags, and none of them for null.
        /// </summary>
        private bool isList = false;
        private bool isDictionary = false;
        private bool isValue = false;

        public JsonParse(string json)
        {
            // Parses the text with MiniJSON and classifies whatever it returns.
            setValue(Json.Deserialize(json));
        }

        public JsonParse(object value)
        {
            setValue(value);
        }

        /// <summary>
        /// Classifies by type-name prefix, so only generic List&lt;&gt; and Dictionary&lt;,&gt;
        /// count as collections; arrays and other IList types fall to the scalar branch. Null is
        /// stored as 0 with no flag set and valueType left as "Collection". For such a value
        /// ToString gives "0", ToInt gives 0 via double.Parse and ToBoolean gives false. The
        /// constructors ignore the bool result.
        /// </summary>
        private bool setValue(object value)
        {
            if (value == null)
            {
                _value = 0;
                return false;
            }
            else
            {
                _value = value;

                string type = value.GetType().Name;
                if (type.StartsWith("List`"))
                {
                    valueType = "List";
                    return isList = true;
                }
                else if (type.StartsWith("Dictionary`"))
                {
                    valueType = "Dictionary";
                    return isDictionary = true;
                }
                else
                {
                    valueType = type;
                    return isValue = true;
                }
            }
        }

        /// <summary>
        /// 値
        /// </summary>
        public object value
        {
            get { return _value; }
        }

        /// <summary>
        /// Listなら項目数、Dictionaryならキー数、それ以外は0
        /// </summary>
        public int Count
        {
            get
            {
                if (isList) return ((IList)_value).Count;
                else if (isDictionary) return ((IDictionary)_value).Count;
                else return 0;
            }
        }

        /// <summary>
        /// Listをそのまま外へ出す
        /// </summary>
        public List<JsonParse> ToList()
        {
            if (isList)
            {
                List<object> items = (List<object>)_value;
                // Each element gets its own new wrapper; anything that is not a list yields an
                // empty list.
                return items.ConvertAll<JsonParse>(
                    delegate(object input)
                    {
                        return new JsonParse(input);
                    }
                );
            }
            return new List<JsonParse>();
        }

        public JsonParse[] ToArray()
        {
            return ToList().ToArray();
        }

        /// <summary>
        /// Dictionaryだった場合のKey一覧
        /// </summary>
        public string[] Keys
        {
            get
            {
                // Keys are turned into text with ToString, so a non-string key appears in its text
                // form.
                if (isDictionary)
                {
                    var values = ((IDictionary)_value).Keys;
                    int num = values.Count;
                    string[] list = new string[num];
                    int index = 0;
                    foreach (var item in values)
                    {
                        list[index++] = item.ToString();
                    }
                    return list;
                }
                return new string[0];
            }
        }

        /// <summary>
        /// Dictionaryだった場合のValue一覧
        /// </summary>
        public JsonParse[] Values
        {
            get
            {
                if (isDictionary)
                {
                    var values = ((IDictionary)_value).Values;
                    int num = values.Count;
                    JsonParse[] list = new JsonParse[num];
                    int index = 0;
                    foreach (var item in values)
                    {
                        list[index++] = new JsonParse(item);
                    }
                    return list;
                }
                return new JsonParse[0];
            }
        }

        /// <summary>
        /// Dictionaryだった場合のすべての列挙一覧
        /// </summary>
        public KeyValuePair<string, JsonParse>[] Items
        {
            get
            {
                if (isDictionary)
                {
                    var values = (IDictionary)_value;
                    int num = values.Count;
                    KeyValuePair<string, JsonParse>[] list = new KeyValuePair<string,JsonParse>[num];
                    int index = 0;
                    foreach (DictionaryEntry item in values)
                    {
                        // Keys become text by concatenation and each value is wrapped anew, in
                        // dictionary enumeration order.
                        list[index++] = new KeyValuePair<string, JsonParse>(string.Empty + item.Key, new JsonParse(item.Value));
                    }
                    return list;
                }
                return new KeyValuePair<string, JsonParse>[0];
            }
        }

        /// <summary>
        /// ListならContains、DictionaryならContainsKey相当
        /// </summary>
        public bool Contains(object key)
        {
            // Compares the key against the raw stored elements or keys, not against wrappers;
            // scalars always give false.
            if (isList)
            {
                return ((IList)_value).Contains(key);
            }
            else if (isDictionary)
            {
                return ((IDictionary)_value).Contains(key);
            }
            return false;
        }

        public string ToString()
        {
            // Strings come back unchanged; other values go through concatenation, which uses their
            // own ToString.
            if (valueType == "String")
            {
                return (string)_value;
            }
            return string.Empty + _value;
        }

        public string ToString(Dict args)
        {
            return Trans(args);
        }

        public string Trans(Dict args = null)
        {
            if (args == null)
            {
                return ToString() ;
            }            
            // Matches placeholders such as %(name)s, with group 1 as the key. For the value "Hi
            // %(name)s" and args {name: "Bo"} the result is "Hi Bo"; a key missing from args is
            // logged and replaced by an empty string.
            Regex regex = new Regex(@"%\(([^)]+)\)s");
            return regex.Replace(
                string.Empty + _value,
                (Match match) => 
                {
                    string key = (string)match.Groups[1].Value;
                    if(args.Contains(key)){
                        return string.Empty + args[key];
                    }
                    else
                    {
                        Logger.error("NOT FOUND TRANS KEY \"{0}\": {1}", key, (string)_value);
                        return string.Empty;
                    }
                }
            );
        }

        /// <summary>
        /// Widens the ToInt result, so it follows ToInt's conversion rules and int range.
        /// </summary>
        public long ToLong()
        {
            return ToInt();
        }

        public int ToInt()
        {
            if (valueType == "Boolean")
            {
                if (ToBoolean())
                    return 1;
                else
                    return 0;
            }
            // Anything other than Int32 and Boolean is parsed from its text as a double and
            // truncated toward zero, so "3.9" gives 3. Text that is not numeric makes double.Parse
            // throw.
            if (valueType != "Int32")
            {
                return (int)double.Parse(this.ToString());
            }
            else {
                return (int)_value;
            }
        }

        /// <summary>
        /// Goes through ToFloat, so the result carries only float precision.
        /// </summary>
        public double ToDouble()
        {
            return ToFloat();
        }

        /// <summary>
        /// Only Single and Double values keep their fraction; every other type goes through ToInt,
        /// so 2.5 held as any other type becomes 2.
        /// </summary>
        public float ToFloat()
        {
            if (valueType == "Double")
            {
                return (float)(double)_value;
            }
            if (valueType != "Single")
            {
                return ToInt();
            }
            else
            {
                return (float)_value;
            }
        }

        public bool ToBoolean()
        {
            if (valueType == "String")
            {
                // Any string with a non-whitespace character is true, including "false" and "0".
                string param = ToString().Trim();
                if (param.Length > 0) return true;
                else return false;
            }
            else if (valueType != "Boolean")
            {
                // Non-string, non-Boolean values are false only when ToFloat gives 0.
                if (ToFloat() == 0) return false;
                return true;
            }
            else
            {
                return (bool)_value;
            }
        }

        public Utils.DateTime ToDateTime()
        {
            // Passes the value's text form to Utils.DateTime; a null input was stored as 0, so it
            // passes "0".
            return new Utils.DateTime(_value.ToString());
        }

        public JsonParse this[int idx]
        {
            get {
                if (isList)
                {
                    return new JsonParse(((IList)_value)[idx]);
                }
                if (isDictionary)
                {
                    // A dictionary is looked up by the index as text, so index 2 reads key "2".
                    return this["" + idx];
                }
                // The cast selects the string constructor, giving an empty wrapper for scalars.
                return new JsonParse((string)null);
            }
        }

        public JsonParse this[string key]
        {
            get {
                // A missing key or a non-dictionary value yields an empty wrapper built through
                // the string constructor.
                if (isDictionary && Contains(key))
                {
                    return new JsonParse(((IDictionary)_value)[key]);
                }
                return new JsonParse((string)null);
            }
        }

        /// <summary>
        /// Yields wrappers only for lists; dictionaries and scalars enumerate nothing, so Items is
        /// the way to walk a dictionary.
        /// </summary>
        public IEnumerator GetEnumerator()
        {
            if (isList)
            {
                foreach (object obj in (IList)_value)
                {
                    yield return new JsonParse(obj);
                }
            }
        }

        private static System.Converter<object, JsonParse> sa;
    }
}
