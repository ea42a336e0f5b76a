/*
 * Pairs a camera with the result of installing remote access on it; the camera is checked for
 * null, and the result is stored as given.
 */
using CameraCompanion.Cameras;
using Axis.Core.Contracts;

namespace CameraCompanion.RemoteAccess
{
	internal class RemoteAccessInstallationResultData
	{
		public RemoteAccessInstallationResultData(Camera camera, RemoteAccessInstallationResult installationResult)
		{
			Parameter.RequiresNotNull(camera);
			Camera = camera;
			InstallationResult = installationResult;
		}

		public Camera Camera { get; private set; }

		public RemoteAccessInstallationResult InstallationResult { get; private set; }
	}
}
