
/*
 * Wraps a network share device as a storage device view model that always reports a web interface
 * and keeps the given port.
 */
using CameraCompanion.Devices.Storage.NetworkStorage.Wizard.Private.Discovery;

using Common.OS;


namespace CameraCompanion.Devices.Storage.NetworkStorage.Wizard.Private
{
	internal class PritaRoViewModel : NetworkStorageDeviceViewModel, IPritaRoViewModel
	{
		public PritaRoViewModel(uint port, NetworkShareDevice device, IShell shell)
			: base(hasWebInterface: true, device: device, shell: shell)
		{
			Port = port;
		}

		public uint Port { get; }
	}
}
