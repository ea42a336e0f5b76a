/*
 * View model contract holding an observable collection of collaborator view models and an async
 * relay command for opening the add dialog.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using Axis.UI.Mvvm;

namespace CameraCompanion.Sites.PelleTro.Private
{
    internal interface IPelleTroViewModel : IViewModelBase, INotifyPropertyChanged
    {
        ObservableCollection<ICollaboratorViewModel> CollaboratorViewModels { get; }
        RelayCommandAsync OpenAddDialogCommand { get; }
    }
}
