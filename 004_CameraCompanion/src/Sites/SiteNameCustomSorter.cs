using System;
using System.Collections.Generic;

namespace CameraCompanion.Sites
{
    /// <summary>
    /// Orders filtered site names: names that start with the filter come first, then the others;
    /// each group alphabetically, without regard to case.
    /// </summary>
    internal class SiteNameCustomSorter : IComparer<string>
    {
        private readonly string filter;

        public SiteNameCustomSorter(string filter)
        {
            this.filter = filter ?? string.Empty;
        }

        public int Compare(string x, string y)
        {
            bool xStarts = (x ?? string.Empty).StartsWith(filter, StringComparison.OrdinalIgnoreCase);
            bool yStarts = (y ?? string.Empty).StartsWith(filter, StringComparison.OrdinalIgnoreCase);
            if (xStarts != yStarts)
            {
                return xStarts ? -1 : 1;
            }

            return StringComparer.OrdinalIgnoreCase.Compare(x, y);
        }
    }
}
