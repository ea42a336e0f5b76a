/*
 * Builds a MigraDoc table for the PDF configuration sheet. It has a bold first column of fixed
 * width followed by content columns. Callers fill it with category rows that span the full width,
 * plain rows, column-wise data blocks and a snapshot row that always lands on top, then may call
 * KeepTogether and take the result from ConvertToTable. AddTableColumn relies on a running counter
 * together with the column count, so that several calls in turn fill one shared block of rows.
 * Long words are broken up by measuring them with PdfSharpCore before they are inserted.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using MigraDocCore.DocumentObjectModel;
using MigraDocCore.DocumentObjectModel.Tables;
using PdfSharpCore.Drawing;
using PdfSharpCore.Pdf;
using Color = MigraDocCore.DocumentObjectModel.Color;
using ImageSource = MigraDocCore.DocumentObjectModel.MigraDoc.DocumentObjectModel.Shapes.ImageSource;
using Font = System.Drawing.Font;

namespace CameraCompanion.Sites.ConfigurationSheet.Private.Composer.Pdf
{
    internal class PdfTable
    {
        private const double ImageScaleFactor = 0.94;
        private const int CategoryFontSize = 9;
        private const int MaxColumns = 5;
        private const double SnapshotHeight = 2.75;
        private const int ArabicMaxWordWidth = 70;
        private const int DefaultMaxWordWidth = 95;
        private const string ArabicLanguageCode = "ar";
        /// <summary>
        /// Width limit for an unbroken run of text, compared against XGraphics.MeasureString
        /// results; it is lower when the current UI language is Arabic.
        /// </summary>
        private readonly int maxWordWidth = Equals(CultureInfo.CurrentUICulture.TwoLetterISOLanguageName, ArabicLanguageCode) ? ArabicMaxWordWidth : DefaultMaxWordWidth;
        private readonly Unit firstColumnWidth = Unit.FromCentimeter(3);
        private readonly int columns;
        private readonly Table table;
        private readonly Unit columnWidth;
        private readonly Color axisColor = new Color(255, 85, 85, 85);
        private readonly Font font;
        private int totalColumns = 0;

        public PdfTable(int columns, double contentWidth, Font fontHeaders, Font fontContent, int factor = 1)
        {
            this.columns = columns;
            table = new Table { Borders = { Width = 0.1, Color = axisColor } };

            var column = table.AddColumn(firstColumnWidth);
            column.Format.Font.Bold = true;

            // Total width a minus first column size regarded to table
            columnWidth = (Unit)((contentWidth - firstColumnWidth) / 4);

            // Adds columns - 1 content columns after the first column. Each gets the fixed quarter
            // of the remaining width, scaled by factor. For example, with factor 2 each content
            // column is twice columnWidth.
            for (int i = 1; i < columns; i++)
            {
                column = table.AddColumn((Unit)((float)columnWidth * factor));
                column.Format.Font.Name = fontContent.Name;
                column.Format.Font.Size = fontContent.Size;
            }

            // The header font is stored only to measure text in InsertSpacesInLongWords; content
            // columns take their font from fontContent above.
            font = fontHeaders;
        }

        /// <summary>
        /// The first category is drawn as white text on the dark axis gray, and later categories
        /// use light gray with black text.
        /// </summary>
        public void AddFirstTableCategory(string categoryText)
        {
            AddTableCategory(categoryText, axisColor, Colors.White);
        }

        public void AddTableCategory(string categoryText)
        {
            AddTableCategory(categoryText, Colors.LightGray, Colors.Black);
        }

        public void AddTableRow(params string[] content)
        {
            var currentRow = table.AddRow();
            // String i goes into cell i of a new row, starting with the bold first column.
            for (int i = 0; i < content.Length; i++)
            {
                currentRow.Cells[i].AddParagraph(content[i]);
            }
        }

        public void AddTableColumn(params string[] content)
        {
            // Index cycles through 0..columns-1. With columns = 5, calls one to five fill cells 0
            // to 4, and the sixth call returns to index 0 and starts a new block.
            int index = totalColumns++ % columns;
            // Only the first call of each block appends rows, one per string. The later calls in
            // the block write into those rows, so every call in a block must pass the same number
            // of strings.
            if (index == 0)
            {
                for (int i = 0; i < content.Length; i++)
                {
                    table.AddRow();
                }
            }

            for (int i = 0; i < content.Length; i++)
            {
                // Addresses the last content.Length rows. For example, with 10 rows and 4 strings,
                // strings 0 to 3 go to rows 6 to 9.
                var row = table.Rows[i + table.Rows.Count - content.Length];
                row.Cells[index].AddParagraph(InsertSpacesInLongWords(content[i]));
                row.VerticalAlignment = VerticalAlignment.Center;
            }
        }

        /// <summary>
        /// Paths and images are matched by index. Image i is placed in cell i + 1, so the first
        /// column stays empty, and images must hold an entry for every non-null path.
        /// </summary>
        public void AddSnapshotRow(IList<string> imagePaths, IEnumerable<Image> images)
        {
            var imageList = images.ToList();
            var snapShotRow = new Row
            {
                Height = Unit.FromCentimeter(SnapshotHeight),
                HeightRule = RowHeightRule.Exactly,
                VerticalAlignment = VerticalAlignment.Center,
                Format = {Alignment = ParagraphAlignment.Center}
            };

            for (int i = 0; i < imagePaths.Count; i++)
            {
                var path = imagePaths[i];
                if (path == null)
                    continue;

                var cell = snapShotRow.Cells[i + 1];
                cell.VerticalAlignment = VerticalAlignment.Center;
                cell.Format.Alignment = ParagraphAlignment.Center;
                var image = cell.AddParagraph().AddImage(ImageSource.FromFile(path));
                image.LockAspectRatio = true;

                // Fits the image along whichever side is tighter. For example, a 640x480 image in
                // a 99 pt column and a 78 pt row gives 6.46 > 6.15, so the width is fitted. The
                // 0.94 scale then leaves a margin in the cell.
                if (imageList[i].Width / (float) columnWidth > imageList[i].Height / (float) snapShotRow.Height)
                {
                    image.Width = columnWidth;
                    image.ScaleWidth = ImageScaleFactor;
                }
                else
                {
                    image.Height = snapShotRow.Height;
                    image.ScaleHeight = ImageScaleFactor;
                }
            }

            // Inserting at index 0 puts the snapshots above all existing rows, whenever this is
            // called.
            table.Rows.InsertObject(0, snapShotRow);
        }

        public void KeepTogether()
        {
            // Binds the first row to every row after it, so call this after all rows are added.
            table.Rows[0].KeepWith = table.Rows.Count - 1;
        }

        internal Table ConvertToTable()
        {
            // Returns the live instance, so later calls on this object still change the returned
            // table.
            return table;
        }

        private string InsertSpacesInLongWords(string content)
        {
            string newContent;
            // A temporary PDF page exists only to get an XGraphics for measuring text and is
            // disposed afterwards.
            using (var document = new PdfSharpCore.Pdf.PdfDocument())
            using (var graphics = XGraphics.FromPdfPage(document.AddPage()))
            {
                var xFont = new XFont(font.Name, font.Size);
                // Blank text, or text whose full width fits the limit, is returned unchanged.
                if (content.Trim().Length > 0 && graphics.MeasureString(content, xFont).Width > maxWordWidth)
                {
                    var stringBuilder = new System.Text.StringBuilder();
                    var tempSb = new System.Text.StringBuilder();
                    foreach (var character in content)
                    {
                        tempSb.Append(character);
                        // When the current segment grows past the limit, a space is inserted
                        // before the character that crossed it. The segment is then flushed, and
                        // measuring restarts from the next character.
                        if (graphics.MeasureString(tempSb.ToString(), xFont).Width > maxWordWidth)
                        {
                            tempSb.Insert(tempSb.Length - 1, ' ');
                            stringBuilder.Append(tempSb);
                            tempSb.Clear();
                        }
                        else if (char.IsWhiteSpace(character))
                        {
                            stringBuilder.Append(tempSb);
                            tempSb.Clear();
                        }
                    }
                    // Flushes the trailing segment that never reached the limit or a space.
                    stringBuilder.Append(tempSb);
                    newContent = stringBuilder.ToString();
                }
                else
                {
                    newContent = content;
                }
            }
            return newContent;
        }

        private void AddTableCategory(string categoryText, Color background, Color foreground)
        {
            var row = new Row { Shading = { Color = background } };
            var cell = row.Cells[0];
            cell.Format.Font.Bold = false;
            cell.Format.Font.Color = foreground;
            cell.Format.Font.Size = CategoryFontSize;
            // Merges across the remaining columns - 1 cells so the category spans the whole row.
            // Bold is turned off to override the bold first column.
            cell.MergeRight = columns - 1;
            cell.AddParagraph(categoryText);
            table.Rows.Add(row);
        }
    }
}
