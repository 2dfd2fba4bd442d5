// Stand-in for MiniJSON (Facebook.MiniJSON and MiniJSONReader.MiniJSON): hands parsing to Newtonsoft.Json and returns the plain shapes the callers cast to.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Facebook.MiniJSON
{
    public static class Json
    {
        // Objects: Dictionary<string, object>; arrays: List<object>; integers: long; other numbers: double.
        public static object Deserialize(string json)
        {
            return MiniJSONReader.MiniJSON.PlainJson.Read(json, () => new Dictionary<string, object>(), () => new List<object>(), true);
        }
    }
}

namespace MiniJSONReader.MiniJSON
{
    public static class MiniJSON
    {
        // Objects: Hashtable; arrays: ArrayList; every number: double. Null when the text is not JSON.
        public static object jsonDecode(string json)
        {
            return PlainJson.Read(json, () => new Hashtable(), () => new ArrayList(), false);
        }
    }

    internal static class PlainJson
    {
        public static object Read(string json, Func<IDictionary> newObject, Func<IList> newArray, bool integersAsLong)
        {
            if (json == null) return null;
            try
            {
                var reader = new JsonTextReader(new StringReader(json)) { DateParseHandling = DateParseHandling.None };
                JToken token = JToken.ReadFrom(reader);
                return Convert(token, newObject, newArray, integersAsLong);
            }
            catch (JsonException)
            {
                return null;
            }
        }

        static object Convert(JToken token, Func<IDictionary> newObject, Func<IList> newArray, bool integersAsLong)
        {
            switch (token.Type)
            {
                case JTokenType.Object:
                    IDictionary obj = newObject();
                    foreach (JProperty p in ((JObject)token).Properties())
                        obj[p.Name] = Convert(p.Value, newObject, newArray, integersAsLong);
                    return obj;
                case JTokenType.Array:
                    IList list = newArray();
                    foreach (JToken item in (JArray)token)
                        list.Add(Convert(item, newObject, newArray, integersAsLong));
                    return list;
                case JTokenType.Integer:
                    object v = ((JValue)token).Value;
                    if (integersAsLong && v is long) return v;
                    return System.Convert.ToDouble(v);
                case JTokenType.Float:
                    return System.Convert.ToDouble(((JValue)token).Value);
                case JTokenType.Boolean:
                    return (bool)token;
                case JTokenType.Null:
                    return null;
                case JTokenType.String:
                    return (string)token;
                default:
                    return token.ToString();
            }
        }
    }
}
