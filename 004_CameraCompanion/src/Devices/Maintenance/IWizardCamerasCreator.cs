using Axis.Core.Contracts;
using Axis.Web.FirmwareLegacy;
using Cameras;
using Devices.Cache;
using Devices.Firmware;
using SetupWizard;
using Sites.Access.Password;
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
