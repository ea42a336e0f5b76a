/*
 * Describes a dialog view model that exposes a read-only Name.
 */
using Axis.UI.Mvvm;

namespace CameraCompanion.Configuration.Private.Cameras.Private.GeneralSettings.Private
{
    internal interface IGeneralSettingsDialogViewModel : IExtendedDialogViewModelBase
    {
        string Name { get; }
    }
}
