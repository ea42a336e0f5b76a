namespace Common.Localization.Private
{
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;

    /// <summary>
    /// Lists the names of the folders in a folder (the language folders beside the program).
    /// </summary>
    internal class DirectoryHelper : IDirectoryHelper
    {
        public IReadOnlyList<string> EnumerateDirectories(string path)
        {
            if (!Directory.Exists(path))
            {
                return new string[0];
            }

            return Directory.EnumerateDirectories(path).Select(Path.GetFileName).OrderBy(name => name).ToList();
        }
    }
}
