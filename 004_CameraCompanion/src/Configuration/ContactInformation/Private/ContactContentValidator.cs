/*
 * Checks that text is well-formed XML content by wrapping it in a root element, so plain text or
 * several sibling elements pass, while a bare "<" or an unclosed tag fails and returns false.
 */
using System.Xml;
using Axis.Core.Logging;

namespace CameraCompanion.Configuration.ContactInformation.Private
{
    using System.Xml.Linq;

    internal class ContactContentValidator : IContactContentValidator
    {
        private const string RootStart = "<root>";
        private const string RootEnd = "</root>";

        public bool IsValidContent(string content)
        {
            try
            {
                XDocument.Parse(RootStart + content + RootEnd);
            }
            catch (XmlException ex)
            {
                Log.Info("Content is not valid in XML. {0}, {1}", content, ex);
                return false;
            }

            return true;
        }
    }
}
