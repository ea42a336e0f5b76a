/*
 * Reads, creates, updates and removes camera stream profiles through a device parameter client.
 * Most read paths fetch the full stream profile parameter listing once, then parse it locally. A
 * profile is found by matching a listing value against the wanted name, its id is taken from the
 * matching key with a regex, and its packed "Parameters" string is split into pairs that are
 * consumed into StreamProfile fields. Default high and low profiles start from settings, get a
 * resolution chosen from those the camera reports, and switch to h265 when the image format lists
 * it. On multi-view devices, creation first checks free profile slots.
 */
namespace CameraCompanion.Media.StreamProfiles
{
    using System;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.Globalization;
    using System.Linq;
    using System.Net;
    using System.Text.RegularExpressions;
    using System.Threading;
    using System.Threading.Tasks;

    using Axis.Core.Contracts;
    using Axis.Core.Logging;
    using Axis.Vapix;
    using Axis.Vapix.Parameters;

    using CameraCompanion.Cameras;
    using CameraCompanion.Devices;
    using CameraCompanion.Devices.DeviceConnection;
    using CameraCompanion.Devices.Parameters;
    using CameraCompanion.Media.StreamProfiles.Private;
    using CameraCompanion.Media.StreamProfiles.Resolutions;
    using CameraCompanion.Recordings.ActionRules;
    using CameraCompanion.Sites.Access.Password;

    /// <summary>
    /// No profile data is kept between calls; each lookup fetches the parameter listing from the
    /// device again.
    /// </summary>
    public class StreamProfileService : IStreamProfileService
    {
        /// <summary>
        /// Root group of stream profile keys, which take the form
        /// StreamProfile.&lt;id&gt;.&lt;field&gt; as built in ParseStreamProfile and
        /// RemoveStreamProfileAsync.
        /// </summary>
        private const string StreamProfileGroup = "StreamProfile";
        /// <summary>
        /// Codec value written into default profiles, and also the substring searched for in the
        /// image format parameter.
        /// </summary>
        private const string H265Encoding = "h265";
        /// <summary>
        /// Name value of a predefined profile that is deleted to free a slot when a multi-view
        /// device is exactly one slot short.
        /// </summary>
        private const string ProfileToRemove = "Bandwidth-Panorama";
        private const string Dot = ".";
        private readonly IDeviceParamClient paramClient;
        private readonly IStreamProfileRequestBuilder streamProfileRequestBuilder;
        private readonly IDesiredResolutionService desiredResolutionService;
        private readonly IResolutionsService resolutionsService;
        private readonly IStreamProfileSettingsService streamProfileSettingsService;
        private readonly IConnectionInfoCache connectionInfoCache;

        public StreamProfileService(
            IDeviceParamClient paramClient,
            IStreamProfileRequestBuilder streamProfileRequestBuilder,
            IDesiredResolutionService desiredResolutionService,
            IResolutionsService resolutionsService,
            IStreamProfileSettingsService streamProfileSettingsService,
            IConnectionInfoCache connectionInfoCache)
        {
            this.paramClient = paramClient;
            this.streamProfileRequestBuilder = streamProfileRequestBuilder;
            this.desiredResolutionService = desiredResolutionService;
            this.resolutionsService = resolutionsService;
            this.streamProfileSettingsService = streamProfileSettingsService;
            this.connectionInfoCache = connectionInfoCache;
        }

        /// <summary>
        /// Looks up one profile by exact name and returns null when it is absent, since
        /// GetStreamProfilesAsync drops unmatched names and FirstOrDefault then yields null. Device
        /// errors propagate.
        /// </summary>
        public async Task<StreamProfile> TryGetStreamProfileAsync(
            VapixCamera camera,
            string streamProfileName,
            CancellationToken ct)
        {
            Parameter.RequiresNotNull(camera, nameof(camera));
            Parameter.RequiresNotNull(streamProfileName, nameof(streamProfileName));

            var profile = (await this.GetStreamProfilesAsync(
                camera.Device,
                new[] { streamProfileName },
                ct))
                .FirstOrDefault();

            return profile;
        }

