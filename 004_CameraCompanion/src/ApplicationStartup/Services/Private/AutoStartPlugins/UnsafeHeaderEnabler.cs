/*
 * Auto-started single-instance plugin that receives an unsafe header service by injection and
 * starts it when Start is called.
 */
using System;
using Axis.Core.DependencyInjection;
using Axis.Core.Logging;
using Axis.Vapix;

namespace CameraCompanion.ApplicationStartup.Services.Private.AutoStartPlugins
{
    /// <summary>
    /// Enables unsafe header service as an auto-started plugin.
    /// </summary>
    [SingleInstance]
    internal class UnsafeHeaderEnabler : IAutoStartedPlugin, IDisposable
    {
        private readonly IUnsafeHeaderService unsafeHeaderService;

        public UnsafeHeaderEnabler(IUnsafeHeaderService unsafeHeaderService)
        {
            this.unsafeHeaderService = unsafeHeaderService;
        }

        public void Start()
        {
            Log.Info("Starting unsafe header service");
            // Apart from logging, Start just forwards to the injected service.
            unsafeHeaderService.Start();
        }

        /// <summary>
        /// Empty: the injected service is not stopped or disposed here.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
