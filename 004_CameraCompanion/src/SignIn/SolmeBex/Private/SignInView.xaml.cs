using System.Net;
using System.Windows;
using CameraCompanion.SignIn.Private;

namespace CameraCompanion.SignIn.SolmeBex.Private
{
    /// <summary>
    /// The embedded browser of the sign-in page: loads its view model, shows the view model's address
    /// and hands its navigation events to the view model's commands.
    /// </summary>
    internal partial class SignInView
    {
        public SignInView()
        {
            InitializeComponent();
            DataContextChanged += (s, e) => Navigate();
            // The view model fetches the request token and sets the address once its view loads.
            Loaded += (s, e) => Axis.UI.Mvvm.ViewLocator.NotifyLoaded(DataContext);
            Unloaded += (s, e) => Axis.UI.Mvvm.ViewLocator.NotifyUnloaded(DataContext);
            Browser.Navigating += (s, e) =>
                ViewModel?.NavigatingCommand.Execute(new NavigatingData(e.Uri, () => e.Cancel = true));
            Browser.LoadCompleted += (s, e) => ViewModel?.LoadCompletedCommand.Execute(e);
            Browser.Navigated += (s, e) =>
            {
                if (e.WebResponse is HttpWebResponse response && (int)response.StatusCode >= 400)
                {
                    ViewModel?.ErrorNavigatingCommand.Execute(new WebBrowserError(e.Uri, response.StatusCode));
                }
            };
        }

        private ISignInViewModel ViewModel => DataContext as ISignInViewModel;

        private void Navigate()
        {
            if (ViewModel is System.ComponentModel.INotifyPropertyChanged notifying)
            {
                notifying.PropertyChanged += (s, e) =>
                {
                    if (e.PropertyName == nameof(ISignInViewModel.Address) && ViewModel.Address != null)
                    {
                        Browser.Navigate(ViewModel.Address);
                    }
                };
            }
        }
    }
}
