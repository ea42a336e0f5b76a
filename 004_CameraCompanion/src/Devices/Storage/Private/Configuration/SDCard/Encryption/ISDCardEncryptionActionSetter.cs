namespace CameraCompanion.Devices.Storage.Private.Configuration.SDCard.Encryption
{
    /// <summary>
    /// Records the memory card encryption action chosen in the storage dialog.
    /// </summary>
    internal interface ISDCardEncryptionActionSetter
    {
        void SetSDCardEncryptionAction(EncryptionAction encryptionAction);
    }
}
