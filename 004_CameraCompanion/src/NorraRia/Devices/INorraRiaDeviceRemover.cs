/*
 * Extends the remove-camera operation with removing every NorraRia device in a folder by its id.
 */
using System.Threading;
using System.Threading.Tasks;
using CameraCompanion.Configuration.Private.Cameras.Private.RemoveCameras;

namespace CameraCompanion.NorraRia.Devices
{
	internal interface INorraRiaDeviceRemover : IRemoveCameraOperation
	{
		Task<bool> RemoveAllDevicesInSiteAsync(string folderId, CancellationToken ct);
	}
}
