/*
 * Installs the bundled VideoMotionDetection application, version 2.2.0, through the shared camera
 * application base class, then writes a default configuration to it. The upload override lets the
 * base class upload the fixed package file, and turns an InvalidOperationException from it into a
 * logged Error status. Only after an Ok upload does it fetch the installed configuration, merge in
 * the default configuration through the XML builder, and send the result back to the device. A
 * failed configuration write turns an otherwise successful upload into Error.
 */
using Axis.Vapix.Applications;
using CameraCompanion.Common.Delay;
using CameraCompanion.Devices;
using CameraCompanion.Devices.Applications;
using CameraCompanion.Recordings.MotionDetection.Vmd2;
using CameraCompanion.Wrappers.Vapix.Application;
using Common.FileSystem;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace CameraCompanion.Recordings.MotionDetection.Private.Vmd2
{
  internal partial class Vmd2ApplicationService : CameraApplicationServiceBase, IVmd2ApplicationService
  {
    /// <summary>
    /// These are four points, one for each sign combination of the two coordinates, forming a
    /// rectangle centred on the origin.
    /// </summary>
    private static readonly IEnumerable<PointF> DefaultIncludeArea = new[]
    {
      new PointF(0.98f, 0.97f),
      new PointF(0.98f, -0.97f),
      new PointF(-0.98f, -0.97f),
      new PointF(-0.98f, 0.97f)
    };

    /// <summary>
    /// A single static instance is shared by every device; the second point list is empty.
    /// </summary>
    private static readonly Vmd2Configuration DefaultVmd2Configuration = new Vmd2Configuration(DefaultIncludeArea, Enumerable.Empty<PointF>());

    private readonly IApplicationClientWrapper applicationClientWrapper;
    private readonly IXmlBuilder xmlBuilder;

    public Vmd2ApplicationService(
      IApplicationClientWrapper applicationClientWrapper,
      IAssemblyResourceLoader assemblyResourceLoader,
      IXmlBuilder xmlBuilder,
      IAcapCharacteristicsLookup acapCharacteristicLookup,
      IDelayService delayService)
      : base(applicationClientWrapper, assemblyResourceLoader, acapCharacteristicLookup, delayService)
    {
      this.xmlBuilder = xmlBuilder;
      this.applicationClientWrapper = applicationClientWrapper;
    }

    /// <summary>
    /// The same name is used to read and write the configuration. It is also the name that
    /// MotionRecordingTypeService maps to VmdUniversal when it finds it installed.
    /// </summary>
    protected override string ApplicationName => "VideoMotionDetection";

    protected override Version BundledApplicationVersion => new Version("2.2.0");

    protected override Task<string> GetFileNameAsync(Device device)
    {
      // The file name is fixed, so the device is never consulted.
      return Task.FromResult("AXIS_Video_Motion_Detection_2_2-0.eap");
    }

    protected override async Task<CameraApplicationStatus> UploadApplicationAsync(Device device, CancellationToken ct)
    {
      CameraApplicationStatus result;

      try
      {
        result = await base.UploadApplicationAsync(device, ct);
      }
      catch (InvalidOperationException ex)
      {
        Axis.Core.Logging.Log.Warn("Failed to load application file for: " + ApplicationName + ", device: " + device.SerialNumber + " | Error: " + ex.Message);
        return CameraApplicationStatus.Error;
      }

      // The configuration is written only after Ok; any other status from the base upload is
      // returned unchanged.
      if (result == CameraApplicationStatus.Ok)
      {
        result = await SetDefaultConfigurationAsync(device, ct);
      }

      return result;
    }

    private async Task<CameraApplicationStatus> SetDefaultConfigurationAsync(Device device, CancellationToken cancellationToken)
    {
      Axis.Core.Logging.Log.Info("Setting default VMD 2 configuration for device {0}", device);

      var installedConfig = await this.applicationClientWrapper.GetApplicationConfigurationAsync(device, this.ApplicationName, cancellationToken);
      // The update starts from the configuration already on the device rather than building a new
      // document.
      var newConfig = this.xmlBuilder.UpdateConfiguration(installedConfig, DefaultVmd2Configuration);
      var result = await this.SetConfigurationInCameraAsync(device, newConfig, cancellationToken);

      if (result.IsSuccess)
      {
        return CameraApplicationStatus.Ok;
      }

      Axis.Core.Logging.Log.Warn("Error configuring VMD 2 on camera {0}, error type {1}, error message {2}", device, result.ErrorType, result.ErrorMessage);
      return CameraApplicationStatus.Error;
    }

    private async Task<ApplicationResult> SetConfigurationInCameraAsync(Device device, XDocument newConfig, CancellationToken ct)
    {
      return await this.applicationClientWrapper.SetApplicationConfigurationAsync(device, this.ApplicationName, newConfig, ct);
    }
  }
}
