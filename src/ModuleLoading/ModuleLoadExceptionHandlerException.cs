/*
 * Carries two exceptions at once, a primary one as InnerException and a later one as
 * NestedException, and keeps both through serialization and ToString. The nested exception is
 * written into and read back from SerializationInfo under the name "NestedException", so
 * GetObjectData and the serialization constructor must keep using the same key and type.
 */
using System;
using System.Runtime.Serialization;
using System.Security;

namespace ModuleLoading
{
    [Serializable]
    internal class ModuleLoadExceptionHandlerException : ModuleLoadException
    {
        /// <summary>
        /// Placeholders in order are the exception type, the message, the primary (inner) exception
        /// text and the nested exception text, with each exception section bracketed by start and
        /// end marker lines.
        /// </summary>
        private const string formatString = "\n{0}: {1}\n--- Start of primary exception ---\n{2}\n--- End of primary exception ---\n\n--- Start of nested exception ---\n{3}\n--- End of nested exception ---\n";

        /// <summary>
        ///     Serialization constructor.
        /// </summary>
        protected ModuleLoadExceptionHandlerException(SerializationInfo info, StreamingContext context) : base(info, context) => NestedException = (System.Exception)info.GetValue(nameof(NestedException), typeof(System.Exception));

        /// <summary>
        ///     Constructor with exception message, inner exception and nested exception.
        /// </summary>
        public ModuleLoadExceptionHandlerException(string message, System.Exception innerException, System.Exception nestedException) : base(message, innerException) => NestedException = nestedException;

        /// <summary>
        ///     Gets or sets the nestedException.
        /// </summary>
        public System.Exception NestedException { get; set; }

        /// <summary>
        ///     Override for <see cref="object.ToString()" />.
        /// </summary>
        public override string ToString()
        {
            string innerException = InnerException != null ? InnerException.ToString() : String.Empty;
            string nestedException = NestedException != null ? NestedException.ToString() : String.Empty;

            // A missing inner or nested exception yields an empty section between its markers
            // rather than a null in the output.
            return String.Format(formatString, GetType(), Message ?? String.Empty, innerException ?? String.Empty, nestedException ?? String.Empty);
        }

        /// <summary>
        ///     Override for <see cref="System.Exception.GetObjectData" />.  Required for serialization.
        /// </summary>
        [SecurityCritical]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            // Stored with the declared type System.Exception, matching the name and type the
            // serialization constructor reads back.
            info.AddValue(nameof(NestedException), NestedException, typeof(System.Exception));
        }
    }
}
