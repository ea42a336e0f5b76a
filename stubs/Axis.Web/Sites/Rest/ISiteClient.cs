// Stand-in for the maker's Axis.Web site web-service library: the cloud's site calls, each made
// with the signed-in account's token.
namespace Axis.Web.Sites.Rest
{
    using System.Collections.Generic;
    using System.Threading;
    using System.Threading.Tasks;
    using Axis.Web.OAuth;

    public interface ISiteClient
    {
        Task<IReadOnlyList<SiteDto>> ListSitesAsync(TokenCredentials credentials, CancellationToken ct);

        Task<SiteDto> GetSiteAsync(string id, TokenCredentials credentials, CancellationToken ct);

        /// <summary>
        /// Adds a site and returns it with the id and version the service gave it; throws
        /// <see cref="SiteNameExistsWebException"/> when the account has a site with that name.
        /// </summary>
        Task<SiteDto> AddSiteAsync(SiteDto site, TokenCredentials credentials, CancellationToken ct);

        /// <summary>
        /// Replaces the site with the same id and returns its new version.
        /// </summary>
        Task<long> ReplaceSiteAsync(SiteDto site, TokenCredentials credentials, CancellationToken ct);

        Task RemoveSiteAsync(string id, TokenCredentials credentials, CancellationToken ct);
    }
}
