/*
 * Chooses the motion recording type a device can support by reading a fixed set of device
 * parameters in one request and testing them in priority order. When the embedded development
 * version parses, the VMD Lite, VMD 4, VMD 3 and VMD 2 checks of the support service are tried in
 * turn, and the first match wins. A device whose version does not parse, or that passes none of
 * those checks, gets PIR motion if it reports a PIR sensor and plain video motion otherwise. The
 * overload without the flag derives it from cached device info.
 */
using CameraCompanion.Devices;
using CameraCompanion.Devices.Cache;
using CameraCompanion.Recordings.ActionRules;
using CameraCompanion.Wrappers.Vapix.Param;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace CameraCompanion.Recordings.MotionDetection.Private
{
  internal class SupportedMotionRecordingTypeService : ISupportedMotionRecordingTypeService
  {
    private const string Yes = "yes";
    /// <summary>
    /// Every parameter read below must be listed here, since only these are requested. A parameter
    /// absent from the result reads as null through the NameValueCollection indexer.
    /// </summary>
    private static readonly IEnumerable<string> RecordingTypeParameters = new List<string> { Axis.Vapix.Parameters.Brand.ProdType, Axis.Vapix.Parameters.Properties.EmbeddedDevelopment.Version, Axis.Vapix.Parameters.PIRSensor.Sensitivity, global::Axis.Vapix.Parameters.Properties.Sensor.PIR, Axis.Vapix.Parameters.Properties.EmbeddedDevelopment.RuleEngine.MultiConfiguration, Axis.Vapix.Parameters.Properties.Motion.VMDLite };
    private readonly IVmdSupportService vmdSupportService;
    private readonly IParamClientWrapper paramClientWrapper;
    private readonly IDeviceInfoCache deviceInfoCache;

    public SupportedMotionRecordingTypeService(IVmdSupportService vmdSupportService, IParamClientWrapper paramClientWrapper, IDeviceInfoCache deviceInfoCache)
    {
      this.vmdSupportService = vmdSupportService;
      this.paramClientWrapper = paramClientWrapper;
      this.deviceInfoCache = deviceInfoCache;
    }

    public async Task<RecordingType> GetSupportedMotionRecordingTypeAsync(Device device)
    {
      var deviceInfo = await this.deviceInfoCache.GetDeviceInfoAsync(device.SerialNumber);
      // For example, a device with several ports and a single view gets true, while one with
      // several ports and several views gets false, as does a single-port device.
      var isMultiplePortButNotMultipleView = deviceInfo.IsMultiplePortDevice && !deviceInfo.IsMultipleViewDevice;
      return await this.GetSupportedMotionRecordingTypeAsync(device, isMultiplePortButNotMultipleView);
    }

    public async Task<RecordingType> GetSupportedMotionRecordingTypeAsync(Device device, bool isMultiplePortButNotMultipleView)
    {
      Axis.Core.Contracts.Parameter.RequiresNotNull(device);

      var paramResult = await this.paramClientWrapper.GetParametersAsync(device, RecordingTypeParameters.ToList(), System.Threading.CancellationToken.None);
      // TryParse fails on a null or malformed string, for example when the version parameter is
      // missing. In that case every VMD check is skipped, leaving only PIR or video motion.
      var embeddedDevelopmentVersionParse = System.Version.TryParse(paramResult[global::Axis.Vapix.Parameters.Properties.EmbeddedDevelopment.Version], out var embeddedDevelopmentVersion);
      // Only the exact lowercase "yes" counts. A missing parameter reads as null and gives false.
      var supportsMultipleConfiguration = paramResult[global::Axis.Vapix.Parameters.Properties.EmbeddedDevelopment.RuleEngine.MultiConfiguration] == Yes;

      if (embeddedDevelopmentVersionParse)
      {
        // VMD Lite is tested first and needs only the raw parameters, not the version or the port
        // flag, but it is reached only when the version parsed.
        if (this.vmdSupportService.IsVmdLiteSupported(paramResult))
        {
          Axis.Core.Logging.Log.Info("Choosing VMD Universal recording type");
          return RecordingType.VmdUniversal;
        }

        // Testing VMD 4 before VMD 3 matters because both share the same port, configuration and
        // product-type rule and differ only in minimum version, so a device meeting both gets
        // Vmd4.
        if (this.vmdSupportService.IsVmd4Supported(embeddedDevelopmentVersion, isMultiplePortButNotMultipleView, supportsMultipleConfiguration, paramResult[Axis.Vapix.Parameters.Brand.ProdType]))
        {
          Axis.Core.Logging.Log.Info("Choosing VMD 4 recording type");
          return RecordingType.Vmd4;
        }

        if (this.vmdSupportService.IsVmd3Supported(embeddedDevelopmentVersion, isMultiplePortButNotMultipleView, supportsMultipleConfiguration, paramResult[Axis.Vapix.Parameters.Brand.ProdType]))
        {
          Axis.Core.Logging.Log.Info($"Choosing VMD 3 recording type for {device}");
          return RecordingType.Vmd3;
        }

        if (this.vmdSupportService.IsVmd2Supported(embeddedDevelopmentVersion, isMultiplePortButNotMultipleView))
        {
          Axis.Core.Logging.Log.Info($"Choosing VMD 2 recording type for {device}");
          return RecordingType.Vmd2;
        }
      }

      if (HasPirSupport(paramResult))
      {
        Axis.Core.Logging.Log.Info($"Choosing PIR-motion recording type for {device}");
        return RecordingType.PirMotion;
      }

      Axis.Core.Logging.Log.Info($"Choosing Video Motion recording type for {device}");
      return RecordingType.VideoMotion;
    }

    private static bool HasPirSupport(System.Collections.Specialized.NameValueCollection paramResult)
    {
      var hasPirSupport = paramResult[Axis.Vapix.Parameters.PIRSensor.Sensitivity];
      var hasVirtualPirSupport = paramResult[global::Axis.Vapix.Parameters.Properties.Sensor.PIR];
      // PIR counts as supported when the sensitivity parameter is present with any value, or when
      // the sensor property equals "yes" regardless of case.
      return (hasPirSupport != null) || System.StringExtensions.EqualsIgnoreCase(hasVirtualPirSupport, Yes);
    }
  }
}
