using Axis.UI.Mvvm;

namespace CameraCompanion.ApplicationWindow.About
{
    internal interface IAboutDialogViewModel : IViewModelBase
    {
        RelayCommandAsync OpenProductPageCommand { get; }

        RelayCommandAsync OpenAxisPageCommand { get; }

        RelayCommandAsync OpenLicenseAgreementCommand { get; }

        string VersionNumber { get; }

        string CopyrightText { get; }
    }
}
