/*
 * Deserializes values declared as object from JSON that may carry a "type" name, restoring them as
 * that type when it belongs to this assembly. Writing emits the value's own properties with no
 * type wrapper.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace RelationshipDepict.ThinkingMap
{
    /// <summary>
    /// json序列化、反序列化
    /// </summary>
    public class ObjectJsonConverter : JsonConverter
    {
        /// <summary>
        /// 验证
        /// </summary>
        /// <param name="objectType"></param>
        /// <returns></returns>
        public override bool CanConvert(Type objectType)
        {
            return typeof(object) == objectType;
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            try
            {
                JObject jObject;
                // A null reader value means the token is structural, so the object is loaded in
                // place; otherwise the value is treated as a string of JSON.
                if (reader.Value == null)
                {
                    jObject = JObject.Load(reader);
                }
                else
                {
                    jObject = JObject.Parse(reader.Value.ToString());
                }
                JToken type = null;
                if (jObject.TryGetValue("type", out type) == true)
                {
                    // With "dto" present, only that part is deserialized. Without it, the whole
                    // object, "type" key included, goes to the resolved type.
                    if (jObject.GetValue("dto") != null)
                    {
                        var t = ResolveContentType(type.ToString());
                        var res=JsonConvert.DeserializeObject(jObject["dto"].ToString(), t);
                        return res;
                    }                  
                    return JsonConvert.DeserializeObject(jObject.ToString(), ResolveContentType(type.ToString()));
                }
                // Without "type", the JSON is deserialized with no target type.
                return JsonConvert.DeserializeObject(jObject.ToString());
            }
            catch (Exception)
            {
            }
            // Any read or parse failure is swallowed, so callers get null.
            return null;
        }

        /// <summary>
        /// 只解析本程序集中的模型类型
        /// </summary>
        private static Type ResolveContentType(string typeName)
        {
            var resolved = Type.GetType(typeName);
            return resolved != null && resolved.Assembly == typeof(ObjectJsonConverter).Assembly ? resolved : null;
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            var obj = JObject.FromObject(value);
            obj.WriteTo(writer);
        }
    }
}
