/*
 * Turns raw NAS management API replies into values and domain objects. A malformed or incomplete
 * reply throws NasProtocolException, and a reply whose login did not pass throws
 * NasAuthenticationException. Most public Parse methods run an authentication check first, then
 * parse the XML again and read named elements through GetKeyValueAsString and GetKeyValueAsInt.
 * Lookups search all descendants and take the first element with the given name, so nesting depth
 * does not matter. The directory-deletion reply arrives as JSON and is converted to XML before the
 * same lookups run.
 */
using Axis.Core.Contracts;
using Axis.Core.Logging;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml;
using System.Xml.Linq;

namespace CameraCompanion.Devices.Storage.NetworkStorage.OneClickNas.Api.Private
{
    internal static class QnapResponseParser
    {
        /// <summary>
        /// Returns the session id from the authSid element after the authentication check. A
        /// missing element, or one holding only whitespace, throws NasProtocolException, so callers
        /// never receive an empty id.
        /// </summary>
        public static string ParseGetSidResponse(string response)
        {
            Parameter.RequiresNotNull(response);
            
            CheckAuthentication(response);

            var authSid = GetKeyValueAsString(GetDocumentRoot(response), AuthSid);
            if (string.IsNullOrWhiteSpace(authSid))
            {
                throw new NasProtocolException("Security Id has no value.");
            }
            return authSid;
        }

        public static IEnumerable<NasUser> ParseListUsersResponse(string response)
        {
            Parameter.RequiresNotNull(response);

            CheckAuthentication(response);
            var nasUsers = new List<NasUser>();
            foreach (var user in GetDocumentRoot(response).Descendants(User))
            {
                // Each user element yields one NasUser, and sizes that are not integers become -1.
                // QuotaSize is required and throws when missing, while a missing QuotaUsedSize is
                // tolerated and also gives -1.
                var nasUser = new NasUser(GetKeyValueAsString(user, UserName), null, GetKeyValueAsInt(user, QuotaSize, defaultValue: -1), GetKeyValueAsInt(user, QuotaUsedSize, errorIfKeyNotExist: false, defaultValue: -1));
                nasUsers.Add(nasUser);
            }
            return nasUsers;
        }

        public static void ParseAddUsersResponse(string response)
        {
            Parameter.RequiresNotNull(response);

            CheckAuthentication(response);
        }

        public static ShareInfo ParseGetShareInfoResponse(string response)
        {
            Parameter.RequiresNotNull(response);

            CheckAuthentication(response);
            var root = GetDocumentRoot(response);
            // Both shareName and selectedVol must be present somewhere in the reply, otherwise
            // NasProtocolException is thrown.
            return new ShareInfo(GetKeyValueAsString(root, ShareName), GetKeyValueAsString(root, SelectedVol));
        }

        public static IEnumerable<VolumeInfo> ParseListVolumesResponse(string response)
        {
            Parameter.RequiresNotNull(response);

            CheckAuthentication(response);
            var volumeInfos = new List<VolumeInfo>();
            foreach (var volume in GetDocumentRoot(response).Descendants(Volume))
            {
                // A missing or non-integer freeSize gives -1, and the check below also turns any
                // negative value into -1, so both "-5" and "abc" end up as -1.
                int volumeFreeSize = GetKeyValueAsInt(volume, FreeSize, -1);
                var volumeInfo = new VolumeInfo(GetKeyValueAsString(volume, VolumeValue), volumeFreeSize >= 0 ? volumeFreeSize : -1, -1);
                volumeInfos.Add(volumeInfo);
            }
            return volumeInfos;
        }

        public static IEnumerable<VolumeInfo> ParseAdditionalVolumeInformationResponse(string response)
        {
            Parameter.RequiresNotNull(response);

            // This API reports authentication through a Result element rather than authPassed, so
            // it has its own check.
            CheckVolumeApiAuthentication(response);
            var volumeInfos = new List<VolumeInfo>();
            // Only rows under the first Volume_Info element are read. Each row gives a VolumeInfo
            // from volno and cursize, and a non-integer cursize becomes -1.
            var globalInfo = GetDocumentRoot(response).Descendants(VolumeInfo).FirstOrDefault();
            if (globalInfo == null) throw new NasProtocolException("volume info node not found");
            foreach (var volume in globalInfo.Descendants(Row))
            {
                var volumeInfo = new VolumeInfo(GetKeyValueAsString(volume, VolumeNo), -1, GetKeyValueAsInt(volume, Cursize, -1));
                volumeInfos.Add(volumeInfo);
            }
            return volumeInfos;
        }

