namespace CameraCompanion.Devices.Storage.NetworkStorage.ListShares
{
    /// <summary>
    /// Where the listing of a storage device's shares stands.
    /// </summary>
    internal enum ListSharesStatus
    {
        Unknown,
        Working,
        Successful,
        NoContact,
        WrongUserNamePassword,
        GeneralError
    }
}
