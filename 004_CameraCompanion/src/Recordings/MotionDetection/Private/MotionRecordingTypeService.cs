/*
 * Works out which motion recording type a camera uses or should use. Both public methods first
 * read the camera's recording action rules and its cached port and view flags. They keep the type
 * of the parsed motion rule when it passes IsVideoMotionType. Otherwise the current-type lookup
 * infers a type from the applications installed on the device, while the other lookup asks the
 * supported-type service what the device can run.
 */
using Axis.Vapix.ActionRules;
using CameraCompanion.Cameras;
using CameraCompanion.Devices.ActionRules;
using CameraCompanion.Devices.Cache;
using CameraCompanion.Recordings.ActionRules;
using CameraCompanion.Recordings.RecordedVideoProvider;
using CameraCompanion.Wrappers.Vapix.Application;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace CameraCompanion.Recordings.MotionDetection.Private
{
  internal class MotionRecordingTypeService : IMotionRecordingTypeService
  {
    private readonly IActionRuleService actionRuleService;
    private readonly IApplicationClientWrapper applicationClientWrapper;
    private readonly ISupportedMotionRecordingTypeService supportedMotionRecordingTypeService;
    private readonly IRecordActionRuleParser recordActionRuleParser;
    private readonly IDeviceInfoCache deviceInfoCache;
    private readonly IRecordedVideoProviderService recordedVideoProviderService;

    public MotionRecordingTypeService(IActionRuleService actionRuleService, ISupportedMotionRecordingTypeService supportedMotionRecordingTypeService, IRecordActionRuleParser recordActionRuleParser, IApplicationClientWrapper applicationClientWrapper, IDeviceInfoCache deviceInfoCache, IRecordedVideoProviderService recordedVideoProviderService)
    {
      this.actionRuleService = actionRuleService;
      this.supportedMotionRecordingTypeService = supportedMotionRecordingTypeService;
      this.recordActionRuleParser = recordActionRuleParser;
      this.applicationClientWrapper = applicationClientWrapper;
      this.deviceInfoCache = deviceInfoCache;
      this.recordedVideoProviderService = recordedVideoProviderService;
    }

    public async Task<RecordingType> GetCurrentVideoMotionRecordingTypeAsync(Camera camera, CancellationToken ct)
    {
      var result = await GetRecordingTypeFromExistingEventsAsync(camera, ct);
      // Installed applications are queried only when the event-derived type fails
      // IsVideoMotionType, so an existing video motion rule takes precedence over whatever is
      // installed.
      return result.IsVideoMotionType() ? result : await GetMotionRecordingTypeFromInstalledApplicationsAsync(camera, ct);
    }

    public async Task<RecordingType> GetVideoMotionRecordingTypeAsync(Camera camera, CancellationToken ct)
    {
      var result = await GetRecordingTypeFromExistingEventsAsync(camera, ct);
      // This uses the same precedence as the current-type lookup, but the fallback reflects the
      // device's parameters and firmware rather than its installed applications.
      return result.IsVideoMotionType() ? result : await this.supportedMotionRecordingTypeService.GetSupportedMotionRecordingTypeAsync(camera.Device);
    }

    private async Task<RecordingType> GetRecordingTypeFromExistingEventsAsync(Camera camera, CancellationToken ct)
    {
      var device = this.recordedVideoProviderService.GetDevice(camera.SerialNumber);
      var actionRules = await this.actionRuleService.ListAllRecordingActionRulesOnDeviceAsync(device, camera.SerialNumber, ct);
      // The multi-port and multi-view flags come from the device info cache and are passed to the
      // parser together with the camera's video source index.
      var deviceInfo = await this.deviceInfoCache.GetDeviceInfoAsync(camera.SerialNumber);
      var motionActionRule = await this.recordActionRuleParser.ParseMotionActionRuleAsync(camera.Device.SerialNumber, actionRules, camera.VideoSourceIndex, deviceInfo.IsMultiplePortDevice, deviceInfo.IsMultipleViewDevice);
      // A camera without a motion rule yet has no type from its events.
      return motionActionRule?.RecordingType ?? RecordingType.None;
    }

    private async Task<RecordingType> GetMotionRecordingTypeFromInstalledApplicationsAsync(Camera camera, CancellationToken ct)
    {
      var installedApplications = await this.applicationClientWrapper.ListInstalledApplicationsAsync(camera.Device, ct);
      // VMD3 is checked before VideoMotionDetection, so a device that has both installed reports
      // Vmd3. The names must match exactly, including case, because == compares strings ordinally.
      if (installedApplications.Any(a => a.Name == "VMD3"))
      {
        return RecordingType.Vmd3;
      }

      if (installedApplications.Any(a => a.Name == "VideoMotionDetection"))
      {
        return RecordingType.VmdUniversal;
      }

      // When neither application is installed, including when the list is empty, the plain
      // VideoMotion type is returned rather than None.
      return RecordingType.VideoMotion;
    }
  }
}
