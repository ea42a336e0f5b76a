/*
 * Declares writing a PdfDocument to the given file path asynchronously.
 */
using System.Threading.Tasks;

namespace CameraCompanion.Sites.ConfigurationSheet.Private.Composer.Pdf {
    internal interface IPdfCreatorService {
        Task SavePdfDocumentAsync(PdfDocument pdfDocument, string filePath);
    }
}
