namespace Common.OS.Private
{
    using System.Diagnostics;

    /// <summary>
    /// Interface to remove statics like Process or Counter.
    /// </summary>
    internal interface IProcess
    {
        /// <summary>
        /// Starts a process using the start info argument.
        /// </summary>
        /// <param name="startInfo">Information of the process.</param>
        /// <returns>Wether the process was started or not.</returns>
        bool Start(ProcessStartInfo startInfo);
    }
}
