/*
 * Shared building blocks for NVR query strings.
 */
namespace CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Private
{
    internal static class NvrRequestConstants
    {
        /// <summary>
        /// This constant already ends in its own equals sign, so appending DefaultSchemaVersion
        /// gives schemaversion=1. With ParameterStart and the two delimiters, a query reads
        /// ?schemaversion=1&amp;name=value.
        /// </summary>
        public const string SchemaVersionParameter = "schemaversion=";
        public const string DefaultSchemaVersion = "1";
        public const string ParameterStart = "?";
        public const string ParameterDelimiter = "&";
        public const string NameValueDelimiter = "=";
        public const string No = "no";
        public const string Yes = "yes";
    }
}
