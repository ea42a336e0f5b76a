/*
 * Builds the folder paths used to send files out for translation and to pick up the returned
 * files. Every path has the shape root, product, JSON or HTML, English_US, language folder.
 * Outgoing paths use a local output folder when one is given and the outgoing share otherwise,
 * while return paths always use the incoming share. GetLanguageFolder turns a language code into a
 * folder name: a few codes have fixed names, and the rest use the culture's display name.
 */
namespace Telvonex.Localization.Components.Translation
{
   using System.Globalization;
   using System.IO;

   public static class LanguageServerFolderNameConverter
   {
      private const string JsonFolder = "JSON";
      private const string HtmlFolder = "HTML";
      private const string UsEnglishFolder = "English_US";

      private const string ArabicCode = "ar";
      private const string ArabicFolder = "Arabic_Egypt";

      private const string TraditionalChineseCode = "zh-Hant";
      private const string TraditionalChineseFolder = "Chinese_Taiwan";

      private const string SimplifiedChineseCode = "zh-Hans";
      private const string SimplifiedChineseFolder = "Chinese_PRC";

      private const string BrazilianPortugueseCode = "pt-br";
      private const string BrazilianPortugueseMixedCaseCode = "pt-BR";
      private const string BrazilianPortugueseFolder = "Portuguese_Brazil";

      private const string UkEnglishCode = "en-gb";
      private const string UkEnglishMixedCaseCode = "en-GB";
      private const string UkEnglishFolder = "English_UK";

      private const string PortugueseCode = "pt-pt";
      private const string PortugueseMixedCaseCode = "pt-PT";
      private const string PortugueseFolder = "Portuguese";

      private const string FarsiCode = "fa";
      private const string FarsiFolder = "Farsi";

      public static string OutgoingServerPath => @"\\translation01.example\vendor\Outgoing";

      public static string IncomingServerPath => @"\\translation01.example\vendor\Incoming";

      public static string GetJsonFolderName(string languageCode, string productName, string localTranslationOutputFolder)
      {
         // Example: GetJsonFolderName("fa", "Prod", "C:\out") gives
         // C:\out\Prod\JSON\English_US\Farsi.
         return Path.Combine(GetOutgoingPath(localTranslationOutputFolder), productName, JsonFolder, UsEnglishFolder, GetLanguageFolder(languageCode));
      }

      public static string GetHelpFolderName(string languageCode, string productName, string localTranslationOutputFolder)
      {
         return Path.Combine(GetOutgoingPath(localTranslationOutputFolder), productName, HtmlFolder, UsEnglishFolder, GetLanguageFolder(languageCode));
      }

      public static string GetJsonFolderReturnName(string languageCode, string productName)
      {
         // Return paths take no local folder, so unlike outgoing paths they cannot be redirected.
         return Path.Combine(IncomingServerPath, productName, JsonFolder, UsEnglishFolder, GetLanguageFolder(languageCode));
      }

      public static string GetHelpFolderReturnName(string languageCode, string productName)
      {
         return Path.Combine(IncomingServerPath, productName, HtmlFolder, UsEnglishFolder, GetLanguageFolder(languageCode));
      }

      private static string GetOutgoingPath(string localTranslationOutputFolder)
      {
         // Only null or empty falls back to the share; a folder made only of whitespace is
         // returned as given.
         if (!string.IsNullOrEmpty(localTranslationOutputFolder))
         {
            return localTranslationOutputFolder;
         }

         return OutgoingServerPath;
      }

      private static string GetLanguageFolder(string languageCode)
      {
         // The switch is case-sensitive, so the lower-case and standard mixed-case forms of each
         // regional code ("pt-br"/"pt-BR", "en-gb"/"en-GB", "pt-pt"/"pt-PT") each need a case.
         switch (languageCode)
         {
            // Codes must match exactly: "ar" maps here, but "ar-EG" or "AR" falls through to the
            // default case.
            case ArabicCode:
               return ArabicFolder;
            case TraditionalChineseCode:
               return TraditionalChineseFolder;
            case SimplifiedChineseCode:
               return SimplifiedChineseFolder;
            case BrazilianPortugueseCode:
            case BrazilianPortugueseMixedCaseCode:
               // BR Portuguese
               return BrazilianPortugueseFolder;
            case UkEnglishCode:
            case UkEnglishMixedCaseCode:
               return UkEnglishFolder;
            case PortugueseCode:
            case PortugueseMixedCaseCode:
               return PortugueseFolder;
            case FarsiCode:
               return FarsiFolder;
            default:
               // Any other code is parsed as a culture name, for example "de-DE". An unknown name
               // makes the CultureInfo constructor throw CultureNotFoundException, and a null code
               // throws as well.
               var culture = new CultureInfo(languageCode);
               // DisplayName gives the culture name in the language of the installed .NET
               // Framework, so the same code can produce different folder names on machines with
               // different framework languages.
               return culture.DisplayName;
         }
      }
   }
}
