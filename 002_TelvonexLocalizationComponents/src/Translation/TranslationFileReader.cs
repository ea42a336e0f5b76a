/*
 * Reads the tab-separated file resources.utx from a folder into a dictionary of
 * TranslatableResource keyed by the first column. Each line goes through ParseResource, which adds
 * it, records it as a duplicate, or records it as an erroneous row. The result carries the
 * dictionary plus the two counts. An IOException while opening or reading the file is logged and
 * rethrown.
 */
namespace Telvonex.Localization.Components.Translation
{
   using System.Collections.Generic;
   using System.Globalization;
   using System.IO;
   using System.Text.RegularExpressions;
   using Axis.Core.Contracts;
   using Axis.Core.Logging;

   public class TranslationFileReader : ITranslationFileReader
   {
      /// <summary>
      /// Captures the first three tab-separated columns as key, original text and translation.
      /// Fields may be empty, and a line needs at least two tabs. Anything after a third tab is
      /// ignored because the pattern has no end anchor.
      /// </summary>
      private const string TranslationPattern = @"^([^\t]*)\t([^\t]*)\t([^\t]*)";
      private const string DefaultTranslationFileName = @"resources.utx";

      public ImportedResourcesResult ImportTranslation(string translationFolder)
      {
         Parameter.RequiresNotNullOrWhiteSpace(translationFolder);
         Log.Info("Start importing translations from path {0}", translationFolder);

         var resources = new Dictionary<string, TranslatableResource>();
         var duplicatesLog = new List<string>();
         var erroneousLog = new List<string>();

         var translationFile = Path.Combine(translationFolder, DefaultTranslationFileName);

         try
         {
            using (var sr = new StreamReader(translationFile))
            {
               // Row numbers in the log lines start at 1.
               var counter = 0;
               string line;
               while ((line = sr.ReadLine()) != null)
               {
                  counter++;
                  ParseResource(line, counter, resources, erroneousLog, duplicatesLog);
               }
            }
         }
         catch (IOException e)
         {
            Log.Error("Unable to import translation file. {0}\\{1}: {2}", translationFile, DefaultTranslationFileName, e);
            throw;
         }

         Log.Info("Number of translations imported: {0}", resources.Count);

         // Only the numbers of duplicate and erroneous rows are returned; the log lines themselves
         // stay inside this method.
         return new ImportedResourcesResult(resources, duplicatesLog.Count, erroneousLog.Count);
      }

      private static void ParseResource(string line, int row, IDictionary<string, TranslatableResource> translatedResources, List<string> erroneousLog, IList<string> duplicatesLog)
      {
         Match match = Regex.Match(line, TranslationPattern);
         if (!match.Success)
         {
            ErroneousResourceRow(row, line, erroneousLog);
            return;
         }

         var key = match.Groups[1].Value;
         string log;

         // The first stored row for a key wins, and later rows with that key count as duplicates
         // even if their translation is blank. A rejected row is never stored, so a later row with
         // the same key can still be accepted.
         if (translatedResources.ContainsKey(key))
         {
            log = string.Format(CultureInfo.InvariantCulture, "[DUPLICATE] will not be added, {0}:{1}.", row, line);
            Log.Warn(log);
            duplicatesLog.Add(log);
            return;
         }

         var original = match.Groups[2].Value;
         var translation = match.Groups[3].Value;

         // A row with a blank translation, for example 'k1\tHello\t ', is counted as erroneous
         // rather than stored without text.
         if (string.IsNullOrWhiteSpace(translation))
         {
            ErroneousResourceRow(row, line, erroneousLog);
            return;
         }

         // A row with an empty original text makes the TranslatableResource constructor throw,
         // and such a row is counted as faulty.
         try
         {
            // Every imported entry is marked with the origin 'legacy'.
            translatedResources[key] = new TranslatableResource(key, original, translation, "legacy", warnings: null, contentType: "text");
         }
         catch (System.ArgumentException)
         {
            ErroneousResourceRow(row, line, erroneousLog);
         }
      }

      private static void ErroneousResourceRow(int row, string line, List<string> erroneousLog)
      {
         var log = string.Format(CultureInfo.InvariantCulture, "[ERROR] incorrect format - not added, {0}:{1}", row, line);
         Log.Error(log);
         erroneousLog.Add(log);
      }
   }
}
