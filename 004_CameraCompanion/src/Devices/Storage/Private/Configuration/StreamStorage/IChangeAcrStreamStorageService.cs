/*
 * Changes a wizard camera's storage to a selected NVR with an optional maximum age, or updates the
 * maximum age on a storage identified by NVR serial and storage id.
 */
using System.Threading;
using System.Threading.Tasks;
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr;
using CameraCompanion.SetupWizard;

namespace CameraCompanion.Devices.Storage.Private.Configuration.StreamStorage
{
	internal interface IChangeAcrStreamStorageService
	{
		Task ChangeStorageAsync(WizardCamera wizardCamera, SelectableNvr selectedNvr, int? maxAge, bool haveStorage, CancellationToken ct);
		Task UpdateMaxAgeAsync(Device camera, string nvrSerial, string storageId, int? maxAge, CancellationToken ct);
	}
}
