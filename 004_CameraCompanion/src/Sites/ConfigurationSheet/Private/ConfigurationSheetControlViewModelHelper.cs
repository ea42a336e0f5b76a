/*
 * Makes a site-based file name usable on disk by removing every invalid file-name and path
 * character, plus '='. It prefixes the default site name when only the template's fixed part
 * remains.
 */
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using CameraCompanion.Properties;

namespace CameraCompanion.Sites.ConfigurationSheet.Private
{
    internal static class ConfigurationSheetControlViewModelHelper 
    {
        public static string RemoveInvalidCharacters(string fileName, string fileNameTemplate)
        {
            var invalidCharList = new List<char>(Path.GetInvalidFileNameChars());
            invalidCharList.AddRange(Path.GetInvalidPathChars());
            invalidCharList.Add('=');

            foreach (var item in invalidCharList)
            {
                fileName = fileName.Replace(item.ToString(), string.Empty);
            }

            // For example, a name "??" gives "??.pdf", which becomes ".pdf". That equals the
            // template with an empty name, so the default site name is prefixed.
            if (fileName.Equals(string.Format(CultureInfo.InvariantCulture, fileNameTemplate, string.Empty)))
            {
                return Resources.Default_CameraCompanion_Site_Name + fileName;
            }

            return fileName;
        }
    }
}