        /// <summary>
        /// Resolves each requested name against a single listing fetched from the device. Names
        /// with no matching profile are dropped, so the result can be shorter than the input. The
        /// order follows the input, and a name given twice yields its profile twice.
        /// </summary>
        public async Task<IEnumerable<StreamProfile>> GetStreamProfilesAsync(
            Device device,
            IEnumerable<string> streamProfileNames,
            CancellationToken ct)
        {
            Parameter.RequiresNotNull(device, nameof(device));
            Parameter.RequiresNotNull(streamProfileNames, nameof(streamProfileNames));
            // The non-empty check enumerates the names once, and the Select below enumerates them
            // again.
            Parameter.Requires(streamProfileNames.Any());

            try
            {
                var response =
                    await this.GetStreamProfileParametersAsync(
                        device,
                        ct);
                return streamProfileNames
                    .Select(streamProfileName => ParseStreamProfile(streamProfileName, response))
                    .Where(profile => profile != null)
                    .ToList();
            }
            catch (VapixException e)
            {
                // Device errors are logged with the device and rethrown unchanged.
                Log.Warn($"Failed to get stream profiles for {device}. {e}.");
                throw;
            }
        }

        /// <summary>
        /// Matches by substring instead of exact name, so one search string can return several
        /// profiles, and a profile matching two strings appears twice. Each result takes its name
        /// from the profile's own Name parameter, not from the search string.
        /// </summary>
        public async Task<IEnumerable<StreamProfile>> GetStreamProfilesContainingNamesAsync(
            Device device,
            IEnumerable<string> streamProfileNames,
            CancellationToken ct)
        {
            Parameter.RequiresNotNull(device, nameof(device));
            Parameter.RequiresNotNull(streamProfileNames, nameof(streamProfileNames));
            Parameter.Requires(streamProfileNames.Any());

            var streamProfiles = new List<StreamProfile>();
            try
            {
                var response =
                    await this.GetStreamProfileParametersAsync(
                        device,
                        ct);
                foreach (var streamProfileName in streamProfileNames)
                {
                    streamProfiles.AddRange(ParseStreamProfilesContainingName(streamProfileName, response));
                }
            }
            catch (VapixException e)
            {
                Log.Warn($"Failed to get stream profiles for {device}. {e}.");
                throw;
            }

            return streamProfiles;
        }

        /// <summary>
        /// Treats a single camera as a one-element group.
        /// </summary>
        public Task CreateDefaultStreamProfilesAsync(
            VapixCamera camera,
            CancellationToken ct)
        {
            return this.CreateDefaultStreamProfilesAsync(
                new[] { camera },
                ct);
        }

        /// <summary>
        /// Reads the listing once from the first camera's device and reuses it for every camera
        /// passed, so all of them are checked against that device's profiles. For each camera it
        /// collects the default high and low profiles whose names are not yet present. All of them
        /// are then created through the first camera, whose multi-view check and slot count govern
        /// the whole batch.
        /// </summary>
        public async Task CreateDefaultStreamProfilesAsync(
            IEnumerable<VapixCamera> camerasSameSerial,
            CancellationToken ct)
        {
            Parameter.RequiresNotNull(camerasSameSerial, nameof(camerasSameSerial));
            Parameter.Requires(camerasSameSerial.Any());
            // This camera's device supplies the listing and also receives every new profile.
            var camera = camerasSameSerial.First();
            Log.Info($"Creating default stream profiles for {camera}.");
            var parameters = await this.GetStreamProfileParametersAsync(
                camera.Device,
                ct);

            var profilesToCreate = new List<StreamProfile>();
            foreach (var c in camerasSameSerial)
            {
                var toBeAdded =
                    await this.GetMissingStreamProfilesAsync(
                        c,
                        parameters,
                        ct);
                profilesToCreate.AddRange(toBeAdded);
            }

            await this.CreateStreamProfilesAsync(
                camera,
                profilesToCreate,
                ct);
        }

