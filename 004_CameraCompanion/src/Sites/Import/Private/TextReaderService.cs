/*
 * Opens a file as a StreamReader for SiteFileReader; the caller owns the returned reader and must
 * dispose it.
 */
using System.IO;
using Axis.Core.Contracts;

namespace CameraCompanion.Sites.Import.Private
{
    internal class TextReaderService : ITextReaderService
    {
        public TextReader GetTextReader(string filePath)
        {
            Parameter.RequiresNotNullOrWhiteSpace(filePath, nameof(filePath));
            return new StreamReader(filePath);
        }
    }
}
