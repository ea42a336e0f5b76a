/*
 * Represents a storage setup that failed: it keeps a failure message and always shows the resource
 * text for a failed storage.
 */
using CameraCompanion.Properties;

namespace CameraCompanion.Devices.Storage;

public class FailedStorageInfo : IStorageInformation
{
    /// <summary>
    /// If no message is passed, the English default text is stored.
    /// </summary>
    public FailedStorageInfo(string failureMessage = "Storage setup failed.")
    {
        FailureMessage = failureMessage;
    }

    public string StoragePresentationText => Resources.StorageInfo_FailedPresentationText;

    public string FailureMessage { get; }
}