        /// <summary>
        /// Resolves the configured high and low names for this camera. A profile missing on the
        /// device is left out, so the result holds zero, one or two entries.
        /// </summary>
        public async Task<IEnumerable<StreamProfile>> GetHighAndLowStreamProfilesAsync(
            VapixCamera camera,
            CancellationToken ct)
        {
            Parameter.RequiresNotNull(camera, nameof(camera));

            Log.Info("Retrieving high and low stream profiles from the camera.");

            var profilesToGet =
                new[]
                    {
                        this.streamProfileSettingsService.GetDefaultHighProfileName(camera),
                        this.streamProfileSettingsService.GetDefaultLowProfileName(camera)
                    };

            var streamProfiles =
                        await this.GetStreamProfilesAsync(
                            camera.Device,
                            profilesToGet,
                            ct);
            return streamProfiles;
        }

        /// <summary>
        /// Adds the motion and continuous default names to the high and low ones.
        /// RemoveStreamProfilesAsync(VapixCamera) uses it to find every profile to delete.
        /// </summary>
        public async Task<IEnumerable<StreamProfile>> GetNewAndOldStreamProfilesAsync(
            VapixCamera camera,
            CancellationToken ct)
        {
            var profilesToGet =
                new[]
                    {
                        this.streamProfileSettingsService.GetDefaultHighProfileName(camera),
                        this.streamProfileSettingsService.GetDefaultLowProfileName(camera),
                        this.streamProfileSettingsService.GetDefaultMotionProfileName(camera),
                        this.streamProfileSettingsService.GetDefaultContinuousProfileName(camera)
                    };

            var streamProfiles =
                await this.GetStreamProfilesAsync(
                    camera.Device,
                    profilesToGet,
                    ct);
            return streamProfiles;
        }

        /// <summary>
        /// Fetches the listing and builds the default high profile from it; nothing is written to
        /// the device.
        /// </summary>
        public async Task<StreamProfile> GetDefaultHighStreamProfileAsync(
            VapixCamera camera,
            CancellationToken ct)
        {
            var parameters = await this.GetStreamProfileParametersAsync(camera.Device, ct);

            return await this.GetDefaultHighStreamProfileAsync(camera, parameters, ct);
        }

        /// <summary>
        /// Fetches the listing and builds the default low profile from it; nothing is written to
        /// the device.
        /// </summary>
        public async Task<StreamProfile> GetDefaultLowStreamProfileAsync(
            VapixCamera camera,
            CancellationToken ct)
        {
            var parameters = await this.GetStreamProfileParametersAsync(camera.Device, ct);

            return await this.GetDefaultLowStreamProfileAsync(camera, parameters, ct);
        }

        /// <summary>
        /// Writes the profile through a request built from it. A SetParametersException is read as
        /// the profile being absent and is rewrapped as RepairableConfigurationException. Other
        /// device errors are logged and rethrown.
        /// </summary>
        public async Task UpdateStreamProfileAsync(
            Device device,
            StreamProfile profile,
            CancellationToken ct)
        {
            Parameter.RequiresNotNull(device, nameof(device));
            Parameter.RequiresNotNull(profile, nameof(profile));

            var request =
                this.streamProfileRequestBuilder.MakeUpdateStreamProfileRequest(profile);

            try
            {
                await this.paramClient.SetParametersAsync(
                    device,
                    request,
                    ct);
            }
            catch (SetParametersException e)
            {
                var errorMessage = $"Stream profile {profile.Name} missing on {device}.";
                Log.Warn(errorMessage);
                throw new RepairableConfigurationException(errorMessage, e);
            }
            catch (VapixException e)
            {
                Log.Warn($"Failed to update the stream profile {profile.Name} for {device}. {e}.");
                throw;
            }
        }

        /// <summary>
        /// Removes the profiles one at a time by id, in sequence. The first failure stops the loop
        /// and leaves the later profiles in place.
        /// </summary>
        public async Task RemoveStreamProfilesAsync(Device device, IEnumerable<StreamProfile> profilesToRemove)
        {
            foreach (var p in profilesToRemove)
            {
                await this.RemoveStreamProfileAsync(device, p.Id);
            }
        }

