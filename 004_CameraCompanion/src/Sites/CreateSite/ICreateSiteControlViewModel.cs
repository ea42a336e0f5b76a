/*
 * Declares the wizard page that takes a new site's name, password and password confirmation.
 */
using CameraCompanion.SetupWizard;

namespace CameraCompanion.Sites.CreateSite {
    internal interface ICreateSiteControlViewModel : IWizardPage {
        string SiteName { get; set; }

        string Password { get; set; }
        
        string ConfirmPassword { get; set; }
    }
}
