/*
 * Turns SiteSheetData into a PDF configuration sheet. The data is validated first, then the camera
 * snapshots and the company logo are saved as temporary PNG files. A PdfDocument is built with a
 * header, title, camera tables, NVR tables and a logo footer, and handed to the PDF creator. The
 * temp folder is removed once PDF creation ends, whether it succeeds or fails. In both the camera
 * list and the NVR list, the first entry holds row titles rather than a device, and the table
 * builders remove it from the caller's list. Fonts are chosen by the UI language, with fallbacks
 * when a font is not installed.
 */
namespace CameraCompanion.Sites.ConfigurationSheet.Private.Composer
{
    using System.Collections.Generic;
    using System.Drawing;
    using System.Globalization;
    using System.Linq;
    using System.Threading.Tasks;
    using CameraCompanion.Sites.ConfigurationSheet.Private.Composer.Pdf;
    using Axis.Core.Contracts;

    internal class SheetComposerService : ISheetComposerService
    {
        private const int DevicesPerTable = 4;
        private const int NvrsPerTable = 1;
        private const int FontSize = 8;
        private const int HeaderDataAndDataFromOneCamera = 2;
        private const string JapaneseChineseFont = "KaiTi";
        private const string KoreanFont = "Malgun Gothic";
        private const string FallbackFont = "Arial";
        private const string DefaultFont = "Arial Unicode MS";
        private const string KoreanLanguageCode = "ko";
        private const string JapaneseLanguageCode = "ja";
        private const string ChineseLanguageCode = "zh";

        private readonly IPdfCreatorService pdfCreatorService;
        private readonly IImageFileService imageFileService;

        public SheetComposerService(IPdfCreatorService pdfCreatorService, IImageFileService imageFileService)
        {
            this.pdfCreatorService = pdfCreatorService;
            this.imageFileService = imageFileService;
        }

        public async Task CreateConfigurationSheetAsync(string filePath, SiteSheetData siteSheetData)
        {
            Parameter.RequiresNotNullOrWhiteSpace(filePath, "filePath");
            Parameter.RequiresNotNull(siteSheetData, "siteSheetData");

            ValidateSiteSheetData(siteSheetData);

            // Snapshots are saved before the logo, so their paths are numbered in camera order and
            // line up with the camera entries after the title entry. The logo gets the next
            // number.
            var snapshotPaths = await imageFileService.SaveImagesAsync(GetSnapshots(siteSheetData));
            // After a successful save, this list holds one path, which FirstOrDefault passes on as
            // the logo.
            var logoPaths = await imageFileService.SaveImagesAsync(new[] { siteSheetData.CompanyLogo });

            try
            {
                await CreatePdfDocumentAsync(filePath, siteSheetData, snapshotPaths, logoPaths.FirstOrDefault());
            }
            finally
            {
                // Deleting the folder removes both the snapshot files and the logo file.
                imageFileService.RemoveTempFolder();
            }
        }

        private static void ValidateSiteSheetData(SiteSheetData siteSheetData)
        {
            // At least two entries are needed: the title entry and one camera.
            if (siteSheetData.CameraSheetData.Count < 2)
                throw new ConfigurationSheetException("Site sheet validation failed, no camera data");

            var titleData = siteSheetData.CameraSheetData.First();
            if (titleData.Snapshot != null)
                throw new ConfigurationSheetException("The first camera sheet data (used for titles) should not contain a snapshot.");

            var categoryCount = titleData.ConfigurationGroups.Count;
            // The title entry may not have a snapshot, so this count must equal Count - 1, which
            // means every camera has one. For example, 5 entries need 4 snapshots.
            var hasSnapshots = siteSheetData.CameraSheetData.Count(cameraData => cameraData.Snapshot != null);

            if (hasSnapshots != siteSheetData.CameraSheetData.Count - 1)
                throw new ConfigurationSheetException("All cameras must have a snapshot.");

            // Every entry, including the title entry, must have the same number of groups as the
            // title.
            if (siteSheetData.CameraSheetData.Any(s => s.ConfigurationGroups.Count != categoryCount))
                throw new ConfigurationSheetException("Site sheet validation failed, the size of the categories does not match.");

            ValidateCategoryData(siteSheetData, titleData);
        }
        
