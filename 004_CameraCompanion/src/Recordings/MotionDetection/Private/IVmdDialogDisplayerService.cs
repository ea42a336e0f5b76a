/*
 * Declares three asynchronous calls, one each for the Vmd, Vmd2 and Vmd3 variants, that show a
 * configuration dialog for a camera on behalf of a host view model.
 */
using System.Threading.Tasks;

namespace CameraCompanion.Recordings.MotionDetection.Private
{
    internal interface IVmdDialogDisplayerService
    {
        Task DisplayVmdConfigurationDialogAsync(Cameras.Camera camera, Axis.UI.Mvvm.IViewModelBase hostViewModel);
        Task DisplayVmd2ConfigurationDialogAsync(Cameras.Camera camera, Axis.UI.Mvvm.IViewModelBase hostViewModel);
        Task DisplayVmd3ConfigurationDialogAsync(Cameras.Camera camera, Axis.UI.Mvvm.IViewModelBase hostViewModel);
    }
}