        /// <summary>
        /// Deletes the whole StreamProfile.&lt;id&gt; group. It passes CancellationToken.None, so
        /// the caller cannot cancel the removal.
        /// </summary>
        public async Task RemoveStreamProfileAsync(Device device, string profileId)
        {
            Log.Info($"Removing stream profile on {device} with id {profileId}.");
            await this.paramClient.RemoveParametersAsync(
                device,
                new[] { $"{StreamProfileGroup}.{profileId}" },
                CancellationToken.None);
        }

        /// <summary>
        /// On a multi-view device, compares free slots with the number requested before adding.
        /// With 3 free and 4 requested it removes the predefined profile first. With 2 free and 4
        /// requested it throws before anything is added. Other devices skip the check.
        /// </summary>
        public async Task CreateStreamProfilesAsync(
            VapixCamera camera,
            IEnumerable<StreamProfile> streamProfilesToAdd,
            CancellationToken ct)
        {
            if (camera.IsMultipleViewDevice)
            {
                var response = await this.GetStreamProfileParametersAsync(camera.Device, ct);
                var freeStreamProfileCount = GetFreeStreamProfileSlotCount(response);

                if (freeStreamProfileCount + 1 == streamProfilesToAdd.Count())
                {
                    // Failures are logged inside this call and not thrown, so adding goes ahead
                    // even if no slot was freed.
                    await this.RemovePredefinedStreamProfileAsync(camera.Device, response);
                }
                else if (freeStreamProfileCount < streamProfilesToAdd.Count())
                {
                    Log.Warn("Not enough free stream profile slots to install device");
                    throw new VapixException("Not enough free stream profile slots", null);
                }     
            }

            await this.AddStreamProfilesAsync(camera.Device, streamProfilesToAdd, ct);
        }

        /// <summary>
        /// Removes whichever of the default high, low, motion and continuous profiles exist on the
        /// device.
        /// </summary>
        public async Task RemoveStreamProfilesAsync(VapixCamera camera)
        {
            var allProfiles = await this.GetNewAndOldStreamProfilesAsync(camera, CancellationToken.None);
            await this.RemoveStreamProfilesAsync(camera.Device, allProfiles);
        }

        /// <summary>
        /// Supplies the listing that all parsing below reads; the request content comes from the
        /// request builder.
        /// </summary>
        private Task<NameValueCollection> GetStreamProfileParametersAsync(
            Device device,
            CancellationToken ct)
        {
            var paramsToGet = this.streamProfileRequestBuilder.MakeListStreamProfileParametersRequest();

            return this.paramClient.GetParametersAsync(
                device,
                paramsToGet,
                ct);
        }

        /// <summary>
        /// Checks the default high and low names against a listing the caller already fetched and
        /// builds a default profile for each name not found. Passing the listing in lets one fetch
        /// serve every camera in a batch.
        /// </summary>
        private async Task<List<StreamProfile>> GetMissingStreamProfilesAsync(
            VapixCamera camera,
            NameValueCollection parameters,
            CancellationToken ct)
        {
            var profilesToCreate = new List<StreamProfile>();

            if (ParseStreamProfile(this.streamProfileSettingsService.GetDefaultHighProfileName(camera), parameters) == null)
            {
                var profile = await this.GetDefaultHighStreamProfileAsync(camera, parameters, ct);
                profilesToCreate.Add(profile);
            }

            if (ParseStreamProfile(this.streamProfileSettingsService.GetDefaultLowProfileName(camera), parameters) == null)
            {
                var profile = await this.GetDefaultLowStreamProfileAsync(camera, parameters, ct);
                profilesToCreate.Add(profile);
            }

            return profilesToCreate;
        }

