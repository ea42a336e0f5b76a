/*
 * Starts a process from the given start info and reports success as a bool. When Windows refuses
 * to start it, logs a warning and returns false.
 */
using System.Diagnostics;
using Axis.Core.Contracts;
using Axis.Core.Logging;

namespace Common.OS.Private
{
  internal class ProcessWrapper : IProcess
  {
    public bool Start(ProcessStartInfo startInfo)
    {
      Parameter.RequiresNotNull(startInfo);

      using (Process process = new Process())
      {
        process.StartInfo = startInfo;
        try
        {
          process.Start();
        }
        catch (System.ComponentModel.Win32Exception e)
        {
          Log.Warn("Failed to start process: {0}", e);
          return false;
        }
        return true;
      }
    }
  }
}
