/*
 * Reads XML responses from the NVR API with LINQ to XML. GetDocumentRoot turns parse failures into
 * NvrProtocolException. The lookup helpers search for an element name at any depth and take the
 * first match. Values are read from the element's first CDATA section if it has one, otherwise
 * from its text, and are trimmed in both cases. When a required key is missing, the response's
 * GeneralError block is reduced to "code:description" and placed in the exception message.
 */
namespace CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Private
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Xml;
    using System.Xml.Linq;

    using Axis.Core.Contracts;
    using Axis.Core.Logging;
    using CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Exceptions;

    /// <summary>
    /// Responsible for parsing response from Camera Companion NVR API
    /// </summary>
    internal static class NvrResponseParser
    {
        private const string GeneralSuccessElement = @"GeneralSuccess";

        private const string ErrorElement = @"GeneralError";

        private const string ErrorCodeElement = @"ErrorCode";

        private const string ErrorDescriptionElement = @"Description";

        private const int SuccessCode = 0;

        /// <summary>
        /// This code is returned only when an ErrorCode element exists but its text is not an
        /// integer. A missing ErrorCode throws instead.
        /// </summary>
        private const int UnknownErrorCode = -1;

        // Does not parse json responses
        public static int ParseGeneralResponse(string response)
        {
            Parameter.RequiresNotNullOrWhiteSpace(response, nameof(response));

            var root = GetDocumentRoot(response);

            // Success is checked first, so a response holding both GeneralSuccess and an error
            // element yields 0.
            if (IsNodePresent(root, GeneralSuccessElement))
            {
                return SuccessCode;
            }

            // If neither GeneralSuccess nor ErrorCode is present, GetKeyValueAsString throws
            // NvrProtocolException. For example, ErrorCode "12" gives 12, while "x" gives -1.
            return int.TryParse(GetKeyValueAsString(root, ErrorCodeElement), out var errorCode)
                       ? errorCode
                       : UnknownErrorCode;
        }

        // Does not parse json responses
        public static bool IsNodePresent(XContainer xmlNode, string keyName)
        {
            // The match can be at any depth, not only among direct children.
            return xmlNode.Descendants(keyName).FirstOrDefault() != null;
        }

        // Does not parse json responses
        public static string GetKeyValueAsString(XContainer xmlNode, string keyName)
        {
            Parameter.RequiresNotNull(xmlNode, nameof(xmlNode));

            var firstRequestedElement = xmlNode.Descendants(keyName).FirstOrDefault();
            if (firstRequestedElement == null)
            {
                // ThrowException always throws, so GetStringValue below never receives null from
                // this path.
                ThrowException(xmlNode, keyName);
            }

            return GetStringValue(firstRequestedElement);
        }

        // Does not parse json responses
        public static IEnumerable<T> GetElementValues<T>(
            XContainer xmlNode,
            string keyName,
            Func<XElement, T> converter)
        {
            Parameter.RequiresNotNull(xmlNode, nameof(xmlNode));

            // The result is lazy: the converter runs once per matching element when enumerated,
            // and the sequence is empty if nothing matches.
            return xmlNode.Descendants(keyName).Select(converter);
        }

        // Does not parse json responses
        public static int GetElementValueAsNumber(XContainer xmlNode, string keyName)
        {
            var keyValue = GetKeyValueAsString(xmlNode, keyName);
            // The text has already been trimmed. For example, " 42 " parses as 42, and "4.2"
            // reaches the throw below.
            if (int.TryParse(keyValue, out var number))
            {
                return number;
            }

            throw new NvrProtocolException(
                string.Format(CultureInfo.InvariantCulture, "Expected integer but got: '{0}'", keyValue));
        }

        public static XElement GetDocumentRoot(string response)
        {
            Parameter.RequiresNotNull(response, nameof(response));

            try
            {
                var root = XDocument.Parse(response).Root;

                if (root == null)
                {
                    throw new NvrProtocolException("Could not find root element in response: " + response);
                }

                return root;
            }
            catch (XmlException exc)
            {
                // We couldn't parse the response
                throw new NvrProtocolException(exc.Message, exc);
            }
        }

        public static string ParseErrorResponse(XContainer root)
        {
            var errorNode = root.Descendants(ErrorElement).FirstOrDefault();

            if (errorNode == null)
            {
                Log.Warn("No error information was supplied in the response.");

                return null;
            }

            // A missing ErrorCode or Description yields null, which concatenates as empty text.
            // For example, code 5 with no description gives "5:".
            var errorCode = GetStringValue(errorNode.Descendants(ErrorCodeElement).FirstOrDefault());
            var errorDescription = GetStringValue(errorNode.Descendants(ErrorDescriptionElement).FirstOrDefault());

            return errorCode + ":" + errorDescription;
        }

        private static string GetStringValue(XElement node)
        {
            if (node == null)
            {
                return null;
            }

            // CDATA wins over plain text. Only the first CDATA section among all descendant nodes
            // is used, and any text around it is ignored.
            var cdata = node.DescendantNodes().OfType<XCData>().FirstOrDefault();
            if (cdata != null)
            {
                return cdata.Value.Trim();
            }

            return node.Value.Trim();
        }

        private static void ThrowException(XContainer root, string keyName)
        {
            Parameter.RequiresNotNull(root, nameof(root));
            // error is null when the response has no GeneralError, and a warning is logged first.
            var error = ParseErrorResponse(root);
            throw new NvrProtocolException(
                "The key: '{0}' was not found in the response. Error: {1}".FormatInvariant(keyName, error));
        }
    }
}