        private static void ValidateCategoryData(SiteSheetData siteSheetData, CameraSheetData titleData) 
        {
            // For each of the title's categories, every entry must have exactly one group with
            // that name, and that group must hold the same number of items. For example, if the
            // title's group has 6 items, a camera with 5 items fails, and so does one with two
            // groups of that name. The error reports the first match's count, or 0 when there is
            // none. Matching here is by name, but the table code later pairs groups by index, so
            // entries are expected to list their groups in the title's order.
            foreach (var categoryGroup in titleData.ConfigurationGroups)
            {
                var numberOfCategoryData = categoryGroup.CategoryData.Count;
                foreach (var data in siteSheetData.CameraSheetData)
                {
                    var dataCount = data.ConfigurationGroups.Where(group => string.Equals(group.Category, categoryGroup.Category)).Select(group => group.CategoryData).ToList();
                    if (dataCount.Count != 1 || dataCount.First().Count != numberOfCategoryData)  
                        throw new ConfigurationSheetException(string.Format(CultureInfo.InvariantCulture, "Site sheet validation failed, data items mismatch in {0}, expected {1} but was {2}", categoryGroup.Category, numberOfCategoryData, dataCount.Select(d => d.Count).FirstOrDefault()));
                }
            }
        }

        private static IList<Image> GetSnapshots(SiteSheetData siteSheetData)
        {
            // Order is kept, and the title entry is left out because it has no snapshot.
            return siteSheetData.CameraSheetData.Where(cameraData => cameraData.Snapshot != null).Select(cameraData => cameraData.Snapshot).ToList();
        }

        private async Task CreatePdfDocumentAsync(string filePath, SiteSheetData siteSheetData, IList<string> snapshotPaths, string logoPath)
        {
            var currentLanguage = CultureInfo.CurrentUICulture.TwoLetterISOLanguageName.ToLower(CultureInfo.InvariantCulture);
            // The header font is Arial Unicode MS when it is installed; otherwise the localized
            // font is used, which falls back to Arial.
            using (var fontHeader = IsFontInstalled(DefaultFont) ? new Font(DefaultFont, FontSize) : GetLocalizedFont())
            {
                // For Korean, Japanese and Chinese UI languages, the content always uses the
                // localized font, even when Arial Unicode MS is installed.
                if (currentLanguage.Equals(KoreanLanguageCode) || currentLanguage.Equals(JapaneseLanguageCode) || currentLanguage.Equals(ChineseLanguageCode))
                {
                    using (var fontContent = GetLocalizedFont())
                    {
                        var document = new PdfDocument(fontHeader);
                        document.AddDocumentHeader(siteSheetData.ProductName, siteSheetData.ProductVersion);
                        document.AddDocumentTitle(siteSheetData.SiteName);
                        AddCameraTable(siteSheetData, snapshotPaths, document, fontHeader, fontContent);
                        AddNvrTable(siteSheetData, document, fontHeader, fontContent);
                        document.AddDocumentFooter(logoPath);
                        // The await is inside both using blocks, so the fonts are not disposed
                        // until the PDF has been saved.
                        await pdfCreatorService.SavePdfDocumentAsync(document, filePath);
                    }
                }
                else
                {
                    // For all other languages, the content uses Arial Unicode MS, or Arial if it
                    // is not installed.
                    using (var fontContent = (IsFontInstalled(DefaultFont) ? new Font(DefaultFont, FontSize) : new Font(FallbackFont, FontSize)))
                    {
                        var document = new PdfDocument(fontHeader);
                        document.AddDocumentHeader(siteSheetData.ProductName, siteSheetData.ProductVersion);
                        document.AddDocumentTitle(siteSheetData.SiteName);
                        AddCameraTable(siteSheetData, snapshotPaths, document, fontHeader, fontContent);
                        AddNvrTable(siteSheetData, document, fontHeader, fontContent);
                        document.AddDocumentFooter(logoPath);
                        await pdfCreatorService.SavePdfDocumentAsync(document, filePath);
                    }
                }
            }
        }
        
        private static void AddCameraTable(SiteSheetData siteSheetData, IList<string> snapshotPaths, PdfDocument pdfDocument, Font fontHeader, Font fontContent)
        {
            // The title entry is removed from the caller's list, so the loop sees only cameras,
            // and a second call would treat the first camera as the titles.
            var titleSheetData = siteSheetData.CameraSheetData.First();
            siteSheetData.CameraSheetData.RemoveAt(0);

            // The loop steps by 4 up to and including Count. With 9 cameras, i is 0, 4 and 8,
            // giving tables of 4, 4 and 1. With 8 cameras, i = 8 yields nothing and no table is
            // added. Snapshot paths are skipped by the same i, so each camera stays paired with
            // its path.
            for (var i = 0; i <= siteSheetData.CameraSheetData.Count; i += DevicesPerTable)
            {
                CreateCameraTable(
                    siteSheetData.CameraSheetData.Skip(i), 
                    snapshotPaths.Skip(i), 
                    pdfDocument, 
                    titleSheetData,
                    fontHeader,
                    fontContent);
            }
        }
        
