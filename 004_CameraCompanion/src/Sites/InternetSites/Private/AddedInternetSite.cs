/*
 * Holds the identifier and version of an internet site, checked on construction: the identifier
 * must contain non-whitespace text and the version must be at least 1.
 */
using Axis.Core.Contracts;

namespace CameraCompanion.Sites.InternetSites.Private
{
    internal class AddedInternetSite
    {
        public AddedInternetSite(string internetId, long internetVersion)
        {
            Parameter.RequiresNotNullOrWhiteSpace(internetId, nameof(internetId));
            Parameter.Requires(internetVersion >= 1, nameof(internetVersion));

            InternetId = internetId;
            InternetVersion = internetVersion;
        }

        public string InternetId { get; }

        public long InternetVersion { get; }
    }
}