        /// <summary>
        /// Resolution, fps and videocodec are removed from the decoded set as they are read, then
        /// the zip keys are removed. Only the leftovers are stored as extra parameters. For
        /// example, "resolution=1920x1080&amp;fps=25&amp;videocodec=h264&amp;compression=30" leaves
        /// only compression=30. A missing fps gives 0 with a warning, and a missing resolution
        /// passes an empty string to the converter.
        /// </summary>
        private static StreamProfile ParseStreamProfile(string streamProfileNameUsed, NameValueCollection parameters)
        {
            var profileId = GetProfileId(streamProfileNameUsed, parameters);
            if (profileId == null)
            {
                return null;
            }

            // The trailing dot lets field names be appended directly, giving keys such as
            // StreamProfile.3.Description.
            var profileIdGroup = $"{StreamProfileGroup}.{profileId}.";
            var videoParameters = GetVideoParametersForProfileId(parameters, profileIdGroup);
            
            var resolution =
                VideoResolutionConverter.ParseResolution(
                    GetAndRemove("resolution", videoParameters),
                    AspectRatio.Unknown);

            return new StreamProfile(
                streamProfileNameUsed,
                profileId,
                parameters[$"{profileIdGroup}Description"] ?? string.Empty,
                GetIntegerAndRemove("fps", videoParameters),
                resolution,
                GetAndRemove("videocodec", videoParameters),
                GetZipStreamSettings(videoParameters),
                videoParameters);
        }

        /// <summary>
        /// Returns settings only when all five zip keys are present and both numeric ones parse;
        /// otherwise it returns null. The non-short-circuit &amp; makes every key get removed even
        /// after an earlier one fails, which keeps all of them out of the leftover set.
        /// </summary>
        private static ZipStreamSettings GetZipStreamSettings(NameValueCollection videoParameters)
        {
            var success = TryGetIntegerAndRemove("videozstrength", videoParameters, out var zipStrength) &
                          TryGetAndRemove("videozgopmode", videoParameters, out var zipGopMode) &
                          TryGetIntegerAndRemove("videozmaxgoplength", videoParameters, out var zipMaxGopLength) &
                          TryGetAndRemove("videozfpsmode", videoParameters, out var zipFramerateMode) &
                          TryGetAndRemove("videoframeskipmode", videoParameters, out var skipFrame);

            if (!success)
            {
                return null;
            }

            return new ZipStreamSettings(zipStrength, zipGopMode, zipMaxGopLength, zipFramerateMode, skipFrame);
        }

        /// <summary>
        /// Builds one profile per id whose listing values contain the name, using the same field
        /// consumption as ParseStreamProfile.
        /// </summary>
        private static IEnumerable<StreamProfile> ParseStreamProfilesContainingName(
            string streamProfileNameUsed,
            NameValueCollection parameters)
        {
            var profileIds = GetProfileIdsContainingName(
                streamProfileNameUsed,
                parameters);

            // No matching id gives an empty sequence rather than null.
            if (!profileIds.Any())
            {
                return Enumerable.Empty<StreamProfile>();
            }

            var streamProfiles = new List<StreamProfile>();
            foreach (var profileId in profileIds)
            {
                var profileIdGroup =
                    $"{StreamProfileGroup}.{profileId}.";
                var videoParameters =
                    GetVideoParametersForProfileId(parameters, profileIdGroup);

                var resolution =
                    VideoResolutionConverter.ParseResolution(
                        GetAndRemove("resolution", videoParameters),
                        AspectRatio.Unknown);

                streamProfiles.Add(
                    new StreamProfile(
                        parameters[$"{profileIdGroup}Name"],
                        profileId,
                        parameters[$"{profileIdGroup}Description"] ?? string.Empty,
                        GetIntegerAndRemove("fps", videoParameters),
                        resolution,
                        GetAndRemove("videocodec", videoParameters),
                        GetZipStreamSettings(videoParameters),
                        videoParameters));
            }

            return streamProfiles;
        }

