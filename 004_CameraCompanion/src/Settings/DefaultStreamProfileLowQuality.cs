/*
 * Defines the template for the default low-quality camera stream as a read-only setting: H.264 at
 * 640x360 and 5 frames per second, a third of the high-quality profile's 15.
 */
using CameraCompanion.Media.StreamProfiles;
using CameraCompanion.Media.StreamProfiles.Private;
using Common.Settings;

namespace CameraCompanion.Settings
{
    internal class DefaultStreamProfileLowQuality : ApplicationReadOnlySetting<DefaultStreamProfile>, IDefaultStreamProfileLowQualitySetting
    {
        /// <summary>
        /// GOP and frame rate modes are dynamic here, not fixed, and MaxGopLength is 30; zip
        /// strength and frame skip mode match the high-quality profile.
        /// </summary>
        public DefaultStreamProfileLowQuality()
            : base(new DefaultStreamProfile()
            {
                NamePrefix = "ACC_Low",
                Id = string.Empty,
                Description = "ObbeVia Classic low quality stream",
                VideoEncoding = "h264",
                FrameRate = 5,
                VideoResolution = "640x360",
                ZipStreamSettings = new SerializableZipStreamSettings
                {
                    Strength = 30,
                    GopMode = "dynamic",
                    MaxGopLength = 30,
                    FpsMode = "dynamic",
                    FrameSkipMode = "empty"
                }

            })
        {
        }
    }
}
