using System.Threading.Tasks;
using Axis.UI.Mvvm;
using CameraCompanion.Devices.Storage.NetworkStorage.Wizard.Private.Discovery;
using Common.OS;

namespace CameraCompanion.Devices.Storage.NetworkStorage.Wizard.Private
{
    /// <summary>
    /// A storage device of the add-network-share wizard; one with a web interface can open its
    /// admin page in the browser.
    /// </summary>
    internal class NetworkStorageDeviceViewModel : ViewModelBase, INetworkStorageDeviceViewModel
    {
        private readonly NetworkShareDevice device;
        private readonly IShell shell;

        public NetworkStorageDeviceViewModel(bool hasWebInterface, NetworkShareDevice device, IShell shell)
        {
            HasWebInterface = hasWebInterface;
            this.device = device;
            this.shell = shell;
        }

        public bool HasWebInterface { get; }

        public string SerialNumber => device.SerialNumber;

        public string Address => device.Address;

        public string Ipv6Address => device.Ipv6Address;

        public string AdminPageAddress => $"http://{Address}";

        public Task<bool> OpenAdminPageAsync() => shell.StartAsync(AdminPageAddress);
    }
}
