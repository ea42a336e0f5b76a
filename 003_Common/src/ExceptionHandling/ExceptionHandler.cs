/*
 * Funnels fatal errors from the WPF dispatcher, the app domain, unobserved tasks and
 * FailOnFaultedTask into one path. That path logs the whole exception chain with the product
 * version and reports it to Track.FatalException. It then either breaks into an attached debugger
 * or shows one error box on the application dispatcher. The task sources and FailFast end the
 * process afterwards. Static flags let the reporting path run only once per process.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using Axis.Core.Logging;
using Common.Properties;
using Common.Telemetry;

namespace Common.ExceptionHandling
{
  public static class ExceptionHandler
  {
    private static bool hasDisplayedErrorMessageBox;
    private static bool hasFailed;

    /// <summary>
    /// Application.Current is dereferenced here, so this must run after the WPF Application exists.
    /// </summary>
    public static void InstallExceptionHandler()
    {
      Application.Current.DispatcherUnhandledException += DispatcherException;
      AppDomain.CurrentDomain.UnhandledException += DomainException;
      FailOnFaultedTaskExtensions.FailOnFaultedTask += TaskFailOnFaulted;
      TaskScheduler.UnobservedTaskException += HandleUnobservedTaskException;
    }

    public static void FailFast(string errorMessage, Exception fatalException)
    {
      LogErrorAndFailFast(errorMessage, fatalException);
    }

    private static void HandleUnobservedTaskException(object sender, UnobservedTaskExceptionEventArgs e)
    {
      LogErrorAndFailFast("Unhandled task exception", e.Exception);
    }

    private static void TaskFailOnFaulted(object sender, FailOnFaultedTaskEventArgs e)
    {
      LogErrorAndFailFast("TaskFailOnFaulted", e.FaultedTask.Exception);
    }

    private static void DomainException(object sender, UnhandledExceptionEventArgs e)
    {
      HandleException("Unhandled app domain exception", e.ExceptionObject as Exception);
    }

    private static void DispatcherException(object sender, DispatcherUnhandledExceptionEventArgs e)
    {
      HandleException("DispatcherException", e.Exception);
    }

    /// <summary>
    /// FailFast runs even when HandleException returned early for an earlier exception, so these
    /// callers always terminate the process.
    /// </summary>
    private static void LogErrorAndFailFast(string errorMessage, Exception exception)
    {
      HandleException(errorMessage, exception);
      Environment.FailFast(errorMessage, exception);
    }

    private static void HandleException(string errorMessage, Exception exception)
    {
      if (hasFailed)
      {
        return;
      }
      // Set before any work, so a later or nested exception returns at once above, including one
      // thrown while reporting.
      hasFailed = true;
      LogCompleteException(errorMessage, exception);
      Track.FatalException(exception);

      // With a debugger attached no box is shown, and LogErrorAndFailFast still terminates after
      // the break.
      if (Debugger.IsAttached)
      {
        Debugger.Break();
        return;
      }
      Dispatcher applicationDispatcher = GetApplicationDispatcher();
      // From another thread, Invoke blocks while the box runs on the dispatcher thread. That other
      // thread can be the finalizer thread that raises UnobservedTaskException.
      if (applicationDispatcher.CheckAccess())
      {
        ShowErrorMessageBox();
      }
      else
      {
        applicationDispatcher.Invoke(ShowErrorMessageBox);
      }
    }

    private static void LogCompleteException(string errorMessage, Exception exception)
    {
      Log.Fatal("{0} {1}, {2}", errorMessage, GetProductVersion(), exception);
      // Walks from the outer exception inward and logs each one. For a ReflectionTypeLoadException
      // it also logs every loader exception, which InnerException does not reach.
      while (exception != null)
      {
        Log.Fatal("Inner exception was: {0}", exception);
        if (exception is ReflectionTypeLoadException reflectionTypeLoadException)
        {
          foreach (Exception reflectionTypeLoaderException in reflectionTypeLoadException.LoaderExceptions)
          {
            Log.Fatal("Loader exception:" + reflectionTypeLoaderException);
          }
        }
        exception = exception.InnerException;
      }
    }

    private static void ShowErrorMessageBox()
    {
      if (hasDisplayedErrorMessageBox)
      {
        return;
      }
      // This flag is separate from hasFailed and allows at most one box per process. The box is
      // owned by the main window when there is one.
      hasDisplayedErrorMessageBox = true;
      string message = string.Format(CultureInfo.CurrentUICulture, Resources.UnhandledExceptionMessage, AppDomain.CurrentDomain.FriendlyName);
      Window mainWindow = Application.Current?.MainWindow;
      if (mainWindow != null)
      {
        MessageBox.Show(mainWindow, message, Resources.UnhandledExceptionTitle, MessageBoxButton.OK, MessageBoxImage.Asterisk);
      }
      else
      {
        MessageBox.Show(message, Resources.UnhandledExceptionTitle, MessageBoxButton.OK, MessageBoxImage.Asterisk);
      }
    }

    private static Dispatcher GetApplicationDispatcher()
    {
      // Outside a WPF Application, CurrentDispatcher belongs to the calling thread, so CheckAccess
      // succeeds and the box shows on that thread.
      return Application.Current != null ? Application.Current.Dispatcher : Dispatcher.CurrentDispatcher;
    }

    private static string GetProductVersion()
    {
      // GetEntryAssembly can return null, for example when called from unmanaged code, so the
      // executing assembly is the fallback.
      Assembly entryOrExecutingAssembly = Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly();
      return FileVersionInfo.GetVersionInfo(entryOrExecutingAssembly.Location).ProductVersion;
    }
  }
}
