/*
 * Dialog view-model for frame-by-frame viewing that can be given initial dewarp data.
 */
using Telvonex.Dewarp;
using Axis.UI.Mvvm;
using System.ComponentModel;

namespace CameraCompanion.Recordings.Investigation
{
    internal interface IFrameByFrameDialogViewModel : IDialogViewModelBase, INotifyPropertyChanged
    {
        void SetInitialDewarpData(DewarpData dewarpData);
    }
}
