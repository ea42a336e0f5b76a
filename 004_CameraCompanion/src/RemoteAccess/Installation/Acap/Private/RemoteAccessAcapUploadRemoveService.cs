/*
 * Uploads the Remote Access ACAP package, read from assembly resources, to a device, and can also
 * remove it. GetRemoteAccessApplicationStream selects the resource from the device's
 * characteristics and throws AcapFileException when the device lacks support or the resource
 * cannot be loaded. UploadStartAsync starts the application after a successful upload and maps
 * failures to RemoteAccessStatus values. UploadRemotelyAsync only logs the same failures at debug
 * level and reports nothing back. RemoveAsync deletes the application named "RemoteAccess".
 */
namespace CameraCompanion.RemoteAccess.Installation.Acap.Private
{
    using System;
    using System.IO;
    using System.Threading;
    using System.Threading.Tasks;
    using Axis.Core.Logging;
    using Axis.Vapix;
    using Axis.Vapix.Applications;
    using CameraCompanion.Devices;
    using CameraCompanion.RemoteAccess.Private;
    using global::Common.FileSystem;
    using CameraCompanion.Devices.Applications;
    using CameraCompanion.Wrappers.Vapix.Application;
    
    internal class RemoteAccessAcapUploadRemoveService : IRemoteAccessAcapUploadRemoveService
    {
        private readonly IApplicationClientWrapper applicationClientWrapper;
        private readonly IAssemblyResourceLoader assemblyResourceLoader;
        private readonly IRemoteAccessStartStopService remoteAccessStartStopService;

        public RemoteAccessAcapUploadRemoveService(
            IApplicationClientWrapper applicationClientWrapper,
            IAssemblyResourceLoader assemblyResourceLoader,
            IRemoteAccessStartStopService remoteAccessStartStopService)
        {
            this.applicationClientWrapper = applicationClientWrapper;
            this.assemblyResourceLoader = assemblyResourceLoader;
            this.remoteAccessStartStopService = remoteAccessStartStopService;
        }

        /// <summary>
        /// Only a Successful upload leads to StartAsync, and its status becomes the result; any
        /// other upload result gives Error. StartAsync is awaited inside the using block, so the
        /// resource stream is disposed only after the start completes.
        /// </summary>
        public async Task<RemoteAccessStatus> UploadStartAsync(Device device, AcapCharacteristics characteristics, CancellationToken ct)
        {
            try
            {
                using (var resourceStream = this.GetRemoteAccessApplicationStream(device, characteristics))
                {
                    var result = await this.applicationClientWrapper.UploadApplicationAsync(device, resourceStream, ct);
                    if (result == ApplicationUploadResult.Successful)
                    {
                        return await this.remoteAccessStartStopService.StartAsync(device, ct);
                    }
                }

                return RemoteAccessStatus.Error;
            }
            catch (NoContactException noContactException)
            {
                Log.Warn("Could not contact device. Uploading of the Remote Access ACAP failed: {0}", noContactException);
                return RemoteAccessStatus.NoContact;
            }
            catch (InvalidCredentialsException invalidCredentialsException)
            {
                Log.Warn("Failed to upload the Remote Access ACAP: {0}", invalidCredentialsException);
                return RemoteAccessStatus.InvalidCredentials;
            }
            catch (VapixProtocolException vapixProtocolException)
            {
                Log.Warn("Failed to upload the Remote Access ACAP: {0}", vapixProtocolException);
                return RemoteAccessStatus.Error;
            }
            catch (AcapFileException acapFileException)
            {
                // This catch covers two cases: a device without Remote Access ACAP support and a
                // missing resource, since the stream helper reports both as AcapFileException.
                Log.Warn("Remote Access ACAP file not found: {0}, {1}", acapFileException, device);
                return RemoteAccessStatus.Error;
            }
            catch (VapixException vapixException)
            {
                Log.Warn("Failed to upload the Remote Access ACAP: {0}", vapixException);
                return RemoteAccessStatus.Error;
            }
            catch (IOException ioException)
            {
                Log.Warn("Failed to upload the Remote Access ACAP: {0}", ioException);
                return RemoteAccessStatus.Error;
            }
        }