        public static bool ParseIsQuotaEnabledResponse(string response)
        {
            Parameter.RequiresNotNull(response);

            CheckAuthentication(response);
            var quotaEnable = GetDocumentRoot(response);

            // The element must exist. "1" means enabled, while "0", a negative number or
            // non-integer text (which becomes -1) all mean disabled.
            var enabled = GetKeyValueAsInt(quotaEnable, QuotaEnabledValue, -1);
            return enabled > 0;
        }

        public static bool ParseEnableQuotaResponse(string response)
        {
            Parameter.RequiresNotNull(response);

            CheckAuthentication(response);
            var quotaEnable = GetDocumentRoot(response);
            // Reads the same element text as ParseIsQuotaEnabledResponse, with the same rule that
            // only a positive integer counts as enabled.
            var enabled = GetKeyValueAsInt(quotaEnable, EnableQuotaValue, -1);
            return enabled > 0;
        }

        public static void ParseDeleteUsersResponse(string response)
        {
            Parameter.RequiresNotNull(response);

            CheckAuthentication(response);
        }

        public static bool ParseDisableRecycleBinResponse(string response)
        {
            Parameter.RequiresNotNull(response);

            CheckAuthentication(response);
            var result = GetDocumentRoot(response);
            // The enable element is optional. When it is missing it reads as an empty string,
            // which fails integer parsing and gives -1, so the result is false. Only an explicit 0
            // reports the recycle bin as disabled.
            var disable = GetKeyValueAsInt(result, EnableRecycleBinStatus, -1, errorIfKeyNotExist: false);
            return disable == 0;
        }

        public static void ParseDisableMediaLibraryResponse(string response)
        {
            Parameter.RequiresNotNull(response);

            CheckAuthentication(response);
        }

        public static bool ParseChangePasswordResponse(string response)
        {
            Parameter.RequiresNotNull(response);

            CheckAuthentication(response);
            var result = GetDocumentRoot(response);
            // A passwordChange value of 0 means success. Any other integer, or text that is not an
            // integer, gives false, and a missing element throws.
            var change = GetKeyValueAsInt(result, PasswordChange, -1);
            return change == 0;
        }

        /// <summary>
        /// Backs CheckAuthentication, where a positive authPassed integer means passed. A missing
        /// authPassed element throws NasProtocolException rather than returning false, so callers
        /// see a protocol error instead of an authentication error.
        /// </summary>
        public static bool ParseGetAuthPassedResponse(string response)
        {
            var result = GetDocumentRoot(response);
            var passed = GetKeyValueAsInt(result, AuthPassed, -1);
            return passed > 0;
        }

        public static bool ParseDeleteDirectoryResponse(string response)
        {
            // The JSON reply is wrapped under a root element and turned back into XML text so that
            // the shared XML lookups apply. A JSON boolean true becomes the text "true", which the
            // comparison below expects, and no authentication check runs for this reply.
            response = ConvertFromJsonDoc(response).ToString();
            var result = GetDocumentRoot(response);
            var passed = GetKeyValueAsString(result, Success);
            return passed == True;
        }

        /// <summary>
        /// DeserializeXNode needs a single root, so the properties of the JSON object become
        /// children of an element named root. Both kinds of parse failure become
        /// NasProtocolException carrying the original text.
        /// </summary>
        private static XDocument ConvertFromJsonDoc(string jsonDoc)
        {
            try
            {
                var doc = JsonConvert.DeserializeXNode(jsonDoc, "root");
                if (doc == null)
                {
                    throw new NasProtocolException(String.Format(CultureInfo.InvariantCulture, "Empty response: {0}", jsonDoc));
                }
                return doc;
            }
            catch (JsonReaderException)
            {
                throw new NasProtocolException(string.Format(CultureInfo.InvariantCulture, "Could not parse response." +
                                                                                           "Response {0}", jsonDoc));
            }
            catch (JsonSerializationException)
            {
                throw new NasProtocolException(string.Format(CultureInfo.InvariantCulture, "Could not parse response." +
                                                                                           "Response {0}", jsonDoc));
            }
        }

