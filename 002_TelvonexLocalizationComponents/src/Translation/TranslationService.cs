/*
 * Drives translation and resource extraction by loading each source file in its own ResourceDomain
 * and working through the ResourceDomainHandler created there. Translate validates all inputs
 * first, then resolves the language list once and runs every file against that same list,
 * unloading each domain when its file is done. ExtractResourcesFromFile does the same for a single
 * file and returns what the handler extracted.
 */
namespace Telvonex.Localization.Components.Translation
{
   using System.Collections.Generic;
   using System.Linq;
   using Axis.Core.Contracts;
   using Axis.Core.Logging;
   using Telvonex.Localization.Components.Resources;

   /// <summary>
   /// Service for translation
   /// </summary>
   public class TranslationService : ITranslationService
   {
      private readonly IDirectoryHelper directoryHelper;
      private readonly ILanguageSelector languageSelector;
      private readonly LogFolderService logFolderService;

      public TranslationService(IDirectoryHelper directoryHelper, ILanguageSelector languageSelector, LogFolderService logFolderService)
      {
         this.directoryHelper = directoryHelper;
         this.languageSelector = languageSelector;
         this.logFolderService = logFolderService;
      }

      public IEnumerable<string> Translate(string inputLanguage, IList<string> sourceFiles, string translationsRootFolder, string destinationFolder)
      {
         // Invalid input yields null rather than an empty list, so callers must check for null. An
         // empty sourceFiles list passes validation and returns the languages without translating
         // anything.
         if (!ValidateInput(sourceFiles, destinationFolder, translationsRootFolder))
         {
            return null;
         }

         // ToList evaluates the language selection once, so every domain receives the same list.
         var listOfLanguages = languageSelector.GetLanguages(translationsRootFolder, inputLanguage).ToList();

         foreach (var sourceFile in sourceFiles)
         {
            Log.Info("Start translation process for {0}", sourceFile);
            // The using block unloads each domain before the next file is loaded, so only one
            // extra domain exists at a time.
            using (var resourceDomain = new ResourceDomain(sourceFile, logFolderService.LogFolder))
            {
               var handler = resourceDomain.CreateResourceDomainHandler();
               handler.TranslateResourcesForAllLanguages(translationsRootFolder, destinationFolder, listOfLanguages);
            }
         }

         Log.Debug("All translation in created domains are done");

         return listOfLanguages;
      }

      public IReadOnlyCollection<Resource> ExtractResourcesFromFile(string sourceFile)
      {
         Parameter.RequiresNotNullOrWhiteSpace(sourceFile);

         using (var resourceDomain = new ResourceDomain(sourceFile, this.logFolderService.LogFolder))
         {
            var handler = resourceDomain.CreateResourceDomainHandler();
            // The resources are read before the using block disposes the domain.
            var resources = handler.ExtractResources();
            return resources;
         }
      }

      /// <summary>
      /// The checks run in order and stop at the first failure. Every source file must exist, then
      /// the translations folder must exist, and only then is the destination folder passed to
      /// TryCreateDirectory. A missing file or folder therefore never reaches that call.
      /// </summary>
      private bool ValidateInput(IEnumerable<string> sourceFiles, string destinationFolder, string translationsRootFolder)
      {
         foreach (var sourceFile in sourceFiles)
         {
            if (!this.directoryHelper.FileExists(sourceFile))
            {
               Log.Error("The source file: {0} cannot be found.", sourceFile);
               return false;
            }
         }

         if (!this.directoryHelper.DirectoryExists(translationsRootFolder))
         {
            Log.Error("The translation folder: {0} cannot be found.", translationsRootFolder);
            return false;
         }

         if (!this.directoryHelper.TryCreateDirectory(destinationFolder))
         {
            Log.Error("The destination folder: {0} cannot be created.", destinationFolder);
            return false;
         }

         return true;
      }
   }
}
