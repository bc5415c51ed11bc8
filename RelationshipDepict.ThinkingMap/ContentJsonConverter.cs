/*
 * Serializes models of type T as a JSON object holding a "type" name and a "dto" payload, and
 * reads such objects back into the named type. WriteJson asks the model for its data through
 * GetData(false) and records that data's runtime type. ReadJson looks for the "type" key, resolves
 * it through ResolveContentType and deserializes the "dto" part. Reading never throws: any failure
 * yields null.
 */
using System;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace RelationshipDepict.ThinkingMap
{
    /// <summary>
    /// 对象序列化、反序列化
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class ContentJsonConverter<T> : JsonConverter
    {
        /// <summary>
        /// 验证
        /// </summary>
        /// <param name="objectType"></param>
        /// <returns></returns>
        public override bool CanConvert(Type objectType)
        {
            // Matches only the exact type T; subclasses of T are not handled by this converter.
            return typeof(T) == objectType;
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            try
            {
                JObject jobject;
                // An inline object is loaded directly; a token with no value gives null.
                if (reader.TokenType == JsonToken.StartObject)
                    jobject = JObject.Load(reader);
                else if (reader.Value == null)
                    return null;
                else
                    // The content may also come as a JSON string holding an object.
                    jobject = JObject.Parse(reader.Value.ToString());
                var json = jobject.ToString();
                JToken type = null;
                if (jobject.TryGetValue("type", out type) == true)
                {
                    // When "dto" is absent, the whole object, "type" key included, is deserialized
                    // into the resolved type.
                    return JsonConvert.DeserializeObject((jobject["dto"] ?? jobject).ToString(), ResolveContentType(type.ToString()));
                }
                return JsonConvert.DeserializeObject(json);
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// 只解析本程序集中的模型类型
        /// </summary>
        private static Type ResolveContentType(string typeName)
        {
            var resolved = Type.GetType(typeName);
            // Type.GetType with a name that is not assembly-qualified searches only the calling
            // assembly and the core library, and any type outside this converter's assembly gives
            // null.
            return resolved != null && resolved.Assembly == typeof(ContentJsonConverter<>).Assembly ? resolved : null;
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            var model = value as ISysBaseModelSerialize;
            if (model != null)
            {
                var dto = model.GetData(false);
                var modelJsonObject = JObject.FromObject(dto);
                JObject obj = new JObject();
                obj.Add("type", dto.GetType().FullName);
                obj.Add("dto", modelJsonObject);
                obj.WriteTo(writer, serializer.Converters.ToArray());
            }
            else
            {
                // This string can't be parsed as a JSON object, so ReadJson returns null for it.
                writer.WriteValue("未实现IModelSerialize接口。");
            }
        }

    }
}
