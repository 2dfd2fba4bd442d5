// Stand-in for UnityEngine.JsonUtility, handed on to Newtonsoft.Json with Unity's rules (serialized fields only, no properties).
using System;
using System.Collections.Generic;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    public static class JsonUtility
    {
        // Fields missing from the text keep the values the object's constructor gave them.
        private static readonly JsonSerializerSettings settings = new JsonSerializerSettings
        {
            ContractResolver = new UnityFieldsResolver(),
            ObjectCreationHandling = ObjectCreationHandling.Replace,
            ConstructorHandling = ConstructorHandling.AllowNonPublicDefaultConstructor
        };

        public static T FromJson<T>(string json)
        {
            if (string.IsNullOrWhiteSpace(json))
                throw new ArgumentException("JSON parse error: The document is empty.");
            try
            {
                // Any type Newtonsoft.Json can read is accepted here, unlike Unity, which rejects
                // JSON whose top level is not an object.
                return JsonConvert.DeserializeObject<T>(json, settings);
            }
            catch (JsonException e)
            {
                throw new ArgumentException("JSON parse error: " + e.Message, e);
            }
        }

        public static string ToJson(object obj, bool prettyPrint = false)
        {
            if (obj == null)
                return "";
            return JsonConvert.SerializeObject(obj, prettyPrint ? Formatting.Indented : Formatting.None, settings);
        }

        private sealed class UnityFieldsResolver : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type objectType)
            {
                var members = new List<MemberInfo>();
                foreach (FieldInfo f in Serial.Fields(objectType))
                    if (Serial.IsSerializable(f.FieldType, false))
                        members.Add(f);
                return members;
            }

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                JsonProperty property = base.CreateProperty(member, memberSerialization);
                property.Readable = property.Writable = true;
                if (property.PropertyType == typeof(string))
                    property.ValueProvider = new EmptyForNull(property.ValueProvider);
                return property;
            }
        }

        // Unity writes a null string as "".
        private sealed class EmptyForNull : IValueProvider
        {
            private readonly IValueProvider inner;
            public EmptyForNull(IValueProvider inner) { this.inner = inner; }
            public object GetValue(object target) { return inner.GetValue(target) ?? ""; }
            public void SetValue(object target, object value) { inner.SetValue(target, value); }
        }
    }
}
