namespace Telvonex.Localization.Components.Resources
{
   using System;
   using System.Collections.Generic;
   using System.IO;
   using System.Runtime.Remoting.Lifetime;
   using Axis.Core.Contracts;
   using Telvonex.Localization.Components.Translation;

   /// <summary>
   /// Class that handle work in an application domain.
   /// </summary>
   public class ResourceDomainHandler : MarshalByRefObject
   {
      private readonly DomainTranslationService domainTranslationService;

      /// <summary>
      /// Create an instance of ResourceDomainHandler
      /// Please note that all parameters needed for construction should exist in this contstructor.
      /// </summary>
      /// <param name="sourceFile">File to translate</param>
      /// <param name="logFolder">The source log folder</param>
      public ResourceDomainHandler(string sourceFile, string logFolder)
      {
         // Make sure log file location exists before initialise log file
         Initializer.InitializeLogging(logFolder, Path.GetFileName(sourceFile) + "_Translation");

         // Logging is set up before the argument check so that a failure here is still written to
         // the per-file log.
         Parameter.RequiresNotNullOrWhiteSpace(sourceFile);

         this.domainTranslationService = Initializer.ResolveDomainTranslationService();
         this.domainTranslationService.SourceFile = sourceFile;
      }

      /// <summary>
      /// InitializeLifetimeService is used to control the lifetime policy for instances of this class.
      /// </summary> 
      public override object InitializeLifetimeService()
      {
         // Both lease times are set to 30 minutes, so the proxy stays alive through long
         // translation runs between calls. They can only be changed while the lease is still
         // Initial.
         ILease marshalByRefObjectLifetime = (ILease)base.InitializeLifetimeService();
         if (marshalByRefObjectLifetime != null && marshalByRefObjectLifetime.CurrentState == LeaseState.Initial)
         {
            marshalByRefObjectLifetime.InitialLeaseTime = TimeSpan.FromMinutes(30);
            marshalByRefObjectLifetime.RenewOnCallTime = TimeSpan.FromMinutes(30);
         }

         return marshalByRefObjectLifetime;
      }

      /// <summary>
      /// Makes the requested translations by extracting, validating, producing and finely writing the assembly.
      /// </summary>
      /// <param name="translationsRootFolder">The translations root folder.</param>
      /// <param name="destinationFolder">The destination folder.</param>
      /// <param name="languages">The languages.</param>
      public void TranslateResourcesForAllLanguages(string translationsRootFolder, string destinationFolder, IReadOnlyList<string> languages)
      {
         // Everything for every language is done in one call, which keeps the number of
         // cross-domain calls low.
         this.domainTranslationService.CreateTranslatedSatelliteAssemblies(translationsRootFolder, destinationFolder, languages);
      }

      public IReadOnlyCollection<Telvonex.Localization.Components.Resources.Resource> ExtractResources()
      {
         return this.domainTranslationService.ExtractResources();
      }
   }
}
