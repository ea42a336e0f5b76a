namespace CameraCompanion.Devices.Storage.NetworkStorage.Wizard.Private.AddUsers
{
    /// <summary>
    /// A camera row of the add-storage-user page: the camera, the share user it gets and how its
    /// test of the share went.
    /// </summary>
    internal interface IStorageCameraControlViewModel
    {
        string SerialNumber { get; }

        NetworkShareInfo ShareDeviceInfo { get; }

        NetworkShareStatus ShareTestStatus { get; }
    }
}
