// Stand-in for SimpleJSON: a thin node view over Newtonsoft.Json tokens; not the vendor's code.
using System.Globalization;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace SimpleJSON
{
    public static class JSON
    {
        public static JSONNode Parse(string text)
        {
            using (var reader = new JsonTextReader(new StringReader(text)))
            {
                // Decimal keeps a number's written form ("1500.0" stays "1500.0"); dates stay plain strings.
                reader.FloatParseHandling = FloatParseHandling.Decimal;
                reader.DateParseHandling = DateParseHandling.None;
                return new JSONNode(JToken.ReadFrom(reader));
            }
        }
    }

    /// <summary>
    /// A value in a parsed document. A missing key or index (or a JSON null) gives a node whose string is null,
    /// whose Count is 0 and whose own keys are missing too.
    /// </summary>
    public class JSONNode
    {
        readonly JToken token;

        internal JSONNode(JToken token)
        {
            this.token = token;
        }

        public JSONNode this[string key]
        {
            get
            {
                var obj = token as JObject;
                return new JSONNode(obj != null ? obj[key] : null);
            }
        }

        public JSONNode this[int index]
        {
            get
            {
                var arr = token as JArray;
                return new JSONNode(arr != null && index >= 0 && index < arr.Count ? arr[index] : null);
            }
        }

        public int Count
        {
            get
            {
                var container = token as JContainer;
                return container != null ? container.Count : 0;
            }
        }

        string Value
        {
            get
            {
                if (token == null || token.Type == JTokenType.Null) return null;
                var value = token as JValue;
                if (value == null) return token.ToString(Formatting.None);
                if (value.Value is string) return (string)value.Value;
                if (value.Value is bool) return (bool)value.Value ? "true" : "false";
                return System.Convert.ToString(value.Value, CultureInfo.InvariantCulture);
            }
        }

        public static implicit operator string(JSONNode node)
        {
            return node == null ? null : node.Value;
        }

        public override string ToString()
        {
            if (token == null) return "";
            return token.ToString(Formatting.None);
        }
    }
}
