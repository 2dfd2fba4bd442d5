// Stand-in for Photon's wire serialization: values become type-tagged JSON ([tag, value]) so ints stay ints across the relay.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using Hashtable = ExitGames.Client.Photon.Hashtable;

namespace Photon.Cloud
{
    internal static class Codec
    {
        public static JToken Encode(object value)
        {
            switch (value)
            {
                case null: return JValue.CreateNull();
                case bool b: return Tag("b", b);
                case byte y: return Tag("y", y);
                case short h: return Tag("i16", h);
                case int i: return Tag("i", i);
                case long l: return Tag("l", l);
                case float f: return Tag("f", f);
                case double d: return Tag("d", d);
                case string s: return Tag("s", s);
                case Enum e: return Tag("i", Convert.ToInt32(e));
                case int[] ia: return Tag("ia", JArray.FromObject(ia));
                case string[] sa: return Tag("sa", JArray.FromObject(sa));
                case object[] oa: return Tag("oa", new JArray(oa.Select(Encode)));
                case Hashtable ht:
                    var pairs = new JArray();
                    foreach (var kv in ht)
                        pairs.Add(new JArray(Encode(kv.Key), Encode(kv.Value)));
                    return Tag("h", pairs);
            }
            // Photon's own serializer also carries byte arrays, dictionaries and registered custom
            // types; this stub throws for any type not listed above.
            throw new ArgumentException("Photon stand-in cannot send a value of type " + value.GetType());
        }

        public static object Decode(JToken token)
        {
            if (token == null || token.Type == JTokenType.Null)
                return null;
            var arr = (JArray)token;
            JToken v = arr[1];
            switch ((string)arr[0])
            {
                case "b": return (bool)v;
                case "y": return (byte)v;
                case "i16": return (short)v;
                case "i": return (int)v;
                case "l": return (long)v;
                case "f": return (float)v;
                case "d": return (double)v;
                case "s": return (string)v;
                case "ia": return v.Select(x => (int)x).ToArray();
                case "sa": return v.Select(x => (string)x).ToArray();
                case "oa": return v.Select(Decode).ToArray();
                case "h": return DecodeTable(arr);
            }
            throw new ArgumentException("Photon stand-in got an unknown tag " + arr[0]);
        }

        public static Hashtable DecodeTable(JToken token)
        {
            if (token == null || token.Type == JTokenType.Null)
                return null;
            var table = new Hashtable();
            foreach (JArray pair in ((JArray)token)[1])
                table[Decode(pair[0])] = Decode(pair[1]);
            return table;
        }

        static JArray Tag(string tag, JToken value)
        {
            return new JArray(tag, value);
        }
    }
}
