/*
 * Builds a MigraDoc document with 1.7 cm margins on all sides and one section whose Normal style
 * takes the given font's name and size. Callers add a three-field page header, a shaded title
 * band, tables and a right-aligned logo footer. Body blocks go to the last section, and each is
 * followed by an empty spacer paragraph. PageContentWidth is the printable width that the title
 * and header columns are sized to. ConvertToDocument returns the live document field itself, which
 * the PDF creator renders.
 */
namespace CameraCompanion.Sites.ConfigurationSheet.Private.Composer.Pdf
{
    using System;
    using MigraDocCore.DocumentObjectModel;
    using MigraDocCore.DocumentObjectModel.Shapes;
    using MigraDocCore.DocumentObjectModel.Tables;
    using MigraDocCore.Rendering;
    using Color = MigraDocCore.DocumentObjectModel.Color;
    using ImageSource = MigraDocCore.DocumentObjectModel.MigraDoc.DocumentObjectModel.Shapes.ImageSource;

    internal class PdfDocument
    {
        private const int TitleFontSize = 14;
        private const double MarginInCentimeter = 1.7;
        private const double LogoWidth = 30;
        private const string Separator = " ";
        private const string ParanthesisStart = " (";
        private const string ParanthesisEnd = ")";

        private readonly Document document;
        private readonly System.Drawing.Font font;
        /// <summary>
        /// Alpha 255 with equal red, green and blue of 85 gives an opaque dark grey. It is used for
        /// the title border and shading and for the header text.
        /// </summary>
        private readonly Color axisColor = new Color(255, 85, 85, 85);

        /// <summary>
        /// The static constructor runs once, before the first use of the type. The null check keeps
        /// any image source that is already set.
        /// </summary>
        static PdfDocument()
        {
            // The MigraDoc port reads image files through the image library that PdfSharpCore brings.
            if (ImageSource.ImageSourceImpl == null)
            {
                ImageSource.ImageSourceImpl = new PdfSharpCore.Utils.ImageSharpImageSource<SixLabors.ImageSharp.PixelFormats.Rgba32>();
            }
        }

        public PdfDocument(System.Drawing.Font font)
        {
            document = new Document();
            document.DefaultPageSetup.LeftMargin = Unit.FromCentimeter(MarginInCentimeter);
            document.DefaultPageSetup.RightMargin = Unit.FromCentimeter(MarginInCentimeter);
            document.DefaultPageSetup.TopMargin = Unit.FromCentimeter(MarginInCentimeter);
            document.DefaultPageSetup.BottomMargin = Unit.FromCentimeter(MarginInCentimeter);
            document.AddSection();
            this.font = font;
            var style = document.Styles["Normal"];
            style.Font.Name = font.Name;
            style.Font.Size = font.Size;
        }

        public double PageContentWidth
        {
            get
            {
                // Both margins come out of the page width: 1.7 cm on each side is about 96.4 pt in
                // total. Callers pass the result to Unit.FromPoint, so it is treated as points.
                float horizontalMargin =  (float)document.DefaultPageSetup.LeftMargin + (float)document.DefaultPageSetup.RightMargin;
                return (float)document.DefaultPageSetup.PageWidth - horizontalMargin;
            }
        }

        public void AddDocumentTitle(string siteName)
        {
            // One column spanning the full content width, with a shaded row, draws the title as a
            // grey band with white centered text.
            var titleTable = new Table
            {
                Borders =
                {
                    Width = 0.1, Color = axisColor
                }
            };
            titleTable.AddColumn(Unit.FromPoint(PageContentWidth));
            var row = new Row
            {
                Shading =
                {
                    Color = axisColor
                }
            };
            var cell = row.Cells[0];
            cell.Format.Alignment = ParagraphAlignment.Center;
            cell.Format.Font.Color = Colors.White;
            cell.Format.Font.Name = font.Name;
            cell.Format.Font.Size = TitleFontSize;
            cell.AddParagraph(siteName);
            titleTable.Rows.Add(row);

            document.LastSection.Add(titleTable);
            // An empty paragraph after the band separates it from the next table.
            AddParagraphSpacing();
        }

        public void AddTable(PdfTable pdfTable)
        {
            document.LastSection.Add(pdfTable.ConvertToTable());
            AddParagraphSpacing();
        }

        public void AddDocumentHeader(string productName, string version)
        {
            // The header gets three equal columns, each a third of the content width.
            double headerFooterFieldWidth = (PageContentWidth / 3);
            // The header is placed in the first section's primary header, so it repeats on the
            // pages of that section.
            var fieldsTable =  document.Sections[0].Headers.Primary.AddTable();
            fieldsTable.AddColumn(Unit.FromPoint(headerFooterFieldWidth));
            fieldsTable.AddColumn(Unit.FromPoint(headerFooterFieldWidth));
            fieldsTable.AddColumn(Unit.FromPoint(headerFooterFieldWidth));
            var row = fieldsTable.AddRow();
            row.Format.Font.Color = axisColor;
            // The row is centered by default; the first and last cells override this with left and
            // right alignment.
            row.Format.Alignment = ParagraphAlignment.Center;
            row.Cells[0].AddParagraph(string.Join(Separator, productName, version));
            row.Cells[0].Format.Alignment = ParagraphAlignment.Left;
            // This is the local time when the document is built, not when it is rendered,
            // formatted by the current culture.
            row.Cells[1].AddParagraph(DateTime.Now.ToString(System.Globalization.CultureInfo.CurrentCulture));
            row.Cells[1].Format.Alignment = ParagraphAlignment.Center;
            var pageNumbering = row.Cells[2].AddParagraph();
            // The page and page-count fields are filled in during rendering, giving text such as
            // "2 (5)".
            pageNumbering.AddPageField();
            pageNumbering.AddText(ParanthesisStart);
            pageNumbering.AddNumPagesField();
            pageNumbering.AddText(ParanthesisEnd);
            row.Cells[2].Format.Alignment = ParagraphAlignment.Right;
        }

        public void AddDocumentFooter(string imagePath)
        {
            // With no logo path, no footer is added at all.
            if (string.IsNullOrEmpty(imagePath)) return;
            // The footer goes to the last section, while the header uses the first; with the
            // single section from the constructor these are the same.
            var footer = document.Sections[document.Sections.Count - 1].Footers.Primary;
            footer.Format.SpaceAfter = Unit.FromCentimeter(0);
            footer.Format.SpaceBefore = Unit.FromCentimeter(0);
            var paragraph = footer.AddParagraph();
            paragraph.Format.Alignment = ParagraphAlignment.Right;
            Image image = paragraph.AddImage(ImageSource.FromFile(imagePath));
            // The logo is scaled to 30 mm wide.
            image.Width = Unit.FromMillimeter(LogoWidth);
        }

        internal Document ConvertToDocument()
        {
            return document;
        }

        /// <summary>
        /// An empty paragraph is used as the vertical gap between blocks.
        /// </summary>
        private void AddParagraphSpacing()
        {
            document.LastSection.AddParagraph();
        }
    }
}
