/*
 * Shows the motion detection configuration dialog for a camera, hosted by a given view-model.
 */
using Axis.UI.Mvvm;
using CameraCompanion.Cameras;
using System.Threading.Tasks;

namespace CameraCompanion.Recordings.MotionDetection
{
    public interface IVmdDialogDisplayer
    {
        Task DisplayVmdConfigurationDialogAsync(Camera camera, IViewModelBase hostViewModel);
    }
}
