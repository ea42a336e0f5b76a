using System.Windows;
using Axis.UI.Mvvm;
using CameraCompanion.Properties;

namespace CameraCompanion.RemoteAccess.Private
{
    /// <summary>
    /// Yes/No question before remote access is switched off; a camera reached through remote
    /// access gets the warning that the connection to it ends too.
    /// </summary>
    internal class RemoteAccessWarningService : IRemoteAccessWarningService
    {
        private readonly IViewService viewService;

        public RemoteAccessWarningService(IViewService viewService)
        {
            this.viewService = viewService;
        }

        public bool DisableRemoteAccessConfirmedByUser(bool isRemote)
        {
            var result = viewService.ShowMessageBox(
                isRemote ? Resources.RemoteAccessWarning_DisableRemoteText : Resources.RemoteAccessWarning_DisableText,
                Resources.RemoteAccessWarning_DisableTitle,
                MessageBoxButton.YesNo,
                MessageBoxImage.Warning);
            return result == MessageBoxResult.Yes;
        }
    }
}
