using System;
using System.Runtime.Serialization;

namespace ModuleLoading
{
    /// <summary>
    /// Derives from System.Exception directly, not from ModuleLoading.Exception. Nested is a fixed
    /// marker text ending in a newline, and it is kept as a const so the exact text can be matched.
    /// </summary>
    [Serializable]
    internal class ModuleLoadException : System.Exception
    {
        /// <summary>
        ///     Hidden marker string used to indicate a nested exception from C# to C++.
        /// </summary>
        public const string Nested = "A nested exception occurred after the primary exception that caused the C++ module to fail to load.\n";

        /// <summary>
        ///     Serialization constructor.
        /// </summary>
        protected ModuleLoadException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }

        /// <summary>
        ///     Constructor with exception message and inner exception.
        /// </summary>
        public ModuleLoadException(string message, System.Exception innerException) : base(message, innerException)
        {
        }

        /// <summary>
        ///     Constructor with exception message.
        /// </summary>
        public ModuleLoadException(string message) : base(message)
        {
        }
    }
}
