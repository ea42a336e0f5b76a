/*
 * Builds the fixed header row of the configuration sheet: a CameraSheetData tied to no camera
 * whose groups hold localized column titles instead of values. Four groups are added in the order
 * camera, storage, motion, continuous, and each lists its category labels in display order.
 */
using CameraCompanion.Properties;

namespace CameraCompanion.Sites.ConfigurationSheet.Private
{
    internal class HeaderSheetData : CameraSheetData
    {
        /// <summary>
        /// Passing null ties this row to no camera; the order of the Add calls sets the order of
        /// the header groups.
        /// </summary>
        public HeaderSheetData() : base(null)
        {
            ConfigurationGroups.Add(GetCameraHeader());
            ConfigurationGroups.Add(GetStorageHeader());
            ConfigurationGroups.Add(GetMotionHeader());
            ConfigurationGroups.Add(GetContinuousHeader());
        }

        private static ConfigurationGroupData GetCameraHeader()
        {
            // This nested collection initializer calls Add on the CategoryData list the group
            // already owns instead of replacing that list.
            return new ConfigurationGroupData(Resources.ConfigSheet_Camera)
            {
                CategoryData =
                {
                    Resources.ConfigSheet_Name,
                    Resources.ConfigSheet_Address,
                    Resources.ConfigSheet_DHCP,
                    Resources.ConfigSheet_Model,
                    Resources.ConfigSheet_SerialNumber,
                    Resources.ConfigSheet_Firmware,
                    Resources.ConfigSheet_Audio,
                    Resources.ConfigSheet_RemoteAccess
                }
            };
        }

        private static ConfigurationGroupData GetStorageHeader()
        {
            // Storage reuses the group title as its first category label, followed by the
            // retention label.
            return new ConfigurationGroupData(Resources.ConfigSheet_Storage)
            {
                CategoryData =
                {
                    Resources.ConfigSheet_Storage,
                    Resources.ConfigSheet_KeepFor
                }
            };
        }

        private static ConfigurationGroupData GetMotionHeader()
        {
            // Motion has a Detector label that continuous lacks, so it lists four labels to
            // continuous's three.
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
