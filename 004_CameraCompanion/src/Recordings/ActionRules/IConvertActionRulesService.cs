/*
 * Declares cancellable asynchronous conversions to VMD3 (VMD1 action rules, VMD2 configuration and
 * rules) and from VMD3 to VMD4. The VMD4 conversion acts on a Device and the others on a Camera;
 * each takes multi-port and multi-view flags.
 */
using System.Threading;
using System.Threading.Tasks;
using CameraCompanion.Cameras;
using CameraCompanion.Devices;

namespace CameraCompanion.Recordings.ActionRules
{
    public interface IConvertActionRulesService
    {
        Task ConvertVmd1ActionRulesToVmd3Async(Camera camera, bool isMultiplePort, bool isMultipleView, CancellationToken ct);

        Task ConvertVmd2ConfigurationAndActionRulesToVmd3Async(Camera camera, bool isMultiplePort, bool isMultipleView, CancellationToken ct);

        Task ConvertVmd3ConfigurationAndActionRulesToVmd4Async(Device device, bool isMultiplePort, bool isMultipleView, CancellationToken ct);
    }
}