        /// <summary>
        /// Returns no status, and every listed exception is swallowed with a debug log, so the
        /// caller cannot tell success from failure. NoContactException is the expected outcome when
        /// the upload drops a remote connection. Exceptions outside the listed types, such as
        /// cancellation, still propagate.
        /// </summary>
        public async Task UploadRemotelyAsync(Device device, AcapCharacteristics characteristics, CancellationToken ct)
        {
            try
            {
                using (var resourceStream = this.GetRemoteAccessApplicationStream(device, characteristics))
                {
                    await this.applicationClientWrapper.UploadApplicationAsync(device, resourceStream, ct);
                }
            }
            catch (NoContactException noContactException)
            {
                Log.Debug("Most likely expected exception due to disconnection of the remote connection {0}. {1}", noContactException, device);
            }
            catch (InvalidCredentialsException invalidCredentialsException)
            {
                Log.Debug("Failed to upload the Remote Access ACAP: {0}. {1}", invalidCredentialsException, device);
            }
            catch (VapixProtocolException vapixProtocolException)
            {
                Log.Debug("Failed to upload the Remote Access ACAP: {0}. {1}", vapixProtocolException, device);
            }
            catch (AcapFileException acapFileException)
            {
                Log.Debug("Remote Access ACAP file not found: {0}, {1}", acapFileException, device);
            }
            catch (VapixException vapixException)
            {
                Log.Debug("Failed to upload the Remote Access ACAP: {0}. {1}", vapixException, device);
            }
            catch (IOException ioException)
            {
                Log.Debug("Failed to upload the Remote Access ACAP: {0}. {1}", ioException, device);
            }
        }

        public async Task<RemoteAccessStatus> RemoveAsync(Device device, CancellationToken ct)
        {
            try
            {
                // A Successful removal is reported as NotInstalled, and any other control result
                // as Error. Only the three caught exception types are mapped; any other exception
                // propagates.
                var result = await this.applicationClientWrapper.RemoveApplicationAsync(device, "RemoteAccess", ct);
                return result == ApplicationControlResult.Successful
                    ? RemoteAccessStatus.NotInstalled
                    : RemoteAccessStatus.Error;
            }
            catch (NoContactException noContactException)
            {
                Log.Warn("Could not contact device. Removing the Remote Access ACAP failed: {0}", noContactException);
                return RemoteAccessStatus.NoContact;
            }
            catch (InvalidCredentialsException invalidCredentialsException)
            {
                Log.Warn("Failed to remove the Remote Access ACAP: {0}", invalidCredentialsException);
                return RemoteAccessStatus.InvalidCredentials;
            }
            catch (VapixProtocolException vapixProtocolException)
            {
                Log.Warn("Failed to remove the Remote Access ACAP: {0}", vapixProtocolException);
                return RemoteAccessStatus.Error;
            }
        }

        /// <summary>
        /// The support flag is checked before any resource is loaded. An InvalidOperationException
        /// from the loader is rewrapped as AcapFileException so that callers handle both cases
        /// through one catch. Both callers dispose the returned stream with using.
        /// </summary>
        private Stream GetRemoteAccessApplicationStream(Device device, CameraCompanion.Devices.Applications.AcapCharacteristics characteristics)
        {
            if (!characteristics.SupportsRemoteAccessAcap)
            {
                Log.Warn("Remote access is not supported on this device. {0}", device);
                throw new AcapFileException("Remote access is not supported on this device", null);
            }

            try
            {
                return this.assemblyResourceLoader.GetResourceStreamFromName(characteristics.RemoteAccessFileName);
            }
            catch (InvalidOperationException ioe)
            {
                Log.Warn("Remote Access ACAP file not found. {0}", ioe);
                throw new AcapFileException("Remote Access ACAP file not found", ioe);
            }
        }
    }
}
