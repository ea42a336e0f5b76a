/*
 * Opens Windows Explorer through the shell, either rooted at a path or with a path selected. It
 * first checks that the path is not blank.
 */
using System;
using System.Globalization;
using System.Threading.Tasks;
using Axis.Core.Contracts;

namespace Common.OS.Private
{
  internal class Explorer : IExplorer
  {
    private const string ExplorerCommand = "Explorer";
    private const string OpenArgumentFormat = "/root,{0}";
    private const string SelectArgumentFormat = "/select,{0}";
    private readonly IShell shell;

    public Explorer(IShell shell)
    {
      this.shell = shell;
    }

    public Task OpenAsync(string path)
    {
      Parameter.RequiresNotNullOrWhiteSpace(path);
      return OpenExplorerAsync(path, OpenArgumentFormat);
    }

    public Task OpenAndSelectAsync(string path)
    {
      Parameter.RequiresNotNullOrWhiteSpace(path);
      return OpenExplorerAsync(path, SelectArgumentFormat);
    }

    private async Task OpenExplorerAsync(string path, string argument)
    {
      // The path is quoted so spaces survive: with the select format, C:\My Files becomes
      // /select,"C:\My Files".
      string arguments = string.Format(CultureInfo.InvariantCulture, argument, $"\"{path}\"");
      await shell.StartAsync(ExplorerCommand, arguments);
    }
  }
}
