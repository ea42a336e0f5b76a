namespace Telvonex.Localization.Components.Resources
{
   using System;
   using System.IO;
   using System.Reflection;
   using Axis.Core.Contracts;
   using Axis.Core.Logging;

   /// <summary>
   /// Represent an application domain
   /// </summary>
   public class ResourceDomain :
      IDisposable
   {
      private readonly string sourceFile;
      private readonly string logFileFolder;

      public ResourceDomain(string sourceFile, string logFileFolder)
      {
         Parameter.RequiresNotNullOrWhiteSpace(sourceFile);
         Parameter.RequiresNotNullOrWhiteSpace(logFileFolder);

         // A relative path (bin\App.exe) is taken from the current folder, as the input check
         // does: Assembly.LoadFile in the new domain takes full paths only.
         sourceFile = Path.GetFullPath(sourceFile);
         this.sourceFile = sourceFile;
         this.logFileFolder = logFileFolder;
         var fileName = Path.GetFileName(sourceFile);
         // ApplicationBase is the source file's folder, so its dependencies resolve from beside it
         // inside the new domain.
         var setup = new AppDomainSetup { ApplicationBase = Path.GetDirectoryName(sourceFile), ApplicationName = fileName + @"ResourceApplication" };
         Domain = AppDomain.CreateDomain(fileName + @"ResourceDomain", null, setup);
      }

      /// <summary>
      /// Gets the domain.
      /// </summary>
      public AppDomain Domain { get; }

      /// <summary>
      /// Creates a ResourceDomainHandler Instance.
      /// </summary>
      /// <returns>A ResourceDomainHandler instance.</returns>
      public ResourceDomainHandler CreateResourceDomainHandler()
      {
         Log.Info("Creating a ResourceDomainHandler");

         try
         {
            // The handler is built from this tool's own assembly inside the new domain. Only the
            // file path and log folder cross the boundary, so the constructor takes nothing else.
            return (ResourceDomainHandler)this.Domain.CreateInstanceFromAndUnwrap(Assembly.GetExecutingAssembly().Location, typeof(ResourceDomainHandler).FullName, false, BindingFlags.Default, null, new object[] { this.sourceFile, this.logFileFolder }, null, null);
         }
         catch (Exception e) when (e.IsNotFatal())
         {
            Log.Error("Failed to create a ResourceDomainHandler, {0}", e);
            throw;
         }
      }

      /// <summary>
      /// Releases unmanaged and - optionally - managed resources.
      /// </summary>
      public void Dispose()
      {
         this.Dispose(true);
         GC.SuppressFinalize(this);
      }

      /// <summary>
      /// Releases unmanaged and - optionally - managed resources.
      /// </summary>
      /// <param name="disposing">true to release both managed and unmanaged resources; false to release only unmanaged resources.</param>
      protected virtual void Dispose(bool disposing)
      {
         if (disposing)
         {
            try
            {
               // An unload failure is only logged, so disposing never throws that exception.
               AppDomain.Unload(this.Domain);
            }
            catch (CannotUnloadAppDomainException e)
            {
               Log.Error("Couldn't unload domain.{0}", e);
            }
         }
      }
   }
}
