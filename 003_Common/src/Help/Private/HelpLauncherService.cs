/*
 * Opens the help viewer in a window that runs on its own STA thread with its own dispatcher, apart
 * from the main UI thread. The first ShowHelp call builds a view model through the provider, hooks
 * its Unloaded event and the main window's Closing event, then starts the thread. Later calls,
 * while that view model is set, only bring the window forward and load the new parameters into it.
 * Unloading clears the view model and unhooks both events, so the next call launches a fresh
 * viewer.
 */
namespace Common.Help.Private
{
    using System;
    using System.ComponentModel;
    using System.Globalization;
    using System.Threading;
    using System.Windows;
    using System.Windows.Threading;

    using Axis.Core.Contracts;
    using Axis.Themes;
    using Axis.UI.Controls.HelpViewer;
    using Axis.UI.Mvvm;

    using Localization;

    /// <summary>
    /// Service to launch the help viewer.
    /// </summary>
    internal class HelpLauncherService : IHelpLauncherService
    {
        /// <summary>
        /// Pack URI template for the dialog theme dictionary; the current theme name fills the
        /// placeholder, so a theme named Dark gives .../Themes/Dark.Dialogs.xaml.
        /// </summary>
        private const string ThemesDialogDirectory = "pack://application:,,,/ObbeVia;component/Themes/{0}.Dialogs.xaml";

        private readonly ILanguageService languageService;
        private readonly IThemeService themeService;
        private readonly Func<HelpDialogParameters, IHelpDialogViewModel> helpDialogProvider;

        /// <summary>
        /// Set on each launch and used to find the help window's dispatcher; helpWindow is created
        /// on this thread and is otherwise reached only through work queued to its dispatcher.
        /// </summary>
        private Thread helpThread;
        private Window helpWindow;
        /// <summary>
        /// Non-null while a viewer is open; ShowHelp uses it to choose between launching a new
        /// viewer and activating the existing one.
        /// </summary>
        private IHelpDialogViewModel helpDialogViewModel;

        /// <summary>
        /// Initializes a new instance of the <see cref="HelpLauncherService"/> class.
        /// </summary>
        /// <param name="languageService">Language service.</param>
        /// <param name="themeService">Theme service.</param>
        /// <param name="helpDialogProvider">Help dialog provider.</param>
        public HelpLauncherService(ILanguageService languageService, IThemeService themeService, Func<HelpDialogParameters, IHelpDialogViewModel> helpDialogProvider)
        {
            this.languageService = languageService;
            this.themeService = themeService;
            this.helpDialogProvider = helpDialogProvider;
        }

        /// <summary>
        /// Show the Help viewer dialog.
        /// </summary>
        /// <param name="parameters">Parameters to intialize the help file with.</param>
        public void ShowHelp(HelpDialogParameters parameters)
        {
            Parameter.RequiresNotNull(parameters);

            if (this.helpDialogViewModel == null)
            {
                this.LaunchHelpViewer(parameters);
            }
            else
            {
                this.ActivateHelpViewer(parameters);
            }
        }

        /// <summary>
        /// Launch the help viewer.
        /// </summary>
        /// <param name="parameters">Parameters to intialize the help file with.</param>
        private void LaunchHelpViewer(HelpDialogParameters parameters)
        {
            this.helpDialogViewModel = this.helpDialogProvider(parameters);
            this.helpDialogViewModel.Unloaded += this.HelpUnloaded;
            Application.Current.MainWindow.Closing += this.OnApplicationExit;
            this.ShowOnOwnThread<HelpDialog>(this.helpDialogViewModel);
        }

        private void ActivateHelpViewer(HelpDialogParameters parameters)
        {
            // Dispatcher.FromThread returns null when no dispatcher exists for the help thread,
            // for instance before the thread has created one, and then the call neither activates
            // the window nor loads the parameters.
            var dispatcher = Dispatcher.FromThread(this.helpThread);

            if (dispatcher != null)
            {
                // Activate has to run on the window's own thread, so it is queued to that
                // dispatcher, while Load runs here on the caller's thread.
                dispatcher.BeginInvoke(new Action(() => { this.helpWindow.Activate(); }));
                this.helpDialogViewModel.Load(parameters);
            }
        }

