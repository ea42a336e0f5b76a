/*
 * Holds the bindable flag that says whether the full-screen overlay is currently visible.
 */
using Axis.Core.DependencyInjection;
using Axis.UI.Mvvm;

namespace CameraCompanion.LiveView.FullScreen.Private
{
    [SingleInstance]
    internal class OverlayViewModel : ViewModelBase, IOverlayViewModel
    {
        public bool IsOverlayVisible { get => Get(); set => Set(value); }
    }
}
