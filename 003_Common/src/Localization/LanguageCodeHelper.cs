namespace Common.Localization
{
    using System.Globalization;

    /// <summary>
    /// Turns a language code into the five-letter form "ll-CC" that web pages take, e.g. "sv"
    /// gives "sv-SE"; an unknown code gives "en-US".
    /// </summary>
    public static class LanguageCodeHelper
    {
        public static string GetFiveLetterLanguageCode(this string languageCode)
        {
            try
            {
                var name = CultureInfo.CreateSpecificCulture(languageCode ?? string.Empty).Name;
                return name.Length == 5 ? name : "en-US";
            }
            catch (CultureNotFoundException)
            {
                return "en-US";
            }
        }
    }
}
