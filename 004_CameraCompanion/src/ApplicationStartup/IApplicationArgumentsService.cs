using System.Collections.Generic;

namespace CameraCompanion.ApplicationStartup
{
    /// <summary>
    /// The arguments the application was launched with, stored by IApplicationService.Start.
    /// </summary>
    internal interface IApplicationArgumentsService
    {
        IEnumerable<string> ApplicationArguments { get; set; }
    }
}
