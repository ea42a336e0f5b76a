/*
 * Holds the cameras whose installation failed, storing the given sequence as-is without copying or
 * enumerating it.
 */
using System.Collections.Generic;

namespace CameraCompanion.SetupWizard.InstallCameras
{
	public class FailedInstallResult
	{
		public FailedInstallResult(IEnumerable<InstallCamera> failedCameras)
		{
			FailedCameras = failedCameras;
		}

		public IEnumerable<InstallCamera> FailedCameras { get; private set; }
	}
}
