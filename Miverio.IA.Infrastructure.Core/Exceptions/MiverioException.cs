/*
 * Defines the business exception hierarchy: MiverioException and eleven subclasses that add only
 * constructors, so the class itself names the kind of error. A catch of MiverioException catches
 * every subclass. A catch for a subclass must come before it in the same try, or the compiler
 * rejects it. An enum of server error categories sits alongside.
 */
using System;
using System.Runtime.Serialization;

namespace Miverio.IA.Infrastructure.Core.Exceptions
{
    /// <summary>
    /// 业务异常：消息可直接显示给用户。
    /// </summary>
    [Serializable]
    public class MiverioException : Exception
    {
        /// <summary>
        /// The message becomes the exception's Message, which is meant to be shown to the user as
        /// it is.
        /// </summary>
        public MiverioException(string message) : base(message) { }

        /// <summary>
        /// Keeps the underlying cause as InnerException while showing its own message.
        /// </summary>
        public MiverioException(string message, Exception innerException) : base(message, innerException) { }

        /// <summary>
        /// Serialization constructor that [Serializable] exceptions need for deserialization, for
        /// example when an exception crosses an AppDomain boundary.
        /// </summary>
        protected MiverioException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    /// <summary>警告</summary>
    [Serializable]
    public class WarnningException : MiverioException
    {
        /// <summary>
        /// Constructors are not inherited, so each subclass repeats the same three and forwards
        /// them to MiverioException.
        /// </summary>
        public WarnningException(string message) : base(message) { }

        public WarnningException(string message, Exception innerException) : base(message, innerException) { }

        /// <summary>
        /// Each subclass needs its own protected serialization constructor, or deserializing it
        /// fails.
        /// </summary>
        protected WarnningException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    /// <summary>没有权限</summary>
    [Serializable]
    public class AuthorityException : MiverioException
    {
        public AuthorityException(string message) : base(message) { }

        public AuthorityException(string message, Exception innerException) : base(message, innerException) { }

        protected AuthorityException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    /// <summary>数据已存在</summary>
    [Serializable]
    public class DataAlreadyExistException : MiverioException
    {
        public DataAlreadyExistException(string message) : base(message) { }

        public DataAlreadyExistException(string message, Exception innerException) : base(message, innerException) { }

        protected DataAlreadyExistException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    /// <summary>数据不存在</summary>
    [Serializable]
    public class DataNotExistException : MiverioException
    {
        public DataNotExistException(string message) : base(message) { }

        public DataNotExistException(string message, Exception innerException) : base(message, innerException) { }

        protected DataNotExistException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    /// <summary>图片不存在</summary>
    [Serializable]
    public class ImageNotExistException : MiverioException
    {
        public ImageNotExistException(string message) : base(message) { }

        public ImageNotExistException(string message, Exception innerException) : base(message, innerException) { }

        protected ImageNotExistException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    /// <summary>提示消息</summary>
    [Serializable]
    public class MessageException : MiverioException
    {
        public MessageException(string message) : base(message) { }

        public MessageException(string message, Exception innerException) : base(message, innerException) { }

        protected MessageException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    /// <summary>参数错误</summary>
    [Serializable]
    public class ParameterException : MiverioException
    {
        public ParameterException(string message) : base(message) { }

        public ParameterException(string message, Exception innerException) : base(message, innerException) { }

        protected ParameterException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    /// <summary>会话失效</summary>
    [Serializable]
    public class SessionException : MiverioException
    {
        public SessionException(string message) : base(message) { }

        public SessionException(string message, Exception innerException) : base(message, innerException) { }

        protected SessionException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    /// <summary>数据流错误</summary>
    [Serializable]
    public class StreamDataException : MiverioException
    {
        public StreamDataException(string message) : base(message) { }

        public StreamDataException(string message, Exception innerException) : base(message, innerException) { }

        protected StreamDataException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    /// <summary>文本提取失败</summary>
    [Serializable]
    public class TextExtractionException : MiverioException
    {
        public TextExtractionException(string message) : base(message) { }

        public TextExtractionException(string message, Exception innerException) : base(message, innerException) { }

        protected TextExtractionException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    /// <summary>版本不符</summary>
    [Serializable]
    public class VersionException : MiverioException
    {
        public VersionException(string message) : base(message) { }

        public VersionException(string message, Exception innerException) : base(message, innerException) { }

        protected VersionException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    /// <summary>
    /// 服务端错误的类别（FaultException&lt;ExceptionDetail&gt; 的 Detail.Type）
    /// </summary>
    public enum EnExceptionTypes
    {
        /// <summary>
        /// Values are numbered by position, Information = 0 through Authentication = 5; inserting a
        /// member renumbers those after it.
        /// </summary>
        Information,
        Exception,
        Validity,
        VmValidity,
        VmStop,
        Authentication,
    }
}
