/*
 * Pairs a camera with whether its installation succeeded; both values are fixed at construction.
 */
namespace CameraCompanion.SetupWizard.InstallCameras
{
	public class CameraResult
	{
		public CameraResult(bool isSuccessful, InstallCamera camera)
		{
			IsSuccessful = isSuccessful;
			Camera = camera;
		}

		public bool IsSuccessful { get; private set; }
		public InstallCamera Camera { get; private set; }
	}
}
