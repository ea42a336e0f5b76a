// Stand-in for the maker's Axis.Vapix stream profile API (streamprofile.cgi): list, create, update and remove.
namespace Axis.Vapix.StreamProfiles
{
    using System.Collections.Generic;
    using System.Threading;
    using System.Threading.Tasks;

    public interface IStreamProfileClient
    {
        /// <summary>The profiles with the given names; no names lists every profile.</summary>
        Task<IEnumerable<StreamProfile>> ListStreamProfilesAsync(VapixDevice device, IEnumerable<string> streamProfileNames, CancellationToken ct);

        Task CreateStreamProfilesAsync(VapixDevice device, IEnumerable<StreamProfile> streamProfiles, CancellationToken ct);

        Task UpdateStreamProfileAsync(VapixDevice device, StreamProfile streamProfile, CancellationToken ct);

        Task RemoveStreamProfilesAsync(VapixDevice device, IEnumerable<string> streamProfileNames, CancellationToken ct);
    }
}
