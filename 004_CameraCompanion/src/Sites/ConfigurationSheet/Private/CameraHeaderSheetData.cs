/*
 * Builds the header row of a configuration sheet: a camera sheet data object with no camera behind
 * it, whose groups hold localized titles instead of values. The constructor appends the camera,
 * storage, motion and continuous groups in that order. Each helper creates a group titled by one
 * resource, with its category labels in column order. Reordering either the groups or the labels
 * inside a group changes the column layout of the header.
 */
using Resources = CameraCompanion.Properties.Resources;

namespace CameraCompanion.Sites.ConfigurationSheet.Private
{
    internal class CameraHeaderSheetData : CameraSheetData
    {
        /// <summary>
        /// Null goes to the base constructor because this row carries labels only, not the data of
        /// a real camera.
        /// </summary>
        public CameraHeaderSheetData()
            : base(null)
        {
            ConfigurationGroups.Add(GetCameraHeader());
            ConfigurationGroups.Add(GetStorageHeader());
            ConfigurationGroups.Add(GetMotionHeader());
            ConfigurationGroups.Add(GetContinuousHeader());
        }

        private static ConfigurationGroupData GetCameraHeader()
        {
            return new ConfigurationGroupData(Resources.ConfigSheet_Camera)
            {
                CategoryData =
                {
                    Resources.ConfigSheet_Name,
                    Resources.ConfigSheet_Address,
                    Resources.ConfigSheet_IPv6Enabled,
                    Resources.ConfigSheet_DHCP,
                    Resources.ConfigSheet_Model,
                    Resources.ConfigSheet_SerialNumber,
                    Resources.ConfigSheet_Firmware,
                    Resources.ConfigSheet_Audio,
                    Resources.ConfigSheet_RemoteAccess,
                    Resources.ConfigSheet_DateAndTime
                }
            };
        }

        /// <summary>
        /// The storage group's first column reuses the Storage title as its label, and it repeats
        /// the Address label that the camera group also uses.
        /// </summary>
        private static ConfigurationGroupData GetStorageHeader()
        {
            return new ConfigurationGroupData(Resources.ConfigSheet_Storage)
            {
                CategoryData =
                {
                    Resources.ConfigSheet_Storage,
                    Resources.ConfigSheet_StorageStatus,
                    Resources.ConfigSheet_KeepFor,
                    Resources.ConfigSheet_Address,
                    Resources.ConfigSheet_Quota
                }
            };
        }

        private static ConfigurationGroupData GetMotionHeader()
        {
            return new ConfigurationGroupData(Resources.ConfigSheet_Motion)
            {
                CategoryData =
                {
                    Resources.ConfigSheet_Detector,
                    Resources.ConfigSheet_Resolution,
                    Resources.ConfigSheet_FrameRate,
                    Resources.ConfigSheet_Schedules
                }
            };
        }

        /// <summary>
        /// Continuous recording shares the resolution, frame rate and schedules labels with the
        /// motion group, but has no detector column.
        /// </summary>
        private static ConfigurationGroupData GetContinuousHeader()
        {
            return new ConfigurationGroupData(Resources.ConfigSheet_Continuous)
            {
                CategoryData =
                {
                    Resources.ConfigSheet_Resolution,
                    Resources.ConfigSheet_FrameRate,
                    Resources.ConfigSheet_Schedules
                }
            };
        }
    }
}
