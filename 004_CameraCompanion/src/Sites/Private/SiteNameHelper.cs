using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using CameraCompanion.Sites.InternetSites;

namespace CameraCompanion.Sites.Private
{
    /// <summary>
    /// Site names are compared without regard to case; a taken name gets the first free " (n)"
    /// suffix, starting at 2.
    /// </summary>
    internal class SiteNameHelper : ISiteNameHelper
    {
        public string SuggestNewName(string siteName, IEnumerable<string> currentSiteNames)
        {
            var names = new HashSet<string>(currentSiteNames ?? Enumerable.Empty<string>(), StringComparer.OrdinalIgnoreCase);
            var name = (siteName ?? string.Empty).Trim();
            if (!names.Contains(name))
            {
                return name;
            }

            for (int number = 2; ; number++)
            {
                var candidate = string.Format(CultureInfo.InvariantCulture, "{0} ({1})", name, number);
                if (!names.Contains(candidate))
                {
                    return candidate;
                }
            }
        }

        public string GetSiteNameFromFileName(string fileName)
        {
            return Path.GetFileNameWithoutExtension(fileName ?? string.Empty).Trim();
        }
    }
}
