/*
 * Reports a device's remote access add-on state. It lists the installed add-ons through the
 * wrapper and converts the matching entry's state text into a RemoteAccessStatus. Credential,
 * contact and other VAPIX failures come back as their own status values rather than as exceptions.
 */
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Axis.Core.Contracts;
using Axis.Core.Logging;
using Axis.Vapix.Addon;
using CameraCompanion.Devices;
using CameraCompanion.RemoteAccess.Installation;
using CameraCompanion.Wrappers.Vapix.Addon;

namespace CameraCompanion.RemoteAccess.Installation.Addons.Private
{
    internal class RemoteAccessAddonStatusService : IRemoteAccessAddonStatusService
    {
        private readonly IAddonClientWrapper addonClientWrapper;

        public RemoteAccessAddonStatusService(IAddonClientWrapper addonClientWrapper)
        {
            this.addonClientWrapper = addonClientWrapper;
        }

        public async Task<RemoteAccessStatus> GetStatusAsync(Device device, CancellationToken ct)
        {
            // A null device throws at once and is not turned into a status.
            Parameter.RequiresNotNull(device);

            try
            {
                var installedAddons = await addonClientWrapper.ListInstalledAddonsAsync(device, ct);
                // The id must match exactly, including case. If several entries match, the first
                // one wins, and if none match the result is NotInstalled.
                var remoteAccessAddon = installedAddons.FirstOrDefault(addon => addon.Id == "axis-remoteaccess");

                return remoteAccessAddon != null ? ParseAddonState(remoteAccessAddon) : RemoteAccessStatus.NotInstalled;
            }
            catch (Axis.Vapix.InvalidCredentialsException exception)
            {
                // Each catch maps one failure type to one status. Exceptions of other types pass
                // through to the caller.
                Log.Warn($"Error when contacting device {device}. {exception}");
                return RemoteAccessStatus.InvalidCredentials;
            }
            catch (Axis.Vapix.NoContactException exception)
            {
                Log.Warn($"Error when contacting device {device}. {exception}");
                return RemoteAccessStatus.NoContact;
            }
            catch (Axis.Vapix.VapixException exception)
            {
                Log.Warn($"Error when contacting device {device}. {exception}");
                return RemoteAccessStatus.Error;
            }
        }

        /// <summary>
        /// The state strings are compared exactly. "failed" and "error" both give Error, and
        /// "reloading" and "activating" both give Configuring. So an add-on in state "activating"
        /// reports Configuring.
        /// </summary>
        private static RemoteAccessStatus ParseAddonState(Addon remoteAccessAddon)
        {
            switch (remoteAccessAddon.State)
            {
                case "deactivating":
                    return RemoteAccessStatus.Disabling;
                case "inactive":
                    return RemoteAccessStatus.Stopped;
                case "active":
                    return RemoteAccessStatus.Running;
                case "failed":
                case "error":
                    return RemoteAccessStatus.Error;
                case "reloading":
                case "activating":
                    return RemoteAccessStatus.Configuring;
                default:
                    // Any other state text, including a known word in different case, gets no
                    // status. The exception built by Asserter.FailException is thrown instead.
                    throw Asserter.FailException("Unknown status: {0}", remoteAccessAddon.State);
            }
        }
    }
}
