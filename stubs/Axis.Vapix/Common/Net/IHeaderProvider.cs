// Stand-in for the maker's Axis.Vapix library: the extra HTTP headers the program gives for requests to a device.
using System.Collections.Generic;

namespace Axis.Vapix.Common.Net
{
    public interface IHeaderProvider
    {
        IReadOnlyDictionary<string, string> GetHeaders(string deviceAddress);
    }
}
