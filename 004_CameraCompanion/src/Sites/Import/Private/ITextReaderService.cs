/*
 * Declares opening a text reader for a file path.
 */
using System.IO;

namespace CameraCompanion.Sites.Import.Private {
    internal interface ITextReaderService {
        TextReader GetTextReader(string filePath);
    }
}
