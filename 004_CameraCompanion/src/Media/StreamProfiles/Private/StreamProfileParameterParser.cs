/*
 * Builds StreamProfile objects from a flat NameValueCollection of device parameters whose keys
 * take the form "StreamProfile.<id>.<field>". A profile is found by matching a name against the
 * parameter values and taking the id from the key. The id's "Parameters" value is then split on
 * '&' and '=' into a separate collection. Known settings (resolution, fps, key frame interval,
 * codec and the five zip stream settings) are each read and removed from that collection, so
 * whatever is left is handed on as the profile's additional parameters.
 */
using CameraCompanion.Media.StreamProfiles.Resolutions;
using Common.Extensions;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;

namespace CameraCompanion.Media.StreamProfiles.Private
{
    // Image.I1.Appearance.Driver.VideoEncoder.Driver.Profile.Name=Black and white
    // Image.I1.Appearance.Driver.VideoEncoder.Driver.Profile.Description=
    // Image.I1.Appearance.Driver.VideoEncoder.Driver.Profile.Parameters=
    // Image.I1.Appearance.Driver.VideoEncoder.Driver.Profile.GUIParameters=

    // Image.I1.Appearance.Driver.VideoEncoder.StreamProfile.MyStreamProfile.Name=MyStreamProfile
    // Image.I1.Appearance.Driver.VideoEncoder.StreamProfile.MyStreamProfile.Description=A stream profile
    // Image.I1.Appearance.Driver.VideoEncoder.StreamProfile.MyStreamProfile.Parameters=\ 
    //           videocodec=h264&resolution=640x480&fps=15&videokeyframeinterval=50&videobitratecontroltype=vbr&\ 
    //           videobitrate=2000&videorotation=0&audio=0&audiocodec=aac&audiobitrate=64&exposurecontrol=auto&\ 
    //           exposurepriority=halfnight&sceneprofile=forensic&scenemode=indoor&color=1&colorlevel=50&\ 
    //           wdrmode=mode3&dscmode=1&lightFocus=200&distance=1&targetNetwidth=16&lowLightMode=off&\ 
    //           objSzFilter=0&blackwhite=all&daynightfocusmode=auto&ccdmode=none&ccdir=night&ptzc=-0.03&ptzp=0.01&ptzt=0&\ 
    //           ptzw=1&ptzr1=20&ptzr2=55&IR=off&dir=2&whitebalance=auto&wbmode=indoor&wbcrgain=50&wbcbgain=50&\ 
    //           irisctrl=manual&privacyMask=none&dynamicCaptureMode=false&buffersize=778&lightRemoval=off&\ 
    //           H264.other.pframe=adaptiveQof&H264.other.nalulen=net1500&H264.other.maxpframecnt=60&\ 
    //           H264.other.minpframecnt=10&H264.other.reliability=false&H264.other.streamprofile=Baseline&\ 
    //           H264.other.phasecount=16&H264.other.fpscontrol=vfps&H264.other.gop=fixed&H264.other.nobgskip=false&\ 
    //           H264.other.startskipctrl=false&H264.other.tcpMultTxServices=false&audiosrc=0
    //           GUIParameters=StreamProfileType=default

    // Image.I1.Appearance.Driver.VideoEncoder.StreamProfile.LPR profile.Name=LPR profile
    // Image.I1.Appearance.Driver.VideoEncoder.StreamProfile.LPR profile.Description=
    // Image.I1.Appearance.Driver.VideoEncoder.StreamProfile.LPR profile.Parameters=\ 
    //           videocodec=h264&resolution=empty&fps=-1&videokeyframeinterval=32&videobitratecontroltype=vbr&\ 
    //           videobitrate=2048&videorotation=0&audio=0&audiocodec=aac&audiobitrate=64&exposurecontrol=lprautoshutter&\ 
    //           exposurepriority=noPriority&sceneprofile=none&scenemode=indoor&color=1&colorlevel=50&wdrmode=none&\ 
    //           dscmode=0&lightFocus=200&distance=1&targetNetwidth=3&lowLightMode=off&objSzFilter=0&blackwhite=all&\ 
    //           daynightfocusmode=manual&ccdmode=none&ccdir=auto&ptzc=-0.380019&ptzp=-0.430078&ptzt=0.466667&ptzw=1&\ 
    //           ptzr1=12.9994&ptzr2=50.9997&IR=off&dir=0&whitebalance=auto&wbmode=indoor&wbcrgain=50&wbcbgain=50&\ 
    //           irisctrl=manual&privacyMask=none&dynamicCaptureMode=false&buffersize=778&lightRemoval=off&\ 
    //           H264.other.pframe=adaptiveQof&H264.other.nalulen=net1500&H264.other.maxpframecnt=60&H264.other.minpframecnt=10&\ 
    //           H264.other.reliability=false&H264.other.streamprofile=Baseline&H264.other.phasecount=16&\ 
    //           H264.other.fpscontrol=vfps&H264.other.gop=fixed&H264.other.nobgskip=false&H264.other.startskipctrl=true&\ 
    //           H264.other.frameratedowntime=0.5&H264.other.tcpMultTxServices=false&audiosrc=0
    //           GUIParameters=StreamProfileType=default

