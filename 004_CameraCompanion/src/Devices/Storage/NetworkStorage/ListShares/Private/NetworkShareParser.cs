/*
 * Turns a device parameter response into a NetworkShareInfo for the share at index 0. It reads the
 * same four keys that it exposes through RequestParameters.
 */
using System.Collections.Generic;
using System.Collections.Specialized;
using CameraCompanion.Configuration.Caching;
using Axis.Vapix.Parameters;

namespace CameraCompanion.Devices.Storage.NetworkStorage.ListShares.Private
{
    internal class NetworkShareParser : IDeviceParameterParser<NetworkShareInfo>
    {
        private static readonly IReadOnlyList<string> RequestParametersInternal = new[]
        {
            NetworkShare.N(0).Name,
            NetworkShare.N(0).Address,
            NetworkShare.N(0).Share,
            NetworkShare.N(0).Username
        };

        public IReadOnlyList<string> RequestParameters => RequestParametersInternal;

        public NetworkShareInfo ParseValue(NameValueCollection parameterResponse)
        {
            var name = parameterResponse[NetworkShare.N(0).Name];
            var address = parameterResponse[NetworkShare.N(0).Address];
            var shareName = parameterResponse[NetworkShare.N(0).Share];
            var username = parameterResponse[NetworkShare.N(0).Username];

            // Name, address and share name are required, but username may be null. For example, a
            // response without the Address key yields null rather than a partial share.
            if (name == null || address == null || shareName == null)
            {
                return null;
            }

            // The password argument is null because the requested parameters do not include one.
            return new NetworkShareInfo(name, address, shareName, username, null);
        }
    }
}
