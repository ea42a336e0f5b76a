// Stand-in for the maker's Axis.Web notifications library: the maker's notification service.
namespace Axis.Web.Notifications
{
    using System.Collections.Generic;
    using System.Threading;
    using System.Threading.Tasks;
    using Axis.Web.OAuth;

    public interface INotificationsService
    {
        Task<string> GetNotificationsHostAsync(CancellationToken ct);

        Task RegisterNotifyingDeviceAsync(NotifyingDevice device, IEnumerable<string> eventNames, TokenCredentials credentials, CancellationToken ct);

        Task SubscribeToDeviceEventsAsync(string serialNumber, IEnumerable<string> eventNames, TokenCredentials credentials, CancellationToken ct);
    }
}
