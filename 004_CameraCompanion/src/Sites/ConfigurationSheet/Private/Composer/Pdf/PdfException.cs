/*
 * An exception for PDF composition failures, with an optional message and inner exception, plus
 * the constructor that serialization uses.
 */
namespace CameraCompanion.Sites.ConfigurationSheet.Private.Composer.Pdf
{
    using System;
    using System.Runtime.Serialization;

    [Serializable]
    internal class PdfException : Exception
    {
        public PdfException(string message = null, Exception innerException = null) : base(message, innerException)
        {
        }

        protected PdfException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
