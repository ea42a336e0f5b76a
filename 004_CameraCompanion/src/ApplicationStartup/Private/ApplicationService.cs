/*
 * Runs application startup and shutdown. Start records the arguments and starts the tray icon and
 * the auto-started plugins. It then starts the content selector and shows the main window. Stop
 * saves the window state, lets the UI queue drain, disposes the plugins and records program exit.
 */
using System;
using System.Collections.Generic;
using Axis.Core.Contracts;
using Axis.Core.DependencyInjection;
using Axis.Core.Logging;
using Axis.UI.Mvvm;
using CameraCompanion.ApplicationStartup.Services;
using CameraCompanion.ApplicationWindow;
using Common.Telemetry;

namespace CameraCompanion.ApplicationStartup.Private
{
    [SingleInstance]
    internal class ApplicationService : IApplicationService
    {
        private readonly IViewService viewService;
        private readonly IMainWindowViewModel mainViewModel;
        private readonly System.Func<IMainWindowViewModel, IContentSelector> contentSelectorProvider;
        private readonly IApplicationArgumentsService applicationArgumentsService;
        private readonly Lazy<IAutoStartedPluginRunner> pluginRunner;
        private readonly ITrayIconService trayIconService;

        public ApplicationService(IViewService viewService, 
            IMainWindowViewModel mainViewModel, 
            IApplicationArgumentsService applicationArgumentsService,
            System.Func<IMainWindowViewModel, IContentSelector> contentSelectorProvider,
            Lazy<IAutoStartedPluginRunner> pluginRunner,
            ITrayIconService trayIconService
            )
        {
            this.viewService = viewService;
            this.mainViewModel = mainViewModel;
            this.applicationArgumentsService = applicationArgumentsService;
            this.contentSelectorProvider = contentSelectorProvider;
            this.pluginRunner = pluginRunner;
            this.trayIconService = trayIconService;
        }

        public void Start(IEnumerable<string> applicationArguments)
        {
            // Arguments may be empty but not null, because string.Join and the stored sequence
            // both depend on them.
            Parameter.RequiresNotNull(applicationArguments, "applicationArguments");

            Log.Info("Starting with arguments: {0}", string.Join(" ", applicationArguments));
            Track.ProgramStart();

            // The arguments are stored before any of the later steps run.
            applicationArgumentsService.ApplicationArguments = applicationArguments;
            // The tray icon listens for new versions before the plugins start the update check.
            trayIconService.Init();
            // Reading Value here is what creates the plugin runner, through the Lazy.
            pluginRunner.Value.Start();

            // The content selector is built by the factory for this particular main view model,
            // and then started.
            var contentSelector = contentSelectorProvider(mainViewModel);
            contentSelector.Start();

            Log.Info("Showing Main Window");
            viewService.ShowMainWindow<MainWindow>(mainViewModel);

            Log.Info("Application started");
        }

        public void Stop()
        {
            Log.Info("Save window properties");
            // Window properties are saved first, while the main view model still holds its current
            // state.
            mainViewModel.SaveMainWindowProperties();
            // Invoke blocks until the delegate has run. At Background priority, the delegate is
            // queued behind pending dispatcher work of higher priority, so that work is processed
            // before shutdown goes on.
            System.Windows.Threading.Dispatcher.CurrentDispatcher.Invoke(() =>
            {
                Log.Info("End UI thread");
            }, System.Windows.Threading.DispatcherPriority.Background);

            // Disposing the runner here means plugins stop before exit is tracked.
            pluginRunner.Value.Dispose();

            Track.ProgramExit();
        }
    }
}
