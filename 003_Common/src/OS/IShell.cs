namespace Common.OS
{
    using System.Diagnostics;
    using System.Threading.Tasks;

    /// <summary>
    /// Interface for a service that executes commands within a command shell.
    /// </summary>
    public interface IShell
    {
        /// <summary>
        /// Starts a thread which runs a command with given parameters in a shell
        /// and optionally returns the output.
        /// </summary>
        /// <param name="command">The program/command to start.</param>
        /// <param name="arguments">The arguments to the command.</param>
        /// <param name="windowStyle">The window style.</param>
        /// <returns>The result of the call as a task.</returns>
        Task<bool> StartAsync(string command, string arguments = "", ProcessWindowStyle windowStyle = ProcessWindowStyle.Normal);
    }
}
