/*
 * Logs WPF data binding errors, but only when a debugger is attached; otherwise the constructor
 * removes all binding trace listeners. Write fragments build up in a buffer until WriteLine
 * completes and logs the message.
 */
using System.Diagnostics;
using System.Text;
using Axis.Core.Logging;

namespace Common.ExceptionHandling
{
  public class WpfBindingErrorTraceListener : DefaultTraceListener
  {
    readonly StringBuilder messageBuilder = new StringBuilder();

    public WpfBindingErrorTraceListener()
    {
      bool isDebuggerAttached = Debugger.IsAttached;
      if (isDebuggerAttached)
      {
        Log.Info("Debugger attached - Adding binding error listener");
        TraceOutputOptions = TraceOptions.None;
        // Error level limits the binding trace source to errors, so warnings and information are
        // not traced.
        PresentationTraceSources.DataBindingSource.Switch.Level = SourceLevels.Error;
        PresentationTraceSources.DataBindingSource.Listeners.Add(this);
      }
      else
      {
        Log.Info("Clearing listeners");
        PresentationTraceSources.DataBindingSource.Listeners.Clear();
      }
    }

    public override void Write(string message)
    {
      messageBuilder.Append(message);
    }

    public override void WriteLine(string message)
    {
      messageBuilder.Append(message);
      string completeMessage = messageBuilder.ToString();
      // Cleared so the next message starts empty.
      messageBuilder.Clear();
      Log.Error("WPF binding error: " + completeMessage);
    }

    protected override void Dispose(bool disposing)
    {
      base.Dispose(disposing);
      if (disposing)
      {
        Flush();
        Close();
        PresentationTraceSources.DataBindingSource.Listeners.Remove(this);
      }
    }
  }
}
