/*
 * Resolves which motion recording type a device supports; the overload with the extra bool lets
 * the caller state the multiple-port but not multiple-view case.
 */
using System.Threading.Tasks;
using CameraCompanion.Devices;
using CameraCompanion.Recordings.ActionRules;

namespace CameraCompanion.Recordings.MotionDetection
{
    public interface ISupportedMotionRecordingTypeService
    {
        Task<RecordingType> GetSupportedMotionRecordingTypeAsync(Device device);
        Task<RecordingType> GetSupportedMotionRecordingTypeAsync(Device device, bool isMultiplePortButNotMultipleView);
    }
}
