using System.Threading.Tasks;
using CameraCompanion.Cameras;

namespace CameraCompanion.Devices.Storage.Private.Configuration.NetworkStorage
{
	/// <summary>
	/// Service to view the StorageConfigurationWindow as the middle step of the setup wizard.
	/// </summary>
	internal interface INetworkShareWizardDialogService
	{
		/// <summary>
		/// Open the storage configuration window in setup wizard mode.
		/// </summary>
		/// <param name="camera">The camera to configure storage for.</param>
		/// <returns>Storage configuration</returns>
		Task<StorageConfiguration> OpenConnectNetworkShareDialogAsync(Camera camera);
	}
}