        /// <summary>
        /// Starts from the configured defaults, keeps only high resolutions, and picks the best
        /// match for the default resolution and the view's aspect ratio. When none passes the high
        /// filter, the single largest by pixel count is used instead: from 640x480 and 320x240 it
        /// takes 640x480, which is 307200 pixels. An empty resolution list throws
        /// VapixProtocolException.
        /// </summary>
        private async Task<StreamProfile> GetDefaultHighStreamProfileAsync(VapixCamera camera, NameValueCollection parameters, CancellationToken ct)
        {
            var defaultProfile =
                this.streamProfileSettingsService.GetDefaultHighStreamProfile(camera);
            var supportedResolutions =
                await this.resolutionsService.GetResolutionsAsync(camera, ct);

            var filteredHighResolutions =
                ResolutionFilter.FilterHighResolutions(supportedResolutions).ToList();
            if (!filteredHighResolutions.Any())
            {
                if (supportedResolutions.Any())
                {
                    Log.Info($"No high resolutions for camera {camera} using highest low.");
                    filteredHighResolutions.Add(
                        supportedResolutions.OrderByDescending(res => res.PixelCount).First());
                }
                else
                {
                    throw new VapixProtocolException($"Failed to receive resolutions for camera: {camera}", null);
                }
            }

            var aspectRatio = ParseAspectRatio(
                parameters,
                camera.VideoSourceIndex);
            var resolution = this.desiredResolutionService.CalculateBestResolution(
                filteredHighResolutions,
                defaultProfile.VideoResolution,
                aspectRatio);

            // The codec becomes h265 whenever the image format value contains that string,
            // whatever the configured default codec is.
            if (IsH265EncodingSupported(parameters))
            {
                defaultProfile = defaultProfile.With(codec: H265Encoding);
            }

            return defaultProfile.With(videoResolution: resolution);
        }

        /// <summary>
        /// Unlike the high path there is no fallback: if no resolution passes the low filter, it
        /// logs and throws VapixProtocolException.
        /// </summary>
        private async Task<StreamProfile> GetDefaultLowStreamProfileAsync(VapixCamera camera, NameValueCollection parameters, CancellationToken ct)
        {
            var defaultProfile =
                this.streamProfileSettingsService.GetDefaultLowStreamProfile(camera);
            var supportedResolutions =
                await this.resolutionsService.GetResolutionsAsync(camera, ct);

            supportedResolutions = ResolutionFilter.FilterLowResolutions(supportedResolutions);
            if (!supportedResolutions.Any())
            {
                Log.Warn($"Failed to receive the supported resolutions for camera: {camera}");
                throw new VapixProtocolException($"Failed to receive resolutions for camera: {camera}", null);
            }

            var aspectRatio = ParseAspectRatio(
                parameters,
                camera.VideoSourceIndex);
            var resolution =
                this.desiredResolutionService.CalculateBestResolution(
                    supportedResolutions,
                    defaultProfile.VideoResolution,
                    aspectRatio);

            if (IsH265EncodingSupported(parameters))
            {
                defaultProfile = defaultProfile.With(codec: H265Encoding);
            }

            return defaultProfile.With(videoResolution: resolution);
        }

        /// <summary>
        /// A substring test, so a list such as "jpeg,h264,h265" matches. An absent parameter counts
        /// as unsupported.
        /// </summary>
        private static bool IsH265EncodingSupported(NameValueCollection responseParameters)
        {
            return responseParameters[Axis.Vapix.Parameters.Properties.Image.Format]?.Contains(H265Encoding) ?? false;
        }

        /// <summary>
        /// For every non-negative view index, including 0, the aspect ratio comes from that view's
        /// resolution. A view whose ratio is Unknown falls back to the ratio of sensor 0.
        /// </summary>
        private static AspectRatio ParseAspectRatio(NameValueCollection response, int videoSourceIndex)
        {
            var aspectRatio = AspectRatio.Unknown;

            // A negative index skips the per-view lookup and goes straight to the sensor 0 ratio.
            if (videoSourceIndex >= 0)
            {
                var resolution = Image.I(videoSourceIndex).Appearance.Resolution;
                aspectRatio = AspectRatioCalculator.ParseResolutionToAspectRatio(response[resolution]);
            }
            if (aspectRatio == AspectRatio.Unknown)
            {
                var aspectRatioParam = ImageSource.I(0).Sensor.AspectRatio;
                aspectRatio = AspectRatioCalculator.ParseAspectRatio(response[aspectRatioParam]);
            }

            return aspectRatio;
        }

