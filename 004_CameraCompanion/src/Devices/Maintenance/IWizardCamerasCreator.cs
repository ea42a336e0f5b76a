using Axis.Core.Contracts;
using Axis.Web.FirmwareLegacy;
using CameraCompanion.Cameras;
using CameraCompanion.Devices.Cache;
using CameraCompanion.Devices.Firmware;
using CameraCompanion.SetupWizard;
using CameraCompanion.Sites.Access.Password;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;

namespace CameraCompanion.Devices.Maintenance
{
    /// <summary>
    /// The members of <see cref="WizardCamerasCreator"/> that its callers use.
    /// </summary>
    public interface IWizardCamerasCreator
    {
        Task<IEnumerable<WizardCamera>> CreateWizardCamerasAsync(string serialNumber);
    }
}