        /// <summary>
        /// Handle Help Window View Model closing.
        /// </summary>
        /// <param name="sender">Help Dialog View Model.</param>
        /// <param name="e">Event args.</param>
        private void HelpUnloaded(object sender, EventArgs e)
        {
            this.UnsubscribeToMainWindowClosing();
            // Clearing the field makes the next ShowHelp launch a new viewer instead of activating
            // the unloaded one.
            this.helpDialogViewModel.Unloaded -= this.HelpUnloaded;
            this.helpDialogViewModel = null;
        }

        private void UnsubscribeToMainWindowClosing()
        {
            if (Application.Current != null)
            {
                // The removal is queued to the application's dispatcher so the main window is
                // touched from its own thread, and both Application.Current and MainWindow are
                // checked because either can be null.
                Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        if (Application.Current.MainWindow != null)
                        {
                            Application.Current.MainWindow.Closing -= this.OnApplicationExit;
                        }
                    }));
            }
        }

        /// <summary>
        /// Runs when the main window starts closing, so the help window closes, its dispatcher
        /// shuts down and the help thread ends along with the application.
        /// </summary>
        private void OnApplicationExit(object sender, CancelEventArgs cancelEventArgs)
        {
            this.CloseHelpViewer();
        }

        private void CloseHelpViewer()
        {
            var dispatcher = Dispatcher.FromThread(this.helpThread);

            if (dispatcher != null)
            {
                dispatcher.BeginInvoke(new Action(() =>
                {
                    this.helpWindow.Close();
                }));
            }
        }

        /// <summary>
        /// Show a dialog on its own thread.
        /// </summary>
        /// <param name="viewModel">Dialog ViewModel.</param>
        private void ShowOnOwnThread<TWindow>(IWindowViewModelBase viewModel) where TWindow : Window, new()
        {
            Parameter.RequiresNotNull(viewModel);

            // The window, its theme and its cultures are all set up inside the new thread, because
            // WPF objects belong to the thread that creates them.
            this.helpThread = new Thread(() =>
            {
                this.InitializeLanguageSettings();
                HelpViewerResourcesExtension.SetTheme(new Uri(string.Format(CultureInfo.InvariantCulture, ThemesDialogDirectory, this.themeService.CurrentTheme)));

                HelpLauncherService that = this;
                var tempWindow = new TWindow { DataContext = viewModel };
                that.helpWindow = tempWindow;
                // Gives the view model a close command bound to this window, so closing from the
                // viewer goes through Window.Close.
                viewModel.CloseCommand = new RelayCommand(this.helpWindow.Close);
                this.helpWindow.Show();

                // When the window unloads, shutting down its dispatcher makes Dispatcher.Run
                // return and lets the thread finish.
                this.helpWindow.Unloaded += (sender, e) =>
                {
                    this.helpWindow.Dispatcher.InvokeShutdown();
                };              

                // Runs this thread's message loop; it blocks until InvokeShutdown is called.
                Dispatcher.Run();
            });

            // WPF windows need a single-threaded apartment, and the apartment state has to be set
            // before Start.
            this.helpThread.SetApartmentState(ApartmentState.STA);
            this.helpThread.Start();
        }

        /// <summary>
        /// Intialize the language settings so no digits will be substituted.
        /// </summary>
        private void InitializeLanguageSettings()
        {
            // Rebuilds the thread's culture from its own name with digit substitution off and a
            // Gregorian calendar, so numbers and dates in the viewer use plain digits and
            // Gregorian dates whatever the regional settings; the UI culture then follows the
            // language selected in the application.
            Thread.CurrentThread.CurrentCulture = new CultureInfo(Thread.CurrentThread.CurrentCulture.Name)
                                                      {
                                                          NumberFormat =
                                                              {
                                                                  DigitSubstitution
                                                                      =
                                                                      DigitShapes
                                                                      .None
                                                              },
                                                          DateTimeFormat =
                                                              {
                                                                  Calendar =
                                                                      new GregorianCalendar
                                                                      ()
                                                              }
                                                      };

            var cultureInfo = CultureInfo.GetCultureInfo(this.languageService.GetSelectedLanguageCode());
            Thread.CurrentThread.CurrentUICulture = cultureInfo;
        }
    }
}
