/*
 * Extension methods that build display text by appending a space or an ellipsis, or by wrapping
 * the text in parentheses.
 */
namespace CameraCompanion.Recordings.Export.Private
{
    internal static class StringHelper
    {
        private const string Ellipsis = "...";
        private const char Space = ' ';
        private const char LeftParenthesis = '(';
        private const char RightParenthesis = ')';
        public static string AddSpaceSuffix(this string source) => source + Space;
        public static string AddEllipsisSuffix(this string source) => source + Ellipsis;
        /// <summary>
        /// For example, "MP4" becomes "(MP4)".
        /// </summary>
        public static string EncloseInParentheses(this string source) => LeftParenthesis + source + RightParenthesis;
    }
}
