/*
 * Shows motion detection configuration dialogs for a camera within a host view-model. It has one
 * general entry point plus one method per variant: Vmd2, Vmd3, Vmd4 and Lite.
 */
using System.Threading.Tasks;
using CameraCompanion.Cameras;
using Axis.UI.Mvvm;

namespace CameraCompanion.Recordings.MotionDetection.Private.Dialog
{
    internal interface IVmdDialogDisplayerService
    {
        Task DisplayVmdConfigurationDialogAsync(Camera camera, IViewModelBase hostViewModel);

        Task DisplayVmd2ConfigurationDialogAsync(Camera camera, IViewModelBase hostViewModel);

        Task DisplayVmd3ConfigurationDialogAsync(Camera camera, IViewModelBase hostViewModel);

        Task DisplayVmd4ConfigurationDialogAsync(Camera camera, IViewModelBase hostViewModel);

        Task DisplayVmdLiteConfigurationDialogAsync(Camera camera, IViewModelBase hostViewModel);
    }
}
