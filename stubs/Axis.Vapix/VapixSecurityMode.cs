// Stand-in for the maker's Axis.Vapix device API: how a device is reached (plain HTTP or HTTPS).
namespace Axis.Vapix
{
    using System;

    [Flags]
    public enum VapixSecurityMode
    {
        None = 0,
        Unknown = None,
        Http = 1,
        HTTP = Http,
        HttpPreferred = Http,
        Https = 2,
        HTTPS = Https,
        Secure = Https,
        HttpsOnly = Https,
        SecureHttpAndHttps = Https,
    }
}
