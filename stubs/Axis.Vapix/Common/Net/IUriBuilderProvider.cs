// Stand-in for the maker's Axis.Vapix library: the hook through which the program builds the URI of a device request.
using System;

namespace Axis.Vapix.Common.Net
{
    public interface IUriBuilderProvider
    {
        UriBuilder GetUriBuilder(string protocol, string address, int port, string path);
    }
}
