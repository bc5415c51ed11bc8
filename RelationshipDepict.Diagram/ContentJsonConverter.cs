/*
 * Converts objects of type T to and from JSON. WriteJson stores the serializable data from
 * GetData(false) under "dto" and its runtime type name under "type". ReadJson looks that name up
 * in this assembly and deserializes "dto" into it. Without a "type" field, the whole object is
 * read as the requested type.
 */
using System;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RelationshipDepict.Diagram.Object;

namespace RelationshipDepict.Diagram
{
    /// <summary>
    /// 图中对象 T 的 json 转换：写出 {type, dto}，dto 为对象 GetData(false) 的数据；
    /// 读入时按 type 还原（只认本程序集中的类型）
    /// </summary>
    public class ContentJsonConverter<T> : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            return typeof(T) == objectType;
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            try
            {
                // The token may be an object or a string that holds JSON text. A null value reads
                // as null.
                var jobject = reader.TokenType == JsonToken.StartObject ? JObject.Load(reader) : (reader.Value == null ? null : JObject.Parse(reader.Value.ToString()));
                if (jobject == null)
                    return null;
                JToken type;
                if (jobject.TryGetValue("type", out type))
                {
                    // An unknown type name gives null instead of an exception.
                    var resolved = typeof(ContentJsonConverter<>).Assembly.GetType(type.ToString());
                    if (resolved == null)
                        return null;
                    // Without "dto", the whole object, including "type", is deserialized.
                    var dto = jobject["dto"] ?? jobject;
                    return dto.ToObject(resolved);
                }
                return jobject.ToObject(objectType);
            }
            catch (JsonException)
            {
                // Malformed JSON reads as null instead of throwing.
                return null;
            }
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            var model = value as IModelSerialize;
            if (model != null)
            {
                var dto = model.GetData(false);
                JObject obj = new JObject();
                // This is the dto's type name, not the value's, so reading back yields the dto
                // object.
                obj.Add("type", dto.GetType().FullName);
                obj.Add("dto", JObject.FromObject(dto));
                obj.WriteTo(writer, serializer.Converters.ToArray());
            }
            else
            {
                // Values without IModelSerialize are written as null.
                writer.WriteNull();
            }
        }
    }
}
