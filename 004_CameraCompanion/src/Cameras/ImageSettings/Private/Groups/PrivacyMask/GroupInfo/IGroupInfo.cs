using CameraCompanion.Cameras.ImageSettings.Private.GroupInfo;

namespace CameraCompanion.Cameras.ImageSettings.Private.Groups.PrivacyMask.GroupInfo
{
    /// <summary>
    /// The members of <see cref="PrivacyMaskGroupInfo"/> that its callers use.
    /// </summary>
    public interface IGroupInfo
    {
        Resolution PrivacyMaskResolution { get; }
    }
}
