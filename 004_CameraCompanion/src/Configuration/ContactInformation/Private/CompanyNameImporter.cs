/*
 * Reads a company name from CompanyName.txt in the drop folder and returns it as a single line of
 * at most 64 characters. The text must be non-blank, well-formed as XML content and more than just
 * a byte order mark; otherwise the file is renamed to the invalid name. A successful import
 * renames the file to the saved name so it is consumed once. Unlike the other importers, it
 * returns an empty string on any failure, which tells the caller that nothing was imported.
 */
using System;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Axis.Core.Contracts;
using Axis.Core.Logging;
using Common.FileSystem;

namespace CameraCompanion.Configuration.ContactInformation.Private
{
    using System.IO;
    using System.Threading.Tasks;

    internal class CompanyNameImporter : ICompanyNameImporter
    {
        private const string CompanyNameFileName = "CompanyName.txt";
        private const string InvalidCompanyNameFileName = "CompanyName_Invalid.txt";
        private const string SavedCompanyNameFileName = "CompanyName_Saved.txt";
        private const int MaxBytesToRead = 256;
        private const int CompanyNameMaxLength = 64;

        private readonly IFileSystemOperations fileSystemOperations;
        private readonly IContactContentValidator contactContentValidator;

        public CompanyNameImporter(IFileSystemOperations fileSystemOperations, IContactContentValidator contactContentValidator)
        {
            this.fileSystemOperations = fileSystemOperations;
            this.contactContentValidator = contactContentValidator;
        }

        public async Task<string> GetCompanyNameAsync(string folder)
        {
            Parameter.RequiresNotNullOrWhiteSpace(folder);

            // Only used in the warning messages; the file actually read comes from the enumeration
            // below.
            var filename = Path.Combine(folder, CompanyNameFileName);

            try
            {
                var file = fileSystemOperations.EnumerateFiles(folder, CompanyNameFileName).FirstOrDefault();
                if (file != null)
                {
                    var companyName = await fileSystemOperations.ReadFileAsync(file, MaxBytesToRead);

                    // The UTF-8 preamble decoded to a string is the single character U+FEFF.
                    // string.IsNullOrWhiteSpace does not treat it as whitespace, so a file holding
                    // only that mark, plus any whitespace that Trim removes, is caught by the
                    // third condition.
                    var bom = Encoding.UTF8.GetString(Encoding.UTF8.GetPreamble());

                    if (string.IsNullOrWhiteSpace(companyName) || 
                        !contactContentValidator.IsValidContent(companyName) || 
                        companyName.StartsWith(bom) && companyName.Trim().Length == 1)
                    {
                        await fileSystemOperations.RenameFileAsync(file, InvalidCompanyNameFileName);
                    }
                    else 
                    { 
                        // Every run of whitespace, including line breaks and tabs, becomes one
                        // space before truncation: "A", a line break and two spaces, then "B"
                        // become "A B". Leading and trailing runs are collapsed to a space but not
                        // removed.
                        companyName = Regex.Replace(companyName, @"\s+", " ");
                        // The limit applies to characters after collapsing, so 70 characters
                        // become the first 64.
                        if (companyName.Length > CompanyNameMaxLength)
                        {
                            companyName = companyName.Remove(CompanyNameMaxLength);
                        }
                       
                        // The rename comes only after the name is ready; a failing rename makes
                        // the handlers below discard the name and return empty.
                        await fileSystemOperations.RenameFileAsync(file, Path.Combine(folder, SavedCompanyNameFileName));

                        Log.Info("Importing company name");
                        return companyName;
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

            Log.Info("No import of company name");
            return string.Empty;
        }
    }
}
