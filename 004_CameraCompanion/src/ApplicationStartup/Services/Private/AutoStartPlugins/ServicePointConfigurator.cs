using System;
using Axis.Core.DependencyInjection;
using Axis.Core.Logging;
using CameraCompanion.SecurityMode;
namespace CameraCompanion.ApplicationStartup.Services.Private.AutoStartPlugins
{
    /// <summary>
    /// Configures the HTTPS certificate validation callback for the application, using the HTTPS certificate validation service.
    /// </summary>
    [SingleInstance]
    class ServicePointConfigurator : IAutoStartedPlugin, IDisposable
    {
        private readonly IHttpsCertificateValidationService httpsCertificateValidationService;

        public ServicePointConfigurator(IHttpsCertificateValidationService httpsCertificateValidationService)
        {
            this.httpsCertificateValidationService = httpsCertificateValidationService;
        }

        public void Start()
        {
            Log.Info("Configuring service point");
            // Must run before the first web request, because ServicePoint objects that already
            // exist keep the settings they were created with.
            ConfigureServicePoint();
        }

        public void Dispose()
        {

        }

        private void ConfigureServicePoint()
        {
            // https://docs.microsoft.com/en-us/windows/desktop/api/winhttp/winhttp-concepts-updated-for-win7
            // Concepts: Connection Limits
            // Tell MSFT we want lots of connections, make default value explicit.
            // https://msdn.microsoft.com/en-us/library/system.net.servicepointmanager.defaultconnectionlimit.aspx
            // https://stackoverflow.com/a/1082450/147511
            System.Net.ServicePointManager.DefaultConnectionLimit = 100;

            // https://stackoverflow.com/a/1953690/147511
            System.Net.ServicePointManager.Expect100Continue = false;

            // Track our certificate validation policy.
            System.Net.ServicePointManager.ServerCertificateValidationCallback = httpsCertificateValidationService.CertificateCallback;
        }
    }
}
