/*
 * Dialog view model with warning text and an async release-page command.
 */
using Axis.UI.Mvvm;

namespace CameraCompanion.LogIn.Private
{
    internal interface IClientNeedUpgradeWarningViewModel : IExtendedDialogViewModelBase
    {
        RelayCommandAsync OpenReleasePage { get; }

        string WarningText { get; }
    }
}
