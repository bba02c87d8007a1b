// Stand-in for the MiniJSON library (namespace MiniJSON): Json.Deserialize, built on System.Text.Json.
using System.Collections.Generic;
using System.Text.Json;

namespace MiniJSON
{
    public static class Json
    {
        /// <summary>
        /// Parses JSON text into plain objects: an object becomes Dictionary&lt;string, object&gt;, an array
        /// List&lt;object&gt;, a string string, a whole number long (double when it does not fit), any other
        /// number double, true/false bool, null null. Null, empty or malformed text gives null.
        /// </summary>
        public static object Deserialize(string _json)
        {
            if (string.IsNullOrEmpty(_json))
            {
                return null;
            }
            try
            {
                using (JsonDocument doc = JsonDocument.Parse(_json))
                {
                    return Convert(doc.RootElement);
                }
            }
            catch (JsonException)
            {
                return null;
            }
            catch (System.FormatException)
            {
                // a number too large for a double
                return null;
            }
        }

        static object Convert(JsonElement _e)
        {
            switch (_e.ValueKind)
            {
                case JsonValueKind.Object:
                    Dictionary<string, object> dict = new Dictionary<string, object>();
                    foreach (JsonProperty p in _e.EnumerateObject())
                    {
                        dict[p.Name] = Convert(p.Value);
                    }
                    return dict;
                case JsonValueKind.Array:
                    List<object> list = new List<object>();
                    foreach (JsonElement item in _e.EnumerateArray())
                    {
                        list.Add(Convert(item));
                    }
                    return list;
                case JsonValueKind.String:
                    return _e.GetString();
                case JsonValueKind.Number:
                    long l;
                    if (_e.TryGetInt64(out l))
                    {
                        return l;
                    }
                    return _e.GetDouble();
                case JsonValueKind.True:
                    return true;
                case JsonValueKind.False:
                    return false;
                default:
                    return null;
            }
        }
    }
}
