/*
 * Builds the header row of the camera configuration sheet, where each group holds localized column
 * titles instead of camera values. The constructor passes null to the base constructor and then
 * adds four groups in a fixed order: camera, storage, motion and continuous. Each group gets its
 * own title and an ordered list of category titles. Storage titles follow the same order as the
 * helper's storage methods: type, status, keep-for, address, used space.
 */
using CameraCompanion.Properties;

namespace CameraCompanion.Sites.ConfigurationSheet.Private.CameraSheet
{
    /// <summary>
    /// Contains header information for the camera sheet.
    /// </summary>
    internal class CameraHeaderSheetData : CameraSheetData
    {
        public CameraHeaderSheetData()
            : base(null)
        {
            // The order of these calls sets the order of the header groups.
            ConfigurationGroups.Add(GetCameraHeader());
            ConfigurationGroups.Add(GetStorageHeader());
            ConfigurationGroups.Add(GetMotionHeader());
            ConfigurationGroups.Add(GetContinuousHeader());
        }

        /// <summary>
        /// Eleven titles, from name to tunnel; the Address title appears again in the storage
        /// group.
        /// </summary>
        private static ConfigurationGroupData GetCameraHeader()
        {
            var header = new ConfigurationGroupData(Resources.ConfigSheet_Camera)
            {
                CategoryData =
                {
                    Resources.ConfigSheet_Name,
                    Resources.ConfigSheet_Address,
                    Resources.ConfigSheet_IPv6Enabled,
                    Resources.ConfigSheet_HttpsEnabled,
                    Resources.ConfigSheet_DHCP,
                    Resources.ConfigSheet_Model,
                    Resources.ConfigSheet_SerialNumber,
                    Resources.ConfigSheet_Firmware,
                    Resources.ConfigSheet_Audio,
                    Resources.ConfigSheet_DateAndTime,
                    Resources.ConfigSheet_Tunnel
                }
            };
            return header;
        }

        /// <summary>
        /// Storage appears both as the group title and as its first column.
        /// </summary>
        private static ConfigurationGroupData GetStorageHeader()
        {
            var header = new ConfigurationGroupData(Resources.ConfigSheet_Storage)
            {
                CategoryData =
                {
                    Resources.ConfigSheet_Storage,
                    Resources.ConfigSheet_StorageStatus,
                    Resources.ConfigSheet_KeepFor,
                    Resources.ConfigSheet_Address,
                    Resources.ConfigSheet_UsedStorage
                }
            };
            return header;
        }

        /// <summary>
        /// Four columns, with Detector first; the values come from GetDetector and
        /// GetActiveSchedules.
        /// </summary>
        private static ConfigurationGroupData GetMotionHeader()
        {
            var header = new ConfigurationGroupData(Resources.ConfigSheet_Motion)
            {
                CategoryData =
                {
                    Resources.ConfigSheet_Detector,
                    Resources.ConfigSheet_Resolution,
                    Resources.ConfigSheet_FrameRate,
                    Resources.ConfigSheet_Schedules,
                }
            };
            return header;
        }

        /// <summary>
        /// Repeats the motion group's last three titles, since continuous recording has no detector
        /// column.
        /// </summary>
        private static ConfigurationGroupData GetContinuousHeader()
        {
            var header = new ConfigurationGroupData(Resources.ConfigSheet_Continuous)
            {
                CategoryData =
                {
                    Resources.ConfigSheet_Resolution,
                    Resources.ConfigSheet_FrameRate,
                    Resources.ConfigSheet_Schedules,
                }
            };
            return header;
        }
    }
}
