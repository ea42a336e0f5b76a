/*
 * Ties a camera model name to the progress of its firmware download; the progress object must be
 * non-null, while the model name is stored unchecked.
 */
using static Axis.Core.Contracts.Parameter;
using Axis.Web.Net;

namespace CameraCompanion.SetupWizard.InstallCameras
{
    public class FirmwareDownloadProgress
    {
        public FirmwareDownloadProgress(string modelName, DownloadTaskProgress downloadTaskProgress)
        {
            RequiresNotNull(downloadTaskProgress);
            ModelName = modelName;
            DownloadTaskProgress = downloadTaskProgress;
        }

        public string ModelName { get; }

        public DownloadTaskProgress DownloadTaskProgress { get; }
    }
}