    internal static class StreamProfileParameterParser
    {
        /// <summary>
        /// Looks up a single profile by exact name and returns null when no key with that value
        /// matches the profile-list pattern. The caller's name becomes the profile name, not the
        /// device's Name entry.
        /// </summary>
        public static StreamProfile TryGetStreamProfile(string streamProfileNameUsed, NameValueCollection parameters)
        {
            // Find the profile id with the specified name
            var profileId = TryGetExistingProfileId(streamProfileNameUsed, parameters);
            if (profileId == null)
            {
                return null;
            }

            var profileIdGroup = GetProfileIdGroup(profileId);

            // Read the parameters into a collection
            var videoParameters = GetVideoParametersForProfileId(parameters, profileIdGroup);

            // Every read below removes its key, so additionalParameters ends up holding only
            // unrecognised settings. A missing resolution reaches ParseResolution as an empty
            // string.
            var resolution = VideoResolutionConverter.ParseResolution(GetAndRemove("resolution", videoParameters));
            // A missing or non-numeric fps makes TryParse fail, so fps stays 0. "fps=15" gives 15
            // and "fps=-1" gives -1.
            int.TryParse(GetAndRemove("fps", videoParameters), out var fps);
            // A missing or non-numeric key frame interval gives null rather than 0, while
            // "videokeyframeinterval=50" gives 50.
            var keyFrameInterval = TryGetNullableIntegerAndRemove("videokeyframeinterval", videoParameters, out int? tmpFrameInterval) ? tmpFrameInterval : new int?();
            
            // Arguments are evaluated left to right, so the codec and zip settings are removed
            // from videoParameters before the constructor receives that same collection as
            // additionalParameters.
            return new StreamProfile(streamProfileNameUsed, profileId,
                parameters[profileIdGroup + "Description"] ?? string.Empty,
                fps,
                resolution,
                GetAndRemove("videocodec", videoParameters),
                GetZipStreamSettings(videoParameters),
                keyFrameInterval,
                additionalParameters: videoParameters);
        }

        /// <summary>
        /// Builds one profile for each id yielded by a parameter value that contains the given
        /// text, and returns an empty list when nothing matches. Unlike TryGetStreamProfile, each
        /// profile's name comes from the device's "&lt;group&gt;Name" entry.
        /// </summary>
        public static IEnumerable<StreamProfile> ParseStreamProfilesContainingName(string streamProfileNameUsed, NameValueCollection parameters)
        {
            // The id sequence is lazy, so the parameter scan runs while this loop enumerates it.
            var profileids = GetProfileIdsContainingName(streamProfileNameUsed, parameters);
            var result = new List<StreamProfile>();
            foreach (var profileid in profileids)
            {
                var profileIdGroup = GetProfileIdGroup(profileid);

                // Read the parameters into a collection
                var videoParameters = GetVideoParametersForProfileId(parameters, profileIdGroup);

                var resolution = VideoResolutionConverter.ParseResolution(GetAndRemove("resolution", videoParameters));
                int.TryParse(GetAndRemove("fps", videoParameters), out var fps);
                // Gives the same result as the nullable helper used in TryGetStreamProfile: a
                // missing or non-numeric value becomes null.
                int? keyFrameInterval = TryGetIntegerAndRemove("videokeyframeinterval", videoParameters, out int tmpFrameInterval) ? tmpFrameInterval : new int?();

                result.Add(new StreamProfile(parameters[profileIdGroup + "Name"], profileid,
                parameters[profileIdGroup + "Description"] ?? string.Empty,
                fps,
                resolution,
                GetAndRemove("videocodec", videoParameters),
                GetZipStreamSettings(videoParameters),
                keyFrameInterval,
                additionalParameters: videoParameters));
            }

            return result;
        }

