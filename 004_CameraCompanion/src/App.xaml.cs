/*
 * Thin WPF application class. Startup arguments go to an injected application service, and exit
 * stops that service. ApplicationService must therefore be assigned before Run raises OnStartup.
 */
using System.Windows;
using Axis.Core.Logging;
using CameraCompanion.ApplicationStartup;

namespace CameraCompanion
{
	public partial class App : Application
	{
	    internal App()
	    {
	        this.InitializeComponent();
	    }

		internal IApplicationService ApplicationService { get; set; }

		protected override void OnStartup(StartupEventArgs e)
		{
			Log.Info("Application service is starting the application");
			ApplicationService.Start(e.Args);
			Log.Info("App started");
		}

		protected override void OnExit(ExitEventArgs e)
		{
			Log.Info("OnExit application");
			ApplicationService.Stop();
			Log.Info("OnExit complete");

		}
	}
}