        /// <summary>
        /// Free slots equal the maximum group count in the listing minus the number of keys the
        /// profile regex accepts. If the maximum is absent, the result is 0. On a multi-view
        /// device, one requested profile then triggers the predefined removal, and two or more
        /// throw.
        /// </summary>
        private static int GetFreeStreamProfileSlotCount(NameValueCollection parameters)
        {
            var profilesAllowedByCPU = parameters.GetValues(Axis.Vapix.Parameters.StreamProfile.MaxGroups);
            if (profilesAllowedByCPU == null)
            {
                return 0;
            }

            var numberOfProfiles = 
                parameters.AllKeys.Count(
                    key => VapixResponseRegex.ListStreamProfilesResponseExp.IsMatch(key));

            // Only the first value is used. It is parsed with the invariant culture, and a
            // non-numeric value throws FormatException.
            return int.Parse(profilesAllowedByCPU.First(), CultureInfo.InvariantCulture) - numberOfProfiles;
        }

        /// <summary>
        /// Sends one add request per profile, in sequence, passing the group name and the literal
        /// "streamprofile". A failure stops the loop and keeps the profiles already added.
        /// </summary>
        private async Task AddStreamProfilesAsync(
            Device device,
            IEnumerable<StreamProfile> streamProfilesToAdd,
            CancellationToken ct)
        {
            foreach (var profile in streamProfilesToAdd)
            {
                Log.Info($"Adding stream profile {profile} to {device}.");
                var request = this.streamProfileRequestBuilder.MakeAddStreamProfileRequest(profile);
                await this.paramClient.AddParametersAsync(
                    device,
                    StreamProfileGroup,
                    "streamprofile",
                    request,
                    ct);
            }
        }

