namespace CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Storage
{
    /// <summary>
    /// A network share a camera is set up to record to; a camera has one network share disk.
    /// </summary>
    public class NetworkShareStorageInformation : UsableStorageInformation
    {
        public NetworkShareStorageInformation(NetworkShareInfo shareToInstall)
        {
            Axis.Core.Contracts.Parameter.RequiresNotNull(shareToInstall);
            ShareToInstall = shareToInstall;
        }

        public NetworkShareInfo ShareToInstall { get; }

        public override string DiskId => "NetworkShare";

        public override string StoragePresentationText => ShareToInstall.ToString();
    }
}
