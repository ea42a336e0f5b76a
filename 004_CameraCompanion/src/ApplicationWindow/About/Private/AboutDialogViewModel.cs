using System;
using System.IO;
using System.Threading.Tasks;
using Axis.Core.Contracts;
using Axis.UI.Mvvm;
using Common.OS;
using Common.Settings;
using Common.Telemetry;
using CameraCompanion.Properties;
using AssemblyInfo = Common.Settings.AssemblyInfo;

namespace CameraCompanion.ApplicationWindow.About.Private
{
    class AboutDialogViewModel : DialogViewModelBase, IAboutDialogViewModel
    {
        const string AxisUrl = "https://www.vendor.example";
        const string ProductUrl = "https://www.vendor.example/r/?keyword=productpage";
        /// <summary>
        /// A relative file name that OpenLicenseAgreementAsync resolves against the entry
        /// assembly's directory.
        /// </summary>
        const string LicensePath = "LicenseAgreement.rtf";

        readonly IVersionInfo versionInfo;
        readonly IShell shell;
        readonly IProductVersion productVersion;
        readonly IEntryAssemblyPath entryAssemblyPath;

        public AboutDialogViewModel(IEntryAssemblyPath entryAssemblyPath, IVersionInfo versionInfo, IShell shell, IProductVersion productVersion)
        {
            Parameter.RequiresNotNull(entryAssemblyPath, nameof(entryAssemblyPath));
            Parameter.RequiresNotNull(versionInfo, nameof(versionInfo));
            Parameter.RequiresNotNull(shell, nameof(shell));

            this.entryAssemblyPath = entryAssemblyPath;
            this.versionInfo = versionInfo;
            this.shell = shell;
            this.productVersion = productVersion;

            // Each command wraps one private method. All three end in OpenAsync, so every open
            // request goes through the same shell call.
            OpenProductPageCommand = new RelayCommandAsync(OpenProductPageAsync);
            OpenAxisPageCommand = new RelayCommandAsync(OpenAxisPageAsync);
            OpenLicenseAgreementCommand = new RelayCommandAsync(OpenLicenseAgreementAsync);
        }

        public RelayCommandAsync OpenProductPageCommand { get; private set; }
        public RelayCommandAsync OpenAxisPageCommand { get; private set; }
        public RelayCommandAsync OpenLicenseAgreementCommand { get; private set; }

        /// <summary>
        /// Fills a localized format string from the resources with the product version value.
        /// </summary>
        public string VersionNumber => Resources.About_ProductVersionNumber.FormatUI(productVersion.Value);
        public string CopyrightText => versionInfo.Value.LegalCopyright;

        async Task OpenLicenseAgreementAsync()
        {
            // Path.Combine joins the directory and file name. For example, "C:\App" becomes
            // "C:\App\LicenseAgreement.rtf".
            var pathToAgreement = Path.Combine(entryAssemblyPath.Value, LicensePath);
            await OpenAsync(pathToAgreement);
        }

        async Task OpenAxisPageAsync()
        {
            await OpenAsync(AxisUrl);
        }

        async Task OpenProductPageAsync()
        {
            await OpenAsync(ProductUrl);
        }

        /// <summary>
        /// The only place a target reaches the shell. The task is returned without being awaited
        /// here, so any failure surfaces in the awaiting command method.
        /// </summary>
        Task OpenAsync(string path)
        {
            return shell.StartAsync(path);
        }
    }
}
