/*
 * Builds JSON request bodies for a NAS "nasapi" endpoint, the URI of that endpoint, and a copy of
 * a body with password values blanked out. Each Build method checks the admin credential's fields
 * and its own arguments, packs method-specific values into JsonParamItem entries, and passes the
 * credential, an "acc." method name and those entries to JsonUtilities.BuildJsonMethodPostData,
 * which produces the string. The class keeps no state, so its methods can be called in any order.
 * HidePasswordsFromPostData works on any string, including bodies built here.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Axis.Core.Contracts;
using Axis.Core.Logging;

namespace CameraCompanion.Devices.Storage.NetworkStorage.OneClickNas.Api.Private
{
    internal class BuffaloPostDataBuilder : IBuffaloPostDataBuilder
    {
        public bool TryBuildApiUri(string address, uint port, out Uri uri)
        {
            Parameter.RequiresNotNullOrWhiteSpace(address);

            return Uri.TryCreate(string.Format(CultureInfo.InvariantCulture, "http://{0}:{1}/nasapi", address, port), UriKind.Absolute, out uri);
        }

        public string BuildVerifyNasPostData()
        {
            // Uses a fixed placeholder credential instead of a caller's, so no real secret reaches
            // the body or the log line below.
            var creds = new NasCredential("dummy", "dummy");

            // The logged body and the returned body are built separately from identical inputs.
            var returnData = JsonUtilities.BuildJsonMethodPostData(creds, "acc.dummy");
            Log.Info("Buffalo postdata: {0}", returnData);

            return JsonUtilities.BuildJsonMethodPostData(creds, "acc.dummy");
        }

        public string BuildListUsersPostData(NasCredential adminCredential)
        {
            // Reading the fields dereferences adminCredential, so the credential object itself
            // must not be null. The same pair of checks opens every method that takes an admin
            // credential.
            Parameter.RequiresNotNull(adminCredential.UserName);
            Parameter.RequiresNotNull(adminCredential.Password);

            return JsonUtilities.BuildJsonMethodPostData(adminCredential, "acc.ListUsers");
        }

        public string BuildListVolumesPostData(NasCredential adminCredential)
        {
            Parameter.RequiresNotNull(adminCredential.UserName);
            Parameter.RequiresNotNull(adminCredential.Password);

            return JsonUtilities.BuildJsonMethodPostData(adminCredential, "acc.ListVolumes");
        }

        public string BuildGetShareInfoPostData(NasCredential adminCredential, string shareName)
        {
            Parameter.RequiresNotNull(adminCredential.UserName);
            Parameter.RequiresNotNull(adminCredential.Password);
            Parameter.RequiresNotNullOrWhiteSpace(shareName);

            var jsonParams = new[] { new JsonParamItem("share_name", shareName) };

            return JsonUtilities.BuildJsonMethodPostData(adminCredential, "acc.GetShareInfo", jsonParams);
        }

        public string BuildAddUsersPostData(NasCredential adminCredential, IEnumerable<NewNasUser> users)
        {
            Parameter.RequiresNotNull(adminCredential.UserName);
            Parameter.RequiresNotNull(adminCredential.Password);
            Parameter.RequiresNotNull(users);

            // Each user becomes a nested item from CreateUserAddParams. ToList reads the sequence
            // once, and an empty sequence yields an empty "user_list".
            var userAddArray = users.Select(u => new JsonParamItem(JsonUtilities.CreateUserAddParams(u))).ToList();
            var jsonParams = new[] { new JsonParamItem("user_list", userAddArray) };

            return JsonUtilities.BuildJsonMethodPostData(adminCredential, "acc.AddUser", jsonParams);
        }

        public string BuildModifyUsersPostData(NasCredential adminCredential, IEnumerable<NewNasUser> users)
        {
            Parameter.RequiresNotNull(adminCredential.UserName);
            Parameter.RequiresNotNull(adminCredential.Password);
            Parameter.RequiresNotNull(users);

            // Same shape as the add request, but built with CreateUserModifyParams and sent as
            // "acc.ModifyUser".
            var userAddArray = users.Select(u => new JsonParamItem(JsonUtilities.CreateUserModifyParams(u))).ToList();
            var jsonParams = new[] { new JsonParamItem("user_list", userAddArray) };

            return JsonUtilities.BuildJsonMethodPostData(adminCredential, "acc.ModifyUser", jsonParams);
        }

        public string BuildChangePasswordPostData(NasCredential adminCredential, string userName, string password)
        {
            Parameter.RequiresNotNull(adminCredential.UserName);
            Parameter.RequiresNotNull(adminCredential.Password);
            Parameter.RequiresNotNullOrWhiteSpace(userName);
            // Unlike userName, the password may be empty or whitespace.
            Parameter.RequiresNotNull(password);

            var jsonParams = new List<JsonParamItem>
            {
                new JsonParamItem("target_username", userName)
            };

            // An empty password leaves out the "password" entry, so the request carries only
            // "target_username".
            if (!string.IsNullOrEmpty(password))
            {
                jsonParams.Add(new JsonParamItem("password", password));
            }

            return JsonUtilities.BuildJsonMethodPostData(adminCredential, "acc.ModifyUser", jsonParams);
        }

        public string BuildDisableRecycleBinPostData(NasCredential adminCredential, string shareName)
        {
            Parameter.RequiresNotNull(adminCredential.UserName);
            Parameter.RequiresNotNull(adminCredential.Password);
            Parameter.RequiresNotNullOrWhiteSpace(shareName);

            var jsonParams = new List<JsonParamItem>
            {
                new JsonParamItem("share_name", shareName),
                new JsonParamItem("recycle_bin", 0),
            };

            return JsonUtilities.BuildJsonMethodPostData(adminCredential, "acc.SetRecycleBinInfo", jsonParams);
        }

        public string BuildDeleteUsersPostData(NasCredential adminCredential, IEnumerable<string> usersToDelete)
        {
            Parameter.RequiresNotNull(adminCredential.UserName);
            Parameter.RequiresNotNull(adminCredential.Password);
            Parameter.RequiresNotNull(usersToDelete);

            return JsonUtilities.BuildJsonMethodPostData(adminCredential, "acc.DeleteUsers", new[] { new JsonParamItem("user_names", usersToDelete) });
        }

        public string BuildDeleteDirectoryPostData(NasCredential adminCredential, string shareName, string directoryPath)
        {
            Parameter.RequiresNotNull(adminCredential.UserName);
            Parameter.RequiresNotNull(adminCredential.Password);
            Parameter.RequiresNotNull(shareName);
            Parameter.RequiresNotNull(directoryPath);

            // Example: shareName "share" and directoryPath "\clips\day1" give "share/\clips\day1",
            // then "share//clips/day1", then "share/clips/day1". The "//" replacement is a single
            // pass, so a run of three slashes still ends as two.
            var folderToDelete = shareName + "/" + directoryPath;
            folderToDelete = folderToDelete.Replace("\\", "/");
            folderToDelete = folderToDelete.Replace("//", "/");

            var deleteFoldersData = new List<string>
            {
                folderToDelete
            };

            // The API takes a list of folders, and this request sends exactly one.
            var jsonParams = new[] { new JsonParamItem("folders", deleteFoldersData) };

            return JsonUtilities.BuildJsonMethodPostData(adminCredential, "acc.DeleteFolders", jsonParams);
        }

        public string HidePasswordsFromPostData(string postData)
        {
            // The pattern starts with a quote, so "password" never matches inside
            // "admin_password". Each name is cleared independently.
            postData = ResetParamValue(postData, "admin_password");
            postData = ResetParamValue(postData, "password");

            return postData;
        }

        private static string ResetParamValue(string postData, string paramName)
        {
            // Matches only string values written with no space after the colon. Case is ignored.
            var pattern = $"\"{paramName}\":\"";
            var index = postData.IndexOf(pattern, StringComparison.OrdinalIgnoreCase);

            while (index >= 0)
            {
                // The pattern is the name plus four characters (two quotes, a colon and the
                // opening quote), so index lands on the first value character. Example: "password"
                // found at 10 moves to 22.
                index = index + paramName.Length + 4;
                var endIndex = postData.IndexOf("\"", index, StringComparison.OrdinalIgnoreCase);
                // If no closing quote follows, the text is left unchanged.
                if (endIndex > 0)
                {
                    // Keeps everything up to the opening quote and from the closing quote on, so
                    // "password":"abc" becomes "password":"".
                    postData = postData.Substring(0, index) + postData.Substring(endIndex);
                }

                // The search resumes past the emptied value, so each occurrence is cleared once
                // and the loop stops when none remain.
                index = postData.IndexOf(pattern, index, StringComparison.OrdinalIgnoreCase);
            }

            return postData;
        }
    }
}
