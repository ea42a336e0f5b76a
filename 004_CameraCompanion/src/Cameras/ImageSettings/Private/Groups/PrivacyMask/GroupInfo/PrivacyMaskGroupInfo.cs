/*
 * Carries the privacy mask resolution found for a camera; it is null when no usable value could be
 * read.
 */
using CameraCompanion.Cameras.ImageSettings.Private.GroupInfo;

namespace CameraCompanion.Cameras.ImageSettings.Private.Groups.PrivacyMask.GroupInfo
{
    internal class PrivacyMaskGroupInfo : IGroupInfo
    {
        public PrivacyMaskGroupInfo(Resolution privacyMaskResolution)
        {
            PrivacyMaskResolution = privacyMaskResolution;
        }

        public Resolution PrivacyMaskResolution { get; }
    }
}
