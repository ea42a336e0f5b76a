/*
 * Given the cameras chosen for update, returns the firmware products that apply to them;
 * cancellable.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Axis.Web.Firmware;

namespace CameraCompanion.SetupWizard.Finish.Private
{
    internal interface IFirmwareListService
    {
        Task<IEnumerable<Product>> GetUpdateableProductsAsync(IList<WizardCamera> camerasForUpdate, CancellationToken ct);
    }
}
