/*
 * Imports a company picture from the drop folder into the application data folder.
 * GetValidImageFile picks the first file named Image whose extension is offered by a GDI+ image
 * encoder and which the verifier can also decode. GetCompanyImageAsync then deletes the picture
 * the setting currently references, copies the new file to a fixed name that keeps the source
 * extension, and renames the source to mark it imported. It returns the new path on success and
 * the stored path otherwise, so callers can assign the result directly.
 */
namespace CameraCompanion.Configuration.ContactInformation.Private
{
    using System;
    using System.Collections.Generic;
    using System.Drawing.Imaging;
    using System.IO;
    using System.Linq;
    using System.Threading.Tasks;
    using Axis.Core.Logging;
    using global::Common.FileSystem;
    using global::Common.Settings;

    internal class CompanyImageImporter : ICompanyImageImporter
    {
        /// <summary>
        /// Used as the name stem only; the enumeration accepts any extension, and the extension is
        /// filtered afterwards.
        /// </summary>
        private const string CompanyImageFileName = "Image";
        private const string SavedCompanyImageFileName = "Image_Saved";
        private const string ContactInformationImageFileName = "ContactInfoPicture";
        private const char ImageFileExtensionSeparator = ';';
        private const string ImageFileExtensionNotUsedCharacter = "*";

        private readonly IContactInformationSetting contactInformationSetting;
        private readonly IFileSystemOperations fileSystemOperations;
        private readonly IImageVerifierService imageVerifierService;
        private readonly IApplicationDataPath applicationDataPath;

        public CompanyImageImporter(IContactInformationSetting contactInformationSetting,
            IFileSystemOperations fileSystemOperations,
            IImageVerifierService imageVerifierService, IApplicationDataPath applicationDataPath)
        {
            this.contactInformationSetting = contactInformationSetting;
            this.fileSystemOperations = fileSystemOperations;
            this.imageVerifierService = imageVerifierService;
            this.applicationDataPath = applicationDataPath;
        }

        public async Task<string> GetCompanyImageAsync(string contactInformationFolder)
        {
            var imageFile = GetValidImageFile(contactInformationFolder);
            if (imageFile != null)
            {
                var savedFilename = SavedCompanyImageFileName + Path.GetExtension(imageFile);
                // The stored copy always uses the ContactInfoPicture stem plus the source
                // extension, so Image.PNG becomes ContactInfoPicture.PNG under the application
                // data path.
                var destinationFilename = Path.Combine(applicationDataPath.Value, ContactInformationImageFileName + Path.GetExtension(imageFile));

                try
                {
                    // The old picture is removed first because a new file with a different
                    // extension would not overwrite it; a blank stored path means there is nothing
                    // to delete.
                    if (!string.IsNullOrWhiteSpace(contactInformationSetting.Value.PictureFilePath))
                    {
                        fileSystemOperations.DeleteFile(contactInformationSetting.Value.PictureFilePath);
                    }
                    
                    // The copy overwrites an existing file of the same name. The source is renamed
                    // only after the copy, so a failed copy leaves the source under its original
                    // name.
                    await fileSystemOperations.CopyFileAsync(imageFile, destinationFilename, true);
                    await fileSystemOperations.RenameFileAsync(imageFile, savedFilename);
                    Log.Info("Company image imported.");

                    return destinationFilename;
                }
                catch (IOException)
                {
                    Log.Warn("Could not read file {0}", imageFile);
                }
                catch (UnauthorizedAccessException)
                {
                    Log.Warn("Could not access file {0}", imageFile);
                }
            }

            Log.Info("Company image not imported.");
            // Also reached when no candidate file exists; the caller then keeps the previously
            // stored path.
            return contactInformationSetting.Value.PictureFilePath;
        }

        private string GetValidImageFile(string folder)
        {
            // The pattern Image.* selects candidates. The extension filter runs before the
            // costlier decode check, and the first file that decodes wins, in enumeration order.
            return fileSystemOperations.EnumerateFiles(folder, CompanyImageFileName + ".*")
                .Where(IsCorrectExtension)
                .FirstOrDefault(file => imageVerifierService.IsImageFile(file));
        }

        private static bool IsCorrectExtension(string file)
        {
            // Compares the file's extension, dot included, without regard to case; the extension
            // list is rebuilt for every file checked.
            return GetSupportedExtensions()
                .Any((ext) => String.Equals(Path.GetExtension(file), ext, StringComparison.OrdinalIgnoreCase));
        }

        private static IEnumerable<string> GetSupportedExtensions()
        {
            var imageFileExtensionList = new List<string>();

            foreach (ImageCodecInfo codec in ImageCodecInfo.GetImageEncoders())
            {
                // An encoder's FilenameExtension lists patterns such as "*.BMP;*.DIB;*.RLE".
                // Removing the asterisks and splitting on the semicolon yields ".BMP", ".DIB" and
                // ".RLE", which match the dotted form returned by Path.GetExtension.
                foreach (var extension in codec.FilenameExtension
                    .Replace(ImageFileExtensionNotUsedCharacter, string.Empty)
                    .Split(ImageFileExtensionSeparator))
                {
                    imageFileExtensionList.Add(extension);
                }
            }

            return imageFileExtensionList;
        }
    }
}
