/*
 * Asks a yes/no warning question with No as the default answer; it returns true only when the
 * result is Yes, and any other result gives false.
 */
using System.Windows;
using Axis.UI.Mvvm;

namespace CameraCompanion.Common.Service.Dialog.Private
{
    internal class DoYouWantToContinueWarner : IDoYouWantToContinueWarner
    {
        private readonly IViewService viewService;

        public DoYouWantToContinueWarner(IViewService viewService)
        {
            this.viewService = viewService;
        }

        public bool Warn(string title, string message)
        {
            var result = viewService.ShowMessageBox(message, title, MessageBoxButton.YesNo, MessageBoxImage.Warning, MessageBoxResult.No);

            return result == MessageBoxResult.Yes;
        }
    }
}
