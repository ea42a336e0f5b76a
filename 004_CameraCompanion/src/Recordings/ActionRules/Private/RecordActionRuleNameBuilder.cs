/*
 * Builds the names of recording action rules and actions from configured setting values. Each
 * rule-name overload that takes a camera unpacks its serial number, video source index and
 * port/view flags into the matching string-based overload. That overload passes its setting value
 * to GetAdjustedActionRuleName. That method asks the recorded-video provider service to map the
 * serial number, and picks a serial-bearing name or a plain name depending on whether the mapped
 * value differs. Separately, recording types map to action names, and the text after the last
 * underscore of a rule name is read back as a serial number.
 */
using Axis.Core.Contracts;
using Axis.Vapix;
using CameraCompanion.Cameras;
using CameraCompanion.Recordings.RecordedVideoProvider;
using Common.Settings;
using System;
using System.Linq;

namespace CameraCompanion.Recordings.ActionRules.Private
{
    /// <summary>
    ///  Handle all logic for naming the record action rules
    /// </summary>
    internal class RecordActionRuleNameBuilder : IRecordActionRuleNameBuilder
    {
        /// <summary>
        /// Base names for actions and for action rules, read through Value each time a name is
        /// built, so current setting values are used rather than values captured at construction.
        /// </summary>
        private readonly IContinuousActionNameSetting continuousActionNameSetting;
        private readonly IMotionActionNameSetting motionActionNameSetting;
        private readonly IMotionActionRuleNameSetting motionActionRuleNameSetting;
        private readonly IContinuousActionRuleNameSetting continuousActionRuleNameSetting;
        private readonly ILowActionRuleNameSetting lowActionRuleNameSetting;
        /// <summary>
        /// Decides whether a serial number is handled as tunneled, which controls whether rule
        /// names carry the serial.
        /// </summary>
        private readonly IRecordedVideoProviderService recordedVideoProviderService;

        public RecordActionRuleNameBuilder(IContinuousActionNameSetting continuousActionNameSetting,
                                           IMotionActionNameSetting motionActionNameSetting,
                                           IContinuousActionRuleNameSetting continuousActionRuleNameSetting,
                                           IMotionActionRuleNameSetting motionActionRuleNameSetting,
                                           ILowActionRuleNameSetting lowActionRuleNameSetting,
                                           IRecordedVideoProviderService recordedVideoProviderService)
        {
            Parameter.RequiresNotNull(continuousActionNameSetting, "continuousActionNameSetting");
            Parameter.RequiresNotNull(motionActionNameSetting, "motionActionNameSetting");
            Parameter.RequiresNotNull(motionActionRuleNameSetting, "motionActionRuleNameSetting");
            Parameter.RequiresNotNull(continuousActionRuleNameSetting, "continuousActionRuleNameSetting");

            this.continuousActionNameSetting = continuousActionNameSetting;
            this.motionActionNameSetting = motionActionNameSetting;
            this.continuousActionRuleNameSetting = continuousActionRuleNameSetting;
            this.motionActionRuleNameSetting = motionActionRuleNameSetting;
            this.lowActionRuleNameSetting = lowActionRuleNameSetting;
            this.recordedVideoProviderService = recordedVideoProviderService;
        }

        public string GetContinuousActionRuleName(VapixCamera camera)
        {
            // The checked cast throws OverflowException for an index outside the uint range
            // instead of wrapping it into a huge positive value.
            return GetContinuousActionRuleName(camera.Device.SerialNumber,
                                               checked((uint)camera.VideoSourceIndex), camera.IsMultiplePortDevice, camera.IsMultipleViewDevice);
        }

        public string GetContinuousActionRuleName(string serialNumber, uint videoSourceIndex, bool isMultiplePortDevice, bool isMultipleViewDevice)
        {
            return GetAdjustedActionRuleName(serialNumber, videoSourceIndex, isMultiplePortDevice, isMultipleViewDevice, continuousActionRuleNameSetting.Value);
        }

        public string GetMotionActionRuleName(VapixCamera camera)
        {
            return GetMotionActionRuleName(camera.Device.SerialNumber, checked((uint)camera.VideoSourceIndex), camera.IsMultiplePortDevice, camera.IsMultipleViewDevice);
        }

        public string GetMotionActionRuleName(string serialNumber, uint videoSourceIndex, bool isMultiplePortDevice, bool isMultipleViewDevice)
        {
            return GetAdjustedActionRuleName(serialNumber, videoSourceIndex, isMultiplePortDevice, isMultipleViewDevice, motionActionRuleNameSetting.Value);
        }

        public string GetLowActionRuleName(VapixCamera camera)
        {
            return GetLowActionRuleName(camera.Device.SerialNumber,
                                               checked((uint)camera.VideoSourceIndex), camera.IsMultiplePortDevice, camera.IsMultipleViewDevice);
        }

