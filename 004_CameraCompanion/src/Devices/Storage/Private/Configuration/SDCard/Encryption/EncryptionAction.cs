namespace CameraCompanion.Devices.Storage.Private.Configuration.SDCard.Encryption
{
    /// <summary>
    /// What the user chose for the encryption of a device's memory cards; None (the default)
    /// leaves the cards as they are.
    /// </summary>
    public enum EncryptionAction
    {
        None,
        Enable,
        Disable
    }
}
