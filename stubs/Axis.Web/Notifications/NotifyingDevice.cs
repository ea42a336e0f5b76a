// Stand-in for the maker's Axis.Web notifications library: a device that sends push notifications,
// with the secret and key hash its notifier add-on returned.
namespace Axis.Web.Notifications
{
    public class NotifyingDevice
    {
        public NotifyingDevice(string serialNumber, string secret, string nsKeyHash)
        {
            SerialNumber = serialNumber;
            Secret = secret;
            NsKeyHash = nsKeyHash;
        }

        public string SerialNumber { get; }

        public string Secret { get; }

        public string NsKeyHash { get; }
    }
}
