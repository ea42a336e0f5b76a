/*
 * Reads the product version stored in a file's version resource and parses it into a Version that
 * always has four components. It reports false instead of throwing when the file does not exist or
 * the text does not parse.
 */
using System;
using System.Diagnostics;
using System.IO;

namespace CameraCompanion.ApplicationWindow.Menu.ProductUpdates.Private
{
    internal class ProductVersionParser : IProductVersionParser
    {
        public bool TryParseProductVersion(string filePath, out Version version)
        {
            try
            {
                return TryParseVersion(
                    FileVersionInfo.GetVersionInfo(filePath).ProductVersion,
                    out version);
            }
            catch (FileNotFoundException)
            {
                // A missing file is treated like an unparsable version, so callers only need to
                // check the return value.
                version = null;
                return false;
            }
        }

        private static bool TryParseVersion(string versionString, out Version version)
        {
            if (!Version.TryParse(versionString, out version))
            {
                return false;
            }

            if (version.Revision == -1)
            {
                version = new Version(version.Major, version.Minor, Math.Max(version.Build, 0), 0);
            }

            return true;
        }
    }
}
