/*
 * Renders a PdfDocument's MigraDoc model and writes it to a PDF file on a long-running task; the
 * returned task completes once the file is saved.
 */
namespace CameraCompanion.Sites.ConfigurationSheet.Private.Composer.Pdf
{
    using System.Threading.Tasks;
    using Axis.Core.Threading;
    using MigraDocCore.Rendering;

    internal class PdfCreatorService : IPdfCreatorService
    {
        public Task SavePdfDocumentAsync(PdfDocument pdfDocument, string filePath)
        {
            return RenderAndSaveDocumentAsync(pdfDocument, filePath);
        }

        private static Task RenderAndSaveDocumentAsync(PdfDocument document, string filePath)
        {
            return LongRunningTask.Run(() =>
            {
                // True asks the renderer for Unicode text, so text outside Latin-1 can be written.
                var renderer = new PdfDocumentRenderer(true) { Document = document.ConvertToDocument() };
                renderer.RenderDocument();
                renderer.PdfDocument.Save(filePath);
            });
        }
    }
}