        private static bool ParseGetAuthSucceeded(string response)
        {
            var result = GetDocumentRoot(response);
            var success = GetKeyValueAsString(result, Result);
            return success == "success";
        }

        /// <summary>
        /// When the element contains CDATA, only the first CDATA section is returned and any
        /// surrounding text is ignored; otherwise Value joins all descendant text. A missing
        /// element throws unless errorIfKeyNotExist is false, in which case an empty string is
        /// returned.
        /// </summary>
        static string GetKeyValueAsString(XElement xmlNode, string keyName, bool errorIfKeyNotExist = true)
        {
            var key = xmlNode.Descendants(keyName).FirstOrDefault();
            if (key == null)
            {
                if (errorIfKeyNotExist)
                {
                    throw new NasProtocolException(string.Format(CultureInfo.InvariantCulture, "Key not found in nas response: {0}", keyName));
                }
                return string.Empty;
            }
            var firstCDataInResponse = key.DescendantNodes().OfType<XCData>().FirstOrDefault();
            if (firstCDataInResponse != null)
            {
                return firstCDataInResponse.Value;
            }
            return key.Value;
        }

        /// <summary>
        /// Text that does not parse as an Int32 gives defaultValue instead of an exception. This
        /// covers the empty string returned for a missing optional element and values that
        /// overflow.
        /// </summary>
        static int GetKeyValueAsInt(XElement xmlNode, string keyName, int defaultValue, bool errorIfKeyNotExist = true)
        {
            var stringValue = GetKeyValueAsString(xmlNode, keyName, errorIfKeyNotExist);
            int intValue;
            if (stringValue != null && Int32.TryParse(stringValue, out intValue))
            {
                return intValue;
            }
            return defaultValue;
        }

        /// <summary>
        /// The full reply is logged at warning level before the exception is thrown, so the log
        /// shows what the NAS sent.
        /// </summary>
        static void CheckAuthentication(string response)
        {
            if (!ParseGetAuthPassedResponse(response))
            {
                Log.Warn("connectionInfo failed, response was: {0}", response);
                throw new NasAuthenticationException("connectionInfo failed.");
            }
        }

        static void CheckVolumeApiAuthentication(string response)
        {
            if (!ParseGetAuthSucceeded(response))
            {
                Log.Warn("connectionInfo failed, response was: {0}", response);
                throw new NasAuthenticationException("connectionInfo failed.");
            }
        }

        /// <summary>
        /// Wraps XML syntax errors in NasProtocolException and keeps only the parser message, so
        /// callers handle one protocol exception type for bad text.
        /// </summary>
        static XElement GetDocumentRoot(string response)
        {
            try
            {
                var root = XDocument.Parse(response).Root;
                if (root == null) throw new NasProtocolException("Response was invalid");
                return root;
            }
            catch (XmlException ex)
            {
                throw new NasProtocolException(ex.Message);
            }
        }

        /// <summary>
        /// Element names looked up in replies. XML name matching is case-sensitive, so each must
        /// match the reply exactly.
        /// </summary>
        internal static readonly string AuthPassed = "authPassed";
        internal static readonly string AuthSid = "authSid";
        internal static readonly string Cursize = "cursize";
        internal static readonly string EnableQuotaValue = "EnableQuotaValue";
        internal static readonly string EnableRecycleBinStatus = "enable";
        internal static readonly string ErrorValue = "errorValue";
        internal static readonly string FreeSize = "freeSize";
        internal static readonly string Globalinfo = "globalinfo";
        internal static readonly string PasswordChange = "passwordChange";
        internal static readonly string Result = "Result";
        internal static readonly string Row = "row";
        internal static readonly string ShareName = "shareName";
        internal static readonly string ShareUsedMemory = "sizeRaw";
        internal static readonly string SelectedVol = "selectedVol";
        internal static readonly string Success = "success";
        internal static readonly string True = "true";
        internal static readonly string User = "user";
        internal static readonly string UserName = "username";
        internal static readonly string Volume = "volume";
        internal static readonly string VolumeNo = "volno";
        internal static readonly string VolumeInfo = "Volume_Info";
        internal static readonly string VolumeValue = "volumeValue";
        internal static readonly string QuotaSize = "QuotaSize";
        internal static readonly string QuotaUsedSize = "QuotaUsedSize";
        internal static readonly string QuotaEnabledValue = "EnableQuotaValue";
    }
}
