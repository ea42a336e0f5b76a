using System.Threading;
using System.Threading.Tasks;
using CameraCompanion.Devices;
using CameraCompanion.Recordings.MotionDetection.Vmd2;

namespace CameraCompanion.Recordings.MotionDetection.Private.Vmd2
{
  internal partial class Vmd2ApplicationService
  {
    /// <summary>
    /// Reads the installed application's configuration and parses its areas.
    /// </summary>
    public async Task<Vmd2Configuration> GetConfigurationAsync(Device device, CancellationToken ct)
    {
      var configurationXml = await this.applicationClientWrapper.GetApplicationConfigurationAsync(device, this.ApplicationName, ct);
      return new XmlParser().ParseConfiguration(configurationXml);
    }
  }
}
