using Axis.Core.Contracts;
using CameraCompanion.Devices.DeviceConnection;
using CameraCompanion.SetupWizard;
using System.Threading.Tasks;

namespace CameraCompanion.Cameras
{
    /// <summary>
    /// The members of <see cref="AddableCameraConverter"/> that its callers use.
    /// </summary>
    public interface IAddableCameraConverter
    {
        Task<AddableCamera> ConvertToAddableCameraAsync(WizardCamera camera, System.Net.NetworkCredential siteCredentials);
    }
}
