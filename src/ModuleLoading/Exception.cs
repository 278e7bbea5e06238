using System;
using System.Runtime.Serialization;

namespace ModuleLoading
{
    /// <summary>
    /// Inside the ModuleLoading namespace an unqualified Exception resolves to this type, so
    /// System.Exception must be written out in full there.
    /// </summary>
    [Serializable]
    internal class Exception : System.Exception
    {
        /// <summary>
        ///     Serialization constructor.
        /// </summary>
        protected Exception(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }

        /// <summary>
        ///     Constructor with exception message and inner exception.
        /// </summary>
        public Exception(string message, System.Exception innerException) : base(message, innerException)
        {
        }

        /// <summary>
        ///     Constructor with exception message.
        /// </summary>
        public Exception(string message) : base(message)
        {
        }
    }
}
