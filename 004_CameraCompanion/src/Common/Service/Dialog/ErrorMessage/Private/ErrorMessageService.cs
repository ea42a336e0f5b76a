using System.Windows;
using Axis.Core.Contracts;
using Axis.UI.Mvvm;
using CameraCompanion.Sites;

namespace CameraCompanion.Common.Service.Dialog.ErrorMessage.Private
{
    internal class ErrorMessageService : IErrorMessageService
    {
        private readonly IViewService viewService;
        private readonly ISiteSession siteSession;

        public ErrorMessageService(IViewService viewService, ISiteSession siteSession)
        {
            this.viewService = viewService;
            this.siteSession = siteSession;
        }

        public void ShowErrorMessage(string caption, string message)
        {
            Parameter.RequiresNotNullOrWhiteSpace(caption);
            Parameter.RequiresNotNullOrWhiteSpace(message);

            // We don't want to show messages to the user if the session is closed
            // since someone might have forgot to do cancellation token checks
            // in the application and operation that is not supposed to continue
            // is throwing an exception, in that case we should not show a message
            if (!siteSession.IsLoggedIn) return;

            viewService.ShowMessageBox(message, caption, MessageBoxButton.OK, MessageBoxImage.Error);
        }
    }
}
