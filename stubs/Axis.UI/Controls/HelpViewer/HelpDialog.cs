// Stand-in for the maker's Axis.UI help viewer: a window with a browser showing the help page of
// its HelpDialogViewModel.
namespace Axis.UI.Controls.HelpViewer
{
    using System.Windows;
    using System.Windows.Controls;

    public class HelpDialog : Window
    {
        private readonly WebBrowser browser = new WebBrowser();

        public HelpDialog()
        {
            Width = 900;
            Height = 700;
            Content = browser;
            if (HelpViewerResourcesExtension.Theme != null)
            {
                Resources.MergedDictionaries.Add(new ResourceDictionary { Source = HelpViewerResourcesExtension.Theme });
            }

            DataContextChanged += (s, e) =>
            {
                if (e.NewValue is HelpDialogViewModel viewModel)
                {
                    viewModel.PropertyChanged += (o, a) => Dispatcher.BeginInvoke(new System.Action(() => Show(viewModel)));
                    Show(viewModel);
                }
            };
            Unloaded += (s, e) => (DataContext as HelpDialogViewModel)?.OnUnloaded();
        }

        private void Show(HelpDialogViewModel viewModel)
        {
            Title = viewModel.Parameters.Title;
            browser.Navigate(viewModel.Parameters.HelpPage);
        }
    }
}
