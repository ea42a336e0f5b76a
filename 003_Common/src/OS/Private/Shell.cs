/*
 * Starts a command on a long-running task, using a fresh IProcess from the provider with the given
 * arguments and window style. Returns whether the start succeeded.
 */
using System;
using System.Diagnostics;
using System.Threading.Tasks;
using Axis.Core.Contracts;
using Axis.Core.Threading;

namespace Common.OS.Private
{
  /// <summary>Wrapper around the ShellExecute command on Windows to execute shell commands.</summary>
  internal class Shell : IShell
  {
    private readonly Func<IProcess> processProvider;

    public Shell(Func<IProcess> processProvider)
    {
      this.processProvider = processProvider;
    }

    public Task<bool> StartAsync(string command, string arguments = "",
      ProcessWindowStyle windowStyle = ProcessWindowStyle.Normal)
    {
      Parameter.RequiresNotNullOrWhiteSpace(command);
      Parameter.RequiresNotNull(arguments);
      return LongRunningTask.Run(() =>
      {
        ProcessStartInfo startInfo = new ProcessStartInfo(command)
        {
          Arguments = arguments,
          WindowStyle = windowStyle
        };

        // The provider is called on every start, so each command gets its own IProcess.
        return processProvider().Start(startInfo);
      });
    }
  }
}
