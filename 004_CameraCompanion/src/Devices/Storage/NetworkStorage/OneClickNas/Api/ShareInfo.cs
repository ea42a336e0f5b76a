namespace CameraCompanion.Devices.Storage.NetworkStorage.OneClickNas.Api
{
    /// <summary>
    /// A NAS share and the volume it lies on.
    /// </summary>
    internal class ShareInfo
    {
        public ShareInfo(string shareName, string selectedVolume)
        {
            ShareName = shareName;
            SelectedVolume = selectedVolume;
        }

        public string ShareName { get; }

        public string SelectedVolume { get; }
    }
}
