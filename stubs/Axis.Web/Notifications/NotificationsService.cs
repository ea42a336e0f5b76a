// Stand-in for the maker's Axis.Web notifications library: the notification service calls as JSON
// over HTTP to the REST host the program's web-service setting names (the cloud stand-in on
// 127.0.0.1). Failures are AxisWebException.
namespace Axis.Web.Notifications
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using Axis.Web.OAuth;
    using Axis.Web.WebService;
    using Newtonsoft.Json.Linq;

    public class NotificationsService : INotificationsService
    {
        private readonly IAxisWebServiceHostsService hostsService;

        public NotificationsService(IAxisWebServiceHostsService hostsService)
        {
            this.hostsService = hostsService;
        }

        public async Task<string> GetNotificationsHostAsync(CancellationToken ct)
        {
            var text = await RestCall.SendAsync(hostsService, "GET", "notifications/host", null, null, ct).ConfigureAwait(false);
            return JObject.Parse(text).Value<string>("host");
        }

        public Task RegisterNotifyingDeviceAsync(NotifyingDevice device, IEnumerable<string> eventNames, TokenCredentials credentials, CancellationToken ct)
        {
            var body = new { device.SerialNumber, device.Secret, device.NsKeyHash, EventNames = eventNames.ToList() };
            return RestCall.SendAsync(hostsService, "POST", "notifications/devices", body, credentials, ct);
        }

        public Task SubscribeToDeviceEventsAsync(string serialNumber, IEnumerable<string> eventNames, TokenCredentials credentials, CancellationToken ct)
        {
            var body = new { EventNames = eventNames.ToList() };
            return RestCall.SendAsync(hostsService, "POST", "notifications/devices/" + Uri.EscapeDataString(serialNumber) + "/subscriptions", body, credentials, ct);
        }
    }
}