        public string GetLowActionRuleName(string serialNumber, uint videoSourceIndex, bool isMultiplePortDevice, bool isMultipleViewDevice)
        {
            return GetAdjustedActionRuleName(serialNumber, videoSourceIndex, isMultiplePortDevice, isMultipleViewDevice, lowActionRuleNameSetting.Value);
        }

        /// <summary>
        /// Continuous recordings use the continuous action name, and motion or custom types share
        /// the motion action name. Any other recording type throws rather than returning a default.
        /// </summary>
        public string GetActionName(RecordingType recordingType)
        {
            if (recordingType == RecordingType.Continuous)
            {
                return continuousActionNameSetting.Value;
            }
            else if (recordingType.IsMotionOrCustomType())
            {
                return motionActionNameSetting.Value;
            }
            else
            {
                throw new VapixProtocolException("Unknown recording type {0}".FormatInvariant(recordingType), null);
            }
        }

        public bool TryGetDeviceFromTunneledActionRuleName(string actionRuleName, out string serialNumber)
        {
            // Split always yields at least one element, so the result is never null. It is empty
            // only when the name is empty or ends with an underscore. A name with no underscore
            // returns the whole name, for example "Rule" gives "Rule", while "Motion_ABC" gives
            // "ABC".
            Parameter.RequiresNotNull(actionRuleName, "actionRuleName");
            //cluster and download actionrulename string will be "CameraCompanionRecordingsCluster/DownloadActionRuleName_0000500133b1"
            serialNumber = actionRuleName.Split('_').LastOrDefault();
            return !string.IsNullOrEmpty(serialNumber);
        }

        private string GetAdjustedActionRuleName(string serialNumber,
                                                 uint videoSourceIndex,
                                                 bool isMultiplePortDevice,
                                                 bool isMultipleViewDevice,
                                                 string name)
        {
            // The serial number is compared with what the provider service returns for it. When
            // the two are unequal, the name includes the serial number.
            if (recordedVideoProviderService.Get(serialNumber) != serialNumber)
            {
                // This means it's a tunneled device API
                return GetActionRuleName(name, serialNumber, videoSourceIndex, isMultiplePortDevice, isMultipleViewDevice);

            }
            else
            {
                // This means it's a non tunneled device API
                return AdjustedActionRuleNameForNonTunnelDevices(videoSourceIndex, isMultiplePortDevice, isMultipleViewDevice, name);

            }
        }

        private static string AdjustedActionRuleNameForNonTunnelDevices(uint videoSourceIndex,
                                                bool isMultiplePortDevice,
                                                bool isMultipleViewDevice,
                                                string name)
        {
            // The suffix is one-based, so with name "Rec", index 0 gives "Rec1" and index 2 gives
            // "Rec3".
            string nonSerialRuleName = name + (videoSourceIndex + 1).ToString();

            // The multiple-view flag is tested first, so it decides the result even when the
            // multiple-port flag is also set.
            if (isMultipleViewDevice)
            {
                if (videoSourceIndex != 0)
                {
                    // For multiple view, reserver viewArea[0] for non serial number rule name 
                    return nonSerialRuleName;
                }
                // View index 0 of a multiple-view device gets the bare name, for example "Rec",
                // with no numeric suffix.
                return name;
            }
            else
            {
                if (!isMultiplePortDevice)
                {
                    // A device with one port and one view always gets the bare name, whatever
                    // index is passed.
                    return name;
                }
                // Every port of a multiple-port device gets a suffix, including index 0, which
                // becomes "Rec1".
                return nonSerialRuleName;
            }
        }

        private static string GetActionRuleName(string name, string serialNumber, uint videoSourceIndex, bool isMultiplePortDevice, bool isMultipleViewDevice)
        {
            // Invariant formatting keeps the index digits independent of the current culture.
            string nameSerial = FormattableString.Invariant($"{name}_{serialNumber}");

            // Unlike the non-tunneled form, the index here is zero-based. With name "Rec", serial
            // "S1" and index 1, the result is "Rec_S1_1".
            string nameSerialVs = FormattableString.Invariant($"{name}_{serialNumber}_{videoSourceIndex}");
            // Selection mirrors the non-tunneled method: the multiple-view flag wins over the
            // multiple-port flag, and view 0 keeps the shorter form.
            if (isMultipleViewDevice)
            {
                if (videoSourceIndex != 0)
                {
                    // For multiple view, reserver viewArea[0] for serial number rule name 
                    return nameSerialVs;
                }
                return nameSerial;
            }
            else
            {
                if (!isMultiplePortDevice)
                {
                    // For a device with one port and one view, the index is dropped, for example
                    // "Rec_S1".
                    return nameSerial;
                }
                // For a multiple-port device, every index is appended, including 0, which gives
                // "Rec_S1_0".
                return nameSerialVs;
            }
        }
    }
}
