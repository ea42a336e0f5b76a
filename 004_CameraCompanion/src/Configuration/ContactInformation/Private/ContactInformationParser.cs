/*
 * Turns free-text contact details into a XAML TextBlock string. The text is XML-escaped and its
 * braces are removed, then each line becomes a Run. In each line, the first URL, or failing that
 * the first e-mail address, becomes a Hyperlink bound to LinkCommand. Every line, the last
 * included, is followed by a LineBreak element. Null, empty or whitespace-only input gives an
 * empty string instead of a TextBlock.
 */
namespace CameraCompanion.Configuration.ContactInformation.Private
{
    using System.Globalization;
    using System.Security;
    using System.Text;
    using System.Text.RegularExpressions;

    internal class ContactInformationParser : IContactInformationParser
    {
        // '\r' not used for new line since XAML does not support '\r' characters
        private const char LineBreak = '\n';
        private const string XamlLineBreak = "<LineBreak/>";
        private const string XamlTextBlockEnd = "</TextBlock>";
        private const string RunTag = "<Run Text='{0}'/>";
        private const string XamlTextBlockStart = "<TextBlock TextWrapping='Wrap' xmlns='http://schemas.microsoft.com/winfx/2006/xaml/presentation'>";
        /// <summary>
        /// Braces are doubled so string.Format emits single braces for the binding markup.
        /// </summary>
        private const string HyperLinkEmailTag = "<Hyperlink Command='{{Binding LinkCommand}}' CommandParameter='mailto:{0}'>{0}</Hyperlink>";
        private const string HyperLinkTag = "<Hyperlink Command='{{Binding LinkCommand}}' CommandParameter='{0}'>{0}</Hyperlink>";

        private static readonly Regex UrlRegex = new Regex(
            "\\b(?:(?:https?|ftp|file)://|www\\.|ftp\\.)[-A-Z0-9+&@#/%=~_|$?!:,.&amp;]*[A-Z0-9+&@#/%=~_|$&amp;]",
            RegexOptions.IgnoreCase);

        private static readonly Regex EmailRegex = new Regex(
            @"([\w\.\-]+)@([\w\-]+)((\.(\w){2,256})+)",
            RegexOptions.IgnoreCase);

        public string ParseDetails(string contactInformationDetails)
        {
            if (string.IsNullOrWhiteSpace(contactInformationDetails))
            {
                return string.Empty;
            }

            // Escaping stops user text from forming XAML elements. Removing braces stops text
            // inside a Text attribute from being read as a markup extension; for example, 'a<b
            // {x}' becomes 'a&lt;b x'.
            var escapedLine = SecurityElement.Escape(contactInformationDetails).Replace("{", string.Empty).Replace("}", string.Empty);
            var xamlBuilder = new StringBuilder(XamlTextBlockStart);

            // Splitting on '\n' alone leaves any '\r' from Windows line endings at the end of each
            // line.
            var contactInformationLines = escapedLine.Split(new[] { LineBreak });

            foreach (var line in contactInformationLines)
            {
                AddXamlLine(xamlBuilder, line);
                _ = xamlBuilder.Append(XamlLineBreak);
            }

            _ = xamlBuilder.Append(XamlTextBlockEnd);

            return xamlBuilder.ToString();
        }

        /// <summary>
        /// At most one link per line becomes a hyperlink, and URLs take precedence over e-mail
        /// addresses. The text before and after the link goes into separate Runs, so a second link
        /// later in the same line stays plain text.
        /// </summary>
        private static void AddXamlLine(StringBuilder xamlBuilder, string line)
        {
            var parsedLink = LookForUrl(line);
            if (!string.IsNullOrEmpty(parsedLink))
            {
                _ = xamlBuilder.Append(GetXamlBeforeLink(line, parsedLink));
                _ = xamlBuilder.Append(GetHyperLinkTag(parsedLink));
                _ = xamlBuilder.Append(GetXamlAfterLink(line, parsedLink));
                return;
            }

            parsedLink = LookForEmail(line);
            if (!string.IsNullOrEmpty(parsedLink))
            {
                _ = xamlBuilder.Append(GetXamlBeforeLink(line, parsedLink));
                _ = xamlBuilder.Append(GetEmailLinkTag(parsedLink));
                _ = xamlBuilder.Append(GetXamlAfterLink(line, parsedLink));
                return;
            }

            _ = xamlBuilder.Append(GetRunTag(line));
        }

        private static string GetXamlAfterLink(string line, string parsedLink)
        {
            // The link can have symbols which IndexOf otherwise will return invalid results
            var indexOfItem = line.IndexOf(parsedLink, System.StringComparison.OrdinalIgnoreCase) + parsedLink.Length;
            return GetRunTag(line.Substring(indexOfItem));
        }

        private static string GetXamlBeforeLink(string line, string parsedLink)
        {
            // The link can have symbols which IndexOf otherwise will return invalid results
            var indexOfItem = line.IndexOf(parsedLink, System.StringComparison.OrdinalIgnoreCase);
            return GetRunTag(line.Remove(indexOfItem));
        }

        /// <summary>
        /// Returns the first match's text, or an empty string, which AddXamlLine treats as no link.
        /// </summary>
        private static string LookForUrl(string textToSearch)
        {
            var matches = UrlRegex.Matches(textToSearch);

            return matches.Count > 0
                    ? matches[0].Value
                    : string.Empty;
        }

        private static string LookForEmail(string textToSearch)
        {
            var matches = EmailRegex.Matches(textToSearch);

            return matches.Count > 0
                    ? matches[0].Value
                    : string.Empty;
        }

        /// <summary>
        /// The text arrives already escaped by SecurityElement.Escape, which also converts single
        /// quotes, so it cannot end the single-quoted Text attribute.
        /// </summary>
        private static string GetRunTag(string text)
        {
            return string.Format(CultureInfo.InvariantCulture, RunTag, text);
        }

        private static string GetHyperLinkTag(string content)
        {
            return string.Format(CultureInfo.InvariantCulture, HyperLinkTag, content);
        }

        private static string GetEmailLinkTag(string content)
        {
            return string.Format(CultureInfo.InvariantCulture, HyperLinkEmailTag, content);
        }
    }
}
