/*
 * Holds the command-line arguments on one instance, so that other services can read what Start
 * stored.
 */
using System.Collections.Generic;
using Axis.Core.DependencyInjection;

namespace CameraCompanion.ApplicationStartup.Private
{
    [SingleInstance]
    internal class ApplicationArgumentsService : IApplicationArgumentsService
    {
        public IEnumerable<string> ApplicationArguments { get; set; }
    }
}
