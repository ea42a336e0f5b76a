// Stand-in for the maker's Axis.Web library: the hosts of the maker's web services (Common
// implements it from a setting).
namespace Axis.Web.WebService
{
    using System;
    using System.Collections.Generic;

    public interface IAxisWebServiceHostsService
    {
        IEnumerable<Uri> GetAxisWebServiceHosts();

        Uri GetAxisSoapWebServiceHost();

        string GetAxisRestWebServiceHost();
    }
}
