/*
 * Imports contact information from a folder in the user's personal documents folder into the
 * contact information setting. The company name is imported first and acts as a gate: only a
 * non-blank name causes the details and image importers to run. Each of those returns the
 * currently stored value when it has nothing new. The three values are then written as one new
 * ContactInformationSerializable, which replaces the setting as a whole.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Axis.Core.Logging;
using Common.FileSystem;
using static System.Environment;

namespace CameraCompanion.Configuration.ContactInformation.Private
{
    using System.Xml;

    internal class ContactInformationService : IContactInformationService
    {
        /// <summary>
        /// Fixed location under SpecialFolder.Personal; all three importers receive this same
        /// folder.
        /// </summary>
        private readonly string contactInformationFolder = Path.Combine(GetFolderPath(SpecialFolder.Personal), "App - Contact Information");
        private readonly IFileSystemOperations fileSystemOperations;
        private readonly IContactInformationSetting contactInformationSetting;
        private readonly ICompanyNameImporter companyNameImporter;
        private readonly ICompanyDetailsImporter companyDetailsImporter;
        private readonly ICompanyImageImporter companyImageImporter;

        public ContactInformationService(IFileSystemOperations fileSystemOperations, IContactInformationSetting contactInformationSetting, 
            ICompanyNameImporter companyNameImporter, ICompanyDetailsImporter companyDetailsImporter, ICompanyImageImporter companyImageImporter)
        {
            this.fileSystemOperations = fileSystemOperations;
            this.contactInformationSetting = contactInformationSetting;
            this.companyNameImporter = companyNameImporter;
            this.companyDetailsImporter = companyDetailsImporter;
            this.companyImageImporter = companyImageImporter;
        }

        public async Task ImportContactInformationAsync()
        {
            if (fileSystemOperations.DirectoryExists(contactInformationFolder))
            {
                var companyName = await companyNameImporter.GetCompanyNameAsync(contactInformationFolder);
                // An empty name means no valid CompanyName.txt was imported, so nothing else is
                // touched: the details and image files keep their names and the setting is left
                // unchanged.
                if (!string.IsNullOrWhiteSpace(companyName))
                {
                    Log.Info("Importing contact information");

                    var contactInformationDetails = await companyDetailsImporter.GetCompanyDetailsAsync(contactInformationFolder);
                    // The importers are awaited in sequence, not in parallel; the image importer
                    // deletes the previously stored picture before copying the new one.
                    var pictureFilePath = await companyImageImporter.GetCompanyImageAsync(contactInformationFolder);

                    var value = new ContactInformationSerializable()
                    {
                        CompanyName = companyName,
                        ContactInformationDetails = contactInformationDetails,
                        PictureFilePath = pictureFilePath
                    };

                    try
                    {
                        // An XmlException while storing is logged and the imported values are
                        // lost, even though the source files have already been renamed as
                        // imported.
                        contactInformationSetting.Value = value;
                    }
                    catch (XmlException ex)
                    {
                        Log.Error("Could not save contact information to setting. Error: {0}", ex);
                    }
                }
            }   
        }
    }
}
