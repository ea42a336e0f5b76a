/*
 * Exception type the import service throws when a site file's contents fail validation.
 */
namespace CameraCompanion.Sites.Import.Private
{
    using System;

    [Serializable]
    internal class ImportSiteException : Exception
    {
        public ImportSiteException(Exception innerException = null)
            : base(string.Empty, innerException)
        {
        }
    }
}
