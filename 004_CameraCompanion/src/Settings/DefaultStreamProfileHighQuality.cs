/*
 * Defines the template for the default high-quality camera stream as a read-only setting: H.264 at
 * 15 frames per second and 1920x1080, with zip stream strength 30 and fixed GOP and frame rate
 * modes.
 */
using CameraCompanion.Media.StreamProfiles;
using CameraCompanion.Media.StreamProfiles.Private;
using Common.Settings;

namespace CameraCompanion.Settings
{
    internal class DefaultStreamProfileHighQuality : ApplicationReadOnlySetting<DefaultStreamProfile>, IDefaultStreamProfileHighQualitySetting
    {
        /// <summary>
        /// Unlike the low-quality profile, Id is not assigned here, and MaxGopLength is 100 rather
        /// than 30.
        /// </summary>
        public DefaultStreamProfileHighQuality()
            : base(new DefaultStreamProfile()
            {
                NamePrefix = "ACC_High",
                Description = "ObbeVia Classic high quality stream",
                VideoEncoding = "h264",
                FrameRate = 15,
                VideoResolution = "1920x1080",
                ZipStreamSettings = new SerializableZipStreamSettings
                {
                    Strength = 30,
                    GopMode = "fixed",
                    MaxGopLength = 100,
                    FpsMode = "fixed",
                    FrameSkipMode = "empty"
                }
            })
        {
        }
    }
}
