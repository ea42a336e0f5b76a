using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Axis.UI.Mvvm;

namespace CameraCompanion.Configuration.Private.Cameras.Private.AddCameras
{
    /// <summary>
    /// The dialog of IAddCamerasDialogViewModel: it shows the add cameras wizard of its view model.
    /// </summary>
    internal class AddCamerasDialog : Window
    {
        public AddCamerasDialog()
        {
            Width = 900;
            Height = 650;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            var wizard = new ContentControl { ContentTemplateSelector = ViewTemplateSelector.Instance };
            wizard.SetBinding(ContentControl.ContentProperty, new Binding("AddCamerasWizardControlViewModel"));
            Content = wizard;
        }
    }
}
