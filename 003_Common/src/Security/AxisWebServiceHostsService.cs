/*
 * Reads host addresses from the settings object on every call. It returns the host list and the
 * SOAP host as Uri objects and the REST host as a plain string.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Axis.Core.DependencyInjection;
using Axis.Web.WebService;

namespace Common.Security
{
    [Implements(typeof (IAxisWebServiceHostsService))]
    internal class AxisWebServiceHostsService : IAxisWebServiceHostsService
    {
        private readonly IAxisWebServicesSetting axisWebServicesSetting;

        public AxisWebServiceHostsService(IAxisWebServicesSetting axisWebServicesSetting)
        {
            this.axisWebServicesSetting = axisWebServicesSetting;
        }

        public IEnumerable<Uri> GetAxisWebServiceHosts()
        {
            // ToList builds the list at once, so an invalid host string throws here instead of
            // when the caller enumerates.
            return axisWebServicesSetting.Value.AxisWebServiceHosts.List.Select(host => new Uri(host)).ToList();
        }

        public Uri GetAxisSoapWebServiceHost()
        {
            // A malformed SOAP host string throws from the Uri constructor.
            return new Uri(axisWebServicesSetting.Value.AxisSoapWebServiceHost);
        }

        public string GetAxisRestWebServiceHost()
        {
            return axisWebServicesSetting.Value.AxisRestWebServiceHost;
        }
    }
}