        /// <summary>
        /// Returns the id of the first key, in collection order, whose value equals the name
        /// exactly (case-sensitive) and whose key the profile regex accepts. Returns null if there
        /// is none, so with duplicate names the first match wins.
        /// </summary>
        private static string GetProfileId(string profileName, NameValueCollection parameters)
        {
            foreach (string key in parameters)
            {
                if (parameters[key] == profileName)
                {
                    var match = VapixResponseRegex.ListStreamProfilesResponseExp.Match(key);
                    if (match.Success)
                    {
                        return match.Result("${id}");
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// The substring counterpart of GetProfileId: it collects every id whose key the regex
        /// accepts instead of stopping at the first.
        /// </summary>
        private static IEnumerable<string> GetProfileIdsContainingName(string profileName, NameValueCollection parameters)
        {
            var profileIds = new List<string>();

            foreach (string key in parameters)
            {
                if (parameters[key].Contains(profileName))
                {
                    var match = VapixResponseRegex.ListStreamProfilesResponseExp.Match(key);
                    if (match.Success)
                    {
                        profileIds.Add(match.Result("${id}"));
                    }
                }
            }

            return profileIds;
        }

        /// <summary>
        /// Splits the packed Parameters value on &amp; and then on =. Only pieces with exactly one
        /// = are kept, so "a=b=c" or a bare flag is dropped. A missing value gives an empty
        /// collection, and a repeated key is joined by NameValueCollection into a comma-separated
        /// value.
        /// </summary>
        private static NameValueCollection GetVideoParametersForProfileId(NameValueCollection parameters, string profileIdGroup)
        {
            var result = new NameValueCollection();

            var videoParameterString = parameters[$"{profileIdGroup}Parameters"] ?? string.Empty;
            var profileParts = videoParameterString.Split('&');

            foreach (var parameter in profileParts)
            {
                var entry = parameter.Split('=');
                if (entry.Length == 2)
                {
                    result.Add(entry[0], entry[1]);
                }
            }

            return result;
        }

        /// <summary>
        /// Returns 0 when the key is missing or not an integer, because TryParse sets its out value
        /// to 0 on failure. The key is removed either way.
        /// </summary>
        private static int GetIntegerAndRemove(string key, NameValueCollection videoParameters)
        {
            int value;
            var entry = GetAndRemove(key, videoParameters);
            if (!int.TryParse(entry, out value))
            {
                Log.Warn($"Failed to parse {key} from {entry}.");
            }

            return value;
        }

        /// <summary>
        /// The key is removed even when parsing fails, and the out value is then 0.
        /// </summary>
        private static bool TryGetIntegerAndRemove(string key, NameValueCollection videoParameters, out int value)
        {
            var entry = GetAndRemove(key, videoParameters);
            var success = int.TryParse(entry, out value);
            
            return success;
        }

        /// <summary>
        /// An absent key gives null and false, unlike GetAndRemove, which returns an empty string.
        /// </summary>
        private static bool TryGetAndRemove(string key, NameValueCollection collection, out string value)
        {
            if (collection[key] != null)
            {
                value = collection[key];
                collection.Remove(key);
                return true;
            }

            value = null;
            return false;
        }

        /// <summary>
        /// Returns an empty string rather than null when the key is absent, so callers always get a
        /// non-null value.
        /// </summary>
        private static string GetAndRemove(string key, NameValueCollection collection)
        {
            var value = string.Empty;
            if (collection[key] != null)
            {
                value = collection[key];
                collection.Remove(key);
            }

            return value;
        }

        /// <summary>
        /// Removes the profile that FindProfileIdsToRemove picks. If the current credentials are
        /// rejected, it retries once with the default user name and the device's stored password
        /// over the cached connection info. A device error on either attempt is logged and
        /// swallowed, so the caller goes on as if the slot had been freed.
        /// </summary>
        private async Task RemovePredefinedStreamProfileAsync(Device device, NameValueCollection response)
        {
            var profileId = FindProfileIdsToRemove(response);

            try
            {
                await this.RemoveStreamProfileAsync(device, profileId);
            }
            catch (InvalidCredentialsException e)
            {
                Log.Info($"Not allowed to remove predefined stream profiles on {device}. {e}.");
                try
                {
                    Log.Info($"Retrying to remove predef stream profiles on {device} with default credentials.");
                    // This overload takes explicit connection info and credentials, so the retry
                    // does not use the device's own user name.
                    var connectionInfo = await this.connectionInfoCache.GetConnectionInfoAsync(device);
                    var defaultCreds = new NetworkCredential(DefaultCredentials.AxisUserName, device.Credentials.Password);
                    await this.paramClient.RemoveParametersAsync(
                        connectionInfo, 
                        defaultCreds, 
                        new[] { $"{StreamProfileGroup}.{profileId}" },
                        CancellationToken.None);
                }
                catch (VapixException e2)
                {
                    Log.Info($"Failed to remove predefined stream profile on {device}, maybe already removed. {e2}.");
                }
            }
            catch (VapixException e)
            {
                Log.Info($"Failed to remove predefined stream profile on {device}, maybe already removed. {e}.");
            }
        }

        /// <summary>
        /// Returns the id of the first key whose value is exactly ProfileToRemove, trying the
        /// default-name regex before the general profile regex. Returns null when no key matches.
        /// </summary>
        private static string FindProfileIdsToRemove(NameValueCollection response)
        {
            foreach (string key in response)
            {
                if (ProfileToRemove.Equals(response[key]))
                {
                    var match = VapixResponseRegex.ListStreamProfilesDefaultNameResponseExp.Match(key);
                    if (match.Success)
                    {
                        return match.Result("${id}");
                    }

                    match = VapixResponseRegex.ListStreamProfilesResponseExp.Match(key);
                    if (match.Success)
                    {
                        return match.Result("${id}");
                    }
                }
            }

            return null;
        }
    }
}
