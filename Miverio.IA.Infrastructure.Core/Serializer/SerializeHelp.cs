/*
 * Converts objects to and from bytes or text in four formats: BinaryFormatter, JSON through
 * Newtonsoft.Json, XML through XmlSerializer, and protobuf-net. The static SerializeHelp methods
 * create a fresh serializer for each call, work on in-memory streams and return arrays or strings.
 * XmlSerializer<T> fixes the text encoding, and optionally a file path, at construction.
 * BinarySerializer<T> is a typed wrapper over the binary pair that always passes no binder.
 */
using System.IO;
using System.Text;
using System.Xml.Serialization;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using Newtonsoft.Json;

namespace Miverio.IA.Infrastructure.Core.Serializer
{
    /// <summary>
    /// 二进制（BinaryFormatter）与 protobuf 序列化。
    /// </summary>
    public static class SerializeHelp
    {
        /// <summary>BinaryFormatter 序列化；binder 控制写入的类型名</summary>
        public static byte[] BinarySerializer(object obj, SerializationBinder binder = null)
        {
            // A null binder leaves the formatter with its default type naming and lookup.
            var formatter = new BinaryFormatter { Binder = binder };
            using (var stream = new MemoryStream())
            {
                formatter.Serialize(stream, obj);
                // ToArray copies only the bytes written, not the stream's spare buffer capacity.
                return stream.ToArray();
            }
        }

        /// <summary>BinaryFormatter 反序列化；binder 决定（并限制）可读出的类型</summary>
        public static T BinaryDeserialize<T>(byte[] data, SerializationBinder binder = null)
        {
            var formatter = new BinaryFormatter { Binder = binder };
            using (var stream = new MemoryStream(data))
            {
                // The cast throws InvalidCastException when the stored object is not a T.
                return (T)formatter.Deserialize(stream);
            }
        }

        /// <summary>JSON 序列化（Newtonsoft.Json）</summary>
        public static string Serialize(this object obj)
        {
            return JsonConvert.SerializeObject(obj);
        }

        /// <summary>JSON 反序列化（Newtonsoft.Json）</summary>
        public static T Deserialize<T>(this string json)
        {
            return JsonConvert.DeserializeObject<T>(json);
        }

        /// <summary>XML 序列化（XmlSerializer）</summary>
        public static string XmlSerialize(this object obj)
        {
            // The runtime type, not the declared one, drives the output, so a derived object
            // writes its own members. A null obj throws here.
            var serializer = new XmlSerializer(obj.GetType());
            using (var writer = new StringWriter())
            {
                serializer.Serialize(writer, obj);
                return writer.ToString();
            }
        }

        /// <summary>XML 反序列化（XmlSerializer）</summary>
        public static T XmlDeSerialize<T>(this string xml)
        {
            var serializer = new XmlSerializer(typeof(T));
            using (var reader = new StringReader(xml))
            {
                return (T)serializer.Deserialize(reader);
            }
        }

        /// <summary>protobuf-net 序列化</summary>
        public static byte[] ProtobufSerializer<T>(T obj)
        {
            using (var stream = new MemoryStream())
            {
                ProtoBuf.Serializer.Serialize(stream, obj);
                return stream.ToArray();
            }
        }

        /// <summary>protobuf-net 反序列化</summary>
        public static T ProtobufDeserialize<T>(byte[] data)
        {
            using (var stream = new MemoryStream(data))
            {
                // protobuf-net reads until the stream ends, so data must hold a single serialized
                // T.
                return ProtoBuf.Serializer.Deserialize<T>(stream);
            }
        }
    }

    /// <summary>
    /// 按给定编码读写 T 的 XML（XmlSerializer）。
    /// </summary>
    public class XmlSerializer<T>
    {
        private readonly string path;
        private readonly Encoding encoding;

        public XmlSerializer(Encoding encoding)
            : this(null, encoding)
        {
        }

        /// <param name="path">XML 文件路径</param>
        public XmlSerializer(string path, Encoding encoding)
        {
            this.path = path;
            this.encoding = encoding;
        }

        /// <summary>从字节读出 T</summary>
        public T DeserializeFromSteam(byte[] data)
        {
            // StreamReader still honors a byte order mark, which overrides the given encoding.
            // Without one, encoding decides how the bytes become text.
            using (var reader = new StreamReader(new MemoryStream(data), encoding))
            {
                return (T)new System.Xml.Serialization.XmlSerializer(typeof(T)).Deserialize(reader);
            }
        }

        /// <summary>从构造时给出的文件读出 T</summary>
        public T DeserializeFromFile()
        {
            // Requires the path constructor. With the encoding-only constructor, path is null and
            // ReadAllBytes throws.
            return DeserializeFromSteam(File.ReadAllBytes(path));
        }
    }

    /// <summary>
    /// T 的二进制（BinaryFormatter）序列化；读时忽略对象图之后的多余字节。
    /// </summary>
    public class BinarySerializer<T>
    {
        public byte[] Serialize(T obj)
        {
            return SerializeHelp.BinarySerializer(obj);
        }

        public T Deserialize(byte[] data)
        {
            return SerializeHelp.BinaryDeserialize<T>(data);
        }
    }
}
