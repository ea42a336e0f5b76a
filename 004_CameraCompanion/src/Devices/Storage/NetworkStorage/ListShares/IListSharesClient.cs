using System.Collections.Generic;
using System.Threading.Tasks;

namespace CameraCompanion.Devices.Storage.NetworkStorage.ListShares
{
    /// <summary>
    /// Lists the share names a storage device offers. Throws NoContactException,
    /// CredentialsException or another ListSharesException.
    /// </summary>
    internal interface IListSharesClient
    {
        Task<IEnumerable<string>> ListSharesAsync(string address, string userName, string password);
    }
}
