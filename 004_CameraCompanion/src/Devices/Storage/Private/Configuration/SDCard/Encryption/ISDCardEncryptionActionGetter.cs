namespace CameraCompanion.Devices.Storage.Private.Configuration.SDCard.Encryption
{
    /// <summary>
    /// Reads the memory card encryption action chosen in the storage dialog.
    /// </summary>
    internal interface ISDCardEncryptionActionGetter
    {
        EncryptionAction GetSDCardEncryptionAction();
    }
}
