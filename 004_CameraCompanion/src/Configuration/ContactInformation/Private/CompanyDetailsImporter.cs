/*
 * Imports the company details text from a drop folder. It looks for Details.txt, reads a
 * size-capped amount, checks that the text is well-formed as XML content, cuts it to a maximum
 * length and renames the file so it is consumed once. Blank or invalid files are renamed to the
 * invalid name. In every case except a successful import, the details already stored in the
 * contact information setting are returned, so callers keep the old value.
 */
using Axis.Core.Logging;
using Common.FileSystem;

namespace CameraCompanion.Configuration.ContactInformation.Private
{
    using System;
    using System.IO;
    using System.Linq;
    using System.Threading.Tasks;

    internal class CompanyDetailsImporter : ICompanyDetailsImporter
    {
        private const string CompanyDetailsFileName = "Details.txt";
        private const string SavedCompanyDetailsFileName = "Details_Saved.txt";
        private const string InvalidCompanyDetailsFileName = "Details_Invalid.txt";

        /// <summary>
        /// MaxBytesToRead caps how much of the file is read; CompanyDetailsMaxLength caps the
        /// characters kept afterwards, so 700 read characters become the first 550.
        /// </summary>
        private const int MaxBytesToRead = 2200;
        private const int CompanyDetailsMaxLength = 550;
        
        private readonly IContactInformationSetting contactInformationSetting;

        private readonly IFileSystemOperations fileSystemOperations;
        private readonly IContactContentValidator contactContentValidator;

        public CompanyDetailsImporter(IContactInformationSetting contactInformationSetting,
            IFileSystemOperations fileSystemOperations, IContactContentValidator contactContentValidator)
        {
            this.contactInformationSetting = contactInformationSetting;
            this.fileSystemOperations = fileSystemOperations;
            this.contactContentValidator = contactContentValidator;
        }

        public async Task<string> GetCompanyDetailsAsync(string folder)
        {
            var filename = Path.Combine(folder, CompanyDetailsFileName);
            try
            {
                // Exact-name lookup: once the file has been renamed to the saved or invalid name
                // it is no longer found, so each dropped file is processed one time.
                var file = fileSystemOperations.EnumerateFiles(folder, CompanyDetailsFileName).FirstOrDefault();
                if (file != null)
                {
                    var companyDetails = await fileSystemOperations.ReadFileAsync(file, MaxBytesToRead);

                    // Blank text, or text that does not parse as XML content under
                    // IContactContentValidator, is set aside under the invalid name instead of
                    // being imported.
                    if (string.IsNullOrWhiteSpace(companyDetails) ||
                        !contactContentValidator.IsValidContent(companyDetails))
                    {
                        await fileSystemOperations.RenameFileAsync(file, InvalidCompanyDetailsFileName);
                    }
                    else 
                    {
                        if (companyDetails.Length > CompanyDetailsMaxLength)
                        {
                            companyDetails = companyDetails.Remove(CompanyDetailsMaxLength);
                        }

                        // The rename comes only after validation and truncation; if it throws, the
                        // handlers below make the method return the stored details instead of the
                        // new text.
                        await fileSystemOperations.RenameFileAsync(file, SavedCompanyDetailsFileName);

                        Log.Info("Importing company details");
                        return companyDetails;                  
                    }
                }
            }
            catch (IOException)
            {
                Log.Warn("Could not read file {0}", filename);
            }
            catch (UnauthorizedAccessException)
            {
                Log.Warn("Could not access file {0}", filename);
            }

            Log.Info("No import of company details");
            // Reached when there is no file, the content is invalid, or an IO or access failure
            // occurred; other exception types are not caught and propagate.
            return contactInformationSetting.Value.ContactInformationDetails;
        }
    }
}
