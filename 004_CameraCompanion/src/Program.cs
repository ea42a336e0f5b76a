/*
 * Entry point that boots the WPF client in a fixed order: splash screen, logging, Autofac
 * container, UI language, App object and exception handling. Then, inside a named mutex, it sets
 * up the service resolver, theme, application service and message loop. A localization failure
 * ends the process before any window exists. After the loop returns, the Chromium runtime is shut
 * down even if Run threw.
 */
using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows;
using Autofac;
using Axis.Core.Logging;
using Axis.Themes;
using Axis.Themes.ThemeImage;
using Axis.UI.ResourceCache;
using CameraCompanion.ApplicationStartup;
using CefSharp;
using Common;
using Common.DependencyInjection;
using Common.ExceptionHandling;
using Common.Localization;
using Common.Telemetry;
using Log4NetLogger = Axis.Log4NetLogger.Log4NetLogger;

namespace CameraCompanion
{
    internal static class Program
    {
        private const string ThemesDirectory = "pack://application:,,,/ObbeVia;component/Themes/{0}.xaml";
        private const string SplashScreenPath = "Themes/Light/Resources/SplashScreen.png";

        /// <summary>
        /// The Global\ prefix puts the mutex name in the machine-wide namespace, so it is visible
        /// across user sessions.
        /// </summary>
        private const string CameraCompanionProcessMutexGuid =
            "Global\\2260B086-B38E-48A7-BBE2-DFD7F0EC6999_CameraCompanion";

        /// <summary>
        /// Kept static so that HandleThemeChanged, an event handler without container access, can
        /// read CurrentTheme.
        /// </summary>
        private static IThemeService themeService;

        [STAThread]
        internal static void Main()
        {
            var splashScreen = new SplashScreen(SplashScreenPath);
            // autoClose is false, so the splash stays up until the explicit Close below, which
            // fades it out over 300 ms.
            splashScreen.Show(false, false); // Splash screen will close when app is ready

            Thread.CurrentThread.Name = Thread.CurrentThread.ManagedThreadId + "_UIThread";

            LoggingConfigurator.InitializeLog4Net();
            Log.Info("Startup path: {0}", Assembly.GetEntryAssembly().Location);

            var container = BuildApplication();

            Log.Info("Run localization");
            var localizationInitializer = container.Resolve<ILocalizationInitializer>();
            // On failure Main returns before App is created, so no window opens.
            if (!localizationInitializer.SetCurrentLanguage(Thread.CurrentThread))
            {
                Log.Warn("Closing app since localization error");
                return; //Application did not support current culture => Exit
            }

            // Both resource classes get the culture chosen by the localizer, so their string
            // lookups match the UI language.
            Properties.Resources.Culture = Thread.CurrentThread.CurrentUICulture;
	        global::Common.Properties.Resources.Culture = Thread.CurrentThread.CurrentUICulture;

            Log.Info("Creating App");
            var app = new App();

            Log.Info("Install Exception handler");
			ExceptionHandler.InstallExceptionHandler();
            
            Log.Info("Create mutex");
	        using (SafeCreateMutex())
	        {
	            // Must come before InitTheme and Run, because the theme image extensions resolve
	            // their services through ServiceResolver when XAML creates them.
	            ServiceResolver.SetContainer(container);
	            InitTheme(container);
	            Log.Info("Resolve application service");
	            // Assigned before Run because App.OnStartup calls ApplicationService.Start.
	            app.ApplicationService = container.Resolve<IApplicationService>();
	            // Resolved only so the container creates it now; the instance is not kept.
	            container.Resolve<Track>();

	            using (new WpfBindingErrorTraceListener())
	            {
	                Log.Info("Closing splash");
	                splashScreen.Close(TimeSpan.FromMilliseconds(300));

	                Log.Info("Run application");
	                try
	                {
	                    app.Run();
	                }
	                finally
	                {
	                    CloseChromiumBrowser();
	                }

	                Log.Info("Run application - done");
	            }
	        }
        }

        private static void CloseChromiumBrowser()
        {
            Cef.Shutdown();
        }

        /// <summary>
        /// Any registration or assembly-load failure surfaces at Build and is reported through
        /// ExceptionHandler.FailFast.
        /// </summary>
        private static IContainer BuildApplication()
        {
            try
            {
                Log.Info("Create container builder");
                var builder = new ContainerBuilder();

                Log.Info("Register CameraCompanion module");
                builder.RegisterModule(new CameraCompanionModule());

                Log.Info("Build CameraCompanion container");
                return builder.Build();
            }
            catch (Exception ex)
            {
                ExceptionHandler.FailFast("Could not create container", ex);
                throw;
            }
        }

        /// <summary>
        /// Creates the named mutex without taking ownership. If the name cannot be created or
        /// opened, an unnamed mutex is returned so the caller's using block still works.
        /// </summary>
        private static Mutex SafeCreateMutex()
        {
            try
            {
                return new Mutex(false, CameraCompanionProcessMutexGuid);
            }
            catch (IOException ex)
            {
                Log.Error("Could not create mutex {0}", ex);
                return new Mutex();
            }
            catch (UnauthorizedAccessException ex)
            {
                Log.Error("Could not create mutex {0}", ex);
                return new Mutex();
            }
            catch (WaitHandleCannotBeOpenedException ex)
            {
                Log.Error("Could not create mutex {0}", ex);
                return new Mutex();
            }
        }

        private static void InitTheme(IContainer container)
        {
            // Autofac turns these Func types into factories that pass their argument to the
            // constructor, so the image cache is built for this assembly's name.
            var getThemeImageCache = container.Resolve<Func<string, IThemeImageCache>>();
            var getThemeService = container.Resolve<Func<IThemeImageCache, IThemeService>>();

            var assemblyName = typeof(Program).Assembly.GetName().Name;
            var themeImageCache = getThemeImageCache(assemblyName);
            themeService = getThemeService(themeImageCache);
            // Subscribed before CurrentTheme is assigned, so a ThemeChanged raised by that
            // assignment loads the dictionary for the initial Light theme.
            themeService.ThemeChanged += HandleThemeChanged;
            themeService.Init(new[] {"Light", "Blue"});

            themeService.CurrentTheme = "Light";
            DialogResourcesExtension.SetTheme(new Uri(ThemesDirectory.FormatUI("Light.Dialogs")));
            container.Resolve<IResourceCacheBuilder>().BuildCache();
        }

        /// <summary>
        /// Replaces all application resources with the dictionary of the current theme, e.g.
        /// "Light" gives .../Themes/Light.xaml in ObbeVia.
        /// </summary>
        private static void HandleThemeChanged(object sender, EventArgs e)
        {
            // Assigning a new dictionary drops everything previously held in
            // Application.Current.Resources. InvariantCulture keeps the URI independent of the UI
            // culture.
            Application.Current.Resources =
                new ResourceDictionary
                {
                    Source =
                        new Uri(string.Format(CultureInfo.InvariantCulture, ThemesDirectory,
                            themeService.CurrentTheme))
                };
        }
    }
}