        /// <summary>
        /// All five keys are read inside an array initializer, so each one is removed even when an
        /// earlier one is missing or fails to parse, and none of them reaches additionalParameters.
        /// Settings are built only when all five succeed. For example, "videozstrength=abc" fails
        /// TryParse and the method returns null.
        /// </summary>
        private static ZipStreamSettings GetZipStreamSettings(NameValueCollection parameters)
        {
            if (!new[]
            {
                TryGetIntegerAndRemove("videozstrength", parameters, out var videoZstrength),
                TryGetAndRemove("videozgopmode", parameters, out var videoZgopmode),
                TryGetIntegerAndRemove("videozmaxgoplength", parameters, out var videoZmaxgoplength),
                TryGetAndRemove("videozfpsmode", parameters, out var videoZfpsmode),
                TryGetAndRemove("videoframeskipmode", parameters, out var videoFrameskipmode)
            }.All(b => b))
            {
                return null;
            }

            return new ZipStreamSettings(videoZstrength, videoZgopmode, videoZmaxgoplength, videoZfpsmode, videoFrameskipmode);
        }

        // Helpers.

        private static string GetProfileIdGroup(string profileId)
        {
            // For id "MyStreamProfile" this gives "StreamProfile.MyStreamProfile.", to which
            // "Name", "Description" or "Parameters" is appended to form a lookup key.
            return $"StreamProfile.{profileId}.";
        }

        /// <summary>
        /// Scans keys in collection order and returns the id from the first key whose value equals
        /// profileName (ordinal, case-sensitive) and which matches the profile-list pattern.
        /// Returns null when there is none.
        /// </summary>
        private static string TryGetExistingProfileId(string profileName, NameValueCollection parameters)
        {
            foreach (string key in parameters)
            {
                if (parameters[key].Equals(profileName))
                {
                    var match = VapixResponseRegex.ListStreamProfilesResponseExp.Match(key);
                    if (match.Success)
                    {
                        // Result("${id}") returns the text captured by the pattern's named group
                        // "id".
                        return match.Result("${id}");
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Iterator that yields an id, in collection order and without de-duplication, for each
        /// matching key. Contains is ordinal and case-sensitive, so "LPR" matches "LPR profile" but
        /// not "lpr profile".
        /// </summary>
        private static IEnumerable<string> GetProfileIdsContainingName(string profileName, NameValueCollection parameters)
        {
            foreach (string key in parameters)
            {
                if (parameters[key].Contains(profileName))
                {
                    var match = VapixResponseRegex.ListStreamProfilesResponseExp.Match(key);
                    if (match.Success)
                    {
                        yield return match.Result("${id}");
                    }
                }
            }
        }

        /// <summary>
        /// A missing Parameters entry becomes an empty string, which splits into one empty item and
        /// yields an empty collection. Items with no '=' or with more than one '=' are dropped, and
        /// a repeated key is kept once with its values joined by commas. Example:
        /// "videocodec=h264&amp;fps=15" gives videocodec→h264 and fps→15.
        /// </summary>
        private static NameValueCollection GetVideoParametersForProfileId(NameValueCollection parameters, string profileIdGroup)
        {
            var result = new NameValueCollection();
            var videoParameters = (parameters[profileIdGroup + "Parameters"] ?? string.Empty).Split('&');
            foreach (var param in videoParameters)
            {
                var keyValue = param.Split('=');
                if (keyValue.Length == 2)
                {
                    result.Add(keyValue[0], keyValue[1]);
                }
            }
            return result;
        }
        /// <summary>
        /// Returns false with null when the key is missing or not numeric. The key is removed even
        /// when its value does not parse.
        /// </summary>
        private static bool TryGetNullableIntegerAndRemove(string key, NameValueCollection videoParameters, out int? value)
        {
            var found = int.TryParse(GetAndRemove(key, videoParameters), out var v);
            value = found ? v : new int?();
            return found;
        }
        private static bool TryGetIntegerAndRemove(string key, NameValueCollection videoParameters, out int value)
        {
            return int.TryParse(GetAndRemove(key, videoParameters), out value);
        }

        /// <summary>
        /// Returns true for any present key, including one with an empty value, and removes it. An
        /// absent key gives null here, whereas GetAndRemove gives an empty string.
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
        /// An absent key gives string.Empty rather than null, so the fps and resolution parsing
        /// always receive a non-null string.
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
    }
}
