/*
 * Code-behind for the site-creation form. On load it focuses the site-name box and selects its
 * text, so typing replaces the suggested name. On every change it copies each password box's text
 * into the view model. The DataContext must implement ICreateSiteControlViewModel, or the casts in
 * the handlers throw.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace CameraCompanion.Sites.CreateSite
{
    /// <summary>
    /// Interaction logic for CreateSiteControl.xaml
    /// </summary>
    [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification = "Large amount of UI classes")]
    internal partial class CreateSiteControl
    {
        public CreateSiteControl()
        {
            this.InitializeComponent();
        }

        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", Justification = "Checked with VS")]
        private void OnUserControlLoaded(object sender, RoutedEventArgs e)
        {
            Keyboard.Focus(this.SiteNameTextBox);
            this.SiteNameTextBox.SelectAll();
        }

        // A password box does not bind its password: the typed passwords are handed to the view model here.
        private void OnPasswordChanged(object sender, RoutedEventArgs e)
        {
            ((ICreateSiteControlViewModel)this.DataContext).Password = ((PasswordBox)sender).Password;
        }

        /// <summary>
        /// Same hand-off as OnPasswordChanged, for the confirmation field: each keystroke reaches
        /// the view model's ConfirmPassword setter.
        /// </summary>
        private void OnConfirmPasswordChanged(object sender, RoutedEventArgs e)
        {
            ((ICreateSiteControlViewModel)this.DataContext).ConfirmPassword = ((PasswordBox)sender).Password;
        }
    }
}