        private static void CreateCameraTable(IEnumerable<CameraSheetData> cameraSheetData, IEnumerable<string> snapshotPaths, PdfDocument pdfDocument, CameraSheetData titleSheetData, Font fontHeader, Font fontContent)
        {
            // A table takes at most 4 devices. Its column count is the device count plus one for
            // the title column.
            var cutCameraSheetDataList = cameraSheetData.Take(DevicesPerTable).ToList();
            var cutSnapshotPathList = snapshotPaths.Take(DevicesPerTable).ToList();
            if (cutCameraSheetDataList.Any())
            {
                var pdfTable = new PdfTable(cutCameraSheetDataList.Count + 1, pdfDocument.PageContentWidth, fontHeader, fontContent, NvrsPerTable);
                // The snapshot row gets each camera's file path together with its image, in the
                // same order.
                pdfTable.AddSnapshotRow(cutSnapshotPathList, cutCameraSheetDataList.Select(a => a.Snapshot));
                AddConfigurationGroupsDataToTable(pdfTable, titleSheetData, cutCameraSheetDataList);
                pdfTable.KeepTogether();
                pdfDocument.AddTable(pdfTable);
            }
        }

        private static void AddConfigurationGroupsDataToTable(PdfTable pdfTable, DeviceSheetData titleSheetData, IEnumerable<DeviceSheetData> sheetData)
        {
            // For each group index, a category row is added (the first through
            // AddFirstTableCategory), then a column of titles, then one column per device. Groups
            // are taken by position, not by name.
            for (var i = 0; i < titleSheetData.ConfigurationGroups.Count; i++)
            {
                if (i == 0)
                {
                    pdfTable.AddFirstTableCategory(titleSheetData.ConfigurationGroups[i].Category);
                }
                else
                {
                    pdfTable.AddTableCategory(titleSheetData.ConfigurationGroups[i].Category);
                }
                pdfTable.AddTableColumn(titleSheetData.ConfigurationGroups[i].CategoryData.ToArray());
                foreach (var data in sheetData)
                {
                    pdfTable.AddTableColumn(data.ConfigurationGroups[i].CategoryData.ToArray());
                }
            }
        }

        private static void AddNvrTable(SiteSheetData siteSheetData, PdfDocument pdfDocument, Font fontHeader, Font fontContent)
        {
            // The NVR section is skipped when the list is empty. Only camera data is validated
            // beforehand.
            if (!siteSheetData.NvrSheetData.Any()) return;
            
            var titleSheetData = siteSheetData.NvrSheetData.First();
            // As with cameras, the title entry is removed from the caller's list.
            siteSheetData.NvrSheetData.RemoveAt(0);
            // Each step moves by 1, so each table holds one NVR. A title plus 2 NVRs gives i = 0,
            // 1 and 2, which builds tables for both NVRs, and the last step is empty. A list
            // holding only the title entry builds no table.
            for (var i = 0; i <= siteSheetData.NvrSheetData.Count; i++)
            {
                CreateNvrTable(siteSheetData.NvrSheetData.Skip(i), pdfDocument, titleSheetData, fontHeader, fontContent);
            }
        }

        private static void CreateNvrTable(IEnumerable<DeviceSheetData> nvrSheetData, PdfDocument pdfDocument, DeviceSheetData titleSheetData, Font fontHeader, Font fontContent)
        {
            // At most one NVR is taken per table.
            var cutNvrSheetDataList = nvrSheetData.Take(NvrsPerTable).ToList();
            if (cutNvrSheetDataList.Any())
            {
                var pdfTable = new PdfTable(cutNvrSheetDataList.Count + 1, pdfDocument.PageContentWidth, fontHeader, fontContent, DevicesPerTable);
                AddConfigurationGroupsDataToTable(pdfTable, titleSheetData, cutNvrSheetDataList);
                pdfTable.KeepTogether();
                pdfDocument.AddTable(pdfTable);
            }
        }

        private static bool IsFontInstalled(string fontName)
        {
            // When a font name is not installed, System.Drawing substitutes another family. A name
            // that differs from the requested one, ignoring case, therefore means the font is
            // missing.
            using (var font = new Font(fontName, FontSize))
            {
                return string.Equals(fontName, font.Name, System.StringComparison.OrdinalIgnoreCase);
            }
        }

        private static Font GetLocalizedFont()
        {
            // Korean maps to Malgun Gothic, and Japanese and Chinese map to KaiTi. Any other
            // language, or a missing font, falls through to Arial.
            switch (CultureInfo.CurrentUICulture.TwoLetterISOLanguageName)
            {
                case KoreanLanguageCode:
                    if (IsFontInstalled(KoreanFont))
                    {
                        return new Font(KoreanFont, FontSize);
                    }
                    break;
                case JapaneseLanguageCode:
                case ChineseLanguageCode:
                    if (IsFontInstalled(JapaneseChineseFont))
                    {
                        return new Font(JapaneseChineseFont, FontSize);
                    }
                    break;
            }
            return new Font(FallbackFont, FontSize);
        }
    }
}
