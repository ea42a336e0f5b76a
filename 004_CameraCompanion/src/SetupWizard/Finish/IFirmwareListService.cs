/*
 * Given the wizard cameras chosen for update, asynchronously returns the products that can be
 * updated; the call can be cancelled.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Axis.Web.FirmwareLegacy;

namespace CameraCompanion.SetupWizard.Finish;

public interface IFirmwareListService
{
    Task<IEnumerable<Product>> GetUpdateableProductsAsync(IList<WizardCamera> camerasForUpdate, CancellationToken ct);
}
