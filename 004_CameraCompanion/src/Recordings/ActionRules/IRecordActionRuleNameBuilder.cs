/*
 * Derives action rule names for continuous, motion and low recording, either from a VapixCamera or
 * from a serial, a video source index and multi-port and multi-view flags. It also names the
 * action for a recording type.
 */
using CameraCompanion.Cameras;

namespace CameraCompanion.Recordings.ActionRules
{
    public interface IRecordActionRuleNameBuilder
    {
        string GetContinuousActionRuleName(VapixCamera camera);

        string GetContinuousActionRuleName(string serialNumber, uint videoSourceIndex, bool isMultiplePortDevice, bool isMultipleViewDevice);

        string GetMotionActionRuleName(VapixCamera camera);

        string GetMotionActionRuleName(string serialNumber, uint videoSourceIndex, bool isMultiplePortDevice, bool isMultipleViewDevice);

        string GetLowActionRuleName(VapixCamera camera);

        string GetLowActionRuleName(string serialNumber, uint videoSourceIndex, bool isMultiplePortDevice, bool isMultipleViewDevice);

        string GetActionName(RecordingType recordingType);

        /// <summary>
        /// Try pattern: returns whether a serial number could be taken from a tunneled rule name,
        /// with the serial in the out parameter.
        /// </summary>
        bool TryGetDeviceFromTunneledActionRuleName(string actionRuleName, out string serialNumber);
    }
}
